/*
 * Holds client-wide session state: the connection addresses, the current user, a server clock
 * estimate, the display locale, FTE trigger records and a set of hidden function IDs. DoInit loads
 * cached PlayerPrefs values and the locale, hooks app pause, and registers the socket and
 * heartbeat listeners that DoDestroy removes again. Server responses arrive through OnRqUser,
 * OnRqTriggerFTE and QuitForUpdate. Each HeartBeat event advances the new-day deadline and posts
 * OnEnterNewDay once it has passed. Several methods share PlayerPrefs keys: ServerIp, MobileId,
 * playerLocale and one trigger record per user id.
 */
using System;
using System.Collections.Generic;
using System.Text;

using proto_structs;

using UnityEngine;
using EventKit;

using System.IO;

public class ApplicationProxy : Proxy, IEventListener
{
    /// <summary>
    /// Prefix of the PlayerPrefs key for the trigger record; the current user's id is appended, so
    /// each user id keeps its own record.
    /// </summary>
    public const string TriggerFTERecordKey = "TriggerFTERecord_";


    // User data struct

    private User _user;                                         // User info

    public string ConnectServerIp = "";                         // who we used to connect
    public string ServerIp;                                     // server to be connected
    public int ServerPort;
    public string ResourceServerIp;
    public string LogServerIp;
    public long RandomKey;

    public bool isFirstEnterCityView = true;


    /// <summary>
    /// serverTime_ms and localTime_ms are set together by SetServerTimeMS and form the base of
    /// CurrentServerTimeMS; a serverTime_ms of zero means no sync has happened yet.
    /// </summary>
    private ulong serverTime_ms;                                // server's time when we receive it
    private ulong localTime_ms;
    /// <summary>
    /// Unix seconds of the next day boundary; zero turns off the check in UpdateNewDay.
    /// </summary>
    private ulong newDayTime_second;                            // server's new-day time
    public int clickCount = 0;

    public bool isSendFTELog = false;

    /// <summary>
    /// Names of triggered steps. Only InitTriggerFTERecord or OnRqTriggerFTE assign it, so
    /// CheckTriggerFTERecord and SaveTriggerFTE need one of them to have filled it first.
    /// </summary>
    private List<string> mTriggerFTERecord;
    private bool mIsInit;

    public User user
    {
        get { return _user; }
    }

    public string mobileId = string.Empty;
    public string channel = "editor";
    public string androidUserToken = "editor";
    public string appId = string.Empty;
    public string appExt = string.Empty;

    /// <summary>
    /// Returns the MD5 digest of the UTF-8 bytes of mobileId as 32 lowercase hex characters, with
    /// the dashes from BitConverter removed; an empty mobileId still yields a digest.
    /// </summary>
    public string GetEncryptedMobileId()
    {
        byte[] data = new UTF8Encoding().GetBytes(mobileId);
        byte[] result = ((System.Security.Cryptography.HashAlgorithm)System.Security.Cryptography.CryptoConfig.CreateFromName("MD5")).ComputeHash(data);
        return BitConverter.ToString(result).Replace("-", string.Empty).ToLower();
    }

    public ulong CurrentServerTime
    {
        get
        {
            // Truncates to whole seconds, e.g. 1,003,500 ms gives 1003.
            var ret = this.CurrentServerTimeMS / 1000;
            return ret;
        }
    }

    public ulong CurrentServerTimeMS
    {
        get
        {
            // Server time is extrapolated as the last server stamp plus local wall-clock time
            // elapsed since it arrived. If the device clock moves backwards past localTime_ms,
            // the elapsed time is clamped to zero.
            ulong local_now_ms = Utils.UnixTimeMS;
            ulong client_elapsed_ms = local_now_ms < localTime_ms ? 0 : local_now_ms - localTime_ms;
            // Example: a stamp of 1,000,000 ms received at local 500,000 ms and read at local
            // 503,500 ms gives 1,003,500 ms.
            ulong server_now = serverTime_ms + client_elapsed_ms;
            return server_now;
        }
    }

    public ulong SecondsSince(ulong time)
    {
        // Clamps to zero when time lies in the future, rather than letting the unsigned
        // subtraction wrap.
        return (CurrentServerTime < time ? 0 : (CurrentServerTime - time));
    }

    public float DurationSince(ulong time)
    {
        // time is in seconds and is scaled to ms; the result is in fractional seconds, e.g. time
        // 1000 with server now 1,003,500 ms gives 3.5, and a future time gives 0.
        return (CurrentServerTimeMS < time * 1000 ? 0 : ((float)(CurrentServerTimeMS - time * 1000)) / (float)1000.0);
    }

    public void SetServerTimeMS(long ms)
    {
        serverTime_ms = (ulong)ms;
        // The local stamp is taken together with the server value so that elapsed time is measured
        // from its arrival.
        localTime_ms = Utils.UnixTimeMS;
    }

    public void SetNewDayTimeSecond(ulong newDayTime)
    {
        newDayTime_second = newDayTime;
    }

    public bool IsServerTimeSynced
    {
        get
        {
            // A zero stamp is treated as never synced.
            return !(serverTime_ms == 0);
        }
    }

    public bool IsChineseLocale
    {
        get
        {
            return _applicationLocale == Locale.ZS || _applicationLocale == Locale.ZT;
        }
    }

    public Locale ApplicationLocale
    {
        get
        {
            return _applicationLocale;
        }
    }    

    public void ChangeLocale(Locale locale)
    {
        Locale oldLocale = _applicationLocale;
        if (_applicationLocale != locale)
		{
            PlayerPrefs.SetString("playerLocale", locale.ToString());
            PlayerPrefs.Save();
            // The requested locale is saved and then read back through GetLocale, which may
            // replace it with EN; ZT, for example, is not among the map's values and becomes EN,
            // so the effective locale can differ from the argument.
            _applicationLocale = GetLocale();
        }
        // Text and platform language are reloaded only when the effective locale actually changed,
        // so requesting the current one does nothing.
        if (oldLocale != _applicationLocale)
        {
            DI18n.Load(_applicationLocale, null);
            WELTEVELPlatformDelegate.SetLanguage(_applicationLocale);
        }

    }

    private void LoadLocaleSetting()
    {
        // Unlike ChangeLocale, this does not reload DI18n; it only sets the field and the platform
        // language.
        _applicationLocale = GetLocale();

        WELTEVELPlatformDelegate.SetLanguage(_applicationLocale);
    }

	/// <summary>
	/// Maps each Chinese system language to ZS and English to EN; GetLocale also uses its values as
	/// the allow-list for a stored preference.
	/// </summary>
	private static Dictionary<SystemLanguage, Locale> language_locale_map = new Dictionary<SystemLanguage, Locale>(){
		// for setting local default language to ZS
		{SystemLanguage.Chinese, Locale.ZS},
		{SystemLanguage.ChineseSimplified, Locale.ZS},
		{SystemLanguage.ChineseTraditional, Locale.ZS},
		
		// for setting local default language to EN
		{SystemLanguage.English, Locale.EN},
    };

	/// <summary>
	/// Final allow-list, applied at the end of GetLocale.
	/// </summary>
	private static List<Locale> game_support_lan = new List<Locale>(){
        Locale.EN,
        Locale.ZS,
    };

    /// <summary>
    /// A stored playerLocale wins if it names a defined Locale that appears among the map's values;
    /// without a stored key, the device language is mapped and saved. Any result not in
    /// game_support_lan falls back to EN and is written back.
    /// </summary>
    public static Locale GetLocale()
    {
        var ret = Locale.EN;
        if (PlayerPrefs.HasKey("playerLocale"))
        {
            String loc = PlayerPrefs.GetString("playerLocale");
            // A stored string that is not a Locale name leaves ret at EN without rewriting the
            // stored value.
            if (Enum.IsDefined(typeof(Locale), loc))
            {
                ret = (Locale)Enum.Parse(typeof(Locale), loc);
                var supported = false;
                Utils.Foreach(language_locale_map.Values, delegate (Locale l)
                {
                    if (l == ret)
                    {
                        supported = true;
                    }
                });
                if (!supported)
                {
                    ret = Locale.EN;
                }
            }
        }
        else {
            SystemLanguage sl = UnityEngine.Application.systemLanguage;
            if (language_locale_map.ContainsKey(sl))
            {
                ret = language_locale_map[sl];
            } else {
                ret = Locale.EN;
            }
            // Once saved, later calls read the stored key instead of the device language.
            PlayerPrefs.SetString("playerLocale", ret.ToString());
            PlayerPrefs.Save();
        }
        var is_support_lan = game_support_lan.Contains(ret);
        if (!is_support_lan)
        {
            ret = Locale.EN;
            PlayerPrefs.SetString("playerLocale", ret.ToString());
            PlayerPrefs.Save();
        }
        return ret;
    }
	
    ////////////////////////////////////////////////////////////////
    // Application Data 
    //
    private Locale _applicationLocale = Locale.ZS;

    /////////////////////////////////////////////
    /// Life-cycle Management
    /// 
    public override void DoInit()
    {
        LoadCacheData();
        LoadLocaleSetting();
        // Each handler added here is removed again in DoDestroy.
        App.AppPauseHandler += AppPauseDelegate;
        RegisterNetworkHandlers();

        InitErrorLog();
    
    }

    public override void DoDestroy()
    {
        App.AppPauseHandler -= AppPauseDelegate;
        // clearing data
        this._user = null;

        this.UnRegisterNetworkHandlers();
    }

    void AppPauseDelegate(bool ispause)
    {
        // Local notifications are scheduled when the app is paused and cancelled when it resumes.
        if(ispause )
        {
            LocalNotification.SetGeneralSkillPointNotification();
            LocalNotification.SetTournamentNotification();
        }
        else
        {
            LocalNotification.CancelGeneralSkillPointNotification();
            LocalNotification.CancelTournamentNotification();
        }    
    }

    public void LoadCacheData()
    {
        // With no saved value ServerIp is null, not empty, while mobileId falls back to empty so
        // GetEncryptedMobileId can still hash it.
        ServerIp = PlayerPrefs.GetString("ServerIp", null);
        mobileId = PlayerPrefs.GetString("MobileId", string.Empty);  
    }

    public void SaveCacheData()
    {
        PlayerPrefs.SetString("ServerIp", ServerIp);
        PlayerPrefs.SetString("MobileId", this.mobileId);
    }

    public void ClearCacheData()
    {
        // Removes every PlayerPrefs key, including playerLocale and the per-user trigger records,
        // not only the two cache keys.
        PlayerPrefs.DeleteAll();
    }

    ////////////////////////////////////////////////////////////////
    //   NewDay check 
    public ulong NewDayTime
    {
        // Reading the property first runs the new-day check, which may move the deadline forward.
        get { UpdateNewDay(); return newDayTime_second; }
    }

    void OnBeart()
    {
        UpdateNewDay();
    }

    void UpdateNewDay()
    {
        // Advances by one day (86,400 s) and posts OnEnterNewDay at most once per call; if the
        // deadline is several days behind, each later call or heartbeat moves it one more day.
        if (this.newDayTime_second <= CurrentServerTime && this.newDayTime_second != 0)
        {
            this.newDayTime_second += 24 * 60 * 60;
            App.EventMgr.Post(EventId.OnEnterNewDay, null);
        }
    }

    /////////////////////////////////////////////////////////////////////
    /// SeedUser DataSystem
    ///     
    public void SeedUser(User user)
    {
        this._user = user;

        // Listeners are notified after the field is set, so they read the new user.
        App.EventMgr.Post(EventId.UserUpdate, null);

    }

    void OnRqUser(object rp)
    {
        // Responses of any other type are ignored.
        var resp = rp as RpUser;
        if (resp != null)
            SeedUser(resp.user);
    }

    public void OnEvent(EventId eventId, object param)
    {
        switch (eventId)
        {
            case EventId.HeartBeat:
                OnBeart();
                break;

            default:
                break;
        }
    }

    /////////////////////////////////////////////////////////////////////
    /// Network Msg Handlers
    ///
    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener (common.ResponseId.USER, this.OnRqUser);
        App.SocketMgr.AddListener(common.ResponseId.GET_TRIGGER_FTE, OnRqTriggerFTE);
        App.EventMgr.Register (EventId.HeartBeat, this);
        App.SocketMgr.AddListener(common.ResponseId.CLIENT_REBOOT, QuitForUpdate);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener (common.ResponseId.USER, this.OnRqUser);
        App.SocketMgr.RmListener(common.ResponseId.GET_TRIGGER_FTE, this.OnRqTriggerFTE);
        App.EventMgr.Remove (EventId.HeartBeat, this);
        App.SocketMgr.RmListener(common.ResponseId.CLIENT_REBOOT, QuitForUpdate);
    }

    // ---------------------------------------------------------------------------------------------
    void InitErrorLog()
    {
        // Routes Unity log messages to HandleLog.
        UnityEngine.Application.RegisterLogCallback(HandleLog);
    }

    private void HandleLog(string logString, string stackTrace, LogType logType)
    {
        switch (logType)
        {
            case LogType.Assert:
            case LogType.Exception:
                break;
            case LogType.Error:
                break;
        }
    }

    public void SendFTELog(string log = null, LoadingLogProxy.LogType ty = LoadingLogProxy.LogType.fte_log)
    {
        // Nothing is sent unless isSendFTELog has been set to true.
        if (!this.isSendFTELog)
        {
            return;
        }

        Utils.Assert(!string.IsNullOrEmpty(log), string.Empty);
        // The log is tagged with the hashed mobileId, not the raw one.
        App.ProxyMgr.LoadingLogProxy.PostFTEBILog(GetEncryptedMobileId(), log, ty);
    }


    public bool CheckTriggerFTERecord(string fte)
    {
        return mTriggerFTERecord.Contains(fte);
    }

	public void SaveTriggerFTE(string fte)
	{
		// Steps are appended without a duplicate check; the whole list is rewritten to PlayerPrefs
		// joined with '|', and the step is also sent to the server.
		mTriggerFTERecord.Add(fte);

		string record = string.Join("|", mTriggerFTERecord.ToArray());
		this.SetTriggerFTERecord(record);

		RqTriggerFteLog rp = RequestVO.Create<RqTriggerFteLog>();
		rp.step = fte;
		App.SocketMgr.SendProto(common.RequestId.H_SET_TRIGGER_FTE, rp.rqData.seqNum, rp);
	}

    public void InitTriggerFTERecord()
    {
        if (this.mIsInit)
        {
            return;
        }
        // Set before any work, so later calls return at once even if the server query below is
        // still pending.
        this.mIsInit = true;
        // Needs user to be set, since the key includes user.id; with no local record, the server
        // is queried and OnRqTriggerFTE fills the list.
        if (PlayerPrefs.HasKey(TriggerFTERecordKey + user.id))
        {
            string record = PlayerPrefs.GetString(TriggerFTERecordKey + user.id);
            if (string.IsNullOrEmpty(record))
            {
                this.mTriggerFTERecord = new List<string>();
            }
            else
            {
                String[] ss = record.Split('|');
                // Splits on '|', the same separator that SaveTriggerFTE and OnRqTriggerFTE join
                // with.
                this.mTriggerFTERecord = new List<string>(ss);
            }
        }
        else
        {
            //query
            RqData rd = RequestVO.CreateEmpty();
            App.SocketMgr.SendProto(common.RequestId.H_GET_TRIGGER_FTE, rd.seqNum, rd);
        }
    }

	private void SetTriggerFTERecord(string content)
	{
		PlayerPrefs.SetString(TriggerFTERecordKey + user.id, content);
	}

    private void OnRqTriggerFTE(object rp)
    {
		var resp = rp as RpTriggerFteLog;
		if (resp != null)
		{
            if (resp.steps == null || resp.steps.Count == 0)
            {
                // An empty string is stored so that the next InitTriggerFTERecord finds the key
                // and reads it as an empty list.
                this.SetTriggerFTERecord(string.Empty);
                this.mTriggerFTERecord = new List<string>();
            }
            else
            {
                var record = string.Join("|", resp.steps.ToArray());
                this.SetTriggerFTERecord(record);
                // The response's own list becomes the in-memory record.
                this.mTriggerFTERecord = resp.steps;
            }
		}
    }


    /// <summary>
    /// Recursively deletes every subdirectory of persistentDataPath except key_value_db; files
    /// directly in that folder are left in place.
    /// </summary>
    public static void ClearAllCache()
    {
        var documentPath = Application.persistentDataPath;
        var kvpath = Path.Combine(documentPath, "key_value_db");
        var dir = new DirectoryInfo(documentPath);
        var dirs = dir.GetDirectories();

        foreach (var d in dirs)
        {
            if (!d.FullName.Equals(kvpath) && d.Exists)
            {
                Directory.Delete(d.FullName, true);
            }
        }

    }

    void QuitForUpdate(object param)
    {
        var rp = param as proto_structs.RpReboot;
        // Only a reboot flag of true opens the confirmation, and App.Restart runs inside its
        // callback.
        if (rp != null && rp.reboot)
        {
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.restart_game"), () =>
            {
                App.Restart();
            });
        }
    }

    private SystemLanguage OriginLanguage
    {
        get
        {
            return UnityEngine.Application.systemLanguage;
        }
    }

	/// <summary>
	/// hidden function
	/// </summary>
	private Dictionary<int, bool> hiddenFuctionDic = new Dictionary<int, bool>();

	/// <summary>
	/// Replaces the whole hidden set; null or empty input leaves nothing hidden, and repeated IDs
	/// collapse into one key.
	/// </summary>
	public void UpdateHideFunctions(int[] hiddens){

		hiddenFuctionDic.Clear ();

		if (hiddens == null || hiddens.Length <= 0) {
			return;
		}

		for (int i = 0; i < hiddens.Length; i++) {
			hiddenFuctionDic [hiddens [i]] = true;
		}

	}


	public bool IsFunctionHidden(int functionID){
		// Only the presence of a key counts; the stored bool is never read.
		return hiddenFuctionDic.ContainsKey (functionID);
	}
}
