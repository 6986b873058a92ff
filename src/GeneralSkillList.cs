/*
 * Feeds a list of skill rows to a ListView that creates only the visible rows. InitListView
 * installs handlers that report the row count and heights, hand out pooled or new GeneralSkillItem
 * objects and take them back. SetData stores the skills and the general and reloads the list, so
 * InitListView has to run first for the handlers to exist. Rows on screen are kept by index in
 * _validSkillItems, which GetItem reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeneralSkillList : MonoBehaviour {
    public ListView listView;
    public GameObject itemTemplate;

	[System.NonSerialized,HideInInspector]
	public bool skillListInited = false;

    public System.Action<GeneralSkillItem> generalSkillUpHandler;

    /// <summary>
    /// The itemTemplate's own GeneralSkillItem, used only to measure row heights.
    /// </summary>
    GeneralSkillItem tempSkillItem;

	public void InitListView()
	{
		if (tempSkillItem == null)
		{
            tempSkillItem = itemTemplate.GetComponent<GeneralSkillItem>();
		}

        listView.getItemCountHandler = () =>
        {
            return _skillItems.Count;
        };

        listView.getItemHeightHandler = (index) =>
        {
            // Each height query re-runs SetData on the template, with skillIndex set first so the
            // unlock lookup uses this row.
            tempSkillItem.skillIndex = index;
            tempSkillItem.SetData(_skillItems[index], _generalInfo, _general);
            // Adds 10 units of spacing to the height that SetData computed.
            return tempSkillItem.GetHeight() + 10;
        };

        listView.getItemHandler = (index) =>
        {
            GameObject item = null;
            if (_itemQueue.Count > 0)
            {
                item = _itemQueue.Dequeue();
                item.SetActive(true);
            }
            else
            {
                item = GetSkillItem(_skillItems[index]);
				// Only newly created items need the handler; pooled ones keep the handler they
				// were given when created.
				item.GetComponent<GeneralSkillItem>().levelUpHdl = generalSkillUpHandler;
            }
            
            // Dictionary.Add throws on a duplicate key, so a row index must be returned before it
            // is handed out again.
            _validSkillItems.Add(index, item.GetComponent<GeneralSkillItem>());
            return item;
        };

        listView.updateItemDataHandler = (GameObject item, int index) =>
        {
            item.SetActive(true);
            // skillIndex is set before SetData because SetData uses it to find the slot's unlock
            // level.
            item.GetComponent<GeneralSkillItem>().skillIndex = index;
            item.GetComponent<GeneralSkillItem>().SetData(_skillItems[index], _generalInfo, _general);
        };

        listView.returnItemHandler = (GameObject item, int index) =>
        {
            item.SetActive(false);
            _itemQueue.Enqueue(item);
            // A returned item is hidden and queued for reuse, and its row is no longer reachable
            // through GetItem.
            _validSkillItems.Remove(index);
        };

        listView.afterAddItemHandler = (GameObject item, int index) =>
        {
        };
	}

    List<SkillFinalInfo> _skillItems;
    GeneralProxy.GeneralFinalInfo _generalInfo;
    proto_structs.General _general;

    Queue<GameObject> _itemQueue = new Queue<GameObject>();
    Dictionary<int, GeneralSkillItem> _validSkillItems = new Dictionary<int, GeneralSkillItem>();

    public void SetData(List<SkillFinalInfo> skillItems, GeneralProxy.GeneralFinalInfo generalInfo, proto_structs.General general)
    {
        _generalInfo = generalInfo;
        _skillItems = skillItems;
        _general = general;
        listView.ReloadData();

		skillListInited = true; 
    }
    
    GameObject GetSkillItem(SkillFinalInfo skill)
    {
        return GameObject.Instantiate(itemTemplate) as GameObject;
    }

    /// <summary>
    /// Returns the item showing row idx, or null when that row is not currently displayed.
    /// </summary>
    public GeneralSkillItem GetItem(int idx)
    {
        if (_validSkillItems.ContainsKey(idx))
        {
            return _validSkillItems[idx];
        }
        return null;
    }

}
