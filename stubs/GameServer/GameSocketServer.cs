// Game server stand-in: the game socket on 127.0.0.1. It reads the client's framed RequestId messages, answers each
// from the GameState (the data pushes, then RC or ERROR with the request's seqNum), pushes finished jobs, and prints
// every request with the ids of its answer.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using common;
	using NetKit;
	using proto_structs;

	public class GameSocketServer
	{
		readonly Settings m_Settings;
		readonly GameState m_State;
		readonly Handlers m_Handlers;
		readonly List<Session> m_Sessions = new List<Session>();
		TcpListener m_Listener;
		Timer m_JobTimer;

		public GameSocketServer(Settings settings, Gds gds)
		{
			m_Settings = settings;
			m_State = new GameState(gds) { NewLordProtection = settings.Protection, NewLordLevel = (uint)settings.Level };
			if (settings.Resources >= 0) m_State.NewLordResources = (ulong)settings.Resources;
			if (settings.Gold >= 0) m_State.NewLordGold = (ulong)settings.Gold;
			if (settings.Exp >= 0) m_State.NewLordExp = (ulong)settings.Exp;
			if (settings.Camp != null) m_State.NewLordCamp = (CampType)"NESW".IndexOf(settings.Camp);
			m_Handlers = new Handlers(m_State) { LordOnRegister = !settings.Fte };
			if (!string.IsNullOrEmpty(settings.Announcement)) m_Handlers.Announcements.Add(settings.Announcement);
		}

		public void Start()
		{
			m_Listener = new TcpListener(IPAddress.Parse(Settings.Host), m_Settings.GamePort);
			m_Listener.Start();
			new Thread(AcceptLoop) { IsBackground = true, Name = "game-socket" }.Start();
			m_JobTimer = new Timer(_ => Tick(), null, 1000, 1000);
		}

		public void Stop()
		{
			if (m_JobTimer != null) m_JobTimer.Dispose();
			m_Listener.Stop();
		}

		void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try { client = m_Listener.AcceptTcpClient(); }
				catch (SocketException) { return; }
				catch (ObjectDisposedException) { return; }
				client.NoDelay = true;
				var s = new Session(client);
				lock (m_Sessions) m_Sessions.Add(s);
				new Thread(() => Receive(s)) { IsBackground = true, Name = "game " + s.Who }.Start();
			}
		}

		void Receive(Session s)
		{
			Log.Line("[game] connection from " + s.Who);
			var chunk = new byte[64 * 1024];
			byte[] buf = new byte[64 * 1024];
			int len = 0;
			try
			{
				NetworkStream stream = s.Stream;
				int n;
				while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
				{
					if (len + n > buf.Length) Array.Resize(ref buf, Math.Max(buf.Length * 2, len + n));
					Array.Copy(chunk, 0, buf, len, n);
					len += n;
					while (true)
					{
						int used = 0;
						SocketData sd = BytesWrapper.Unwrap(buf, ref used, len);
						if (used == 0) break;
						len -= used;
						Array.Copy(buf, used, buf, 0, len);
						if (sd == null)
						{
							Log.Line("[game] " + s.Who + " frame with a bad CRC dropped");
							continue;
						}
						Handle(s, sd);
					}
				}
			}
			catch (Exception e)
			{
				Log.Line("[game] " + s.Who + ": " + e.Message);
			}
			lock (m_Sessions) m_Sessions.Remove(s);
			s.Close();
			Log.Line("[game] " + s.Who + " closed");
		}

		void Handle(Session s, SocketData sd)
		{
			var id = (RequestId)sd.handleId;
			uint seq = Protocol.SeqNum(sd.data);
			var reply = new Reply(s, seq);
			string note = null;
			lock (m_State.Lock)
			{
				try
				{
					note = m_Handlers.Handle(reply, id, sd.data);
				}
				catch (RuleException e)
				{
					reply.Fail(e.Message, e.ErrorId);
				}
				catch (Exception e)
				{
					Log.Line("[game] " + s.Who + " " + id + " failed: " + e);
					reply.Fail("Server error: " + e.Message);
				}
				if (!reply.Finished) reply.Done();
			}
			string name = Enum.IsDefined(typeof(RequestId), id) ? id.ToString() : "request " + sd.handleId;
			Log.Line("[game] " + s.Who + " #" + seq + " " + name + (note != null ? " (" + note + ")" : "") + " -> " + reply.Summary);
		}

		// Jobs whose time has come are finished and pushed to their player's connection.
		void Tick()
		{
			Session[] sessions;
			lock (m_Sessions) sessions = m_Sessions.ToArray();
			foreach (Session s in sessions)
			{
				if (s.Player == null) continue;
				var push = new Reply(s, null);
				string note;
				lock (m_State.Lock) note = m_Handlers.FinishDueJobs(push, s.Player);
				if (note != null) Log.Line("[game] " + s.Who + " push (" + note + ") -> " + push.Summary);
			}
		}
	}

	// One client connection: the random key given to it, and once logged in, its account and player.
	public class Session
	{
		public readonly string Who;
		public readonly NetworkStream Stream;
		readonly TcpClient m_Client;
		readonly object m_WriteLock = new object();
		public long RandomKey;
		public Account Account;
		public Player Player;

		public Session(TcpClient client)
		{
			m_Client = client;
			Stream = client.GetStream();
			Who = client.Client.RemoteEndPoint.ToString();
		}

		public void Send(ResponseId id, object msg)
		{
			Type want = Protocol.ResponseType(id);
			if (want == null || want != msg.GetType())
				throw new InvalidOperationException("the client decodes " + id + " as " + (want == null ? "nothing" : want.Name) + ", not " + msg.GetType().Name);
			byte[] frame = Protocol.Frame((short)id, Protocol.Encode(msg));
			lock (m_WriteLock)
			{
				try { Stream.Write(frame, 0, frame.Length); }
				catch (Exception e) { Log.Line("[game] " + Who + " send " + id + " failed: " + e.Message); }
			}
		}

		public void Close()
		{
			try { m_Client.Close(); } catch (Exception) { }
		}
	}

	// The answer to one request (or a push, with no seqNum): its messages in order, ended by RC or ERROR.
	public class Reply
	{
		public readonly Session Session;
		public readonly uint? SeqNum;
		readonly List<string> m_Sent = new List<string>();
		public bool Finished { get; private set; }

		public Reply(Session session, uint? seqNum)
		{
			Session = session;
			SeqNum = seqNum;
		}

		public Player Player { get { return Session.Player; } }

		public void Push(ResponseId id, object msg)
		{
			Session.Send(id, msg);
			m_Sent.Add(id.ToString());
		}

		public void Done()
		{
			Finished = true;
			if (SeqNum == null) return;
			Push(ResponseId.RC, new RpRC { seqNum = SeqNum.Value });
		}

		public void Fail(string message, ErrorId? errorId = null)
		{
			Finished = true;
			if (SeqNum == null) return;
			Session.Send(ResponseId.ERROR, new RpError { seqNum = SeqNum.Value, errorId = errorId.HasValue ? (int)errorId.Value : 0, message = message ?? "" });
			m_Sent.Add("ERROR(" + (errorId.HasValue ? errorId.Value + ": " : "") + message + ")");
		}

		public string Summary
		{
			get { return m_Sent.Count == 0 ? "(nothing)" : string.Join(", ", m_Sent); }
		}
	}
}
