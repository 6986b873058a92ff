// Stand-in for Unity's Camera: its settings and a simple consistent projection (perspective or
// orthographic, looking along its transform's forward) onto a screen of Screen.width x Screen.height
// (or its target texture). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);

		// Called for each camera after it "renders" (PlayerLoop calls RenderAll once a frame).
		public static CameraCallback onPostRender;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		float m_Aspect = -1f;
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
			set { m_Aspect = value; }
		}
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 FromCameraSpace(Vector3 local) { return transform.position + transform.rotation * local; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = ToCameraSpace(position);
			float hh = HalfHeight, hw = hh * aspect;
			float dx = orthographic ? 1f : c.z;
			if (dx == 0f) dx = 1E-06f;
			return new Vector3((c.x / (hw * dx) + 1f) * 0.5f, (c.y / (hh * dx) + 1f) * 0.5f, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight, hw = hh * aspect;
			float d = orthographic ? 1f : position.z;
			Vector3 c = new Vector3((position.x * 2f - 1f) * hw * d, (position.y * 2f - 1f) * hh * d, position.z);
			return FromCameraSpace(c);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(near, near - transform.position);
		}

		// The frame's render pass: cameras in depth order, each followed by onPostRender.
		internal static void RenderAll()
		{
			var cams = new List<Camera>(Object.FindObjectsOfType<Camera>());
			cams.Sort((a, b) => a.depth.CompareTo(b.depth));
			foreach (Camera c in cams)
				if (c && c.enabled && onPostRender != null) onPostRender(c);
		}
	}
}
