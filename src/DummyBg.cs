/*
 * Component that forwards the OnClick and OnDrag messages it receives to assignable handlers, and
 * ignores them when no handler is set.
 */
using UnityEngine;

public class DummyBg : MonoBehaviour
{

    public delegate void OnClickDel();
    public delegate void OnDragDel(Vector2 delta);

    public OnClickDel onClickHandler;
    public OnDragDel onDragHandler;

    void OnClick()
    {
        if (onClickHandler != null)
        {
            onClickHandler();
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (onDragHandler != null)
        {
            onDragHandler(delta);
        }
    }

}
