/*
 * Shows the growth fund: labels for price, VIP requirement and total award, a buy button, a pooled
 * scrolling list of fund quests and a camp-specific spine prefab. The mediator sets
 * handleActiveFund and handleClaimQuest and calls SetData. The first call wires the list handlers
 * and fills the labels and spine. Every call copies the quests and the activated flag that the
 * rows render from. UnLoadSpine is public so the mediator can release the prefab before removal.
 */
using proto_structs;
using System.Collections.Generic;
using System;
using UnityEngine;
using GDSKit;
using com.ralvimex.proxy;

public class ActivityGrowthFundView : GUIView {

    public UILabel lbCost;
    public UILabel lbCanGet;
    public UILabel lbNeedVip;

    public UILabel lbvip;
    public UILabel lbCostValue;
    public UILabel lbAwardValue;

    public UIButton activeBtn;
    public UILabel lbactiveBtn;
    public UILabel lbActiveCost;

    public UISprite sprVipIcon;

    public ListView listView;
    public GameObject listItemTemp;
    public GameObject spineRoot;
    public LoadTexture titleTexture;

    /// <summary>
    /// The view's own list, cleared and refilled by SetData, so the list handlers keep reading it
    /// even if the caller's list changes later.
    /// </summary>
    private List<GrowthFundQuest> quests = new List<GrowthFundQuest>();
    /// <summary>
    /// Rows the list view has returned are kept here hidden and reused before new copies of
    /// listItemTemp are instantiated.
    /// </summary>
    private Queue<GameObject> listItemPool = new Queue<GameObject>();
    /// <summary>
    /// Holds the name of the loaded spine resource and stays empty when none is loaded; UnLoadSpine
    /// uses it to know what to release.
    /// </summary>
    private string myCurrentSpine = string.Empty;
    /// <summary>
    /// Set after the first SetData so that one-time setup runs once, even though SetData repeats on
    /// every quest event.
    /// </summary>
    private bool isInit = false;
    private bool isActive = false;
    public Action<GrowthFundQuest> handleClaimQuest;
    public Action handleActiveFund;

    public void SetData(List<GrowthFundQuest> growthQuest, bool isActive) {
        if (!isInit) {
            InitListView();
            InitLabels();
            LoadSpine();
            isInit = true;
        }
        quests.Clear();
        if (growthQuest != null) {
            quests.AddRange(growthQuest);
        }
        this.isActive = isActive;
        // The button is disabled once the fund is active. The click handler is assigned rather
        // than added, so repeated calls replace it.
        activeBtn.isEnabled = !isActive;
        UIEventListener.Get(activeBtn.gameObject).onClick = OnActiveBtnClick;
        lbactiveBtn.text = isActive ? DI18n.T("button.bought") : DI18n.T("button.buy");
        // Reloading goes through the handlers from InitListView, which read quests and isActive
        // when each row updates.
        listView.ReloadData();
    }

    private void InitListView() {
        listView.getItemHandler = (index) => {
            GameObject go = null;
            if (listItemPool.Count > 0) {
                go = listItemPool.Dequeue();
            }
            else {
                go = UnityEngine.GameObject.Instantiate<GameObject>(listItemTemp);
            }
            go.SetActive(true);
            return go;
        };
        listView.returnItemHandler = (item, index) => {
            item.SetActive(false);
            listItemPool.Enqueue(item);
        };

        listView.getItemCountHandler = () => {
            return quests.Count;
        };

        listView.getItemHeightHandler = (index) => {
            return 215;
        };

        listView.updateItemDataHandler = (item, index) => {
            GrowthFundListItem listItem = item.GetComponent<GrowthFundListItem>();
            // handleClaimQuest is copied at update time, so a handler assigned after a reload
            // reaches a row only on its next update.
            listItem.claimQuestHandle = handleClaimQuest;
            listItem.SetData(quests[index], isActive);
        };
    }

    private void InitLabels() {
        lbCost.text = DI18n.T("dialog.growth_fund.cost");
        lbCanGet.text = DI18n.T("dialog.growth_fund.extra_gain");
        lbNeedVip.text = DI18n.T("dialog.growth_fund.vip_level");
        int needVipLevel = 2;
        // Uses the same parameter and the same default of 2 as the mediator's VIP check, so the
        // label matches that check.
        if (parameter.HasInstance("growth_fund_need_vip")) {
            needVipLevel = Convert.ToInt32(parameter.GetInstance("growth_fund_need_vip").parameter_value);
        }
        int cost = 500;
        if (parameter.HasInstance("growth_fund_price")) {
            cost = Convert.ToInt32(parameter.GetInstance("growth_fund_price").parameter_value);
        }
        lbvip.text = needVipLevel.ToString();
        lbCostValue.text = cost.ToString();
        int awardNum = App.ProxyMgr.ActivityLevelGiftProxy.GetFundTotalAwardGold();
        lbAwardValue.text = awardNum.ToString();
        lbActiveCost.text = cost.ToString();
        vip vipData = vip.GetInstance(needVipLevel);
        sprVipIcon.spriteName = vipData.vip_icon;
        // Title art is chosen by locale: a locale whose name lowercases to en gives
        // growthFund_title_en.
        string lang = App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString().ToLower();
        titleTexture.spriteName = "growthFund_title_" + lang;
    }

    private void OnActiveBtnClick(GameObject go) {
        if (handleActiveFund != null) {
            handleActiveFund();
        }
    }

    private void LoadSpine() {
        int currentCamp = (int)App.ProxyMgr.PlayerProxy.player.campType;
        string spineName = "npc_fte_1_" + currentCamp;
        // Any earlier spine is released first. myCurrentSpine is set only when the load callback
        // receives a non-null prefab, so a failed load leaves nothing to unload.
        UnLoadSpine();
        Utils.AddPrefab(this, spineName, spineRoot, new UnityEngine.Vector3(0, 0, 0), (spine) => {
            if (spine != null) {
                myCurrentSpine = spineName;
            }
        });
    }

    public void UnLoadSpine() {
        if (string.IsNullOrEmpty(myCurrentSpine)) {
            return;
        }
        App.ResMgr.Unload(myCurrentSpine, typeof(GameObject));
        myCurrentSpine = string.Empty;
    }
}
