using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// The start as the README runs it: the game server stand-in and the player host in their own
/// processes (so the engine's static state of this test run plays no part), the player on a fresh
/// data folder, driven by typed commands: StartUp, DownLoad, Load, Login (DefaultRealm dialog), Playing.
/// </summary>
public class StartupTests
{
	// LoginProxy.connectPort: the client always asks 127.0.0.1:1901 for /get_server.
	const int ConnectPort = 1901;
	static readonly TimeSpan Limit = TimeSpan.FromSeconds(180);

	[Fact]
	public void StartUpLogsInAndShowsTheCityWithItsHud()
	{
		Play("startup-run", (player, server, deadline) =>
		{
			// Login: the DefaultRealm dialog shows its start button.
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*btnStartGame\b", RegexOptions.Multiline), deadline, server);
			Assert.Contains("clicked btnStartGame", player.Command("click btnStartGame", "btnStartGame", deadline));

			// Playing: the city view and the HUD's main chrome.
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*CityView\b", RegexOptions.Multiline)
				&& Regex.IsMatch(t, @"^\s*MainChrome\b", RegexOptions.Multiline), deadline, server);

			// The server answered the login with the first data push, through to LOGIN_COMPLETE.
			Assert.Matches(new Regex(@"H_USER_LOGIN\b.*->.*\bLOGIN_COMPLETE\b"), server.Text);
			Assert.Contains("/get_server", server.Text);
			Assert.Contains("/get_resource", server.Text);
		});
	}

	[Fact]
	public void OnMobileDataTheDownloadAsksFirstAndGoesOnOnceConfirmed()
	{
		// The device stand-in's setting, which the player inherits.
		Environment.SetEnvironmentVariable("GAME_MOBILE_DATA", "1");
		try
		{
			Play("mobile-run", (player, server, deadline) =>
			{
				TreeUntil(player, t => t.Contains("StreamDoubleConfirm(Clone)") && t.Contains("over mobile data?"), deadline, server);
				Assert.Contains("clicked btnConfirm", player.Command("click btnConfirm", "btnConfirm", deadline));
				TreeUntil(player, t => Regex.IsMatch(t, @"^\s*btnStartGame\b", RegexOptions.Multiline), deadline, server);
			});
		}
		finally { Environment.SetEnvironmentVariable("GAME_MOBILE_DATA", null); }
	}

	[Fact]
	public void ANewDevicesFirstLoginChoosesACampAndPlaysTheFirstTimeTutorial()
	{
		Play("fte-run", (player, server, deadline) =>
		{
			// No lord in the first realm: Start asks for the camps and shows the choice.
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*btnStartGame\b", RegexOptions.Multiline), deadline, server);
			player.Command("click btnStartGame", "btnStartGame", deadline);
			TreeUntil(player, t => t.Contains("ChooseCampDialog(Clone)") && t.Contains("lblCampName  \"North\""), deadline, server);
			Assert.Matches(new Regex(@"H_CAMP_STATUS_LIST \(realm 1\)"), server.Text);

			// The random camp: the tutorial starts offline (the socket closed, no lord made yet) with its first lines.
			Assert.Contains("clicked btnRandom", player.Command("click btnRandom", "btnRandom", deadline));
			TreeUntil(player, t => t.Contains("FTEModule") && t.Contains("\"" + Line("fte.dialog.event1") + "\""), deadline, server);
			player.Command("click fteCollider", "fteCollider", deadline);
			TreeUntil(player, t => t.Contains("\"" + Line("fte.dialog.event2") + "\""), deadline, server);
			Assert.DoesNotContain("H_CREATE_USER", server.Text);

			// Then the city scene, entered before the tutorial prepares its battle there, and the camp's line.
			player.Command("click fteCollider", "fteCollider", deadline);
			TreeUntil(player, t => Regex.IsMatch(t, @"^CityView\b", RegexOptions.Multiline)
				&& Array.Exists(new[] { 0, 1, 2, 3 }, c => t.Contains("\"" + Line("fte.dialog.event3_" + c) + "\"")), deadline, server);

			// On through the farm and the camp to the training, where the level-1 infantry camp has room for the
			// tutorial's 500 troops and its batch of 20.
			deadline = DateTime.UtcNow.AddSeconds(420);
			string ui = "GUIMgr(Clone)/uiContainer/", dialog = ui + "DialogMask(Clone)/";
			foreach (string target in new[] { "btnBuild", "btnFreeSpeedUp", "btnClaim", "btnBuild", "btnFreeSpeedUp", "btnClaim",
				ui + "MainChrome(Clone)/CityInfoMenu(Clone)/viewRoot/BaseBuildingInfoView(Clone)/BasicBuildingInfoView(Clone)/menu/menuItemTemplate(Clone)#2" })
				Tap(player, target, deadline, server);
			string training = TreeUntil(player, t => t.Contains("lblTrainingCount  \"20\""), deadline, server);
			Assert.DoesNotContain(Line("dialog.train.capacity_limit_hint"), training);
			// The troop's stats by their names: no raw key (common.attackspeed, common.range, common.load).
			Assert.Contains("lblPropName  \"Attack Speed\"", training);
			Assert.DoesNotContain("\"common.", training);
			// Then the draw of a general, the squad center, and the map button: the lord is made at the server.
			string squad = dialog + "DialogTemplate_FadeInAndOut(Clone)/contentRoot/SquadCenterView(Clone)/squadsArea/squadUnits/squadUnit";
			foreach (string target in new[] { "btnTrain", "btnInstantFinish", "btnInstant", "btnClaim", "draw1",
				dialog + "DialogTemplate_Empty(Clone)/contentRoot/LuckyDrawDialog(Clone)/drawDetail/btnOne", "btnBack", "btnBack?",
				ui + "MainChrome(Clone)/ConsoleMenu(Clone)/marchTeamMenu/itemRoot/itemTemplate(Clone)",
				"drag GeneralItem_0_0 " + squad + "3/squadUnit3", "drag GeneralItem_0_0 " + squad + "4/squadUnit4",
				dialog + "DialogTemplate_FadeInAndOut(Clone)/btnClose", "btnSwitchSceneMap", "btnSwitchSceneCity" })
				Tap(player, target, deadline, server);
			Assert.Matches(new Regex(@"H_CREATE_USER \(lord p\d+ .*camp CAMP_TYPE_N\)"), server.Text);
			// Its end: the tutorial's module and mask are gone, the city and its chrome stay.
			for (int i = 0; i < 4; i++) player.Command("click wgtWords0\nwait 40", "waiting 40 frames", deadline);
			TreeUntil(player, t => !t.Contains("FTEModule") && !t.Contains("FTEMask") && t.Contains("MainChrome(Clone)")
				&& Regex.IsMatch(t, @"^CityView\b", RegexOptions.Multiline), deadline, server);
		}, "--fte");
	}

	[Fact]
	public void AMemberOpensTheAlliancesMembersFromTheMarketAndNoLongerTapsTheJoinMenu()
	{
		Play("member-run", (player, server, deadline) =>
		{
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*btnStartGame\b", RegexOptions.Multiline), deadline, server);
			string chrome = "GUIMgr(Clone)/uiContainer/MainChrome(Clone)/", join = chrome + "TopLeftMenu/JoinAllianceMenu(Clone)";
			player.Command("click btnStartGame\nwait 300", "waiting 300 frames", deadline);
			// A level-3 lord founds an alliance through the join menu's content.
			player.Command("click " + join + "/menuRoot\nwait 100\nclick btnCreate\nwait 100\ntype inpName Wolves\ntype inpTag WLF\nclick btnCreate\nwait 200"
				+ "\nclick " + chrome + "EventMenuClick(Clone)/btnClose\nwait 60", "waiting 60 frames", deadline);
			// The join menu hides its content for a member; its root takes no tap (the guide would assert).
			player.Command("click " + join + "\nwait 30", "waiting 30 frames", deadline);
			// The market, built, offers the members.
			player.Command("click Slot_6\nwait 60\nclick btnBuild\nwait 60\nclick btnFree\nwait 60\nclick Slot_6\nwait 60\nclick " + chrome
				+ "CityInfoMenu(Clone)/viewRoot/BaseBuildingInfoView(Clone)/BasicBuildingInfoView(Clone)/menu/menuItemTemplate(Clone)#2\nwait 100", "waiting 100 frames", deadline);
			TreeUntil(player, t => t.Contains("AllianceMembersView(Clone)") && t.Contains("lblTitle  \"Leader\""), deadline, server);
			Assert.DoesNotContain("Assert failed", player.Text);
			Assert.DoesNotContain("AllianceGuideView", player.Command("tree\nwait 1", "waiting 1 frames", deadline));
		}, "--level", "3");
	}

	[Fact]
	public void AFarmWhoseJobEndsShowsItsLevelOneModel()
	{
		Play("farm-run", (player, server, deadline) =>
		{
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*btnStartGame\b", RegexOptions.Multiline), deadline, server);
			player.Command("click btnStartGame\nwait 300\nclick Slot_16\nwait 60\nclick btnBuild\nwait 60\nclick btnFree\nwait 60\ntree\nwait 1", "waiting 1 frames", deadline);
			// The slot's level-0 model is replaced, not loaded again from the list before the job's end.
			Assert.Matches(new Regex(@"^\s*Slot_16\r?\n\s*building_farm_1_0\(Clone\)", RegexOptions.Multiline), player.Text);
		});
	}

	[Fact]
	public void AnEconomyOuterCitysCoreRebuildsItMilitaryWithARebuildOrderButNotWhileABuildingJobRuns()
	{
		Play("rebuild-run", (player, server, deadline) =>
		{
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*btnStartGame\b", RegexOptions.Multiline), deadline, server);
			string chrome = "GUIMgr(Clone)/uiContainer/MainChrome(Clone)/", shop = chrome + "EventMenuClick(Clone)/viewRoot/ItemShopView(Clone)/itemPage/";
			string buy = "\nclick " + shop + "itemListView/listView/itemListItemTmp(Clone)#4/storeGroup/btnBuy\nwait 60\nclick GUIMgr(Clone)/uiContainer/"
				+ "DialogMask(Clone)/DialogTemplate_Blur(Clone)/contentRoot/ItemOperationDialog(Clone)/btnBuy\nwait 60";
			string rebuild = "\nclick Slot_1\nwait 60\nclick " + chrome
				+ "CityInfoMenu(Clone)/viewRoot/BaseBuildingInfoView(Clone)/BasicBuildingInfoView(Clone)/menu/menuItemTemplate(Clone)#2\nwait 60";
			// Two Rebuild Orders from the shop: one makes the economy city, the other rebuilds it from its core's menu.
			player.Command("click btnStartGame\nwait 300\nclick btnItemShop\nwait 100\nclick tglStore\nwait 60\nclick " + shop
				+ "itemFilterView/filterList/filterItemTmp(Clone)#4\nwait 60" + buy + buy + "\nclick " + chrome + "EventMenuClick(Clone)/btnClose\nwait 60"
				+ "\nclick Slot_104\nwait 60\nclick btnCreate\nwait 60\nclick btnConfirm\nwait 400" + rebuild + "\nclick btnUse\nwait 60\nclick btnConfirm\nwait 1",
				"waiting 1 frames", deadline);
			TreeUntil(player, t => Regex.IsMatch(t, @"^\s*Slot_1\r?\n\s*building_secondary_militarycenter_1_0\(Clone\)", RegexOptions.Multiline)
				&& t.Contains("building_secondary_trainingpitch_0_0(Clone)") && !t.Contains("building_secondary_farm"), deadline, server);
			// With the march center's build running, the core's Rebuild says it can't.
			player.Command("wait 200\nclick Slot_2\nwait 60\nclick btnBuild\nwait 60" + rebuild + "\nwait 1", "waiting 1 frames", deadline);
			TreeUntil(player, t => t.Contains("lblMessage  \"" + Line("popup.cannot_rebuild_buidling_secondarycity") + "\""), deadline, server);
		}, "--level", "11", "--resources", "8000", "--gold", "1000");
	}

	// Runs the server stand-in (with its settings) and the player in a fresh work folder, plays the steps, then quits.
	static void Play(string workName, Action<Child, Child, DateTime> steps, params string[] serverArgs)
	{
		string bin = AppContext.BaseDirectory;
		string work = Path.Combine(TestEnv.BaseDir, workName);
		if (Directory.Exists(work))
			Directory.Delete(work, true);
		CopyDir(Path.Combine(TestEnv.RepoDir, "data"), Path.Combine(work, "data"));
		DateTime deadline = DateTime.UtcNow + Limit;

		var server = new Child();
		var player = new Child();
		try
		{
			StartServer(server, Path.Combine(bin, "GameServer.dll"), Path.Combine(TestEnv.RepoDir, "data"), deadline, serverArgs);
			player.Start(Path.Combine(bin, "UnityPlayer.dll"), work);
			player.Proc.StandardInput.AutoFlush = true;
			steps(player, server, deadline);
			player.Proc.StandardInput.WriteLine("quit");
			Assert.True(player.Proc.WaitForExit(15000), "the player did not quit\n" + player.Tail());
		}
		finally
		{
			player.Kill();
			server.Kill();
		}
	}

	// Taps what the tutorial points at once its arrow or drag hand shows, going through its lines before (the mask's
	// collider, or the words when the mask is off). "X?" is skipped when it is gone; "drag A B" drags.
	static void Tap(Child player, string target, DateTime deadline, Child server)
	{
		string cmd = target.StartsWith("drag ") ? target : "click " + target.TrimEnd('?');
		string name = cmd.Split(' ')[1].Split('/')[^1].Split('#')[0];
		while (DateTime.UtcNow < deadline && !player.Proc.HasExited)
		{
			string tree = player.Command("tree\nwait 1", "waiting 1 frames", deadline);
			bool shown = Regex.IsMatch(tree, @"^\s*" + Regex.Escape(name) + @"(\s|$)", RegexOptions.Multiline);
			if (shown && (tree.Contains("texArrow") || tree.Contains("texDragHand")))
			{
				string r = player.Command(cmd + "\nwait 30", "waiting 30 frames", deadline);
				if (r.Contains("clicked ") || r.Contains("dragged "))
					return;
			}
			if (!shown && target.EndsWith("?"))
				return;
			player.Command((tree.Contains("fteCollider") ? "click fteCollider" : "click wgtWords0") + "\nwait 30", "waiting 30 frames", deadline);
		}
		Assert.Fail("the tutorial never came to " + target + "\nplayer:\n" + player.Tail() + "\nserver:\n" + server.Tail());
	}

	static string Line(string key)
	{
		var locale = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(TestEnv.RepoDir, "data", "locale", "EN.json")));
		return (string)locale[key];
	}

	// Starts the server stand-in on 127.0.0.1:1901 and a free game port; waits (bounded) while
	// another run holds 1901 and fails clearly if it stays taken.
	static void StartServer(Child server, string dll, string data, DateTime deadline, params string[] more)
	{
		DateTime portDeadline = DateTime.UtcNow.AddSeconds(60);
		while (true)
		{
			if (PortFree(ConnectPort))
			{
				var args = new System.Collections.Generic.List<string> { "--data", data, "--http-port", ConnectPort.ToString(), "--game-port", FreePort().ToString() };
				args.AddRange(more);
				server.Start(dll, null, args.ToArray());
				if (server.WaitFor(t => t.Contains("game socket "), DateTime.UtcNow.AddSeconds(30)))
					return;
				server.Kill();
			}
			if (DateTime.UtcNow > portDeadline || DateTime.UtcNow > deadline)
				Assert.Fail("127.0.0.1:" + ConnectPort + " (LoginProxy.connectPort) stays taken or the server stand-in "
					+ "does not start: is a game server left running? Stop it and run again.\n" + server.Tail());
			Thread.Sleep(500);
		}
	}

	// Sends `tree` (and `wait 1`, whose answer ends the tree) until the tree matches; returns it.
	static string TreeUntil(Child player, Func<string, bool> match, DateTime deadline, Child server)
	{
		string tree = "";
		while (DateTime.UtcNow < deadline && !player.Proc.HasExited)
		{
			tree = player.Command("tree\nwait 1", "waiting 1 frames", deadline);
			if (match(tree))
				return tree;
			Thread.Sleep(500);
		}
		Assert.Fail("the player's tree never showed what was awaited\nlast tree:\n" + tree
			+ "\nplayer:\n" + player.Tail() + "\nserver:\n" + server.Tail());
		return null;
	}

	static bool PortFree(int port)
	{
		var l = new TcpListener(IPAddress.Parse(Environment.GetEnvironmentVariable("GAME_SERVER")), port);
		try { l.Start(); return true; }
		catch (SocketException) { return false; }
		finally { l.Stop(); }
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static void CopyDir(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
	}

	// A `dotnet X.dll` child process whose output (standard output and error) is gathered as it comes.
	sealed class Child
	{
		public Process Proc;
		readonly StringBuilder m_Out = new StringBuilder();

		public string Text { get { lock (m_Out) return m_Out.ToString(); } }

		public void Start(string dll, string workDir, params string[] args)
		{
			if (!File.Exists(dll))
				Assert.Fail("not built beside the tests: " + dll);
			var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			psi.ArgumentList.Add(dll);
			foreach (string a in args)
				psi.ArgumentList.Add(a);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.RedirectStandardInput = true;
			if (workDir != null)
			{
				psi.WorkingDirectory = workDir;
				psi.Environment["GAME_DATA_DIR"] = workDir;
			}
			psi.Environment["GAME_SERVER"] = Environment.GetEnvironmentVariable("GAME_SERVER");
			Proc = new Process { StartInfo = psi };
			Proc.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Out) m_Out.AppendLine(e.Data); };
			Proc.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (m_Out) m_Out.AppendLine(e.Data); };
			Proc.Start();
			Proc.BeginOutputReadLine();
			Proc.BeginErrorReadLine();
		}

		// Polls the gathered output until cond holds; false if the process ended or time ran out first.
		public bool WaitFor(Func<string, bool> cond, DateTime deadline)
		{
			while (DateTime.UtcNow < deadline)
			{
				if (cond(Text))
					return true;
				if (Proc.HasExited)
				{
					Proc.WaitForExit();
					return cond(Text);
				}
				Thread.Sleep(100);
			}
			return false;
		}

		// Types the lines and returns what came out after them, up to and with the line holding `until`.
		public string Command(string lines, string until, DateTime deadline)
		{
			int from;
			lock (m_Out) from = m_Out.Length;
			Proc.StandardInput.WriteLine(lines);
			string since = "";
			WaitFor(t => { since = t.Substring(from); return since.Contains(until); }, deadline);
			return since;
		}

		public string Tail()
		{
			string t = Text;
			return t.Length > 4000 ? "..." + t.Substring(t.Length - 4000) : t;
		}

		public void Kill()
		{
			if (Proc == null)
				return;
			try
			{
				if (!Proc.HasExited)
				{
					Proc.Kill(true);
					Proc.WaitForExit(5000);
				}
			}
			catch (InvalidOperationException) { }
			Proc.Dispose();
			Proc = null;
		}
	}
}
