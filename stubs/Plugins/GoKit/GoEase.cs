// Stand-in for GoKit's easing: the ease types the game names, the loop types, and the easing
// equations (time, begin, change, duration) that tween properties call.
using System;

public enum GoEaseType
{
	Linear,
	BackIn,
	BackOut,
	BackInOut,
	BackEaseOut
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}

namespace GoEase
{
	public static class Linear
	{
		public static float EaseNone(float t, float b, float c, float d)
		{
			return c * t / d + b;
		}
	}

	public static class Back
	{
		const float s = 1.70158f;

		public static float EaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t * ((s + 1) * t - s) + b;
		}

		public static float EaseOut(float t, float b, float c, float d)
		{
			t = t / d - 1;
			return c * (t * t * ((s + 1) * t + s) + 1) + b;
		}

		public static float EaseInOut(float t, float b, float c, float d)
		{
			float s2 = s * 1.525f;
			t /= d / 2;
			if (t < 1)
				return c / 2 * (t * t * ((s2 + 1) * t - s2)) + b;
			t -= 2;
			return c / 2 * (t * t * ((s2 + 1) * t + s2) + 2) + b;
		}
	}

	internal static class Equations
	{
		// The function for an ease type; a zero duration lands on the end value at once.
		internal static Func<float, float, float, float, float> For(GoEaseType type)
		{
			Func<float, float, float, float, float> f;
			switch (type)
			{
				case GoEaseType.BackIn: f = Back.EaseIn; break;
				case GoEaseType.BackOut:
				case GoEaseType.BackEaseOut: f = Back.EaseOut; break;
				case GoEaseType.BackInOut: f = Back.EaseInOut; break;
				default: f = Linear.EaseNone; break;
			}
			return (t, b, c, d) => d <= 0f ? b + c : f(t, b, c, d);
		}
	}
}
