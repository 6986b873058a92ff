/*
 * Drives one collapsible bookmark group. It keeps the group's bookmark list, shows the group name
 * and a count in the header label, and passes each add, update and remove on to its
 * BookmarkItemList so the rows stay in step. Bookmarks are matched by their x and y coordinates.
 * Fold and Unfold are coroutines that animate the group's GUIAnchor height between minHeight and
 * maxHeight. Header clicks are sent out through hdlHeaderClicked with this group's category.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BookmarkCategory : MonoBehaviour
{
	// category的显示名字
	public UILabel lblCategory = null;
	// 管理该category所有bookmark的list
	public BookmarkItemList bookmarkList = null;
	// category头部的游戏物体
	public GameObject header = null;
	// data
	// category类型
	private proto_structs.BookmarkCategory _category = proto_structs.BookmarkCategory.FAVOR;
	// bookmarks
	private List<proto_structs.Bookmark> _bookmarks = null;
	// 展开或收缩
	public bool folded = false;
	// 是否有鼠标点击header事件
	public delegate void OnHeaderClick(proto_structs.BookmarkCategory cat);
	public OnHeaderClick hdlHeaderClicked;
	public int minHeight;
	public int maxHeight;
	public float duration;

	/// <summary>
	/// SetData must run before the other methods, since they all use _bookmarks.
	/// </summary>
	public void SetData(proto_structs.BookmarkCategory category, List<proto_structs.Bookmark> bookmarks)
	{
		_category = category;
		_bookmarks = bookmarks;
		RefreshUI();
		bookmarkList.SetData(_bookmarks);
	}

	public void AddBookmark(proto_structs.Bookmark bookmark)
	{
		_bookmarks.Add(bookmark);
		RefreshUI();
		bookmarkList.AddBookmark(bookmark);
	}

	public void UpdateBookmark(proto_structs.Bookmark bookmark)
	{
		proto_structs.Bookmark existingBookmark = _bookmarks.Find(b => b.x == bookmark.x && b.y == bookmark.y);

		existingBookmark.category = bookmark.category;
		existingBookmark.desc = bookmark.desc;

		RefreshUI();
		// The rows are redrawn in place, because this item list only appends on SetData.
		bookmarkList.listView.ReloadData();
	}

	public void RemoveBookmark(proto_structs.Bookmark bookmark)
	{
		_bookmarks.RemoveAll(b => b.x == bookmark.x && b.y == bookmark.y);
		RefreshUI();
		bookmarkList.RmvBookmark(bookmark);
	}

	public void RefreshUI()
	{
		string lblContent = string.Empty;

		switch (_category)
		{
			case proto_structs.BookmarkCategory.FAVOR:
				lblContent = "Favorite";
				break;
			case proto_structs.BookmarkCategory.FRIEND:
				lblContent = "Friends";
				break;
			case proto_structs.BookmarkCategory.ENEMY:
				lblContent = "Enemies";
				break;
		}

		// For example, FRIEND with three bookmarks gives "Friends [3]"; a category outside the
		// three cases gives just " [3]".
		lblContent += " [" + _bookmarks.Count + "]";
		lblCategory.text = lblContent;
	}

	public IEnumerator Fold()
	{
		// The flag is set when the coroutine first runs, not when the resize ends.
		folded = true;
		yield return ResizeHeightCoroutine(duration, maxHeight, minHeight);
	}

	public IEnumerator Unfold()
	{
		folded = false;
		yield return ResizeHeightCoroutine(duration, minHeight, maxHeight);
	}

	IEnumerator ResizeHeightCoroutine(float duration, int from, int to)
	{
		GUIAnchor layout = gameObject.GetComponent<GUIAnchor>();
		// Only the height changes; the width stays at the anchor's current value.
		Vector2 fromSize = new Vector2(layout.Width, from);
		Vector2 toSize = new Vector2(layout.Width, to);

		GUIAnchorScaleAnimation anim = new GUIAnchorScaleAnimation(layout, fromSize, toSize, duration);
		anim.easeType = GoEaseType.Linear;

		yield return App.GUIMgr.ExecMouseDisabledTask(anim.DoAnimation());
	}

	public void OnHeaderClicked()
	{
		if (hdlHeaderClicked != null)
			hdlHeaderClicked(_category);
	}
}
