/*
 * Drives the game client's mail, report and chat code end to end against an in-process game server
 * made of GameState and Handlers. MailWorld owns that server state and registers lords. It either
 * links the game's own App.SocketMgr to the server (ConnectClient) or opens bare MailPeer
 * connections, whose requests the test encodes and whose replies it decodes from the socket. Tests
 * then drive dialogs and mediators through the GUI manager and wait a bounded number of frames for
 * each effect. They check both the client's proxies and the server's mailboxes. Disposing a
 * MailWorld closes every connection it opened, in the order they were opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
/// The game server stand-in's state and handlers, with lords connected to it: the client (App.SocketMgr, so the
/// game's proxies talk to the stand-in over the socket) or other lords, whose requests the test sends itself.
/// </summary>
sealed class MailWorld : IDisposable
{
	/// <summary>
	/// Read and changed directly by the tests; changes made while a socket is linked take
	/// State.Lock, as Handle does.
	/// </summary>
	public readonly GameState State;
	public readonly Handlers Handlers;
	/// <summary>
	/// Every peer and client link opened through this world, closed by Dispose in the order added.
	/// </summary>
	readonly List<IDisposable> m_Open = new List<IDisposable>();
	/// <summary>
	/// Counts registrations across all names so each lord gets his own device string:
	/// NewLord("Aldo") then NewLord("Berta") register "test:Aldo:1" and "test:Berta:2".
	/// </summary>
	int m_Devices;

	public MailWorld()
	{
		// A fresh state per world, so no lord, mail or alliance carries over from one test to the
		// next; GDS data is read from the data folder under TestEnv.BaseDir.
		State = new GameState(new Gds(Path.Combine(TestEnv.BaseDir, "data")));
		Handlers = new Handlers(State);
	}

	/// <summary>
	/// Returns the account's lord under the given name; a realmId other than the registered lord's
	/// makes a new lord in that realm, keeping his camp.
	/// </summary>
	public Player NewLord(string name, uint realmId = 1)
	{
		bool created;
		Account a = State.Register("test:" + name + ":" + (++m_Devices), out created);
		// Registering makes the device a lord in the first realm; one in another realm replaces him.
		Player p = new List<Player>(a.Players.Values)[0];
		if (realmId != p.RealmId)
		{
			// Cleared before CreatePlayer, so the lord registration made in the first realm is no
			// longer among the account's players.
			a.Players.Clear();
			p = State.CreatePlayer(a, realmId, p.Camp, name, null, "");
		}
		// Set in both branches, so the name holds even when registration chose one of its own.
		p.Name = name;
		return p;
	}

	// A request as GameSocketServer answers it: refusals become an ERROR.
	public void Handle(Session s, RequestId id, byte[] body)
	{
		// The reply carries the sequence number read from the encoded body, so the answers it
		// sends can be matched to this request.
		var reply = new Reply(s, Protocol.SeqNum(body));
		lock (State.Lock)
		{
			// A rule broken inside a handler becomes a failed reply carrying the exception's
			// message and error id, rather than an exception in the test.
			try { Handlers.Handle(reply, id, body); }
			catch (RuleException e) { reply.Fail(e.Message, e.ErrorId); }
			// Every request leaves here with a finished reply, whether the handler finished it,
			// failed it, or did neither.
			if (!reply.Finished) reply.Done();
		}
	}

	// Another lord online: his connection, which asks for its mails as the login does.
	public MailPeer Connect(Player p)
	{
		var peer = new MailPeer(this, p);
		// Added before the mail-list ask, so Dispose still closes the connection if that ask
		// throws.
		m_Open.Add(peer);
		// The frames of this ask are consumed by Ask, so a later Pushed returns only what arrived
		// after the connection was set up.
		peer.Ask(RequestId.H_GET_MAIL_LIST, new RqGetMailList { category = MailCategory.MAIL_CATEGORY_MAILS });
		return peer;
	}

	/// <summary>
	/// Static, so the GDS tables and the general proxy are loaded once per process and shared by
	/// every test.
	/// </summary>
	static bool s_Gds;

	// The GDS tables read as GStatusLoad reads them, and the proxies the lord's data goes through (PlayerProxy.Seed
	// asks the general proxy, which reads function_unlock). Once a test run.
	static void EnsureGds()
	{
		// Runs on every call, ahead of the one-time guard.
		TestEnv.EnsureGui();
		if (s_Gds)
			return;
		TestEnv.LoadGdsTables();
		App.ProxyMgr.GeneralProxy.Init();
		// Set only after both loads succeed, so a load that throws is tried again by the next
		// test.
		s_Gds = true;
	}

	/// <summary>
	/// Connects the game's App.SocketMgr to the stand-in, logged in as the lord (his user and player pushed as the
	/// login pushes them), and starts the mail proxy on a fresh mailbox database: the game's own requests are then
	/// answered by the handlers and their answers reach the game's listeners.
	/// </summary>
	public void ConnectClient(Player p)
	{
		EnsureGds();
		TcpListener listener;
		// Link returns the server-side session for the lord and the listener it accepted on; that
		// listener is stopped only when the world is disposed.
		Session session = TestEnv.Link(p, State, Handlers, null, out listener);
		// Registered at once, so a failing assertion further down still closes the socket and the
		// listener.
		m_Open.Add(new Closer(() =>
		{
			// Every request of the game answered before its socket closes: one left waiting would time out in a
			// later test, and the game then asks to restart.
			var waiting = (System.Collections.ICollection)typeof(SocketMgr).GetField("timeoutCounters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.SocketMgr);
			// The wait is not asserted: the socket is closed even if requests are still pending
			// after the frame bound.
			TestEnv.FramesUntil(() => waiting.Count == 0, 500, 5);
			TestEnv.CloseSocket();
			listener.Stop();
		}));
		// Listening starts before the pushes, so a PlayerUpdate that arrives quickly is not
		// missed.
		var seeded = new EventLog(App.EventMgr, EventId.PlayerUpdate);
		lock (State.Lock)
		{
			// No sequence number: USER and PLAYER are pushes, not answers to a request.
			var r = new Reply(session, null);
			r.Push(ResponseId.USER, new RpUser { user = Messages.User(p.Account) });
			r.Push(ResponseId.PLAYER, Messages.Player(State, p));
		}
		Assert.True(TestEnv.FramesUntil(() => seeded.Has(EventId.PlayerUpdate), 500, 5), "the lord did not reach the game");
		seeded.Stop();

		// What LoginProxy does around a login: the chat cleared, the mail proxy started (on a fresh mailbox
		// database), the mails and reports asked for.
		App.ProxyMgr.ChatProxy.ClearAllMsgs();
		// Destroy, then delete the mailbox files found anywhere under persistentDataPath, then
		// init: the mail proxy reopens on an empty database, with no mails left from an earlier
		// test.
		App.ProxyMgr.MailProxy.Destroy();
		foreach (string f in Directory.GetFiles(Application.persistentDataPath, "*.sqdb", SearchOption.AllDirectories))
			File.Delete(f);
		App.ProxyMgr.InitLoginDependentProxys();
		FetchMails();
	}

	// MailProxy.GetMailList of both categories, as after a login, until both lists are in.
	public void FetchMails()
	{
		// Listening begins before both requests go out, so a fast answer still counts.
		var got = new EventLog(App.EventMgr, EventId.MailsReceived);
		App.ProxyMgr.MailProxy.GetMailList(MailCategory.MAIL_CATEGORY_MAILS);
		App.ProxyMgr.MailProxy.GetMailList(MailCategory.MAIL_CATEGORY_REPORTS);
		// One MailsReceived per category is expected; more than two events are tolerated.
		Assert.True(TestEnv.FramesUntil(() => got.Got.Count >= 2, 500, 5), "the mail lists did not come");
		got.Stop();
	}

	public void Dispose()
	{
		foreach (IDisposable d in m_Open) d.Dispose();
	}

	/// <summary>
	/// Turns a closing action into an IDisposable, so m_Open can hold the client link beside the
	/// peers.
	/// </summary>
	sealed class Closer : IDisposable
	{
		readonly Action m_Do;
		public Closer(Action a) { m_Do = a; }
		public void Dispose() { m_Do(); }
	}
}

/// <summary>
/// A lord connected to the stand-in without the game: the test sends his requests and reads what reaches him.
/// </summary>
sealed class MailPeer : IDisposable
{
	readonly MailWorld m_World;
	readonly Session m_Session;
	readonly TcpClient m_Near;
	/// <summary>
	/// The receive buffer starts at 65536 bytes and doubles when a frame does not fit; m_Len counts
	/// the bytes read but not yet decoded.
	/// </summary>
	byte[] m_Buf = new byte[1 << 16];
	int m_Len;
	/// <summary>
	/// Static, so peer sequence numbers count up from 900000 across every peer and test; each Ask
	/// takes the next one.
	/// </summary>
	static uint s_Seq = 900000;

	/// <summary>
	/// Pairs two loopback sockets: a listener on a free port (port 0) accepts the near client's
	/// single connection. Its server end becomes the lord's Session, and the listener is stopped
	/// once it has accepted.
	/// </summary>
	public MailPeer(MailWorld world, Player p)
	{
		m_World = world;
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		m_Near = new TcpClient();
		m_Near.Connect((IPEndPoint)listener.LocalEndpoint);
		m_Session = new Session(listener.AcceptTcpClient()) { Account = p.Account, Player = p };
		listener.Stop();
	}

	// Sends a request (its rqData is set here) and returns everything answered up to its RC or ERROR.
	public List<KeyValuePair<ResponseId, object>> Ask(RequestId id, object rq)
	{
		uint seq = ++s_Seq;
		// rqData is set by reflection, so rq must have a public settable rqData property;
		// otherwise GetProperty returns null and the call throws.
		rq.GetType().GetProperty("rqData").SetValue(rq, new RqData { seqNum = seq });
		// Handled on this thread through the world; the replies are then read back from the near
		// socket.
		m_World.Handle(m_Session, id, Protocol.Encode(rq));
		var got = new List<KeyValuePair<ResponseId, object>>();
		while (true)
		{
			// Each frame may take up to 5 s to arrive; a stream read that times out throws an
			// IOException instead of blocking for ever.
			KeyValuePair<ResponseId, object> f = Next(5000);
			got.Add(f);
			// Pushes that arrive ahead of the closing frame are kept in the returned list, in
			// arrival order.
			if (f.Key == ResponseId.ERROR || f.Key == ResponseId.RC) return got;
		}
	}

	// What was pushed to him so far.
	public List<KeyValuePair<ResponseId, object>> Pushed()
	{
		var got = new List<KeyValuePair<ResponseId, object>>();
		// Bytes already buffered are decoded without waiting; otherwise Poll waits up to 200000 µs
		// (0.2 s) for the socket to become readable.
		while (m_Len > 0 || m_Near.Client.Poll(200000, SelectMode.SelectRead))
		{
			// Readable with nothing available means the connection was closed, so the loop stops
			// rather than blocking in Next.
			if (m_Len == 0 && m_Near.Available == 0) break;
			got.Add(Next(5000));
		}
		return got;
	}

	KeyValuePair<ResponseId, object> Next(int timeoutMs)
	{
		m_Near.ReceiveTimeout = timeoutMs;
		while (true)
		{
			int used = 0;
			// Unwrap reports in used how many bytes one whole frame took; zero means the buffer
			// does not yet hold a complete frame.
			SocketData sd = BytesWrapper.Unwrap(m_Buf, ref used, m_Len);
			if (used > 0)
			{
				m_Len -= used;
				// The rest moves to the front, so the buffer always starts at a frame boundary:
				// 100 bytes held with a 40-byte frame leave 60 bytes at index 0.
				Array.Copy(m_Buf, used, m_Buf, 0, m_Len);
				var id = (ResponseId)sd.handleId;
				// handleId is the response id, and that id chooses the message type the body is
				// decoded into.
				return new KeyValuePair<ResponseId, object>(id, Protocol.Decode(Protocol.ResponseType(id), sd.data));
			}
			// Grows only when full: a frame longer than 65536 bytes doubles the buffer to 131072
			// and the loop reads on.
			if (m_Len == m_Buf.Length) Array.Resize(ref m_Buf, m_Buf.Length * 2);
			int n = m_Near.GetStream().Read(m_Buf, m_Len, m_Buf.Length - m_Len);
			// A read of zero bytes means the server end closed the connection.
			if (n <= 0) throw new IOException("closed");
			m_Len += n;
		}
	}

	public void Dispose()
	{
		// The near end is closed first, then the server-side session.
		m_Near.Close();
		m_Session.Close();
	}
}


public class MailTests
{
	/// <summary>
	/// Reads the client's local mailbox for one category and page, not the server's.
	/// </summary>
	static List<MailVo> Box(MailCategory c, int page = 1)
	{
		return App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(c, page).GetMailList();
	}

	/// <summary>
	/// Returns false when the frame bound runs out instead of failing, so every caller asserts on
	/// the result.
	/// </summary>
	static bool Until(Func<bool> cond) { return TestEnv.FramesUntil(cond, 500, 5); }

	static T Dialog<T>() where T : Component
	{
		T found = null;
		// The object must also be active in the hierarchy, since a dialog can exist before it is
		// shown.
		Until(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && found.gameObject.activeInHierarchy);
		Assert.True(found != null, typeof(T).Name + " did not open");
		// Past its opening animation: the GUI manager ignores a close while a dialog is still opening.
		TestEnv.Frames(30);
		return found;
	}

	// Closed through the GUI manager (CloseSelf goes by the dialog component's id, which a dialog without its
	// prefab file does not get).
	static void Close(GUIDialogId id)
	{
		App.GUIMgr.CloseDialog(id);
		Assert.True(Until(() => App.GUIMgr.GetDialog(id) == null), id + " did not close");
	}

	/// <summary>
	/// Invokes the listener's onClick handler directly, with no input event or button state
	/// involved.
	/// </summary>
	static void Click(Component c) { UIEventListener.Get(c.gameObject).onClick(c.gameObject); }

	// The text toaster the GUI manager is showing or has queued (its TextToaster prefab is a placeholder here, so
	// the text is read from the toaster's info).
	static bool Toasted(string text)
	{
		const BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
		// Both the queued toasters and the one now showing come from GUIMgr's private fields, read
		// by reflection.
		var infos = new List<object>((IEnumerable<Toaster.ToasterInfo>)typeof(GUIMgr).GetField("_noneBlockedInfos", f).GetValue(App.GUIMgr));
		infos.Add(typeof(GUIMgr).GetField("_curInfo", f).GetValue(App.GUIMgr));
		// _curInfo may be null, which the is-check skips; the text must match exactly.
		return infos.Exists(i => i is TextToaster.TextToasterInfo && ((TextToaster.TextToasterInfo)i).desc == text);
	}

	static List<T> Of<T>(List<KeyValuePair<ResponseId, object>> got, ResponseId id)
	{
		// Every matching value is cast to T, so a wrong T throws InvalidCastException.
		return got.FindAll(kv => kv.Key == id).ConvertAll(kv => (T)kv.Value);
	}

	static MailSummary Summary(string id, MailType type, ulong createdAt, bool attachment = false)
	{
		// Addressed to the client's lord, with the id doubling as subject and empty sender fields;
		// summary holds the Scout summary type as a number string, and createdAt sets the order.
		return new MailSummary
		{
			id = id, recipientId = App.ProxyMgr.PlayerProxy.playerId, senderId = "", senderIcon = "", senderName = "",
			mailType = type, subject = id, summary = ((int)MailVo.SummaryType.Scout).ToString(), createdAt = createdAt,
			hasAttachment = attachment, senderInfo = new RpPlayerInfo { playerId = "", playerName = "", playerIcon = "",
				allianceId = "", allianceName = "", allianceFlag = "", allianceTag = "" },
		};
	}

	/// <summary>
	/// Berta, the game's client, writes to Aldo by a lowercase name. Aldo's peer must get exactly
	/// one mail-list push, and the server keeps the content with its trailing space trimmed and its
	/// inner line break intact.
	/// </summary>
	[Fact]
	public void MailWrittenInTheNewMailDialogReachesTheLordItNames()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			MailPeer atAldo = w.Connect(aldo);
			// Aldo's peer is connected before the client, so it is ready when the push comes.
			w.ConnectClient(berta);

			App.GUIMgr.OpenDialog(GUIDialogId.NewMail, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			NewMailDialog dlg = Dialog<NewMailDialog>();
			dlg.inputRecipient.value = "aldo";
			dlg.inputSubject.value = "Grain";
			dlg.inputContent.value = "Send grain\nto the north. ";
			Click(dlg.btnSend);

			Assert.True(Until(() => Toasted(DI18n.T("toaster.mail.sent"))), "the game was not told it was sent");
			Close(GUIDialogId.NewMail);
			// Assert.Single also proves that no second mail-list push reached Aldo.
			MailSummary got = Assert.Single(Of<RpMailList>(atAldo.Pushed(), ResponseId.MAIL_LIST)).mailList[0];
			Assert.Equal(MailType.PLAYER_MAIL, got.mailType);
			Assert.Equal("Berta", got.senderInfo.playerName);
			Assert.Equal("Grain", got.subject);
			Assert.Equal("Send grain\nto the north.", w.State.FindMail(aldo, got.id).Content.text);
		}
	}

	/// <summary>
	/// Whitespace-only content: a toaster says why, nothing reaches Aldo's peer or his server
	/// mailbox, and the dialog stays open.
	/// </summary>
	[Fact]
	public void MailWithNoContentIsRefusedInTheDialogAndNeverSent()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			MailPeer atAldo = w.Connect(aldo);
			w.ConnectClient(berta);

			App.GUIMgr.OpenDialog(GUIDialogId.NewMail, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
			NewMailDialog dlg = Dialog<NewMailDialog>();
			dlg.inputRecipient.value = "Aldo";
			dlg.inputContent.value = "  \n ";
			Click(dlg.btnSend);

			Assert.True(Until(() => Toasted(DI18n.T("toaster.mail.no_content"))), "no toaster said why");
			Assert.Empty(atAldo.Pushed());
			Assert.Empty(w.State.Mailbox(aldo));
			Assert.NotNull(App.GUIMgr.GetDialog(GUIDialogId.NewMail));
			Close(GUIDialogId.NewMail);
		}
	}

	/// <summary>
	/// Aldo sends through his peer. The client's box then holds the mail unread, opening it tells
	/// the server it was read, and deleting it empties the local box at once and the server's soon
	/// after.
	/// </summary>
	[Fact]
	public void MailIsReadInTheMailDialogThenDeleted()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			MailPeer atAldo = w.Connect(aldo);
			w.ConnectClient(berta);
			var rq = new RqSendPlayerMail { recipientId = berta.Id, subject = "Truce", content = "Let us talk." };
			// FindLast(kv => true) takes the final frame, which must be RC for the send to have
			// succeeded.
			Assert.Equal(ResponseId.RC, atAldo.Ask(RequestId.H_SEND_PLAYER_MESSAGE, rq).FindLast(kv => true).Key);
			Assert.True(Until(() => Box(MailCategory.MAIL_CATEGORY_MAILS).Count == 1), "the mail was not pushed to Berta");

			MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_MAILS, 1);
			MailVo mail = list.GetMailList()[0];
			Assert.False(mail.HasRead());
			// The dialog gets the whole list and the id to show, so it can move within that list.
			App.GUIMgr.OpenDialog(GUIDialogId.Mail, new Tupple<MailList, string> { Item1 = list, Item2 = mail.id });
			MailDialog dlg = Dialog<MailDialog>();
			Assert.True(Until(() => dlg.lblMailContent.text == "Let us talk."), "the content did not show");
			Assert.Equal("Aldo", dlg.lblPlayerName.text);
			Assert.True(Until(() => w.State.FindMail(berta, mail.id).Summary.readAt != 0), "the server was not told it was read");
			Assert.True(Box(MailCategory.MAIL_CATEGORY_MAILS)[0].HasRead());

			Click(dlg.btnDelete);
			// No wait: the local box is emptied by the click itself, while the server is checked
			// with a wait.
			Assert.Empty(Box(MailCategory.MAIL_CATEGORY_MAILS));
			Assert.True(Until(() => w.State.Mailbox(berta).Count == 0), "the server kept it");
			Close(GUIDialogId.Mail);
		}
	}

	/// <summary>
	/// Contents fetched by id land in separate fields of their MailVo: a report's in ReportContent
	/// and a mail's in MailContent, with the other field null in each.
	/// </summary>
	[Fact]
	public void ReportBodyIsDecodedAsAReportAndMailBodyAsAMail()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			var spied = new SpyedReportContent { target_name = berta.Name, spy_player_info = w.State.PlayerInfo(aldo), X = 7, Y = 9 };
			Mail report = w.State.AddReport(berta, aldo, MailType.SPYED_MAIL, "Aldo spied on you", MailVo.SummaryType.Scout,
				new ReportContent { spyedContent = spied });
			Mail mail = w.State.SendPlayerMail(aldo, berta.Id, "", "Sorry", "It was not me.");
			// Both were made before connecting, so the login's mail fetch lists them.
			w.ConnectClient(berta);

			// One log for both events: a count of 2 means both contents came, in either order.
			var received = new EventLog(App.EventMgr, EventId.ReportContentReceived, EventId.MailContentReceived);
			App.ProxyMgr.MailProxy.GetReportContent(report.Summary.id);
			App.ProxyMgr.MailProxy.GetMailContent(mail.Summary.id);
			Assert.True(Until(() => received.Got.Count == 2));
			received.Stop();

			MailVo r = Assert.Single(Box(MailCategory.MAIL_CATEGORY_REPORTS));
			Assert.Null(r.MailContent);
			Assert.Equal("Aldo", r.ReportContent.spyedContent.spy_player_info.playerName);
			Assert.Equal(7u, r.ReportContent.spyedContent.X);
			Assert.Equal(MailVo.SummaryType.Scout, r.GetSummaryType());
			MailVo m = Assert.Single(Box(MailCategory.MAIL_CATEGORY_MAILS));
			Assert.Null(m.ReportContent);
			Assert.Equal("It was not me.", m.MailContent.text);
		}
	}

	// The report box (its prefab file) with its mediator, as the console's report tab opens it.
	static ReportboxMediator Reportbox()
	{
		// The box is built from its prefab, registered, then opened, and returned once at least
		// one ReportItem row exists; the caller must remove and destroy it.
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ReportboxView"));
		var med = go.AddComponent<ReportboxMediator>();
		med.OnRegister();
		med.OnOpen(null);
		Assert.True(Until(() => go.GetComponentsInChildren<ReportItem>().Length > 0), "no report row");
		return med;
	}

	/// <summary>
	/// Aldo's own spy report shows in the box row and opens as a SpyReportView that names Berta;
	/// opening it marks it read on the server.
	/// </summary>
	[Fact]
	public void SpyReportOpensFromTheReportboxAndShowsWhatTheSpiesSaw()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			Spy(w, aldo, berta);
			w.ConnectClient(aldo);
			ReportboxMediator box = Reportbox();
			try
			{
				ReportItem row = box.GetComponentInChildren<ReportItem>();
				Assert.Equal("Spy report on Berta", row.lblTitle.text);
				// Opened as the box opens it (its chrome hiding left out: there is no chrome here).
				MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
				App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = row.VO.id });

				SpyReportView view = Dialog<SpyReportView>();
				Assert.True(Until(() => view.lblHeaderSubject.text == "Spy report on Berta"), "the report did not show");
				Assert.EndsWith("Berta", view.lblHeaderSpyAt.text);
				Assert.True(Until(() => w.State.Mailbox(aldo)[0].Summary.readAt != 0), "the server was not told it was read");
				Close(GUIDialogId.Report);
			}
			finally { box.OnRemove(); UnityEngine.Object.Destroy(box.gameObject); }
		}
	}

	// The stand-in's own jobs file the reports: the first lord's spies look at the second's city (a sentry of the first
	// lord's, the second out of protection).
	static void Spy(MailWorld w, Player spy, Player target)
	{
		spy.City.Slots[7].Level = 1;
		target.City.DefenseUntil = 0;
		// Taken under State.Lock, like every change the handlers make.
		lock (w.State.Lock) w.State.Spy(spy, target.City.X, target.City.Y, GameState.Now);
	}

	// A squad of the lord's first (or second) general with 50 infantry, made as the squad center makes it.
	static MarchTeam Squad(MailWorld w, Player p, uint position)
	{
		p.City.Slots[4].Level = 2;
		// A second general is added only when position is past the list, copying the first one's
		// name; his id is "g", the lord's id and the position, e.g. "g" + Id + "1".
		if (p.Generals.Count <= position) p.Generals.Add(new General { id = "g" + p.Id + position, cityId = p.City.Id, name = p.Generals[0].name, level = 1, unitType = "", teamPosition = -1 });
		// 100 level-1 infantry are held, so a squad of 50 takes half and two squads take all of
		// them.
		p.Units["infantry|1"] = 100;
		lock (w.State.Lock)
			return w.State.CreateTeam(p, position, new List<GeneralInMarchTeam>
			{
				new GeneralInMarchTeam { generalId = p.Generals[(int)position].id, unitType = "infantry", unitLevel = 1, unitQty = 50, teamPosition = 2 },
			});
	}

	// A monster point of level 1 swept (a point won before, a sweep ticket).
	static void Sweep(MailWorld w, Player p, uint x, uint y)
	{
		MarchTeam team = Squad(w, p, 0);
		// The raid record under the point's map key marks it as already won, which the sweep
		// requires.
		p.Raids[GameState.MapKey(x, y)] = new RaidRecord { x = x, y = y, level = 1 };
		p.Items["sweep_ticket"] = 1;
		lock (w.State.Lock) w.State.Sweep(p, team.marchTeamId, x, y, GameState.Now);
	}

	/// <summary>
	/// Unlike Dialog, this neither checks that the view is active nor waits out an animation; it
	/// suits views inside an open dialog.
	/// </summary>
	static T Shown<T>() where T : Component
	{
		T v = null;
		Assert.True(Until(() => (v = UnityEngine.Object.FindObjectOfType<T>()) != null), typeof(T).Name + " is not shown");
		return v;
	}

	/// <summary>
	/// The sweep's battle report is newer than the spy report. The dialog opens on the newest, and
	/// btnNext steps to the older one, swapping one view for the other.
	/// </summary>
	[Fact]
	public void EachReportShowsInItsOwnViewAndTheDialogStepsToTheOlderOne()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			Spy(w, aldo, berta);
			// Moving the spy report 60 seconds back makes the sweep at the same GameState.Now
			// strictly newer, so it sorts first.
			w.State.Mailbox(aldo)[0].Summary.createdAt -= 60;
			Sweep(w, aldo, 42, 6);
			w.ConnectClient(aldo);
			App.ProxyMgr.MapProxy.Init();
			MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
			Assert.Equal(new[] { MailType.PVE_BATTLE_REPORT, MailType.SPY_MAIL }, list.GetMailList().ConvertAll(m => m.mailType));

			App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = list.GetMailVoByIndex(0).id });
			ReportDialog dlg = Dialog<ReportDialog>();
			BattleReportView battle = Shown<BattleReportView>();
			Assert.True(Until(() => battle.lblHeaderSubject.text.EndsWith("at (42, 6)")), "the battle did not show");
			Assert.Null(UnityEngine.Object.FindObjectOfType<SpyReportView>());
			// btnLast is hidden on the list's first row, and btnNext on its last.
			Assert.False(dlg.btnLast.gameObject.activeSelf);

			Click(dlg.btnNext);
			Assert.Equal("Spy report on Berta", Shown<SpyReportView>().lblHeaderSubject.text);
			Assert.Null(UnityEngine.Object.FindObjectOfType<BattleReportView>());
			Assert.False(dlg.btnNext.gameObject.activeSelf);
			Close(GUIDialogId.Report);
		}
	}

	/// <summary>
	/// A gather report (gatherers recalled from a field) and a reinforce report (helpers sent to
	/// Berta's city) each open in their own view.
	/// </summary>
	[Fact]
	public void GatherAndReinforceReportsShowInTheirOwnViews()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			long now = GameState.Now;
			lock (w.State.Lock)
			{
				// Berta founds an open alliance and Aldo joins through Apply, so his name shows
				// with the tag, as "[WLF]Aldo".
				AllianceData a = w.State.CreateAlliance(berta, "Wolves", "WLF", "1-1-1-1-1-1", now, new List<AllianceValidateField>());
				a.OpenEnrollment = true;
				w.State.Apply(aldo, a.Id, now);
			}
			MarchTeam gatherers = Squad(w, aldo, 0), helpers = Squad(w, aldo, 1);
			lock (w.State.Lock)
			{
				// fx starts at the next multiple of 12 east of the city's block and fy at the
				// block's start: a city at (30, 30) gives (36, 24). The loop then moves east 12 at
				// a time until FieldAt finds a field.
				uint fx = (aldo.City.X / 12 + 1) * 12, fy = aldo.City.Y / 12 * 12;
				while (w.State.FieldAt(fx, fy, now) == null) fx += 12;
				March gather = w.State.StartMarch(aldo, gatherers, MarchType.MINING_MARCH, MarchSubType.RES_GATHER_MARCH, fx, fy, null, now);
				w.State.StartMarch(aldo, helpers, MarchType.REINFORCE_MARCH, MarchSubType.PVP_MARCH, berta.City.X, berta.City.Y, berta, now);
				// Both marches are moved an hour ahead, and the gatherers are recalled a minute
				// after that; the test then looks for a gather report.
				w.State.AdvanceMarches(now + 3600);
				w.State.Recall(aldo, gatherers.marchTeamId, now + 3600 + 60);
			}
			w.ConnectClient(aldo);
			App.ProxyMgr.MapProxy.Init();
			MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
			MailVo gathered = list.GetMailList().Find(m => m.mailType == MailType.GATHER_REPORT);
			MailVo reinforced = list.GetMailList().Find(m => m.mailType == MailType.REINFORCE);

			App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = gathered.id });
			Dialog<ReportDialog>();
			ResourceReportView res = Shown<ResourceReportView>();
			Assert.True(Until(() => res.lblPlayerName.text == "[WLF]Aldo"), "the gathering did not show");
			Close(GUIDialogId.Report);

			App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = reinforced.id });
			Dialog<ReportDialog>();
			ReinforceReportView rein = Shown<ReinforceReportView>();
			Assert.True(Until(() => rein.lblAt.text.StartsWith("Berta")), "the reinforcement did not show");
			Assert.Equal(helpers.power.ToString(), rein.lblTeamPower.text);
			Close(GUIDialogId.Report);
		}
	}

	/// <summary>
	/// With 11 reports, page 1 of the box holds 10. Stepping past the last row loads page 2 into
	/// the same list and marks the new row read on the server.
	/// </summary>
	[Fact]
	public void ReportDialogStepsFromTheLastRowOfThePageOntoTheNextPage()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			for (int i = 0; i < 11; i++) Spy(w, aldo, berta);
			w.ConnectClient(berta);
			ReportboxMediator box = Reportbox();
			try
			{
				// The box's own list is read by reflection, so the dialog pages the very MailList
				// the box shows.
				var list = (MailList)typeof(ReportboxMediator).GetField("_mailList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
				Assert.Equal(10, list.GetCount());
				Assert.Equal(2, list.totalPage);
				App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = list.GetMailVoByIndex(9).id });
				ReportDialog dlg = Dialog<ReportDialog>();
				Shown<SpiedReportView>();
				Assert.True(dlg.btnNext.gameObject.activeSelf);

				Click(dlg.btnNext);
				// Page 2 is appended to the same list: 10 rows plus 1 makes 11, and currentPage
				// becomes 2.
				Assert.Equal(11, list.GetCount());
				Assert.Equal(2, list.currentPage);
				Assert.False(dlg.btnNext.gameObject.activeSelf);
				string last = list.GetMailVoByIndex(10).id;
				Assert.True(Until(() => w.State.FindMail(berta, last).Summary.readAt != 0), "the report of page 2 was not read");
				Close(GUIDialogId.Report);
			}
			finally { box.OnRemove(); UnityEngine.Object.Destroy(box.gameObject); }
		}
	}

	/// <summary>
	/// Removing a report in the dialog closes it, deletes the report on the server, and empties the
	/// local report box.
	/// </summary>
	[Fact]
	public void ReportDeletedInTheDialogLeavesTheServerAndTheBox()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			Spy(w, aldo, berta);
			w.ConnectClient(berta);
			MailList list = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
			App.GUIMgr.OpenDialog(GUIDialogId.Report, new Tupple<MailList, string> { Item1 = list, Item2 = list.GetMailVoByIndex(0).id });
			ReportDialog dlg = Dialog<ReportDialog>();
			Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<SpiedReportView>() != null), "the spied report did not show");

			Click(dlg.btnRemove);
			Assert.True(Until(() => App.GUIMgr.GetDialog(GUIDialogId.Report) == null), "the dialog stayed open");
			Assert.Empty(w.State.Mailbox(berta));
			Assert.Empty(Box(MailCategory.MAIL_CATEGORY_REPORTS));
		}
	}

	/// <summary>
	/// 23 mails with createdAt 1001 to 1023, so m23 is the newest. At 10 a page they fill pages of
	/// 10, 10 and 3, and asking for page 4 gives back the newest mail first, as page 1 would.
	/// </summary>
	[Fact]
	public void MailPagesHoldTenNewestFirst()
	{
		using (var w = new MailWorld())
		{
			w.ConnectClient(w.NewLord("Berta"));
			var rp = new RpMailList { category = MailCategory.MAIL_CATEGORY_MAILS };
			for (int i = 1; i <= 23; i++) rp.mailList.Add(Summary("m" + i, MailType.PLAYER_MAIL, (ulong)(1000 + i)));
			App.ProxyMgr.MailProxy.InsertMessages(rp);

			MailList first = App.ProxyMgr.MailProxy.SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_MAILS, 1);
			Assert.Equal(3, first.totalPage);
			Assert.Equal(new[] { "m23", "m22", "m21", "m20", "m19", "m18", "m17", "m16", "m15", "m14" }, first.GetMailList().ConvertAll(m => m.id));
			Assert.Equal(new[] { "m3", "m2", "m1" }, Box(MailCategory.MAIL_CATEGORY_MAILS, 3).ConvertAll(m => m.id));
			Assert.Equal("m23", Box(MailCategory.MAIL_CATEGORY_MAILS, 4)[0].id);
		}
	}

	/// <summary>
	/// All four reports count in the total, but only the PvP and spy reports count as unread: 4 and
	/// 2.
	/// </summary>
	[Fact]
	public void UnreadReportHintLeavesOutPveBattleAndGatherReports()
	{
		using (var w = new MailWorld())
		{
			w.ConnectClient(w.NewLord("Berta"));
			var rp = new RpMailList { category = MailCategory.MAIL_CATEGORY_REPORTS };
			rp.mailList.Add(Summary("pve", MailType.PVE_BATTLE_REPORT, 1));
			rp.mailList.Add(Summary("gather", MailType.GATHER_REPORT, 2));
			rp.mailList.Add(Summary("pvp", MailType.PVP_BATTLE_REPORT, 3));
			rp.mailList.Add(Summary("spy", MailType.SPY_MAIL, 4));
			App.ProxyMgr.MailProxy.InsertMessages(rp);

			Assert.Equal(4, App.ProxyMgr.MailProxy.TotalMessageCount(MailCategory.MAIL_CATEGORY_REPORTS));
			Assert.Equal(2, App.ProxyMgr.MailProxy.UnreadMessageCount(MailCategory.MAIL_CATEGORY_REPORTS));
		}
	}

	/// <summary>
	/// 1000 is stored as 990; 4 would fall below zero and is held at 0 instead.
	/// </summary>
	[Fact]
	public void LastFetchTimeAsksTenSecondsBackAndNeverBeforeZero()
	{
		using (var w = new MailWorld())
		{
			w.ConnectClient(w.NewLord("Berta"));
			MailProxy mp = App.ProxyMgr.MailProxy;
			mp.UpdateLastFetchTime(MailCategory.MAIL_CATEGORY_MAILS, 1000);
			mp.UpdateLastFetchTime(MailCategory.MAIL_CATEGORY_REPORTS, 4);
			Assert.Equal(990UL, mp.GetLastFetchTime(MailCategory.MAIL_CATEGORY_MAILS));
			Assert.Equal(0UL, mp.GetLastFetchTime(MailCategory.MAIL_CATEGORY_REPORTS));
		}
	}

	/// <summary>
	/// Deleting all mails removes the plain mail but keeps the gift, whose attachment is unclaimed,
	/// both locally and on the server.
	/// </summary>
	[Fact]
	public void DeletingAllMailsKeepsThoseWithUnclaimedAttachments()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			w.State.SendPlayerMail(aldo, berta.Id, "", "Hi", "Hello.");
			Mail gift = w.State.SendSystemMail(berta, "Council", "Gift", "For you.",
				new[] { new MailAttachment { type = ItemType.ITEM_GOLD, name = "gold", quantity = 50 } });
			w.ConnectClient(berta);
			Assert.Equal(2, Box(MailCategory.MAIL_CATEGORY_MAILS).Count);

			App.ProxyMgr.MailProxy.DeleteAllByType(MailCategory.MAIL_CATEGORY_MAILS);

			Assert.Equal(gift.Summary.id, Assert.Single(Box(MailCategory.MAIL_CATEGORY_MAILS)).id);
			Assert.True(Until(() => w.State.Mailbox(berta).Count == 1), "the server did not delete them");
			Assert.Same(gift, w.State.Mailbox(berta)[0]);
		}
	}

	/// <summary>
	/// The gift cannot be deleted until claimed. A claim adds 50 gold and makes it deletable, while
	/// a second claim gets an error and leaves the server's gold unchanged.
	/// </summary>
	[Fact]
	public void ClaimedAttachmentsAreGivenOnceAndTheMailCanThenGo()
	{
		using (var w = new MailWorld())
		{
			Player berta = w.NewLord("Berta");
			Mail gift = w.State.SendSystemMail(berta, "Council", "Gift", "For you.",
				new[] { new MailAttachment { type = ItemType.ITEM_GOLD, name = "gold", quantity = 50 } });
			w.ConnectClient(berta);
			// Gold is read after connecting, as the baseline for the claim.
			ulong gold = berta.Gold;
			App.ProxyMgr.MailProxy.GetMailContent(gift.Summary.id);
			Assert.True(Until(() => Box(MailCategory.MAIL_CATEGORY_MAILS)[0].MailContent != null));
			MailVo vo = Box(MailCategory.MAIL_CATEGORY_MAILS)[0];
			Assert.False(vo.CanBeDeleted());

			App.ProxyMgr.MailProxy.BulkClaimAttachments(new List<MailVo> { vo });
			Assert.True(Until(() => App.ProxyMgr.PlayerProxy.player.gold == gold + 50), "the gold did not come");
			Assert.True(Box(MailCategory.MAIL_CATEGORY_MAILS)[0].CanBeDeleted());

			var errors = new EventLog(App.EventMgr, EventId.RpErrorReceived);
			App.ProxyMgr.MailProxy.BulkClaimAttachments(new List<MailVo> { vo });
			Assert.True(Until(() => errors.Has(EventId.RpErrorReceived)), "a second claim was not refused");
			errors.Stop();
			// Checked on the server lord itself, so the refused claim added nothing.
			Assert.Equal(gold + 50, berta.Gold);
		}
	}
}

public class ChatTests
{
	static bool Until(Func<bool> cond) { return TestEnv.FramesUntil(cond, 500, 5); }

	// The full chat panel (its prefab file, as the chrome's) with its mediator, opened as the chrome opens it.
	static ChatFullMenuMediator FullChat()
	{
		// Built from its prefab, registered and opened, then ChatFullMenuOpened is posted as the
		// chrome posts it; the caller removes and destroys it.
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/ChatFullMenu"));
		var med = go.AddComponent<ChatFullMenuMediator>();
		med.OnRegister();
		med.OnOpen(null);
		App.EventMgr.Post(EventId.ChatFullMenuOpened, null);
		return med;
	}

	static void Submit(ChatFullMenuMediator med, string text)
	{
		med.View.chatInput.value = text;
		// Runs the input's onSubmit delegates, as submitting the text would.
		EventDelegate.Execute(med.View.chatInput.onSubmit);
	}

	static RpChatMessage Said(Player p, ChatChannelType type, string text, ulong at)
	{
		// Channel "1" with empty alliance fields; sendAt is the time compared when messages are
		// held twice.
		return new RpChatMessage
		{
			chatChannelType = type, chatChannel = "1", chatMessage = text, msgType = ChatMsgType.TEXT, sendAt = at, playerId = p.Id,
			playerInfo = new RpPlayerInfo { playerId = p.Id, playerName = p.Name, playerIcon = "", allianceId = "", allianceName = "",
				allianceFlag = "", allianceTag = "" },
		};
	}

	/// <summary>
	/// Carlo is in realm 2. Berta's line comes back marked successful, her input is cleared, and
	/// one realm message is kept as hers; Aldo hears it in channel "1" and Carlo hears nothing.
	/// </summary>
	[Fact]
	public void WorldChatComesBackToTheSpeakerAndToTheRealmOnly()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta"), carlo = w.NewLord("Carlo", 2);
			MailPeer atAldo = w.Connect(aldo), atCarlo = w.Connect(carlo);
			w.ConnectClient(berta);
			ChatFullMenuMediator med = FullChat();
			try
			{
				Submit(med, "Hello realm");

				Assert.True(Until(() => med.View.msgs.Exists(m => m.vo.chatMessage == "Hello realm" && m.isSuccess)), "it did not come back");
				Assert.True(Until(() => med.View.chatInput.value == string.Empty), "the input was not cleared on the answer");
				RpChatMessage back = Assert.Single(App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM));
				Assert.True(ChatUtil.IsMine(back));
				RpChatMessage heard = Assert.Single(atAldo.Pushed().FindAll(kv => kv.Key == ResponseId.CHAT_MSG)).Value as RpChatMessage;
				Assert.Equal("Berta", heard.playerInfo.playerName);
				Assert.Equal("1", heard.chatChannel);
				Assert.Empty(atCarlo.Pushed());
			}
			finally { med.OnRemove(); UnityEngine.Object.Destroy(med.gameObject); }
		}
	}

	/// <summary>
	/// Berta's line on the alliance channel reaches Aldo, her ally, but not Carlo, and nothing is
	/// kept in the realm channel.
	/// </summary>
	[Fact]
	public void AllianceChatReachesTheAllianceOnly()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta"), carlo = w.NewLord("Carlo");
			lock (w.State.Lock)
			{
				AllianceData a = w.State.CreateAlliance(aldo, "Wolves", "WLF", "1-1-1-1-1-1", GameState.Now, new List<AllianceValidateField>());
				a.OpenEnrollment = true;
				Assert.True(w.State.Apply(berta, a.Id, GameState.Now));
			}
			MailPeer atAldo = w.Connect(aldo), atCarlo = w.Connect(carlo);
			w.ConnectClient(berta);
			ChatFullMenuMediator med = FullChat();
			try
			{
				// Two frames pass before the channel toggles are looked up by object name.
				TestEnv.Frames(2);
				med.View.channels.Find(t => t.name == "CH_ALLIANCE").value = true;
				Submit(med, "Wolves, gather");

				Assert.True(Until(() => med.View.msgs.Exists(m => m.vo.chatMessage == "Wolves, gather" && m.isSuccess)), "it did not come back");
				RpChatMessage heard = Assert.Single(atAldo.Pushed().FindAll(kv => kv.Key == ResponseId.CHAT_MSG)).Value as RpChatMessage;
				Assert.Equal(ChatChannelType.CH_ALLIANCE, heard.chatChannelType);
				Assert.Empty(atCarlo.Pushed());
				Assert.Empty(App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM));
			}
			finally { med.OnRemove(); UnityEngine.Object.Destroy(med.gameObject); }
		}
	}

	/// <summary>
	/// Two lines dispatched from Aldo appear newest first, with no unlock label and an empty count
	/// of held-back lines.
	/// </summary>
	[Fact]
	public void LinesOfAnotherLordShowInTheOpenChatAtItsNewest()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo");
			w.ConnectClient(w.NewLord("Berta"));
			ChatFullMenuMediator med = FullChat();
			try
			{
				foreach (RpChatMessage said in new[] { Said(aldo, ChatChannelType.CH_REALM, "first", 100), Said(aldo, ChatChannelType.CH_REALM, "second", 110) })
				{
					// The line's player info is replaced by the server's own info for Aldo.
					said.playerInfo = w.State.PlayerInfo(aldo);
					App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, said);
				}
				TestEnv.Frames(5);

				var shown = new List<string>();
				foreach (ChatItem item in med.View.chatList.GetComponentsInChildren<ChatItem>(false))
					shown.Add(item.msg_chat.text);
				Assert.Equal(new[] { "second", "first" }, shown);
				// Not locked: no "Unlock" and no count of lines held back.
				Assert.False(med.View.lblUnlockScreen.gameObject.activeSelf);
				Assert.Equal("", med.View.newMsgCount.text);
			}
			finally { med.OnRemove(); UnityEngine.Object.Destroy(med.gameObject); }
		}
	}

	/// <summary>
	/// Three lines reach the chrome's chat strip; sorting the rows by local y from the top, the
	/// first row ends with the newest.
	/// </summary>
	[Fact]
	public void TheChromesChatLineShowsTheNewestOfThreeLines()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo");
			w.ConnectClient(w.NewLord("Berta"));
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainChrome/ChatMenu"));
			var med = go.AddComponent<ChatMenuMediator>();
			try
			{
				med.OnRegister();
				med.OnOpen(null);
				ulong at = 100;
				foreach (string text in new[] { "Hello", "Again", "Third" })
					App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_REALM, text, at++));
				TestEnv.Frames(5);

				var rows = new List<SimpleMsgItem>(med.View.msgList.GetComponentsInChildren<SimpleMsgItem>(false));
				rows.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));
				Assert.EndsWith("Third", rows[0].msg.text);
			}
			finally { med.OnRemove(); UnityEngine.Object.Destroy(go); }
		}
	}

	/// <summary>
	/// A submit of spaces only sends nothing, keeps nothing in the realm channel, and adds no line
	/// to the view.
	/// </summary>
	[Fact]
	public void EmptyChatMessageIsNotSent()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			MailPeer atAldo = w.Connect(aldo);
			w.ConnectClient(berta);
			ChatFullMenuMediator med = FullChat();
			try
			{
				Submit(med, "   ");
				TestEnv.Frames(20);

				Assert.Empty(atAldo.Pushed());
				Assert.Empty(App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM));
				Assert.Empty(med.View.msgs);
			}
			finally { med.OnRemove(); UnityEngine.Object.Destroy(med.gameObject); }
		}
	}

	/// <summary>
	/// The second submit comes within the cooldown: only "one" is kept, and Aldo's peer gets
	/// exactly one push.
	/// </summary>
	[Fact]
	public void SecondMessageWithinTheCooldownIsNotSent()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			MailPeer atAldo = w.Connect(aldo);
			w.ConnectClient(berta);
			ChatFullMenuMediator med = FullChat();
			try
			{
				Submit(med, "one");
				Assert.True(Until(() => App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM).Count == 1));
				Submit(med, "two");
				TestEnv.Frames(20);

				Assert.Equal("one", Assert.Single(App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM)).chatMessage);
				Assert.Single(atAldo.Pushed());
			}
			finally { med.OnRemove(); UnityEngine.Object.Destroy(med.gameObject); }
		}
	}

	/// <summary>
	/// Berta has no alliance, so neither the send callback nor either answer callback runs, and
	/// nothing reaches Aldo.
	/// </summary>
	[Fact]
	public void AllianceChatIsNotSentWithoutAnAlliance()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo"), berta = w.NewLord("Berta");
			MailPeer atAldo = w.Connect(aldo);
			w.ConnectClient(berta);
			bool before = false, answered = false;
			App.ProxyMgr.ChatProxy.SendMessage(ChatChannelType.CH_ALLIANCE, "anyone?", m => before = true, () => answered = true, () => answered = true);
			TestEnv.Frames(20);

			Assert.False(before);
			Assert.False(answered);
			Assert.Empty(atAldo.Pushed());
		}
	}

	/// <summary>
	/// The second message shares both player and sendAt (100) with the first and is dropped, so
	/// three dispatches leave two messages and two ChatMsgReceived events.
	/// </summary>
	[Fact]
	public void MessageHeldTwiceFromTheSameLordAtTheSameSecondIsKeptOnce()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo");
			w.ConnectClient(w.NewLord("Berta"));
			var got = new EventLog(App.EventMgr, EventId.ChatMsgReceived);
			App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_REALM, "hi", 100));
			App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_REALM, "hi again", 100));
			App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_REALM, "later", 101));
			got.Stop();

			Assert.Equal(new[] { "hi", "later" }, App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM).ConvertAll(m => m.chatMessage));
			Assert.Equal(2, got.Got.Count);
		}
	}

	/// <summary>
	/// A message on CH_SYSTEM is kept in that channel and raises one ChatMsgReceived.
	/// </summary>
	[Fact]
	public void ASystemMessageIsKeptInTheSystemChannel()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo");
			w.ConnectClient(w.NewLord("Berta"));
			var got = new EventLog(App.EventMgr, EventId.ChatMsgReceived);
			App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_SYSTEM, "maintenance", 100));
			got.Stop();

			Assert.Equal("maintenance", Assert.Single(App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_SYSTEM)).chatMessage);
			Assert.Single(got.Got);
		}
	}

	/// <summary>
	/// 501 camp messages leave 500, m1 dropped and m2 first; the single realm message shows the cap
	/// is kept per channel.
	/// </summary>
	[Fact]
	public void AChannelKeepsItsLastFiveHundredMessages()
	{
		using (var w = new MailWorld())
		{
			Player aldo = w.NewLord("Aldo");
			w.ConnectClient(w.NewLord("Berta"));
			for (ulong i = 1; i <= 501; i++)
				App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_CAMP, "m" + i, i));
			App.SocketMgr.FakeDispatch(ResponseId.CHAT_MSG, Said(aldo, ChatChannelType.CH_REALM, "realm", 1000));

			List<RpChatMessage> camp = App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_CAMP);
			Assert.Equal(500, camp.Count);
			Assert.Equal("m2", camp[0].chatMessage);
			Assert.Equal("m501", camp[499].chatMessage);
			Assert.Single(App.ProxyMgr.ChatProxy.GetMsgByChannel(ChatChannelType.CH_REALM));
		}
	}

	[Fact]
	public void ChatSettingSavesTheCheckedChannelsAsTheFilter()
	{
		TestEnv.EnsureGui();
		// Starting from 7, every toggle opens checked; the finally block sets 7 again because
		// PlayerPrefs outlives the test.
		App.ProxyMgr.ChatProxy.SetChannelFilter(7);
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ChatSettingDialog"));
		ChatSettingDialog view = go.GetComponent<ChatSettingDialog>();
		var med = go.AddComponent<ChatSettingMediator>();
		med.OnRegister();
		var updated = new EventLog(App.EventMgr, EventId.ChatFilterUpdated);
		try
		{
			med.OnOpen(null);
			Assert.True(view.channels.TrueForAll(t => t.value));

			// Unchecking the second toggle clears the value 2 from 7, which leaves 5; CH_CAMP is
			// then no longer filtered, while CH_ALLIANCE still is.
			view.channels[1].value = false;
			UIEventListener.Get(view.btnOK.gameObject).onClick(view.btnOK.gameObject);

			Assert.Equal(5, App.ProxyMgr.ChatProxy.GetChannelFilter());
			Assert.Equal(5, PlayerPrefs.GetInt("CHANNEL_FILTER"));
			Assert.False(App.ProxyMgr.ChatProxy.IsChannelFiltered(ChatProxy.ChannelSave.CH_CAMP));
			Assert.True(App.ProxyMgr.ChatProxy.IsChannelFiltered(ChatProxy.ChannelSave.CH_ALLIANCE));
			Assert.True(updated.Has(EventId.ChatFilterUpdated));
		}
		finally
		{
			updated.Stop();
			App.ProxyMgr.ChatProxy.SetChannelFilter(7);
			med.OnRemove();
			UnityEngine.Object.Destroy(go);
		}
	}
}
