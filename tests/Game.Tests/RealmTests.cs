/*
 * Tests that run the game client against an in-process server made of GameState and Handlers,
 * linked over a real socket. RealmWorld builds that setup. EnsureGds loads the tables and proxies
 * once per run, the constructor makes the server state and a first lord, and Connect pushes the
 * login messages and waits for the last of them to be handled. Tests then drive proxies or dialogs
 * and wait on Until, which runs frames until a condition holds. LogListener is a local HTTP
 * endpoint that records the form posts of the log and statistics tests. Tests that change shared
 * App state, such as the server clock, device id, log server or settings, restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using common;
using GameServerStandIn;
using NetKit;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// The game with its GDS tables read and its proxies initialised, connected to a fresh game server stand-in as one lord
/// (logged in as the login pushes him); the requests the game sends are answered by the stand-in's handlers.
/// </summary>
sealed class RealmWorld : IDisposable
{
	/// <summary>
	/// Server-side world; the tests change it and push from it only while holding State.Lock.
	/// </summary>
	public readonly GameState State;
	public readonly Handlers Handlers;
	public readonly Player Lord;
	/// <summary>
	/// Every request id the server received, in arrival order; it is read and written only under a
	/// lock on the list itself.
	/// </summary>
	public readonly List<RequestId> Asked = new List<RequestId>();
	/// <summary>
	/// Collects every RpErrorReceived event from construction on; ErrorCount and Refusal read it.
	/// </summary>
	readonly EventLog m_Errors;
	/// <summary>
	/// Null until Connect, so Push and PushLord need Connect to have run first.
	/// </summary>
	Session m_Session;
	TcpListener m_Listener;
	/// <summary>
	/// Counts lords registered by this world, so every device string is distinct even for two lords
	/// with the same name.
	/// </summary>
	int m_Devices;

	/// <summary>
	/// Per-process flag, set only after every proxy below is initialised; if anything throws first
	/// it stays false and the next call starts over.
	/// </summary>
	static bool s_Gds;

	// GDSMgr.InitGDSData without the SQLite hand-over, then ProxyMgr.InitGDSDependentProxys, once a run.
	internal static void EnsureGds()
	{
		// Runs on every call, before the flag check, so the GUI is ready even when the tables
		// already are.
		TestEnv.EnsureGui();
		if (s_Gds)
			return;
		TestEnv.LoadGdsTables();
		// The host installs the platform SDK's stand-in before the game starts (PaymentProxy reads its store). Other
		// tests may have initialised some of these proxies already: each is initialised once.
		PlatformSdk.Install();
		ProxyMgr m = App.ProxyMgr;
		// Reads Proxy's non-public isInited so a proxy that another test already initialised is
		// skipped rather than initialised a second time.
		FieldInfo inited = typeof(Proxy).GetField("isInited", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (Proxy proxy in new Proxy[] { m.MapProxy, m.CityProxy, m.TroopProxy, m.RequirementProxy, m.GeneralProxy, m.ResearchProxy,
			m.PlayerItemProxy, m.QuestProxy, m.SkillGDSProxy, m.BuffDataProxy, m.TournamentProxy, m.AllianceProxy, m.OuterCityProxy,
			m.PaymentProxy, m.BorderFortressProxy, m.ActivityLevelGiftProxy })
			if (!(bool)inited.GetValue(proxy))
				proxy.Init();
		// Set last, so a partly finished run is not recorded as done.
		s_Gds = true;
	}

	public RealmWorld()
	{
		EnsureGds();
		// Pins the client's server clock to GameState.NowMs, which the server side also works
		// from, so times and stages agree on both ends.
		App.ProxyMgr.ApplicationProxy.SetServerTimeMS(GameState.NowMs);
		State = new GameState(new Gds(Path.Combine(TestEnv.BaseDir, "data")));
		Handlers = new Handlers(State);
		// The first registered player is the one Connect logs in; other lords come from NewLord,
		// before Connect if the login data must include them.
		Lord = NewLord("Aldo", CampType.CAMP_TYPE_N);
		// Started in the constructor so that refusals to any later call are counted.
		m_Errors = new EventLog(App.EventMgr, EventId.RpErrorReceived);
	}

	public Player NewLord(string name, CampType camp)
	{
		bool created;
		// Each call registers a new device. For example, the second lord named Berta uses
		// "realm:Berta:2:" plus a 32-digit GUID, and the first player of that account is taken.
		// Whether the account was newly created is ignored.
		Player p = State.Register("realm:" + name + ":" + (++m_Devices) + ":" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
		p.Name = name;
		p.Camp = camp;
		return p;
	}

	/// <summary>Connects the game's socket and pushes what the login sends of the lord, his city and the realm.</summary>
	public RealmWorld Connect()
	{
		// Every request the game sends passes through this callback, which logs its id in Asked
		// before Handlers answer it.
		m_Session = TestEnv.Link(Lord, State, Handlers, (id, reply) => { lock (Asked) Asked.Add(id); }, out m_Listener);

		// The event log is opened before any push, so the TournamentListUpdated event cannot fire
		// unseen.
		var done = new EventLog(App.EventMgr, EventId.TournamentListUpdated);
		lock (State.Lock)
		{
			// Fills State.Tournaments for the lord at the current time; the list pushed last is
			// built from it.
			State.SampleTournaments(Lord, GameState.Now);
			var r = new Reply(m_Session, null);
			r.Push(ResponseId.PLAYER, Messages.Player(State, Lord));
			r.Push(ResponseId.CITY, Messages.City(Lord.City));
			r.Push(ResponseId.BUILDING_LIST, Messages.Buildings(Lord.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(Lord));
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(Lord));
			var list = new RpTournamentList();
			foreach (Tournament t in State.Tournaments) list.list.Add(t.Info);
			// The tournament list goes last. Waiting for its event covers the whole batch, since
			// the pushes travel in order over the one socket.
			r.Push(ResponseId.TOURNAMENT_LIST, list);
		}
		Assert.True(Until(() => done.Has(EventId.TournamentListUpdated)), "the login data did not arrive");
		// Stops collecting, so later tournament updates do not build up in this log.
		done.Stop();
		return this;
	}

	/// <summary>Pushes a message to the game as the server does between replies.</summary>
	public void Push(ResponseId id, object msg)
	{
		// Sends with no request to answer, under the state lock like every other server-side
		// change.
		lock (State.Lock) new Reply(m_Session, null).Push(id, msg);
	}

	/// <summary>Pushes the lord again, as a reply that changed him would.</summary>
	public void PushLord()
	{
		lock (State.Lock) new Reply(m_Session, null).Push(ResponseId.PLAYER, Messages.Player(State, Lord));
		// Only level and feats are compared. A push that changes neither field still waits until
		// they match, which they already do.
		Assert.True(Until(() => App.ProxyMgr.PlayerProxy.player.level == Lord.Level && App.ProxyMgr.PlayerProxy.player.feats == Lord.Feats));
	}

	/// <summary>
	/// Runs frames through TestEnv.FramesUntil with this class's fixed limits. Callers assert on
	/// the result.
	/// </summary>
	public bool Until(Func<bool> cond) { return TestEnv.FramesUntil(cond, 600, 5); }

	public int ErrorCount { get { return m_Errors.Got.Count; } }

	/// <summary>Runs frames until a refusal after the given count reached the game; its message.</summary>
	public string Refusal(int before)
	{
		// "before" comes from ErrorCount taken before the request. Any newer error ends the wait,
		// and the last one received is returned.
		Assert.True(Until(() => m_Errors.Got.Count > before), "no refusal came");
		return ((RpError)m_Errors.Got.Last().Value).message;
	}

	/// <summary>
	/// Number of times the server received this request id since Connect.
	/// </summary>
	public int AskedCount(RequestId id) { lock (Asked) return Asked.Count(x => x == id); }

	public void Dispose()
	{
		// Stops the error log first, then closes the client socket, then stops the listener if
		// Connect created one.
		m_Errors.Stop();
		TestEnv.CloseSocket();
		if (m_Listener != null) m_Listener.Stop();
	}
}

/// <summary>A log server on this machine: the url-encoded forms posted to it, each answered with a given body.</summary>
sealed class LogListener : IDisposable
{
	/// <summary>
	/// Serves every path under the root prefix; the path is stored with each post.
	/// </summary>
	readonly HttpListener m_Http = new HttpListener();
	/// <summary>
	/// Each entry holds the request path and its decoded form fields. Access goes through a lock on
	/// the list, which the tests take too.
	/// </summary>
	public readonly List<KeyValuePair<string, Dictionary<string, string>>> Posts = new List<KeyValuePair<string, Dictionary<string, string>>>();
	/// <summary>
	/// Read afresh for each request, so a test can change the reply body between posts.
	/// </summary>
	public string Answer = "ok";
	public readonly string HostPort;

	public LogListener()
	{
		// Binds port 0 to get a free loopback port from the system, then releases it for
		// HttpListener to use.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HostPort = "127.0.0.1:" + port;
		m_Http.Prefixes.Add("http://" + HostPort + "/");
		m_Http.Start();
		// Background thread, so an undisposed listener does not keep the test process alive.
		new Thread(Loop) { IsBackground = true }.Start();
	}

	void Loop()
	{
		while (true)
		{
			HttpListenerContext ctx;
			// GetContext throws once m_Http is stopped, and that ends the loop.
			try { ctx = m_Http.GetContext(); }
			catch (Exception) { return; }
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			var form = new Dictionary<string, string>();
			// Form decoding: split on '&', and each pair on its first '='. Pairs with no '=' or an
			// empty name are dropped, and a repeated name keeps its last value.
			foreach (string pair in body.Split('&'))
			{
				int eq = pair.IndexOf('=');
				// '+' becomes a space before percent-decoding. For example, "b=x+y%21" gives b =
				// "x y!".
				if (eq > 0) form[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			lock (Posts) Posts.Add(new KeyValuePair<string, Dictionary<string, string>>(ctx.Request.Url.AbsolutePath, form));
			byte[] answer = Encoding.UTF8.GetBytes(Answer);
			// Every post gets the same Answer body.
			ctx.Response.OutputStream.Write(answer, 0, answer.Length);
			ctx.Response.Close();
		}
	}

	public int Count { get { lock (Posts) return Posts.Count; } }

	/// <summary>
	/// Errors from stopping are ignored, so Dispose never throws.
	/// </summary>
	public void Dispose() { try { m_Http.Stop(); } catch (Exception) { } }
}

public class RealmTests
{
	/// <summary>
	/// Invokes a non-public instance method by name through reflection, with the arguments passed
	/// through.
	/// </summary>
	static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
	}

	[Fact]
	public void RenameDialogChecksTheLengthItselfAndAsksTheServerWhetherTheNameIsTaken()
	{
		using (var w = new RealmWorld())
		{
			// Berta exists before Connect, so her name is already taken on the server when the
			// dialog checks it.
			w.NewLord("Berta", CampType.CAMP_TYPE_E);
			w.Connect();
			App.GUIMgr.OpenDialog(GUIDialogId.PlayerRename, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			PlayerRenameDialog dlg = null;
			Assert.True(w.Until(() => (dlg = UnityEngine.Object.FindObjectOfType<PlayerRenameDialog>()) != null));

			// Empty and short names never reach the server.
			dlg.lblPlayerName.text = "";
			// An empty name only shows the no-input label.
			dlg.CheckPlayerName();
			Assert.True(dlg.lblNoInput.gameObject.activeSelf);
			// A two-letter name is refused by the dialog itself, and the rename button stays
			// disabled.
			dlg.lblPlayerName.text = "Al";
			dlg.CheckPlayerName();
			Assert.Equal(DI18n.T("dialog.rename.length"), dlg.lblCheckResult.text);
			Assert.False(dlg.btnRename.isEnabled);
			// Gives any request ten frames to go out before checking that none was sent.
			TestEnv.Frames(10);
			Assert.Equal(0, w.AskedCount(RequestId.H_PLAYER_INFO_OPERATION));

			// Another lord's name, in any case: the server's own message, and no renaming.
			dlg.lblPlayerName.text = "berta";
			dlg.CheckPlayerName();
			Assert.True(w.Until(() => dlg.lblCheckResult.text == "That name is taken."));
			Assert.False(dlg.btnRename.isEnabled);

			dlg.lblPlayerName.text = "Conan";
			dlg.CheckPlayerName();
			// The OK message and the enabled button come only after the server's answer.
			Assert.True(w.Until(() => dlg.btnRename.isEnabled));
			Assert.Equal(DI18n.T("dialog.rename.ok"), dlg.lblCheckResult.text);
			App.GUIMgr.CloseDialog(GUIDialogId.PlayerRename);
			// Lets the closing dialog finish before the world is disposed.
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void TheFirstRenameIsFreeTheNextCostsGoldAndATakenNameIsRefused()
	{
		using (var w = new RealmWorld())
		{
			w.NewLord("Berta", CampType.CAMP_TYPE_E);
			w.Connect();
			PlayerProxy pp = App.ProxyMgr.PlayerProxy;
			ulong gold = pp.player.gold;
			// No rename has happened yet, so the first one costs nothing.
			Assert.False(pp.HasRename());
			bool done = false;
			App.ProxyMgr.PlayerInfoProxy.Rename("Conan", () => done = true);
			Assert.True(w.Until(() => done));
			Assert.Equal("Conan", pp.player.name);
			Assert.Equal(gold, pp.player.gold);
			// HasRename flips after the first rename, which makes the next one paid.
			Assert.True(pp.HasRename());

			done = false;
			App.ProxyMgr.PlayerInfoProxy.Rename("Conan the Second", () => done = true);
			Assert.True(w.Until(() => done));
			// The second rename takes exactly ReanmeCostGold from the gold read before the first
			// one.
			Assert.Equal(gold - PlayerInfoProxy.ReanmeCostGold, pp.player.gold);

			int errors = w.ErrorCount;
			// No callback is given; the refusal comes back as an RpErrorReceived event instead.
			App.ProxyMgr.PlayerInfoProxy.Rename("BERTA", null);
			Assert.Equal("That name is taken.", w.Refusal(errors));
			// The refused rename leaves the name from the last successful one.
			Assert.Equal("Conan the Second", pp.player.name);
		}
	}

	// The lord's portrait dialog as the Lord Info's Change Icon opens it: the cells, then its confirm button.
	static PlayerChangeIconDialog ChangeIconDialog()
	{
		App.GUIMgr.OpenDialog(GUIDialogId.PlayerChangeIcon, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
		// Waits for both the dialog and its mediator, then two more frames, before the component
		// is used.
		Assert.True(TestEnv.FramesUntil(() => App.GUIMgr.GetDialog(GUIDialogId.PlayerChangeIcon) != null && App.GUIMgr.GetDialog(GUIDialogId.PlayerChangeIcon).mediator != null, 60));
		TestEnv.Frames(2);
		return App.GUIMgr.GetDialog(GUIDialogId.PlayerChangeIcon).dialog.GetComponent<PlayerChangeIconDialog>();
	}

	/// <summary>
	/// Retries the click frame by frame until UICamera accepts it; the object's name is the failure
	/// message.
	/// </summary>
	static void Tap(GameObject go) { Assert.True(TestEnv.FramesUntil(() => UICamera.Click(go), 60, 5), go.name); }

	[Fact]
	public void ChangeIconDialogTakesAnotherPortraitAndOnlyClosesOnTheCurrentOne()
	{
		using (var w = new RealmWorld().Connect())
		{
			PlayerChangeIconDialog dlg = ChangeIconDialog();
			PlayerChangeIconGridItem[] cells = dlg.GetComponentsInChildren<PlayerChangeIconGridItem>();
			// The current portrait, the first cell at start, opens selected.
			Assert.True(cells[0].objSelect.activeSelf);
			Tap(cells[1].gameObject);
			Tap(dlg.transform.Find("btnConfirm").gameObject);
			// Confirming another cell sets the icon on both client and server and closes the
			// dialog.
			Assert.True(w.Until(() => App.ProxyMgr.PlayerProxy.player.icon == "Defalut_02" && App.GUIMgr.GetDialog(GUIDialogId.PlayerChangeIcon) == null));
			Assert.Equal("Defalut_02", w.Lord.Icon);

			dlg = ChangeIconDialog();
			// Reopened, the dialog selects the portrait now in use.
			Assert.True(dlg.GetComponentsInChildren<PlayerChangeIconGridItem>()[1].objSelect.activeSelf);
			Tap(dlg.transform.Find("btnConfirm").gameObject);
			Assert.True(w.Until(() => App.GUIMgr.GetDialog(GUIDialogId.PlayerChangeIcon) == null));
			// Confirming the portrait already in use closes the dialog without a second request.
			Assert.Equal(1, w.AskedCount(RequestId.H_PLAYER_INFO_OPERATION));
		}
	}

	[Fact]
	public void RankListGivesTheAskerHisPlaceAndHisOwnRowWhenTheCampFilterLeavesHimOut()
	{
		using (var w = new RealmWorld())
		{
			Player berta = w.NewLord("Berta", CampType.CAMP_TYPE_N);
			Player cato = w.NewLord("Cato", CampType.CAMP_TYPE_S);
			// Raising one of Berta's built slots by a level lifts her power above the lord's, as
			// the next line checks.
			Slot quarter = berta.City.Slots.Values.First(s => s.Level > 0);
			w.State.LevelUp(berta, quarter, GameState.Now);
			Assert.True(w.State.Power(berta) > w.State.Power(w.Lord));
			w.Connect();

			var got = new EventLog(App.EventMgr, EventId.RankListReceived);
			App.ProxyMgr.RankListProxy.GetRankList("player", "power", "all");
			Assert.True(w.Until(() => got.Got.Count == 1));
			RpPlayerRankList list = App.ProxyMgr.RankListProxy.PlayerRankList;
			// Ordered by power, with every camp included: Berta, then the lord, then Cato.
			Assert.Equal(new[] { berta.Id, w.Lord.Id, cato.Id }, list.rankList.Select(r => r.playerId).ToArray());
			Assert.Equal(w.Lord.Id, App.ProxyMgr.RankListProxy.MyRank.playerId);
			// MyRank is the asker's own row and his 1-based place, here 2.
			Assert.Equal(2, App.ProxyMgr.RankListProxy.MyRank.rank);

			// South only: the asker is not in the list; his row is built from his own data and the server's value.
			App.ProxyMgr.RankListProxy.GetRankList("player", "power", ((int)CampType.CAMP_TYPE_S).ToString());
			Assert.True(w.Until(() => got.Got.Count == 2));
			got.Stop();
			Assert.Equal(new[] { cato.Id }, App.ProxyMgr.RankListProxy.PlayerRankList.rankList.Select(r => r.playerId).ToArray());
			RpPlayerRankInfo mine = App.ProxyMgr.RankListProxy.MyRank;
			// Rank 0 marks an asker outside the filtered list.
			Assert.Equal(0, mine.rank);
			Assert.Equal(w.Lord.Name, mine.name);
			// The info field carries the power the server computed for him, as text.
			Assert.Equal(w.State.Power(w.Lord).ToString(), mine.info);
		}
	}

	[Fact]
	public void RankListsFilterRowTakesATapAndItsBackSwitchesTheList()
	{
		using (var w = new RealmWorld().Connect())
		{
			// A bare GUIView on a new GameObject hosts the rank list; the callback hands back the
			// view once it is built.
			var host = new GameObject("host").AddComponent<GUIView>();
			RankListView view = null;
			App.GUIMgr.AddSubview(host, host.gameObject, GUIViewId.RankListView, Vector3.zero, v => view = (RankListView)v);
			Assert.True(TestEnv.FramesUntil(() => view != null, 100), "the rank list did not open");
			// The second filter row, which the last assert shows to be the level list.
			RankFilterItem level = view.GetComponentsInChildren<RankFilterItem>()[1];
			// NGUI's OnSelect(bool) on the row meets RankFilterItem.OnSelect(GameObject): logged, as Unity does, and the
			// game goes on; the row's back takes the click.
			Thread.Sleep(250);
			Assert.True(UICamera.Click(level.gameObject));
			Thread.Sleep(250);
			// The row's back sprite takes the click that selects the row.
			Assert.True(UICamera.Click(level.sprBack.gameObject));
			Assert.True(level.sprSelectImage.gameObject.activeSelf);
			Assert.True(view.listRootList[(int)RankListView.PlayerFilterType.Level].activeSelf);
			// The mediator is removed before its host is destroyed.
			view.GetComponent<RankListViewMediator>().OnRemove();
			UnityEngine.Object.Destroy(host.gameObject);
		}
	}

	[Fact]
	public void RankListsOfLordsInAnAllianceShowEveryLordAndAllianceWithBannersAndTheOwnRows()
	{
		using (var w = new RealmWorld())
		{
			Player berta = w.NewLord("Berta", CampType.CAMP_TYPE_N);
			int alliances;
			lock (w.State.Lock)
			{
				// The lord is raised to level 3 before founding the alliance.
				w.Lord.Level = 3;
				AllianceData a = w.State.CreateAlliance(w.Lord, "Wolves", "WLF", "1-1-1-1-1-1", GameState.Now, new List<AllianceValidateField>());
				a.OpenEnrollment = true;
				// With enrollment open, Berta's application succeeds at once.
				Assert.True(w.State.Apply(berta, a.Id, GameState.Now));
				// With the realm's computed alliances.
				alliances = w.State.Alliances(w.Lord.RealmId).Count;
			}
			w.Connect();
			var host = new GameObject("host").AddComponent<GUIView>();
			RankListView view = null;
			App.GUIMgr.AddSubview(host, host.gameObject, GUIViewId.RankListView, Vector3.zero, v => view = (RankListView)v);
			Assert.True(TestEnv.FramesUntil(() => view != null, 100), "the rank list did not open");
			ListView power = view.listRankList[(int)RankListView.PlayerFilterType.Power];
			// The power list shows two rows, the lord and Berta, and the lord's own row is
			// visible.
			Assert.True(w.Until(() => power.GetComponentsInChildren<RankInfoItem>().Length == 2 && view.myInfoRoot1.activeSelf));
			Assert.All(power.GetComponentsInChildren<RankInfoItem>(), r => Assert.NotNull(r.bannerRoot.GetComponentInChildren<AllianceBanner>()));
			Assert.Equal(new[] { w.Lord.Name, "[WLF]Wolves" }, new[] { view.lblList1MyPlayer.text, view.lblList1MyAlliance.text });

			Thread.Sleep(250);
			Assert.True(UICamera.Click(view.tglAlliance.gameObject));
			ListView byPower = view.listRankList[(int)RankListView.PlayerFilterType.AlliancePower];
			// The alliance power list has one row per alliance the server counted.
			Assert.True(w.Until(() => byPower.GetComponentsInChildren<RankAllianceInfoItem>().Length == alliances && view.allianceMyInfoRoot.activeSelf));
			Assert.Equal("[WLF]Wolves", view.lblList3MyAlliance.text);
			view.GetComponent<RankListViewMediator>().OnRemove();
			UnityEngine.Object.Destroy(host.gameObject);
		}
	}

	[Fact]
	public void TournamentStageFollowsTheServerClockAtEachBoundary()
	{
		TestEnv.EnsureApp();
		// Times are in seconds, while the server clock is set in milliseconds, hence s * 1000
		// below.
		var t = new TournamentInfo { visibleAt = 1000, openAt = 2000, closeAt = 3000 };
		var stages = new List<TournamentStage>();
		try
		{
			// Each bound is probed just before it and at it: 999, 1000, 1999, 2000, 2999, 3000.
			foreach (long s in new long[] { 999, 1000, 1999, 2000, 2999, 3000 })
			{
				App.ProxyMgr.ApplicationProxy.SetServerTimeMS(s * 1000);
				stages.Add(t.GetStage());
			}
		}
		finally
		{
			// Restores the clock that RealmWorld instances rely on, even when a stage call throws.
			App.ProxyMgr.ApplicationProxy.SetServerTimeMS(GameState.NowMs);
		}
		// Each stage begins exactly at its bound: 1000 is already NOT_START, 2000 is RUNNING and
		// 3000 is CLOSED.
		Assert.Equal(new[] { TournamentStage.NOT_VISIBLE, TournamentStage.NOT_START, TournamentStage.NOT_START,
			TournamentStage.RUNNING, TournamentStage.RUNNING, TournamentStage.CLOSED }, stages.ToArray());
	}

	[Fact]
	public void TournamentScoresWhatTheLordDidWhileItRunsAndRanksOnlyThoseWhoScored()
	{
		using (var w = new RealmWorld())
		{
			Player berta = w.NewLord("Berta", CampType.CAMP_TYPE_E);
			w.Connect();
			// The general experience tournament (factor 0.1) runs; a hundred experience gained gives 10 points.
			TournamentInfo running = App.ProxyMgr.TournamentProxy.Tournaments.Values.First(t =>
				t.GetStage() == TournamentStage.RUNNING && t.scroeRules[0].type == TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_EXP);
			// The experience is added on the server only, after Connect; the summary is computed
			// from the server data.
			lock (w.State.Lock) w.Lord.Generals[0].curexp += 100;

			RpTournamentSummary summary = null;
			App.ProxyMgr.TournamentProxy.RequestTournamentSummary(running.id, running.category, o => summary = (RpTournamentSummary)o);
			Assert.True(w.Until(() => summary != null));
			// 100 experience times factor 0.1 gives 10 points.
			Assert.Equal(10, summary.score);
			Assert.Equal(0, summary.tier);
			// The lord is the only one who scored, so he is first overall.
			Assert.Equal(1, summary.totalRank);

			RpTournamentPlayerRankList ranks = null;
			App.ProxyMgr.TournamentProxy.RequestTournamentTotalRankPlayer(running.id, o => ranks = (RpTournamentPlayerRankList)o);
			Assert.True(w.Until(() => ranks != null));
			Assert.Equal(new[] { w.Lord.Id }, ranks.rankList.Select(r => r.playerId).ToArray());
			Assert.Equal(1, ranks.myRank);
			// Berta scored nothing and so is not listed at all.
			Assert.DoesNotContain(ranks.rankList, r => r.playerId == berta.Id);
		}
	}

	[Fact]
	public void TournamentRankListsStopAtTheFirstUnscoredEntry()
	{
		using (var w = new RealmWorld().Connect())
		{
			string id = App.ProxyMgr.TournamentProxy.Tournaments.Keys.First();
			RpTournamentPlayerRankList got = null;
			// The request is only sent; the reply checked below is dispatched by hand.
			App.ProxyMgr.TournamentProxy.RequestTournamentTierRankPlayer(id, o => got = (RpTournamentPlayerRankList)o);
			// An answer whose list runs 90, 40, 0, 12 reaches the first callback waiting for player ranks.
			var rp = new RpTournamentPlayerRankList();
			foreach (int s in new[] { 90, 40, 0, 12 })
				rp.rankList.Add(new TournamentPlayerRankInfo { playerId = "p" + s, name = "n" + s, score = s });
			// FakeDispatch runs the callback before it returns, since got is read on the next line
			// without waiting any frames.
			App.SocketMgr.FakeDispatch(ResponseId.TOURNAMENT_PLAYER_RANK_LIST, rp);
			// 90 and 40 are kept. The list is cut at the 0 entry, so 12, which comes after it, is
			// dropped as well.
			Assert.Equal(new[] { 90, 40 }, got.rankList.Select(r => r.score).ToArray());
			// Lets the real server's reply to the request arrive and be handled before the world
			// is disposed.
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void TheChosenCampIsKeptPerDeviceAndRealm()
	{
		TestEnv.EnsureApp();
		// Camp and random-choice flag are stored under device "dev-a" and realm 7.
		ChooseCampMediator.SetCurrentSelectedCamp((int)CampType.CAMP_TYPE_S, "dev-a", 7);
		ChooseCampMediator.SetRandomChooseFlag(true, "dev-a", 7);
		Assert.Equal((int)CampType.CAMP_TYPE_S, ChooseCampMediator.GetCurrentSelectedCamp("dev-a", 7));
		Assert.True(ChooseCampMediator.GetRandomChooseFlag("dev-a", 7));
		// Another realm or device starts with no camp chosen (-1: GStatusLogin asks for the camp list again).
		Assert.Equal(-1, ChooseCampMediator.GetCurrentSelectedCamp("dev-a", 8));
		Assert.Equal(-1, ChooseCampMediator.GetCurrentSelectedCamp("dev-b", 7));
		Assert.False(ChooseCampMediator.GetRandomChooseFlag("dev-a", 8));
	}

	[Fact]
	public void FortressScoreRewardIsClaimableOnceItsScoreIsReached()
	{
		using (var w = new RealmWorld().Connect())
		{
			BorderFortressProxy bf = App.ProxyMgr.BorderFortressProxy;
			var score = new EventLog(App.EventMgr, EventId.FortressScoreInfoRecv);
			// The first report is taken before any score, as the baseline.
			bf.ReqSelfScoreInfo(false);
			Assert.True(w.Until(() => score.Got.Count == 1));
			Assert.Equal(DailyActivityData.RewardState.UNFINISH, bf.GetRewardState("score_1000"));

			// Ten fortresses taken (border_fortress_score occupy: 100 each).
			lock (w.State.Lock) w.State.AddFortressScore(w.Lord, "occupy", 10);
			bf.ReqSelfScoreInfo(false);
			Assert.True(w.Until(() => score.Got.Count == 2));
			score.Stop();
			Assert.Equal(DailyActivityData.RewardState.FINISH, bf.GetRewardState("score_1000"));

			ulong silver = App.ProxyMgr.CityProxy.city.silver;
			bool claimed = false;
			// The claim callback fires once the server has answered and the reward state has been
			// updated.
			bf.ReqClaimAward("score_1000", false, () => claimed = true);
			Assert.True(w.Until(() => claimed));
			Assert.Equal(DailyActivityData.RewardState.COLLECTED, bf.GetRewardState("score_1000"));
			// Claiming score_1000 adds 10000 silver to the city.
			Assert.Equal(silver + 10000, App.ProxyMgr.CityProxy.city.silver);
			int errors = w.ErrorCount;
			// A second claim of the same reward is refused by the server.
			bf.ReqClaimAward("score_1000", false);
			Assert.Equal("That reward is already claimed.", w.Refusal(errors));
		}
	}

	[Fact]
	public void EachFortressLiesBetweenTheTwoCampsItsRuleNames()
	{
		using (var w = new RealmWorld().Connect())
		{
			// The rule is the same whichever camp is named first (MapTileVO.GetStrongholdGDS passes the tile's own camp first).
			GDSKit.border_fortress_rule ne = BorderFortressProxy.GetFortressGDS(CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_E);
			// Asking with the camps in either order returns the same rule object.
			Assert.Same(ne, BorderFortressProxy.GetFortressGDS(CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_N));
			// The lord is in the north camp, so the north-east fortress counts as his and the
			// south-east one does not.
			Assert.True(BorderFortressProxy.IsMyCampFortress(ne.tile_id));
			Assert.False(BorderFortressProxy.IsMyCampFortress(BorderFortressProxy.GetFortressGDS(CampType.CAMP_TYPE_S, CampType.CAMP_TYPE_E).tile_id));
		}
	}

	[Fact]
	public void GloryRankOpensAtItsLevelAndGivesItsRewardOnceADay()
	{
		using (var w = new RealmWorld().Connect())
		{
			PlayerProxy pp = App.ProxyMgr.PlayerProxy;
			// The feats are set while the lord is still below level 10, so only the level can
			// block the unlock.
			lock (w.State.Lock) w.Lord.Feats = 1000;
			w.PushLord();
			// function_unlock player_nobility: level 10.
			Assert.False((bool)pp.GetGloryDat("CanUnlock"));
			lock (w.State.Lock) w.Lord.Level = 10;
			w.PushLord();
			Assert.True((bool)pp.GetGloryDat("CanUnlock"));

			bool done = false;
			pp.UpgradeGloryRank(() => done = true);
			Assert.True(w.Until(() => done));
			// One upgrade from nothing gives rank 1.
			Assert.Equal(1, (int)pp.GetGloryDat("MyRank"));
			Assert.False((bool)pp.GetGloryDat("TodayRewardIsGot"));

			ulong silver = App.ProxyMgr.CityProxy.city.silver;
			done = false;
			pp.GetGloryReward(() => done = true);
			Assert.True(w.Until(() => done));
			Assert.True((bool)pp.GetGloryDat("TodayRewardIsGot"));
			// The daily reward is the daily_rank_reward of nobility row 1, added as silver.
			Assert.Equal(silver + (ulong)GDSKit.player_nobility.GetInstance(1).daily_rank_reward, App.ProxyMgr.CityProxy.city.silver);
			int errors = w.ErrorCount;
			pp.GetGloryReward();
			// The second claim on the same day is refused.
			Assert.Equal("Today's reward is already claimed.", w.Refusal(errors));
		}
	}

	[Fact]
	public void JobMenuSpeedsUpABuildingJobForFreeOnlyWithinItsFreeTime()
	{
		using (var w = new RealmWorld().Connect())
		{
			Slot wall, farm;
			Job soon, later;
			lock (w.State.Lock)
			{
				wall = w.Lord.City.Slots.Values.First(s => s.Name == "wall");
				farm = w.Lord.City.Slots.Values.First(s => s.Name == "farm");
				// The wall job takes 250 seconds and the farm job 900; each is tied to its
				// building slot.
				soon = w.State.AddJob(w.Lord, JobKind.Building, wall.Id.ToString(), 250, GameState.Now);
				soon.Slot = wall.Id;
				later = w.State.AddJob(w.Lord, JobKind.Building, farm.Id.ToString(), 900, GameState.Now);
				later.Slot = farm.Id;
			}
			// Jobs are pushed like any server update; the later one is awaited, being last in the
			// same message.
			w.Push(ResponseId.JOB_INFO_LIST, Messages.Jobs(w.Lord));
			Assert.True(w.Until(() => App.ProxyMgr.JobProxy.GetJobByJobID(later.Id) != null));
			// Free within JobVO.FREE_TIME_BASE (300 s) plus the VIP row's free_time (300 s at VIP 0); the stand-in charges nothing then.
			Assert.True(App.ProxyMgr.JobProxy.GetJobByJobID(soon.Id).FreeSpeedup);
			Assert.False(App.ProxyMgr.JobProxy.GetJobByJobID(later.Id).FreeSpeedup);
			Assert.True(JobProxy.IsJobMenuCareJob(App.ProxyMgr.JobProxy.GetJobByJobID(soon.Id).Type));

			ulong gold = App.ProxyMgr.PlayerProxy.player.gold;
			uint level = wall.Level;
			bool done = false;
			App.ProxyMgr.JobProxy.RequestInstantJob(soon.Id, () => done = true);
			Assert.True(w.Until(() => done));
			// The free speed-up leaves gold unchanged, removes the job and finishes the wall's
			// upgrade.
			Assert.Equal(gold, App.ProxyMgr.PlayerProxy.player.gold);
			Assert.Null(App.ProxyMgr.JobProxy.GetJobByJobID(soon.Id));
			Assert.Equal(level + 1, App.ProxyMgr.CityProxy.GetBuilding(wall.Id).level);

			done = false;
			App.ProxyMgr.JobProxy.RequestInstantJob(later.Id, () => done = true);
			Assert.True(w.Until(() => done));
			// The farm job is past the free time, so speeding it up costs gold.
			Assert.True(App.ProxyMgr.PlayerProxy.player.gold < gold);
		}
	}

	[Fact]
	public void FteResumesFromTheSavePointOfItsDeviceAndRealm()
	{
		TestEnv.EnsureApp();
		// The FTE save is kept per device id and creating realm, so both are pinned here.
		App.ProxyMgr.ApplicationProxy.mobileId = "fte-device";
		App.ProxyMgr.LoginProxy.FteBeginSavePoint = FTEStepSavePoint.NONE;
		var go = new GameObject("fte-test");
		try
		{
			App.ProxyMgr.LoginProxy.CurrentCreatingRealmId = 5;
			// Each FTEModule is added to the same GameObject and initialised on its own, so each
			// reads the stored state afresh.
			var first = go.AddComponent<FTEModule>();
			Call(first, "InitPlayerFTEInfo");
			// Realm 5 on this device now holds FARM as its save point.
			Call(first, "SavePlayerFTEInfo", FTEStepSavePoint.FARM);

			var again = go.AddComponent<FTEModule>();
			Call(again, "InitPlayerFTEInfo");
			Assert.Equal(FTEStepSavePoint.FARM, typeof(FTEModule).GetField("_curStepSavePoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(again));

			// The save point the login view asks for wins over the stored one.
			App.ProxyMgr.LoginProxy.FteBeginSavePoint = FTEStepSavePoint.TRAIN;
			var chosen = go.AddComponent<FTEModule>();
			Call(chosen, "InitPlayerFTEInfo");
			Assert.Equal(FTEStepSavePoint.TRAIN, typeof(FTEModule).GetField("_curStepSavePoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chosen));
			// Reset at once, so the realm-6 check below sees only stored data.
			App.ProxyMgr.LoginProxy.FteBeginSavePoint = FTEStepSavePoint.NONE;

			// Another realm begins the tutorial from the start.
			App.ProxyMgr.LoginProxy.CurrentCreatingRealmId = 6;
			var other = go.AddComponent<FTEModule>();
			Call(other, "InitPlayerFTEInfo");
			// Nothing is stored for realm 6, so it starts at NONE.
			Assert.Equal(FTEStepSavePoint.NONE, typeof(FTEModule).GetField("_curStepSavePoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(other));
		}
		finally
		{
			// Reset again in case an assert failed before the reset above.
			App.ProxyMgr.LoginProxy.FteBeginSavePoint = FTEStepSavePoint.NONE;
			UnityEngine.Object.Destroy(go);
		}
	}

	[Fact]
	public void TheTutorialsLevelOneInfantryCampHoldsItsTroopsAndTheBatchItTrains()
	{
		// Only the tables and proxies are needed here; there is no server connection.
		RealmWorld.EnsureGds();
		// The tutorial's city resumed at its training step: the farm and the level-1 infantry camp, and its 500 troops.
		OfflineDataHooker.PrepareOfflineLaunch(FTEStepSavePoint.CAMP);
		// The resumed tutorial city has 500 troops available of a capacity of 1000.
		Assert.Equal(500ul, App.ProxyMgr.TroopProxy.AvailableTroopCount);
		Assert.Equal(1000ul, App.ProxyMgr.TroopProxy.TroopCapacity);
		// Level-1 infantry trains at most 20 per batch when food is not counted.
		Assert.Equal(20, App.ProxyMgr.TroopProxy.GetMaxCanTrainingTroopIgnoreFood(GDSKit.troop_stats.GetInstance("infantry", 1)));
	}

	[Fact]
	public void FteEventLogsOnlyMoveForwardAndReachTheLogServer()
	{
		TestEnv.EnsureApp();
		using (var log = new LogListener())
		{
			string oldLog = App.ProxyMgr.ApplicationProxy.LogServerIp;
			// The client's log server is pointed at the local listener and restored in finally.
			App.ProxyMgr.ApplicationProxy.LogServerIp = log.HostPort;
			App.ProxyMgr.ApplicationProxy.mobileId = "fte-log-device";
			App.ProxyMgr.LoginProxy.CurrentCreatingRealmId = 9;
			var go = new GameObject("fte-log-test");
			try
			{
				var fte = go.AddComponent<FTEModule>();
				Call(fte, "InitPlayerFTEInfo");
				// FTE logging is switched on only after initialisation.
				App.ProxyMgr.ApplicationProxy.isSendFTELog = true;
				// Five calls, with steps given as 2, 1, 3, 3 and 0; only three posts are expected
				// from them.
				Call(fte, "SendFteEventLog", FTE_Event_Log_ID.City_Battle_Show, 2, true);
				Call(fte, "SendFteEventLog", FTE_Event_Log_ID.City_Battle_Show, 1, true);
				Call(fte, "SendFteEventLog", FTE_Event_Log_ID.NPC_Show_Kind_Daimon, 3, true);
				Call(fte, "SendFteEventLog", FTE_Event_Log_ID.City_Battle_Show, 3, true);
				Call(fte, "SendFteEventLog", FTE_Event_Log_ID.FTE_Build_Farm, 0, true);
				// Other parts of the running game may log too (statistics, loading): only the FTE logs count here.
				Func<List<KeyValuePair<string, Dictionary<string, string>>>> fteLogs = () =>
				{
					// Filters on the LogType field, so other posts from the running game are
					// ignored.
					lock (log.Posts) return log.Posts.Where(p => p.Value.GetValueOrDefault("LogType") == "fte_event_log").ToList();
				};
				Assert.True(TestEnv.FramesUntil(() => fteLogs().Count >= 3, 600, 5));
				// Twenty more frames after the third post, so that an extra post would show up and
				// fail the exact comparison.
				TestEnv.Frames(20);
				var steps = fteLogs().Select(p => p.Value["step"]).ToList();
				// Sorted because the posts can arrive in any order.
				steps.Sort(StringComparer.Ordinal);
				Assert.Equal(new[] { "5-2", "5-3", "6" }, steps.ToArray());
				Assert.All(fteLogs(), p => Assert.Equal("/log", p.Key));
				// The last forwarded event id is stored under "device:realm:fte_event_log_id".
				Assert.Equal((int)FTE_Event_Log_ID.FTE_Build_Farm, PlayerPrefs.GetInt("fte-log-device:9:fte_event_log_id"));
			}
			finally
			{
				App.ProxyMgr.ApplicationProxy.isSendFTELog = false;
				App.ProxyMgr.ApplicationProxy.LogServerIp = oldLog;
				UnityEngine.Object.Destroy(go);
			}
		}
	}

	[Fact]
	public void StatisticsTakenDuringAnUploadStartTheNextWindowOnceTheServerSaysOk()
	{
		TestEnv.EnsureApp();
		using (var log = new LogListener())
		{
			string oldLog = App.ProxyMgr.ApplicationProxy.LogServerIp;
			App.ProxyMgr.ApplicationProxy.LogServerIp = log.HostPort;
			try
			{
				var agent = new StatisticsAgent();
				agent.AddRequestSample(new[] { "H_GET_RANK_LIST" }, 40);
				// The first sample is posted at once, and the upload is then under way.
				agent.CheckPost();
				// A sample taken while the upload is under way belongs to the next window.
				agent.AddRequestSample(new[] { "H_GET_TOURNAMENT_SUMMARY" }, 25);
				// The running game's error log may post too (DumpPipe, "/log"): only the statistics posts count.
				Func<List<KeyValuePair<string, Dictionary<string, string>>>> relics = () =>
				{
					// Only posts to /post_relics are statistics uploads.
					lock (log.Posts) return log.Posts.Where(p => p.Key == "/post_relics").ToList();
				};
				Assert.True(TestEnv.FramesUntil(() => relics().Count == 1, 600, 5));
				// Waits for the uploaded metric to be cleared after the default "ok" answer; the
				// result is not asserted, and the checks below show the outcome.
				TestEnv.FramesUntil(() => !agent.componentRequest.metrics.ContainsKey("H_GET_RANK_LIST"), 200, 5);
				Assert.Contains("H_GET_RANK_LIST", relics()[0].Value["relic"]);
				// Only the sample taken during the upload remains, counted once.
				Assert.Equal(new[] { "H_GET_TOURNAMENT_SUMMARY" }, agent.componentRequest.metrics.Keys.ToArray());
				Assert.Equal(1, agent.componentRequest.metrics["H_GET_TOURNAMENT_SUMMARY"].count);
				// The holding buffer is emptied once the upload is confirmed.
				Assert.Empty(agent.componentRequestTemp.metrics);
			}
			finally
			{
				App.ProxyMgr.ApplicationProxy.LogServerIp = oldLog;
			}
		}
	}

	[Fact]
	public void GameSettingsAreKeptInPlayerPrefs()
	{
		TestEnv.EnsureApp();
		GameSettingMgr mgr = App.GameSettingMgr;
		// The current settings are kept so that finally can restore them and save them back.
		int volume = mgr.BgmVolume, scene = mgr.SceneDetailLevel;
		bool effects = mgr.SoundEffectOpened;
		try
		{
			// As the settings dialog's handlers set them, and its mediator saves them when it goes.
			mgr.BgmVolume = 37;
			mgr.SoundEffectOpened = false;
			mgr.SceneDetailLevel = 2;
			mgr.SaveToPref();
			// A fresh manager reads from PlayerPrefs, which shows the values came back from
			// storage rather than from memory.
			var loaded = new GameSettingMgr();
			loaded.LoadFromPref();
			Assert.Equal(37, loaded.BgmVolume);
			Assert.False(loaded.SoundEffectOpened);
			Assert.Equal(2, loaded.SceneDetailLevel);
		}
		finally
		{
			mgr.BgmVolume = volume;
			mgr.SoundEffectOpened = effects;
			mgr.SceneDetailLevel = scene;
			// Saves the original values again, so later tests and runs see the user's settings.
			mgr.SaveToPref();
		}
	}
}
