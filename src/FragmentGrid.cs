/*
 * Feeds a list of fragment VOs to a GridView through four callbacks installed by Init, spawning
 * item views from the shared object pool and recycling them back to it. It tracks the live items
 * so that SetSelection can mark one fragment by name. SetData copies the given list and asks the
 * grid to reload.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FragmentGrid : MonoBehaviour
{
	public GridView gridView;
	public FragmentGridItem itemTemplate;
	public Action<string> hdlGridItemClick;
	
	List<GameObject> activeItems = new List<GameObject>();
	List<FragmentGridItem.FragmentVO> _fragmentList = new List<FragmentGridItem.FragmentVO>();

	/// <summary>
	/// Holds the selected fragment name. It survives SetData, so a reloaded item whose fragment has
	/// this name is shown selected again.
	/// </summary>
	string selectedFrag = string.Empty;
    public bool needUpgradeFlag 
    {
        get ;        
        set ;        
    }
    
	public void Init()
	{
		gridView.getItemCountHandler = 
			delegate() {
				return _fragmentList.Count;
			};
		
		gridView.getItemHandler = 
			delegate(int row, int col) {
				FragmentGridItem item = null;
				
				// Items come from the pool keyed by the template. The upgrade flag and click
				// handler are set here, but data is bound later in updateItemDataHandler.
				item = App.GameObjectPool.SpawnGo(itemTemplate.gameObject)
						.GetComponent<FragmentGridItem>();
				item.gameObject.SetActive(true);
				
                item.needUpgradeFlag = needUpgradeFlag;
				item.hdlClick = hdlGridItemClick;
				
                string fragName = _fragmentList[gridView.RowColToIndex(row,col)].fragmentGDS.general_fragment_name;
				
                activeItems.Add(item.gameObject);
				
				return item.gameObject;
			};
		
		gridView.returnItemHandler = 
			delegate(GameObject go, int row, int col) {
				 FragmentGridItem item = 
					go.GetComponent<FragmentGridItem>();
						
				// Clearing the handler and the selection before recycling keeps a reused item from
				// firing old clicks or showing a stale selection frame.
				item.hdlClick = null;
				
				item.SetSelected(false);
				activeItems.Remove(go);
							
				go.SetActive(false);
				App.GameObjectPool.RecycleGo(itemTemplate.name, go);
			};
		
		gridView.updateItemDataHandler =
			delegate(GameObject go, int row, int col) {
				FragmentGridItem item =
					go.GetComponent<FragmentGridItem>();
                
                item.needUpgradeFlag = needUpgradeFlag;
                
				FragmentGridItem.FragmentVO vo = _fragmentList[gridView.RowColToIndex(row,col)];

				if (!activeItems.Contains(go))
					activeItems.Add(go);
				
				item.SetData(vo);
				item.SetSelected(vo.fragmentGDS.general_fragment_name == selectedFrag);
			};
	}
	
	public void SetData(List<FragmentGridItem.FragmentVO> vos)
	{
		_fragmentList.Clear();
		_fragmentList.AddRange(vos);
		activeItems.Clear();
		gridView.ReloadData();
	}
	
	public void SetSelection(string selectedFragmentName)
	{
		// Only spawned items are touched, and selectedFrag changes only when one of them matches,
		// so a name that is not on screen leaves the stored selection unchanged.
		foreach(GameObject go in activeItems)
		{
			if (go.GetComponent<FragmentGridItem>().vo.fragmentGDS.general_fragment_name == selectedFragmentName)
			{
				selectedFrag = selectedFragmentName;
				go.GetComponent<FragmentGridItem>().SetSelected(true);
			}
			else
			{
				go.GetComponent<FragmentGridItem>().SetSelected(false);
			}
		}
	}	   
}
