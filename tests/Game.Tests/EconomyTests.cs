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
/// The game with its GDS tables read and the proxies that depend on them initialised, connected to a fresh game server
/// stand-in as one lord: the game's proxies send their requests over the socket and the stand-in's answers reach their
/// listeners.
/// </summary>
sealed class EcoWorld : IDisposable
{
	public readonly GameState State;
	public readonly Handlers Handlers;
	public readonly Player Lord;
	Session m_Session;
	TcpListener m_Listener;
	readonly EventLog m_Errors;
	int m_Rcs;
	readonly Action<object> m_OnRc;
	// The requests (not heartbeats) the stand-in has answered, by sequence number.
	readonly System.Collections.Concurrent.ConcurrentDictionary<uint, bool> m_Answered = new System.Collections.Concurrent.ConcurrentDictionary<uint, bool>();

	static bool s_GdsLoaded;

	// GDSMgr.InitGDSData without the SQLite hand-over: every table of data/gds into its GDSKit class, then
	// ProxyMgr.InitGDSDependentProxys, as GStatusLoad runs them.
	static void EnsureGds()
	{
		TestEnv.EnsureGui();
		if (s_GdsLoaded)
			return;
		TestEnv.LoadGdsTables();
		// The host installs the platform SDK's stand-in before the game starts (PaymentProxy reads its store). The
		// proxies are made once a run: another test may have initialised them already.
		PlatformSdk.Install();
		if (App.ProxyMgr.TroopProxy.TroopBuildingProps.Count == 0)
			App.ProxyMgr.InitGDSDependentProxys();
		// Those of this area, should another test have initialised only some (an alliance's or a quest's test leaves the
		// alliance and tournament proxies out: without them the alliance's tournament ranks never reach a dialog).
		ProxyMgr m = App.ProxyMgr;
		FieldInfo inited = typeof(Proxy).GetField("isInited", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (Proxy proxy in new Proxy[] { m.BuffDataProxy, m.OuterCityProxy, m.CityProxy, m.TroopProxy, m.RequirementProxy,
			m.SkillGDSProxy, m.GeneralProxy, m.ResearchProxy, m.PlayerItemProxy, m.AllianceProxy, m.TournamentProxy })
			if (!(bool)inited.GetValue(proxy))
				proxy.Init();
		s_GdsLoaded = true;
	}

	public EcoWorld()
	{
		EnsureGds();
		State = new GameState(new Gds(Path.Combine(TestEnv.BaseDir, "data")));
		Handlers = new Handlers(State);
		bool created;
		Lord = State.Register("eco:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
		m_Errors = new EventLog(App.EventMgr, EventId.RpErrorReceived);
		m_OnRc = rc => { if (m_Answered.ContainsKey(((RpRC)rc).seqNum)) m_Rcs++; };
		App.SocketMgr.AddListener(ResponseId.RC, m_OnRc);
	}

	/// <summary>Connects the game's socket and pushes what the login sends (the lists of the lord and his city).</summary>
	public EcoWorld Connect()
	{
		m_Session = TestEnv.Link(Lord, State, Handlers, (id, reply) =>
		{
			if (id != RequestId.HEART_BEAT)
				m_Answered[reply.SeqNum.Value] = true;
		}, out m_Listener);
		Pushed();
		return this;
	}

	/// <summary>Pushes the lord's lists as the login does and runs frames until the game has them.</summary>
	public void Pushed()
	{
		// The illustration list goes last: its event (posted by nothing else) says the game has handled them all.
		var done = new EventLog(App.EventMgr, EventId.GeneralIllustrationUpdated);
		lock (State.Lock)
		{
			var r = new Reply(m_Session, null);
			r.Push(ResponseId.PLAYER, Messages.Player(State, Lord));
			r.Push(ResponseId.CITY, Messages.City(Lord.City));
			r.Push(ResponseId.BUILDING_LIST, Messages.Buildings(Lord.City));
			r.Push(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(Lord.City));
			r.Push(ResponseId.JOB_INFO_LIST, Messages.Jobs(Lord));
			r.Push(ResponseId.UNIT_LIST, Messages.Units(Lord));
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(Lord));
			r.Push(ResponseId.RESEARCH_LIST, Messages.Research(Lord));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(Lord));
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(Lord));
			r.Push(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(State, Lord));
			r.Push(ResponseId.GENERAL_ILLUSTRATION_LIST, EcoMessages.Illustrations(State, Lord));
		}
		Assert.True(TestEnv.FramesUntil(() => done.Has(EventId.GeneralIllustrationUpdated), 500, 5), "the lists did not arrive");
		done.Stop();
	}

	/// <summary>Runs frames until cond holds (the answer to a request the game sent has been handled).</summary>
	public bool Until(Func<bool> cond) { return TestEnv.FramesUntil(cond, 600, 5); }

	/// <summary>The message of the last refusal that reached the game (SocketMgr posts it as RpErrorReceived).</summary>
	public string LastError
	{
		get
		{
			var e = m_Errors.Got.LastOrDefault();
			return e.Value is RpError ? ((RpError)e.Value).message : null;
		}
	}

	public bool Refused(int before) { return m_Errors.Got.Count > before; }
	public int ErrorCount { get { return m_Errors.Got.Count; } }

	public Slot SlotOf(string building) { return Lord.City.Slots.Values.First(s => s.Name == building); }

	/// <summary>Puts a building of the city at a level (before Connect).</summary>
	public Slot Built(string building, uint level)
	{
		Slot s = SlotOf(building);
		s.Level = level;
		s.BuildingId = "b-" + building;
		return s;
	}

	/// <summary>
	/// Sends a request through the game (act) and runs frames until its answer has been handled: the RC (which comes
	/// after everything the stand-in pushed for it) or a refusal. True when it was not refused.
	/// </summary>
	public bool Send(Action act)
	{
		int errors = ErrorCount, answered = m_Rcs + errors;
		act();
		Assert.True(Until(() => m_Rcs + ErrorCount > answered), "no answer");
		return !Refused(errors);
	}

	/// <summary>Sends a request through the game and returns the refusal's message (null if it was not refused).</summary>
	public string Refusal(Action act)
	{
		return Send(act) ? null : LastError;
	}

	public void Dispose()
	{
		m_Errors.Stop();
		App.SocketMgr.RmListener(ResponseId.RC, m_OnRc);
		TestEnv.CloseSocket();
		if (m_Listener != null) m_Listener.Stop();
	}
}

public class EconomyTests
{
	[Fact]
	public void UpgradeStartsABuildingJobOfTheTableTimeAndPaysItsCost()
	{
		using (var w = new EcoWorld().Connect())
		{
			Slot quarter = w.SlotOf("officerquarter");
			ulong food = App.ProxyMgr.CityProxy.city.food;
			Assert.True(w.Send(() => App.ProxyMgr.CityProxy.UpgradeBuilding(quarter.Id)));

			JobVO job = App.ProxyMgr.CityProxy.GetBuildingJob(quarter.Id);
			// city_building need_time is in ms: the officer quarter's level 1 takes 30000 ms.
			Assert.Equal(30u, job.Duration);
			Assert.Equal(food - 100, App.ProxyMgr.CityProxy.city.food);
			// One building job at a time: the client's check and the stand-in agree.
			Slot center = w.SlotOf("researchcenter");
			Assert.False(App.ProxyMgr.CityProxy.IsBuildingUpgradable(center.Id));
			Assert.Equal("The builders are busy with another building.", w.Refusal(() => App.ProxyMgr.CityProxy.UpgradeBuilding(center.Id)));
		}
	}

	[Fact]
	public void UpgradeMissingARequirementIsRefusedWithItsMessage()
	{
		using (var w = new EcoWorld().Connect())
		{
			// wall level 2 needs fortress level 2: the client's requirement check fails, and so does the request.
			Assert.False(App.ProxyMgr.RequirementProxy.CheckBuildingReq("wall", 2).isOk);
			Slot wall = w.SlotOf("wall");
			Assert.Equal("Needs fortress level 2.", w.Refusal(() => App.ProxyMgr.CityProxy.UpgradeBuilding(wall.Id)));
			Assert.Equal(1u, wall.Level);
			Assert.Empty(w.Lord.Jobs);
		}
	}

	[Fact]
	public void UpgradeWithoutTheResourcesIsRefusedAndCostsNothing()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.City.Food = 50;
			w.Connect();
			Slot quarter = w.SlotOf("officerquarter");
			RequirementProxy.CheckResult check = App.ProxyMgr.RequirementProxy.CheckBuildingReq("officerquarter", 1);
			Assert.False(check.isOk);
			Assert.True(check.isOkExceptResource);
			string refusal = w.Refusal(() => App.ProxyMgr.CityProxy.UpgradeBuilding(quarter.Id));
			Assert.StartsWith("Not enough resources", refusal);
			Assert.Equal(50ul, w.Lord.City.Food);
			Assert.Equal(5000ul, w.Lord.City.Wood);
		}
	}

	[Fact]
	public void InstantUpgradeCostsTheGoldTheClientShows()
	{
		using (var w = new EcoWorld().Connect())
		{
			Slot quarter = w.SlotOf("officerquarter");
			int price = App.ProxyMgr.CityProxy.GetInstantBuildRuby("officerquarter", 1);
			ulong gold = w.Lord.Gold;
			Assert.True(w.Send(() => App.ProxyMgr.CityProxy.InstanceUpgradeBuilding(quarter.Id)));
			Assert.Equal(1u, App.ProxyMgr.CityProxy.GetBuilding(quarter.Id).level);
			Assert.True(price > 0);
			Assert.Equal(gold - (ulong)price, w.Lord.Gold);
			Assert.Equal(w.Lord.Gold, App.ProxyMgr.PlayerProxy.player.gold);
		}
	}

	[Fact]
	public void TrainingTakesTheTroopTimeAndItsInstantFinishCostsTheClientsPrice()
	{
		using (var w = new EcoWorld())
		{
			w.Built("infantrycamp", 1);
			w.Connect();
			GDSKit.troop_stats infantry = GDSKit.troop_stats.GetInstance("infantry", 1);
			int batch = App.ProxyMgr.TroopProxy.GetMaxCanTrainingTroopIgnoreFood(infantry);
			Assert.Equal(20, batch);
			Assert.True(w.Send(() => App.ProxyMgr.TroopProxy.TrainUnit("infantry", 1, (ulong)batch)));
			Assert.Single(App.ProxyMgr.JobProxy.TrainingJobs);
			JobVO job = App.ProxyMgr.JobProxy.TrainingJobs[0];
			// troop_stats need_time is in ms per troop: 20 infantry take 20 * 15000 ms.
			Assert.Equal(300u, job.Duration);
			Assert.Equal(5000ul - 20 * 20, App.ProxyMgr.CityProxy.city.food);

			int price = App.ProxyMgr.JobProxy.GetInstantFinishRuby(job.JobID);
			ulong gold = w.Lord.Gold;
			Assert.True(w.Send(() => App.ProxyMgr.JobProxy.RequestInstantJob(job.JobID)));
			Assert.Equal(20ul, App.ProxyMgr.TroopProxy.AvailableTroopCount);
			Assert.True(price > 0);
			Assert.Equal(gold - (ulong)price, w.Lord.Gold);
			Assert.Empty(App.ProxyMgr.JobProxy.TrainingJobs);
		}
	}

	[Fact]
	public void ACampTrainsOneBatchAtATimeNoLargerThanItsSize()
	{
		using (var w = new EcoWorld())
		{
			w.Built("infantrycamp", 1);
			w.Connect();
			Assert.Equal("The camp trains at most 20 at a time.", w.Refusal(() => App.ProxyMgr.TroopProxy.TrainUnit("infantry", 1, 21)));
			Assert.Empty(w.Lord.Jobs);
			// One batch at a time in a camp.
			Assert.True(w.Send(() => App.ProxyMgr.TroopProxy.TrainUnit("infantry", 1, 5)));
			Assert.Equal("The infantrycamp is already training.", w.Refusal(() => App.ProxyMgr.TroopProxy.TrainUnit("infantry", 1, 5)));
			Assert.Single(w.Lord.Jobs);
		}
	}

	[Fact]
	public void AGeneralDraggedOntoASquadUnitOfTheSquadCenterAndConfirmedFormsTheSquad()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Units["infantry|1"] = 20;
			w.Built("infantrycamp", 1);
			w.Connect();
			SquadCenterView view = Open<SquadCenterView>(w, GUIDialogId.SquadCenter, 0u);
			GeneralItem card = view.generalGrid.GetComponentInChildren<GeneralItem>();
			SquadUnit unit = view.squadUnits.GetComponentInChildren<SquadUnit>();
			// The finger's drag and drop, as the player host's drag command plays it.
			Assert.True(UICamera.Drag(card.gameObject, unit.gameObject));
			Assert.Equal(SquadUnit.SquadUnitState.ALL_IN, unit.curState);
			Assert.Equal("[000000]20[000000]/160", view.curTroopInfo.label.text);
			Thread.Sleep(250);
			Assert.True(w.Send(() => UICamera.Click(view.btnConfirm.gameObject)));
			MarchTeam team = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(0);
			Assert.Equal(w.Lord.Generals[0].id, team.generalList[0].id);
			Assert.Equal(20ul, team.generalList[0].unitQty);
			Assert.Equal(0ul, App.ProxyMgr.TroopProxy.AvailableTroopCount);
			// The troops in the squad count against the capacity the camps give (1000 for an infantry camp of level 1).
			Assert.Equal(980ul, App.ProxyMgr.TroopProxy.MaxTrainingNumber);
		}
	}

	// A click whose handlers throw nothing: what the player loop catches while it runs is collected.
	static void ClickThrowingNothing(UnityEngine.GameObject button)
	{
		var thrown = new List<Exception>();
		Action<Exception> report = UnityEngine.PlayerLoop.OnException;
		UnityEngine.PlayerLoop.OnException = e => thrown.Add(e);
		try { Assert.True(UICamera.Click(button)); }
		finally { UnityEngine.PlayerLoop.OnException = report; }
		Assert.Empty(thrown);
	}

	[Fact]
	public void ConfirmingAGeneralPlacedWithNoTroopsToChooseSendsNothingAndThrowsNothing()
	{
		using (var w = new EcoWorld().Connect())
		{
			SquadCenterView view = Open<SquadCenterView>(w, GUIDialogId.SquadCenter, 0u);
			GeneralItem card = view.generalGrid.GetComponentInChildren<GeneralItem>();
			SquadUnit unit = view.squadUnits.GetComponentInChildren<SquadUnit>();
			Assert.True(UICamera.Drag(card.gameObject, unit.gameObject));
			Assert.Equal(SquadUnit.SquadUnitState.GENERAL_IN, unit.curState);
			Thread.Sleep(250);
			ClickThrowingNothing(view.btnConfirm.gameObject);
			TestEnv.Frames(30);
			Assert.Null(App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(0));
		}
	}

	// A squad of the lord's first general with troops at its first place, and a second general, Borin, with the
	// troops given, at its second place (or in none: teamPosition -1).
	static General SquadOfTwo(EcoWorld w, ulong first, int secondPosition, ulong second)
	{
		var borin = new General { id = "g-borin", cityId = w.Lord.City.Id, name = "Borin", level = 1, unitType = "", teamPosition = -1 };
		borin.finalLeaderShip = w.State.Leadership(borin);
		w.Lord.Generals.Add(borin);
		var conf = new List<GeneralInMarchTeam> { new GeneralInMarchTeam { generalId = w.Lord.Generals[0].id, unitType = "infantry", unitLevel = 1, unitQty = first, teamPosition = 0 } };
		if (secondPosition >= 0)
			conf.Add(new GeneralInMarchTeam { generalId = borin.id, unitType = "infantry", unitLevel = 1, unitQty = second, teamPosition = (uint)secondPosition });
		lock (w.State.Lock)
			w.State.CreateTeam(w.Lord, 0, conf);
		return borin;
	}

	[Fact]
	public void RefillRightAfterAGeneralIsDismissedFillsTheOthers()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Units["infantry|1"] = 35;
			w.Built("infantrycamp", 1);
			General borin = SquadOfTwo(w, 20, 1, 10);
			w.Connect();
			SquadCenterView view = Open<SquadCenterView>(w, GUIDialogId.SquadCenter, 0u);
			SquadUnit first = view.squadUnits.GetComponentInChildren<SquadUnit>();
			// The first general dragged out of the squad onto the grid, and Refill pressed before the server's answer.
			Assert.True(UICamera.Drag(first.gameObject, view.genaralsArea.gameObject));
			Thread.Sleep(250);
			ClickThrowingNothing(view.btnRefill.gameObject);
			// Borin's 10 and the camp's 5.
			Assert.True(w.Until(() => App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(0).generalList.Exists(g => g.id == borin.id && g.unitQty == 15)));
			Assert.Single(App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(0).generalList);
		}
	}

	[Fact]
	public void ASquadGeneralOpenedAndCancelledIsRefilledWithTheCampsTroopsOnly()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Units["infantry|1"] = 25;
			w.Built("infantrycamp", 1);
			SquadOfTwo(w, 20, -1, 0);
			w.Connect();
			SquadCenterView view = Open<SquadCenterView>(w, GUIDialogId.SquadCenter, 0u);
			SquadUnit first = view.squadUnits.GetComponentInChildren<SquadUnit>();
			// Opened twice: its 20 and the camp's 5 are offered each time.
			for (int i = 0; i < 2; i++)
			{
				Assert.True(UICamera.Click(first.gameObject));
				Assert.Equal("[000000]25[000000]/160", view.curTroopInfo.label.text);
				Thread.Sleep(250);
				Assert.True(UICamera.Click(view.btnCancel.gameObject));
				Thread.Sleep(250);
			}
			Assert.Equal(5ul, App.ProxyMgr.TroopProxy.AvailableTroops[TroopProxy.TroopType.Infantry][1]);
			Assert.True(w.Send(() => UICamera.Click(view.btnRefill.gameObject)));
			Assert.Equal(25ul, App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(0).generalList[0].unitQty);
		}
	}

	[Fact]
	public void AGeneralWithoutTroopsDroppedOnASquadGeneralIsOfferedItsTroopsWithoutAddingThemToTheCamp()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Units["infantry|1"] = 20;
			w.Built("infantrycamp", 1);
			General borin = SquadOfTwo(w, 20, -1, 0);
			w.Connect();
			SquadCenterView view = Open<SquadCenterView>(w, GUIDialogId.SquadCenter, 0u);
			GeneralItem card = view.generalGrid.GetComponentInChildren<GeneralItem>();
			SquadUnit first = view.squadUnits.GetComponentInChildren<SquadUnit>();
			Assert.True(UICamera.Drag(card.gameObject, first.gameObject));
			// Borin is offered the 20 his place's general leaves; the camp still has none.
			Assert.Equal("[000000]20[000000]/" + borin.finalLeaderShip, view.curTroopInfo.label.text);
			Assert.Equal(0ul, App.ProxyMgr.TroopProxy.AvailableTroops[TroopProxy.TroopType.Infantry][1]);
		}
	}

	[Fact]
	public void RebornGivesBackWhatTheClientPromises()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Level = 5;
			General g = w.Lord.Generals[0];
			g.level = 3; g.curexp = 50; g.enhanseTimes = 1;
			g.skillInfos.Find(s => s.pos == 0).level = 2;
			w.Connect();
			GeneralProxy.RebornInfo promised = App.ProxyMgr.GeneralProxy.GetRebornCompensation(g.name);
			long exp = w.Lord.ShareExp, growth = w.Lord.GrowthPoint;
			ulong silver = w.Lord.City.Silver, gold = w.Lord.Gold;
			Assert.True(w.Send(() => App.ProxyMgr.GeneralProxy.Reborn(g.name, null)));
			Assert.Equal(1, App.ProxyMgr.GeneralProxy.GetGeneral(g.id).level);
			Assert.Equal((long)promised.exp, w.Lord.ShareExp - exp);
			Assert.Equal((long)promised.growth, w.Lord.GrowthPoint - growth);
			Assert.Equal(promised.silver, w.Lord.City.Silver - silver);
			Assert.Equal(gold - 150, w.Lord.Gold);
			Assert.Equal(0, App.ProxyMgr.GeneralProxy.GetGeneral(g.id).enhanseTimes);
		}
	}

	/// <summary>Opens a dialog as the screens do and returns its view once it is past its opening animation.</summary>
	static T Open<T>(EcoWorld w, GUIDialogId id, object param) where T : UnityEngine.Component
	{
		App.GUIMgr.OpenDialog(id, param, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
		T found = null;
		Assert.True(w.Until(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && found.gameObject.activeInHierarchy), id + " did not open");
		TestEnv.Frames(30);
		return found;
	}

	[Fact]
	public void ShopItemBoughtInTheItemDialogIsThenUsedFromTheBag()
	{
		using (var w = new EcoWorld().Connect())
		{
			ulong gold = w.Lord.Gold, food = w.Lord.City.Food;
			// ItemShopMediator's buy button: the item with its shop row.
			var item = new ItemVO { item = GDSKit.item.GetInstance("food_1k"), shop = GDSKit.shop.GetInstance("food_1k") };
			ItemOperationDialog dlg = Open<ItemOperationDialog>(w, GUIDialogId.ItemOperation, new ItemOperationRequest { opType = ItemOperationType.Buy, item = item });
			dlg.OnAddClick();
			Assert.Equal("[ffffff]40", dlg.lblPrice.text);
			Assert.True(w.Send(dlg.OnBtnBuyClick));
			Assert.Equal(2, App.ProxyMgr.PlayerItemProxy.GetItemCount("food_1k"));
			Assert.Equal(gold - 2 * 20, App.ProxyMgr.PlayerProxy.player.gold);
			Assert.True(w.Until(() => App.GUIMgr.GetDialog(GUIDialogId.ItemOperation) == null));

			// The bag's use button: both at once (is_usable_all).
			item.ownCnt = 2;
			dlg = Open<ItemOperationDialog>(w, GUIDialogId.ItemOperation, new ItemOperationRequest { opType = ItemOperationType.Use, item = item });
			Assert.Equal("2", dlg.lblCount.text);
			Assert.True(w.Send(dlg.OnBtnUseClick));
			Assert.Equal(0, App.ProxyMgr.PlayerItemProxy.GetItemCount("food_1k"));
			Assert.Equal(food + 2000, App.ProxyMgr.CityProxy.city.food);
		}
	}

	[Fact]
	public void ABlackMarketWareIsBoughtInTheItemDialogUpToWhatTheGrowthPointsPayFor()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Level = 8;
			w.Lord.GrowthPoint = 400;
			w.Connect();
			var got = new EventLog(App.EventMgr, EventId.GetBlackMarketItems);
			Assert.True(w.Send(() => App.ProxyMgr.PlayerItemProxy.GetMysteryShopItem(null)));
			var list = (RpBlackMarketList)got.Got.Last().Value;
			// BlackMarketShopItem's buy: food_1k, 3 in stock at 150 growth points; 400 pay for 2.
			int pos = list.items.FindIndex(i => i.key == "3");
			var ware = new BlackMarketItemVO(list.items[pos]) { position = pos };
			ItemOperationDialog dlg = Open<ItemOperationDialog>(w, GUIDialogId.ItemOperation, new ItemOperationRequest { opType = ItemOperationType.MysteryBuy, mysteryItemVO = ware });
			dlg.OnAddClick();
			dlg.OnAddClick();
			Assert.Equal("2", dlg.lblCount.text);
			Assert.True(w.Send(dlg.OnBtnBuyClick));
			Assert.Equal(2, App.ProxyMgr.PlayerItemProxy.GetItemCount("food_1k"));
			Assert.Equal(100, App.ProxyMgr.PlayerProxy.player.growthPoint);
			// The stock left: 3 less the 2 bought.
			Assert.Equal(1, new BlackMarketItemVO(((RpBlackMarketList)got.Got.Last().Value).items[pos]).canBuyCount);
			got.Stop();
		}
	}

	[Fact]
	public void TroopsDismissedFromTheMilitaryOverviewGiveBackHalfTheirFood()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Units["infantry|1"] = 20;
			w.Built("infantrycamp", 1);
			w.Connect();
			ulong food = w.Lord.City.Food;
			MilitaryOverviewDialog overview = Open<MilitaryOverviewDialog>(w, GUIDialogId.MilitaryOverview, null);
			Assert.Equal("20 / 1000", overview.totalTroop.text);
			TroopOverviewItem row = overview.troopList.GetComponentInChildren<TroopOverviewItem>();
			Assert.Equal("20", row.ownCount.text);
			row.OnClickDismiss();
			TroopDismissDialog dismiss = null;
			Assert.True(w.Until(() => (dismiss = UnityEngine.Object.FindObjectOfType<TroopDismissDialog>()) != null));
			TestEnv.Frames(30);
			for (int i = 0; i < 4; i++) dismiss.OnAddCount();
			Assert.Equal("50", dismiss.lblResourceCount.text);
			dismiss.OnConfirmDismiss();
			DoubleConfirmDialogTemp confirm = null;
			Assert.True(w.Until(() => (confirm = UnityEngine.Object.FindObjectOfType<DoubleConfirmDialogTemp>()) != null));
			TestEnv.Frames(30);
			Assert.True(w.Send(confirm.OnBtnConfirmClicked));
			Assert.Equal(15ul, App.ProxyMgr.TroopProxy.AvailableTroopCount);
			Assert.Equal(food + 50, App.ProxyMgr.CityProxy.city.food);
		}
	}

	[Fact]
	public void OnlyTheTroopsInTheCampsCanBeDismissed()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Units["infantry|1"] = 300;
			w.Built("infantrycamp", 1);
			w.Connect();
			General g = w.Lord.Generals[0];
			var vo = new MarchTeamVO { cityId = w.Lord.City.Id, position = 0, teamConfiguration = new List<MarchTeamVO.TeamConfiguration>
				{ new MarchTeamVO.TeamConfiguration { generalId = g.id, unitType = "infantry", unitLevel = 1, unitQty = 100, teamPosition = 0 } } };
			Assert.True(w.Send(() => App.ProxyMgr.MarchTeamProxy.CreateMarchTeam(vo)));
			// The dismiss dialog's limit: the 200 left in the camps, not the 100 in the squad.
			Assert.Equal(200ul, App.ProxyMgr.TroopProxy.GetMaxCanDismissTroopCount("infantry", 1));
			Assert.Equal("You have 200 of those.", w.Refusal(() => App.ProxyMgr.TroopProxy.DismissUnit("infantry", 1, 201, null)));
			Assert.Equal("You have 0 of those.", w.Refusal(() => App.ProxyMgr.TroopProxy.DismissUnit("cavalry", 1, 1, null)));
			Assert.Equal(300ul, App.ProxyMgr.TroopProxy.OwnedAllTroopCount);
		}
	}

	[Theory]
	[InlineData(2, 600)]
	[InlineData(20, 3000)]
	public void AFarmYieldsItsHourlyRateUpToItsCollectLimit(int hours, int food)
	{
		using (var w = new EcoWorld())
		{
			// building_farm level 1: 300 food an hour, at most 3000 kept.
			Slot farm = w.Built("farm", 1);
			farm.ResUpdatedAt = GameState.Now - hours * 3600;
			w.Connect();
			Assert.Equal(food, App.ProxyMgr.CityProxy.GetResCollectable(farm.Id));
			ulong before = App.ProxyMgr.CityProxy.city.food;
			Assert.True(w.Send(() => App.ProxyMgr.CityProxy.CollectRes(farm.Id, null)));
			Assert.Equal(before + (ulong)food, App.ProxyMgr.CityProxy.city.food);
			Assert.Equal(0, App.ProxyMgr.CityProxy.GetResCollectable(farm.Id));
		}
	}

	[Fact]
	public void BuildingDetailShowsTheMissingFoodAndKeepsItsBuildButtonOff()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.City.Food = 50;
			w.Connect();
			Slot quarter = w.SlotOf("officerquarter");
			BuildingDetailView detail = Open<BuildingDetailView>(w, GUIDialogId.BuildingDetail, new Tupple<uint, bool> { Item1 = quarter.Id, Item2 = false });
			Assert.False(detail.btnBuild.isEnabled);
			RequirementViewItem food = Array.Find(detail.GetComponentsInChildren<RequirementViewItem>(), i => i.sprIcon.spriteName == "icon_food");
			Assert.Equal("com_icon_false", food.sprIsOK.spriteName);
			Assert.Equal(" 100", food.lblName.text);
			App.GUIMgr.CloseDialog(GUIDialogId.BuildingDetail);
		}
	}

	[Fact]
	public void ABuildingsDetailsListItsLevelTableWithItsOwnLevelMarked()
	{
		using (var w = new EcoWorld())
		{
			Slot farm = w.Built("farm", 2);
			w.Connect();
			// Info, then Details: the table of building_farm with a row a level.
			BuildingDetailView detail = Open<BuildingDetailView>(w, GUIDialogId.BuildingDetail, new Tupple<uint, bool> { Item1 = farm.Id, Item2 = true });
			Thread.Sleep(250);
			Assert.True(UICamera.Click(detail.btnMoreInfo.gameObject));
			BuildingLevelInfoView table = null;
			Assert.True(w.Until(() => (table = UnityEngine.Object.FindObjectOfType<BuildingLevelInfoView>()) != null && table.gameObject.activeInHierarchy));
			TestEnv.Frames(30);
			UILabel[] title = table.titleParent.GetComponentsInChildren<UILabel>();
			Assert.Equal(Array.ConvertAll(new[] { "common.level", "common.food_collectlimit", "common.food_rate" }, k => "[FFFFFF]" + DI18n.T(k)), Array.ConvertAll(title, l => l.text));
			var rows = table.listView.GetComponentsInChildren<BuildingLevelInfoListItem>();
			Assert.Equal("[00FF00]600", rows[1].lblList[2].text);
			Assert.Equal("[FFFFFF]3000", rows[0].lblList[1].text);
			App.GUIMgr.CloseDialog(GUIDialogId.BuildingLevelInfo);
			App.GUIMgr.CloseDialog(GUIDialogId.BuildingDetail);
		}
	}

	/// <summary>The first tile right of the lord's city (a column at a time, from the map's foot) that passes the test.</summary>
	static MapTileVO TileBy(EcoWorld w, Func<MapTileVO, bool> ok)
	{
		for (int x = (int)w.Lord.City.X + 1; x < 1024; x++)
			for (int y = 0; y < 1024; y++)
			{
				MapTileVO t = w.State.Map.Tile(x, y);
				if (t != null && t.type == MapTileType.Camp && ok(t)) return t;
			}
		return null;
	}

	[Fact]
	public void TheRelocationItemBoughtAndUsedInItsDialogMovesTheCity()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Gold = 1500;
			w.Connect();
			MapTileVO site = TileBy(w, t => t.level == 0 && t.IsSameCamp(w.Lord.Camp));
			// MapOpenSpaceInfoMediator's relocate button on a free tile of the lord's camp.
			ItemConsumeDialog dlg = Open<ItemConsumeDialog>(w, GUIDialogId.ItemConsumeDialog, site.coord);
			Assert.Equal("1000", dlg.lblPrice.text);
			Assert.True(w.Send(dlg.OnBtnUseAndBuy));
			Assert.Equal((uint)site.coord.x, App.ProxyMgr.CityProxy.city.x);
			Assert.Equal((uint)site.coord.y, App.ProxyMgr.CityProxy.city.y);
			Assert.Equal(500ul, App.ProxyMgr.PlayerProxy.player.gold);
			App.GUIMgr.CloseDialog(GUIDialogId.ItemConsumeDialog);
		}
	}

	[Fact]
	public void ACityMovesOnlyToAFreeTileOfItsCampThatTheLordsLevelOpens()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Items["advancedmovecity"] = 1;
			w.Lord.Items["randommovecity"] = 1;
			w.Connect();
			Func<MapTileVO, string> moveTo = t => w.Refusal(() => ItemUseFunc.DoRelocateCity((uint)t.coord.x, (uint)t.coord.y, false, null, null));
			Assert.Equal("That land belongs to another camp.", moveTo(TileBy(w, t => !t.IsSameCamp(w.Lord.Camp) && !t.IsSameCamp(CampType.CAMP_TYPE_NEUTRAL))));
			Assert.Equal("Unlocked at lord level 12.", moveTo(TileBy(w, t => t.level == 1 && t.IsSameCamp(w.Lord.Camp))));
			Player other = w.State.Register("eco:" + Guid.NewGuid().ToString("N"), out bool created).Players.Values.First();
			MapTileVO taken = TileBy(w, t => t.level == 0 && t.IsSameCamp(w.Lord.Camp));
			lock (w.State.Lock) { other.Camp = w.Lord.Camp; other.City.X = (uint)taken.coord.x; other.City.Y = (uint)taken.coord.y; }
			Assert.StartsWith("There is a city at", moveTo(taken));
			Assert.Equal(1, App.ProxyMgr.PlayerItemProxy.GetItemCount("advancedmovecity"));

			// The random move: somewhere free in the outer land of the lord's camp.
			Assert.True(w.Send(() => ItemUseFunc.DoRandomRelocateCity(null)));
			MapTileVO now = w.State.Map.Tile((int)App.ProxyMgr.CityProxy.city.x, (int)App.ProxyMgr.CityProxy.city.y);
			Assert.True(now.type == MapTileType.Camp && now.level == 0 && now.IsSameCamp(w.Lord.Camp));
			Assert.Equal(0, App.ProxyMgr.PlayerItemProxy.GetItemCount("randommovecity"));
		}
	}

	[Fact]
	public void ResearchNeedsItsCenterAndRunsOneAtATime()
	{
		using (var w = new EcoWorld().Connect())
		{
			Assert.Equal("Needs researchcenter level 1.", w.Refusal(() => App.ProxyMgr.ResearchProxy.UpgradeResearch("farming", false)));

			lock (w.State.Lock) w.Built("researchcenter", 1);
			w.Pushed();
			Assert.True(w.Send(() => App.ProxyMgr.ResearchProxy.UpgradeResearch("farming", false)));
			JobVO job = Assert.Single(App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.Research));
			// research need_time is in s.
			Assert.Equal("farming", job.GetResearchName());
			Assert.Equal(60u, job.Duration);
			Assert.Equal("A research is already under way.", w.Refusal(() => App.ProxyMgr.ResearchProxy.UpgradeResearch("logging", false)));
		}
	}

	[Fact]
	public void BagItemKindsOfTheTableAreTheOnesTheItemScreensUse()
	{
		new EcoWorld().Dispose();
		// item.csv's item_type is numbered as PlayerItemType (InstantFinishMediator lists ITEM_TYPE_SPEEDUP items);
		// ItemShopMediator and ItemOperationMediator switch on the ItemType kinds.
		Assert.Equal((int)PlayerItemType.ITEM_TYPE_SPEEDUP, GDSKit.item.GetInstance("speedup_5m").item_type);
		Assert.Equal(ItemType.RESOURCE, (ItemType)GDSKit.item.GetInstance("food_1k").item_type);
		Assert.Equal(ItemType.BUFF, (ItemType)GDSKit.item.GetInstance("peace_shield_8h").item_type);
		Assert.Equal(ItemType.TELEPORT, (ItemType)GDSKit.item.GetInstance("randommovecity").item_type);
		Assert.Equal(ItemType.GENERAL_EXP, (ItemType)GDSKit.item.GetInstance("general_exp_1k").item_type);
		Assert.Equal(ItemType.GENERAL_GROWTH_POINT, (ItemType)GDSKit.item.GetInstance("growth_point_10").item_type);
	}
}
