/*
 * One day's entry in the daily sign-in grid, indexed into ActivityLoginProxy's reward list. Init
 * clones the drop-item template into dropItemRoot once and stores the index. UpdateInfo redraws
 * the count, drop, VIP extra and claim state. CheckVisible re-evaluates only the two effects and
 * also hides them when they fall outside the given panel.
 */
using System;
using UnityEngine;

using com.ralvimex.proxy;

/// @brief 每条奖励.
public class ActivityLoginRewardItem : MonoBehaviour {
    // 领取状态显示.
    public UISprite sprAlreadyGet;
    public UISprite sprAlreadyGetMask;

    // VIP显示.
    public GameObject vipRoot;
    public UILabel lblVipLevel;
    public UILabel lblVipGetCount;

    // 掉落对象的显示.
    public GameObject dropItemRoot;
    public UILabel lblItemCount;

    // 高亮提示.
    public GameObject effectHighlight;
    public GameObject effectCanClaim;

    // 相关信息.
    private DropItem dropItem;
    private int nRewardIndex;

    // 初始化对象.
    public void Init(int index, GameObject dropItemTemplate) {
        // The clone is made only on the first Init, so an item reused with a new index keeps a
        // single DropItem child.
        if (dropItem == null) {
            GameObject dropItemObj = UnityEngine.Object.Instantiate(dropItemTemplate);
            Utils.AddChildAndReset(dropItemRoot.gameObject, dropItemObj);
            dropItem = dropItemObj.GetComponent<DropItem>();
        }

        // Every proxy query below uses this index, so Init must run before UpdateInfo or
        // CheckVisible.
        this.nRewardIndex = index;
    }

    // 更新状态.
    public void CheckVisible(UIPanel panel) {
        var reward = App.ProxyMgr.ActivityLoginProxy.GetRewardByIndex(this.nRewardIndex);

        // The highlight needs a highlighted reward that is not yet claimed and whose effect
        // position lies inside the panel.
        effectHighlight.SetActive(reward.highlight
          && !App.ProxyMgr.ActivityLoginProxy.IsRewardClaimed(this.nRewardIndex)
          && panel.IsVisible(effectHighlight.transform.position)
        );

        effectCanClaim.SetActive(App.ProxyMgr.ActivityLoginProxy.IsRewardCanCliaimedToday(this.nRewardIndex)
          && panel.IsVisible(effectCanClaim.transform.position)
          );
    }

    // 更新奖励信息.
    public void UpdateInfo() {

        var reward = App.ProxyMgr.ActivityLoginProxy.GetRewardByIndex(this.nRewardIndex);
        // For an unknown index, the item keeps showing its previous contents.
        if (reward == null) return;

        // 获得数量.
        lblItemCount.text = "X" + reward.rewards.num;

        // 掉落物品奖励.
        DropItemVO dropVO = RewardParse.GetDropItemInfo(reward.rewards, DropItemVO.DropStyle.NoCount);
        // NoCount style is used because the count already appears in lblItemCount; a null result
        // keeps the old drop.
        if (dropVO != null) {
            dropItem.SetData(dropVO);
        }

        // 显示VIP额外奖励.
        vipRoot.gameObject.SetActive(reward.times != 0);
        // The VIP block shows whenever times is non-zero, and the multiplier text is fixed at X2
        // whatever times holds.
        lblVipLevel.text = reward.level.ToString();
        lblVipGetCount.text = "X2";

        // 特效.
        effectHighlight.gameObject.SetActive(reward.highlight
          && !App.ProxyMgr.ActivityLoginProxy.IsRewardClaimed(this.nRewardIndex));

        // These effects ignore panel visibility; CheckVisible adds that filter.
        effectCanClaim.gameObject.SetActive(App.ProxyMgr.ActivityLoginProxy.IsRewardCanCliaimedToday(this.nRewardIndex));

        // 领取状态.
        this.sprAlreadyGet.gameObject.SetActive(App.ProxyMgr.ActivityLoginProxy.IsRewardClaimed(this.nRewardIndex));
        this.sprAlreadyGetMask.gameObject.SetActive(App.ProxyMgr.ActivityLoginProxy.IsRewardClaimed(this.nRewardIndex));
    }
}
