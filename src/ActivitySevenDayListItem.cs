/*
 * Renders one day of the seven-day login reward: a day title, a grid of reward icons, and a claim
 * button set by the quest status. Clicks are reported with the stored quest id.
 */
using UnityEngine;
using proto_structs;

public class ActivitySevenDayListItem : MonoBehaviour {

    public UILabel lblTitle;
    public UIGrid gridItems;
    public UILabel lblClaim;
    public UIButton btnClaim;
    public DropItem rewardItemTemplate;
    public System.Action<uint> hdlOnBtnClaimClicked;
    
    private uint mRewardId;

    public void SetData(DailyQuest vo, DropItemVO[] items)
    {
        mRewardId = vo.questId;
        lblTitle.text = DI18n.T("dialog.login_reward.day_" + vo.questId);

        // Adds only the missing grid cells. With 5 items and 3 children, 2 are created. A negative
        // difference creates none, and the extra cells are hidden below.
        int totalCount = items.Length - gridItems.transform.childCount;
        for (int i = totalCount; i > 0; --i)
        {
            GameObject objItem = GameObject.Instantiate(rewardItemTemplate.gameObject) as GameObject;
            Utils.AddChildAndReset(gridItems.gameObject, objItem, true, true);
        }

        for (int i = 0, max = gridItems.transform.childCount; i < max; ++i)
        {
            DropItem dropItem = gridItems.transform.GetChild(i).GetComponent<DropItem>();
            bool hasItem = i < items.Length;
            Utils.SetActive(dropItem.gameObject, hasItem);
            if (!hasItem)
            {
				continue;
			}
            // This writes the style into the caller's array entries, overriding the style they
            // were parsed with.
            items[i].style = DropItemVO.DropStyle.CountBelowIcon;
            dropItem.SetData(items[i]);
        }
        gridItems.Reposition();

        // Any status not listed leaves the button and label as the previous data set them.
        switch (vo.status)
        {
            case DailyQuestStatus.STATUS_CLAIMED:
                btnClaim.isEnabled = false;
                lblClaim.text = DI18n.T("button.claimed");
                break;
            case DailyQuestStatus.STATUS_UNFINISHED:
                btnClaim.isEnabled = false;
                lblClaim.text = DI18n.T("button.can_not_claim");
                break;
            case DailyQuestStatus.STATUS_COMPLTED:
                btnClaim.isEnabled = true;
                lblClaim.text = DI18n.T("button.claim");
                break;
        
        }
    }

    public void OnBtnClaimClicked()
    {
        if (hdlOnBtnClaimClicked != null)
        {
            hdlOnBtnClaimClicked(mRewardId);
        }
    }

}
