/*
 * Sends loading and login telemetry by three routes: a socket request for battle loading time,
 * HTTP form posts to the configured log server for FTE and download logs, and custom events
 * through WELTEVELDataDelegate for login steps. Login logging keeps state across calls.
 * ResetLoginKey starts a key, a clock and a counter. Each PostLoginLog reads and advances them, so
 * the steps of one attempt share a key and carry an increasing index and the seconds since the
 * previous step.
 */
using common;
using proto_structs;
using System;
using System.Collections.Generic;
using System.IO;

public class LoadingLogProxy : Proxy
{
    private const string ContentSegmentationStr = "::";
    private const string KeySegmentationStr = "_";
    private enum Platform
    {
        IOS,
        ANDROID
    }
    /// <summary>
    /// Member names reach the logs through ToString, so renaming one changes the logged type;
    /// gossip = -1 makes battle_loading start at 0.
    /// </summary>
    public enum LogType
    {
        gossip = -1,
        battle_loading,
        first_launch,
        fte_log,
        fte_event_log,
        DownLoad,
        login 
    }

    public enum LoginLogStep
    {
        AppStart,
        FileSysCheck,
        FileSysDecompress,
        FileSysArrange,
        AppFileDepInit,
        DI18nLoad,
        GuiMgrPreInit,
        LaunchLogin,
        GetTrampoline,
        GetTrampolineSendError,
        GetTrampolineOpen,
        GetTrampolineNotOpen,
        GetServer,
        GetServerSendError,
        GetServerOpen,
        GetServerNotOpen,
        GetResource,
        GetResourceSendError,
        GetResourceAddMain,
        DownLoadStart,
        DownLoadPrepare,
        DownLoadDescriptorStart,
        DownLoadDescriptorFinish,
        DownLoadStorageStart,
        DownLoadStorageFinish,
        DownLoadDelete,
        DownLoadUpdateDescriptor,
        DownLoadSuccess,
        DownLoadError,
        ResMgrReInit,
        GuiMgrInit,
        CreateCloud,
        PreloaderFinish,
        DeposiMapGoTaskFinish,
        DI18nLoadOperationLocale,
        GDSInit,
        ConnectServer,
        ConnectServerSuccess,
        ConnectServerError,
        RequestRandomKey,
        RandomKeyTimeOut,
        RandomKeyReturn,
        RandomKeyOK, 
        SendDevice,
        SendDeviceTimeOut,
        SendDeviceOK,
        RequestAnnounce,
        RequestAnnounceReturn,
        RequestAnnounceTimeOut,
        AnnounceShow,
        RequestRealmList,
        RequestRealmListReturn,
        RequestRealmListTimeOut,
        DefaultRealmShow,
        DefaultRealmClickLogin,
        DefaultRealmClickMore,
        RealmListShow,
        RealmListClickLogin,
        RealmListClickCreate,
        RequestCampList,
        RequestCampListReturn,
        RequestCampListTimeOut,
        ChooseCampShow,
        ChooseCampClickRandom,
        ChooseCampClickCamp,
        CampConfirmShow,
        CampConfirmClickStart,
        RequestCreateUser,
        CreateTimeOut,
        CreateComplete,
        CreateEnterCity,
        FteStart,
        FteDisconnect,
        FteConnectServer,
        FteSwitchMapScene,
        RequestUserLogin,
        LoginComplete,
        LoginEnterCity,
        LoginTimeOut,
        ReLoginConnectServer,
        ReLoginConnectServerError,
        RequestReLogin,
        ReLoginSuccess,
        ReLoginError
    }

    /// <summary>
    /// Realtime of the previous login step or reset; before any ResetLoginKey it is 0, so the first
    /// delta counts from startup.
    /// </summary>
    private float mLastTime = 0;
    /// <summary>
    /// Pre-incremented in PostLoginLog, so the first step after a reset is numbered 1.
    /// </summary>
    private int mLogIndex = 0;
    private string mLoginKey = string.Empty;
    public override void DoInit()
    {
    }

    public override void DoDestroy()
    {
    }
    /// <summary>
    /// Goes to the game server as a socket request tagged "battle_loading", not to the HTTP log
    /// server.
    /// </summary>
    public void SaveBattleLoadingTimeMS(int time)
    {
        RqLoadingLog rq = RequestVO.Create<RqLoadingLog>();
        rq.typ = LogType.battle_loading.ToString();
        rq.time = time;
        App.SocketMgr.SendProto(RequestId.H_CREATE_LOADING_LOG, rq.rqData.seqNum, rq, true);
    }

    /// <summary>
    /// Posts a form with LogType, deviceId_MD5 and step; ty defaults to fte_log and can name
    /// another type such as fte_event_log.
    /// </summary>
    public void PostFTEBILog(string mobileId_MD5, string step, LogType ty = LogType.fte_log)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("LogType", ty.ToString());
        param.Add("deviceId_MD5", mobileId_MD5);
        param.Add("step", step);
        HttpPostLog(param);
    }
    public void PostDownLoadLog(string detailStr, string totalStr)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("LogType", LogType.DownLoad.ToString());
        param.Add("TotalInfo", totalStr);
        param.Add("Detail", detailStr);
        HttpPostLog(param);
    }

    private void HttpPostLog(Dictionary<string, string> form)
    {
        if ((null == App.ProxyMgr) || App.ProxyMgr.ApplicationProxy == null || string.IsNullOrEmpty(App.ProxyMgr.ApplicationProxy.LogServerIp))
        {
            return;
        }
        string url = "http://" + App.ProxyMgr.ApplicationProxy.LogServerIp + @"/log";
        HttpWebUploadFormTask http_upload = new HttpWebUploadFormTask(url, form);
        App.TaskMgr.Exec(http_upload.Exec());
    }

    /// <summary>
    /// Prefixes the content with the type name and "::", e.g. "login::" followed by the string
    /// built in PostLoginLog.
    /// </summary>
    private void WeltevelSdkLog(LogType logType, string logContent)
    {
        string target = logType.ToString() + LoadingLogProxy.ContentSegmentationStr + logContent;
        WELTEVELDataDelegate.RecordCustomEvent(target);
    }

    /// <summary>
    /// The key is the current UTC file time, "_" and a random number from 0 to 99. The clock and
    /// counter restart, so the next step gets index 1 and a delta measured from now.
    /// </summary>
    public void ResetLoginKey()
    {
        mLoginKey = System.DateTime.UtcNow.ToFileTimeUtc().ToString() + KeySegmentationStr + new System.Random().Next(100).ToString();
        mLastTime = UnityEngine.Time.realtimeSinceStartup;
        mLogIndex = 0;
    }
    /// <summary>
    /// Builds key::index::step::delta::param, with delta in seconds to two decimals, taken before
    /// mLastTime moves on. Example: reset at 10.0 s and GetServer posted at 12.5 s with no param
    /// gives "&lt;key&gt;::1::GetServer::2.50::".
    /// </summary>
    public void PostLoginLog(LoginLogStep step, string param = "")
    {
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
        string delta = (UnityEngine.Time.realtimeSinceStartup - this.mLastTime).ToString("F2");
        this.mLastTime = UnityEngine.Time.realtimeSinceStartup;
        strBuilder.Append(this.mLoginKey);
        strBuilder.Append(LoadingLogProxy.ContentSegmentationStr);
        strBuilder.Append((++this.mLogIndex).ToString());
        strBuilder.Append(LoadingLogProxy.ContentSegmentationStr);
        strBuilder.Append(step.ToString());
        strBuilder.Append(LoadingLogProxy.ContentSegmentationStr);
        strBuilder.Append(delta);
        strBuilder.Append(LoadingLogProxy.ContentSegmentationStr);
        strBuilder.Append(param);
        this.WeltevelSdkLog(LogType.login, strBuilder.ToString());
    }
}
