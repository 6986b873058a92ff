/*
 * Feeds a ListView ten rows, each 80 units high. Returned rows are pooled by row index, so a row
 * asked for again gets back its own object.
 */
using UnityEngine;
using System.Collections.Generic;

public class TListView : MonoBehaviour 
{
    public ListView listView;
	public GameObject tmpItem;
	private Dictionary<int, GameObject> pool = new Dictionary<int, GameObject>();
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
        	// A row index with no pooled object gets a new instance.
        	if (pool.ContainsKey(index))
			{
				GameObject gameObject = pool[index];
				pool.Remove(index);
				return gameObject;
			}
			else
			{
				return GameObject.Instantiate(tmpItem) as GameObject;
			}
        };
        listView.returnItemHandler = delegate(GameObject item, int index)
        {
			// Dictionary.Add throws if the same index is returned twice without being taken out in
			// between.
			pool.Add(index, item);
        };
        listView.ReloadData();
	}
}
