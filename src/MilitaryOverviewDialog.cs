/*
 * Shows a scrollable list of the player's troops, one row per type and level, plus owned and
 * in-team totals. Init must run first: it sets the static labels and installs the ListView
 * callbacks. Those callbacks lend rows from a pool of hidden row objects, or clone
 * troopOverviewItem when the pool is empty, and bind each row to troops[index]. SetData then
 * replaces troops and reloads the list, which drives those callbacks. mActiveItems records the row
 * components currently lent out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MilitaryOverviewDialog : GUIDialog
{
    public UILabel lblTitle;
    public UILabel lblOverviewTitle;
    public UILabel lblTotal;
    public UILabel lblInTeam;
    public UILabel lblTrainBtn;
    public UILabel lblInTeamCol;
    public UILabel lblOwnCol;

    public ListView troopList;
    public GameObject troopOverviewItem;
    public UILabel totalTroop;
    public UILabel inTeamTroop;
    public UIButton btnTrain;

    /// <summary>
    /// The list every row reads from. SetData clears and refills this same instance rather than
    /// replacing it.
    /// </summary>
    public List<TroopVO> troops = new List<TroopVO>();

    /// <summary>
    /// Row objects handed back by the ListView are kept here inactive and reused before any new
    /// clone is made.
    /// </summary>
    private Queue<GameObject> mPool = new Queue<GameObject>();
    /// <summary>
    /// Every row reports this fixed height, whatever its index.
    /// </summary>
    private int mItemHeight = 112;
    /// <summary>
    /// Holds the TroopOverviewItem of each row currently lent out. A row is added when the ListView
    /// takes it and removed when it is handed back.
    /// </summary>
    private List<TroopOverviewItem> mActiveItems = new List<TroopOverviewItem>();

    /// <summary>
    /// Must run before SetData, because ReloadData relies on the handlers that InitListView
    /// installs.
    /// </summary>
    public void Init()
    {
        InitStaticLabels();
        InitListView();
    }

    public void SetData(List<TroopVO> list, string totalTroopStr, string inTeamTroopStr)
    {
        troops.Clear();
        troops.AddRange(list);

        // The list is reloaded only after troops has been refilled, so the row count and the row
        // bindings both read the new data.
        troopList.ReloadData();

        totalTroop.text = totalTroopStr;
        inTeamTroop.text = inTeamTroopStr;
    }

    private void InitStaticLabels()
    {
        lblTitle.text = DI18n.T("dialog.troop_stats.title");
        lblOverviewTitle.text = DI18n.T("dialog.troop_stats.overview");
        lblTotal.text = DI18n.T("dialog.troop_stats.total");
        lblInTeam.text = DI18n.T("dialog.troop_stats.in_legion");
        lblTrainBtn.text = DI18n.T("button.training");
        // This column header uses the same translation key as lblInTeam.
        lblInTeamCol.text = DI18n.T("dialog.troop_stats.in_legion");
        lblOwnCol.text = DI18n.T("dialog.troop_own");
    }

    private void InitListView()
    {
        troopList.getItemHandler = (index) =>
        {
            GameObject item = null;
            // Uses a pooled row when one exists. Otherwise it clones the template, so the number
            // of clones grows only to the largest number of rows shown at once.
            if (mPool.Count > 0)
            {
                item = mPool.Dequeue();
            }
            else
            {
                item = GameObject.Instantiate(troopOverviewItem) as GameObject;
            }
            
            item.SetActive(true);
            mActiveItems.Add(item.GetComponent<TroopOverviewItem>());
            return item;
        };

        // Hides the row and queues it for reuse. Removing its component from mActiveItems keeps
        // that list equal to the rows actually on screen.
        troopList.returnItemHandler = (item, index) =>
        {
            item.SetActive(false);
            mPool.Enqueue(item);
            TroopOverviewItem hit = item.GetComponent<TroopOverviewItem>();
            mActiveItems.Remove(hit);
        };

        troopList.getItemCountHandler = () =>
        {
            // If troops is null, the list reports zero rows instead of throwing.
            if (troops != null)
            {
                return troops.Count;
            }

            return 0;
        };

        troopList.getItemHeightHandler = (index) =>
        {
            return mItemHeight;
        };

        // Binds a pooled or new row to the data at the same index in troops. The index must be
        // below troops.Count.
        troopList.updateItemDataHandler = (item, index) =>
        {
            TroopOverviewItem tpi = item.GetComponent<TroopOverviewItem>();
            tpi.SetData(troops[index]);
        };
    }
}
