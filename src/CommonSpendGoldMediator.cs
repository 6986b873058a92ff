/*
 * Drives the spend-gold dialog: OnOpen takes a CommonSpendGoldInfo, fills the view and wires its
 * button to SpendGold, which runs the caller's callback and then closes the dialog.
 */
using System;
using UnityEngine;

public class CommonSpendGoldMediator : Mediator<CommonSpendGoldDialog>
{
	private CommonSpendGoldInfo info;
    public override void OnOpen(object param)
    {
        base.OnOpen(param);
		info = param as CommonSpendGoldInfo;
        View.hdlBtnSpendGold = SpendGold;
		View.Init(info.gold, info.desc);
    }

	public void SpendGold()
	{
        if (info.callback != null)
        {
			info.callback();
        }
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
	}

	public class CommonSpendGoldInfo
	{
		public int gold;
		public string desc;
		public Action callback;
	}

}
