// Stand-in for Unity's state-only components: renderers, mesh filter, colliders and physics ray
// tests, particle system, text mesh, audio source and listener. They keep their state, draw and
// sound nothing.
using System;
using System.Collections.Generic;

// NGUI's UICamera stand-in sets the hit under a dragging finger (UICamera.lastHit).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Plugins")]

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		[NonSerialized] bool m_OwnMaterial;	// a clone shares the material and copies it on first use

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_OwnMaterial = false; } }
		// The renderer's own copy of its shared material, made on first use.
		public Material material
		{
			get
			{
				if (m_Material != null && !m_OwnMaterial) { m_Material = new Material(m_Material); m_OwnMaterial = true; }
				return m_Material;
			}
			set { m_Material = value; m_OwnMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		[NonSerialized] bool m_OwnMesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_OwnMesh = false; } }
		// The filter's own copy of its shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && !m_OwnMesh) { m_Mesh = (Mesh)m_Mesh.CloneObject(); m_OwnMesh = true; }
				return m_Mesh;
			}
			set { m_Mesh = value; m_OwnMesh = true; }
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// Distance along the ray to where it enters the collider, or false.
		internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance)
		{
			// Slab test in the collider's local space; the local distance is turned back into world units.
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) { distance = 0f; return false; }
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			float hit = tmin >= 0f ? tmin : tmax;
			if (tmax < tmin || hit < 0f) { distance = 0f; return false; }
			distance = Vector3.Distance(ray.origin, t.TransformPoint(o + d * hit));
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		// Every enabled collider of an active object that the ray meets, in no set order.
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float dist;
				if (c.enabled && c.Intersect(ray, out dist) && dist <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = dist, point = ray.GetPoint(dist) });
			}
			return hits.ToArray();
		}
	}

	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		// Unity's built-in layers; the project's own layer names (its settings are not here) get the
		// next free user layer (8..31) the first time they are asked for, -1 once all are taken.
		public static int NameToLayer(string layerName)
		{
			lock (s_Names)
			{
				int i = s_Names.IndexOf(layerName);
				if (i >= 0 && layerName.Length > 0) return i;
				if (s_Names.Count >= 32 || string.IsNullOrEmpty(layerName)) return -1;
				s_Names.Add(layerName);
				return s_Names.Count - 1;
			}
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			isPlaying = true;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
					ps.isPlaying = true;
		}
		public void Stop() { isPlaying = false; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		float m_StartTime = -1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;

		public void Play() { m_StartTime = clip != null ? Time.time : -1f; }
		public void Stop() { m_StartTime = -1f; }

		// Playing from Play() until the clip's length has passed (for ever when looping).
		public bool isPlaying
		{
			get { return m_StartTime >= 0f && clip != null && (loop || Time.time - m_StartTime < clip.length); }
		}
	}
}
