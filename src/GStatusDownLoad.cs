/*
 * Runs the resource-download phase as a small sub-state machine inside the game-status flow. On
 * entry it saves cached data and posts a form request to the connect server's get_resource
 * endpoint. The response bytes are queued onto TaskMgr's main-thread queue and, if the sub-state
 * is still GetResource, parsed into per-category descriptors that feed a LoadingGameTask. The
 * DownLoadFinish and DownLoadError events then either hand control to the Load status or show a
 * restart prompt. Every transition is gated by AssertStatus, so a late or duplicate callback is
 * logged and not acted on.
 */
using Newtonsoft.Json;
using proto_structs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using common;
using System.Text;

/// <summary>
/// 资源下载状态
/// </summary>
public class GStatusDownLoad : GStatus {

	//---------------------------inner class--------------------------
	private class ResourceResponseVO
	{
		/// <summary>
		/// One entry of the get_resource JSON; path joined with index gives the descriptor
		/// location, and md5 is appended to descriptor URLs as the t query value.
		/// </summary>
		public string index;
		public string md5;
		public string path;

	}
	/// <summary>
	/// Only GetResource and BeginDownLoad accept events; the two error states just show a prompt
	/// and leave nothing that advances from them.
	/// </summary>
	private enum DownLoadStatusId
	{
		GetResource,
		GetResourceError,
		BeginDownLoad,
		DownLoadError,
	}

	//--------------------------field---------------------------
	private DownLoadStatusId mCurStatus;

	//---------------------------public method-----------------------
	public GStatusDownLoad( ){
	}

	//-------------------------override method---------------------
	public override GStatusId StatusId { 
		get {   return GStatusId.DownLoad; }     
	}
	public override void OnInit () {
		// Registered once in OnInit, so the handlers rely on the sub-state check, not on
		// re-registration, to ignore events that do not fit.
		AddListener (EventId.DownLoadFinish, OnDownLoadFinish);
		AddListener (EventId.DownLoadError, OnDownLoadError);   
	}
	public override void OnEnter(GStatusId lastStatusId,  object param = null){
		// Every entry restarts at GetResource, so entering this status again issues a fresh
		// get_resource request.
		EnterStatus (DownLoadStatusId.GetResource);
	}

	//----------------------------private method-------------------
	private void EnterStatus(DownLoadStatusId status, object param = null)
	{
		mCurStatus = status;
		switch (mCurStatus) 
		{
			case DownLoadStatusId.GetResource:
			// Cached data is saved before the request goes out.
			App.ProxyMgr.ApplicationProxy.SaveCacheData ();
				GetResourceIndices ();
				break;
			case DownLoadStatusId.GetResourceError:
            // Staying in GetResourceError means a response that still arrives later fails
            // AssertStatus and is only logged.
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetResourceSendError, string.Empty);
				App.ShowQuitConfirm (DI18n.T ("popup.poor_connection"));
				break;
			case DownLoadStatusId.BeginDownLoad:
				BeginDownLoad (param);
				break;
			case DownLoadStatusId.DownLoadError:
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadError, string.Empty);
				App.ShowRestartConfirm();
				break;
		}
	}
	/// <summary>
	/// Runs validCB only when the current sub-state equals status; otherwise it calls errorKey with
	/// an empty string and logs both the current and the expected sub-state.
	/// </summary>
	private void AssertStatus(DownLoadStatusId status, Action validCB, Action<string> errorKey = null)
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
			DebugLogger.LogError ("When " + mCurStatus.ToString () + "  " + status.ToString () + "  " + tipContent);
		}
	}

	//----------------------------get resource-------------------
	public void GetResourceIndices(){
		var url = "http://" + App.ProxyMgr.ApplicationProxy.ConnectServerIp + ":" + LoginProxy.connectPort + "/get_resource";
		var param = new Dictionary<string, string> ();
		param.Add ("version", AppEnv.GetAppVersion ());
		param.Add ("realmId", "1");
		param.Add ("platform", "Android");
		var uploadTask = new HttpWebUploadFormTask (url, param, OnGetResourceResponse);
		// Success reaches OnGetResourceResponse through the task's callback, while failure is
		// detected in GetResourceCo once Exec has finished.
		App.TaskMgr.Exec(GetResourceCo (uploadTask));
		App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetResource, string.Empty);
	}
	/// <summary>
	/// Handles only the Failed outcome; a successful upload is handled by the response callback,
	/// not here.
	/// </summary>
	private IEnumerator GetResourceCo(HttpWebUploadFormTask uploadTask)
	{
		yield return uploadTask.Exec ();
		if (uploadTask.State == TaskState.Failed) 
		{
			AssertStatus(DownLoadStatusId.GetResource,
				()=>{
					EnterStatus(DownLoadStatusId.GetResourceError);
				},
				tipContent => {
					tipContent = "  receive get resource error";
				});
		}
	}
	private void OnGetResourceResponse(byte[] rawBytes){
		// Both the sub-state check and the transition run from TaskMgr's main-thread queue rather
		// than inside the callback itself.
		App.TaskMgr.AddMainThreadTasks (() => {
			AssertStatus (DownLoadStatusId.GetResource, () => {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetResourceAddMain, string.Empty);
				EnterStatus (DownLoadStatusId.BeginDownLoad, rawBytes);
			}, tipContent => {
				tipContent = "  receive get resource success";
			});
		});
	}

	//---------------------------------downLoad---------------------
	private void BeginDownLoad(object param)
	{
		var strData = Encoding.UTF8.GetString(param as byte[]);
		// The response must be a JSON object keyed by "0" (GDS), "1" (locale) and, with asset
		// bundles, "2"; a missing key makes the dictionary indexer throw KeyNotFoundException.
		var voMap = JsonConvert.DeserializeObject<Dictionary<string,ResourceResponseVO>>(strData);
        //gds

        var gdsPack = CreateSyncGDSInfo(voMap[0.ToString()]);
		//locale
		var localePack = CreateSyncLocaleInfo(voMap[1.ToString()]);

		// GDS and locale are always in the batch; the bundle pack is added only when
		// AppEnv.UseAssetBundle is set.
		var batchTask = new List<RemoteDescriptorInfo> () { gdsPack, localePack };
		if (AppEnv.UseAssetBundle) {
			var bundlePack = CreateSyncBundleInfo(voMap[2.ToString()]);
			batchTask.Add (bundlePack);
		}
		// After this the status waits in BeginDownLoad for DownLoadFinish or DownLoadError.
		var loadTask = new LoadingGameTask(batchTask);
		App.TaskMgr.Exec(loadTask);

	}
	/// <summary>
	/// The descriptor comes from ResourceServerIp with ?t=md5. Files resolve to path/name/url on
	/// that server, with the connect server at ServerIp:connectPort as the remedy source; for
	/// example, path "/res" and index "i" give the client index "/res/i".
	/// </summary>
	private RemoteDescriptorInfo CreateSyncGDSInfo(ResourceResponseVO vo){
		string clientIndex = vo.path + "/" + vo.index;
		string clientMD5 = vo.md5;
		var gdsPack = new RemoteDescriptorInfo (FileMirrorDef.FileCategory.GDS, clientIndex, clientMD5, "1") {
			descriptorUrlPatcher = (url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ResourceServerIp + url + "?t=" + clientMD5;
			},
			storageUrlPatcher = (name,url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ResourceServerIp + vo.path + "/" + name + "/" + url;
			},
			remedyStorageUrlPatcher = (name,url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ServerIp + ":" + LoginProxy.connectPort + vo.path + "/" + name + "/" + url;
			} 
		};
		return gdsPack;
	}
	/// <summary>
	/// Unlike GDS, the locale descriptor is fetched from ServerIp:connectPort, and its storage URLs
	/// leave out the name segment.
	/// </summary>
	private RemoteDescriptorInfo CreateSyncLocaleInfo(ResourceResponseVO vo){
		string clientIndex = vo.path + "/" + vo.index;
		string clientMD5 = vo.md5;
		var localePack = new RemoteDescriptorInfo (FileMirrorDef.FileCategory.LOCALE, clientIndex, clientMD5, "1") {
			descriptorUrlPatcher = (url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ServerIp + ":" + LoginProxy.connectPort + url + "?t=" + clientMD5;
			},
			storageUrlPatcher = (name,url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ResourceServerIp + vo.path + "/" + url;
			},
			remedyStorageUrlPatcher = (name,url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ServerIp + ":" + LoginProxy.connectPort + vo.path + "/" + url;
			}
		};
		return localePack;
	}
	/// <summary>
	/// Passes an empty string where the GDS and locale packs pass "1"; like locale, its storage
	/// URLs leave out the name segment.
	/// </summary>
	private RemoteDescriptorInfo CreateSyncBundleInfo(ResourceResponseVO vo){
		string clientIndex = vo.path + "/" + vo.index;
		string clientMD5 = vo.md5;
		var bundlePack = new RemoteDescriptorInfo (FileMirrorDef.FileCategory.ASSET_BUNDLE, clientIndex, clientMD5, string.Empty) {
			descriptorUrlPatcher = (url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ResourceServerIp + url + "?t=" + clientMD5;
			},
			storageUrlPatcher = (name,url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ResourceServerIp + vo.path + "/" + url;
			},
			remedyStorageUrlPatcher = (name,url) => {
				return "http://" + App.ProxyMgr.ApplicationProxy.ServerIp + ":" + LoginProxy.connectPort + vo.path + "/" + url;
			}
		};
		return bundlePack;
	}
	/// <summary>
	/// Accepted only in BeginDownLoad; it logs success and hands control to the Load status.
	/// </summary>
	private void OnDownLoadFinish(object param)
	{
		AssertStatus(DownLoadStatusId.BeginDownLoad, () => {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadSuccess, string.Empty);
			mStatusMgr.EnterStatus(GStatusId.Load);
		}, tipContent => {
			tipContent = "  receive downLoad finish ";
		});
	}
	/// <summary>
	/// Accepted only in BeginDownLoad; it moves to DownLoadError, which logs the failure and shows
	/// a restart prompt.
	/// </summary>
	private void OnDownLoadError(object param){
		AssertStatus(DownLoadStatusId.BeginDownLoad, () => {
			EnterStatus(DownLoadStatusId.DownLoadError);
		}, tipContent => {
			tipContent = "  receive downLoad error ";
		});
	}

}
