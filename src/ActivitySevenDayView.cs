/*
 * Shows the seven-day login rewards in a pooled ListView. SetData copies the quest states and
 * parses each quest's reward config into a parallel list, so an index refers to the same day in
 * both. It then reloads the list, which pulls the count, heights and cells through the handlers
 * that Init installs, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class ActivitySevenDayView : GUIView
{
    public UILabel lblTitle;
    public UILabel lblDesc;
    public ListView rewardList;
    public ActivitySevenDayListItem rewardListItemTemp;
    /// <summary>
    /// Copied into each cell when the cell is instantiated. It must therefore be set before the
    /// list first builds cells; later changes do not reach existing cells.
    /// </summary>
    public System.Action<uint> hdlCliamClicked;

    private List<DailyQuest> mRewardStates = new List<DailyQuest>();
    private List<DropItemVO[]> mRewards = new List<DropItemVO[]>();
    private Queue<GameObject> mPool = new Queue<GameObject>();

    public void Init()
    {
        rewardList.getItemHandler = GetItem;
        rewardList.getItemCountHandler = GetItemCount;
        rewardList.getItemHeightHandler = GetItemHeight;
        rewardList.updateItemDataHandler = UpdateItemData;
        rewardList.returnItemHandler = ReturnItem;
        lblTitle.text = DI18n.T("dialog.login_reward.title");
        lblTitle.GetComponent<GUIAnchor>().SetDirty();
        lblDesc.text = DI18n.T("dialog.login_reward.desc");
        lblDesc.GetComponent<GUIAnchor>().SetDirty();
    }

    public void SetData(List<DailyQuest> list)
    {
        mRewardStates.Clear();
        mRewards.Clear();
        mRewardStates.AddRange(list);
        for (int i = 0; i < mRewardStates.Count; i++)
        {
            // The style chosen here is replaced by CountBelowIcon when the list item shows these
            // entries.
            DropItemVO[] items = RewardParse.GetDropItems(GDSKit.sevendays_login
            .GetInstance((int)mRewardStates[i].questId).sevendayslogin_reward_content,
                    DropItemVO.DropStyle.CountBesidesIconNoScale);
            mRewards.Add(items);
        }
        rewardList.ReloadData();
    }

    int GetItemCount()
    {
        return mRewardStates.Count;
    }
    /// <summary>
    /// Every row uses the same fixed height of 325.
    /// </summary>
    float GetItemHeight(int index)
    {
        return 325;
    }
    GameObject GetItem(int index)
    {
        GameObject obj = null;
        if (mPool.Count > 0)
        {
            obj = mPool.Dequeue();
        }
        else
        {
            obj = GameObject.Instantiate(rewardListItemTemp.gameObject) as GameObject;
            ActivitySevenDayListItem item = obj.GetComponent<ActivitySevenDayListItem>();
            item.hdlOnBtnClaimClicked = hdlCliamClicked;
        }
        obj.SetActive(true);
        return obj;
    }
    /// <summary>
    /// Returned cells are deactivated and queued for reuse by GetItem.
    /// </summary>
    void ReturnItem(GameObject item, int index)
    {
        item.SetActive(false);
        mPool.Enqueue(item);
    }

    void UpdateItemData(GameObject item, int index)
    {
        ActivitySevenDayListItem listItem = item.GetComponent<ActivitySevenDayListItem>();
        listItem.SetData(mRewardStates[index], mRewards[index]);
    }
}
