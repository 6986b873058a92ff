/*
 * Drives the camp-confirmation dialog during login. OnOpen unpacks the camp and realm id, wires
 * the view's confirm and return buttons, and hooks the map camera's animation-end callback.
 * Confirming posts the chosen camp as an event. Returning hides the UI and plays a reverse camera
 * animation, and the end of that animation closes the dialog and posts a return event. Login bots
 * confirm automatically after one second.
 */
using UnityEngine;
using System.Collections;
using System;
using proto_structs;

public class CampConfirmMediator : Mediator<CampConfirmDialog>
{
	CampStatus _camp;
	UInt32 _realmId;
	
	public override void OnRegister()
	{
		base.OnRegister();
	}

	public override void OnOpen(object param)
	{
		base.OnOpen(param);

		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.CampConfirmShow, string.Empty);

		// The parameter must be a Tupple of camp and realm id, because its items are read straight
		// away.
		var tuple = param as Tupple<CampStatus, UInt32>;
		_camp = tuple.Item1;
		_realmId = tuple.Item2;
		
		View.confirmHandler = Confirm;
		View.returnHandler = Return;
		View.SetData(_camp);
		
		if (null != MapView.Current)
        {
	        AnimatorObserver ao = MapView.Current.MapCamera.GetComponent<AnimatorObserver>();
	        ao.onAnimationEnd = OnAnimationEnd;
		}

		if (AppEnv.LoginBot) {
			App.TaskMgr.Exec(ConfirmBot());
		}
	}
	
	void OnAnimationEnd(string clipName)
	{
		Animator anim = MapView.Current.MapCamera.GetComponent<Animator>();
        // The dialog closes only once the camp is set and layer 0's current state has played to
        // its end, that is, normalizedTime is at least 1.
        if ((null != _camp)
            && anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
	        GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
	        request.dialogId = GUIDialogId.CampConfirm;
	        request.afterClosed = () => {
		 		App.EventMgr.Post(EventId.OnCampConfirmClickReturn, null);
	        };
			App.GUIMgr.CloseDialog(request);
        }
	}
	
	System.Collections.IEnumerator ConfirmBot()
	{
		yield return new WaitForSeconds(1f);
		Confirm();
	}

	public void Confirm()
	{
		if (App.ProxyMgr.LoginProxy.SkipFTE) {
            View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
        }

		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.CampConfirmClickStart, string.Empty);

		App.EventMgr.Post(EventId.OnCampConfirmClickOk, _camp);
	}
	
	public void Return()
	{
		gameObject.transform.parent.parent.parent.gameObject.SetActive(false);
		if(null != MapView.Current)
		{
			// The clip name ends with the numeric camp type, so campType 2 plays
			// ani_choose_camp_rev_2. When that clip ends, OnAnimationEnd above runs.
			MapView.Current.MapCamera.GetComponent<Animator>().Play("ani_choose_camp_rev_" + (int)_camp.campType);
		}
	}
}
