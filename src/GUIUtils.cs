using System;

/// <summary>
/// Time helpers of the screens.
/// </summary>
public static class GUIUtils
{
	/// <summary>
	/// Whether the clock has passed hour:00 (local time) since the time given (Unix seconds): true when
	/// the latest hour:00 at or before the current server time comes after it.
	/// </summary>
	public static bool IsBeyondHour(ulong time, int hour)
	{
		DateTime now = Utils.UnixTimeToDateTime((long)App.ProxyMgr.ApplicationProxy.CurrentServerTime);
		DateTime refresh = now.Date.AddHours(hour);
		if (refresh > now)
			refresh = refresh.AddDays(-1);
		return Utils.UnixTimeToDateTime((long)time) < refresh;
	}
}
