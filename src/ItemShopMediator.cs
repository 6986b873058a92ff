/*
 * Drives the item shop screen: it builds filter strips for the store and for the player's
 * inventory, turns the chosen filter into a sorted list of ItemVO rows for the list view, and
 * routes buy and use clicks into dialogs or into ItemUseFunc. OnOpen wires the view callbacks and
 * event listeners, picks the starting tab from its parameters and asks the item proxy for the
 * player's items, whose reply arrives as PlayerItemsUpdated and rebuilds the list. Tab changes
 * reset the filter strip through SetFilterAndRefresh, and the list always follows the filter last
 * clicked, held in mCurFilter. Alliance and mystery shop tabs only switch sub views and request
 * their own data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GDSKit;

using proto_structs;

public class ItemShopMediator : Mediator<ItemShopView>
{
    /// <summary>
    /// Tab currently shown; when a tab is selected its enum value is also the index into
    /// View.subViews.
    /// </summary>
    private ItemFilterType mFilterType;
    /// <summary>
    /// Filters handed to the filter strip for the current Store or Inventory tab; it is one of the
    /// two cached lists below.
    /// </summary>
    private List<ItemFilterVO> mFilters;
    /// <summary>
    /// Filter last clicked in the strip; while it is still null GetItemsList returns an empty list.
    /// </summary>
    private ItemFilterVO mCurFilter;
    /// <summary>
    /// Rows last handed to the list view, replaced on every RefreshItemList.
    /// </summary>
    private List<ItemVO> mItems;

    /// <summary>
    /// Both lists are built on first use by their getters and reused on later tab switches for the
    /// life of the mediator.
    /// </summary>
    private List<ItemFilterVO> mStoreFilters;
    private List<ItemFilterVO> mIntentoryFilters;

    /// <summary>
    /// Set only by the mystery shop request's callback; until then, selecting that tab again may
    /// send the request again.
    /// </summary>
    private bool initMysteryShopData = false;

    public ItemShopMediator()
    {
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        AddListener(EventId.PlayerItemsUpdated, OnPlayerItemsUpdated);
        AddListener(EventId.AllianceShopItemUpdated, OnAllianceItemsUpdated);
        AddListener(EventId.PlayerUpdate, OnPlayerInfoChange);
        AddListener(EventId.AllianceInfoReceived, OnAllianceInfoChange);
        AddListener(EventId.ItemShopViewSwitchFilter, SwitchFilter);

        View.hdlBtnFilterTypeSelected = OnFilterTypeSelected;
        View.itemFilterView.hdlFilterClicked = OnFilterClicked;
        View.itemListView.hdlBtnBuyClicked = OnBtnBuyClicked;
        View.itemListView.hdlBtnUseClicked = OnBtnUseClicked;

        // param is expected to be an object array: the starting tab sits at index 1 when it has
        // two or three entries and at index 3 when it has more. For example, length 2 with
        // Inventory at [1] opens Inventory, while length 4 with null at [3] keeps Store whatever
        // [1] holds.
        object[] paramsList = param as object[];

        ItemFilterType initShowTab = ItemFilterType.Store;
        if (paramsList.Length >= 2 && paramsList.Length <= 3)
        {
            if (paramsList[1] != null)
                initShowTab = (ItemFilterType)paramsList[1];
        }
        else if (paramsList.Length > 3 && paramsList[3] != null)
        {
            initShowTab = (ItemFilterType)paramsList[3];
        }

        // Sub views are set up before the filter strip is filled and the tab highlighted.
        View.InitSubView();

        SetFilterAndRefresh(initShowTab);
        View.SetSelectFilter(initShowTab);

        // Owned items come back asynchronously as PlayerItemsUpdated, which calls RefreshItemList.
        App.ProxyMgr.PlayerItemProxy.GetItemList();

        AddListener(EventId.FTEInited, OnFTEInited);
        FTETriggerCondition.CheckForTriggerFTE(TriggerFTE.Inventory);
    }

    /// <summary>
    /// Rebuilds rows from mCurFilter; resetPosition scrolls back to the top, which filter clicks
    /// request while item updates keep the current scroll.
    /// </summary>
    private void RefreshItemList(bool resetPosition = false)
    {
        mItems = GetItemsList(mCurFilter);
        View.itemListView.SetData(mItems, mFilterType);
        if (resetPosition)
        {
            View.itemListView.listView.ResetPosition();
        }
    }


    /// <summary>
    /// One filter per ItemSort value, in the order Enum.GetValues returns them, which is ascending
    /// by underlying value.
    /// </summary>
    private List<ItemFilterVO> GetCommonFilters(ItemFilterType filterType)
    {
        List<ItemFilterVO> re = new List<ItemFilterVO>();

        foreach (ItemSort sortType in Enum.GetValues(typeof(ItemSort)))
        {
            re.Add(new ItemFilterVO(filterType, sortType));
        }

        return re;
    }

    /// <summary>
    /// The store strip is a hot-items filter at index 0 followed by one filter per ItemSort, so
    /// with N sorts it holds N + 1 entries and the default selection at index 0 is the hot list.
    /// The sort given to the hot filter does not select anything, because GetItemsList ignores
    /// item_sort when isHot is set.
    /// </summary>
    private List<ItemFilterVO> GetStoreFilters()
    {
        if (this.mStoreFilters == null)
        {
            this.mStoreFilters = new List<ItemFilterVO>();

            ItemFilterVO filter = new ItemFilterVO(ItemFilterType.Store, ItemSort.general);
            filter.isHot = true;
            this.mStoreFilters.Add(filter);

            this.mStoreFilters.AddRange(GetCommonFilters(ItemFilterType.Store));
        }

        return this.mStoreFilters;
    }

    /// <summary>
    /// Uses the same common filters with the second one moved to the front, so [A, B, C] becomes
    /// [B, A, C] and the default index 0 shows B. ItemSort needs at least two values here, or
    /// RemoveAt(1) throws ArgumentOutOfRangeException.
    /// </summary>
    private List<ItemFilterVO> GetInventoryFilters()
    {
        if (this.mIntentoryFilters == null)
        {
            this.mIntentoryFilters = new List<ItemFilterVO>();
            List<ItemFilterVO> filters = GetCommonFilters(ItemFilterType.Inventory);
            ItemFilterVO item = filters[1];
            filters.RemoveAt(1);
            filters.Insert(0, item);

            this.mIntentoryFilters.AddRange(filters);
        }

        return this.mIntentoryFilters;
    }

    /// <summary>
    /// Any type other than Inventory gets the store filters, though SetFilterAndRefresh only passes
    /// Inventory or Store.
    /// </summary>
    private List<ItemFilterVO> GetFilters(ItemFilterType filterType)
    {
        if (filterType == ItemFilterType.Inventory)
        {
            return GetInventoryFilters();
        }
        else
        {
            return GetStoreFilters();
        }
    }

    /// <summary>
    /// 玩家持有的道具
    /// </summary>
    private List<ItemVO> GetInventoryItems(ItemSort itemSort)
    {
        List<ItemVO> re = new List<ItemVO>();

        // Walks every owned entry and skips counts of zero or less; shop is left null because
        // these rows are not store offers.
        foreach (KeyValuePair<string, int> pair in App.ProxyMgr.PlayerItemProxy.itemsDict)
        {
            string itemName = pair.Key;
            int itemCnt = pair.Value;
            item gdsItem = App.GDSMgr.Getitem(itemName);

            if (gdsItem.item_sort == (int)itemSort && itemCnt > 0)
            {
                ItemVO itemVO = new ItemVO();
                itemVO.item = gdsItem;
                itemVO.shop = null;
                itemVO.ownCnt = itemCnt;
                re.Add(itemVO);
            }
        }

        return re;
    }

    /// <summary>
    /// 道具商店出售的道具
    /// </summary>
    private List<ItemVO> GetStoreItems(ItemSort itemSort)
    {
        List<ItemVO> re = new List<ItemVO>();

        // re is filled as a side effect of the predicate rather than from Find's return value, so
        // the rows are whichever entries the predicate is called on whose item has the requested
        // sort. ownCnt is looked up per item so the owned count shows beside each offer.
        shop.Find((shop obj) =>
        {
            item gdsItem = App.GDSMgr.Getitem(obj.item_name);

            if (gdsItem.item_sort == (int)itemSort)
            {
                ItemVO itemVO = new ItemVO();
                itemVO.item = gdsItem;
                itemVO.shop = obj;
                itemVO.ownCnt = App.ProxyMgr.PlayerItemProxy.GetItemCount(gdsItem.item_name);
                re.Add(itemVO);
                return true;
            }
            else
            {
                return false;
            }
        });

        return re;
    }

    /// <summary>
    /// 推荐商品
    /// </summary>
    private List<ItemVO> GetStoreHotItems()
    {
        List<ItemVO> re = new List<ItemVO>();
        // Follows the same pattern as GetStoreItems, but keeps entries whose is_hot is nonzero
        // regardless of their sort.
        shop.Find((shop obj) =>
        {
            if (obj.is_hot != 0)
            {
                ItemVO itemVO = new ItemVO();
                itemVO.item = App.GDSMgr.Getitem(obj.item_name);
                itemVO.shop = obj;
                itemVO.ownCnt = App.ProxyMgr.PlayerItemProxy.GetItemCount(obj.item_name);
                re.Add(itemVO);
                return true;
            }
            else
            {
                return false;
            }
        });

        return re;
    }

    /// <summary>
    /// A null filter yields an empty list, and a filter type other than Inventory or Store leaves
    /// re null and returns null. Lists of two or more rows are sorted by item_order ascending.
    /// List.Sort is not stable, so rows sharing an item_order can come out in any order.
    /// </summary>
    private List<ItemVO> GetItemsList(ItemFilterVO filter)
    {
        List<ItemVO> re = null;

        if (filter == null)
        {
            return new List<ItemVO>();
        }

        if (filter.filterType == ItemFilterType.Inventory)
        {
            re = GetInventoryItems(filter.item_sort);
        }
        else if (filter.filterType == ItemFilterType.Store)
        {
            if (filter.isHot)
            {
                re = GetStoreHotItems();
            }
            else
            {
                re = GetStoreItems(filter.item_sort);
            }
        }

        if (re != null && re.Count > 1)
        {
            re.Sort((ItemVO x, ItemVO y) =>
            {
                return x.item.item_order.CompareTo(y.item.item_order);
            });
        }

        return re;
    }

    /// <summary>
    /// Only Inventory and Store have a filter strip; other types are ignored and mFilterType keeps
    /// its old value. It selects index 0 in the strip but does not rebuild the item list itself.
    /// </summary>
    private void SetFilterAndRefresh(ItemFilterType filterType)
    {
        if(filterType == ItemFilterType.Inventory ||
           filterType == ItemFilterType.Store)
        {
            mFilterType = filterType;
            mFilters = GetFilters(filterType);
            View.itemFilterView.SetData(mFilters);
            View.itemFilterView.SetSelectIndex(0);
        }
    }

    #region Handlers
    /// <summary>
    /// Re-selecting the current tab does nothing, except for the mystery shop before its data has
    /// arrived, which goes on so the request can be sent again.
    /// </summary>
    private void OnFilterTypeSelected(ItemFilterType selectType)
    {
        if (this.mFilterType == selectType)
        {
            if (this.mFilterType == ItemFilterType.MysteryShop)
            {
                if (this.initMysteryShopData)
                {
                    // 如果是黑市商店 但已经初始化数据过了
                    // 大本 -> 道具商店 -> 黑市商店
                    return;
                }
            }
            else
            {
                return;
            }
        }
        this.mFilterType = selectType;
        if (mFilterType == ItemFilterType.Inventory ||
            mFilterType == ItemFilterType.Store)
        {
            SetFilterAndRefresh(mFilterType);
        }

        // Hides every sub view and then shows the one at the tab's enum value, so View.subViews
        // must be ordered like ItemFilterType.
        foreach (GameObject obj in View.subViews)
        {
            obj.SetActive(false);
        }
        View.subViews[(int)mFilterType].SetActive(true);

        // The alliance shop is requested each time that tab is switched to. The mystery shop is
        // requested only while its data has not arrived and the black market view exists.
        if (selectType == ItemFilterType.AllianceShop)
        {
            App.ProxyMgr.PlayerItemProxy.RequestAllianceShopItems();
        }
        else if (selectType == ItemFilterType.MysteryShop &&
                 !this.initMysteryShopData &&
                 View.blackMarketView != null)
        {
            App.ProxyMgr.PlayerItemProxy.GetMysteryShopItem(() => 
            {
                this.initMysteryShopData = true;
            });
        }
    }

    /// <summary>
    /// Choosing a filter also scrolls the list back to the top.
    /// </summary>
    private void OnFilterClicked(ItemFilterVO filter)
    {
        mCurFilter = filter;
        RefreshItemList(true);
    }

    private void OnBtnBuyClicked(ItemVO itemVO)
    {
        // Compares the player's gold with the offer's off_price, and reads itemVO.shop, which is
        // set only on store rows. For example, 100 gold against a price of 150 opens the VisitShop
        // dialog with no item, while 200 gold opens the Buy dialog for this row.
        if (App.ProxyMgr.PlayerProxy.player.gold >= (ulong)itemVO.shop.off_price)
        {
            ItemOperationRequest req = new ItemOperationRequest();
            req.item = itemVO;
            req.opType = ItemOperationType.Buy;

            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation,
                                  req,
                                  null,
                                  null,
                                  GUIMgr.GUIDialogWaitOption.Inherited);
        }
        else
        {
            ItemOperationRequest req = new ItemOperationRequest();
            req.opType = ItemOperationType.VisitShop;
            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation,
                                  req,
                                  null,
                                  null,
                                  GUIMgr.GUIDialogWaitOption.Inherited);
        }
    }

    private void OnBtnUseClicked(ItemVO itemVO)
    {
        // Items usable in bulk and owned more than once go to the Use dialog. Otherwise exactly
        // one item is used at once according to its type: ownCnt 5 with is_usable_all 1 opens the
        // dialog, while ownCnt 1 uses the item directly.
        if (itemVO.item.is_usable_all > 0 && itemVO.ownCnt > 1)
        {
            ItemOperationRequest req = new ItemOperationRequest();
            req.item = itemVO;
            req.opType = ItemOperationType.Use;

            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation,
                                  req,
                                  null,
                                  null,
                                  GUIMgr.GUIDialogWaitOption.Inherited);
        }
        else
        {
            switch ((ItemType)itemVO.item.item_type)
            {
                case ItemType.TELEPORT:
                    // On success the callback closes the main chrome's event menu.
                    SocketMgr.SuccessCallback scb = () =>
                    {
                        if (this != null)
                        {
                            App.GUIMgr.MainChrome.CloseEventMenu();
                        }
                    };
                    ItemUseFunc.DoRandomRelocateCity(scb);
                    break;
                case ItemType.ALLIANCE_MOVECITY_ITEM:
                    SocketMgr.SuccessCallback scb1 = () =>
                    {
                        if (this != null)
                        {
                            App.GUIMgr.MainChrome.CloseEventMenu();
                        }
                    };
                    ItemUseFunc.DoBeginAllianceMoveCity(scb1);
                    break;
                case ItemType.BUFF:
                    ItemUseFunc.DoUseDefenseItem(itemVO.item.item_name);
                    break;
                // Resource, general experience and growth point items are each used with a count
                // of 1 on this path.
                case ItemType.RESOURCE:
                    {
                        ItemUseFunc.UseResourceItem(itemVO.item, 1);
                        break;
                    }
                case ItemType.GENERAL_EXP:
                    {
                        ItemUseFunc.UseGeneralExpItem(itemVO.item, 1);
                        break;
                    }
                case ItemType.GENERAL_EXTEND:
                    {
                        ItemUseFunc.UseGeneralGrowthPointItem(itemVO.item, 1);
                        break;
                    }
                // Unrecognized types are only logged, and no request is sent.
                default:
                    {
                        Debug.LogError("I don't konw how to use this item : " + itemVO.item.item_type);
                        break;
                    }
            }
        }
    }
    #endregion

    #region Notifications
    private void OnPlayerItemsUpdated(object param)
    {
        // Refreshes without resetting the scroll position; when the alliance shop tab is showing,
        // its grid is refreshed as well.
        RefreshItemList();
        if (mFilterType == ItemFilterType.AllianceShop)
        {
            View.RefreshAllianceShopItems();
        }
    }

    private void OnAllianceItemsUpdated(object param)
    {
        // param is cast with as, so a payload of any other type reaches the view as null.
        View.InitAllianceShoptGridView(param as RpAllianceWareBuyTimes);
    }

    private void OnPlayerInfoChange(object param)
    {
        // Player and alliance changes both refresh the view's lock state in the same way.
        View.SetlockState();
    }

    private void OnAllianceInfoChange(object param)
    {
        View.SetlockState();
    }

    private void OnFTEInited(object param)
    {
        // Registers the inventory tab button under the trigger name the tutorial mask looks for.
        FTEMask.AddTrigger("InventoryButton", this.View.btnInventory.gameObject);
    }

    #endregion

    /// <summary>
    /// Handles ItemShopViewSwitchFilter events by ignoring null and the current tab. Inventory or
    /// Store resets the strip and highlights the tab, while any other type only changes the
    /// highlight, because SetFilterAndRefresh ignores it.
    /// </summary>
    private void SwitchFilter(object filter)
    {
        if (filter == null)
            return;

        ItemFilterType filterType = (ItemFilterType)filter;

        if (filterType == this.mFilterType)
            return;

        SetFilterAndRefresh(filterType);
        View.SetSelectFilter(filterType);
    }
}
