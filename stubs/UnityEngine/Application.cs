// Stand-in for Unity's Application: data folders under the working directory (or GAME_DATA_DIR),
// the running platform and language, log events, Quit and LoadLevel through PlayerLoop.
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, Android }

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Unknown }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		static LogCallback s_RegisteredLogCallback;

		// The folder the data folders live in: GAME_DATA_DIR, else the working directory.
		static string BaseDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : Path.GetFullPath(dir);
			}
		}

		static string Folder(string name)
		{
			string path = Path.Combine(BaseDir, name);
			Directory.CreateDirectory(path);
			return path;
		}

		// Files the game writes (caches, databases, PlayerPrefs): <base>/persistent.
		public static string persistentDataPath { get { return Folder("persistent"); } }
		// Files shipped with the game: <base>/data.
		public static string streamingAssetsPath { get { return Folder("data"); } }

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		// From the user's culture; the invariant culture counts as English.
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				if (c.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
				{
					if (c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") || c.Name.EndsWith("MO"))
						return SystemLanguage.ChineseTraditional;
					return SystemLanguage.ChineseSimplified;
				}
				if (c.TwoLetterISOLanguageName == "en" || c.TwoLetterISOLanguageName == "iv") return SystemLanguage.English;
				return SystemLanguage.Unknown;
			}
		}

		// The device's network: mobile data where GAME_MOBILE_DATA=1 says so, else the machine's LAN (or none).
		public static NetworkReachability internetReachability
		{
			get
			{
				if (!NetworkInterface.GetIsNetworkAvailable()) return NetworkReachability.NotReachable;
				return Environment.GetEnvironmentVariable("GAME_MOBILE_DATA") == "1" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		// Ends the frame loop after the current frame.
		public static void Quit() { PlayerLoop.QuitRequested = true; }

		// No browser here: the address is logged.
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		// The scene goes at the end of the frame: every root object not kept by DontDestroyOnLoad.
		public static void LoadLevel(string name) { PlayerLoop.LoadScene(name); }

		public static void RegisterLogCallback(LogCallback handler) { s_RegisteredLogCallback = handler; }

		internal static void CallLogCallbacks(string text, string stackTrace, LogType type)
		{
			Call(s_RegisteredLogCallback, text, stackTrace, type);
			Call(logMessageReceived, text, stackTrace, type);
			Call(logMessageReceivedThreaded, text, stackTrace, type);
		}

		static void Call(LogCallback cb, string text, string stackTrace, LogType type)
		{
			if (cb == null) return;
			foreach (LogCallback h in cb.GetInvocationList())
			{
				// A handler that throws is reported on the console only, never logged again.
				try { h(text, stackTrace, type); }
				catch (Exception e) { Console.Error.WriteLine("Exception in log callback: " + e); }
			}
		}
	}
}
