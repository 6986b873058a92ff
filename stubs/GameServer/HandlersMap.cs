// Game server stand-in: the world map requests. The map's blocks (cities, resource fields, raid records), bookmarks,
// marches (attack a monster point or a city, gather on a field, reinforce an ally, carry resources to one, station a
// squad at a frontier fortress; call a squad back), the sweep of a monster point, spying, the battles' details and the
// squads reinforcing the lord's city. Marches move on by the clock: each second the ones whose phase is over go on
// (arrive and fight or gather, come home), and every lord they touch is told of his marches, squads, jobs, battles, raid
// records, city and new reports (on the connections that asked for their mails at login, see HandlersMail).
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		Timer m_MarchTimer;
		// Connections told of their lord's map state since they connected.
		readonly HashSet<Session> m_MapSessions = new HashSet<Session>();

		void RegisterMap()
		{
			On(RequestId.H_GET_MAP, GetMap);
			On(RequestId.H_GET_BOOKMARK_LIST, GetBookmarkList);
			On(RequestId.H_CREATE_BOOKMARK, CreateBookmark);
			On(RequestId.H_UPDATE_BOOKMARK, UpdateBookmark);
			On(RequestId.H_DELETE_BOOKMARK, DeleteBookmark);
			On(RequestId.H_POST_ATTACK_MARCH, AttackMarch);
			On(RequestId.H_POST_MINING_MARCH, MiningMarch);
			On(RequestId.H_PUT_REINFORCE_MARCH, ReinforceMarch);
			On(RequestId.H_CREATE_FRONTIER_FORTRESS_MARCH, FortressMarch);
			On(RequestId.H_RECALL_MARCH_TEAM, RecallMarchTeam);
			On(RequestId.H_PUT_TRANSPORT_MARCH, TransportMarch);
			On(RequestId.H_PUT_SWEEP_MONSTER, SweepMonster);
			On(RequestId.H_GET_SPY_INFO, SpyInfo);
			On(RequestId.H_GET_BATTLE_INFO, BattleInfo);
			On(RequestId.H_GET_REINFORCE_TEAMS, ReinforceTeams);
			On(RequestId.H_GET_PLAYER_FORTRESS_LEVEL, FortressLevel);
		}

		// The marches' clock starts with the first map request of a real connection (not before: a server that
		// nobody asked about the map has nothing moving on it).
		void MapOnline(Reply r)
		{
			if (m_MarchTimer == null) m_MarchTimer = new Timer(_ => MarchTick(), null, 1000, 1000);
			if (m_MapSessions.Add(r.Session)) m_St.MapDirty.Add(r.Player);
		}

		void MarchTick()
		{
			lock (m_St.Lock)
			{
				try
				{
					List<March> moved = m_St.AdvanceMarches(GameState.Now);
					// A lord who logged in since (and asked for his mails) is told of his marches.
					m_MapSessions.RemoveWhere(s => !s.Stream.Socket.Connected);
					foreach (Session s in m_Online) if (s.Player != null && m_MapSessions.Add(s)) m_St.MapDirty.Add(s.Player);
					if (m_St.MapDirty.Count == 0) return;
					List<string> told = TellMap(null);
					var notes = new List<string>();
					foreach (March m in moved) notes.Add(m.Info.id + " " + m.Info.marchStatus);
					if (notes.Count > 0 || told.Count > 0) Log.Line("[game] marches: " + string.Join(", ", notes) + " -> told " + string.Join(", ", told));
				}
				catch (Exception e)
				{
					Log.Line("[game] marches failed: " + e);
				}
			}
		}

		// Tells each lord whose map state changed: the one answered through r, the others on their connections. A lord
		// with none stays to be told at his next map request.
		List<string> TellMap(Reply r)
		{
			var told = new List<string>();
			m_Online.RemoveAll(o => !o.Stream.Socket.Connected);
			foreach (Player p in new List<Player>(m_St.MapDirty))
			{
				if (r != null && p == r.Player) foreach (var kv in MapState(p)) r.Push(kv.Key, kv.Value);
				else if (m_Online.Exists(s => s.Player == p)) foreach (var kv in MapState(p)) PushTo(p, null, kv.Key, kv.Value);
				else continue;
				m_St.NewReports.Remove(p);
				m_St.MapDirty.Remove(p);
				told.Add(p.Name);
			}
			return told;
		}

		List<KeyValuePair<ResponseId, object>> MapState(Player p)
		{
			long now = GameState.Now;
			var list = new List<KeyValuePair<ResponseId, object>>();
			var marches = new RpMarches();
			foreach (March m in m_St.MarchesOf(p)) marches.marches.Add(m.Info);
			var against = new RpTargetMarchList();
			foreach (March m in m_St.MarchesAgainst(p))
			{
				against.marchList.Add(m.Info);
				against.detailList.Add(new MarchDetailInfo { id = m.Info.id, marchTeam = m.Team, power = m.Team.power });
			}
			var battles = new RpBattleList();
			battles.battleList.AddRange(m_St.BattlesOf(p, now));
			var raids = new RpRaidRecordList();
			raids.recList.AddRange(p.Raids.Values);
			list.Add(Pair(ResponseId.MARCH_TEAM_LIST, EcoMessages.Teams(m_St, p)));
			list.Add(Pair(ResponseId.JOB_INFO_LIST, Messages.Jobs(p)));
			list.Add(Pair(ResponseId.MARCHES, marches));
			list.Add(Pair(ResponseId.TARGET_MARCH_LIST, against));
			list.Add(Pair(ResponseId.BATTLE_LIST, battles));
			list.Add(Pair(ResponseId.RAID_RECORD_LIST, raids));
			list.Add(Pair(ResponseId.CITY, Messages.City(p.City)));
			list.Add(Pair(ResponseId.PLAYER, Messages.Player(m_St, p)));
			list.Add(Pair(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p)));
			List<MailSummary> reports;
			if (m_St.NewReports.TryGetValue(p, out reports))
			{
				var rp = new RpMailList { category = MailCategory.MAIL_CATEGORY_REPORTS };
				rp.mailList.AddRange(reports);
				list.Add(Pair(ResponseId.MAIL_LIST, rp));
			}
			return list;
		}

		static KeyValuePair<ResponseId, object> Pair(ResponseId id, object msg) { return new KeyValuePair<ResponseId, object>(id, msg); }

		// Ends a request that changed the map: the lords told, then RC.
		string Changed(Reply r, string note)
		{
			TellMap(r);
			r.Done();
			return note;
		}

		#region map and bookmarks

		string GetMap(Reply r, object o)
		{
			var rq = (RqMap)o;
			MapOnline(r);
			var ids = new List<uint>(rq.blockIds);
			foreach (BlockUpdateTime b in rq.blocks) if (!ids.Contains(b.blockId)) ids.Add(b.blockId);
			long now = GameState.Now;
			int cities = 0, fields = 0;
			foreach (uint id in ids)
			{
				if (id >= (uint)(WorldMap.Size / MapBlockData.BLOCK_WIDTH * (WorldMap.Size / MapBlockData.BLOCK_HEIGHT))) throw new RuleException("No map block " + id + ".");
				RpMap block = m_St.MapBlock(r.Player, id, now);
				cities += block.mapCities.Count;
				fields += block.mapResources.Count;
				r.Push(ResponseId.MAP, block);
			}
			return Changed(r, ids.Count + " blocks, " + cities + " cities, " + fields + " fields");
		}

		string GetBookmarkList(Reply r, object o)
		{
			var rp = new RpBookmarkList();
			rp.bookmarkList.AddRange(r.Player.Bookmarks);
			r.Push(ResponseId.BOOKMARK_LIST, rp);
			r.Done();
			return rp.bookmarkList.Count + " bookmarks";
		}

		string CreateBookmark(Reply r, object o)
		{
			var rq = (RqBookmark)o;
			Bookmark b = m_St.AddBookmark(r.Player, rq.x, rq.y, rq.category, rq.desc);
			r.Push(ResponseId.BOOKMARK, new RpBookmark { bookmark = b });
			r.Done();
			return "(" + b.x + ", " + b.y + ") " + b.category;
		}

		string UpdateBookmark(Reply r, object o)
		{
			var rq = (RqBookmark)o;
			Bookmark b = m_St.EditBookmark(r.Player, rq.x, rq.y, rq.category, rq.desc);
			r.Push(ResponseId.BOOKMARK, new RpBookmark { bookmark = b });
			r.Done();
			return "(" + b.x + ", " + b.y + ") " + b.category;
		}

		string DeleteBookmark(Reply r, object o)
		{
			var rq = (RqBookmark)o;
			Bookmark b = m_St.RemoveBookmark(r.Player, rq.x, rq.y);
			r.Push(ResponseId.BOOKMARK, new RpBookmark { bookmark = b });
			r.Done();
			return "(" + b.x + ", " + b.y + ") removed";
		}

		#endregion

		#region marches

		// Attacking drops the attacker's own protection (the client asks first: popup.cancel_protection).
		void DropProtection(Player p)
		{
			p.City.DefenseUntil = 0;
		}

		string AttackMarch(Reply r, object o)
		{
			var rq = (RqAttackMarch)o;
			Player p = r.Player;
			long now = GameState.Now;
			MapTileVO tile = m_St.OpenTile(rq.toX, rq.toY);
			MarchTeam team = m_St.MarchableTeam(p, rq.marchTeamId);
			March m;
			if (tile.type == MapTileType.PVE)
			{
				// PVESquadInfoMediator.CanAttack: one level past the highest beaten.
				if (m_St.RaidProcess(p) + 1 < tile.pveLevel) throw new RuleException("Beat a level " + (m_St.RaidProcess(p) + 1) + " monster point first.");
				if (m_St.RaidCoolingDown(p, rq.toX, rq.toY, tile.pveLevel, now)) throw new RuleException("The monsters there are not back yet.");
				m_St.SpendEnergy(p, m_St.PveEnergyCost, now);
				m = m_St.StartMarch(p, team, MarchType.ATTACK_MARCH, MarchSubType.PVE_MARCH, rq.toX, rq.toY, null, now);
			}
			else
			{
				Player target = m_St.CityAt(p.RealmId, rq.toX, rq.toY);
				if (target == null) throw new RuleException("There is no city to attack at (" + rq.toX + ", " + rq.toY + ").");
				if (target == p) throw new RuleException("That is your own city.");
				if (m_St.Allies(p, target)) throw new RuleException("That city is an ally's.");
				if (target.City.DefenseUntil > now) throw new RuleException("That city is under protection.");
				DropProtection(p);
				m = m_St.StartMarch(p, team, MarchType.ATTACK_MARCH, MarchSubType.PVP_MARCH, rq.toX, rq.toY, target, now);
			}
			MapOnline(r);
			return Changed(r, m.Info.id + " " + m.Info.subMarchType + " to (" + rq.toX + ", " + rq.toY + "), " + m.Seconds + " s");
		}

		string MiningMarch(Reply r, object o)
		{
			var rq = (RqMiningMarch)o;
			Player p = r.Player;
			long now = GameState.Now;
			m_St.OpenTile(rq.toX, rq.toY);
			MarchTeam team = m_St.MarchableTeam(p, rq.marchTeamId);
			ResourceField f = m_St.FieldAt(rq.toX, rq.toY, now);
			if (f == null) throw new RuleException("There is no resource field at (" + rq.toX + ", " + rq.toY + ").");
			GdsRow row = m_St.FieldRow(f.Type, f.Level);
			if (p.Level < row.Int("need_playerlv")) throw new RuleException("Gathering there needs lord level " + row.Int("need_playerlv") + ".");
			Player holder = f.Miner != null ? f.Miner.Owner : null;
			if (holder == p) throw new RuleException("Your squad is gathering there already.");
			if (holder != null && m_St.Allies(p, holder)) throw new RuleException("An ally is gathering there.");
			if (holder != null) DropProtection(p);
			March m = m_St.StartMarch(p, team, MarchType.MINING_MARCH, holder != null ? MarchSubType.RES_ATTACK_MARCH : MarchSubType.RES_GATHER_MARCH, rq.toX, rq.toY, holder, now);
			MapOnline(r);
			return Changed(r, m.Info.id + " to gather " + f.Type + " " + f.Level + ", " + m.Seconds + " s");
		}

		string ReinforceMarch(Reply r, object o)
		{
			var rq = (RqReinforceMarch)o;
			Player p = r.Player;
			long now = GameState.Now;
			m_St.OpenTile(rq.toX, rq.toY);
			MarchTeam team = m_St.MarchableTeam(p, rq.marchTeamId);
			Player target = m_St.CityAt(p.RealmId, rq.toX, rq.toY);
			if (target == null) throw new RuleException("There is no city at (" + rq.toX + ", " + rq.toY + ").");
			if (!m_St.Allies(p, target)) throw new RuleException("Only an ally's city can be reinforced.");
			int there = 0;
			foreach (March x in m_St.Marches.Values) if (x.Target == target && x.Info.marchType == MarchType.REINFORCE_MARCH) there++;
			if (there >= MarchProxy.MaxReinforceMarchsCount) throw new RuleException("That city has all the reinforcements it can take.");
			March m = m_St.StartMarch(p, team, MarchType.REINFORCE_MARCH, MarchSubType.PVP_MARCH, rq.toX, rq.toY, target, now);
			MapOnline(r);
			return Changed(r, m.Info.id + " to reinforce " + target.Name + ", " + m.Seconds + " s");
		}

		// To station the squad at a fortress of the lord's camp; it marches with fortress_march_speedup (BuffDataProxy).
		string FortressMarch(Reply r, object o)
		{
			var rq = (RqFrontierFortressMarch)o;
			Player p = r.Player;
			long now = GameState.Now;
			Fortress f = m_St.FindFortress(p.RealmId, rq.fortressId);
			MarchTeam team = m_St.MarchableTeam(p, rq.marchTeamId);
			m_St.CheckStation(p, f, now);
			DropProtection(p);
			March m = m_St.StartMarch(p, team, MarchType.FRONTIER_FORTRESS_MARCH, MarchSubType.PVP_MARCH, (uint)f.X, (uint)f.Y, null, now,
				m_St.ParamInt("fortress_march_speedup") / 10000.0);
			MapOnline(r);
			return Changed(r, m.Info.id + " to " + f.TileId + ", " + m.Seconds + " s");
		}

		string TransportMarch(Reply r, object o)
		{
			var rq = (RqTransportMarch)o;
			March m = m_St.StartTransport(r.Player, rq.toX, rq.toY, rq.silver, rq.food, rq.wood, GameState.Now);
			MapOnline(r);
			return Changed(r, m.Info.id + " carries " + (rq.silver + rq.food + rq.wood) + " to " + m.Target.Name + ", " + m.Seconds + " s");
		}

		string RecallMarchTeam(Reply r, object o)
		{
			var rq = (RqRecallMarchTeam)o;
			March m = m_St.Recall(r.Player, rq.marchTeamId, GameState.Now);
			MapOnline(r);
			return Changed(r, m.Info.id + " home in " + m.Info.jobParams.duration + " s");
		}

		string SweepMonster(Reply r, object o)
		{
			var rq = (RqSweepMonster)o;
			Battle b = m_St.Sweep(r.Player, rq.marchTeamId, rq.toX, rq.toY, GameState.Now);
			r.Push(ResponseId.SWEEP_MONSTER_RESULT, new RpSweepMonsterResult { battle = b });
			return Changed(r, b.id + (b.result.winner_faction_id == 0 ? " won" : " lost") + " in " + b.result.total_turns + " turns");
		}

		string SpyInfo(Reply r, object o)
		{
			var rq = (RqSpy)o;
			Mail report = m_St.Spy(r.Player, rq.x, rq.y, GameState.Now);
			TellMap(r);
			// The report itself after its entry, before the answer: the client, still spying, opens it at once.
			r.Push(ResponseId.REPORT_CONTENT, new RpReportContent { reportNotificationId = report.Summary.id, reportContent = report.Report });
			return Changed(r, report.Summary.subject);
		}

		#endregion

		#region battles and reinforcements

		// By id, by the squad fighting it, or the battle running at the tile; none is an empty answer (BattleProxy
		// pairs answers with its requests in order).
		string BattleInfo(Reply r, object o)
		{
			var rq = (RqBattle)o;
			Battle b = null;
			if (!string.IsNullOrEmpty(rq.battleId)) m_St.Battles.TryGetValue(rq.battleId, out b);
			else
				foreach (March m in m_St.Marches.Values)
				{
					if (m.Battle == null || m.Info.marchStatus != MarchStatus.MARCH_STATUS_BATTLE) continue;
					if (!string.IsNullOrEmpty(rq.teamId) ? m.Team.marchTeamId == rq.teamId : (m.Battle.x == rq.x && m.Battle.y == rq.y)) b = m.Battle;
				}
			r.Push(ResponseId.BATTLE_INFO, new RpBattleInfo { info = b });
			r.Done();
			return b != null ? b.id : "none";
		}

		string ReinforceTeams(Reply r, object o)
		{
			var rp = new RpReinforceTeams();
			foreach (March m in m_St.Marches.Values)
				if (m.Target == r.Player && m.Info.marchType == MarchType.REINFORCE_MARCH && m.Info.marchStatus == MarchStatus.MARCH_STATUS_ENCAMP)
					rp.teams.Add(new RpReinforceTeam { player = m_St.PlayerInfo(m.Owner), team = m.Team });
			r.Push(ResponseId.REINFORCE_TEAMS, rp);
			r.Done();
			return rp.teams.Count + " squads";
		}

		string FortressLevel(Reply r, object o)
		{
			var rq = (RqGetPlayerFortressLevel)o;
			Player p = m_St.FindPlayer(rq.playerId ?? "");
			if (p == null) throw new RuleException("No such lord.");
			r.Push(ResponseId.FORTRESS_LEVEL, new RpFortressLevel { level = (int)m_St.MaxLevel(p, "fortress") });
			r.Done();
			return p.Name;
		}

		#endregion
	}
}
