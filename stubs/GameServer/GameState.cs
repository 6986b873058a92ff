// Game server stand-in: the state the game socket answers from (accounts, realms, players with their city,
// buildings, resources, troops, generals, items, research, quests and timed jobs), changed only by requests and by
// jobs running out, with the rules read from the GDS tables under data/gds. Kept in memory while the server runs.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using proto_structs;

	public class Account
	{
		public string UserId;
		public string DeviceKey;
		public string Token = "";
		public ulong CreatedAt;
		public uint CurrentRealmId;
		public readonly Dictionary<uint, Player> Players = new Dictionary<uint, Player>();
		public readonly List<string> FteSteps = new List<string>();
	}

	public class Slot
	{
		public uint Id;
		public string Name;
		public uint Level;
		public string BuildingId = "";
		public ulong ResValue;      // resources kept in the building since ResUpdatedAt
		public long ResUpdatedAt;   // server time, s
	}

	public partial class City
	{
		public string Id;
		public uint X, Y;
		public ulong Food, Wood, Silver;
		public long DefenseUntil;
		public readonly SortedDictionary<uint, Slot> Slots = new SortedDictionary<uint, Slot>();
	}

	public class Job
	{
		public string Id;
		public JobKind Kind;
		public string Args;
		public ulong RunAt;    // server time, s
		public uint Duration;  // s
		public uint Slot;               // Building
		public string Troop; public int TroopLevel; public ulong Quantity; // Training
		public string Research;         // Research
	}

	// JobVO.JobType values the client reads.
	public enum JobKind : uint { Building = 2, Training = 4, Research = 10, SatelliteCityBuilding = 16 }

	public partial class Player
	{
		public string Id;
		public Account Account;
		public uint RealmId;
		public string Name, Desc = "", Icon;
		public CampType Camp;
		public uint Level = 1;
		public ulong Exp, Gold, VipExp;
		public uint Energy;
		public long LastEnergySpawnAt, CreateAt;
		public uint EnergyBuyTimes;      // stamina purchases on EnergyBuyDay
		public string EnergyBuyDay = "";
		public long LastLoginAt;
		public City City;
		public readonly SortedDictionary<string, int> Items = new SortedDictionary<string, int>(StringComparer.Ordinal);
		public readonly SortedDictionary<string, int> Research = new SortedDictionary<string, int>(StringComparer.Ordinal);
		public readonly List<General> Generals = new List<General>();
		public readonly SortedDictionary<string, ulong> Units = new SortedDictionary<string, ulong>(StringComparer.Ordinal); // "infantry|1" -> count
		public readonly SortedDictionary<string, ulong> Trained = new SortedDictionary<string, ulong>(StringComparer.Ordinal); // totals ever trained, for quests
		public readonly Dictionary<string, Job> Jobs = new Dictionary<string, Job>();
		public readonly HashSet<uint> ClaimedQuests = new HashSet<uint>();
	}

	public class RealmInfo
	{
		public uint Id;
		public string Name;
	}

	// A rule broken by a request: the reply is an RpError with this message.
	public class RuleException : Exception
	{
		public readonly common.ErrorId? ErrorId;
		public RuleException(string message, common.ErrorId? errorId = null) : base(message) { ErrorId = errorId; }
	}

	public partial class GameState
	{
		public readonly object Lock = new object();
		public readonly Gds Gds;
		public readonly List<RealmInfo> Realms = new List<RealmInfo>
		{
			new RealmInfo { Id = 1, Name = "Realm 1" },
			new RealmInfo { Id = 2, Name = "Realm 2" },
		};
		readonly Dictionary<string, Account> m_ByDevice = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> m_ByUser = new Dictionary<string, Account>();
		int m_NextId = 1;

		public static readonly string[] TroopTypes = { "infantry", "pikeman", "cavalry", "archer" };
		// Where the cities of each camp (CampType order) start, in its outer land.
		public static readonly int[] HomeX = { 400, 870, 500, 60 }, HomeY = { 870, 540, 20, 400 };

		public GameState(Gds gds)
		{
			Gds = gds;
		}

		public static long NowMs { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }
		public static long Now { get { return NowMs / 1000; } }

		string NewId(string prefix) { return prefix + (m_NextId++).ToString(CultureInfo.InvariantCulture); }

		public RealmInfo FindRealm(uint id) { return Realms.Find(r => r.Id == id); }

		#region accounts

		// The account of a device: made on first registration; withLord gives it a player in the first realm at once, else
		// its first login chooses a camp and plays the first-time tutorial.
		public Account Register(string deviceKey, out bool created, bool withLord = true)
		{
			Account a;
			created = !m_ByDevice.TryGetValue(deviceKey, out a);
			if (created)
			{
				a = new Account { UserId = NewId("u"), DeviceKey = deviceKey, CreatedAt = (ulong)Now };
				m_ByDevice[deviceKey] = a;
				m_ByUser[a.UserId] = a;
				uint realm = Realms[0].Id;
				if (withLord) CreatePlayer(a, realm, NewLordCamp ?? RecommendedCamp(realm), "Lord " + a.UserId.Substring(1), DefaultIcon(), "");
			}
			a.Token = Guid.NewGuid().ToString("N");
			return a;
		}

		public Account FindUser(string userId)
		{
			Account a;
			return userId != null && m_ByUser.TryGetValue(userId, out a) ? a : null;
		}

		public static string DefaultIcon()
		{
			return PlayerInfoProxy.GetPlayerSaveIcon(PlayerIconPartType.Defalut, "01");
		}

		public int PlayersInCamp(uint realmId, CampType camp)
		{
			int n = 0;
			foreach (var a in m_ByUser.Values)
			{
				Player p;
				if (a.Players.TryGetValue(realmId, out p) && p.Camp == camp) n++;
			}
			return n;
		}

		// The camp with the fewest players of the realm.
		public CampType RecommendedCamp(uint realmId)
		{
			CampType best = CampType.CAMP_TYPE_N;
			int bestCount = int.MaxValue;
			foreach (CampType c in new[] { CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_S, CampType.CAMP_TYPE_W })
			{
				int n = PlayersInCamp(realmId, c);
				if (n < bestCount) { best = c; bestCount = n; }
			}
			return best;
		}

		public Player CreatePlayer(Account a, uint realmId, CampType camp, string name, string icon, string desc)
		{
			if (a.Players.ContainsKey(realmId)) throw new RuleException("You already have a lord in this realm.");
			long now = Now;
			var p = new Player
			{
				Id = NewId("p"),
				Account = a,
				RealmId = realmId,
				Name = string.IsNullOrEmpty(name) ? "Lord" : name,
				Icon = string.IsNullOrEmpty(icon) ? DefaultIcon() : icon,
				Desc = desc ?? "",
				Camp = camp,
				Gold = NewLordGold,
				CreateAt = now,
				LastEnergySpawnAt = now,
			};
			GdsRow lv = Gds["player_level"].By("player_lv", NewLordLevel);
			if (lv != null) { p.Level = NewLordLevel; p.Exp = (ulong)lv.Int("player_exp") + NewLordExp; }
			// A lord of that level has seen the tutorials that start on the level-ups up to it.
			foreach (var t in FTETriggerCondition.LevelUnlockFTEs)
			{
				GdsRow u = Gds["function_unlock"].By("unlock_function", t.Value);
				if (u != null && u.Int("player_level") <= NewLordLevel && !a.FteSteps.Contains(t.Key.ToString())) a.FteSteps.Add(t.Key.ToString());
			}
			p.City = NewCity(p, camp, now);
			p.Energy = EnergyLimit(p);
			p.Items["speedup_5m"] = 2;
			GdsRow g = Gds["general_stats"].Rows.Count > 0 ? Gds["general_stats"].Rows[0] : null;
			if (g != null) p.Generals.Add(NewGeneral(p, g));
			a.Players[realmId] = p;
			a.CurrentRealmId = realmId;
			return p;
		}

		City NewCity(Player p, CampType camp, long now)
		{
			// Each camp has its home quarter of the map (N above, E right, S below, W left); players of a camp line up in its
			// outer land, as a city may move to the middle land only at function_unlock move_to_middle_area's level.
			int c = (int)camp < 0 ? 0 : (int)camp;
			uint n = (uint)PlayersInCamp(p.RealmId, camp);
			var city = new City
			{
				Id = NewId("c"),
				X = (uint)(HomeX[c % 4] + (n % 20) * 3),
				Y = (uint)(HomeY[c % 4] + (n / 20) * 3),
				Food = NewLordResources, Wood = NewLordResources, Silver = NewLordResources,
			};
			GdsRow prot = Gds["parameter"].By("parameter_name", "new_player_protection_time");
			if (NewLordProtection >= 0) city.DefenseUntil = now + NewLordProtection;
			else if (prot != null) city.DefenseUntil = now + long.Parse(prot.Str("parameter_value"), CultureInfo.InvariantCulture);
			// Every block of city_block is a slot; it holds the block's first building, built at level 1 if the table says it's there by default.
			foreach (GdsRow block in Gds["city_block"].Rows)
			{
				var slot = new Slot { Id = (uint)block.Int("block"), Name = block.Str("building").Split('|')[0], ResUpdatedAt = now };
				GdsRow first = BuildingRow(slot.Name, 1);
				if (first != null && first.Int("isdefault") != 0)
				{
					slot.Level = 1;
					slot.BuildingId = NewId("b");
				}
				city.Slots[slot.Id] = slot;
			}
			return city;
		}

		General NewGeneral(Player p, GdsRow stats)
		{
			var g = new General
			{
				id = NewId("g"),
				cityId = p.City.Id,
				name = stats.Str("general_name"),
				level = 1,
				unitType = "",
				teamPosition = -1,
			};
			foreach (string[] s in stats.Structs("skill_information"))
			{
				uint pos, unlock;
				if (s.Length < 3 || !uint.TryParse(s[0], out pos) || !uint.TryParse(s[2], out unlock)) continue;
				g.skillInfos.Add(new GeneralSkillInfo { pos = pos, level = unlock <= (uint)g.level ? 1u : 0u });
			}
			g.finalLeaderShip = Leadership(g);
			return g;
		}

		#endregion

		#region tables

		public GdsRow BuildingRow(string name, uint level)
		{
			return Gds["city_building"].By("name", name, "level", level);
		}

		public GdsRow TroopRow(string type, int level)
		{
			return Gds["troop_stats"].Find(r => string.Equals(r.Str("troop_name"), type, StringComparison.OrdinalIgnoreCase) && r.Int("troop_level") == level);
		}

		public GdsRow ResearchRow(string name, int level)
		{
			return Gds["research"].By("research_name", name, "research_level", level);
		}

		// A per-level table of a building: building_<name>, keyed by <name>_lv.
		public GdsRow BuildingLevelRow(string name, uint level)
		{
			string table = "building_" + name;
			if (!Gds.Has(table)) return null;
			return Gds[table].By(name + "_lv", level);
		}

		public GdsRow Vip(Player p)
		{
			GdsRow best = null;
			foreach (GdsRow r in Gds["vip"].Rows)
				if ((ulong)r.Int("need_recharge_gold") <= p.VipExp && (best == null || r.Int("vip_level") > best.Int("vip_level"))) best = r;
			return best;
		}

		#endregion

		#region rules

		public uint MaxLevel(Player p, string building)
		{
			uint max = 0;
			foreach (Slot s in p.City.Slots.Values)
				if (s.Name == building && s.Level > max) max = s.Level;
			return max;
		}

		// need_building / need_research / need_playerlv / need_item of a row; the first unmet one, or null.
		public string Unmet(Player p, GdsRow row)
		{
			foreach (var req in row.Pairs("need_building"))
				if (MaxLevel(p, req.Key) < req.Value) return "Needs " + req.Key + " level " + req.Value + ".";
			foreach (var req in row.Pairs("need_research"))
				if (ResearchLevel(p, req.Key) < req.Value) return "Needs research " + req.Key + " level " + req.Value + ".";
			if (row.Int("need_playerlv") > (int)p.Level) return "Needs lord level " + row.Int("need_playerlv") + ".";
			foreach (var req in row.Pairs("need_item"))
				if (ItemCount(p, req.Key) < req.Value) return "Needs " + req.Value + " " + req.Key + ".";
			return null;
		}

		public int ResearchLevel(Player p, string name)
		{
			int l;
			return p.Research.TryGetValue(name, out l) ? l : 0;
		}

		public int ItemCount(Player p, string name)
		{
			int n;
			return p.Items.TryGetValue(name, out n) ? n : 0;
		}

		public void TakeItem(Player p, string name, int qty)
		{
			int have = ItemCount(p, name);
			if (have < qty) throw new RuleException("Not enough " + name + ".");
			if (have == qty) p.Items.Remove(name); else p.Items[name] = have - qty;
		}

		public void Pay(City c, ulong food, ulong wood, ulong silver)
		{
			if (c.Food < food || c.Wood < wood || c.Silver < silver)
				throw new RuleException("Not enough resources: needs food " + food + ", wood " + wood + ", silver " + silver + ".");
			c.Food -= food; c.Wood -= wood; c.Silver -= silver;
		}

		public void PayGold(Player p, ulong gold)
		{
			if (p.Gold < gold) throw new RuleException("Not enough gold.", common.ErrorId.E_GOLD_NOT_SATISFIED);
			p.Gold -= gold;
		}

		public static string ResKind(string building)
		{
			switch (building)
			{
				case "farm": case "secondary_farm": return "food";
				case "home": case "secondary_home": return "silver";
				case "loggingcamp": case "secondary_loggingcamp": return "wood";
				default: return null;
			}
		}

		// Production per second and the collect limit of a resource building (building_farm food_rate is per hour).
		public void ResRates(Slot s, out double perSecond, out ulong limit)
		{
			perSecond = 0; limit = 0;
			string kind = ResKind(s.Name);
			if (kind == null || s.Level == 0) return;
			GdsRow r = BuildingLevelRow(s.Name, s.Level);
			if (r == null) return;
			perSecond = r.Num(kind + "_rate") / 3600.0;
			limit = (ulong)r.Int(kind + "_collectlimit");
		}

		// Brings the kept amount up to now (before a level change or a collect).
		public void Settle(Slot s, long now)
		{
			double rate; ulong limit;
			ResRates(s, out rate, out limit);
			if (rate > 0 && now > s.ResUpdatedAt)
				s.ResValue = Math.Min(limit, s.ResValue + (ulong)Math.Floor(rate * (now - s.ResUpdatedAt)));
			s.ResUpdatedAt = now;
		}

		// Collects one resource building into the city; the amount collected.
		public ulong Collect(City c, Slot s, long now)
		{
			Settle(s, now);
			ulong got = s.ResValue;
			s.ResValue = 0;
			switch (ResKind(s.Name))
			{
				case "food": c.Food += got; break;
				case "wood": c.Wood += got; break;
				case "silver": c.Silver += got; break;
			}
			return got;
		}

		public double ProductionPerHour(Player p, string kind)
		{
			double sum = 0;
			foreach (Slot s in p.City.Slots.Values)
			{
				if (ResKind(s.Name) != kind) continue;
				double rate; ulong limit;
				ResRates(s, out rate, out limit);
				sum += rate * 3600;
			}
			return sum;
		}

		// The client's instant price (CityProxy.GetInstantBuildRubyByProductRate): 80 gold an hour of time, and each
		// resource priced as the hours of production it stands for (production taken as at least 18000 an hour),
		// then discounted by max(0.5, 50000 / (50000 + cost)).
		public int InstantGold(Player p, double seconds, double food, double wood, double silver)
		{
			const double min = 18000, perHour = 80;
			double f = Math.Max(min, ProductionPerHour(p, "food"));
			double w = Math.Max(min, ProductionPerHour(p, "wood"));
			double s = Math.Max(min, ProductionPerHour(p, "silver"));
			int timeCost = (int)Math.Ceiling(seconds * perHour / 3600);
			int resCost = (int)Math.Ceiling(food * perHour / f + wood * perHour / w + silver * perHour / s);
			int cost = timeCost + resCost;
			return (int)Math.Ceiling(cost * Discount(cost));
		}

		public static double Discount(int gold)
		{
			return Math.Max(0.5, 50000d / (50000 + gold));
		}

		// JobProxy.GetInstantFinishRuby: 80 gold an hour of the time left, discounted; building and research jobs
		// within the free speed-up window (300 s plus the VIP free_time) cost nothing.
		public int FinishGold(Player p, Job j, long now)
		{
			long left = (long)j.RunAt - now;
			if (left <= 0) return 0;
			if (IsBuilding(j.Kind) || j.Kind == JobKind.Research)
			{
				GdsRow vip = Vip(p);
				if (left <= 300 + (vip != null ? vip.Int("free_time") : 0)) return 0;
			}
			int gold = (int)Math.Ceiling(left * 80.0 / 3600);
			return (int)Math.Ceiling(gold * Discount(gold));
		}

		public uint EnergyLimit(Player p)
		{
			uint hall = MaxLevel(p, "hallofwar");
			GdsRow r = hall > 0 ? BuildingLevelRow("hallofwar", hall) : null;
			return r != null ? (uint)r.Int("stamina_limit") : 80;
		}

		public ulong Power(Player p)
		{
			ulong power = 0;
			foreach (Slot s in p.City.Slots.Values)
			{
				if (s.Level == 0) continue;
				GdsRow r = BuildingRow(s.Name, s.Level);
				if (r != null) power += (ulong)r.Int("power");
			}
			return power;
		}

		public ulong TroopCount(Player p)
		{
			ulong n = 0;
			foreach (var kv in p.Units) n += kv.Value;
			foreach (Job j in p.Jobs.Values) if (j.Kind == JobKind.Training) n += j.Quantity;
			return n + TeamTroops(p);
		}

		// TroopProxy.TroopCapacity: the troop_capacity of the first camp of each type, at its level.
		public ulong TroopCapacity(Player p)
		{
			ulong cap = 0;
			foreach (string t in TroopTypes)
			{
				Slot camp = null;
				foreach (Slot s in p.City.Slots.Values) if (s.Name == t + "camp") { camp = s; break; }
				if (camp == null || camp.Level == 0) continue;
				GdsRow r = BuildingLevelRow(camp.Name, camp.Level);
				if (r != null) cap += (ulong)r.Int("troop_capacity");
			}
			return cap;
		}

		// Experience raises the lord's level while the next level's total (player_level.player_exp) is reached;
		// a new level's level_reward is claimed as its level gift (ClaimLevelGift).
		public void AddExp(Player p, ulong exp)
		{
			p.Exp += exp;
			while (true)
			{
				GdsRow next = Gds["player_level"].By("player_lv", p.Level + 1);
				if (next == null || p.Exp < (ulong)next.Int("player_exp")) break;
				p.Level++;
			}
		}

		// Drops written "type|name|quantity" with the proto ItemType numbers.
		public void Give(Player p, List<string[]> drops)
		{
			foreach (string[] d in drops)
			{
				if (d.Length < 3) continue;
				int type, qty;
				if (!int.TryParse(d[0], out type) || !int.TryParse(d[2], out qty)) continue;
				switch ((ItemType)type)
				{
					case ItemType.ITEM_NORMAL: p.Items[d[1]] = ItemCount(p, d[1]) + qty; break;
					case ItemType.ITEM_FOOD: p.City.Food += (ulong)qty; break;
					case ItemType.ITEM_WOOD: p.City.Wood += (ulong)qty; break;
					case ItemType.ITEM_SILVER: p.City.Silver += (ulong)qty; break;
					case ItemType.ITEM_GOLD: p.Gold += (ulong)qty; break;
					case ItemType.ITEM_GENERAL_FRAGMENTS: AddFragments(p, d[1], qty); break;
					case ItemType.ITEM_GENERAL:
						if (p.Generals.Exists(g => g.name == d[1])) { GiveOwnedGeneral(p, d[1]); break; }
						GdsRow stats = Gds["general_stats"].By("general_name", d[1]);
						if (stats != null) p.Generals.Add(NewGeneral(p, stats));
						break;
				}
			}
		}

		#endregion

		#region quests

		// A quest is open once its dependence is claimed; it is done (claimable) when the state meets its target.
		public void QuestState(Player p, out List<uint> done, out List<RpOnGoingQuest> open)
		{
			done = new List<uint>();
			open = new List<RpOnGoingQuest>();
			foreach (GdsRow q in Gds["quest"].Rows)
			{
				uint id = (uint)q.Int("quest_id");
				if (p.ClaimedQuests.Contains(id)) continue;
				int dep = q.Int("quest_dependence");
				if (dep != 0 && !p.ClaimedQuests.Contains((uint)dep)) continue;
				uint progress;
				if (QuestMet(p, q, out progress)) done.Add(id);
				else open.Add(new RpOnGoingQuest { questId = id, completedCount = progress });
			}
		}

		bool QuestMet(Player p, GdsRow q, out uint progress)
		{
			string target = q.Str("quest_target");
			int p1 = q.Int("quest_target_param1"), p2 = q.Int("quest_target_param2");
			long have;
			int need;
			switch (q.Str("quest_type"))
			{
				case "build": have = MaxLevel(p, target) >= p1 ? 1 : 0; need = 1; break;
				case "train":
					ulong trained;
					p.Trained.TryGetValue(target + "|" + p1, out trained);
					have = (long)trained; need = p2 > 0 ? p2 : p1; break;
				case "player_level": have = p.Level; need = p1; break;
				case "research": have = ResearchLevel(p, target); need = p1; break;
				case "general_level":
					have = 0;
					foreach (General g in p.Generals) have = Math.Max(have, g.level);
					need = p1; break;
				default: progress = 0; return false;
			}
			progress = (uint)Math.Min(have, need);
			return have >= need;
		}

		#endregion

		#region jobs

		public Job AddJob(Player p, JobKind kind, string args, uint seconds, long now)
		{
			var j = new Job { Id = NewId("j"), Kind = kind, Args = args, Duration = Math.Max(1u, seconds), RunAt = (ulong)now + Math.Max(1u, seconds) };
			p.Jobs[j.Id] = j;
			return j;
		}

		// A building's job: an outer city's (slots from 10000, OuterSlot) apart from the city's builders.
		public static JobKind BuildingKind(uint slot) { return slot >= 10000 ? JobKind.SatelliteCityBuilding : JobKind.Building; }

		public static bool IsBuilding(JobKind kind) { return kind == JobKind.Building || kind == JobKind.SatelliteCityBuilding; }

		public Job JobOf(Player p, JobKind kind, Predicate<Job> match = null)
		{
			foreach (Job j in p.Jobs.Values)
				if (j.Kind == kind && (match == null || match(j))) return j;
			return null;
		}

		public List<Job> DueJobs(Player p, long now)
		{
			var due = new List<Job>();
			foreach (Job j in p.Jobs.Values) if ((long)j.RunAt <= now) due.Add(j);
			due.Sort((a, b) => a.RunAt.CompareTo(b.RunAt));
			return due;
		}

		// The job's effect, and the job gone.
		public void Finish(Player p, Job j, long now)
		{
			p.Jobs.Remove(j.Id);
			switch (j.Kind)
			{
				case JobKind.Building:
				case JobKind.SatelliteCityBuilding:
					LevelUp(p, p.City.Slots[j.Slot], now);
					break;
				case JobKind.Training:
					AddUnits(p, j.Troop, j.TroopLevel, j.Quantity);
					break;
				case JobKind.Research:
					p.Research[j.Research] = ResearchLevel(p, j.Research) + 1;
					break;
			}
		}

		public void LevelUp(Player p, Slot s, long now)
		{
			Settle(s, now);
			s.Level++;
			if (s.BuildingId.Length == 0) s.BuildingId = NewId("b");
			GdsRow r = BuildingRow(s.Name, s.Level);
			if (r != null) AddExp(p, (ulong)r.Int("exp"));
		}

		public void AddUnits(Player p, string troop, int level, ulong qty)
		{
			string key = troop + "|" + level;
			ulong n;
			p.Units.TryGetValue(key, out n);
			p.Units[key] = n + qty;
			p.Trained.TryGetValue(key, out n);
			p.Trained[key] = n + qty;
		}

		#endregion
	}
}
