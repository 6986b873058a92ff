/*
 * One row of a bookmark list. SetData copies a bookmark's title, coordinates and description into
 * the labels and keeps the bookmark. The edit and goto buttons then pass that bookmark to whatever
 * handlers the owning list assigned.
 */
using System;

using UnityEngine;

public class BookmarkItem : MonoBehaviour
{
	public UILabel lblName = null;

	public UILabel lblCoordX = null;

	public UILabel lblCoordY = null;

	public UILabel lblNotes = null;

	public UIButton btnEdit = null;

	public UIButton btnGoto = null;

	public proto_structs.Bookmark bookmark = null;

	public Action<proto_structs.Bookmark> hdlBtnEditClicked;

	public Action<proto_structs.Bookmark> hdlBtnGotoClicked;

	bool _newAdded = true;

	public void SetData(proto_structs.Bookmark bm)
	{
		bookmark = bm;
		lblName.text = bm.title;
		lblCoordX.text = bm.x + "";
		lblCoordY.text = bm.y + "";
		lblNotes.text = bm.desc;
	}

	public void OnBtnEditClicked()
	{
		if (hdlBtnEditClicked != null)
		{
			hdlBtnEditClicked(bookmark);
		}
	}

	public void OnBtnGotoClicked()
	{
		if (hdlBtnGotoClicked != null)
		{
			hdlBtnGotoClicked(bookmark);
		}
	}

	public void SetAddFlag(bool val)
	{
		_newAdded = val;
	}
}
