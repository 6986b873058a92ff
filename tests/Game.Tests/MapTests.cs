using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameServerStandIn;
using proto_structs;
using Xunit;

/// <summary>
/// The world map, marches and battles: a march on a monster point, gathering, reinforcing, scouting, caravans, bookmarks
/// and the march and squad dialogs through the game's own proxies and screens against the server stand-in, then the
/// rules they rest on: the path search, the march time, the battle engine's rounds, damage and win rule, and the
/// refusals.
/// </summary>
public class MapTests
{
	// A squad of the lord's first general leading as many troops as he may, made before the game connects.
	internal static MarchTeam Squad(EcoWorld w, string troop, ulong camp)
	{
		w.Built("hallofwar", 1);
		w.Lord.Units[troop + "|1"] = camp;
		General g = w.Lord.Generals[0];
		lock (w.State.Lock)
			return w.State.CreateTeam(w.Lord, 0, new List<GeneralInMarchTeam>
			{
				new GeneralInMarchTeam { generalId = g.id, unitType = troop, unitLevel = 1, unitQty = Math.Min(camp, w.State.Leadership(g)), teamPosition = 2 },
			});
	}

	static MapTileVO NearestPve(Coord from, int level)
	{
		return App.ProxyMgr.MapProxy.SearchTileVO(from, 30, t => t.type == MapTileType.PVE && t.pveLevel == level,
			(a, b) => Dist(from, a.coord) - Dist(from, b.coord));
	}

	static int Dist(Coord a, Coord b) { return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y); }

	// The client's path (MapProxy.StartCalcNewPath, run on a later frame).
	static List<Coord> ClientPath(EcoWorld w, Coord from, Coord to)
	{
		List<Coord> path = null;
		bool done = false;
		App.ProxyMgr.MapProxy.StartCalcNewPath(from, to, (p, k) => { path = p; done = true; });
		Assert.True(w.Until(() => done), "no path came back");
		return path;
	}

	// A request the server answers, and what its answer brings.
	static void Sent(EcoWorld w, Action act, Func<bool> cond)
	{
		Assert.True(w.Send(act), w.LastError);
		Assert.True(w.Until(cond));
	}

	// Asks for a map block, which brings the lord's changed marches, squads, battles and raid records with it.
	static void Refresh(EcoWorld w, Coord at, Func<bool> cond)
	{
		App.ProxyMgr.MapProxy.SetVisibleBlocks(new List<uint> { MapBlockData.TileCoord2BlockId(at.x, at.y) }, true);
		Assert.True(w.Until(cond), "the map state did not arrive");
	}

	// A second lord of the realm, in one alliance with the first.
	internal static Player Ally(EcoWorld w)
	{
		bool created;
		Player ally = w.State.Register("ally:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
		lock (w.State.Lock)
		{
			w.Lord.Level = 30;
			w.Lord.Gold = 100000;
			AllianceData a = w.State.CreateAlliance(w.Lord, "Caravan Guild", "CRV", "1-2-3-4-5-6", GameState.Now, new List<AllianceValidateField>());
			a.OpenEnrollment = true;
			Assert.True(w.State.Apply(ally, a.Id, GameState.Now));
		}
		return ally;
	}

	// A squad of another lord (his first general, 100 infantry), made on the server.
	static MarchTeam TeamOf(EcoWorld w, Player p)
	{
		lock (w.State.Lock)
		{
			p.City.Slots.Values.First(s => s.Name == "hallofwar").Level = 1;
			p.Units["infantry|1"] = 100;
			return w.State.CreateTeam(p, 0, new List<GeneralInMarchTeam>
			{
				new GeneralInMarchTeam { generalId = p.Generals[0].id, unitType = "infantry", unitLevel = 1, unitQty = 100, teamPosition = 2 },
			});
		}
	}

	// The resource field of the type nearest the lord's city, within three fields.
	internal static ResourceField FieldNear(EcoWorld w, ResourceType type)
	{
		ResourceField f = null;
		Coord city = CityOf(w.Lord);
		lock (w.State.Lock)
			for (uint y = w.Lord.City.Y / 12 * 12 - 36; y <= w.Lord.City.Y + 36; y += 12)
				for (uint x = w.Lord.City.X / 12 * 12 - 36; x <= w.Lord.City.X + 36; x += 12)
				{
					ResourceField c = w.State.FieldAt(x, y, GameState.Now);
					if (c != null && c.Type == type && (f == null || Dist(city, new Coord((int)x, (int)y)) < Dist(city, new Coord((int)f.X, (int)f.Y)))) f = c;
				}
		Assert.True(f != null, "no " + type + " field near the city");
		return f;
	}

	static Coord CityOf(Player p) { return new Coord((int)p.City.X, (int)p.City.Y); }

	// A dialog the GUI manager opened, once past its opening animation; a tap on a button of it as the player's is
	// (taps closer than the game's click interval are refused: the next frames try again).
	static T Dialog<T>(EcoWorld w) where T : Component
	{
		T found = null;
		w.Until(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && found.gameObject.activeInHierarchy);
		Assert.True(found != null, typeof(T).Name + " did not open");
		TestEnv.Frames(30);
		return found;
	}

	static void Tap(Component dlg, string button) { Assert.True(TestEnv.FramesUntil(() => UICamera.Click(dlg.transform.Find(button).gameObject), 60, 5), button); }

	[Fact]
	public void MonsterPointAttackMarchesForTheClientsTimeFightsAndComesHome()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			Coord city = new Coord((int)w.Lord.City.X, (int)w.Lord.City.Y);
			MapTileVO tile = NearestPve(city, 1);
			Assert.NotNull(tile);

			// The time the client shows for the march (the tile's path, the squad's speed) ...
			List<Coord> path = ClientPath(w, city, tile.coord);
			MarchTeam shown = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(team.marchTeamId);
			string time = App.ProxyMgr.MarchTeamProxy.GetMarchTime(path.Count, shown, MarchType.ATTACK_MARCH, MarchSubType.PVE_MARCH, Utils.IsMyCamp(tile.coord));
			uint energy = App.ProxyMgr.PlayerProxy.GetCurrentEnergy();
			long pool = App.ProxyMgr.PlayerProxy.player.shareExp;
			ulong lordExp = App.ProxyMgr.PlayerProxy.player.exp;

			// ... is the time the march takes.
			Sent(w, () => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			MarchVO march = App.ProxyMgr.MarchProxy.Marches.Values.First();
			Assert.Equal(MarchStatus.MARCH_STATUS_MARCHING, march.MarchInfo.marchStatus);
			Assert.Equal(time, TimeFormatter.FormatH2M2S2Trim((int)march.MarchInfo.jobParams.duration));
			Assert.Equal(MarchTeamStatus.TEAM_MARCHING, App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(team.marchTeamId).status);
			Assert.True(w.Until(() => App.ProxyMgr.PlayerProxy.GetCurrentEnergy() == energy - PlayerProxy.EnergyCostPVE));

			// On arrival the battle is fought; when it is over the squad turns home with what is left of it.
			long t = (long)march.MarchInfo.jobParams.endAt;
			March m;
			lock (w.State.Lock)
			{
				w.State.AdvanceMarches(t);
				m = w.State.Marches[march.MarchInfo.id];
				Assert.Equal(MarchStatus.MARCH_STATUS_BATTLE, m.Info.marchStatus);
			}
			Refresh(w, city, () => App.ProxyMgr.BattleProxy.BattleList.Count == 1);
			Battle b = App.ProxyMgr.BattleProxy.BattleList[0];
			Assert.Equal(BattleType.BATTLE_TYPE_PRIVATE_RAID, b.type);
			bool won = b.result.winner_faction_id == 0;
			long left = b.result.attacker_remains.Sum(u => u.quantity);
			lock (w.State.Lock)
			{
				w.State.AdvanceMarches(m.BattleEndsAt);
				Assert.Equal(MarchStatus.MARCH_STATUS_RETREAT, m.Info.marchStatus);
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
			}
			// The raid records come after the march list in the same push.
			Refresh(w, city, () => App.ProxyMgr.MarchProxy.Marches.Count == 0 && App.ProxyMgr.RaidRecordProxy.RaidProcess == (won ? 1 : 0));
			MarchTeam back = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(team.marchTeamId);
			Assert.Equal(MarchTeamStatus.TEAM_IDLE, back.status);
			Assert.Equal(left, back.generalList.Sum(g => (long)g.unitQty));
			// A won point is raided: the next level opens (RaidRecordProxy.RaidProcess) and the point cools down.
			Assert.Equal(won ? 1 : 0, App.ProxyMgr.RaidRecordProxy.RaidProcess);
			ulong until;
			Assert.Equal(won, App.ProxyMgr.RaidRecordProxy.IsInCoolDown((uint)tile.coord.x, (uint)tile.coord.y, 1, out until));
			// The point's exp, shown in the report as general exp, is in the generals' pool; the lord's stays.
			long exp = won ? App.GDSMgr.Getpve_configuration("pvetile1").exp_bonus : 0;
			Assert.True(w.Until(() => App.ProxyMgr.PlayerProxy.player.shareExp == pool + exp), "the exp did not reach the pool");
			Assert.Equal(lordExp, App.ProxyMgr.PlayerProxy.player.exp);
			Assert.Contains(w.State.Mailbox(w.Lord), x => x.Summary.mailType == MailType.PVE_BATTLE_REPORT);
		}
	}

	[Fact]
	public void StaminaIsBoughtInTheDialogForGoldUpToTheDaysPurchases()
	{
		using (var w = new EcoWorld().Connect())
		{
			// EnergyDialog (the chrome's stamina button): VIP 0 buys once a day, the first at buy_stamina_times 1: 10 gold.
			App.GUIMgr.OpenDialog(GUIDialogId.EnergyBuy);
			EnergyDialog dlg = Dialog<EnergyDialog>(w);
			Assert.True(w.Until(() => dlg.lblCanBuyTimes.text.EndsWith(" 0/1")));
			uint energy = App.ProxyMgr.PlayerProxy.GetCurrentEnergy();
			Tap(dlg, "objBuyGroup/btnBuy");
			Assert.True(w.Until(() => dlg.lblCanBuyTimes.text.EndsWith(" 1/1")), dlg.lblCanBuyTimes.text);
			Assert.False(dlg.objBuyGroup.activeSelf);
			Assert.Equal(energy + 50, App.ProxyMgr.PlayerProxy.GetCurrentEnergy());
			Assert.Equal(500ul - 10, App.ProxyMgr.PlayerProxy.player.gold);
			Assert.Equal("No more than 1 stamina purchases a day; a higher VIP level allows more.", w.Refusal(() => App.ProxyMgr.PlayerProxy.RequestBuyEnergy(1, null)));
			App.GUIMgr.CloseDialog(GUIDialogId.EnergyBuy);
		}
	}

	[Fact]
	public void PathGoesAroundBlocksThroughTheGapStepByNeighbour()
	{
		// An open field from 10 to 49 each way (what lies around it is a Block), cut by a wall at y = 30 with one gap
		// at x = 40.
		var map = new MapTileVO[1024, 1024];
		for (int y = 10; y < 50; y++)
			for (int x = 10; x < 50; x++)
				if (y != 30 || x == 40)
					map[y, x] = new MapTileVO().Set(new Coord(x, y), (ushort)MapTileType.Camp);
		var search = new MapAsterAlgorithm(map);

		List<Coord> path = search.CalcPathImp(new Coord(15, 20), new Coord(15, 40));
		Assert.Equal(new Coord(15, 20), path.First());
		Assert.Equal(new Coord(15, 40), path.Last());
		Assert.Contains(new Coord(40, 30), path);
		for (int i = 1; i < path.Count; i++)
			Assert.True(MapAsterAlgorithm.GetNeighborIndex(path[i - 1], path[i]) >= 0, path[i - 1] + " to " + path[i] + " is no step");
		Assert.All(path, c => Assert.NotNull(map[c.y, c.x]));

		// Closing the gap leaves no route.
		map[30, 40] = null;
		Assert.Null(search.CalcPathImp(new Coord(15, 20), new Coord(15, 40)));
	}

	[Fact]
	public void PathFromTheMapsEdgeTakesWhatLiesBeyondItAsBlock()
	{
		// An open corner of the map, 0 to 9 each way: the search looks at neighbours left of x = 0 and below y = 0.
		var map = new MapTileVO[1024, 1024];
		for (int y = 0; y < 10; y++)
			for (int x = 0; x < 10; x++)
				map[y, x] = new MapTileVO().Set(new Coord(x, y), (ushort)MapTileType.Camp);

		List<Coord> path = new MapAsterAlgorithm(map).CalcPathImp(new Coord(0, 5), new Coord(6, 5));
		Assert.Equal(new Coord(0, 5), path.First());
		Assert.Equal(new Coord(6, 5), path.Last());
		Assert.All(path, c => Assert.NotNull(map[c.y, c.x]));
	}

	[Fact]
	public void RouteBetweenOppositeCampsPassesBothWaypoints()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MapTileVO north = App.ProxyMgr.MapProxy.GetTile(512, 900), south = App.ProxyMgr.MapProxy.GetTile(512, 120);
			Assert.Equal(proto_structs.CampType.CAMP_TYPE_S, MapTileVO.GetOppositeCamp(north.campType));
			Assert.Equal(proto_structs.CampType.CAMP_TYPE_S, south.campType);
			MapTileVO[] waypoints = App.ProxyMgr.MapProxy.GetWayPointsByCamp();

			List<Coord> path = ClientPath(w, north.coord, south.coord);
			Assert.Equal(north.coord, path.First());
			Assert.Equal(south.coord, path.Last());
			Assert.Contains(waypoints[(int)north.campType].coord, path);
			Assert.Contains(waypoints[(int)south.campType].coord, path);
			Assert.DoesNotContain(path, c => App.ProxyMgr.MapProxy.GetTile(c).type == MapTileType.Block);
		}
	}

	[Fact]
	public void MarchTimeIsSetByTheSlowestSquad()
	{
		using (var w = new EcoWorld().Connect())
		{
			var team = new MarchTeam();
			team.generalList.Add(new General { name = w.Lord.Generals[0].name, level = 1, unitType = "cavalry", unitLevel = 1, unitQty = 10 });
			string cavalry = App.ProxyMgr.MarchTeamProxy.GetMarchTime(100, team, MarchType.ATTACK_MARCH, MarchSubType.PVE_MARCH);
			// troop_stats txt_movespeed: cavalry 135, archers 60: 100 tiles at 60 x 8 tiles an hour take 750 s, plus 2.
			team.generalList.Add(new General { name = w.Lord.Generals[0].name, level = 1, unitType = "archer", unitLevel = 1, unitQty = 10 });
			string mixed = App.ProxyMgr.MarchTeamProxy.GetMarchTime(100, team, MarchType.ATTACK_MARCH, MarchSubType.PVE_MARCH);
			Assert.Equal(TimeFormatter.FormatH2M2S2Trim(752), mixed);
			Assert.Equal(TimeFormatter.FormatH2M2S2Trim((int)Math.Ceiling(3600.0 * 100 / (135 * 8) + 2)), cavalry);
		}
	}

	// A wild battle (no monsters) of one attacking and one defending squad, stats as V2.Input reads them (x 10000).
	static Battle Wild(long attackers, long defenders, int attack = 30, uint wallHp = 0)
	{
		var b = new Battle { id = "test", type = BattleType.BATTLE_TYPE_WILD, startedAt = 1000, attacker = new proto_structs.TroopInfo(), defender = new proto_structs.TroopInfo { wall_hp = wallHp } };
		b.attacker.groups.Add(Squad("infantry", attackers, 0, attack));
		if (defenders > 0) b.defender.groups.Add(Squad("infantry", defenders, 0, attack));
		return b;
	}

	static UnitGroupInfo Squad(string troop, long qty, int pos, int attack)
	{
		return new UnitGroupInfo { unit_name = troop, unit_level = 1, unit_qty = qty, pos = pos, attack = attack * 10000, defense = 40 * 10000, life = 150 * 10000,
			range = 100 * 10000, move_speed = 90 * 10000, attack_speed = 700 * 10000, hero_name = "Adeline", hero_level = 1 };
	}

	// Runs the engine to its end; the stages it went through.
	static List<V2.Engine.Stage> Play(V2.Engine e, Battle b)
	{
		var cfg = new V2.BattleConfig();
		cfg.squadMinionCount = GameState.SquadMinions;
		e.Launch(b.id, V2.Input.CreateInstance(b, cfg));
		var stages = new List<V2.Engine.Stage> { e.EngineStage };
		for (int i = 0; e.IsRunning && i < 20000; i++)
		{
			e.Update();
			if (stages.Last() != e.EngineStage) stages.Add(e.EngineStage);
		}
		return stages;
	}

	[Fact]
	public void BattleRunsItsStagesAndTheSideLeftStandingWins()
	{
		var e = new V2.Engine();
		List<V2.Engine.Stage> stages = Play(e, Wild(1000, 20));
		Assert.Equal(new[] { V2.Engine.Stage.Approaching, V2.Engine.Stage.Fighting, V2.Engine.Stage.Cheering, V2.Engine.Stage.Ended }, stages);
		Assert.Equal(new V2.BattleConfig().attackerFactionId, e.WinnerFactionId);
		// Rounds: 2 s of approach (120 ticks), the fight, then the winners' 100 ticks of cheering.
		Assert.Equal(120 + e.BattleTickCount + 100 + 1, e.TotalTicks);
		Assert.InRange(e.BattleTickCount, 1, V2.Engine.MAX_BATTLE_TICKS);

		var e2 = new V2.Engine();
		Play(e2, Wild(20, 1000));
		Assert.Equal(new V2.BattleConfig().defenderFactionId, e2.WinnerFactionId);
	}

	[Fact]
	public void BattleNobodyWinsInTimeGoesToTheDefender()
	{
		// Squads that deal no damage fight until the time is up.
		var e = new V2.Engine();
		Play(e, Wild(100, 100, 0));
		Assert.Equal(V2.Engine.MAX_BATTLE_TICKS + 1, e.BattleTickCount);
		Assert.Equal(new V2.BattleConfig().defenderFactionId, e.WinnerFactionId);
	}

	[Fact]
	public void WallStandingAfterTheDefendersFallIsBesiegedBeforeTheWin()
	{
		var e = new V2.Engine();
		List<V2.Engine.Stage> stages = Play(e, Wild(1000, 0, 30, 2000));
		Assert.Contains(V2.Engine.Stage.Sieging, stages);
		Assert.True(stages.IndexOf(V2.Engine.Stage.Sieging) < stages.IndexOf(V2.Engine.Stage.Cheering));
	}

	[Fact]
	public void DamageIsAttackTimesUnitsLessTheDefenceShareForTheTick()
	{
		var f = new V2.ProductBattleFormula();
		// 10 attack x 20 units; defence 30 at general level 10 takes 30 / (40 + 5 + 50) = 0.3158 off; 1 attack a
		// second for a 30th of a second.
		double d = f.CalculateDamage(10, 1, 2000, 100, 30, 10, 1.0 / 30, 1, 1);
		Assert.Equal(200 * (1 - 0.3158) / 30, d, 9);
		// Counters and the random factor scale it; more defence takes more off.
		Assert.Equal(d * 1.5 * 0.8, f.CalculateDamage(10, 1, 2000, 100, 30, 10, 1.0 / 30, 1.5, 0.8), 9);
		Assert.True(f.CalculateDamage(10, 1, 2000, 100, 60, 10, 1.0 / 30, 1, 1) < d);
	}

	[Fact]
	public void MarchOfASquadWithoutTroopsIsRefused()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			foreach (General g in team.generalList) g.unitQty = 0;
			w.Connect();
			MarchTeam shown = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(team.marchTeamId);
			// The client's own check (errors.marchteam_is_empty), and the server's if it is asked anyway.
			Assert.Equal(-2, App.ProxyMgr.MarchTeamProxy.CanMarch(shown));
			MapTileVO tile = NearestPve(new Coord((int)w.Lord.City.X, (int)w.Lord.City.Y), 1);
			Assert.Equal("That squad has no troops.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId)));
			Assert.Empty(w.State.Marches);
		}
	}

	[Fact]
	public void MarchOrBookmarkOutOfTheMapOrOnBlockLandIsRefused()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			Assert.Null(App.ProxyMgr.MapProxy.GetTile(2000, 5));
			Assert.Equal("(2000, 5) is out of the map.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(new Coord(2000, 5), team.marchTeamId)));
			Assert.Equal("(2000, 5) is out of the map.", w.Refusal(() => App.ProxyMgr.BookmarkProxy.CreateBookmark(new Bookmark { x = 2000, y = 5, desc = "far" })));
			// The map's border is Block land: in the map, but no march goes there.
			Assert.Equal(MapTileType.Block, App.ProxyMgr.MapProxy.GetTile(1, 1).type);
			Assert.Equal("(1, 1) can't be reached.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(new Coord(1, 1), team.marchTeamId)));
			Assert.Empty(w.State.Marches);
			Assert.Empty(w.Lord.Bookmarks);
		}
	}

	[Fact]
	public void BookmarksAreAddedEditedAndRemovedByTheirTile()
	{
		using (var w = new EcoWorld().Connect())
		{
			App.ProxyMgr.MapProxy.Init();
			BookmarkProxy proxy = App.ProxyMgr.BookmarkProxy;
			Sent(w, () => proxy.CreateBookmark(new Bookmark { x = 500, y = 700, category = proto_structs.BookmarkCategory.FAVOR, desc = "camp" }), () => proxy.Favorites().Count == 1);
			Sent(w, () => proxy.UpdateBookmark(new Bookmark { x = 500, y = 700, category = proto_structs.BookmarkCategory.ENEMY, desc = "foe" }), () => proxy.Enemies().Count == 1);
			Assert.Empty(proxy.Favorites());
			Assert.Equal("foe", proxy.Enemies()[0].desc);
			Assert.Equal("There is a bookmark there already.", w.Refusal(() => proxy.CreateBookmark(new Bookmark { x = 500, y = 700 })));
			Sent(w, () => proxy.RmBookmark(500, 700), () => proxy.Enemies().Count == 0);
			Assert.Empty(w.Lord.Bookmarks);
		}
	}

	[Fact]
	public void BookmarkTextEditedInItsCategoryKeepsTheCategorysRowsInTheView()
	{
		using (var w = new EcoWorld().Connect())
		{
			App.ProxyMgr.MapProxy.Init();
			BookmarkProxy proxy = App.ProxyMgr.BookmarkProxy;
			Sent(w, () => proxy.CreateBookmark(new Bookmark { x = 500, y = 700, category = proto_structs.BookmarkCategory.FAVOR, desc = "camp" }), () => proxy.Favorites().Count == 1);
			Sent(w, () => proxy.CreateBookmark(new Bookmark { x = 510, y = 700, category = proto_structs.BookmarkCategory.FAVOR, desc = "mine" }), () => proxy.Favorites().Count == 2);
			// The view as the map menu's bookmark toggle adds it (BookmarkMenu.Open); it asks for the list itself.
			var host = new GameObject("host").AddComponent<GUIView>();
			BookmarkView view = null;
			App.GUIMgr.AddSubview(host, host.gameObject, GUIViewId.BookmarkView, Vector3.zero, v => view = (BookmarkView)v);
			Transform favor = null;
			Assert.True(w.Until(() => view != null && (favor = view.content.transform.Find("FAVOR")) != null), "the bookmarks did not show");
			BookmarkCategory rows = favor.GetComponent<BookmarkCategory>();
			Assert.Equal(2, rows.bookmarkList.listView.ItemRanges.Count);

			Sent(w, () => proxy.UpdateBookmark(new Bookmark { x = 500, y = 700, category = proto_structs.BookmarkCategory.FAVOR, desc = "old camp" }), () => proxy.Favorites().Exists(b => b.desc == "old camp"));
			Assert.Equal(2, rows.bookmarkList.listView.ItemRanges.Count);
			Assert.Equal("Favorite [2]", rows.lblCategory.text);
			view.GetComponent<BookmarkMediator>().OnRemove();
			UnityEngine.Object.Destroy(host.gameObject);
		}
	}

	[Fact]
	public void BookmarkWrittenInTheEditDialogIsKeptForItsTile()
	{
		using (var w = new EcoWorld().Connect())
		{
			App.ProxyMgr.MapProxy.Init();
			App.GUIMgr.OpenDialog(GUIDialogId.BookmarkEdit, new Coord(402, 798));
			BookmarkEditView dlg = Dialog<BookmarkEditView>(w);
			dlg.transform.Find("inpDesc").GetComponent<UIInput>().value = "bandits";
			dlg.transform.Find("inpCategory").GetComponent<UIInput>().value = "2";
			Tap(dlg, "btnAdd");
			Assert.True(w.Until(() => App.ProxyMgr.BookmarkProxy.Enemies().Count == 1), "no bookmark came back");
			Bookmark b = App.ProxyMgr.BookmarkProxy.Enemies()[0];
			Assert.Equal(new[] { 402u, 798u }, new[] { b.x, b.y });
			Assert.Equal("bandits", b.desc);
			lock (w.State.Lock) Assert.Equal("bandits", Assert.Single(w.Lord.Bookmarks).desc);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void AttackFromTheSquadDialogWithoutASquadIsRefusedThere()
	{
		using (var w = new EcoWorld().Connect())
		{
			App.ProxyMgr.MapProxy.Init();
			MapTileVO tile = NearestPve(new Coord((int)w.Lord.City.X, (int)w.Lord.City.Y), 1);
			App.GUIMgr.OpenDialog(GUIDialogId.PVESquadInfo, new object[] { "pve", App.ProxyMgr.MarchTeamProxy.GetAvailableTeam(), tile });
			PVESquadInfoDialog dlg = Dialog<PVESquadInfoDialog>(w);
			Tap(dlg, "btnAttack");
			ConfirmationDialog said = Dialog<ConfirmationDialog>(w);
			Assert.Equal(DI18n.T("popup.player-have-no-marchteam"), said.lblMessage.text);
			Assert.Empty(w.State.Marches);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	// The city war capital the client holds tile data of, within the map view's reach of c.
	static MapCityWarCapital CapitalNear(Coord c)
	{
		for (int y = c.y - MapView.VisibleRadius; y <= c.y + MapView.VisibleRadius; y++)
			for (int x = c.x - MapView.VisibleRadius; x <= c.x + MapView.VisibleRadius; x++)
			{
				TileData t = App.ProxyMgr.MapProxy.GetTileData(new Coord(x, y));
				if (t != null && t.captialData != null) return t.captialData;
			}
		return null;
	}

	[Fact]
	public void CapitalWhoseGuardsASquadOfAnAllianceBeatsIsHeldByItAsItsDefender()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			lock (w.State.Lock) w.State.CreateAlliance(w.Lord, "Night Watch", "NWT", "1-2-3-4-5-6", GameState.Now, new List<AllianceValidateField>());
			w.Connect();
			Coord city = CityOf(w.Lord);
			MapCityWarCapital cap = null;
			Refresh(w, city, () => (cap = CapitalNear(city)) != null);
			Assert.Equal("", cap.allianceId);
			Sent(w, () => App.ProxyMgr.CityWarProxy.RequestMarch(cap.x, cap.y, team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			lock (w.State.Lock)
			{
				March m = w.State.Marches.Values.First();
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				Assert.Equal(0, m.Battle.result.winner_faction_id);
				w.State.AdvanceMarches(m.BattleEndsAt);
				Assert.Equal(MarchStatus.MARCH_STATUS_ENCAMP, m.Info.marchStatus);
			}
			// The alliance holds it with the squad, which the defenders dialog lists; the battle is reported.
			Refresh(w, city, () => CapitalNear(city).reinforceCount == 1);
			Assert.Equal(w.State.AllianceId(w.Lord), CapitalNear(city).allianceId);
			App.GUIMgr.OpenDialog(GUIDialogId.CityWarDefenderInfo, new Coord((int)cap.x, (int)cap.y));
			CityWarDefendersInfoDialog dlg = Dialog<CityWarDefendersInfoDialog>(w);
			Assert.True(w.Until(() => dlg.listTeamDetailInfo.GetComponentsInChildren<CityWarDefenderItem>().Length == 1), "no defender listed");
			Assert.Contains(w.State.Mailbox(w.Lord), x => x.Summary.mailType == MailType.PVE_BATTLE_REPORT);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void TransportDialogOfALordWithoutAMarketCarriesNothing()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			Player ally = Ally(w);
			w.Connect();
			App.GUIMgr.OpenDialog(GUIDialogId.AllianceTransport, new RpPlayerInfo { playerName = ally.Name, cityX = ally.City.X, cityY = ally.City.Y });
			AllianceTransportDialog dlg = Dialog<AllianceTransportDialog>(w);
			// building_market level 0: no load.
			Assert.Equal("[fff8ca]0 [f0c067]/ 0", dlg.lblLoadTotalCount.text);
			Assert.False(dlg.btnTransport.isEnabled);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void GatherMarchFillsTheSquadsLoadFromTheFieldAndBringsItHome()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			// A new lord's city stands in the outer land of his camp, whose fields are level 1, open at lord level 1.
			Assert.Equal(0, w.State.Map.Tile((int)w.Lord.City.X, (int)w.Lord.City.Y).level);
			ResourceField f = FieldNear(w, ResourceType.RES_WOOD);
			Assert.Equal(1u, f.Level);
			ulong wood = w.Lord.City.Wood, remain = f.Remain;
			Sent(w, () => App.ProxyMgr.MarchProxy.RequestMiningMarch(new Coord((int)f.X, (int)f.Y), team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			lock (w.State.Lock)
			{
				March m = w.State.Marches.Values.First();
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				Assert.Equal(MarchStatus.MARCH_STATUS_MINING, m.Info.marchStatus);
				Assert.Same(m, f.Miner);
				// resource_tile: collect_speed a minute, until the squad carries its load.
				ulong load = Math.Min(remain, m.Team.load);
				double perMinute = w.State.FieldRow(f.Type, f.Level).Num("collect_speed");
				Assert.Equal((uint)Math.Ceiling(load / (perMinute / 60)), m.Info.jobParams.duration);
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				Assert.Equal(MarchStatus.MARCH_STATUS_RETREAT, m.Info.marchStatus);
				Assert.Equal(remain - load, f.Remain);
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				Assert.Equal(wood + load, w.Lord.City.Wood);
				Assert.Equal(MarchTeamStatus.TEAM_IDLE, team.status);
			}
		}
	}

	[Fact]
	public void ReinforcementsEncampOnlyAtAnAllysCity()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			Player ally = Ally(w);
			bool created;
			Player stranger = w.State.Register("stranger:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
			w.Connect();
			Assert.Equal("Only an ally's city can be reinforced.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestReinforceMarch(CityOf(stranger), team.marchTeamId)));
			Sent(w, () => App.ProxyMgr.MarchProxy.RequestReinforceMarch(CityOf(ally), team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			lock (w.State.Lock)
			{
				March m = w.State.Marches.Values.First();
				Assert.Equal(MarchType.REINFORCE_MARCH, m.Info.marchType);
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
				Assert.Equal(MarchStatus.MARCH_STATUS_ENCAMP, m.Info.marchStatus);
				Assert.Equal(MarchTeamStatus.TEAM_REINFORCE, team.status);
				Assert.Contains(w.State.Mailbox(ally), x => x.Summary.mailType == MailType.REINFORCE);
			}
		}
	}

	[Fact]
	public void ReinforcementsAreListedInTheHallAndSentHomeByTheirHost()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			Player ally = Ally(w);
			MarchTeam team = TeamOf(w, ally);
			March m;
			lock (w.State.Lock)
			{
				m = w.State.StartMarch(ally, team, MarchType.REINFORCE_MARCH, MarchSubType.PVP_MARCH, w.Lord.City.X, w.Lord.City.Y, w.Lord, GameState.Now);
				w.State.AdvanceMarches((long)m.Info.jobParams.endAt);
			}
			w.Connect();
			// ReinforceHallMediator: the squads in the lord's city, then one sent home.
			Sent(w, () => App.ProxyMgr.MarchProxy.GetReinforceMarches(), () => App.ProxyMgr.MarchProxy.ReinforceTeams.Count == 1);
			RpReinforceTeam there = App.ProxyMgr.MarchProxy.ReinforceTeams[0];
			Assert.Equal(ally.Name, there.player.playerName);
			Assert.Null(w.Refusal(() => App.ProxyMgr.MarchTeamProxy.RecallMarchTeam(there.team.marchTeamId)));
			Assert.True(w.Until(() => { lock (w.State.Lock) return m.Info.marchStatus == MarchStatus.MARCH_STATUS_RETREAT; }), "not sent home");
			Sent(w, () => App.ProxyMgr.MarchProxy.GetReinforceMarches(), () => App.ProxyMgr.MarchProxy.ReinforceTeams.Count == 0);
		}
	}

	[Fact]
	public void RecalledMarchTurnsBackForTheTimeItHadGoneAndASquadAtHomeCantBe()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			Assert.Equal("That squad is not out.", w.Refusal(() => App.ProxyMgr.MarchTeamProxy.RecallMarchTeam(team.marchTeamId)));
			MapTileVO tile = NearestPve(CityOf(w.Lord), 1);
			Sent(w, () => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			March m;
			lock (w.State.Lock)
			{
				m = w.State.Marches.Values.First();
				// Seven seconds on its way.
				m.Info.jobParams.startAt -= 7;
			}
			Assert.Null(w.Refusal(() => App.ProxyMgr.MarchTeamProxy.RecallMarchTeam(team.marchTeamId)));
			Assert.True(w.Until(() => { lock (w.State.Lock) return m.Info.marchStatus == MarchStatus.MARCH_STATUS_RETREAT; }), "not called back");
			lock (w.State.Lock)
			{
				Assert.InRange(m.Info.jobParams.duration, 7u, 8u);
				Assert.Equal(new[] { w.Lord.City.X, w.Lord.City.Y }, new[] { m.Info.to.x, m.Info.to.y });
			}
		}
	}

	[Fact]
	public void RecallOrderBoughtAndUsedTurnsASquadOnItsWayHome()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			Assert.Equal("That squad is not on its way.", w.Refusal(() => ItemUseFunc.DoCallBackMarchTeam(team.marchTeamId, true, null, null)));
			MapTileVO tile = NearestPve(CityOf(w.Lord), 1);
			Sent(w, () => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			// ItemConsumeMediator's Buy & Recall: marchcallback at its shop price, 50 gold.
			Assert.Null(w.Refusal(() => ItemUseFunc.DoCallBackMarchTeam(team.marchTeamId, true, null, null)));
			Assert.True(w.Until(() => App.ProxyMgr.MarchProxy.Marches.Values.First().MarchInfo.marchStatus == MarchStatus.MARCH_STATUS_RETREAT), "not called back");
			Assert.Equal(500ul - 50, App.ProxyMgr.PlayerProxy.player.gold);
		}
	}

	[Fact]
	public void MapFocusedOnAMarchCentresOnItsTroopsOnTheWayTillASearchMovesIt()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			// The map scene's view if an earlier test left the game there: a second view would take MapView.Current from it
			// and leave none once destroyed (the next scene switch's SceneMap.OnWillExit would throw under its cloud).
			bool own = MapView.Current == null;
			MapView map = own ? new GameObject("MapView").AddComponent<MapView>() : MapView.Current;
			try
			{
				ResourceField f = FieldNear(w, ResourceType.RES_WOOD);
				Sent(w, () => App.ProxyMgr.MarchProxy.RequestMiningMarch(new Coord((int)f.X, (int)f.Y), team.marchTeamId), () => map.MarchLines.Count == 1);
				TestEnv.Frames(3);
				// As the console squad's Recall and Locate items do (ConsoleMenuMediator): the view on the way between.
				map.SetFocusMarch(map.MarchLines.Keys.First(), true);

				Coord city = CityOf(w.Lord);
				Assert.InRange(map.At.x, Math.Min(city.x, (int)f.X), Math.Max(city.x, (int)f.X));
				Assert.InRange(map.At.y, Math.Min(city.y, (int)f.Y), Math.Max(city.y, (int)f.Y));

				// A tile the lord searches for moves the map and lets the march go.
				App.GUIMgr.OpenDialog(GUIDialogId.MapLocate, map.At);
				MapLocateDialog dlg = Dialog<MapLocateDialog>(w);
				dlg.inpX.value = "392";
				dlg.inpY.value = "878";
				Tap(dlg, "btnConfirm");
				TestEnv.Frames(10);
				Assert.Equal(new Coord(392, 878), map.At);
			}
			finally { if (own) UnityEngine.Object.Destroy(map.gameObject); TestEnv.CloseDialogsLeftOpen(); }
		}
	}

	[Fact]
	public void CityUnderProtectionIsNotAttackedAndAnAttackComingShowsOnTheSentrysList()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			bool created;
			Player foe = w.State.Register("foe:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
			MarchTeam foes = TeamOf(w, foe);
			w.Built("sentry", 3);
			// The lord's own protection over (else the client asks first: popup.cancel_protection).
			w.Lord.City.DefenseUntil = 0;
			w.Connect();
			Assert.Equal("That city is under protection.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestAttackCityMarch(CityOf(foe), team.marchTeamId)));
			Assert.Empty(w.State.Marches);

			// The foe's squad on its way to the lord's city: told at the next map request, listed as the sentry warns
			// (MarchProxy.VisibleAttackersMarches; the chrome's attackers menu, unfolded, lists it); at building_sentry
			// warning_level 3 the detail shows when it comes.
			lock (w.State.Lock) w.State.StartMarch(foe, foes, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, w.Lord.City.X, w.Lord.City.Y, w.Lord, GameState.Now);
			Refresh(w, CityOf(w.Lord), () => App.ProxyMgr.MarchProxy.AttackerMarches.Count == 1);
			MarchVO coming = Assert.Single(App.ProxyMgr.MarchProxy.VisibleAttackersMarches()).Value;
			var menu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/AttackersMenu")).GetComponent<AttackersMenu>();
			try
			{
				menu.InitMenu(null);
				App.Game.AttachMediator<AttackersMenuMediator>(menu.gameObject);
				Assert.True(w.Until(() => menu.lblMarchCount.text == "1"), "the attack is not counted");
				EventDelegate.Execute(menu.transform.Find("btnFold").GetComponent<UIButton>().onClick);
				AttackersMarchItem row = null;
				Assert.True(w.Until(() => !menu.Folded && (row = menu.GetComponentInChildren<AttackersMarchItem>()) != null), "the list did not unfold");
				Assert.Equal(foe.Name, row.lblPlayerName.text);
			}
			finally
			{
				App.Game.RemoveMediator(menu.gameObject);
				UnityEngine.Object.Destroy(menu.gameObject);
			}
			App.GUIMgr.OpenDialog(GUIDialogId.AttackersDetail, coming.MarchInfo);
			AttackersDetailDialog detail = Dialog<AttackersDetailDialog>(w);
			int left = (int)(coming.MarchInfo.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
			Assert.Contains(detail.lblTime.text, new[] { TimeFormatter.FormatH2M2S2Trim(left), TimeFormatter.FormatH2M2S2Trim(left + 1) });
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void ScoutingPaysTheCostTheMenuShowsAndSkipsAProtectedCity()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			bool created;
			Player foe = w.State.Register("foe:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
			w.Built("sentry", 1);
			w.Connect();
			MarchProxy proxy = App.ProxyMgr.MarchProxy;
			Coord c = CityOf(foe);
			Assert.Equal("That city is under protection.", w.Refusal(() => proxy.RequestSpy((uint)c.x, (uint)c.y, foe.Id)));
			// The scout item's hint (MapCityInfoMediator).
			Refresh(w, c, () => App.ProxyMgr.MapProxy.GetTileData(c) != null && App.ProxyMgr.MapProxy.GetTileData(c).cityData != null);
			Assert.Equal(DI18n.T("spy.cannot_spy_protected_city"), proxy.AbleToSpy((uint)c.x, (uint)c.y));

			lock (w.State.Lock) foe.City.DefenseUntil = 0;
			Refresh(w, c, () => App.ProxyMgr.MapProxy.GetTileData(c).cityData.defenseUntil == 0);
			Assert.Null(proxy.AbleToSpy((uint)c.x, (uint)c.y));
			int cost = proxy.GetSpyCost((uint)c.x, (uint)c.y);
			ulong silver;
			lock (w.State.Lock) silver = w.Lord.City.Silver;
			proxy.RequestSpy((uint)c.x, (uint)c.y, foe.Id);
			Assert.True(w.Until(() => !proxy.Spying), "the spies did not come back");
			lock (w.State.Lock)
			{
				Assert.Equal(silver - (ulong)cost, w.Lord.City.Silver);
				Assert.Contains(w.State.Mailbox(w.Lord), x => x.Summary.mailType == MailType.SPY_MAIL);
				Assert.Contains(w.State.Mailbox(foe), x => x.Summary.mailType == MailType.SPYED_MAIL);
			}
		}
	}

	[Fact]
	public void MarchInfoShowsTheMarchsTargetAndTimeLeft()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			MapTileVO tile = NearestPve(CityOf(w.Lord), 1);
			Sent(w, () => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId), () => App.ProxyMgr.MarchProxy.Marches.Count == 1);
			MarchVO march = App.ProxyMgr.MarchProxy.Marches.Values.First();
			// MapMediator.OpenMarchInfo, as a tap on the march line opens it.
			App.GUIMgr.OpenDialog(GUIDialogId.MarchInfo, march, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
			MarchInfoDialog dlg = Dialog<MarchInfoDialog>(w);
			Assert.Equal(tile.coord.ToString(), dlg.coord.text);
			Assert.Equal(w.Lord.Name, dlg.playerName.text);
			int left = (int)(march.MarchInfo.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
			Assert.Contains(dlg.time.text, new[] { TimeFormatter.FormatH2M2S2Trim(left), TimeFormatter.FormatH2M2S2Trim(left + 1) });
			Assert.True(dlg.btnRecall.gameObject.activeSelf);
			// The portrait opens the lord's info (under MyCityView for his own march).
			Tap(dlg, "sprPlayerIcon");
			PlayerInfoDialog info = Dialog<PlayerInfoDialog>(w);
			Assert.True(w.Until(() => info.lblName.text == w.Lord.Name));
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void GatheringAboveTheLordsLevelOrOffAFieldIsRefused()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			// resource_tile gold: need_playerlv 10 and up.
			ResourceField gold = FieldNear(w, ResourceType.RES_GOLD);
			int need = (int)App.GDSMgr.Getresource_tile("gold", (int)gold.Level).need_playerlv;
			Assert.Equal("Gathering there needs lord level " + need + ".", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestMiningMarch(new Coord((int)gold.X, (int)gold.Y), team.marchTeamId)));
			Assert.Equal("There is no resource field at (" + (gold.X + 1) + ", " + gold.Y + ").", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestMiningMarch(new Coord((int)gold.X + 1, (int)gold.Y), team.marchTeamId)));
			Assert.Empty(w.State.Marches);
		}
	}

	[Fact]
	public void MonsterPointPastTheNextLevelIsClosedInTheDialogAndRefused()
	{
		using (var w = new EcoWorld())
		{
			App.ProxyMgr.MapProxy.Init();
			MarchTeam team = Squad(w, "infantry", 400);
			w.Connect();
			// With no point beaten, level 1 is open and level 2 is not (PVESquadInfoMediator.CanAttack).
			MapTileVO tile = NearestPve(CityOf(w.Lord), 2);
			App.GUIMgr.OpenDialog(GUIDialogId.PVESquadInfo, new object[] { "pve", App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(team.marchTeamId), tile });
			PVESquadInfoDialog dlg = Dialog<PVESquadInfoDialog>(w);
			Assert.False(dlg.btnAttack.isEnabled);
			Assert.Equal(DI18n.T("popup.pve_level_limit", new Dictionary<string, object> { { "pve_former_level", "1" } }), dlg.lblAttackExplanation.text);
			TestEnv.CloseDialogsLeftOpen();
			Assert.Equal("Beat a level 1 monster point first.", w.Refusal(() => App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(tile.coord, team.marchTeamId)));
			Assert.Empty(w.State.Marches);
		}
	}
}
