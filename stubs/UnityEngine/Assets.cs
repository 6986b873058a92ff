// Stand-in for Unity's asset types (Shader, Material, Texture, Texture2D, RenderTexture, Sprite, Mesh,
// Font, AudioClip, AnimationClip): they keep what is set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Shader.Find never returns null in this stub, while Unity returns null for a name it cannot
	/// find.
	/// </summary>
	public class Shader : Object
	{
		// Shaders are built into the player: any name is found.
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }

		// Properties are named as the shader names them; a property is there once it has been set.
		public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { object v; return m_Props.TryGetValue(name, out v) && v is Color c ? c : default(Color); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { object v; return m_Props.TryGetValue(name, out v) ? v as Texture : null; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		internal override Object CloneObject()
		{
			var m = new Material(this);
			return m;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// The sprite's rectangle in world units around its pivot.
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
				Vector2 center = new Vector2((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit);
				return new Bounds(center, size);
			}
		}

		// pivot is given relative to rect (0..1) as in Unity, kept in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				name = texture != null ? texture.name : "",
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
			};
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); } }
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				foreach (int i in t)
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				m_Triangles = (int[])t.Clone();
				RecalculateBounds();
			}
		}
		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		internal override Object CloneObject()
		{
			var m = new Mesh { name = name };
			m.m_Vertices = m_Vertices; m.m_UV = m_UV; m.m_Colors = m_Colors; m.m_Triangles = m_Triangles; m.bounds = bounds;
			return m;
		}
	}

	public class Font : Object
	{
		// Glyphs go into the font texture in Unity; nothing is drawn here.
		public void RequestCharactersInTexture(string characters, int size) { }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// length is settable here and starts at 0, while Unity's AudioClip.length is read-only and
		/// comes from the clip's audio data.
		/// </summary>
		public float length { get; set; }
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// length is settable here and starts at 1 second, while Unity's AnimationClip.length is
		/// read-only and comes from the clip's contents.
		/// </summary>
		public float length { get; set; } = 1f;
	}
}
