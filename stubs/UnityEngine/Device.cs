// Stand-in for Unity's Screen, SystemInfo and QualitySettings: a fixed landscape screen and the
// facts of the machine the player runs on.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		static string s_DeviceId;

		// A GUID made on first use and kept in <persistentDataPath>/device_id, so it outlives
		// PlayerPrefs.DeleteAll as a device's id does.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
				if (id.Length == 0)
				{
					id = Guid.NewGuid().ToString("N");
					File.WriteAllText(file, id);
				}
				return s_DeviceId = id;
			}
		}
		public static string deviceModel { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		// Megabytes of memory this process may use.
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		// No graphics device here.
		public static int graphicsMemorySize { get { return 0; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
