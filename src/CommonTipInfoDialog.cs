/// <summary>
/// Shows a longer hint text.
/// </summary>
public class CommonTipInfoDialog : GUIDialog
{
    public UILabel lblTitle;
    public UILabel lblContent;

    public void SetData(string content)
    {
        lblTitle.text = DI18n.T("common.tips");
        lblContent.text = content;
    }
}
