// Stand-in for the Unity player's frame loop. Each RunFrame: Time advances, then Start (first frame of a
// behaviour), FixedUpdate, Update, due Invokes, coroutines, LateUpdate, OnGUI, and finally the due
// Destroy calls and a pending scene load (then OnLevelWasLoaded). Run repeats frames until Application.Quit
// or a frame limit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal class Invocation { public string method; public float due; public float repeat; }

		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static string s_SceneToLoad;

		// Game seconds a frame lasts (Time.deltaTime).
		public static float FrameTime = 1f / 30f;
		// Set by Application.Quit: Run ends after the current frame, sending OnApplicationQuit.
		public static bool QuitRequested;
		// The scene loaded last (Application.loadedLevelName) and a hook run after each scene load.
		public static string SceneName = "";
		public static event Action<string> SceneLoaded;
		// Where exceptions thrown by game code in messages and coroutines go (default: standard error).
		public static Action<Exception> OnException = e => Console.Error.WriteLine("Exception: " + e);

		public static void RunFrame() { RunFrame(FrameTime); }
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			MonoBehaviour[] list = s_Behaviours.ToArray();
			foreach (var mb in list)
				if (!mb.m_Started && Runs(mb)) { mb.m_Started = true; Messages.Send(mb, "Start"); }
			foreach (var mb in list) if (Updates(mb)) Messages.Send(mb, "FixedUpdate");
			foreach (var mb in list) if (Updates(mb)) Messages.Send(mb, "Update");
			foreach (var mb in list) RunInvokes(mb);
			foreach (var co in s_Coroutines.ToArray())
				if (!co.m_Done && co.Ready) co.Step();
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (var mb in list) if (Updates(mb)) Messages.Send(mb, "LateUpdate");
			foreach (var mb in list) if (Updates(mb)) Messages.Send(mb, "OnGUI");
			Camera.RenderAll();
			EndOfFrame();
		}

		// Runs frames until Application.Quit (or maxFrames, if > 0); betweenFrames runs after each frame.
		// With realTime, each frame lasts at least FrameTime on the wall clock. Returns the frames run.
		public static int Run(int maxFrames, Action betweenFrames = null, bool realTime = false)
		{
			int n = 0;
			while (!QuitRequested && (maxFrames <= 0 || n < maxFrames))
			{
				float start = Time.realtimeSinceStartup;
				RunFrame();
				n++;
				if (betweenFrames != null) betweenFrames();
				if (realTime)
				{
					int ms = (int)((FrameTime - (Time.realtimeSinceStartup - start)) * 1000f);
					if (ms > 0) Thread.Sleep(ms);
				}
			}
			if (QuitRequested) Quit();
			return n;
		}

		// Sends OnApplicationPause(paused) to the running behaviours.
		public static void Pause(bool paused)
		{
			foreach (var mb in s_Behaviours.ToArray()) if (Runs(mb)) Messages.Send(mb, "OnApplicationPause", paused);
		}

		// Sends OnApplicationQuit to every behaviour that woke, as the player does when it closes.
		public static void Quit()
		{
			foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) Messages.Send(mb, "OnApplicationQuit");
		}

		// Application.LoadLevel: at the end of the frame every root object not kept by DontDestroyOnLoad goes,
		// and the scene's objects come from its file, if there is one.
		public static void LoadScene(string name) { s_SceneToLoad = name; }

		// The scene's root objects, active or not (for the host's `tree` and paths).
		public static GameObject[] RootObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in GameObject.LiveObjects()) if (go.transform.parent == null) list.Add(go);
			return list.ToArray();
		}

		// --- internals used by the other engine types ---
		static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.gameObject.IsLive; }
		static bool Updates(MonoBehaviour mb) { return mb.m_Started && Runs(mb); }

		internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }
		internal static void Unregister(MonoBehaviour mb) { s_Behaviours.Remove(mb); }

		internal static void ReportException(Exception e) { OnException?.Invoke(e); }
		internal static void ReportError(string message) { Debug.LogError(message); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			s_Coroutines.Add(co);
			co.Step();
			return co;
		}

		// Stops the owner's coroutines: all (key null), one Coroutine, or the one started with an IEnumerator.
		internal static void StopCoroutines(MonoBehaviour owner, object key)
		{
			foreach (var co in s_Coroutines)
				if (co.m_Owner == owner && (key == null || key == co || key == co.m_Routine)) co.m_Done = true;
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			if (mb.m_Invokes.Count == 0 || mb.m_Destroyed || !mb.gameObject.IsLive) return;
			foreach (var inv in mb.m_Invokes.ToArray())
			{
				if (inv.due > Time.time || !mb.m_Invokes.Contains(inv)) continue;
				if (inv.repeat > 0f) inv.due += inv.repeat; else mb.m_Invokes.Remove(inv);
				Messages.Send(mb, inv.method);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void EndOfFrame()
		{
			foreach (var d in s_Destroys.ToArray())
				if (d.Value <= Time.time) { s_Destroys.Remove(d); d.Key.DestroyNow(); }
			if (s_SceneToLoad != null)
			{
				string scene = s_SceneToLoad;
				s_SceneToLoad = null;
				foreach (var go in GameObject.LiveObjects())
					if (go.transform.parent == null && !go.m_DontDestroyOnLoad) go.DestroyNow();
				// The scene's objects, from its file if it has one (see PrefabFile); they wake once all stand.
				string file = System.IO.Path.Combine(Application.streamingAssetsPath, "Scenes", scene + ".scene.json");
				if (System.IO.File.Exists(file))
				{
					List<GameObject> roots = PrefabFile.LoadScene(file);
					foreach (var root in roots) root.SetTemplate(false);
					foreach (var root in roots) root.RefreshLive();
				}
				SceneName = scene;
				// As in Unity, OnLevelWasLoaded reaches the running behaviours after the new ones woke, before
				// their Start (no build list here: the level index is 0).
				foreach (var mb in s_Behaviours.ToArray()) if (Runs(mb)) Messages.Send(mb, "OnLevelWasLoaded", 0);
				SceneLoaded?.Invoke(scene);
			}
		}
	}
}
