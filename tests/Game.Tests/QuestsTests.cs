using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using common;
using GameServerStandIn;
using NetKit;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// The game with its GDS tables read and the quest, activity and payment proxies initialised, and a fresh game server
/// stand-in with one lord. Show() hands the game what the login sends, built by the stand-in from its state; Connect()
/// links the game's socket to the stand-in, so the proxies' requests are answered by it.
/// </summary>
sealed class QuestWorld : IDisposable
{
	public readonly GameState State;
	public readonly Handlers Handlers;
	/// <summary>
	/// The one player of the account registered in the constructor.
	/// </summary>
	public readonly Player Lord;
	Session m_Session;
	/// <summary>
	/// Set only by Connect; Dispose closes the socket and stops this listener only when it is
	/// non-null, so Show-only worlds skip that step.
	/// </summary>
	TcpListener m_Listener;
	/// <summary>
	/// Records every RpErrorReceived event from construction on; Refusal and Succeeds compare its
	/// count before and after a request to tell a new refusal from older ones.
	/// </summary>
	readonly EventLog m_Errors;
	/// <summary>
	/// Static, so the GDS loading and proxy setup run once per process however many worlds the
	/// tests build.
	/// </summary>
	static bool s_Ready;

	/// <summary>
	/// EnsureGui runs on every call, ahead of the s_Ready check; the rest runs only the first time.
	/// </summary>
	static void EnsureGds()
	{
		TestEnv.EnsureGui();
		if (s_Ready)
			return;
		TestEnv.LoadGdsTables();
		// PaymentProxy reads the store's products at init: a signed-in platform, whose store sells nothing unless the
		// platform stand-in is installed.
		if (UnityEngine.AndroidJavaObject.Native == null)
			UnityEngine.AndroidJavaObject.Native = (m, a) => m == "gaeaplatformGetPurchaseItemListJSON" ? "{}" : null;
		// Gives the platform delegate user data to read when nothing has set it yet.
		if (WELTEVELPlatformDelegate.platformData == null)
			WELTEVELPlatformDelegate.platformData = new WELTEVELPlatformDelegate.PlatformUserData();
		// The private isInited flag is read by reflection so that only proxies not yet initialised
		// get Init; those already set up keep their state.
		FieldInfo inited = typeof(Proxy).GetField("isInited", BindingFlags.NonPublic | BindingFlags.Instance);
		ProxyMgr m = App.ProxyMgr;
		// Init runs in the order of this array.
		foreach (Proxy proxy in new Proxy[] { m.BuffDataProxy, m.OuterCityProxy, m.CityProxy, m.TroopProxy, m.RequirementProxy,
			m.SkillGDSProxy, m.GeneralProxy, m.ResearchProxy, m.PlayerItemProxy, m.QuestProxy, m.PaymentProxy, m.ActivityLevelGiftProxy })
			if (!(bool)inited.GetValue(proxy))
				proxy.Init();
		s_Ready = true;
	}

	/// <summary>
	/// Each world gets its own GameState and a lord under a fresh random account name, so no test
	/// sees another test's lord.
	/// </summary>
	public QuestWorld()
	{
		EnsureGds();
		State = new GameState(new Gds(Path.Combine(TestEnv.BaseDir, "data")));
		Handlers = new Handlers(State);
		bool created;
		// The created flag is not read; the new account's first player becomes the lord.
		Lord = State.Register("quests:" + Guid.NewGuid().ToString("N"), out created).Players.Values.First();
		// Created before any request, so every refusal this world's requests cause is counted.
		m_Errors = new EventLog(App.EventMgr, EventId.RpErrorReceived);
		App.ProxyMgr.ApplicationProxy.SetServerTimeMS(GameState.NowMs);
		App.ProxyMgr.ApplicationProxy.SetNewDayTimeSecond(Messages.NextRefresh());
	}

	public static long Now { get { return GameState.Now; } }

	/// <summary>Hands the game a message as if the stand-in had pushed it.</summary>
	public void Give(ResponseId id, object msg) { App.SocketMgr.FakeDispatch(id, msg); }

	/// <summary>What the login sends: the lord, his city and lists, and the activities (built from the state).</summary>
	public QuestWorld Show()
	{
		var msgs = new List<KeyValuePair<ResponseId, object>>();
		lock (State.Lock)
		{
			long now = Now;
			// The login is recorded before the activities are built, so those built from it see
			// today's login; a new lord can thus claim day 0 of the sign-in right away.
			State.RecordLogin(Lord, now);
			Action<ResponseId, object> add = (id, m) => msgs.Add(new KeyValuePair<ResponseId, object>(id, m));
			// The game gets these in this order: user and player first, then the city and its
			// lists, then quests and activities.
			add(ResponseId.USER, new RpUser { user = Messages.User(Lord.Account) });
			add(ResponseId.PLAYER, Messages.Player(State, Lord));
			add(ResponseId.CITY, Messages.City(Lord.City));
			add(ResponseId.BUILDING_LIST, Messages.Buildings(Lord.City));
			add(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(Lord.City));
			add(ResponseId.JOB_INFO_LIST, Messages.Jobs(Lord));
			add(ResponseId.UNIT_LIST, Messages.Units(Lord));
			add(ResponseId.GENERAL_LIST, Messages.Generals(Lord));
			add(ResponseId.RESEARCH_LIST, Messages.Research(Lord));
			add(ResponseId.PLAYER_ITEM_LIST, Messages.Items(Lord));
			add(ResponseId.QUESTS, Messages.Quests(State, Lord));
			// Carries the tutorial steps the account has already seen, so the game does not start
			// those tutorials again.
			var fte = new RpTriggerFteLog();
			fte.steps.AddRange(Lord.Account.FteSteps);
			add(ResponseId.GET_TRIGGER_FTE, fte);
			add(ResponseId.PAYMENT_STATUS, State.PaymentStatus(Lord, now));
			add(ResponseId.DAILY_QUESTS, State.SevenDays(Lord, now));
			add(ResponseId.ACC_REWARDS, State.AccRewards(Lord, now));
			add(ResponseId.CUSTOM_ACTIVITY_INFO, State.CustomActivity());
			add(ResponseId.SUM_RECHARGE_ACTIVITY_LIST, State.SumRecharge(Lord, now));
			add(ResponseId.CONTINUOUS_RECHARGE_QUEST, State.ContinuousRecharge(Lord, now));
			add(ResponseId.LUCKY_DRAW_RECORDS, State.DrawRecords(Lord, now));
			add(ResponseId.ACTIVITY_QUESTS, State.ActivityQuests(Lord, now));
			add(ResponseId.DAILY_KINGDOM_QUEST_LIST, State.KingdomQuests(Lord, now));
			add(ResponseId.UPGRADE_LEVEL_QUEST, State.LevelGifts(Lord, now));
			add(ResponseId.GROWTH_FUND_QUEST, State.GrowthFund(Lord, now));
		}
		foreach (var kv in msgs)
			Give(kv.Key, kv.Value);
		return this;
	}

	/// <summary>Connects the game's socket to the stand-in, logged in as the lord, then shows the login data.</summary>
	public QuestWorld Connect()
	{
		// The listener comes back through the out parameter and is kept for Dispose.
		m_Session = TestEnv.Link(Lord, State, Handlers, null, out m_Listener);
		return Show();
	}

	/// <summary>Runs frames until cond holds (the answer to a request the game sent has been handled).</summary>
	public bool Until(Func<bool> cond) { return TestEnv.FramesUntil(cond, 600, 5); }

	/// <summary>Sends a request through action and waits for its refusal; the message the game was given.</summary>
	public string Refusal(Action send)
	{
		// The count taken before sending tells this refusal from earlier ones; if several arrive,
		// the message of the last one is returned.
		int before = m_Errors.Got.Count;
		send();
		Assert.True(Until(() => m_Errors.Got.Count > before), "no refusal came");
		return ((RpError)m_Errors.Got.Last().Value).message;
	}

	/// <summary>Sends a request whose success callback is given as the argument, and waits for it.</summary>
	public void Succeeds(Action<SocketMgr.SuccessCallback> send)
	{
		// Waits for either the callback or a new refusal; a refusal makes the second assert fail
		// with the server's message, and a timeout fails the first.
		bool done = false;
		int before = m_Errors.Got.Count;
		send(() => done = true);
		Assert.True(Until(() => done || m_Errors.Got.Count > before), "no answer came");
		Assert.True(done, m_Errors.Got.Count > before ? ((RpError)m_Errors.Got.Last().Value).message : "");
	}

	/// <summary>Opens a dialog as its menu button does and returns its view once past the opening animation.</summary>
	public T Open<T>(GUIDialogId id, object param = null) where T : Component
	{
		// WaitForAnimLockOnly is passed through to OpenDialog; Shown then waits for the view to be
		// active.
		App.GUIMgr.OpenDialog(id, param, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
		return Shown<T>();
	}

	/// <summary>The view of that type once it is showing.</summary>
	public T Shown<T>() where T : Component
	{
		T found = null;
		// The found view is captured inside the condition so it can be returned; it must also be
		// active in the hierarchy, not merely present.
		Assert.True(Until(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && found.gameObject.activeInHierarchy), typeof(T).Name + " did not show");
		// Extra frames let the opening animation end before a test touches the view's widgets.
		TestEnv.Frames(30);
		return found;
	}

	public void Close(GUIDialogId id)
	{
		App.GUIMgr.CloseDialog(id);
		// Waits until the GUI manager no longer holds the dialog, so the next test cannot find it.
		Assert.True(Until(() => App.GUIMgr.GetDialog(id) == null), id + " did not close");
	}

	public void Dispose()
	{
		// The error log stops first, so refusals caused by the teardown are not recorded.
		m_Errors.Stop();
		if (m_Listener != null)
		{
			TestEnv.CloseSocket();
			m_Listener.Stop();
		}
		// The refusals' message boxes.
		TestEnv.CloseDialogsLeftOpen();
	}
}

public class QuestsTests
{
	static long Now { get { return QuestWorld.Now; } }

	[Fact]
	public void FinishedQuestIsClaimedOnceAndAnOpenOneIsRefused()
	{
		using (var w = new QuestWorld())
		{
			// Set before Connect, so the login data already shows quest 1 done; the test expects
			// its claim to add 500 silver.
			w.Lord.City.Slots.Values.First(s => s.Name == "farm").Level = 1;
			w.Connect();
			QuestProxy quests = App.ProxyMgr.QuestProxy;
			Quest first = quests.GetQuestInMenu();
			Assert.Equal(1u, first.questId);
			Assert.True(first.isCompleted);
			ulong silver = App.ProxyMgr.CityProxy.city.silver;

			// A successful claim leaves no completed quest and adds 500 silver, e.g. 1000 becomes
			// 1500; a second claim of quest 1 is then refused.
			w.Succeeds(ok => quests.ClaimReward(1, ok));
			Assert.Equal(0, quests.GetCompletedQuestsCount());
			Assert.Equal(silver + 500, App.ProxyMgr.CityProxy.city.silver);
			Assert.Equal("That quest is not done yet.", w.Refusal(() => quests.ClaimReward(1)));
			// Quest 2 (a residence) is open now that quest 1 is claimed, and not done.
			Assert.Contains(quests.GetAllQuests(), q => q.questId == 2 && !q.isCompleted);
			Assert.Equal("That quest is not done yet.", w.Refusal(() => quests.ClaimReward(2)));
		}
	}

	[Fact]
	public void KingdomQuestIsClaimableOnlyOnceItsJobHasEnded()
	{
		using (var w = new QuestWorld())
		{
			// Set before Connect, so the login's kingdom quest list is built for a level 5 lord
			// and slot 0 holds an unaccepted quest.
			w.Lord.Level = 5;
			w.Connect();
			DailyKingdomQuestProxy kq = App.ProxyMgr.DailyKingdomQuestProxy;
			DailyKingdomQuest q = kq.GetKingdomQuestInfoByIndex(0);
			Assert.Equal(DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE, q.status);

			kq.AcceptDailyKingdomQuest(q.questId, 0);
			Assert.True(w.Until(() => kq.GetKingdomQuestInfoByIndex(0).status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED));
			string jobId = kq.GetKingdomQuestInfoByIndex(0).jobId;
			Assert.True(w.Until(() => App.ProxyMgr.JobProxy.GetJobByJobID(jobId) != null), "the quest's job did not reach the game");
			Assert.Equal(1, kq.GetKingdomQuestAcceptedCount());
			// While the job runs the quest counts as accepted (1) but cannot be claimed.
			Assert.Equal("That daily quest is not finished yet.", w.Refusal(() => kq.ClaimDailyKingdomQuest(q.questId, 0, null)));

			// Finished for gold from its speed-up dialog (the item's btnSpeedUp): the quest is done and claimable.
			EventDelegate.Execute(w.Open<InstantFinishDialog>(GUIDialogId.InstantFinish, new Tupple<string, Action>(jobId, null)).btnInstant.onClick);
			Assert.True(w.Until(() => kq.GetKingdomQuestInfoByIndex(0).status == DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_COMPLETED));
			long exp = App.ProxyMgr.PlayerProxy.player.shareExp, growth = App.ProxyMgr.PlayerProxy.player.growthPoint;
			w.Succeeds(ok => kq.ClaimDailyKingdomQuest(q.questId, 0, ok));
			// The stars gained equal the quest_stars of the quest's quality in the
			// daily_quest_quality table.
			Assert.Equal(GDSKit.daily_quest_quality.GetInstance((int)q.quality).quest_stars, kq.GetKingdomQuestAcquireStar());
			// The reward may raise shared exp, growth points or both, so either rising passes.
			Assert.True(App.ProxyMgr.PlayerProxy.player.shareExp > exp || App.ProxyMgr.PlayerProxy.player.growthPoint > growth);
			// A new quest is offered in the slot.
			Assert.Equal(DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_NONE, kq.GetKingdomQuestInfoByIndex(0).status);
		}
	}

	[Fact]
	public void StarChestNeedsItsStarsAndOpensOnce()
	{
		using (var w = new QuestWorld())
		{
			DailyKingdomQuestProxy kq = App.ProxyMgr.DailyKingdomQuestProxy;
			// Four stars, one short of the five the first chest needs, so the first request is
			// refused.
			w.State.Book(w.Lord, Now).Stars = 4;
			w.Connect();
			Assert.Equal(DailyKingdomQuestProxy.RewardState.UNFINISH, kq.GetRewardState("queststars_reward_level_1"));
			Assert.Equal("That chest needs 5 stars.", w.Refusal(() => kq.ClaimDailyKingdomQuestStarReward("queststars_reward_level_1", null)));

			lock (w.State.Lock)
				w.State.Book(w.Lord, Now).Stars = 5;
			// Resends the login data so the proxy sees the fifth star; without it the proxy would
			// still hold four and report UNFINISH.
			w.Show();
			Assert.Equal(DailyKingdomQuestProxy.RewardState.FINISH, kq.GetRewardState("queststars_reward_level_1"));
			w.Succeeds(ok => kq.ClaimDailyKingdomQuestStarReward("queststars_reward_level_1", ok));
			Assert.Equal(DailyKingdomQuestProxy.RewardState.COLLECTED, kq.GetRewardState("queststars_reward_level_1"));
			// After one opening the chest reads COLLECTED and a second request is refused for the
			// rest of the day.
			Assert.Equal("That star chest has been opened already today.", w.Refusal(() => kq.ClaimDailyKingdomQuestStarReward("queststars_reward_level_1", null)));
		}
	}

	[Fact]
	public void SignInRewardIsClaimedOnceADay()
	{
		// Connect returns the world, so the using block still disposes it.
		using (var w = new QuestWorld().Connect())
		{
			ActivityLoginProxy signIn = App.ProxyMgr.ActivityLoginProxy;
			Assert.True(signIn.IsRewardCanCliaimedToday(0));
			ulong silver = App.ProxyMgr.CityProxy.city.silver;

			w.Succeeds(ok => signIn.ClaimReward(ok));
			Assert.True(signIn.IsTodayClaimed());
			// The first claim sets the sign-in count to 1 and adds 1000 silver; day 1's reward
			// stays unclaimed until another day.
			Assert.Equal(1u, App.ProxyMgr.PlayerProxy.player.accCounts);
			Assert.True(signIn.IsRewardClaimed(0));
			Assert.False(signIn.IsRewardCanCliaimedToday(0));
			Assert.False(signIn.IsRewardClaimed(1));
			Assert.Equal(silver + 1000, App.ProxyMgr.CityProxy.city.silver);
			Assert.Equal("Today's sign-in reward has been claimed already.", w.Refusal(() => signIn.ClaimReward()));
		}
	}

	[Fact]
	public void LevelGiftNeedsTheLevelAndIsClaimedOnce()
	{
		using (var w = new QuestWorld().Connect())
		{
			var gifts = App.ProxyMgr.ActivityLevelGiftProxy;
			// A new lord is below level 2, so no level gift is claimable and gift 2 is refused.
			Assert.False(gifts.CanClaimUpgradeQuest());
			Assert.Equal("The gift of level 2 needs lord level 2.", w.Refusal(() => gifts.ReqSendClaimedLevelQuestAward(2, null, null)));

			lock (w.State.Lock)
				w.Lord.Level = 3;
			w.Show();
			Assert.True(gifts.CanClaimUpgradeQuest());
			w.Succeeds(ok => gifts.ReqSendClaimedLevelQuestAward(2, ok, null));
			Assert.Equal(UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_CLAIMED, gifts.UpgradeLevelQuest.quests.First(q => q.questId == 2).status);
			Assert.Equal(UpgradeLevelQuestStatus.LEVEL_QUEST_STATUS_COMPLTED, gifts.UpgradeLevelQuest.quests.First(q => q.questId == 3).status);
			Assert.Equal("The gift of level 2 has been claimed already.", w.Refusal(() => gifts.ReqSendClaimedLevelQuestAward(2, null, null)));
		}
	}

	[Fact]
	public void GrowthFundNeedsVipAndPaysAReachedStepOnce()
	{
		using (var w = new QuestWorld())
		{
			// Starts with 1000 gold and no VIP exp, so activation is refused for lack of VIP level
			// 2.
			w.Lord.Gold = 1000;
			w.Connect();
			var fund = App.ProxyMgr.ActivityLevelGiftProxy;
			Assert.Equal("The growth fund needs VIP level 2.", w.Refusal(() => fund.ReqActiveGrowthFund(null, null)));

			lock (w.State.Lock)
				w.Lord.VipExp = 400;
			w.Show();
			w.Succeeds(ok => fund.ReqActiveGrowthFund(ok, null));
			Assert.True(fund.IsFundQuestActive());
			Assert.Equal(500ul, App.ProxyMgr.PlayerProxy.player.gold);
			// Step 3 is refused until the fortress reaches level 3; once it has, the step pays 300
			// gold, 500 to 800, and a second claim is refused.
			Assert.Equal("That step needs fortress level 3.", w.Refusal(() => fund.ReqClaimGrowthFundQuest(3, null, null)));

			lock (w.State.Lock)
				w.Lord.City.Slots.Values.First(s => s.Name == "fortress").Level = 3;
			w.Show();
			Assert.True(fund.CanClaimGrowthFundQuest());
			w.Succeeds(ok => fund.ReqClaimGrowthFundQuest(3, ok, null));
			Assert.Equal(800ul, App.ProxyMgr.PlayerProxy.player.gold);
			Assert.Equal("That growth fund step has been claimed already.", w.Refusal(() => fund.ReqClaimGrowthFundQuest(3, null, null)));
		}
	}

	[Fact]
	public void StoreAnswersUnpaidAndOnlyARecordedPurchaseOpensTheFirstRechargeGift()
	{
		using (var w = new QuestWorld().Connect())
		{
			PaymentProxy pay = App.ProxyMgr.PaymentProxy;
			// The listener is registered before the purchase and removed in finally, so the answer
			// is caught and no later test keeps this handler.
			RpRechargeCompleted result = null;
			Action<object> got = o => result = (RpRechargeCompleted)o;
			App.SocketMgr.AddListener(ResponseId.RECHARGE_COMPLETED, got);
			try
			{
				// With the store answering unpaid, the recharge result reports failure and gold
				// stays at the new lord's 500.
				pay.DebugBuyProduct("gold_pack_3", 1);
				Assert.True(w.Until(() => result != null));
			}
			finally { App.SocketMgr.RmListener(ResponseId.RECHARGE_COMPLETED, got); }
			Assert.False(result.rechargeOK);
			Assert.Equal(500ul, App.ProxyMgr.PlayerProxy.player.gold);
			Assert.Equal(FirstRechargeStatusType.NOT_EXISTS, pay.GetFirstChargeState());
			Assert.Equal("The first recharge gift needs a recharge first.", w.Refusal(() => pay.ClaimFirstRechargeGift("firstrecharge")));

			// The test's own purchase: 980 gold, 150 extra and 980 for the first buy.
			lock (w.State.Lock)
				w.State.Purchase(w.Lord, "gold_pack_3", Now);
			w.Show();
			Assert.Equal(FirstRechargeStatusType.NOT_CLAIMED, pay.GetFirstChargeState());
			// 500 + 980 + 150 + 980 = 2610 gold after the recorded purchase.
			Assert.Equal(500ul + 980 + 150 + 980, App.ProxyMgr.PlayerProxy.player.gold);
			w.Succeeds(ok => pay.ClaimFirstRechargeGift("firstrecharge", ok));
			Assert.Equal(FirstRechargeStatusType.CLAIMED, pay.GetFirstChargeState());
			// The gift adds a general to the lord's list.
			Assert.Contains(App.ProxyMgr.GeneralProxy.GeneralList.generalList, g => g.name == "Cedric");
			Assert.Equal("The first recharge gift has been claimed already.", w.Refusal(() => pay.ClaimFirstRechargeGift("firstrecharge")));
		}
	}

	[Fact]
	public void PaymentGridListsTheStoresPacksAndATapEndsUnpaid()
	{
		using (var w = new QuestWorld().Connect())
		{
			// The platform SDK's stand-in as the host installs it, signed in: its store sells the payment table's packs.
			PlatformSdk.Install();
			WELTEVELPlatformDelegate.Rampup();
			PaymentProxy pay = App.ProxyMgr.PaymentProxy;
			pay.SetupProductList();
			PaymentDialog dlg = w.Open<PaymentDialog>(GUIDialogId.Payment);
			PaymentGridItem[] items = dlg.GetComponentsInChildren<PaymentGridItem>();
			// The two cheaper packs show as cards with their prices; the third is in the other
			// layout with its own price label.
			Assert.Equal(new[] { "CNY 6", "CNY 30" }, items.Where(i => i.cardGroup.activeSelf).Select(i => i.lblBuyCard.text).ToArray());
			Assert.Equal("CNY 98", items.Single(i => !i.cardGroup.activeSelf).lblBuyOther.text);

			// The tap locks the pack for the store, whose failure callback unlocks it: no gold.
			ulong gold = App.ProxyMgr.PlayerProxy.player.gold;
			// Counts lock-state events across the tap: one lock from the tap and one unlock from
			// the failure callback give the 2 asserted below.
			var locks = new EventLog(App.EventMgr, EventId.PaymentLockState);
			// Frames run until the click reaches the card's buy button.
			Assert.True(TestEnv.FramesUntil(() => UICamera.Click(items[0].btnBuyCard.gameObject), 60, 5));
			TestEnv.Frames(30);
			locks.Stop();
			Assert.Equal(2, locks.Got.Count);
			// After the failure the pack is unlocked again and gold is unchanged.
			Assert.False(pay.HasLocked("gold_pack_1"));
			Assert.Equal(gold, App.ProxyMgr.PlayerProxy.player.gold);
			w.Close(GUIDialogId.Payment);
		}
	}

	[Fact]
	public void MonthlyCardPaysOnceADayWhileItLasts()
	{
		using (var w = new QuestWorld())
		{
			// Bought before Connect, so the login data already holds the monthly card with 30
			// daily payouts left.
			w.State.Purchase(w.Lord, "gold_pack_1", Now);
			w.Connect();
			PaymentGoldMineRec card = App.ProxyMgr.PaymentProxy.GetGoldmine("gold_pack_1");
			Assert.True(PaymentProxy.CanClaimGoldmine(card));
			Assert.Equal(30ul, PaymentProxy.GetGoldmineRemainTimes(card));

			ulong gold = App.ProxyMgr.PlayerProxy.player.gold;
			// One claim pays 100 gold and leaves 29 payouts; the card cannot be claimed again the
			// same day.
			w.Succeeds(ok => App.ProxyMgr.PaymentProxy.ClaimGoldmine("gold_pack_1", ok));
			Assert.Equal(gold + 100, App.ProxyMgr.PlayerProxy.player.gold);
			card = App.ProxyMgr.PaymentProxy.GetGoldmine("gold_pack_1");
			Assert.False(PaymentProxy.CanClaimGoldmine(card));
			Assert.Equal(29ul, PaymentProxy.GetGoldmineRemainTimes(card));
			Assert.Equal("Today's gold of that card has been claimed already.", w.Refusal(() => App.ProxyMgr.PaymentProxy.ClaimGoldmine("gold_pack_1")));
		}
	}

	[Fact]
	public void RechargeTotalTierIsEarnedByTheGoldRechargedInTheEvent()
	{
		using (var w = new QuestWorld().Connect())
		{
			ActivitySumRechargeProxy sum = App.ProxyMgr.ActivitySumRechargeProxy;
			// The recharge total event runs from login; tier 0 needs 60 gold recharged, which
			// gold_pack_1 reaches while tier 1 stays out of reach.
			Assert.True(sum.IsActivityShow());
			Assert.Equal(ActivitySumRechargeProxy.RewardState.CannotClaim, sum.GetRewardStateByRank(0));
			Assert.Equal("That reward needs 60 gold recharged.", w.Refusal(() => sum.RequestClaimReward(0)));

			lock (w.State.Lock)
				w.State.Purchase(w.Lord, "gold_pack_1", Now);
			w.Show();
			Assert.Equal(ActivitySumRechargeProxy.RewardState.CanClaim, sum.GetRewardStateByRank(0));
			Assert.Equal(ActivitySumRechargeProxy.RewardState.CannotClaim, sum.GetRewardStateByRank(1));
			w.Succeeds(ok => sum.RequestClaimReward(0, ok));
			Assert.Equal(ActivitySumRechargeProxy.RewardState.Claimed, sum.GetRewardStateByRank(0));
			Assert.Equal("That reward has been claimed already.", w.Refusal(() => sum.RequestClaimReward(0)));
		}
	}

	[Fact]
	public void ContinuousRechargeDayIsEarnedByThatDaysRecharge()
	{
		using (var w = new QuestWorld().Connect())
		{
			PaymentProxy pay = App.ProxyMgr.PaymentProxy;
			// GetContinuousChargeInfo is queried by name and returns an object, so results are
			// cast or compared as their boxed values.
			Assert.True((bool)pay.GetContinuousChargeInfo("IsValid"));
			// With no recharge, day 1 needs one and day 2 waits its turn.
			Assert.Equal("NeedCharge", pay.GetContinuousChargeInfo("GetClaimStateByDay", 1));
			Assert.Equal("Wait", pay.GetContinuousChargeInfo("GetClaimStateByDay", 2));
			Assert.Equal("That day needs 60 gold recharged.", w.Refusal(() => pay.AskClaimContinuousReward(1)));

			lock (w.State.Lock)
				w.State.Purchase(w.Lord, "gold_pack_1", Now);
			w.Show();
			// After one day's recharge, day 1 can be claimed, one day counts toward the streak and
			// the special reward (index 0) still needs five days.
			Assert.Equal("CanClaim", pay.GetContinuousChargeInfo("GetClaimStateByDay", 1));
			Assert.Equal(1, pay.GetContinuousChargeInfo("ContinuousChargedDays"));
			Assert.Equal("CantClaim", pay.GetContinuousChargeInfo("SpecialRewardClaimState"));
			w.Succeeds(ok => pay.AskClaimContinuousReward(1, ok));
			Assert.Equal("Claimed", pay.GetContinuousChargeInfo("GetClaimStateByDay", 1));
			Assert.Equal("That reward needs 5 days of recharge in a row.", w.Refusal(() => pay.AskClaimContinuousReward(0)));
		}
	}

	[Fact]
	public void FreeDrawWaitsForItsCountdownAndTenDrawsCostNinetyPercent()
	{
		using (var w = new QuestWorld())
		{
			// 2000 gold covers the ten gold draws tested below.
			w.Lord.Gold = 2000;
			w.Connect();
			LuckyDrawProxy draws = App.ProxyMgr.LuckyDrawProxy;
			LuckyDraw silver = draws.GetDrawData().First(d => d.drawName == "silverluckydraw");
			// DecideIsFree recomputes isFree from the draw's data; the free flag is checked before
			// and after the free draw.
			silver.DecideIsFree();
			Assert.True(silver.isFree);

			// Holds the result count already seen, so each wait looks for a result newer than the
			// last.
			int arrived = 0;
			var results = new EventLog(App.EventMgr, EventId.LuckyDrawResultArrived);
			draws.Draw("silverluckydraw", 1, true);
			Assert.True(w.Until(() => results.Got.Count > arrived));
			arrived = results.Got.Count;
			Assert.Single(draws.LastResult);
			silver.DecideIsFree();
			Assert.False(silver.isFree);
			// After the first free draw, 4 free draws are left today, yet the next free request is
			// refused because its countdown is running.
			Assert.Equal(4, silver.GetFreeTimeToday());
			Assert.Equal("No free draw now.", w.Refusal(() => draws.Draw("silverluckydraw", 1, true)));

			// Ten gold draws: 10 x 200 at 90 %; the tenth comes from the special pond, a general.
			Assert.Equal(1800, draws.GetRealGoldCost(200, 10));
			draws.Draw("goldluckydraw", 10, false);
			Assert.True(w.Until(() => results.Got.Count > arrived));
			results.Stop();
			Assert.Equal(200ul, App.ProxyMgr.PlayerProxy.player.gold);
			Assert.Equal(10, draws.LastResult.Count);
			// The tenth result is the special one, a general.
			Assert.Equal(ItemType.ITEM_GENERAL, draws.LastResult[9].type);
		}
	}

	[Fact]
	public void VipDrawOpensAtItsVipLevel()
	{
		using (var w = new QuestWorld())
		{
			w.Lord.Gold = 1000;
			// 1600 VIP exp falls short of VIP level 5, so the draw is closed and refused.
			w.Lord.VipExp = 1600;
			w.Connect();
			LuckyDrawProxy draws = App.ProxyMgr.LuckyDrawProxy;
			LuckyDraw vip = draws.GetDrawData().First(d => d.drawName == "vipluckydraw");
			Assert.False(vip.IsOpen());
			Assert.Equal("That draw needs VIP level 5.", w.Refusal(() => draws.Draw("vipluckydraw", 1, false)));

			lock (w.State.Lock)
				w.Lord.VipExp = 2500;
			w.Show();
			Assert.True(vip.IsOpen());
			var results = new EventLog(App.EventMgr, EventId.LuckyDrawResultArrived);
			draws.Draw("vipluckydraw", 1, false);
			Assert.True(w.Until(() => results.Got.Count > 0));
			results.Stop();
			Assert.Single(draws.LastResult);
			Assert.Equal(500ul, App.ProxyMgr.PlayerProxy.player.gold);
		}
	}

	[Fact]
	public void ActivityListShowsTheRunningEventsAndTheFirstRechargeUntilClaimed()
	{
		using (var w = new QuestWorld().Show())
		{
			// Recomputes the shown activity types on each call, so the list can be read again
			// after the payment status changes.
			Func<List<ActivityDataManager.ActivityType>> shown = () => ActivityDataManager.GetInstance().activityList.Select(a => a.type).ToList();
			List<ActivityDataManager.ActivityType> list = shown();
			foreach (var t in new[] { ActivityDataManager.ActivityType.FirstPay, ActivityDataManager.ActivityType.ContinuousCharge,
				ActivityDataManager.ActivityType.SumRecharge, ActivityDataManager.ActivityType.LevelAward, ActivityDataManager.ActivityType.SevenDay,
				ActivityDataManager.ActivityType.LoginReward, ActivityDataManager.ActivityType.PlainText })
				Assert.Contains(t, list);
			Assert.Equal(DI18n.T("event.plain_text.title"), App.ProxyMgr.ActivityLevelGiftProxy.CustomInfo.title);
			// Today's sign-in is unclaimed: the events button shows its hint.
			Assert.True(ActivityDataManager.GetInstance().HasNotifyHint());

			w.State.Purchase(w.Lord, "gold_pack_1", Now);
			w.State.ClaimFirstRecharge(w.Lord, Now);
			// Only the payment status is pushed again; once the first recharge gift is claimed the
			// FirstPay entry leaves the list.
			w.Give(ResponseId.PAYMENT_STATUS, w.State.PaymentStatus(w.Lord, Now));
			Assert.DoesNotContain(ActivityDataManager.ActivityType.FirstPay, shown());
		}
	}

	[Fact]
	public void SevenDayTabClaimsTodaysRewardAndKeepsTomorrowsShut()
	{
		using (var w = new QuestWorld().Connect())
		{
			// The toggle is switched from code to the seven-day tab, whose view is then awaited.
			w.Open<ActivityDialog>(GUIDialogId.ActivityDialog).OnToggleChange(ActivityDataManager.ActivityType.SevenDay);
			ActivitySevenDayListItem[] days = w.Shown<ActivitySevenDayView>().GetComponentsInChildren<ActivitySevenDayListItem>();
			Assert.Equal(DI18n.T("dialog.login_reward.day_1"), days[0].lblTitle.text);
			// Runs the claim button's onClick delegates directly; the label change to the claimed
			// text shows the answer arrived.
			EventDelegate.Execute(days[0].btnClaim.onClick);
			Assert.True(w.Until(() => days[0].lblClaim.text == DI18n.T("button.claimed")), "day 1 was not claimed");
			Assert.Equal(DailyQuestStatus.STATUS_CLAIMED, App.ProxyMgr.LoginRewardProxy.GetRewardById(1).status);
			// Day 2 needs a second day of login: its button is off.
			Assert.Equal(DI18n.T("button.can_not_claim"), days[1].lblClaim.text);
			Assert.False(days[1].btnClaim.isEnabled);
		}
	}

	[Fact]
	public void DailyChestOpensFromItsCollectDialogOnceTheScoreIsReached()
	{
		using (var w = new QuestWorld().Connect())
		{
			DailyActivityDialog dlg = w.Open<DailyActivityDialog>(GUIDialogId.DailyActivity);
			// The first chest of the box row needs a score of 20, shown on its label.
			DailyActivityRewardItem chest = dlg.activeView.boxRoot.GetComponentsInChildren<DailyActivityRewardItem>()[0];
			Assert.Equal("20", chest.lblScore.text);
			chest.OnClickReward(chest.gameObject);
			DailyActivityColloectDialog collect = w.Shown<DailyActivityColloectDialog>();
			// Below the score the collect dialog's button is disabled; the dialog is closed so
			// Shown later finds the new one.
			Assert.False(collect.btnClickButton.isEnabled);
			w.Close(GUIDialogId.DailyActivityCollect);

			lock (w.State.Lock)
				w.State.Count(w.Lord, "build", 5, Now);
			App.ProxyMgr.DailyActivityProxy.RequestActivityQuestList();
			Assert.True(w.Until(() => dlg.activeView.lblCurrentScore.text == "20"), "the score did not show");
			chest.OnClickReward(chest.gameObject);
			collect = w.Shown<DailyActivityColloectDialog>();
			// Calls the button's listener directly, as a tap would, then waits for the chest to
			// read COLLECTED.
			UIEventListener.Get(collect.btnClickButton.gameObject).onClick(collect.btnClickButton.gameObject);
			Assert.True(w.Until(() => DailyActivityData.GetInstance().GetRewardState("dailyactivity_reward_level_1") == DailyActivityData.RewardState.COLLECTED));
		}
	}

	[Fact]
	public void KingdomQuestTabIsLockedBelowItsLevelThenStartsAQuest()
	{
		using (var w = new QuestWorld().Connect())
		{
			// Opened on the kingdom tab, whose lock button shows while the lord is below the tab's
			// level.
			DailyActivityDialog dlg = w.Open<DailyActivityDialog>(GUIDialogId.DailyActivity, "kingdom");
			Assert.True(dlg.btnLock.gameObject.activeSelf);

			lock (w.State.Lock)
				w.Lord.Level = 5;
			w.Show();
			// The sub views are rebuilt after Show so the tab picks up level 5 and drops its lock.
			dlg.InitAllSubView("kingdom");
			Assert.False(dlg.btnLock.gameObject.activeSelf);
			DailyKingdomQuestItem first = dlg.questView.quest[0];
			UIEventListener.Get(first.btnAcceptQuest.gameObject).onClick(first.btnAcceptQuest.gameObject);
			// The speed-up button shows once the accepted quest has started; the accepted count
			// then reads 1 of 10.
			Assert.True(w.Until(() => first.btnSpeedUp.gameObject.activeSelf), "the quest did not start");
			Assert.Equal(DailyKingdomQuestStatus.DAILY_KINGDOM_QUEST_STATUS_UNFINISHED, App.ProxyMgr.DailyKingdomQuestProxy.GetKingdomQuestInfoByIndex(0).status);
			Assert.Equal("1/10", dlg.questView.lblAccetedQuest.text);
		}
	}

	[Fact]
	public void ContinuousRechargeChestShowsItsRewardsShutUntilTheStreak()
	{
		using (var w = new QuestWorld().Connect())
		{
			w.Open<ActivityDialog>(GUIDialogId.ActivityDialog).OnToggleChange(ActivityDataManager.ActivityType.ContinuousCharge);
			ActivityContinuousChargeView view = w.Shown<ActivityContinuousChargeView>();
			// The special reward's collect dialog opens with its claim button disabled until the
			// streak is reached.
			view.OnSpecialRewardClicked();
			CommonRewardCollectDialog chest = w.Shown<CommonRewardCollectDialog>();
			Assert.False(chest.btnClickButton.isEnabled);
			Assert.Equal(DI18n.T("button.claim"), chest.lblButtonText.text);
		}
	}

	[Fact]
	public void AQuestRewardsLevelUpIntoLevelTenStartsTheNobilityTutorial()
	{
		using (var w = new QuestWorld())
		{
			// A lord 20 exp short of level 10 who saw the tutorials of the levels before; the farm quest is done.
			w.Lord.Level = 9;
			// The lord sits 20 exp below level 10's threshold, so the farm quest's 20 exp lifts
			// him exactly into level 10.
			w.Lord.Exp = (ulong)GDSKit.player_level.GetInstance(10).player_exp - 20;
			// Marking the earlier tutorials as seen leaves Nobility as the one to start on
			// reaching level 10.
			w.Lord.Account.FteSteps.AddRange(new[] { "GeneralSkill", "GeneralEnhancement", "OuterCityCreate" });
			w.Lord.City.Slots.Values.First(s => s.Name == "farm").Level = 1;
			// The march teams are pushed too, as Show does not send them.
			w.Connect().Give(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(w.State, w.Lord));
			// Both menus are built from their prefabs with mediators attached, so their buttons
			// reach the proxies; finally removes and destroys them so later tests do not find
			// them.
			var quests = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/QuestMenu")).GetComponent<QuestMenu>();
			var head = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/PlayerInfoMenu")).GetComponent<PlayerInfoMenu>();
			try
			{
				App.Game.AttachMediator<QuestMenuMediator>(quests.gameObject);
				App.Game.AttachMediator<PlayerInfoMenuMediator>(head.gameObject);
				// Reward toasters that earlier tests left on screen end first: the claim's would queue behind them.
				FieldInfo showing = typeof(GUIMgr).GetField("questRewardToasterShow", BindingFlags.NonPublic | BindingFlags.Instance);
				// Each toaster's animation is ended inside the predicate, which then always counts
				// as true; the wait is really for the manager's private showing flag to clear.
				Assert.True(w.Until(() => Array.TrueForAll(App.GUIMgr.toasterReword.GetComponentsInChildren<Toaster>(), t => { t.EndAnim(); return true; })
					&& !(bool)showing.GetValue(App.GUIMgr)));
				// So does a tutorial an earlier test left running (one runs at a time; it ends with its mask).
				FTEMask left = SingleInstanceComponent<FTEMask>.Get();
				if (left != null) UnityEngine.Object.Destroy(left.gameObject);
				Assert.True(w.Until(() => FTETriggerCondition.CanTrigger(TriggerFTE.Nobility)));
				// SendMessage of OnClick imitates a tap on the claim button.
				quests.btnClaim.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				// The reward's toaster counts the lord into level 10; once it is tapped away the tutorial speaks.
				RewardToaster toaster = w.Shown<RewardToaster>();
				// Waits until the toaster has counted up to level 10 and hidden its exp label
				// before tapping it away.
				Assert.True(w.Until(() => toaster.lblCurLevel.text == "10" && !toaster.lblPlayerExp.gameObject.activeSelf));
				toaster.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				FTEMask mask = null;
				// Stores the current mask in the captured variable, so the steps below tap the
				// same mask the check found.
				Func<string, bool> says = key => (mask = SingleInstanceComponent<FTEMask>.Get()) != null
					&& Array.Exists(mask.wgtWords, g => g.GetComponentInChildren<UILabel>().text == DI18n.T(key));
				Assert.True(w.Until(() => says("trigger_fte.player_nobility.step_1")), "the nobility tutorial did not start");
				// Kept as seen, so it starts once.
				lock (w.State.Lock) Assert.Contains("Nobility", w.Lord.Account.FteSteps);

				// Through the player head and the Nobility button (each tapped once the arrow points at it) to its end.
				mask.OnFTEClick();
				// Each target is tapped only once the mask's arrow shows, as the tutorial expects.
				Assert.True(w.Until(() => mask.texArrow.activeSelf));
				head.playerHead.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				PlayerInfoDialog info = w.Shown<PlayerInfoDialog>();
				Assert.True(w.Until(() => mask.texArrow.activeSelf));
				info.btnGlory.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				w.Shown<PlayerGloryDialog>();
				Assert.True(w.Until(() => says("trigger_fte.player_nobility.step_2")));
				mask.OnFTEClick();
				Assert.True(w.Until(() => says("trigger_fte.player_nobility.step_3")));
				mask.OnFTEClick();
				// The tutorial ends when its mask is gone.
				Assert.True(w.Until(() => SingleInstanceComponent<FTEMask>.Get() == null), "the tutorial did not end");
			}
			finally
			{
				App.Game.RemoveMediator(quests.gameObject);
				App.Game.RemoveMediator(head.gameObject);
				UnityEngine.Object.Destroy(quests.gameObject);
				UnityEngine.Object.Destroy(head.gameObject);
			}
		}
	}

	[Fact]
	public void QuestMenuTakesAClaimAgainAfterTheServerRefusedOne()
	{
		using (var w = new QuestWorld())
		{
			// The menu's quest, the farm, is not done yet.
			w.Connect();
			var quests = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/QuestMenu")).GetComponent<QuestMenu>();
			try
			{
				App.Game.AttachMediator<QuestMenuMediator>(quests.gameObject);
				// The same button tap is used for the refused and the accepted claim, showing the
				// menu does not stay blocked after a refusal.
				Action claim = () => quests.btnClaim.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Assert.Equal("That quest is not done yet.", w.Refusal(claim));

				// Once the farm stands (the stand-in tells the game the quest is done), the same button claims it.
				lock (w.State.Lock)
				{
					w.Lord.City.Slots.Values.First(s => s.Name == "farm").Level = 1;
					w.Give(ResponseId.QUESTS, Messages.Quests(w.State, w.Lord));
				}
				ulong silver = App.ProxyMgr.CityProxy.city.silver;
				claim();
				// A 500 silver rise shows the second claim was sent and answered.
				Assert.True(w.Until(() => App.ProxyMgr.CityProxy.city.silver == silver + 500), "the claim was not sent");
			}
			finally
			{
				App.Game.RemoveMediator(quests.gameObject);
				UnityEngine.Object.Destroy(quests.gameObject);
			}
		}
	}

	[Fact]
	public void ATappedQuestRewardToasterFadesOutBeforeItIsHidden()
	{
		using (var w = new QuestWorld())
		{
			// The farm quest is done; its 20 exp bring no level-up, so a tap on the toaster closes it.
			w.Lord.City.Slots.Values.First(s => s.Name == "farm").Level = 1;
			w.Connect();
			var quests = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/QuestMenu")).GetComponent<QuestMenu>();
			try
			{
				App.Game.AttachMediator<QuestMenuMediator>(quests.gameObject);
				// Reward toasters that earlier tests left on screen end first: the claim's would queue behind them.
				FieldInfo showing = typeof(GUIMgr).GetField("questRewardToasterShow", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.True(w.Until(() => Array.TrueForAll(App.GUIMgr.toasterReword.GetComponentsInChildren<Toaster>(), t => { t.EndAnim(); return true; })
					&& !(bool)showing.GetValue(App.GUIMgr)));
				quests.btnClaim.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				RewardToaster toaster = w.Shown<RewardToaster>();
				// Sixty frames later the toaster is still up: it does not hide without a tap.
				TestEnv.Frames(60);
				Assert.True(toaster.gameObject.activeInHierarchy);

				// The tap hides it once the reward panel has faded out.
				UIPanel panel = App.GUIMgr.toasterReword.GetComponent<UIPanel>();
				toaster.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Assert.True(TestEnv.FramesUntil(() => !toaster.gameObject.activeSelf, 60), "the toaster did not hide");
				// The panel must have faded to zero alpha by the time the toaster is hidden, and
				// the manager's showing flag must clear afterwards.
				Assert.Equal(0f, panel.alpha);
				Assert.True(w.Until(() => !(bool)showing.GetValue(App.GUIMgr)));
			}
			finally
			{
				App.Game.RemoveMediator(quests.gameObject);
				UnityEngine.Object.Destroy(quests.gameObject);
			}
		}
	}
}
