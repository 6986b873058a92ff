/*
 * Dialog for jumping the map to typed coordinates. Each change to either input runs ValidInput,
 * which rewrites the field with a parsed value clamped to 0..1023. Confirming validates again, so
 * it reads in-range integers, then moves or zooms the map view to the coordinate, highlights it
 * and closes the dialog.
 */
using UnityEngine;
public class MapLocateDialog : GUIDialog
{
    public UIInput inpX;
    public UIInput inpY;
    public UILabel lblHint;
    public UILabel lblBtnTitle;
    public UIButton btnConfirm;

    void Start()
    {
        inpX.value = string.Empty;
        inpY.value = string.Empty;
        lblHint.text = DI18n.T("dialog.search_coordinate_hint");
        lblBtnTitle.text = DI18n.T("button.go_to");
        inpX.activeTextColor = new Color(1, 0.972549f, 0.7921569f, 1);
        inpX.caretColor = new Color(1, 0.972549f, 0.7921569f, 1);
        inpY.activeTextColor = new Color(1, 0.972549f, 0.7921569f, 1);
        inpY.caretColor = new Color(1, 0.972549f, 0.7921569f, 1);
        EventDelegate.Add(inpX.onChange, OnCoordInputChange);
        EventDelegate.Add(inpY.onChange, OnCoordInputChange);

    }

    public void SetData(Coord coord)
    {
        inpX.value = coord.x.ToString();
        inpY.value = coord.y.ToString();
        // Validates the passed coordinate so that out-of-range values are clamped before they are
        // shown.
        OnCoordInputChange();
    }

    public void OnBtnConfirmClicked()
    {
        var x = ValidInput(inpX);
        var y = ValidInput(inpY);
        
        // Without a map view the dialog stays open and nothing moves.
        if (MapView.Current)
        {
            var c = new Coord(x, y);
            //这里调用GoTo的时候有一帧的延迟 所以需要判断状态 用准确的状态进行之后的操作
            if (MapView.Current.State == global::MapView.LodState.Lod1)
            {
                MapView.Current.SwithToLod0ByCoord(c);
            }
            else
            {
                MapView.Current.GoTo(c);
            }
            
            MapView.Current.ShowHighLight(c);
            CloseSelf();
        }
    }

    void OnCoordInputChange()
    {
        ValidInput(inpX);
        ValidInput(inpY);
    }

    int ValidInput(UIInput input)
    {
        // Text that cannot be parsed, including an empty field, becomes 0; 2000 becomes 1023 and
        // -5 becomes 0, and the field then shows the result.
        int result = 0;
        if (int.TryParse(input.value, out result))
        {
            result = Mathf.Clamp(result, 0, 1023);
        }
        input.value = result.ToString();
        return result;
    }

}
