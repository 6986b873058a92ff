/*
 * Fills a sprite from stored polygons whose points are fractions of the widget, splitting each
 * polygon into quads and triangles. Every change to the polygon list calls MarkAsChanged so the
 * mesh is rebuilt. FillTriangles feeds each polygon to FillPolygon. FillPolygon walks forward to a
 * start vertex and emits one piece, a quad or a triangle. It then removes the used vertices from
 * an index list and calls itself on what remains. Each recursive step removes at least one index,
 * so the recursion ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PolygonSprite : TriangleSprite
{
	private static int MAX_COMPLEX_FACTOR = 10;											// 一个点最大的NGON数，当一个点既是最左点也是最上点时，会产生死循环

	private List<List<Vector2>> _polygons = new List<List<Vector2>>();

	public void AddPolygon (List<Vector2> polygon)
	{
		_polygons.Add (polygon);
		this.MarkAsChanged ();
	}

	public void Clear ()
	{
		_polygons.Clear ();
		this.MarkAsChanged ();
	}
	
	public void ClearAndAddPolygon (List<Vector2> polygon)
	{
		_polygons.Clear ();
		_polygons.Add (polygon);
		this.MarkAsChanged ();
	}
	
	/// <summary>
	/// True when p1→p2→p3 turns counterclockwise: (0,0),(1,0),(1,1) gives a cross product of 1.
	/// </summary>
	private bool IsReflexAngle (Vector2 p1, Vector2 p2, Vector2 p3)				// 垂直于纸面外
	{
		var a = p2 - p1;
		var b = p3 - p2;
		
		var result = a.x * b.y - b.x * a.y;
		
		return result > 0;
	}

	public override void FillTriangles (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		FillPolygons (verts, uvs, cols);
	}

	private void FillPolygons (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		foreach (var polygon in this._polygons)
		{
			FillPolygon (verts, uvs, cols, polygon);
		}
	}

	private int GetNextIndex (BetterList<int> indices, int idx)
	{
		// Wraps with modulo: with 5 indices, 6 maps to position 1.
		if (idx >= indices.size)
		{
			idx %= indices.size;
		}

		return indices [idx];
	}

	private void FillPolygon (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, List<Vector2> polygon, BetterList<int> indices = null)
	{
		if (polygon.Count < 3 || (indices != null && indices.size < 3)) 							// 不能构成多边形
		{
			return;
		}

		// On the first call the index list covers every point in order; recursive calls pass the
		// shrinking list.
		if (indices == null) 																		// 生成初始索引
		{
			indices = new BetterList<int> ();
			for (var i = 0; i < polygon.Count; ++i) 
			{
				indices.Add (i);
			}
		}

		var firstPointInPolygon = 0;																// 指向最左点的指引

		var index1 = indices [0];
		var index2 = indices [1];
		var index3 = indices [2];

		var findFixLeftmost = -1;

		var ngonLoopCount = 0;
		// Advances at most MAX_COMPLEX_FACTOR steps, then uses whatever triple it stopped on.
		while (IsReflexAngle (polygon [index1], polygon [index2], polygon [index3]))				// 找到最左边的点：左转比右转多的点
		{
			++firstPointInPolygon;

			index1 = GetNextIndex(indices, firstPointInPolygon);
			index2 = GetNextIndex(indices, firstPointInPolygon + 1);
			index3 = GetNextIndex(indices, firstPointInPolygon + 2);

			++ngonLoopCount;
			if (ngonLoopCount >= MAX_COMPLEX_FACTOR)													// 比如一个点既是最上点，又是最左边的点，死循环
			{
				break;
			}
		}

		// Taken three past firstPointInPolygon, wrapping: the vertex after index3.
		findFixLeftmost = GetNextIndex (indices, firstPointInPolygon + 3);							// 找到合理正确的下一个点

		if (indices.size == 3)
		{
			FillTriangle (verts, uvs, cols, polygon [index1], polygon [index2], polygon [index3]);		// 三个点的多边形，已经足够简单
		}
		else if (!IsReflexAngle (polygon [index2], polygon [index3], polygon [findFixLeftmost])) 	// 左边的点是逼仄房（angle小于180），建立独立的四方形多边形
		{
			// The quad uses the start point, the two following points and the one after them.
			FillQuard (verts, uvs, cols, polygon [index1], polygon [index2], polygon [index3], polygon [findFixLeftmost]); // 绘制一个独立的四边形
			
			// With exactly four indices the quad covers them all, so nothing is left to fill.
			if (indices.size > 4)
			{
				// BetterList.Remove removes by value; the values are point indices, which are
				// unique.
				indices.Remove(index2);
				indices.Remove(index3);
				FillPolygon(verts, uvs, cols, polygon, indices);
			}

		}
		else 																						// 左边的点是宽敞的(angle大于180)，建立独立的三角形多边形
		{
			FillTriangle (verts, uvs, cols, polygon [index1], polygon [index2], polygon [index3]);
			
			// Only the middle vertex is cut away, so the polygon loses one point per triangle.
			indices.Remove(index2);
			FillPolygon (verts, uvs, cols, polygon, indices);
		}
	}

}
