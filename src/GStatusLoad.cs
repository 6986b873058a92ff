/*
 * Rebuilds runtime resources after a download in a fixed order: resource reload, GUI re-init,
 * locale reload, then GDS init, ending in the Login status. Synchronous steps chain by calling
 * EnterStatus directly, while the GUI and GDS steps end the switch and resume only from their
 * finish events, each gated by AssertStatus.
 */
using System;
using UnityEngine;

/// <summary>
/// 资源加载状态
/// </summary>
public class GStatusLoad : GStatus {
	//------------------------inner class--------------------------
	private enum LoadStatusId
	{
		ResMgrReload,
		GuiMgrReInit,
		DI18nReLoad,
		GDSInit,
	}

	//--------------------------field---------------------------
	private LoadStatusId mCurStatus;
	/// <summary>
	/// Simulated GDS progress, capped at 20 and posted on top of a base of 40, so the bar shows
	/// values from 40 to 60.
	/// </summary>
	private int mGdsInitProgress;

	//---------------------------public method-----------------------
	public GStatusLoad( ){
	}

	//-------------------------override method---------------------
	public override GStatusId StatusId { 
		get {   return GStatusId.Load; }     
	}
	public override void OnInit () {
		AddListener (EventId.GuiMgrReInitFinish, OnGuiMgrReInitFinish);
		AddListener (EventId.GdsInitFinish, OnGdsInitFinish);      
	}
	public override void OnEnter(GStatusId lastStatusId,  object param){
		EnterStatus (LoadStatusId.ResMgrReload);
	}

	//----------------------------private method-------------------
	private void EnterStatus(LoadStatusId statusId, object param = null){
		mCurStatus = statusId;
		switch (mCurStatus) {
		case LoadStatusId.ResMgrReload:
			App.ResMgr.OnResourceUpdated();

            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ResMgrReInit, string.Empty);

			// ResMgrReload is synchronous, so it goes straight on to GuiMgrReInit within the same
			// call.
			EnterStatus (LoadStatusId.GuiMgrReInit);
			break;
		case LoadStatusId.GuiMgrReInit:
			// The flow resumes in OnGuiMgrReInitFinish when GuiMgrReInitFinish arrives.
			App.TaskMgr.Exec (new InitGUITask ().Exec ());
			break;
		case LoadStatusId.DI18nReLoad:
			// DoAfterDownLoad runs before the operation locale is loaded, and GDS init starts
			// right after.
			App.DoAfterDownLoad ();
			DI18n.LoadOperationLocale ();

            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DI18nLoadOperationLocale, string.Empty);

			EnterStatus (LoadStatusId.GDSInit);
			break;
		case LoadStatusId.GDSInit:
			// The callback adds 1 to 8 dots to the tip; for example, frameCount 125 gives 125/10 =
			// 12, 12 % 8 = 4, so 5 dots. Next(5) adds 0 to 4 to the progress on each call until
			// the cap of 20.
			var task = new AdjointTask (new InitGDSTask ().Exec (), () => {
				App.EventMgr.Post (EventId.GameLoadingProgressTip, DI18n.T ("loading.progress_2") + "..........".Substring (0, 1 + UnityEngine.Time.frameCount / 10 % 8));
				var seed = new System.Random ();
				mGdsInitProgress += seed.Next (5);
				if (mGdsInitProgress > 20) {
					mGdsInitProgress = 20;
				}
				App.EventMgr.Post (EventId.GameLoadingProgress, 40 + mGdsInitProgress);
			});
			App.TaskMgr.Exec (task.Exec ());
			break;
		}
	}
	private void AssertStatus(LoadStatusId status, Action validCB, Action<string> errorKey = null){
		if (mCurStatus == status) {
			validCB ();
		} else {
			string tipContent = string.Empty;
			if(null != errorKey) {
				errorKey(tipContent);
			}
			// A mismatched event is logged and the step it would trigger is skipped.
			DebugLogger.LogError ("When " + status.ToString () + "  receive " + tipContent);
		}
	}

	//-------------------------event delegate-------------------------
	private void OnGuiMgrReInitFinish (object param){
		AssertStatus (LoadStatusId.GuiMgrReInit, () => {

            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GuiMgrInit, string.Empty);

			EnterStatus(LoadStatusId.DI18nReLoad);
		}, tipContent => {
			tipContent = " receive guiMgr init finish";
		});
	}
	private void OnGdsInitFinish (object param){
		AssertStatus (LoadStatusId.GDSInit, () => {

            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GDSInit, string.Empty);

			// GdsInitFinish in GDSInit ends loading and switches to the Login status.
			mStatusMgr.EnterStatus(GStatusId.Login);
		}, tipContent => {
			tipContent = " receive gds init finish";
		});
	}

}
