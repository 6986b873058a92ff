/*
 * Feeds a virtualized ListView with march rows. Init registers the count, height, fetch, fill and
 * return callbacks, and SetData swaps the backing list and reloads it. Rows that leave the view
 * are deactivated and queued for reuse. _currentItems tracks the rows currently handed out, so
 * UpdateItemsDesc refreshes only those.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AttackersMarchList : MonoBehaviour 
{
    private Queue<GameObject> _pool = new Queue<GameObject>();
    public ListView listView;
    public GameObject itemTemplate;
    /// <summary>
    /// Every row uses this same height, because the height callback ignores the index.
    /// </summary>
    public int itemHeight = 144;

    public Action<proto_structs.MarchInfo> onPositionClickHdl;
    public Action<proto_structs.MarchInfo> onDetailClickHdl;

    List<GameObject> _currentItems = new List<GameObject>();
    List<proto_structs.MarchInfo> _marches = new List<proto_structs.MarchInfo>();

    public void Init()
    {
        listView.getItemCountHandler = GetItemCount;
        listView.getItemHeightHandler = (ind) => itemHeight;
        listView.getItemHandler = OnGetItem;
        listView.updateItemDataHandler = OnUpdateItemData;
        listView.returnItemHandler = OnReturnItem;
        listView.afterAddItemHandler = (GameObject go, int index) => { };
    }

    public void UpdateItemsDesc()
    {
        foreach (GameObject go in _currentItems)
        {
            go.GetComponent<AttackersMarchItem>().UpdateMarchInfoDesc();
        }
    }

    public void SetData(List<proto_structs.MarchInfo>  marches)
    {
        // The list is stored by reference, so later changes to the caller's list show up the next
        // time rows are fetched.
        _marches = marches;
        listView.ReloadData();
        listView.ResetPosition();
    }

    private int GetItemCount()
    {
        return _marches.Count;
    }

    private GameObject OnGetItem(int index)
    {
        GameObject ret = null;

        if (_pool.Count > 0)
        {
            ret = _pool.Dequeue();
        }
        else
        {
            // Click handlers are copied into a row only when it is first created. They must
            // therefore be set on this list before rows are first requested, and pooled rows keep
            // the handlers they were created with.
            ret = GameObject.Instantiate(itemTemplate) as GameObject;

            //Callback
            ret.GetComponent<AttackersMarchItem>().onPositionClickHdl = this.onPositionClickHdl;
            ret.GetComponent<AttackersMarchItem>().onDetailClickHdl = this.onDetailClickHdl;
        }

        _currentItems.Add(ret);

        return ret;
    }

    private void OnUpdateItemData(GameObject item, int index)
    {
        item.SetActive(true);
        item.GetComponent<AttackersMarchItem>().SetData(_marches[index]);
    }

    private void OnReturnItem(GameObject item, int index)
    {
        item.SetActive(false);
        _pool.Enqueue(item);
        _currentItems.Remove(item);
    }
}
