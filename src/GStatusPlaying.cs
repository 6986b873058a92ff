using UnityEngine;
using EventKit;
using common;
using proto_structs;

public class GStatusPlaying : GStatus
{
    private enum PlayStatusId
    {
        Playing,
        ConnectServer,
        ConnectServerError,
        ConnectLost,
        RequestRandomKey,
        SendDevice,
        UserLogin,
        LoginError,
    }

    private PlayStatusId mCurStatus;

    public override GStatusId StatusId
    {
        get
        {
            return GStatusId.Playing;
        }
    }

    public override void OnInit()
    {
        App.SocketMgr.AddListener(ResponseId.DEVICE_REG, OnRpDeviceReg);
        AddListener(EventId.ConnectFailed, OnConnectFailed);
        AddListener(EventId.ConnectionLost, OnConnectLost);
        AddListener(EventId.ConnectSuccess, OnConnectSuccess);

        AddListener(EventId.ReloginSuccess, OnReloginSuccess);
        AddListener(EventId.ReloginFailed, OnReloginFailed);

        AddListener(EventId.OnRandomKeyReceive, OnRandomKeyReceived);
    }

    public override void OnDestroy()
    {
        App.SocketMgr.RmListener(ResponseId.DEVICE_REG, OnRpDeviceReg);
    }

    public override void OnEnter(GStatusId lastStatusId, object param = null)
    {
        EnterStatus(PlayStatusId.Playing);
    }

    private void EnterStatus(PlayStatusId statusId)
    {
        mCurStatus = statusId;
        switch (mCurStatus)
        {
            case PlayStatusId.Playing:
                break;
            case PlayStatusId.ConnectServer:
                AppEnv.Reconnecting = true;
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ReLoginConnectServer,
                    string.Empty);
                App.SocketMgr.Connect(App.ProxyMgr.ApplicationProxy.ServerIp, App.ProxyMgr.ApplicationProxy.ServerPort);
                break;
            case PlayStatusId.ConnectServerError:
            case PlayStatusId.LoginError:
                App.ShowRestartConfirm(DI18n.T("popup.poor_connection"));
                break;
            case PlayStatusId.ConnectLost:
                App.GUIMgr.ShowScreenLoading(true);
#if ENABLE_FTE
                if (!AppEnv.IsFTE && !AppEnv.ChoosingRealm)
#endif
                {
#if ENABLE_FTE
                    if (SingleInstanceComponent<FTEMask>.Get())
                    {
                        SingleInstanceComponent<FTEMask>.Get().interruptUIEvent = true;
                    }
#endif
                    App.GUIMgr.CloseAllDialogs();
                }
                EnterStatus(PlayStatusId.ConnectServer);
                break;
            case PlayStatusId.RequestRandomKey:
                App.ProxyMgr.LoginProxy.RequestClientRandomKey();
                break;
            case PlayStatusId.SendDevice:
                App.ProxyMgr.LoginProxy.SendDevice();
                break;
            case PlayStatusId.UserLogin:
                App.ProxyMgr.LoginProxy.SendReRequestLogin();
                break;
            default:
                break;
        }
    }

    private void AssertStatus(PlayStatusId status, System.Action validCB, System.Action<string> errorKey = null)
    {
        if (mCurStatus == status)
        {
            validCB();
        }
        else
        {
            string checkInfoKey = string.Empty;
            if (errorKey != null)
            {
                errorKey(checkInfoKey);
            }
            DebugLogger.LogError(string.Concat("When ", status.ToString(), "  receive ", checkInfoKey));
        }
    }

    private void OnRandomKeyReceived(object rp)
    {
        AssertStatus(PlayStatusId.RequestRandomKey, () =>
        {
            EnterStatus(PlayStatusId.SendDevice);
        }, (logKey) =>
        {
            logKey = " receive randomkey";
        });
    }

    private void OnRpDeviceReg(object rp)
    {
        AssertStatus(PlayStatusId.SendDevice, () =>
        {
            RpDeviceReg rpDeviceReg = rp as RpDeviceReg;
            if (rpDeviceReg != null)
            {
                App.ProxyMgr.LoginProxy.SeedLoginData(rpDeviceReg);
                EnterStatus(PlayStatusId.UserLogin);
            }
        }, (logKey) =>
        {
            logKey = " receive devicereg";
        });
    }

    private void OnConnectFailed(object param)
    {
       
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ReLoginConnectServerError, string.Empty);
        EnterStatus(PlayStatusId.ConnectServerError);
		
    }

    private void OnConnectSuccess(object param)
    {
        App.GUIMgr.ShowScreenLoading(false);
        EnterStatus(PlayStatusId.RequestRandomKey);
    }

    private void OnConnectLost(object param)
    {

        EnterStatus(PlayStatusId.ConnectLost);
    }

    private void OnReloginFailed(object param)
    {
        EnterStatus(PlayStatusId.LoginError);
    }

    private void OnReloginSuccess(object param)
    {
        AppEnv.Reconnecting = false;
        EnterStatus(PlayStatusId.Playing);
    }
}
