/*
 * Shows one alliance-shop row built from a shop config entry and the player's purchase record, and
 * turns a buy click into either a direct single purchase or a quantity dialog. SetData picks the
 * kind of goods by ware_type (1 item, 2 general, 3 fragment, anything else a resource keyed by
 * ware_id). It reads the owned amount from the matching proxy and computes how many purchases
 * remain. It stores the config, the built view model and the remaining count in fields that
 * OnBuyClick reads, so SetData must run before a click is handled.
 */
using UnityEngine;
using proto_structs;
using System;

public class AllianceShopItem : MonoBehaviour
{

    /// <summary>
    /// Icon widget that receives the DropItemVO built in SetData.
    /// </summary>
    public DropItem item;
    public UIButton btnBuy;
    public UILabel lblName;
    public UILabel lblCap;
    public UILabel lblOwn;
    public UILabel lblAllianceLv;
    public UILabel lblPrice;
    public UILabel lblBtnBuy;

    private GDSKit.alliance_shop _itemGds;
    private AllianceBuyRecord _record;
    private DropItemVO _vo;
    /// <summary>
    /// Remaining purchases from the last SetData call; OnBuyClick uses it to choose between the
    /// dialog and a direct buy.
    /// </summary>
    private int _capacity;

    public void SetData(GDSKit.alliance_shop itemGds, AllianceBuyRecord record)
    {
        _itemGds = itemGds;
        _record = record;

        DropItemVO vo = null;
        // Held as ulong because resource and gold amounts arrive as ulong; the item, general and
        // fragment counts are cast to it.
        ulong own_count = 0;

        if (itemGds.ware_content.ware_type == 1)
        {
            vo = new DropItemVO(DropItemVO.DropType.ITEM);
            var gds = GDSKit.item.GetInstance(itemGds.ware_content.ware_name);
            if (gds != null)
            {
                vo.mItemInfo.iconName = gds.item_icon;
                vo.mItemInfo.itemName = gds.item_name;
                vo.quality = gds.item_quality;
            }
            // GetItemCount returns 0 for names missing from the inventory cache.
            own_count = (ulong)App.ProxyMgr.PlayerItemProxy.GetItemCount(itemGds.ware_content.ware_name);
            lblName.text = DI18n.T("item." + itemGds.ware_content.ware_name + ".name");
        }
        else if (itemGds.ware_content.ware_type == 2)
        {
            vo = new DropItemVO(DropItemVO.DropType.GENERAL);
            var gds = App.GDSMgr.Getgeneral_stats(itemGds.ware_content.ware_name);
            vo.quality = gds.general_quality;
            vo.mGeneralInfo.name = itemGds.ware_content.ware_name;
            lblName.text = DI18n.T("general." + itemGds.ware_content.ware_name + ".name");

            // A general is either in the player's list or not, so the owned count is 1 or 0.
            own_count = (ulong)(App.ProxyMgr.GeneralProxy.GeneralList.generalList.Exists(g => g.name == itemGds.ware_content.ware_name) ? 1 : 0);
        }
        else if (itemGds.ware_content.ware_type == 3)
        {
            vo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
            // A fragment is resolved to its general through fragment_matching_general; quality,
            // name and owned count all come from that general.
            var gdsFragment = App.GDSMgr.Getgeneral_fragment_state(itemGds.ware_content.ware_name);
            var gds = App.GDSMgr.Getgeneral_stats(gdsFragment.fragment_matching_general);
            vo.quality = gds.general_quality;
            vo.mGeneralInfo.name = gds.general_name;
            lblName.text = DropItemVO.GetFragmentText(gds.general_name);
            own_count = (ulong)App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumberByGeneralName(gdsFragment.fragment_matching_general);
        }
        else
        {
            vo = new DropItemVO(DropItemVO.DropType.RESOURCE);
            // Resources are told apart by ware_id. An id outside 4 to 7 matches no case, so no
            // icon is set, the name label keeps its previous text and the owned count stays 0.
            switch (itemGds.ware_id)
            {
                case 4:
                    vo.mItemInfo.iconName = "item_less_food";
                    lblName.text = DI18n.T("common.food");
                    own_count = App.ProxyMgr.CityProxy.GetResourceULong(CityProxy.ResType.FOOD);
                    break;
                case 5:
                    vo.mItemInfo.iconName = "item_less_wood";
                    lblName.text = DI18n.T("common.wood");
                    own_count = App.ProxyMgr.CityProxy.GetResourceULong(CityProxy.ResType.WOOD);
                    break;
                case 6:
                    vo.mItemInfo.iconName = "item_less_silver";
                    lblName.text = DI18n.T("common.silver");
                    own_count = App.ProxyMgr.CityProxy.GetResourceULong(CityProxy.ResType.SILVER);
                    break;
                case 7:
                    vo.mItemInfo.iconName = "item_gold";
                    lblName.text = DI18n.T("common.gold");
                    own_count = App.ProxyMgr.PlayerProxy.player.gold;
                    break;
            }
        }

        // The icon shows neither count nor name because the row's own labels display them.
        vo.isShowCount = false;
        vo.isShowName = false;
        vo.style = DropItemVO.DropStyle.NoCount;

        // Resource entries keep the DropItemVO default quality of 1, since only the other branches
        // set it.
        lblName.color = Utils.getQualityColor(vo.quality);
        item.SetData(vo);

        // Example: ware_quantity 5 with a record of 2 gives 3; with no record it gives 5. If the
        // record exceeds the quantity, the value goes negative and is treated like 0 below.
        var capacity = itemGds.ware_content.ware_quantity - (record == null ? 0 : record.quantity);
        _capacity = capacity;

        lblCap.text = DI18n.T("dialog.alliance_shop.buy_enable") + ": " + capacity;

        lblAllianceLv.gameObject.SetActive(false);
        lblOwn.text = DI18n.T("common.own") + ": " + own_count.ToString();
        lblPrice.text = itemGds.ware_price.ToString();
        // The label and the enabled state both use capacity > 0, so a sold-out row shows the
        // bought text and cannot be pressed.
        lblBtnBuy.text = capacity > 0 ? DI18n.T("button.buy") : DI18n.T("button.bought");
        btnBuy.isEnabled = capacity > 0;   

        // Kept so the quantity dialog can show the same icon data.
        _vo = vo;     
    }

    public void OnBuyClick()
    {
        // Contribution points are checked first. When they are short, a confirmation opens whose
        // action closes the city info view and opens the alliance view on its Contribute menu, and
        // nothing is bought.
        if (App.ProxyMgr.PlayerProxy.player.playerContributePoints < (ulong)(_itemGds.ware_price * 1))
        {
            App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, new Tupple<string, string, Action>(DI18n.T("errors.contribute.lack"), DI18n.T("button.go_to"), () =>
            {
                App.GUIMgr.MainChrome.CloseCityInfoView();
                App.GUIMgr.MainChrome.OpenEventMenu(new object[] { 
                    GUIViewId.AllianceView, 
                    null, 
                    false, 
                    AllianceFuncMenuId.Contribute 
                });
            }));
            return;
        }

        // Above 1 the player picks an amount, capped at the remaining capacity. With exactly 1
        // left there is nothing to choose, so one unit is requested at once.
        if (_capacity > 1)
        {
            ItemOperationRequest param = new ItemOperationRequest();
            param.opType = ItemOperationType.AllianceBuy;
            param.allianceItem = _itemGds;
            param.allianceItemVO = _vo;
            param.maxAllianceBuyNum = _capacity;
            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, param);
        }
        else
        {
            // Sent without success or failure callbacks.
            App.ProxyMgr.PlayerItemProxy.BuyAllianceShopItem(_itemGds.ware_id, 1);
        }
    }
}
