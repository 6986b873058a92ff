using UnityEngine;

/// <summary>
/// Geometry of the hex map: pointy-top hexes of the given size (centre to corner) on the ground
/// plane (x, z). Tile (x, y) sits in row y; odd rows are shifted half a tile to the left, so the
/// upper neighbours of (x, y) are (x - y%2, y+1) and (x - y%2 + 1, y+1).
/// </summary>
public class MapLayout
{
	/// <summary>
	/// Edge i of a hex runs from HexVertices[i] to HexVertices[(i + 1) % 6].
	/// </summary>
	public enum Direction
	{
		Right = 0,
		TopRight = 1,
		TopLeft = 2,
		Left = 3,
		BottomLeft = 4,
		BottomRight = 5,
	}

	/// <summary>
	/// The ground a camera sees, relative to the camera: from near to far along z, with the half
	/// widths at both ends.
	/// </summary>
	public class VisibleArea
	{
		public float near;
		public float far;
		public float nearHalfWidth;
		public float farHalfWidth;
	}

	const float SQRT3 = 1.7320508f;

	private float _size;
	private Vector3[] _hexVertices;

	public MapLayout(float size)
	{
		_size = size;
		// corner i at -30 + 60 * i degrees
		_hexVertices = new Vector3[6];
		for (int i = 0; i < 6; i++)
		{
			float a = (-30f + 60f * i) * Mathf.Deg2Rad;
			_hexVertices[i] = new Vector3(size * Mathf.Cos(a), 0f, size * Mathf.Sin(a));
		}
	}

	// distance between the centres of two neighbours in a row
	public float HexTileWidth { get { return SQRT3 * _size; } }

	// distance between two rows
	public float HexTileHeight { get { return 1.5f * _size; } }

	public Vector3[] HexVertices { get { return _hexVertices; } }

	public Vector3 HexCenter(Coord c)
	{
		float x = HexTileWidth * (c.x - 0.5f * (c.y & 1));
		return new Vector3(x, 0f, HexTileHeight * c.y);
	}

	// the tile whose hex holds this ground point
	public Coord WorldPos2Coord(Vector3 pos)
	{
		int y0 = Mathf.FloorToInt(pos.z / HexTileHeight);
		Coord best = new Coord();
		float bestDis = float.MaxValue;
		for (int y = y0; y <= y0 + 1; y++)
		{
			float fx = pos.x / HexTileWidth + 0.5f * (y & 1);
			int x0 = Mathf.FloorToInt(fx);
			for (int x = x0; x <= x0 + 1; x++)
			{
				Coord c = new Coord(x, y);
				Vector3 d = HexCenter(c) - pos;
				float dis = d.x * d.x + d.z * d.z;
				if (dis < bestDis)
				{
					bestDis = dis;
					best = c;
				}
			}
		}
		return best;
	}

	public static Coord Right(Coord c)
	{
		return new Coord(c.x + 1, c.y);
	}

	public static Coord TopRight(Coord c)
	{
		return new Coord(c.x - (c.y & 1) + 1, c.y + 1);
	}

	/// <summary>
	/// Where the ray through the screen point meets the ground (y = 0); a ray that never comes
	/// down ends at the camera's far plane.
	/// </summary>
	public Vector3 ScreenPos2WorldPos(Camera cam, Vector2 screenPos)
	{
		return GroundHit(cam, cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f)));
	}

	static Vector3 GroundHit(Camera cam, Ray ray)
	{
		if (ray.direction.y < -1E-06f)
		{
			float t = -ray.origin.y / ray.direction.y;
			return ray.origin + ray.direction * t;
		}
		Vector3 far = ray.origin + ray.direction.normalized * cam.farClipPlane;
		far.y = 0f;
		return far;
	}

	static Vector3[] GroundCorners(Camera cam)
	{
		// bottom-left, bottom-right, top-left, top-right of the view
		Vector3[] ret = new Vector3[4];
		for (int i = 0; i < 4; i++)
		{
			Vector3 screen = new Vector3((i & 1) * cam.pixelWidth, (i >> 1) * cam.pixelHeight, 0f);
			ret[i] = GroundHit(cam, cam.ScreenPointToRay(screen));
		}
		return ret;
	}

	/// <summary>
	/// The ground rectangle (x, z) that bounds what the camera sees.
	/// </summary>
	public Rect VisibleRect(Camera cam)
	{
		Vector3[] c = GroundCorners(cam);
		float xMin = c[0].x, xMax = c[0].x, zMin = c[0].z, zMax = c[0].z;
		for (int i = 1; i < 4; i++)
		{
			xMin = Mathf.Min(xMin, c[i].x);
			xMax = Mathf.Max(xMax, c[i].x);
			zMin = Mathf.Min(zMin, c[i].z);
			zMax = Mathf.Max(zMax, c[i].z);
		}
		return new Rect(xMin, zMin, xMax - xMin, zMax - zMin);
	}

	public static VisibleArea CalcRelativeVisibleArea(Camera cam)
	{
		Vector3[] c = GroundCorners(cam);
		Vector3 p = cam.transform.position;
		VisibleArea ret = new VisibleArea();
		ret.near = (c[0].z + c[1].z) * 0.5f - p.z;
		ret.far = (c[2].z + c[3].z) * 0.5f - p.z;
		ret.nearHalfWidth = Mathf.Abs(c[1].x - c[0].x) * 0.5f;
		ret.farHalfWidth = Mathf.Abs(c[3].x - c[2].x) * 0.5f;
		return ret;
	}
}
