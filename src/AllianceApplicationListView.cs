/*
 * Shows alliance applications in a virtualized ListView that reuses row objects. SetData hands the
 * view's handlers to the ListView, which then asks for the count, row heights, rows and row data.
 * Rows that go out of use are deactivated and queued in mPoll, and getItem takes from that queue
 * before cloning itemTemplate. Each row keeps its applicant's player id and passes agree and
 * refuse clicks up through the view's own handlers. The ListView's dragEndFromBottom callback asks
 * the owner for more data through hdlRequestData, at most once per requestDataInterval seconds of
 * real time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceApplicationListItem : MonoBehaviour
{
	public UISprite sprPlayerIcon;
	public UILabel lblPlayerLevel;
	public UILabel lblPlayerName;
	public UIButton btnAgree;
	public UIButton btnRefuse;
	
	public Action<string> hdlBtnAgreeClicked;
	public Action<string> hdlBtnRefuseClicked;
	
	/// <summary>
	/// Set only by SetData, so a click on a row that was never bound passes an empty string.
	/// </summary>
	string mPlayerId = string.Empty;
	
	public void SetData(proto_structs.AllianceApplication data)
	{
		mPlayerId = data.playerId;
		
		sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, data.playerIcon);
		lblPlayerLevel.text = data.playerLevel.ToString();
		lblPlayerLevel.GetComponent<GUIAnchor>().SetDirty();
		lblPlayerName.text = data.playerName;
		lblPlayerName.GetComponent<GUIAnchor>().SetDirty();
	}
	
	public void onBtnAgreeClicked()
	{
		if (hdlBtnAgreeClicked != null)
			hdlBtnAgreeClicked(mPlayerId);
	}
	
	public void onBtnRefuseClicked()
	{
		if (hdlBtnRefuseClicked != null)
			hdlBtnRefuseClicked(mPlayerId);
	}
}

public class AllianceApplicationListView : MonoBehaviour
{
	public ListView listView;
	public float requestDataInterval;
	public AllianceApplicationListItem itemTemplate;
	
	/// <summary>
	/// Inactive rows handed back by the ListView, reused by getItem before any new clone is made.
	/// </summary>
	Queue<AllianceApplicationListItem> mPoll = new Queue<AllianceApplicationListItem>();
	List<proto_structs.AllianceApplication> mDataList = new List<proto_structs.AllianceApplication>();
	
	public Action<string> hdlOnBtnAgreeClicked;
	public Action<string> hdlOnBtnRefuseClicked;
	public Action hdlRequestData;
	
	/// <summary>
	/// Starts far in the past so the first request goes through unless requestDataInterval exceeds
	/// 9999 seconds.
	/// </summary>
	float mLastRequestTime = -9999f;
	
	/// <summary>
	/// The caller's list is copied, so later changes to it do not reach the rows until SetData runs
	/// again. Clear followed by ReloadData rebuilds every visible row from the new data.
	/// </summary>
	public void SetData(List<proto_structs.AllianceApplication> allianceInfoList)
	{
		mDataList.Clear();
		mDataList.AddRange(allianceInfoList);
		
		listView.getItemCountHandler = getItemCount;
		listView.getItemHeightHandler = getItemHeight;
		listView.getItemHandler = getItem;
		listView.returnItemHandler = returnItem;
		listView.updateItemDataHandler = updateItem;
		listView.dragEndFromBottom = dragToEnd;
		listView.Clear();
		listView.ReloadData();
	}
	
	int getItemCount()
	{
		return mDataList.Count;
	}
	
	float getItemHeight(int index)
	{
		// Every row has the same fixed height, whatever its index.
		return 127f;
	}
	
	GameObject getItem(int index)
	{
		GameObject item;
		if (mPoll.Count > 0)
		{
			item = mPoll.Dequeue().gameObject;
		}
		else
		{
			// Click handlers are wired only when a row is first cloned, and pooled rows keep them
			// across reuse.
			var newItem = GameObject.Instantiate(itemTemplate.gameObject).GetComponent<AllianceApplicationListItem>();
			item = newItem.gameObject;
			newItem.hdlBtnAgreeClicked = onBtnAgreeClicked;
			newItem.hdlBtnRefuseClicked = onBtnRefuseClicked;
		}
		
		Utils.SetActive(item, true);
		return item;
	}
	
	void returnItem(GameObject item, int index)
	{
		Utils.SetActive(item, false);
		mPoll.Enqueue(item.GetComponent<AllianceApplicationListItem>());
	}
	
	void updateItem(GameObject item, int index)
	{
		var itemScript = item.GetComponent<AllianceApplicationListItem>();
		// The index comes from the ListView and must lie within mDataList, whose size getItemCount
		// reports.
		itemScript.SetData(mDataList[index]);
	}
	
	void dragToEnd()
	{
		// With an interval of 5 and a last request at 100, a drag at 103 is ignored (105 > 103),
		// while one at 106 sends a request and moves the mark to 106.
		if (mLastRequestTime + requestDataInterval > Time.realtimeSinceStartup)
			return;
		
		mLastRequestTime = Time.realtimeSinceStartup;
		if (hdlRequestData != null)
			hdlRequestData();
	}
	
	void onBtnAgreeClicked(string playerId)
	{
		if (hdlOnBtnAgreeClicked != null)
			hdlOnBtnAgreeClicked(playerId);
	}
	
	void onBtnRefuseClicked(string playerId)
	{
		if (hdlOnBtnRefuseClicked != null)
			hdlOnBtnRefuseClicked(playerId);
	}
}
