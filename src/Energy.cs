/*
 * Runs the stamina purchase dialog: EnergyDialog holds the widgets and fixed texts, and
 * EnergyMediator holds the logic. On open, the mediator hides all groups and requests today's buy
 * count. When player, building or buy-count events arrive, UpdateInfos shows either the buy group
 * or the VIP upsell and refreshes the recovery timer. The selected purchase count is kept in
 * mSelectBuyTimes and always passes through UpdateSelectBuyCount. That method clamps the count to
 * the purchases left, then recomputes the gold cost and the button states.
 */
using System.Collections.Generic;
using GDSKit;
using proto_structs;
using UnityEngine;
using System;

public class EnergyDialog : GUIDialog
{
    public GameObject objTitleInfo;
    public UILabel lblTitle;
    public UILabel lblCanBuyTimes;

    public GameObject objVipIncrease;
    public UISprite sprVipIcon;
    public UILabel lblVipIncreaseFront;
    public UILabel lblVipIncreaseLevel;
    public UILabel lblVipIncreaseEnd;
    public UILabel lblFixResumeTime;
    public UILabel lblResumeTime;
    public TooltipBtn toolTipBtn;

    public GameObject objPromotionGroup;

    public GameObject objBuyGroup;
    public GameObject objVipGroup;

    public UIInput inputBuyCount;
    public UIButton btnAddCount;
    public UIButton btnReduceCount;
    public UIButton btnBuy;
    public UILabel lblBuy;
    public UILabel lblResumeFront;
    public UILabel lblResumeEnd;
    public UILabel lblResumeCount;
    public UILabel lblGold;

    public UILabel lblIncreaseVip;
    public UIButton btnIncreaseVip;
    public UILabel lblIncreaseDesc;

    public void Init()
    {
        lblTitle.text = DI18n.T("dialog.stamina.title");
        lblBuy.text = DI18n.T("button.buy");
        lblIncreaseVip.text = DI18n.T("button.upgrade_vip");
        lblIncreaseDesc.text = DI18n.T("dialog.stamina.no_stamina_tips");
        lblResumeFront.text = DI18n.T("dialog.stamina.buy") + " ";
        lblResumeEnd.text = " " + DI18n.T("dialog.stamina.stamina");
        lblFixResumeTime.text = DI18n.T("dialog.stamina.recovery_time");
        lblFixResumeTime.GetComponent<GUIAnchor>().ForceUpdateLayouts(true);
        toolTipBtn.msg = DI18n.T("hints.stamina");

        // Colour channels are written as 0–255 values divided by 255 to give Unity's 0–1 range.
        inputBuyCount.activeTextColor = new Color(255/255f, 248/255f, 202/255f, 255/255f);
        inputBuyCount.caretColor = new Color(255 / 255f, 248 / 255f, 202 / 255f, 255 / 255f);
    }
}

public class EnergyMediator : Mediator<EnergyDialog>
{
    private int mSelectBuyTimes;
    /// <summary>
    /// Server time, in milliseconds, at which stamina is full; the heartbeat counts down to it.
    /// </summary>
    private ulong mEnergySpawnFullTimeMS;

    public override void OnRegister()
    {
        base.OnRegister();
        View.Init();
        UIEventListener.Get(View.btnAddCount.gameObject).onClick += OnBtnAddCountClicked;
        UIEventListener.Get(View.btnReduceCount.gameObject).onClick += OnBtnReduceCountClicked;
        UIEventListener.Get(View.btnBuy.gameObject).onClick += OnBtnBuyClicked;
        UIEventListener.Get(View.btnIncreaseVip.gameObject).onClick += OnBtnIncreaseVipClicked;

        EventDelegate.Add(View.inputBuyCount.onSubmit, OnBuyCountChange);
        AddListener(EventId.PlayerUpdate, OnPlayerInfoUpdate);
        AddListener(EventId.EnergyBuyTimesUpdate, OnEnergyBuyTimesUpdate);
        AddListener(EventId.OnEnterNewDay, OnEnterNewDay);
        AddListener(EventId.HeartBeat, OnHeartBeat);

        AddListener(EventId.BuildingListReceived,OnBuildingUpdate);
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        // Requests fresh buy counts and hides every group until the reply triggers UpdateInfos, so
        // stale data is never shown.
        OnEnterNewDay(null);
        UpdateToEmpty();
        UpdateSelectBuyCount(1);
    }

    private void UpdateToEmpty()
    {
        Utils.SetActive(View.objBuyGroup, false);
        Utils.SetActive(View.objVipGroup, false);
        Utils.SetActive(View.objPromotionGroup, false);
        Utils.SetActive(View.objTitleInfo, false);
    }

    private void UpdateInfos()
    {
        // The VIP tier is looked up from the player's vipExperience; buy_stamina_times is that
        // tier's daily purchase limit.
        vip curGds = App.ProxyMgr.VIPProxy.GetGds(App.ProxyMgr.PlayerProxy.player.vipExperience);

        Utils.SetActive(View.objPromotionGroup, true);
        Utils.SetActive(View.objTitleInfo, true);
        // Purchases remain only while today's count is below the tier limit; otherwise the
        // upgrade-VIP group replaces the buy group.
        if (App.ProxyMgr.PlayerProxy.eneryBuyTimes < curGds.buy_stamina_times)
        {
            Utils.SetActive(View.objBuyGroup, true);
            Utils.SetActive(View.objVipGroup, false);

            // Re-clamps the current selection, since the limit or the count bought may have
            // changed.
            UpdateSelectBuyCount(mSelectBuyTimes);
        }
        else
        {
            Utils.SetActive(View.objVipGroup, true);
            Utils.SetActive(View.objBuyGroup, false);
        }

        View.lblCanBuyTimes.text = DI18n.T("dialog.stamina.daily_buy_times") + " " + App.ProxyMgr.PlayerProxy.eneryBuyTimes + "/" + curGds.buy_stamina_times;

        // At the top VIP level there is no next tier to advertise, so the increase hint is hidden.
        if (curGds.vip_level == App.ProxyMgr.VIPProxy.MaxVIPLevel)
        {
            Utils.SetActive(View.objVipIncrease, false);
        }
        else
        {
            Utils.SetActive(View.objVipIncrease, true);
            int nextLevel = curGds.vip_level + 1;
            vip nextGds = App.ProxyMgr.VIPProxy.GetGds(nextLevel);

            View.lblVipIncreaseFront.text = "(";
            
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Extra daily purchases the next tier grants; for example, a limit of 5 now and 7 next
            // gives "2".
            dict.Add("extra_times", (nextGds.buy_stamina_times - curGds.buy_stamina_times).ToString());
            View.lblVipIncreaseLevel.text = nextLevel.ToString();
            View.lblVipIncreaseEnd.text = DI18n.T("dialog.stamina.vip_extra_times", dict) + ")";
            View.sprVipIcon.spriteName = nextGds.vip_icon;
            View.sprVipIcon.MakePixelPerfect();
        }
        SetEnergySpawnTime ();
    }

    private void UpdateBuyGroup()
    {
        vip curGds = App.ProxyMgr.VIPProxy.GetGds(App.ProxyMgr.PlayerProxy.player.vipExperience);

        View.lblGold.text = GetBuyCostGold().ToString();

        // Each purchase gives 50 stamina, so 3 purchases show 150.
        View.lblResumeCount.text = (50L * mSelectBuyTimes)+"";
        View.lblResumeFront.GetComponent<GUIAnchor>().ParentAnchor.ForceUpdateLayouts(true);

        // Add stays enabled while the selection is below the purchases left. With limit 10 and 7
        // bought, 3 remain, so add turns off at 3.
        View.btnAddCount.isEnabled = mSelectBuyTimes < curGds.buy_stamina_times - App.ProxyMgr.PlayerProxy.eneryBuyTimes;
        View.btnReduceCount.isEnabled = mSelectBuyTimes > 1;
    }

    private void UpdateSelectBuyCount(int selectBuyTimes)
    {
        // The count is raised to at least 1 first, then capped by the purchases left. When none
        // are left, the cap brings it to 0 or below.
        selectBuyTimes = selectBuyTimes < 1 ? 1 : selectBuyTimes;
        mSelectBuyTimes = selectBuyTimes;

        vip curGds = App.ProxyMgr.VIPProxy.GetGds(App.ProxyMgr.PlayerProxy.player.vipExperience);

        int remainTimes = (int)App.ProxyMgr.PlayerProxy.eneryBuyTimes;

        mSelectBuyTimes = Math.Min(mSelectBuyTimes, curGds.buy_stamina_times - remainTimes);
        
        View.inputBuyCount.value = mSelectBuyTimes.ToString();
        UpdateBuyGroup();    
    }

    private void OnHeartBeat(object param)
    {
        UpdateSpawnTime();
    }

    private void SetEnergySpawnTime()
    {
        mEnergySpawnFullTimeMS = App.ProxyMgr.PlayerProxy.GetEnergyFullTime();
        UpdateSpawnTime();
    }

    private void UpdateSpawnTime()
    {
        // Shows zero once the full time has passed. This check also keeps the unsigned subtraction
        // below from wrapping around.
        if (mEnergySpawnFullTimeMS <= App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS)
        {
            View.lblResumeTime.text = TimeFormatter.FormatH2M2S2Trim(0,-1);
        }
        else
        {
            // Remaining milliseconds are rounded up to whole seconds, so 12,345 ms shows as 13
            // seconds.
            View.lblResumeTime.text = TimeFormatter.FormatH2M2S2Trim(Mathf.CeilToInt((mEnergySpawnFullTimeMS -
               App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS) / 1000f), -1);
        }
    }

    private ulong GetBuyCostGold()
    {
        ulong totalGold = 0;
        uint curTimes = App.ProxyMgr.PlayerProxy.eneryBuyTimes;

        // Each purchase has its own price, keyed by its ordinal for the day. With 2 already bought
        // and 3 selected, keys 3, 4 and 5 are summed.
        for (int index = 1; index <= mSelectBuyTimes; index++)
        {
            buy_stamina_times stdGds = buy_stamina_times.GetInstance(index + (int)curTimes);
            totalGold += (ulong)stdGds.need_gold;
        }

        return totalGold;
    }

    private void OnBtnAddCountClicked(GameObject obj)
    {
        UpdateSelectBuyCount(mSelectBuyTimes + 1);
    }

    private void OnBtnReduceCountClicked(GameObject obj)
    {
        UpdateSelectBuyCount(mSelectBuyTimes - 1);
    }

    private void OnBtnBuyClicked(GameObject obj)
    {
        ulong costGold = GetBuyCostGold();
        // Without enough gold, the shop dialog opens in place of the purchase request.
        if (App.ProxyMgr.PlayerProxy.player.gold < costGold)
        {
            ItemOperationRequest r = new ItemOperationRequest();
            r.opType = ItemOperationType.VisitShop;
            App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, r, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
            return;
        }

        SocketMgr.SuccessCallback successCallback = () =>
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                // Reads mSelectBuyTimes when the callback runs, not when the request was sent.
                dict.Add("buy_stamina", (mSelectBuyTimes * 50L).ToString());
                App.GUIMgr.ShowTextToaster(DI18n.T("toaster.buy_stamina_successfully", dict));
            };

        App.ProxyMgr.PlayerProxy.RequestBuyEnergy((uint)this.mSelectBuyTimes, successCallback);
    }

    private void OnBtnIncreaseVipClicked(GameObject obj)
    {
        //当能量购买用完时
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
    }
  
    void OnEnterNewDay(object param)
    {
        App.ProxyMgr.PlayerProxy.RequestEnergyBuyTimes();
    }

    void OnBuildingUpdate(object param)
    {
        UpdateInfos();
        SetEnergySpawnTime();
    }

    void OnEnergyBuyTimesUpdate(object param)
    {
        UpdateInfos();
    }

    private void OnPlayerInfoUpdate(object param)
    {
        UpdateInfos();
        SetEnergySpawnTime();
    }

    void OnBuyCountChange()
    {
        int buyCount;
        // A failed parse leaves buyCount at 0, which UpdateSelectBuyCount raises to 1.
        Int32.TryParse(View.inputBuyCount.value, out buyCount);
        UpdateSelectBuyCount(buyCount);
    }
}
