/*
 * Renders one leaderboard row from a TournamentPlayerRankInfo and relays clicks on it. SetData
 * chooses between a medal icon for the top three and a numeric label, then fills the name, camp
 * icon, alliance text and banner. It finishes by picking a highlighted or normal colour scheme.
 * Init and Clear set and drop the click callback and the row data, which pooled reuse depends on.
 */
using UnityEngine;
using System;

public class TournamentPlayerRankListItem : MonoBehaviour
{
    public Action<proto_structs.TournamentPlayerRankInfo> hdlSelfClick;

    public UISprite sprRank;
    public UISprite sprRankBg;
    public UILabel lblRank;
    public UILabel lblPlayerName;
    public UISprite sprCamp;
    public Transform trBannerRoot;
    public UILabel lblAllianceName;
    public UILabel lblScore;
    public AllianceBanner pfbBanner;

    private AllianceBanner banner;
    private proto_structs.TournamentPlayerRankInfo vo;

    public void SetData(proto_structs.TournamentPlayerRankInfo vo, bool isSpecial)
    {
        this.vo = vo;
        // A score of zero or less counts as unranked. Such a row shows N/A instead of its rank,
        // even when the rank is 1 to 3.
        var hasRank = vo.score > 0;

        // The banner is created once per row and kept across SetData calls, including when the row
        // is reused from the pool.
        if (null == banner)
        {
            banner = Instantiate(pfbBanner);
            Utils.AddChildAndReset(trBannerRoot.gameObject, banner.gameObject);
        }

        // Example: score 500 with rank 2 shows the icon_2nd medal and hides the label. Score 500
        // with rank 7 shows the label 7. Score 0 shows N/A.
        if (hasRank && vo.rank <= 3)
        {
            Utils.SetActive(sprRank.gameObject, true);
            Utils.SetActive(sprRankBg.gameObject, true);
            Utils.SetActive(lblRank.gameObject, false);
            switch (vo.rank)
            {
                case 1:
                    sprRank.spriteName = "icon_1st";
                    break;

                case 2:
                    sprRank.spriteName = "icon_2nd";
                    break;

                case 3:
                    sprRank.spriteName = "icon_3rd";
                    break;

                default:
                    break;
            }
        }
        else
        {
            Utils.SetActive(sprRank.gameObject, false);
            Utils.SetActive(sprRankBg.gameObject, false);
            Utils.SetActive(lblRank.gameObject, true);
            lblRank.text = hasRank ? vo.rank.ToString() : "N/A";
        }

        lblPlayerName.text = vo.name;
        // campType is cast to an int and used as an index into RankListProxy.CampIcon.
        sprCamp.spriteName = RankListProxy.CampIcon[(int)vo.campType];
        if (string.IsNullOrEmpty(vo.allianceName))
        {
            lblAllianceName.text = "N/A";
            Utils.SetActive(banner.gameObject, false);
        }
        else
        {
            // Example: tag ABC and name Lions display as [ABC]Lions.
            lblAllianceName.text = "[" + vo.allianceTag + "]" + vo.allianceName;
            Utils.SetActive(banner.gameObject, true);
            banner.SetFlagStr(vo.allianceFlag);
        }

        lblScore.text = vo.score.ToString();

        // Special rows use one gold tint on all four labels. Normal rows use a light cream for
        // rank and name and a muted tan for alliance and score.
        if (isSpecial)
        {
            lblRank.color = new Color(0xfa / 255f, 0xBB / 255f, 0x2f / 255f);
            lblPlayerName.color = new Color(0xfa / 255f, 0xbb / 255f, 0x2f / 255f);
            lblAllianceName.color = new Color(0xfa / 255f, 0xbb / 255f, 0x2f / 255f);
            lblScore.color = new Color(0xfa / 255f, 0xbb / 255f, 0x2f / 255f);
        }
        else
        {
            lblRank.color = new Color(255 / 255f, 248 / 255f, 202 / 255f);
            lblPlayerName.color = new Color(255 / 255f, 248 / 255f, 202 / 255f);
            lblAllianceName.color = new Color(196 / 255f, 181 / 255f, 150 / 255f);
            lblScore.color = new Color(196 / 255f, 181 / 255f, 150 / 255f);
        }
    }

    /// <summary>
    /// Click target for the row. Passes the current row data to the callback set by Init, and does
    /// nothing when no callback is set.
    /// </summary>
    public void OnSelfClick()
    {
        if (null != hdlSelfClick)
        {
            hdlSelfClick(vo);
        }
    }

    public void Init(Action<proto_structs.TournamentPlayerRankInfo> callback)
    {
        hdlSelfClick = callback;
    }

    /// <summary>
    /// Called before the row goes back to the pool, so a recycled row carries no stale data or
    /// handler.
    /// </summary>
    public void Clear()
    {
        vo = null;
        hdlSelfClick = null;
    }
}
