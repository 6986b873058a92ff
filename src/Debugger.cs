using UnityEngine;

/// <summary>
/// Trace messages of the screens and statuses, to the engine log.
/// </summary>
public static class Debugger
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
