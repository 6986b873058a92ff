/// <summary>
/// Connects the bookmark edit dialog to the bookmark proxy. On open it gives the dialog either an
/// existing bookmark or a bare coordinate. Each add, update or remove coming back from the dialog
/// is sent to the proxy, and then the dialog closes itself.
/// </summary>
public class BookmarkEditMediator : Mediator<BookmarkEditView>
{
	public BookmarkEditMediator()
	{

	}

	public override void OnOpen(object param)
	{
		View.addHandler = OnAdd;
		View.updateHandler = OnUpdate;
		View.removeHandler = OnRmv;

		if (param is proto_structs.Bookmark)
		{
			proto_structs.Bookmark bm = param as proto_structs.Bookmark;
			View.SetData(bm);
		}
		else if (param is Coord)
		{
			Coord c = (Coord)param;
			View.SetData(c);
		}
	}

	public void OnAdd(proto_structs.Bookmark bm)
	{
		App.ProxyMgr.BookmarkProxy.CreateBookmark(bm);
		View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
	}

	public void OnUpdate(proto_structs.Bookmark bm)
	{
		App.ProxyMgr.BookmarkProxy.UpdateBookmark(bm);
		View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
	}

	public void OnRmv(proto_structs.Bookmark bm)
	{
		App.ProxyMgr.BookmarkProxy.RmBookmark(bm.x, bm.y);
		View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
	}
}
