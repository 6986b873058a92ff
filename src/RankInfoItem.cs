/*
 * Fills one row of the player ranking with a name, alliance text and banner, info value, camp icon
 * and rank. SetData creates the banner on first use and stores the data. AddListener hooks name
 * clicks, which send the row's player id to hdlOnPlayerNameClicked.
 */
using UnityEngine;
using proto_structs;
using System;

public class RankInfoItem : MonoBehaviour
{
    #region View Compoment

    public UILabel lblName;
    public UILabel lblRank;
    public UISprite sprRank;
    public GameObject sprRankRoot;
    public UILabel lblAlliance;
    public UILabel lblInfo;
    public UILabel lblCamp;
    public UISprite sprCampIcon;

    public GameObject bannerRoot;
    private AllianceBanner objFlag ;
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

    private RpPlayerRankInfo mVO;
    public RpPlayerRankInfo vo
    {
        get { return mVO; }
    }

    /// <summary>
    /// Receives the player id of this row when its name is clicked. It is only called if something
    /// has been assigned.
    /// </summary>
    public Action<string> hdlOnPlayerNameClicked;

    /// <summary>
    /// Clones the banner template only once, so repeated SetData calls on a reused row keep a
    /// single banner.
    /// </summary>
    public void initBanner() 
    {
        if (objFlag == null)
        {
            var obj = GameObject.Instantiate(allianceBannerTemplate) as GameObject;
            objFlag = obj.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot, objFlag.gameObject, true, true);
        }
    }

    /// <summary>
    /// Has to be called separately from SetData, or name clicks do nothing.
    /// </summary>
    public void AddListener()
    {
        UIEventListener.Get(lblName.gameObject).onClick = OnPlayerNameClicked;
    }

    public void SetData(RpPlayerRankInfo vo)
    {
        initBanner();

        mVO = vo;

        lblName.text = vo.name;
        // Players without an alliance tag, whether null or empty, get the banner hidden rather
        // than an empty flag.
        if (!string.IsNullOrEmpty(vo.allianceTag))
        {
            objFlag.gameObject.SetActive(true);
            objFlag.SetFlagStr(vo.allianceFlag);
        }
        else
        {
            objFlag.gameObject.SetActive(false);
        }
        lblInfo.text = vo.info.ToString();
        lblAlliance.text = App.ProxyMgr.RankListProxy.GetAllianceText(vo.allianceTag,vo.allianceName);
        sprCampIcon.spriteName = RankListProxy.CampIcon[vo.camp];

        // Uses the same rank display as the alliance rows: above 2000 is out of the leaderboard, 4
        // to 2000 shows the number, and 1 to 3 uses rankSpriteNames[rank - 1].
        if (vo.rank > 2000)
        {
            lblRank.gameObject.SetActive(true);
            sprRankRoot.gameObject.SetActive(false);
            lblRank.text = DI18n.T("common.out_of_leaderboard");
        }
        else if(vo.rank > 3)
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
    
    /// <summary>
    /// Reads the player id from the data set by the last SetData call.
    /// </summary>
    public void OnPlayerNameClicked(GameObject obj)
    {
        if (hdlOnPlayerNameClicked != null)
        {
            hdlOnPlayerNameClicked(mVO.playerId);
        }
    }
}
