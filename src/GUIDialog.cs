using UnityEngine;

/// <summary>
/// The content of a dialog that GUIMgr opens inside a template. style picks the template's
/// background variant.
/// </summary>
public class GUIDialog : GUIView
{
    public GUIDialogId dialogId;
    public int style;

    /// <summary>
    /// The sorting order and depth of the dialog's panel.
    /// </summary>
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

    /// <summary>
    /// Hooks a dialog may override for its own set-up; the base does nothing.
    /// </summary>
    public virtual void OnInit()
    {
    }

    public virtual void OnOpen()
    {
    }

    public virtual void SetData(object data)
    {
    }

    /// <summary>
    /// Asks GUIMgr to close this dialog; a close while another dialog animates is dropped.
    /// </summary>
    public void CloseSelf()
    {
        CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }

    public void CloseSelf(GUIMgr.GUIDialogWaitOption waitOption)
    {
        var request = new GUIMgr.GUIDialogCloseRequest();
        request.dialogId = dialogId;
        request.waitOption = waitOption;
        App.GUIMgr.CloseDialog(request);
    }
}
