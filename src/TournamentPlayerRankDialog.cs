/*
 * Shows a tournament leaderboard. SetData fills the header labels and wires the ListView callbacks
 * so rows are spawned from pfbListItem through the shared game-object pool as needed and recycled
 * when they leave the list. It then builds a pinned row for the local player under trSelfRankRoot.
 * The pinned row combines the reply's myRank and myScore with data from the player and alliance
 * proxies, and is drawn in the highlight style. OnDestroy clears the list and returns the pinned
 * row to the pool under the prefab's name.
 */
using UnityEngine;
using System;

public class TournamentPlayerRankDialog : GUIDialog
{
    private const string I18N_TITLE = "dialog.tournament_leaderboard.title";
    private const string I18N_CATEGORY_RANK = "dialog.tournament_leaderboard.ranking";
    private const string I18N_CATEGORY_PLAYER = "dialog.tournament_leaderboard.player";
    private const string I18N_CATEGORY_ALLIANCE = "dialog.tournament_leaderboard.alliance";
    private const string I18N_CATEGORY_SCORE = "dialog.tournament.score";
    
    /// <summary>
    /// Given to each spawned rank row through Init. Its value is read when a row is spawned, so it
    /// should be assigned before ReloadData or scrolling creates rows.
    /// </summary>
    public Action<proto_structs.TournamentPlayerRankInfo> hdlItemClick;

    public UILabel lblTitle;
    public UILabel lblCategoryRank;
    public UILabel lblCategoryPlayer;
    public UILabel lblCategoryAlliance;
    public UILabel lblCategoryScore;
    public ListView lsvPlayerRank;
    public TournamentPlayerRankListItem pfbListItem;
    public Transform trSelfRankRoot;

    private TournamentPlayerRankListItem selfRank;
    private proto_structs.RpTournamentPlayerRankList vo;

    public void SetData(proto_structs.RpTournamentPlayerRankList vo)
    {
        this.vo = vo;
        lblTitle.text = DI18n.T(I18N_TITLE);
        lblCategoryRank.text = DI18n.T(I18N_CATEGORY_RANK);
        lblCategoryPlayer.text = DI18n.T(I18N_CATEGORY_PLAYER);
        lblCategoryAlliance.text = DI18n.T(I18N_CATEGORY_ALLIANCE);
        lblCategoryScore.text = DI18n.T(I18N_CATEGORY_SCORE);

        // Every row is a fixed 62 units tall. The row count is read from the list passed to this
        // call.
        lsvPlayerRank.getItemHeightHandler = (idx) => 62f;
        lsvPlayerRank.getItemCountHandler = () => vo.rankList.Count;
        lsvPlayerRank.getItemHandler = (idx) =>
        {
            // Rows come from the pool, so Init and SetData here overwrite whatever a previous use
            // left. returnItemHandler clears both before recycling.
            var item = App.GameObjectPool.SpawnGo(pfbListItem.gameObject).GetComponent<TournamentPlayerRankListItem>();
            item.Init(hdlItemClick);
            item.SetData(vo.rankList[idx], false);
            return item.gameObject;
        };
        lsvPlayerRank.returnItemHandler = (go, idx) =>
        {
            var item = go.GetComponent<TournamentPlayerRankListItem>();
            item.Clear();
            // Recycled under the prefab's name, which is the same key OnDestroy uses for the
            // pinned row.
            App.GameObjectPool.RecycleGo(pfbListItem.name, go);
        };
        // Rows are fully filled when spawned, so there is no separate refresh step.
        lsvPlayerRank.updateItemDataHandler = (go, idx) => { };
        lsvPlayerRank.ResetPosition();
        lsvPlayerRank.ReloadData();

        // The pinned row is spawned once and reused across repeated SetData calls.
        if (null == selfRank)
        {
            selfRank = App.GameObjectPool.SpawnGo(pfbListItem.gameObject).GetComponent<TournamentPlayerRankListItem>();
            Utils.AddChildAndReset(trSelfRankRoot.gameObject, selfRank.gameObject);
        }

        var player = App.ProxyMgr.PlayerProxy.player;
        // The reply supplies only the local player's rank and score. Name, level, id, camp and
        // alliance come from local proxies.
        var selfInfo = new proto_structs.TournamentPlayerRankInfo();
        selfInfo.rank = vo.myRank;
        selfInfo.score = vo.myScore;
        selfInfo.name = player.name;
        selfInfo.level = player.level;
        selfInfo.playerId = player.id;
        selfInfo.campType = player.campType;
        if (App.ProxyMgr.AllianceProxy.HasAlliance())
        {
            selfInfo.allianceName = App.ProxyMgr.AllianceProxy.allianceInfo.name;
            selfInfo.allianceTag = App.ProxyMgr.AllianceProxy.allianceInfo.tag;
            selfInfo.allianceFlag = App.ProxyMgr.AllianceProxy.allianceInfo.flag;
        }
        else
        {
            // An empty alliance name makes the row show N/A and hide its banner. Tag and flag are
            // left unset.
            selfInfo.allianceName = string.Empty;
        }
        // Passing true selects the highlight colours for the player's own row.
        selfRank.SetData(selfInfo, true);
    }

    private void OnDestroy()
    {
        lsvPlayerRank.Clear();
        if (null != selfRank)
        {
            App.GameObjectPool.RecycleGo(pfbListItem.name, selfRank.gameObject);
        }
    }
}
