// Game server stand-in: the world map and what moves on it. The map is the client's own (data/Resources: the tile words
// "mapuint16" and the camp index "mapindex", read as MapProxy reads them) and routes are found as MapAStarOp finds them,
// with the client's MapAsterAlgorithm. On the map the server keeps the lords' cities, the resource fields (one on every
// field tile of open land, see FieldAt), the marches with their timing (MarchTeamProxy.GetMarchTime), the battles (played
// by the client's V2 battle engine on the squads' stats from the client's own formula), the raid records of the monster
// points and each lord's bookmarks.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using Newtonsoft.Json;
	using proto_structs;
	using GCoord = global::Coord;

	public class WorldMap
	{
		public const int Size = MapConst.MAP_WIDTH;
		readonly ushort[] m_Words = new ushort[Size * Size];
		// The tiles a march may cross; MapAsterAlgorithm takes null (a Block) as closed.
		readonly MapTileVO[,] m_Open = new MapTileVO[Size, Size];
		readonly MapAsterAlgorithm m_Search;
		public readonly MapIndex Index;

		public WorldMap(byte[] words, string indexJson)
		{
			if (words.Length < m_Words.Length * 2) throw new InvalidDataException(MapProxy.MAP_ASSET + " is short");
			for (int i = 0; i < m_Words.Length; ++i)
			{
				ushort w = (ushort)(words[2 * i] | (words[2 * i + 1] << 8));
				m_Words[i] = w;
				if ((w & 7) != (int)MapTileType.Block) m_Open[i / Size, i % Size] = new MapTileVO().Set(new GCoord(i % Size, i / Size), w);
			}
			Index = JsonConvert.DeserializeObject<MapIndex>(indexJson) ?? new MapIndex();
			m_Search = new MapAsterAlgorithm(m_Open);
		}

		// data/Resources/mapuint16.* and mapindex.*, as Resources.Load finds them.
		public static WorldMap Load(string dataDir)
		{
			string res = Path.Combine(dataDir, "Resources");
			return new WorldMap(File.ReadAllBytes(Asset(res, MapProxy.MAP_ASSET)), File.ReadAllText(Asset(res, MapProxy.INDEX_ASSET)));
		}

		static string Asset(string dir, string name)
		{
			foreach (string f in Directory.GetFiles(dir, name + ".*")) return f;
			throw new FileNotFoundException("no " + name + " in " + dir);
		}

		// Null outside the map (MapProxy.GetTile).
		public MapTileVO Tile(int x, int y)
		{
			if (!MapProxy.IsInMap(x, y)) return null;
			return m_Open[y, x] ?? new MapTileVO().Set(new GCoord(x, y), m_Words[y * Size + x]);
		}

		// MapAStarOp.CalcPath: the transit points by camp, close ones merged, then the route of each leg, joined as the
		// client joins them (each joint twice). Null when a leg has no route.
		public List<GCoord> Route(GCoord src, GCoord dst)
		{
			if (src == dst) return new List<GCoord> { src };
			bool rev = src > dst;
			if (rev) { GCoord t = src; src = dst; dst = t; }
			List<GCoord> points = Transits(Tile(src.x, src.y), Tile(dst.x, dst.y));
			while (points.Count > 2)
			{
				int i = 0;
				while (i + 1 < points.Count && !points[i].Near(points[i + 1])) i++;
				if (i + 1 >= points.Count) break;
				points.RemoveAt(i + 1 == points.Count - 1 ? i : i + 1);
			}
			var path = new List<GCoord>();
			for (int i = 0; i + 1 < points.Count; ++i)
			{
				List<GCoord> leg = m_Search.CalcPathImp(points[i], points[i + 1]);
				if (leg == null) return null;
				path.AddRange(leg);
			}
			if (rev) path.Reverse();
			return path;
		}

		// MapAStarOp.CalcWayPtPath: a neutral end, the same camp or opposite camps go by the camps' waypoints; two
		// neighbouring camps by the stronghold between them (or the waypoints, if shorter, when an end is a stronghold).
		List<GCoord> Transits(MapTileVO s, MapTileVO d)
		{
			int neutral = (int)CampType.CAMP_TYPE_NEUTRAL;
			if (s.camp == neutral || d.camp == neutral || s.camp == d.camp || s.camp == (int)MapTileVO.GetOppositeCamp((CampType)d.camp))
				return ByWaypoints(s, d);
			var viaFort = new List<GCoord> { s.coord };
			GCoord middle;
			if (Index.camp2LeftStronghold.TryGetValue(LeftCamp((CampType)s.camp, (CampType)d.camp), out middle) && (middle.x != 0 || middle.y != 0))
				viaFort.Add(middle);
			viaFort.Add(d.coord);
			if (s.level != (int)CityLevel.STRONG_HOLE && d.level != (int)CityLevel.STRONG_HOLE) return viaFort;
			List<GCoord> other = ByWaypoints(s, d);
			return Length(viaFort) < Length(other) ? viaFort : other;
		}

		List<GCoord> ByWaypoints(MapTileVO s, MapTileVO d)
		{
			var list = new List<GCoord> { s.coord };
			if (s.camp != d.camp)
			{
				if (s.camp != (int)CampType.CAMP_TYPE_NEUTRAL) list.Add(Index.camp2WayPoint[(CampType)s.camp]);
				if (d.camp != (int)CampType.CAMP_TYPE_NEUTRAL) list.Add(Index.camp2WayPoint[(CampType)d.camp]);
			}
			list.Add(d.coord);
			return list;
		}

		// MapProxy.GetStrongholdPts' pairs: N-E by the left fortress of E, E-S of S, W-N of N, S-W of W.
		static CampType LeftCamp(CampType a, CampType b)
		{
			if (Pair(a, b, CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_E)) return CampType.CAMP_TYPE_E;
			if (Pair(a, b, CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_S)) return CampType.CAMP_TYPE_S;
			if (Pair(a, b, CampType.CAMP_TYPE_W, CampType.CAMP_TYPE_N)) return CampType.CAMP_TYPE_N;
			return CampType.CAMP_TYPE_W;
		}

		static bool Pair(CampType a, CampType b, CampType x, CampType y) { return (a == x && b == y) || (a == y && b == x); }

		static float Length(List<GCoord> path)
		{
			float len = 0f;
			for (int i = 0; i + 1 < path.Count; ++i)
			{
				float dx = path[i].x - path[i + 1].x, dy = path[i].y - path[i + 1].y;
				len += (float)Math.Sqrt(dx * dx + dy * dy);
			}
			return len;
		}

		// MarchTeamProxy.GetMarchTime: 3600 s an hour over the team's speed (its slowest squad, times 8) a tile, plus 2.
		public static uint MarchSeconds(long distance, int squadSpeed)
		{
			int speed = squadSpeed * 8;
			return (uint)Math.Ceiling(3600.0f * (float)distance / (float)speed + 2.0f);
		}
	}

	// A resource field of the map: what is left of it and who gathers it.
	public class ResourceField
	{
		public string Id;
		public uint X, Y;
		public ResourceType Type;
		public uint Level;
		public ulong Remain;
		public March Miner;
		public long RespawnAt;   // s, when emptied
	}

	public class March
	{
		public MarchInfo Info;          // as the clients are told
		public Player Owner;
		public MarchTeam Team;
		public Player Target;           // the lord whose city or field is the target
		public uint Seconds;            // one way
		public ulong Food, Wood, Silver, Gold;  // carried home: loot or what was gathered
		public Job Job;                 // the timed phase in the owner's job list
		public Battle Battle;           // the battle being fought
		public long BattleEndsAt;
		public ResourceField Field;     // the field gathered
		public double GatherPerSecond;
		public ulong GatherTarget;
	}

	public partial class Player
	{
		public readonly List<Bookmark> Bookmarks = new List<Bookmark>();
		public readonly Dictionary<long, RaidRecord> Raids = new Dictionary<long, RaidRecord>();  // by MapKey
	}

	public partial class GameState
	{
		public const int MaxBookmarks = 100;
		public const int SquadMinions = 64;        // BattleView's squadUnitNumber at the highest quality
		public const int BattleExtraTurns = 220;   // approach and cheer ticks around the fight (BattleProxy)
		public const double HijackShare = 0.5;     // of each resource of a beaten city, up to the team's load
		// JobVO.JobType of the marches' jobs.
		public const JobKind MarchJob = (JobKind)7, RetreatJob = (JobKind)3, MiningJob = (JobKind)8, TransportJob = (JobKind)11;
		public const BattleStatus BattleRunning = (BattleStatus)2;

		WorldMap m_Map;
		public readonly Dictionary<string, March> Marches = new Dictionary<string, March>();
		public readonly Dictionary<string, Battle> Battles = new Dictionary<string, Battle>();
		readonly Dictionary<long, ResourceField> m_Fields = new Dictionary<long, ResourceField>();
		// The lords whose marches, battles or city changed since they were last told.
		public readonly HashSet<Player> MapDirty = new HashSet<Player>();
		readonly Random m_Dice = new Random();

		public WorldMap Map
		{
			get
			{
				if (m_Map == null) m_Map = WorldMap.Load(Path.GetDirectoryName(GdsFolder()));
				return m_Map;
			}
		}

		// Gds keeps the folder of its tables to itself; the map files are beside it.
		string GdsFolder()
		{
			return (string)typeof(Gds).GetField("m_Dir", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gds);
		}

		public static long MapKey(uint x, uint y) { return ((long)x << 32) | y; }

		#region tiles

		// A tile a march or bookmark can go to: in the map and not a Block.
		public MapTileVO OpenTile(uint x, uint y)
		{
			MapTileVO t = Map.Tile((int)x, (int)y);
			if (t == null) throw new RuleException("(" + x + ", " + y + ") is out of the map.");
			if (t.type == MapTileType.Block) throw new RuleException("(" + x + ", " + y + ") can't be reached.");
			return t;
		}

		public Player CityAt(uint realmId, uint x, uint y)
		{
			foreach (Player p in AllPlayers())
				if (p.RealmId == realmId && p.City.X == x && p.City.Y == y) return p;
			return null;
		}

		// A field lies on every open Camp tile whose x and y are multiples of 12 (and no city): food, wood, silver or
		// now and then gold, of the level of its land (outer, middle, inner area: 1, 2, 3). An emptied one comes back
		// full after its refresh_time.
		public ResourceField FieldAt(uint x, uint y, long now)
		{
			if (x % 12 != 0 || y % 12 != 0) return null;
			MapTileVO t = Map.Tile((int)x, (int)y);
			if (t == null || t.type != MapTileType.Camp) return null;
			ResourceField f;
			long key = MapKey(x, y);
			if (m_Fields.TryGetValue(key, out f))
			{
				if (f.Remain > 0 || f.Miner != null) return f;
				if (now < f.RespawnAt) return null;
			}
			int kind = (int)((x / 12 * 5 + y / 12 * 3) % 7);
			var type = kind < 2 ? ResourceType.RES_FOOD : kind < 4 ? ResourceType.RES_WOOD : kind < 6 ? ResourceType.RES_SILVER : ResourceType.RES_GOLD;
			uint level = (uint)Math.Min(3, t.level + 1);
			GdsRow row = FieldRow(type, level);
			if (row == null) return null;
			f = new ResourceField { Id = NewId("r"), X = x, Y = y, Type = type, Level = level, Remain = (ulong)row.Int("total_quantity") };
			m_Fields[key] = f;
			return f;
		}

		public GdsRow FieldRow(ResourceType type, uint level)
		{
			return Gds["resource_tile"].By("resource_tile_name", MapProxy.getMapResourceKey(type), "resource_field_level", level.ToString(CultureInfo.InvariantCulture));
		}

		// The block's cities, fields and the lord's raid records, as RemoteMapDataSource asks for them.
		public RpMap MapBlock(Player viewer, uint blockId, long now)
		{
			var rp = new RpMap { blockId = blockId, lastUpdatedAt = now * 1000 };
			GCoord b = MapBlockData.BlockId2SubMapCoord(blockId);
			uint x0 = (uint)(b.x * MapBlockData.BLOCK_WIDTH), y0 = (uint)(b.y * MapBlockData.BLOCK_HEIGHT);
			var cities = new HashSet<long>();
			foreach (Player p in AllPlayers())
			{
				if (p.RealmId != viewer.RealmId || p.City.X < x0 || p.City.X >= x0 + MapBlockData.BLOCK_WIDTH || p.City.Y < y0 || p.City.Y >= y0 + MapBlockData.BLOCK_HEIGHT) continue;
				rp.mapCities.Add(MapCityOf(p));
				cities.Add(MapKey(p.City.X, p.City.Y));
			}
			for (uint y = y0; y < y0 + MapBlockData.BLOCK_HEIGHT; y++)
				for (uint x = x0; x < x0 + MapBlockData.BLOCK_WIDTH; x++)
				{
					if (cities.Contains(MapKey(x, y))) continue;
					ResourceField f = FieldAt(x, y, now);
					if (f != null) rp.mapResources.Add(MapResourceOf(f));
				}
			CityWarBlock(viewer, rp, x0, y0, cities, now);
			foreach (RaidRecord rec in viewer.Raids.Values)
				if (MapBlockData.TileCoord2BlockId((int)rec.x, (int)rec.y) == blockId) rp.recList.Add(rec);
			return rp;
		}

		public MapCity MapCityOf(Player p)
		{
			RpPlayerInfo info = PlayerInfo(p);
			var c = new MapCity
			{
				id = p.City.Id, playerId = p.Id, x = p.City.X, y = p.City.Y,
				cityName = p.Name, playerName = p.Name, playerPower = Power(p), playerLevel = p.Level,
				playerDesc = p.Desc, playerIcon = p.Icon, cityLevel = MaxLevel(p, "fortress"),
				defenseUntil = p.City.DefenseUntil, camp = p.Camp,
				allianceId = info.allianceId ?? "", allianceTag = info.allianceTag ?? "", allianceName = info.allianceName ?? "", allianceFlag = info.allianceFlag ?? "",
			};
			c.satelliteCities.AddRange(Messages.City(p.City).satelliteCities);
			return c;
		}

		public MapResource MapResourceOf(ResourceField f)
		{
			var r = new MapResource { id = f.Id, x = f.X, y = f.Y, resourceType = f.Type, resourceLevel = f.Level, resourceRemain = (uint)f.Remain, taken = f.Miner != null };
			March m = f.Miner;
			if (m != null)
			{
				RpPlayerInfo info = PlayerInfo(m.Owner);
				r.owner = new ResourceTileOwner
				{
					playerId = m.Owner.Id, playerName = m.Owner.Name, playerIcon = m.Owner.Icon, playerLevel = m.Owner.Level,
					takenAt = m.Info.jobParams.startAt, expiredAt = m.Info.jobParams.endAt, marchTeamId = m.Team.marchTeamId,
					marchTeamPower = m.Team.power, marchTeamLoad = (uint)m.GatherTarget, gatherSpeedEffect = 0, startTaken = 0,
					allianceId = info.allianceId ?? "", allianceTag = info.allianceTag ?? "", allianceName = info.allianceName ?? "",
					allianceFlag = info.allianceFlag ?? "", playerCamp = m.Owner.Camp, cityLevel = MaxLevel(m.Owner, "fortress"),
				};
			}
			return r;
		}

		#endregion

		#region bookmarks

		public Bookmark FindBookmark(Player p, uint x, uint y)
		{
			return p.Bookmarks.Find(b => b.x == x && b.y == y);
		}

		public Bookmark AddBookmark(Player p, uint x, uint y, BookmarkCategory category, string desc)
		{
			OpenTile(x, y);
			if (FindBookmark(p, x, y) != null) throw new RuleException("There is a bookmark there already.");
			if (p.Bookmarks.Count >= MaxBookmarks) throw new RuleException("No more than " + MaxBookmarks + " bookmarks.");
			// The title names what stands on the tile: the lord whose city it is (none on open land).
			Player lord = CityAt(p.RealmId, x, y);
			var b = new Bookmark { id = NewId("bm"), x = x, y = y, category = category, desc = desc ?? "", title = lord == null ? "" : lord.Name };
			p.Bookmarks.Add(b);
			return b;
		}

		public Bookmark EditBookmark(Player p, uint x, uint y, BookmarkCategory category, string desc)
		{
			Bookmark b = FindBookmark(p, x, y);
			if (b == null) throw new RuleException("No bookmark there.");
			b.category = category;
			b.desc = desc ?? "";
			return b;
		}

		public Bookmark RemoveBookmark(Player p, uint x, uint y)
		{
			Bookmark b = FindBookmark(p, x, y);
			if (b == null) throw new RuleException("No bookmark there.");
			p.Bookmarks.Remove(b);
			return b;
		}

		#endregion

		#region energy

		// PlayerProxy.GetCurrentEnergy: a point every 6 minutes since the last spawn, up to the limit; more than the limit
		// (bought) is kept.
		public uint CurrentEnergy(Player p, long now)
		{
			long points = Math.Max(0, now - p.LastEnergySpawnAt) / 360;
			return Math.Max(p.Energy, (uint)Math.Min(EnergyLimit(p), p.Energy + points));
		}

		public void SpendEnergy(Player p, uint cost, long now)
		{
			uint have = CurrentEnergy(p, now);
			if (have < cost) throw new RuleException("Not enough stamina: " + cost + " needed, " + have + " left.");
			p.Energy = SettleEnergy(p, now) - cost;
		}

		// The stamina there is now, its spawn clock brought up to now; the caller sets Energy from it.
		uint SettleEnergy(Player p, long now)
		{
			uint have = CurrentEnergy(p, now);
			long points = Math.Max(0, now - p.LastEnergySpawnAt) / 360;
			p.LastEnergySpawnAt = have >= EnergyLimit(p) ? now : p.LastEnergySpawnAt + points * 360;
			return have;
		}

		public uint PveEnergyCost { get { return (uint)ParamInt("pve_stamina_need"); } }

		public uint EnergyBuyTimesToday(Player p)
		{
			if (p.EnergyBuyDay != Today) { p.EnergyBuyDay = Today; p.EnergyBuyTimes = 0; }
			return p.EnergyBuyTimes;
		}

		// EnergyMediator: the VIP level allows buy_stamina_times purchases a day, the day's n-th priced by the n-th row of
		// buy_stamina_times; 50 stamina each, above the limit too.
		public ulong BuyEnergy(Player p, uint count, long now)
		{
			if (count == 0) throw new RuleException("Buy at least once.");
			uint times = EnergyBuyTimesToday(p);
			GdsRow vip = Vip(p);
			int limit = vip != null ? vip.Int("buy_stamina_times") : 0;
			if (times + count > limit) throw new RuleException("No more than " + limit + " stamina purchases a day; a higher VIP level allows more.");
			ulong gold = 0;
			for (uint n = times + 1; n <= times + count; n++)
			{
				GdsRow price = Gds["buy_stamina_times"].By("stamina_times", n);
				if (price == null) throw new RuleException("No more stamina purchases today.");
				gold += (ulong)price.Int("need_gold");
			}
			PayGold(p, gold);
			p.Energy = SettleEnergy(p, now) + 50 * count;
			p.EnergyBuyTimes = times + count;
			return gold;
		}

		#endregion

		#region marches

		public List<March> MarchesOf(Player p)
		{
			var list = new List<March>();
			foreach (March m in Marches.Values) if (m.Owner == p) list.Add(m);
			return list;
		}

		// The hostile marches on their way to the lord's city (MarchProxy's attacker list).
		public List<March> MarchesAgainst(Player p)
		{
			var list = new List<March>();
			foreach (March m in Marches.Values)
				if (m.Target == p && m.Info.marchStatus == MarchStatus.MARCH_STATUS_MARCHING && m.Info.marchType == MarchType.ATTACK_MARCH) list.Add(m);
			return list;
		}

		// MarchTeamProxy.CanMarch: the team must be at home and hold troops.
		public MarchTeam MarchableTeam(Player p, string teamId)
		{
			MarchTeam t = Team(p, teamId);
			if (t.status != MarchTeamStatus.TEAM_IDLE) throw new RuleException("That squad is not at home.");
			ulong troops = 0;
			foreach (General g in t.generalList) troops += g.unitQty;
			if (troops == 0) throw new RuleException("That squad has no troops.");
			return t;
		}

		public uint MarchDistance(GCoord from, GCoord to)
		{
			List<GCoord> path = Map.Route(from, to);
			if (path == null) throw new RuleException("There is no way to " + to + ".");
			return (uint)path.Count;
		}

		// speedUp: a march speed buff of its type (a fraction), as GetSquadSpeed adds it.
		public March StartMarch(Player p, MarchTeam team, MarchType type, MarchSubType sub, uint toX, uint toY, Player target, long now, double speedUp = 0)
		{
			var from = new GCoord((int)p.City.X, (int)p.City.Y);
			var to = new GCoord((int)toX, (int)toY);
			if (team.speed == 0) throw new RuleException("That squad can't move.");
			uint seconds = WorldMap.MarchSeconds(MarchDistance(from, to), (int)Math.Ceiling(team.speed * (1.0 + speedUp)));
			var m = new March
			{
				Owner = p, Team = team, Target = target, Seconds = seconds,
				Info = new MarchInfo
				{
					id = NewId("m"), marchType = type, subMarchType = sub, marchTeamId = team.marchTeamId,
					from = new proto_structs.Coord { x = p.City.X, y = p.City.Y }, to = new proto_structs.Coord { x = toX, y = toY },
					playerInfo = new MarchPlayerInfo { rpPlayerInfo = PlayerInfo(p), marchTeamId = team.marchTeamId },
					pvpTargetType = target == null ? PvpTargetType.PVP_TARGET_TYPE_NONE : type == MarchType.REINFORCE_MARCH ? PvpTargetType.PVP_TARGET_TYPE_REINFORCE : PvpTargetType.PVP_TARGET_TYPE_CITY,
				},
			};
			if (target != null) m.Info.pvpTargetInfo = new MarchPlayerInfo { rpPlayerInfo = PlayerInfo(target) };
			m.Info.marchLineModel = type == MarchType.MINING_MARCH ? MarchLineModel.MARCH_LINE_GATHER_MARCHING
				: type == MarchType.REINFORCE_MARCH ? MarchLineModel.MARCH_LINE_REINFORCE : MarchLineModel.MARCH_LINE_ATTACK_MARCHING;
			Marches[m.Info.id] = m;
			SetPhase(m, MarchStatus.MARCH_STATUS_MARCHING, MarchJob, seconds, now);
			team.status = MarchTeamStatus.TEAM_MARCHING;
			Touch(m);
			return m;
		}

		// The march's status, with the job of a timed phase (none when seconds is 0) in place of the last one.
		void SetPhase(March m, MarchStatus status, JobKind kind, uint seconds, long now)
		{
			if (m.Job != null) m.Owner.Jobs.Remove(m.Job.Id);
			m.Job = null;
			m.Info.marchStatus = status;
			m.Info.jobParams = null;
			if (seconds == 0) return;
			m.Info.jobParams = new JobParams { startAt = (ulong)now, endAt = (ulong)now + seconds, duration = seconds };
			// JobVO.MarchId: a march's job names it in its args.
			m.Job = new Job { Id = NewId("j"), Kind = kind, Args = m.Info.id, RunAt = (ulong)now + seconds, Duration = seconds };
			m.Owner.Jobs[m.Job.Id] = m.Job;
		}

		// A timed phase is over when its time is up or its job was finished early (a speed-up).
		bool Due(March m, long now)
		{
			return m.Job == null || !m.Owner.Jobs.ContainsKey(m.Job.Id) || now >= (long)m.Job.RunAt;
		}

		void Touch(March m)
		{
			MapDirty.Add(m.Owner);
			if (m.Target != null) MapDirty.Add(m.Target);
		}

		// Moves every march whose phase is over on to its next one; the marches that changed.
		public List<March> AdvanceMarches(long now)
		{
			var changed = new List<March>();
			foreach (March m in new List<March>(Marches.Values))
			{
				MarchStatus before = m.Info.marchStatus;
				switch (before)
				{
					case MarchStatus.MARCH_STATUS_MARCHING: if (Due(m, now)) Arrive(m, now); break;
					case MarchStatus.MARCH_STATUS_BATTLE: if (now >= m.BattleEndsAt) EndBattle(m, now); break;
					case MarchStatus.MARCH_STATUS_MINING: if (Due(m, now)) EndMining(m, now); break;
					case MarchStatus.MARCH_STATUS_RETREAT: if (Due(m, now)) Home(m, now); break;
					case MarchStatus.MARCH_STATUS_ENCAMP: if (m.Info.marchType == MarchType.FRONTIER_FORTRESS_MARCH && !RoundRunning(now)) Retreat(m, m.Seconds, now); break;
				}
				if (m.Info.marchStatus != before || !Marches.ContainsKey(m.Info.id))
				{
					changed.Add(m);
					Touch(m);
				}
			}
			return changed;
		}

		void Arrive(March m, long now)
		{
			if (CityWarArrive(m, now)) return;
			uint x = m.Info.to.x, y = m.Info.to.y;
			switch (m.Info.marchType)
			{
				case MarchType.ATTACK_MARCH:
					if (m.Info.subMarchType == MarchSubType.PVE_MARCH)
					{
						MapTileVO t = Map.Tile((int)x, (int)y);
						Fight(m, PveBattle(m, t, now), now);
					}
					else
					{
						Player target = CityAt(m.Owner.RealmId, x, y);
						if (target == null) { Retreat(m, m.Seconds, now); break; }
						m.Target = target;
						Fight(m, CityBattle(m, target, now), now);
					}
					break;
				case MarchType.MINING_MARCH:
				{
					ResourceField f = FieldAt(x, y, now);
					if (f == null) Retreat(m, m.Seconds, now);
					else if (f.Miner == null) StartMining(m, f, now);
					else if (f.Miner.Owner == m.Owner) Retreat(m, m.Seconds, now);
					else { m.Target = f.Miner.Owner; m.Field = f; Fight(m, FieldBattle(m, f, now), now); }
					break;
				}
				case MarchType.TRANSPORT_MARCH:
				{
					Player target = CityAt(m.Owner.RealmId, x, y);
					if (target != null) Deliver(m, target);
					Retreat(m, m.Seconds, now);
					break;
				}
				case MarchType.REINFORCE_MARCH:
				{
					Player target = CityAt(m.Owner.RealmId, x, y);
					if (target == null || !Allies(m.Owner, target)) { Retreat(m, m.Seconds, now); break; }
					SetPhase(m, MarchStatus.MARCH_STATUS_ENCAMP, 0, 0, now);
					m.Team.status = MarchTeamStatus.TEAM_REINFORCE;
					var rc = new ReinforceReportContent { marchTeam = m.Team, fromPlayer = PlayerInfo(m.Owner), toPlayer = PlayerInfo(target), fromX = m.Owner.City.X, fromY = m.Owner.City.Y, toX = x, toY = y };
					FileReport(m.Owner, target, MailType.REINFORCE, "Reinforcement arrived at " + target.Name, MailVo.SummaryType.ReinforceWon, new ReportContent { reinforceContent = rc });
					FileReport(target, m.Owner, MailType.REINFORCE, m.Owner.Name + " reinforces your city", MailVo.SummaryType.ReinforceWon, new ReportContent { reinforceContent = rc });
					break;
				}
				case MarchType.FRONTIER_FORTRESS_MARCH:
					// Stationed while the round runs; the round's end sends it home (AdvanceMarches).
					if (!RoundRunning(now)) { Retreat(m, m.Seconds, now); break; }
					SetPhase(m, MarchStatus.MARCH_STATUS_ENCAMP, 0, 0, now);
					m.Team.status = MarchTeamStatus.TEAM_REINFORCE;
					break;
				default:
					Retreat(m, m.Seconds, now);
					break;
			}
		}

		public bool Allies(Player a, Player b)
		{
			string x = AllianceId(a), y = AllianceId(b);
			return a != b && !string.IsNullOrEmpty(x) && x == y;
		}

		// Home again over the given time; the line runs back from the target.
		void Retreat(March m, uint seconds, long now)
		{
			proto_structs.Coord to = m.Info.to;
			if (to.x != m.Owner.City.X || to.y != m.Owner.City.Y)
			{
				m.Info.from = to;
				m.Info.to = new proto_structs.Coord { x = m.Owner.City.X, y = m.Owner.City.Y };
			}
			SetPhase(m, MarchStatus.MARCH_STATUS_RETREAT, RetreatJob, Math.Max(1u, seconds), now);
			if (m.Info.marchType == MarchType.REINFORCE_MARCH) m.Info.marchLineModel = MarchLineModel.MARCH_LINE_REINFORCE_RETREAT;
			m.Team.status = MarchTeamStatus.TEAM_RETREAT;
		}

		void Home(March m, long now)
		{
			City c = m.Owner.City;
			c.Food += m.Food; c.Wood += m.Wood; c.Silver += m.Silver;
			m.Owner.Gold += m.Gold;
			if (m.Job != null) m.Owner.Jobs.Remove(m.Job.Id);
			m.Info.marchStatus = MarchStatus.MARCH_STATUS_DONE;
			m.Info.jobParams = null;
			m.Team.status = MarchTeamStatus.TEAM_IDLE;
			UpdateTeam(m.Team);
			Marches.Remove(m.Info.id);
		}

		// MarchProxy.RequestRecall: a march on its way turns back (as long as it has gone), one gathering or
		// reinforcing comes home with what it has. The lord a squad reinforces may send it home (ReinforceHallMediator).
		public March Recall(Player p, string teamId, long now)
		{
			March m = null;
			foreach (March x in Marches.Values)
				if (x.Team.marchTeamId == teamId && (x.Owner == p || (x.Target == p && x.Info.marchStatus == MarchStatus.MARCH_STATUS_ENCAMP))) m = x;
			if (m == null) throw new RuleException("That squad is not out.");
			switch (m.Info.marchStatus)
			{
				case MarchStatus.MARCH_STATUS_MARCHING:
					Retreat(m, (uint)Math.Max(1, now - (long)m.Info.jobParams.startAt), now);
					break;
				case MarchStatus.MARCH_STATUS_MINING:
					TakeGathered(m, now);
					Retreat(m, m.Seconds, now);
					break;
				case MarchStatus.MARCH_STATUS_ENCAMP:
					Retreat(m, m.Seconds, now);
					break;
				default:
					throw new RuleException("The squad can't be called back now.");
			}
			Touch(m);
			return m;
		}

		#endregion

		#region transport

		// AllianceTransportMediator: to an ally's city, with a market: no more than its level's
		// max_resource_transportation a trip, squad_count trips out at once, from what the city holds. The caravan goes at
		// the transport speed (MarchTeamProxy: 50); its job is named by the march (JobVO.MarchId) and shows the target.
		public March StartTransport(Player p, uint x, uint y, ulong silver, ulong food, ulong wood, long now)
		{
			OpenTile(x, y);
			Player target = CityAt(p.RealmId, x, y);
			if (target == null) throw new RuleException("There is no city at (" + x + ", " + y + ").");
			if (!Allies(p, target)) throw new RuleException("Resources go only to an ally's city.");
			uint market = MaxLevel(p, "market");
			GdsRow row = market > 0 ? Gds["building_market"].By("market_lv", market.ToString(CultureInfo.InvariantCulture)) : null;
			if (row == null) throw new RuleException("Build a market first.");
			ulong total = silver + food + wood;
			if (total == 0) throw new RuleException("Choose what to send.");
			if (total > (ulong)row.Int("max_resource_transportation")) throw new RuleException("A caravan carries no more than " + row.Int("max_resource_transportation") + ".");
			int caravans = 0;
			foreach (March x1 in Marches.Values) if (x1.Owner == p && x1.Info.marchType == MarchType.TRANSPORT_MARCH) caravans++;
			if (caravans >= row.Int("squad_count")) throw new RuleException("All your caravans are out.");
			Pay(p.City, food, wood, silver);
			March m = StartMarch(p, new MarchTeam { marchTeamId = "", speed = 50 }, MarchType.TRANSPORT_MARCH, MarchSubType.RES_GATHER_MARCH, x, y, target, now);
			p.Jobs.Remove(m.Job.Id);
			m.Job.Id = m.Info.id; m.Job.Kind = TransportJob; m.Job.Args = target.Name;
			p.Jobs[m.Job.Id] = m.Job;
			// tax_rate in 10000ths is taken off on the way.
			double keep = 1 - row.Int("tax_rate") / 10000.0;
			m.Silver = (ulong)(silver * keep); m.Food = (ulong)(food * keep); m.Wood = (ulong)(wood * keep);
			return m;
		}

		// The load into the ally's city, and the report of it to both.
		void Deliver(March m, Player target)
		{
			City c = target.City;
			c.Food += m.Food; c.Wood += m.Wood; c.Silver += m.Silver;
			var tc = new TransportReportContent { food = m.Food, wood = m.Wood, silver = m.Silver, fromX = m.Owner.City.X, fromY = m.Owner.City.Y,
				toX = c.X, toY = c.Y, fromPlayer = PlayerInfo(m.Owner), toPlayer = PlayerInfo(target) };
			m.Food = m.Wood = m.Silver = 0;
			FileReport(m.Owner, target, MailType.TRANSPORT_REPORT, "Resources delivered to " + target.Name, MailVo.SummaryType.Transport, new ReportContent { transportContent = tc });
			FileReport(target, m.Owner, MailType.TRANSPORT_REPORT, m.Owner.Name + " sent you resources", MailVo.SummaryType.Transport, new ReportContent { transportContent = tc });
		}

		#endregion

		#region gathering

		// TileData.GetResourceGatherInfo: collect_speed a minute; what the team can carry of what is left.
		void StartMining(March m, ResourceField f, long now)
		{
			GdsRow row = FieldRow(f.Type, f.Level);
			m.Field = f;
			m.GatherPerSecond = row.Num("collect_speed") / 60.0;
			m.GatherTarget = Math.Min(f.Remain, Math.Max(1, m.Team.load));
			f.Miner = m;
			SetPhase(m, MarchStatus.MARCH_STATUS_MINING, MiningJob, (uint)Math.Max(1, Math.Ceiling(m.GatherTarget / m.GatherPerSecond)), now);
			m.Info.marchLineModel = MarchLineModel.MARCH_LINE_GATHER_FULL;
			m.Team.status = MarchTeamStatus.TEAM_MINING;
		}

		void EndMining(March m, long now)
		{
			TakeGathered(m, m.Owner.Jobs.ContainsKey(m.Job.Id) ? now : (long)m.Job.RunAt);
			Retreat(m, m.Seconds, now);
		}

		// What was gathered by then leaves the field with the march; the field is free again.
		void TakeGathered(March m, long until)
		{
			ResourceField f = m.Field;
			if (f == null) return;
			double secs = Math.Max(0, until - (long)m.Info.jobParams.startAt);
			ulong got = Math.Min(m.GatherTarget, (ulong)Math.Ceiling(secs * m.GatherPerSecond));
			got = Math.Min(got, f.Remain);
			f.Remain -= got;
			f.Miner = null;
			if (f.Remain == 0) f.RespawnAt = until + FieldRow(f.Type, f.Level).Int("refresh_time");
			switch (f.Type)
			{
				case ResourceType.RES_FOOD: m.Food += got; break;
				case ResourceType.RES_WOOD: m.Wood += got; break;
				case ResourceType.RES_SILVER: m.Silver += got; break;
				default: m.Gold += got; break;
			}
			AddGathered(m.Owner, f.Type == ResourceType.RES_FOOD ? got : 0, f.Type == ResourceType.RES_WOOD ? got : 0, f.Type == ResourceType.RES_SILVER ? got : 0);
			var gc = new GatherReportContent
			{
				marchTeamId = m.Team.marchTeamId, startAt = (long)m.Info.jobParams.startAt, endAt = until, duration = (uint)secs,
				resourceType = f.Type, resourceLevel = f.Level, X = f.X, Y = f.Y, playerInfo = PlayerInfo(m.Owner),
				hijackInfo = new HijackInfo { food = m.Food, wood = m.Wood, silver = m.Silver },
			};
			FileReport(m.Owner, null, MailType.GATHER_REPORT, "Gathered " + got + " " + MapProxy.getMapResourceKey(f.Type), MailVo.SummaryType.Resource, new ReportContent { gatherReportContent = gc });
			m.Field = null;
		}

		#endregion

		#region battles

		void Fight(March m, Battle b, long now)
		{
			PlayBattle(b);
			// The spoils are known with the result: the client asks for them as its engine ends the fight.
			if (b.result.winner_faction_id == 0) Spoils(m, b, now);
			if (b.type != BattleType.BATTLE_TYPE_PRIVATE_RAID) BattleFeats(b, m.Owner, m.Target, now);
			Engage(m, b, now);
			if (m.Target != null)
			{
				MarchTeam def = DefendingTeam(m.Target);
				if (def != null && m.Info.subMarchType != MarchSubType.RES_ATTACK_MARCH) def.status = MarchTeamStatus.TEAM_DEFENDER_BATTLE;
			}
		}

		// The played battle kept, the squad fighting till the client's engine ends it.
		void Engage(March m, Battle b, long now)
		{
			Battles[b.id] = b;
			m.Battle = b;
			m.Info.battleId = b.id;
			m.BattleEndsAt = (long)b.startedAt + (long)Math.Ceiling((b.result.total_turns + BattleExtraTurns) / (double)V2.Engine.FRAME_RATE);
			SetPhase(m, MarchStatus.MARCH_STATUS_BATTLE, 0, 0, now);
			m.Team.status = MarchTeamStatus.TEAM_BATTLE;
		}

		Battle NewBattle(March m, BattleType type, long now)
		{
			RpPlayerInfo a = PlayerInfo(m.Owner);
			var b = new Battle
			{
				id = NewId("b"), type = type, status = BattleRunning, createdAt = (ulong)now, startedAt = (ulong)now,
				x = m.Info.to.x, y = m.Info.to.y, lastTurn = true,
				attacker = new proto_structs.TroopInfo { player_id = m.Owner.Id, march_team_id = m.Team.marchTeamId, power = (uint)m.Team.power },
				defender = new proto_structs.TroopInfo(),
				attacker_name = m.Owner.Name, attacker_level = m.Owner.Level, attacker_fortress_level = MaxLevel(m.Owner, "fortress"),
				attacker_icon = m.Owner.Icon, attacker_camp = (uint)m.Owner.Camp,
				attackerAllianceId = a.allianceId ?? "", attackerAllianceName = a.allianceName ?? "", attackerAllianceTag = a.allianceTag ?? "", attackerAllianceFlag = a.allianceFlag ?? "",
			};
			foreach (General g in m.Team.generalList) if (g.unitQty > 0) b.attacker.groups.Add(PlayerGroup(g));
			return b;
		}

		void SetDefender(Battle b, Player d)
		{
			RpPlayerInfo info = PlayerInfo(d);
			b.defender.player_id = d.Id;
			b.defender_name = d.Name; b.defender_level = d.Level; b.defender_fortress_level = MaxLevel(d, "fortress");
			b.defender_icon = d.Icon; b.defender_camp = (uint)d.Camp;
			b.defenderAllianceId = info.allianceId ?? ""; b.defenderAllianceName = info.allianceName ?? "";
			b.defenderAllianceTag = info.allianceTag ?? ""; b.defenderAllianceFlag = info.allianceFlag ?? "";
		}

		void AddTeam(proto_structs.TroopInfo side, MarchTeam t)
		{
			side.march_team_id = t.marchTeamId;
			side.power = (uint)t.power;
			foreach (General g in t.generalList) if (g.unitQty > 0) side.groups.Add(PlayerGroup(g));
		}

		// The monster point's squads (pve_unitformation of "pvetile<level>", the stage after as many raids as the
		// lord made on it: MarchTeamProxy.GetPVEEnemyTeam).
		public Battle PveBattle(March m, MapTileVO tile, long now)
		{
			Battle b = NewBattle(m, BattleType.BATTLE_TYPE_PRIVATE_RAID, now);
			b.location = new BattleLocation { pveLevel = (uint)tile.pveLevel };
			RaidRecord rec;
			m.Owner.Raids.TryGetValue(MapKey((uint)tile.coord.x, (uint)tile.coord.y), out rec);
			int stage = rec != null ? (int)rec.raidTimes % 3 + 1 : 1;
			string name = "pvetile" + tile.pveLevel;
			GdsRow row = Gds["pve_unitformation"].Find(r => r.Str("pve_tile_name") == name && r.Int("pve_tile_level") == tile.pveLevel && r.Int("monster_squad_order") == stage);
			if (row == null) throw new RuleException("No monsters at level " + tile.pveLevel + ".");
			List<string[]> squads = row.Structs("squad");
			string[] positions = row.Str("positions").Split('|');
			for (int i = 0; i < squads.Count; i++)
			{
				string[] s = squads[i];
				b.defender.groups.Add(MonsterGroup(s[0], int.Parse(s[1], CultureInfo.InvariantCulture), s[2], long.Parse(s[3], CultureInfo.InvariantCulture), int.Parse(positions[i], CultureInfo.InvariantCulture)));
			}
			return b;
		}

		// The city's defence squad if it is at home, behind the city wall (building_wall health).
		public Battle CityBattle(March m, Player target, long now)
		{
			Battle b = NewBattle(m, BattleType.BATTLE_TYPE_CITY, now);
			SetDefender(b, target);
			b.location = new BattleLocation { locationType = BattleLocationType.LOCATION_CITY, cityName = target.Name, cityLevel = MaxLevel(target, "fortress") };
			MarchTeam def = DefendingTeam(target);
			if (def != null) AddTeam(b.defender, def);
			uint wall = MaxLevel(target, "wall");
			GdsRow w = wall > 0 ? BuildingLevelRow("wall", wall) : null;
			b.defender.wall_lvl = wall;
			b.defender.wall_hp = w != null ? (uint)w.Int("wall_health") : 0;
			return b;
		}

		public MarchTeam DefendingTeam(Player p)
		{
			MarchTeam t = p.Teams.Find(x => x.marchTeamId == p.City.DefenseTeamId);
			return t != null && (t.status == MarchTeamStatus.TEAM_IDLE || t.status == MarchTeamStatus.TEAM_DEFENDER_BATTLE) ? t : null;
		}

		// Against the squad gathering the field.
		Battle FieldBattle(March m, ResourceField f, long now)
		{
			Battle b = NewBattle(m, BattleType.BATTLE_TYPE_WILD, now);
			m.Info.subMarchType = MarchSubType.RES_ATTACK_MARCH;
			SetDefender(b, f.Miner.Owner);
			AddTeam(b.defender, f.Miner.Team);
			b.location = new BattleLocation { locationType = BattleLocationType.LOCATION_RESOURCE, resourceType = f.Type, resourceLevel = f.Level };
			return b;
		}

		// The squad's stats as the client reckons them (HardcodeGameFormula: the troop's, plus a share of its general's
		// attack, defence and life), in the battle's fixed point (x 10000, V2.Input).
		public UnitGroupInfo PlayerGroup(General g)
		{
			GdsRow tr = TroopRow(g.unitType, g.unitLevel);
			GdsRow s = GeneralStats(g.name);
			int q = s != null ? s.Int("general_quality") : 1;
			GdsRow ev = g.evolveTimes > 0 ? EvolveRow(g.evolveTimes, q) : null;
			GdsRow gr = g.enhanseTimes > 0 ? GrowthRow(g.enhanseTimes, q) : null;
			int grow = s_Formula.CalculateGeneralFinalEnhance(0, gr != null ? gr.Int("generl_gowth_value") : 0, ev != null ? ev.Int("increase_growrate") : 0);
			int atk = 0, def = 0, life = 0;
			if (s != null)
			{
				atk = s_Formula.CalculateGeneralFinalAttack(s_Formula.CalculateGeneralBaseAttack(s.Int("initial_attack"), (float)s.Num("coefficient_attack"), q, g.level), ev != null ? ev.Int("increase_attack") : 0, grow, 0d);
				def = s_Formula.CalculateGeneralFinalDefence(s_Formula.CalculateGeneralBaseDefence(s.Int("initial_defense"), (float)s.Num("coefficient_defense"), q, g.level), ev != null ? ev.Int("increase_defense") : 0, grow, 0d);
				life = s_Formula.CalculateGeneralFinalLife(s_Formula.CalculateGeneralBaseLife(s.Int("initial_life"), (float)s.Num("coefficient_life"), q, g.level), ev != null ? ev.Int("increase_life") : 0, grow, 0d);
			}
			UnitGroupInfo u = Group(g.unitType, g.unitLevel, (long)g.unitQty, g.teamPosition, tr.Int("txt_attack"), tr.Int("txt_defense"), tr.Int("txt_life"),
				tr.Int("txt_range"), tr.Int("txt_movespeed"), tr.Int("txt_attackspeed"), g.name, g.level, atk, def, life);
			u.hero_evolve = (uint)g.evolveTimes;
			u.hero_enhance = (uint)g.enhanseTimes;
			u.finalLeaderShip = g.finalLeaderShip;
			u.skillInfos.AddRange(g.skillInfos);
			return u;
		}

		// A monster squad (monster_stats) under its general of the formation's level.
		public UnitGroupInfo MonsterGroup(string general, int level, string monster, long qty, int pos)
		{
			GdsRow ms = Gds["monster_stats"].By("monster_name", monster);
			if (ms == null) throw new RuleException("No monster " + monster + ".");
			GdsRow s = GeneralStats(general);
			int atk = 0, def = 0, life = 0;
			if (s != null)
			{
				int q = s.Int("general_quality");
				atk = s_Formula.CalculateGeneralBaseAttack(s.Int("initial_attack"), (float)s.Num("coefficient_attack"), q, level);
				def = s_Formula.CalculateGeneralBaseDefence(s.Int("initial_defense"), (float)s.Num("coefficient_defense"), q, level);
				life = s_Formula.CalculateGeneralBaseLife(s.Int("initial_life"), (float)s.Num("coefficient_life"), q, level);
			}
			// The monster's level is the last figure of its name (MarchTeamProxy.GetPVEEnemyTeam).
			return Group(monster, monster[monster.Length - 1] - '0', qty, pos, ms.Int("attack"), ms.Int("defense"), ms.Int("life"),
				ms.Int("range"), ms.Int("move"), ms.Int("attack_speed"), general, level, atk, def, life);
		}

		static UnitGroupInfo Group(string unit, int unitLevel, long qty, int pos, int atk, int def, int life, int range, int move, int attackSpeed,
			string general, int generalLevel, int gAtk, int gDef, int gLife)
		{
			return new UnitGroupInfo
			{
				unit_name = unit, unit_level = unitLevel, unit_qty = qty, pos = pos,
				attack = Fixed(s_Formula.CalculateTroopFinalAttack(atk, gAtk, generalLevel, 0, 0)),
				defense = Fixed(s_Formula.CalculateTroopFinalDefence(def, gDef, generalLevel, 0, 0)),
				life = Fixed(s_Formula.CalculateTroopFinalLife(life, gLife, generalLevel, 0, 0)),
				range = Fixed(s_Formula.CalculateTroopFinalRange(range, 0, generalLevel, 0, 0)),
				move_speed = Fixed(s_Formula.CalculateTroopFinalMoveSpeed(move, 0, generalLevel, 0, 0)),
				attack_speed = Fixed(s_Formula.CalculateTroopFinalAttackSpeed(attackSpeed, 0, generalLevel, 0, 0)),
				hero_name = general, hero_level = generalLevel,
			};
		}

		static int Fixed(double v) { return (int)Math.Round(v * 10000); }

		static bool s_MonstersLoaded;

		// Plays the battle to its end on the client's engine (V2.Engine on V2.Input.CreateInstance, the squads of
		// BattleView's config) and writes the result: the turns fought, the winner (0 the attacker, as the client
		// reads winner_faction_id) and what is left of each squad and of the wall.
		public void PlayBattle(Battle b)
		{
			if (!s_MonstersLoaded)
			{
				// V2.Input reads a monster squad's troop type from GDSKit.monster_stats.
				GDSKit.monster_stats.Initialize(CSVParser.Parse(File.ReadAllText(Path.Combine(GdsFolder(), "monster_stats.csv")), CSVParser.OrientationMode.MirroringHorizontal).data);
				s_MonstersLoaded = true;
			}
			var cfg = new V2.BattleConfig();
			cfg.squadMinionCount = SquadMinions;
			var engine = new V2.Engine();
			engine.Launch(b.id, V2.Input.CreateInstance(b, cfg));
			Dictionary<int, double> hp = null;
			Dictionary<int, double> unitHp = new Dictionary<int, double>();
			int guard = V2.Engine.MAX_BATTLE_TICKS + engine.approachTicksRemain + engine.cheerTicksRemain + 100;
			while (engine.IsRunning && guard-- > 0)
			{
				if (engine.EngineStage == V2.Engine.Stage.Cheering && hp == null)
				{
					hp = new Dictionary<int, double>();
					foreach (var kv in engine.ctx.squadDict)
					{
						hp[kv.Key] = kv.Value.IsDefeated ? 0 : kv.Value.Hp;
						unitHp[kv.Key] = kv.Value.BaseData.unit_hp;
					}
				}
				engine.Update();
			}
			hp = hp ?? new Dictionary<int, double>();
			var result = new BattleResultInfo
			{
				total_turns = engine.BattleTickCount,
				winner_faction_id = engine.WinnerFactionId == cfg.attackerFactionId ? 0 : 1,
			};
			foreach (UnitGroupInfo g in b.attacker.groups) result.attacker_remains.Add(new SimpleUnit { pos = g.pos, quantity = Left(hp, unitHp, g.pos + 1, g.unit_qty) });
			foreach (UnitGroupInfo g in b.defender.groups) result.defender_remains.Add(new SimpleUnit { pos = g.pos, quantity = Left(hp, unitHp, g.pos + 101, g.unit_qty) });
			double wall;
			result.wall_hp_remain = hp.TryGetValue(10000, out wall) ? (uint)Math.Ceiling(wall) : 0;
			b.result = result;
		}

		static long Left(Dictionary<int, double> hp, Dictionary<int, double> unitHp, int squad, long qty)
		{
			double h, u;
			if (!hp.TryGetValue(squad, out h) || !unitHp.TryGetValue(squad, out u) || u <= 0) return 0;
			return Math.Min(qty, (long)Math.Ceiling(h / u - 1e-6));
		}

		// Each side's troops as the battle left them; the spoils; the reports; then home (or on to gather).
		void EndBattle(March m, long now)
		{
			if (EndCityWarBattle(m, now)) return;
			Battle b = m.Battle;
			b.status = BattleStatus.BATTLE_STATUS_CLOSED;
			bool won = b.result.winner_faction_id == 0;
			ulong lost = Casualties(m.Team, b.result.attacker_remains);
			Player d = m.Target;
			MarchTeam defTeam = b.type == BattleType.BATTLE_TYPE_WILD ? (m.Field != null && m.Field.Miner != null ? m.Field.Miner.Team : null)
				: d != null ? d.Teams.Find(t => t.marchTeamId == b.defender.march_team_id) : null;
			ulong killed = 0;
			if (defTeam != null) killed = Casualties(defTeam, b.result.defender_remains);
			else foreach (UnitGroupInfo g in b.defender.groups) killed += (ulong)g.unit_qty - (ulong)Remains(b.result.defender_remains, g.pos);
			m.Owner.Kills += (uint)killed; m.Owner.Losses += (uint)lost;
			if (won) m.Owner.AttackWins++; else m.Owner.AttackLosses++;
			if (d != null)
			{
				d.Kills += (uint)lost; d.Losses += (uint)killed;
				if (won) d.DefenseLosses++; else d.DefenseWins++;
				if (defTeam != null && defTeam.status == MarchTeamStatus.TEAM_DEFENDER_BATTLE) defTeam.status = MarchTeamStatus.TEAM_IDLE;
				MapDirty.Add(d);
			}
			m.Info.marchLineModel = won ? MarchLineModel.MARCH_LINE_ATTACK_WIN : MarchLineModel.MARCH_LINE_ATTACK_LOSS;
			Report(m, b, d);
			ResourceField field = m.Field;
			m.Field = null;
			if (b.type == BattleType.BATTLE_TYPE_WILD && won && field != null)
			{
				// The beaten gatherer leaves with what it has; the winner gathers what is left.
				March loser = field.Miner;
				if (loser != null)
				{
					TakeGathered(loser, now);
					Retreat(loser, loser.Seconds, now);
					Touch(loser);
				}
				if (field.Miner == null && field.Remain > 0)
				{
					StartMining(m, field, now);
					return;
				}
			}
			Retreat(m, m.Seconds, now);
		}

		// The squad's troops become what the battle left of them; the number lost.
		ulong Casualties(MarchTeam team, List<SimpleUnit> remains)
		{
			ulong lost = 0;
			foreach (General g in team.generalList)
			{
				if (g.unitQty == 0) continue;
				ulong left = (ulong)Remains(remains, g.teamPosition);
				lost += g.unitQty - Math.Min(g.unitQty, left);
				g.unitQty = Math.Min(g.unitQty, left);
			}
			UpdateTeam(team);
			return lost;
		}

		static long Remains(List<SimpleUnit> remains, int pos)
		{
			SimpleUnit u = remains.Find(x => x.pos == pos);
			return u != null ? u.quantity : 0;
		}

		// A monster point: its exp (to the generals' pool, as the report shows it), resources and drops (pve_configuration),
		// and the raid record. A city: a share of each resource, as much as the squad's survivors carry.
		void Spoils(March m, Battle b, long now)
		{
			var loot = new HijackInfo();
			if (b.type == BattleType.BATTLE_TYPE_PRIVATE_RAID)
			{
				uint level = b.location.pveLevel;
				GdsRow cfg = Gds["pve_configuration"].By("pve_tile_name", "pvetile" + level);
				if (cfg != null)
				{
					loot.exp = (uint)cfg.Int("exp_bonus");
					loot.food = (ulong)cfg.Int("food_bonus"); loot.wood = (ulong)cfg.Int("wood_bonus"); loot.silver = (ulong)cfg.Int("silver_bonus");
					m.Owner.ShareExp += loot.exp;
					foreach (string id in cfg.Str("drop_pve").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
						foreach (Reward r in Drop(m.Owner, id)) AddSpoil(loot, r);
				}
				long key = MapKey(b.x, b.y);
				RaidRecord rec;
				m.Owner.Raids.TryGetValue(key, out rec);
				m.Owner.Raids[key] = new RaidRecord { x = b.x, y = b.y, level = (int)level, createdAt = (ulong)now, raidTimes = rec != null ? rec.raidTimes + 1 : 1 };
			}
			else if (b.type == BattleType.BATTLE_TYPE_CITY && m.Target != null)
			{
				City c = m.Target.City;
				ulong room = 0;
				foreach (General g in m.Team.generalList)
				{
					GdsRow tr = g.unitQty > 0 ? TroopRow(g.unitType, g.unitLevel) : null;
					if (tr != null) room += Math.Min(g.unitQty, (ulong)Remains(b.result.attacker_remains, g.teamPosition)) * (ulong)tr.Int("txt_load");
				}
				loot.food = Math.Min((ulong)(c.Food * HijackShare), room / 3);
				loot.wood = Math.Min((ulong)(c.Wood * HijackShare), room / 3);
				loot.silver = Math.Min((ulong)(c.Silver * HijackShare), room / 3);
				c.Food -= loot.food; c.Wood -= loot.wood; c.Silver -= loot.silver;
			}
			m.Food += loot.food; m.Wood += loot.wood; m.Silver += loot.silver;
			b.hijackInfo = loot;
			b.hijackdAt = (ulong)now;
		}

		// One drop list of item_droplist: drop_probability in 10000ths, then one of its contents by drop_weight.
		List<Reward> Drop(Player p, string dropId)
		{
			var got = new List<Reward>();
			GdsRow row = Gds["item_droplist"].By("drop_id", dropId);
			if (row == null || m_Dice.Next(10000) >= row.Int("drop_probability")) return got;
			List<string[]> contents = row.Structs("drop_content").FindAll(c => c.Length >= 3);
			if (contents.Count == 0) return got;
			string[] c1 = Weighted(contents, c => c.Length > 3 ? int.Parse(c[3], CultureInfo.InvariantCulture) : 0);
			got.Add(new Reward { type = (ItemType)int.Parse(c1[0], CultureInfo.InvariantCulture), name = c1[1], num = uint.Parse(c1[2], CultureInfo.InvariantCulture) });
			if (!CarriedHome(got[0])) Give(p, new List<string[]> { c1 });
			return got;
		}

		void Report(March m, Battle b, Player d)
		{
			bool won = b.result.winner_faction_id == 0;
			var content = new BattleReportContent { attacker_x = m.Owner.City.X, attacker_y = m.Owner.City.Y, defender_x = b.x, defender_y = b.y };
			content.battleList.Add(b);
			string where = "(" + b.x + ", " + b.y + ")";
			if (b.type == BattleType.BATTLE_TYPE_PRIVATE_RAID)
			{
				FileReport(m.Owner, null, MailType.PVE_BATTLE_REPORT, (won ? "Victory at " : "Defeat at ") + where,
					won ? MailVo.SummaryType.Battle_Won : MailVo.SummaryType.Battle_Lose, new ReportContent { battleReportContent = content });
				return;
			}
			FileReport(m.Owner, d, MailType.PVP_BATTLE_REPORT, (won ? "Victory over " : "Defeat by ") + (d != null ? d.Name : where),
				won ? MailVo.SummaryType.Battle_Won : MailVo.SummaryType.Battle_Lose, new ReportContent { battleReportContent = content });
			if (d != null)
				FileReport(d, m.Owner, MailType.PVP_BATTLE_REPORT, (won ? "Defeat by " : "Victory over ") + m.Owner.Name,
					won ? MailVo.SummaryType.Battle_Lose : MailVo.SummaryType.Battle_Won, new ReportContent { battleReportContent = content });
			if (d != null) AllianceBattle(m.Owner, d, m.Info.marchType, won, b.location, m.BattleEndsAt);
		}

		// The battles a lord takes part in, or at his city, still being fought.
		public List<Battle> BattlesOf(Player p, long now)
		{
			var list = new List<Battle>();
			foreach (March m in Marches.Values)
				if (m.Battle != null && m.Info.marchStatus == MarchStatus.MARCH_STATUS_BATTLE && (m.Owner == p || m.Target == p) && !list.Contains(m.Battle))
					list.Add(m.Battle);
			return list;
		}

		// A monster point won before, fought again at once for a sweep ticket: the battle and its spoils, no march.
		public Battle Sweep(Player p, string teamId, uint x, uint y, long now)
		{
			MapTileVO t = OpenTile(x, y);
			if (t.type != MapTileType.PVE) throw new RuleException("There are no monsters at (" + x + ", " + y + ").");
			if (RaidProcess(p) < t.pveLevel) throw new RuleException("Only monster points of a level beaten before can be swept.");
			MarchTeam team = MarchableTeam(p, teamId);
			if (ItemCount(p, "sweep_ticket") < 1) throw new RuleException("No sweep ticket left.");
			SpendEnergy(p, PveEnergyCost, now);
			TakeItem(p, "sweep_ticket", 1);
			var m = new March { Owner = p, Team = team, Info = new MarchInfo { to = new proto_structs.Coord { x = x, y = y } } };
			Battle b = PveBattle(m, t, now);
			PlayBattle(b);
			b.status = BattleStatus.BATTLE_STATUS_CLOSED;
			Battles[b.id] = b;
			Casualties(team, b.result.attacker_remains);
			if (b.result.winner_faction_id == 0)
			{
				Spoils(m, b, now);
				p.City.Food += m.Food; p.City.Wood += m.Wood; p.City.Silver += m.Silver;
			}
			Report(m, b, null);
			MapDirty.Add(p);
			return b;
		}

		// RaidRecordProxy.RaidProcess: the highest level of the lord's raid records.
		public int RaidProcess(Player p)
		{
			int max = 0;
			foreach (RaidRecord r in p.Raids.Values) max = Math.Max(max, r.level);
			return max;
		}

		// RaidRecordProxy.IsInCoolDown: until the record's time plus the level's refresh_time.
		public bool RaidCoolingDown(Player p, uint x, uint y, int level, long now)
		{
			RaidRecord rec;
			if (!p.Raids.TryGetValue(MapKey(x, y), out rec)) return false;
			GdsRow cfg = Gds["pve_configuration"].By("pve_tile_name", "pvetile" + level);
			return cfg != null && (long)rec.createdAt + cfg.Int("refresh_time") > now;
		}

		#endregion

		// The reports filed since the lords were last told (pushed as new entries of their report list).
		public readonly Dictionary<Player, List<MailSummary>> NewReports = new Dictionary<Player, List<MailSummary>>();

		Mail FileReport(Player to, Player about, MailType type, string subject, MailVo.SummaryType summary, ReportContent content)
		{
			Mail m = AddReport(to, about, type, subject, summary, content);
			List<MailSummary> list;
			if (!NewReports.TryGetValue(to, out list)) NewReports[to] = list = new List<MailSummary>();
			list.Add(m.Summary);
			MapDirty.Add(to);
			return m;
		}

		#region spying

		// MarchProxy.GetSpyCost: sentry coefficient x (spy level - 1) + fortress coefficient x the target's fortress level
		// + base, in silver.
		public int SpyCost(Player p, Player target)
		{
			return ParamOr("spy_sentry_coefficient", 100) * (SpyLevel(p) - 1) + ParamOr("spy_fortress_coefficient", 100) * (int)MaxLevel(target, "fortress") + ParamOr("spy_base_coefficient", 100);
		}

		int ParamOr(string name, int dflt)
		{
			return Gds["parameter"].By("parameter_name", name) != null ? ParamInt(name) : dflt;
		}

		public int SpyLevel(Player p)
		{
			uint sentry = MaxLevel(p, "sentry");
			GdsRow r = sentry > 0 ? Gds["building_sentry"].By("sentry_level", sentry) : null;
			return r != null ? r.Int("spy_level") : 0;
		}

		// MarchProxy.AbleToSpy: a sentry that spies, and a target out of protection. The spy's report and the target's
		// notice.
		public Mail Spy(Player p, uint x, uint y, long now)
		{
			OpenTile(x, y);
			if (SpyLevel(p) < 1) throw new RuleException("Build a sentry first: it sends the spies.");
			Player target = CityAt(p.RealmId, x, y);
			ResourceField f = FieldAt(x, y, now);
			if (target == null && f != null && f.Miner != null) target = f.Miner.Owner;
			if (target == null) throw new RuleException("There is nothing to spy on at (" + x + ", " + y + ").");
			if (target == p) throw new RuleException("That is your own.");
			if (target.City.DefenseUntil > now) throw new RuleException("That city is under protection.");
			int cost = SpyCost(p, target);
			Pay(p.City, 0, 0, (ulong)cost);
			p.Spies++;
			MarchTeam def = DefendingTeam(target);
			var sc = new SpyReportContent
			{
				food = target.City.Food, wood = target.City.Wood, silver = target.City.Silver,
				food_can_hijack = (ulong)(target.City.Food * HijackShare), wood_can_hijack = (ulong)(target.City.Wood * HijackShare), silver_can_hijack = (ulong)(target.City.Silver * HijackShare),
				wall_lvl = MaxLevel(target, "wall"), def_power = def != null ? def.power : 0, def_team = def, player_info = PlayerInfo(target),
				X = x, Y = y, typ = target.City.X == x && target.City.Y == y ? 1u : 2u, target_name = target.Name, sentry_lvl = MaxLevel(p, "sentry"),
			};
			Mail report = FileReport(p, target, MailType.SPY_MAIL, "Spy report on " + target.Name, MailVo.SummaryType.Scout, new ReportContent { spyContent = sc });
			FileReport(target, p, MailType.SPYED_MAIL, p.Name + " spied on you", MailVo.SummaryType.Scout,
				new ReportContent { spyedContent = new SpyedReportContent { target_name = target.Name, spy_player_info = PlayerInfo(p), X = x, Y = y } });
			MapDirty.Add(target);
			return report;
		}

		#endregion
	}
}
