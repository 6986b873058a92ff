// Game server stand-in: the lord's own requests: generals, items (use, buy with gold from the shop table), quests
// (claiming rewards).
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		void RegisterPlayer()
		{
			On(RequestId.H_GENERAL_LIST, GeneralList);
			On(RequestId.H_GET_PLAYER_ITEM_LIST, ItemList);
			On(RequestId.H_USE_ITEM, UseItem);
			On(RequestId.H_BUY_ITEM, BuyItem);
			On(RequestId.H_BUY_AND_USE_ITEM, BuyAndUseItem);
			On(RequestId.H_PUT_CLAIM_QUEST, ClaimQuest);
			On(RequestId.H_GET_ENERGY_BUY_TIMES, EnergyBuyTimes);
			On(RequestId.H_PUT_BUY_ENERGY_TIMES, BuyEnergy);
		}

		string GeneralList(Reply r, object o)
		{
			CheckCity(r.Player, ((RqCity)o).cityId);
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(r.Player));
			r.Done();
			return null;
		}

		string ItemList(Reply r, object o)
		{
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(r.Player));
			r.Done();
			return null;
		}

		GdsRow ItemRow(string name)
		{
			GdsRow row = m_St.Gds["item"].By("item_name", name ?? "");
			if (row == null) throw new RuleException("No item " + name + ".");
			return row;
		}

		// What using qty of an item does, checked first (nothing changes when it can't be used).
		// item_type 1: resources (parameter_1 1 food, 2 wood, 3 silver; parameter_2 each);
		// item_type 2: speed-up of the job in SpeedUpItemArgs by parameter_1 ms each;
		// item_type 11: the squad of RecallMarchItemArgs, on its way, turns home (ItemUseFunc.DoCallBackMarchTeam).
		// item_type 12: the outer city of RebuildSatelliteCityItemArgs is rebuilt as the type there (ItemUseFunc.DoRebuildOuterCity).
		Action<Reply> ItemUse(Player p, GdsRow row, uint qty, byte[] args)
		{
			if (qty == 0) throw new RuleException("Use at least one.");
			switch (row.Int("item_type"))
			{
				case 1:
				{
					if (row.Int("is_usable") == 0) throw new RuleException("That item can't be used.");
					ulong amount = (ulong)row.Int("parameter_2") * qty;
					int kind = row.Int("parameter_1");
					if (kind < 1 || kind > 3) throw new RuleException("That item can't be used.");
					return rp =>
					{
						if (kind == 1) p.City.Food += amount; else if (kind == 2) p.City.Wood += amount; else p.City.Silver += amount;
						rp.Push(ResponseId.CITY, Messages.City(p.City));
					};
				}
				case 2:
				{
					var a = args != null && args.Length > 0 ? (SpeedUpItemArgs)Protocol.Decode(typeof(SpeedUpItemArgs), args) : null;
					Job j;
					if (a == null || !p.Jobs.TryGetValue(a.jobId ?? "", out j)) throw new RuleException("Choose the job to speed up.");
					ulong cut = (ulong)row.Int("parameter_1") / 1000 * qty;
					return rp =>
					{
						long now = GameState.Now;
						j.RunAt = j.RunAt > cut ? j.RunAt - cut : 0;
						if ((long)j.RunAt <= now)
						{
							m_St.Finish(p, j, now);
							PushAfter(rp, p, GameState.IsBuilding(j.Kind), j.Kind == JobKind.Training, j.Kind == JobKind.Research, j);
						}
						else rp.Push(ResponseId.JOB_INFO, Messages.Job(j));
					};
				}
				case 3:
				case 4:
					return RelocateItemUse(p, qty, row.Int("item_type"), args);
				case 11:
				{
					var a = args != null && args.Length > 0 ? (RecallMarchItemArgs)Protocol.Decode(typeof(RecallMarchItemArgs), args) : null;
					if (qty != 1) throw new RuleException("Use one at a time.");
					March m = a == null ? null : m_St.MarchesOf(p).Find(x => x.Team.marchTeamId == a.marchTeamId);
					if (m == null || m.Info.marchStatus != MarchStatus.MARCH_STATUS_MARCHING) throw new RuleException("That squad is not on its way.");
					return rp => { m_St.Recall(p, a.marchTeamId, GameState.Now); MapOnline(rp); TellMap(rp); };
				}
				case 12:
				{
					var a = args != null && args.Length > 0 ? (RebuildSatelliteCityItemArgs)Protocol.Decode(typeof(RebuildSatelliteCityItemArgs), args) : null;
					if (qty != 1) throw new RuleException("Use one at a time.");
					if (a == null) throw new RuleException("Choose the outer city to rebuild.");
					CheckCity(p, a.cityId);
					m_St.CheckRebuildOuterCity(p, a.satelliteCityPos, a.satelliteCityType);
					return rp =>
					{
						m_St.RebuildOuterCity(p, a.satelliteCityPos, a.satelliteCityType);
						rp.Push(ResponseId.CITY, Messages.City(p.City));
						rp.Push(ResponseId.BUILDING_LIST, Messages.Buildings(p.City));
					};
				}
				default:
					return EconomyItemUse(p, row, qty);
			}
		}

		string UseItem(Reply r, object o)
		{
			var rq = (RqUseItem)o;
			Player p = r.Player;
			GdsRow row = ItemRow(rq.name);
			if (m_St.ItemCount(p, rq.name) < rq.qty) throw new RuleException("You have " + m_St.ItemCount(p, rq.name) + " " + rq.name + ".");
			Action<Reply> use = ItemUse(p, row, rq.qty, rq.args);
			m_St.TakeItem(p, rq.name, (int)rq.qty);
			use(r);
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Done();
			return rq.qty + " " + rq.name;
		}

		// shop: off_price when set, else default_price, in gold.
		ulong Price(string name, int qty)
		{
			GdsRow shop = m_St.Gds["shop"].By("item_name", name ?? "");
			if (shop == null) throw new RuleException(name + " is not sold.");
			if (qty <= 0) throw new RuleException("Buy at least one.");
			int each = shop.Int("off_price") > 0 ? shop.Int("off_price") : shop.Int("default_price");
			return (ulong)each * (ulong)qty;
		}

		string BuyItem(Reply r, object o)
		{
			var rq = (RqBuyItem)o;
			Player p = r.Player;
			ItemRow(rq.name);
			ulong gold = Price(rq.name, rq.quantity);
			m_St.PayGold(p, gold);
			p.Items[rq.name] = m_St.ItemCount(p, rq.name) + rq.quantity;
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Done();
			return rq.quantity + " " + rq.name + " for " + gold + " gold";
		}

		string BuyAndUseItem(Reply r, object o)
		{
			var rq = (RqUseItem)o;
			Player p = r.Player;
			GdsRow row = ItemRow(rq.name);
			ulong gold = Price(rq.name, (int)rq.qty);
			Action<Reply> use = ItemUse(p, row, rq.qty, rq.args);
			m_St.PayGold(p, gold);
			use(r);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Done();
			return rq.qty + " " + rq.name + " bought for " + gold + " gold and used";
		}

		string ClaimQuest(Reply r, object o)
		{
			var rq = (RqClaimQuest)o;
			Player p = r.Player;
			List<uint> done;
			List<RpOnGoingQuest> open;
			m_St.QuestState(p, out done, out open);
			if (!done.Contains(rq.id)) throw new RuleException("That quest is not done yet.");
			GdsRow q = m_St.Gds["quest"].By("quest_id", rq.id);
			p.ClaimedQuests.Add(rq.id);
			int generals = p.Generals.Count;
			m_St.Give(p, q.Structs("drop_content"));
			m_St.AddExp(p, (ulong)q.Int("quest_reward_exp"));
			if (p.Generals.Count != generals) r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			PushAfter(r, p, false, false, false);
			r.Done();
			return "quest " + rq.id + ": " + q.Int("quest_reward_exp") + " exp, " + q.Str("drop_content");
		}

		string EnergyBuyTimes(Reply r, object o)
		{
			r.Push(ResponseId.ENERGY_BUY_TIMES, new RpEnergyBuyTimes { value = m_St.EnergyBuyTimesToday(r.Player) });
			r.Done();
			return null;
		}

		string BuyEnergy(Reply r, object o)
		{
			var rq = (RqBuyEnergyTimes)o;
			Player p = r.Player;
			ulong gold = m_St.BuyEnergy(p, rq.value, GameState.Now);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.ENERGY_BUY_TIMES, new RpEnergyBuyTimes { value = p.EnergyBuyTimes });
			r.Done();
			return rq.value + " stamina purchases for " + gold + " gold, " + p.EnergyBuyTimes + " today";
		}

	}
}
