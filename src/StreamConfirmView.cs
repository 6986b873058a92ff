/*
 * Single-button confirmation view. The two shorter SetData forms show the flag and hide the button
 * label, while the three-argument form shows button text instead. Confirming destroys the view
 * before running the callback.
 */
using UnityEngine;

public class StreamConfirmView : GUIView
{
	public UILabel  lblConfirm;
	public UILabel lbBtn;
	public GameObject flag;
	public GameObject sprMask;
	private System.Action callback;

	public void OnConfirmClick()
	{
		App.GUIMgr.DestoryStreamConfirm();
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Leaves callback untouched, so a callback set by an earlier call still runs on confirm.
	/// </summary>
	public void SetData(string confirmation)
	{
		lbBtn.gameObject.SetActive(false);
		flag.SetActive(true);
		lblConfirm.text = confirmation;
	}

	public void SetData(string confirmation, System.Action cb)
	{
		callback = cb;
		lbBtn.gameObject.SetActive(false);
		flag.SetActive(true);
		lblConfirm.text = confirmation;
	}

	public void SetData(string confirmation, string btnStr, System.Action cb)
	{
		callback = cb;
		lblConfirm.text = confirmation;
		lbBtn.gameObject.SetActive(true);
		lbBtn.text = btnStr;
		flag.SetActive(false);
	}
}
