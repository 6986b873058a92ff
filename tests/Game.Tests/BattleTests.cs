using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles: a monster point's battle and one on another lord's city watched on the game's engine (BattleSpectatorModule,
/// ScenePvE, ScenePvP_CITY, BattleView) against the server stand-in, to its result dialog, spoils and glory, and the beaten lord's
/// battle report; then the rules the engine rests on: the troops' counters, a skill's swing and cooldown, the targets a squad picks, the watched battle's ticks against the
/// server's clock, and when a battle is no longer watched. (Its rounds, damage and win rule: MapTests.)
/// </summary>
public class BattleTests
{
	[Fact]
	public void MonsterPointBattleIsWatchedOnTheEngineToItsResult()
	{
		using (var w = new EcoWorld())
		{
			// The cloud that covers a scene switch, made after the download in the game.
			App.CreateCloudMask();
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = MapTests.Squad(w, "infantry", 400);
			w.Connect();
			Coord city = new Coord((int)w.Lord.City.X, (int)w.Lord.City.Y);
			MapTileVO tile = App.ProxyMgr.MapProxy.SearchTileVO(city, 30, t => t.type == MapTileType.PVE && t.pveLevel == 1,
				(a, b) => Math.Abs(a.coord.x - city.x) + Math.Abs(a.coord.y - city.y) - Math.Abs(b.coord.x - city.x) - Math.Abs(b.coord.y - city.y));
			Assert.True(w.Send(() => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId)), w.LastError);

			Battle fought = WatchArrival(w, team);
			Assert.Equal(SceneId.scn_pve_wild, App.SceneMgr.CurrentSceneId);
			Assert.Equal(BattleView.WatchType.PVE_WILD, BattleView.Current.CurWatchType);
			// The battle screen names the sides and shows their strength.
			BattleStatusUI status = App.GUIMgr.uiContainer.GetComponentInChildren<BattleUIView>().status;
			Assert.Equal(w.Lord.Name, status.lblAttackerName.text);
			Assert.Equal(DI18n.T("pvetile.pvetile1.name"), status.lblDefenderName.text);
			Assert.InRange(status.pbAttackerTotalHp.value, 0.01f, 1f);

			WatchedToItsResult(fought);
		}
	}

	[Fact]
	public void CityBattleOfAnotherLordIsWatchedOnTheEngineToItsResult()
	{
		using (var w = new EcoWorld())
		{
			App.CreateCloudMask();
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = MapTests.Squad(w, "infantry", 400);
			bool created;
			Player foe = w.State.Register("foe:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
			// Both protections over (the lord's own, else the client asks first: popup.cancel_protection).
			w.Lord.City.DefenseUntil = foe.City.DefenseUntil = 0;
			w.Connect();
			Assert.True(w.Send(() => App.ProxyMgr.MarchProxy.RequestAttackCityMarch(new Coord((int)foe.City.X, (int)foe.City.Y), team.marchTeamId)), w.LastError);

			Battle fought = WatchArrival(w, team);
			Assert.Equal(SceneId.scn_pvp_city, App.SceneMgr.CurrentSceneId);
			Assert.Equal(BattleView.WatchType.PVP_CITY, BattleView.Current.CurWatchType);
			BattleStatusUI status = App.GUIMgr.uiContainer.GetComponentInChildren<BattleUIView>().status;
			Assert.Equal(new[] { w.Lord.Name, foe.Name }, new[] { status.lblAttackerName.text, status.lblDefenderName.text });
			WatchedToItsResult(fought);
			// The foe has no squad at home, so his city falls; what it gives up is known with the result, before the server
			// closes the battle, and the dialog shows it.
			Assert.Equal(0, fought.result.winner_faction_id);
			Assert.InRange(fought.hijackInfo.silver, 1ul, 2500ul);
			Assert.Equal("+" + fought.hijackInfo.silver, ((BattleResultMediator)App.GUIMgr.GetDialog(GUIDialogId.BattleResult).mediator).View.silverCount.text);
		}
	}

	[Fact]
	public void PlaybacksCloudOutlastsAnotherScenesLoadAndLiftsOnceItsOwnSceneHasLoaded()
	{
		TestEnv.EnsureGui();
		App.CreateCloudMask();
		Assert.True(TestEnv.FramesUntil(() => App.MainGo.GetComponentsInChildren<GlobalCloudMaskMediator>(true).Length > 0, 300, 5));
		// It readies itself on its first frames, as it has long before any switch in the game.
		TestEnv.Frames(5);
		bool covered = false, uncovered = false;
		// As a monster point's playback switches (BattleSpectatorModule.Worker_Playback_PVE_WILD).
		var arg = new CloudMaskArg { onFinishCover = () => covered = true, onFinishUncover = () => uncovered = true };
		arg.uncoverEventId = EventId.SceneLoaded;
		arg.uncoverPredicate = obj => (SceneId)obj == SceneId.scn_pve_wild;
		App.EventMgr.Post(EventId.StartGlobalCloudMask, arg);
		Assert.True(TestEnv.FramesUntil(() => covered, 300, 5));

		App.EventMgr.Post(EventId.SceneLoaded, SceneId.scn_pvp_city);
		TestEnv.Frames(5);
		Assert.False(uncovered);
		App.EventMgr.Post(EventId.SceneLoaded, SceneId.scn_pve_wild);
		Assert.True(TestEnv.FramesUntil(() => uncovered, 300, 5), "the cloud stays over the screen");
	}

	[Fact]
	public void LordOfABeatenCityReadsTheBattleWithBothSidesAndTheirSquads()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			aldo.City.DefenseUntil = 0;
			berta.Units["infantry|1"] = 50;
			lock (w.State.Lock)
			{
				MarchTeam team = w.State.CreateTeam(berta, 0, new List<GeneralInMarchTeam>
				{
					new GeneralInMarchTeam { generalId = berta.Generals[0].id, unitType = "infantry", unitLevel = 1, unitQty = 50, teamPosition = 2 },
				});
				March m = w.State.StartMarch(berta, team, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, aldo.City.X, aldo.City.Y, aldo, GameState.Now);
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				w.State.AdvanceMarches(m.BattleEndsAt);
			}
			w.ConnectClient(aldo);
			App.ProxyMgr.MapProxy.Init();
			MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
			MailVo report = Assert.Single(list.GetMailList());
			Assert.Equal("Defeat by Berta", report.subject);
			App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = report.id });
			BattleReportView view = null;
			Assert.True(TestEnv.FramesUntil(() => (view = UnityEngine.Object.FindObjectOfType<BattleReportView>()) != null && view.lblHeaderSubject.text == report.subject, 500, 5));
			// The attacker's side, then the defender's: each lord, and the squad that fought with what it lost.
			BattleReportSideItem[] sides = view.GetComponentsInChildren<BattleReportSideItem>().Where(x => x.lblPlayerName.text != "").ToArray();
			Assert.Equal(new[] { "Berta", "Aldo" }, sides.Select(x => x.lblPlayerName.text.Substring(x.lblPlayerName.text.LastIndexOf(']') + 1)).ToArray());
			UnitGroupItem fought = sides[0].GetComponentsInChildren<UnitGroupItem>().First(g => g.lblFight.gameObject.activeSelf);
			Assert.Equal("50", fought.lblFight.text);
		}
	}

	[Fact]
	public void ACitysSpoilsAreWhatTheSquadsSurvivorsCarry()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			aldo.City.Food = aldo.City.Wood = aldo.City.Silver = 1000000;
			Battle b = DefendedCityAttacked(w, aldo, berta);
			long left = b.result.attacker_remains.Sum(u => u.quantity);
			Assert.Equal(0, b.result.winner_faction_id);
			Assert.InRange(left, 1, 59);
			// A third of the survivors' load of each resource (troop_stats txt_load).
			Assert.Equal((ulong)left * (ulong)w.State.TroopRow("infantry", 1).Int("txt_load") / 3, b.hijackInfo.silver);
		}
	}

	[Fact]
	public void ACityBattleGivesEachSideGloryForTheTroopsItKilledUpToTheDaysLimit()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			// Berta has 900 of the day's 1000 glory; Aldo's 1000 were before today's refresh.
			berta.FeatsToday = 900; berta.FeatsTodayAt = GameState.Now;
			aldo.FeatsToday = 1000; aldo.FeatsTodayAt = GameState.LastGloryRefresh(GameState.Now) - 1;
			Battle b = DefendedCityAttacked(w, aldo, berta);
			// A killed troop's worth is its training food (troop_stats need_food, 20): Berta's 20 kills give 400, of which
			// 100 are left today; Aldo's kills give all theirs.
			long lost = 60 - b.result.attacker_remains.Sum(u => u.quantity);
			Assert.InRange(lost, 1, 59);
			Assert.Equal(new[] { 100u, (uint)lost * 20 }, new[] { b.attackerGetFeats, b.defenderGetFeats });
			Assert.Equal(new[] { 100u, (uint)lost * 20 }, new[] { berta.Feats, aldo.Feats });
			w.ConnectClient(aldo);
			Assert.Equal((int)lost * 20, (int)App.ProxyMgr.PlayerProxy.GetGloryDat("TodayGainGlory"));
		}
	}

	// Aldo's squad of 20 defends his city against Berta's 60: the march arrives and the server fights.
	static Battle DefendedCityAttacked(MailWorld w, Player aldo, Player berta)
	{
		aldo.City.DefenseUntil = 0;
		aldo.Units["infantry|1"] = 20;
		berta.Units["infantry|1"] = 60;
		lock (w.State.Lock)
		{
			aldo.City.DefenseTeamId = w.State.CreateTeam(aldo, 0, new List<GeneralInMarchTeam>
			{
				new GeneralInMarchTeam { generalId = aldo.Generals[0].id, unitType = "infantry", unitLevel = 1, unitQty = 20, teamPosition = 2 },
			}).marchTeamId;
			MarchTeam team = w.State.CreateTeam(berta, 0, new List<GeneralInMarchTeam>
			{
				new GeneralInMarchTeam { generalId = berta.Generals[0].id, unitType = "infantry", unitLevel = 1, unitQty = 60, teamPosition = 2 },
			});
			March m = w.State.StartMarch(berta, team, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, aldo.City.X, aldo.City.Y, aldo, GameState.Now);
			w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
			return m.Battle;
		}
	}

	// The squad's march arrives and the server fights; the battle is watched as the program opens it, on its last seconds.
	static Battle WatchArrival(EcoWorld w, MarchTeam team)
	{
		Battle fought;
		lock (w.State.Lock)
		{
			March m = w.State.Marches.Values.First();
			w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
			fought = m.Battle;
			fought.startedAt = (ulong)(GameState.Now - (fought.result.total_turns + 120) / V2.Engine.FRAME_RATE);
		}
		RpBattleInfo info = null;
		App.ProxyMgr.BattleProxy.GetBattleInfoByMarchTeamId(team.marchTeamId, () => { }, bi => info = bi);
		Assert.True(w.Until(() => info != null));
		GameUtils.SwitchToRealtimeBattleScene(info.info);
		Assert.True(TestEnv.FramesUntil(() => BattleView.Current != null && BattleView.Current.IsBattlePlaying, 1000, 5), "the battle did not start in " + App.SceneMgr.CurrentSceneId);
		return fought;
	}

	// The engine plays the fight to the end the server found; the result is shown.
	static void WatchedToItsResult(Battle fought)
	{
		Func<BattleResultDialog> shown = () =>
		{
			GUIMgr.GUIDialogItem item = App.GUIMgr.GetDialog(GUIDialogId.BattleResult);
			return item != null ? ((BattleResultMediator)item.mediator).View : null;
		};
		Assert.True(TestEnv.FramesUntil(() => shown() != null, 2000, 5), "no result shown");
		V2.Engine engine = App.ProxyMgr.BattleProxy.GetCachedEngine(fought);
		Assert.Equal(fought.result.total_turns, engine.BattleTickCount);
		bool won = fought.result.winner_faction_id == 0;
		Assert.Equal(won ? engine.ctx.cfg.attackerFactionId : engine.ctx.cfg.defenderFactionId, engine.WinnerFactionId);
		BattleResultDialog dialog = shown();
		Assert.Equal(won ? DI18n.T("common.win") : DI18n.T("common.lose"), won ? dialog.resultTitleWin.text : dialog.resultTitleLose.text);
	}

	// A wild battle of one squad a side, stats as V2.Input reads them (x 10000), both sides alike but their troop.
	static Battle Duel(string attacker, string defender, long qty = 200, uint wallHp = 0)
	{
		var b = new Battle { id = "duel", type = BattleType.BATTLE_TYPE_WILD, startedAt = (ulong)GameState.Now, attacker = new proto_structs.TroopInfo(), defender = new proto_structs.TroopInfo { wall_hp = wallHp } };
		foreach (var side in new[] { Tuple.Create(b.attacker, attacker), Tuple.Create(b.defender, defender) })
			side.Item1.groups.Add(new UnitGroupInfo { unit_name = side.Item2, unit_level = 1, unit_qty = qty, pos = 1, attack = 300000, defense = 400000,
				life = 1500000, range = 1000000, move_speed = 900000, attack_speed = 7000000, hero_name = "Adeline", hero_level = 1 });
		return b;
	}

	static V2.Engine Launch(Battle b)
	{
		var cfg = new V2.BattleConfig();
		cfg.squadMinionCount = GameState.SquadMinions;
		var e = new V2.Engine();
		e.Launch(b.id, V2.Input.CreateInstance(b, cfg));
		return e;
	}

	static V2.Engine PlayOut(Battle b)
	{
		V2.Engine e = Launch(b);
		for (int i = 0; e.IsRunning && i < 20000; i++) e.Update();
		return e;
	}

	[Fact]
	public void CountersDecideBetweenEqualSquadsAndTheTutorialHasItsOwn()
	{
		// Cavalry rides down infantry (1.2 against 0.83), whichever side it is on.
		Assert.Equal(new V2.BattleConfig().attackerFactionId, PlayOut(Duel("cavalry", "infantry")).WinnerFactionId);
		Assert.Equal(new V2.BattleConfig().defenderFactionId, PlayOut(Duel("infantry", "cavalry")).WinnerFactionId);
		V2.Engine live = Launch(Duel("cavalry", "archer"));
		Assert.Equal(0.91f, live.ctx.cfg.conterRestrictionMap["cavalry-archer"]);
		Assert.IsType<V2.ProductBattleFormula>(live.ctx.Formula);
		// The tutorial's battle (no server data, started on the server's clock) has its own table and formula.
		TestEnv.EnsureApp();
		var tutorial = new V2.Engine();
		tutorial.Launch("", V2.Input.CreateInstance(null, new V2.BattleConfig()));
		Assert.Equal(0.6f, tutorial.ctx.cfg.conterRestrictionMap["cavalry-archer"]);
		Assert.IsType<V2.FTEBattleFormula>(tutorial.ctx.Formula);
	}

	[Fact]
	public void MeleeSkillStrikesOnceAtTheEndOfItsSwingThenCoolsDown()
	{
		V2.Engine e = Launch(Duel("infantry", "infantry"));
		V2.TroopUnit me = ((V2.TroopSquad)e.ctx.squadDict[2]).minions[0];
		V2.TroopUnit foe = ((V2.TroopSquad)e.ctx.squadDict[102]).minions[0];
		V2.SkillData swing = me.BaseData.skillDataList[0];
		var skill = new V2.SkillExecuter(new V2.Skill(swing, me));
		int hits = 0, ticks = 0;
		skill.onExecute = () => hits++;
		skill.StartToUse(new V2.TargetingData(V2.SkillData.TargetType.SINGLE_UNIT) { targetUnit = foe });
		while (skill.IsExecuting && ticks < 100)
		{
			Assert.Equal(0, hits);
			skill.Update(V2.Engine.TICK_INTERVAL);
			ticks++;
		}
		// The infantry's swing lasts 0.857 s (26 ticks); the blow lands as it ends.
		Assert.Equal((int)Math.Ceiling(swing.performTime / V2.Engine.TICK_INTERVAL), ticks);
		Assert.Equal(1, hits);
		Assert.Equal(1, foe.DamageCount);
		// Then half a second before the next.
		Assert.False(skill.IsUseable);
		skill.UpdateCooldownTime(0.49f);
		Assert.False(skill.IsUseable);
		skill.UpdateCooldownTime(0.02f);
		Assert.True(skill.IsUseable);

		// A skill with a cast and no swing strikes when the cast ends; one with neither at once.
		var cast = new V2.SkillData { targetType = V2.SkillData.TargetType.SINGLE_UNIT, castTime = 0.1f, effectDataList = swing.effectDataList };
		var spell = new V2.SkillExecuter(new V2.Skill(cast, me));
		spell.StartToUse(new V2.TargetingData(V2.SkillData.TargetType.SINGLE_UNIT) { targetUnit = foe });
		spell.Update(0.05f);
		Assert.Equal(1, foe.DamageCount);
		spell.Update(0.05f);
		Assert.Equal(2, foe.DamageCount);
		var instant = new V2.SkillExecuter(new V2.Skill(new V2.SkillData { targetType = V2.SkillData.TargetType.SINGLE_UNIT, effectDataList = swing.effectDataList }, me));
		instant.StartToUse(new V2.TargetingData(V2.SkillData.TargetType.SINGLE_UNIT) { targetUnit = foe });
		Assert.Equal(3, foe.DamageCount);
		Assert.False(instant.IsExecuting);
	}

	[Fact]
	public void SquadsGoForTroopsBeforeTheWallAndSiegeEnginesLeaveTroopsAlone()
	{
		V2.Engine e = Launch(Duel("infantry", "infantry", 200, 5000));
		V2.BaseSquad mine = e.ctx.squadDict[2], theirs = e.ctx.squadDict[102], wall = e.ctx.squadDict[10000];
		Assert.True(V2.Rule.AttackPriority(mine, theirs) > V2.Rule.AttackPriority(mine, wall));
		Assert.True(V2.Rule.WillAttack(mine, wall));
		for (int i = 0; i < 200 && e.EngineStage != V2.Engine.Stage.Fighting; i++) e.Update();
		e.Update();
		Assert.Same(theirs, ((V2.TroopSquadAI)mine.AI).TargetSquad);
	}

	[Fact]
	public void WatchedBattleCatchesUpWithTheServersClockThenPlaysThirtyTicksASecond()
	{
		TestEnv.EnsureApp();
		Battle b = Duel("infantry", "infantry");
		V2.Engine e = Launch(b);
		var view = new GameObject("battle").AddComponent<BattleView>();
		var ready = new EventLog(App.EventMgr, EventId.RealtimeBattleReadyToPlay);
		try
		{
			var runner = new RealtimeEngineRunner(view, e, 100);
			ulong start = b.startedAt * 1000;
			// Ten seconds in: 300 ticks behind, made up 100 a frame; the battle is ready once a frame needs fewer.
			view.LastUpdateServerTimeMS = start + 10000;
			runner.Update();
			Assert.Equal(100, e.TotalTicks);
			Assert.False(ready.Has(EventId.RealtimeBattleReadyToPlay));
			runner.Update();
			runner.Update();
			Assert.Equal(300, e.TotalTicks);
			runner.Update();
			Assert.Equal(300, e.TotalTicks);
			Assert.True(ready.Has(EventId.RealtimeBattleReadyToPlay));
			// Then as the clock goes: 34 ms is a tick, 100 ms three.
			view.LastUpdateServerTimeMS += 34;
			runner.Update();
			Assert.Equal(301, e.TotalTicks);
			view.LastUpdateServerTimeMS = e.CurrentTimeMS + 100;
			runner.Update();
			Assert.Equal(304, e.TotalTicks);
			Assert.Single(ready.Got);
		}
		finally
		{
			ready.Stop();
			UnityEngine.Object.DestroyImmediate(view.gameObject);
		}
	}

	[Fact]
	public void BattleClosedNotStartedOrPastItsTurnsIsNoLongerWatched()
	{
		TestEnv.EnsureApp();
		Battle b = Duel("infantry", "infantry");
		b.status = GameState.BattleRunning;
		b.result = new BattleResultInfo { total_turns = 600 };
		// 600 turns and 320 more at 30 a second: 30.7 s.
		ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS / 1000;
		b.startedAt = now - 29;
		Assert.False(BattleProxy.IsBattleExpired(b));
		b.startedAt = now - 32;
		Assert.True(BattleProxy.IsBattleExpired(b));
		b.startedAt = now;
		foreach (BattleStatus closed in new[] { BattleStatus.BATTLE_STATUS_CLOSED, BattleStatus.BATTLE_STATUS_NOT_STARTED })
		{
			b.status = closed;
			Assert.True(BattleProxy.IsBattleExpired(b));
		}
		b.status = GameState.BattleRunning;
		b.result = null;
		Assert.True(BattleProxy.IsBattleExpired(b));
	}
}

