/*
 * Renders one alliance leaderboard row and forwards clicks together with its data. SetData draws a
 * medal for ranks 1 to 3, a numeric rank otherwise, or "N/A" when the score is not positive. It
 * also sets the camp icon, the banner, the "[tag]name" label, the score and a gold or normal color
 * scheme. Init and Clear attach and detach the click callback around pooled reuse.
 */
using UnityEngine;

public class TournamentAllianceRankListItem : MonoBehaviour {
    public System.Action<proto_structs.TournamentAllianceRankInfo>  hdlSelfClick = null;

    public UISprite                                                 sprRank;
    public UISprite                                                 sprRankBg;
    public UILabel                                                  lblRank;
    public UISprite                                                 sprCamp;
    public Transform                                                trBannerRoot;
    public UILabel                                                  lblAllianceName;
    public UILabel                                                  lblScore;

    public AllianceBanner                                           pfbBanner;

    private AllianceBanner                                          banner = null;

    private proto_structs.TournamentAllianceRankInfo                vo;

    public void SetData(proto_structs.TournamentAllianceRankInfo vo, bool isSpecial) {
        this.vo = vo;
        // A score of 0 or less counts as unranked, so even rank 1 shows "N/A".
        var showRank = vo.score > 0;

        // The banner is instantiated once per row and reused when a pooled row receives new data.
        if (null == this.banner) {
            this.banner = Instantiate(pfbBanner) as AllianceBanner;
            Utils.AddChildAndReset(trBannerRoot.gameObject, this.banner.gameObject);
        }
        this.banner.SetFlagStr(vo.allianceFlag);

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

        // allianceCamp is used directly as an index into RankListProxy.CampIcon.
        sprCamp.spriteName = RankListProxy.CampIcon[(int)vo.allianceCamp];
        // For example, tag "ABC" and name "Wolves" give "[ABC]Wolves".
        lblAllianceName.text = "[" + vo.allianceTag + "]" + vo.allianceName;
        lblScore.text = vo.score.ToString();

        // The special scheme paints all three labels the same gold, while the normal one keeps the
        // rank lighter than the name and score. Colors are reassigned on every call, so a pooled
        // row never keeps the previous scheme.
        if (isSpecial) {
            lblRank.color = new Color(0.98039216f, 0.73333335f, 0.18431373f);
            lblAllianceName.color = new Color(0.98039216f, 0.73333335f, 0.18431373f);
            lblScore.color = new Color(0.98039216f, 0.73333335f, 0.18431373f);
        } else {
            lblRank.color = new Color(1.0f, 0.972549f, 0.7921569f, 1.0f);
            lblAllianceName.color = new Color(0.76862746f, 0.70980394f, 0.5882353f, 1.0f);
            lblScore.color = new Color(0.76862746f, 0.70980394f, 0.5882353f, 1.0f);
        } //~if
    } //~func

    public void OnSelfClick() {
        if (null != this.hdlSelfClick) {
            this.hdlSelfClick(this.vo);
        }
    } //~func

    public void Init(System.Action<proto_structs.TournamentAllianceRankInfo> callback) {
        this.hdlSelfClick = callback;
    } //~func

    /// <summary>
    /// Called just before the row returns to the pool.
    /// </summary>
    public void Clear() {
        this.vo = null;
        this.hdlSelfClick = null;
    } //~func
}//~class
