/// <summary>
/// Opens with the error text as its parameter; the button closes the dialog.
/// </summary>
public class PromptErrorMediator : Mediator<PromptErrorDialog>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.SetData(param as string ?? string.Empty);
        View.hdlBtnCloseClicked = () => View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
    }
}
