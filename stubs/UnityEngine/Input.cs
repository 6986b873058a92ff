// Stand-in for Unity's Input: no devices here, the player host or a test sets the state.
// A press or release set between frames shows as ...Down / ...Up during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly bool[] s_Mouse = new bool[3];
		static readonly int[] s_MouseDownFrame = { -1, -1, -1 };
		static readonly int[] s_MouseUpFrame = { -1, -1, -1 };
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_KeyDownFrame = new Dictionary<KeyCode, int>();

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }

		public static bool GetMouseButton(int button) { return s_Mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_MouseDownFrame[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return s_MouseUpFrame[button] == Time.frameCount; }

		public static bool GetKeyDown(KeyCode key) { int f; return s_KeyDownFrame.TryGetValue(key, out f) && f == Time.frameCount; }

		// Host side: press (true) or release (false) a mouse button / a key.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_Mouse[button] == pressed) return;
			s_Mouse[button] = pressed;
			if (pressed) s_MouseDownFrame[button] = Time.frameCount + 1;
			else s_MouseUpFrame[button] = Time.frameCount + 1;
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed ? !s_Keys.Add(key) : !s_Keys.Remove(key)) return;
			if (pressed) s_KeyDownFrame[key] = Time.frameCount + 1;
		}
	}
}
