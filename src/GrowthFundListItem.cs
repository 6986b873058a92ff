/*
 * Fills one row of the growth fund list. The row shows the required fortress level and the gold
 * reward, plus a claim button whose label and enabled state follow the quest status. The reward
 * icon is instantiated under the grid once and reused on later SetData calls. A click passes the
 * stored quest to claimQuestHandle.
 */
using System.Collections.Generic;
using GDSKit;
using UnityEngine;
using proto_structs;
public class GrowthFundListItem : MonoBehaviour
{
    public GameObject dropItemTemp;
    public UILabel lbDesc;
    public UILabel lbBtn;
    public UIGrid gridRoot;
    public UIButton btnClaimed;

    public Color needLevelColor;
    public Color normalDescColor;

    private GrowthFundQuest data;
    private DropItem myAward;

    public System.Action<GrowthFundQuest> claimQuestHandle;

    public void SetData(GrowthFundQuest quest, bool isActive = true)
    {
        // A null quest leaves the row exactly as it was.
        if (quest == null)
        {
            return;
        }

        data = quest;

        // The quest id is both the growth_fund config key and the fortress level shown; for
        // example, quest 10 reads config row 10 and shows level 10.
        int inId = (int)quest.questId;
        growth_fund content = growth_fund.GetInstance(inId);
        btnClaimed.isEnabled = quest.status == GrowthFundQuestStatus.GROWTHFUND_STATUS_COMPLTED;
        UIEventListener.Get(btnClaimed.gameObject).onClick = OnClickBtn;

        Dictionary<string, object> paramDict = new Dictionary<string, object>();
        // The level is wrapped in an NGUI color prefix and closed with "[-]", so the rest of the
        // sentence keeps normalDescColor.
        paramDict.Add("fortress_level", Utils.Color2NGUIPrefix(needLevelColor) + quest.questId.ToString() + "[-]");
        lbDesc.text = Utils.Color2NGUIPrefix(normalDescColor) + DI18n.T("dialog.growth_fund.fortress_level", paramDict) + "[-]";


        // An inactive fund forces the can't-claim label and a disabled button whatever the quest
        // status.
        if (!isActive)
        {
            lbBtn.text = DI18n.T("button.can_not_claim");
            btnClaimed.isEnabled = false;
        }
        else
        {
            // A status outside these three cases leaves the earlier label text.
            switch (quest.status)
            {
                case GrowthFundQuestStatus.GROWTHFUND_STATUS_UNFINISHED: lbBtn.text = DI18n.T("button.can_not_claim"); break;
                case GrowthFundQuestStatus.GROWTHFUND_STATUS_COMPLTED: lbBtn.text = DI18n.T("button.claim"); break;
                case GrowthFundQuestStatus.GROWTHFUND_STATUS_CLAIMED: lbBtn.text = DI18n.T("button.claimed"); break;
            }
            btnClaimed.isEnabled = quest.status == GrowthFundQuestStatus.GROWTHFUND_STATUS_COMPLTED;
        }
        
        
        DropItemVO vo = new DropItemVO(DropItemVO.DropType.RESOURCE);
        vo.style = DropItemVO.DropStyle.CountBelowIcon;
        vo.count = content.fund_gold;
        vo.mItemInfo.iconName = "item_gold";
        vo.itemType = ItemType.ITEM_GOLD;

        // Only the first SetData creates the icon; later calls just refresh its data.
        if (myAward == null)
        {
            GameObject go = Object.Instantiate(dropItemTemp) as GameObject;
            Utils.AddChild(gridRoot.gameObject, go);
            myAward = go.GetComponent<DropItem>();
        }
        myAward.SetData(vo);

    }



    private void OnClickBtn(GameObject go)
    {
        if (claimQuestHandle != null)
        {
            claimQuestHandle(data);
        }
    }


}
