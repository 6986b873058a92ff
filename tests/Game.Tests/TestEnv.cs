using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

// The engine stand-in and App keep static state: the tests of this assembly run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One data folder for the whole test run (GAME_DATA_DIR: a temp folder holding a copy of data/, and
/// persistent/ for what the game writes), set before anything reads Application paths; the frame
/// loop; and App.Init run once for the tests that need the managers.
/// </summary>
static class TestEnv
{
	public static string BaseDir;
	public static string RepoDir;

	[ModuleInitializer]
	internal static void Init()
	{
		RepoDir = Path.GetFullPath(Path.Combine(ThisDir(), "..", ".."));
		BaseDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		RemoveStaleDirs();
		CopyDir(Path.Combine(RepoDir, "data"), Path.Combine(BaseDir, "data"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", BaseDir);
		// The hosts the code names (connect server, log server) are this machine in tests.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
			Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1");
	}

	// Removes the folders of earlier runs whose process is gone, and an old one under this id
	// (PlayerPrefs writes its file at exit, so a run can't remove its own).
	static void RemoveStaleDirs()
	{
		foreach (string dir in Directory.GetDirectories(Path.GetTempPath(), "game-tests-*"))
		{
			int pid;
			if (!int.TryParse(Path.GetFileName(dir).Substring("game-tests-".Length), out pid))
				continue;
			if (pid != Environment.ProcessId && Running(pid))
				continue;
			try { Directory.Delete(dir, true); }
			catch (IOException) { }
		}
	}

	static bool Running(int pid)
	{
		try { using (System.Diagnostics.Process.GetProcessById(pid)) return true; }
		catch (ArgumentException) { return false; }
	}

	static string ThisDir([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

	static void CopyDir(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
	}

	/// <summary>Every table of data/gds into its GDSKit class, as GDSMgr.InitGDSData does without the SQLite hand-over.</summary>
	public static void LoadGdsTables()
	{
		foreach (string file in Directory.GetFiles(Path.Combine(BaseDir, "data", "gds"), "*.csv"))
		{
			Type t = typeof(GDSKit.vip).Assembly.GetType("GDSKit." + Path.GetFileNameWithoutExtension(file));
			if (t == null)
				continue;
			var rows = CSVParser.Parse(File.ReadAllText(file), CSVParser.OrientationMode.MirroringHorizontal).data;
			t.GetMethod("Initialize", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { rows });
		}
	}

	/// <summary>
	/// Connects the game's socket to a listener on this machine whose one session is the lord's, served by
	/// Serve; returns once the game is connected and its session available.
	/// </summary>
	public static GameServerStandIn.Session Link(GameServerStandIn.Player lord, GameServerStandIn.GameState state, GameServerStandIn.Handlers handlers,
		Action<common.RequestId, GameServerStandIn.Reply> seen, out System.Net.Sockets.TcpListener listener)
	{
		var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		l.Start();
		listener = l;
		GameServerStandIn.Session session = null;
		var accepted = new System.Threading.ManualResetEventSlim();
		new System.Threading.Thread(() =>
		{
			System.Net.Sockets.TcpClient client;
			try { client = l.AcceptTcpClient(); }
			catch (Exception) { return; }
			session = new GameServerStandIn.Session(client) { Account = lord.Account, Player = lord };
			accepted.Set();
			Serve(session, state, handlers, seen);
		}) { IsBackground = true }.Start();
		var connected = new EventLog(App.EventMgr, EventId.ConnectSuccess);
		App.SocketMgr.Connect("127.0.0.1", ((System.Net.IPEndPoint)l.LocalEndpoint).Port);
		Xunit.Assert.True(FramesUntil(() => connected.Has(EventId.ConnectSuccess), 500, 5), "the game did not connect");
		connected.Stop();
		Xunit.Assert.True(accepted.Wait(5000));
		App.SocketMgr.SessionAvailable = true;
		return session;
	}

	/// <summary>
	/// The server end of the game's socket in a test, answering as GameSocketServer does: each request handled
	/// under the state's lock, a refusal sent as an ERROR. seen, if given, hears each request first.
	/// </summary>
	public static void Serve(GameServerStandIn.Session session, GameServerStandIn.GameState state, GameServerStandIn.Handlers handlers,
		Action<common.RequestId, GameServerStandIn.Reply> seen = null)
	{
		var buf = new byte[1 << 16];
		int len = 0, n;
		try
		{
			while ((n = session.Stream.Read(buf, len, buf.Length - len)) > 0)
			{
				len += n;
				while (true)
				{
					int used = 0;
					NetKit.SocketData sd = NetKit.BytesWrapper.Unwrap(buf, ref used, len);
					if (used == 0) break;
					len -= used;
					Array.Copy(buf, used, buf, 0, len);
					if (sd == null) continue;
					var reply = new GameServerStandIn.Reply(session, GameServerStandIn.Protocol.SeqNum(sd.data));
					if (seen != null) seen((common.RequestId)sd.handleId, reply);
					lock (state.Lock)
					{
						try { handlers.Handle(reply, (common.RequestId)sd.handleId, sd.data); }
						catch (GameServerStandIn.RuleException e) { reply.Fail(e.Message, e.ErrorId); }
						if (!reply.Finished) reply.Done();
					}
				}
			}
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Closes the game's socket and forgets the requests still waiting on it: one left waiting would time
	/// out in a later test, and its error would be taken for that test's answer.
	/// </summary>
	public static void CloseSocket()
	{
		// A scene switch still under its cloud ends first, while the server answers: a later test's switch would be refused as busy.
		var running = typeof(GlobalCloudMaskMediator).GetField("isRunning", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		if (!FramesUntil(() => Array.TrueForAll(UnityEngine.Object.FindObjectsOfType<GlobalCloudMaskMediator>(), m => !(bool)running.GetValue(m)), 600, 5))
		{
			// One that waits on this session's server for ever is made anew, as a new login makes it.
			typeof(App).GetMethod("DestroyCloudMask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
			App.CreateCloudMask();
			FramesUntil(() => UnityEngine.Object.FindObjectsOfType<GlobalCloudMaskMediator>().Length > 0, 300, 5);
		}
		// So is the battle being watched: a later session's battle of the same id would be taken for it.
		foreach (BattleSpectatorModule m in UnityEngine.Object.FindObjectsOfType<BattleSpectatorModule>())
			typeof(BattleSpectatorModule).GetField("curTicket", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(m, null);
		App.SocketMgr.Close();
		// The next test's session starts with none of this one's marches, battles or dialogs, as a new login would.
		App.SocketMgr.FakeDispatch(common.ResponseId.MARCHES, new proto_structs.RpMarches());
		App.SocketMgr.FakeDispatch(common.ResponseId.TARGET_MARCH_LIST, new proto_structs.RpTargetMarchList());
		App.SocketMgr.FakeDispatch(common.ResponseId.BATTLE_LIST, new proto_structs.RpBattleList());
		CloseDialogsLeftOpen();
		foreach (string name in new[] { "successCallbacks", "failCallbacks", "timeoutCounters" })
			((System.Collections.IDictionary)typeof(SocketMgr).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(App.SocketMgr)).Clear();
	}

	/// <summary>
	/// Runs frames until cond holds, at most maxFrames; sleepMs of wall time between frames lets
	/// other threads (the socket worker) move.
	/// </summary>
	public static bool FramesUntil(Func<bool> cond, int maxFrames = 300, int sleepMs = 0)
	{
		for (int i = 0; i < maxFrames; ++i)
		{
			if (cond())
				return true;
			PlayerLoop.RunFrame();
			if (sleepMs > 0)
				System.Threading.Thread.Sleep(sleepMs);
		}
		return cond();
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; ++i)
			PlayerLoop.RunFrame();
	}

	/// <summary>
	/// App.Init in the order Startup runs it, once: GStatusMgr.Instant first (its Init makes
	/// App.EventMgr; Main's Update reaches it each frame), then App.Init. The first-launch report (an
	/// HTTP post to the maker's log host) is marked as sent first, so no test reaches out of the machine.
	/// </summary>
	public static void EnsureApp()
	{
		if (App.MainGo != null)
			return;
		PlayerPrefs.SetString("first_launch", "true");
		GStatusMgr mgr = GStatusMgr.Instant;
		App.Init();
		App.FileDepInit();
	}

	static GUIMgr s_Gui;

	/// <summary>
	/// The GUI as StartUp and Load build it: InitGUITask.InitGUIMgr (the "GUIMgr" prefab, a
	/// placeholder here), then InitGUITask.Exec (templates, dialogs, views, battle UI, HUD). A restart
	/// (App.Restart: a test's "poor connection" dialog closed) makes a new GUIMgr without
	/// registrations, as the game does until Load: Exec then runs again on it.
	/// </summary>
	public static void EnsureGui()
	{
		EnsureApp();
		if (App.GUIMgr != null && App.GUIMgr == s_Gui)
			return;
		var done = new EventLog(App.EventMgr, EventId.GuiMgrInitFinish, EventId.GuiMgrReInitFinish);
		if (App.GUIMgr == null)
		{
			App.TaskMgr.Exec(new InitGUITask().InitGUIMgr());
			if (!FramesUntil(() => done.Has(EventId.GuiMgrInitFinish), 30))
				throw new Exception("InitGUIMgr did not finish");
		}
		App.TaskMgr.Exec(new InitGUITask().Exec());
		if (!FramesUntil(() => done.Has(EventId.GuiMgrReInitFinish), 30))
			throw new Exception("InitGUITask.Exec did not finish");
		done.Stop();
		s_Gui = App.GUIMgr;
	}

	/// <summary>
	/// Closes the dialogs that earlier tests left open (and what their queues open after them), so
	/// a test starts with none. Their close callbacks don't run: a "poor connection" box would
	/// restart the game (App.Restart tears every manager down).
	/// </summary>
	public static void CloseDialogsLeftOpen()
	{
		for (int i = 0; i < 10 && App.GUIMgr != null && App.GUIMgr.GetDialogs().Count > 0; ++i)
		{
			foreach (GUIMgr.GUIDialogItem item in App.GUIMgr.GetDialogs().ToArray())
				App.GUIMgr.CloseDialog(new GUIMgr.GUIDialogCloseRequest
				{
					dialogId = item.dialogId,
					ignoreCloseCallback = true,
					playAnim = false,
					waitOption = GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly,
				});
			Frames(5);
		}
		if (App.GUIMgr != null && App.GUIMgr.GetDialogs().Count > 0)
			throw new Exception("dialogs left open: " + App.GUIMgr.GetDialogs().Count);
	}
}

/// <summary>
/// Records the events posted to an EventMgr under the given ids, as a listener of the game would.
/// </summary>
class EventLog : EventKit.IEventListener
{
	readonly EventKit.EventMgr m_Mgr;
	readonly EventId[] m_Ids;
	public readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<EventId, object>> Got =
		new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<EventId, object>>();

	public EventLog(EventKit.EventMgr mgr, params EventId[] ids)
	{
		m_Mgr = mgr;
		m_Ids = ids;
		foreach (EventId id in ids)
			mgr.Register(id, this);
	}

	public void OnEvent(EventId eventId, object param)
	{
		Got.Add(new System.Collections.Generic.KeyValuePair<EventId, object>(eventId, param));
	}

	public bool Has(EventId id) { return Got.Exists(kv => kv.Key == id); }

	public void Stop()
	{
		foreach (EventId id in m_Ids)
			m_Mgr.Remove(id, this);
	}
}
