/*
 * Fills one row of the level gift list. The row shows the required player level, a grid of reward
 * icons, and a claim button set from the quest status. Clicks are reported with the stored quest.
 * Icons are created only when the grid has fewer children than rewards, and extras are hidden, so
 * a reused row keeps its instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class LevelGiftListItem : MonoBehaviour
{
    private UpgradeLevelQuest vo;
    public UILabel lblTitle;
    public UIGrid gridItems;
    public UILabel lblClaim;
    public UIButton btnClaim;

    public Color normalDescColor;
    public Color levelColor;

    public DropItem rewardItemTemplate;

    public System.Action<UpgradeLevelQuest> hdlOnBtnClaimClicked;
    public void SetData(UpgradeLevelQuest vo, DropItemVO[] items)
    {
        this.vo = vo;

        UIEventListener.Get(btnClaim.gameObject).onClick = OnBtnClaimClicked;

        Dictionary<string, object> paramDict = new Dictionary<string, object>();
        // The quest id is shown as the player level, colored and closed with "[-]".
        paramDict.Add("player_level", Utils.Color2NGUIPrefix(levelColor) + vo.questId.ToString() + "[-]");
        lblTitle.text = Utils.Color2NGUIPrefix(normalDescColor) + DI18n.T("dialog.player_level.reach", paramDict) + "[-]";

        // Example: 4 rewards and 2 existing children create 2 more; 1 reward with 3 children
        // creates none.
        for (int i = items.Length - gridItems.transform.childCount; i > 0; --i)
        {
            var go = UnityEngine.Object.Instantiate(rewardItemTemplate.gameObject) as GameObject;
            Utils.AddChildAndReset(gridItems.gameObject, go);
        }

        for (int i = 0; i < gridItems.transform.childCount; ++i)
        {
            var item = gridItems.transform.GetChild(i).GetComponent<DropItem>();
            // Children past the reward count are hidden rather than destroyed.
            bool flag = (i < items.Length);
            Utils.SetActive(item.gameObject, flag);
            if (!flag) 
            {
                continue;
            }
            // This sets the style on the caller's VO objects themselves.
            items[i].style = DropItemVO.DropStyle.CountBelowIcon;
            item.SetData(items[i]);
        }
        gridItems.Reposition();

        switch (vo.status)
        {
            case UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_CLAIMED :
			btnClaim.isEnabled = false;
                lblClaim.text = DI18n.T("button.claimed");
			break;
            case UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_UNFINISHED :
                btnClaim.isEnabled = false;
                lblClaim.text = DI18n.T("button.can_not_claim");
			break;
            case UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_COMPLTED :
                btnClaim.isEnabled = true;
                lblClaim.text = DI18n.T("button.claim");
			break;

            // Any other status leaves the button and label as they were.
            default :
			break;

        }
    }

    public void OnBtnClaimClicked(GameObject go)
    {
        if (null != hdlOnBtnClaimClicked)
        {
            hdlOnBtnClaimClicked(vo);
        }
    }
}
