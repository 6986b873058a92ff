/*
 * Renders the black-market screen. SetData stores the item list, last refresh time and paid
 * refresh count from the mediator, fills the labels, and sets up a pooled grid whose cells are
 * BlackMarketShopItem components bound to listItem by row and column. SetRefreshTime, called on
 * every heartbeat, counts down the six-hour interval. It switches the refresh button between free,
 * paid and disabled, using the player's VIP allowance and the refresh price table. UpdateItems
 * swaps in new VOs and reloads the grid without rebuilding the labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BlackMarketShopView : GUIView
{
    public GridView gridView;
    public GameObject refreshButton;
    public UIButton refreshBtn;
    public UILabel refrehLb;
    public UISprite haveIcon;
    public UILabel haveNumLb;
    public UILabel tipLabel;
    public GameObject tipBtn;
    public UILabel tipRefreTimesLb;
    public TooltipBtn toolTipBtn;
    public UILabel refreshTimeLb;       //刷新时间
    public UILabel refreshTipLb;        //刷新前缀text
    public UILabel refreshNeedNumLb;    //刷新所需数量
    public UISprite refreshNeedIcon;    //刷新所用图标
    public GameObject shopMenueItemTem;

    /// <summary>
    /// Set by the mediator and copied onto each cell when it is bound.
    /// </summary>
    public Action<BlackMarketItemVO> buyHandle;

    private const int refreshHour = 6;               //刷新间隔6小时

    private long lasteRefreshTime;//上次刷新时间
    private int refreshTimes;     //手动刷新次数

    private List<BlackMarketItemVO> listItem = new List<BlackMarketItemVO>();
    /// <summary>
    /// Cells returned by the grid wait here, inactive, and are reused before any new copy of the
    /// template is made.
    /// </summary>
    private Queue<GameObject> objectPool = new Queue<GameObject>();

    void Start()
    {

    }
    /// <summary>
    /// 从proxy 初始化 
    /// </summary>
    /// <param name="items">神秘商店物品</param>
    /// <param name="lastRefreshTime">最近刷新时间</param>
    /// <param name="refreshTimes">刷新次数</param>
    public void SetData(List<BlackMarketItemVO> items, long lastRefreshTime, int refreshTimes)
    {
        listItem.Clear();
        listItem.AddRange(items);
        this.lasteRefreshTime = lastRefreshTime;
        this.refreshTimes = refreshTimes;
        tipRefreTimesLb.text = GetRefreshLeftTimes(this.refreshTimes).ToString();
        UIEventListener.Get(this.tipBtn).onClick = OnClickTipBtn;
        UIEventListener.Get(this.refreshNeedIcon.gameObject).onClick = null;

        string refreshLeftTimesStr = "[fabb30]" + GetRefreshLeftTimes(this.refreshTimes).ToString() + "[-]";
        tipRefreTimesLb.text = "[c4b596]" + DI18n.T("dialog.blackmarket.refresh_counts") + "[-]" + refreshLeftTimesStr;
        tipLabel.text = DI18n.T("dialog.blackmarket.force_refresh");

        // The owned amount shown is growth points, which OnPlayerChange keeps current.
        haveNumLb.text = App.ProxyMgr.PlayerProxy.player.growthPoint.ToString();
        toolTipBtn.msg = DI18n.T("hints.blackmarket");
        SetRefreshTime();
        InitGridList();
    }

    /// <summary>
    /// 设置刷新时间
    /// </summary>
    public void SetRefreshTime()
    {
        // Elapsed seconds since the last refresh; lefttime is what remains of refreshHour in
        // seconds. Example: 20000 s elapsed leaves 21600 - 20000 = 1600 s on the timer.
        ulong refreshed = App.ProxyMgr.ApplicationProxy.CurrentServerTime - (ulong)lasteRefreshTime;
        int lefttime = refreshHour * 60 * 60 - (int)refreshed;
        if (lefttime <= 0)//允许刷新,显示紫色商店刷新的按钮给玩家点击
        {
            refreshTipLb.gameObject.SetActive(false);
            refreshTimeLb.gameObject.SetActive(false);
            refreshNeedIcon.gameObject.SetActive(false);
            refreshNeedNumLb.gameObject.SetActive(false);
            refrehLb.text = DI18n.T("button.free_refresh");//自动刷新按钮
            refreshBtn.isEnabled = true;
        }
        else
        {
            refrehLb.text = DI18n.T("button.refresh");//强制刷新按钮
            // Within the interval, a paid refresh is allowed only while VIP allowance remains and
            // a price row exists. Otherwise the button is disabled and only the countdown shows.
            if (!CnaForceRefresh())//不能强制刷新
            {
                refreshNeedIcon.gameObject.SetActive(false);
                refreshNeedNumLb.gameObject.SetActive(false);
                refreshTipLb.gameObject.SetActive(true);
                refreshTimeLb.gameObject.SetActive(true);
                refreshBtn.isEnabled = false;
            }
            else
            {
                refreshTipLb.gameObject.SetActive(true);
                refreshTimeLb.gameObject.SetActive(true);
                refreshNeedIcon.gameObject.SetActive(true);
                refreshNeedNumLb.gameObject.SetActive(true);
                // Price of the next paid refresh.
                refreshNeedNumLb.text = GetRefreshCost(refreshTimes).ToString();
                refreshBtn.isEnabled = true;
            }
            refrehLb.text = DI18n.T("button.refresh");//强制刷新按钮
            refreshTimeLb.text = TimeFormatter.FormatH2M2S2Trim(lefttime);//紫色商店按钮的时间
            refreshTipLb.text = DI18n.T("dialog.blackmarket.next_time");
        }
    }

    /// <summary>
    /// 玩家事件发生改变时调用
    /// </summary>
    public void OnPlayerChange()
    {
        this.haveNumLb.text = App.ProxyMgr.PlayerProxy.player.growthPoint.ToString();
    }

    /// <summary>
    /// 更新神秘商店的物品
    /// </summary>
    /// <param name="items"></param>
    public void UpdateItems(List<BlackMarketItemVO> items)
    {
        this.listItem.Clear();
        this.listItem.AddRange(items);
        gridView.ReloadData();
    }

    private void InitGridList()
    {
        // Grid callbacks: the count comes from listItem, cells are taken from the pool or cloned,
        // bound by index, and returned to the pool when the grid gives them back.
        gridView.getItemCountHandler = () =>
        {
            return listItem.Count;
        };

        gridView.getItemHandler = (row, col) =>
        {
            GameObject item = null;
            if (objectPool.Count == 0)
            {
                item = Instantiate(shopMenueItemTem) as GameObject;
                item.SetActive(true);
                item.transform.localScale = Vector3.one;
            }
            else
            {
                item = objectPool.Dequeue();
            }

            // Renamed on each use because pooled objects move between positions.
            item.name = "ShopMenuItem_" + row + "_" + col;
            item.SetActive(true);
            return item;
        };

        gridView.updateItemDataHandler = (item, row, col) =>
        {
            BlackMarketShopItem bg = item.GetComponent<BlackMarketShopItem>();
            // RowColToIndex maps the cell back to listItem, whose order is the server's slot
            // order.
            BlackMarketItemVO vo = listItem[gridView.RowColToIndex(row, col)];
            bg.buyHandle = this.buyHandle;
            bg.SetData(vo);
        };

        gridView.returnItemHandler = (item, row, col) =>
        {
            item.SetActive(false);
            objectPool.Enqueue(item);
        };

        gridView.ReloadData();
    }

    private void OnClickGrowthValue(GameObject go)
    {

    }

    private void OnClickRefreshMoneyIcon(GameObject go)
    {
        // Shows a notice only when gold is short of the next refresh price. Its confirm action
        // does nothing.
        if (App.ProxyMgr.PlayerProxy.player.gold < (ulong)GetRefreshCost(this.refreshTimes))
        {
            App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(DI18n.T("errors.gold_not_satisfied"), () =>
            {
            }));
        }
    }

    private void OnClickTipBtn(GameObject go)
    {
    }

    /// <summary>
    /// 获取剩余次数
    /// </summary>
    private int GetRefreshLeftTimes(int refreshTimes)
    {
        // With no VIP level there are no paid refreshes. Otherwise the allowance is the VIP row's
        // limit minus refreshes used, floored at 0: a limit of 3 with 1 used leaves 2.
        int vipLevel = App.ProxyMgr.VIPProxy.VIPLevel(App.ProxyMgr.PlayerProxy.player.vipExperience);
        if (vipLevel == 0)
        {
            return 0;
        }
        else
        {
            int limitTimes = GDSKit.vip.GetInstance(vipLevel).mystery_shop_refresh_time;
            if (limitTimes < refreshTimes)
            {
                return 0;
            }
            else
            {
                return limitTimes - refreshTimes;
            }
        }
    }

    private int GetRefreshCost(int refreshTimes)
    {
        // Uses the same refreshTimes + 1 indexing as the mediator's gold check. A missing row
        // yields a cost of 0.
        GDSKit.mystery_shop_refresh gds = GDSKit.mystery_shop_refresh.GetInstance(refreshTimes + 1);
        if (gds != null)
        {
            return gds.refresh_price;
        }
        return 0;
    }

    private bool CnaForceRefresh()
    {
        int leftTimes = GetRefreshLeftTimes(refreshTimes);
        if (leftTimes <= 0)
        {
            return false;
        }
        else
        {
            // A row for the next refresh must exist, so the price table also caps paid refreshes.
            if (!GDSKit.mystery_shop_refresh.HasInstance(refreshTimes + 1))
            {
                return false;
            }
            return true;
        }
    }

    private void OnDestory()
    {
        // Drops only the queued references; the pooled objects themselves are not destroyed here.
        objectPool.Clear();
    }
}
