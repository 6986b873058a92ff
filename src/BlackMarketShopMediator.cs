/*
 * Drives the black-market view. On open it subscribes to the item-list reply, purchase success,
 * heartbeat, and player, item, general and fragment changes, and it wires the refresh button and
 * the buy handler. The last server list is kept in rpData, and itemList is rebuilt from it
 * whenever holdings change. Each VO's position is its list index, which is what buy requests and
 * purchase replies use. Buy and refresh first check the player's gold or growth points and open
 * shop or confirmation dialogs on a shortfall. isSendMessage blocks new actions while a refresh
 * request is in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto_structs;

public class BlackMarketShopMediator : Mediator<BlackMarketShopView>
{
    /// <summary>
    /// Rebuilt on every list reply and every holdings change. Its indexes follow the server list
    /// order.
    /// </summary>
    List<BlackMarketItemVO> itemList = new List<BlackMarketItemVO>();

    /// <summary>
    /// Last list reply. It is null until the first reply arrives, and until then the heartbeat and
    /// refresh click do nothing.
    /// </summary>
    RpBlackMarketList rpData;

    /// <summary>
    /// Set just before a refresh is sent and cleared by either socket callback. Buying and
    /// refreshing return early while it is set.
    /// </summary>
    private bool isSendMessage = false;

    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        AddListener(EventId.HeartBeat, OnHeartBeat);

        AddListener(EventId.GetBlackMarketItems, OnRecvItemList);
        AddListener(EventId.PlayerUpdate, OnPlayerChange);
        AddListener(EventId.PlayerItemsUpdated, OnPlayerItemsChange);
        AddListener(EventId.GeneralsReceived, OnPlayerGeneralChange);
        AddListener(EventId.GeneralFragmentUpdated, OnPlayerGeneralFragmentChange);
        AddListener(EventId.BuyBlackMarketItems, OnBuySucess);

        UIEventListener.Get(View.refreshButton).onClick = OnClickRefresh;

        View.buyHandle = BuyItemHandeler;
 
    }

    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }

    private void OnRecvItemList(object param)
    {
        itemList.Clear();
        RpBlackMarketList items = param as RpBlackMarketList;
        rpData = items;
        // Position is the list index, so item i here is slot i in later buy requests.
        for (int i = 0; i < items.items.Count; i++)
        {
            BlackMarketItemVO vo = new BlackMarketItemVO(items.items[i]);
            vo.position = i;
            itemList.Add(vo);
        }
        View.SetData(itemList, items.lastRefreshTime, (int)items.currentRefreshTimes);
    }

    void OnHeartBeat(object param)
    {
        if (rpData == null)
        {
            return;
        }
        // Recounts the refresh countdown on every heartbeat once a list exists.
        View.SetRefreshTime();
    }

    void OnPlayerChange(object param)
    {
        View.OnPlayerChange();
    }

    void OnPlayerItemsChange(object param)
    {
        UpdateItems();
    }

    void OnPlayerGeneralChange(object param)
    {
        UpdateItems();
    }

    void OnPlayerGeneralFragmentChange(object param)
    {
        UpdateItems();
    }

    /// <summary>
    /// Each VO reads holdings at construction. A change in items, generals or fragments is
    /// therefore shown by rebuilding all VOs from the cached reply and reloading the grid, without
    /// sending a new request.
    /// </summary>
    void UpdateItems()
    {
        if (rpData != null)
        {
            itemList.Clear();
            for (int i = 0; i < rpData.items.Count; i++)
            {
                BlackMarketItemVO vo = new BlackMarketItemVO(rpData.items[i]);
                vo.position = i;
                itemList.Add(vo);
            }
            View.UpdateItems(itemList);
        }
    }

    void OnBuySucess(object param)
    {
        // The reply carries the bought slot index as Item1 and the quantity as Item2. An index
        // outside itemList shows no toaster.
        Tupple<int, int> tupple = param as Tupple<int, int>;

        if (tupple != null)
        {
            int index = tupple.Item1;

            if (itemList.Count > 0 && index >= 0 && index < itemList.Count)
            {
                var bmVo = itemList[index];

                if (bmVo == null) return;

                Dictionary<string, object> parms = new Dictionary<string, object>();
                parms.Add("item_quantity", tupple.Item2);
                parms.Add("item_name", bmVo.shopVo.itemName);
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.item_buy", parms));
            }
        }
    }


    private void GetItemList()
    {
        // Requests the list only for players at level 10 or above. The reply arrives through the
        // GetBlackMarketItems event.
        if (App.ProxyMgr.PlayerProxy.player.level < 10)
        {
            return;
        }
        RqData data = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_GET_BLACKMARKET_ITEMS, data.seqNum, data, true);
    }

    void BuyItemHandeler(BlackMarketItemVO vo)
    {
        // Purchases are ignored while a refresh is pending.
        if (isSendMessage) return;

        // The currency check comes first. A gold shortfall opens the item shop. A growth-point
        // shortfall offers a jump to the general view's fragment tab and the decompose dialog.
        if (!CheckCoin(vo.itemShopGDS.coin_price_type, (int)vo.price))
        {
            if (vo.itemShopGDS.coin_price_type == 2)
            {
                ItemOperationRequest itemOp = new ItemOperationRequest();
                itemOp.opType = ItemOperationType.VisitShop;
                App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, itemOp);
            }
            else
            {
                App.GUIMgr.OpenDialog(GUIDialogId.Confirmation,
                    new Tupple<string, string, System.Action>(DI18n.T("errors.blackmarket.lack"), DI18n.T("button.go_to"), () =>
                    {
                        App.GUIMgr.MainChrome.CloseCityInfoView();
                        App.GUIMgr.MainChrome.OpenEventMenu(new object[] { GUIViewId.GeneralView, "fragment" });
                        App.GUIMgr.OpenDialog(GUIDialogId.FragmentDecompose);
                    }));
            }
            return;
        }

        if (vo.CanBuy)
        {
            if (vo.canBuyCount >= 1)
            {
                // With exactly one unit left, the purchase goes straight to the proxy with
                // quantity 1. With more, the item-operation dialog lets the player choose a
                // quantity.
                if (vo.canBuyCount == 1)
                {
                    App.ProxyMgr.PlayerItemProxy.BuyMysteryShopItem(vo.position, 1);
                }
                else
                {
                    ItemOperationRequest operation = new ItemOperationRequest();
                    operation.opType = ItemOperationType.MysteryBuy;
                    operation.mysteryItemVO = vo;

                    App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, operation);
                }
                
            }
        }
       
    }

    void RefreshItemsHandle(bool isFree)
    {
        if (isSendMessage) return;

        RqRefreshBlackMarketItems rq = RequestVO.Create<RqRefreshBlackMarketItems>();
        // The request's type flag tells the server whether this is the free timed refresh or a
        // paid one.
        rq.type = isFree;
        if (!isFree)
        {
            // A paid refresh needs enough gold for the next refresh tier and an explicit
            // confirmation. The flag is set only once the player confirms, so cancelling leaves
            // actions open.
            if (!CheckRefreshCoin())
            {
                ItemOperationRequest itemOp = new ItemOperationRequest();
                itemOp.opType = ItemOperationType.VisitShop;
                App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, itemOp);
             
                return;
            }


            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm,
                new Tupple<string, System.Action>(DI18n.T("dialog.blackmarket.confirm_spend"), () =>
                {
                    isSendMessage = true;
                    App.SocketMgr.SendProto(common.RequestId.H_PUT_BLACKMARKET_REFRESH_ITEMS, rq.rqData.seqNum, rq, true,
                       () =>
                       {
                           isSendMessage = false;
                       },
                       () =>
                       {
                           isSendMessage = false;
                       }
                   );
                }));
        }
        else
        {
            isSendMessage = true;
            App.SocketMgr.SendProto(common.RequestId.H_PUT_BLACKMARKET_REFRESH_ITEMS, rq.rqData.seqNum, rq, true,
               () =>
               {
                   isSendMessage = false;
               },
               () =>
               {
                   isSendMessage = false;
               }
           );
        }
        
    }

    void OnClickRefresh(GameObject go)
    {
        if (rpData == null) return;

        RefreshItemsHandle(CheckIsFree());
    }

    //是否免费刷新
    bool CheckIsFree()
    {
        ulong lastTime = rpData.lastRefreshTime;

        // A refresh is free once more than 21600 seconds, the same six hours as the view's
        // countdown, have passed since the last one. Example: last refresh at 1000 and server time
        // 23000 gives 22000, so the refresh is free.
        if ((App.ProxyMgr.ApplicationProxy.CurrentServerTime - lastTime) > 21600ul)
        {
            return true;
        }

        return false;
    }



    bool CheckCoin(int coin_type, int num)
    {
        // coin_type 2 compares against gold; any other value compares against growth points.
        if (coin_type == 2)
        {
            return App.ProxyMgr.PlayerProxy.player.gold >= (ulong)num;
        }
        else
        {
            long growth = App.ProxyMgr.PlayerProxy.player.growthPoint;
            return growth >= num;
        }

    }

    bool CheckRefreshCoin()
    {
        if (rpData == null)
        {
            return false;
        }

        // Refresh prices are indexed by the number of the coming refresh: after 2 paid refreshes,
        // row 3 sets the price. A missing row returns false, so no paid refresh is possible.
        var rfData = GDSKit.mystery_shop_refresh.GetInstance((int)rpData.currentRefreshTimes + 1);

        if (rfData != null)
        {
            return App.ProxyMgr.PlayerProxy.player.gold >= (ulong)rfData.refresh_price;
        }

        return false;
    }
}
