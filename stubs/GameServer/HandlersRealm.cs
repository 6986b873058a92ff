// Game server stand-in: the lord's info and name, icon and glory, gift codes, the rankings, the tournaments and their
// ranks, the frontier fortresses (war, logs, score and score rewards), the outer cities, and what the login sends of them.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		void RegisterRealm()
		{
			On(RequestId.H_GET_PLAYER_DETAIL_INFO, PlayerDetailInfo);
			On(RequestId.H_GET_PLAYER_SIMPLE_INFO, PlayerSimpleInfo);
			On(RequestId.H_PLAYER_INFO_OPERATION, PlayerInfoOperation);
			On(RequestId.H_GET_USE_CDKEY, UseCdKey);
			On(RequestId.H_PUT_UPGRADE_FEATS_LEVEL, UpgradeFeats);
			On(RequestId.H_GET_FEATS_AWARD, FeatsAward);
			On(RequestId.H_GET_RANK_LIST, RankList);
			On(RequestId.H_GET_TOURNAMENT_SUMMARY, TournamentSummary);
			On(RequestId.H_GET_TOURNAMENT_PLAYER_RANK_LIST, TournamentPlayerRanks);
			On(RequestId.H_GET_TOURNAMENT_ALLIANCE_RANK_LIST, TournamentAllianceRanks);
			On(RequestId.H_GET_TOURNAMENT_RANK_ALLIANCE_MEMBER, TournamentMemberRanks);
			On(RequestId.H_GET_FFORTRESS_DETAILS, FortressDetails);
			On(RequestId.H_GET_FFORTRESS_LOG_LIST, FortressLogs);
			On(RequestId.H_GET_FRONTIER_FORTRESS_WARFARE_INFO, FortressWarfare);
			On(RequestId.H_GET_FRONTIER_FORTRESS_SCORE_INFO, FortressScore);
			On(RequestId.H_POST_CLAIM_FRONTIER_FORTRESS_SCORE_REWARD, ClaimFortressReward);
			On(RequestId.H_POST_BUILD_SATELLITE_CITY, BuildOuterCity);
		}

		// Sent with the login data: the tournaments and the fortresses' state.
		void PushRealmLoginData(Reply r, Player p)
		{
			long now = GameState.Now;
			m_St.SampleTournaments(p, now);
			r.Push(ResponseId.TOURNAMENT_LIST, TournamentList());
			r.Push(ResponseId.FFORTRESS_SIMPLE_STATUS, FortressSimple(p.RealmId, now));
		}

		Player Lord(string playerId)
		{
			Player p = m_St.Lord(playerId ?? "");
			if (p == null) throw new RuleException("No such lord.");
			return p;
		}

		#region lord

		string PlayerDetailInfo(Reply r, object o)
		{
			Player p = Lord(((RqGetPlayerDetailInfo)o).playerId);
			AllianceCard a = m_St.Alliance(p);
			List<Player> byPower = m_St.RankedLords(p.RealmId, "power", "all");
			r.Push(ResponseId.PLAYER_DETAIL_INFO, new RpPlayerDetailInfo
			{
				playerId = p.Id, playerName = p.Name, playerIcon = p.Icon, playerLevel = p.Level, playerExp = p.Exp,
				allianceId = a != null ? a.Id : "", allianceName = a != null ? a.Name : "", allianceTag = a != null ? a.Tag : "", allianceFlag = a != null ? a.Flag : "",
				killTroopCount = p.Kills, loseTroopCount = p.Losses, attackWinTimes = p.AttackWins, attackLoseTimes = p.AttackLosses,
				spyTimes = p.Spies, defenseWinTimes = p.DefenseWins, defenseLoseTimes = p.DefenseLosses,
				rank = (uint)(byPower.IndexOf(p) + 1), camp = p.Camp, featsLevel = p.FeatsLevel,
			});
			r.Done();
			return p.Id;
		}

		RpPlayerInfo PlayerInfo(Player p)
		{
			AllianceCard a = m_St.Alliance(p);
			return new RpPlayerInfo
			{
				camp = p.Camp, playerId = p.Id, playerName = p.Name, playerIcon = p.Icon, playerLevel = p.Level,
				allianceId = a != null ? a.Id : "", allianceName = a != null ? a.Name : "", allianceFlag = a != null ? a.Flag : "", allianceTag = a != null ? a.Tag : "",
				allianceTitle = a != null ? a.Title : default(AllianceTitle),
				vipExperience = p.VipExp, cityX = p.City.X, cityY = p.City.Y, featsLevel = p.FeatsLevel,
			};
		}

		string PlayerSimpleInfo(Reply r, object o)
		{
			Player p = Lord(((RqGetPlayerDetailInfo)o).playerId);
			r.Push(ResponseId.PLAYER_SIMPLE_INFO, new RpPlayerSimpleInfo { info = PlayerInfo(p) });
			r.Done();
			return p.Id;
		}

		// A name check answers CHECK_PLAYER_NAME (a refusal is its errorMessage); a rename or an icon change that breaks a
		// rule is refused with an RpError, else the lord is pushed.
		string PlayerInfoOperation(Reply r, object o)
		{
			var rq = (RqPlayerInfoOperation)o;
			Player p = r.Player;
			switch (rq.type)
			{
				case PlayerInfoOperationType.CHECK_PLAYER_NAME:
				{
					string no = m_St.NameRefusal(p, rq.playerName);
					r.Push(ResponseId.CHECK_PLAYER_NAME, new RpCheckPlayerName { isOk = no == null, errorMessage = no ?? "" });
					r.Done();
					return "check '" + rq.playerName + "': " + (no ?? "ok");
				}
				case PlayerInfoOperationType.CHANGE_PLAYER_NAME:
				{
					string old = p.Name;
					m_St.Rename(p, rq.playerName);
					r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
					r.Done();
					return "'" + old + "' is now '" + p.Name + "', gold " + p.Gold;
				}
				case PlayerInfoOperationType.CHANGE_PLAYER_ICON:
					m_St.ChangeIcon(p, rq.playerIcon);
					r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
					r.Done();
					return "icon " + p.Icon;
				default:
					throw new RuleException("No such operation.");
			}
		}

		string UseCdKey(Reply r, object o)
		{
			var rq = (RqUseCDKey)o;
			Player p = r.Player;
			int status = m_St.UseGiftCode(p, rq.cdkey);
			if (status == 0)
			{
				r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
				r.Push(ResponseId.CITY, Messages.City(p.City));
				r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			}
			r.Push(ResponseId.CDKEY_USE, new RpUseCDKey { status = status });
			r.Done();
			return "'" + rq.cdkey + "' status " + status;
		}

		string UpgradeFeats(Reply r, object o)
		{
			Player p = r.Player;
			m_St.UpgradeFeats(p);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return "rank " + p.FeatsLevel;
		}

		string FeatsAward(Reply r, object o)
		{
			Player p = r.Player;
			uint silver = m_St.ClaimFeatsAward(p, GameState.Now);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return silver + " silver";
		}

		#endregion

		#region rankings

		// typ player (subtyp power or level) or alliance (alliancepower, allianceplaced), filter "all" or a camp number;
		// at most 100 entries, with the asker's own rank (0 when he is not in the list) and value.
		string RankList(Reply r, object o)
		{
			var rq = (RqRankList)o;
			Player me = r.Player;
			if (rq.typ == RankListProxy.RankPlayerType)
			{
				List<Player> ranked = m_St.RankedLords(me.RealmId, rq.subtyp, rq.filter);
				Func<Player, string> value = rq.subtyp == "power" ? (Func<Player, string>)(p => m_St.Power(p).ToString()) : p => p.Level.ToString();
				var rp = new RpPlayerRankList { rank = ranked.IndexOf(me) + 1, info = value(me) };
				for (int i = 0; i < ranked.Count && i < GameState.RankListMax; i++)
				{
					Player p = ranked[i];
					AllianceCard a = m_St.Alliance(p);
					rp.rankList.Add(new RpPlayerRankInfo
					{
						rank = i + 1, name = p.Name, camp = (int)p.Camp, playerId = p.Id, info = value(p),
						allianceName = a != null ? a.Name : "", allianceTag = a != null ? a.Tag : "", allianceFlag = a != null ? a.Flag : "",
					});
				}
				r.Push(ResponseId.RANK_LIST, rp);
				r.Done();
				return rq.subtyp + " " + rq.filter + ": " + rp.rankList.Count + " lords, yours " + rp.rank;
			}
			if (rq.typ == RankListProxy.RankAllianceType)
			{
				if (rq.subtyp != "alliancepower" && rq.subtyp != "allianceplaced") throw new RuleException("No alliance ranking " + rq.subtyp + ".");
				int camp = -1;
				if (!string.IsNullOrEmpty(rq.filter) && rq.filter != "all" && !int.TryParse(rq.filter, out camp)) throw new RuleException("No camp " + rq.filter + ".");
				bool placed = rq.subtyp == "allianceplaced";
				var list = m_St.Alliances(me.RealmId).FindAll(a => camp < 0 || (int)a.Camp == camp);
				Func<GameState.AllianceStanding, ulong> value = a => placed ? a.Card.PlacedFlags : a.Power;
				list.Sort((a, b) => value(a) != value(b) ? value(b).CompareTo(value(a)) : a.Power != b.Power ? b.Power.CompareTo(a.Power) : string.CompareOrdinal(a.Card.Id, b.Card.Id));
				AllianceCard mine = m_St.Alliance(me);
				var rp = new RpAllianceRankList { rank = mine == null ? 0 : list.FindIndex(a => a.Card.Id == mine.Id) + 1 };
				for (int i = 0; i < list.Count && i < GameState.RankListMax; i++)
					rp.rankList.Add(new AllianceRankInfo
					{
						rank = i + 1, camp = (int)list[i].Camp, name = list[i].Card.Name, tag = list[i].Card.Tag, flag = list[i].Card.Flag,
						info = value(list[i]).ToString(),
					});
				r.Push(ResponseId.ALLIANCE_RANK_LIST, rp);
				r.Done();
				return rq.subtyp + " " + rq.filter + ": " + rp.rankList.Count + " alliances, yours " + rp.rank;
			}
			throw new RuleException("No ranking " + rq.typ + ".");
		}

		#endregion

		#region tournaments

		RpTournamentList TournamentList()
		{
			var rp = new RpTournamentList();
			foreach (Tournament t in m_St.Tournaments) rp.list.Add(t.Info);
			return rp;
		}

		// Ranks and scores are read once the tournament opened; before, there is nothing to rank.
		Tournament OpenTournament(string id, long now)
		{
			Tournament t = m_St.FindTournament(id);
			TournamentStage stage = GameState.Stage(t.Info, now);
			if (stage == TournamentStage.NOT_VISIBLE || stage == TournamentStage.NOT_START) throw new RuleException("That tournament has not begun.");
			return t;
		}

		string TournamentSummary(Reply r, object o)
		{
			var rq = (RqTournamentSummary)o;
			Player p = r.Player;
			long now = GameState.Now;
			m_St.SampleTournaments(p, now);
			Tournament t = OpenTournament(rq.tournamentId, now);
			var rp = new RpTournamentSummary();
			if (t.Info.category == TournamentCategory.TOURNAMENT_CATEGORY_PLAYER)
			{
				rp.score = m_St.Score(t, p);
				rp.tier = m_St.Tier(t, p);
				rp.tierRank = m_St.TournamentRanks(t, p.RealmId, rp.tier).FindIndex(kv => kv.Key == p) + 1;
				rp.totalRank = m_St.TournamentRanks(t, p.RealmId, -1).FindIndex(kv => kv.Key == p) + 1;
			}
			else
			{
				AllianceCard mine = m_St.Alliance(p);
				var ranks = m_St.TournamentAllianceRanks(t, p.RealmId);
				int at = mine == null ? -1 : ranks.FindIndex(kv => kv.Key.Card.Id == mine.Id);
				rp.score = at < 0 ? 0 : ranks[at].Value;
				rp.tierRank = rp.totalRank = at + 1;
			}
			r.Push(ResponseId.TOURNAMENT_SUMMARY, rp);
			r.Done();
			return t.Info.id + ": score " + rp.score + ", tier " + rp.tier + ", ranks " + rp.tierRank + "/" + rp.totalRank;
		}

		TournamentPlayerRankInfo RankInfo(Player p, int rank, int score)
		{
			AllianceCard a = m_St.Alliance(p);
			return new TournamentPlayerRankInfo
			{
				playerId = p.Id, name = p.Name, level = p.Level, campType = p.Camp, rank = rank, score = score,
				allianceName = a != null ? a.Name : "", allianceTag = a != null ? a.Tag : "", allianceFlag = a != null ? a.Flag : "",
			};
		}

		string TournamentPlayerRanks(Reply r, object o)
		{
			var rq = (RqTournamentPlayerRankList)o;
			Player p = r.Player;
			long now = GameState.Now;
			m_St.SampleTournaments(p, now);
			Tournament t = OpenTournament(rq.tournamentId, now);
			var ranks = m_St.TournamentRanks(t, p.RealmId, rq.isTotal ? -1 : m_St.Tier(t, p));
			var rp = new RpTournamentPlayerRankList { myRank = ranks.FindIndex(kv => kv.Key == p) + 1, myScore = m_St.Score(t, p) };
			for (int i = 0; i < ranks.Count && i < GameState.RankListMax; i++) rp.rankList.Add(RankInfo(ranks[i].Key, i + 1, ranks[i].Value));
			r.Push(ResponseId.TOURNAMENT_PLAYER_RANK_LIST, rp);
			r.Done();
			return t.Info.id + (rq.isTotal ? " total" : " tier") + ": " + rp.rankList.Count + " lords, yours " + rp.myRank;
		}

		string TournamentAllianceRanks(Reply r, object o)
		{
			var rq = (RqTournamentAllianceRankList)o;
			Player p = r.Player;
			long now = GameState.Now;
			m_St.SampleTournaments(p, now);
			Tournament t = OpenTournament(rq.tournamentId, now);
			var ranks = m_St.TournamentAllianceRanks(t, p.RealmId);
			AllianceCard mine = m_St.Alliance(p);
			int at = mine == null ? -1 : ranks.FindIndex(kv => kv.Key.Card.Id == mine.Id);
			var rp = new RpTournamentAllianceRankList { myRank = at + 1, myScore = at < 0 ? 0 : ranks[at].Value };
			for (int i = 0; i < ranks.Count && i < GameState.RankListMax; i++)
			{
				GameState.AllianceStanding a = ranks[i].Key;
				rp.rankList.Add(new TournamentAllianceRankInfo
				{
					allianceId = a.Card.Id, allianceName = a.Card.Name, allianceTag = a.Card.Tag, allianceFlag = a.Card.Flag,
					allianceCamp = a.Camp, rank = i + 1, score = ranks[i].Value,
				});
			}
			r.Push(ResponseId.TOURNAMENT_ALLIANCE_RANK_LIST, rp);
			r.Done();
			return t.Info.id + ": " + rp.rankList.Count + " alliances, yours " + rp.myRank;
		}

		// The asker's alliance members by their own part of the alliance's score.
		string TournamentMemberRanks(Reply r, object o)
		{
			var rq = (RqTournamentMemberRankList)o;
			Player p = r.Player;
			long now = GameState.Now;
			m_St.SampleTournaments(p, now);
			Tournament t = OpenTournament(rq.tournamentId, now);
			AllianceCard mine = m_St.Alliance(p);
			if (mine == null) throw new RuleException("You are in no alliance.");
			GameState.AllianceStanding a = m_St.Alliances(p.RealmId).Find(x => x.Card.Id == mine.Id);
			var members = new List<KeyValuePair<Player, int>>();
			foreach (Player m in a.Members) { int s = m_St.Score(t, m); if (s > 0) members.Add(new KeyValuePair<Player, int>(m, s)); }
			members.Sort((x, y) => x.Value != y.Value ? y.Value.CompareTo(x.Value) : string.CompareOrdinal(x.Key.Id.PadLeft(12), y.Key.Id.PadLeft(12)));
			var rp = new RpTournamentMemberRankList { myRank = members.FindIndex(kv => kv.Key == p) + 1, myScore = m_St.Score(t, p) };
			for (int i = 0; i < members.Count && i < GameState.RankListMax; i++) rp.rankList.Add(RankInfo(members[i].Key, i + 1, members[i].Value));
			r.Push(ResponseId.TOURNAMENT_MEMBER_RANK_LIST, rp);
			r.Done();
			return t.Info.id + ": " + rp.rankList.Count + " members, yours " + rp.myRank;
		}

		#endregion

		#region frontier fortresses

		RpFrontierFortressSimpleInfo FortressSimple(uint realmId, long now)
		{
			bool running;
			long start, time;
			m_St.FortressRound(now, out running, out start, out time);
			var rp = new RpFrontierFortressSimpleInfo();
			foreach (Fortress f in m_St.Fortresses(realmId))
				rp.simpleInfo.Add(new FrontierFortressSimple { ffPos = new FFortressPos { x = f.X, y = f.Y }, takenBy = f.TakenBy, roundBegin = running, roundTime = (ulong)time });
			return rp;
		}

		string FortressDetails(Reply r, object o)
		{
			var rq = (RqFFortressDetails)o;
			Player p = r.Player;
			Fortress f = m_St.FindFortress(p.RealmId, rq.tileId);
			long now = GameState.Now;
			bool running;
			long start, time;
			m_St.FortressRound(now, out running, out start, out time);
			// The defender is the holder (or the fortress's first camp while no one holds it), the attacker the other camp.
			CampType defender = f.TakenBy != CampType.CAMP_TYPE_NEUTRAL ? f.TakenBy : f.Camps[0];
			CampType attacker = Array.Find(f.Camps, c => c != defender);
			var rp = new RpFrontierFortressDetails
			{
				tileId = f.TileId, isClosed = !running, takenAt = f.TakenAt, lastMatchAt = m_St.LastMatchAt(now),
				attacker = new FFortressCamp { campType = attacker },
				defender = new FFortressCamp { campType = defender },
			};
			rp.attacker.units.AddRange(f.Attackers);
			rp.attacker.units.AddRange(m_St.Stationed(f, p.RealmId, attacker));
			rp.defender.units.AddRange(f.Defenders);
			rp.defender.units.AddRange(m_St.Stationed(f, p.RealmId, defender));
			r.Push(ResponseId.FFORTRESS_DETAILS, rp);
			r.Done();
			return f.TileId + (running ? " round on" : " closed") + ", " + rp.attacker.units.Count + " attackers, " + rp.defender.units.Count + " defenders";
		}

		// Logs newer than lastId (isFull false), or all of them when lastId is empty or gone.
		string FortressLogs(Reply r, object o)
		{
			var rq = (RqFFortressLogList)o;
			Fortress f = m_St.FindFortress(r.Player.RealmId, rq.tileId);
			int at = string.IsNullOrEmpty(rq.lastId) ? -1 : f.Logs.FindIndex(l => l.id == rq.lastId);
			var rp = new RpFrontierFortressLogList { tileId = f.TileId, isFull = at < 0 };
			rp.list.AddRange(at < 0 ? f.Logs : f.Logs.GetRange(0, at));
			r.Push(ResponseId.FFORTRESS_LOG_LIST, rp);
			r.Done();
			return f.TileId + ": " + rp.list.Count + (rp.isFull ? " logs" : " new logs");
		}

		// The fortresses standing in the asked map blocks (MapBlockData.TileCoord2BlockId).
		string FortressWarfare(Reply r, object o)
		{
			var rq = (RqFrontierFortressWarfareInfo)o;
			long now = GameState.Now;
			bool running;
			long start, time;
			m_St.FortressRound(now, out running, out start, out time);
			var rp = new RpFrontierFortressWarfareInfo();
			foreach (Fortress f in m_St.Fortresses(r.Player.RealmId))
				if (rq.blockid.Contains(MapBlockData.TileCoord2BlockId(f.X, f.Y)))
					rp.frontierFortress.Add(new FrontierFortress
					{
						ffPos = new FFortressPos { x = f.X, y = f.Y }, takenBy = f.TakenBy, ffTakenAt = (ulong)f.TakenAt,
						roundBegin = running, roundTime = (ulong)time,
					});
			r.Push(ResponseId.FFORTRESS_WARFARE_INFO, rp);
			r.Done();
			return rq.blockid.Count + " blocks: " + rp.frontierFortress.Count + " fortresses";
		}

		RpFrontierFortressScoreInfo FortressScoreInfo(Player p)
		{
			var rp = new RpFrontierFortressScoreInfo { score = p.FortressScore };
			rp.claimedReward.AddRange(p.FortressClaimed);
			List<Player> ranks = m_St.FortressRanks(p.RealmId);
			for (int i = 0; i < ranks.Count && i < GameState.RankListMax; i++)
			{
				AllianceCard a = m_St.Alliance(ranks[i]);
				rp.frontierPlayerRank.Add(new FrontierFortressPlayerRank
				{
					playerName = ranks[i].Name, score = ranks[i].FortressScore,
					allianceName = a != null ? a.Name : "", allianceTag = a != null ? a.Tag : "", allianceFlag = a != null ? a.Flag : "",
				});
			}
			return rp;
		}

		string FortressScore(Reply r, object o)
		{
			Player p = r.Player;
			RpFrontierFortressScoreInfo rp = FortressScoreInfo(p);
			r.Push(ResponseId.FFORTRESS_SCORE_INFO, rp);
			r.Done();
			return "score " + rp.score + ", claimed " + rp.claimedReward.Count;
		}

		string ClaimFortressReward(Reply r, object o)
		{
			var rq = (RqClaimFrontierFortressReward)o;
			Player p = r.Player;
			m_St.ClaimFortressReward(p, rq.rewardId);
			var rp = new RpClaimFrontierFortressReward();
			rp.rewardIds.AddRange(p.FortressClaimed);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.FFORTRESS_SCORE_REWARD_INFO, rp);
			r.Done();
			return rq.rewardId + " claimed";
		}

		#endregion

		#region outer cities

		string BuildOuterCity(Reply r, object o)
		{
			var rq = (RqBuildSatelliteCity)o;
			Player p = r.Player;
			CheckCity(p, rq.cityId);
			Slot core = m_St.BuildOuterCity(p, rq.satelliteCityPos, rq.satelliteCityType);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.BUILDING_LIST, Messages.Buildings(p.City));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Done();
			return "outer city " + rq.satelliteCityPos + " " + rq.satelliteCityType + ", " + core.Name + " in slot " + core.Id;
		}

		#endregion
	}
}
