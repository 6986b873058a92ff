/*
 * Drives app startup and server discovery as a chain of sub-states. Init steps that finish at once
 * advance synchronously through EnterStatus. File mirror setup, GUI setup, SDK login and the login
 * button resume the chain through event listeners. Discovery then posts two get_server form
 * requests: the first goes to a connect server, and the host of its login address becomes the
 * target of the second. The second reply sets the login, resource and log servers and then moves
 * to the DownLoad state. GetServerCor handles send failures, the response callbacks handle
 * replies, and both error paths end in a quit confirm.
 */
using System.Collections.Generic;
using proto_structs;
using Newtonsoft.Json;

public class GStatusStartUp : GStatus
{
    #region GStatusStartUp子状态

    private enum StartUpStatusId
    {
        AppInit,            // 初始化
        CheckObbValidity,

        FileMirrorInit,     // 文件镜像初始化，如果本地配置或version文件缺失，会走资源更新流程。
        AppReInit,          // 由于资源更新会替换配置等资源，要重新初始化依赖配置的组件。
        DI18nInit,          // 国际化初始化。
        RsaProviderInit,    // RsaProvider初始化。
        GuiMgrInit,         // UIMgr初始化。

        ShowLoginView,      // 显示登入界面。
        GetTrampoline,      // 获取trampoline
        GetTrampolineError, // 获取trampoline错误处理
        GetServer,          // 获取服务器
        GetServerError,     // 获取服务器错误处理
    }

    #endregion

    #region Json class

    private class GetServerResponseVO
    {
        public bool status;
        public string msg;
        public string login_addr;
        public string resource_addr;
        public string connect_addr;
        public string log_addr;
        public string clear_token;
        public int[] hidden;
    }

    #endregion

    /// <summary>
    /// The sub-state last entered through EnterStatus.
    /// </summary>
    private StartUpStatusId mStatusId;

    public GStatusStartUp()
        : base()
    {
    }

    public override GStatusId StatusId
    {
        get { return GStatusId.StartUp; }
    }

    public override void OnInit()
    {
        AddListener(EventId.FileMirrorInitFinish, OnFileMirrorInitFinish);
        AddListener(EventId.GuiMgrInitFinish, OnGuiMgrInitFinish);
        AddListener(EventId.LoginViewBtnClick, OnLoginViewBtnClick);
        AddListener(EventId.OnSdkLoginSuccess, OnSdkLoginSuccess);
    }

    public override void OnEnter(GStatusId lastStatusId, object param = null)
    {
        // 如果是从GameStatusRestart重新进入此状态，直接进入显示登入界面。
        if (lastStatusId == GStatusId.Restart)
        {
            // Coming back from Restart skips every init step and goes straight to the login
            // sequence.
            EnterStatus(StartUpStatusId.ShowLoginView);
        }
        else
        {
            EnterStatus(StartUpStatusId.AppInit);
        }
    }

    /// <summary>
    /// param is read only by the trampoline, trampoline error and server steps, as an ip or a
    /// message.
    /// </summary>
    private void EnterStatus(StartUpStatusId statusId, object param = null)
    {
        mStatusId = statusId;
        switch (mStatusId)
        {
            case StartUpStatusId.AppInit:
                App.Init();
                EnterStatus(StartUpStatusId.CheckObbValidity);
                break;
            case StartUpStatusId.CheckObbValidity:
                CheckObbValidity();
                break;
            // This step does not advance by itself; OnFileMirrorInitFinish moves on to AppReInit.
            case StartUpStatusId.FileMirrorInit:
                //这个地方只能捕获CemtInit.sgui，LoginMain.sgui.
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.AppStart);
                App.FileMirror = new FileMirror(App.FileMgr, new DefaultPathResolver());
                App.FileMirror.Init();
                break;
            case StartUpStatusId.AppReInit:
                App.FileDepInit();
                EnterStatus(StartUpStatusId.DI18nInit);
                break;
            case StartUpStatusId.DI18nInit:
                // The string table is cleared before the current locale is loaded, so entries from
                // an earlier load are dropped.
                DI18n.Clear();
                DI18n.Load(App.ProxyMgr.ApplicationProxy.ApplicationLocale);
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DI18nLoad);
                EnterStatus(StartUpStatusId.RsaProviderInit);
                break;
            case StartUpStatusId.RsaProviderInit:
                RsaProvider.Init();
                EnterStatus(StartUpStatusId.GuiMgrInit);
                break;
            case StartUpStatusId.GuiMgrInit:
                // Advances only when GuiMgrInitFinish is posted.
                var initGuiTask = new InitGUITask();
                App.TaskMgr.Exec(initGuiTask.InitGUIMgr());
                break;
            //////////////////////////获取服务器(方便关服) start///////////////////////////
            case StartUpStatusId.ShowLoginView:
                ShowLoginView();
                break;
            case StartUpStatusId.GetTrampoline:
                GetTrampoline(param as string);
                break;
            case StartUpStatusId.GetTrampolineError:
                App.ShowQuitConfirm(param as string);
                break;
            case StartUpStatusId.GetServer:
                GetServer(param as string);
                break;
            // Any message passed in is ignored, and a fixed poor connection text is shown instead.
            case StartUpStatusId.GetServerError://1、未开启登陆 2、连接不上
                App.ShowQuitConfirm(DI18n.T("popup.poor_connection"));
                break;
            /////////////////////////////// end /////////////////////////
            default:
                break;
        }
    }
    //对obb检测的验证，因为到i18n.Load都没有做obb是否被解压的验证，所以如果没有obb要先执行循环，等待obb解压
    //obb解压需要2.1M，那么如果不在这里检测，会i18n.load报异常，危险程度比较高，必须在这里进行检测
    private void CheckObbValidity()
    {
        // A nonempty error stops the chain: a native alert shows it, and confirming quits the
        // application.
        string error = AndroidBridge.CheckObbWithError();
        if (!string.IsNullOrEmpty(error))
        {
            WELTEVELPlatformDelegate.NativeAlertConfirm(new WELTEVELPlatformDelegate.NativeAlertDlgParam(string.Empty, error, "OBBCheckFailure")
            {
                confirmCallback = () =>
                {
                    UnityEngine.Application.Quit();
                }
            });
        }
        else
        {
            EnterStatus(StartUpStatusId.FileMirrorInit);
        }
    }

    private void ShowLoginView()
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.LaunchLogin);
        App.EventMgr.Post(EventId.LoginSceneSwitchAllTip, true);
        App.EventMgr.Post(EventId.LoginSceneProgressBar, true);
        // Release builds go straight to the trampoline request with no ip, so one connect server
        // is picked. Debug builds open the login view and wait for its button.
        if (!AppEnv.IsDebug)
        {
            EnterStatus(StartUpStatusId.GetTrampoline);
        }
        else
        {
            App.GUIMgr.OpenLoginView();
            App.SoundMgr.Play("bgm_login", true);
        }
    }

    private System.Collections.IEnumerator GetServerCor(HttpWebUploadFormTask uploadTask, bool isFirst)
    {
        // Only a failed send is handled here; a successful send continues in the callback passed
        // to the upload task. isFirst picks the trampoline error step or the server error step.
        yield return uploadTask.Exec();

        if (uploadTask.State == Task.TaskState.Failed)
        {
            if (isFirst)//发送请求1失败
            {
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetTrampolineSendError);
                EnterStatus(StartUpStatusId.GetTrampolineError, DI18n.T("popup.poor_connection"));
            }
            else//发送请求2失败
            {
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetServerSendError);
                EnterStatus(StartUpStatusId.GetServerError, string.Empty);
            }
        }
        //成功的话 就等待回调逻辑处理，各种异常都再回调中处理
    }

    private void HandleResponseAddressFormat(string raw, out string ip, out int port)
    {
        // Splits at the first colon and trims both halves. For example, "host :7001" gives ip
        // "host" and port 7001. A value with no colon throws from Substring, and a non-numeric
        // port throws from Convert.ToInt32.
        string str_ip = raw.Substring(0, raw.IndexOf(":")).Trim();
        port = System.Convert.ToInt32(raw.Substring(raw.IndexOf(":") + 1).Trim());
        ip = str_ip;
    }
    //访问trampoline获取服务器
    public void GetTrampoline(string ip = null)
    {
        // With no ip given, one connect server is chosen and stored in ConnectServerIp.
        if (ip == null)
        {
            ip = App.ProxyMgr.LoginProxy.ChooseOneConnectServer();
            App.ProxyMgr.ApplicationProxy.ConnectServerIp = ip;
        }

        string url = "http://" + ip + ":" + LoginProxy.connectPort + "/get_server";
        int locale = (int)App.ProxyMgr.ApplicationProxy.ApplicationLocale;

        // The form sends the app version, the locale as its int value and the platform name.
        // GetServer sends the same fields.
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("version", AppEnv.GetAppVersion());
        param.Add("locale", locale.ToString());
        param.Add("platform", UnityEngine.Application.platform.ToString());

        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetTrampoline);
        var uploadTask = new HttpWebUploadFormTask(url, param, OnGetTrampolineResponse);
        App.TaskMgr.Exec(GetServerCor(uploadTask, true));
    }

    public void OnGetTrampolineResponse(byte[] rawBytes)
    {
        string str = System.Text.Encoding.UTF8.GetString(rawBytes);
        GetServerResponseVO stateVO = JsonConvert.DeserializeObject<GetServerResponseVO>(str);

        // State changes are queued with AddMainThreadTasks instead of running inside the response
        // callback.
        if (stateVO.status == true)
        {
            App.TaskMgr.AddMainThreadTasks(() =>
            {
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetTrampolineOpen);
                string ip = string.Empty;
                int port = 0;
                // Only the host of login_addr is kept. Its port is discarded, and GetServer uses
                // LoginProxy.connectPort again.
                HandleResponseAddressFormat(stateVO.login_addr, out ip, out port);
                EnterStatus(StartUpStatusId.GetServer, ip);
            });
        }
        else
        {
            App.TaskMgr.AddMainThreadTasks(() =>
            {
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetTrampolineNotOpen);
                // The server's msg becomes the text of the quit confirm.
                EnterStatus(StartUpStatusId.GetTrampolineError, stateVO.msg);//trampoline请求失败
            });
        }
    }

    //访问指定服务器获取服务器地址
    public void GetServer(string ip)
    {
        string url = "http://" + ip + ":" + LoginProxy.connectPort + "/get_server";
        int locale = (int)App.ProxyMgr.ApplicationProxy.ApplicationLocale;

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("version", AppEnv.GetAppVersion());
        param.Add("locale", locale.ToString());
        param.Add("platform", UnityEngine.Application.platform.ToString());

        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetServer);
        var uploadTask = new HttpWebUploadFormTask(url, param, OnGetServerResponse);
        App.TaskMgr.Exec(GetServerCor(uploadTask, false));
    }

    public void OnGetServerResponse(byte[] rawBytes)
    {
        string str = System.Text.Encoding.UTF8.GetString(rawBytes);
        GetServerResponseVO stateVO = JsonConvert.DeserializeObject<GetServerResponseVO>(str);

        if (stateVO.status == true)
        {
            App.TaskMgr.AddMainThreadTasks(() =>
            {
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetServerOpen);
                string ip = string.Empty;
                int port = 0;
                // The login address is stored as a separate ip and port. The resource and log
                // addresses are stored rejoined as ip:port after trimming.
                HandleResponseAddressFormat(stateVO.login_addr, out ip, out port);
                App.ProxyMgr.ApplicationProxy.ServerIp = ip;
                App.ProxyMgr.ApplicationProxy.ServerPort = port;
                HandleResponseAddressFormat(stateVO.resource_addr, out ip, out port);
                App.ProxyMgr.ApplicationProxy.ResourceServerIp = ip + ":" + port;
                HandleResponseAddressFormat(stateVO.log_addr, out ip, out port);
                App.ProxyMgr.ApplicationProxy.LogServerIp = ip + ":" + port;
                // Cache clearing and hidden functions are applied before the DownLoad state is
                // entered.
                App.ProxyMgr.LoginProxy.CheckClearCache(stateVO.clear_token);
                App.ProxyMgr.ApplicationProxy.UpdateHideFunctions(stateVO.hidden);
                mStatusMgr.EnterStatus(GStatusId.DownLoad);
            });
        }
        else
        {
            App.TaskMgr.AddMainThreadTasks(() =>
            {
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.GetServerNotOpen);
                EnterStatus(StartUpStatusId.GetServerError, stateVO.msg);//服务器请求失败
            });
        }
    }

    private void OnFileMirrorInitFinish(object param)
    {
        EnterStatus(StartUpStatusId.AppReInit);
    }

    private void OnGuiMgrInitFinish(object param)
    {
        // A login bot goes straight to the login sequence. Otherwise the SDK login runs, and
        // OnSdkLoginSuccess resumes at ShowLoginView.
        if (AppEnv.LoginBot)
        {
            EnterStatus(StartUpStatusId.ShowLoginView);
        }
        else
        {
            //登陆
            App.TaskMgr.Exec(App.AndroidLoginCor());
        }
    }

    private void OnSdkLoginSuccess(object param)
    {
        EnterStatus(StartUpStatusId.ShowLoginView);
    }

    private void OnLoginViewBtnClick(object param)
    {
        App.GUIMgr.DestoryLoginView();
        // The click payload is used as the trampoline ip when it is a string. Anything else
        // becomes null, and a connect server is chosen instead.
        EnterStatus(StartUpStatusId.GetTrampoline, param);
    }
}
