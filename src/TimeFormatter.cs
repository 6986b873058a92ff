/*
 * Converts second counts and Unix timestamps into display strings and dates, using DI18n keys for
 * the unit words. Durations are split by TimeSpan into days, hours, minutes and seconds.
 */
using UnityEngine;

public class TimeFormatter  // 时间格式转换类
{
    /// <summary>
    /// 格式化时间: 时：分：秒 limit是限制 类似剩余时间 1天4小时4分3秒  这个limit传入2 只显示1天4小时
    /// </summary>
    /// <param name="time"></param>
    /// <param name="limit"></param>
    /// <returns>string</returns>
	public static string FormatH2M2S2Trim(int time, int limit = -1)
    {
        // Example: 100000 seconds is 1 day, 3 hours, 46 minutes and 40 seconds, so with limit 2
        // the result is "01" plus the day word, then "03" plus the hour word, each followed by a
        // space.
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);

        string ret = string.Empty;
        int nShow = 0;
        // Zero units are skipped and do not count toward the limit, so 3605 seconds shows hours
        // and seconds but no minutes.
        if (timeSpan.Days > 0)
        {
            ret += string.Format("{0:D2}", timeSpan.Days) + DI18n.T("common.day") + " ";
            // A limit of zero or less means there is no cap.
            if (limit > 0)
            {
                if (++nShow >= limit)
                {
                    return ret;
                }
            }
        }
        if (timeSpan.Hours > 0)
        {
            ret += string.Format("{0:D2}", timeSpan.Hours) + DI18n.T("common.hour") + " ";
            if (limit > 0)
            {
                if (++nShow >= limit)
                {
                    return ret;
                }
            }
        }
        if (timeSpan.Minutes > 0)
        {
            ret += string.Format("{0:D2}", timeSpan.Minutes) + DI18n.T("common.minute") + " ";
            if (limit > 0)
            {
                if (++nShow >= limit)
                {
                    return ret;
                }
            }
        }
        // Seconds are always appended when the limit has not been reached, even when they are
        // zero.
        ret += string.Format("{0:D2}", timeSpan.Seconds) + DI18n.T("common.second") + " ";
        return ret;
	}


    /// <summary>
    /// 时间戳转为C#格式时间
    /// </summary>
    /// <param name="time">Time stamp.</param>
    /// <returns>The to UTC.</returns>
	public static string TimeStampToUTC(ulong time)
    {
        System.DateTime resultDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		// The epoch base is UTC, and adding the seconds then calling ToLocalTime yields the
		// device's local time. ToString then formats it with the current culture.
		resultDate = resultDate.AddSeconds( time ).ToLocalTime();
        return resultDate.ToString();
    }

    /// <summary>
    /// 时间戳转为
    /// </summary>
    /// <param name="time">Time stamp.</param>
    /// <returns>The to UTC.</returns>
	public static System.DateTime TimeToDateTime(ulong time)
    {
        System.DateTime resultDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		resultDate = resultDate.AddSeconds( time ).ToLocalTime();
        return resultDate;
    }


    public static long CurrentTimeMillis()
    {
        System.TimeSpan ts = (System.DateTime.UtcNow -
           new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc));
        // The cast truncates the fractional milliseconds.
        long result = (long)ts.TotalMilliseconds;
        return result;
    }


    /// <summary>
    /// 邮件展示使用
    /// </summary>
    /// <returns>The for mail display.</returns>
    /// <param name="time">Time.</param>
	public static string FormatForMailDisplay(ulong time)
	{
		// The argument is an elapsed span in seconds, not a timestamp, and only its largest
		// nonzero unit is shown.
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);

		string str = string.Empty;
        string strAgo = DI18n.T("common.ago");
		// Ninety days or more collapse into a fixed "90D" label.
		if (timeSpan.Days >= 90)
		{
			return "90D " + strAgo;
		}
		else if (timeSpan.Days > 0)
		{
            return timeSpan.Days.ToString() + DI18n.T("common.day") + " " + strAgo;
		}                
        else if (timeSpan.Hours > 0)
        {
            return timeSpan.Hours.ToString() +  DI18n.T("common.hour") + " " + strAgo;
		}                
        else if (timeSpan.Minutes > 0)
		{			
            return timeSpan.Minutes.ToString() + DI18n.T("common.minute") + " " + strAgo;
		}
		// Spans under one minute fall through to here.
		return DI18n.T("common.just_now");
	}
}
