/*
 * Controls the join-alliance icon. Each heartbeat shows menuRoot only for a player who is out of
 * alliance sanction, at level 3 or above and has no alliance id, then re-lays out the top-left
 * icons. First-time-experience events hide or restore the whole menu.
 */
using UnityEngine;
using EventKit;

public class JoinAllianceMenuMediator : Mediator <JoinAllianceMenu>
{
    public override void OnRegister()
    {
        base.OnRegister();

        AddListener(EventId.FTEInited, OnFTEBegin);
        AddListener(EventId.FTEFinish, OnFTEFinish);

        AddListener(EventId.HeartBeat, (param) =>
            {
                View.menuRoot.gameObject.SetActive(
                    !App.ProxyMgr.PlayerProxy.IsInAllianceSanction() &&
                    App.ProxyMgr.PlayerProxy.player.level >= 3 && string.IsNullOrEmpty(App.ProxyMgr.PlayerProxy.player.allianceId)
                    );
                App.GUIMgr.MainChrome.LayoutTopLeftIconMenus();
            });
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        if (AppEnv.IsFTE)
            OnFTEBegin(false);
    }
    
    void OnFTEBegin(object param)
    {
        // The event must carry a bool; false hides the menu, and true leaves it as it is.
        bool v = (bool)param;
        if (!v)
            Utils.SetActive(gameObject, false);
    }
    
    void OnFTEFinish(object param)
    {
        Utils.SetActive(gameObject, true);
    }
}
