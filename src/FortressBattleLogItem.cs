/*
 * Shows one log entry in a label sized to a given width and reports its height as the label height
 * plus the margin on both sides.
 */
using UnityEngine;

public class FortressBattleLogItem : MonoBehaviour
{
    public UILabel lblContent;

    int height;
    public int Height
    {
        get { return height; }
    }

    public void SetData(string log, int margin, int width)
    {
        lblContent.transform.SetLocalY(margin);
        lblContent.text = string.Empty;
        lblContent.width = width;
        lblContent.text = log;
        height = margin + margin + lblContent.height;
    }
}
