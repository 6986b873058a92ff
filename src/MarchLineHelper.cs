using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Geometry of march lines on the ground plane.
/// </summary>
public static class MarchLineHelper
{
	// how much of the route's end the short line shows
	public const float ShortLineLength = 4f;

	/// <summary>
	/// Rounds the corners of a polyline by cutting each inner corner `iterations` times (Chaikin),
	/// a quarter of each segment times `strength` (0..2) from both ends. The ends stay where they are.
	/// </summary>
	public static Vector3[] Smooth(Vector3[] corners, float strength, int iterations)
	{
		if (corners == null || corners.Length < 3)
		{
			return corners == null ? new Vector3[0] : (Vector3[])corners.Clone();
		}
		float cut = Mathf.Clamp(0.25f * strength, 0f, 0.5f);
		List<Vector3> pts = new List<Vector3>(corners);
		for (int it = 0; it < iterations; ++it)
		{
			List<Vector3> next = new List<Vector3>(pts.Count * 2);
			next.Add(pts[0]);
			for (int i = 0; i < pts.Count - 1; ++i)
			{
				Vector3 a = pts[i], b = pts[i + 1];
				if (i > 0)
				{
					next.Add(Vector3.Lerp(a, b, cut));
				}
				if (i < pts.Count - 2)
				{
					next.Add(Vector3.Lerp(a, b, 1f - cut));
				}
			}
			next.Add(pts[pts.Count - 1]);
			pts = next;
		}
		return pts.ToArray();
	}

	/// <summary>
	/// A flat ribbon of the given width along the whole polyline: one quad per segment.
	/// </summary>
	public static Mesh CreateLineMesh(Vector3[] corners, float width)
	{
		return Ribbon(corners, width, "MarchLine");
	}

	/// <summary>
	/// The ribbon of the last ShortLineLength of the polyline.
	/// </summary>
	public static Mesh CreateLineMeshShort(Vector3[] corners, float width)
	{
		List<Vector3> tail = new List<Vector3>();
		float left = ShortLineLength;
		int i = corners.Length - 1;
		if (i >= 0)
		{
			tail.Add(corners[i]);
		}
		for (; i > 0 && left > 0f; --i)
		{
			Vector3 seg = corners[i - 1] - corners[i];
			float len = seg.magnitude;
			if (len >= left)
			{
				tail.Add(corners[i] + seg * (left / len));
				left = 0f;
			}
			else
			{
				tail.Add(corners[i - 1]);
				left -= len;
			}
		}
		tail.Reverse();
		return Ribbon(tail.ToArray(), width, "MarchLineShort");
	}

	static Mesh Ribbon(Vector3[] corners, float width, string name)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		float half = width * 0.5f;
		float along = 0f;
		for (int i = 0; i + 1 < corners.Length; ++i)
		{
			Vector3 a = corners[i], b = corners[i + 1];
			Vector3 dir = b - a;
			float len = dir.magnitude;
			if (len <= 0f)
			{
				continue;
			}
			// sideways on the ground
			Vector3 side = new Vector3(-dir.z, 0f, dir.x).normalized * half;
			int v = vertices.Count;
			vertices.Add(a - side);
			vertices.Add(a + side);
			vertices.Add(b + side);
			vertices.Add(b - side);
			uvs.Add(new Vector2(0f, along));
			uvs.Add(new Vector2(1f, along));
			uvs.Add(new Vector2(1f, along + len));
			uvs.Add(new Vector2(0f, along + len));
			along += len;
			triangles.Add(v); triangles.Add(v + 1); triangles.Add(v + 2);
			triangles.Add(v); triangles.Add(v + 2); triangles.Add(v + 3);
		}
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
}
