/// <summary>
/// Tells the player how long until an alliance may be joined again.
/// </summary>
public class AllianceSanctionDialog : GUIDialog
{
    public UILabel lblDesc;

    public void SetData(string desc)
    {
        lblDesc.text = desc;
    }
}
