/*
 * Confirm/cancel dialog view: Init localizes both button labels, SetData sets the description, and
 * each button calls its handler only when one is assigned.
 */
using UnityEngine;

public class StreamDoubleConfirmView : GUIDialog
{
	public UILabel lblDesc;
	public UILabel lblCancel;
	public UILabel lblConfirm;
	public UIButton btnCancel;
	public UIButton btnConfirm;
	public GameObject sprMask;
	public System.Action hdlBtnCancelClicked;
	public System.Action hdlBtnConfirmClicked;

	public StreamDoubleConfirmView ()
	{

	}

	public void Init()
	{
		lblCancel.text = DI18n.T("button.cancel");
		lblConfirm.text = DI18n.T("button.confirm");
	}

	public void SetData(string desc)
	{
		lblDesc.text = desc;
	}

	public void OnBtnCancelClicked()
	{
		if (hdlBtnCancelClicked != null)
		{
			hdlBtnCancelClicked();
		}
	}

	public void OnBtnConfirmClicked()
	{
		if (hdlBtnConfirmClicked != null)
		{
			hdlBtnConfirmClicked();
		}
	}
}
