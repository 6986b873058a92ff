/*
 * Wraps Unity's console logging so that Log and LogWarning calls, including evaluation of their
 * arguments, compile away unless DEBUG_LOG is defined, while errors and exceptions are always
 * forwarded.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class DebugLogger
{
    #region

    [Conditional("DEBUG_LOG")]
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    #endregion

    #region

    [Conditional("DEBUG_LOG")]
    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    #endregion

    #region

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    #endregion

    #region

    public static void LogException(System.Exception e)
    {
        Debug.LogException(e);
    }

    #endregion
}
