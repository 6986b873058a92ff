/*
 * Draws a texture as a 100 by 100 grid of quads and bends part of it to look like a turned page
 * corner. OnFill places the flat grid and derives each UV from the flat position, then passes
 * every vertex through pagetrans. pagetrans leaves points on one side of a fold line untouched. It
 * wraps the rest onto a circle, moving them toward negative z, with arcmove giving the offset
 * along the fold direction and the depth.
 */
using UnityEngine;

public class PageSprite : UITexture {
	/// <summary>
	/// 100 columns by 100 rows gives 10,000 quads, 40,000 vertices per fill.
	/// </summary>
	private const int col = 100;
	private const int row = 100;

	private Vector2 curcorner = Vector2.zero; // uv =1
	private Vector2 oricorner = Vector2.zero; // uv =0
	/// <summary>
	/// x is measured from the left and y down from the top, so 0.9 puts the fold point 10% of the
	/// height above the bottom.
	/// </summary>
	private Vector2 curcornerPercent = new Vector2(0.5f, 0.9f); // uv =1

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Texture tex = mainTexture;
		if (tex == null)
			return;
		
		oricorner = new Vector2(drawingDimensions.z, drawingDimensions.y);
		// With drawingDimensions (0,0,200,100): oricorner is (200,0) and curcorner is (100,10).
		curcorner = new Vector2(drawingDimensions.x + width * curcornerPercent.x, drawingDimensions.y + height *(1-curcornerPercent.y));

		// Cell sizes are computed in floating point: a width of 250 gives cells of 2.5, and the
		// grid spans the full 250 pixels.
		var cellWidth = (float)mWidth / col;
		var cellHeight = (float)mHeight / row;
		var startX = drawingDimensions.x;
		var startY = drawingDimensions.y;
		var uvStartX = 0f;
		var uvStartY = 0f;

		for (int j = 0; j < row; ++j) {
			for (int i = 0; i < col; ++i) {

				// 单个四边形

				// v0
				verts.Add (pagetrans(new Vector3 (startX, startY)));
				// UVs come from the flat grid position, so the texture stays with its vertex after
				// bending.
				uvs.Add (new Vector2 (uvStartX / mWidth, uvStartY / mHeight));
				// Every vertex gets the same opaque green.
				cols.Add (new Color32(0,255,0,255));

				// v1
				verts.Add (pagetrans(new Vector3 (startX + cellWidth, startY)));
				uvs.Add (new Vector2 ((uvStartX + cellWidth) / mWidth, uvStartY / mHeight));
				cols.Add (new Color32(0,255,0,255));

				// v2
				verts.Add (pagetrans(new Vector3 (startX + cellWidth, startY + cellHeight)));
				uvs.Add (new Vector2 ((uvStartX + cellWidth) / mWidth, (uvStartY + cellHeight) / mHeight));
				cols.Add (new Color32(0,255,0,255));

				// v3
				verts.Add (pagetrans(new Vector3 (startX, startY + cellHeight)));
				uvs.Add (new Vector2 (uvStartX / mWidth, (uvStartY + cellHeight) / mHeight));
				cols.Add (new Color32(0,255,0,255));

				startX += cellWidth;
				uvStartX += cellWidth;
			}
			
			startX = drawingDimensions.x;
			uvStartX = 0f;
			
			
			startY += cellHeight;
			uvStartY += cellHeight;
		}

	}

	// 求摆动轨迹
	private Vector2 arcmove(float radius, float dis){
		// Converts distance along the curl into an angle on a circle, returning the offset along
		// the fold direction and the depth below the page.
		var radian = dis / radius;
		return new Vector2 (radius * Mathf.Sin(radian), radius - radius * Mathf.Cos (radian));
	}

	private Vector3 pagetrans(Vector3 originPos)
	{
		var ret = originPos;
		var dir1 = oricorner - curcorner;
		var dir2 = new Vector2 (originPos.x, originPos.y) - curcorner;
		// A point whose direction from curcorner points away from oricorner, or lies on the
		// perpendicular line through curcorner, stays flat.
		if (Vector2.Dot (dir1, dir2) <= 0) {
			ret = originPos;
		} else {
			// 求摆动的半径
			var radius = dir1.magnitude / Mathf.PI;

			// 还原出摆动轨迹中，现在的偏移
			dir1.Normalize ();
			// Example: |dir1| = 100 gives radius ≈ 31.8; a point 50 along gets angle π/2, moves
			// 31.8 along dir1 and sinks 31.8 in z.
			var curdis = Mathf.Abs(Vector2.Dot (dir1, dir2));
			// Projects the point back onto the fold line through curcorner before the arc offset
			// is added.
			var truepos = new Vector2 (originPos.x, originPos.y) - curdis*dir1;
			var swingvec =  arcmove(radius, curdis);
			var finalv2pos = truepos + swingvec.x * dir1;
			ret = new Vector3 (finalv2pos.x, finalv2pos.y, -swingvec.y);
		}
		return ret;
	}
	
}
