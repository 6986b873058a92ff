/// <summary>
/// Opens with the hint text as its parameter.
/// </summary>
public class CommonTipInfoMediator : Mediator<CommonTipInfoDialog>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.SetData(param as string ?? string.Empty);
    }
}
