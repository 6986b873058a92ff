// Game server stand-in: mails, reports and chat. The mail list since the client's last fetch, a mail's or report's
// content, the bulk operations (read, favour, claim attachments, delete), sending a mail to a lord (pushed to him at
// once when he is online), and chat: a message said on the realm, camp or alliance channel is pushed to everyone on
// it, the speaker too. The connections that asked for their mails are the ones pushed to; at that first request
// each is sent what its channels have kept.
namespace GameServerStandIn
{
	using System.Collections.Generic;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		// Logged-in connections that can be pushed to (each asks for its mail list at login).
		readonly List<Session> m_Online = new List<Session>();

		void RegisterMail()
		{
			On(RequestId.H_GET_MAIL_LIST, GetMailList);
			On(RequestId.H_GET_MAIL_CONTENT, GetMailContent);
			On(RequestId.H_GET_REPORT_CONTENT, GetReportContent);
			On(RequestId.H_BULK_UPDATE_MAILS, BulkUpdateMails);
			On(RequestId.H_SEND_PLAYER_MESSAGE, SendPlayerMail);
			On(RequestId.H_PUT_CHAT_MSG, PutChatMsg);
		}

		// True when the connection was not known yet.
		bool Online(Session s)
		{
			m_Online.RemoveAll(o => !o.Stream.Socket.Connected);
			if (m_Online.Contains(s)) return false;
			m_Online.Add(s);
			return true;
		}

		// Pushes a message to every connection of a lord (but the one given, which answers by itself).
		void PushTo(Player p, Session except, ResponseId id, object msg)
		{
			m_Online.RemoveAll(o => !o.Stream.Socket.Connected);
			foreach (Session s in m_Online)
				if (s.Player == p && s != except) new Reply(s, null).Push(id, msg);
		}

		string GetMailList(Reply r, object o)
		{
			var rq = (RqGetMailList)o;
			Player p = r.Player;
			if (Online(r.Session))
				foreach (RpChatMessage m in m_St.ChatHistory(p)) r.Push(ResponseId.CHAT_MSG, m);
			var rp = new RpMailList { category = rq.category };
			rp.mailList.AddRange(m_St.MailsSince(p, rq.category, rq.lastFetchTime));
			r.Push(ResponseId.MAIL_LIST, rp);
			r.Done();
			return rq.category + " since " + rq.lastFetchTime + ": " + rp.mailList.Count;
		}

		Mail OwnMail(Player p, string id)
		{
			Mail m = m_St.FindMail(p, id ?? "");
			if (m == null) throw new RuleException("No such mail.");
			return m;
		}

		string GetMailContent(Reply r, object o)
		{
			var rq = (RqGetMailContent)o;
			Mail m = OwnMail(r.Player, rq.reportNotificationId);
			if (m.IsReport) throw new RuleException("That is a report.");
			r.Push(ResponseId.MAIL_CONTENT, new RpMailContent { reportNotificationId = m.Summary.id, mailContent = m.Content });
			r.Done();
			return m.Summary.id;
		}

		string GetReportContent(Reply r, object o)
		{
			var rq = (RqGetReportContent)o;
			Mail m = OwnMail(r.Player, rq.reportNotificationId);
			if (!m.IsReport) throw new RuleException("That is not a report.");
			r.Push(ResponseId.REPORT_CONTENT, new RpReportContent { reportNotificationId = m.Summary.id, reportContent = m.Report });
			r.Done();
			return m.Summary.id;
		}

		string BulkUpdateMails(Reply r, object o)
		{
			var rq = (RqBulkUpdateMails)o;
			Player p = r.Player;
			int generals = p.Generals.Count;
			int n = m_St.UpdateMails(p, rq.operation, rq.category, rq.mailIds);
			if (rq.operation == MailOperation.CLAIM_ATTACHMENT)
			{
				if (p.Generals.Count != generals) r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
				PushAfter(r, p, false, false, false);
			}
			r.Done();
			return rq.operation + ": " + n + " of " + rq.mailIds.Count;
		}

		string SendPlayerMail(Reply r, object o)
		{
			var rq = (RqSendPlayerMail)o;
			Mail m = m_St.SendPlayerMail(r.Player, rq.recipientId, rq.recipientName, rq.subject, rq.content);
			Player to = m_St.FindPlayer(m.Summary.recipientId);
			var rp = new RpMailList { category = MailCategory.MAIL_CATEGORY_MAILS };
			rp.mailList.Add(m.Summary);
			// The sender's own connection gets it in this answer when he wrote to himself.
			if (to == r.Player) r.Push(ResponseId.MAIL_LIST, rp);
			PushTo(to, r.Session, ResponseId.MAIL_LIST, rp);
			r.Done();
			return m.Summary.id + " to " + to.Name;
		}

		string PutChatMsg(Reply r, object o)
		{
			var rq = (RqChat)o;
			Player p = r.Player;
			RpChatMessage msg = m_St.Say(p, rq.channelType, rq.channel, rq.msg);
			List<Player> audience = m_St.Audience(p.RealmId, rq.channelType, rq.channel);
			r.Push(ResponseId.CHAT_MSG, msg);
			foreach (Player to in audience) PushTo(to, r.Session, ResponseId.CHAT_MSG, msg);
			r.Done();
			return rq.channelType + " " + rq.channel + " to " + audience.Count;
		}
	}
}
