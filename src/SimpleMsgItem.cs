/*
 * Shows one short chat line and sizes its background to the label's height plus 5. SimpleMsgVO
 * holds a line's text and its wrapped line count.
 */
using UnityEngine;

public class SimpleMsgItem : MonoBehaviour
{
    public UILabel msg;

    public SimpleMsgItem()
    {
    }

    public void SetData(string msgStr)
    {
        msg.text = msgStr;
        GUIAnchor bg = gameObject.GetComponent<GUIAnchor>();
        bg.Size = new Vector2(bg.Width, msg.height + 5);
    }
}

public class SimpleMsgVO
{
    public string msg;
    public int lines = 1;

    public SimpleMsgVO(string msg)
    {
        this.msg = msg;
        string nothing;
        // Wraps the text with the shared label. The count is the number of newline-separated
        // parts, so text that does not wrap gives 1.
        ChatUtil.simpleMsgLable.Wrap(msg, out nothing);
        lines = nothing.Split('\n').Length;
    }
}
