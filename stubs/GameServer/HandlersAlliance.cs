// Game server stand-in: the alliance requests (AllianceProxy, the alliance store of PlayerItemProxy, the alliance move
// item), answered from the alliances GameState keeps. What comes due with time (an upgrade done, a disband) and changes
// of the help list are pushed each second to the members online. (A transport is a march: the map's.)
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		readonly Dictionary<string, Session> m_AllianceSessions = new Dictionary<string, Session>();
		readonly Dictionary<string, string> m_HelpSent = new Dictionary<string, string>();
		Timer m_AllianceTimer;

		void RegisterAlliance()
		{
			On(RequestId.H_ALLIANCE_LIST, AllianceList);
			On(RequestId.H_ALLIANCE_INFO, AllianceInfoRq);
			On(RequestId.H_CREATE_ALLIANCE, CreateAlliance);
			On(RequestId.H_APPLY_ALLIANCE, ApplyAlliance);
			On(RequestId.H_LEAVE_ALLIANCE, LeaveAlliance);
			On(RequestId.H_ALLIANCE_DIARY_LIST, DiaryList);
			On(RequestId.H_ALLIANCE_APPLICATION_LIST, ApplicationList);
			On(RequestId.H_ALLIANCE_APPLICATION_MANAGEMENT, ApplicationManagement);
			On(RequestId.H_ALLIANCE_MEMBER_LIST, MemberList);
			On(RequestId.H_ALLIANCE_MEMBER_MANAGEMENT, MemberManagement);
			On(RequestId.H_ALLIANCE_MANAGEMENT, AllianceManagement);
			On(RequestId.H_GET_ALLIANCE_MEMBERS_SHORTCUT, MembersShortcut);
			On(RequestId.H_GET_ALLIANCE_RAID_LIST, RaidList);
			On(RequestId.H_GET_ALLIANCE_RAID_HISTORY_LIST, RaidHistory);
			On(RequestId.H_GET_ALLIANCE_HELP, AllianceHelpRq);
			On(RequestId.H_PUT_DO_ALLIANCE_HELP, DoAllianceHelp);
			On(RequestId.H_POST_ALLIANCE_DONATE, Donate);
			On(RequestId.H_GET_ALLIANCE_PLAYER_DONATE_POINTS, DonatePoints);
			On(RequestId.H_GET_ALLIANCE_DONATE_LIST, DonateList);
			On(RequestId.H_GET_ALLIANCE_WARE_BUY_TIMES, WareBuyTimes);
			On(RequestId.H_PUT_BUY_ALLIANCE_WARE, BuyWare);
			// The alliance move is an item use (ItemUseFunc.DoBeginAllianceMoveCity); other items go on to their handler.
			Handler useItem;
			m_Table.TryGetValue(RequestId.H_USE_ITEM, out useItem);
			On(RequestId.H_USE_ITEM, (r, o) => AllianceMoveOrUseItem(r, o, useItem));
			// A member's card (PlayerOperate) may be a computed lord's; players' cards go on to their handler.
			Handler simpleInfo;
			m_Table.TryGetValue(RequestId.H_GET_PLAYER_SIMPLE_INFO, out simpleInfo);
			On(RequestId.H_GET_PLAYER_SIMPLE_INFO, (r, o) => AllianceLordInfo(r, o, simpleInfo));
			m_AllianceTimer = new Timer(_ => AllianceTick(), null, 1000, 1000);
		}

		#region messages

		AllianceInfo Info(AllianceData a)
		{
			AllianceLord leader = a.Leader;
			return new AllianceInfo
			{
				id = a.Id, name = a.Name, tag = a.Tag, flag = a.Flag, desc = a.Desc, announcement = a.Announcement,
				level = a.Level, requiredLevel = a.RequiredLevel, power = m_St.AlliancePower(a), leaderName = leader != null ? leader.Name : "",
				memberCount = (uint)a.Members.Count, applicationCount = (uint)a.Applications.Count, gold = a.Gold,
				openApplication = a.OpenApplication, openEnrollment = a.OpenEnrollment, createdAt = (ulong)a.CreatedAt,
				dismissAt = (ulong)a.DismissAt, placedFlag = a.PlacedFlag, upgradeAt = (ulong)a.UpgradeAt,
			};
		}

		AllianceSummary Summary(AllianceData a, AllianceLord viewer)
		{
			AllianceLord leader = a.Leader;
			return new AllianceSummary
			{
				id = a.Id, name = a.Name, tag = a.Tag, flag = a.Flag, desc = a.Desc, level = a.Level, requiredLevel = a.RequiredLevel,
				power = m_St.AlliancePower(a), leaderName = leader != null ? leader.Name : "", memberCount = (uint)a.Members.Count,
				openApplication = a.OpenApplication, openEnrollment = a.OpenEnrollment, appliedTime = (ulong)a.AppliedAt(viewer),
			};
		}

		AllianceMember Member(AllianceLord m)
		{
			return new AllianceMember
			{
				playerId = m.Id, playerName = m.Name, playerIcon = m.Icon, playerLevel = m.Level, title = m.Title, power = m_St.LordPower(m),
				lastActiveAt = (ulong)(m.Player != null ? m.Player.LastLoginAt : m.NpcActiveAt), x = m.X, y = m.Y, camp = m.Camp,
			};
		}

		RpAllianceTitleCount TitleCounts(AllianceData a)
		{
			var rp = new RpAllianceTitleCount();
			foreach (AllianceTitle t in GameState.Titles)
				rp.titleList.Add(new AllianceTitleCount { title = t, count = (uint)m_St.TitleCount(a, t) });
			return rp;
		}

		RpAllianceHelpJob HelpJob(AllianceLord owner, string jobId, Job j, long now)
		{
			JobHelp h = m_St.JobHelpOf(jobId);
			RpJobInfo info;
			if (j != null) info = Messages.Job(j);
			else
			{
				NpcJob nj = m_St.NpcJobOf(owner, now);
				info = new RpJobInfo { id = nj.Id, type = (uint)JobKind.Building, args = "1", runAt = nj.RunAt, duration = nj.Duration };
			}
			return new RpAllianceHelpJob
			{
				job = info, allianceId = owner.Alliance != null ? owner.Alliance.Id : "", cutDuration = h.Cut,
				playerInfo = m_St.LordInfo(owner), duration = info.duration, count = h.Count,
			};
		}

		RpAllianceHelp Help(AllianceLord l, long now)
		{
			m_St.RollDays(l);
			var rp = new RpAllianceHelp { earned = l.HelpEarned, limit = GameState.HelpPointLimit };
			foreach (var kv in m_St.JobsToHelp(l, now)) rp.otherJobList.Add(HelpJob(kv.Key, kv.Value.Key, kv.Value.Value, now));
			if (l.Alliance != null)
				foreach (var kv in m_St.OpenJobs(l, now)) rp.selfJobList.Add(HelpJob(l, kv.Key, kv.Value, now));
			return rp;
		}

		#endregion

		#region pushes

		// Remembers where a member is online, for what time brings him.
		void Track(Reply r)
		{
			if (r.Player != null && r.Session != null) m_AllianceSessions[r.Player.Id] = r.Session;
		}

		// To a lord: on the reply when it is his, else on his connection if he is online.
		void PushTo(Reply r, AllianceLord l, ResponseId id, object msg)
		{
			if (l == null || l.Player == null) return;
			if (r != null && r.Player == l.Player) { r.Push(id, msg); return; }
			Session s;
			if (m_AllianceSessions.TryGetValue(l.Player.Id, out s) && s.Player == l.Player && s.Stream.CanWrite)
				new Reply(s, null).Push(id, msg);
		}

		// The lord's own view of his alliance after it changed.
		void PushMembership(Reply r, AllianceLord l)
		{
			if (l.Player == null) return;
			PushTo(r, l, ResponseId.PLAYER, Messages.Player(m_St, l.Player));
			if (l.Alliance != null)
			{
				PushTo(r, l, ResponseId.ALLIANCE_INFO, new RpAllianceInfo { allianceInfo = Info(l.Alliance) });
				PushTo(r, l, ResponseId.ALLIANCE_TITLE_COUNT, TitleCounts(l.Alliance));
			}
			PushHelp(r, l, GameState.Now, true);
		}

		void PushInfoToMembers(Reply r, AllianceData a)
		{
			foreach (AllianceLord m in a.Members) PushTo(r, m, ResponseId.ALLIANCE_INFO, new RpAllianceInfo { allianceInfo = Info(a) });
		}

		// ALLIANCE_HELP when its lists changed since last sent (or always).
		void PushHelp(Reply r, AllianceLord l, long now, bool always)
		{
			if (l.Player == null) return;
			RpAllianceHelp rp = Help(l, now);
			var sig = new StringBuilder();
			foreach (RpAllianceHelpJob j in rp.otherJobList) sig.Append(j.job.id).Append(',');
			sig.Append('|');
			foreach (RpAllianceHelpJob j in rp.selfJobList) sig.Append(j.job.id).Append(':').Append(j.count).Append(',');
			string last;
			if (!always && m_HelpSent.TryGetValue(l.Id, out last) && last == sig.ToString()) return;
			m_HelpSent[l.Id] = sig.ToString();
			PushTo(r, l, ResponseId.ALLIANCE_HELP, rp);
		}

		// Called from the login pushes: the alliance, the help list.
		void PushAllianceLogin(Reply r, Player p)
		{
			Track(r);
			AllianceLord l = m_St.LordOf(p);
			if (l.Alliance != null) r.Push(ResponseId.ALLIANCE_INFO, new RpAllianceInfo { allianceInfo = Info(l.Alliance) });
			PushHelp(r, l, GameState.Now, true);
		}

		void Dispatch(Reply r, List<AllianceDue> due)
		{
			foreach (AllianceDue d in due)
			{
				if (d.Upgraded) foreach (AllianceLord m in d.Members) PushTo(r, m, ResponseId.ALLIANCE_INFO, new RpAllianceInfo { allianceInfo = Info(d.Alliance) });
				if (d.Disbanded) foreach (AllianceLord m in d.Members) PushMembership(r, m);
			}
		}

		// Settles what came due before a request reads the alliances.
		AllianceLord Begin(Reply r)
		{
			Track(r);
			Dispatch(r, m_St.SettleAlliances(GameState.Now));
			return m_St.LordOf(r.Player);
		}

		void AllianceTick()
		{
			try
			{
				lock (m_St.Lock)
				{
					long now = GameState.Now;
					Dispatch(null, m_St.SettleAlliances(now));
					foreach (var kv in new List<KeyValuePair<string, Session>>(m_AllianceSessions))
					{
						Session s = kv.Value;
						if (!s.Stream.CanWrite || s.Player == null || s.Player.Id != kv.Key) { m_AllianceSessions.Remove(kv.Key); continue; }
						PushHelp(null, m_St.LordOf(s.Player), now, false);
					}
				}
			}
			catch (Exception e)
			{
				Log.Line("[game] alliance tick: " + e.Message);
			}
		}

		#endregion

		#region find, join, leave

		string AllianceList(Reply r, object o)
		{
			var rq = (RqAllianceList)o;
			AllianceLord l = Begin(r);
			uint total;
			List<AllianceData> page = GameState.Page(m_St.AllianceList(l, rq.type, rq.searchTag), rq.page, out total);
			var rp = new RpAllianceList { type = rq.type, page = rq.page, totalPage = total };
			foreach (AllianceData a in page) rp.allianceList.Add(Summary(a, l));
			r.Push(ResponseId.ALLIANCE_LIST, rp);
			r.Done();
			return rq.type + " page " + rq.page + ": " + page.Count;
		}

		string AllianceInfoRq(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			if (l.Alliance != null) r.Push(ResponseId.ALLIANCE_INFO, new RpAllianceInfo { allianceInfo = Info(l.Alliance) });
			r.Done();
			return l.Alliance != null ? l.Alliance.Name : "no alliance";
		}

		string CreateAlliance(Reply r, object o)
		{
			var rq = (RqCreateAlliance)o;
			Begin(r);
			var taken = new List<AllianceValidateField>();
			AllianceData a = m_St.CreateAlliance(r.Player, rq.name, rq.tag, rq.flag, GameState.Now, taken);
			if (a == null)
			{
				// The client reads this before the RC, and shows each reason at its field.
				var rp = new RpAllianceValidateFailed();
				rp.errorList.AddRange(taken);
				r.Push(ResponseId.ALLIANCE_VALIDATE_FAILED, rp);
				r.Done();
				return "taken: " + string.Join(", ", taken.ConvertAll(f => f.type.ToString()));
			}
			PushMembership(r, m_St.LordOf(r.Player));
			r.Done();
			return "[" + a.Tag + "]" + a.Name + " " + a.Id;
		}

		string ApplyAlliance(Reply r, object o)
		{
			var rq = (RqApplyAlliance)o;
			AllianceLord l = Begin(r);
			long now = GameState.Now;
			bool joined = m_St.Apply(r.Player, rq.id, now);
			AllianceData a = m_St.FindAlliance(rq.id);
			r.Push(ResponseId.APPLY_ALLIANCE, new RpApplyAlliance { allianceId = rq.id, isDirectlyJoin = joined, appliedTime = joined ? 0 : (ulong)now });
			if (joined)
			{
				PushMembership(r, l);
				PushInfoToMembers(r, a);
			}
			else foreach (AllianceLord m in a.Members) if (GameState.HasPurview(m.Title, AlliancePurview.deal_application)) PushTo(r, m, ResponseId.ALLIANCE_INFO, new RpAllianceInfo { allianceInfo = Info(a) });
			r.Done();
			return (joined ? "joined " : "applied to ") + a.Name;
		}

		string LeaveAlliance(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			AllianceData a = l.Alliance;
			m_St.Leave(r.Player, GameState.Now);
			PushMembership(r, l);
			if (a != null) PushInfoToMembers(r, a);
			r.Done();
			return "left " + (a != null ? a.Name : "");
		}

		string AllianceLordInfo(Reply r, object o, Handler playerInfo)
		{
			var rq = (RqGetPlayerDetailInfo)o;
			Begin(r);
			AllianceLord l = m_St.FindLord(rq.playerId);
			if (l != null && !l.IsNpc && playerInfo != null) return playerInfo(r, o);
			if (l == null) throw new RuleException("No such lord.");
			r.Push(ResponseId.PLAYER_SIMPLE_INFO, new RpPlayerSimpleInfo { info = m_St.LordInfo(l) });
			r.Done();
			return l.Name;
		}

		#endregion

		#region the alliance

		AllianceData Mine(AllianceLord l)
		{
			if (l.Alliance == null) throw new RuleException("You are not in an alliance.");
			return l.Alliance;
		}

		string DiaryList(Reply r, object o)
		{
			var rq = (RqAllianceDiaryList)o;
			AllianceData a = Mine(Begin(r));
			var all = new List<AllianceDiary>(a.Diary);
			all.Reverse();
			uint total;
			var page = GameState.Page(all, rq.page, out total);
			var rp = new RpAllianceDiaryList { page = rq.page, totalPage = total };
			rp.diaryList.AddRange(page);
			r.Push(ResponseId.ALLIANCE_DIARY_LIST, rp);
			r.Done();
			return "page " + rq.page + ": " + page.Count;
		}

		string MemberList(Reply r, object o)
		{
			var rq = (RqAllianceMemberList)o;
			AllianceData a = Mine(Begin(r));
			var all = new List<AllianceLord>(a.Members);
			all.Sort((x, y) => x.Title != y.Title ? x.Title.CompareTo(y.Title) : m_St.LordPower(y).CompareTo(m_St.LordPower(x)));
			uint total;
			var page = GameState.Page(all, rq.page, out total);
			var rp = new RpAllianceMemberList { page = rq.page, totalPage = total, totalCount = (uint)all.Count };
			foreach (AllianceLord m in page) rp.memberList.Add(Member(m));
			r.Push(ResponseId.ALLIANCE_TITLE_COUNT, TitleCounts(a));
			r.Push(ResponseId.ALLIANCE_MEMBER_LIST, rp);
			r.Done();
			return "page " + rq.page + ": " + page.Count + " of " + all.Count;
		}

		string MemberManagement(Reply r, object o)
		{
			var rq = (RqAllianceMemberManagement)o;
			AllianceData a = Mine(Begin(r));
			long now = GameState.Now;
			AllianceLord me = m_St.LordOf(r.Player);
			string note;
			switch (rq.type)
			{
				case MemberManagementType.MEMBER_MANAGEMENT_CHANGE_TITLE:
					AllianceLord m = m_St.ChangeTitle(r.Player, rq.playerId, rq.title, now);
					PushMembership(r, m);
					PushMembership(r, me);
					note = m.Name + " is now " + m.Title;
					break;
				case MemberManagementType.MEMBER_MANAGEMENT_KICK_OUT:
					AllianceLord k = m_St.Kick(r.Player, rq.playerId, now);
					PushMembership(r, k);
					note = k.Name + " expelled";
					break;
				default:
					throw new RuleException("The server does nothing for " + rq.type + ".");
			}
			PushInfoToMembers(r, a);
			r.Push(ResponseId.ALLIANCE_TITLE_COUNT, TitleCounts(a));
			r.Done();
			return note;
		}

		string AllianceManagement(Reply r, object o)
		{
			var rq = (RqAllianceManagement)o;
			AllianceData a = Mine(Begin(r));
			m_St.Manage(r.Player, rq, GameState.Now);
			PushInfoToMembers(r, a);
			r.Done();
			return rq.type.ToString();
		}

		string ApplicationList(Reply r, object o)
		{
			var rq = (RqAllianceApplicationList)o;
			AllianceData a = Mine(Begin(r));
			uint total;
			var page = GameState.Page(a.Applications, rq.page, out total);
			var rp = new RpAllianceApplicationList { page = rq.page, totalPage = total };
			foreach (var kv in page)
				rp.applicationList.Add(new AllianceApplication
				{
					playerId = kv.Key.Id, playerName = kv.Key.Name, playerIcon = kv.Key.Icon, playerLevel = kv.Key.Level, appliedTime = (ulong)kv.Value,
				});
			r.Push(ResponseId.ALLIANCE_APPLICATION_LIST, rp);
			r.Done();
			return "page " + rq.page + ": " + page.Count;
		}

		string ApplicationManagement(Reply r, object o)
		{
			var rq = (RqAllianceApplicationManagement)o;
			AllianceData a = Mine(Begin(r));
			long now = GameState.Now;
			bool accept = rq.type == ApplicationManagementType.APPLICATION_MANAGEMENT_TYPE_ACCEPETED;
			var names = new List<string>();
			foreach (string id in rq.playerIds)
			{
				AllianceLord joined = m_St.AnswerApplication(r.Player, id, accept, now);
				if (joined != null) { PushMembership(r, joined); names.Add(joined.Name); }
			}
			PushInfoToMembers(r, a);
			r.Done();
			return (accept ? "accepted " : "turned down ") + string.Join(", ", accept ? names : rq.playerIds);
		}

		string MembersShortcut(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			var rp = new RpAllianceMembersShortcut();
			if (l.Alliance != null)
				foreach (AllianceLord m in l.Alliance.Members) rp.memberList.Add(new AllianceMemberShortcut { playerId = m.Id, x = m.X, y = m.Y });
			r.Push(ResponseId.ALLIANCE_MEMBERS_SHORTCUTS, rp);
			r.Done();
			return rp.memberList.Count + " members";
		}

		string RaidList(Reply r, object o)
		{
			var rq = (RqAllianceRaidList)o;
			AllianceLord l = Begin(r);
			var all = l.Alliance != null ? m_St.AllianceRaids(l.Alliance) : new List<AllianceRaid>();
			uint total;
			var page = GameState.Page(all, rq.page, out total);
			var rp = new RpAllianceRaidList { page = rq.page, totalPage = total, totalCount = (uint)all.Count };
			rp.raidList.AddRange(page);
			r.Push(ResponseId.ALLIANCE_RAID_LIST, rp);
			r.Done();
			return all.Count + " raids";
		}

		string RaidHistory(Reply r, object o)
		{
			var rq = (RqAllianceRaidHistoryList)o;
			AllianceLord l = Begin(r);
			var all = l.Alliance != null ? new List<AllianceRaidHistory>(l.Alliance.History) : new List<AllianceRaidHistory>();
			all.Reverse();
			uint total;
			var page = GameState.Page(all, rq.page, out total);
			var rp = new RpAllianceRaidHistoryList { page = rq.page, totalPage = total };
			rp.historyList.AddRange(page);
			r.Push(ResponseId.ALLIANCE_RAID_HISTORY, rp);
			r.Done();
			return all.Count + " battles";
		}

		#endregion

		#region services

		string AllianceHelpRq(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			PushHelp(r, l, GameState.Now, true);
			r.Done();
			return null;
		}

		string DoAllianceHelp(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			long now = GameState.Now;
			List<HelpGiven> done = m_St.HelpAll(r.Player, now);
			var helper = m_St.LordInfo(l);
			foreach (HelpGiven h in done)
			{
				if (h.Job == null) continue;
				PushTo(r, h.Owner, ResponseId.JOB_INFO, Messages.Job(h.Job));
				PushTo(r, h.Owner, ResponseId.ALLIANCE_HELPER, new RpAllianceHelper { helperInfo = helper, cutDuration = h.Cut, job = Messages.Job(h.Job) });
				PushHelp(r, h.Owner, now, false);
			}
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, r.Player));
			PushHelp(r, l, now, true);
			r.Done();
			return done.Count + " jobs helped";
		}

		string Donate(Reply r, object o)
		{
			var rq = (RqDonate)o;
			AllianceLord l = Begin(r);
			ulong fund;
			ulong points = m_St.Donate(r.Player, rq.food, rq.wood, rq.silver, rq.item, GameState.Now, out fund);
			r.Push(ResponseId.CITY, Messages.City(r.Player.City));
			if (rq.item > 0) r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(r.Player));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, r.Player));
			PushInfoToMembers(r, l.Alliance);
			r.Done();
			return points + " points, " + fund + " to the fund";
		}

		string DonatePoints(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			Mine(l);
			m_St.RollDays(l);
			r.Push(ResponseId.ALLIANCE_PLAYER_DONATE_POINTS, new RpAlliancePlayerDonatePoints { donatePoints = l.DonateTotal, dailyContributePoints = l.DonateToday });
			r.Done();
			return l.DonateToday + " today, " + l.DonateTotal + " in all";
		}

		string DonateList(Reply r, object o)
		{
			var rq = (RqDonateList)o;
			AllianceData a = Mine(Begin(r));
			var scores = new List<AllianceDonateScore>();
			foreach (AllianceLord m in a.Members)
			{
				m_St.RollDays(m);
				ulong score = rq.type == DonateListType.DONATE_TODAY ? m.DonateToday : m.DonateTotal;
				if (score > 0) scores.Add(new AllianceDonateScore { playerId = m.Id, playerName = m.Name, donateScore = score });
			}
			scores.Sort((x, y) => y.donateScore.CompareTo(x.donateScore));
			var rp = new RpAllianceDonateList();
			rp.allianceDonateScoreList.AddRange(scores);
			r.Push(ResponseId.ALLIANCE_DONATE_LIST, rp);
			r.Done();
			return rq.type + ": " + scores.Count;
		}

		RpAllianceWareBuyTimes BuyTimes(AllianceLord l)
		{
			var rp = new RpAllianceWareBuyTimes();
			foreach (var kv in m_St.WaresBought(l)) rp.records.Add(new AllianceBuyRecord { id = kv.Key, quantity = kv.Value });
			return rp;
		}

		string WareBuyTimes(Reply r, object o)
		{
			AllianceLord l = Begin(r);
			r.Push(ResponseId.ALLIANCE_WARE_BUY_TIMES, BuyTimes(l));
			r.Done();
			return null;
		}

		string BuyWare(Reply r, object o)
		{
			var rq = (RqBuyAllianceWare)o;
			AllianceLord l = Begin(r);
			int generals = r.Player.Generals.Count;
			ulong cost = m_St.BuyWare(r.Player, rq.id, rq.quantity, GameState.Now);
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, r.Player));
			r.Push(ResponseId.CITY, Messages.City(r.Player.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(r.Player));
			if (r.Player.Generals.Count != generals) r.Push(ResponseId.GENERAL_LIST, Messages.Generals(r.Player));
			r.Push(ResponseId.ALLIANCE_WARE_BUY_TIMES, BuyTimes(l));
			r.Done();
			return rq.quantity + " of ware " + rq.id + " for " + cost + " points";
		}

		string AllianceMoveOrUseItem(Reply r, object o, Handler useItem)
		{
			var rq = (RqUseItem)o;
			if (rq.name != GameState.MoveCityItem)
			{
				if (useItem == null) throw new RuleException("The server stand-in does not use " + rq.name + ".");
				return useItem(r, o);
			}
			Begin(r);
			var args = rq.args != null && rq.args.Length > 0 ? (AllianceMoveCityItemArgs)Protocol.Decode(typeof(AllianceMoveCityItemArgs), rq.args) : null;
			if (args == null) throw new RuleException("Choose the member to move next to.");
			m_St.MoveCityNear(r.Player, args.playerId);
			r.Push(ResponseId.CITY, Messages.City(r.Player.City));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(r.Player));
			r.Done();
			return "city moved to " + r.Player.City.X + "," + r.Player.City.Y;
		}

		#endregion
	}
}
