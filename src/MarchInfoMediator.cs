/*
 * Drives the march popup: OnOpen takes a MarchVO, fills the dialog and shows the time left until
 * the march ends. On each heartbeat it refreshes the countdown, and it closes the dialog once
 * server time passes the stored end time. March updates re-fetch the march by id and either run
 * Init again or close the dialog; isAbandoned makes that close happen once and silences later
 * heartbeats and refreshes. Recall, Speedup and the player icon each open another dialog.
 */
using proto_structs;
using System;
using UnityEngine;

public class MarchInfoMediator : Mediator<MarchInfoDialog>
{
	private MarchVO mVO;
	private ulong mEndAt;
	private bool isAbandoned;

	public override void OnRegister()
	{
		base.OnRegister();

		GUIDialogTemplateFadeInAndOut template = App.GUIMgr.GetCurrentDialog().template as GUIDialogTemplateFadeInAndOut;
		template.HideBg();

		AddButtonListener();
		AddListener(EventId.HeartBeat, OnHeartbeat);
		AddListener(EventId.MyMarchUpdated, param =>
		{
			RefreshData();
		});
		AddListener(EventId.BlockMarchesReceived, param =>
		{
			RefreshData();
		});
		AddListener(EventId.MapCoordDataReceived, OnCoordDataReceived);

		View.hdlPlayerClicked = OnPlayerClicked;
	}

	void RefreshData()
	{
		if (isAbandoned)
			return;

		// Re-reads the march by id; a march that is missing or no longer marching sets isAbandoned
		// before closing, so later calls return before they touch the now-null mVO.
		mVO = App.ProxyMgr.MarchProxy.GetMarchByMarchId(mVO.MarchInfo.id);
		bool isValid = mVO != null && mVO.IsMarching();
		if (!isValid)
		{
			isAbandoned = true;
			View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
		}
		else
		{
			mEndAt = mVO.MarchInfo.jobParams.endAt;
			View.Init(mVO, App.ProxyMgr.MarchProxy.IsMine(mVO.MarchInfo.id));
		}
	}

	public override void OnOpen(object param)
	{
		//由于上层部分优化使用了对象池，在此在数据对象赋值之前，先进行null检查，如果连null都发生变化的话，则不再允许打开
		mVO = param as MarchVO;

		if(mVO == null || mVO.MarchInfo.jobParams == null)
		{
		    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
		    return;
		}

		mEndAt = mVO.MarchInfo.jobParams.endAt;

		View.Init(mVO, App.ProxyMgr.MarchProxy.IsMine(mVO.MarchInfo.id));
		setRemainTime();

		App.GUIMgr.GetCurrentDialog().template.UpdateContentSize();
	}

	private void AddButtonListener()
	{
		UIEventListener.Get(View.btnRecall.gameObject).onClick += Recall;
		UIEventListener.Get(View.btnSpeedup.gameObject).onClick += Speedup;


		View.dummyBg.onClickHandler = View.CloseSelf;
		// Clicking or dragging on the background both close the dialog.
		View.dummyBg.onDragHandler = delta => { View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore); };
	}

	void OnHeartbeat(object param)
	{
		if (isAbandoned)
			return;

		UpdateMarch();
	}

	public void OnCoordDataReceived(object param)
	{
		TileData tileData = param as TileData;
		string name = MarchVO.GetDestinationName(tileData);

		if (string.IsNullOrEmpty(name))
			return;

		View.SetDestinationName(name);
	}

	public void UpdateMarch()
	{
		// This check runs before setRemainTime, so the ulong difference there isn't taken while
		// server time is past the end.
		if (App.ProxyMgr.ApplicationProxy.CurrentServerTime > mEndAt)
		{
			View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
			return;
		}

	    setRemainTime();
	}

    private void setRemainTime()
    {
        // The remaining time is end minus now: an end of 1000 and a server time of 925 pass 75 to
        // the formatter.
        View.time.text = TimeFormatter.FormatH2M2S2Trim((int)(mEndAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
    }

	private void Recall(GameObject go)
	{
		if (null == mVO)
			return;

		MarchVO outMarchVO = null;

		// 如果是一个队伍中的多个出征单一点就会对多个行军轨迹进行判断，此时就会出现多个队伍的召回界面等，所以现在使用队伍id来判断只召回队伍
		outMarchVO = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(mVO.MarchInfo.marchTeamId);
		if (outMarchVO != null)
		{
			App.GUIMgr.OpenDialog(GUIDialogId.ItemConsumeDialog, outMarchVO, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
		}
	}

	private void Speedup(GameObject go)
	{
		if (!mVO.IsMarching())
			return;

		var jobId = App.ProxyMgr.JobProxy.GetJobIdByMarchId(mVO.MarchInfo.id);
		if (string.IsNullOrEmpty(jobId))
			return;

		// The destination is copied before all dialogs close, so the finish callback can still
		// move the map view to it afterwards.
		Coord marchDst = mVO.dst;
		App.GUIMgr.CloseAllDialogs(() =>
		{
			App.GUIMgr.OpenDialog(GUIDialogId.InstantFinish, new Tupple<string, Action>(jobId, () =>
			{
				if(App.SceneMgr.IsInMapScene && MapView.Current!=null)
					MapView.Current.MoveTo(marchDst);
			}), null, null, GUIMgr.GUIDialogWaitOption.Inherited);
		});
	}

	private void OnPlayerClicked()
	{
		var playerId = mVO.MarchInfo.playerInfo.rpPlayerInfo.playerId;
		// The viewer's own player id opens MyCityView, and any other id opens CityView.
		App.GUIMgr.OpenDialog(App.ProxyMgr.PlayerProxy.playerId == playerId ? GUIDialogId.MyCityView : GUIDialogId.CityView, playerId, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
	}
}
