/*
 * Renders one player row of the member leaderboard and forwards clicks with its data. It follows
 * the same medal, numeric rank and "N/A" rules as the alliance row but has no camp icon or banner.
 * Init and Clear attach and detach the click callback for pooled reuse.
 */
using UnityEngine;

public class TournamentMemberRankListItem : MonoBehaviour {
    public System.Action<proto_structs.TournamentPlayerRankInfo>    hdlSelfClick = null;

    public UISprite                                                 sprRank;
    public UISprite                                                 sprRankBg;
    public UILabel                                                  lblRank;
    public UILabel                                                  lblPlayerName;
    public UILabel                                                  lblScore;

    private proto_structs.TournamentPlayerRankInfo                  vo;

    public void SetData(proto_structs.TournamentPlayerRankInfo vo, bool isSpecial) {
        this.vo = vo;
        // A score of 0 or less means unranked, and the label then shows "N/A" whatever the rank.
        var showRank = vo.score > 0;

        // Ranks 1 to 3 with a positive score show a medal sprite and hide the number.
        if (showRank && vo.rank <= 3) {
            Utils.SetActive(sprRank.gameObject, true);
            Utils.SetActive(sprRankBg.gameObject, true);
            Utils.SetActive(lblRank.gameObject, false);
            switch (vo.rank) {
                case 1:
                    sprRank.spriteName = "icon_1st";
                    break;
                case 2:
                    sprRank.spriteName = "icon_2nd";
                    break;
                case 3:
                    sprRank.spriteName = "icon_3rd";
                    break;
            } //~switch
        } else {
            Utils.SetActive(sprRank.gameObject, false);
            Utils.SetActive(sprRankBg.gameObject, false);
            Utils.SetActive(lblRank.gameObject, true);
            lblRank.text = showRank ? vo.rank.ToString() : "N/A";
        } //~if

        lblPlayerName.text = vo.name;
        lblScore.text = vo.score.ToString();

        // The self row paints all three labels the same gold. Otherwise the rank and name share a
        // light tone and the score is duller. Colors are reset on each call, so pooled rows never
        // keep the gold.
        if (isSpecial) {
            lblRank.color = new Color(0.98039216f, 0.73333335f, 0.18431373f);
            lblPlayerName.color = new Color(0.98039216f, 0.73333335f, 0.18431373f);
            lblScore.color = new Color(0.98039216f, 0.73333335f, 0.18431373f);
        } else {
            lblRank.color = new Color(1.0f, 0.972549f, 0.7921569f, 1.0f);
            lblPlayerName.color = new Color(1.0f, 0.972549f, 0.7921569f, 1.0f);
            lblScore.color = new Color(0.76862746f, 0.70980394f, 0.5882353f, 1.0f);
        } //~if
    } //~func

    public void OnSelfClick() {
        if (null != this.hdlSelfClick) {
            this.hdlSelfClick(this.vo);
        }
    } //~func

    public void Init(System.Action<proto_structs.TournamentPlayerRankInfo> callback) {
        this.hdlSelfClick = callback;
    } //~func

    /// <summary>
    /// Called before the row goes back to the pool.
    /// </summary>
    public void Clear() {
        this.vo = null;
        this.hdlSelfClick = null;
    } //~func
}//~class
