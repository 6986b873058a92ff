// Game server stand-in: the lord's own record beyond the city (name changes, glory, gift codes, battle tallies), the
// rankings, the tournaments (scored from what the lords do while one runs), the frontier fortresses of each realm
// (border_fortress_rule, with their rounds on the clock), the outer cities, and the camp chosen at random.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using proto_structs;

	public partial class Player
	{
		public uint NameChangedTimes;
		public uint Feats, FeatsToday, FeatsLevel;  // glory (player_nobility)
		public long LastFeatsAwardAt;
		public long FeatsTodayAt;  // the last glory gained: FeatsToday counts from the refresh before it
		public uint Kills, Losses, AttackWins, AttackLosses, DefenseWins, DefenseLosses, Spies;
		public uint FortressScore;
		public readonly List<string> FortressClaimed = new List<string>();
		public readonly HashSet<string> GiftCodesUsed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		// The general experience and enhancements last credited to the tournaments (-1: not looked at yet).
		public long GeneralExpSeen = -1, EnhanceSeen = -1;
	}

	public partial class City
	{
		// The four outer cities (CityProxy.city.satelliteCities, positions 1..4).
		public readonly SatelliteCityType[] Satellites = new SatelliteCityType[4];
	}

	// A lord's alliance as the alliance job keeps it. Power, flags placed and camp, when the alliance job gives them, count
	// its members the server does not keep as players too; else they are taken from its player members.
	public class AllianceCard
	{
		public string Id = "", Name = "", Tag = "", Flag = "";
		public AllianceTitle Title;
		public ulong Power;
		public uint PlacedFlags;
		public CampType Camp = CampType.CAMP_TYPE_NONE;
	}

	public class Tournament
	{
		public TournamentInfo Info;
		public int[] TierMinLevel;  // the lord level each tier starts at
		public readonly Dictionary<string, double> Scores = new Dictionary<string, double>();  // by player id
	}

	public class Fortress
	{
		public string TileId;
		public CampType[] Camps;  // belongs_to: the two camps it lies between
		public int X, Y;
		public CampType TakenBy = CampType.CAMP_TYPE_NEUTRAL;
		public long TakenAt;
		public readonly List<FFortressUnit> Attackers = new List<FFortressUnit>();
		public readonly List<FFortressUnit> Defenders = new List<FFortressUnit>();
		public readonly List<FFortressLog> Logs = new List<FFortressLog>();  // newest first
	}

	public partial class GameState
	{
		public const int NameMin = 3;     // PlayerRenameDialog.CheckPlayerName
		public const int NameMax = 24;
		public const int RankListMax = 100;  // RankListProxy.MaxRankCount
		public const int GloryRefreshHour = 4;  // PlayerProxy.GloryRewardRefreshTime
		// PlayerInfoProxy's default icons.
		static readonly string[] DefaultIconKeys = { "01", "02", "03", "04", "05", "06", "07" };

		// Gift codes and what each gives (type|name|quantity;...); each lord may use a code once.
		public readonly Dictionary<string, string> GiftCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "WELCOME", "7|gold|100;1|speedup_5m|1" },
		};

		// The alliance of a lord and the alliances of a realm: the alliance job fills these in its part; without it, none.
		partial void AllianceOf(Player p, ref AllianceCard card);
		partial void AlliancesOf(uint realmId, List<AllianceCard> into);

		#region lords

		IEnumerable<Player> Lords(uint realmId)
		{
			foreach (Account a in m_ByUser.Values)
			{
				Player p;
				if (a.Players.TryGetValue(realmId, out p)) yield return p;
			}
		}

		public Player Lord(string playerId)
		{
			foreach (Account a in m_ByUser.Values)
				foreach (Player p in a.Players.Values)
					if (p.Id == playerId) return p;
			return null;
		}

		public AllianceCard Alliance(Player p)
		{
			AllianceCard card = null;
			AllianceOf(p, ref card);
			return card != null && card.Id.Length > 0 ? card : null;
		}

		// Why a lord may not take a name (null: he may): empty, shorter or longer than allowed, his own, or another
		// lord's of the realm (any case).
		public string NameRefusal(Player p, string name)
		{
			string n = (name ?? "").Trim();
			if (n.Length == 0) return "Enter a name.";
			if (n.Length < NameMin) return "A name has at least " + NameMin + " characters.";
			if (n.Length > NameMax) return "A name has at most " + NameMax + " characters.";
			if (n == p.Name) return "That is already your name.";
			foreach (Player o in Lords(p.RealmId))
				if (o != p && string.Equals(o.Name, n, StringComparison.OrdinalIgnoreCase)) return "That name is taken.";
			return null;
		}

		// The first rename is free (PlayerProxy.HasRename: nameChangedTimes != 0), later ones cost gold_cost_by_change_name.
		public void Rename(Player p, string name)
		{
			string no = NameRefusal(p, name);
			if (no != null) throw new RuleException(no);
			if (p.NameChangedTimes != 0) PayGold(p, (ulong)ParamInt("gold_cost_by_change_name"));
			p.Name = name.Trim();
			p.NameChangedTimes++;
		}

		// "Defalut_<key>" of the default icons, or "General_<name>" of a general the lord has.
		public void ChangeIcon(Player p, string icon)
		{
			string s = icon ?? "";
			int at = s.IndexOf('_');
			string kind = at < 0 ? "" : s.Substring(0, at), key = at < 0 ? "" : s.Substring(at + 1);
			bool ok = kind == PlayerIconPartType.Defalut.ToString() ? Array.IndexOf(DefaultIconKeys, key) >= 0
				: kind == PlayerIconPartType.General.ToString() && p.Generals.Exists(g => string.Equals(g.name, key, StringComparison.OrdinalIgnoreCase));
			if (!ok) throw new RuleException("You can't take that icon.");
			p.Icon = s;
		}

		public int ParamInt(string name)
		{
			GdsRow r = Gds["parameter"].By("parameter_name", name);
			if (r == null) throw new RuleException("No parameter " + name + ".");
			return r.Int("parameter_value");
		}

		// 0 used, 1 no such code, 2 already used by this lord (GameSettingMediator.OnRecvCDKeyUseRlst).
		public int UseGiftCode(Player p, string code)
		{
			string drops;
			if (string.IsNullOrEmpty(code) || !GiftCodes.TryGetValue(code.Trim(), out drops)) return 1;
			if (!p.GiftCodesUsed.Add(code.Trim())) return 2;
			Give(p, ParseDrops(drops));
			return 0;
		}

		static List<string[]> ParseDrops(string drops)
		{
			var list = new List<string[]>();
			foreach (string part in drops.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) list.Add(part.Split('|'));
			return list;
		}

		// The lord created with the camp the server recommended (ChooseCamp's random choice) gets camp_random_reward_gold
		// and at least the VIP level camp_random_reward_vip. The recommendation is the one before he joined.
		public bool RandomCampReward(Player p, bool isRecommend)
		{
			if (!isRecommend) return false;
			CampType best = CampType.CAMP_TYPE_N;
			int bestCount = int.MaxValue;
			foreach (CampType c in new[] { CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_S, CampType.CAMP_TYPE_W })
			{
				int n = 0;
				foreach (Player o in Lords(p.RealmId)) if (o != p && o.Camp == c) n++;
				if (n < bestCount) { best = c; bestCount = n; }
			}
			if (p.Camp != best) return false;
			p.Gold += (ulong)ParamInt("camp_random_reward_gold");
			GdsRow vip = Gds["vip"].By("vip_level", ParamInt("camp_random_reward_vip"));
			if (vip != null) p.VipExp = Math.Max(p.VipExp, (ulong)vip.Int("need_recharge_gold"));
			return true;
		}

		#endregion

		#region glory

		public void UpgradeFeats(Player p)
		{
			GdsRow unlock = Gds["function_unlock"].By("unlock_function", "player_nobility");
			if (unlock != null && p.Level < unlock.Int("player_level")) throw new RuleException("Needs lord level " + unlock.Int("player_level") + ".");
			GdsRow next = Gds["player_nobility"].By("rank", p.FeatsLevel + 1);
			if (next == null) throw new RuleException("You hold the highest rank.");
			if (p.Feats < (uint)next.Int("need_glory")) throw new RuleException("Needs " + next.Int("need_glory") + " glory.");
			p.FeatsLevel++;
		}

		// Today's refresh (GloryRefreshHour, the client's local clock as GUIUtils.IsBeyondHour reads it).
		public static long LastGloryRefresh(long now)
		{
			DateTime local = DateTimeOffset.FromUnixTimeSeconds(now).LocalDateTime;
			DateTime refresh = local.Date.AddHours(GloryRefreshHour);
			if (refresh > local) refresh = refresh.AddDays(-1);
			return new DateTimeOffset(refresh).ToUnixTimeSeconds();
		}

		// The glory gained since today's refresh.
		public uint GloryToday(Player p, long now)
		{
			return p.FeatsTodayAt >= LastGloryRefresh(now) ? p.FeatsToday : 0;
		}

		// A battle between lords: each side gains, for each enemy troop it killed, the food that troop cost to train
		// (troop_stats need_food: 20 for a level-1 troop), no more than what is left of the day's glory_daily_acquire_limit.
		public void BattleFeats(Battle b, Player attacker, Player defender, long now)
		{
			b.attackerGetFeats = GainFeats(attacker, KilledWorth(b.defender.groups, b.result.defender_remains), now);
			if (defender != null) b.defenderGetFeats = GainFeats(defender, KilledWorth(b.attacker.groups, b.result.attacker_remains), now);
		}

		long KilledWorth(List<UnitGroupInfo> groups, List<SimpleUnit> remains)
		{
			long worth = 0;
			foreach (UnitGroupInfo g in groups)
			{
				GdsRow tr = TroopRow(g.unit_name, g.unit_level);
				if (tr != null) worth += (g.unit_qty - Math.Min(g.unit_qty, Remains(remains, g.pos))) * tr.Int("need_food");
			}
			return worth;
		}

		uint GainFeats(Player p, long glory, long now)
		{
			uint today = GloryToday(p, now);
			uint got = (uint)Math.Min(glory, Math.Max(0, ParamInt("glory_daily_acquire_limit") - (long)today));
			p.Feats += got;
			p.FeatsToday = today + got;
			p.FeatsTodayAt = now;
			return got;
		}

		// The rank's daily_rank_reward in silver, once after each refresh.
		public uint ClaimFeatsAward(Player p, long now)
		{
			if (p.FeatsLevel == 0) throw new RuleException("You hold no rank yet.");
			if (p.LastFeatsAwardAt >= LastGloryRefresh(now)) throw new RuleException("Today's reward is already claimed.");
			GdsRow rank = Gds["player_nobility"].By("rank", p.FeatsLevel);
			uint silver = rank != null ? (uint)rank.Int("daily_rank_reward") : 0;
			p.City.Silver += silver;
			p.LastFeatsAwardAt = now;
			return silver;
		}

		#endregion

		#region rankings

		// A realm's lords of a camp (filter "all" or the camp number), best first: power, or level then experience.
		public List<Player> RankedLords(uint realmId, string subtyp, string filter)
		{
			int camp = -1;
			if (!string.IsNullOrEmpty(filter) && filter != "all" && !int.TryParse(filter, out camp)) throw new RuleException("No camp " + filter + ".");
			var list = new List<Player>();
			foreach (Player p in Lords(realmId)) if (camp < 0 || (int)p.Camp == camp) list.Add(p);
			var power = new Dictionary<Player, ulong>();
			foreach (Player p in list) power[p] = Power(p);
			Comparison<Player> byId = (a, b) => string.CompareOrdinal(a.Id.PadLeft(12), b.Id.PadLeft(12));
			switch (subtyp)
			{
				case "power":
					list.Sort((a, b) => power[a] != power[b] ? power[b].CompareTo(power[a]) : byId(a, b));
					break;
				case "level":
					list.Sort((a, b) => a.Level != b.Level ? b.Level.CompareTo(a.Level) : a.Exp != b.Exp ? b.Exp.CompareTo(a.Exp) : byId(a, b));
					break;
				default:
					throw new RuleException("No player ranking " + subtyp + ".");
			}
			return list;
		}

		public class AllianceStanding
		{
			public AllianceCard Card;
			public CampType Camp;
			public ulong Power;
			public readonly List<Player> Members = new List<Player>();  // its player members
		}

		// The alliances of a realm with their player members.
		public List<AllianceStanding> Alliances(uint realmId)
		{
			var cards = new List<AllianceCard>();
			AlliancesOf(realmId, cards);
			var byId = new Dictionary<string, AllianceStanding>();
			foreach (AllianceCard c in cards) byId[c.Id] = new AllianceStanding { Card = c, Camp = c.Camp, Power = c.Power };
			foreach (Player p in Lords(realmId))
			{
				AllianceCard c = Alliance(p);
				if (c == null) continue;
				AllianceStanding s;
				if (!byId.TryGetValue(c.Id, out s)) byId[c.Id] = s = new AllianceStanding { Card = c, Camp = c.Camp };
				s.Members.Add(p);
				if (s.Camp == CampType.CAMP_TYPE_NONE) s.Camp = p.Camp;
				if (s.Card.Power == 0) s.Power += Power(p);
			}
			return new List<AllianceStanding>(byId.Values);
		}

		#endregion

		#region tournaments

		List<Tournament> m_Tournaments;

		// The tournaments, set around the time the server started: one running for each category, one to come and one over.
		public List<Tournament> Tournaments
		{
			get
			{
				if (m_Tournaments != null) return m_Tournaments;
				long t = Now;
				const long h = 3600, d = 24 * h;
				m_Tournaments = new List<Tournament>
				{
					NewTournament("t1", "general_exp", TournamentCategory.TOURNAMENT_CATEGORY_PLAYER, t - d, t - h, t + 3 * d,
						new[] { 1, 10 }, TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_EXP, "general_exp_1"),
					NewTournament("t2", "gather", TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE, t - d, t - h, t + 2 * d,
						new[] { 1 }, TournamentRuleType.TOURNAMENT_RULE_TYPE_GATHERING, "gather_1"),
					NewTournament("t3", "general_enhance", TournamentCategory.TOURNAMENT_CATEGORY_PLAYER, t - h, t + d, t + 4 * d,
						new[] { 1 }, TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_ENHANCE, "general_enhance_1"),
					NewTournament("t4", "flagplacing", TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE, t - 5 * d, t - 4 * d, t - d,
						new[] { 1 }, TournamentRuleType.TOURNAMENT_RULE_TYPE_PLACED_FLAG, "flagplacing_1"),
				};
				return m_Tournaments;
			}
		}

		static Reward Rw(ItemType type, string name, uint num) { return new Reward { type = type, name = name, num = num }; }

		static Tournament NewTournament(string id, string template, TournamentCategory category, long visibleAt, long openAt, long closeAt,
			int[] tierMinLevel, TournamentRuleType rule, string ruleId)
		{
			var info = new TournamentInfo
			{
				id = id, templateId = template, category = category,
				visibleAt = visibleAt, openAt = openAt, closeAt = closeAt, bg_image = "tournament_" + template,
			};
			info.scroeRules.Add(new TournamentRules { type = rule, id = ruleId });
			for (int i = 0; i < tierMinLevel.Length; i++)
			{
				uint k = (uint)(i + 1);
				var tier = new TournamentTier();
				var s1 = new TournamentScoreReword { score = 100, chestIcon = "icon_chest_1" };
				s1.rewards.Add(Rw(ItemType.ITEM_SILVER, "silver", 1000 * k));
				var s2 = new TournamentScoreReword { score = 500, chestIcon = "icon_chest_2" };
				s2.rewards.Add(Rw(ItemType.ITEM_GOLD, "gold", 50 * k));
				tier.scoreRewards.Add(s1);
				tier.scoreRewards.Add(s2);
				var r1 = new TournamentRankReword { startRank = 1, endRank = 1 };
				r1.rewards.Add(Rw(ItemType.ITEM_GOLD, "gold", 200 * k));
				var r2 = new TournamentRankReword { startRank = 2, endRank = 10 };
				r2.rewards.Add(Rw(ItemType.ITEM_GOLD, "gold", 100 * k));
				var r3 = new TournamentRankReword { startRank = 11, endRank = -1 };
				r3.rewards.Add(Rw(ItemType.ITEM_NORMAL, "speedup_1h", k));
				tier.rankRewards.Add(r1);
				tier.rankRewards.Add(r2);
				tier.rankRewards.Add(r3);
				info.tierList.Add(tier);
			}
			var total = new TournamentRankReword { startRank = 1, endRank = 3 };
			total.rewards.Add(Rw(ItemType.ITEM_GOLD, "gold", 500));
			info.totalRankRewards.Add(total);
			return new Tournament { Info = info, TierMinLevel = tierMinLevel };
		}

		public Tournament FindTournament(string id)
		{
			Tournament t = Tournaments.Find(x => x.Info.id == id);
			if (t == null) throw new RuleException("No tournament " + id + ".");
			return t;
		}

		// TournamentInfo.GetStage at a server time.
		public static TournamentStage Stage(TournamentInfo t, long now)
		{
			if (now < t.visibleAt) return TournamentStage.NOT_VISIBLE;
			if (now < t.openAt) return TournamentStage.NOT_START;
			if (now < t.closeAt) return TournamentStage.RUNNING;
			return TournamentStage.CLOSED;
		}

		// Points for one kind of deed go to every running tournament that scores it, times the rule row's factor.
		void Credit(Player p, TournamentRuleType type, Func<GdsRow, double> points, long now)
		{
			foreach (Tournament t in Tournaments)
			{
				if (Stage(t.Info, now) != TournamentStage.RUNNING) continue;
				foreach (TournamentRules rule in t.Info.scroeRules)
				{
					if (rule.type != type) continue;
					GdsRow row = RuleRow(type, rule.id);
					if (row == null) continue;
					double got = points(row);
					if (got <= 0) continue;
					double have;
					t.Scores.TryGetValue(p.Id, out have);
					t.Scores[p.Id] = have + got;
				}
			}
		}

		GdsRow RuleRow(TournamentRuleType type, string id)
		{
			switch (type)
			{
				case TournamentRuleType.TOURNAMENT_RULE_TYPE_GATHERING: return Gds["tournament_rule_gather"].By("rule_id", id);
				case TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_EXP: return Gds["tournament_rule_general_exp"].By("rule_id", id);
				case TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_ENHANCE: return Gds["tournament_rule_general_enhance"].By("rule_id", id);
				case TournamentRuleType.TOURNAMENT_RULE_TYPE_PLACED_FLAG: return Gds["tournament_rule_flagplacing"].By("rule_id", id);
				default: return null;
			}
		}

		// A general's experience: what his level took (general_level.general_exp) and what he has towards the next.
		long GeneralExp(Player p)
		{
			long sum = 0;
			foreach (General g in p.Generals)
			{
				GdsRow lv = Gds["general_level"].By("general_lv", g.level);
				sum += (lv != null ? lv.Int("general_exp") : 0) + Math.Max(0, g.curexp);
			}
			return sum;
		}

		// Brings the general experience and enhancements the lord gained since last looked at into the running tournaments.
		public void SampleTournaments(Player p, long now)
		{
			long exp = GeneralExp(p), enhance = 0;
			foreach (General g in p.Generals) enhance += g.enhanseTimes;
			if (p.GeneralExpSeen >= 0 && exp > p.GeneralExpSeen)
			{
				long d = exp - p.GeneralExpSeen;
				Credit(p, TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_EXP, r => d * r.Num("score_factor"), now);
			}
			if (p.EnhanceSeen >= 0 && enhance > p.EnhanceSeen)
			{
				long d = enhance - p.EnhanceSeen;
				Credit(p, TournamentRuleType.TOURNAMENT_RULE_TYPE_GENERAL_ENHANCE, r => d * r.Num("score_factor"), now);
			}
			p.GeneralExpSeen = exp;
			p.EnhanceSeen = enhance;
		}

		// Resources a lord's march gathered on the map (TakeGathered calls this).
		public void AddGathered(Player p, ulong food, ulong wood, ulong silver)
		{
			Credit(p, TournamentRuleType.TOURNAMENT_RULE_TYPE_GATHERING,
				r => food * r.Num("score_food") + wood * r.Num("score_wood") + silver * r.Num("score_silver"), Now);
		}

		// An alliance flag a lord placed, in his own camp's land or another's (the alliance job calls this).
		public void AddFlagPlaced(Player p, bool domestic)
		{
			Credit(p, TournamentRuleType.TOURNAMENT_RULE_TYPE_PLACED_FLAG,
				r => r.Num(domestic ? "domestic_score_factor" : "foreign_score_factor"), Now);
		}

		public int Score(Tournament t, Player p)
		{
			double s;
			return t.Scores.TryGetValue(p.Id, out s) ? (int)Math.Floor(s) : 0;
		}

		public int Tier(Tournament t, Player p)
		{
			int tier = 0;
			for (int i = 0; i < t.TierMinLevel.Length; i++) if (p.Level >= t.TierMinLevel[i]) tier = i;
			return tier;
		}

		// The lords of a realm who scored (in one tier, or all), best first; ties by who scored first is not kept, so by id.
		public List<KeyValuePair<Player, int>> TournamentRanks(Tournament t, uint realmId, int tier)
		{
			var list = new List<KeyValuePair<Player, int>>();
			foreach (Player p in Lords(realmId))
			{
				int s = Score(t, p);
				if (s > 0 && (tier < 0 || Tier(t, p) == tier)) list.Add(new KeyValuePair<Player, int>(p, s));
			}
			list.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key.Id.PadLeft(12), b.Key.Id.PadLeft(12)));
			return list;
		}

		// The alliances of a realm by the sum of their members' scores, best first.
		public List<KeyValuePair<AllianceStanding, int>> TournamentAllianceRanks(Tournament t, uint realmId)
		{
			var list = new List<KeyValuePair<AllianceStanding, int>>();
			foreach (AllianceStanding a in Alliances(realmId))
			{
				int s = 0;
				foreach (Player m in a.Members) s += Score(t, m);
				if (s > 0) list.Add(new KeyValuePair<AllianceStanding, int>(a, s));
			}
			list.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key.Card.Id, b.Key.Card.Id));
			return list;
		}

		#endregion

		#region frontier fortresses

		readonly Dictionary<uint, List<Fortress>> m_Fortresses = new Dictionary<uint, List<Fortress>>();

		// The fortresses of a realm, one per border_fortress_rule row, at its x, y.
		public List<Fortress> Fortresses(uint realmId)
		{
			List<Fortress> list;
			if (m_Fortresses.TryGetValue(realmId, out list)) return list;
			list = new List<Fortress>();
			foreach (GdsRow r in Gds["border_fortress_rule"].Rows)
			{
				string[] camps = r.Str("belongs_to").Split('|');
				var f = new Fortress { TileId = r.Str("tile_id"), X = r.Int("x"), Y = r.Int("y"), Camps = new CampType[camps.Length] };
				for (int i = 0; i < camps.Length; i++) f.Camps[i] = MapTileVO.String2Camp(camps[i]);
				list.Add(f);
			}
			m_Fortresses[realmId] = list;
			return list;
		}

		public Fortress FindFortress(uint realmId, string tileId)
		{
			Fortress f = Fortresses(realmId).Find(x => x.TileId == tileId);
			if (f == null) throw new RuleException("No fortress " + tileId + ".");
			return f;
		}

		// Rounds start every fortress_round_interval s (on the clock) and last fortress_occupied_time minutes. During a
		// round, roundTime is its end; between rounds, the next start.
		public void FortressRound(long now, out bool running, out long roundStart, out long roundTime)
		{
			long interval = ParamInt("fortress_round_interval"), length = ParamInt("fortress_occupied_time") * 60L;
			roundStart = now - now % interval;
			running = now - roundStart < length;
			roundTime = running ? roundStart + length : roundStart + interval;
		}

		public bool RoundRunning(long now)
		{
			bool running;
			long start, time;
			FortressRound(now, out running, out start, out time);
			return running;
		}

		// The start of the match under way (matches of fortress_battle_interval s from the round's start), or of the last.
		public long LastMatchAt(long now)
		{
			bool running;
			long start, time;
			FortressRound(now, out running, out start, out time);
			if (!running) return start + (ParamInt("fortress_occupied_time") * 60L / ParamInt("fortress_battle_interval") - 1) * ParamInt("fortress_battle_interval");
			return start + (now - start) / ParamInt("fortress_battle_interval") * ParamInt("fortress_battle_interval");
		}

		// A squad may be stationed at a fortress of its lord's camp while a round runs, from lord level fortress_level_limit.
		public void CheckStation(Player p, Fortress f, long now)
		{
			if (Array.IndexOf(f.Camps, p.Camp) < 0) throw new RuleException("That fortress is not your camp's.");
			if (p.Level < ParamInt("fortress_level_limit")) throw new RuleException("Needs lord level " + ParamInt("fortress_level_limit") + ".");
			if (!RoundRunning(now)) throw new RuleException("No round is under way.");
		}

		// The squads of one camp stationed at a fortress (encamped there by a fortress march), waiting for their match.
		public List<FFortressUnit> Stationed(Fortress f, uint realmId, CampType camp)
		{
			var list = new List<FFortressUnit>();
			foreach (March m in Marches.Values)
				if (m.Info.marchType == MarchType.FRONTIER_FORTRESS_MARCH && m.Info.marchStatus == MarchStatus.MARCH_STATUS_ENCAMP
					&& m.Info.to.x == f.X && m.Info.to.y == f.Y && m.Owner.RealmId == realmId && m.Owner.Camp == camp)
					list.Add(new FFortressUnit { name = m.Owner.Name, position = (int)m.Team.position, isWait = true, power = (long)m.Team.power, endPower = (long)m.Team.power });
			return list;
		}

		// Points of border_fortress_score: complete_score for each full `count` of a deed (the battle job calls this).
		public void AddFortressScore(Player p, string questType, int done)
		{
			GdsRow r = Gds["border_fortress_score"].By("quest_type", questType);
			if (r == null || r.Int("count") <= 0) return;
			p.FortressScore += (uint)(done / r.Int("count") * r.Int("complete_score"));
		}

		// A score reward (is_rank_reward 0) the lord reached and has not claimed yet.
		public void ClaimFortressReward(Player p, string rewardId)
		{
			GdsRow r = Gds["border_fortress_reward"].By("reward_id", rewardId ?? "");
			if (r == null || r.Int("is_rank_reward") != 0) throw new RuleException("No such score reward.");
			if (p.FortressClaimed.Contains(rewardId)) throw new RuleException("That reward is already claimed.");
			if (p.FortressScore < (uint)r.Int("score_needed")) throw new RuleException("Needs " + r.Int("score_needed") + " points.");
			p.FortressClaimed.Add(rewardId);
			Give(p, r.Structs("reward"));
		}

		// The lords of a realm who scored, best first.
		public List<Player> FortressRanks(uint realmId)
		{
			var list = new List<Player>();
			foreach (Player p in Lords(realmId)) if (p.FortressScore > 0) list.Add(p);
			list.Sort((a, b) => a.FortressScore != b.FortressScore ? b.FortressScore.CompareTo(a.FortressScore) : string.CompareOrdinal(a.Id.PadLeft(12), b.Id.PadLeft(12)));
			return list;
		}

		#endregion

		#region outer cities

		// Outer city slots: pos * 10000 + type * 100 + build (OuterCityProxy); build 1 is the city's core building.
		public static uint OuterSlot(int pos, SatelliteCityType type, int build) { return (uint)(pos * 10000 + (int)type * 100 + build); }

		public static string OuterCore(SatelliteCityType type)
		{
			return type == SatelliteCityType.CITY_TYPE_ECONOMY ? "secondary_economycenter" : "secondary_militarycenter";
		}

		// The buildings of an outer city of that type, its core first: the secondary_ buildings of city_building whose
		// first level needs that core, in the table's order.
		public List<string> OuterBuildings(SatelliteCityType type)
		{
			string core = OuterCore(type);
			var names = new List<string> { core };
			foreach (GdsRow r in Gds["city_building"].Rows)
			{
				string name = r.Str("name");
				if (name.StartsWith("secondary_") && r.Int("level") == 1 && !names.Contains(name) && r.Pairs("need_building").Exists(n => n.Key == core))
					names.Add(name);
			}
			return names;
		}

		// An outer city at pos 1..4: unlocked at function_unlock secondary_city<pos>, paid with secondary_city's row; its
		// core building stands at level 1 in build 1, its other buildings at level 0 in builds 2, 3...
		public Slot BuildOuterCity(Player p, int pos, SatelliteCityType type)
		{
			if (pos < 1 || pos > p.City.Satellites.Length) throw new RuleException("No outer city " + pos + ".");
			if (type != SatelliteCityType.CITY_TYPE_ECONOMY && type != SatelliteCityType.CITY_TYPE_MILITARY) throw new RuleException("Choose economy or military.");
			if (p.City.Satellites[pos - 1] != SatelliteCityType.CITY_TYPE_NONE) throw new RuleException("That outer city is already built.");
			GdsRow unlock = Gds["function_unlock"].By("unlock_function", "secondary_city" + pos);
			if (unlock == null) throw new RuleException("No outer city " + pos + ".");
			if (p.Level < unlock.Int("player_level")) throw new RuleException("Needs lord level " + unlock.Int("player_level") + ".");
			GdsRow cost = Gds["secondary_city"].By("secondary_city_id", pos);
			if (cost == null) throw new RuleException("No outer city " + pos + ".");
			foreach (var item in cost.Pairs("need_item"))
				if (ItemCount(p, item.Key) < item.Value) throw new RuleException("Needs " + item.Value + " " + item.Key + ".");
			Pay(p.City, (ulong)cost.Int("need_food"), (ulong)cost.Int("need_wood"), (ulong)cost.Int("need_silver"));
			foreach (var item in cost.Pairs("need_item")) TakeItem(p, item.Key, item.Value);
			return PlaceOuterCity(p, pos, type);
		}

		// The city of that type at pos, as made new.
		Slot PlaceOuterCity(Player p, int pos, SatelliteCityType type)
		{
			p.City.Satellites[pos - 1] = type;
			var core = new Slot { Id = OuterSlot(pos, type, 1), Name = OuterCore(type), Level = 1, BuildingId = NewId("b"), ResUpdatedAt = Now };
			p.City.Slots[core.Id] = core;
			List<string> others = OuterBuildings(type);
			for (int i = 1; i < others.Count; i++)
			{
				var slot = new Slot { Id = OuterSlot(pos, type, i + 1), Name = others[i], ResUpdatedAt = Now };
				p.City.Slots[slot.Id] = slot;
			}
			return core;
		}

		// The rebuild order's checks (RebuildSatelliteCityItemArgs): a built outer city, the other kind, no job in it.
		public void CheckRebuildOuterCity(Player p, int pos, SatelliteCityType type)
		{
			if (pos < 1 || pos > p.City.Satellites.Length || p.City.Satellites[pos - 1] == SatelliteCityType.CITY_TYPE_NONE) throw new RuleException("No outer city " + pos + " to rebuild.");
			if (type != SatelliteCityType.CITY_TYPE_ECONOMY && type != SatelliteCityType.CITY_TYPE_MILITARY) throw new RuleException("Choose economy or military.");
			if (p.City.Satellites[pos - 1] == type) throw new RuleException("That outer city is already of that kind.");
			foreach (Job j in p.Jobs.Values)
				if (IsBuilding(j.Kind) && j.Slot / 10000 == pos) throw new RuleException("A building job is running in that outer city.");
		}

		// The outer city at pos made anew as the other kind: the old kind's buildings go, the new kind's stand as when built.
		public Slot RebuildOuterCity(Player p, int pos, SatelliteCityType type)
		{
			var old = new List<uint>();
			foreach (uint id in p.City.Slots.Keys) if (id / 10000 == pos) old.Add(id);
			foreach (uint id in old) p.City.Slots.Remove(id);
			return PlaceOuterCity(p, pos, type);
		}

		#endregion
	}
}
