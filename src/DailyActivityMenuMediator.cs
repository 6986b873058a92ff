/// <summary>
/// Keeps the daily activity icon hidden during the tutorial and lights its hint while a reward
/// can be claimed.
/// </summary>
public class DailyActivityMenuMediator : Mediator<DailyActivityMenu>
{
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.FTEInited, OnFTEBegin);
        AddListener(EventId.FTEFinish, OnFTEFinish);
        AddListener(EventId.DailyActivityQuestUpdate, OnQuestUpdate);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        if (AppEnv.IsFTE)
        {
            OnFTEBegin(false);
        }
        OnQuestUpdate(null);
    }

    void OnFTEBegin(object param)
    {
        // Only false (the tutorial is running) hides the icon.
        if (!(bool)param)
        {
            Utils.SetActive(View.menuRoot, false);
            App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
        }
    }

    void OnFTEFinish(object param)
    {
        Utils.SetActive(View.menuRoot, true);
        App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
    }

    void OnQuestUpdate(object param)
    {
        if (View.hintFlag != null)
        {
            Utils.SetActive(View.hintFlag, App.ProxyMgr.DailyActivityProxy.CanClaimReward());
        }
    }
}
