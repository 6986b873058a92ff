/*
 * Shows the settings dialog with five tabs: game settings, account, community links, gift code and
 * contact. Each tab handler activates its own subview and deactivates the others. The mediator
 * assigns the callback fields before calling Init. It then calls RefreshGameSettings,
 * RefreshAccountInfos and RefreshOfficalInfo, which create copies of the templates or set label
 * text from the data it built. Group widgets are kept by name in _groups so RefreshSettingData can
 * redraw one group later. Two tabs can be hidden by application function flags, which
 * SetHiddenItem applies at Start and the tab handlers check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using proto_structs;

public class GameSettingView : GUIView, IEventMenuView
{
    public GameObject gameSettingGroupTemplate;
    public GameObject accountInfoTemplate;

    public GameObject scrollRegion;
    public GameObject dragContent;
    public GameObject accountInfoRegion;

    public GameObject btnSubmitGiftCode;

    public UIInput giftcodeInput;

    public UILabel giftcodeInfo;

    public UILabel lblGameSetting;
    public UILabel lblAccount;
    public UILabel lblTitle;
    
    /// <summary>
    /// Vertical gap between setting groups in RefreshGameSettings; it is added after every group
    /// and taken back once after the last one.
    /// </summary>
    public float gameSettingYInterval = 30f;
    /// <summary>
    /// Horizontal gap between account rows in RefreshAccountInfos.
    /// </summary>
    public float accountInfoXInterval = 25f;


    public Color validatedColor;
    public Color invalidatedColor;

    public UILabel lblTglGameSetting;
    public UILabel lblTglAccount;
    public UILabel lblTglOfficalInfo;
    public UILabel lblTgGiftcodeInfo;


    public UILabel lblOfficalInfoTitle;
    public UILabel lblWebsite;
    public UILabel lblFacebook;
    public UILabel lblTwitter;
    public UILabel lblForum;

    public UILabel lblBtnSubmmitGiftCode;

    /// <summary>
    /// Colours wrapped around each community link label in RefreshOfficalInfo: the first goes
    /// before the caption, the second before the link.
    /// </summary>
    public Color colOfficalFront;
    public Color colOfficalEnd;

    public CategoryItem gameSettingItem;
    public CategoryItem accountItem;
    public CategoryItem officalInfoItem;
    public CategoryItem giftcodeInfoItem;
    public CategoryItem contactGMItem;

    public GameObject gameSettingSubview;
    public GameObject accountSubview;
    public GameObject officalInfoSubView;
    public GameObject giftcodeInfoSubView;
    public GameObject contactGMSubView;

    /// <summary>
    /// Set by the mediator. Init's click lambdas read these fields only at click time, so they must
    /// be assigned before a link label is clicked.
    /// </summary>
    public Action hdlBtnWebsiteClicked;
    public Action hdlBtnFaceBookClicked;
    public Action hdlBtnTwitterClicked;
    public Action hdlBtnForumClicked;
    /// <summary>
    /// Receives the raw input text; an empty code is passed on and is filtered out by the
    /// mediator's handler.
    /// </summary>
    public Action<string> hldCDKeyClicked;

    /// <summary>
    /// Group widgets from the last RefreshGameSettings, keyed by the mediator's group names, used
    /// for single-group redraws.
    /// </summary>
    private Dictionary<string, GameSettingGroup> _groups = new Dictionary<string, GameSettingGroup>();

    /// <summary>
    /// Makes the four community link labels clickable, each forwarding to its handler field.
    /// </summary>
    public void Init()
    {
        
        UIEventListener.Get(lblWebsite.gameObject).onClick = ((GameObject go) =>
        {
            hdlBtnWebsiteClicked();
        });
        UIEventListener.Get(lblFacebook.gameObject).onClick = ((GameObject go) =>
        {
            hdlBtnFaceBookClicked();
        });
        UIEventListener.Get(lblTwitter.gameObject).onClick = ((GameObject go) =>
        {
            hdlBtnTwitterClicked();
        });
        UIEventListener.Get(lblForum.gameObject).onClick = ((GameObject go) =>
        {
            hdlBtnForumClicked();
        });
    }

    /// <summary>
    /// Sets the localized captions, wires the tab selection handlers, clears the gift-code input
    /// and opens on the game-settings tab, then hides or moves tabs according to the function
    /// flags.
    /// </summary>
    private void Start()
    {
        this.lblTitle.text = DI18n.T("dialog.setting.title");

        this.lblAccount.text = DI18n.T("dialog.setting.account");

        this.lblTglGameSetting.text = DI18n.T("dialog.setting.game_performance");
        this.lblTglAccount.text = DI18n.T("dialog.setting.account");
        this.lblTglOfficalInfo.text = DI18n.T("dialog.option.community");
        this.lblTgGiftcodeInfo.text = DI18n.T("dialog.setting.gifcode");

        this.lblBtnSubmmitGiftCode.text = DI18n.T("button.use");

        this.gameSettingItem.catSelHandler = OnGameSettingSelected;
        this.accountItem.catSelHandler = OnAccountSelected;
        this.officalInfoItem.catSelHandler = OnOfficalInfoSelected;
        this.giftcodeInfoItem.catSelHandler = OnGiftCodeInfoSelected;
        this.contactGMItem.catSelHandler = OnContactGMSelected;

        this.giftcodeInput.defaultText = DI18n.T("dialog.setting.gifcode.default");
        this.giftcodeInput.value = string.Empty;

        this.giftcodeInfo.text = DI18n.T("dialog.setting.gifcode.info");

        this.gameSettingSubview.SetActive(true);
        this.accountSubview.SetActive(false);
        this.officalInfoSubView.SetActive(false);
        gameSettingItem.Check(true);
        accountItem.Check(false);
        officalInfoItem.Check(false);
        giftcodeInfoItem.Check(false);
        this.giftcodeInfoSubView.SetActive(false);
        SetHiddenItem();
        contactGMItem.Check(false);
        this.contactGMSubView.SetActive(false);
    }

    /// <summary>
    /// Every tab handler follows the same pattern. The community and gift-code items are touched
    /// only when they are not hidden, because SetHiddenItem may have deactivated them.
    /// </summary>
    public void OnGameSettingSelected(object param)
    {

        this.gameSettingSubview.SetActive(true);
        gameSettingItem.Check(true);
        this.accountSubview.SetActive(false);
        accountItem.Check(false);

        if (!IsOfficialHidden)
        {
            officalInfoItem.Check(false);
            this.officalInfoSubView.SetActive(false);
        }

        if (!IsGiftCodeHidden)
        {
            giftcodeInfoItem.Check(false);
            this.giftcodeInfoSubView.SetActive(false);
        }

        contactGMItem.Check(false);
        this.contactGMSubView.SetActive(false);
    }

    public void OnAccountSelected(object param)
    {
        this.gameSettingSubview.SetActive(false);
        gameSettingItem.Check(false);
        this.accountSubview.SetActive(true);
        accountItem.Check(true);

        if (!IsOfficialHidden)
        {
            officalInfoItem.Check(false);
            this.officalInfoSubView.SetActive(false);
        }

        if (!IsGiftCodeHidden)
        {
            giftcodeInfoItem.Check(false);
            this.giftcodeInfoSubView.SetActive(false);
        }

        contactGMItem.Check(false);
        this.contactGMSubView.SetActive(false);
    }

    /// <summary>
    /// This tab's own item and subview are activated only while the community tab is not hidden.
    /// </summary>
    public void OnOfficalInfoSelected(object param)
    {
        this.gameSettingSubview.SetActive(false);
        gameSettingItem.Check(false);
        this.accountSubview.SetActive(false);
        accountItem.Check(false);

        if (!IsOfficialHidden)
        {
            officalInfoItem.Check(true);
            this.officalInfoSubView.SetActive(true);
        }

        if (!IsGiftCodeHidden)
        {
            giftcodeInfoItem.Check(false);
            this.giftcodeInfoSubView.SetActive(false);
        }

        contactGMItem.Check(false);
        this.contactGMSubView.SetActive(false);
    }

    public void OnGiftCodeInfoSelected(object param)
    {
        this.gameSettingSubview.SetActive(false);
        gameSettingItem.Check(false);
        this.accountSubview.SetActive(false);
        accountItem.Check(false);
        
        if (!IsOfficialHidden)
        {
            officalInfoItem.Check(false);
            this.officalInfoSubView.SetActive(false);
        }

        if (!IsGiftCodeHidden)
        {
            giftcodeInfoItem.Check(true);
            this.giftcodeInfoSubView.SetActive(true);
        }

        contactGMItem.Check(false);
        this.contactGMSubView.SetActive(false);
    }

    public void OnContactGMSelected(object param)
    {
        this.gameSettingSubview.SetActive(false);
        gameSettingItem.Check(false);
        this.accountSubview.SetActive(false);
        accountItem.Check(false);

        if (!IsOfficialHidden)
        {
            officalInfoItem.Check(false);
            this.officalInfoSubView.SetActive(false);
        }

        if (!IsGiftCodeHidden)
        {
            giftcodeInfoItem.Check(false);
            this.giftcodeInfoSubView.SetActive(false);
        }
        
        contactGMItem.Check(true);
        this.contactGMSubView.SetActive(true);
    }

    /// <summary>
    /// Lays rows out left to right starting at (35, -250). Each next x is the previous x plus that
    /// row's anchor width plus accountInfoXInterval, so with width 200 and gap 25 the second row
    /// starts at 260.
    /// </summary>
    public void RefreshAccountInfos(List<GameSettingMgr.AccountInfo> infos)
    {
        float horizontalOffset = 35f;
        
        float vertialOffset = -250f;
        foreach (var info in infos)
        {
            GameObject accountInfo = GameObject.Instantiate(accountInfoTemplate) as GameObject;
            accountInfo.SetActive(true);
            accountInfo.GetComponent<AccountItem>().SetData(info);
            accountInfo.GetComponent<GUIAnchor>().Position = new Vector2(horizontalOffset, vertialOffset);
            Utils.AddChildAndReset(accountInfoRegion, accountInfo);

            horizontalOffset += accountInfo.GetComponent<GUIAnchor>().Width + accountInfoXInterval;
        }
    }

    public void RefreshGameSettings(Dictionary<string, List<GameSettingMgr.GameSettingInfo>> infosMap)
    {
        // Stacks groups downward. With heights 100 and 200 and gap 30 they sit at 0 and -130 and
        // the offset ends at -360; adding the trailing gap back gives -330, so the drag content
        // height is 330 = 100 + 30 + 200.
        float verticalOffset = 0 ;
        _groups.Clear();

        foreach (var pair in infosMap)
        {
            GameObject settingInfo = GameObject.Instantiate(gameSettingGroupTemplate) as GameObject;
            settingInfo.SetActive(true);

            GameSettingGroup group = settingInfo.GetComponent<GameSettingGroup>();
            // Stored under the same group name the mediator used, which RefreshSettingData later
            // looks up.
            _groups[pair.Key] = group;
            group.SetData(pair.Key, pair.Value);
            settingInfo.GetComponent<GUIAnchor>().Position = new Vector2(0, verticalOffset);
            Utils.AddChildAndReset(scrollRegion, settingInfo);

            verticalOffset -= (settingInfo.GetComponent<GUIAnchor>().Height + gameSettingYInterval);
        }
        verticalOffset += gameSettingYInterval;
        dragContent.GetComponent<GUIAnchor>().Height = -verticalOffset;
    }

    /// <summary>
    /// Unknown group names and null widgets are ignored, so a call before RefreshGameSettings has
    /// filled _groups does nothing.
    /// </summary>
    public void RefreshSettingData(string groupName, List<GameSettingMgr.GameSettingInfo> info)
    {
        if (_groups.ContainsKey(groupName))
        {
            GameSettingGroup group = _groups[groupName];
            if (null != group)
            {
                group.RefreshGroupData(info);
            }
        }
    }

    /// <summary>
    /// Each link label reads: start colour, localized caption and colon, end colour, then [u] and
    /// the link. The caption uses colOfficalFront and the underlined link uses colOfficalEnd.
    /// </summary>
    public void RefreshOfficalInfo(GameSettingMgr.OfficalInfo officalInfo)
    {
        string frontColStr = Utils.ToHtmlColor(colOfficalFront);
        string endColStr = Utils.ToHtmlColor(colOfficalEnd);

        this.lblOfficalInfoTitle.text = DI18n.T("dialog.community.title");
        this.lblWebsite.text = frontColStr + DI18n.T("dialog.community.website") + ": " + endColStr + "[u]" + officalInfo.website;
        this.lblFacebook.text = frontColStr + DI18n.T("dialog.community.facebook") + ": " + endColStr + "[u]" + officalInfo.facebook;
        this.lblTwitter.text = frontColStr + DI18n.T("dialog.community.twitter") + ": " + endColStr + "[u]" + officalInfo.twitter;
        this.lblForum.text = frontColStr + DI18n.T("dialog.community.discuz") + ": " + endColStr + "[u]" + officalInfo.forum;
    }


    #region IEventMenuView implementation

    /// <summary>
    /// The dialog offers no event-menu entries and reports no footer; the footer and attach hooks
    /// do nothing.
    /// </summary>
    public List<EventMenuClick.EventMenuItemInfo> GetMenuInfos()
    {
        return new List<EventMenuClick.EventMenuItemInfo>();
    }

    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> setFooterHdl)
    {
        // none
    }

    public void AfterAttach()
    {
        // none
    }

    public bool HasFooter()
    {
        return false;
    }

    #endregion

    /// <summary>
    /// Forwards the current input text to hldCDKeyClicked when both the input and the handler
    /// exist; the text is not checked here.
    /// </summary>
    public void OnCDKeyUseClicked()
    {
        if (null != giftcodeInput)
        {
            string cdkey = giftcodeInput.value;
            if (null != hldCDKeyClicked)
            {
                hldCDKeyClicked(cdkey);
            }
        }
    }

    /// <summary>
    /// Opens the contact service through the platform delegate.
    /// </summary>
    public void OnBtnContactGMClicked()
    {
        WELTEVELPlatformDelegate.CallZendesk();
    }

    /// <summary>
    /// Function flag ids: 2 for the community tab and 1 for the gift-code tab, read from the
    /// application proxy each time the property is accessed.
    /// </summary>
    private bool IsOfficialHidden
    {
        get
        {
            return App.ProxyMgr.ApplicationProxy.IsFunctionHidden(2);
        }
    }

    private bool IsGiftCodeHidden
    {
        get
        {
            return App.ProxyMgr.ApplicationProxy.IsFunctionHidden(1);
        }
    }

    /// <summary>
    /// When only the community tab is hidden, the gift-code tab takes its anchor position so no gap
    /// is left, and its layout is refreshed at once. In the other hidden cases the tab items are
    /// just deactivated, and when neither is hidden nothing changes.
    /// </summary>
    private void SetHiddenItem()
    {
        if (IsOfficialHidden && !IsGiftCodeHidden)
        {
            // 官网隐藏, 礼包码可见的情况
            GUIAnchor officalInfoItemAnchor = this.officalInfoItem.gameObject.GetComponent<GUIAnchor>();
            GUIAnchor giftcodeInfoItemAnchor = this.giftcodeInfoItem.gameObject.GetComponent<GUIAnchor>();

            Vector2 officalPos = officalInfoItemAnchor.Position;
            giftcodeInfoItemAnchor.Position = officalPos;
            giftcodeInfoItemAnchor.SetDirty();
            giftcodeInfoItemAnchor.UpdateToAnchor();
            giftcodeInfoItemAnchor.ForceUpdateLayouts(false);
            officalInfoItem.gameObject.SetActive(false);
        }
        else if (!IsOfficialHidden && IsGiftCodeHidden)
        {
            // 官网可见, 礼包码隐藏的情况
            giftcodeInfoItem.gameObject.SetActive(false);
        }
        else if (IsOfficialHidden && IsGiftCodeHidden)
        {
            // 官网隐藏, 礼包码隐藏的情况
            giftcodeInfoItem.gameObject.SetActive(false);
            officalInfoItem.gameObject.SetActive(false);
        }
    }
}
