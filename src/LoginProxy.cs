/*
 * Runs the client side of login through the socket manager. It fetches a random key while timing
 * the round trip to set server time, then registers the device with a mobile id encrypted together
 * with that key. It requests announcements, realms and camp statuses, then logs in or creates a
 * player with the token from device registration. Replies reach listeners added in
 * RegisterNetworkHandlers. Completing login or creation marks the session available, swaps to a
 * relogin listener, reports to the SDK and starts post-login requests. SeedLoginData must run
 * before any login, relogin or create request, because those requests read the stored token.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using common;
using proto_structs;
using System.Security.Cryptography;
using System.Text;
using System.Collections;

public class LoginProxy : Proxy
{
    /// <summary>
    /// Server hosts to connect to; DoInit adds one and DoDestroy empties the list.
    /// </summary>
    public List<string> connectServers = new List<string>();
    
    private const string MOBILE_ID_SPLITTER = "|-|";
    /// <summary>
    /// Largest round trip, in milliseconds, accepted for a random key reply.
    /// </summary>
    private const long VALID_LAG_THRESHOLD_MS = 2000;
    /// <summary>
    /// Unix time in milliseconds when the last random key request was stamped.
    /// </summary>
    private long timeCompensationStamp;

    public static string connectPort = "1901";

    private RpDeviceReg _deviceReg;
    private RpLoginData _loginData;

    private bool _skipFTE;
    private FTEStepSavePoint _fteBeginSavePoint;

    public override void DoInit()
    {
        connectServers.Add(AppEnv.ServerHost("gateway.server.example"));
    }

    public override void DoDestroy()
    {
        connectServers.Clear();
    }

    /// <summary>
    /// Must be called before login requests so that login data, completion and random key replies
    /// reach their handlers.
    /// </summary>
    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(ResponseId.LOGIN_DATA, OnRpLoginData);
        App.SocketMgr.AddListener(ResponseId.LOGIN_COMPLETE, OnLoginComplete);
        App.SocketMgr.AddListener(ResponseId.CLIENT_RANDOM_KEY, OnRandomKeyReceived);
    }

    /// <summary>
    /// Removes the first-login handlers and adds OnReloginComplete, so any later LOGIN_COMPLETE
    /// reply is handled as a relogin; the random key listener stays registered.
    /// </summary>
    void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(ResponseId.LOGIN_DATA, OnRpLoginData);
        App.SocketMgr.RmListener(ResponseId.LOGIN_COMPLETE, OnLoginComplete);
        App.SocketMgr.AddListener(ResponseId.LOGIN_COMPLETE, OnReloginComplete);
    }

    #region Realm

    /// <summary>
    /// SDKLogin searches this list, so it must hold the player's realm by the time login or
    /// creation completes; DefaultRealmMediator also copies it.
    /// </summary>
    public List<Realm> realmList
    {
        get;
        set;
    }

    #endregion


    #region connection

    public String ChooseOneConnectServer()
    {
        // Always returns the first host, and throws when the list is empty, as after DoDestroy.
        return connectServers[0];
    }

    /// <summary>
    /// The session is marked available first, and the handlers are swapped before the later
    /// requests, so a later LOGIN_COMPLETE goes to OnReloginComplete.
    /// </summary>
    void OnLoginComplete(object rp)
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.LoginComplete, string.Empty);
        SessionEstablished();
        UnRegisterNetworkHandlers();
        SDKLogin();

        // _loginData comes from the earlier LOGIN_DATA reply and is null if none arrived.
        App.EventMgr.Post(EventId.LoginComplete, _loginData);

        App.SceneMgr.SwitchToScene(SceneId.scn_city);
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.LoginEnterCity, string.Empty);
        App.ProxyMgr.ApplicationProxy.InitTriggerFTERecord();
        App.ProxyMgr.InitLoginDependentProxys();

        _requestMailListAfterLogin();
        RegisterPNTag();
        App.TaskMgr.Exec(CoRegisterPNSDKToken());
    }

    void RegisterPNTag()
    {
        RpPlayer player = App.ProxyMgr.PlayerProxy.player;
        // Tags the push alias, which is the user id, with the player's realm id as a string.
        AndroidPNHelper.SetAliasWithTags(player.userId, new string[]{ player.realmId.ToString () });
    }

    /// <summary>
    /// Polls once a second until a push registration id is available, sends it to the server once,
    /// then stops; it also stops if the socket manager is gone.
    /// </summary>
    System.Collections.IEnumerator CoRegisterPNSDKToken()
    {
        while (true)
        {
            if (null == App.SocketMgr)
            {
                yield break;
            }

            //Token Notification regid
            string token = AndroidPNHelper.GetRegistrationId();
            if (!string.IsNullOrEmpty(token))
            {
                RqSDkRegister rq = RequestVO.Create<RqSDkRegister>();
                rq.type = SDKPlatform.Android;
                WELTEVELDataDelegate.RecordRegisterRemoteNotificationId(token);
                rq.value = token;
                rq.channel = App.ProxyMgr.ApplicationProxy.channel;
                App.SocketMgr.SendProto(RequestId.H_PUT_REGISTER_SDK, rq.rqData.seqNum, rq);
                yield break;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public void RequestRandomKey()
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestRandomKey, string.Empty);
        RqData rd = RequestVO.CreateEmpty();
        // Only the timeout is handled here; the reply arrives at OnRandomKeyReceived through the
        // CLIENT_RANDOM_KEY listener. Call this through RequestClientRandomKey so the send time
        // gets stamped for the lag check.
        App.SocketMgr.SendProto(RequestId.H_GET_CLIENT_RANDOM_KEY, rd.seqNum, rd, true, null, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RandomKeyTimeOut, string.Empty);
        });
    }

    /// <summary>
    /// When the server acknowledges registration, hdlSuccess, if given, runs after the success log.
    /// </summary>
    public void SendDevice(Action hdlSuccess = null)
    {
        RqDeviceReg rd = CreateDeviceInfo();
        App.SocketMgr.SendProto(RequestId.H_DEVICE_REG, rd.rqData.seqNum, rd, true, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.SendDeviceOK, string.Empty);
            if (null != hdlSuccess)
            {
                hdlSuccess();
            }
        }, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.SendDeviceTimeOut, string.Empty);
        });
    }

    private static string EncryptedMobileId()
    {
        // Joins the mobile id and the received random key with "|-|", so RandomKey must already be
        // set by OnRandomKeyReceived; "abc" and key "k" give "abc|-|k" before encryption.
        string identifier = App.ProxyMgr.ApplicationProxy.mobileId + MOBILE_ID_SPLITTER + App.ProxyMgr.ApplicationProxy.RandomKey;
        return RsaProvider.Encrypt(identifier);
    }

    private static RqDeviceReg CreateDeviceInfo()
    {
        var rd = RequestVO.Create<RqDeviceReg>();

        rd.locale = App.ProxyMgr.ApplicationProxy.ApplicationLocale;
        rd.mobileId = EncryptedMobileId();
        rd.appId = App.ProxyMgr.ApplicationProxy.appId;
        rd.channel = App.ProxyMgr.ApplicationProxy.channel;
        rd.token = App.ProxyMgr.ApplicationProxy.androidUserToken;
        rd.ext = App.ProxyMgr.ApplicationProxy.appExt;

        rd.appVersion = AppEnv.GetAppVersion();

        rd.deviceType = SystemInfo.deviceType.ToString();
        rd.deviceId = SystemInfo.deviceUniqueIdentifier;
        rd.ip = AndroidBridge.GetIpAddress();

        // Device registration sends an empty third device id, while SendRequestCreate sends the
        // advertising id.
        rd.weltevel_deviceId = AndroidBridge.GetIMEI();
        rd.weltevel_deviceId1 = AndroidBridge.GetMacAddress();
        rd.weltevel_deviceId2 = string.Empty;
        return rd;
    }

    public void GetAnnouncement()
    {
        RqData rd = RequestVO.CreateEmpty();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestAnnounce,  string.Empty);
        App.SocketMgr.SendProto(RequestId.H_GET_ANNOUNCEMENT_LIST, rd.seqNum, rd, true, null, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestAnnounceTimeOut, string.Empty);
        });
    }

    public void GetRealmList()
    {
        RqData rd = RequestVO.CreateEmpty();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestRealmList, string.Empty);
        App.SocketMgr.SendProto(RequestId.H_GET_REALM_LIST, rd.seqNum, rd, true, null, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestRealmListTimeOut, string.Empty);
        });
    }

    public RpCampStatusList CampList
    {
        get;
        set;
    }

    public void GetCampStatusList(uint realmId)
    {
        RqGetCampStatusList rd = RequestVO.Create<RqGetCampStatusList>();
        rd.realmId = realmId;
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestCampList, string.Empty);
        App.SocketMgr.SendProto(RequestId.H_CAMP_STATUS_LIST, rd.rqData.seqNum, rd, true, null, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestCampListTimeOut, string.Empty);
        });
    }

    public void SendRequestLogin(uint realmId, string playerId)
    {
		// Leaves realm-choosing mode before the request is sent.
		AppEnv.ChoosingRealm = false;
        RqUserLogin rd = RequestVO.Create<RqUserLogin>();
        rd.userId = App.ProxyMgr.ApplicationProxy.user.id;
        // Reads the token from the reply passed to SeedLoginData; calling this before seeding
        // throws a NullReferenceException.
        rd.loginToken = _deviceReg.token;
        rd.locale = App.ProxyMgr.ApplicationProxy.ApplicationLocale;
        rd.realmId = realmId;
        rd.playerId = playerId;
        // isLogin true marks a first login, while SendReRequestLogin sends false.
        rd.isLogin = true;
        App.EventMgr.Post(EventId.LoginSceneSwitchAllTip, false);

        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestUserLogin, string.Empty);
        App.SocketMgr.SendProto(RequestId.H_USER_LOGIN, rd.rqData.seqNum, rd, true, null, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.LoginTimeOut, string.Empty);
        });
    }

    /// <summary>
    /// Logs back into the current realm as the current player, so the player proxy must already
    /// hold a player.
    /// </summary>
    public void SendReRequestLogin()
    {
        RqUserLogin rd = RequestVO.Create<RqUserLogin>();
        rd.userId = App.ProxyMgr.ApplicationProxy.user.id;
        rd.loginToken = _deviceReg.token;
        rd.locale = App.ProxyMgr.ApplicationProxy.ApplicationLocale;
        rd.realmId = App.ProxyMgr.ApplicationProxy.user.currentRealmId;
        rd.playerId = App.ProxyMgr.PlayerProxy.player.id;
        rd.isLogin = false;

        SocketMgr.SuccessCallback sCallback = delegate()
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ReLoginSuccess, string.Empty);
            if(null != App.EventMgr)
            {
                App.EventMgr.Post(EventId.ReloginSuccess, null);
            }
        };

        SocketMgr.FailCallbak fCallback = delegate()
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.ReLoginError, string.Empty);
            if(null != App.EventMgr)
            {
                App.EventMgr.Post(EventId.ReloginFailed, null);
            }
        };

        // Chat messages and march data are cleared when the request goes out, not when it
        // succeeds.
        App.ProxyMgr.ChatProxy.ClearAllMsgs();
        App.ProxyMgr.MarchProxy.ClearAllMarchData();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestReLogin, string.Empty);
        App.SocketMgr.SendProto(RequestId.H_USER_LOGIN, rd.rqData.seqNum, rd, true, sCallback, fCallback);
    }

    public void SendRequestCreate(CampType campType, uint realmId, bool isRecommend = false)
    {
        RqCreateUser rd = RequestVO.Create<RqCreateUser>();
        rd.camp = campType;
        rd.gender = GenderType.MALE;
        // The new player's name is the mobile id and its description adds "_Desc", so "abc" gives
        // "abc_Desc"; the gender is always male.
        rd.playerName = App.ProxyMgr.ApplicationProxy.mobileId;
        rd.playerIcon = App.ProxyMgr.PlayerInfoProxy.GetSystemIcon();
        rd.playerDesc = rd.playerName + "_Desc";
        rd.token = _deviceReg.token;
        rd.isRecommend = isRecommend;
        rd.realmId = realmId;
        rd.appVersion = AppEnv.GetAppVersion(); 
        rd.weltevel_deviceId = AndroidBridge.GetIMEI();
        rd.weltevel_deviceId1 = AndroidBridge.GetMacAddress();
        rd.weltevel_deviceId2 = WELTEVELPlatformDelegate.GetGoogleAdvertisingId();

        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RequestCreateUser, string.Empty);
        // Success goes to OnCreateComplete directly, not through a LOGIN_COMPLETE reply.
        App.SocketMgr.SendProto(RequestId.H_CREATE_USER, rd.rqData.seqNum, rd, true, OnCreateComplete, () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.CreateTimeOut, string.Empty);
        });
    }

    void SessionEstablished()
    {
        LoginSuccessful = true;
        App.SocketMgr.SessionAvailable = true;
    }

    /*
     * Random Key
     */
    public void RequestClientRandomKey()
    {
        // Stamps the send time that OnRandomKeyReceived subtracts to get the round trip.
        timeCompensationStamp = (long)Utils.UnixTimeMS;
        App.ProxyMgr.LoginProxy.RequestRandomKey();
    }

    public void OnRandomKeyReceived(object rp)
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RandomKeyReturn, string.Empty);
        long timeCompensationDiff = (long)Utils.UnixTimeMS - timeCompensationStamp;

        // Accepts only a round trip above 0 and at most 2000 ms; any other value restamps and
        // requests a new key.
        if (timeCompensationDiff > 0 && timeCompensationDiff <= VALID_LAG_THRESHOLD_MS)
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.RandomKeyOK, string.Empty);
            RpRandomKey reply = rp as RpRandomKey;
            App.ProxyMgr.ApplicationProxy.RandomKey = reply.key;

            // Server time is the reply's nanoseconds converted to milliseconds plus half the round
            // trip; 5,000,000,000 ns with a 300 ms round trip gives 5000 + 150 = 5150 ms.
            long serverTimeMS = reply.nanoSecs / (1000 * 1000) + timeCompensationDiff / 2;
            App.ProxyMgr.ApplicationProxy.SetServerTimeMS(serverTimeMS);

            App.EventMgr.Post(EventId.OnRandomKeyReceive, null);
        }
        else
        {
            RequestClientRandomKey();
        }
    }

    /// <summary>
    /// Like OnLoginComplete but without the scene switch, and it initializes login-dependent
    /// proxies only when FTE is skipped.
    /// </summary>
    void OnCreateComplete()
    {
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.CreateComplete, string.Empty);
		AppEnv.ChoosingRealm = false;
        SessionEstablished();
        UnRegisterNetworkHandlers();
        SDKLogin();

        if (SkipFTE)
        {
            App.ProxyMgr.InitLoginDependentProxys();
        }

        App.ProxyMgr.ApplicationProxy.InitTriggerFTERecord();
        _requestMailListAfterLogin();

        App.EventMgr.Post(EventId.LoginComplete, _loginData);
    }

    /// <summary>
    /// Only marks the session available again and requests mail again; the scene and proxies stay
    /// as they were.
    /// </summary>
    void OnReloginComplete(object rp)
    {
        SessionEstablished();
        _requestMailListAfterLogin();
    }

    #endregion

    #region device reg

    public RpDeviceReg deviceReg
    {
        get
        {
            return _deviceReg;
        }
    }

    /// <summary>
    /// Keeps the device registration reply, whose token later login and create requests send, and
    /// seeds the user from it.
    /// </summary>
    public void SeedLoginData(RpDeviceReg dr)
    {
        _deviceReg = dr;
        App.ProxyMgr.ApplicationProxy.SeedUser(dr.user);
    }

    void SDKLogin()
    {
        // Runs only after SeedLoginData; the realm is matched in realmList by the player's realm
        // id and must be found.
        if (deviceReg != null)
        {
            uint realmId = App.ProxyMgr.PlayerProxy.player.realmId;
            Realm realm = realmList.Find((Realm r) => { return r.id == realmId; });

            Utils.AssertNotNull(realm);

            // A realm with no existing player means this login created one, so the SDK gets a
            // registration and a creation record instead of a login.
            var newCreated = !realm.hasPlayer;
            if (newCreated)
            {
                IOSGAEAHelper.WELTEVEL_SDK.WeltevelRegist(App.ProxyMgr.ApplicationProxy.mobileId, App.ProxyMgr.ApplicationProxy.mobileId, App.ProxyMgr.PlayerProxy.player.realmId.ToString());

                PlayerProxy playerProxy = App.ProxyMgr.PlayerProxy;
                playerProxy.SyncLevelChangedTime();
                WELTEVELDataDelegate.RecordPlayerCreate(playerProxy.playerId, playerProxy.player.realmId.ToString());
            }
            else
            {
                IOSGAEAHelper.WELTEVEL_SDK.Login(App.ProxyMgr.ApplicationProxy.mobileId, App.ProxyMgr.ApplicationProxy.mobileId, App.ProxyMgr.PlayerProxy.player.realmId.ToString(), App.ProxyMgr.PlayerProxy.player.level.ToString());

                PlayerProxy playerProxy = App.ProxyMgr.PlayerProxy;
                playerProxy.SyncLevelChangedTime();
                WELTEVELDataDelegate.RecordPlayerLogin(playerProxy.playerId, playerProxy.player.realmId.ToString(), (int)playerProxy.player.level);
            }
        }
    }

    #endregion

    #region User

    public Boolean LoginSuccessful
    {
        get;
        set;
    }

    public UInt32 CurrentCreatingRealmId
    {
        get;
        set;
    }
    
    public CampType CurrentCampType
    {
        get;
        set;
    }

    #endregion

    private void _requestMailListAfterLogin()
    {
        App.ProxyMgr.MailProxy.GetMailList(MailCategory.MAIL_CATEGORY_MAILS);
        App.ProxyMgr.MailProxy.GetMailList(MailCategory.MAIL_CATEGORY_REPORTS);
    }

    private void OnRpLoginData(object vo)
    {
        _loginData = vo as RpLoginData;
        // The next daily refresh time is stored on the application proxy as soon as the login data
        // arrives.
        App.ProxyMgr.ApplicationProxy.SetNewDayTimeSecond(_loginData.nextRefreshTime);
    }

    public RpLoginData LoginData
    {
        get
        {
            return _loginData;
        }
    }

    public bool SkipFTE
    {
        get
        {
            // Publication builds always report true, whatever was set.
            return AppEnv.IsPublication ? true : _skipFTE;
        }
        set
        {
            _skipFTE = value;
        }
    }

    public FTEStepSavePoint FteBeginSavePoint
    {
        get
        {
            return _fteBeginSavePoint;
        }
        set
        {
            _fteBeginSavePoint = value;
        }
    }

    public void CheckClearCache(string cacheVersion)
    {
        // With nothing stored, a fixed default version string is compared instead.
        String versionInStore = PlayerPrefs.GetString("PlayerCacheVersion", "200");
        // A null or empty server version never clears anything. A different version clears all
        // cache and stores the new version, so each change clears only once.
        if (!String.IsNullOrEmpty(cacheVersion) && !versionInStore.Equals(cacheVersion))
        {
            ApplicationProxy.ClearAllCache();
            PlayerPrefs.SetString("PlayerCacheVersion", cacheVersion);
        }
    }
}
