/*
 * Drives a confirm/cancel dialog. On open it routes the view's buttons to its own handlers, makes
 * a click on the mask act as cancel, and stores the callbacks taken from the parameter. Each
 * handler runs its callback and then destroys the dialog.
 */
using UnityEngine;

public class StreamDoubleConfirmMediator : Mediator<StreamDoubleConfirmView>
{
	System.Action confirmCallback, cancelCallback;

	public StreamDoubleConfirmMediator ()
	{

	}

	public override void OnOpen(object param)
	{
		View.hdlBtnCancelClicked = OnCancel;
		View.hdlBtnConfirmClicked = OnConfirm;

		View.Init();
		UIEventListener.Get(View.sprMask).onClick = (GameObject go) => {
			View.OnBtnCancelClicked();
		};
		RefreshInfo(param);
	}

	public void RefreshInfo(object param)
	{
		// The two-item form sets only confirmCallback, so any earlier cancelCallback stays; other
		// parameter types set nothing and leave the text unchanged.
		if(param is Tupple<string, System.Action>)
		{
			var item = param as Tupple<string, System.Action>;
			confirmCallback = item.Item2;
			View.SetData(item.Item1);
		}
		else if (param is Tupple<string, System.Action, System.Action>)
		{
			var item = param as Tupple<string, System.Action, System.Action>;
			confirmCallback = item.Item2;
			cancelCallback = item.Item3;
			View.SetData(item.Item1);
		} 
	}

	public void OnCancel()
	{
		if (cancelCallback != null)
		{
			cancelCallback();
		}
		App.GUIMgr.DestoryStreamDoubleConfirm();
	}

	public void OnConfirm()
	{
		if (confirmCallback != null)
		{
			confirmCallback();
		}
		// Disabling the confirm button after the callback keeps it from firing again before the
		// dialog is gone.
		View.btnConfirm.isEnabled = false;
		App.GUIMgr.DestoryStreamDoubleConfirm();
	}
}
