/*
 * Shows either a login-error message or a game announcement in one dialog, choosing the mode from
 * the runtime type of the open parameter. On confirm it closes the dialog and posts an event.
 */
using proto_structs;

public class AnnouncementMediator : Mediator<AnnouncementDialog> {
	public enum AnnouncementShowType : int {
		Announcement 	= 0,
		LoginError	 	= 1,
	}
	
	private AnnouncementShowType mCurType;
	
	public override void OnRegister ()
	{
		base.OnRegister ();
		View.hdlBtnConfirmClicked = OnBtnConfirmClicked;
		View.Init();
	}
	
	public override void OnOpen (object param)
	{
		base.OnOpen (param);
		
		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.AnnounceShow, string.Empty);
		
		// This is an exact runtime-type match. Any other parameter is read with an as-cast to
		// Announcement, which gives null for unrelated types.
		if (param.GetType() == typeof(RpRealmValidateFailed)) {
			
			mCurType = AnnouncementShowType.LoginError;
			RpRealmValidateFailed info = param as RpRealmValidateFailed;
			View.SetData(info);
		} else {
			mCurType = AnnouncementShowType.Announcement;
			Announcement note = param as Announcement;
			View.SetData(note);
		}
	}
	
	public void OnBtnConfirmClicked()
	{
		// Both modes currently take the same path: close the dialog, then post OnAnnounceOkClick.
		switch (mCurType) {
		case AnnouncementShowType.Announcement:
		case AnnouncementShowType.LoginError:
			App.GUIMgr.CloseDialog(GUIDialogId.Announcement);
			App.EventMgr.Post(EventId.OnAnnounceOkClick, null);
			break;
		default:
			break;
		}
	}
}
