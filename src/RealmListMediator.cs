/*
 * Mediator for the realm list. On open it logs the step, wires the dialog's handlers, loads the
 * realms passed as the parameter and selects the first one. Create and login clicks log the step,
 * close the dialog without animation and post an event carrying the realm.
 */
using UnityEngine;
using System.Collections.Generic;
using proto_structs;

public class RealmListMediator: Mediator<RealmListDialog>
{
	private List<Realm> _realms;

	public RealmListMediator ()
	{
	}

	public override void OnRegister()
	{
		base.OnRegister();
	}

	public override void OnOpen(object param)
	{
		base.OnOpen(param);
		_realms = param as List<Realm>;
		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RealmListShow);
		View.createNewHandler = CreateNew;
		View.loginHandler = Login;
		View.InitListView(OnRealmSelected);
		View.SetData(_realms);
		if(_realms.Count > 0) {
			OnRealmSelected(_realms[0]);	
		}
	}

	private void OnRealmSelected(Realm realm)
	{
		View.ChooseRealmItem(realm);
	}

	private void CreateNew(Realm realm)
	{
		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RealmListClickCreate);
		var req = new GUIMgr.GUIDialogCloseRequest();
		req.dialogId = View.dialogId;
		req.playAnim = false;
		// The create event is posted only after the dialog has finished closing, while Login posts
		// its event right after requesting the close.
		req.afterClosed = () => {
			App.EventMgr.Post(EventId.OnRealmListClickCreate, realm);
		};

		App.GUIMgr.CloseDialog(req);
	}

	private void Login(Realm realm)
	{
		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RealmListClickLogin);
		var req = new GUIMgr.GUIDialogCloseRequest();
		req.dialogId = View.dialogId;
		req.playAnim = false;
		App.GUIMgr.CloseDialog(req);
		App.EventMgr.Post(EventId.OnRealmListClickLogin, realm);
	}
}
