// Game server stand-in: the mails, reports and chat messages the server keeps. Each lord's mailbox holds what was
// sent to them (player mails, system mails with attachments, and the reports other jobs file with AddReport); each
// chat channel keeps its last messages, as many as the client keeps (ChatProxy.MAX_MSG_EACH_CHANNEL).
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using proto_structs;

	// One mail or report of a mailbox: its summary (the list entry) and its body.
	public class Mail
	{
		public MailSummary Summary;
		public MailContent Content;   // mails
		public ReportContent Report;  // reports

		public bool IsReport { get { return Report != null; } }
		// MailVo.CanBeDeleted: not while an attachment is unclaimed.
		public bool CanBeDeleted { get { return !(Summary.hasAttachment && !Summary.attachmentClaimed); } }
	}

	public partial class GameState
	{
		public const int ChatKept = 500;        // ChatProxy.MAX_MSG_EACH_CHANNEL
		public const int ChatCooldown = 5;      // ChatFullMenuMediator.MSG_COOLDOWN, s
		const int SummaryLength = 40;

		readonly Dictionary<string, List<Mail>> m_Mailboxes = new Dictionary<string, List<Mail>>();
		readonly Dictionary<string, List<RpChatMessage>> m_Chat = new Dictionary<string, List<RpChatMessage>>();
		readonly Dictionary<string, ulong> m_LastChatAt = new Dictionary<string, ulong>();

		// MailProxy.mailTypes and reportTypes.
		public static readonly MailType[] MailTypes = { MailType.PLAYER_MAIL, MailType.SYSTEM_MAIL };
		public static readonly MailType[] ReportTypes =
		{
			MailType.PVE_BATTLE_REPORT, MailType.PVP_BATTLE_REPORT, MailType.GATHER_REPORT, MailType.TRANSPORT_REPORT,
			MailType.REINFORCE, MailType.SPY_MAIL, MailType.SPYED_MAIL,
		};

		#region players

		public IEnumerable<Player> AllPlayers()
		{
			foreach (Account a in m_ByUser.Values)
				foreach (Player p in a.Players.Values)
					yield return p;
		}

		public Player FindPlayer(string id)
		{
			foreach (Player p in AllPlayers())
				if (p.Id == id) return p;
			return null;
		}

		public Player FindPlayerByName(uint realmId, string name)
		{
			foreach (Player p in AllPlayers())
				if (p.RealmId == realmId && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p;
			return null;
		}

		// The lord as others see him (a mail's sender, a chat message's speaker), with his alliance.
		public RpPlayerInfo PlayerInfo(Player p)
		{
			AllianceCard a = Alliance(p) ?? new AllianceCard();
			return new RpPlayerInfo
			{
				camp = p.Camp, playerId = p.Id, playerName = p.Name, playerIcon = p.Icon, playerLevel = p.Level,
				allianceId = a.Id, allianceName = a.Name, allianceFlag = a.Flag, allianceTag = a.Tag,
				allianceTitle = a.Title, vipExperience = p.VipExp,
				cityX = p.City.X, cityY = p.City.Y, featsLevel = p.FeatsLevel,
			};
		}

		public string AllianceId(Player p)
		{
			AllianceCard a = Alliance(p);
			return a != null ? a.Id : "";
		}

		#endregion

		#region mails

		public List<Mail> Mailbox(Player p)
		{
			List<Mail> box;
			if (!m_Mailboxes.TryGetValue(p.Id, out box)) m_Mailboxes[p.Id] = box = new List<Mail>();
			return box;
		}

		public static bool InCategory(MailSummary m, MailCategory c)
		{
			switch (c)
			{
				case MailCategory.MAIL_CATEGORY_MAILS: return Array.IndexOf(MailTypes, m.mailType) >= 0;
				case MailCategory.MAIL_CATEGORY_REPORTS: return Array.IndexOf(ReportTypes, m.mailType) >= 0;
				case MailCategory.MAIL_CATEGORY_FAVOR: return m.markAsFavor;
				default: return false;
			}
		}

		// The mails of a category received since a time (s), oldest first.
		public List<MailSummary> MailsSince(Player p, MailCategory c, ulong since)
		{
			var list = new List<MailSummary>();
			foreach (Mail m in Mailbox(p))
				if (InCategory(m.Summary, c) && m.Summary.createdAt >= since) list.Add(m.Summary);
			return list;
		}

		public Mail FindMail(Player p, string id)
		{
			return Mailbox(p).Find(m => m.Summary.id == id);
		}

		Mail Deliver(Player to, RpPlayerInfo from, MailType type, string subject, string summary)
		{
			var m = new Mail
			{
				Summary = new MailSummary
				{
					id = NewId("m"), recipientId = to.Id, senderId = from.playerId, senderIcon = from.playerIcon,
					senderName = from.playerName, mailType = type, subject = subject ?? "", summary = summary ?? "",
					createdAt = (ulong)Now, senderInfo = from,
				},
			};
			Mailbox(to).Add(m);
			return m;
		}

		// A lord's mail to another (by id, or by name in the sender's realm when the id is empty).
		public Mail SendPlayerMail(Player from, string recipientId, string recipientName, string subject, string content)
		{
			if (string.IsNullOrEmpty(content) || content.Trim().Length == 0) throw new RuleException("The mail has no content.");
			Player to = !string.IsNullOrEmpty(recipientId) ? FindPlayer(recipientId) : FindPlayerByName(from.RealmId, recipientName ?? "");
			if (to == null)
				throw new RuleException(string.IsNullOrEmpty(recipientId) && string.IsNullOrEmpty(recipientName)
					? "Who is the mail for?" : "No lord " + (string.IsNullOrEmpty(recipientName) ? recipientId : recipientName) + " in this realm.");
			string summary = content.Length > SummaryLength ? content.Substring(0, SummaryLength) : content;
			Mail m = Deliver(to, PlayerInfo(from), MailType.PLAYER_MAIL, subject, summary);
			m.Content = new MailContent { text = content, linkText = "", linkUrl = "" };
			return m;
		}

		// A mail from the game, with the attachments the lord claims from it.
		public Mail SendSystemMail(Player to, string senderName, string subject, string text, IEnumerable<MailAttachment> attachments)
		{
			var from = new RpPlayerInfo
			{
				playerId = "", playerName = senderName ?? "", playerIcon = "", allianceId = "", allianceName = "",
				allianceFlag = "", allianceTag = "",
			};
			Mail m = Deliver(to, from, MailType.SYSTEM_MAIL, subject, text.Length > SummaryLength ? text.Substring(0, SummaryLength) : text);
			m.Content = new MailContent { text = text, linkText = "", linkUrl = "" };
			if (attachments != null) m.Content.attachments.AddRange(attachments);
			m.Summary.hasAttachment = m.Content.attachments.Count > 0;
			return m;
		}

		// A report filed in a lord's mailbox (by the jobs that make them: battles, gathering, transport, spying,
		// reinforcing). The summary is the list icon, MailVo.SummaryType.
		public Mail AddReport(Player to, Player about, MailType type, string subject, MailVo.SummaryType summary, ReportContent content)
		{
			if (Array.IndexOf(ReportTypes, type) < 0) throw new ArgumentException(type + " is not a report type.");
			RpPlayerInfo from = about != null ? PlayerInfo(about) : PlayerInfo(to);
			Mail m = Deliver(to, from, type, subject, ((int)summary).ToString());
			m.Report = content;
			return m;
		}

		// A bulk operation on the lord's mails (RqBulkUpdateMails); the number of mails changed.
		public int UpdateMails(Player p, MailOperation op, MailCategory category, List<string> ids)
		{
			List<Mail> box = Mailbox(p);
			ulong now = (ulong)Now;
			int n = 0;
			switch (op)
			{
				case MailOperation.DELETE_MAILS:
					// Mails with unclaimed attachments stay, as the client keeps them.
					return box.RemoveAll(m => ids.Contains(m.Summary.id) && m.CanBeDeleted);
				case MailOperation.DELETE_ALL_MAILS:
					if (category != MailCategory.MAIL_CATEGORY_MAILS && category != MailCategory.MAIL_CATEGORY_REPORTS)
						throw new RuleException("Only mails or reports are deleted all at once.");
					return box.RemoveAll(m => InCategory(m.Summary, category) && m.CanBeDeleted);
				case MailOperation.READ_MAILS:
					foreach (Mail m in box)
						if (ids.Contains(m.Summary.id) && m.Summary.readAt == 0) { m.Summary.readAt = now; n++; }
					return n;
				case MailOperation.MARK_AS_FAVOR:
				case MailOperation.CANCEL_FAVOR:
					foreach (Mail m in box)
						if (ids.Contains(m.Summary.id)) { m.Summary.markAsFavor = op == MailOperation.MARK_AS_FAVOR; n++; }
					return n;
				case MailOperation.CLAIM_ATTACHMENT:
				{
					var claim = new List<Mail>();
					foreach (string id in ids)
					{
						Mail m = FindMail(p, id);
						if (m == null) throw new RuleException("No such mail.");
						if (!m.Summary.hasAttachment) throw new RuleException("That mail has no attachment.");
						if (m.Summary.attachmentClaimed) throw new RuleException("The attachments are already claimed.");
						claim.Add(m);
					}
					foreach (Mail m in claim)
					{
						var drops = new List<string[]>();
						foreach (MailAttachment a in m.Content.attachments)
							drops.Add(new[] { ((int)a.type).ToString(), a.name, a.quantity.ToString() });
						Give(p, drops);
						m.Summary.attachmentClaimed = true;
						if (m.Summary.readAt == 0) m.Summary.readAt = now;
					}
					return claim.Count;
				}
				default:
					throw new RuleException("Unknown mail operation " + op + ".");
			}
		}

		#endregion

		#region chat

		// The channel a lord speaks in on a channel type (ChatProxy.SendMessage names it the same way).
		public string OwnChannel(Player p, ChatChannelType type)
		{
			switch (type)
			{
				case ChatChannelType.CH_REALM: return p.RealmId.ToString();
				case ChatChannelType.CH_CAMP: return p.Camp.ToString();
				case ChatChannelType.CH_ALLIANCE:
					AllianceCard alliance = Alliance(p);
					if (alliance == null) throw new RuleException("You are not in any alliance.");
					return alliance.Id;
				default:
					throw new RuleException("You cannot speak here.");
			}
		}

		static string ChannelKey(uint realmId, ChatChannelType type, string channel)
		{
			return (int)type + ":" + (type == ChatChannelType.CH_ALLIANCE ? "" : realmId.ToString()) + ":" + channel;
		}

		// Who hears a channel: the lords of the realm, of the realm's camp, or of the alliance.
		public List<Player> Audience(uint realmId, ChatChannelType type, string channel)
		{
			var list = new List<Player>();
			foreach (Player p in AllPlayers())
			{
				if (type != ChatChannelType.CH_ALLIANCE && p.RealmId != realmId) continue;
				string own;
				try { own = OwnChannel(p, type); }
				catch (RuleException) { continue; }
				if (own == channel) list.Add(p);
			}
			return list;
		}

		// A message said by a lord on his channel: kept, and to be sent to everyone on it (the speaker too).
		public RpChatMessage Say(Player from, ChatChannelType type, string channel, string text)
		{
			if (string.IsNullOrEmpty(text) || text.Trim().Length == 0) throw new RuleException("The message is empty.");
			if (OwnChannel(from, type) != (channel ?? "")) throw new RuleException("That is not your channel.");
			ulong now = (ulong)Now;
			ulong last;
			if (m_LastChatAt.TryGetValue(from.Id, out last) && now - last < ChatCooldown)
				throw new RuleException("Wait a few seconds before speaking again.");
			m_LastChatAt[from.Id] = now;
			var msg = new RpChatMessage
			{
				chatChannelType = type, chatChannel = channel, chatMessage = text, msgType = ChatMsgType.TEXT,
				system = false, sendAt = now, playerId = from.Id, playerInfo = PlayerInfo(from),
			};
			string key = ChannelKey(from.RealmId, type, channel);
			List<RpChatMessage> kept;
			if (!m_Chat.TryGetValue(key, out kept)) m_Chat[key] = kept = new List<RpChatMessage>();
			kept.Add(msg);
			if (kept.Count > ChatKept) kept.RemoveAt(0);
			return msg;
		}

		// What the lord's channels have kept, oldest first (sent again at each login, as the client clears its chat then).
		public List<RpChatMessage> ChatHistory(Player p)
		{
			var list = new List<RpChatMessage>();
			foreach (ChatChannelType t in new[] { ChatChannelType.CH_REALM, ChatChannelType.CH_CAMP, ChatChannelType.CH_ALLIANCE })
			{
				string channel;
				try { channel = OwnChannel(p, t); }
				catch (RuleException) { continue; }
				List<RpChatMessage> kept;
				if (m_Chat.TryGetValue(ChannelKey(p.RealmId, t, channel), out kept)) list.AddRange(kept);
			}
			return list.OrderBy(m => m.sendAt).ToList();
		}

		#endregion
	}
}
