/*
 * Lists level-reward quests in a pooled ListView. Init connects the list's five handlers to the
 * private methods below and sets the localised title, description and title art. SetData then
 * copies the quests and parses each quest's reward drops once before reloading. Rows therefore
 * read the two parallel lists by index and do not parse again while scrolling.
 */
using System.Collections.Generic;
using System;
using proto_structs;
using UnityEngine;
using com.ralvimex.proxy;

public class ActivityLeveGiftView : GUIView {

    /// <summary>
    /// Kept parallel to mRewards: index i of each list belongs to the same quest, which
    /// UpdateItemData relies on.
    /// </summary>
    private List<UpgradeLevelQuest> mRewardStates = new List<UpgradeLevelQuest>();
    private List<DropItemVO[]> mRewards = new List<DropItemVO[]>();

    private Queue<GameObject> mPool = new Queue<GameObject>();

    public UILabel lblTitle;
    public UILabel lblDesc;
    public ListView rewardList;
    public LoadTexture titleTexture;
    public LevelGiftListItem rewardListItemTemp;
    public Action<UpgradeLevelQuest> hdlCliamClicked;

    public void Init() {
        rewardList.getItemHandler = this.GetItem;
        rewardList.getItemCountHandler = this.GetItemCount;
        rewardList.getItemHeightHandler = this.GetItemHeight;
        rewardList.updateItemDataHandler = this.UpdateItemData;
        rewardList.returnItemHandler = this.ReturnItem;

        lblTitle.text = DI18n.T("dialog.player_level.title");
        lblTitle.GetComponent<GUIAnchor>().SetDirty();

        lblDesc.text = DI18n.T("dialog.player_level.desc");
        lblDesc.GetComponent<GUIAnchor>().SetDirty();

        string lang = App.ProxyMgr.ApplicationProxy.ApplicationLocale.ToString().ToLower();
        titleTexture.spriteName = "levelGift_title_" + lang;
    }

    public void SetData(List<UpgradeLevelQuest> list) {
        mRewardStates.Clear();
        mRewards.Clear();
        // list is not null-checked here, and AddRange throws ArgumentNullException on null.
        mRewardStates.AddRange(list);
        for (int i = 0; i < mRewardStates.Count; ++i) {
            // Each quest id is looked up in player_level. Drops use the count-beside-icon style,
            // while the claim toaster uses the count-below style.
            DropItemVO[] dropVOs = RewardParse.GetDropItems(GDSKit.player_level.GetInstance((int)mRewardStates[i].questId).level_reward, DropItemVO.DropStyle.CountBesidesIconNoScale);
            mRewards.Add(dropVOs);
        }
        rewardList.ReloadData();
    }

    private int GetItemCount() {
        return mRewardStates.Count;
    }

    private float GetItemHeight(int index) {
        return 325;
    }

    /// <summary>
    /// A pooled row is reused when one is available; otherwise the template item's GameObject is
    /// cloned.
    /// </summary>
    private GameObject GetItem(int index) {
        GameObject go = null;
        if (mPool.Count > 0) {
            go = mPool.Dequeue();
        } else {
            go = UnityEngine.GameObject.Instantiate<GameObject>(rewardListItemTemp.gameObject);
        }
        go.SetActive(true);
        return go;
    }

    private void ReturnItem(GameObject item, int index) {
        item.SetActive(false);
        mPool.Enqueue(item);
    }

    private void UpdateItemData(GameObject item, int index) {
        LevelGiftListItem listItem = item.GetComponent<LevelGiftListItem>();
        // The handler is copied on each update, so rows use whatever hdlCliamClicked holds at
        // reload time.
        listItem.hdlOnBtnClaimClicked = this.hdlCliamClicked;
        listItem.SetData(mRewardStates[index], mRewards[index]);
    }

}
