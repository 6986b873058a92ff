/*
 * One tab entry in the activity dialog's list. SetData stores the activity, fills the icon and
 * names and chooses which name labels to show. It also gives the hint flag a predicate that asks
 * the matching proxy whether a reward can be claimed. Toggle changes tint the icon, and when
 * selected they tell the parent dialog which activity type to show.
 */
using UnityEngine;
using com.ralvimex.proxy;
using proto_structs;

public class ActivityListItem : MonoBehaviour {

    public UISprite sprIcon;
    public UILabel lblName;
    public UILabel lblNameAbove;
    public UILabel lblNameBelow;

    public UIToggle tglButton;

    public ActivityDialog parent;

    public UpgradeHintFlag hintHandle;

    public ActivityData activityData;

    /// <summary>
    /// Only turning on notifies the parent; turning off just tints the icon with a fixed colour.
    /// </summary>
    public void OnToggleChange() {
        if (tglButton.value) {
            sprIcon.color = Color.white;
            parent.OnToggleChange(activityData.type);
        } else {
            sprIcon.color = new Color(199.0f / 255.0f, 149.0f / 255.0f, 94.0f / 255.0f);
        }
    }

    /// <summary>
    /// The two recharge types show the name above a countdown label; every other type uses the
    /// single name label.
    /// </summary>
    public void UpdateLabelSytle() {
        switch (activityData.type) {
        case ActivityDataManager.ActivityType.SumRecharge:
                lblName.gameObject.SetActive(false);
                lblNameAbove.gameObject.SetActive(true);
                lblNameBelow.gameObject.SetActive(true);
                // The countdown text is read once here and changes only when this method runs
                // again.
                lblNameBelow.text = App.ProxyMgr.ActivitySumRechargeProxy.GetRemainTimeText();
                break;
        case ActivityDataManager.ActivityType.ContinuousCharge:
                lblName.gameObject.SetActive(false);
                lblNameAbove.gameObject.SetActive(true);
                lblNameBelow.gameObject.SetActive(true);
                // GetContinuousChargeInfo is keyed by string and returns object, so its result is
                // cast to the expected type.
                lblNameBelow.text = (string)App.ProxyMgr.PaymentProxy.GetContinuousChargeInfo("CountDownText");
                break;
        default:
                lblName.gameObject.SetActive(true);
                lblNameAbove.gameObject.SetActive(false);
                lblNameBelow.gameObject.SetActive(false);
                break;
        }
    }

    public void SetData(ActivityData data, ActivityDialog parentView) {
        // Hooks the toggle so that selection changes reach OnToggleChange.
        EventDelegate.Add(tglButton.onChange, OnToggleChange);
        activityData = data;
        parent = parentView;
        sprIcon.spriteName = data.icon;
        lblName.text = data.name;
        lblNameAbove.text = data.name;

        UpdateLabelSytle();

        // hintHandle may be unassigned; Unity's bool conversion is false for a missing or
        // destroyed component.
        if (hintHandle) {
            // The predicate reads activityData when it runs rather than when it is created, so it
            // follows the item's current data.
            hintHandle.hdlActive = delegate () {
                if (activityData.type == ActivityDataManager.ActivityType.SevenDay) {
                    return App.ProxyMgr.LoginRewardProxy.CanClaimedReward();
                } else if (activityData.type == ActivityDataManager.ActivityType.LoginReward) {
                    return !App.ProxyMgr.ActivityLoginProxy.IsTodayClaimed();
                } else if (activityData.type == ActivityDataManager.ActivityType.PayMent) {
                    return App.ProxyMgr.PaymentProxy.CanGetPayMentReward();
                } else if (activityData.type == ActivityDataManager.ActivityType.FirstPay) {
                    var state = App.ProxyMgr.PaymentProxy.GetFirstChargeState();
                    return state == FirstRechargeStatusType.NOT_CLAIMED;
                } else if (activityData.type == ActivityDataManager.ActivityType.ContinuousCharge) {
                    var proxy = App.ProxyMgr.PaymentProxy;
                    // Continuous charge shows a hint only when the activity is valid and a reward
                    // can be claimed now; both flags are unboxed from object.
                    bool isValid = (bool)proxy.GetContinuousChargeInfo("IsValid");
                    if (!isValid) {
                        return false;
                    }
                    bool canNow = (bool)proxy.GetContinuousChargeInfo("CanClaimRewardNow");
                    return canNow;
                } else if (activityData.type == ActivityDataManager.ActivityType.SumRecharge) {
                    return App.ProxyMgr.ActivitySumRechargeProxy.HasCanClaimReward();
                } else if (activityData.type == ActivityDataManager.ActivityType.GrowthFund) {
                    return App.ProxyMgr.ActivityLevelGiftProxy.CanClaimGrowthFundQuest();
                } else if (activityData.type == ActivityDataManager.ActivityType.LevelAward) {
                    return App.ProxyMgr.ActivityLevelGiftProxy.CanClaimUpgradeQuest();
                }
                // Activity types not listed above never show a hint.
                return false;
            };
        }
    }
}
