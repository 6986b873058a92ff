/*
 * Drives the first-time flow that runs before play. FTEUtils.FTEStart begins it, and a
 * FteBeginConnectServer event then moves it through socket connect, random-key request, device
 * registration and account creation, with LoginComplete finally switching to Playing. Each handler
 * checks the expected sub-state through AssertStatus before advancing, so out-of-order events are
 * only logged. Connect failures and connection loss end in a restart prompt. The DEVICE_REG socket
 * listener is added in OnInit and removed in OnDestroy, apart from the event listeners.
 */
using System;
using common;
using proto_structs;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// 进入游戏前的流程状态
/// </summary>
public class GStatusFte : GStatus {

	//---------------------------inner class-------------------------------
	private enum FteStatusId
	{
		/// <summary>
		/// The normal path is Start, ConnectServer, RequestRandomKey, SendDevice, CreateUser;
		/// ConnectServerError and ConnectLost are dead ends.
		/// </summary>
		Start,
		ConnectServer,
		ConnectServerError,
		ConnectLost,
		RequestRandomKey,
		SendDevice,
		CreateUser,
	}

	//--------------------------field---------------------------
	private FteStatusId mCurStatus;

	//---------------------------public method-----------------------
	public GStatusFte(){
	}

	//-------------------------override method---------------------
	public override GStatusId StatusId { 
		get {   return GStatusId.Fte; }     
	}
	public override void OnInit () {
		AddListener (EventId.FteBeginConnectServer, OnFteBeginConnectServer);
		AddListener (EventId.ConnectSuccess, OnSocketConnectSuccess);
		AddListener (EventId.ConnectFailed, OnConnectFailed);
		AddListener (EventId.ConnectionLost, OnConnectLost);
		AddListener (EventId.OnRandomKeyReceive, OnRandomKeyReceived);
		AddListener (EventId.LoginComplete, OnCreateSuccess);
		// Registered directly on SocketMgr, so it needs the matching RmListener in OnDestroy.
		App.SocketMgr.AddListener (ResponseId.DEVICE_REG, OnRpDeviceReg);
	}
	public override void OnDestroy() {
		App.SocketMgr.RmListener (ResponseId.DEVICE_REG, OnRpDeviceReg);
	}

	public override void OnEnter(GStatusId lastStatusId,  object param = null){
		EnterStatus (FteStatusId.Start);
	}

	//----------------------------private method-------------------
	private void EnterStatus(FteStatusId statusId, object param = null)
	{
		mCurStatus = statusId;
		switch (mCurStatus) 
		{
			case FteStatusId.Start:
				// Start only calls FTEStart with LoginProxy's camp and realm; moving on needs a
				// FteBeginConnectServer event.
				FTEUtils.FTEStart (App.ProxyMgr.LoginProxy.CurrentCampType, App.ProxyMgr.LoginProxy.CurrentCreatingRealmId);

				break;
			case FteStatusId.ConnectServer:
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.FteConnectServer, string.Empty);
				App.SocketMgr.Connect (App.ProxyMgr.ApplicationProxy.ServerIp, App.ProxyMgr.ApplicationProxy.ServerPort);
				break;
			case FteStatusId.ConnectServerError:
			case FteStatusId.ConnectLost:
				// Both error states show a restart prompt, and OnConnectLost ignores further loss
				// events while the status is in either of them.
				App.ShowRestartConfirm ();
				break;
			case FteStatusId.RequestRandomKey:
				App.ProxyMgr.LoginProxy.RequestClientRandomKey();
				break;
			case FteStatusId.SendDevice:
				App.ProxyMgr.LoadingLogProxy.PostLoginLog (LoadingLogProxy.LoginLogStep.SendDevice, string.Empty);
				App.ProxyMgr.LoginProxy.SendDevice (null);
				break;
			case FteStatusId.CreateUser:
				string mobileId = App.ProxyMgr.ApplicationProxy.mobileId;
				// The request uses FTEUtils.campType and realmId plus a choose flag that
				// ChooseCampMediator derives from mobileId and that realm.
				App.ProxyMgr.LoginProxy.SendRequestCreate (FTEUtils.campType, FTEUtils.realmId, ChooseCampMediator.GetRandomChooseFlag(mobileId, FTEUtils.realmId));
				break;
		}
	}
	/// <summary>
	/// Logs only the expected status, unlike the download version, which logs both the current and
	/// the expected one.
	/// </summary>
	private void AssertStatus(FteStatusId status, Action validCB, Action<string> errorKey = null)
	{
		if (mCurStatus == status) 
		{
			validCB ();
		}
		else 
		{
			string tipContent = string.Empty;
			if (null != errorKey) {
				errorKey (tipContent);
			}
			DebugLogger.LogError ("When " + status.ToString () + "  receive " + tipContent);
		}
	}

	//-------------------------------------fte delegate------------------
	private void OnRandomKeyReceived(object rp){
		AssertStatus (FteStatusId.RequestRandomKey, () => {
			EnterStatus(FteStatusId.SendDevice);
		}, tipContent => {
			tipContent = "RandomKey";
		});
	}
	private void OnFteBeginConnectServer(object param){
		AssertStatus (FteStatusId.Start, () => {
			EnterStatus(FteStatusId.ConnectServer);
		}, tipContent => {
			tipContent = " connect server";
		});
	}
	
	//-------------------------------------network------------------------
	private void OnSocketConnectSuccess(object param){
		AssertStatus (FteStatusId.ConnectServer, () => {
			  EnterStatus(FteStatusId.RequestRandomKey);
		}, tipContent => {
			tipContent = " connect server success";
		});
	}
	private void OnConnectFailed(object param){
		AssertStatus (FteStatusId.ConnectServer, () => {
			EnterStatus(FteStatusId.ConnectServerError);
		}, tipContent => {
			tipContent = " connect server failed";
		});
	}
	private void OnConnectLost(object param) {
		// This handler is not gated by AssertStatus and never changes mCurStatus. It ignores loss
		// in the error states, only logs it during Start, and shows a restart prompt in every
		// other sub-state.
		switch (mCurStatus) {
		case FteStatusId.ConnectServerError:
		case FteStatusId.ConnectLost:
			break;
		case FteStatusId.ConnectServer:
			App.ShowRestartConfirm (DI18n.T ("popup.poor_connection"));
			break;
		case FteStatusId.Start:
			Debugger.LogError ("When fte start, receive connectLost");
			break;
		case FteStatusId.RequestRandomKey:
		case FteStatusId.SendDevice:
			App.ShowRestartConfirm (DI18n.T ("popup.poor_connection"));
			break;
		case FteStatusId.CreateUser:
			App.ShowRestartConfirm (DI18n.T ("popup.poor_connection"));
			break;
		}
	}

	//--------------------------------create user------------------
	private void OnCreateSuccess(object rp){
		AssertStatus (FteStatusId.CreateUser, () => {
			// LoginComplete in CreateUser ends the flow by switching to Playing.
			mStatusMgr.EnterStatus(GStatusId.Playing);
		}, tipContent => {
			tipContent = " create success";
		});

	}
	private void OnRpDeviceReg(object rp){
		AssertStatus (FteStatusId.SendDevice, () => {

			var message = rp as RpDeviceReg;
			// A payload that is not RpDeviceReg is dropped silently, and the status stays in
			// SendDevice.
			if (null != message) {
				// Login data is seeded before CreateUser, whose entry sends the create request at
				// once.
				App.ProxyMgr.LoginProxy.SeedLoginData(message);
				EnterStatus(FteStatusId.CreateUser);
			}

		}, tipContent => {
			tipContent = " receive device reg";
		});
	}

}
