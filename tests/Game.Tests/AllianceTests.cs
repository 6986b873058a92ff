using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using common;
using GameServerStandIn;
using NetKit;
using proto_structs;
using Xunit;

/// <summary>
/// The game with its GDS tables read and its proxies initialised, connected to a fresh game server stand-in as one lord
/// of realm 1 (whose computed alliances are Iron Wolves, open to all, Golden Lions, by application, and Storm Riders,
/// from level 8): the game's proxies send their requests over the socket and the answers reach their listeners.
/// </summary>
sealed class AllianceWorld : IDisposable
{
	public const string OpenAlliance = "a1-1", ApplyAlliance = "a1-2";

	public readonly GameState State;
	public readonly Handlers Handlers;
	public readonly Player Lord;
	public readonly EventLog Log;
	Session m_Session;
	TcpListener m_Listener;

	/// <summary>
	/// Shared by every test in the process and set only after the tables are read and every proxy
	/// is initialised. If loading throws, it stays false and the next call tries again.
	/// </summary>
	static bool s_Gds;

	public static void EnsureGds()
	{
		// This runs on every call, ahead of the flag check; only the table load and the proxies'
		// Init are skipped once done.
		TestEnv.EnsureGui();
		if (s_Gds)
			return;
		TestEnv.LoadGdsTables();
		ProxyMgr m = App.ProxyMgr;
		foreach (Proxy proxy in new Proxy[] { m.BuffDataProxy, m.CityProxy, m.TroopProxy, m.GeneralProxy, m.ResearchProxy, m.PlayerItemProxy, m.AllianceProxy })
			proxy.Init();
		s_Gds = true;
	}

	public AllianceWorld()
	{
		EnsureGds();
		App.ProxyMgr.ApplicationProxy.SetServerTimeMS(GameState.NowMs);
		State = new GameState(new Gds(Path.Combine(TestEnv.BaseDir, "data")));
		Handlers = new Handlers(State);
		bool created;
		// A new GUID in the name gives each world an account of its own; the lord is that
		// account's first player.
		Lord = State.Register("alliance:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
		// Records only these event ids, each with its parameter, in arrival order in Got; Count,
		// Next and Refusal read it. A wait on any other id would never end. Dispose must Stop it.
		Log = new EventLog(App.EventMgr, EventId.RpErrorReceived, EventId.AllianceCreateSuccess, EventId.AllianceValidateFailed,
			EventId.AllianceApplyResult, EventId.AllianceMemberReceived, EventId.AllianceShopItemUpdated, EventId.AllianceListReceived,
			EventId.AllianceDiaryList);
	}

	/// <summary>Connects the game's socket and pushes the lord, his city and items as the login does.</summary>
	public AllianceWorld Connect()
	{
		// The listener is kept so Dispose can stop it; it stays null if Connect never ran.
		m_Session = TestEnv.Link(Lord, State, Handlers, null, out m_Listener);
		lock (State.Lock)
		{
			var r = new Reply(m_Session, null);
			r.Push(ResponseId.PLAYER, Messages.Player(State, Lord));
			r.Push(ResponseId.CITY, Messages.City(Lord.City));
			r.Push(ResponseId.BUILDING_LIST, Messages.Buildings(Lord.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(Lord));
			r.Push(ResponseId.JOB_INFO_LIST, Messages.Jobs(Lord));
		}
		// Both the player id and the city id must match this lord, because the proxies are
		// singletons and may still hold the last test's player and city.
		Assert.True(Until(() => App.ProxyMgr.PlayerProxy.player != null && App.ProxyMgr.PlayerProxy.player.id == Lord.Id
			&& App.ProxyMgr.CityProxy.city != null && App.ProxyMgr.CityProxy.city.id == Lord.City.Id), "the login data did not arrive");
		return this;
	}

	/// <summary>
	/// Runs game frames through TestEnv.FramesUntil until cond holds; callers assert the result, so
	/// a timeout fails the test with its message.
	/// </summary>
	public bool Until(Func<bool> cond) { return TestEnv.FramesUntil(cond, 600, 5); }

	/// <summary>
	/// Counts every recorded event of the id, earlier ones too; callers read it before acting and
	/// then wait for it to grow.
	/// </summary>
	public int Count(EventId id) { return Log.Got.Count(kv => kv.Key == id); }

	/// <summary>Runs frames until an event after the given count came; its parameter.</summary>
	public T Next<T>(EventId id, int before) where T : class
	{
		// Waiting for more than before keeps an event from an earlier call in the same world from
		// passing as this one's.
		Assert.True(Until(() => Count(id) > before), "no " + id);
		return (T)Log.Got.Last(kv => kv.Key == id).Value;
	}

	/// <summary>Runs frames until a refusal after the given count reached the game; its message.</summary>
	public string Refusal(int before)
	{
		Assert.True(Until(() => Count(EventId.RpErrorReceived) > before), "no refusal came");
		return ((RpError)Log.Got.Last(kv => kv.Key == EventId.RpErrorReceived).Value).message;
	}

	/// <summary>Joins the alliance open to all, through AllianceProxy.ApplyAlliance.</summary>
	public void JoinOpenAlliance()
	{
		// Taken before the request, so the result of an earlier apply cannot satisfy the wait.
		int before = Count(EventId.AllianceApplyResult);
		App.ProxyMgr.AllianceProxy.ApplyAlliance(OpenAlliance);
		// The apply result alone does not show that the lord is in; the wait also needs
		// allianceInfo to name the open alliance.
		Assert.True(Until(() => Count(EventId.AllianceApplyResult) > before && App.ProxyMgr.AllianceProxy.HasAlliance()
			&& App.ProxyMgr.AllianceProxy.allianceInfo.id == OpenAlliance), "not joined");
	}

	public void Create(string name, string tag)
	{
		int before = Count(EventId.AllianceCreateSuccess);
		// Creation counts as done only when the success count has grown and the proxy's alliance
		// carries the name asked for.
		App.ProxyMgr.AllianceProxy.CreateAlliance(name, tag, "4-4-4-4-4-4");
		Assert.True(Until(() => Count(EventId.AllianceCreateSuccess) > before && App.ProxyMgr.AllianceProxy.allianceInfo.name == name), "not created");
	}

	public void Dispose()
	{
		// The log stops first so nothing arriving while the socket closes is recorded. The
		// listener check covers a world that was never connected.
		Log.Stop();
		TestEnv.CloseSocket();
		if (m_Listener != null) m_Listener.Stop();
	}
}

public class AllianceTests
{
	/// <summary>
	/// Read on every use, so each test reaches the current singleton.
	/// </summary>
	static AllianceProxy Proxy { get { return App.ProxyMgr.AllianceProxy; } }

	// The proxy's view of an alliance of the given level that the lord is in.
	static void InAllianceOfLevel(uint level)
	{
		AllianceWorld.EnsureGds();
		// Makes the seeded player the leader of alliance "test", then feeds the info straight into
		// the proxy's handler, without a socket. The level chooses the table row that the limit
		// and upgrade lookups read.
		App.ProxyMgr.PlayerProxy.Seed(new RpPlayer { id = "test", allianceId = "test", allianceTitle = AllianceTitle.ALLIANCE_TITLE_LEADER, level = 1 });
		Proxy.OnRpAllianceInfo(new RpAllianceInfo { allianceInfo = new AllianceInfo { id = "test", level = level } });
	}

	#region the alliance's rules in AllianceProxy

	[Theory]
	[InlineData(AllianceTitle.ALLIANCE_TITLE_LEADER, AlliancePurview.dismiss_alliance, true)]
	[InlineData(AllianceTitle.ALLIANCE_TITLE_VICE_LEADER, AlliancePurview.dismiss_alliance, false)]
	[InlineData(AllianceTitle.ALLIANCE_TITLE_OFFICER, AlliancePurview.deal_application, true)]
	[InlineData(AllianceTitle.ALLIANCE_TITLE_NONE, AlliancePurview.change_rank, false)]
	public void EachTitleHasTheRightsOfItsRowInThePurviewTable(AllianceTitle title, AlliancePurview purview, bool may)
	{
		AllianceWorld.EnsureGds();
		// Only the loaded tables are needed; the proxy answers from the purview table row of the
		// given title.
		Assert.Equal(may, Proxy.hasPurView(title, purview));
	}

	[Fact]
	public void ALowerTitleNumberRanksHigher()
	{
		Assert.True(AllianceProxy.isTitleHigher(AllianceTitle.ALLIANCE_TITLE_LEADER, AllianceTitle.ALLIANCE_TITLE_OFFICER));
		// The comparison is strict: a title is not higher than itself.
		Assert.False(AllianceProxy.isTitleHigher(AllianceTitle.ALLIANCE_TITLE_ELITE, AllianceTitle.ALLIANCE_TITLE_ELITE));
	}

	[Fact]
	public void TitleLimitsComeFromTheRowOfTheAlliancesLevel()
	{
		InAllianceOfLevel(2);
		// alliance.csv level 2: rank_2_limit 4, rank_4_limit 12.
		Assert.Equal(4, Proxy.getTitleLimitCount(AllianceTitle.ALLIANCE_TITLE_VICE_LEADER));
		Assert.Equal(12, Proxy.getTitleLimitCount(AllianceTitle.ALLIANCE_TITLE_ELITE));
	}

	[Fact]
	public void UpgradeCostsTheFundOfTheCurrentLevelAndNothingPastTheTop()
	{
		InAllianceOfLevel(2);
		// Level 2's row gives the gold and the seconds for the next level; at level 5
		// IsAlreadyMaxLevel holds and the gold lookup gives -1.
		Assert.Equal(40000, Proxy.GetUpgradeNeedGold());
		Assert.Equal(7200, Proxy.GetUpgradeNeedSecond());
		InAllianceOfLevel(5);
		Assert.True(Proxy.IsAlreadyMaxLevel());
		Assert.Equal(-1, Proxy.GetUpgradeNeedGold());
	}

	#endregion

	#region the jobs against the stand-in

	[Fact]
	public void ATakenNameComesBackAsItsValidationFailureAndNoSuccess()
	{
		using (var w = new AllianceWorld().Connect())
		{
			Proxy.CreateAlliance("Iron Wolves", "IWX", "4-4-4-4-4-4");
			Assert.True(w.Until(() => w.Count(EventId.AllianceValidateFailed) > 0), "no validation failure");
			var failed = (RpAllianceValidateFailed)w.Log.Got.First(kv => kv.Key == EventId.AllianceValidateFailed).Value;
			Assert.Equal(AllianceValidateType.VALIDATE_ALLIANCE_NAME_DUPLICATED, failed.errorList.Single().type);
			// The wait for the flag to clear shows the creation callback has run, so the zero
			// count of successes below is not read too early.
			Assert.True(w.Until(() => !Proxy.createAllianceValidateFlag), "the success callback did not run");
			Assert.Equal(0, w.Count(EventId.AllianceCreateSuccess));
			Assert.False(Proxy.HasAlliance());
		}
	}

	[Fact]
	public void RecommendedAlliancesAreThoseTheLordMayJoinAndSearchFindsByTag()
	{
		using (var w = new AllianceWorld().Connect())
		{
			// The first page of recommendations for a level-1 lord.
			Proxy.GetAllianceList(AllianceListType.ALLIANCE_LIST_RECOMMENDED, 1);
			var list = w.Next<RpAllianceList>(EventId.AllianceListReceived, 0);
			// Storm Riders takes lords from level 8.
			Assert.Equal(new[] { "Golden Lions", "Iron Wolves" }, list.allianceList.Select(a => a.name).OrderBy(n => n));
			Proxy.GetAllianceList(AllianceListType.ALLIANCE_LIST_SEARCHED, 1, "str");
			// A before count of 1 skips the recommended list's event; the search "str" must find
			// Storm Riders alone.
			list = w.Next<RpAllianceList>(EventId.AllianceListReceived, 1);
			Assert.Equal("Storm Riders", list.allianceList.Single().name);
		}
	}

	[Fact]
	public void MembersComeLeaderFirstWithTheCountOfEachTitle()
	{
		using (var w = new AllianceWorld().Connect())
		{
			w.JoinOpenAlliance();
			// Joining may already have brought a member list, so this count is taken after it.
			int before = w.Count(EventId.AllianceMemberReceived);
			Proxy.GetAllianceMemberList(1);
			var members = w.Next<RpAllianceMemberList>(EventId.AllianceMemberReceived, before);
			// Five members in all, counting the lord who just joined. titleCount is worked out
			// from the list and holds one leader and one plain member.
			Assert.Equal(5u, members.totalCount);
			Assert.Equal(AllianceTitle.ALLIANCE_TITLE_LEADER, members.memberList[0].title);
			Assert.Equal(1u, Proxy.titleCount[AllianceTitle.ALLIANCE_TITLE_LEADER]);
			Assert.Equal(1u, Proxy.titleCount[AllianceTitle.ALLIANCE_TITLE_MEMBER]);
		}
	}

	[Fact]
	public void TheDiaryOpensWithTheFoundingAndAnEmptyPageKeepsThePlace()
	{
		using (var w = new AllianceWorld().Connect())
		{
			w.Create("Night Watch", "NWT");
			// The list is cleared first so Single counts only what this request brought.
			Proxy.diaryDataList.Clear();
			Proxy.GetAllianceDiaryList(1);
			w.Next<object>(EventId.AllianceDiaryList, 0);
			Assert.Equal(w.Lord.Name, Proxy.diaryDataList.Single().playerName);
			Assert.Equal(GameState.DiaryCreated, (int)Proxy.diaryDataList[0].type);
			// Page 2 of a new alliance's diary is empty; the proxy keeps page 1 as its page and
			// keeps its entries rather than clearing them.
			Proxy.GetAllianceDiaryList(2);
			w.Next<object>(EventId.AllianceDiaryList, 1);
			Assert.Equal(1u, Proxy.nowDiaryPage);
			Assert.Single(Proxy.diaryDataList);
		}
	}

	[Fact]
	public void AnOpenAllianceIsJoinedAtOnceAsAMemberWithoutManagementRights()
	{
		using (var w = new AllianceWorld().Connect())
		{
			w.JoinOpenAlliance();
			// The newest apply result: an open alliance sets isDirectlyJoin.
			var result = (RpApplyAlliance)w.Log.Got.Last(kv => kv.Key == EventId.AllianceApplyResult).Value;
			Assert.True(result.isDirectlyJoin);
			Assert.Equal(AllianceTitle.ALLIANCE_TITLE_MEMBER, App.ProxyMgr.PlayerProxy.player.allianceTitle);
			Assert.True(App.ProxyMgr.PlayerProxy.player.alreadyJoinedAlliance);
			// A plain member lacks this purview, so the proxy must deny it to the lord.
			Assert.False(Proxy.isPlayerHasPurView(AlliancePurview.edit_outside_announcement));
		}
	}

	[Fact]
	public void AnAllianceByApplicationMarksTheApplicationInItsList()
	{
		using (var w = new AllianceWorld().Connect())
		{
			Proxy.ApplyAlliance(AllianceWorld.ApplyAlliance);
			Assert.True(w.Until(() => w.Count(EventId.AllianceApplyResult) > 0));
			var result = (RpApplyAlliance)w.Log.Got.Last(kv => kv.Key == EventId.AllianceApplyResult).Value;
			Assert.False(result.isDirectlyJoin);
			// Applying to the other alliance records an application time but leaves the lord
			// outside any alliance.
			Assert.True(result.appliedTime > 0);
			Assert.False(Proxy.HasAlliance());
		}
	}

	[Fact]
	public void LeavingPastTheNewLordsProtectionBarsJoiningForAWhile()
	{
		using (var w = new AllianceWorld())
		{
			// Set before Connect so the login carries it. The test relies on this age being past
			// the new lord's protection, so leaving brings a sanction.
			w.Lord.CreateAt = GameState.Now - 400000;
			w.Connect();
			w.JoinOpenAlliance();
			Proxy.QuiteAlliance();
			Assert.True(w.Until(() => !Proxy.HasAlliance()));
			Assert.True(App.ProxyMgr.PlayerProxy.IsInAllianceSanction());
			int errors = w.Count(EventId.RpErrorReceived);
			Proxy.ApplyAlliance(AllianceWorld.OpenAlliance);
			Assert.StartsWith("You left an alliance lately", w.Refusal(errors));
		}
	}

	[Fact]
	public void StoreWaresCostTheirPointsAndAreCappedPerDay()
	{
		using (var w = new AllianceWorld())
		{
			w.State.LordOf(w.Lord).ContributePoints = 25;
			w.Connect();
			w.JoinOpenAlliance();
			int have = App.ProxyMgr.PlayerItemProxy.GetItemCount("speedup_5m");
			// Ware 1: speedup_5m at 10 points, 5 a day.
			App.ProxyMgr.PlayerItemProxy.BuyAllianceShopItem(1, 2);
			// Worked numbers: two of ware 1 at 10 points cost 20, leaving 25 - 20 = 5 points; the
			// day's cap of 5 less 2 leaves 3, so buying 4 is refused with "Only 3 left today."
			Assert.True(w.Until(() => w.Count(EventId.AllianceShopItemUpdated) > 0));
			var times = (RpAllianceWareBuyTimes)w.Log.Got.Last(kv => kv.Key == EventId.AllianceShopItemUpdated).Value;
			Assert.Equal(2, times.records.Single(r => r.id == 1).quantity);
			Assert.True(w.Until(() => App.ProxyMgr.PlayerProxy.player.playerContributePoints == 5));
			Assert.Equal(have + 2, App.ProxyMgr.PlayerItemProxy.GetItemCount("speedup_5m"));
			int errors = w.Count(EventId.RpErrorReceived);
			App.ProxyMgr.PlayerItemProxy.BuyAllianceShopItem(1, 4);
			Assert.Equal("Only 3 left today.", w.Refusal(errors));
		}
	}

	[Fact]
	public void HelpingTakesEveryMembersJobOffTheHelpCount()
	{
		using (var w = new AllianceWorld().Connect())
		{
			w.JoinOpenAlliance();
			// The four other members of Iron Wolves each have a building job open to help.
			Assert.True(w.Until(() => Proxy.GetAllianceHelpCount() == 4));
			// After the four open jobs are helped the count must fall to 0, and the lord's
			// contribution points must reach 4.
			Proxy.DoAllianceHelp();
			Assert.True(w.Until(() => Proxy.GetAllianceHelpCount() == 0));
			Assert.True(w.Until(() => App.ProxyMgr.PlayerProxy.player.playerContributePoints == 4));
		}
	}

	[Fact]
	public void AnUpgradeRunsForTheLevelsTimeAndBlocksAnother()
	{
		using (var w = new AllianceWorld().Connect())
		{
			w.Create("Night Watch", "NWT");
			// A new alliance can upgrade at once. Afterwards upgradeAt minus Now must lie between
			// 3590 and 3600, the level's time less the seconds the frames may have taken, and a
			// second upgrade is blocked.
			Assert.True(Proxy.CanDoUpgrade());
			Proxy.DoUpgrade();
			Assert.True(w.Until(() => Proxy.IsUpgrading()));
			Assert.InRange((long)Proxy.allianceInfo.upgradeAt - GameState.Now, 3590, 3600);
			Assert.False(Proxy.CanDoUpgrade());
		}
	}

	[Fact]
	public void TheAllianceMoveSetsTheCityBesideTheChosenMember()
	{
		using (var w = new AllianceWorld())
		{
			// One move item is given before Connect so the login's item list has it.
			w.Lord.Items[GameState.MoveCityItem] = 1;
			w.Connect();
			w.JoinOpenAlliance();
			AllianceLord leader = w.State.FindAlliance(AllianceWorld.OpenAlliance).Leader;
			using (var ms = new MemoryStream())
			{
				// The item's arguments go as protobuf bytes naming the member to move beside.
				ProtoBuf.Serializer.Serialize(ms, new AllianceMoveCityItemArgs { playerId = leader.Id });
				App.ProxyMgr.PlayerItemProxy.UseItem(GameState.MoveCityItem, 1, ms.ToArray());
			}
			Assert.True(w.Until(() => App.ProxyMgr.PlayerItemProxy.GetItemCount(GameState.MoveCityItem) == 0));
			var city = App.ProxyMgr.CityProxy.city;
			// The larger of the x and y gaps must be 1, so the city is on one of the eight cells
			// around the leader; leader at (10, 10) and city at (11, 9) give max(1, 1) = 1.
			Assert.Equal(1, Math.Max(Math.Abs((int)city.x - (int)leader.X), Math.Abs((int)city.y - (int)leader.Y)));
		}
	}

	#endregion

	#region the screens against the stand-in

	// A subview of the alliance screen, added as AllianceMediator adds it (to a bare host view here).
	static T Subview<T>(GUIViewId id, params object[] args) where T : GUIView
	{
		// A bare host GameObject stands in for the alliance screen; AddSubview hands the view to
		// the callback once it is built, so the loop waits up to 100 frames for it.
		var host = new UnityEngine.GameObject("host").AddComponent<GUIView>();
		T view = null;
		App.GUIMgr.AddSubview(host, host.gameObject, id, UnityEngine.Vector3.zero, v => view = (T)v, args);
		Assert.True(TestEnv.FramesUntil(() => view != null, 100), id + " did not open");
		return view;
	}

	// Removes a subview and its host, with the mediator's listeners, as AllianceMediator's removal does.
	static void Drop(GUIView view)
	{
		// OnRemove runs before Destroy so the mediator's listeners are dropped while the view
		// still exists; the view's parent is the host, so destroying it removes both.
		view.GetComponent<IShowHideMediator>().OnRemove();
		UnityEngine.Object.Destroy(view.transform.parent.gameObject);
	}

	// A tap as the player host makes it, past the GUI's click interval (0.2 s).
	static void Click(UnityEngine.Component c)
	{
		// Waiting 250 ms, more than the 0.2 s interval, keeps two taps in a row from being dropped
		// as one; the 15 frames let the tap's work run.
		Thread.Sleep(250);
		Assert.True(UICamera.Click(c.gameObject), c.name + " took no tap");
		TestEnv.Frames(15);
	}

	[Fact]
	public void TheCreateFormRefusesAShortNameAtItsFieldAndCreatesWithItsBanner()
	{
		using (var w = new AllianceWorld().Connect())
		{
			var view = Subview<AllianceCreateView>(GUIViewId.AllianceCreateView);
			// Two letters are too short: the form must show the name-length error in its field
			// label, coloured by the prefix, and send nothing.
			view.inpName.value = "NW";
			view.inpTag.value = "NWT";
			Click(view.btnCreate);
			Assert.Equal("[FA7800]" + DI18n.T("alliance.error.alliance_name_length_too_short"), view.lblValidNameTips.text);
			view.inpName.value = "Night Watch";
			Click(view.btnCreate);
			Assert.True(w.Until(() => Proxy.HasAlliance() && Proxy.allianceInfo.name == "Night Watch"), "not created");
			// The alliance's flag must be the one the form's banner builds.
			Assert.Equal(view.objFlag.GetFlagStr(), Proxy.allianceInfo.flag);
			Drop(view);
		}
	}

	[Fact]
	public void TheCreateFormShownAgainAfterTheGoldCameLetsTheLordCreate()
	{
		using (var w = new AllianceWorld())
		{
			// Ten gold is too little to create; the form must open with its create button
			// disabled.
			w.Lord.Gold = 10;
			w.Connect();
			// Connect may see the last test's lord of the same id; this one's login is the one with 10 gold.
			Assert.True(w.Until(() => App.ProxyMgr.PlayerProxy.player.gold == 10), "the login did not come");
			var view = Subview<AllianceCreateView>(GUIViewId.AllianceCreateView);
			Assert.False(view.btnCreate.isEnabled);
			// The gold comes as the server pushes the lord; the lord leaves the tab and comes back.
			lock (w.State.Lock) w.Lord.Gold = 1000;
			// FakeDispatch hands the message straight to the game's listeners, without the socket;
			// the next line shows the proxy is updated at once.
			App.SocketMgr.FakeDispatch(ResponseId.PLAYER, Messages.Player(w.State, w.Lord));
			Assert.Equal(1000ul, App.ProxyMgr.PlayerProxy.player.gold);
			var tab = view.GetComponent<IShowHideMediator>();
			// Hiding and showing the tab again must check the gold anew and enable the button.
			tab.Hide();
			tab.Show();
			Assert.True(view.btnCreate.isEnabled, "creation stays blocked");
			Drop(view);
		}
	}

	[Fact]
	public void TheTitleDialogGivesTheChosenTitle()
	{
		using (var w = new AllianceWorld().Connect())
		{
			// Dialogs left open by earlier tests would otherwise be found by FindObjectOfType
			// below.
			TestEnv.CloseDialogsLeftOpen();
			w.Create("Night Watch", "NWT");
			AllianceLord applicant = w.State.FindAlliance(Proxy.allianceInfo.id).Applications[0].Key;
			bool accepted = false;
			Proxy.AllianceApplicationManagement(ApplicationManagementType.APPLICATION_MANAGEMENT_TYPE_ACCEPETED, new[] { applicant.Id }, () => accepted = true);
			Assert.True(w.Until(() => accepted));
			var info = new RpPlayerInfo { playerId = applicant.Id, allianceTitle = AllianceTitle.ALLIANCE_TITLE_MEMBER };
			App.GUIMgr.OpenDialog(GUIDialogId.AllianceChangeTitle, info, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			AlliancechangeTitleDialog dlg = null;
			Assert.True(w.Until(() => (dlg = UnityEngine.Object.FindObjectOfType<AlliancechangeTitleDialog>()) != null));
			TestEnv.Frames(30);
			var items = dlg.titleGrid.GetComponentsInChildren<AllianceTitleItem>();
			// The leader may hand on his own title; the titles below it are open while they have room.
			Assert.Equal(new[] { true, true, true, true, true }, items.Select(i => i.btnSelect.isEnabled));
			// Each title item is named after its AllianceTitle value; the officer title is chosen
			// by its toggle.
			items.Single(i => i.name == AllianceTitle.ALLIANCE_TITLE_OFFICER.ToString()).togSelect.value = true;
			Click(dlg.btnConfirm);
			Assert.True(w.Until(() => applicant.Title == AllianceTitle.ALLIANCE_TITLE_OFFICER), "the title did not change");
			Assert.True(w.Until(() => App.GUIMgr.GetDialog(GUIDialogId.AllianceChangeTitle) == null), "the dialog did not close");
		}
	}

	[Fact]
	public void TheContributionFormTakesWholeBundlesOfWhatTheLordHoldsAndDonatesThem()
	{
		using (var w = new AllianceWorld())
		{
			w.Lord.City.Food = 50000;
			w.Connect();
			w.JoinOpenAlliance();
			var view = Subview<AllianceContributionView>(GUIViewId.AllianceContributionView);
			// The view is deactivated first so the mediator's Show runs as it does when the tab is
			// opened.
			view.gameObject.SetActive(false);
			view.GetComponent<IShowHideMediator>().Show();
			Assert.True(w.Until(() => view.lblDailyLimit.text == "15"), "no donation points came");
			// Food is the second row: 10000 a bundle, 10 points each, so 50000 holds five and the day takes 15 points.
			UIInput food = view.iptArray[1];
			// Worked numbers: 50000 food holds five bundles of 10000, so 9 becomes 5; five bundles
			// are 50 points but the day allows 15, so +15 is shown. One bundle shows +10, and
			// donating it adds 100 to the fund and leaves 40000 food.
			food.value = "9";
			food.Submit();
			Assert.Equal("5", food.value);
			Assert.Equal("+15", view.lblCurDonate.text);
			food.value = "1";
			food.Submit();
			Assert.Equal("+10", view.lblCurDonate.text);
			ulong fund = Proxy.allianceInfo.gold;
			Click(view.btnDonate);
			Assert.True(w.Until(() => view.lblDailyDonate.text == "10" && Proxy.allianceInfo.gold == fund + 100), "not donated");
			Assert.Equal(40000ul, App.ProxyMgr.CityProxy.city.food);
			Drop(view);
		}
	}

	[Fact]
	public void ADonationWithAClearedRowDonatesTheOtherRows()
	{
		using (var w = new AllianceWorld())
		{
			w.Lord.City.Food = 50000;
			w.Connect();
			w.JoinOpenAlliance();
			var view = Subview<AllianceContributionView>(GUIViewId.AllianceContributionView);
			view.gameObject.SetActive(false);
			view.GetComponent<IShowHideMediator>().Show();
			Assert.True(w.Until(() => view.lblDailyLimit.text == "15"), "no donation points came");
			view.iptArray[1].value = "1";
			view.iptArray[1].Submit();
			// The silver row is cleared and left without submitting.
			view.iptArray[0].value = "";
			// The cleared silver row must not stop the food row from being donated.
			ulong fund = Proxy.allianceInfo.gold;
			Click(view.btnDonate);
			Assert.True(w.Until(() => view.lblDailyDonate.text == "10" && Proxy.allianceInfo.gold == fund + 100), "not donated");
			Assert.Equal(40000ul, App.ProxyMgr.CityProxy.city.food);
			Drop(view);
		}
	}

	[Fact]
	public void TheMoveDialogListsTheOtherMembersAndHandsOnTheOneChosen()
	{
		using (var w = new AllianceWorld().Connect())
		{
			TestEnv.CloseDialogsLeftOpen();
			w.JoinOpenAlliance();
			string chosen = null;
			// The dialog's parameter is the callback that gets the id of the member chosen.
			App.GUIMgr.OpenDialog(GUIDialogId.AllianceMoveCityDialog, (Action<string>)(id => chosen = id), null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			AllianceMoveCityDialog dlg = null;
			Assert.True(w.Until(() => (dlg = UnityEngine.Object.FindObjectOfType<AllianceMoveCityDialog>()) != null
				&& dlg.listView.GetComponentsInChildren<AllianceMoveCityMemberItem>().Length == 4), "the other four members are not listed");
			TestEnv.Frames(30);
			// The move button stays disabled until a member is tapped.
			Assert.False(dlg.MoveCityBtn.isEnabled);
			AllianceLord leader = w.State.FindAlliance(AllianceWorld.OpenAlliance).Leader;
			Click(dlg.listView.GetComponentsInChildren<AllianceMoveCityMemberItem>().Single(i => i.GeneralName.text == leader.Name));
			Assert.True(dlg.MoveCityBtn.isEnabled);
			Click(dlg.MoveCityBtn);
			DoubleConfirmDialogTemp confirm = null;
			Assert.True(w.Until(() => (confirm = UnityEngine.Object.FindObjectOfType<DoubleConfirmDialogTemp>()) != null), "no confirmation");
			TestEnv.Frames(30);
			// The confirmation's button is found by its child name, btnConfirm.
			Click(confirm.transform.Find("btnConfirm"));
			Assert.True(w.Until(() => chosen != null));
			Assert.Equal(leader.Id, chosen);
		}
	}

	[Fact]
	public void TheInfoPageOffersTheAnnouncementForEditingOnlyToTitlesWithTheRight()
	{
		using (var w = new AllianceWorld().Connect())
		{
			w.JoinOpenAlliance();
			var view = Subview<AllianceInfoView>(GUIViewId.AllianceInfoView);
			view.gameObject.SetActive(false);
			view.GetComponent<IShowHideMediator>().Show();
			// The text must equal the alliance's description and not be empty, so an empty label
			// before the info arrives cannot pass.
			Assert.True(w.Until(() => view.lblAnnouncementOut.text == Proxy.allianceInfo.desc && view.lblAnnouncementOut.text != ""), "no alliance info");
			Assert.True(view.lblAnnouncementOut.gameObject.activeSelf);
			Assert.False(view.inpAnnouncementOut.gameObject.activeSelf);
			Drop(view);
		}
		using (var w = new AllianceWorld().Connect())
		{
			w.Create("Night Watch", "NWT");
			var view = Subview<AllianceInfoView>(GUIViewId.AllianceInfoView);
			view.gameObject.SetActive(false);
			view.GetComponent<IShowHideMediator>().Show();
			Assert.True(w.Until(() => view.inpAnnouncementOut.gameObject.activeSelf), "the leader may not edit");
			// The newline typed in the field is saved as a space.
			view.inpAnnouncementOut.value = "Lords of the north\nwelcome";
			view.inpAnnouncementOut.Submit();
			Assert.True(w.Until(() => Proxy.allianceInfo.desc == "Lords of the north welcome"), "not saved");
			Drop(view);
		}
	}

	[Fact]
	public void ALordsAttackOnAnotherAllianceIsAnAlarmOnItsWayThenABattleInTheReports()
	{
		using (var w = new AllianceWorld())
		{
			bool created;
			// A second account gives a foe outside the lord's alliance.
			Player foe = w.State.Register("foe:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
			w.Lord.Units["infantry|1"] = 50;
			w.Connect();
			w.Create("Wolves", "WLF");
			March m;
			lock (w.State.Lock)
			{
				// The foe's alliance is made straight in the state, under the lock.
				w.State.CreateAlliance(foe, "Bears", "BRS", "1-1-1-1-1-1", GameState.Now, new List<AllianceValidateField>());
				MarchTeam team = w.State.CreateTeam(w.Lord, 0, new List<GeneralInMarchTeam>
				{
					new GeneralInMarchTeam { generalId = w.Lord.Generals[0].id, unitType = "infantry", unitLevel = 1, unitQty = 50, teamPosition = 2 },
				});
				m = w.State.StartMarch(w.Lord, team, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, foe.City.X, foe.City.Y, foe, GameState.Now);
			}
			var view = Subview<AllianceBattleReportView>(GUIViewId.AllianceBattleReportView);
			view.gameObject.SetActive(false);
			view.GetComponent<IShowHideMediator>().Show();
			// On its way: the alliance's own attack, the lord on the left.
			AllianceBattleReportPvpItem alarm = null;
			// While on its way the march shows as a PvP alarm with the lord on the left and the
			// foe on the right, each behind his alliance's tag.
			Assert.True(w.Until(() => (alarm = view.listPvpReport.GetComponentInChildren<AllianceBattleReportPvpItem>()) != null), "no alarm");
			Assert.Equal(new[] { DI18n.T("alliance.pvp_attack"), "[WLF] " + w.Lord.Name, "[BRS] " + foe.Name },
				new[] { alarm.reportType.text, alarm.lblLeftPlayerName.text, alarm.lblRightPlayerName.text });
			lock (w.State.Lock)
			{
				// Advances first to the march's arrival, then to the end of its battle, so the
				// report exists.
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				w.State.AdvanceMarches(m.BattleEndsAt);
			}
			// The reports' wording as the LOCALE pack brings it.
			DI18n.Load(Locale.EN, File.ReadAllText(Path.Combine(TestEnv.BaseDir, "data", "locale", "EN.json")));
			// The English locale is loaded first so the report's wording can be matched.
			view.togRaidHistroy.value = true;
			AllianceBattleReportItem report = null;
			Assert.True(w.Until(() => (report = view.listReportHistroy.GetComponentInChildren<AllianceBattleReportItem>()) != null), "no report");
			Assert.StartsWith("[WLF] " + w.Lord.Name + " defeated [BRS] " + foe.Name + " at ", report.lblInfoText.text);
			Drop(view);
		}
	}

	// The send-resources dialog for an ally, opened as his city's transport item on the map opens it.
	static AllianceTransportDialog Transport(EcoWorld w, Player ally)
	{
		// The last transport dialog must be gone, or FindObjectOfType below could return it.
		Assert.True(w.Until(() => App.GUIMgr.GetDialog(GUIDialogId.AllianceTransport) == null), "the last one did not close");
		// The dialog learns the ally's name and city position, as the map's city item passes them.
		App.GUIMgr.OpenDialog(GUIDialogId.AllianceTransport, new RpPlayerInfo { playerName = ally.Name, cityX = ally.City.X, cityY = ally.City.Y });
		AllianceTransportDialog dlg = null;
		Assert.True(w.Until(() => (dlg = UnityEngine.Object.FindObjectOfType<AllianceTransportDialog>()) != null), "no transport dialog");
		TestEnv.Frames(30);
		return dlg;
	}

	[Fact]
	public void TheTransportDialogSendsWhatItsSlidersSetAndRefusesAnotherWhileTheCaravanIsOut()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			w.Built("market", 1);
			Player ally = MapTests.Ally(w);
			w.Connect();
			TestEnv.CloseDialogsLeftOpen();
			AllianceTransportDialog dlg = Transport(w, ally);
			// A tap on the middle of the silver slider: half of the 5000 silver.
			Click(dlg.sldResource[0]);
			// The tap lands on the slider's middle, so half of 5000 silver gives 2500. A tax of 27
			// in 10000 takes 6.75, leaving 2493.25, shown as 2493.
			Assert.Equal("2500", dlg.lblLoadCount[0].text);
			// building_market level 1: tax_rate 27 in 10000ths.
			Assert.Equal("2493", dlg.lblAfterTaxLoadCount[0].text);
			Assert.True(w.Until(() => dlg.lblTransportTime.text != ""), "no transport time");
			string time = dlg.lblTransportTime.text;
			Click(dlg.btnTransport);
			Assert.True(w.Until(() => App.ProxyMgr.MarchProxy.Marches.Count == 1), "no caravan");
			// The time shown before sending must equal the caravan's duration, formatted the same
			// way.
			Assert.Equal(time, TimeFormatter.FormatH2M2S2Trim((int)App.ProxyMgr.MarchProxy.Marches.Values.First().MarchInfo.jobParams.duration));
			lock (w.State.Lock)
				Assert.Equal(2500ul, w.Lord.City.Silver);
			// building_market level 1 has one caravan.
			dlg = Transport(w, ally);
			// Level 1 of the market has a single caravan, and it is still out, so a second sending
			// must be refused with the team overflow message.
			Click(dlg.sldResource[1]);
			Click(dlg.btnTransport);
			ConfirmationDialog said = null;
			Assert.True(w.Until(() => (said = UnityEngine.Object.FindObjectOfType<ConfirmationDialog>()) != null), "no refusal");
			Assert.Equal(DI18n.T("errors.transport.team_overflow"), said.lblMessage.text);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void ASliderPastTheCaravansLoadTakesTheExcessFromTheOtherTwoByTheirShares()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			w.Built("market", 1);
			Player ally = MapTests.Ally(w);
			w.Lord.City.Silver = w.Lord.City.Food = w.Lord.City.Wood = 20000;
			w.Connect();
			TestEnv.CloseDialogsLeftOpen();
			AllianceTransportDialog dlg = Transport(w, ally);
			// building_market level 1 carries 10000: 3000 silver and 1000 food, then 8000 wood is 2000 over, 3:1.
			dlg.sldResource[0].value = 0.3f;
			// Worked numbers: the load is 10000, so 0.3 and 0.1 give 3000 silver and 1000 food.
			// The 8000 wood brings the total to 12000, 2000 over, which is taken 3:1 from silver
			// and food: 3000 - 1500 = 1500 and 1000 - 500 = 500.
			dlg.sldResource[1].value = 0.1f;
			dlg.sldResource[2].value = 0.8f;
			Assert.Equal(new[] { "1500", "500", "8000" }, dlg.lblLoadCount.Select(l => l.text));
			Assert.Equal("[fff8ca]10,000 [f0c067]/ 10,000", dlg.lblLoadTotalCount.text);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	#endregion
}
