/*
 * Fills the tournament leaderboard of alliance members with localized headers, a pooled
 * virtualized ListView of player rows, and a pinned row for the local player. SetData can run more
 * than once: it rewires the list to the new data and reuses the pinned row. OnDestroy clears the
 * list and returns the pinned row to the pool.
 */
using UnityEngine;
using proto_structs;

public class TournamentMemberRankDialog : GUIDialog {
    private const string                                        I18N_TITLE = "dialog.tournament_alliance_member.title";
    private const string                                        I18N_CATEGORY_RANK = "dialog.tournament_alliance_member.ranking";
    private const string                                        I18N_CATEGORY_PLAYER = "dialog.tournament_alliance_member.player";
    private const string                                        I18N_CATEGORY_SCORE = "dialog.tournament.score";

    /// <summary>
    /// Given to each list row through Init so a click reports that row's TournamentPlayerRankInfo;
    /// the pinned self row does not receive it.
    /// </summary>
    public System.Action<TournamentPlayerRankInfo>           hdlItemClick = null;

	public UILabel 												lblTitle;
	public UILabel 												lblCategoryRank;
	public UILabel 												lblCategoryPlayer;
	public UILabel 												lblCategoryScore;

    public ListView                                             lsvPlayerRank;

    public TournamentMemberRankListItem                       pfbListItem;

    public Transform                                            trSelfRankRoot;

    private TournamentMemberRankListItem                      selfRank = null;

	private RpTournamentMemberRankList vo;

	public void SetData(RpTournamentMemberRankList vo) {

		this.vo = vo;
        lblTitle.text = DI18n.T(TournamentMemberRankDialog.I18N_TITLE);
        lblCategoryRank.text = DI18n.T(TournamentMemberRankDialog.I18N_CATEGORY_RANK);
        lblCategoryPlayer.text = DI18n.T(TournamentMemberRankDialog.I18N_CATEGORY_PLAYER);
        lblCategoryScore.text = DI18n.T(TournamentMemberRankDialog.I18N_CATEGORY_SCORE);

        // Rows are a fixed 62 units tall. The handlers capture the vo parameter, so the list
        // always reflects the latest SetData.
        lsvPlayerRank.getItemHeightHandler = (idx) => {
            return 62.0f;
        };
        lsvPlayerRank.getItemCountHandler = () => {
            return vo.rankList.Count;
        };
        // Rows come from the pool and are fully populated here, so updateItemDataHandler has
        // nothing to do.
        lsvPlayerRank.getItemHandler = (idx) => {
            var go = App.GameObjectPool.SpawnGo(pfbListItem.gameObject, null);
            var li = go.GetComponent<TournamentMemberRankListItem>() as TournamentMemberRankListItem;
            li.Init(hdlItemClick);
            li.SetData(vo.rankList[idx], false);
            return li.gameObject;
        };
        // Clear drops the row's data and callback before it is recycled under the prefab name.
        lsvPlayerRank.returnItemHandler = (go, idx) => {
            var li = go.GetComponent<TournamentMemberRankListItem>() as TournamentMemberRankListItem;
            li.Clear();
            App.GameObjectPool.RecycleGo(pfbListItem.name, go);
        };
        lsvPlayerRank.updateItemDataHandler = (go, idx) => {
        };
        lsvPlayerRank.ResetPosition();
        lsvPlayerRank.ReloadData();

        // The self row is created once and then reused on later calls.
        if (null == this.selfRank) {
            this.selfRank = App.GameObjectPool.SpawnGo(pfbListItem.gameObject, null).GetComponent<TournamentMemberRankListItem>();
            Utils.AddChildAndReset(trSelfRankRoot.gameObject, this.selfRank.gameObject);
        }

        var myPlayer = App.ProxyMgr.PlayerProxy.player;
        var me = new TournamentPlayerRankInfo();
        me.rank = vo.myRank;
        me.score = vo.myScore;
        me.name = myPlayer.name;
        me.level = myPlayer.level;
        me.playerId = myPlayer.id;
        me.campType = myPlayer.campType;
        // Alliance fields are filled only when the player belongs to an alliance; otherwise the
        // name is empty and the tag and flag are left unset.
        if (App.ProxyMgr.AllianceProxy.HasAlliance()) {
            me.allianceName = App.ProxyMgr.AllianceProxy.allianceInfo.name;
            me.allianceTag = App.ProxyMgr.AllianceProxy.allianceInfo.tag;
            me.allianceFlag = App.ProxyMgr.AllianceProxy.allianceInfo.flag;
        } else {
            me.allianceName = string.Empty;
        }
        this.selfRank.SetData(me, true);
	} //~func

    void OnDestroy() {
        lsvPlayerRank.Clear();
        if (null != this.selfRank) {
            App.GameObjectPool.RecycleGo(pfbListItem.name, this.selfRank.gameObject);
        }
    } //~func
}//~class
