/*
 * Replaces the sprite's mesh fill with shapes built from points given as fractions of the widget.
 * OnFill resolves the atlas sprite and stores its outer and inner UV rectangles. It then calls the
 * virtual FillTriangles and finally onPostFill with the first new vertex index. By default
 * FillTriangles draws one triangle from p1..p3. FillQuard maps each point across drawingDimensions
 * and drawingUVs or, once CustomUVs is set, a sub-rectangle of them. Each shape adds exactly four
 * vertices, UVs and colours.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TriangleSprite : UISprite
{
	public Vector2 p1;
	public Vector2 p2;
	public Vector2 p3;
	public Vector2 p4;

	private bool _usingCustomUVs;
	private Vector4 _customUVs;

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Texture tex = mainTexture;
		if (tex == null) 
		{
			return;
		}

		if (mSprite == null)
		{
			mSprite = atlas.GetSprite (spriteName);
		}
		if (mSprite == null)
		{
			return;
		}
		Rect outerRect = new Rect ((float)mSprite.x, (float)mSprite.y, (float)mSprite.width, (float)mSprite.height);
		// Inner rectangle leaves out the sprite's four borders.
		Rect innerRect = new Rect ((float)(mSprite.x + mSprite.borderLeft), (float)(mSprite.y + mSprite.borderTop), (float)(mSprite.width - mSprite.borderLeft - mSprite.borderRight), (float)(mSprite.height - mSprite.borderBottom - mSprite.borderTop));
		outerRect = NGUIMath.ConvertToTexCoords (outerRect, tex.width, tex.height);
		innerRect = NGUIMath.ConvertToTexCoords (innerRect, tex.width, tex.height);
		// Vertex count before filling, passed to onPostFill as the start of this widget's
		// vertices.
		var i = verts.size;
		this.mOuterUV = outerRect;
		this.mInnerUV = innerRect;
		this.FillTriangles (verts, uvs, cols);
		if (this.onPostFill != null)
		{
			this.onPostFill (this, i, verts, uvs, cols);
		}
	}

	public virtual void FillTriangles (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		this.FillTriangle (verts, uvs, cols, p1, p2, p3);
	}

	/// <summary>
	/// Fractions (xMin, yMin, xMax, yMax) of the drawing UVs; used by every later fill.
	/// </summary>
	public Vector4 CustomUVs
	{
		set
		{
			_customUVs = value;
			_usingCustomUVs = true;
		}
	}

	protected void FillQuard (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
	{
		var newVertDimension = this.drawingDimensions;
		var newVertUV = this.drawingUVs;
		if (_usingCustomUVs)
		{
			// drawingUVs (0.2,0.4,0.6,0.8) with custom (0.5,0,1,1) gives (0.4,0.4,0.6,0.8).
			newVertUV = new Vector4(
				Mathf.Lerp(newVertUV.x, newVertUV.z, _customUVs.x),
				Mathf.Lerp(newVertUV.y, newVertUV.w, _customUVs.y),
				Mathf.Lerp(newVertUV.x, newVertUV.z, _customUVs.z),
				Mathf.Lerp(newVertUV.y, newVertUV.w, _customUVs.w));
		}
		var newVertColor = this.drawingColor;
		var newVerts = new[]{new Vector3(point1.x, point1.y), new Vector3(point2.x, point2.y), new Vector3(point3.x, point3.y), new Vector3(point4.x, point4.y)};
		foreach (var point in newVerts)
		{
			// Mathf.Lerp clamps, so points outside 0..1 land on the edge; (0.5,0) on dimensions
			// (-50,-50,50,50) lands at (0,-50).
			verts.Add(new Vector3(Mathf.Lerp(newVertDimension.x, newVertDimension.z, point.x), Mathf.Lerp(newVertDimension.y, newVertDimension.w, point.y)));
			uvs.Add(new Vector2(Mathf.Lerp(newVertUV.x, newVertUV.z, point.x), Mathf.Lerp(newVertUV.y, newVertUV.w, point.y)));
		}
		cols.Add(newVertColor);
		cols.Add(newVertColor);
		cols.Add(newVertColor);
		cols.Add(newVertColor);
	}


	protected void FillTriangle (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Vector2 point1, Vector2 point2, Vector2 point3)
	{
		// Repeating point2 makes a quad with two equal corners, so a triangle still adds four
		// vertices.
		FillQuard (verts, uvs, cols, point1, point2, point2, point3);
	}
	
}
