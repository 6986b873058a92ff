// Game server stand-in: placeholder for the game socket (RequestId/ResponseId protobuf messages, to be filled in); it accepts connections on 127.0.0.1 and logs what arrives.
namespace GameServerStandIn
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;

	public class GameSocketServer
	{
		readonly Settings m_Settings;
		TcpListener m_Listener;

		public GameSocketServer(Settings settings)
		{
			m_Settings = settings;
		}

		public void Start()
		{
			m_Listener = new TcpListener(IPAddress.Parse(Settings.Host), m_Settings.GamePort);
			m_Listener.Start();
			new Thread(AcceptLoop) { IsBackground = true, Name = "game-socket" }.Start();
		}

		public void Stop()
		{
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
				new Thread(() => Receive(client)) { IsBackground = true }.Start();
			}
		}

		// No protocol yet: only counts the bytes each connection sends.
		void Receive(TcpClient client)
		{
			string who = client.Client.RemoteEndPoint.ToString();
			Log.Line("[game] connection from " + who);
			var buf = new byte[64 * 1024];
			try
			{
				using (var stream = client.GetStream())
				{
					int n;
					while ((n = stream.Read(buf, 0, buf.Length)) > 0)
						Log.Line("[game] " + who + " sent " + n + " bytes (not answered: the socket protocol is not written yet)");
				}
			}
			catch (Exception e)
			{
				Log.Line("[game] " + who + ": " + e.Message);
			}
			Log.Line("[game] " + who + " closed");
		}
	}
}
