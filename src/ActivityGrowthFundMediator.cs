/*
 * Connects the growth-fund view to ActivityLevelGiftProxy. On open it gives the view two callbacks
 * and fills it from the proxy's cached fund quests. Each later RecvGrowthQuest event refills the
 * view with the new quest list. The view calls back to activate the fund or to claim a quest.
 * Activation is gated by a VIP level read from config. Both actions only send a request and show a
 * toaster on success, so the list changes only when the proxy posts its next quest event.
 */
using System;
using com.ralvimex.proxy;
using proto_structs;
using common;

public class ActivityGrowthFundMediator : Mediator<ActivityGrowthFundView> {

    public ActivityGrowthFundMediator() {

    }

    public override void OnOpen(object param) {
        base.OnOpen(param);
        // FundQues stays null until the proxy has handled its first growth-fund response, so an
        // early open leaves the view empty until the event arrives.
        var data = App.ProxyMgr.ActivityLevelGiftProxy.FundQues;
        // The callbacks are set before SetData because the view's reload copies handleClaimQuest
        // into each row as it updates it.
        View.handleActiveFund = ActiveFundQuest;
        View.handleClaimQuest = ClaimeQuestHandler;
        if (data != null) {
            View.SetData(data.quests, data.isActivate);
        }
    }

    public override void OnRegister() {
        base.OnRegister();
        this.AddListener(EventId.RecvGrowthQuest, OnFundQuestRecv);
    }

    public override void OnOpened() {
        base.OnOpened();
    }

    public override void OnBeforeRemove() {
        View.UnLoadSpine();
        base.OnBeforeRemove();
    }

    public override void OnRemove() {
        base.OnRemove();
    }

    private void OnFundQuestRecv(object param) {
        RpGrowthFundQuest data = (RpGrowthFundQuest)param;
        if (data != null) {
            View.SetData(data.quests, data.isActivate);
        }
    }

    private void ClaimeQuestHandler(GrowthFundQuest quest) {
        if (quest == null) {
            return;
        }
        // Only quests in the completed state are sent; null or any other status returns quietly,
        // so clicking such a quest does nothing.
        if (quest.status != GrowthFundQuestStatus.GROWTHFUND_STATUS_COMPLTED) {
            return;
        }
        // The failure callback is empty, and success shows only a toaster; the view is not
        // refreshed here.
        App.ProxyMgr.ActivityLevelGiftProxy.ReqClaimGrowthFundQuest(quest.questId,
          () => {
              App.GUIMgr.ShowTextToaster(DI18n.T("toaster.growth_fund.claim_reward"));
          },
          () => {
          }
        );
    }

    private void ActiveFundQuest() {

        int vipLevel = (int)App.ProxyMgr.VIPProxy.VIPLevel();
        // The level falls back to 2 when growth_fund_need_vip is missing; the view's InitLabels
        // reads the same parameter and default, so the shown requirement matches this check.
        int needVipLevel = 2;
        if (GDSKit.parameter.HasInstance("growth_fund_need_vip")) {
            needVipLevel = Convert.ToInt32(GDSKit.parameter.GetInstance("growth_fund_need_vip").parameter_value);
        }
        // Below the required level, a confirmation dialog offers a way to VIP details instead of
        // sending the activation request.
        if (vipLevel < needVipLevel) {
            App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, new Tupple<string, string, Action>(DI18n.T("popup.growth_fund.vip_level_limit"), DI18n.T("button.go_to"),
              () => {
                  App.GUIMgr.CloseDialog(GUIDialogId.Confirmation);
                  // The VIP detail dialog is opened from afterClosed, so it follows the closing of
                  // the activity dialog rather than opening on top of it.
                  var guiCloseRequest = new GUIMgr.GUIDialogCloseRequest() {
                      dialogId = GUIDialogId.ActivityDialog,
                      waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly,
                      afterClosed = () => {
                          App.GUIMgr.OpenDialog(GUIDialogId.VIPDetail, null, null, null, waitOption: GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                      }
                  };
                  App.GUIMgr.CloseDialog(guiCloseRequest);
              }
            ), null, null
            );
            return;
        }
        App.ProxyMgr.ActivityLevelGiftProxy.ReqActiveGrowthFund(
          () => {
              App.GUIMgr.ShowTextToaster(DI18n.T("toaster.growth_fund.active"));
          },
         () => {
         }
       );
    }
}
