/*
 * Connects the daily sign-in view to ActivityLoginProxy. Registration wires the claim button and
 * three events. Reward data and player updates redraw every item, and switching to the login tab
 * requests the reward list again. Opening initialises the items and then redraws them.
 */
using proto_structs;
using UnityEngine;
using com.ralvimex.proxy;

/// @brief 每日签到中介者.
public class ActivityLoginRewardMediator : Mediator<ActivityLoginRewardView> {

    public ActivityLoginRewardMediator() {

    }

    public override void OnRegister() {
        base.OnRegister();

        EventDelegate.Add(View.btnGet.onClick, OnClickGetButton);

        AddListener(EventId.ActivityLoginReward,
          (object param) => {
              View.UpdateAllItems();
          }
        );

        AddListener(EventId.ActivitySwitch,
          (object param) => {
              // param arrives as a boxed int, so it is unboxed before the cast to the enum.
              ActivityDataManager.ActivityType actType = (ActivityDataManager.ActivityType)(int)param;
              if (actType == ActivityDataManager.ActivityType.LoginReward) {
                  // No callback is passed; the view is redrawn by the listeners registered above.
                  App.ProxyMgr.ActivityLoginProxy.GetRewardList(null);
              }
          }
        );

        AddListener(EventId.PlayerUpdate,
            (object param) =>
            {
                View.UpdateAllItems();
            }

            );
    }

    public override void OnOpen(object param) {
        base.OnOpen(param);
        View.InitAllItems();
        // Init must come first so that each item has its index and drop child before
        // UpdateAllItems reads them.
        View.UpdateAllItems();
    }

    public override void OnBeforeRemove() {
        base.OnBeforeRemove();

        View.scrollItemList.gameObject.SetActive(false);
    }

    public void OnClickGetButton() {
        // Success shows only a toaster; the items are not redrawn here.
        App.ProxyMgr.ActivityLoginProxy.ClaimReward(() => {
            App.GUIMgr.ShowTextToaster(DI18n.T("toaster.loginreward.success"));
        });
    }

}
