using System.Collections;
using UnityEngine;

/// <summary>
/// The frame a dialog opens in. GUIMgr calls UpdateStyle, BeforeAttachToUITree, puts the template
/// under the dialog mask, calls AfterAttachToUITree, then AttachContent with the dialog, and runs
/// OpeningAnimation; ClosingAnimation runs on close. The base frame opens and closes at once.
/// </summary>
public class GUIDialogTemplate : MonoBehaviour
{
    /// <summary>
    /// Where the dialog goes; the template itself when not set.
    /// </summary>
    public GameObject contentRoot;

    protected GUIAnchor layout;
    private GameObject _content;

    /// <summary>
    /// The attached dialog.
    /// </summary>
    public GameObject Content
    {
        get { return _content; }
    }

    public int SortingOrder
    {
        get
        {
            UIPanel pnl = GetComponent<UIPanel>();
            return pnl != null ? pnl.sortingOrder : 0;
        }
        set
        {
            UIPanel pnl = GetComponent<UIPanel>();
            if (pnl != null)
            {
                pnl.sortingOrder = value;
                pnl.depth = value;
            }
        }
    }

    public void AttachContent(GameObject content)
    {
        _content = content;
        Utils.AddChildAndReset(contentRoot != null ? contentRoot : gameObject, content);
        GUIAnchor anchor = content.GetComponent<GUIAnchor>();
        if (anchor != null)
            anchor.SetDirty();
    }

    /// <summary>
    /// Makes the frame the size of its content again, after the content was resized.
    /// </summary>
    public void UpdateContentSize()
    {
        if (_content == null)
            return;
        GUIAnchor contentAnchor = _content.GetComponent<GUIAnchor>();
        GUIAnchor frame = Utils.GetLayoutFromGUIView(this);
        if (contentAnchor == null || frame == null)
            return;
        frame.Size = contentAnchor.Size;
        frame.ForceUpdateLayouts();
    }

    /// <summary>
    /// Turns on the background variant "Bg/style&lt;style&gt;" when the frame has one.
    /// </summary>
    public virtual void UpdateStyle(int style)
    {
        Transform t = transform.Find("Bg/style" + style);
        if (t != null)
            t.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the child named btnClose when the frame has one.
    /// </summary>
    public virtual void HideCloseButton()
    {
        Transform t = transform.Find("btnClose");
        if (t != null)
            t.gameObject.SetActive(false);
    }

    public virtual void BeforeAttachToUITree()
    {
    }

    public virtual void AfterAttachToUITree()
    {
        layout = Utils.GetLayoutFromGUIView(this);
    }

    public virtual IEnumerator OpeningAnimation()
    {
        yield break;
    }

    public virtual IEnumerator ClosingAnimation()
    {
        yield break;
    }
}
