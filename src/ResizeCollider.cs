using UnityEngine;

/// <summary>
/// Fits a BoxCollider over the widget on this object, so a menu item made at run time can be
/// tapped. With button set, the item also gets a UIButton for its pressed look.
/// </summary>
public class ResizeCollider : MonoBehaviour
{
    public bool button = false;

    public void ResizeAndReposition()
    {
        BoxCollider box = gameObject.GetComponent<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
        UIWidget widget = gameObject.GetComponent<UIWidget>();
        if (widget != null)
        {
            Vector3[] corners = widget.localCorners;
            box.center = (corners[0] + corners[2]) * 0.5f;
            box.size = new Vector3(widget.width, widget.height, 0f);
        }
        if (button && gameObject.GetComponent<UIButton>() == null)
        {
            gameObject.AddComponent<UIButton>();
        }
    }
}
