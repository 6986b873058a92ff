// Game server stand-in: the lord's economy beyond the city: the shared general exp pool, growth points and skill points,
// general fragments and the illustration book, the black market, and the squads (march teams) with the troops they hold.
// The rules are the client's (GeneralProxy, GeneralFragmentProxy, PlayerProxy, MarchTeamProxy, BlackMarketShopMediator)
// with the numbers from the GDS tables; stats use the client's own formula (HardcodeGameFormula).
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using proto_structs;

	public partial class Player
	{
		public long ShareExp;            // exp pool the generals level up from
		public long GrowthPoint;         // paid for enhances and in the black market
		public uint SkillPoints;         // stored skill points as of SkillPointAt
		public long SkillPointAt;        // s; 0: since the lord was made
		public uint SkillBuyTimes;       // skill point purchases on SkillBuyDay
		public string SkillBuyDay = "";
		public readonly SortedDictionary<string, int> Fragments = new SortedDictionary<string, int>(StringComparer.Ordinal);
		public readonly SortedSet<string> Collected = new SortedSet<string>(StringComparer.Ordinal); // illustration book
		public BlackMarket Market;
		public readonly List<MarchTeam> Teams = new List<MarchTeam>();
	}

	public partial class City
	{
		public string DefenseTeamId = "";
	}

	public class BlackMarket
	{
		public readonly List<BlackMarketItem> Items = new List<BlackMarketItem>();
		public uint LastRefreshTime;     // s, of the last free (timed) refresh
		public uint RefreshTimes;        // paid refreshes on Day
		public string Day = "";
	}

	public partial class GameState
	{
		public const int MaxEnhanceTimes = 50;     // GeneralProxy.MAX_ENHANCE_TIMES
		public const int MaxEvolveTimes = 5;       // GeneralProxy.MAX_EVOLVE_TIMES
		public const int SquadUnitCount = 5;       // SquadCenterView.SQUAD_UNIT_COUNT
		public const int FreeMarketRefresh = 21600; // BlackMarketShopMediator.CheckIsFree, s
		public const int MarketSize = 6;
		public const int ReturnGoldType = 7;       // GeneralReborn.ConsumeTypeGold

		static readonly HardcodeGameFormula s_Formula = new HardcodeGameFormula();
		readonly Random m_Random = new Random();

		public static string Today { get { return DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); } }

		#region generals

		public GdsRow GeneralStats(string name) { return Gds["general_stats"].By("general_name", name ?? ""); }

		public General OwnGeneral(Player p, string id)
		{
			General g = p.Generals.Find(x => x.id == id);
			if (g == null) throw new RuleException("No such general.");
			return g;
		}

		public void CheckUnlocked(Player p, string function)
		{
			GdsRow row = Gds["function_unlock"].By("unlock_function", function);
			if (row != null && (int)p.Level < row.Int("player_level"))
				throw new RuleException("Unlocked at lord level " + row.Int("player_level") + ".");
		}

		// GeneralProxy.MaxGeneralLevel: the rows of general_level.
		public int MaxGeneralLevel { get { return Gds["general_level"].Rows.Count; } }

		GdsRow EvolveRow(int level, int quality) { return Gds["general_evolve"].By("generl_revolution_level", level, "general_quality", quality); }
		GdsRow GrowthRow(int level, int quality) { return Gds["general_growth"].By("generl_gowth_level", level, "general_quality", quality); }

		// GeneralFinalInfo.GetFinalLeadership: the base of the level, plus the evolve's increase.
		public uint Leadership(General g)
		{
			GdsRow s = GeneralStats(g.name);
			if (s == null) return 0;
			int q = s.Int("general_quality");
			int baseL = s_Formula.CalculateGeneralBaseLeadership(s.Int("initial_leadership"), (float)s.Num("coefficient_leadership"), q, g.level);
			GdsRow ev = g.evolveTimes > 0 ? EvolveRow(g.evolveTimes, q) : null;
			return (uint)s_Formula.CalculateGeneralFinalLeadership(baseL, ev != null ? ev.Int("increase_leadership") : 0);
		}

		// A general after a change: skills its level unlocks open at level 1, the leadership follows.
		public void Refresh(General g)
		{
			GdsRow s = GeneralStats(g.name);
			if (s != null)
				foreach (string[] info in s.Structs("skill_information"))
				{
					uint pos, unlock;
					if (info.Length < 3 || !uint.TryParse(info[0], out pos) || !uint.TryParse(info[2], out unlock)) continue;
					GeneralSkillInfo si = g.skillInfos.Find(x => x.pos == pos);
					if (si == null) g.skillInfos.Add(si = new GeneralSkillInfo { pos = pos });
					if (si.level == 0 && unlock <= (uint)g.level) si.level = 1;
				}
			g.finalLeaderShip = Leadership(g);
		}

		public int SkillId(General g, uint pos)
		{
			GdsRow s = GeneralStats(g.name);
			if (s != null)
				foreach (string[] info in s.Structs("skill_information"))
					if (info.Length >= 2 && info[0] == pos.ToString(CultureInfo.InvariantCulture)) return int.Parse(info[1], CultureInfo.InvariantCulture);
			return 0;
		}

		// Pours the exp pool into the general: as many levels as it pays for, up to the lord's level and the last row.
		public int LevelUp(Player p, General g)
		{
			if (g.level >= MaxGeneralLevel) throw new RuleException("The general is at the highest level.");
			if (g.level >= (int)p.Level) throw new RuleException("A general can't rise above the lord's level.");
			if (p.ShareExp <= 0) throw new RuleException("No general exp to give.");
			int from = g.level;
			while (p.ShareExp > 0 && g.level < MaxGeneralLevel && g.level < (int)p.Level)
			{
				long need = Gds["general_level"].By("general_lv", g.level + 1).Int("general_exp");
				long take = Math.Min(p.ShareExp, need - g.curexp);
				g.curexp += take;
				p.ShareExp -= take;
				if (g.curexp < need) break;
				g.level++;
				g.curexp = 0;
			}
			Refresh(g);
			return g.level - from;
		}

		// GeneralProxy.RefreshGeneralUpgradeFlag: enhance while below the level the next evolve needs, paying growth points.
		public void Enhance(Player p, General g)
		{
			CheckUnlocked(p, "general_enhance");
			int q = GeneralStats(g.name).Int("general_quality");
			if (g.enhanseTimes >= MaxEnhanceTimes) throw new RuleException("The general is fully enhanced.");
			if (g.evolveTimes < MaxEvolveTimes)
			{
				GdsRow ev = EvolveRow(g.evolveTimes + 1, q);
				if (ev != null && g.enhanseTimes >= ev.Int("generl_revolution_need_gowth_level")) throw new RuleException("Evolve the general first.");
			}
			GdsRow next = GrowthRow(g.enhanseTimes + 1, q);
			if (next == null) throw new RuleException("The general is fully enhanced.");
			long cost = next.Int("generl_gowth_need_value");
			if (p.GrowthPoint < cost) throw new RuleException("Not enough growth points: needs " + cost + ".");
			p.GrowthPoint -= cost;
			g.enhanseTimes++;
			Refresh(g);
		}

		// The evolve once enhanced to its level: fragments of the general and the items of the row.
		public void Evolve(Player p, General g)
		{
			CheckUnlocked(p, "general_enhance");
			int q = GeneralStats(g.name).Int("general_quality");
			GdsRow ev = g.evolveTimes < MaxEvolveTimes ? EvolveRow(g.evolveTimes + 1, q) : null;
			if (ev == null) throw new RuleException("The general is fully evolved.");
			int needLevel = ev.Int("generl_revolution_need_gowth_level");
			if (g.enhanseTimes != needLevel) throw new RuleException("Enhance the general to " + needLevel + " first.");
			string frag = g.name + "_fragment";
			int frags = ev.Int("general_revolution_fragment_need");
			if (FragmentCount(p, frag) < frags) throw new RuleException("Needs " + frags + " fragments of the general.");
			foreach (var item in ev.Pairs("generl_revolution_item_need"))
				if (ItemCount(p, item.Key) < item.Value) throw new RuleException("Needs " + item.Value + " " + item.Key + ".");
			TakeFragments(p, frag, frags);
			foreach (var item in ev.Pairs("generl_revolution_item_need")) TakeItem(p, item.Key, item.Value);
			g.evolveTimes++;
			Refresh(g);
		}

		// Raises the skills by the levels asked, each step paid from general_skill (the next level's row), not above the general's level.
		public void UpgradeSkills(Player p, General g, IEnumerable<GeneralSkillInfo> incr, long now)
		{
			CheckUnlocked(p, "general_skill");
			long points = 0, silver = 0;
			var to = new Dictionary<uint, uint>();
			foreach (GeneralSkillInfo i in incr)
			{
				GeneralSkillInfo si = g.skillInfos.Find(x => x.pos == i.pos);
				if (si == null || si.level == 0) throw new RuleException("That skill is not unlocked yet.");
				if (i.level == 0) continue;
				uint target = si.level + i.level;
				if (target > (uint)g.level) throw new RuleException("A skill can't rise above the general's level.");
				int id = SkillId(g, i.pos);
				for (uint l = si.level + 1; l <= target; l++)
				{
					GdsRow row = Gds["general_skill"].By("skill_id", id, "skill_level", l);
					if (row == null) throw new RuleException("The skill is at its highest level.");
					points += row.Int("skill_point_cost");
					silver += row.Int("silver_cost");
				}
				to[i.pos] = target;
			}
			if (to.Count == 0) throw new RuleException("Choose a skill to raise.");
			if (p.City.Silver < (ulong)silver) throw new RuleException("Not enough silver: needs " + silver + ".");
			SpendSkillPoints(p, (uint)points, now);
			p.City.Silver -= (ulong)silver;
			foreach (var kv in to) g.skillInfos.Find(x => x.pos == kv.Key).level = kv.Value;
		}

		// GeneralProxy.Rebornable / GetRebornCompensation.
		public bool Rebornable(General g)
		{
			return g.level > 1 || g.skillInfos.Exists(s => s.level > 1) || g.enhanseTimes > 0 || g.evolveTimes > 0;
		}

		public class RebornInfo { public ulong Exp, Growth, Silver, Fragment; public Dictionary<string, ulong> Items = new Dictionary<string, ulong>(); public ulong Gold; }

		public RebornInfo RebornCompensation(General g)
		{
			GdsRow s = GeneralStats(g.name);
			int q = s.Int("general_quality");
			GdsRow rb = Gds["general_reborn"].By("general_quality", q);
			var info = new RebornInfo();
			ulong exp = 0;
			for (int i = 1; i <= g.level; i++) exp += (ulong)Gds["general_level"].By("general_lv", i).Int("general_exp");
			exp += (ulong)g.curexp;
			info.Exp = Floor(exp, rb.Num("generl_reborn_exp_multiply"));
			ulong growth = 0;
			for (int i = 1; i <= g.enhanseTimes; i++) growth += (ulong)GrowthRow(i, q).Int("generl_gowth_need_value");
			info.Growth = Floor(growth, rb.Num("generl_reborn_growth_multiply"));
			ulong silver = 0;
			foreach (GeneralSkillInfo si in g.skillInfos)
				for (int i = 2; i < si.level + 1; i++)
				{
					GdsRow sl = Gds["general_skill_levelup"].By("skill_level", i);
					if (sl != null) silver += (ulong)sl.Int("silver_cost");
				}
			info.Silver = Floor(silver, rb.Num("generl_reborn_silver_multiply"));
			ulong frag = 0;
			var items = new Dictionary<string, int>();
			for (int i = 1; i <= g.evolveTimes; i++)
			{
				GdsRow ev = EvolveRow(i, q);
				frag += (ulong)ev.Int("general_revolution_fragment_need");
				foreach (var item in ev.Pairs("generl_revolution_item_need"))
					items[item.Key] = (items.ContainsKey(item.Key) ? items[item.Key] : 0) + item.Value;
			}
			info.Fragment = Floor(frag, rb.Num("generl_reborn_fragment_multiply"));
			foreach (var kv in items) info.Items[kv.Key] = Floor((ulong)kv.Value, rb.Num("generl_reborn_item_multiply"));
			foreach (string[] c in rb.Structs("generl_reborn_consume"))
				if (c.Length >= 3 && c[0] == ReturnGoldType.ToString(CultureInfo.InvariantCulture)) info.Gold += ulong.Parse(c[2], CultureInfo.InvariantCulture);
			return info;
		}

		// As the client's Mathf.Floor of a float product.
		static ulong Floor(ulong v, double mul) { return (ulong)Math.Floor(v * (float)mul); }

		// The general back to level 1, paid in gold; what was put into it comes back scaled by general_reborn.
		public RebornInfo Reborn(Player p, General g)
		{
			if (!Rebornable(g)) throw new RuleException("The general has nothing to give back.");
			RebornInfo info = RebornCompensation(g);
			PayGold(p, info.Gold);
			p.ShareExp += (long)info.Exp;
			p.GrowthPoint += (long)info.Growth;
			p.City.Silver += info.Silver;
			if (info.Fragment > 0) AddFragments(p, g.name + "_fragment", (int)info.Fragment);
			foreach (var kv in info.Items) if (kv.Value > 0) p.Items[kv.Key] = ItemCount(p, kv.Key) + (int)kv.Value;
			g.level = 1; g.curexp = 0; g.enhanseTimes = 0; g.evolveTimes = 0;
			foreach (GeneralSkillInfo si in g.skillInfos) si.level = 0;
			Refresh(g);
			// A general in a squad keeps no more troops than it now leads; the rest go back to the camp.
			if (g.unitQty > g.finalLeaderShip)
			{
				AddAvailable(p, g.unitType, g.unitLevel, g.unitQty - g.finalLeaderShip);
				g.unitQty = g.finalLeaderShip;
			}
			return info;
		}

		#endregion

		#region fragments and the illustration book

		public int FragmentCount(Player p, string name)
		{
			int n;
			return p.Fragments.TryGetValue(name ?? "", out n) ? n : 0;
		}

		public void AddFragments(Player p, string name, int qty) { p.Fragments[name] = FragmentCount(p, name) + qty; }

		public void TakeFragments(Player p, string name, int qty)
		{
			int have = FragmentCount(p, name);
			if (have < qty) throw new RuleException("Not enough " + name + ".");
			if (have == qty) p.Fragments.Remove(name); else p.Fragments[name] = have - qty;
		}

		GdsRow FragmentRow(string name)
		{
			GdsRow row = Gds["general_fragment_state"].By("general_fragment_name", name ?? "");
			if (row == null) throw new RuleException("No fragment " + name + ".");
			return row;
		}

		// GeneralFragmentProxy.UpdateComposableFlag: enough fragments for a general not owned yet.
		public General Composite(Player p, string fragment)
		{
			GdsRow row = FragmentRow(fragment);
			string general = row.Str("fragment_matching_general");
			if (p.Generals.Exists(g => g.name == general)) throw new RuleException("You already have " + general + ".");
			int need = row.Int("generl_exchange_fragment");
			if (FragmentCount(p, fragment) < need) throw new RuleException("Needs " + need + " fragments.");
			GdsRow stats = GeneralStats(general);
			if (stats == null) throw new RuleException("No general " + general + ".");
			TakeFragments(p, fragment, need);
			General ng = NewGeneral(p, stats);
			p.Generals.Add(ng);
			return ng;
		}

		// GeneralProxy.GetGeneralListForDecompose: level 1, opening skills at level 1, at most one enhance, in no squad.
		public bool Decomposable(General g)
		{
			if (g.level > 1 || g.enhanseTimes > 1 || g.teamPosition >= 0) return false;
			GdsRow s = GeneralStats(g.name);
			foreach (string[] info in s.Structs("skill_information"))
			{
				if (info.Length < 3 || int.Parse(info[2], CultureInfo.InvariantCulture) > 1) continue;
				GeneralSkillInfo si = g.skillInfos.Find(x => x.pos.ToString(CultureInfo.InvariantCulture) == info[0]);
				if (si != null && si.level > 1) return false;
			}
			return true;
		}

		// GeneralFragmentProxy.PredictDecompose: a general is worth its exchange count of fragments, each fragment its value.
		public long Decompose(Player p, IList<string> generalIds, IList<string> fragments)
		{
			var gens = new List<General>();
			long gain = 0;
			foreach (string id in generalIds)
			{
				General g = OwnGeneral(p, id);
				if (!Decomposable(g)) throw new RuleException(g.name + " can't be decomposed.");
				GdsRow fs = Gds["general_fragment_state"].By("fragment_matching_general", g.name);
				if (fs == null) throw new RuleException(g.name + " can't be decomposed.");
				gain += (long)fs.Int("generl_exchange_fragment") * fs.Int("general_fragment_value");
				gens.Add(g);
			}
			foreach (string f in fragments)
			{
				int n = FragmentCount(p, f);
				if (n <= 0) throw new RuleException("You have no " + f + ".");
				gain += (long)FragmentRow(f).Int("general_fragment_value") * n;
			}
			if (gens.Count == 0 && fragments.Count == 0) throw new RuleException("Choose what to decompose.");
			foreach (General g in gens) p.Generals.Remove(g);
			foreach (string f in fragments) p.Fragments.Remove(f);
			p.GrowthPoint += gain;
			return gain;
		}

		// Every general the lord has had stays in the book.
		public SortedSet<string> Collection(Player p)
		{
			foreach (General g in p.Generals) p.Collected.Add(g.name);
			return p.Collected;
		}

		#endregion

		#region skill points

		// PlayerProxy.SKILL_POINT_SPAWN_COOLDOWN, s.
		public long SkillPointCooldown
		{
			get
			{
				GdsRow r = Gds["parameter"].By("parameter_name", "skill_colddown");
				return r != null && r.Int("parameter_value") > 0 ? r.Int("parameter_value") : 180;
			}
		}

		// GameUtils.GetSkillPointPoolCapacity: the officer quarter's increase_skill_point plus the VIP skill_count_limit.
		public uint SkillPointCapacity(Player p)
		{
			GdsRow oq = BuildingLevelRow("officerquarter", MaxLevel(p, "officerquarter"));
			GdsRow vip = Vip(p);
			return (uint)((oq != null ? oq.Int("increase_skill_point") : 0) + (vip != null ? vip.Int("skill_count_limit") : 0));
		}

		public long SkillPointStart(Player p) { return p.SkillPointAt > 0 ? p.SkillPointAt : p.CreateAt; }

		// PlayerProxy.GetCurrentSkillPoint: stored plus one a cooldown since, never above the capacity.
		public uint CurrentSkillPoints(Player p, long now)
		{
			long grown = Math.Max(0, now - SkillPointStart(p)) / SkillPointCooldown;
			return (uint)Math.Min(SkillPointCapacity(p), p.SkillPoints + grown);
		}

		// Settles the points to now (keeping the part of a cooldown already run) and spends some.
		public void SpendSkillPoints(Player p, uint cost, long now)
		{
			uint cur = CurrentSkillPoints(p, now);
			if (cur < cost) throw new RuleException("Not enough skill points: needs " + cost + ".");
			long start = SkillPointStart(p);
			if (cur >= SkillPointCapacity(p)) p.SkillPointAt = now;
			else p.SkillPointAt = start + (cur - p.SkillPoints) * SkillPointCooldown;
			p.SkillPoints = cur - cost;
		}

		public uint SkillBuyTimesToday(Player p)
		{
			if (p.SkillBuyDay != Today) { p.SkillBuyDay = Today; p.SkillBuyTimes = 0; }
			return p.SkillBuyTimes;
		}

		// SkillPointMediator: the VIP level allows buy_skillpoint_time purchases a day, each priced by general_skill_buy;
		// a purchase fills the pool.
		public ulong BuySkillPoints(Player p, long now)
		{
			uint times = SkillBuyTimesToday(p);
			GdsRow vip = Vip(p);
			int limit = vip != null ? vip.Int("buy_skillpoint_time") : 0;
			if (times >= limit) throw new RuleException("No skill point purchases left today; a higher VIP level allows more.");
			GdsRow price = Gds["general_skill_buy"].By("general_skill_buy_counts", times + 1);
			if (price == null) throw new RuleException("No skill point purchases left today.");
			uint cap = SkillPointCapacity(p);
			if (CurrentSkillPoints(p, now) >= cap) throw new RuleException("The skill points are full.");
			ulong gold = (ulong)price.Int("general_skill_buy_price");
			PayGold(p, gold);
			p.SkillPoints = cap;
			p.SkillPointAt = now;
			p.SkillBuyTimes = times + 1;
			return gold;
		}

		#endregion

		#region black market

		public BlackMarket Market(Player p, long now)
		{
			if (p.Market == null)
			{
				p.Market = new BlackMarket { LastRefreshTime = (uint)now, Day = Today };
				FillMarket(p.Market);
			}
			if (p.Market.Day != Today) { p.Market.Day = Today; p.Market.RefreshTimes = 0; }
			return p.Market;
		}

		// Wares drawn by ware_weight without repeats, at off_price when set.
		void FillMarket(BlackMarket m)
		{
			m.Items.Clear();
			var pool = new List<GdsRow>(Gds["mystery_shop"].Rows);
			while (m.Items.Count < MarketSize && pool.Count > 0)
			{
				int total = 0;
				foreach (GdsRow r in pool) total += Math.Max(1, WareField(r, 3));
				int pick = m_Random.Next(total);
				GdsRow chosen = pool[pool.Count - 1];
				foreach (GdsRow r in pool)
				{
					pick -= Math.Max(1, WareField(r, 3));
					if (pick < 0) { chosen = r; break; }
				}
				pool.Remove(chosen);
				int price = chosen.Int("off_price") > 0 ? chosen.Int("off_price") : chosen.Int("coin_price");
				m.Items.Add(new BlackMarketItem { key = chosen.Str("ware_id"), price = (uint)price });
			}
		}

		// ware_content: type|name|quantity|weight.
		static string[] Ware(GdsRow r) { return r.Str("ware_content").Split('|'); }
		static int WareField(GdsRow r, int i) { string[] w = Ware(r); int v; return w.Length > i && int.TryParse(w[i], out v) ? v : 0; }

		// Buys quantity of the ware at a position of the list: ware_quantity in stock, paid in gold (coin_price_type 2) or growth points.
		public string BuyWare(Player p, int position, uint quantity, long now)
		{
			CheckUnlocked(p, "mystery_shop");
			BlackMarket m = Market(p, now);
			if (position < 0 || position >= m.Items.Count) throw new RuleException("No such ware.");
			if (quantity == 0) throw new RuleException("Buy at least one.");
			BlackMarketItem it = m.Items[position];
			GdsRow row = Gds["mystery_shop"].By("ware_id", it.key);
			string[] w = Ware(row);
			int type = WareField(row, 0);
			string name = w.Length > 1 ? w[1] : "";
			if (it.currentBuyQuantity + quantity > (uint)WareField(row, 2)) throw new RuleException("Sold out.");
			if (type == 2 && (quantity > 1 || p.Generals.Exists(g => g.name == name))) throw new RuleException("You already have " + name + ".");
			ulong cost = (ulong)it.price * quantity;
			if (row.Int("coin_price_type") == 2) PayGold(p, cost);
			else
			{
				if (p.GrowthPoint < (long)cost) throw new RuleException("Not enough growth points: needs " + cost + ".");
				p.GrowthPoint -= (long)cost;
			}
			switch (type)
			{
				case 1: p.Items[name] = ItemCount(p, name) + (int)quantity; break;
				case 2: p.Generals.Add(NewGeneral(p, GeneralStats(name))); break;
				case 3: AddFragments(p, name, (int)quantity); break;
				case 4: p.City.Food += quantity; break;
				case 5: p.City.Wood += quantity; break;
				case 6: p.City.Silver += quantity; break;
				default: p.Gold += quantity; break;
			}
			it.currentBuyQuantity += quantity;
			return name;
		}

		// A free refresh once FreeMarketRefresh s have passed since the last one; else a paid one, as many a day as the VIP
		// level's mystery_shop_refresh_time, priced by mystery_shop_refresh.
		public ulong RefreshMarket(Player p, bool free, long now)
		{
			CheckUnlocked(p, "mystery_shop");
			BlackMarket m = Market(p, now);
			ulong gold = 0;
			if (free)
			{
				if (now - m.LastRefreshTime <= FreeMarketRefresh) throw new RuleException("The free refresh is not ready yet.");
				m.LastRefreshTime = (uint)now;
			}
			else
			{
				GdsRow vip = Vip(p);
				int limit = vip != null ? vip.Int("mystery_shop_refresh_time") : 0;
				GdsRow price = Gds["mystery_shop_refresh"].By("refresh_counts", m.RefreshTimes + 1);
				if (m.RefreshTimes >= limit || price == null) throw new RuleException("No refreshes left today; a higher VIP level allows more.");
				gold = (ulong)price.Int("refresh_price");
				PayGold(p, gold);
				m.RefreshTimes++;
			}
			FillMarket(m);
			return gold;
		}

		#endregion

		#region squads

		public MarchTeam Team(Player p, string id)
		{
			MarchTeam t = p.Teams.Find(x => x.marchTeamId == id);
			if (t == null) throw new RuleException("No such squad.");
			return t;
		}

		// MarchTeamProxy.ActiveSquadCount: the hall of war's squad_count.
		public int SquadCount(Player p)
		{
			GdsRow r = BuildingLevelRow("hallofwar", MaxLevel(p, "hallofwar"));
			return r != null ? r.Int("squad_count") : 0;
		}

		// TroopProxy.GetDismissFood: half the training food comes back.
		public ulong DismissFood(string type, int level, ulong count)
		{
			GdsRow row = TroopRow(type, level);
			return row == null ? 0 : (ulong)Math.Floor(row.Int("need_food") * (float)count * 0.5f);
		}

		public ulong TeamTroops(Player p)
		{
			ulong n = 0;
			foreach (MarchTeam t in p.Teams) foreach (General g in t.generalList) n += g.unitQty;
			return n;
		}

		public ulong Available(Player p, string type, int level)
		{
			ulong n;
			return p.Units.TryGetValue(type + "|" + level, out n) ? n : 0;
		}

		void AddAvailable(Player p, string type, int level, ulong qty)
		{
			if (string.IsNullOrEmpty(type) || qty == 0) return;
			p.Units[type + "|" + level] = Available(p, type, level) + qty;
		}

		public MarchTeam CreateTeam(Player p, uint position, IList<GeneralInMarchTeam> conf)
		{
			if (position >= (uint)SquadCount(p)) throw new RuleException("That squad is locked: build up the hall of war.");
			if (p.Teams.Exists(t => t.position == position)) throw new RuleException("There is a squad there already.");
			var team = new MarchTeam { marchTeamId = NewId("t"), cityId = p.City.Id, status = MarchTeamStatus.TEAM_IDLE, position = position };
			ConfigureTeam(p, team, conf);
			p.Teams.Add(team);
			return team;
		}

		// Each general named goes to its position with the troops given: its old troops go back to the camp first, the new
		// ones come out of the camp, no more than it leads. Checked whole before anything changes.
		public void ConfigureTeam(Player p, MarchTeam team, IList<GeneralInMarchTeam> conf)
		{
			if (team.status != MarchTeamStatus.TEAM_IDLE) throw new RuleException("The squad is away; it can be changed when it is back.");
			if (conf.Count == 0) throw new RuleException("Choose a general.");
			var free = new Dictionary<string, ulong>(p.Units);
			var moved = new List<General>();
			foreach (GeneralInMarchTeam c in conf)
			{
				General g = OwnGeneral(p, c.generalId);
				if (moved.Contains(g)) throw new RuleException("A general is named twice.");
				if (c.teamPosition >= SquadUnitCount) throw new RuleException("No such place in a squad.");
				MarchTeam other = p.Teams.Find(t => t.generalList.Contains(g));
				if (other != null && other != team) throw new RuleException(g.name + " is in another squad.");
				if (g.unitQty > 0) free[g.unitType + "|" + g.unitLevel] = (free.ContainsKey(g.unitType + "|" + g.unitLevel) ? free[g.unitType + "|" + g.unitLevel] : 0) + g.unitQty;
				moved.Add(g);
			}
			var places = new Dictionary<uint, General>();
			foreach (General g in team.generalList) if (!moved.Contains(g)) places[(uint)g.teamPosition] = g;
			foreach (GeneralInMarchTeam c in conf)
			{
				General g = OwnGeneral(p, c.generalId);
				if (places.ContainsKey(c.teamPosition)) throw new RuleException("That place in the squad is taken.");
				places[c.teamPosition] = g;
				if (c.unitQty == 0) continue;
				string type = (c.unitType ?? "").ToLowerInvariant();
				if (TroopRow(type, c.unitLevel) == null) throw new RuleException("No troop " + c.unitType + " of level " + c.unitLevel + ".");
				if (c.unitQty > Leadership(g)) throw new RuleException(g.name + " leads at most " + Leadership(g) + " troops.");
				string key = type + "|" + c.unitLevel;
				ulong have = free.ContainsKey(key) ? free[key] : 0;
				if (have < c.unitQty) throw new RuleException("Not enough troops: " + have + " " + type + " of level " + c.unitLevel + ".");
				free[key] = have - c.unitQty;
			}
			// Changed as checked.
			p.Units.Clear();
			foreach (var kv in free) if (kv.Value > 0) p.Units[kv.Key] = kv.Value;
			foreach (GeneralInMarchTeam c in conf)
			{
				General g = OwnGeneral(p, c.generalId);
				// The troop kind stays with the general even at 0 (MilitaryOverviewMediator looks every squad general's up).
				string type = (c.unitType ?? "").ToLowerInvariant();
				bool known = TroopRow(type, c.unitLevel) != null;
				g.teamPosition = (int)c.teamPosition;
				g.unitQty = c.unitQty;
				g.unitType = known ? type : "";
				g.unitLevel = known ? c.unitLevel : 0;
				if (!team.generalList.Contains(g)) team.generalList.Add(g);
			}
			UpdateTeam(team);
		}

		// The general leaves the squad with its troops, which go back to the camp; an emptied squad is gone.
		public void DismissFromTeam(Player p, MarchTeam team, General g)
		{
			if (team.status != MarchTeamStatus.TEAM_IDLE) throw new RuleException("The squad is away; it can be changed when it is back.");
			if (!team.generalList.Contains(g)) throw new RuleException(g.name + " is not in that squad.");
			AddAvailable(p, g.unitType, g.unitLevel, g.unitQty);
			team.generalList.Remove(g);
			g.teamPosition = -1; g.unitQty = 0; g.unitType = ""; g.unitLevel = 0;
			if (team.generalList.Count == 0)
			{
				p.Teams.Remove(team);
				if (p.City.DefenseTeamId == team.marchTeamId) p.City.DefenseTeamId = "";
			}
			else UpdateTeam(team);
		}

		public void TeamOperation(Player p, MarchTeam team, MarchTeamOperation op)
		{
			switch (op)
			{
				case MarchTeamOperation.SET_DEFENCE: p.City.DefenseTeamId = team.marchTeamId; break;
				case MarchTeamOperation.CANCLE_DEFENCE: if (p.City.DefenseTeamId == team.marchTeamId) p.City.DefenseTeamId = ""; break;
				case MarchTeamOperation.SET_AUTO_REFILL: team.autoRefill = true; break;
				case MarchTeamOperation.CANCLE_AUTO_REFILL: team.autoRefill = false; break;
				default: throw new RuleException("Unknown squad operation.");
			}
		}

		// Power (MarchTeamProxy.GetSquadPower, without buffs and skills), load and speed (the slowest troop) of a squad.
		public void UpdateTeam(MarchTeam team)
		{
			double power = 0;
			ulong load = 0, speed = 0;
			double rangeMul = Multiplier("archer_range_multiplier"), generalMul = Multiplier("squadpower_multiplier");
			foreach (General g in team.generalList)
			{
				GdsRow tr = g.unitQty > 0 ? TroopRow(g.unitType, g.unitLevel) : null;
				GdsRow s = GeneralStats(g.name);
				if (tr == null || s == null) continue;
				int q = s.Int("general_quality");
				GdsRow ev = g.evolveTimes > 0 ? EvolveRow(g.evolveTimes, q) : null;
				GdsRow gr = g.enhanseTimes > 0 ? GrowthRow(g.enhanseTimes, q) : null;
				int grow = s_Formula.CalculateGeneralFinalEnhance(0, gr != null ? gr.Int("generl_gowth_value") : 0, ev != null ? ev.Int("increase_growrate") : 0);
				int gAtk = s_Formula.CalculateGeneralFinalAttack(s_Formula.CalculateGeneralBaseAttack(s.Int("initial_attack"), (float)s.Num("coefficient_attack"), q, g.level),
					ev != null ? ev.Int("increase_attack") : 0, grow, 0d);
				int gDef = s_Formula.CalculateGeneralFinalDefence(s_Formula.CalculateGeneralBaseDefence(s.Int("initial_defense"), (float)s.Num("coefficient_defense"), q, g.level),
					ev != null ? ev.Int("increase_defense") : 0, grow, 0d);
				int gLife = s_Formula.CalculateGeneralFinalLife(s_Formula.CalculateGeneralBaseLife(s.Int("initial_life"), (float)s.Num("coefficient_life"), q, g.level),
					ev != null ? ev.Int("increase_life") : 0, grow, 0d);
				double atk = s_Formula.CalculateTroopFinalAttack(tr.Int("txt_attack"), gAtk, g.level, 0, 0);
				double def = s_Formula.CalculateTroopFinalDefence(tr.Int("txt_defense"), gDef, g.level, 0, 0);
				double life = s_Formula.CalculateTroopFinalLife(tr.Int("txt_life"), gLife, g.level, 0, 0);
				double aspd = s_Formula.CalculateTroopFinalAttackSpeed(tr.Int("txt_attackspeed"), 0, g.level, 0, 0);
				double move = s_Formula.CalculateTroopFinalMoveSpeed(tr.Int("txt_movespeed"), 0, g.level, 0, 0);
				double range = s_Formula.CalculateTroopFinalRange(tr.Int("txt_range"), 0, g.level, 0, 0);
				power += g.unitType.Contains("archer")
					? s_Formula.CalculateSquadPower1((int)g.unitQty, g.level, life, atk, def, aspd, move, range, rangeMul, generalMul)
					: s_Formula.CalculateSquadPower2((int)g.unitQty, g.level, life, atk, def, aspd, move, range, generalMul);
				load += g.unitQty * (ulong)tr.Int("txt_load");
				speed = speed == 0 ? (ulong)tr.Int("txt_movespeed") : Math.Min(speed, (ulong)tr.Int("txt_movespeed"));
			}
			team.power = (ulong)power;
			team.load = load;
			team.speed = speed;
		}

		double Multiplier(string key)
		{
			GdsRow r = Gds["multiplier"].By("key", key);
			return r != null ? r.Num("value") : 1;
		}

		#endregion
	}
}
