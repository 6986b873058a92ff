/*
 * Edit dialog for one bookmark. It is opened either with an existing bookmark, which fills all
 * four labels, or with a coordinate, which fills only X and Y. The three buttons build a bookmark
 * from the labels and pass it to the handler set by the mediator.
 */
using System;
using UnityEngine;

public class BookmarkEditView : GUIDialog
{
	public UILabel lblX = null;

	public UILabel lblY = null;

	public UILabel lblDesc = null;

	public UILabel lblCategory = null;

	public delegate void	BookmarkOpHandler(proto_structs.Bookmark bookmark);

	public BookmarkOpHandler	addHandler = null;

	public BookmarkOpHandler	updateHandler = null;

	public BookmarkOpHandler	removeHandler = null;

	proto_structs.Bookmark _bookmark = null;

	Coord _coord;

	public BookmarkEditView()
	{

	}

	public void SetData(proto_structs.Bookmark bookmark)
	{
		_bookmark = bookmark;
		RefreshUI();
	}

	public void SetData(Coord coord)
	{
		_coord = coord;
		RefreshUI();
	}

	public void RefreshUI()
	{
		if (_bookmark != null)
		{
			lblX.text = _bookmark.x.ToString();
			lblY.text = _bookmark.y.ToString();
			lblDesc.text = _bookmark.desc;
			// The category is kept in the label as its integer value, which GetCategory parses
			// back.
			lblCategory.text = ((int)_bookmark.category).ToString();
		}
		else
		{
			lblX.text = _coord.x.ToString();
			lblY.text = _coord.y.ToString();
		}
	}

	proto_structs.BookmarkCategory GetCategory()
	{
		try
		{
			Int32 cat = System.Convert.ToInt32(lblCategory.text);
			return (proto_structs.BookmarkCategory)cat;
		}
		catch (Exception)
		{
		}

		// Reached when the label text is not a valid integer, so the category falls back to FAVOR.
		return proto_structs.BookmarkCategory.FAVOR;
	}

	public void OnAddClick()
	{
		if (addHandler != null)
		{
			proto_structs.Bookmark bm = new proto_structs.Bookmark();
			Coord val = new Coord();
           
			bool isGoodValue = Utils.GetCoord(lblX.text, lblY.text, ref val);

			// Coordinate text that cannot be read cancels the add without notice.
			if (!isGoodValue)
			{
				return;
			}

			bm.x = (uint)val.x;
			bm.y = (uint)val.y;
			bm.category = GetCategory();
			bm.desc = lblDesc.text;
			addHandler(bm);
		}
	}

	public void OnUpdateClick()
	{
		if (updateHandler != null)
		{
			proto_structs.Bookmark bm = new proto_structs.Bookmark();
			// The coordinates come from the original bookmark, since bookmarks are matched by x
			// and y; only category and description change.
			bm.x = _bookmark.x;
			bm.y = _bookmark.y;
			bm.category = GetCategory();
			bm.desc = lblDesc.text;
			updateHandler(bm);
		}
	}

	public void OnRmvClick()
	{
		if (removeHandler != null)
		{
			removeHandler(_bookmark);
		}
	}
}
