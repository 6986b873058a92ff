/*
 * Fills the tournament alliance leaderboard with localized headers, a virtualized ListView whose
 * rows are spawned from and returned to the object pool, and a pinned row for the player's own
 * alliance. SetData may be called more than once: it rewires the list handlers to the new data and
 * reuses the pinned row. OnDestroy clears the list and hands the pinned row back to the pool.
 */
using UnityEngine;
using proto_structs;

public class TournamentAllianceRankDialog : GUIDialog {
    private const string                                        I18N_TITLE = "dialog.tournament_leaderboard.title";
    private const string                                        I18N_CATEGORY_RANK = "dialog.tournament_leaderboard.ranking";
    private const string                                        I18N_CATEGORY_ALLIANCE = "dialog.tournament_leaderboard.alliance";
    private const string                                        I18N_CATEGORY_SCORE = "dialog.tournament.score";

    /// <summary>
    /// Passed to each list row through Init, so clicking a row reports that row's
    /// TournamentAllianceRankInfo; the pinned self row is never given it.
    /// </summary>
    public System.Action<TournamentAllianceRankInfo>            hdlItemClick = null;

	public UILabel 												lblTitle;
	public UILabel 												lblCategoryRank;
	public UILabel 												lblCategoryAlliance;
	public UILabel 												lblCategoryScore;

    public ListView                                             lsvAllianceRank;

    public TournamentAllianceRankListItem                       pfbListItem;

    public Transform                                            trSelfRankRoot;

    private TournamentAllianceRankListItem                      selfRank = null;

	private RpTournamentAllianceRankList						vo;

	public void SetData(RpTournamentAllianceRankList vo) {

		this.vo = vo;
        lblTitle.text = DI18n.T(TournamentAllianceRankDialog.I18N_TITLE);
        lblCategoryRank.text = DI18n.T(TournamentAllianceRankDialog.I18N_CATEGORY_RANK);
		lblCategoryAlliance.text = DI18n.T(TournamentAllianceRankDialog.I18N_CATEGORY_ALLIANCE);
		lblCategoryScore.text = DI18n.T(TournamentAllianceRankDialog.I18N_CATEGORY_SCORE);

        // Every row is a fixed 62 units tall. The handlers capture the vo parameter, so the list
        // reads the data from the latest SetData.
        lsvAllianceRank.getItemHeightHandler = (idx) => {
            return 62.0f;
        };
        lsvAllianceRank.getItemCountHandler = () => {
            return vo.rankList.Count;
        };
        // Rows are fully populated when spawned here, which is why updateItemDataHandler is left
        // empty.
        lsvAllianceRank.getItemHandler = (idx) => {
            var go = App.GameObjectPool.SpawnGo(pfbListItem.gameObject, null);
            var li = go.GetComponent<TournamentAllianceRankListItem>() as TournamentAllianceRankListItem;
            li.Init(hdlItemClick);
            li.SetData(vo.rankList[idx], false);
            return li.gameObject;
        };
        // Clear drops the row's data and click callback before it returns to the pool under the
        // prefab name, so a reused row cannot report a stale entry.
        lsvAllianceRank.returnItemHandler = (go, idx) => {
            var li = go.GetComponent<TournamentAllianceRankListItem>() as TournamentAllianceRankListItem;
            li.Clear();
            App.GameObjectPool.RecycleGo(pfbListItem.name, go);
        };
        lsvAllianceRank.updateItemDataHandler = (go, idx) => {
        };
        lsvAllianceRank.ResetPosition();
        lsvAllianceRank.ReloadData();

        // The self row is spawned once and kept across SetData calls.
        if (null == this.selfRank) {
            this.selfRank = App.GameObjectPool.SpawnGo(pfbListItem.gameObject, null).GetComponent<TournamentAllianceRankListItem>();
            Utils.AddChildAndReset(trSelfRankRoot.gameObject, this.selfRank.gameObject);
        }

        // Rank and score come from the reply, while camp, name, tag and flag come from the player
        // and alliance proxies. The alliance info is read without a check, so the player is
        // expected to be in an alliance.
        var me = new TournamentAllianceRankInfo();
        me.rank = vo.myRank;
        me.score = vo.myScore;
        me.allianceCamp = App.ProxyMgr.PlayerProxy.player.campType;
        me.allianceName = App.ProxyMgr.AllianceProxy.allianceInfo.name;
        me.allianceTag = App.ProxyMgr.AllianceProxy.allianceInfo.tag;
        me.allianceFlag = App.ProxyMgr.AllianceProxy.allianceInfo.flag;
        this.selfRank.SetData(me, true);
	} //~func

    void OnDestroy() {
        lsvAllianceRank.Clear();
        if (null != this.selfRank) {
            App.GameObjectPool.RecycleGo(pfbListItem.name, this.selfRank.gameObject);
        }
    } //~func
}//~class
