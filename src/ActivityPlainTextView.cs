/*
 * Sets the title and body text, then sizes the drag area to the body label, adding 20 to the
 * height as bottom padding.
 */
using UnityEngine;

public class ActivityPlainTextView : GUIView {
    public UILabel lblTitle;
    public UILabel lblContent;
    public GUIAnchor anchorDragContent;

    public void SetData(string title, string content)
    {
        lblTitle.text = title;
        lblContent.text = content;
        anchorDragContent.Width = lblContent.width;
        anchorDragContent.Height = lblContent.height + 20; 
    }
}
