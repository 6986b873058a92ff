/*
 * Feeds a ListView ten rows, each 80 units high, and reuses returned rows first-in first-out
 * regardless of which row they showed. The template is instantiated only when the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TListView2 : MonoBehaviour 
{
    public ListView listView;
    public GameObject tmpItem;


	Queue<GameObject> pool = new Queue<GameObject>();
	// Use this for initialization
	void Start () 
    {
        listView.getItemCountHandler = delegate()
        {
            return 10;
        };
        listView.getItemHeightHandler = delegate(int index)
        {
            return 80f;
        };
        listView.getItemHandler = delegate(int index)
        {
            if (pool.Count > 0)
            {
                return pool.Dequeue();
            } else {
                return GameObject.Instantiate(tmpItem) as GameObject;
            }
        };
        listView.returnItemHandler = delegate(GameObject item, int index)
        {
            // This handler neither deactivates nor resets the row it queues.
            pool.Enqueue(item);
        };
        listView.ReloadData();	
    }
}
