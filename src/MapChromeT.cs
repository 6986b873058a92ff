/*
 * Main map chrome with debug inputs. GetCoord parses the X and Y fields into a Coord, and the
 * buttons use it to move the map view or to overwrite the player's city position in the city
 * proxy. The home button jumps to that stored position.
 */
using System;

public class MapChromeT : Chrome
{
    //调试用信息
    public UIInput inpCoordX;
    public UIInput inpCoordY;
    public UIInput inpJobIdx;
    public UILabel lblJobDesc;
    public UILabel lblJobCount;

    public override void InitChrome()
    {
        // Set before the base call so that base initialization sees the main-chrome type.
        type = Chrome.ChromeType.MainChrome;
        base.InitChrome();
    }

    bool GetCoord(out Coord c)
    {
        var result = false;
        var cx = 0;
        var cy = 0;
        // Returns false when either field is not an integer; callers then ignore c.
        if (int.TryParse(inpCoordX.value, out cx) && int.TryParse(inpCoordY.value, out cy))
        {
            result = true;
        }
        c = new Coord(cx, cy);
        return result;
    }

    public void SetCoord(Coord c)
    {
        inpCoordX.value = c.x + String.Empty;
        inpCoordY.value = c.y + String.Empty;
    }

    public void OnBtnGoClicked()
    {
        Coord c;
        if (GetCoord(out c))
        {
            MapView.Current.MoveTo(c);
        }
    }

    public void OnBtnAttackClicked()
    {
        Coord c;
        if (GetCoord(out c))
        {
        }
    }

    public void OnBtnHomeClicked()
    {
        MapView.Current.MoveTo(App.ProxyMgr.CityProxy.city.Coord());
    }

    public void OnBtnSetHomeClicked()
    {
        Coord c;
        if (GetCoord(out c))
        {
            // Convert.ToUInt16 throws OverflowException for negative values or for values above
            // 65535.
            App.ProxyMgr.CityProxy.city.x = Convert.ToUInt16(c.x);
            App.ProxyMgr.CityProxy.city.y = Convert.ToUInt16(c.y);
        }

    }

    public void OnBtnCheckJobClicked()
    {
    }



}
