using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's nobility: glory owned and gained today, the current rank with its leadership and
/// daily reward, and the next rank with the glory it needs. Buttons raise the rank and claim the
/// daily reward; the mediator decides when each is enabled.
/// </summary>
public class PlayerGloryDialog : GUIDialog
{
    public UILabel      lblTitle;

    // Current rank
    public UISprite     sprRankIcon;
    public UILabel      lblRankName;
    public UILabel      lblLeadership;
    public UILabel      lblDailyReward;

    // Glory
    public UILabel      lblGlory;
    public UILabel      lblTodayGlory;
    public UIProgressBar pgbGlory;

    // Next rank, hidden at the top rank
    public GameObject   nextRankRoot;
    public UISprite     sprNextRankIcon;
    public UILabel      lblNextRankName;
    public UILabel      lblNeedGlory;
    public UILabel      lblNextLeadership;
    public UILabel      lblMaxRank;

    public UIButton     btnUpgrade;
    public UILabel      lblUpgrade;
    public UIButton     btnClaim;
    public UILabel      lblClaim;

    public void Init()
    {
        lblTitle.text = DI18n.T("dialog.nobility.title");
        lblUpgrade.text = DI18n.T("button.nobility_upgrade");
        lblMaxRank.text = DI18n.T("dialog.nobility.max_rank");
    }

    /// <summary>
    /// Draws the glory figures and ranks from PlayerProxy. next is null at the top rank.
    /// </summary>
    public void SetData(int rank, GDSKit.player_nobility current, GDSKit.player_nobility next, bool canUpgrade, bool rewardClaimed)
    {
        PlayerProxy pp = App.ProxyMgr.PlayerProxy;
        int glory = (int)pp.GetGloryDat("MyGlory");

        sprRankIcon.spriteName = (string)pp.GetGloryDat("RankIconS", rank);
        lblRankName.text = (string)pp.GetGloryDat("RankName", rank);
        lblLeadership.text = DI18n.T("dialog.nobility.leadership") + ": " + (int)pp.GetGloryDat("LeaderShip", rank);

        lblGlory.text = DI18n.T("dialog.nobility.glory") + ": " + glory;
        lblTodayGlory.text = DI18n.T("dialog.nobility.today_glory") + ": " + (int)pp.GetGloryDat("TodayGainGlory") + "/" + (int)pp.GetGloryDat("TodayMaxGainGlory");

        // Rank 0 has no daily reward.
        Utils.SetActive(lblDailyReward.gameObject, current != null);
        if (current != null)
        {
            lblDailyReward.text = DI18n.T("dialog.nobility.daily_reward") + ": " + current.daily_rank_reward;
        }

        Utils.SetActive(nextRankRoot, next != null);
        Utils.SetActive(lblMaxRank.gameObject, next == null);
        if (next != null)
        {
            sprNextRankIcon.spriteName = (string)pp.GetGloryDat("RankIconS", next.rank);
            lblNextRankName.text = (string)pp.GetGloryDat("RankName", next.rank);
            lblNeedGlory.text = DI18n.T("dialog.nobility.need_glory") + ": " + glory + "/" + next.need_glory;
            lblNextLeadership.text = DI18n.T("dialog.nobility.leadership") + ": " + next.rank_leader_ship;
            // Example: 4000 glory toward 9000 fills 0.44 of the bar.
            pgbGlory.value = next.need_glory > 0 ? Mathf.Clamp01((float)glory / next.need_glory) : 1f;
        }
        else
        {
            pgbGlory.value = 1f;
        }

        btnUpgrade.isEnabled = canUpgrade;
        Utils.SetActive(btnUpgrade.gameObject, next != null);

        // Without a rank there is nothing to claim; a claimed reward leaves the button disabled
        // until the daily refresh.
        Utils.SetActive(btnClaim.gameObject, current != null);
        btnClaim.isEnabled = current != null && !rewardClaimed;
        lblClaim.text = rewardClaimed ? DI18n.T("button.claimed") : DI18n.T("button.claim");
    }
}
