/*
 * Turns one server black-market entry into display data. The constructor looks up the shop row by
 * the entry's key and works out how many more units can be bought and at what price. Then, by ware
 * type, it fills a ShopItemVO for the grid cell and a DropItemVO for the icon, reading names,
 * quality and the player's current holdings from config tables and proxies. Holdings are read only
 * once, at construction, so the mediator rebuilds these objects whenever they change. ShopItemVO
 * is the plain record handed to the cell's ShopItem.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using proto_structs;

//黑市的基本数据类
public class BlackMarketItemVO
{
    /// <summary>
    /// Config row for this ware. When the key has no row, every other field keeps its default, so
    /// canBuyCount stays 0 and CanBuy is false.
    /// </summary>
    public GDSKit.mystery_shop itemShopGDS;
    public ShopItemVO shopVo;
    public string icon = string.Empty;
    /// <summary>
    /// Remaining purchases: the row's ware_quantity minus what the server reports as already
    /// bought.
    /// </summary>
    public int canBuyCount;
    /// <summary>
    /// Price sent by the server, shown as the current price. The row's coin_price is shown beside
    /// it as the original price.
    /// </summary>
    public uint price;
    /// <summary>
    /// Index in the server list. The mediator sets it after construction and sends it back as the
    /// buy slot.
    /// </summary>
    public int position;
    public DropItemVO dropVo;
    public string desc;

    public BlackMarketItemVO(proto_structs.BlackMarketItem item)
    {
        // The server key is converted to int to find the config row.
        itemShopGDS = GDSKit.mystery_shop.GetInstance(Convert.ToInt32(item.key));

        if (itemShopGDS != null)
        {
            // Example: ware_quantity 5 and currentBuyQuantity 3 give canBuyCount 2. Once the limit
            // is reached it drops to 0 or below, which CanBuy treats as sold out.
            canBuyCount = itemShopGDS.ware_content.ware_quantity - (int)item.currentBuyQuantity;
            price = item.price;
            shopVo = new ShopItemVO();
            // ware_type selects where the display data comes from: 1 item, 2 general, 3 general
            // fragment, 4 to 7 resources. Any other value leaves shopVo fields at their defaults
            // and dropVo unset.
            switch (itemShopGDS.ware_content.ware_type)
            {
                case 1:
                    shopVo.mItemType = ShopItemVO.ItemType.ITEM;
                    dropVo = new DropItemVO(DropItemVO.DropType.ITEM);
                    var itemGds = GDSKit.item.GetInstance(itemShopGDS.ware_content.ware_name);
                    if (itemGds != null)
                    {
                        shopVo.icon = itemGds.item_icon;
                        // Localized name and description keys are built from the item's config
                        // name.
                        shopVo.itemName = DI18n.T("item." + itemGds.item_name + ".name");
                        shopVo.quality = itemGds.item_quality;
                        // How many of this item the player already holds, shown beside the ware.
                        shopVo.itemCnt = (ulong)App.ProxyMgr.PlayerItemProxy.GetItemCount(itemShopGDS.ware_content.ware_name);
                        shopVo.name = itemShopGDS.ware_content.ware_name;
                        desc = DI18n.T("item." + itemGds.item_name + ".desc");

                        dropVo.isShowCount = false;
                        dropVo.mItemInfo.iconName = itemGds.item_icon;
                        dropVo.mItemInfo.itemName = itemGds.item_name;
                        dropVo.quality = itemGds.item_quality;
                    }
                    break;
                case 2:
                    shopVo.mItemType = ShopItemVO.ItemType.GENERAL;
                    dropVo = new DropItemVO(DropItemVO.DropType.GENERAL);
                    var generalGds = App.GDSMgr.Getgeneral_stats(itemShopGDS.ware_content.ware_name);
                    if (generalGds != null)
                    {
                        shopVo.icon = "gnr_icon_" + itemShopGDS.ware_content.ware_name.ToLower();
                        shopVo.itemName = DI18n.T("general." + itemShopGDS.ware_content.ware_name.ToLower() + ".name");
                        shopVo.quality = generalGds.general_quality;
                        // A general is either owned or not, so the count is 1 if the player's
                        // general list has one with this name, and 0 otherwise.
                        shopVo.itemCnt = App.ProxyMgr.GeneralProxy.GeneralList.generalList.Exists(g=>g.name == itemShopGDS.ware_content.ware_name) ? 1u : 0;
                        shopVo.name = itemShopGDS.ware_content.ware_name;

                        dropVo.mGeneralInfo.name = generalGds.general_name;
                        dropVo.isShowCount = false;
                        dropVo.isShowName = false;
                        dropVo.quality = generalGds.general_quality;
                        desc = string.Empty;
                    }
                    break;
                case 3:
                    shopVo.mItemType = ShopItemVO.ItemType.FRAGMENT;
                    dropVo = new DropItemVO(DropItemVO.DropType.FRAGMENT);
                    var fragmentGds = App.GDSMgr.Getgeneral_fragment_state(itemShopGDS.ware_content.ware_name);
                    // The fragment row points to the general it belongs to. The name and quality
                    // shown are that general's, not the fragment's.
                    var fgeneralGds = App.GDSMgr.Getgeneral_stats(fragmentGds.fragment_matching_general);
                    shopVo.icon = "gnr_icon_" + fragmentGds.general_fragment_icon.ToLower();
                    shopVo.itemName = DropItemVO.GetFragmentText(fgeneralGds.general_name);
                    shopVo.quality = fgeneralGds.general_quality;
                    shopVo.itemCnt = (ulong)App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumber(fragmentGds.general_fragment_name);
                    shopVo.name = fgeneralGds.general_name;

                    dropVo.quality = fgeneralGds.general_quality;
                    dropVo.mGeneralInfo.name = fgeneralGds.general_name;
                    dropVo.isShowCount = false;
                    Dictionary<string, object> parms = new Dictionary<string, object>();
                    string generalName = DI18n.T("general." + fgeneralGds.general_name + ".name");
                    parms.Add("general_name", generalName);
                    // The description template is filled with the general's localized name and the
                    // fragment count taken from the fragment row.
                    parms.Add("piece_number", fragmentGds.generl_exchange_fragment);
                    desc = DI18n.T("general.piece.desc", parms);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    dropVo = new DropItemVO(DropItemVO.DropType.RESOURCE);
                    shopVo.mItemType = ShopItemVO.ItemType.RESOURCE;
                    shopVo.icon = itemShopGDS.ware_content.ware_name.ToLower();
                    shopVo.quality = 0;
                    shopVo.name = itemShopGDS.ware_content.ware_name;

                    dropVo.quality = 0;
                    dropVo.isShowName = false;
                    dropVo.isShowCount = false;

                    // 4 is food, 5 wood and 6 silver, all read from the city proxy. Type 7 reaches
                    // the last branch and shows gold from the player proxy instead of a city
                    // resource.
                    if (itemShopGDS.ware_content.ware_type == 4)
                    {
                        dropVo.mItemInfo.iconName = "item_less_food";
                        shopVo.itemName = DI18n.T("common.food");
                        shopVo.itemCnt = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.FOOD);
                    }
                    else if (itemShopGDS.ware_content.ware_type == 5)
                    {
                        shopVo.itemName = DI18n.T("common.wood");
                        dropVo.mItemInfo.iconName = "item_less_wood";
                        shopVo.itemCnt = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.WOOD);
                    }
                    else if (itemShopGDS.ware_content.ware_type == 6)
                    {
                        shopVo.itemName = DI18n.T("common.silver");
                        dropVo.mItemInfo.iconName = "item_less_silver";
                        shopVo.itemCnt = App.ProxyMgr.CityProxy.GetResource(CityProxy.ResType.SILVER);
                    }
                    else
                    {
                        shopVo.itemName = DI18n.T("common.gold");
                        dropVo.mItemInfo.iconName = "item_gold";
                        shopVo.itemCnt = App.ProxyMgr.PlayerProxy.player.gold;
                    }
                    desc = string.Empty;
                    break;
            }

        }
    }

    /// <summary>
    /// True while at least one unit remains. It drives the buy button state and gates the
    /// mediator's purchase path.
    /// </summary>
    public bool CanBuy {
        get {
            return canBuyCount > 0;
        }
    }
}

public class ShopItemVO
{
    public ItemType mItemType;
    public string icon;
    public string itemName;
    public int quality;
    public ulong itemCnt;
    public string name;
    public enum ItemType
    {
        ITEM,
        GENERAL,
        FRAGMENT,
        RESOURCE
    }
}
