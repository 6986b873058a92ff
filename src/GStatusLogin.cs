using System.Collections.Generic;
using UnityEngine;
using EventKit;
using proto_structs;
using common;

public class GStatusLogin : GStatus
{
    private enum LoginStatusId
    {
        #region DEVICE REGISTER
        ConnectServer,
        ConnectServerError,
        ConnectLost,
        RequestRandomKey,
        SendDevice,
        #endregion

        #region SHOW ANNOUNCEMENT
        RequestAnnouncement,
        ShowAnnouncement,
        #endregion
        #region SHOW REALMLIST
        RequestRealmList,
        RealmValidate,
        ShowDefaultRealm,
        ShowRealmList,
        #endregion
        #region SHOW CAMPCHOOSE
        RequestCampList,
        ShowIntroVideo,
        ShowChooseCamp,
        ShowCampConfirm,
        #endregion
        #region CREATE USER
        CreateUser,
        CreateUserError,
        #endregion
        #region USER LOGIN
        UserLogin,
        UserLoginError,
        #endregion
    }

    private int mProgress;

    private LoginStatusId mCurStatus;

    private string mLoadingProgressStr = string.Empty;

    private string mDots = "..........";

    public override GStatusId StatusId
    {
        get
        {
            return GStatusId.Login;
        }
    }

    public override void OnInit()
    {
        AddListener(EventId.OnAnnounceOkClick, OnAnnouncementOkClick);
        AddListener(EventId.OnDefaultRealmClickMore, OnDefaultRealmClickMore);
        AddListener(EventId.OnDefaultRealmClickPlay, OnDefaultRealmClickPlay);

        AddListener(EventId.OnRealmListClickCreate, OnRealmListClickCreate);
        AddListener(EventId.OnRealmListClickLogin, OnRealmlistClickLoign);

        AddListener(EventId.IntroVideoClose, OnIntroVideoClose);
        AddListener(EventId.IntroVideoPreloadLoadScene, OnIntroVideoPreLoad);

        AddListener(EventId.OnRandomCampClick, OnRandomCampClicked);
        AddListener(EventId.OnCampClick, OnCampClicked);
        AddListener(EventId.OnCampConfirmClickOk, OnCampConfirmClicked);
        AddListener(EventId.OnCampConfirmClickReturn, OnCampConfirmClickReturn);

        AddListener(EventId.LoginComplete, OnLoginCompelete);

        AddListener(EventId.ConnectionLost, OnConnectLost);
        AddListener(EventId.ConnectSuccess, OnSocketConnectSuccess);
        AddListener(EventId.ConnectFailed, OnConnectFailed);

        AddListener(EventId.OnRandomKeyReceive, OnRandomKeyReceived);

        AddSockListener();
    }

    public override void OnDestroy()
    {
        RmSockListener();
    }

    public override void OnExit(GStatusId newStatusId)
    {
        App.EventMgr.Post(EventId.LoginSceneStatus, false);
    }

    public override void OnEnter(GStatusId lastStatusId, object param = null)
    {
        EnterStatus(LoginStatusId.ConnectServer);
    }

    public override void Update()
    {
        App.EventMgr.Post(EventId.GameLoadingProgressTip, mLoadingProgressStr + mDots.Substring(0,
            mDots.Length - 7 + Time.frameCount / 10 % 8));
        var rand = new System.Random();
        mProgress += rand.Next(5);
        if (mProgress > 25)
        {
            mProgress = 25;
        }
        App.EventMgr.Post(EventId.GameLoadingProgress, 70 + mProgress);
    }

    private void AddSockListener()
    {
        App.SocketMgr.AddListener(ResponseId.ANNOUNCEMENT_LIST, OnAnnouncementReceived);
        App.SocketMgr.AddListener(ResponseId.DEVICE_REG, OnRpDeviceReg);
        App.SocketMgr.AddListener(ResponseId.REALM_LIST, OnRealmListReceived);
        App.SocketMgr.AddListener(ResponseId.REALM_VALIDATE_FAILED, OnRealmValidationReceived);
        App.SocketMgr.AddListener(ResponseId.CAMP_STATUS_LIST, OnCampListReceived);
    }

    private void RmSockListener()
    {
        App.SocketMgr.RmListener(ResponseId.ANNOUNCEMENT_LIST, OnAnnouncementReceived);
        App.SocketMgr.RmListener(ResponseId.DEVICE_REG, OnRpDeviceReg);
        App.SocketMgr.RmListener(ResponseId.REALM_LIST, OnRealmListReceived);
        App.SocketMgr.RmListener(ResponseId.REALM_VALIDATE_FAILED, OnRealmValidationReceived);
        App.SocketMgr.RmListener(ResponseId.CAMP_STATUS_LIST, OnCampListReceived);
    }

    private void AssertStatus(LoginStatusId status, System.Action validCB, System.Action<string> errorKey = null)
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
            DebugLogger.LogError(string.Concat("When ", mCurStatus.ToString(), "  ", status.ToString(), "  ", checkInfoKey));
        }
    }

    private void EnterStatus(LoginStatusId statusId, object param = null)
    {
        mCurStatus = statusId;
        switch (mCurStatus)
        {
            case LoginStatusId.ConnectServer:
                ConnectServer();
                break;
            case LoginStatusId.ConnectServerError:
            case LoginStatusId.ConnectLost:
                App.ShowRestartConfirm();
                break;
            case LoginStatusId.RequestRandomKey:
                App.ProxyMgr.LoginProxy.RequestClientRandomKey();
                break;
            case LoginStatusId.SendDevice:
                App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.SendDevice, string.Empty);
                App.ProxyMgr.LoginProxy.SendDevice();
                break;
            case LoginStatusId.RequestAnnouncement:
                App.ProxyMgr.LoginProxy.GetAnnouncement();
                break;
            case LoginStatusId.ShowAnnouncement:
                App.EventMgr.Post(EventId.LoginSceneSwitchAllTip, false);
                App.EventMgr.Post(EventId.LoginSceneProgressBar, false);
                App.GUIMgr.OpenDialog(GUIDialogId.Announcement, param, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                break;
            case LoginStatusId.RequestRealmList:
                App.ProxyMgr.LoginProxy.GetRealmList();
                break;
            case LoginStatusId.RealmValidate:
                App.GUIMgr.OpenDialog(GUIDialogId.Announcement, param, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                break;
            case LoginStatusId.ShowDefaultRealm:
                App.EventMgr.Post(EventId.LoginSceneSwitchAllTip, false);
                App.EventMgr.Post(EventId.LoginSceneProgressBar, false);
                App.GUIMgr.OpenDialog(GUIDialogId.DefaultRealm, param, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                break;
            case LoginStatusId.ShowRealmList:
                App.GUIMgr.OpenDialog(GUIDialogId.RealmList, App.ProxyMgr.LoginProxy.realmList, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
                break;
            case LoginStatusId.RequestCampList:
                App.ProxyMgr.LoginProxy.GetCampStatusList(App.ProxyMgr.LoginProxy.CurrentCreatingRealmId);
                break;
            case LoginStatusId.ShowIntroVideo:
                App.EventMgr.Post(EventId.LoginSceneStatus, false);
                ShowIntroVideo();
                break;
            case LoginStatusId.ShowChooseCamp:
                App.GUIMgr.OpenDialog(GUIDialogId.ChooseCamp, App.ProxyMgr.LoginProxy.CurrentCreatingRealmId, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                if (!App.SoundMgr.IsSoundPlaying("bgm_login"))
                {
                    App.SoundMgr.Play("bgm_login", true, true, null, -1f);
                }
                break;
            case LoginStatusId.ShowCampConfirm:
                App.GUIMgr.OpenDialog(GUIDialogId.CampConfirm, param, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
                break;
            case LoginStatusId.CreateUser:
                App.ProxyMgr.LoginProxy.SendRequestCreate(App.ProxyMgr.LoginProxy.CurrentCampType, App.ProxyMgr.LoginProxy.CurrentCreatingRealmId, (bool)param);
                break;
            case LoginStatusId.CreateUserError:
                break;
            case LoginStatusId.UserLogin:
                Realm realm = param as Realm;
                App.ProxyMgr.LoginProxy.SendRequestLogin(realm.id, realm.playerList[0].playerId);
                break;
            case LoginStatusId.UserLoginError:
                break;
        }
    }

    private void ConnectServer()
    {
        App.ProxyMgr.LoginProxy.LoginSuccessful = false;
        App.ProxyMgr.LoginProxy.RegisterNetworkHandlers();
        AppEnv.ChoosingRealm = true;

        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ConnectServer,
            string.Empty);
        App.SocketMgr.Connect(App.ProxyMgr.ApplicationProxy.ServerIp, App.ProxyMgr.ApplicationProxy.ServerPort);
        mLoadingProgressStr = DI18n.T("loading.progress_3");
    }

    private void OnSocketConnectSuccess(object param)
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ConnectServerSuccess,
            string.Empty);
        EnterStatus(LoginStatusId.RequestRandomKey);
    }

    private void OnConnectFailed(object param)
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ConnectServerError,
            string.Empty);
        EnterStatus(LoginStatusId.ConnectServerError);

    }

    private void OnConnectLost(object param)
    {
        EnterStatus(LoginStatusId.ConnectLost);
    }

    private void OnRandomKeyReceived(object rp)
    {
        AssertStatus(LoginStatusId.RequestRandomKey, () =>
        {
            EnterStatus(LoginStatusId.SendDevice);
        }, (logKey) =>
        {
            logKey = "RandomKey";
        });
    }

    private void OnRpDeviceReg(object rp)
    {
        AssertStatus(LoginStatusId.SendDevice, () =>
        {
            RpDeviceReg rpDeviceReg = rp as RpDeviceReg;
            if (rpDeviceReg != null)
            {
                App.ProxyMgr.LoginProxy.SeedLoginData(rpDeviceReg);
                EnterStatus(LoginStatusId.RequestAnnouncement);
            }
        }, (logKey) =>
        {
            logKey = "DeviceReg";
        });
    }

    private void OnAnnouncementReceived(object rp)
    {
        AssertStatus(LoginStatusId.RequestAnnouncement, () =>
        {
            RpAnnouncementList rpAnnounceList = rp as RpAnnouncementList;
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestAnnounceReturn, string.Empty);

            if (rpAnnounceList.announcementList.Count == 0)
            {
                EnterStatus(LoginStatusId.RequestRealmList);
            }
            else
            {
                EnterStatus(LoginStatusId.ShowAnnouncement, rpAnnounceList.announcementList[0]);
            }
        });
    }

    private void OnAnnouncementOkClick(object obj)
    {
        AssertStatus(LoginStatusId.ShowAnnouncement, () =>
        {
            EnterStatus(LoginStatusId.RequestRealmList);
        }, (logKey) =>
        {
            logKey = "Announcement click ok";
        });
    }

    private void OnRealmValidationReceived(object rp)
    {
        EnterStatus(LoginStatusId.RealmValidate, rp);
    }

    private void OnRealmListReceived(object rp)
    {
        AssertStatus(LoginStatusId.RequestRealmList, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestRealmListReturn, string.Empty);
            App.ProxyMgr.LoginProxy.realmList = (rp as RpRealmList).realmList;
            AppEnv.realmNameDict.Clear();
            foreach (var realm in App.ProxyMgr.LoginProxy.realmList)
            {
                AppEnv.realmNameDict.Add(realm.id, realm.name);
            }
            EnterStatus(LoginStatusId.ShowDefaultRealm);
        }, (logKey) =>
        {
            logKey = "RealmList receive";
        });
    }

    private void OnDefaultRealmClickMore(object rp)
    {
        AssertStatus(LoginStatusId.ShowDefaultRealm, () =>
        {
            EnterStatus(LoginStatusId.ShowRealmList);
        }, (logKey) =>
        {
            logKey = "Default realm click more";
        });
    }

    private void OnDefaultRealmClickPlay(object rp)
    {
        AssertStatus(LoginStatusId.ShowDefaultRealm, () =>
        {
            List<Realm> realmList = App.ProxyMgr.LoginProxy.realmList;
            Utils.Assert(realmList.Count > 0, string.Empty);
            if (realmList[0].hasPlayer)
            {
                EnterStatus(LoginStatusId.UserLogin, realmList[0]);
            }
            else
            {
                SelectRealm(realmList[0]);
            }
        }, (logKey) =>
        {
            logKey = "Default realm click play";
        });
    }

    private void OnRealmListClickCreate(object rp)
    {
        AssertStatus(LoginStatusId.ShowRealmList, () =>
        {
            Realm realm = rp as Realm;
            SelectRealm(realm);
        }, (logKey) =>
        {
            logKey = "realm list click play";
        });
    }

    private void OnRealmlistClickLoign(object param)
    {
        AssertStatus(LoginStatusId.ShowRealmList, () =>
        {
            EnterStatus(LoginStatusId.UserLogin, param);
        }, (logKey) =>
        {
            logKey = "realm list click login";
        });
    }

    protected void SelectRealm(Realm realm)
    {
        App.ProxyMgr.LoginProxy.CurrentCreatingRealmId = realm.id;
        int savedCampType = ChooseCampMediator.GetCurrentSelectedCamp(App.ProxyMgr.ApplicationProxy.mobileId, App.ProxyMgr.LoginProxy.CurrentCreatingRealmId);
        if(savedCampType > (int)CampType.CAMP_TYPE_NONE && savedCampType < (int)CampType.CAMP_TYPE_MAX)
        {
            App.ProxyMgr.LoginProxy.CurrentCampType = (CampType)savedCampType;
            mStatusMgr.EnterStatus(GStatusId.Fte);
        }
        else
        {
            EnterStatus(LoginStatusId.RequestCampList);
        }
    }

    private void OnCampListReceived(object rp)
    {
        AssertStatus(LoginStatusId.RequestCampList, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestCampListReturn, string.Empty);
            App.ProxyMgr.LoginProxy.CampList = rp as RpCampStatusList;
            // server not ready
            if (App.ProxyMgr.LoginProxy.CurrentCreatingRealmId == 0)
            {
                return;
            }
            EnterStatus(LoginStatusId.ShowIntroVideo);
        }, (logkey) =>
        {
            logkey = "receive camp list";
        });
    }

    private void OnRandomCampClicked(object rp)
    {
        AssertStatus(LoginStatusId.ShowChooseCamp, () =>
        {
            CampType campId = App.ProxyMgr.LoginProxy.CampList.recommended;
            uint realmId = App.ProxyMgr.LoginProxy.CurrentCreatingRealmId;
            if (MapView.Current != null)
            {
                MapView.Current.MapCamera.GetComponent<Animator>().Play("ani_choose_camp_" + ((int)campId).ToString());
            }
            if (App.ProxyMgr.LoginProxy.SkipFTE)
            {
                App.ProxyMgr.LoginProxy.CurrentCampType = campId;
                EnterStatus(LoginStatusId.CreateUser, true);
            }
            else
            {
                FTEModule.SendChooseCamp();
                ChooseCampMediator.SetRandomChooseFlag(true, App.ProxyMgr.ApplicationProxy.mobileId, realmId);
                ChooseCampMediator.SetCurrentSelectedCamp((int)campId, App.ProxyMgr.ApplicationProxy.mobileId, realmId);
                App.ProxyMgr.LoginProxy.CurrentCampType = campId;
                mStatusMgr.EnterStatus(GStatusId.Fte);
            }
        }, (loginKey) =>
        {
            loginKey = "random camp click";
        });
    }

    private void OnCampClicked(object rp)
    {
        AssertStatus(LoginStatusId.ShowChooseCamp, () =>
        {
            EnterStatus(LoginStatusId.ShowCampConfirm, rp);
        }, (logKey) =>
        {
            logKey = "camp click";
        });
    }

    private void OnCampConfirmClicked(object rp)
    {
        AssertStatus(LoginStatusId.ShowCampConfirm, () =>
        {
            CampStatus campStatus = rp as CampStatus;
            if (App.ProxyMgr.LoginProxy.SkipFTE)
            {
                App.ProxyMgr.LoginProxy.CurrentCampType = campStatus.campType;
                EnterStatus(LoginStatusId.CreateUser, false);
            }
            else
            {
                FTEModule.SendChooseCamp();
                ChooseCampMediator.SetCurrentSelectedCamp((int)campStatus.campType, App.ProxyMgr.ApplicationProxy.mobileId, App.ProxyMgr.LoginProxy.CurrentCreatingRealmId);
                App.ProxyMgr.LoginProxy.CurrentCampType = campStatus.campType;
                mStatusMgr.EnterStatus(GStatusId.Fte);
            }
        }, (logKey) =>
        {
            logKey = "camp confirm click";
        });
    }

    private void OnCampConfirmClickReturn(object param)
    {
        AssertStatus(LoginStatusId.ShowCampConfirm, () =>
        {
            EnterStatus(LoginStatusId.ShowChooseCamp);
        }, (logKey) =>
        {
            logKey = "camp confirm click";
        });
    }

    private void ShowIntroVideo()
    {
        FTEModule.SendFteCGAnimEvent();
        bool skipIntroVideo = App.ProxyMgr.LoginProxy.SkipFTE;
#if !SUPPORT_VIDEO_INTRO
        skipIntroVideo = true;
#endif
        if (skipIntroVideo)
        {
            OnIntroVideoPreLoad(null);
            OnIntroVideoClose(null);
        }
        else
        {
            App.SoundMgr.Stop("bgm_login");
            App.GUIMgr.OpenDialog(GUIDialogId.IntroVideoDialog, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
        }
    }

    private void OnIntroVideoPreLoad(object param)
    {
        AssertStatus(LoginStatusId.ShowIntroVideo, () =>
        {
            App.SceneMgr.SwitchToScene(SceneId.scn_choose_camp);
        }, (logKey) =>
        {
            logKey = "intro video preload";
        });
    }

    private void OnIntroVideoClose(object param)
    {
        AssertStatus(LoginStatusId.ShowIntroVideo, () =>
        {
            EnterStatus(LoginStatusId.ShowChooseCamp);
        }, (logKey) =>
        {
            logKey = "intro video close";
        });
    }

    private void OnLoginCompelete(object param)
    {
        if (mCurStatus != LoginStatusId.CreateUser && mCurStatus != LoginStatusId.UserLogin)
        {
            DebugLogger.LogError(string.Concat("When ", mCurStatus, " receive login compelete"));
            return;
        }

        if (mCurStatus == LoginStatusId.CreateUser)
        {
            App.SceneMgr.SwitchToScene(SceneId.scn_city);
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.CreateEnterCity, string.Empty);
        }
        mStatusMgr.EnterStatus(GStatusId.Playing);
    }
}
