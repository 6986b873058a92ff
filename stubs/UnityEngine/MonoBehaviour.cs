// Stand-in for UnityEngine.MonoBehaviour: the life cycle messages (found by reflection, private ones too,
// as Unity does), coroutines and Invoke/InvokeRepeating/CancelInvoke. The frame loop is PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;		// Awake ran
		internal bool m_Started;	// Start ran
		bool m_OnEnabled;			// OnEnable ran without its OnDisable yet
		internal readonly List<PlayerLoop.Invocation> m_Invokes = new List<PlayerLoop.Invocation>();

		// Called when the object's live state (active in the scene) may have changed.
		internal void SetLive(bool live)
		{
			if (live)
			{
				if (!m_Awoken)
				{
					m_Awoken = true;
					PlayerLoop.Register(this);
					Messages.Send(this, "Awake");
					if (m_Destroyed || !m_GameObject.IsLive) return;
				}
				if (m_Enabled && !m_OnEnabled) { m_OnEnabled = true; Messages.Send(this, "OnEnable"); }
			}
			else
			{
				if (m_OnEnabled) { m_OnEnabled = false; Messages.Send(this, "OnDisable"); }
				PlayerLoop.StopCoroutines(this, null);	// Unity stops them when the object goes inactive
			}
		}

		internal void EnabledChanged()
		{
			if (!m_Awoken || m_Destroyed || !m_GameObject.IsLive) return;
			if (m_Enabled && !m_OnEnabled) { m_OnEnabled = true; Messages.Send(this, "OnEnable"); }
			else if (!m_Enabled && m_OnEnabled) { m_OnEnabled = false; Messages.Send(this, "OnDisable"); }
		}

		// On destroy: OnDisable, OnDestroy (if it ever woke), then nothing more runs.
		internal void Dispose()
		{
			if (m_OnEnabled) { m_OnEnabled = false; Messages.Send(this, "OnDisable"); }
			if (m_Awoken) Messages.Send(this, "OnDestroy");
			PlayerLoop.StopCoroutines(this, null);
			m_Invokes.Clear();
			PlayerLoop.Unregister(this);
		}

		// --- coroutines ---
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_Destroyed || m_GameObject == null || !m_GameObject.IsLive)
			{
				PlayerLoop.ReportError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutines(this, routine); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) PlayerLoop.StopCoroutines(this, routine); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null); }

		// --- Invoke: calls a method by name after a delay (and then every repeatRate seconds) ---
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			m_Invokes.Add(new PlayerLoop.Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { m_Invokes.Clear(); }
		public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	// Finds and calls the message methods of behaviours (any access, declared anywhere below MonoBehaviour).
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (s_Cache.TryGetValue(key, out var found)) return found;
			MethodInfo m = null;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
			s_Cache[key] = m;
			return m;
		}

		// Sends a message with no argument; an IEnumerator result (Start, for one) runs as a coroutine.
		internal static void Send(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name, 0);
			if (m == null) return;
			object result = Call(mb, m, null);
			if (result is IEnumerator e && !mb.m_Destroyed) mb.StartCoroutine(e);
		}

		internal static void Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name, 1);
			if (m != null) Call(mb, m, new[] { arg });
		}

		// Like Unity, an exception in a message is reported and the frame goes on.
		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { PlayerLoop.ReportException(e.InnerException ?? e); }
			return null;
		}
	}
}
