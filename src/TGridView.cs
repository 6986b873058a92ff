/*
 * Fills a GridView with 21 items made from one template and recycles them through a queue. Items
 * the view returns are deactivated and queued, and new requests take from the queue before
 * instantiating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TGridView : MonoBehaviour 
{
    public GridView gridView;
    public GameObject itemTemplate;

	private Queue<GameObject> _pool = new Queue<GameObject>();


    public void InitListView()
    {
        gridView.getItemCountHandler = delegate()
        {
            return 21;
        };
        gridView.getItemHandler = delegate(int row, int col)
        {
            GameObject go = null;
            if (_pool.Count > 0)
            {
                go = _pool.Dequeue();
            }
            else
            {
                go = GameObject.Instantiate(itemTemplate) as GameObject;
            }
            // Reactivation is needed because returned items are deactivated before they are
            // queued.
            go.SetActive(true);
            return go;
        };
        // Left empty, so each cell shows the template as it is and a recycled item keeps its
        // earlier look.
        gridView.updateItemDataHandler = delegate(GameObject item, int row, int col)
        {

        };
        gridView.returnItemHandler = delegate(GameObject item, int row, int col)
        {
            item.SetActive(false);
            _pool.Enqueue(item);
        };
        gridView.ReloadData();
    }

	public void Start()
    {
        InitListView();
    }
}
