// Game server stand-in: the generals (level up from the exp pool, enhance, evolve, skills, skill points, reborn),
// their fragments (composite, decompose) and illustration book, the black market, the squads, and the bag items
// beyond resources and speed-ups (general exp, growth points, peace shields). Each checks first, then changes the state
// and pushes the lists it changed.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		void RegisterEconomy()
		{
			On(RequestId.H_UPGRADE_GENERAL, UpgradeGeneral);
			On(RequestId.H_PUT_ENHANCE_GENERAL, EnhanceGeneral);
			On(RequestId.H_PUT_ENVOLE_GENERAL, EvolveGeneral);
			On(RequestId.H_PUT_UPGRADE_GENERAL_SKILL, UpgradeGeneralSkill);
			On(RequestId.H_PUT_REBORN_GENERAL, RebornGeneral);
			On(RequestId.H_GET_GENERAL_SKILL_POINT_BUYTIMES, SkillPointBuyTimes);
			On(RequestId.H_PUT_BUY_GENERAL_SKILL_POINT, BuySkillPoint);
			On(RequestId.H_PUT_COMPOSITE_GENERAL, CompositeGeneral);
			On(RequestId.H_PUT_DECOMPOSITE_GENERAL, DecomposeGeneral);
			On(RequestId.H_GET_BLACKMARKET_ITEMS, BlackMarketItems);
			On(RequestId.H_PUT_BLACKMARKET_BUY_ITEMS, BlackMarketBuy);
			On(RequestId.H_PUT_BLACKMARKET_REFRESH_ITEMS, BlackMarketRefresh);
			On(RequestId.H_CREATE_MARCH_TEAM, CreateMarchTeam);
			On(RequestId.H_UPDATE_MARCH_TEAM, UpdateMarchTeam);
			On(RequestId.H_DISMISS_GENERAL_IN_MARCH_TEAM, DismissGeneralInMarchTeam);
			On(RequestId.H_UPDATE_MARCH_TEAM_OPERATION, MarchTeamOperation);
		}

		// What the login sends of this area besides S1's lists.
		void PushEconomyLogin(Reply r, Player p)
		{
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			r.Push(ResponseId.GENERAL_ILLUSTRATION_LIST, EcoMessages.Illustrations(m_St, p));
			r.Push(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(m_St, p));
		}

		General RqOwnGeneral(Player p, RqGeneral rq)
		{
			CheckCity(p, rq.cityId);
			return m_St.OwnGeneral(p, rq.generalId);
		}

		string UpgradeGeneral(Reply r, object o)
		{
			Player p = r.Player;
			General g = RqOwnGeneral(p, (RqGeneral)o);
			int levels = m_St.LevelUp(p, g);
			r.Push(ResponseId.GENERAL_INFO, new RpGeneralInfo { info = g });
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.QUESTS, Messages.Quests(m_St, p));
			if (g.teamPosition >= 0) r.Push(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(m_St, p));
			r.Done();
			return g.name + " +" + levels + " to level " + g.level + ", exp " + g.curexp + ", pool " + p.ShareExp;
		}

		string EnhanceGeneral(Reply r, object o)
		{
			Player p = r.Player;
			General g = RqOwnGeneral(p, (RqGeneral)o);
			m_St.Enhance(p, g);
			r.Push(ResponseId.GENERAL_INFO, new RpGeneralInfo { info = g });
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return g.name + " enhance " + g.enhanseTimes + ", growth points " + p.GrowthPoint;
		}

		string EvolveGeneral(Reply r, object o)
		{
			Player p = r.Player;
			General g = RqOwnGeneral(p, (RqGeneral)o);
			m_St.Evolve(p, g);
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.GENERAL_INFO, new RpGeneralInfo { info = g });
			r.Done();
			return g.name + " evolve " + g.evolveTimes;
		}

		string UpgradeGeneralSkill(Reply r, object o)
		{
			var rq = (RqUpgradeGeneralSkill)o;
			Player p = r.Player;
			General g = m_St.OwnGeneral(p, rq.generalId);
			m_St.UpgradeSkills(p, g, rq.incrSkills, GameState.Now);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.GENERAL_INFO, new RpGeneralInfo { info = g });
			r.Done();
			var levels = new List<string>();
			foreach (GeneralSkillInfo s in g.skillInfos) levels.Add(s.pos + ":" + s.level);
			return g.name + " skills " + string.Join(" ", levels) + ", skill points " + p.SkillPoints;
		}

		string RebornGeneral(Reply r, object o)
		{
			Player p = r.Player;
			General g = RqOwnGeneral(p, (RqGeneral)o);
			GameState.RebornInfo info = m_St.Reborn(p, g);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			if (g.teamPosition >= 0)
			{
				r.Push(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(m_St, p));
				r.Push(ResponseId.UNIT_LIST, Messages.Units(p));
			}
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Done();
			return g.name + " reborn for " + info.Gold + " gold: exp " + info.Exp + ", growth " + info.Growth + ", silver " + info.Silver + ", fragments " + info.Fragment;
		}

		string SkillPointBuyTimes(Reply r, object o)
		{
			r.Push(ResponseId.GENERAL_SKILL_POINT_BUYTIMES, new RpGeneralSkillPointBuyTimes { currentBuyTimes = m_St.SkillBuyTimesToday(r.Player) });
			r.Done();
			return null;
		}

		string BuySkillPoint(Reply r, object o)
		{
			Player p = r.Player;
			ulong gold = m_St.BuySkillPoints(p, GameState.Now);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return p.SkillPoints + " skill points for " + gold + " gold";
		}

		string CompositeGeneral(Reply r, object o)
		{
			var rq = (RqCompositeGeneral)o;
			Player p = r.Player;
			General g = m_St.Composite(p, rq.type);
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			r.Push(ResponseId.GENERAL_ILLUSTRATION_LIST, EcoMessages.Illustrations(m_St, p));
			r.Push(ResponseId.QUESTS, Messages.Quests(m_St, p));
			r.Done();
			return g.name + " from " + rq.type;
		}

		string DecomposeGeneral(Reply r, object o)
		{
			var rq = (RqDeCompositeGeneral)o;
			Player p = r.Player;
			long gain = m_St.Decompose(p, rq.generalIds, rq.fragmentTypes);
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return rq.generalIds.Count + " generals, " + rq.fragmentTypes.Count + " fragment kinds: +" + gain + " growth points";
		}

		string BlackMarketItems(Reply r, object o)
		{
			Player p = r.Player;
			m_St.CheckUnlocked(p, "mystery_shop");
			r.Push(ResponseId.BLACKMARKET_GET_ITEMS, EcoMessages.Market(m_St.Market(p, GameState.Now)));
			r.Done();
			return null;
		}

		string BlackMarketBuy(Reply r, object o)
		{
			var rq = (RqBuyBlackMarketItems)o;
			Player p = r.Player;
			int pos;
			if (!int.TryParse(rq.key, out pos)) throw new RuleException("No such ware.");
			long now = GameState.Now;
			string name = m_St.BuyWare(p, pos, rq.quantity, now);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.GENERAL_FRAGMENT_LIST, EcoMessages.Fragments(p));
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Push(ResponseId.GENERAL_ILLUSTRATION_LIST, EcoMessages.Illustrations(m_St, p));
			r.Push(ResponseId.BLACKMARKET_BUY_ITEMS, EcoMessages.Market(m_St.Market(p, now)));
			r.Done();
			return rq.quantity + " " + name;
		}

		string BlackMarketRefresh(Reply r, object o)
		{
			var rq = (RqRefreshBlackMarketItems)o;
			Player p = r.Player;
			long now = GameState.Now;
			ulong gold = m_St.RefreshMarket(p, rq.type, now);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.BLACKMARKET_REFRESH_ITEMS, EcoMessages.Market(m_St.Market(p, now)));
			r.Done();
			return rq.type ? "free refresh" : "refresh for " + gold + " gold";
		}

		// The squad's lists after a change: the teams, the generals (their places and troops), then the troops left in the
		// camps (SquadCenterMediator finishes a pending gesture on the unit list).
		void PushSquads(Reply r, Player p)
		{
			r.Push(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(m_St, p));
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Push(ResponseId.UNIT_LIST, Messages.Units(p));
		}

		string CreateMarchTeam(Reply r, object o)
		{
			var rq = (RqCreateMarchTeam)o;
			Player p = r.Player;
			CheckCity(p, rq.cityId);
			MarchTeam t = m_St.CreateTeam(p, rq.position, rq.generalInMarchTeam);
			PushSquads(r, p);
			r.Done();
			return "squad " + t.marchTeamId + " at " + t.position + ", power " + t.power;
		}

		string UpdateMarchTeam(Reply r, object o)
		{
			var rq = (RqUpdateMarchTeam)o;
			Player p = r.Player;
			CheckCity(p, rq.cityId);
			MarchTeam t = m_St.Team(p, rq.marchTeamId);
			m_St.ConfigureTeam(p, t, rq.generalInMarchTeam);
			PushSquads(r, p);
			r.Done();
			return "squad " + t.marchTeamId + ": " + t.generalList.Count + " generals, power " + t.power;
		}

		string DismissGeneralInMarchTeam(Reply r, object o)
		{
			var rq = (RqDismissGeneralInMarchTeam)o;
			Player p = r.Player;
			CheckCity(p, rq.cityId);
			MarchTeam t = m_St.Team(p, rq.marchTeamId);
			General g = m_St.OwnGeneral(p, rq.generalId);
			m_St.DismissFromTeam(p, t, g);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			PushSquads(r, p);
			r.Done();
			return g.name + " left squad " + t.marchTeamId;
		}

		string MarchTeamOperation(Reply r, object o)
		{
			var rq = (RqUpdateMarchTeamOperation)o;
			Player p = r.Player;
			CheckCity(p, rq.cityId);
			MarchTeam t = m_St.Team(p, rq.marchTeamId);
			m_St.TeamOperation(p, t, rq.operation);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(m_St, p));
			r.Done();
			return t.marchTeamId + " " + rq.operation;
		}

		// Bag items the city handlers leave: item_type 5 peace shield (parameter_1 ms), 7 general exp and 8 growth points
		// (parameter_1 each).
		Action<Reply> EconomyItemUse(Player p, GdsRow row, uint qty)
		{
			if (row.Int("is_usable") == 0) throw new RuleException("That item can't be used.");
			long each = row.Int("parameter_1");
			switch (row.Int("item_type"))
			{
				case 5:
				{
					if (qty != 1) throw new RuleException("Use one shield at a time.");
					long now = GameState.Now, until = now + each / 1000;
					if (p.City.DefenseUntil >= until) throw new RuleException("The city is already protected for longer.");
					return rp => { p.City.DefenseUntil = until; rp.Push(ResponseId.CITY, Messages.City(p.City)); };
				}
				case 7:
					return rp => { p.ShareExp += each * qty; rp.Push(ResponseId.PLAYER, Messages.Player(m_St, p)); };
				case 8:
					return rp => { p.GrowthPoint += each * qty; rp.Push(ResponseId.PLAYER, Messages.Player(m_St, p)); };
				default:
					throw new RuleException("The server stand-in does not use " + row.Str("item_name") + " items.");
			}
		}
	}

	// The reply messages of this area.
	public static class EcoMessages
	{
		public static RpGeneralFragmentList Fragments(Player p)
		{
			var rp = new RpGeneralFragmentList();
			foreach (var kv in p.Fragments) rp.list.Add(new GeneralFragment { name = kv.Key, quantity = kv.Value });
			return rp;
		}

		public static RpGeneralIllustrationList Illustrations(GameState st, Player p)
		{
			var rp = new RpGeneralIllustrationList();
			foreach (string n in st.Collection(p)) rp.list.Add(new GeneralIllustration { name = n });
			return rp;
		}

		// Power, load and speed worked out again, as the generals may have changed since.
		public static RpMarchTeamList Teams(GameState st, Player p)
		{
			var rp = new RpMarchTeamList();
			foreach (MarchTeam t in p.Teams) st.UpdateTeam(t);
			rp.marchTeam.AddRange(p.Teams);
			return rp;
		}

		public static RpBlackMarketList Market(BlackMarket m)
		{
			var rp = new RpBlackMarketList { lastRefreshTime = m.LastRefreshTime, currentRefreshTimes = m.RefreshTimes };
			rp.items.AddRange(m.Items);
			return rp;
		}
	}
}
