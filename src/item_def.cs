/*
 * Holds the drop-item view model, the proxy that caches the player's inventory and sends item,
 * black-market and alliance-shop requests, and the parameter bundle for the item operation dialog.
 * The DropItemVO constructor allocates only the info object that fits its drop type, so callers
 * must use the matching one. PlayerItemProxy registers its socket response handlers in DoInit and
 * removes the same pairs in DoDestroy. An item-list response replaces the count cache and posts
 * PlayerItemsUpdated, while black-market and alliance-shop responses are forwarded as events.
 * Every request goes through App.SocketMgr.SendProto with the sequence number of the request it
 * created.
 */
using System;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;
using System.Collections;

public class DropItemVO
{
    public enum DropType
    {
        ITEM = 0,
        GENERAL = 1,
        FRAGMENT = 2,
        RESOURCE = 3,
        GENERAL_EXP = 4,
        GENERAL_EXPLOIT = 5,
        GENERAL_SOUL = 6,
        VIP_EXP = 7
    }

    public enum DropStyle
    {
        CountBelowIcon = 0,
        CountBesidesIcon = 1,
        Cost = 2,
        LuckyDraw = 3,
        NoCount = 4,
        CountBesidesIconNoScale = 5, //只有数量没有外框
        CountRightBottom = 6, //只有数量没有外框
        SmallIconWithCountAtRight = 7//小图标，前面有个x，再后面才是数量
    }

    public ItemType itemType;           //道具类型
    public DropType mDropType;          //掉落物类型
    public GeneralInfo mGeneralInfo;    //武将
    public ItemInfo mItemInfo;          //普通道具
    /// <summary>
    /// Starts at 1, so callers that never set a quality get the quality-1 color.
    /// </summary>
    public int quality = 1;    
    public int count; 
    public int ownCount;
    public bool isShowCount = true;
    public bool isShowName;
    public DropStyle style;

    /// <summary>
    /// GENERAL and FRAGMENT get only mGeneralInfo; every other listed type gets only mItemInfo. A
    /// value outside the enum gets neither.
    /// </summary>
    public DropItemVO(DropType dropType)
    {
        switch (dropType)
        {
            case DropType.GENERAL:
            case DropType.FRAGMENT:
                mGeneralInfo = new GeneralInfo();
                break;
            case DropType.ITEM:
            case DropType.RESOURCE:
            case DropType.GENERAL_EXP:
            case DropType.GENERAL_EXPLOIT:
            case DropType.GENERAL_SOUL:
            case DropType.VIP_EXP:
                mItemInfo = new ItemInfo();
                break;

        }
        this.mDropType = dropType;
    }

    /// <summary>
    /// Orders by general name first, treating a missing GeneralInfo as an empty name, so item-type
    /// entries sort before generals. Ties are broken by item order, where a missing ItemInfo counts
    /// as int.MaxValue and sorts last. Example: two item entries with orders 3 and 7 compare as -1.
    /// </summary>
    public static int Comparer(DropItemVO lhr, DropItemVO rhr)
    {
        var lname = lhr.mGeneralInfo == null ? string.Empty : lhr.mGeneralInfo.name;
        var rname = rhr.mGeneralInfo == null ? string.Empty : rhr.mGeneralInfo.name;
        if (lname != rname)
        {
            return lname.CompareTo(rname);
        }

        var lorder = lhr.mItemInfo == null ? int.MaxValue : lhr.mItemInfo.order;
        var rorder = rhr.mItemInfo == null ? int.MaxValue : rhr.mItemInfo.order;
        return lorder.CompareTo(rorder);
    }

    /// <summary>
    /// An unknown item name leaves iconName null, itemName empty and quality at the default 1.
    /// </summary>
    public static DropItemVO GetItemIconDropItemVO(string name)
    {
        DropItemVO vo = new DropItemVO(DropType.ITEM);
        var itemInstance = GDSKit.item.GetInstance(name);
        if (null != itemInstance)
        {
            vo.mItemInfo.iconName = itemInstance.item_icon;
            vo.mItemInfo.itemName = itemInstance.item_name;
            vo.quality = itemInstance.item_quality;
        }
        vo.isShowCount = false;
        return vo;
    }

    public static string GetFragmentText(string generalName)
    {
        // The general name is lowercased to build the lookup key. Its text is then inserted as
        // general_name into the piece-name template.
        string generalText = DI18n.T("general." + generalName.ToLower() + ".name");
        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("general_name", generalText);
        return DI18n.T("general.piece.name", args);
    }


    public void GetQuality()
    {
        quality = 0;
    }

    public class GeneralInfo
    {
        public string name;
        public bool isTransmuted;

    }

    public class ItemInfo
    {
        public ItemInfo()
        {
            // itemName starts empty, while iconName stays null until assigned.
            itemName = string.Empty;
        }
        public string iconName;
        public int order;
        public string itemName;
    }
}

public class PlayerItemProxy : Proxy
{

    public const string SweepReelItemName = "sweep_ticket";

    public const uint SweepReelCostOneTimes = 1;

    /// <summary>
    /// Item name to owned quantity, filled only by the player item list response.
    /// </summary>
    private Dictionary<string, int> _items_dict;

    public Dictionary<string, int> itemsDict
    {
        get
        {
            return _items_dict;
        }
    }


    public override void DoInit()
    {
        // The dictionary exists before the handlers are registered, so an incoming list response
        // always has a cache to fill.
        _items_dict = new Dictionary<string, int>();
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }

    /// <summary>
    /// The three black-market responses share one handler that forwards the payload unchanged.
    /// </summary>
    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(common.ResponseId.PLAYER_ITEM_LIST, OnRpPlayerItemlList);
        App.SocketMgr.AddListener(common.ResponseId.BLACKMARKET_GET_ITEMS, OnRpBlackMarketItems);
        App.SocketMgr.AddListener(common.ResponseId.BLACKMARKET_BUY_ITEMS, OnRpBlackMarketItems);
        App.SocketMgr.AddListener(common.ResponseId.BLACKMARKET_REFRESH_ITEMS, OnRpBlackMarketItems);
        App.SocketMgr.AddListener(common.ResponseId.ALLIANCE_WARE_BUY_TIMES, OnRpAllianceShopItems);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(common.ResponseId.PLAYER_ITEM_LIST, OnRpPlayerItemlList);
        App.SocketMgr.RmListener(common.ResponseId.BLACKMARKET_GET_ITEMS, OnRpBlackMarketItems);
        App.SocketMgr.RmListener(common.ResponseId.BLACKMARKET_BUY_ITEMS, OnRpBlackMarketItems);
        App.SocketMgr.RmListener(common.ResponseId.BLACKMARKET_REFRESH_ITEMS, OnRpBlackMarketItems);
        App.SocketMgr.RmListener(common.ResponseId.ALLIANCE_WARE_BUY_TIMES, OnRpAllianceShopItems);
    }
    /// <summary>
    /// 获取道具个数
    /// </summary>
    public int GetItemCount(string itemName)
    {
        // Names not in the cache count as 0, including before the first list response arrives.
        if (itemsDict.ContainsKey(itemName))
        {
            return itemsDict[itemName];
        }
        return 0;
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    public void UseItem(string name, uint qty, byte[] args, SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fc = null)
    {
        proto_structs.RqUseItem vo = RequestVO.Create<RqUseItem>();
        vo.name = name;
        vo.args = args;
        vo.qty = qty;
        App.SocketMgr.SendProto(common.RequestId.H_USE_ITEM, vo.rqData.seqNum, vo, true, sc, fc);
    }

    /// <summary>
    /// 购买並且使用
    /// </summary>
    public void BuyAndUseItem(string name, int qty, byte[] args, SocketMgr.SuccessCallback sc = null, SocketMgr.FailCallbak fc = null)
    {
        // The assertion guards the uint cast below, where a negative qty would wrap; for example,
        // -1 would become 4294967295.
        Utils.Assert(qty > 0, string.Empty);
        proto_structs.RqUseItem vo = RequestVO.Create<RqUseItem>();
        vo.name = name;
        vo.args = args;
        vo.qty = (uint)qty;
        App.SocketMgr.SendProto(common.RequestId.H_BUY_AND_USE_ITEM, vo.rqData.seqNum, vo, true, sc, fc);
    }

    /// <summary>
    /// 购买道具
    /// </summary>
    public void BuyItem(string name, int qty)
    {
        RqBuyItem vo = RequestVO.Create<RqBuyItem>();
        vo.name = name;
        vo.quantity = qty;
        // On success a toaster reports the item name and quantity; no failure callback is passed.
        App.SocketMgr.SendProto(common.RequestId.H_BUY_ITEM, vo.rqData.seqNum, vo, true,
            () =>
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                args.Add("item_name", DI18n.T("item." + name + ".name"));
                args.Add("item_quantity", qty);
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.item_buy", args));
            }
            , null);
    }

    /// <summary>
    /// 获取背包里的道具
    /// </summary>
    public void GetItemList()
    {
        var rqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_GET_PLAYER_ITEM_LIST, rqData.seqNum, rqData, true);
    }


    private void OnRpPlayerItemlList(object vo)
    {
        // The cache is rebuilt from scratch on each response, so items absent from the list drop
        // to 0. A response naming the same item twice would make Add throw.
        _items_dict.Clear();

        RpPlayerItemList resp = vo as RpPlayerItemList;
        foreach (var element in resp.itemList)
        {
            _items_dict.Add(element.name, element.quantity);
        }

        // The general proxy is refreshed only when it exists, since it reads item counts for its
        // upgrade flags.
        if (App.ProxyMgr.GeneralProxy != null)
        {
            App.ProxyMgr.GeneralProxy.RefreshGeneralUpgradeFlag();
        }
        App.EventMgr.Post(EventId.PlayerItemsUpdated, null);
    }

    private void OnRpBlackMarketItems(object vo)
    {
        App.EventMgr.Post(EventId.GetBlackMarketItems, vo);
    }

    public void GetMysteryShopItem(SocketMgr.SuccessCallback cb)
    {
        // Below the unlock level no request is sent, and cb is never called.
        if (App.ProxyMgr.PlayerProxy.player.level < App.GDSMgr.Getfunction_unlock("mystery_shop").player_level)
        {
            return;
        }
        var rqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_GET_BLACKMARKET_ITEMS, rqData.seqNum, rqData, true, cb);
    }

    public void BuyMysteryShopItem(int id, int quantity)
    {
        RqBuyBlackMarketItems rqPB = RequestVO.Create<RqBuyBlackMarketItems>();
        rqPB.quantity = (uint)quantity;
        // The id travels as a string key. On success BuyBlackMarketItems is posted with the id and
        // quantity, and the failure callback does nothing.
        rqPB.key = id.ToString();
        App.SocketMgr.SendProto(common.RequestId.H_PUT_BLACKMARKET_BUY_ITEMS, rqPB.rqData.seqNum, rqPB, true,
            () =>
            {
                App.EventMgr.Post(EventId.BuyBlackMarketItems, new Tupple<int, int>(id, quantity));
            },
            () =>
            {
            });
    }

    /// <summary>
    /// 请求联盟商品信息
    /// </summary>
    public void RequestAllianceShopItems()
    {
        var rqData = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_GET_ALLIANCE_WARE_BUY_TIMES, rqData.seqNum, rqData, true);
    }

    private void OnRpAllianceShopItems(object vo)
    {
        RpAllianceWareBuyTimes resp = vo as RpAllianceWareBuyTimes;
        // Listeners get the response cast to RpAllianceWareBuyTimes, carrying the per-ware
        // purchase counts.
        App.EventMgr.Post(EventId.AllianceShopItemUpdated, resp);
    }

    public void BuyAllianceShopItem(int id, int quantity)
    {
        var req = RequestVO.Create<RqBuyAllianceWare>();
        req.id = id;
        req.quantity = quantity;
        // Sent without success or failure callbacks.
        App.SocketMgr.SendProto(common.RequestId.H_PUT_BUY_ALLIANCE_WARE, req.rqData.seqNum, req, true);
    }
}

/// <summary>
/// Parameter bundle for the ItemOperation dialog. The alliance-shop row fills opType, allianceItem,
/// allianceItemVO and maxAllianceBuyNum, which caps the amount the player can choose.
/// </summary>
public class ItemOperationRequest
{
    public ItemOperationType opType;
    public ItemVO item;
    public GDSKit.alliance_shop allianceItem;
    public DropItemVO allianceItemVO;
    public BlackMarketItemVO mysteryItemVO;
    public int maxAllianceBuyNum;
}
