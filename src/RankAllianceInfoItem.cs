/*
 * Fills one row of the alliance ranking with an alliance's name, info value, camp icon, banner and
 * rank. InitBanner clones the banner template under bannerRoot and must run before SetData, which
 * sets the flag on that banner. SetData keeps the shown data in vo.
 */
using UnityEngine;
using proto_structs;

public class RankAllianceInfoItem : MonoBehaviour
{
    #region View Compoment

    public UILabel lblName;
    public UILabel lblRank;
    public UISprite sprRank;
    public GameObject sprRankRoot;

    public UILabel lblCamp;
    public UILabel lblInfo;
    public UISprite sprCampIcon;

    public GameObject bannerRoot;
    private AllianceBanner objFlag;
    public GameObject allianceBannerTemplate;

    #endregion

    #region some display data
    private string[] rankSpriteNames = new string[]
    {
        "icon_1st",
        "icon_2nd",
        "icon_3rd"
    };

    private Color[] rankInfoBackColor = new Color[]
    {
        new Color(255/255.0f,150/255.0f,0/255.0f),
        new Color(202/255.0f,160/255.0f,92/255.0f)   ,
        new Color(163/255.0f,129/255.0f,45/255.0f) 
    };


    #endregion

    private AllianceRankInfo mVO;
    public AllianceRankInfo vo
    {
        get { return mVO; }
    }

    /// <summary>
    /// Creates a new banner on every call, so it is meant to be called once per row.
    /// </summary>
    public void InitBanner()
    {
        var obj = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
        objFlag = obj.GetComponent<AllianceBanner>();
        Utils.AddChildAndReset(bannerRoot, objFlag.gameObject, true, true);
    }

    /// <summary>
    /// Ranks above 2000 show the out-of-leaderboard text, ranks 4 to 2000 show the number, and
    /// lower ranks show a medal sprite. So rank 1 picks icon_1st, and rank 3 picks icon_3rd.
    /// </summary>
    public void SetData(AllianceRankInfo vo)
    {
        mVO = vo;

        lblName.text = App.ProxyMgr.RankListProxy.GetAllianceText(vo.tag, vo.name);
        lblInfo.text = vo.info.ToString();
        // The camp value is used directly as an index into the camp icon table.
        sprCampIcon.spriteName = RankListProxy.CampIcon[vo.camp];
        objFlag.SetFlagStr(vo.flag);

        if (vo.rank > 2000)
        {
            lblRank.gameObject.SetActive(true);
            sprRankRoot.gameObject.SetActive(false);
            lblRank.text = DI18n.T("common.out_of_leaderboard");
        }
        else if (vo.rank > 3)
        {
            lblRank.gameObject.SetActive(true);
            sprRankRoot.gameObject.SetActive(false);
            lblRank.text = vo.rank.ToString();
        }
        else
        {
            lblRank.gameObject.SetActive(false);
            sprRankRoot.gameObject.SetActive(true);
            sprRank.spriteName = rankSpriteNames[vo.rank - 1];
        }
    }
}
