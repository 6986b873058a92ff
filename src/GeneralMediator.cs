/// <summary>
/// General screen: hero and fragment tabs; "fragment" as the open argument starts on the fragment
/// tab.
/// </summary>
public class GeneralMediator : Mediator<GeneralView>
{
    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        View.Init();
        View.onToggleChangedHandler = OnToggleChanged;

        object[] args = param as object[];
        bool showFragments = args != null && args.Length > 1 && (args[1] as string) == "fragment";
        View.tglFragments.value = showFragments;
        View.tglGenerals.value = !showFragments;
        OnToggleChanged();
    }

    void OnToggleChanged()
    {
        bool showFragments = View.tglFragments.value;
        Utils.SetActive(View.generalManageViewContainer, !showFragments);
        Utils.SetActive(View.FragmentManageViewContainer, showFragments);
    }
}
