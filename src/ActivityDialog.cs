/*
 * Hosts the activity menu and the content subviews that go with it. The menu is a pooled,
 * virtualized list drawn from the visible activities. Rows are made from a template loaded
 * asynchronously, and the list reloads once that template arrives. A subview is added for every
 * activity, hidden or not, and filed by type. Once the last one has loaded, the first visible
 * activity is selected. OnToggleChange shows one subview and posts ActivitySwitch so its mediator
 * refreshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivityDialog : GUIDialog
{
    public UILabel lblTitle;
	public ListView listActivityMenuList;
	private ActivityListItem itemTemplate;
	
	/// <summary>
	/// Rows that leave the list are deactivated and queued here, and then reused before any new
	/// copy is made.
	/// </summary>
	private Queue<GameObject> mItemPool = new Queue<GameObject>();
	private Dictionary<ActivityDataManager.ActivityType, GUIView> subViewMap = new Dictionary<ActivityDataManager.ActivityType, GUIView>();
	
	public void InitActivityList()
	{
        lblTitle.text = DI18n.T("dialog.event.title");

		ActivityDataManager dataMgr = ActivityDataManager.GetInstance();
		// The lambdas below capture this list instance, and GetInstance refills the same instance
		// in place, so later rebuilds show up in them.
		List<ActivityData> activityList = dataMgr.activityList;

		listActivityMenuList.getItemHandler = (int index) =>
		{
			GameObject itemObj = null;
			if (mItemPool.Count > 0)
			{
				itemObj = mItemPool.Dequeue();
			}
			else
			{
				// Needs itemTemplate, which is set only when the asynchronous load finishes. That
				// load's callback is also what first reloads the list.
				itemObj = GameObject.Instantiate(itemTemplate.gameObject) as GameObject;
			}
			itemObj.SetActive(true);
			return itemObj;
		};
		
		listActivityMenuList.returnItemHandler = (GameObject item, int index) =>
		{
			item.SetActive(false);
			mItemPool.Enqueue(item);
		};
		
		listActivityMenuList.getItemCountHandler = () =>
		{
			return activityList.Count;
		};
		
		listActivityMenuList.getItemHeightHandler = (int index) =>
		{
			// Every menu row is a fixed 115 units tall.
			return 115;
		};
		
		listActivityMenuList.updateItemDataHandler = (GameObject item, int index) =>
		{
			ActivityListItem itemCtrl = item.GetComponent<ActivityListItem>();
			ActivityData data = activityList[index];

			itemCtrl.SetData(data, this);
			// While the content shown is for an activity no longer in the visible list, each bound
			// row is toggled on.
			if (GetCurrentViewType() != ActivityDataManager.ActivityType.NONE && IsHaveRemovedActivity())
			{
				itemCtrl.tglButton.value = true;
			}
		};

		App.ResMgr.LoadAsync<GameObject>(this, 
		                            "ActivityListItem",
		                            delegate(GameObject obj)
		{
			itemTemplate = obj.GetComponent<ActivityListItem>();
			listActivityMenuList.ReloadData();
		});
		
		List<ActivityData> activityWholeList = dataMgr.activityWholeList;

		int count = 0;
		int totalCount = activityWholeList.Count;

		foreach (ActivityData data in activityWholeList)
		{
			App.GUIMgr.AddSubview(this, gameObject, data.subViewID,
		     	                new Vector3(460, -80, 0), (obj) =>
		         	            {
									var viewData = ActivityDataManager.GetInstance().GetActivityInfo(obj.viewId);
									// Uses GetActivityInfo by view id, which searches the whole
									// list, so subviews of hidden activities are filed and kept
									// hidden as well.
									subViewMap[viewData.type] = obj;
									obj.gameObject.SetActive(false);

									count++;

									// Subviews load asynchronously, so selection waits until every
									// one has arrived. activityList[0] always exists, because some
									// tabs are always visible.
									if (count == totalCount)
									{
										OnToggleChange(activityList[0].type);
									}
		         	            });
		}
	}
	
	public void OnToggleChange(ActivityDataManager.ActivityType selectType)
	{
		foreach (KeyValuePair<ActivityDataManager.ActivityType, GUIView> pair in subViewMap)
		{
			GUIView view = pair.Value;
			view.gameObject.SetActive(pair.Key == selectType);

			if (pair.Key == selectType)
			{
				// The event is posted only for the selected type.
				App.EventMgr.Post(EventId.ActivitySwitch, selectType);
			}
		}
	}

	public ActivityDataManager.ActivityType GetCurrentViewType()
	{
		foreach (KeyValuePair<ActivityDataManager.ActivityType, GUIView> kvPair in subViewMap)
		{
			GUIView view = kvPair.Value;
			if (view.gameObject.activeSelf)
			{
				return kvPair.Key;
			}
		}

		// Returned before any subview has been shown.
		return ActivityDataManager.ActivityType.NONE;
	}

	public bool IsHaveRemovedActivity()
	{
		List<ActivityData> activityList = ActivityDataManager.GetInstance().activityList;
		bool result = false;

		ActivityDataManager.ActivityType activityType = GetCurrentViewType();
		foreach (ActivityData data in activityList)
		{
			if (data.type == activityType)
			{
				result = true;
				break;
			}
		}

		// Also true when no subview is active, because NONE is never in the list.
		return !result;
	}

	public void UpdateView()
	{
		// GetInstance rebuilds the lists in place, so the reload below sees the current visible
		// activities.
		ActivityDataManager dataMgr = ActivityDataManager.GetInstance();
		listActivityMenuList.ReloadData();
	}
	
	public void RemoveSubViewMediator()
	{
		foreach (KeyValuePair<ActivityDataManager.ActivityType, GUIView> pair in subViewMap)
		{
			GUIView view = pair.Value;
			// Including inactive children, so mediators on hidden subviews are removed too.
			IMediator[] mediators = view.gameObject.GetComponentsInChildren<IMediator>(true);
			foreach (IMediator item in mediators)
			{
				item.OnBeforeRemove();
				App.Game.RemoveMediator((item as MonoBehaviour).gameObject);
			}
		}

		// The template is unloaded only if its asynchronous load finished.
		if(null != itemTemplate)
		{
			App.ResMgr.Unload("ActivityListItem", typeof(GameObject));
		}
	}
}
