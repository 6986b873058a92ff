/*
 * Draws an arrow that points from the map's screen centre towards the player's city, shows the
 * distance as text, and sits on the border of a rectangle inset within the screen. Clicking it
 * moves the map to the city. Init must run first, because it caches the city, the screen centre,
 * the UI camera and the corner angles in limits. Show hooks UpdateCompass and the collider toggles
 * into the map's drag callbacks, Hide removes them, and Refresh re-reads the city coordinate.
 */
using UnityEngine;

public class HomeCompass : MonoBehaviour
{
    public UILabel distance;
    public Transform icon;
    public UIPanel panel;

    private Coord mMeCity;
    private Vector3 mOriginP;
    private Camera mUICamera;

    float[] limits;

    /// <summary>
    /// Inset rectangle as fractions of the screen: left, bottom, right, top.
    /// </summary>
    private float[] showArea = new float[] {
        0.28f, 0.30f, 0.7f, 0.78f
    };

    public HomeCompass()
    {
    }

    public void Init()
    {
        mMeCity = App.ProxyMgr.CityProxy.city.Coord();
        mOriginP = new Vector3(Screen.width / 2f, Screen.height / 2f);
        mUICamera = App.GUIMgr.currentCamera.cachedCamera;

        // Distances in pixels from the screen centre to the rectangle's left, bottom, right and
        // top edges.
        float _w1 = (0.5f - showArea[0]) * Screen.width;
        float _h1 = (0.5f - showArea[1]) * Screen.height;
        float _w2 = (showArea[2] - 0.5f) * Screen.width;
        float _h2 = (showArea[3] - 0.5f) * Screen.height;

        limits = new float[4];
        // Angles to the four corners, measured as in UpdateCompass where 0 points to the bottom
        // edge: bottom-right, top-right, bottom-left, top-left. On 1920x1080, _w2 = 384 and _h1 =
        // 216, so limits[0] is about 60.6 degrees.
        limits[0] = Mathf.Atan2(_w2, _h1) * Mathf.Rad2Deg;
        limits[1] = Mathf.Atan2(_h2, _w2) * Mathf.Rad2Deg + 90;
        limits[2] = Mathf.Atan2(_w1, _h1) * Mathf.Rad2Deg;
        limits[3] = Mathf.Atan2(_h2, _w1) * Mathf.Rad2Deg + 90;

        UIEventListener.Get(gameObject).onClick += Go2MyCity;
    }

    public void Show()
    {
        if (MapView.Current != null)
        {
            MapView.Current.onDragUpdateHomecompass = UpdateCompass;
            MapView.Current.onDragEndUpdateHomecompass = OnDragEndUpdateHomecompass;
            MapView.Current.onDragBeginHomecompass = OnDragBeginUpdateHomecompass;
            UpdateCompass();
        }
    }

    public void Hide()
    {
        if (MapView.Current != null)
        {
            MapView.Current.onDragUpdateHomecompass = null;
            MapView.Current.onDragEndUpdateHomecompass = null;
            MapView.Current.onDragBeginHomecompass = null;
        }
    }

    public void Refresh()
    {
        mMeCity = App.ProxyMgr.CityProxy.city.Coord();
        UpdateCompass();
    }

    private void Go2MyCity(GameObject go)
    {
        MapView.Current.GoTo(mMeCity);
    }

    private void OnDragEndUpdateHomecompass()
    {
        gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    private void OnDragBeginUpdateHomecompass()
    {
        // The collider is off while a drag runs, so releasing over the arrow does not also fire
        // Go2MyCity; the drag-end handler turns it back on.
        gameObject.GetComponent<BoxCollider>().enabled = false;
    }

    private void UpdateCompass()
    {
        if (MapView.Current != null)
        {
            Vector3 cityP = MapView.Current.Layout.HexCenter(mMeCity);
            Vector3 cityS = MapView.Current.MapCamera.WorldToScreenPoint(cityP);
            Vector3 originS = MapView.Current.Layout.ScreenPos2WorldPos(
                MapView.Current.MapCamera, new Vector2(mOriginP.x, mOriginP.y));
            // The arrow is visible only when the city's screen point lies off screen and the map
            // is at Lod0.
            panel.alpha = ((cityS.x < 0 || cityS.y < 0 || cityS.x > Screen.width || cityS.y > Screen.height)
                && MapView.Current.State == MapView.LodState.Lod0) ? 1 : 0;
            
            Vector3 dir = cityP - originS;
            // Vector3.Angle returns 0 to 180 degrees without a sign, so dir.x picks the side for
            // both the rotation and the edge.
            float angle = Vector3.Angle(-Vector3.forward, dir);
            if (dir.x > 0)
            {
                transform.rotation = Quaternion.Euler(0, 0, angle);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, -angle);
            }
            // Keeps the icon upright while its parent turns.
            icon.transform.rotation = Quaternion.identity;

            float dx = 0;
            float dy = 0;
            // The angle picks the edge the ray from the centre crosses: below limits[0] (limits[2]
            // on the left) it is the bottom, up to limits[1] (limits[3]) it is the side, and
            // beyond that it is the top. The other coordinate follows from the tangent of the
            // angle.
            if ((angle >= limits[0] && angle < 90 && dir.x > 0)
                || (angle >= limits[2] && angle < 90 && dir.x < 0))
            {
                dx = dir.x > 0 ? showArea[2] * Screen.width : showArea[0] * Screen.width;
                dy = mOriginP.y - Mathf.Abs(dx - mOriginP.x) / Mathf.Tan(angle * Mathf.Deg2Rad);
            }
            else if ((angle >= 90 && angle < limits[1] && dir.x > 0)
                || (angle >= 90 && angle < limits[3] && dir.x < 0))
            {
                dx = dir.x > 0 ? showArea[2] * Screen.width : showArea[0] * Screen.width;
                dy = mOriginP.y + Mathf.Abs(dx - mOriginP.x) * Mathf.Tan((angle - 90) * Mathf.Deg2Rad);
            }
            else if (angle >= limits[1] && dir.x > 0)
            {
                dy = showArea[3] * Screen.height;
                dx = mOriginP.x + Mathf.Abs(dy - mOriginP.y) * Mathf.Tan((180 - angle) * Mathf.Deg2Rad);
            }
            else if (angle >= limits[3] && dir.x <= 0)
            {
                dy = showArea[3] * Screen.height;
                dx = mOriginP.x - Mathf.Abs(dy - mOriginP.y) * Mathf.Tan((180 - angle) * Mathf.Deg2Rad);
            }
            else if (angle >= 0 && angle < limits[0] && dir.x > 0)
            {
                dy = showArea[1] * Screen.height;
                dx = mOriginP.x + Mathf.Abs(dy - mOriginP.y) * Mathf.Tan(angle * Mathf.Deg2Rad);
            }
            else
            {
                dy = showArea[1] * Screen.height;
                dx = mOriginP.x - Mathf.Abs(dy - mOriginP.y) * Mathf.Tan(angle * Mathf.Deg2Rad);
            }

            transform.position = mUICamera.ScreenToWorldPoint(new Vector3(dx, dy));
            // The world distance from the point under the screen centre to the city is divided by
            // 1.732 and rounded up.
            distance.text = Mathf.CeilToInt(dir.magnitude / 1.732f).ToString();
        }
    }
}
