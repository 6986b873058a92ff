/*
 * Shows a march team's generals in five grid slots, one slot per team position.
 */
using proto_structs;
using UnityEngine;

public class ReinforceUnitGroup : MonoBehaviour
{
    public UIGrid groupGrid;
    public ReinforceUnitGroupItem groupItemTemplate;

    public void SetData(MarchTeam marchTeam)
    {
        // Slots are built only on the first call and reused on later calls. Each slot is named
        // from the child count before it is added, so an empty grid gets "00" to "04".
        if (groupGrid.transform.childCount == 0)
        {
            for (int i = 5; i > 0; --i)
            {
                GameObject item = Instantiate(groupItemTemplate.gameObject) as GameObject;
                item.name = groupGrid.transform.childCount.ToString("D2");
                Utils.AddChildAndReset(groupGrid.gameObject, item);
                Utils.SetActive(item.gameObject, true);
            }
        }

        for (int i = 0; i < groupGrid.transform.childCount; ++i)
        {
            ReinforceUnitGroupItem groupItem = groupGrid.transform.GetChild(i).GetComponent<ReinforceUnitGroupItem>();
            General general = null;
            // Picks the general whose teamPosition equals the slot index. If several match, the
            // last one wins, and a slot with no match gets null. Generals with positions outside 0
            // to 4 are not shown.
            for (int j = 0; j < marchTeam.generalList.Count; j++)
            {
                if (marchTeam.generalList[j].teamPosition == i)
                {
                    general = marchTeam.generalList[j];
                }
            }
            groupItem.SetData(general);
        }
        groupGrid.Reposition();
    }
}
