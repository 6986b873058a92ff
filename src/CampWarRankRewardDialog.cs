/*
 * Shows the rank reward tiers in a virtualised list. SetData creates one hidden template item
 * once, used only to measure each row's height. It then gives the list callbacks for creating
 * items, counting them, measuring heights and filling data, and reloads it from the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampWarRankRewardDialog : GUIDialog
{
    public ListView awardList;
    public GameObject rankAwardItemTemplete;
    public UILabel lbtitle;
    private List<BorderRankAward> awardListVo;
    private CampWarRankRewardListItem countHeightFuc;
    private Queue<GameObject> objPool = new Queue<GameObject>();
    public void SetData(List<BorderRankAward> awards)
    {
        lbtitle.text = DI18n.T("border_fortress.quest.rank_reward");
        // A null list updates only the title and leaves the previous list setup in place.
        if (awards == null)
        {
            return;
        }
        if(countHeightFuc == null)
        {
            GameObject obj = GameObject.Instantiate(rankAwardItemTemplete) as GameObject;
            Utils.AddChildAndReset(awardList.gameObject, obj,true, true);
            countHeightFuc = obj.GetComponent<CampWarRankRewardListItem>();
            obj.SetActive(false);
        }
        awardListVo = awards;
        awardList.getItemHandler = (index) =>
        {
            GameObject item = null;
            // Items are taken from objPool when it has any, otherwise a new one is instantiated
            // from the template.
            if(objPool.Count <= 0)
            {
                item = GameObject.Instantiate(rankAwardItemTemplete) as GameObject;
            }
            else
            {
                item = objPool.Dequeue();
            }
            item.SetActive(true);
            return item;
        };
        awardList.getItemCountHandler = () =>
        {
            return awardListVo.Count;
        };
        awardList.getItemHeightHandler = (index) =>
        {
            // The hidden item measures each tier's drops, so row heights follow the number of
            // drops.
            return countHeightFuc.GetHeight(awardListVo[index].GetDropVos());
        };
        awardList.updateItemDataHandler = (item, index) =>
        {
            item.GetComponent<CampWarRankRewardListItem>().SetData(awardListVo[index]);
        };
        awardList.ReloadData();
        awardList.ResetPosition();
    }
}
