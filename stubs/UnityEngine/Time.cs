// Stand-in for UnityEngine.Time: PlayerLoop advances it once a frame; realtimeSinceStartup is the wall clock.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = PlayerLoop.FrameTime;
		public static float unscaledDeltaTime { get { return deltaTime; } }	// no time scale here
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float dt)
		{
			deltaTime = dt;
			time += dt;
			frameCount++;
		}
	}
}
