// Stand-in for Unity's Debug: messages go to the console (Log to stdout, warnings and errors to
// stderr) and to Application's log events.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		// A player is a release build unless GAME_DEBUG_BUILD is 1 or true.
		public static bool isDebugBuild
		{
			get
			{
				string v = Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD");
				return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
			}
		}

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), Environment.StackTrace); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Write(LogType type, string text, string stackTrace)
		{
			if (type == LogType.Log) Console.Out.WriteLine(text);
			else Console.Error.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
			Application.CallLogCallbacks(text, stackTrace, type);
		}
	}
}

namespace UnityEngine
{
	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
