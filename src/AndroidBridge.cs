/*
 * Static helpers that reach the Android activity through Unity's Java bridge. The Java class and
 * its static mInstance object are looked up once and cached in the two private fields. Each
 * wrapper below makes a single call by Java method name, either on that activity instance or
 * statically on its class, and returns the Java result as is.
 */
using UnityEngine;
using System;

public class AndroidBridge
{
	public static AndroidJavaClass ActivityClassCaller
	{
		get
		{
			if (activityClass == null)
			{
				activityClass = new AndroidJavaClass("drarinor.game.thrones.kingdoms.MainActivity");
			}
			return activityClass;
		}
	}

	public static AndroidJavaObject ActivityInstanceCaller
	{
		get
		{
			if (activityInstnace == null)
			{
				// Reads the static field mInstance from the cached class; a null result is not
				// cached, so the field is read again on the next access.
				activityInstnace = ActivityClassCaller.GetStatic<AndroidJavaObject>("mInstance");
			}
			return activityInstnace;
		}
	}

	public static string CommutableStringParameter(string raw)
	{
		return string.IsNullOrEmpty(raw) ? string.Empty : raw;
	}

	public static void DispatchToAndroidUIThread(Action proc)
	{
		ActivityInstanceCaller.Call("runOnUiThread", new AndroidJavaRunnable(proc));
	}

	public static string CheckObbWithError()
	{
		return ActivityInstanceCaller.Call<string>("CheckObbWithError");
	}

	public static string GetAndroidVersionName()
	{
		return ActivityInstanceCaller.Call<string>("GetClientVersionName");
	}

	public static object[] WrapCSharpStringArgs(string[] args)
	{
		// Wrapping the array as the only element keeps the params object[] call from spreading the
		// strings into separate Java arguments, so Java receives one String[].
		object[] jo = new object[]{args};
		return jo;
	}

	public static string GetDeviceInfo()
	{
		return ActivityClassCaller.CallStatic<string>("GetUniqueDeviceIdentifier");
	}

	public static string GetSystemLocaleIdentifier()
	{
		return ActivityClassCaller.CallStatic<string>("GetSystemConfigLocale");
	}

    public static string GetIMEI()
	{
		return ActivityClassCaller.CallStatic<string>("GetIMEI");
	}
	
	public static string GetMacAddress()
	{
		return ActivityClassCaller.CallStatic<string>("GetMacAddress");
	}
	
	public static string GetIpAddress()
	{
		return ActivityClassCaller.CallStatic<string>("GetIpAddress");
	}

    private static AndroidJavaObject activityInstnace;
	private static AndroidJavaClass activityClass;
}
