/*
 * Holds the game client's shared managers in static fields and runs its lifecycle. Init sets up
 * logging, the persistent Main object and the managers that need no downloaded files. FileDepInit
 * later adds ResMgr, the remaining proxies, the scenes and the game modules. DoCleanUp tears
 * session state down so that DoPrepare and DoAfterDownLoad can rebuild it on the surviving
 * managers. Unity callbacks reach App through the Main component, and Update hands each frame to
 * the global status machine. Every log message passes through one DumpPipe, while AppEnv keeps
 * flags that the whole process reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

using GDSKit;

public static class App
{
	/// <summary>
	/// Built again on each read through AppEnv.ServerHost, so a GAME_SERVER environment variable
	/// replaces the default host while the port and path stay fixed.
	/// </summary>
	private static string LOG_URL_WELTEVEL { get { return "http://" + AppEnv.ServerHost("login.game.example") + ":1901/log"; } }
	/// <summary>
	/// Serves both as the PlayerPrefs key that marks the first-launch report as sent and as the
	/// LogType value inside that report.
	/// </summary>
	private const string FIRST_LAUNCH_FLAG = "first_launch";

	private static GameObjectMgr _gameObjectMgr = null;
	private static FileMirror _fileMirror = null;
	/// <summary>
	/// Never cleared, DoCleanUp included, so DoAfterDownLoad creates and starts a preloader at most
	/// once per process.
	/// </summary>
	public static Preloader preloader = null;

    private static ResMgr _resMgr = null;
    private static FileMgr _fileMgr = null;
    private static TaskMgr _taskMgr = null;
    private static UIAnimMgr _uiAnimMgr = null;
    private static GUIMgr _guiMgr = null;
    private static SceneMgr _sceneMgr = null;
    private static EventKit.EventMgr _eventMgr = null;
    private static UpdateMgr _updateMgr = null;
    private static DownloadMgr _downloadMgr = null;
    private static GDSMgr _gdsMgr = null;
    private static InputMgr _inputMgr = null;
    private static SoundMgr _soundMgr = null;
    private static StatisticsMgr _statisticsMgr = null;

    private static UnityEngine.GameObject _mainGo = null;
    private static Game _game = null;
    private static ProxyMgr _proxyMgr = null;
    private static SocketMgr _socketMgr = null;
    private static GameSettingMgr _gameSettingMgr = null;
    private static GameData _gameData = null;

    private static GameObjectPool _goPool = null;
    private static IGameFormula _formula = null;

    ///// app events /////
    public delegate void AppInitDelegate();
    public delegate void AppPauseDelegate(bool ispause);
    public delegate void GUIDelegate();

    public static event AppInitDelegate AppInitHandler;
    /// <summary>
    /// Raised from OnApplicationPause with Unity's pause flag, and checked for null there because
    /// nothing has to subscribe.
    /// </summary>
    public static event AppPauseDelegate AppPauseHandler;
    public static event GUIDelegate GUIHandler;

    public static GameObjectMgr GameObjectMgr { get { return _gameObjectMgr; } }
		public static FileMirror FileMirror {
				get {
						return _fileMirror;
				}
				set {
						_fileMirror = value;
				}
		}
    /// <summary>
    /// Assigned in FileDepInit rather than Init, so it is null until that call. CreateCloudMask and
    /// DoCleanUp both use it.
    /// </summary>
    public static ResMgr ResMgr
    {
        get
        {
            return _resMgr;
        }
        set
        {
            _resMgr = value;
        }
    }
		public static FileMgr FileMgr { 
				get {
						return _fileMgr;
				}
		}
    public static TaskMgr TaskMgr { get { return _taskMgr; } }
    public static UIAnimMgr UIAnimMgr { get { return _uiAnimMgr; } }

    /// <summary>
    /// Init never creates it, so it has to be assigned through this setter before any confirm or
    /// dialog helper runs. DoCleanUp sets it back to null, which is why OnAndroidEscape checks for
    /// null.
    /// </summary>
    public static GUIMgr GUIMgr
    {
        get
        {
            return _guiMgr;
        }
        set
        {
            _guiMgr = value;
        }
    }

    public static SceneMgr SceneMgr { get { return _sceneMgr; } }

    /// <summary>
    /// DoCleanUp replaces this with a new instance, so listeners registered on the old instance are
    /// not carried into the next session.
    /// </summary>
    public static EventKit.EventMgr EventMgr
    {
        get
        {
            return _eventMgr;
        }
        set
        {
            _eventMgr = value;
        }
    }

    public static UpdateMgr UpdateMgr { get { return _updateMgr; } }
    public static DownloadMgr DownloadMgr { get { return _downloadMgr; } }
    public static GDSMgr GDSMgr { get { return _gdsMgr; } }
    public static InputMgr InputMgr { get { return _inputMgr; } }
    public static SoundMgr SoundMgr { get { return _soundMgr; } }
    public static StatisticsMgr StatisticsMgr { get { return _statisticsMgr; } }

    public static UnityEngine.GameObject MainGo { get { return _mainGo; } }
    public static Game Game { get { return _game; } }
    public static ProxyMgr ProxyMgr { get { return _proxyMgr; } }
    public static SocketMgr SocketMgr { get { return _socketMgr; } }
    public static GameSettingMgr GameSettingMgr { get { return _gameSettingMgr; } }
    public static GameData GameData { get { return _gameData; } }

    public static GameObjectPool GameObjectPool { get { return _goPool; } }
    public static IGameFormula GameFormula { get { return _formula; } }

    /// <summary>
    /// _globalCloudMask holds the live mask instance. mNeedCloudMask records whether a mask is
    /// still wanted, so a load that finishes after DestroyCloudMask can discard itself.
    /// </summary>
    private static GlobalCloudMask _globalCloudMask = null;
    private static bool mNeedCloudMask = false;
    /// <summary>
    /// Marks the mask as wanted before the early return, so a call made while a mask already exists
    /// leaves it in place and loads nothing new.
    /// </summary>
    public static void CreateCloudMask()
    {
        mNeedCloudMask = true;
        if (_globalCloudMask != null) {
            return;
        }
        // The asset is loaded on behalf of _game. On success it is instantiated under Main and
        // given a GlobalCloudMaskMediator.
        _resMgr.LoadAsync<UnityEngine.GameObject>(_game, "LoadingMask",
        (obj) =>
        {
            // DestroyCloudMask ran before the load completed, so the loaded asset is released
            // instead of instantiated.
            if (!mNeedCloudMask) {
                ResMgr.Unload("LoadingMask", typeof(UnityEngine.GameObject));
                return;
            }
            ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.CreateCloud, string.Empty);
            UnityEngine.GameObject go = UnityEngine.Object.Instantiate(obj) as UnityEngine.GameObject;
            _globalCloudMask = go.GetComponent<GlobalCloudMask>();
            // Main is kept by DontDestroyOnLoad, so parenting the mask to it keeps the mask alive
            // across scene loads.
            go.transform.parent = _mainGo.transform;
            _game.AttachMediator<GlobalCloudMaskMediator>(_globalCloudMask.gameObject, null);
        },
        (error) =>
        {
            UnityEngine.Debug.LogError(error);
        });
    }
    /// <summary>
    /// Clears the wanted flag even when no mask exists yet, which makes a pending load discard
    /// itself. The unload, the mediator removal and the reset happen only for a live mask.
    /// </summary>
    private static void DestroyCloudMask()
    {
        mNeedCloudMask = false;
        if (_globalCloudMask != null) {
            ResMgr.Unload("LoadingMask", typeof(UnityEngine.GameObject));
            _game.RemoveMediatorAndDestroy(_globalCloudMask.gameObject);
            _globalCloudMask = null;
        }
    }

    /// <summary>
    /// Must run once before the rest of App is used. Log dumping is wired first so later failures
    /// get recorded, and work that needs downloaded files waits for FileDepInit.
    /// </summary>
    public static void Init()
    {
        AppEnv.IsDebug = UnityEngine.Debug.isDebugBuild;
        // AppEnv.IsInMainThread compares against this thread and reports true for every caller
        // until it is set.
        AppEnv.mainThread = Thread.CurrentThread;

        InitDumpers();
        UnityEngine.Application.logMessageReceived += HandleAppLog;
        // Subscribing to the threaded event as well means HandleAppLog can run off the main
        // thread.
        UnityEngine.Application.logMessageReceivedThreaded += HandleAppLog;

        WELTEVELPlatformDelegate.Rampup();

        // With vSync off, targetFrameRate takes effect and caps the game at 30 frames per second.
        UnityEngine.QualitySettings.vSyncCount = 0;
        UnityEngine.Application.targetFrameRate = 30;
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

        // Main forwards Unity callbacks to App. DontDestroyOnLoad keeps it, and every manager
        // parented under it, alive across scene changes.
        _mainGo = GameObjectMgr.FindOrCreate<Main>().gameObject;
        _mainGo.name = "Main";
        UnityEngine.Object.DontDestroyOnLoad(_mainGo);

        _game = GameObjectMgr.CreateComponent<Game>("Game", _mainGo.transform);
        _proxyMgr = GameObjectMgr.CreateComponent<ProxyMgr>("ProxyMgr", _mainGo.transform);
        // Only proxies that need no downloaded files are created here; CreateProxys in FileDepInit
        // creates the rest.
        _proxyMgr.CreateFileNotDepProxys();
        _proxyMgr.LoadingLogProxy.ResetLoginKey();
        
		IOSGAEAHelper.WELTEVEL_SDK.AppStart ("tongbutui");

        LocalNotification.CancelGeneralSkillPointNotification();
        LocalNotification.CancelTournamentNotification();
        
        // Allows both landscape orientations and forbids both portrait ones, then lets the device
        // rotate within that set.
        UnityEngine.Screen.autorotateToLandscapeLeft = true;
        UnityEngine.Screen.autorotateToLandscapeRight = true;
        UnityEngine.Screen.autorotateToPortrait = false;
        UnityEngine.Screen.autorotateToPortraitUpsideDown = false;
        UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.AutoRotation;

        _sceneMgr = GameObjectMgr.CreateComponent<SceneMgr>("SceneMgr", _mainGo.transform);
        _updateMgr = GameObjectMgr.CreateComponent<UpdateMgr>("UpdateMgr", _mainGo.transform);
        _taskMgr = GameObjectMgr.CreateComponent<TaskMgr>("TaskMgr", _mainGo.transform);

        // These managers are plain objects, not components, so they receive no Unity callbacks and
        // sit outside Main's hierarchy.
        _uiAnimMgr = new UIAnimMgr();
        _downloadMgr = new DownloadMgr();
        _gdsMgr = new GDSMgr();
        _inputMgr = new InputMgr();
        
        _soundMgr = GameObjectMgr.CreateComponent<SoundMgr>("SoundMgr", _mainGo.transform);
        _statisticsMgr = GameObjectMgr.CreateComponent<StatisticsMgr>("StatisticsMgr", _mainGo.transform);
        _statisticsMgr.InitAllStatistics();
        
        _socketMgr = GameObjectMgr.CreateComponent<SocketMgr>("SocketMgr", _mainGo.transform);
        _socketMgr.Init();

        _mapTileLoader = GameObjectMgr.CreateComponent<MapTileLoader>("MapTileLoader", _mainGo.transform);
        
        // The root is deactivated, so any pooled object parked under it stays inactive and hidden.
        UnityEngine.GameObject goPoolRoot = GameObjectMgr.CreateGo("GoPoolRoot", _mainGo.transform);
        goPoolRoot.SetActive(false);
        _goPool = new GameObjectPool(goPoolRoot);
        
        // The report is sent on the first launch and skipped afterwards, unless PlayerPrefs are
        // wiped as DeleteAllLogFiles does.
        if (!UnityEngine.PlayerPrefs.HasKey(FIRST_LAUNCH_FLAG)) {
            PostFirstLaunchBILog();
        }
        
				_fileMgr = new FileMgr();
        
        _gameSettingMgr = new GameSettingMgr();
        // Loads the stored settings now, so any code that runs after Init sees the player's
        // choices.
        _gameSettingMgr.LoadFromPref();
        _gameData = new GameData();
        
        _formula = new HardcodeGameFormula();

    }
    
    /// <summary>
    /// Second startup stage: it creates ResMgr and the remaining proxies, maps each scene id to its
    /// scene type, creates the game modules and finally posts the AppFileDepInit login step.
    /// </summary>
    public static void FileDepInit()
    {
        ResMgr = GameObjectMgr.CreateComponent<ResMgr>("ResMgr", MainGo.transform);
        
        ProxyMgr.CreateProxys();
        ProxyMgr.InitNonGDSDependentProxys();

        SceneMgr.RegisterScene(SceneId.scn_city, typeof(SceneCity));
        SceneMgr.RegisterScene(SceneId.scn_map, typeof(SceneMap));
        SceneMgr.RegisterScene(SceneId.scn_mapeditor, typeof(SceneMapEditor));
        SceneMgr.RegisterScene(SceneId.scn_pvp_city, typeof(ScenePvP_CITY));
        SceneMgr.RegisterScene(SceneId.scn_pve_wild, typeof(ScenePvE));
        SceneMgr.RegisterScene(SceneId.scn_pvp_wild, typeof(ScenePvP_Wild));
        SceneMgr.RegisterScene(SceneId.scn_choose_camp, typeof(SceneChooseCamp));
        SceneMgr.RegisterScene(SceneId.scn_outer_city, typeof(SceneOuterCity));

        Game.CreateModule<EventCheckModule>("EventTypeChecker");
        Game.CreateModule<LoadingModule>("Loading");
        Game.CreateModule<SocketWatchModule>("SocketWatchModule");
        Game.CreateModule<BattleSpectatorModule>("BattleSpectatorModule");
        Game.CreateModule<MiscModule>("MiscModule");

        ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.AppFileDepInit, string.Empty);
    }
    
    /// <summary>
    /// Queues a form upload to LOG_URL_WELTEVEL on TaskMgr, which Init has created by this point.
    /// The flag is written and saved straight after queuing, so it is set whether or not the upload
    /// succeeds.
    /// </summary>
    private static void PostFirstLaunchBILog()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("LogType", FIRST_LAUNCH_FLAG);
        dict.Add("Platform", "ANDROID");
        dict.Add("DeviceInfo", AndroidBridge.GetDeviceInfo());
        dict.Add("Channel", "GOOGLEPLAY");
        HttpWebUploadFormTask task = new HttpWebUploadFormTask(LOG_URL_WELTEVEL, dict);
        _taskMgr.Exec(task.Exec());
        UnityEngine.PlayerPrefs.SetString(FIRST_LAUNCH_FLAG, "true");
        UnityEngine.PlayerPrefs.Save();
    }
    

    /// <summary>
    /// Uses the localized session-expired text. Confirming the dialog calls Restart.
    /// </summary>
    public static void ShowRestartConfirm()
    {
        ShowConfirm(() => { Restart(); }, DI18n.T ("popup.session_expired"));
    }
    public static void ShowRestartConfirm(string msg)
    {
        ShowConfirm(() => { Restart(); }, msg);
    }
    /// <summary>
    /// Every confirm helper ends in this single GUIMgr call, so GUIMgr must be assigned before any
    /// of them is used.
    /// </summary>
    public static void ShowConfirm(Action hdl, string str)
    {
        GUIMgr.OpenStreamConfirm(str, () => { hdl(); });
    }
    public static void ShowQuitConfirm(string msg)
    {
        ShowConfirm(() => { UnityEngine.Application.Quit(); }, msg);
    }
    
    /// <summary>
    /// Only switches the global status machine to Restart; this method performs no cleanup itself.
    /// </summary>
    public static void Restart()
    {
        GStatusMgr.Instant.EnterStatus(GStatusId.Restart);
	}

    /// <summary>
    /// Stops tweens, the cloud mask, UI animations, updates, tasks and modules first. It then
    /// removes GUI mediators and the GUI object, resets scenes, destroys proxies, closes the
    /// socket, stops sound, and clears the pool, events and loaded resources. It ends with a
    /// garbage collection. Main, Game and the managers created in Init survive, so DoPrepare can
    /// reuse them.
    /// </summary>
    public static void DoCleanUp()
    {
	    	IOSGAEAHelper.WELTEVEL_SDK.Logout(ProxyMgr.ApplicationProxy.mobileId);
        
        Go.killAllTweens();
        
        DestroyCloudMask();
        _uiAnimMgr.DoCleanUp();
        UpdateMgr.ClearAll();
        
        TaskMgr.ClearAllTasks();
        Game.ClearModules();
        
        GUIMgr.RmAllMediators();
        // The GUI object is captured before _guiMgr is nulled, then unparented from Main and
        // destroyed at once. A new GUIMgr must be assigned before the GUI is used again.
        UnityEngine.GameObject guiMgrGo = GUIMgr.gameObject;
        _guiMgr = null;
        guiMgrGo.transform.parent = null;
        NGUITools.DestroyImmediate(guiMgrGo);

        SceneMgr.OnRestart();

        ProxyMgr.DestroyProxys();
				
        SocketMgr.Close();
        SoundMgr.StopAllBgmAndRandomList();
				
        GameObjectPool.ClearAll();
				
				_eventMgr = new EventKit.EventMgr();
				
        ResMgr.UnloadAll();

        _eventMgr.ClearAll();

        AppEnv.Reset();
				
        GC.Collect();
    }
    
    /// <summary>
    /// Rebuilds on the surviving managers what DoCleanUp destroyed. It reopens the socket,
    /// recreates all proxies, resets the login key, requests the cloud mask and recreates the same
    /// modules as FileDepInit. Scene registration is not repeated here.
    /// </summary>
    public static void DoPrepare()
    {
        SocketMgr.Init();
        ProxyMgr.CreateProxys();
        ProxyMgr.CreateFileNotDepProxys();
        ProxyMgr.LoadingLogProxy.ResetLoginKey();
        CreateCloudMask();
        ProxyMgr.InitNonGDSDependentProxys();

        Game.CreateModule<EventCheckModule>("EventTypeChecker");
        Game.CreateModule<LoadingModule>("Loading");
        Game.CreateModule<SocketWatchModule>("SocketWatchModule");
        Game.CreateModule<BattleSpectatorModule>("BattleSpectatorModule");
        Game.CreateModule<MiscModule>("MiscModule");
    }
    
    /// <summary>
    /// Requests the cloud mask and starts the preloader only on the first call. DepositMapGoTask
    /// runs wrapped in a DelayTask with 0.5f.
    /// </summary>
    public static void DoAfterDownLoad()
    {
        CreateCloudMask();
        if (preloader == null) {
        		preloader = new Preloader();
        		TaskMgr.Exec(preloader.Preload());
        }

        DepositMapGoTask task = new DepositMapGoTask();
        TaskMgr.Exec(new DelayTask(task.Exec(), 0.5f));
    }
    
		/// <summary>
		/// All per-frame work is handed to the global status machine.
		/// </summary>
		public static void Update()
		{
			GStatusMgr.Instant.Update();
		}
		
		public static void LateUpdate()
		{
		}
		
		public static void OnApplicationPause(bool ispause)
		{
			if (AppPauseHandler != null)
			{
				AppPauseHandler(ispause);
			}
		}

    /// <summary>
    /// Coroutine that checks once per frame until platform data exists, then copies the id and sign
    /// token into ApplicationProxy with a fixed channel, records the login and posts
    /// OnSdkLoginSuccess. It has no timeout, so it keeps waiting for as long as platform data stays
    /// null.
    /// </summary>
    public static IEnumerator AndroidLoginCor()
    {
        while (WELTEVELPlatformDelegate.platformData == null)
        {
            yield return null;
        }
        
        _proxyMgr.ApplicationProxy.mobileId = WELTEVELPlatformDelegate.platformData.weltevelId;
        _proxyMgr.ApplicationProxy.channel = "Google";
		_proxyMgr.ApplicationProxy.androidUserToken = WELTEVELPlatformDelegate.platformData.sign;

		WELTEVELDataDelegate.RecordPlatformLogin (_proxyMgr.ApplicationProxy.mobileId, _proxyMgr.ApplicationProxy.channel);

        
        EventMgr.Post(EventId.OnSdkLoginSuccess);
        yield break;
    }

    /// <summary>
    /// Outside both FTE modes and with a GUIMgr present, the back key closes the top dialog if that
    /// dialog's info allows it. In every other case, including when no dialog is open, a native
    /// exit prompt appears with text chosen by locale.
    /// </summary>
    public static void OnAndroidEscape()
    {
		if (!AppEnv.IsFTE && !AppEnv.IsTriggerFTE && null != GUIMgr)
		{
			var dlgItem = GUIMgr.GetCurrentDialog();
			if (dlgItem != null)
			{
				var dlgInfo = GUIMgr.QueryDialogInfo(dlgItem.dialogId);
				if (dlgInfo.closeOnAndroidEscape)
				{
					GUIMgr.CloseDialog(dlgItem.dialogId);
					return;
				}
			}
		}

		string tip = ProxyMgr.ApplicationProxy.IsChineseLocale ? "您确定要退出游戏吗？":"Are you sure you want to leave the game?";
		WELTEVELPlatformDelegate.NativeAlertChoice(new WELTEVELPlatformDelegate.NativeAlertDlgParam(string.Empty, tip, "ExitGame")
		{
			confirmCallback = () => UnityEngine.Application.Quit(),
			cancelCallback = () => { }
		});
    }
    
    private static MapTileLoader _mapTileLoader = null;
    public static MapTileLoader MapTileLoader
    {
        get
        {
            return _mapTileLoader;
        }
    }

    /// <summary>
    /// Schedules local notifications before teardown and closes the dump pipes last, so log output
    /// produced during cleanup is still captured.
    /// </summary>
    public static void OnApplicationQuit()
    {
        LocalNotification.SetGeneralSkillPointNotification();
        LocalNotification.SetTournamentNotification();

        DoCleanUp();
        CloseDumpers();
    }

    public static void OnGUI()
    {
        if (GUIHandler != null)
        {
            GUIHandler();
        }
    }

#region dump logs
    public static DumpPipe DumpPipe { get { return dumpPipe; } }
    
    private static DumpPipe dumpPipe = new DumpPipe();
    /// <summary>
    /// These four properties are the pipe keys set by InitDumpers: the two local ones are file
    /// paths, and the remote and screen ones are fixed names.
    /// </summary>
    private static string LocalLogDumper { get; set; }
    private static string LocalErrorDumper { get; set; }
    private static string RemoteErrorDumper { get; set; }
    private static string ScreenDumper { get; set; }
    
    /// <summary>
    /// Assert messages go only to the local log. Error and Exception messages go to the local log,
    /// the error file and the screen when DoDumpLogFile is set, and always to the remote pipe. Any
    /// other type goes only to the local log, without prolog or stack trace.
    /// </summary>
    public static void HandleAppLog(string logString, string stackTrace, UnityEngine.LogType type)
    {
        logString = WrapLog(logString);
        stackTrace = WrapLog(stackTrace);

        if (type == UnityEngine.LogType.Assert)
        {
            string prolog = "\nLOG ASSERT ######################################\n";
            string message = prolog + logString + stackTrace;
            
            if (AppEnv.DoDumpLogFile)
                dumpPipe.Dump(message, LocalLogDumper);
        }
        else if (type == UnityEngine.LogType.Error)
        {
            string prolog = "\nLOG ERROR ######################################\n";
            string message = prolog + logString + stackTrace;

            if (AppEnv.DoDumpLogFile)
                dumpPipe.DumpBatch(message, LocalLogDumper, LocalErrorDumper, ScreenDumper);

            dumpPipe.Dump(message, RemoteErrorDumper);
        }
        else if (type == UnityEngine.LogType.Exception)
        {
            string prolog = "\nLOG EXCEPTION ######################################\n";
            string message = prolog + logString + stackTrace;

            if (AppEnv.DoDumpLogFile)
                dumpPipe.DumpBatch(message, LocalLogDumper, LocalErrorDumper, ScreenDumper);
            
            dumpPipe.Dump(message, RemoteErrorDumper);
        }
        else
        {
            if (AppEnv.DoDumpLogFile)
                dumpPipe.Dump(logString, LocalLogDumper);
        }
    }
    
    /// <summary>
    /// Adds a newline at either end only where one is missing: "abc" becomes "\nabc\n" and
    /// "\nabc\n" stays the same. This keeps prolog, message and stack trace on separate lines once
    /// joined.
    /// </summary>
    private static string WrapLog(string s)
    {
        if (!s.StartsWith ("\n"))
        {
            s = "\n" + s;
        }
        if (!s.EndsWith ("\n"))
            s += "\n";
        return s;
    }
        
    /// <summary>
    /// Both file names carry the current Unix seconds, such as main_dump_&lt;seconds&gt;.txt, so
    /// each launch writes new files under persistentDataPath/dumped_logs. The folder is created
    /// before the file pipes are connected.
    /// </summary>
    private static void InitDumpers()
    {
        string docpath = UnityEngine.Application.persistentDataPath;
        const string DEFAULT_ROOT_DIR = "dumped_logs";
        ulong nowsec = Utils.UnixTime;
        string file = "main_dump_" + nowsec + ".txt";
        string file2 = "error_" + nowsec + ".txt";
        LocalLogDumper = Path.Combine(docpath, Path.Combine(DEFAULT_ROOT_DIR, file));
        LocalErrorDumper = Path.Combine(docpath, Path.Combine(DEFAULT_ROOT_DIR, file2));
        RemoteErrorDumper = "remote_dumper";
        ScreenDumper = "screen_dumper";

        // create folder
        string logsdir = Path.Combine(docpath, DEFAULT_ROOT_DIR);
        if (!System.IO.Directory.Exists(logsdir))
            System.IO.Directory.CreateDirectory(logsdir);
        

        // connect dump pipes
        dumpPipe.ConnectToPipe(DumpPipe.PipeType.FILE_SYSTEM, LocalLogDumper);
        dumpPipe.ConnectToPipe(DumpPipe.PipeType.FILE_SYSTEM, LocalErrorDumper);
        dumpPipe.ConnectToPipe(DumpPipe.PipeType.REMOTE, RemoteErrorDumper);
        dumpPipe.ConnectToPipe(DumpPipe.PipeType.SCREEN, ScreenDumper);
    }
    
    /// <summary>
    /// Closes the same four keys that InitDumpers connected.
    /// </summary>
    private static void CloseDumpers()
    {
        dumpPipe.ClosePipe(LocalLogDumper);
        dumpPipe.ClosePipe(LocalErrorDumper);
        dumpPipe.ClosePipe(RemoteErrorDumper);
        dumpPipe.ClosePipe(ScreenDumper);
    }
#endregion

    /// <summary>
    /// Needs FileMgr from Init. It empties the dumped_logs folder and deletes every PlayerPrefs
    /// key, the first-launch flag included.
    /// </summary>
    public static void DeleteAllLogFiles()
    {
        Utils.AssertNotNull(_fileMgr);
        string docpath = UnityEngine.Application.persistentDataPath;
        const string DEFAULT_ROOT_DIR = "dumped_logs";
        string logsdir = Path.Combine(docpath, DEFAULT_ROOT_DIR);
        if (System.IO.Directory.Exists(logsdir))
            _fileMgr.ClearDirectory(logsdir);
        
        UnityEngine.PlayerPrefs.DeleteAll();
    }
}

#region Global_Var_Like_Stuff

/// <summary>
/// Process-wide flags and helpers that any code may read or set; Reset restores only
/// SceneGestureEnabled.
/// </summary>
public class AppEnv
{
    public static Thread mainThread;
    public static bool IsInMainThread
    {
        get
        {
            if (mainThread == null)
                return true;

            Thread curThread = Thread.CurrentThread;
            return object.ReferenceEquals(curThread, mainThread);
        }
    }

    public static bool IsDebug = false;
    public static bool DoDumpLogFile = false;
    public static bool BattleVerbose = false;
    public static bool MarchTimeVerbose = false;
    public static bool LoginBot = false;
    public static bool IsFTE = false;
    public static bool IsTriggerFTE = false;
    public static bool IsFTEFakeFode = false;
    public static bool ChoosingRealm = false;
    public static bool Reconnecting = false;
	public static bool IsPublication = false;

    /// <summary>
    /// Always false, so every check on it takes the non-bundle path.
    /// </summary>
    public static bool UseAssetBundle { 
		get { 
			return false; 
		} 
	}

	/// <summary>
	/// The game server's host: the environment variable GAME_SERVER where it is set, else host.
	/// </summary>
	public static string ServerHost(string host) {
		string setting = System.Environment.GetEnvironmentVariable("GAME_SERVER");
		return string.IsNullOrEmpty(setting) ? host : setting;
	}

	public static string GetAppVersion() {
		return AndroidBridge.GetAndroidVersionName ();
	}

	private static bool _sceneGestureEnabled = true; 
	public static bool SceneGestureEnabled {
		get {
			return _sceneGestureEnabled;
		}
		set {
			_sceneGestureEnabled = value;
		}
	}

	public static bool SuppressHUD = false;
	
	public static Dictionary<uint, string> realmNameDict = new Dictionary<uint, string>();

	public static void Reset () {
		SceneGestureEnabled = true;
	}

	/// <summary>
	/// Returns true only for the exact, case-sensitive names workshop and metalsmith; null or empty
	/// input gives false.
	/// </summary>
	public static bool BuildingFunctionNotAviYet(string buildingName)
	{
		if (string.IsNullOrEmpty(buildingName))
			return false;
		
		if(buildingName.Equals("workshop") ||
		   buildingName.Equals("metalsmith"))
			return true;

		return false;
	}
}
#endregion
