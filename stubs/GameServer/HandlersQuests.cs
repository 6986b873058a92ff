// Game server stand-in: the quest, activity, payment and VIP requests. The daily activity list and its chests, the
// daily kingdom quests (refresh, start, claim, star chests), the seven-day and monthly login rewards, the level gifts,
// the growth fund, the recharge events, the gold mine cards and the first recharge gift, and the lucky draw; each
// claim is checked against GameState (GameStateQuests.cs) and answered with the changed list, then the lord's gains.
// The store never pays: a test purchase (H_PUT_FAKE_PAYMENT) is answered as not paid. The city's own requests are
// wrapped to count today's actions, and what they change (level, fortress, quests run out) is pushed after them.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		void RegisterQuests()
		{
			On(RequestId.H_GET_ACTIVITY_QUEST_LIST, ActivityQuestList);
			On(RequestId.H_PUT_CLAIM_ACTIVITY_QUEST, ClaimActivityQuest);
			On(RequestId.H_REFRESH_DAILY_KINGDOM_QUEST, RefreshKingdom);
			On(RequestId.H_TAKE_DAILY_KINGDOM_QUEST, TakeKingdom);
			On(RequestId.H_CLAIM_DAILY_KINGDOM_QUEST, ClaimKingdom);
			On(RequestId.H_CLAIM_DAILY_KINGDOM_QUEST_REWARD, ClaimKingdomStars);
			On(RequestId.H_CLAIM_DAILY_QUEST, ClaimSevenDay);
			On(RequestId.H_GET_ACC_REWARDS, AccRewards);
			On(RequestId.H_CLAIM_ACC_REWARD, ClaimAcc);
			On(RequestId.H_CLAIM_UPGRADE_LEVEL_QUEST, ClaimLevelGift);
			On(RequestId.H_POST_ACTIVATE_GROWTH_FUND, ActivateFund);
			On(RequestId.H_POST_CLAIM_GROWTH_FUND_QUEST, ClaimFund);
			On(RequestId.H_PUT_CLAIM_SUMRECHARGE, ClaimSumRecharge);
			On(RequestId.H_POST_CLAIM_CONTINUOUS_RECHARGE_QUEST, ClaimContinuous);
			On(RequestId.H_PUT_CLAIME_GOLDMINE, ClaimGoldMine);
			On(RequestId.H_PUT_CLAIME_FIRST_RECHARGE_GIFT, ClaimFirstRecharge);
			On(RequestId.H_PUT_FAKE_PAYMENT, FakePayment);
			On(RequestId.H_DRAW_LUCKY, DrawLucky);

			// Today's actions, counted when the request succeeds.
			Wrap(RequestId.H_PUT_UPGRADE_BUILDING, null, (r, p, o, s) => Counted(r, p, "build", 1));
			Wrap(RequestId.H_INSTANCE_UPGRADE_BUILDING, null, (r, p, o, s) => Counted(r, p, "build", 1));
			Wrap(RequestId.H_TRAIN_UNIT, null, (r, p, o, s) => CountTraining(r, p, (RqTraining)o));
			Wrap(RequestId.H_INSTANCE_TRAIN_UNIT, null, (r, p, o, s) => CountTraining(r, p, (RqTraining)o));
			Wrap(RequestId.H_GATHER_RES, ResourcesOf, CountGathered);
			Wrap(RequestId.H_GATHER_RES_ALL, ResourcesOf, CountGathered);
			// Requests that may finish a kingdom quest's job, raise the lord's level or the fortress.
			Wrap(RequestId.H_PUT_INSTNANT_JOB, null, (r, p, o, s) => PushProgress(r, p));
			Wrap(RequestId.H_USE_ITEM, null, (r, p, o, s) => PushProgress(r, p));
			Wrap(RequestId.H_PUT_CLAIM_QUEST, null, (r, p, o, s) => PushProgress(r, p));
			Wrap(RequestId.HEART_BEAT, null, (r, p, o, s) => PushProgress(r, p));
		}

		// Runs after the handler registered so far for the request, when it succeeded for a logged-in lord.
		void Wrap(RequestId id, Func<Player, object> before, Action<Reply, Player, object, object> after)
		{
			Handler inner;
			if (!m_Table.TryGetValue(id, out inner)) return;
			On(id, (r, o) =>
			{
				object snap = r.Player != null && before != null ? before(r.Player) : null;
				string note = inner(r, o);
				if (r.Player != null) after(r, r.Player, o, snap);
				return note;
			}, m_NoLogin.Contains(id));
		}

		// Sent with the login data: what the activity screens and the event hints read.
		void PushActivities(Reply r, Player p)
		{
			long now = GameState.Now;
			m_St.RecordLogin(p, now);
			r.Push(ResponseId.PAYMENT_STATUS, m_St.PaymentStatus(p, now));
			r.Push(ResponseId.DAILY_QUESTS, m_St.SevenDays(p, now));
			r.Push(ResponseId.ACC_REWARDS, m_St.AccRewards(p, now));
			r.Push(ResponseId.CUSTOM_ACTIVITY_INFO, m_St.CustomActivity());
			r.Push(ResponseId.SUM_RECHARGE_ACTIVITY_LIST, m_St.SumRecharge(p, now));
			r.Push(ResponseId.CONTINUOUS_RECHARGE_QUEST, m_St.ContinuousRecharge(p, now));
			r.Push(ResponseId.LUCKY_DRAW_RECORDS, m_St.DrawRecords(p, now));
			PushProgress(r, p);
		}

		// The lists a lord's actions move on.
		void PushProgress(Reply r, Player p)
		{
			long now = GameState.Now;
			r.Push(ResponseId.ACTIVITY_QUESTS, m_St.ActivityQuests(p, now));
			r.Push(ResponseId.DAILY_KINGDOM_QUEST_LIST, m_St.KingdomQuests(p, now));
			r.Push(ResponseId.UPGRADE_LEVEL_QUEST, m_St.LevelGifts(p, now));
			r.Push(ResponseId.GROWTH_FUND_QUEST, m_St.GrowthFund(p, now));
		}

		// What a claim gave: resources, the lord, items, quests, and the generals when one joined.
		void PushGains(Reply r, Player p, int generalsBefore)
		{
			if (p.Generals.Count != generalsBefore) r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			PushAfter(r, p, false, false, false);
		}

		void Counted(Reply r, Player p, string key, long n)
		{
			m_St.Count(p, key, n, GameState.Now);
			PushProgress(r, p);
		}

		void CountTraining(Reply r, Player p, RqTraining rq)
		{
			long now = GameState.Now;
			m_St.Count(p, "train:" + (rq.type ?? "").ToLowerInvariant() + "|" + rq.level, (long)rq.quantity, now);
			Counted(r, p, "train", 1);
		}

		static object ResourcesOf(Player p) { return new[] { p.City.Food, p.City.Wood, p.City.Silver }; }

		void CountGathered(Reply r, Player p, object o, object before)
		{
			var was = (ulong[])before;
			long now = GameState.Now;
			m_St.Count(p, "gather:food", (long)(p.City.Food - Math.Min(p.City.Food, was[0])), now);
			m_St.Count(p, "gather:wood", (long)(p.City.Wood - Math.Min(p.City.Wood, was[1])), now);
			m_St.Count(p, "gather:silver", (long)(p.City.Silver - Math.Min(p.City.Silver, was[2])), now);
			Counted(r, p, "city_gather_resource", 1);
		}

		string ActivityQuestList(Reply r, object o)
		{
			RpActivityQuests rp = m_St.ActivityQuests(r.Player, GameState.Now);
			r.Push(ResponseId.ACTIVITY_QUESTS, rp);
			r.Done();
			return "score " + rp.score;
		}

		string ClaimActivityQuest(Reply r, object o)
		{
			var rq = (RqClaimActivityQuest)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			GdsRow row = m_St.ClaimActivityReward(p, rq.rewardId, GameState.Now);
			r.Push(ResponseId.ACTIVITY_QUESTS, m_St.ActivityQuests(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return rq.rewardId + ": " + row.Str("dailyactivity_reward_content");
		}

		string RefreshKingdom(Reply r, object o)
		{
			var rq = (RqRefreshDailyKingdomQuest)o;
			Player p = r.Player;
			m_St.RefreshKingdom(p, rq.type, GameState.Now);
			r.Push(ResponseId.DAILY_KINGDOM_QUEST_LIST, m_St.KingdomQuests(p, GameState.Now));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return rq.type.ToString();
		}

		string TakeKingdom(Reply r, object o)
		{
			var rq = (RqDailyKingdomQuestOperation)o;
			Player p = r.Player;
			Job j = m_St.TakeKingdom(p, rq.questId, rq.position, GameState.Now);
			r.Push(ResponseId.JOB_INFO, Messages.Job(j));
			r.Push(ResponseId.DAILY_KINGDOM_QUEST_LIST, m_St.KingdomQuests(p, GameState.Now));
			r.Done();
			return rq.questId + " in slot " + rq.position + ", " + j.Duration + " s, job " + j.Id;
		}

		string ClaimKingdom(Reply r, object o)
		{
			var rq = (RqDailyKingdomQuestOperation)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			KingdomSlot s = m_St.ClaimKingdom(p, rq.questId, rq.position, GameState.Now);
			r.Push(ResponseId.DAILY_KINGDOM_QUEST_LIST, m_St.KingdomQuests(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return rq.questId + ": " + s.Reward.num + " " + s.Reward.type;
		}

		string ClaimKingdomStars(Reply r, object o)
		{
			var rq = (RqClaimDailyKingdomQuestReward)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			GdsRow row = m_St.ClaimKingdomStars(p, rq.rewardId, GameState.Now);
			r.Push(ResponseId.DAILY_KINGDOM_QUEST_LIST, m_St.KingdomQuests(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return rq.rewardId + ": " + row.Str("quest_stars_reward");
		}

		string ClaimSevenDay(Reply r, object o)
		{
			var rq = (RqClaimDailyQuest)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			GdsRow row = m_St.ClaimSevenDay(p, rq.questId, GameState.Now);
			r.Push(ResponseId.DAILY_QUESTS, m_St.SevenDays(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return "day " + rq.questId + ": " + row.Str("reward");
		}

		string AccRewards(Reply r, object o)
		{
			r.Push(ResponseId.ACC_REWARDS, m_St.AccRewards(r.Player, GameState.Now));
			r.Done();
			return null;
		}

		string ClaimAcc(Reply r, object o)
		{
			Player p = r.Player;
			int g = p.Generals.Count;
			AccReward w = m_St.ClaimAcc(p, GameState.Now);
			r.Push(ResponseId.ACC_REWARDS, m_St.AccRewards(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return w.rewardId + ": " + w.rewards.num + " " + w.rewards.name;
		}

		string ClaimLevelGift(Reply r, object o)
		{
			var rq = (RqClaimUpgradeLevelQuest)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			GdsRow row = m_St.ClaimLevelGift(p, rq.questId, GameState.Now);
			r.Push(ResponseId.UPGRADE_LEVEL_QUEST, m_St.LevelGifts(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return "level " + rq.questId + ": " + row.Str("level_reward");
		}

		string ActivateFund(Reply r, object o)
		{
			Player p = r.Player;
			m_St.ActivateFund(p, GameState.Now);
			r.Push(ResponseId.GROWTH_FUND_QUEST, m_St.GrowthFund(p, GameState.Now));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return "growth fund bought";
		}

		string ClaimFund(Reply r, object o)
		{
			var rq = (RqClaimGrowthFundQuest)o;
			Player p = r.Player;
			int gold = m_St.ClaimFund(p, rq.questId, GameState.Now);
			r.Push(ResponseId.GROWTH_FUND_QUEST, m_St.GrowthFund(p, GameState.Now));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return "fortress " + rq.questId + ": " + gold + " gold";
		}

		string ClaimSumRecharge(Reply r, object o)
		{
			var rq = (RqClaimSumRecharge)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			m_St.ClaimSumRecharge(p, rq.id, rq.pos, GameState.Now);
			r.Push(ResponseId.SUM_RECHARGE_ACTIVITY_LIST, m_St.SumRecharge(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return rq.id + " tier " + rq.pos;
		}

		string ClaimContinuous(Reply r, object o)
		{
			var rq = (RqClaimContinuousQuest)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			m_St.ClaimContinuous(p, rq.day, GameState.Now);
			r.Push(ResponseId.CONTINUOUS_RECHARGE_QUEST, m_St.ContinuousRecharge(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return "day " + rq.day;
		}

		string ClaimGoldMine(Reply r, object o)
		{
			var rq = (RqClaimeGoldMine)o;
			Player p = r.Player;
			int gold = m_St.ClaimGoldMine(p, rq.id, GameState.Now);
			r.Push(ResponseId.PAYMENT_STATUS, m_St.PaymentStatus(p, GameState.Now));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return rq.id + ": " + gold + " gold";
		}

		string ClaimFirstRecharge(Reply r, object o)
		{
			Player p = r.Player;
			int g = p.Generals.Count;
			GdsRow row = m_St.ClaimFirstRecharge(p, GameState.Now);
			r.Push(ResponseId.PAYMENT_STATUS, m_St.PaymentStatus(p, GameState.Now));
			PushGains(r, p, g);
			r.Done();
			return row != null ? row.Str("first_recharge_reward_content") : null;
		}

		// The store stand-in: nothing is paid, so the recharge fails and no gold is added.
		string FakePayment(Reply r, object o)
		{
			var rq = (RqFakePayment)o;
			r.Push(ResponseId.RECHARGE_COMPLETED, new RpRechargeCompleted { itemId = rq.id, rechargeOK = false });
			r.Done();
			return rq.id + " not paid";
		}

		string DrawLucky(Reply r, object o)
		{
			var rq = (RqDrawLucky)o;
			Player p = r.Player;
			int g = p.Generals.Count;
			List<Reward> got = m_St.Draw(p, rq.type, rq.times, rq.free, GameState.Now);
			var rp = new RpLuckyDrawPondInfoList();
			rp.list.AddRange(got);
			r.Push(ResponseId.LUCKY_DRAW_RECORDS, m_St.DrawRecords(p, GameState.Now));
			PushGains(r, p, g);
			r.Push(ResponseId.ACTIVITY_QUESTS, m_St.ActivityQuests(p, GameState.Now));
			r.Push(ResponseId.LUCKY_DRAW_POND_LIST, rp);
			r.Done();
			var names = new List<string>();
			foreach (Reward w in got) names.Add(w.num + " " + w.name);
			return rq.type + (rq.free ? " free" : "") + " x" + rq.times + ": " + string.Join(", ", names);
		}
	}
}
