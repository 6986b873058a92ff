/*
 * Shows a player's card: icon, level, and an alliance tag, title and banner when the player has an
 * alliance, plus a row of action buttons. The SetData overload that takes player info shows or
 * hides widgets by alliance membership, rebuilds the buttons from btnTemplate and fills in the
 * labels. The overload with no arguments hides all of it. The banner prefab loads on its own
 * through initBanner. UpdateBanner applies the stored flag string once both the banner and the
 * flag exist, so the load and the data can arrive in either order.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerOperateDialog : GUIDialog
{
    private string mBannerFlag = string.Empty;
    public GameObject bannerRoot;
    public LoadTexture texPlayerIcon;
    public UILabel lblPlayerName;
    public UILabel lblPlayerLevel;
    public GUIAnchor anchTitle;
    public UISprite sprTitle;
    public UILabel lblTitle;
    public Transform[] transBtnsPos;
    public GameObject objBtnParent;
    public AllianceBanner allianceBanner;
    public PlayerOperateFuncBtn btnTemplate;

    public void SetData(List<PlayerOperateMediator.PlayerOperateFuncBtnInfo> funcBtns, proto_structs.RpPlayerInfo playerInfo)
    {
        // Alliance membership decides whether the banner, tag and title show.
        bool hasAlliance = AllianceProxy.HasAlliance(playerInfo.allianceId);
        SetAllActive(true, hasAlliance);
        SetFuncBtns(funcBtns);

        if (hasAlliance)
        {
            mBannerFlag = playerInfo.allianceFlag;
            UpdateBanner();

            // The name gets the alliance tag in brackets: tag ABC and name Bob give "[ABC]Bob".
            lblPlayerName.text = "[" + playerInfo.allianceTag + "]" + playerInfo.playerName;
            // Each changed label's anchor is marked dirty so it lays itself out again around the
            // new text.
            lblPlayerName.GetComponent<GUIAnchor>().SetDirty();

            lblTitle.text = AllianceProxy.getTitle(playerInfo.allianceTitle);
            lblTitle.GetComponent<GUIAnchor>().SetDirty();

            sprTitle.spriteName = AllianceProxy.getTitleIcon(playerInfo.allianceTitle);
            anchTitle.SetDirty();
        }
        else
        {
            lblPlayerName.text = playerInfo.playerName;
            lblPlayerName.GetComponent<GUIAnchor>().SetDirty();
        }

        texPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Middle, playerInfo.playerIcon);
        lblPlayerLevel.text = DI18n.T("common.level") + " " + playerInfo.playerLevel.ToString();
        lblPlayerLevel.GetComponent<GUIAnchor>().SetDirty();
    }

    /// <summary>
    /// 用于黑暗领域为空玩家的查看
    /// </summary>
    public void SetData()
    {
        SetAllActive(false, true);
    }

    /// <summary>
    /// The banner shows only when both flags are true. The title anchor changes only when
    /// withAlliance is true, so passing false leaves it in its previous state.
    /// </summary>
    private void SetAllActive(bool active, bool withAlliance)
    {
        Utils.SetActive(bannerRoot.gameObject, active && withAlliance);
        Utils.SetActive(texPlayerIcon.gameObject, active);
        Utils.SetActive(lblPlayerName.gameObject, active);
        Utils.SetActive(lblPlayerLevel.gameObject, active);
        Utils.SetActive(objBtnParent, active);
        if (withAlliance)
        {
            Utils.SetActive(anchTitle.gameObject, active);
            Utils.SetActive(bannerRoot.gameObject, active);
        }
    }

    private void SetFuncBtns(List<PlayerOperateMediator.PlayerOperateFuncBtnInfo> funcBtns)
    {
        // The old buttons are destroyed and then unparented.
        foreach (Transform child in objBtnParent.transform)
        {
            if (child != btnTemplate.transform)
            {
                Object.Destroy(child.gameObject);
            }
        }
        // Unity's Destroy takes effect at the end of the frame, so detaching at once keeps the old
        // buttons out of the parent before the new ones are added.
        objBtnParent.transform.DetachChildren();

        // Button i is placed at transBtnsPos[i], so the list must not be longer than transBtnsPos.
        for (int i = 0; i < funcBtns.Count; i++)
        {
            PlayerOperateFuncBtn funcBtn = Object.Instantiate(btnTemplate.gameObject).GetComponent<PlayerOperateFuncBtn>();

            funcBtn.hdlBtnClicked = funcBtns[i].hdlOnBtnClicked;
            Utils.SetActive(funcBtn.gameObject, true);
            Utils.AddChildAndReset(objBtnParent, funcBtn.gameObject, true, true);
            funcBtn.SetData(funcBtns[i].btnNameKey, funcBtns[i].btnSpriteName, transBtnsPos[i].localPosition);
        }
    }

    public void initBanner()
    {
        // Loads asynchronously. On success it parents the banner under bannerRoot and applies any
        // flag SetData already stored. On failure it only logs the error.
        App.ResMgr.LoadAsync<GameObject>(this, "AllianceBanner", 
            delegate(GameObject obj)
            {
                GameObject banner = Object.Instantiate(obj) as GameObject;
                allianceBanner = banner.GetComponent<AllianceBanner>();
                Utils.AddChildAndReset(bannerRoot, allianceBanner.gameObject, true, true);
                UpdateBanner();
            },
            delegate(string err)
            {
                UnityEngine.Debug.LogError("###Load AllianceBanner failed: " + err);
            });
    }

    private void UpdateBanner()
    {
        // Does nothing until the banner is loaded and a flag string has been set.
        if (allianceBanner == null || string.IsNullOrEmpty(mBannerFlag))
        {
            return;
        }
        else
        {
            allianceBanner.SetFlagStr(mBannerFlag);
        }
    }

    void OnDestroy()
    {
        // The prefab is unloaded only when allianceBanner is set.
        if (allianceBanner != null)
        {
            App.ResMgr.Unload("AllianceBanner", typeof(GameObject));
        }
    }
}
