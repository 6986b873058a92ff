// Game server stand-in: the state and rules of what a lord does beside the main quest line: the daily activity
// (counts of today's actions, score, chests), the daily kingdom quests (three slots, refreshes, taken quests running
// as jobs, stars and star chests), the seven-day and the monthly login rewards, the level gifts, the growth fund, the
// lucky draw, and the payments with what rests on them (first recharge gift, gold mine cards, recharge events). The
// store never pays: only a test's own call to Purchase records a purchase. Days turn at midnight UTC (as
// Messages.NextRefresh); the recharge events run for EventDays from the day the server started.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using proto_structs;

	// A daily kingdom quest in one of the three slots.
	public class KingdomSlot
	{
		public string QuestId;      // daily_quest_pond.daily_quest_name
		public uint Quality;        // daily_quest_quality.quest_quality
		public Reward Reward;
		public DailyKingdomQuestStatus Status;
		public string JobId = "";
		public long Base;           // the quest's counter when it was taken
	}

	public class GoldMine
	{
		public string Id;
		public long BuyAt, ClaimAt;
		public int LastDays;
	}

	public class Purchase
	{
		public string Product;
		public int Gold;            // payment.gold: what the recharge events and VIP count
		public long At;
	}

	public class DrawRecord
	{
		public long LastFreeAt;
		public long FreeDay = -1;
		public int FreeToday, Total;
	}

	// One lord's progress and claims beside the main quest line.
	public class QuestBook
	{
		public long Day = -1;
		public readonly Dictionary<string, long> Today = new Dictionary<string, long>(); // action counters of the day
		public readonly HashSet<string> ActivityClaimed = new HashSet<string>();
		public readonly KingdomSlot[] Kingdom = new KingdomSlot[3];
		public uint Taken, FreeRefresh, Stars;
		public readonly HashSet<string> StarsClaimed = new HashSet<string>();
		public readonly SortedSet<long> LoginDays = new SortedSet<long>();
		public readonly HashSet<uint> SevenDayClaimed = new HashSet<uint>();
		public int AccMonth;
		public uint AccCount;
		public long AccClaimedDay = -1;
		public readonly HashSet<uint> LevelGifts = new HashSet<uint>();
		public bool FundActive;
		public readonly HashSet<uint> FundClaimed = new HashSet<uint>();
		public readonly List<Purchase> Purchases = new List<Purchase>();
		public FirstRechargeStatusType FirstRecharge = FirstRechargeStatusType.NOT_EXISTS;
		public readonly Dictionary<string, GoldMine> GoldMines = new Dictionary<string, GoldMine>();
		public readonly HashSet<uint> SumClaimed = new HashSet<uint>();
		public readonly HashSet<int> ContinuousClaimed = new HashSet<int>();
		public readonly Dictionary<string, DrawRecord> Draws = new Dictionary<string, DrawRecord>();
	}

	public partial class GameState
	{
		public const int EventDays = 7;
		public const int KingdomMaxTaken = 10;              // DailyKingdomQuestProxy.GetKingdomQuestMaxAcceptedCount
		public const JobKind KingdomJob = (JobKind)15;      // JobVO.JobType.KingdomQuest
		public const string SumRechargeId = "sumrecharge_1";
		const int ContinuousNeedGold = 60, ContinuousStreakDays = 5, GoldMineDays = 30;
		static readonly int[] SumTiers = { 60, 300, 980 };

		readonly Dictionary<Player, QuestBook> m_Books = new Dictionary<Player, QuestBook>();
		readonly Random m_Rand = new Random();
		// The first day of the recharge events and the plain text event: the server start's day.
		public long EventStart = Now / 86400 * 86400;

		public static long DayOf(long t) { return t / 86400; }

		static Reward R(ItemType type, string name, int n) { return new Reward { type = type, name = name, num = (uint)n }; }

		static string ResName(ItemType t)
		{
			switch (t)
			{
				case ItemType.ITEM_FOOD: return "food";
				case ItemType.ITEM_WOOD: return "wood";
				case ItemType.ITEM_SILVER: return "silver";
				case ItemType.ITEM_GOLD: return "gold";
				default: return "";
			}
		}

		// The lord's book, turned to today: a new day clears the daily counters and claims and deals new kingdom quests.
		public QuestBook Book(Player p, long now)
		{
			QuestBook b;
			if (!m_Books.TryGetValue(p, out b))
			{
				b = new QuestBook();
				m_Books[p] = b;
			}
			long day = DayOf(now);
			if (b.Day != day)
			{
				b.Day = day;
				b.Today.Clear();
				b.ActivityClaimed.Clear();
				b.StarsClaimed.Clear();
				b.Taken = 0;
				b.Stars = 0;
				b.FreeRefresh = 1;
				foreach (KingdomSlot s in b.Kingdom)
					if (s != null && s.JobId.Length > 0) p.Jobs.Remove(s.JobId);
				for (int i = 0; i < b.Kingdom.Length; i++) b.Kingdom[i] = NewKingdomQuest("refresh_weight");
			}
			return b;
		}

		// Gives rewards: VIP experience, general exp (the shared pool), growth points, and the drops Give knows.
		public void Grant(Player p, IEnumerable<Reward> rewards)
		{
			var drops = new List<string[]>();
			foreach (Reward w in rewards)
			{
				if (w.type == ItemType.ITEM_VIP_EXP) p.VipExp += w.num;
				else if (w.type == ItemType.ITEM_GENERAL_EXP) p.ShareExp += w.num;
				else if (w.type == ItemType.ITEM_GENERAL_GROWTH_POINT) p.GrowthPoint += w.num;
				else drops.Add(new[] { ((int)w.type).ToString(CultureInfo.InvariantCulture), w.name ?? "", w.num.ToString(CultureInfo.InvariantCulture) });
			}
			Give(p, drops);
		}

		public int VipLevel(Player p)
		{
			GdsRow v = Vip(p);
			return v != null ? v.Int("vip_level") : 0;
		}

		T Weighted<T>(List<T> items, Func<T, int> weight)
		{
			int sum = 0;
			foreach (T t in items) sum += Math.Max(0, weight(t));
			if (sum == 0) return items.Count > 0 ? items[0] : default(T);
			int roll = m_Rand.Next(sum);
			foreach (T t in items)
			{
				roll -= Math.Max(0, weight(t));
				if (roll < 0) return t;
			}
			return items[items.Count - 1];
		}

		#region daily activity

		public long Counter(Player p, string key, long now)
		{
			long n;
			return Book(p, now).Today.TryGetValue(key, out n) ? n : 0;
		}

		// Counts an action of today (dailyactivity_quest names without "dailyactivity_", and the kingdom quest targets).
		public void Count(Player p, string key, long n, long now)
		{
			if (n <= 0) return;
			QuestBook b = Book(p, now);
			long have;
			b.Today.TryGetValue(key, out have);
			b.Today[key] = have + n;
		}

		static string ActivityKey(GdsRow q) { return q.Str("dailyactivity_name").Replace("dailyactivity_", ""); }

		// Each activity scores dailyactivity_score per time, up to dailyactivity_maxcount times a day.
		public uint ActivityScore(Player p, long now)
		{
			long score = 0;
			foreach (GdsRow q in Gds["dailyactivity_quest"].Rows)
				score += Math.Min(Counter(p, ActivityKey(q), now), q.Int("dailyactivity_maxcount")) * q.Int("dailyactivity_score");
			return (uint)score;
		}

		public RpActivityQuests ActivityQuests(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var rp = new RpActivityQuests { score = ActivityScore(p, now), updatedAt = now };
			foreach (GdsRow q in Gds["dailyactivity_quest"].Rows)
			{
				int max = q.Int("dailyactivity_maxcount");
				rp.quests.Add(new ActivityQuest { questId = q.Str("dailyactivity_name"), curProcess = (uint)Math.Min(Counter(p, ActivityKey(q), now), max), maxProcess = (uint)max });
			}
			rp.claimed.AddRange(b.ActivityClaimed);
			return rp;
		}

		public GdsRow ClaimActivityReward(Player p, string rewardId, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow row = Gds["dailyactivity_reward"].By("dailyactivity_reward_name", rewardId ?? "");
			if (row == null) throw new RuleException("No daily activity chest " + rewardId + ".");
			if (b.ActivityClaimed.Contains(rewardId)) throw new RuleException("That chest has been opened already today.");
			if (ActivityScore(p, now) < row.Int("need_dailyactivity_score"))
				throw new RuleException("That chest needs " + row.Int("need_dailyactivity_score") + " activity points.");
			b.ActivityClaimed.Add(rewardId);
			Give(p, row.Structs("dailyactivity_reward_content"));
			return row;
		}

		#endregion

		#region daily kingdom quests

		// A new offered quest: a pond quest by daily_quest_weight, a quality by the given weight column, one of the
		// quality's rewards (type|number|weight) by weight.
		KingdomSlot NewKingdomQuest(string weightColumn)
		{
			GdsRow q = Weighted(Gds["daily_quest_pond"].Rows, r => r.Int("daily_quest_weight"));
			GdsRow quality = Weighted(Gds["daily_quest_quality"].Rows, r => r.Int(weightColumn));
			if (q == null || quality == null) return null;
			string[] reward = Weighted(quality.Structs("quest_reward"), s => s.Length > 2 ? int.Parse(s[2], CultureInfo.InvariantCulture) : 0);
			var type = (ItemType)int.Parse(reward[0], CultureInfo.InvariantCulture);
			return new KingdomSlot
			{
				QuestId = q.Str("daily_quest_name"),
				Quality = (uint)quality.Int("quest_quality"),
				Reward = R(type, ResName(type), int.Parse(reward[1], CultureInfo.InvariantCulture)),
				Status = DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE,
			};
		}

		GdsRow PondRow(KingdomSlot s) { return Gds["daily_quest_pond"].By("daily_quest_name", s.QuestId); }

		static int KingdomNeed(GdsRow q)
		{
			int p2 = q.Int("daily_quest_target_param2");
			return p2 > 0 ? p2 : q.Int("daily_quest_target_param1");
		}

		static string KingdomKey(GdsRow q)
		{
			switch (q.Str("daily_quest_type"))
			{
				case "gather": return "gather:" + q.Str("daily_quest_target");
				case "train": return "train:" + q.Str("daily_quest_target") + "|" + q.Int("daily_quest_target_param1");
				case "build_count": return "build";
				default: return q.Str("daily_quest_type") + ":" + q.Str("daily_quest_target");
			}
		}

		long KingdomProgress(Player p, KingdomSlot s, long now)
		{
			GdsRow q = PondRow(s);
			if (q == null) return 0;
			if (s.Status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE) return 0;
			if (s.Status != DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED) return KingdomNeed(q);
			return Math.Min(KingdomNeed(q), Counter(p, KingdomKey(q), now) - s.Base);
		}

		// A taken quest is done when its target is met or its job is over (run out, finished for gold or sped up).
		public bool SettleKingdom(Player p, long now)
		{
			QuestBook b = Book(p, now);
			bool changed = false;
			foreach (KingdomSlot s in b.Kingdom)
			{
				if (s == null || s.Status != DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED) continue;
				GdsRow q = PondRow(s);
				Job j;
				bool jobOver = !p.Jobs.TryGetValue(s.JobId, out j) || (long)j.RunAt <= now;
				if (!jobOver && (q == null || KingdomProgress(p, s, now) < KingdomNeed(q))) continue;
				p.Jobs.Remove(s.JobId);
				s.Status = DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED;
				changed = true;
			}
			return changed;
		}

		public RpDailyKingdomQuests KingdomQuests(Player p, long now)
		{
			QuestBook b = Book(p, now);
			SettleKingdom(p, now);
			var rp = new RpDailyKingdomQuests { score = b.Stars, takenQty = b.Taken, freeQty = b.FreeRefresh };
			rp.claimedRewards.AddRange(b.StarsClaimed);
			for (int i = 0; i < b.Kingdom.Length; i++)
			{
				KingdomSlot s = b.Kingdom[i];
				if (s == null) continue;
				GdsRow q = PondRow(s);
				Job j;
				p.Jobs.TryGetValue(s.JobId, out j);
				rp.quests.Add(new DailyKingdomQuest
				{
					questId = s.QuestId, position = (uint)i, quality = s.Quality, status = s.Status,
					curProcess = (uint)Math.Max(0, KingdomProgress(p, s, now)), maxProcess = q != null ? (uint)KingdomNeed(q) : 0,
					reward = s.Reward, jobId = j != null ? j.Id : "", runAt = j != null ? j.RunAt : 0,
				});
			}
			return rp;
		}

		void CheckKingdomUnlocked(Player p)
		{
			GdsRow unlock = Gds["function_unlock"].By("unlock_function", "daily_quest");
			if (unlock != null && p.Level < unlock.Int("player_level"))
				throw new RuleException("Daily quests open at lord level " + unlock.Int("player_level") + ".");
		}

		// The lowest VIP level whose vip_dailyquest_auto_legendary is TRUE (DailyKingdomQuestProxy.GetAdvanceRefreshNeedVIP).
		public int LegendaryRefreshVip()
		{
			foreach (GdsRow v in Gds["vip"].Rows)
				if (v.Str("vip_dailyquest_auto_legendary") == "TRUE") return v.Int("vip_level");
			return 999;
		}

		int Parameter(string name)
		{
			GdsRow r = Gds["parameter"].By("parameter_name", name);
			return r != null ? int.Parse(r.Str("parameter_value"), CultureInfo.InvariantCulture) : 0;
		}

		// Deals new quests to the slots not taken yet: free while free refreshes last, then for gold; the advanced one
		// (legendary quests, auto_legendary_refresh_weight) needs the VIP level.
		public void RefreshKingdom(Player p, DailyKingdomQuestRefreshType type, long now)
		{
			QuestBook b = Book(p, now);
			CheckKingdomUnlocked(p);
			SettleKingdom(p, now);
			bool any = false;
			foreach (KingdomSlot s in b.Kingdom)
				if (s != null && s.Status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE) any = true;
			if (!any) throw new RuleException("Every daily quest has been started; none can be refreshed.");
			string weights;
			if (type == DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_ADV)
			{
				if (VipLevel(p) < LegendaryRefreshVip()) throw new RuleException("The legendary refresh needs VIP level " + LegendaryRefreshVip() + ".");
				PayGold(p, (ulong)Parameter("daily_quest_auto_refresh_legend_price"));
				weights = "auto_legendary_refresh_weight";
			}
			else if (type == DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_NORMAL || type == DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_FREE)
			{
				if (b.FreeRefresh > 0)
				{
					b.FreeRefresh--;
					weights = "refresh_weight";
				}
				else
				{
					if (type == DailyKingdomQuestRefreshType.DAILY_KINGDOM_QUEST_REFRESH_TYPE_FREE) throw new RuleException("No free refresh left today.");
					PayGold(p, (ulong)Parameter("daily_quest_nomal_refresh_price"));
					weights = "gold_refresh_weight";
				}
			}
			else throw new RuleException("Unknown refresh.");
			for (int i = 0; i < b.Kingdom.Length; i++)
				if (b.Kingdom[i] != null && b.Kingdom[i].Status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE)
					b.Kingdom[i] = NewKingdomQuest(weights);
		}

		KingdomSlot Slot(QuestBook b, string questId, uint position)
		{
			KingdomSlot s = position < b.Kingdom.Length ? b.Kingdom[position] : null;
			if (s == null || s.QuestId != questId) throw new RuleException("No such daily quest.");
			return s;
		}

		// Starts a quest: at most KingdomMaxTaken a day; it runs as a job of auto_finish_time (ms).
		public Job TakeKingdom(Player p, string questId, uint position, long now)
		{
			QuestBook b = Book(p, now);
			CheckKingdomUnlocked(p);
			KingdomSlot s = Slot(b, questId, position);
			if (s.Status != DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE) throw new RuleException("That daily quest has been started already.");
			if (b.Taken >= KingdomMaxTaken) throw new RuleException("No more daily quests can be started today.");
			GdsRow quality = Gds["daily_quest_quality"].By("quest_quality", s.Quality);
			uint seconds = (uint)Math.Max(1, Math.Ceiling(quality.Int("auto_finish_time") / 1000.0));
			Job j = AddJob(p, KingdomJob, s.QuestId, seconds, now);
			b.Taken++;
			s.Status = DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED;
			s.JobId = j.Id;
			s.Base = Counter(p, KingdomKey(PondRow(s)), now);
			return j;
		}

		// Claims a finished quest: its stars and reward; a new quest is offered in its slot.
		public KingdomSlot ClaimKingdom(Player p, string questId, uint position, long now)
		{
			QuestBook b = Book(p, now);
			SettleKingdom(p, now);
			KingdomSlot s = Slot(b, questId, position);
			if (s.Status != DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED) throw new RuleException("That daily quest is not finished yet.");
			s.Status = DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_CLAIMED;
			b.Stars += (uint)Gds["daily_quest_quality"].By("quest_quality", s.Quality).Int("quest_stars");
			Grant(p, new[] { s.Reward });
			b.Kingdom[position] = NewKingdomQuest("refresh_weight");
			return s;
		}

		public GdsRow ClaimKingdomStars(Player p, string rewardId, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow row = Gds["daily_quest_stars"].By("quest_stars_name", rewardId ?? "");
			if (row == null) throw new RuleException("No star chest " + rewardId + ".");
			if (b.StarsClaimed.Contains(rewardId)) throw new RuleException("That star chest has been opened already today.");
			if (b.Stars < row.Int("quest_stars")) throw new RuleException("That chest needs " + row.Int("quest_stars") + " stars.");
			b.StarsClaimed.Add(rewardId);
			Give(p, row.Structs("quest_stars_reward"));
			return row;
		}

		#endregion

		#region login rewards

		public void RecordLogin(Player p, long now)
		{
			Book(p, now).LoginDays.Add(DayOf(now));
		}

		// Day n of the seven-day rewards is earned by logging in on n different days.
		public RpDailyQuests SevenDays(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var rp = new RpDailyQuests();
			foreach (GdsRow r in Gds["sevendays_login"].Rows)
			{
				uint day = (uint)r.Int("login_day");
				DailyQuestStatus st = b.SevenDayClaimed.Contains(day) ? DailyQuestStatus.STATUS_CLAIMED
					: day <= b.LoginDays.Count ? DailyQuestStatus.STATUS_COMPLTED : DailyQuestStatus.STATUS_UNFINISHED;
				rp.quests.Add(new DailyQuest { questId = day, status = st });
			}
			return rp;
		}

		public GdsRow ClaimSevenDay(Player p, uint day, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow row = Gds["sevendays_login"].By("login_day", day);
			if (row == null) throw new RuleException("No login reward of day " + day + ".");
			if (b.SevenDayClaimed.Contains(day)) throw new RuleException("The reward of day " + day + " has been claimed already.");
			if (day > b.LoginDays.Count) throw new RuleException("The reward of day " + day + " needs " + day + " days of login.");
			b.SevenDayClaimed.Add(day);
			Give(p, row.Structs("reward"));
			return row;
		}

		QuestBook AccBook(Player p, long now)
		{
			QuestBook b = Book(p, now);
			DateTime d = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
			int month = d.Year * 12 + d.Month;
			if (b.AccMonth != month)
			{
				b.AccMonth = month;
				b.AccCount = 0;
				b.AccClaimedDay = -1;
			}
			return b;
		}

		public uint AccCounts(Player p, long now) { return AccBook(p, now).AccCount; }

		public bool ClaimedAccToday(Player p, long now) { return AccBook(p, now).AccClaimedDay == DayOf(now); }

		// The month's sign-in rewards, one a day claimed in order: a cycle of resources and speed-ups, gold each 7th
		// day (shown highlighted); each 3rd day is doubled from VIP level 1.
		public RpAccRewards AccRewards(Player p, long now)
		{
			DateTime d = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
			var rp = new RpAccRewards { month = (uint)d.Month, subject = "dialog.loginreward.subject", isTodayClaimed = ClaimedAccToday(p, now) };
			Reward[] cycle =
			{
				R(ItemType.ITEM_SILVER, "silver", 1000), R(ItemType.ITEM_FOOD, "food", 1000), R(ItemType.ITEM_WOOD, "wood", 1000),
				R(ItemType.ITEM_NORMAL, "speedup_5m", 2), R(ItemType.ITEM_SILVER, "silver", 2000), R(ItemType.ITEM_NORMAL, "speedup_1h", 1),
			};
			int days = DateTime.DaysInMonth(d.Year, d.Month);
			for (int i = 1; i <= days; i++)
			{
				Reward w = i % 7 == 0 ? R(ItemType.ITEM_GOLD, "gold", 20) : cycle[(i - 1) % cycle.Length];
				rp.rewardList.Add(new AccReward
				{
					rewardId = "acc_" + i, rewards = w, highlight = i % 7 == 0,
					level = i % 3 == 0 ? 1u : 0u, times = i % 3 == 0 ? 2u : 0u,
				});
			}
			return rp;
		}

		public AccReward ClaimAcc(Player p, long now)
		{
			QuestBook b = AccBook(p, now);
			if (b.AccClaimedDay == DayOf(now)) throw new RuleException("Today's sign-in reward has been claimed already.");
			List<AccReward> list = AccRewards(p, now).rewardList;
			if (b.AccCount >= list.Count) throw new RuleException("Every sign-in reward of this month has been claimed.");
			AccReward w = list[(int)b.AccCount];
			uint times = w.times > 0 && VipLevel(p) >= w.level ? w.times : 1;
			Grant(p, new[] { R(w.rewards.type, w.rewards.name, (int)(w.rewards.num * times)) });
			b.AccCount++;
			b.AccClaimedDay = DayOf(now);
			return w;
		}

		#endregion

		#region level gifts and growth fund

		// Every lord level past the first with a level_reward is a gift, earned on reaching it.
		public RpUpgradeLevelQuest LevelGifts(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var rp = new RpUpgradeLevelQuest();
			foreach (GdsRow r in Gds["player_level"].Rows)
			{
				uint lv = (uint)r.Int("player_lv");
				if (lv < 2 || r.Str("level_reward").Length == 0) continue;
				rp.quests.Add(new UpgradeLevelQuest
				{
					questId = lv,
					status = b.LevelGifts.Contains(lv) ? UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_CLAIMED
						: p.Level >= lv ? UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_COMPLTED : UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_UNFINISHED,
				});
			}
			return rp;
		}

		public GdsRow ClaimLevelGift(Player p, uint level, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow r = Gds["player_level"].By("player_lv", level);
			if (r == null || level < 2 || r.Str("level_reward").Length == 0) throw new RuleException("No gift of level " + level + ".");
			if (b.LevelGifts.Contains(level)) throw new RuleException("The gift of level " + level + " has been claimed already.");
			if (p.Level < level) throw new RuleException("The gift of level " + level + " needs lord level " + level + ".");
			b.LevelGifts.Add(level);
			Give(p, r.Structs("level_reward"));
			return r;
		}

		// A growth fund step is reached with the fortress level; it pays fund_gold once the fund is bought.
		public RpGrowthFundQuest GrowthFund(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var rp = new RpGrowthFundQuest { isActivate = b.FundActive };
			uint fortress = MaxLevel(p, "fortress");
			foreach (GdsRow r in Gds["growth_fund"].Rows)
			{
				uint lv = (uint)r.Int("fortress_lv");
				rp.quests.Add(new GrowthFundQuest
				{
					questId = lv,
					status = b.FundClaimed.Contains(lv) ? GrowthFundQuestStatus.GROWTHFUND_STATUS_CLAIMED
						: fortress >= lv ? GrowthFundQuestStatus.GROWTHFUND_STATUS_COMPLTED : GrowthFundQuestStatus.GROWTHFUND_STATUS_UNFINISHED,
				});
			}
			return rp;
		}

		public void ActivateFund(Player p, long now)
		{
			QuestBook b = Book(p, now);
			if (b.FundActive) throw new RuleException("The growth fund has been bought already.");
			int need = Parameter("growth_fund_need_vip");
			if (VipLevel(p) < need) throw new RuleException("The growth fund needs VIP level " + need + ".");
			PayGold(p, (ulong)Parameter("growth_fund_price"));
			b.FundActive = true;
		}

		public int ClaimFund(Player p, uint fortressLevel, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow r = Gds["growth_fund"].By("fortress_lv", fortressLevel);
			if (r == null) throw new RuleException("No growth fund step " + fortressLevel + ".");
			if (!b.FundActive) throw new RuleException("Buy the growth fund first.");
			if (b.FundClaimed.Contains(fortressLevel)) throw new RuleException("That growth fund step has been claimed already.");
			if (MaxLevel(p, "fortress") < fortressLevel) throw new RuleException("That step needs fortress level " + fortressLevel + ".");
			b.FundClaimed.Add(fortressLevel);
			p.Gold += (ulong)r.Int("fund_gold");
			return r.Int("fund_gold");
		}

		// The text-only event, for as long as the recharge events run.
		public RpCustomActivityInfo CustomActivity()
		{
			return new RpCustomActivityInfo { title = "event.plain_text.title", content = "event.plain_text.content", endAt = EventStart + EventDays * 86400 - 1 };
		}

		#endregion

		#region payments

		// Records a paid purchase (the store never pays: only tests call this): its gold, extra gold and first-buy gold,
		// VIP experience of its gold, the first recharge gift made claimable, a gold mine card bought or lengthened.
		public RpRechargeCompleted Purchase(Player p, string productId, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow row = Gds["payment"].By("internal_id", productId ?? "");
			if (row == null) throw new RuleException("No product " + productId + ".");
			if (row.Int("payment_type") == 2)
			{
				GoldMine m;
				if (b.GoldMines.TryGetValue(productId, out m) && GoldMineDaysLeft(m, now) > GoldMineDays)
					throw new RuleException("That card still has more than " + GoldMineDays + " days.");
				if (m == null || GoldMineExpired(m, now)) b.GoldMines[productId] = new GoldMine { Id = productId, BuyAt = now, LastDays = GoldMineDays };
				else m.LastDays += GoldMineDays;
			}
			bool first = !b.Purchases.Exists(x => x.Product == productId);
			int gold = row.Int("gold");
			p.Gold += (ulong)(gold + row.Int("extra_gold") + (first ? row.Int("firstbuy_extra_gold") : 0));
			p.VipExp += (ulong)gold;
			b.Purchases.Add(new Purchase { Product = productId, Gold = gold, At = now });
			if (b.FirstRecharge == FirstRechargeStatusType.NOT_EXISTS) b.FirstRecharge = FirstRechargeStatusType.NOT_CLAIMED;
			return new RpRechargeCompleted { itemId = productId, rechargeOK = true };
		}

		public RpPaymentStatus PaymentStatus(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var rp = new RpPaymentStatus { frStatus = b.FirstRecharge };
			var seen = new HashSet<string>();
			foreach (Purchase x in b.Purchases)
				if (seen.Add(x.Product)) rp.rechargeList.Add(new PaymentRechargeRec { id = x.Product });
			foreach (GoldMine m in b.GoldMines.Values)
				rp.goldMineList.Add(new PaymentGoldMineRec { id = m.Id, buyAt = m.BuyAt, claimAt = m.ClaimAt, lastDays = m.LastDays });
			return rp;
		}

		// As PaymentProxy reads a card: it ends buyAt + lastDays days; the day turns at the next refresh.
		static long NextDay(long now) { return (DayOf(now) + 1) * 86400; }
		static long GoldMineEnd(GoldMine m) { return m.BuyAt + (long)m.LastDays * 86400; }
		static bool GoldMineExpired(GoldMine m, long now) { return GoldMineEnd(m) <= NextDay(now); }

		static long GoldMineDaysLeft(GoldMine m, long now)
		{
			return GoldMineExpired(m, now) ? 0 : (GoldMineEnd(m) - NextDay(now)) / 86400;
		}

		// A card pays goldmine_gold_per_day once a day while it lasts.
		public int ClaimGoldMine(Player p, string id, long now)
		{
			QuestBook b = Book(p, now);
			GoldMine m;
			if (!b.GoldMines.TryGetValue(id ?? "", out m)) throw new RuleException("That card has not been bought.");
			if (GoldMineExpired(m, now)) throw new RuleException("That card has run out.");
			if (m.ClaimAt >= DayOf(now) * 86400) throw new RuleException("Today's gold of that card has been claimed already.");
			int gold = Parameter("goldmine_gold_per_day");
			m.ClaimAt = now;
			p.Gold += (ulong)gold;
			return gold;
		}

		public GdsRow ClaimFirstRecharge(Player p, long now)
		{
			QuestBook b = Book(p, now);
			if (b.FirstRecharge == FirstRechargeStatusType.CLAIMED) throw new RuleException("The first recharge gift has been claimed already.");
			if (b.FirstRecharge != FirstRechargeStatusType.NOT_CLAIMED) throw new RuleException("The first recharge gift needs a recharge first.");
			GdsRow row = Gds["first_recharge"].By("first_recharge_id", "firstrecharge");
			b.FirstRecharge = FirstRechargeStatusType.CLAIMED;
			if (row != null) Give(p, row.Structs("first_recharge_reward_content"));
			return row;
		}

		long RechargedBetween(QuestBook b, long from, long to)
		{
			long sum = 0;
			foreach (Purchase x in b.Purchases) if (x.At >= from && x.At <= to) sum += x.Gold;
			return sum;
		}

		long SumEnd { get { return EventStart + EventDays * 86400 - 1; } }

		static List<Reward> SumRewards(int tier)
		{
			switch (tier)
			{
				case 0: return new List<Reward> { R(ItemType.ITEM_NORMAL, "speedup_5m", 5) };
				case 1: return new List<Reward> { R(ItemType.ITEM_NORMAL, "speedup_1h", 2), R(ItemType.ITEM_SILVER, "silver", 5000) };
				default: return new List<Reward> { R(ItemType.ITEM_GENERAL, "Darius", 1), R(ItemType.ITEM_GOLD, "gold", 200) };
			}
		}

		// The recharge total event: each tier is earned by the gold recharged during it, claimed once.
		public RpSumRechargeActivityInfoList SumRecharge(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var info = new SumRechargeActivityInfo { id = SumRechargeId, start = EventStart, end = SumEnd, currentAmount = (uint)RechargedBetween(b, EventStart, SumEnd) };
			for (int i = 0; i < SumTiers.Length; i++)
			{
				var tier = new RewardsInfo { amount = (uint)SumTiers[i] };
				tier.rewards.AddRange(SumRewards(i));
				info.rewardsInfoList.Add(tier);
				info.claimStatus.Add(b.SumClaimed.Contains((uint)i) ? 1u : 0u);
			}
			var rp = new RpSumRechargeActivityInfoList();
			rp.sumRechargeActivityInfoList.Add(info);
			return rp;
		}

		public List<Reward> ClaimSumRecharge(Player p, string id, uint pos, long now)
		{
			QuestBook b = Book(p, now);
			if (id != SumRechargeId || now < EventStart || now > SumEnd) throw new RuleException("That recharge event is not running.");
			if (pos >= SumTiers.Length) throw new RuleException("No such reward.");
			if (b.SumClaimed.Contains(pos)) throw new RuleException("That reward has been claimed already.");
			if (RechargedBetween(b, EventStart, SumEnd) < SumTiers[pos]) throw new RuleException("That reward needs " + SumTiers[pos] + " gold recharged.");
			b.SumClaimed.Add(pos);
			List<Reward> w = SumRewards((int)pos);
			Grant(p, w);
			return w;
		}

		static List<Reward> ContinuousRewards(int day)
		{
			if (day == 0) return new List<Reward> { R(ItemType.ITEM_GENERAL, "Adeline", 1), R(ItemType.ITEM_GOLD, "gold", 100) };
			return new List<Reward> { R(ItemType.ITEM_NORMAL, "speedup_5m", day), R(ItemType.ITEM_SILVER, "silver", 1000 * day) };
		}

		long RechargedOnEventDay(QuestBook b, int day)
		{
			long from = EventStart + (day - 1) * 86400L;
			return RechargedBetween(b, from, from + 86399);
		}

		// The days in a row up to today (or up to yesterday while today is not met) with ContinuousNeedGold recharged.
		int ContinueDays(QuestBook b, int today)
		{
			int d = RechargedOnEventDay(b, today) >= ContinuousNeedGold ? today : today - 1, n = 0;
			for (; d >= 1 && RechargedOnEventDay(b, d) >= ContinuousNeedGold; d--) n++;
			return n;
		}

		// The continuous recharge event: day d (1..EventDays) is earned by recharging on that day; day 0, the streak
		// reward, by ContinuousStreakDays days in a row.
		public RpContinuousRechargeQuest ContinuousRecharge(Player p, long now)
		{
			QuestBook b = Book(p, now);
			int today = (int)Math.Min(EventDays, Math.Max(1, DayOf(now) - DayOf(EventStart) + 1));
			var rp = new RpContinuousRechargeQuest
			{
				startAt = (ulong)EventStart, closeAt = (ulong)(EventStart + EventDays * 86400 - 1), date = today,
				todayRecharge = (int)RechargedOnEventDay(b, today), continueDay = ContinueDays(b, today), additionNeedDay = ContinuousStreakDays,
			};
			for (int d = 0; d <= EventDays; d++)
			{
				bool met = d == 0 ? rp.continueDay >= ContinuousStreakDays : RechargedOnEventDay(b, d) >= ContinuousNeedGold;
				var q = new ContinuousRechargeQuest
				{
					day = d, needGold = d == 0 ? 0 : ContinuousNeedGold,
					status = b.ContinuousClaimed.Contains(d) ? ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_CLAIMED
						: met ? ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_COMPLTED : ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_UNFINISHED,
				};
				q.rewards.AddRange(ContinuousRewards(d));
				rp.quests.Add(q);
			}
			return rp;
		}

		public List<Reward> ClaimContinuous(Player p, int day, long now)
		{
			QuestBook b = Book(p, now);
			if (now < EventStart || now > EventStart + EventDays * 86400 - 1) throw new RuleException("The continuous recharge event is not running.");
			if (day < 0 || day > EventDays) throw new RuleException("No such day.");
			ContinuousRechargeQuest q = ContinuousRecharge(p, now).quests[day];
			if (q.status == ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_CLAIMED) throw new RuleException("That reward has been claimed already.");
			if (q.status != ContinuousRechargeQuestStatus.CONTINUOUS_RECHARGE_STATUS_COMPLTED)
				throw new RuleException(day == 0 ? "That reward needs " + ContinuousStreakDays + " days of recharge in a row." : "That day needs " + ContinuousNeedGold + " gold recharged.");
			b.ContinuousClaimed.Add(day);
			Grant(p, q.rewards);
			return q.rewards;
		}

		#endregion

		#region lucky draw

		DrawRecord DrawRec(QuestBook b, string type, long now)
		{
			DrawRecord d;
			if (!b.Draws.TryGetValue(type, out d)) b.Draws[type] = d = new DrawRecord();
			if (d.FreeDay != DayOf(now))
			{
				d.FreeDay = DayOf(now);
				d.FreeToday = 0;
			}
			return d;
		}

		public RpLuckDrawRecords DrawRecords(Player p, long now)
		{
			QuestBook b = Book(p, now);
			var rp = new RpLuckDrawRecords();
			foreach (GdsRow r in Gds["lucky_draw"].Rows)
			{
				DrawRecord d = DrawRec(b, r.Str("luckydraw_type"), now);
				rp.recs.Add(new LuckDrawRecord { type = r.Str("luckydraw_type"), lastDrawAt = d.LastFreeAt, dayDrawTimes = d.FreeToday, drawTimes = d.Total });
			}
			return rp;
		}

		// LuckyDrawProxy.GetRealGoldCost: ten draws or more cost 90 %, rounded up.
		public static int DrawGoldCost(int single, int times)
		{
			int sum = single * times;
			return times >= 10 ? (int)Math.Ceiling(sum * 0.9) : sum;
		}

		Reward DrawFrom(int dropId)
		{
			GdsRow drop = Gds["item_droplist"].By("drop_id", dropId);
			if (drop == null) throw new RuleException("The draw pond " + dropId + " is empty.");
			string[] d = Weighted(drop.Structs("drop_content"), s => s.Length > 3 ? int.Parse(s[3], CultureInfo.InvariantCulture) : 0);
			return R((ItemType)int.Parse(d[0], CultureInfo.InvariantCulture), d[1], int.Parse(d[2], CultureInfo.InvariantCulture));
		}

		// A draw: open from VIP need_condition; free once free_countdown (ms) has passed since the last free one, at most
		// free_time_day a day (0: no daily limit); else paid (consume type 2 gold, 1 an item). Each draw_time-th draw
		// comes from the special pond.
		public List<Reward> Draw(Player p, string type, int times, bool free, long now)
		{
			QuestBook b = Book(p, now);
			GdsRow row = Gds["lucky_draw"].By("luckydraw_type", type ?? "");
			if (row == null) throw new RuleException("No lucky draw " + type + ".");
			if (VipLevel(p) < row.Int("need_condition")) throw new RuleException("That draw needs VIP level " + row.Int("need_condition") + ".");
			if (times != 1 && times != 10) throw new RuleException("Draw once or ten times.");
			DrawRecord d = DrawRec(b, type, now);
			if (free)
			{
				int perDay = row.Int("free_time_day");
				if (times != 1 || now - d.LastFreeAt < row.Int("free_countdown") / 1000 || perDay > 0 && d.FreeToday >= perDay)
					throw new RuleException("No free draw now.");
				d.LastFreeAt = now;
				d.FreeToday++;
			}
			else
			{
				string[] cost = row.Str("luckydraw_consume").Split('|');
				int qty = int.Parse(cost[2], CultureInfo.InvariantCulture);
				if (cost[0] == "2") PayGold(p, (ulong)DrawGoldCost(qty, times));
				else TakeItem(p, cost[1], qty * times);
			}
			var got = new List<Reward>();
			for (int i = 0; i < times; i++)
			{
				d.Total++;
				int every = row.Int("draw_time"), special = row.Int("special_luckydraw_id");
				got.Add(DrawFrom(every > 0 && special > 0 && d.Total % every == 0 ? special : row.Int("luckydraw_id")));
			}
			Grant(p, got);
			Count(p, "luckydraw", 1, now);
			return got;
		}

		#endregion
	}
}
