/*
 * Runs the bookmark panel. When the bookmark list arrives it builds three stacked collapsible
 * groups: favorites, friends and enemies. Later add, update and remove events go to the group
 * named by each bookmark's category. Clicking a folded group's header opens it and folds the open
 * group in the same task. Rows' edit buttons open the edit dialog, and goto buttons move the map
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BookmarkMediator : Mediator<BookmarkView>
{
	private int _maxCategoryHeight;

	private int _minCategoryHeight;

	private Dictionary<proto_structs.BookmarkCategory, BookmarkCategory> _categories
		= new Dictionary<proto_structs.BookmarkCategory, BookmarkCategory>();

	private float _foldDuration = 0.6f;
    
	public BookmarkMediator()
	{

	}

	public override void OnRegister()
	{
		base.OnRegister();

		AddListener(EventId.BookmarkAdded, OnBookmarkAdded);
		AddListener(EventId.BookmarkRemoved, OnBookmarkRemoved);
		AddListener(EventId.BookmarkUpdated, OnBookmarkUpdated);
		AddListener(EventId.BookmarksReceived, OnBookmarksReceived);
        AddListener(EventId.NGUIEvent, OnNguiInput);
	}

    public override void OnOpen(object param)
    {
        AddListener(EventId.SceneClick, OnSceneClick);

        if (MapView.Current != null)
        {
            View.hdlGoto = MapView.Current.MoveTo;
        }

        // The groups are built in OnBookmarksReceived, not here.
        App.ProxyMgr.BookmarkProxy.RequestGetBookmarkList();
    }

    void OnNguiInput(object param)
    {
        GUIMgr.NGUIEvent ev = param as GUIMgr.NGUIEvent;

        // A click counts only if it is outside the bookmark view and not on the toggle itself; for
        // such clicks the toggle value is inverted.
        if (ev.funcName == "OnClick"
            && (ev.go.GetComponentInParent<BookmarkView>() == null)
            && ((ev.go as UnityEngine.Object).name != "tglBookmark"))
        {
            App.GUIMgr.MainChrome.mapMenu.tglBookmark.value = !App.GUIMgr.MainChrome.mapMenu.tglBookmark.value;
        }
    }

    void OnSceneClick(object param)
    {
        App.GUIMgr.MainChrome.mapMenu.tglBookmark.value = !App.GUIMgr.MainChrome.mapMenu.tglBookmark.value;
    }

	private BookmarkCategory AddCategoryToContent(
		proto_structs.BookmarkCategory catType,
		int maxHeight, int minHeight, bool folded,
		List<proto_structs.Bookmark> bookmarks,
		GUIAnchor parentAnchor)
	{
		BookmarkCategory category =
			(BookmarkCategory)GameObject.Instantiate(View.bookmarkCategoryTemp);

		category.gameObject.SetActive(true);
		category.bookmarkList.hdlItemEditClicked = OnBookmarkItemEditClicked;
		category.bookmarkList.hdlItemGotoClicked = OnBookmarkItemGotoClicked;
		category.gameObject.name = catType.ToString();
		// The list view handlers are set before SetData below, which reloads the list through
		// them.
		category.bookmarkList.InitListView();
		category.hdlHeaderClicked = OnBookmarkCategoryHeaderClicked;
		category.maxHeight = maxHeight;
		category.minHeight = minHeight;
		category.folded = folded;
		category.duration = _foldDuration;

		Utils.AddChildAndReset(View.content, category.gameObject);

		GUIAnchor layout = category.gameObject.GetComponent<GUIAnchor>();
		layout.Height = folded ? minHeight : maxHeight;

		if (parentAnchor != null)
		{
			// Each group after the first is anchored to the previous group's anchor, so the groups
			// stack.
			layout.ParentAnchor = parentAnchor;
			layout.anchorType = GUIAnchor.AnchorType.Bottom;
			layout.attachmentAnchorType = GUIAnchor.AnchorType.Top;
		}

		category.SetData(catType, bookmarks);
		_categories.Add(catType, category);

		return category;
	}

	void OnBookmarkAdded(object param)
	{
		proto_structs.Bookmark bookmark = param as proto_structs.Bookmark;
		_categories[bookmark.category].AddBookmark(bookmark);
	}

	void OnBookmarkUpdated(object param)
	{
		var bookmarkUpdate = param as Tupple<proto_structs.Bookmark, proto_structs.Bookmark>;

		// Item1 is the bookmark before the change and Item2 after it; a changed category moves the
		// bookmark from one group to the other.
		if (bookmarkUpdate.Item1.category == bookmarkUpdate.Item2.category)
		{
			_categories[bookmarkUpdate.Item1.category].UpdateBookmark(bookmarkUpdate.Item2);
		}
		else
		{
			_categories[bookmarkUpdate.Item1.category].RemoveBookmark(bookmarkUpdate.Item1);
			_categories[bookmarkUpdate.Item2.category].AddBookmark(bookmarkUpdate.Item2);
		}
	}

	void OnBookmarkRemoved(object param)
	{
		var bookmark = param as proto_structs.Bookmark;
		_categories[bookmark.category].RemoveBookmark(bookmark);
	}

	void OnBookmarksReceived(object param)
	{
		if (this.gameObject == null)
			return;

		// Clearing lets a second list arrival register the categories again, since Dictionary.Add
		// throws on a repeated key.
		_categories.Clear();

		List<proto_structs.Bookmark> favorites = App.ProxyMgr.BookmarkProxy.Favorites();
		List<proto_structs.Bookmark> friends = App.ProxyMgr.BookmarkProxy.Friends();
		List<proto_structs.Bookmark> enemies = App.ProxyMgr.BookmarkProxy.Enemies();

		// 根据锚点的大小计算出category的高度
		BookmarkCategory bmCatTemp = View.bookmarkCategoryTemp;
		var category = bmCatTemp.header;
		GUIAnchor bmCatAnchor = category.GetComponent<GUIAnchor>();

		float gap = 20f;

		_minCategoryHeight = (int)bmCatAnchor.Size.y - 10;

		GUIAnchor contentAnchor = View.content.GetComponent<GUIAnchor>();
		// Room is left for two folded groups and the gap, so one open group and two folded ones
		// fill the content. For example, a 60-high header and 600-high content give min 50 and max
		// 600 - 20 - 100 = 480.
		_maxCategoryHeight = (int)(contentAnchor.Size.y - gap - 2 * _minCategoryHeight);

		BookmarkCategory catFavor = AddCategoryToContent(proto_structs.BookmarkCategory.FAVOR,
			 _maxCategoryHeight, _minCategoryHeight, false, favorites, null);

		// Only favorites start open; friends and enemies start folded below it.
		BookmarkCategory catFrd = AddCategoryToContent(proto_structs.BookmarkCategory.FRIEND,
			_maxCategoryHeight, _minCategoryHeight, true, friends, catFavor.gameObject.GetComponent<GUIAnchor>());

		BookmarkCategory catEnemy = AddCategoryToContent(proto_structs.BookmarkCategory.ENEMY,
			_maxCategoryHeight, _minCategoryHeight, true, enemies, catFrd.gameObject.GetComponent<GUIAnchor>());
	}

	void OnBookmarkCategoryHeaderClicked(proto_structs.BookmarkCategory cat)
	{
		// Clicking an open group's header does nothing.
		if (!_categories[cat].folded)
			return;

		// Unfold is an iterator, so calling it does not yet clear the flag. The loop below
		// therefore still sees this group as folded and picks the other open group.
		IEnumerator unfoldSelf = _categories[cat].Unfold();

		IEnumerator foldUnfold = null;

		foreach (BookmarkCategory cata in _categories.Values)
		{
			if (!cata.folded)
			{
				foldUnfold = cata.Fold();
				break;
			}
		}

		// Both resizes are added to one task.
		MultiTask mt = new MultiTask();
		mt.AddSubTask(unfoldSelf);
		mt.AddSubTask(foldUnfold);

		App.TaskMgr.Exec(mt.Exec());
	}

	void OnBookmarkItemEditClicked(proto_structs.Bookmark bm)
	{ 
		App.GUIMgr.OpenDialog(GUIDialogId.BookmarkEdit, bm);
	}

	void OnBookmarkItemGotoClicked(proto_structs.Bookmark bm)
	{
		// The bookmark's unsigned coordinates are cast to int for the map.
		MapView.Current.MoveTo(new Coord((int)bm.x, (int)bm.y));
	}
}
