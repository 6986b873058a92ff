// Stand-in for UnityEngine.GameObject: name/tag/layer, active state, its components (Transform first),
// the GetComponent family, AddComponent, Find, SendMessage. Placeholder objects (prefabs missing on disk,
// see Resources) add an absent component on GetComponent and fill new components' serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> s_All = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		string m_Tag = "Untagged";
		internal bool m_Template;		// a prefab asset: not in the scene, its behaviours never run
		internal bool m_Placeholder;	// made up for a prefab missing on disk (and its clones)
		internal bool m_DontDestroyOnLoad;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool template)
		{
			this.name = name;
			m_Template = template;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			s_All.Add(this);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (var go in s_All.ToArray()) if (!go.m_Destroyed && !go.m_Template) yield return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public int layer { get; set; }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		// --- activation ---
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
				return !m_Destroyed;
			}
		}
		// Live: active in the scene, so its behaviours run.
		internal bool IsLive { get { return !m_Template && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			RefreshLive();
		}

		// Brings every behaviour of this hierarchy in line with its object's live state (Awake/OnEnable/OnDisable).
		internal void RefreshLive()
		{
			bool live = IsLive;
			foreach (var c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) mb.SetLive(live);
			foreach (var child in m_Transform.m_Children.ToArray()) child.m_GameObject.RefreshLive();
		}

		internal void SetTemplate(bool template)
		{
			if (m_Template == template) return;
			m_Template = template;
			foreach (var child in m_Transform.m_Children) child.m_GameObject.SetTemplate(template);
		}

		// --- components ---
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (m_Placeholder) Placeholders.FillFields(c);
			if (c is MonoBehaviour mb && IsLive) mb.SetLive(true);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal void RemoveComponent(Component c)
		{
			if (c is MonoBehaviour mb) mb.Dispose();
			m_Components.Remove(c);
			c.m_Destroyed = true;
			m_Removed.Add(c.GetType());
		}

		// Types the game took off this object (or its prefab file says it has not): a placeholder does not make them up again.
		internal readonly List<Type> m_Removed = new List<Type>();

		// The form by Type only looks: a placeholder makes up a missing part only for GetComponent<T>,
		// the form views use to reach their widgets (the game checks by Type before it adds a mediator).
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			if (c == null && m_Placeholder && Placeholders.CanAdd(typeof(T)) && !m_Removed.Contains(typeof(T))) c = AddComponent(typeof(T));
			return (T)(object)c;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(false, false); }

		public T GetComponentInChildren<T>()
		{
			T[] all = Collect<T>(true, false);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive); }

		// The first component of a type on this object or a parent, active objects only.
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				foreach (var c in t.m_GameObject.m_Components) if (c is T found) return found;
			}
			return default(T);
		}

		// This object's components of a type, then (depth first) its children's. Inactive children are
		// skipped unless includeInactive (the object asked always counts).
		T[] Collect<T>(bool children, bool includeInactive)
		{
			var list = new List<T>();
			CollectInto(list, children, includeInactive, true);
			return list.ToArray();
		}
		void CollectInto<T>(List<T> list, bool children, bool includeInactive, bool start)
		{
			if (!start && !includeInactive && !m_ActiveSelf) return;
			foreach (var c in m_Components) if (c is T found) list.Add(found);
			if (!children) return;
			foreach (var child in m_Transform.m_Children) child.m_GameObject.CollectInto(list, true, includeInactive, false);
		}

		// --- Find: an active scene object by name, or by path "a/b" from a root ---
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			foreach (var go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (slash < 0) { if (go.name == path) return go; continue; }
				if (go.m_Transform.m_Parent != null || go.name != path.Substring(0, slash)) continue;
				Transform t = go.m_Transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		// --- SendMessage: a method of that name (any access, one or no parameter) on each behaviour ---
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				MethodInfo m = Messages.Find(mb.GetType(), methodName, 1) ?? Messages.Find(mb.GetType(), methodName, 0);
				if (m == null) continue;
				any = true;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					Type pt = m.GetParameters()[0].ParameterType;
					// An argument of another type: logged, that behaviour is not called, as Unity does.
					if (value != null && !pt.IsInstanceOfType(value))
					{
						PlayerLoop.ReportError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": it takes a " + pt.Name + ", not a " + value.GetType().Name);
						continue;
					}
					args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
				}
				Messages.Call(mb, m, args);
			}
			if (!any && options == SendMessageOptions.RequireReceiver)
				PlayerLoop.ReportError("SendMessage " + methodName + " has no receiver on " + name);
		}

		// --- destroy: OnDisable, then OnDestroy, for the whole hierarchy, the parent before its children
		// (which are still there while the parent's OnDestroy runs) ---
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			foreach (var c in m_Components.ToArray())
				if (c != m_Transform && !c.m_Destroyed) RemoveComponent(c);
			foreach (var child in m_Transform.m_Children.ToArray()) child.m_GameObject.DestroyNow();
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			m_Destroyed = true;
			m_Transform.m_Destroyed = true;
			s_All.Remove(this);
		}
	}
}
