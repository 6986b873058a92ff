using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the player's nobility from PlayerProxy's glory data; raising the rank and claiming the
/// daily reward go to the server through PlayerProxy, and the player update that follows redraws
/// the dialog.
/// </summary>
public class PlayerGloryMediator : Mediator<PlayerGloryDialog>
{
    public override void OnRegister()
    {
        base.OnRegister();

        UIEventListener.Get(View.btnUpgrade.gameObject).onClick += OnUpgradeClicked;
        UIEventListener.Get(View.btnClaim.gameObject).onClick += OnClaimClicked;

        AddListener(EventId.PlayerUpdate, OnPlayerUpdate);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        View.Init();
        Refresh();
    }

    private void OnPlayerUpdate(object param)
    {
        Refresh();
    }

    private void Refresh()
    {
        PlayerProxy pp = App.ProxyMgr.PlayerProxy;
        int rank = (int)pp.GetGloryDat("MyRank");

        // Rank 0 means no rank yet and has no nobility row.
        GDSKit.player_nobility current = rank > 0 ? GDSKit.player_nobility.GetInstance(rank) : null;
        GDSKit.player_nobility next = GDSKit.player_nobility.HasInstance(rank + 1) ? GDSKit.player_nobility.GetInstance(rank + 1) : null;

        bool canUpgrade = next != null && (bool)pp.GetGloryDat("CanUnlock");
        bool rewardClaimed = (bool)pp.GetGloryDat("TodayRewardIsGot");

        View.SetData(rank, current, next, canUpgrade, rewardClaimed);
    }

    private void OnUpgradeClicked(GameObject go)
    {
        if (!(bool)App.ProxyMgr.PlayerProxy.GetGloryDat("CanUnlock"))
            return;

        // The new rank's name is taken now: the player update may come after the reply.
        int newRank = (int)App.ProxyMgr.PlayerProxy.GetGloryDat("MyRank") + 1;
        string newRankName = (string)App.ProxyMgr.PlayerProxy.GetGloryDat("RankName", newRank);
        App.ProxyMgr.PlayerProxy.UpgradeGloryRank(() =>
        {
            var param = new Dictionary<string, object>();
            param.Add("rank_name", newRankName);
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.nobility.upgrade", param));
            Refresh();
        });
    }

    private void OnClaimClicked(GameObject go)
    {
        if ((int)App.ProxyMgr.PlayerProxy.GetGloryDat("MyRank") <= 0 || (bool)App.ProxyMgr.PlayerProxy.GetGloryDat("TodayRewardIsGot"))
            return;

        App.ProxyMgr.PlayerProxy.GetGloryReward(() =>
        {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.nobility.reward"));
            Refresh();
        });
    }
}
