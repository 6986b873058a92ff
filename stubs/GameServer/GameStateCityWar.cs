// Game server stand-in: the city war on the world map. The capitals of citywar_tile and the buff points of
// citywar_buff_tile stand in each realm on every camp's road from its home line (where new lords line up) to its
// waypoint, a capital every 6 tiles and a buff point between them (the weakest, by score_first_kill, nearest home);
// a castle stands in the middle of the neutral land. A capital is held by an alliance: its guards (the table's squads)
// are beaten by a lord of one, whose squad then holds it; the alliance's lords station squads there (squad_count at
// most), others fight the stationed squads one by one and take it when none is left. A buff point's guards are beaten
// by anyone; the point is then gone for an hour and comes back with a buff drawn by weight. The marches go as attack
// marches (CITYWALL_TILE_ATTACK) or reinforce marches (CITYWALL_TILE_REINFORECE), as the client's march types know them.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using common;
	using proto_structs;
	using GCoord = global::Coord;

	public class CityWarCapital
	{
		public string TileId;
		public uint X, Y;
		public string AllianceId = "";  // none: the guards hold it
		public long TakenAt;
	}

	public class CityWarBuffPoint
	{
		public string BuffId;
		public uint X, Y;
		public long CreatedAt;
		public long BackAt;             // s, when beaten: it is gone till then
	}

	public partial class GameState
	{
		public const int CityWarRoadStep = 6;        // tiles between two capitals on a camp's road
		public const int BuffPointBackSeconds = 3600;

		class CityWarRealm
		{
			public readonly List<CityWarCapital> Capitals = new List<CityWarCapital>();
			public readonly List<CityWarBuffPoint> Buffs = new List<CityWarBuffPoint>();
		}

		readonly Dictionary<uint, CityWarRealm> m_CityWar = new Dictionary<uint, CityWarRealm>();

		CityWarRealm CityWarOf(uint realmId)
		{
			CityWarRealm w;
			if (m_CityWar.TryGetValue(realmId, out w)) return w;
			w = new CityWarRealm();
			var taken = new HashSet<long>();
			List<GdsRow> capitals = new List<GdsRow>(Gds["citywar_tile"].Rows);
			capitals.Sort((a, b) => a.Int("score_first_kill").CompareTo(b.Int("score_first_kill")));
			List<GdsRow> buffs = Gds["citywar_buff_tile"].Rows;
			UnityEngine.Rect mid;
			if (Map.Index.camp2Regions.TryGetValue("4_3", out mid))
				foreach (GdsRow r in capitals)
					if (r.Str("tile_id").Contains("castle")) AddCapital(w, r, FreeSpot((int)mid.center.x, (int)mid.center.y, taken));
			for (int c = 0; c < 4; c++)
			{
				int k = 0;
				foreach (GdsRow r in capitals)
				{
					if (r.Str("tile_id").Contains("castle")) continue;
					if (k < buffs.Count) AddBuff(w, buffs[k].Str("buff_tile_id"), Road(c, CityWarRoadStep * k + CityWarRoadStep / 2, taken));
					AddCapital(w, r, Road(c, CityWarRoadStep * (k + 1), taken));
					k++;
				}
			}
			m_CityWar[realmId] = w;
			return w;
		}

		static void AddCapital(CityWarRealm w, GdsRow r, GCoord? at)
		{
			if (at != null) w.Capitals.Add(new CityWarCapital { TileId = r.Str("tile_id"), X = (uint)at.Value.x, Y = (uint)at.Value.y });
		}

		static void AddBuff(CityWarRealm w, string id, GCoord? at)
		{
			if (at != null) w.Buffs.Add(new CityWarBuffPoint { BuffId = id, X = (uint)at.Value.x, Y = (uint)at.Value.y, CreatedAt = Now });
		}

		// The spot the given number of tiles from the camp's home towards its waypoint.
		GCoord? Road(int camp, int tiles, HashSet<long> taken)
		{
			GCoord way;
			if (!Map.Index.camp2WayPoint.TryGetValue((CampType)camp, out way)) return null;
			double dx = way.x - HomeX[camp], dy = way.y - HomeY[camp], len = Math.Sqrt(dx * dx + dy * dy);
			return FreeSpot((int)Math.Round(HomeX[camp] + dx * tiles / len), (int)Math.Round(HomeY[camp] + dy * tiles / len), taken);
		}

		// The nearest open land tile to (x, y) where no field (x and y multiples of 12) and no other spot is.
		GCoord? FreeSpot(int x, int y, HashSet<long> taken)
		{
			for (int r = 0; r < 6; r++)
				for (int j = y - r; j <= y + r; j++)
					for (int i = x - r; i <= x + r; i++)
					{
						if (Math.Max(Math.Abs(i - x), Math.Abs(j - y)) != r) continue;
						MapTileVO t = Map.Tile(i, j);
						if (t == null || t.type != MapTileType.Camp || (i % 12 == 0 && j % 12 == 0) || !taken.Add(MapKey((uint)i, (uint)j))) continue;
						return new GCoord(i, j);
					}
			return null;
		}

		public CityWarCapital CapitalAt(uint realmId, uint x, uint y)
		{
			return CityWarOf(realmId).Capitals.Find(c => c.X == x && c.Y == y);
		}

		// A buff point that is there (not beaten and gone).
		public CityWarBuffPoint BuffPointAt(uint realmId, uint x, uint y, long now)
		{
			CityWarBuffPoint b = CityWarOf(realmId).Buffs.Find(c => c.X == x && c.Y == y);
			if (b == null || b.BackAt == 0) return b;
			if (now < b.BackAt) return null;
			b.BackAt = 0;
			b.CreatedAt = now;
			b.BuffId = WeightedBuff();
			return b;
		}

		string WeightedBuff()
		{
			List<string[]> rows = new List<string[]>();
			foreach (GdsRow r in Gds["citywar_buff_tile"].Rows) rows.Add(new[] { r.Str("buff_tile_id"), r.Str("weight") });
			return Weighted(rows, r => int.Parse(r[1], CultureInfo.InvariantCulture))[0];
		}

		// The squads holding a capital: the marches encamped there.
		public List<March> CapitalDefenders(CityWarCapital c)
		{
			var list = new List<March>();
			foreach (March m in Marches.Values)
				if (m.Info.marchStatus == MarchStatus.MARCH_STATUS_ENCAMP && IsCityWarMarch(m) && m.Info.to.x == c.X && m.Info.to.y == c.Y) list.Add(m);
			return list;
		}

		static bool IsCityWarMarch(March m)
		{
			return m.Info.subMarchType == MarchSubType.CITYWALL_TILE_ATTACK || m.Info.subMarchType == MarchSubType.CITYWALL_TILE_REINFORECE;
		}

		// The capitals and buff points of the block, on tiles no city stands on.
		void CityWarBlock(Player viewer, RpMap rp, uint x0, uint y0, HashSet<long> cities, long now)
		{
			CityWarRealm w = CityWarOf(viewer.RealmId);
			Func<uint, uint, bool> inBlock = (x, y) => x >= x0 && x < x0 + MapBlockData.BLOCK_WIDTH && y >= y0 && y < y0 + MapBlockData.BLOCK_HEIGHT && !cities.Contains(MapKey(x, y));
			foreach (CityWarCapital c in w.Capitals)
				if (inBlock(c.X, c.Y)) rp.mapCityWarCapitals.Add(MapCapitalOf(c));
			foreach (CityWarBuffPoint b in w.Buffs)
				if (inBlock(b.X, b.Y) && BuffPointAt(viewer.RealmId, b.X, b.Y, now) != null)
					rp.mapBuffs.Add(new MapBuff { buffId = b.BuffId, x = b.X, y = b.Y, createdAt = b.CreatedAt * 1000 });
		}

		public MapCityWarCapital MapCapitalOf(CityWarCapital c)
		{
			AllianceData a = c.AllianceId == "" ? null : AllAlliances.Find(x => x.Id == c.AllianceId);
			return new MapCityWarCapital
			{
				tileId = c.TileId, x = c.X, y = c.Y, monsterPower = (uint)GuardPower(GuardBattleGroups(Gds["citywar_tile"].By("tile_id", c.TileId))),
				allianceId = c.AllianceId, allianceTag = a != null ? a.Tag : "", allianceName = a != null ? a.Name : "", allianceFlag = a != null ? a.Flag : "",
				reinforceCount = (uint)CapitalDefenders(c).Count, takenAt = c.TakenAt * 1000,
			};
		}

		// The guards of a table row (squad: general|level|monster|quantity, one position each) as battle squads.
		List<UnitGroupInfo> GuardBattleGroups(GdsRow row)
		{
			var list = new List<UnitGroupInfo>();
			if (row == null) return list;
			List<string[]> squads = row.Structs("squad");
			string[] positions = row.Str("positions").Split('|');
			for (int i = 0; i < squads.Count && i < positions.Length; i++)
			{
				string[] s = squads[i];
				list.Add(MonsterGroup(s[0], int.Parse(s[1], CultureInfo.InvariantCulture), s[2], long.Parse(s[3], CultureInfo.InvariantCulture), int.Parse(positions[i], CultureInfo.InvariantCulture)));
			}
			return list;
		}

		// The squads' power by the client's formula (CalculateSquadPower1 for archers, 2 for the rest).
		double GuardPower(List<UnitGroupInfo> groups)
		{
			double power = 0, rangeMul = Multiplier("archer_range_multiplier"), generalMul = Multiplier("squadpower_multiplier");
			foreach (UnitGroupInfo g in groups)
			{
				double atk = g.attack / 10000.0, def = g.defense / 10000.0, life = g.life / 10000.0, aspd = g.attack_speed / 10000.0, move = g.move_speed / 10000.0, range = g.range / 10000.0;
				power += g.unit_name.Contains("archer")
					? s_Formula.CalculateSquadPower1((int)g.unit_qty, g.hero_level, life, atk, def, aspd, move, range, rangeMul, generalMul)
					: s_Formula.CalculateSquadPower2((int)g.unit_qty, g.hero_level, life, atk, def, aspd, move, range, generalMul);
			}
			return power;
		}

		// H_PUT_CREATE_CITYWAR_TILE_MARCH: the guards or another alliance's squads are attacked by a lord of an alliance;
		// his own alliance's capital is reinforced while it has room.
		public March CapitalMarch(Player p, string teamId, uint x, uint y, long now)
		{
			CityWarCapital c = CapitalAt(p.RealmId, x, y);
			if (c == null) throw new RuleException("There is no capital at (" + x + ", " + y + ").");
			MarchTeam team = MarchableTeam(p, teamId);
			string mine = AllianceId(p);
			if (mine == "") throw new RuleException("A capital is held by an alliance: join one first.");
			if (c.AllianceId != mine) return StartMarch(p, team, MarchType.ATTACK_MARCH, MarchSubType.CITYWALL_TILE_ATTACK, x, y, null, now);
			int there = 0;
			foreach (March m in Marches.Values) if (IsCityWarMarch(m) && m.Info.to.x == x && m.Info.to.y == y && m.Owner != null && AllianceId(m.Owner) == mine) there++;
			if (there >= CapitalRoom(c)) throw new RuleException("That capital has all the squads it can take.");
			return StartMarch(p, team, MarchType.REINFORCE_MARCH, MarchSubType.CITYWALL_TILE_REINFORECE, x, y, null, now);
		}

		int CapitalRoom(CityWarCapital c)
		{
			GdsRow row = Gds["citywar_tile"].By("tile_id", c.TileId);
			return row != null ? row.Int("squad_count") : 0;
		}

		// H_PUT_CREATE_CITYWAR_BUFF_MARCH: an attack on the buff point's guards.
		public March BuffMarch(Player p, string teamId, uint x, uint y, long now)
		{
			if (BuffPointAt(p.RealmId, x, y, now) == null) throw new RuleException("There is no buff point at (" + x + ", " + y + ").");
			MarchTeam team = MarchableTeam(p, teamId);
			return StartMarch(p, team, MarchType.ATTACK_MARCH, MarchSubType.CITYWALL_TILE_ATTACK, x, y, null, now);
		}

		// H_GET_TILE_DETAILS_INFO: the squads holding the capital.
		public RpTileDetailsInfo TileDetails(Player p, uint x, uint y)
		{
			var rp = new RpTileDetailsInfo();
			CityWarCapital c = CapitalAt(p.RealmId, x, y);
			if (c == null) return rp;
			foreach (March m in CapitalDefenders(c))
				rp.reinforceTeams.Add(new SpyReinforceTeam { power = m.Team.power, player_info = PlayerInfo(m.Owner), team = m.Team });
			return rp;
		}

		// A city war march at its target (GameStateMap.Arrive): false for any other march.
		bool CityWarArrive(March m, long now)
		{
			if (!IsCityWarMarch(m)) return false;
			uint x = m.Info.to.x, y = m.Info.to.y;
			CityWarCapital c = CapitalAt(m.Owner.RealmId, x, y);
			CityWarBuffPoint bp = c == null ? BuffPointAt(m.Owner.RealmId, x, y, now) : null;
			string mine = AllianceId(m.Owner);
			if (c != null && mine != "" && c.AllianceId == mine)
			{
				if (CapitalDefenders(c).Count < CapitalRoom(c)) Hold(m, now);
				else Retreat(m, m.Seconds, now);
			}
			else if (c != null && mine != "" && m.Info.marchType == MarchType.ATTACK_MARCH)
			{
				List<March> defenders = CapitalDefenders(c);
				if (c.AllianceId == "") CityWarFight(m, GuardBattle(m, Gds["citywar_tile"].By("tile_id", c.TileId), now), now);
				else if (defenders.Count == 0) { Take(c, m, now); Hold(m, now); }
				else
				{
					// The first squad stationed stands first.
					March d = defenders[0];
					Battle b = NewBattle(m, BattleType.BATTLE_TYPE_CITY, now);
					SetDefender(b, d.Owner);
					AddTeam(b.defender, d.Team);
					b.location = new BattleLocation { locationType = BattleLocationType.LOCATION_CITY, cityName = CapitalName(c) };
					m.Target = d.Owner;
					CityWarFight(m, b, now);
				}
			}
			else if (bp != null && m.Info.marchType == MarchType.ATTACK_MARCH)
				CityWarFight(m, GuardBattle(m, Gds["citywar_buff_tile"].By("buff_tile_id", bp.BuffId), now), now);
			else Retreat(m, m.Seconds, now);
			return true;
		}

		static string CapitalName(CityWarCapital c)
		{
			foreach (string kind in new[] { "castle", "stronghold", "campsite" })
				if (c.TileId.Contains(kind)) return kind;
			return c.TileId;
		}

		// As GameStateMap.Fight, with no spoils: the battle played, the squad fighting till it ends.
		void CityWarFight(March m, Battle b, long now)
		{
			PlayBattle(b);
			if (b.result.winner_faction_id == 0) { b.hijackInfo = new HijackInfo(); b.hijackdAt = (ulong)now; }
			if (m.Target != null) BattleFeats(b, m.Owner, m.Target, now);
			Engage(m, b, now);
		}

		// The guards of the point (monsters: a raid as the battle engine knows it), no spoils.
		Battle GuardBattle(March m, GdsRow row, long now)
		{
			Battle b = NewBattle(m, BattleType.BATTLE_TYPE_PRIVATE_RAID, now);
			b.location = new BattleLocation();
			b.defender.groups.AddRange(GuardBattleGroups(row));
			b.defender.power = (uint)GuardPower(b.defender.groups);
			return b;
		}

		void Take(CityWarCapital c, March m, long now)
		{
			c.AllianceId = AllianceId(m.Owner);
			c.TakenAt = now;
		}

		// The squad stays at the capital.
		void Hold(March m, long now)
		{
			SetPhase(m, MarchStatus.MARCH_STATUS_ENCAMP, 0, 0, now);
			m.Team.status = MarchTeamStatus.TEAM_REINFORCE;
		}

		// A city war battle over (GameStateMap.EndBattle): false for any other. The squads as the battle left them, the
		// report; a capital won is held (once its last squad is beaten), a buff point won is gone; else home.
		bool EndCityWarBattle(March m, long now)
		{
			if (!IsCityWarMarch(m)) return false;
			Battle b = m.Battle;
			b.status = BattleStatus.BATTLE_STATUS_CLOSED;
			bool won = b.result.winner_faction_id == 0;
			m.Owner.Losses += (uint)Casualties(m.Team, b.result.attacker_remains);
			if (won) m.Owner.AttackWins++; else m.Owner.AttackLosses++;
			m.Info.marchLineModel = won ? MarchLineModel.MARCH_LINE_ATTACK_WIN : MarchLineModel.MARCH_LINE_ATTACK_LOSS;
			uint x = m.Info.to.x, y = m.Info.to.y;
			CityWarCapital c = CapitalAt(m.Owner.RealmId, x, y);
			CityWarBuffPoint bp = c == null ? BuffPointAt(m.Owner.RealmId, x, y, now) : null;
			Player d = m.Target;
			string where = (c != null ? CapitalName(c) : bp != null ? bp.BuffId : "") + " (" + x + ", " + y + ")";
			var content = new BattleReportContent { attacker_x = m.Owner.City.X, attacker_y = m.Owner.City.Y, defender_x = x, defender_y = y };
			content.battleList.Add(b);
			FileReport(m.Owner, d, d != null ? MailType.PVP_BATTLE_REPORT : MailType.PVE_BATTLE_REPORT, (won ? "Victory at " : "Defeat at ") + where,
				won ? MailVo.SummaryType.Battle_Won : MailVo.SummaryType.Battle_Lose, new ReportContent { battleReportContent = content });
			if (d == null) foreach (UnitGroupInfo g in b.defender.groups) m.Owner.Kills += (uint)(g.unit_qty - Remains(b.result.defender_remains, g.pos));
			if (d != null)
			{
				March dm = null;
				if (c != null) dm = CapitalDefenders(c).Find(x1 => x1.Team.marchTeamId == b.defender.march_team_id);
				if (dm != null) m.Owner.Kills += (uint)Casualties(dm.Team, b.result.defender_remains);
				FileReport(d, m.Owner, MailType.PVP_BATTLE_REPORT, (won ? "Defeat at " : "Victory at ") + where,
					won ? MailVo.SummaryType.Battle_Lose : MailVo.SummaryType.Battle_Won, new ReportContent { battleReportContent = content });
				AllianceBattle(m.Owner, d, m.Info.marchType, won, b.location, m.BattleEndsAt);
				if (won && dm != null) { Retreat(dm, dm.Seconds, now); Touch(dm); }
				MapDirty.Add(d);
				m.Target = null;
			}
			if (won && c != null && AllianceId(m.Owner) != "" && CapitalDefenders(c).Count == 0)
			{
				Take(c, m, now);
				Hold(m, now);
				return true;
			}
			if (won && bp != null) bp.BackAt = now + BuffPointBackSeconds;
			Retreat(m, m.Seconds, now);
			return true;
		}
	}

	public partial class Handlers
	{
		void RegisterCityWar()
		{
			On(RequestId.H_PUT_CREATE_CITYWAR_TILE_MARCH, CityWarTileMarch);
			On(RequestId.H_PUT_CREATE_CITYWAR_BUFF_MARCH, CityWarBuffMarch);
			On(RequestId.H_GET_TILE_DETAILS_INFO, TileDetailsInfo);
		}

		string CityWarTileMarch(Reply r, object o)
		{
			var rq = (RqCityWarMarch)o;
			March m = m_St.CapitalMarch(r.Player, rq.marchTeamId, rq.toX, rq.toY, GameState.Now);
			MapOnline(r);
			return Changed(r, m.Info.id + " " + m.Info.marchType + " to the capital at (" + rq.toX + ", " + rq.toY + "), " + m.Seconds + " s");
		}

		string CityWarBuffMarch(Reply r, object o)
		{
			var rq = (RqCityWarMarch)o;
			March m = m_St.BuffMarch(r.Player, rq.marchTeamId, rq.toX, rq.toY, GameState.Now);
			MapOnline(r);
			return Changed(r, m.Info.id + " to the buff point at (" + rq.toX + ", " + rq.toY + "), " + m.Seconds + " s");
		}

		string TileDetailsInfo(Reply r, object o)
		{
			var rq = (RqTile)o;
			RpTileDetailsInfo rp = m_St.TileDetails(r.Player, rq.x, rq.y);
			r.Push(ResponseId.TILE_DETAILS_INFO, rp);
			r.Done();
			return rp.reinforceTeams.Count + " squads at (" + rq.x + ", " + rq.y + ")";
		}
	}
}
