using System.Collections.Generic;
using System.Linq;
using common;
using GameServerStandIn;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// The camp war: its dialog (war and score tabs, rank rewards), its chrome icon's hint, and the fortress battle
/// dialog, as the game opens them, against the game server stand-in (RealmWorld).
/// </summary>
public class CampWarTests
{
	/// <summary>
	/// Returns the first scene object of type T once one exists. The lambda assigns found as a side
	/// effect, so the polled instance is what is returned. If it never appears, the assert fails
	/// with the type's name instead of returning null.
	/// </summary>
	static T Find<T>(RealmWorld w) where T : Object
	{
		T found = null;
		Assert.True(w.Until(() => (found = Object.FindObjectOfType<T>()) != null), typeof(T).Name + " did not open");
		return found;
	}

	[Fact]
	public void CampWarDialogShowsTheCampsTwoFortressesTheScoreAndTheRankRewards()
	{
		// Connect returns the world itself, so the using block disposes the connected world at the
		// end.
		using (var w = new RealmWorld().Connect())
		{
			App.GUIMgr.OpenDialog(GUIDialogId.CampWar, true);
			CampWarDialog dlg = Find<CampWarDialog>(w);
			// The lord is of the north: the fortresses it shares with the east and the west, their war state asked.
			Assert.True(w.Until(() => dlg.battleView.fortress1.lbFortressName.text == DI18n.T("border_fortress.fortress_north_east.name")));
			// Checked without waiting, since fortress1's name having appeared is taken to mean the
			// battle view has been filled.
			Assert.Equal(DI18n.T("border_fortress.fortress_north_west.name"), dlg.battleView.fortress2.lbFortressName.text);
			// Opening the dialog must send exactly one warfare request, and its reply must already
			// be cached in the proxy.
			Assert.True(w.Until(() => w.AskedCount(RequestId.H_GET_FRONTIER_FORTRESS_WARFARE_INFO) == 1 && App.ProxyMgr.BorderFortressProxy.GetLastWarInfo() != null));
			// The cached reply holds two fortresses, matching the two shown in the battle view.
			Assert.Equal(2, App.ProxyMgr.BorderFortressProxy.GetLastWarInfo().frontierFortress.Count);
			Assert.True(App.ProxyMgr.BorderFortressProxy.CheckHasOpenUI());

			lock (w.State.Lock) w.State.AddFortressScore(w.Lord, "occupy", 2);
			// Switching to the score tab is what makes the score view read the new value.
			dlg.tglScore.value = true;
			Assert.True(w.Until(() => dlg.scoreInfoView.lbScoreValue.text == "200"));
			// With the score tab shown, the dialog title becomes the quest title.
			Assert.Equal(DI18n.T("border_fortress.quest.title"), dlg.lbTitle.text);

			// The rank rewards open only once the camp war dialog's opening has ended (IfFailIgnore).
			TestEnv.Frames(60);
			// The click handler is invoked directly through its UIEventListener instead of through
			// a simulated pointer click.
			UIEventListener.Get(dlg.scoreInfoView.btnRankWard.gameObject).onClick(dlg.scoreInfoView.btnRankWard.gameObject);
			CampWarRankRewardDialog ranks = Find<CampWarRankRewardDialog>(w);
			Assert.True(w.Until(() => ranks.GetComponentsInChildren<CampWarRankRewardListItem>().Length == 2));
			// Exactly two rank bands are expected: rank 1 and ranks 2-10, each prefixed by the
			// localized order word.
			Assert.Equal(new[] { DI18n.T("common.order") + " 1", DI18n.T("common.order") + " 2-10" }, ranks.GetComponentsInChildren<CampWarRankRewardListItem>().Select(i => i.lbTitle.text).ToArray());
			// The reward dialog opened on top is closed first, then the camp war dialog under it.
			App.GUIMgr.CloseDialog(GUIDialogId.CampWarRankReward);
			App.GUIMgr.CloseDialog(GUIDialogId.CampWar);
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void CampWarIconHintsOnlyWhileARoundRunsOrIsAboutToStartUntilTheDialogIsOpened()
	{
		using (var w = new RealmWorld().Connect())
		{
			// The menu is assembled by hand: a panel, the menu component, a hint flag on its own
			// object and a name label.
			var go = new GameObject("CampWarMenu");
			go.AddComponent<UIPanel>();
			CampWarMenu menu = go.AddComponent<CampWarMenu>();
			menu.updateHintHandle = new GameObject("hint").AddComponent<UpgradeHintFlag>();
			menu.nameLb = go.AddComponent<UILabel>();
			menu.InitMenu(null);
			// The mediator is registered by hand so that it reacts to fortress info events without
			// the main chrome.
			var med = go.AddComponent<CampWarMenuMediator>();
			med.OnRegister();
			// What OnOpen reads (fortress_opening_time) without its layout, which needs the main chrome.
			typeof(CampWarMenuMediator).GetField("openingDuration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(med, ulong.Parse(GDSKit.parameter.GetInstance("fortress_opening_time").parameter_value));
			// Both the proxy's record and the menu's own flag are reset, so the hint is not held
			// off from the start.
			App.ProxyMgr.BorderFortressProxy.SetUIOpenRecord(false);
			menu.hasOpenedUI = false;

			ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
			// fortress_opening_time: 1200 s before the start.
			foreach (var c in new[] { new { begun = false, at = now + 1300, hint = false }, new { begun = false, at = now + 1100, hint = true }, new { begun = true, at = now + 1800, hint = true } })
			{
				// A simple-status reply with one neutral fortress at (800, 800), pushed as if the
				// server had sent it.
				var rp = new RpFrontierFortressSimpleInfo();
				rp.simpleInfo.Add(new FrontierFortressSimple { ffPos = new FFortressPos { x = 800, y = 800 }, takenBy = CampType.CAMP_TYPE_NEUTRAL, roundBegin = c.begun, roundTime = c.at });
				w.Push(ResponseId.FFORTRESS_SIMPLE_STATUS, rp);
				// Waiting for this case's roundTime keeps the previous case's cached data from
				// satisfying the check.
				Assert.True(w.Until(() => App.ProxyMgr.BorderFortressProxy.GetSimpleFortressInfo() != null && App.ProxyMgr.BorderFortressProxy.GetSimpleFortressInfo().simpleInfo[0].roundTime == c.at));
				// Two frames let the menu recompute its hint from the new data.
				TestEnv.Frames(2);
				Assert.Equal(c.hint, menu.updateHintHandle.hdlActive());
			}

			// Once the dialog was opened (today), the hint stays off.
			App.ProxyMgr.BorderFortressProxy.SetUIOpenRecord(true);
			// Marks the dialog as opened, as opening it from the menu would.
			App.ProxyMgr.BorderFortressProxy.OnOPenedUI();
			// Posting the event with no payload makes the menu re-evaluate its hint without a new
			// server reply.
			App.EventMgr.Post(EventId.FortressSimpleInfoRecv, null);
			Assert.False(menu.updateHintHandle.hdlActive());
			// The hand-built menu is not owned by any dialog, so the test destroys it itself.
			Object.Destroy(go);
		}
	}

	[Fact]
	public void FortressBattleDialogShowsTheFortressCampsAndAsksForItsDetailsAndLogs()
	{
		using (var w = new RealmWorld().Connect())
		{
			// The fortress is passed by its key; the dialog asks for that fortress's details and
			// logs.
			App.GUIMgr.OpenDialog(GUIDialogId.FortressBattleDialog, "fortress_north_east");
			FortressBattleDialog dlg = Find<FortressBattleDialog>(w);
			// Both the detail and the log caches must be filled, showing that both requests were
			// answered.
			Assert.True(w.Until(() => App.ProxyMgr.BorderFortressProxy.GetFortressDetail("fortress_north_east") != null
				&& App.ProxyMgr.BorderFortressProxy.GetFortressLogs("fortress_north_east") != null));
			Assert.True(w.Until(() => dlg.lblTitle.text == DI18n.T("border_fortress.spectator.title")));
			// The lord's camp on the left, the fortress's other camp on the right (with its squads there while a round runs).
			Assert.True(w.Until(() => dlg.goEnemyCampList.lblCampName.text.StartsWith(DI18n.T("common.camp1"))));
			// StartsWith, because the camp label can carry a squad count suffix such as "(1)".
			Assert.StartsWith(DI18n.T("common.camp0"), dlg.goMyCampList.lblCampName.text);
			App.GUIMgr.CloseDialog(GUIDialogId.FortressBattleDialog);
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void ASquadMarchedToItsCampsFortressIsStationedThereAndListedInTheBattleDialog()
	{
		RealmWorld.EnsureGds();
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			// A squad of 400 infantry for the march below.
			MarchTeam team = MapTests.Squad(w, "infantry", 400);
			// A round lasting the whole hour (fortress_occupied_time, minutes), so one runs whenever the test does.
			w.State.Gds["parameter"].Rows.Insert(0, new GdsRow(new Dictionary<string, int> { { "parameter_name", 0 }, { "parameter_value", 1 } }, new List<string> { "fortress_occupied_time", "60" }));
			w.Lord.City.DefenseUntil = 0;
			// One level below the requirement, so the first march request below is refused.
			w.Lord.Level = 4;
			w.Connect();
			// The fortress of the lord's realm that his camp takes part in.
			Fortress f = w.State.Fortresses(w.Lord.RealmId).First(x => x.Camps.Contains(w.Lord.Camp));
			Assert.Equal("Needs lord level 5.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestFFortressMarch(f.TileId, team.marchTeamId)));
			w.Lord.Level = 5;
			// The same request succeeds at level 5; on failure the assert shows the world's last
			// error.
			Assert.True(w.Send(() => App.ProxyMgr.MarchProxy.RequestFFortressMarch(f.TileId, team.marchTeamId)), w.LastError);
			Assert.Equal(MarchType.FRONTIER_FORTRESS_MARCH, App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(team.marchTeamId).MarchInfo.marchType);
			lock (w.State.Lock)
			{
				March m = w.State.Marches.Values.First();
				// Advancing to the march's endAt brings it to the fortress, where it must encamp.
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				Assert.Equal(MarchStatus.MARCH_STATUS_ENCAMP, m.Info.marchStatus);
			}

			App.GUIMgr.OpenDialog(GUIDialogId.FortressBattleDialog, f.TileId);
			FortressBattleDialog dlg = null;
			// The lord's camp label shows its camp name followed by "(1)" for the one stationed
			// squad.
			Assert.True(w.Until(() => (dlg = Object.FindObjectOfType<FortressBattleDialog>()) != null
				&& dlg.goMyCampList.lblCampName.text == DI18n.T("common.camp" + (int)w.Lord.Camp) + "(1)"));
			Assert.Equal(w.Lord.Name + "[A]", dlg.goMyCampList.GetComponentInChildren<FortressBattleListItem>().lblPlayerName.text);
			App.GUIMgr.CloseDialog(GUIDialogId.FortressBattleDialog);
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void AFortressSidesPowerCountsWhatItsUnitsHaveLeftAfterTheirFights()
	{
		using (var w = new RealmWorld().Connect())
		{
			// GameState.Now is in seconds; the call below multiplies it by 1000.
			long now = GameState.Now;
			Fortress f = w.State.Fortresses(w.Lord.RealmId).First(x => x.Camps.Contains(w.Lord.Camp));
			lock (w.State.Lock)
			{
				// The attacker's unit fought a minute ago and kept 400 of its 1000; the defender's waits at 300.
				f.Attackers.Add(new FFortressUnit { name = "Bran", power = 1000, endPower = 400, startAt = now - 120, endAt = now - 60 });
				f.Defenders.Add(new FFortressUnit { name = "Cole", isWait = true, power = 300, endPower = 300 });
			}
			// Asks for the fortress's details so the proxy caches the units added above.
			App.ProxyMgr.BorderFortressProxy.RqFortressDetails(f.TileId, false);
			Assert.True(w.Until(() => App.ProxyMgr.BorderFortressProxy.GetFortressDetail(f.TileId) != null
				&& App.ProxyMgr.BorderFortressProxy.GetFortressDetail(f.TileId).attacker.units.Exists(u => u.name == "Bran")));

			// The attacker's fight ended 60 s ago, so it counts its endPower of 400, not its 1000;
			// the waiting defender counts 300. Item1 is the attacker side, Item2 the defender
			// side.
			Tupple<long, long> sides = App.ProxyMgr.BorderFortressProxy.SimulateFortressWarProgress(f.TileId, now * 1000);
			Assert.Equal(400, sides.Item1);
			Assert.Equal(300, sides.Item2);
		}
	}
}

/// <summary>The outer city: its creation dialog as the city's outer-city slot opens it.</summary>
public class OuterCityTests
{
	[Fact]
	public void OuterCityCreateDialogBuildsTheChosenKindOnceConfirmedAndEntersIt()
	{
		using (var w = new RealmWorld().Connect())
		{
			// Created before the test enters the outer city scene.
			App.CreateCloudMask();
			OuterCityProxy oc = App.ProxyMgr.OuterCityProxy;
			// function_unlock secondary_city1: lord level 8.
			Assert.Equal(OuterCityProxy.OuterCityState.Lock, oc.GetOuterCityState(1));
			lock (w.State.Lock)
			{
				// The level unlocks slot 1 and the rebuild item is given under the same lock.
				w.Lord.Level = 8;
				w.Lord.Items["rebuild_secondary_city"] = 1;
			}
			// PushLord sends the changed lord to the client, after which slot 1 reads as unlocked
			// but not created.
			w.PushLord();
			Assert.Equal(OuterCityProxy.OuterCityState.UnlockUnCreated, oc.GetOuterCityState(1));
			App.GUIMgr.OpenDialog(GUIDialogId.OuterCityCreate, 1);
			OuterCityCreateDialog dlg = null;
			// Waiting for outerCityIndex too, so the dialog has read its argument before its type
			// is checked.
			Assert.True(w.Until(() => (dlg = Object.FindObjectOfType<OuterCityCreateDialog>()) != null && dlg.outerCityIndex == 1));
			// The dialog starts on the economy kind.
			Assert.Equal(SatelliteCityType.CITY_TYPE_ECONOMY, dlg.outerCityType);
			TestEnv.Frames(30);
			UIEventListener.Get(dlg.frame2).onClick(dlg.frame2);
			UIEventListener.Get(dlg.btnCreate.gameObject).onClick(dlg.btnCreate.gameObject);
			TestEnv.Frames(30);
			DoubleConfirmDialogTemp confirm = null;
			Assert.True(w.Until(() => (confirm = Object.FindObjectOfType<DoubleConfirmDialogTemp>()) != null));
			// Confirming sends the create request.
			confirm.OnBtnConfirmClicked();
			Assert.True(w.Until(() => oc.GetOuterCityState(1) == OuterCityProxy.OuterCityState.Created));
			Assert.Equal(SatelliteCityType.CITY_TYPE_MILITARY, oc.GetCityType(1));
			// Into its scene (scn_outer_city), its core building in its first slot.
			Assert.True(TestEnv.FramesUntil(() => App.SceneMgr.IsInOuterCityScene && OuterCityView.Current != null
				&& OuterCityView.Current.buildingManager.BuildingGameObjects.Any(b => b.slot == OuterCityView.Current.GetSlot(GameState.OuterSlot(1, SatelliteCityType.CITY_TYPE_MILITARY, 1))), 600, 5));
			// The scene entered is that of outer city 1.
			Assert.Equal(1, OuterCityView.Current.outerCityIndex);
		}
	}

	// A lord of the level, with a rebuild order and 8000 of each resource, creates outer city 1 of the kind and goes into it
	// as its creation dialog goes (unless another test left the game there): the core and the seven buildings whose first
	// level needs it, each in a slot of the scene, level 0 till built.
	static void IntoNewOuterCity(RealmWorld w, uint level, SatelliteCityType type)
	{
		w.Lord.Level = level;
		w.Lord.Items["rebuild_secondary_city"] = 1;
		w.Lord.City.Food = w.Lord.City.Wood = w.Lord.City.Silver = 8000;
		w.Connect();
		App.CreateCloudMask();
		// The callback enters outer city 1 after creation, unless the game is already in an outer
		// city scene.
		App.ProxyMgr.OuterCityProxy.RequestCreateOuterCity(1, type, () => { if (!App.SceneMgr.IsInOuterCityScene) GameUtils.SwitchToOuterCity(1); });
		// Eight buildings in all: the core and the seven others.
		Assert.True(TestEnv.FramesUntil(() => App.SceneMgr.IsInOuterCityScene && OuterCityView.Current != null
			&& OuterCityView.Current.buildingManager.BuildingGameObjects.Count() == 8, 600, 5));
	}

	[Fact]
	public void AnEconomyOuterCityShowsItsTablesBuildingsBuildsItsFarmUpgradesItsCoreAndCollectsTheFood()
	{
		using (var w = new RealmWorld())
		{
			// city_building: the outer farm asks lord level 11, the economy center's level 2 lord level 12.
			IntoNewOuterCity(w, 12, SatelliteCityType.CITY_TYPE_ECONOMY);
			// Slot 1 of the economy city holds the core, slot 2 the farm.
			uint core = GameState.OuterSlot(1, SatelliteCityType.CITY_TYPE_ECONOMY, 1), farm = GameState.OuterSlot(1, SatelliteCityType.CITY_TYPE_ECONOMY, 2);
			Assert.Equal("secondary_farm", App.ProxyMgr.CityProxy.GetBuilding(farm).name);

			// Built, then upgraded, each as an outer city's job that the free speed-up finishes.
			foreach (uint slot in new[] { farm, core })
			{
				// The level before the job, compared after it finishes.
				uint level = App.ProxyMgr.CityProxy.GetBuilding(slot).level;
				App.ProxyMgr.CityProxy.UpgradeBuilding(slot);
				JobVO job = null;
				Assert.True(w.Until(() => (job = App.ProxyMgr.JobProxy.GetJobBySlotId(slot)) != null));
				Assert.Equal(JobVO.JobType.SatelliteCityBuilding, job.Type);
				// The job's free speed-up lets RequestInstantJob finish it below.
				Assert.True(job.FreeSpeedup);
				App.ProxyMgr.JobProxy.RequestInstantJob(job.JobID);
				// Done only when the level has risen by one and the slot's job is gone.
				Assert.True(w.Until(() => App.ProxyMgr.CityProxy.GetBuilding(slot).level == level + 1 && App.ProxyMgr.JobProxy.GetJobBySlotId(slot) == null));
			}

			// Two hours of building_secondary_farm's 400 food an hour.
			lock (w.State.Lock) w.Lord.City.Slots[farm].ResUpdatedAt -= 7200;
			// The resource building list is pushed so the client sees the accrued amount.
			w.Push(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(w.Lord.City));
			Assert.True(w.Until(() => App.ProxyMgr.CityProxy.GetResCollectable(farm) > 0));
			ulong food = App.ProxyMgr.CityProxy.city.food;
			App.ProxyMgr.CityProxy.CollectRes(farm, null);
			// The city's food must rise by exactly the 800 accrued.
			Assert.True(w.Until(() => App.ProxyMgr.CityProxy.city.food == food + 800));
		}
	}

	[Fact]
	public void AMilitaryOuterCityShowsItsSevenBuildingsWithTheirTextsAndBuildsOne()
	{
		using (var w = new RealmWorld())
		{
			// The military center, then the march and training grounds that need it, level 0 till built.
			IntoNewOuterCity(w, 11, SatelliteCityType.CITY_TYPE_MILITARY);
			// Slot of building b of outer city 1 of the military kind.
			uint Slot(int b) => GameState.OuterSlot(1, SatelliteCityType.CITY_TYPE_MILITARY, b);
			// Buildings 2 to 8 are the seven at level 0, in this order; slot 1, the built core, is
			// not among them.
			Assert.Equal(new[] { "secondary_marchcenter", "secondary_robcenter", "secondary_infantrygeneralstatue", "secondary_pikemangeneralstatue",
				"secondary_cavalrygeneralstatue", "secondary_archergeneralstatue", "secondary_trainingpitch" },
				Enumerable.Range(2, 7).Select(b => App.ProxyMgr.CityProxy.GetBuilding(Slot(b))).Where(v => v.level == 0).Select(v => v.name));

			// The march center's build dialog (the operation strings as the LOCALE pack brings them): its description
			// and the lord level it asks; then built.
			DI18n.Load(Locale.EN, System.IO.File.ReadAllText(System.IO.Path.Combine(TestEnv.BaseDir, "data", "locale", "EN.json")));
			// Opens the building detail for slot 2, passing false as the tuple's second item.
			App.GUIMgr.OpenDialog(GUIDialogId.BuildingDetail, new Tupple<uint, bool> { Item1 = Slot(2), Item2 = false }, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			BuildingDetailView detail = null;
			Assert.True(w.Until(() => (detail = Object.FindObjectOfType<BuildingDetailView>()) != null && detail.gameObject.activeInHierarchy));
			TestEnv.Frames(30);
			Assert.Equal("Speeds up marches to other regions.", detail.lblDesc.text);
			Assert.Contains(detail.GetComponentsInChildren<RequirementViewItem>(), i => i.lblName.text == "Lord Level 11");
			// UICamera.Click reports whether the click reached the build button.
			Assert.True(UICamera.Click(detail.btnBuild.gameObject));
			JobVO job = null;
			Assert.True(w.Until(() => (job = App.ProxyMgr.JobProxy.GetJobBySlotId(Slot(2))) != null));
			App.ProxyMgr.JobProxy.RequestInstantJob(job.JobID);
			// The instant job builds the march center to level 1.
			Assert.True(w.Until(() => App.ProxyMgr.CityProxy.GetBuilding(Slot(2)).level == 1));
		}
	}
}

/// <summary>The tournament's rewards and alliance and member ranks as its view opens them.</summary>
public class TournamentRewardsTests
{
	[Fact]
	public void TournamentRewardDialogsShowEachRankRangeAndEachMilestonesRewards()
	{
		using (var w = new RealmWorld().Connect())
		{
			// The first tournament whose first tier has both rank bands and at least one score
			// reward.
			TournamentInfo t = App.ProxyMgr.TournamentProxy.Tournaments.Values.First(x => x.tierList.Count > 0 && x.tierList[0].scoreRewards.Count > 0);
			App.GUIMgr.OpenDialog(GUIDialogId.TournamentRewards, t.tierList[0].rankRewards);
			TournamentRankRewardDialog ranks = null;
			// One row for each rank reward band of that tier.
			Assert.True(w.Until(() => (ranks = Object.FindObjectOfType<TournamentRankRewardDialog>()) != null
				&& ranks.GetComponentsInChildren<TournamentRankRewardListItem>().Length == t.tierList[0].rankRewards.Count));
			TournamentRankRewardListItem first = ranks.GetComponentsInChildren<TournamentRankRewardListItem>()[0];
			// The first row shows one reward scrap for each of its band's rewards.
			Assert.Equal(t.tierList[0].rankRewards[0].rewards.Count, first.trScrapRoot.childCount);
			App.GUIMgr.CloseDialog(GUIDialogId.TournamentRewards);
			TestEnv.Frames(30);

			TournamentScoreReword milestone = t.tierList[0].scoreRewards[0];
			App.GUIMgr.OpenDialog(GUIDialogId.TournamentScoreReward, milestone.rewards);
			TournamentScoreRewardDialog chest = null;
			// One reward scrap for each of the milestone's rewards.
			Assert.True(w.Until(() => (chest = Object.FindObjectOfType<TournamentScoreRewardDialog>()) != null
				&& chest.GetComponentsInChildren<TournamentRewardScrap>().Length == milestone.rewards.Count));
			App.GUIMgr.CloseDialog(GUIDialogId.TournamentScoreReward);
			TestEnv.Frames(30);
		}
	}

	[Fact]
	public void RanksOfALordInAnAllianceShowHisAllianceAndWhatItGathered()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = MapTests.Squad(w, "infantry", 400);
			// Level 30 for creating an alliance.
			w.Lord.Level = 30;
			w.Connect();
			// Records AllianceCreateSuccess posts until stopped.
			var created = new EventLog(App.EventMgr, EventId.AllianceCreateSuccess);
			// Name, tag and banner string of the new alliance.
			Assert.True(w.Send(() => App.ProxyMgr.AllianceProxy.CreateAlliance("Night Watch", "NWT", "4-4-4-4-4-4")), w.LastError);
			Assert.True(w.Until(() => created.Has(EventId.AllianceCreateSuccess)));
			created.Stop();
			// The gathering tournament (t2) scores wood 1 a unit: the squad fills its load on a wood field.
			ResourceField f = MapTests.FieldNear(w, ResourceType.RES_WOOD);
			Assert.True(w.Send(() => App.ProxyMgr.MarchProxy.RequestMiningMarch(new Coord((int)f.X, (int)f.Y), team.marchTeamId)), w.LastError);
			ulong load;
			lock (w.State.Lock)
			{
				March m = w.State.Marches.Values.First();
				// The first advance brings the march to the field, where GatherTarget holds the
				// load it will carry.
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				load = m.GatherTarget;
				// endAt is read again here, so this advance runs to the end of the next job, the
				// gathering.
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
			}

			RpTournamentAllianceRankList alliances = null;
			// The reply is kept in alliances and passed to the dialog it opens.
			App.ProxyMgr.TournamentProxy.RequestTournamentTotalRankAlliance("t2", o => App.GUIMgr.OpenDialog(GUIDialogId.TournamentAllianceRanks, alliances = (RpTournamentAllianceRankList)o));
			TournamentAllianceRankDialog dlg = null;
			Assert.True(w.Until(() => (dlg = Object.FindObjectOfType<TournamentAllianceRankDialog>()) != null && dlg.lsvAllianceRank.GetComponentsInChildren<TournamentAllianceRankListItem>().Length == 1));
			TournamentAllianceRankListItem row = dlg.lsvAllianceRank.GetComponentsInChildren<TournamentAllianceRankListItem>()[0];
			// One alliance row, tag and name joined, with a score equal to the gathered load at 1
			// point per unit of wood.
			Assert.Equal(new[] { "[NWT]Night Watch", load.ToString() }, new[] { row.lblAllianceName.text, row.lblScore.text });
			// The lord's alliance is the only one ranked, so it stands first.
			Assert.Equal(1, alliances.myRank);
			// A close while the dialog still fades in would be dropped: it waits for the fade, so the rows go back to the pool.
			dlg.CloseSelf(GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			TestEnv.Frames(30);

			App.ProxyMgr.TournamentProxy.RequestTournamentMemberRank("t2", o => App.GUIMgr.OpenDialog(GUIDialogId.TournamentMemberRanks, o));
			TournamentMemberRankDialog members = null;
			Assert.True(w.Until(() => (members = Object.FindObjectOfType<TournamentMemberRankDialog>()) != null && members.lsvPlayerRank.GetComponentsInChildren<TournamentMemberRankListItem>().Length == 1));
			// The lord's own row is read from the self rank root, not from the list.
			TournamentMemberRankListItem me = members.trSelfRankRoot.GetComponentInChildren<TournamentMemberRankListItem>();
			Assert.Equal(new[] { w.Lord.Name, load.ToString() }, new[] { me.lblPlayerName.text, me.lblScore.text });
			members.CloseSelf(GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			TestEnv.Frames(30);

			// His own row among the lords of a player tournament carries his alliance's banner.
			App.ProxyMgr.TournamentProxy.RequestTournamentTotalRankPlayer("t1", o => App.GUIMgr.OpenDialog(GUIDialogId.TournamentPlayerRanks, o));
			TournamentPlayerRankListItem mine = null;
			// The lord gathered nothing for t1, so his score there is "0".
			Assert.True(w.Until(() => (mine = Object.FindObjectOfType<TournamentPlayerRankDialog>()?.trSelfRankRoot.GetComponentInChildren<TournamentPlayerRankListItem>()) != null && mine.lblScore.text == "0"));
			Assert.Equal("[NWT]Night Watch", mine.lblAllianceName.text);
			Object.FindObjectOfType<TournamentPlayerRankDialog>().CloseSelf(GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			TestEnv.Frames(30);
		}
	}
}

/// <summary>The actions offered on another lord (PlayerOperate), as the rank list, mail and alliance screens open them.</summary>
public class PlayerOperateTests
{
	[Fact]
	public void AnotherLordOutsideTheAllianceOffersHisInfoAndAMailOnly()
	{
		using (var w = new RealmWorld())
		{
			// A second lord, in the E camp, with no alliance.
			Player berta = w.NewLord("Berta", CampType.CAMP_TYPE_E);
			w.Connect();
			App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, berta.Id);
			PlayerOperateDialog dlg = null;
			// Two buttons, for info and mail, are expected.
			Assert.True(w.Until(() => (dlg = Object.FindObjectOfType<PlayerOperateDialog>()) != null && dlg.objBtnParent.transform.childCount == 2));
			// A few frames let the labels be filled.
			TestEnv.Frames(5);
			Assert.Equal("Berta", dlg.lblPlayerName.text);
			Assert.Equal(new[] { DI18n.T("button.player_info"), DI18n.T("button.mail") },
				dlg.objBtnParent.GetComponentsInChildren<PlayerOperateFuncBtn>().Select(b => b.lblBtnName.text).ToArray());
			// Opening the dialog sends exactly one simple info request.
			Assert.Equal(1, w.AskedCount(RequestId.H_GET_PLAYER_SIMPLE_INFO));
			App.GUIMgr.CloseDialog(GUIDialogId.PlayerOperate);
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void TheLordsInfoAskedAgainReplacesHisButtonsAndShowsNoBannerOutsideAnAlliance()
	{
		using (var w = new RealmWorld())
		{
			Player berta = w.NewLord("Berta", CampType.CAMP_TYPE_E);
			w.Connect();
			App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, berta.Id);
			PlayerOperateDialog dlg = null;
			Assert.True(w.Until(() => (dlg = Object.FindObjectOfType<PlayerOperateDialog>()) != null && dlg.objBtnParent.transform.childCount == 2));
			var replies = new EventLog(App.EventMgr, EventId.PlayerSimpleInfo);
			// Asks again for the same lord's info while the dialog is open.
			App.ProxyMgr.PlayerInfoProxy.GetPlayerSimpleInfo(berta.Id);
			Assert.True(w.Until(() => replies.Has(EventId.PlayerSimpleInfo)));
			replies.Stop();
			TestEnv.Frames(5);
			// The old buttons are gone, not left at the scene's root beside the new ones.
			Assert.Equal(2, dlg.objBtnParent.transform.childCount);
			// No function button may exist outside the dialog.
			Assert.Empty(Object.FindObjectsOfType<PlayerOperateFuncBtn>().Where(b => !b.transform.IsChildOf(dlg.transform)));
			Assert.False(dlg.bannerRoot.activeSelf, "the banner of a lord without an alliance is shown");
			App.GUIMgr.CloseDialog(GUIDialogId.PlayerOperate);
			TestEnv.Frames(20);
		}
	}

	[Fact]
	public void TheLeaderMayAlsoRetitleExpelReinforceAndSupplyAMemberOfHisAlliance()
	{
		using (var w = new RealmWorld())
		{
			// Berta is in the N camp, for the alliance below.
			Player berta = w.NewLord("Berta", CampType.CAMP_TYPE_N);
			lock (w.State.Lock)
			{
				w.Lord.Level = berta.Level = 10;
				w.Lord.Gold = 100000;
				AllianceData a = w.State.CreateAlliance(w.Lord, "Oak Guard", "OAK", "4-4-4-4-4-4", GameState.Now, new System.Collections.Generic.List<AllianceValidateField>());
				// With enrollment open, Apply makes Berta a member at once.
				a.OpenEnrollment = true;
				Assert.True(w.State.Apply(berta, a.Id, GameState.Now));
			}
			w.Connect();
			App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, berta.Id);
			PlayerOperateDialog dlg = null;
			// Six buttons for a member seen by his leader.
			Assert.True(w.Until(() => (dlg = Object.FindObjectOfType<PlayerOperateDialog>()) != null && dlg.objBtnParent.transform.childCount == 6));
			// A member's name is shown with the alliance tag before it.
			Assert.Equal("[OAK]Berta", dlg.lblPlayerName.text);
			Assert.Equal(new[] { "button.player_info", "button.mail", "button.change_rank", "button.kick_off_alliance", "button.reinforcement", "button.transport" }.Select(k => DI18n.T(k)).ToArray(),
				dlg.objBtnParent.GetComponentsInChildren<PlayerOperateFuncBtn>().Select(b => b.lblBtnName.text).ToArray());
			App.GUIMgr.CloseDialog(GUIDialogId.PlayerOperate);
			TestEnv.Frames(20);
		}
	}
}
