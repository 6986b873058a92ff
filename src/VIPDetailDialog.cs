/*
 * Shows a VIP comparison dialog: two side-by-side panels of VIP tier perks and rewards, plus a
 * summary of the player's own tier, experience and the gold needed to advance. Init builds both
 * panels once from a template. SetCurrentLevel fills the summary and stores the player's level,
 * which SetData then uses to pick the summary's gold target whenever the panels are paged. Reward
 * lists come from the tier's table row and are turned into drop-item view models by
 * GetVipExtraAward. The arrow buttons only forward to handlers set from outside, and the pay
 * button closes this dialog before opening the payment dialog.
 */
using UnityEngine;

public class VIPDetailDialog : GUIDialog
{
    public UILabel lblTitle;
    public GameObject contentRegion;
    public GameObject detailItemTemplate;
    public GameObject leftButton;
    public GameObject rightButton;
    public UIProgressBar pbVIPExp;
    public UILabel lblCurrentVIPLevel;
    public UISprite sprCurrentVIPLevel;
    public UILabel lblVIPExp;
    public UILabel lblBuyMore;
    public UILabel lblUpgrade;
    public UILabel lblBuyMoreGoldValue;
    public UILabel lblNextVIPLevel;
    public UILabel lblGoToPay;
    public UISprite sprNextVIPLevel;
    public UILabel lblMaxLevel;
    public UIButton btnBuyMore;
    public GameObject goMaxLevel;
    public GameObject goBuyMore;
    public Color currentExpColor;
    public Color nextLvlExpColor;

    /// <summary>
    /// Stays 1 until SetCurrentLevel runs, so that call must come before SetData for the summary to
    /// match the player's real level.
    /// </summary>
    int currLevel = 1;
    private VIPDetailItem _leftItem;
    private VIPDetailItem _rightItem;

    /// <summary>
    /// OnLeftClick and OnRightClick invoke these without a null check, so both must be assigned
    /// before the arrow buttons can be pressed.
    /// </summary>
    public System.Action leftClickHandler;
    public System.Action rightClickHandler;

    private void InitString()
    {
        lblUpgrade.text = DI18n.T("dialog.vip.next_level");
        lblMaxLevel.text = DI18n.T("common.max_level");
        lblTitle.text = DI18n.T("dialog.vip.title");
        lblGoToPay.text = DI18n.T("button.payment");
    }

    /// <summary>
    /// Must run before SetData, which writes into the two panels created here. Calling it a second
    /// time adds another pair of panels.
    /// </summary>
    public void Init(int leftLevel, int rightLevel)
    {
        InitString();
        _leftItem = AddOneDetailItem(leftLevel, GUIAnchor.AnchorType.Left);
        _rightItem = AddOneDetailItem(rightLevel, GUIAnchor.AnchorType.Right);
    }

    public void SetCurrentLevel(int currentLevel, ulong currentLevelExp, ulong nextLevelExp)
    {
        currLevel = currentLevel;
        ulong needGolds = 0;
        lblCurrentVIPLevel.text = currentLevel.ToString();
        // Level 0 takes a fixed sprite name instead of looking up a table row for level 0.
        sprCurrentVIPLevel.spriteName = currentLevel > 0 ? GDSKit.vip.GetInstance(currentLevel).vip_icon : "vip_icon_0";
        // The max-level badge shows only when the level equals MaxVIPLevel exactly.
        goMaxLevel.SetActive(currentLevel == App.ProxyMgr.VIPProxy.MaxVIPLevel);
        if (currentLevel < App.ProxyMgr.VIPProxy.MaxVIPLevel)
        {
            goBuyMore.SetActive(true);
            // The text has two color-prefixed parts, the current experience and then "/" with the
            // next threshold, e.g. 1200/5000, each in its own configured color.
            lblVIPExp.text = Utils.ToHtmlColor(currentExpColor) + currentLevelExp.ToString() + Utils.ToHtmlColor(nextLvlExpColor) + "/" + nextLevelExp.ToString();
        }
        else
        {
            lblVIPExp.text = Utils.ToHtmlColor(currentExpColor) + DI18n.T("common.max_level");
            goBuyMore.SetActive(false);
        }
        // This is the fraction of the way to the next threshold, e.g. 1200 / 5000 = 0.24. When the
        // mediator calls this at max level, both values equal the max threshold, so the bar reads
        // 1.
        pbVIPExp.value = (float)currentLevelExp / nextLevelExp;
        needGolds = nextLevelExp - currentLevelExp;

        // Clamped so the next level never passes MaxVIPLevel: level 5 shows 6, and levels 11 and
        // 12 both show 12.
        int nextLvl = (currentLevel + 1) < App.ProxyMgr.VIPProxy.MaxVIPLevel ? currentLevel + 1 : App.ProxyMgr.VIPProxy.MaxVIPLevel;
        lblNextVIPLevel.text = nextLvl.ToString();
        sprNextVIPLevel.spriteName = GDSKit.vip.GetInstance(nextLvl).vip_icon;

        var values = new System.Collections.Generic.Dictionary<string, object>();
        values.Add("gold_count", needGolds.ToString());
        lblBuyMore.text = DI18n.T("dialog.vip.buy_more", values);
    }

    /// <summary>
    /// Refreshes both panels for the tiers being viewed. It then rewrites the summary's next-level
    /// target, experience text and gold needed, according to where the left tier sits relative to
    /// the player's level.
    /// </summary>
    public void SetData(int leftLevel, int rightLevel)
    {
        System.Collections.Generic.List<VIPProxy.VIPPropertyVO> lefts = App.ProxyMgr.VIPProxy.GetVIPProps(leftLevel);
        _leftItem.SetData(leftLevel, lefts, GetVipExtraAward(leftLevel));
        System.Collections.Generic.List<VIPProxy.VIPPropertyVO> rights = App.ProxyMgr.VIPProxy.GetVIPProps(rightLevel);
        _rightItem.SetData(rightLevel, rights, GetVipExtraAward(rightLevel));

        // Experience clamped by CurrentExp to at most the top threshold; all three branches below
        // use it.
        ulong vipExp = App.ProxyMgr.VIPProxy.CurrentExp(App.ProxyMgr.PlayerProxy.player.vipExperience);
        ulong needGolds = 0;
        var values = new System.Collections.Generic.Dictionary<string, object>();
        // Paging beyond the player's own level: the "next" target becomes the left-hand tier, so
        // the gold needed may cover more than one step.
        if (leftLevel > currLevel && currLevel > 0)
        {
            lblNextVIPLevel.text = leftLevel.ToString();
            sprNextVIPLevel.spriteName = GDSKit.vip.GetInstance(leftLevel).vip_icon;
            var nextVips = (ulong)GDSKit.vip.GetInstance(leftLevel).need_recharge_gold;
            if (currLevel < App.ProxyMgr.VIPProxy.MaxVIPLevel)
            {
                lblVIPExp.text = Utils.ToHtmlColor(currentExpColor) + vipExp.ToString() + Utils.ToHtmlColor(nextLvlExpColor) + "/" + nextVips.ToString();
            }
            else
            {
                lblVIPExp.text = Utils.ToHtmlColor(currentExpColor) + DI18n.T("common.max_level");
            }
            // Unsigned; gives the gold needed to reach leftLevel, e.g. 5000 - 1200 = 3800.
            needGolds = nextVips - vipExp;
            values.Clear();
            values.Add("gold_count", needGolds.ToString());
            lblBuyMore.text = DI18n.T("dialog.vip.buy_more", values);
        }
        else if (leftLevel <= currLevel && currLevel > 0)
        {
            if (currLevel < App.ProxyMgr.VIPProxy.MaxVIPLevel)
            {
                lblNextVIPLevel.text = (currLevel + 1).ToString();
                sprNextVIPLevel.spriteName = GDSKit.vip.GetInstance(currLevel + 1).vip_icon;
                var nextVips = (ulong)GDSKit.vip.GetInstance(currLevel + 1).need_recharge_gold;
                lblVIPExp.text = Utils.ToHtmlColor(currentExpColor) + vipExp.ToString() + Utils.ToHtmlColor(nextLvlExpColor) + "/" + nextVips.ToString();
                needGolds = nextVips - vipExp;
                values.Clear();
                values.Add("gold_count", needGolds.ToString());
                lblBuyMore.text = DI18n.T("dialog.vip.buy_more", values);
            }
            else
            {
            }
        }
        else if (currLevel == 0)
        {
            lblNextVIPLevel.text = leftLevel.ToString();
            sprNextVIPLevel.spriteName = GDSKit.vip.GetInstance(leftLevel).vip_icon;
            var nextVips = (ulong)GDSKit.vip.GetInstance(leftLevel).need_recharge_gold;
            lblVIPExp.text = Utils.ToHtmlColor(currentExpColor) + vipExp.ToString() + Utils.ToHtmlColor(nextLvlExpColor) + "/" + nextVips.ToString();
            needGolds = nextVips - vipExp;
            values.Clear();
            values.Add("gold_count", needGolds.ToString());
            lblBuyMore.text = DI18n.T("dialog.vip.buy_more", values);
        }
    }

    /// <summary>
    /// Clones the template, parents it under contentRegion with its transform reset, sets which
    /// side it anchors to, then fills it with the level's perks and rewards.
    /// </summary>
    private VIPDetailItem AddOneDetailItem(int level, GUIAnchor.AnchorType anchorType)
    {
        var item = Instantiate(detailItemTemplate);

        var anchor = contentRegion.GetComponent<GUIAnchor>();
        var itemAnchor = item.GetComponent<GUIAnchor>();
        var detailItem = item.GetComponent<VIPDetailItem>();

        Utils.AddChildAndReset(contentRegion, item, true, true);
        itemAnchor.anchorType = anchorType;

        System.Collections.Generic.List<VIPProxy.VIPPropertyVO> models = App.ProxyMgr.VIPProxy.GetVIPProps(level);
        item.SetActive(true);
        detailItem.SetData(level, models, GetVipExtraAward(level));
        return detailItem;
    }

    public void OnLeftClick()
    {
        leftClickHandler();
    }

    public void OnRightClick()
    {
        rightClickHandler();
    }

    public void OnGoToPayClick()
    {
        // Payment is opened from the afterClosed callback, so it is requested after this dialog's
        // close rather than alongside it.
        var closeReq = new GUIMgr.GUIDialogCloseRequest();
        closeReq.dialogId = dialogId;
        closeReq.waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly;
        closeReq.afterClosed = () =>
        {
            App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        };
        App.GUIMgr.CloseDialog(closeReq);
    }

    /// <summary>
    /// Builds one drop-item view model per entry of the tier's reward content, in table order. A
    /// level with no table row, or a row without reward content, gives an empty list.
    /// </summary>
    System.Collections.Generic.List<DropItemVO> GetVipExtraAward(int vipLevel)
    {
        var itemList = new System.Collections.Generic.List<DropItemVO>();
        if (GDSKit.vip.HasInstance(vipLevel))
        {
            var gds = GDSKit.vip.GetInstance(vipLevel);
            if (gds.vip_reward_content != null)
            {
                for (int i = 0; i < gds.vip_reward_content.Length; i++)
                {
                    var awardGds = gds.vip_reward_content[i];
                    DropItemVO dropItem = null;
                    // Reward types are 1 item, 2 general, 3 general fragment, and 4 to 7
                    // resources. Any other value matches no case, and a null entry is still
                    // appended.
                    switch (awardGds.reward_type)
                    {
                        case 1:
                            dropItem = new DropItemVO(DropItemVO.DropType.ITEM);
                            var temp = GDSKit.item.GetInstance(awardGds.reward_name);
                            dropItem.mItemInfo.iconName = temp.item_icon;
                            dropItem.mItemInfo.itemName = temp.item_name;
                            dropItem.isShowCount = true;
                            dropItem.isShowName = false;
                            dropItem.style = DropItemVO.DropStyle.CountBelowIcon;
                            dropItem.quality = temp.item_quality;
                            dropItem.count = awardGds.item_quantity;
                            break;
                        case 2:
                            dropItem = new DropItemVO(DropItemVO.DropType.GENERAL);
                            var generalStatsGds = App.GDSMgr.Getgeneral_stats(awardGds.reward_name);
                            // If the general is not found, the entry is still added with only its
                            // type set.
                            if (generalStatsGds != null)
                            {
                                dropItem.mGeneralInfo.name = generalStatsGds.general_name;
                                dropItem.isShowCount = true;
                                dropItem.isShowName = false;
                                dropItem.quality = generalStatsGds.general_quality;
                                dropItem.count = awardGds.item_quantity;
                                dropItem.style = DropItemVO.DropStyle.CountBelowIcon;
                            }
                            break;
                        case 3:
                            dropItem = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                            var fdata = App.GDSMgr.Getgeneral_fragment_state(awardGds.reward_name);
                            // A fragment is shown through the general it belongs to, so its name
                            // and quality come from that general's stats.
                            var gstate = App.GDSMgr.Getgeneral_stats(fdata.fragment_matching_general);
                            dropItem.mGeneralInfo.name = gstate.general_name;
                            dropItem.quality = gstate.general_quality;
                            dropItem.isShowName = false;
                            dropItem.isShowCount = true;
                            dropItem.style = DropItemVO.DropStyle.CountBelowIcon;
                            dropItem.count = awardGds.item_quantity;
                            break;
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            // Resources share one layout with quality 0 and differ only in icon,
                            // which the inner switch chooses.
                            dropItem = new DropItemVO(DropItemVO.DropType.RESOURCE);
                            dropItem.quality = 0;
                            dropItem.isShowCount = true;
                            dropItem.isShowName = false;
                            switch (awardGds.reward_type)
                            {
                                case 4:
                                    dropItem.mItemInfo.iconName = "item_less_food";
                                    break;
                                case 5:
                                    dropItem.mItemInfo.iconName = "item_less_wood";
                                    break;
                                case 6:
                                    dropItem.mItemInfo.iconName = "item_less_silver";
                                    break;
                                case 7:
                                    dropItem.mItemInfo.iconName = "item_gold";
                                    break;
                            }
                            dropItem.count = awardGds.item_quantity;
                            dropItem.style = DropItemVO.DropStyle.CountBelowIcon;
                            break;
                    }
                    itemList.Add(dropItem);
                }
            }
        }

        return itemList;
    }
}
