/*
 * Fills one leaderboard row with player name, score, alliance text and banner, and a rank shown as
 * a medal sprite for the top three or as text otherwise. The banner is instantiated from its
 * template on the first SetData call and reused afterwards.
 */
using UnityEngine;
using proto_structs;

public class CampWarRankItem : MonoBehaviour
{
    public UILabel lblName;

    public UILabel lblRank;
    public UISprite sprRank;
    public GameObject sprRankRoot;

    public UILabel lblAlliance;
    public UILabel lblInfo;
    public GameObject bannerRoot;
    private AllianceBanner objFlag;

    public GameObject allianceBannerTemplate;

    private string[] rankSpriteNames = new string[]
    {
        "icon_1st",
        "icon_2nd",
        "icon_3rd",
    };

    public void initBanner()
    {
        if (objFlag == null)
        {
            GameObject objBanner = (GameObject)GameObject.Instantiate(allianceBannerTemplate);
            objFlag = objBanner.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot, objFlag.gameObject, true, true);
        }
    }

    public void SetData(FrontierFortressPlayerRank vo, int rank)
    {
        initBanner();

        lblName.text = vo.playerName;
        // The banner is shown only when the player has an alliance tag.
        if (!string.IsNullOrEmpty(vo.allianceTag))
        {
            objFlag.gameObject.SetActive(true);
            objFlag.SetFlagStr(vo.allianceFlag);
        }
        else
        {
            objFlag.gameObject.SetActive(false);
        }
        lblInfo.text = vo.score.ToString();
        lblAlliance.text = App.ProxyMgr.RankListProxy.GetAllianceText(vo.allianceTag, vo.allianceName);
        // Ranks above 2000 show the out-of-leaderboard text, ranks 4 to 2000 show the number, and
        // ranks 1 to 3 pick a sprite, for example rank 2 gives index 1. Ranks below 1 cannot index
        // the array.
        if (rank > 2000)
        {
            lblRank.gameObject.SetActive(true);
            sprRankRoot.gameObject.SetActive(false);
            lblRank.text = DI18n.T("common.out_of_leaderboard");
        }
        else if (rank > 3)
        {
            lblRank.gameObject.SetActive(true);
            sprRankRoot.gameObject.SetActive(false);
            lblRank.text = rank.ToString();
        }
        else
        {
            lblRank.gameObject.SetActive(false);
            sprRankRoot.gameObject.SetActive(true);
            sprRank.spriteName = rankSpriteNames[rank - 1];
        }
    }

    private Color[] rankInfoBackColor = new Color[]{
        new Color(255f / 255f, 150f / 255, 0),
        new Color(202f / 255f, 160f / 255f, 92f / 255f),
        new Color(163f / 255f, 129f / 255f, 45f / 255f)
    };

}
