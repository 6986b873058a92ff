/*
 * Feeds a list of reinforcing teams to a virtualized ListView through callbacks and recycles item
 * objects through a queue. Items the list hands back are deactivated and pooled, and GetItem
 * reuses pooled items before it instantiates new copies of the template.
 */
using proto_structs;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReinforceHallListView : MonoBehaviour
{
    /// <summary>
    /// Set by SetData. The callbacks index into it, so it must hold at least as many entries as
    /// GetItemCount reports.
    /// </summary>
    private List<RpReinforceTeam> mReinforceTeams;

    public ListView listView;
    public ReinforceHallListItem listItemTemplate;

    public Action<string> hdlRepatriateBtnClicked;
    public Action<string> hdlPlayerClicked;

    /// <summary>
    /// Items pooled here keep the click handlers they were given when they were instantiated.
    /// </summary>
    private Queue<ReinforceHallListItem> mPool = new Queue<ReinforceHallListItem>();

    public void SetData(List<RpReinforceTeam> reinforceTeams)
    {
        listView.getItemCountHandler = this.GetItemCount;
        listView.getItemHeightHandler = this.GetItemHeight;
        listView.returnItemHandler = this.ReturnItem;
        listView.updateItemDataHandler = this.UpdateItem;
        listView.getItemHandler = this.GetItem;

        mReinforceTeams = reinforceTeams;
        listView.ReloadData();
    }

    private int GetItemCount()
    {
        return mReinforceTeams.Count;
    }

    private float GetItemHeight(int index)
    {
        // Every row has the same fixed height.
        return 390;
    }

    private void ReturnItem(GameObject obj, int index)
    {
        mPool.Enqueue(obj.GetComponent<ReinforceHallListItem>());
        Utils.SetActive(obj, false);
    }

    private void UpdateItem(GameObject obj, int index)
    {
        ReinforceHallListItem listItem = obj.GetComponent<ReinforceHallListItem>();
        listItem.SetData(mReinforceTeams[index]);
    }

    private GameObject GetItem(int index)
    {
        GameObject itemObj = null;
        if (mPool.Count > 0)
        {
            itemObj = mPool.Dequeue().gameObject;
        }
        else
        {
            GameObject obj = GameObject.Instantiate(listItemTemplate.gameObject) as GameObject;
            ReinforceHallListItem listItem = obj.GetComponent<ReinforceHallListItem>();
            // Handlers are copied only when an item is created. hdlRepatriateBtnClicked and
            // hdlPlayerClicked must therefore be set before the first items are requested, because
            // later changes reach neither existing nor pooled items.
            listItem.hdlRepatriateBtnClicked = hdlRepatriateBtnClicked;
            listItem.hdlPlayerClicked = hdlPlayerClicked;
            listItem.AddListener();

            itemObj = listItem.gameObject;
        }

        Utils.SetActive(itemObj, true);
        return itemObj;
    }
}
