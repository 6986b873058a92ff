/*
 * Feeds a ListView that pulls its rows through callbacks: count, fixed height, row object, row
 * data, row return and an after-add hook. Returned row GameObjects wait in a queue and are reused
 * before new ones are instantiated from the template. A just-added bookmark's row starts
 * transparent and fades in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BookmarkItemList : MonoBehaviour
{
	public ListView listView = null;

	public GameObject itemTemplate = null;

	public Action<proto_structs.Bookmark> hdlItemEditClicked;

	public Action<proto_structs.Bookmark> hdlItemGotoClicked;

	public int itemHeight = 80;

	Queue<GameObject> _pool = new Queue<GameObject>();

	List<BookmarkItem> _activeItems = new List<BookmarkItem>();

	List<proto_structs.Bookmark> _bookmarks = new List<proto_structs.Bookmark>();

	proto_structs.Bookmark _newlyAdded;

	/// <summary>
	/// Must run before SetData or AddBookmark, because ReloadData asks these handlers for the rows.
	/// </summary>
	public void InitListView()
	{
		listView.getItemCountHandler = GetListCount;
		listView.getItemHeightHandler = GetListItemHeight;
		listView.getItemHandler = GetListItem;
		listView.updateItemDataHandler = UpdateListItemData;
		listView.returnItemHandler = ReturnListItem;
		listView.afterAddItemHandler = AfterAddItem;

		listView.ReloadData();
	}

	public void SetData(List<proto_structs.Bookmark> bookmarks)
	{
		_bookmarks.AddRange(bookmarks);
		listView.ReloadData();
	}

	public void AddBookmark(proto_structs.Bookmark bookmark)
	{
		_bookmarks.Add(bookmark);
		// _newlyAdded is set only around this reload, so the fade-in applies only to rows built
		// during it.
		_newlyAdded = bookmark;
		listView.ReloadData();
		_newlyAdded = null;
	}

	public void RmvBookmark(proto_structs.Bookmark bookmark)
	{
		_bookmarks.RemoveAll(bm => bm.x == bookmark.x && bm.y == bookmark.y);
		listView.ReloadData();
	}

	private int GetListCount()
	{
		if (_bookmarks != null)
		{
			return _bookmarks.Count;
		}
		else
		{
			return 0;
		}
	}

	private float GetListItemHeight(int index)
	{
		return itemHeight;
	}

	private GameObject GetListItem(int index)
	{
		GameObject itemGo = null;

		if (_pool.Count > 0)
		{
			itemGo = _pool.Dequeue();
		}
		else
		{
			itemGo = (GameObject)GameObject.Instantiate(itemTemplate);
		}

		BookmarkItem bmItem = itemGo.GetComponent<BookmarkItem>();
		// Handlers are assigned on every fetch, so pooled rows and new rows alike get them.
		bmItem.hdlBtnEditClicked = hdlItemEditClicked;
		bmItem.hdlBtnGotoClicked = hdlItemGotoClicked;

		itemGo.GetComponent<UIPanel>().alpha = 0;

		itemGo.SetActive(true);
		_activeItems.Add(bmItem);

		// Every row except the newly added bookmark's is made visible at once; that one stays at
		// alpha 0 for AfterAddItem to fade in.
		if (_newlyAdded == null || _newlyAdded.x != _bookmarks[index].x || _newlyAdded.y != _bookmarks[index].y)
		{
			itemGo.GetComponent<UIPanel>().alpha = 1;
		}

		return itemGo;
	}

	private void UpdateListItemData(GameObject item, int index)
	{
		item.GetComponent<UIPanel>().alpha = 1;
		item.SetActive(true);
		item.GetComponent<UIPanel>().RebuildAllDrawCalls();

		BookmarkItem bmItem = item.GetComponent<BookmarkItem>();
		bmItem.SetData(_bookmarks[index]);
	}

	private void ReturnListItem(GameObject item, int index)
	{
		item.SetActive(false);
		_pool.Enqueue(item);

		BookmarkItem bmItem = item.GetComponent<BookmarkItem>();
		_activeItems.Remove(bmItem);
	}

	private void AfterAddItem(GameObject item, int index)
	{
		if (_newlyAdded == null)
			return;

		// In the shown code the row's bookmark is set only by SetData in UpdateListItemData.
		proto_structs.Bookmark itemBm = item.GetComponent<BookmarkItem>().bookmark;

		if (itemBm.x == _newlyAdded.x && itemBm.y == _newlyAdded.y)
		{
			// Fades from alpha 0 to 1 over 2 seconds.
			UIPanelAlphaAnimation anim = new UIPanelAlphaAnimation(item.GetComponent<UIPanel>(), 0f, 1f, 2f);
			App.TaskMgr.Exec(anim.DoAnimation());
		}
	}
}
