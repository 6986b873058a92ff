// Game server stand-in: entry point. Reads the settings, starts the HTTP server and the game socket on 127.0.0.1.
namespace GameServerStandIn
{
	using System;
	using System.IO;
	using System.Threading;

	public static class Program
	{
		const string Usage =
			"GameServer [--data DIR] [--http-port N] [--game-port N] [--clear-token TOKEN] [--hidden ID,ID,...] [--announcement TEXT] [--fte] [--protection S] [--camp N|E|S|W] [--level N] [--exp N] [--resources N] [--gold N]\n" +
			"  --data        the data folder (data/ at the repo root); env GAME_SERVER_DATA\n" +
			"  --http-port   connect, resource and log server port (the client's LoginProxy.connectPort: 1901); env GAME_SERVER_HTTP_PORT\n" +
			"  --game-port   game socket port, sent to the client as login_addr (1902); env GAME_SERVER_GAME_PORT\n" +
			"  --clear-token cache version sent as clear_token (empty: clients keep their caches); env GAME_SERVER_CLEAR_TOKEN\n" +
			"  --hidden      function ids sent as hidden (none); env GAME_SERVER_HIDDEN\n" +
			"  --announcement a notice shown before the realm list (none); env GAME_SERVER_ANNOUNCEMENT\n" +
			"  --fte         a new device gets no lord at registration: its first login chooses a camp and plays the\n" +
			"                first-time tutorial (else it has a lord in realm 1 at once); env GAME_SERVER_FTE=1\n" +
			"  --protection  a new lord's protection in seconds (0: none, so he can be scouted and attacked at once; else the\n" +
			"                parameter table's new_player_protection_time); env GAME_SERVER_PROTECTION\n" +
			"  --camp        the camp of the lord a new device is given (else the camp with the fewest lords), so lords of\n" +
			"                one run are neighbours; env GAME_SERVER_CAMP\n" +
			"  --level       the lord level a new lord starts at, with that level's experience (player_level; 1); env\n" +
			"                GAME_SERVER_LEVEL; such a lord has seen the tutorials that start on the level-ups up to it\n" +
			"  --exp         the experience a new lord has past his level's (0); env GAME_SERVER_EXP\n" +
			"  --resources   the food, wood and silver a new lord's city starts with (5000); env GAME_SERVER_RESOURCES\n" +
			"  --gold        the gold a new lord starts with (500); env GAME_SERVER_GOLD";

		public static int Main(string[] args)
		{
			var settings = new Settings();
			settings.DataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
			settings.HttpPort = ParsePort(Environment.GetEnvironmentVariable("GAME_SERVER_HTTP_PORT"), 1901);
			settings.GamePort = ParsePort(Environment.GetEnvironmentVariable("GAME_SERVER_GAME_PORT"), 1902);
			settings.ClearToken = Environment.GetEnvironmentVariable("GAME_SERVER_CLEAR_TOKEN") ?? "";
			settings.Hidden = ParseIds(Environment.GetEnvironmentVariable("GAME_SERVER_HIDDEN"));
			settings.Announcement = Environment.GetEnvironmentVariable("GAME_SERVER_ANNOUNCEMENT");
			settings.Fte = Environment.GetEnvironmentVariable("GAME_SERVER_FTE") == "1";
			settings.Protection = ParseSeconds(Environment.GetEnvironmentVariable("GAME_SERVER_PROTECTION"));
			settings.Camp = Environment.GetEnvironmentVariable("GAME_SERVER_CAMP");
			settings.Level = ParsePort(Environment.GetEnvironmentVariable("GAME_SERVER_LEVEL"), 1);
			settings.Resources = ParseSeconds(Environment.GetEnvironmentVariable("GAME_SERVER_RESOURCES"));
			settings.Gold = ParseSeconds(Environment.GetEnvironmentVariable("GAME_SERVER_GOLD"));
			settings.Exp = ParseSeconds(Environment.GetEnvironmentVariable("GAME_SERVER_EXP"));

			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				string v = i + 1 < args.Length ? args[i + 1] : null;
				switch (a)
				{
					case "--data": settings.DataDir = v; i++; break;
					case "--http-port": settings.HttpPort = ParsePort(v, -1); i++; break;
					case "--game-port": settings.GamePort = ParsePort(v, -1); i++; break;
					case "--clear-token": settings.ClearToken = v ?? ""; i++; break;
					case "--hidden": settings.Hidden = ParseIds(v); i++; break;
					case "--announcement": settings.Announcement = v; i++; break;
					case "--fte": settings.Fte = true; break;
					case "--protection": settings.Protection = ParseSeconds(v ?? "x"); i++; break;
					case "--camp": settings.Camp = v ?? "x"; i++; break;
					case "--level": settings.Level = ParsePort(v, -1); i++; break;
					case "--resources": settings.Resources = ParseSeconds(v ?? "x"); i++; break;
					case "--gold": settings.Gold = ParseSeconds(v ?? "x"); i++; break;
					case "--exp": settings.Exp = ParseSeconds(v ?? "x"); i++; break;
					case "-h":
					case "--help": Console.WriteLine(Usage); return 0;
					default: Console.Error.WriteLine("unknown argument: " + a + "\n" + Usage); return 2;
				}
			}
			if (settings.HttpPort <= 0 || settings.GamePort <= 0 || settings.Protection < -1 || settings.Level <= 0 || settings.Resources < -1 || settings.Gold < -1 || settings.Exp < -1 || (settings.Camp != null && (settings.Camp.Length != 1 || "NESW".IndexOf(settings.Camp) < 0)))
			{
				Console.Error.WriteLine("bad port, protection, camp, level, exp, resources or gold\n" + Usage);
				return 2;
			}
			settings.DataDir = FindDataDir(settings.DataDir);
			if (settings.DataDir == null)
			{
				Console.Error.WriteLine("no data folder: pass --data DIR (the repo's data/)");
				return 2;
			}
			var gds = new Gds(settings.DataDir);
			if (gds["player_level"].By("player_lv", settings.Level) == null)
			{
				Console.Error.WriteLine("no lord level " + settings.Level + " in player_level\n" + Usage);
				return 2;
			}

			var http = new HttpServer(settings);
			var socket = new GameSocketServer(settings, gds);
			http.Start();
			socket.Start();
			Log.Line("game server stand-in: data " + settings.DataDir);
			Log.Line("  http http://" + Settings.Host + ":" + settings.HttpPort + "/ (get_server, get_resource, data files, log)");
			Log.Line("  game socket " + Settings.Host + ":" + settings.GamePort + " (RequestId/ResponseId protobuf messages)");

			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
			quit.WaitOne();
			http.Stop();
			socket.Stop();
			return 0;
		}

		static int ParsePort(string s, int fallback)
		{
			int p;
			if (string.IsNullOrEmpty(s)) return fallback;
			return int.TryParse(s, out p) && p > 0 && p < 65536 ? p : -1;
		}

		// -1 (the default) when not given, -2 when not a whole number of 0 or more (seconds, resources, gold, exp).
		static long ParseSeconds(string s)
		{
			long v;
			if (string.IsNullOrEmpty(s)) return -1;
			return long.TryParse(s, out v) && v >= 0 ? v : -2;
		}

		static int[] ParseIds(string s)
		{
			if (string.IsNullOrWhiteSpace(s)) return new int[0];
			var parts = s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			var ids = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++) ids[i] = int.Parse(parts[i].Trim());
			return ids;
		}

		// The given folder, else data/ in the working directory or in a folder above this program.
		static string FindDataDir(string given)
		{
			if (!string.IsNullOrEmpty(given))
				return Directory.Exists(given) ? Path.GetFullPath(given) : null;
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "data");
					if (Directory.Exists(Path.Combine(candidate, ResourcePacks.GdsDir)))
						return candidate;
				}
			}
			return null;
		}
	}

	public class Settings
	{
		// This machine: GAME_SERVER (the address the client is pointed at, a 127.x.x.x one), else 127.0.0.1.
		public static readonly string Host = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER"))
			? "127.0.0.1" : Environment.GetEnvironmentVariable("GAME_SERVER");
		public string DataDir;
		public int HttpPort;
		public int GamePort;
		public string ClearToken;
		public int[] Hidden;
		public string Announcement;
		public bool Fte;
		public long Protection = -1;
		public string Camp;
		public int Level = 1;
		public long Resources = -1;
		public long Gold = -1;
		public long Exp = -1;

		public string HttpAddr { get { return Host + ":" + HttpPort; } }
		public string GameAddr { get { return Host + ":" + GamePort; } }
	}

	// One console line per event, whole lines only.
	public static class Log
	{
		static readonly object s_Lock = new object();

		public static void Line(string text)
		{
			lock (s_Lock) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
		}
	}
}
