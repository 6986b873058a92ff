/*
 * Draws an atlas sprite as a disc: the sprite's atlas rect is converted to UV space, a unit circle
 * is split into sixteen arc segments, and each segment is emitted as a quad made of the centre
 * plus three arc points. The points are mapped onto the drawing rectangle and onto the ellipse
 * inscribed in the outer UV rect. When the sprite type is Filled, Scissor then rebuilds that
 * geometry, keeping only the part on one side of a straight line placed by the fill amount. OnFill
 * must set mOuterUV before Fill runs, because Fill and Scissor both read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CircleSprite : UISprite
{
    /// <summary>
    /// Fills the shared NGUI buffers. It returns with nothing added when there is no texture or
    /// when the sprite name does not resolve in the atlas. The atlas lookup is cached in mSprite.
    /// </summary>
    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
		Texture tex = mainTexture;
		if (tex == null) return;
		if (mSprite == null) mSprite = atlas.GetSprite(spriteName);
		if (mSprite == null) return;

		// Pixel rect of the whole sprite, converted below to 0..1 texture coordinates by dividing
		// by the texture size.
		Rect outer = new Rect(mSprite.x, mSprite.y, mSprite.width, mSprite.height);
		// Inner rect shrinks by each border on its side, e.g. a 64-wide sprite with 8-pixel left
		// and right borders gives a 48-wide inner rect.
		Rect inner = new Rect(mSprite.x + mSprite.borderLeft, mSprite.y + mSprite.borderTop,
			mSprite.width - mSprite.borderLeft - mSprite.borderRight,
			mSprite.height - mSprite.borderBottom - mSprite.borderTop);

		outer = NGUIMath.ConvertToTexCoords(outer, tex.width, tex.height);
		inner = NGUIMath.ConvertToTexCoords(inner, tex.width, tex.height);

		// Vertex count before this widget adds anything, passed to onPostFill so listeners can
		// find where this sprite's vertices start.
		int offset = verts.size;

		mOuterUV = outer;
		mInnerUV = inner;
		this.Fill(verts, uvs, cols);

		if (onPostFill != null)
			onPostFill(this, offset, verts, uvs, cols);
    }

    private void Fill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        // Four unit points at 90-degree steps; each pair of neighbours bounds one quarter of the
        // circle.
        Vector3[] vertsOnCircle =
        {
            new Vector3(-1, 0),
            new Vector3(0, -1),
            new Vector3(1, 0),
            new Vector3(0, 1),
        };

        List<Vector3> vertList = new List<Vector3>();
        // With two levels of splitting each quarter becomes four 22.5-degree arcs of three points,
        // so vertList ends with 48 points and the loop below builds 16 segments.
        int splitCnt = 2;
        SplitCircle(vertsOnCircle[0], vertsOnCircle[1], vertList, splitCnt);
        SplitCircle(vertsOnCircle[1], vertsOnCircle[2], vertList, splitCnt);
        SplitCircle(vertsOnCircle[2], vertsOnCircle[3], vertList, splitCnt);
        SplitCircle(vertsOnCircle[0], vertsOnCircle[3], vertList, splitCnt);

        Vector4 drawingDim = drawingDimensions;
        Color32 color = drawingColor;

        // drawingDimensions holds left, bottom, right, top; its centre and half-extents map the
        // unit circle onto it, e.g. (-50,-50,50,50) gives centre (0,0) and scale (50,50), so
        // (0,-1) lands at (0,-50).
        Vector3 centerPos = new Vector3((drawingDim.x + drawingDim.z) / 2, (drawingDim.y + drawingDim.w) / 2);
        Vector3 scale = new Vector3((drawingDim.z - drawingDim.x) / 2, (drawingDim.w - drawingDim.y) / 2);
        // UVs use the same mapping against the outer UV rect, so the point (1,0) samples the
        // middle of that rect's right edge.
        Vector2 uvCenter = mOuterUV.center;
        Vector2 uvScale = new Vector2(mOuterUV.width / 2, mOuterUV.height / 2);



        int triCnt = vertList.Count / 3;
        for (int i = 0; i < triCnt; ++i)
        {
            // Each segment is a quad: the centre first, then three consecutive arc points, with
            // one colour per vertex; Scissor relies on this four-vertex stride.
            verts.Add(centerPos);
            uvs.Add(uvCenter);

            Vector3 posA = vertList[i * 3];
            Vector3 posAScale = posA;
            posAScale.Scale(scale);
            verts.Add(posAScale + centerPos);
            Vector2 uvA = posA.xy();
            uvA.Scale(uvScale);
            uvs.Add(uvA + uvCenter);


            Vector3 posB = vertList[i * 3 + 1];
            Vector3 posBScale = posB;
            posBScale.Scale(scale);
            verts.Add(posBScale + centerPos);
            Vector2 uvB = posB.xy();
            uvB.Scale(uvScale);
            uvs.Add(uvB + uvCenter);

            Vector3 posC = vertList[i * 3 + 2];
            Vector3 posCScale = posC;
            posCScale.Scale(scale);
            verts.Add(posCScale + centerPos);
            Vector2 uvC = posC.xy();
            uvC.Scale(uvScale);
            uvs.Add(uvC + uvCenter);

            cols.Add(color);
            cols.Add(color);
            cols.Add(color);
            cols.Add(color);
        }


        // Only Filled sprites are clipped; other types keep the full disc.
        if (type == Type.Filled)
        {
            Scissor(verts, uvs, cols, mFillDirection);
        }
    }


    /// <summary>
    /// Rebuilds the quads in place. Below 0.001 everything is cleared, from 0.001 up to just under
    /// 1 each segment is clipped against a line, and at 1 or more the buffers are left untouched.
    /// </summary>
    private void Scissor(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, FillDirection fd)
    {
        if (mFillAmount < 0.001f)
        {
            verts.Clear();
            uvs.Clear();
            cols.Clear();
            return;
        }

        if (mFillAmount < 1f)
        {
            // The current vertices and UVs are copied out first because the same buffers are
            // cleared and refilled with the clipped result.
            BetterList<Vector3> vertsTmp = new BetterList<Vector3>();
            BetterList<Vector2> uvsTmp = new BetterList<Vector2>();

            {
                int size = verts.size;
                for (int i = 0; i < size; ++i)
                {
                    vertsTmp.Add(verts[i]);
                }

                size = uvs.size;
                for (int i = 0; i < size; ++i)
                {
                    uvsTmp.Add(uvs[i]);
                }
            }
            verts.Clear();
            uvs.Clear();
            cols.Clear();

            Vector4 dimension = drawingDimensions;

            Vector3 lineStart = Vector3.zero;
            Vector2 uvStart = Vector2.zero;
            Predicate<Vector3> belowLine = null;
            Func<Vector3, Vector3, Vector2, Vector2, KeyValuePair<Vector3, Vector2>> crossLine = null;
            if (fillDirection == FillDirection.Vertical)
            {
                // Vertical fill puts a horizontal line at bottom + height × amount (1 − amount
                // when inverted), through the horizontal centre; with y from -50 to 50 and amount
                // 0.25 the line sits at y = -25.
                lineStart = new Vector3((dimension.x + dimension.z) / 2, dimension.y + (dimension.w - dimension.y) * (mInvert ? 1 - mFillAmount : mFillAmount));
                // uvStart maps lineStart linearly from the drawing rect into the outer UV rect,
                // giving the UV for the point every kept quad starts from.
                uvStart = new Vector2(
                    mOuterUV.xMin + (lineStart.x - dimension.x) / (dimension.z - dimension.x) * mOuterUV.width,
                    mOuterUV.yMin + (lineStart.y - dimension.y) / (dimension.w - dimension.y) * mOuterUV.height
                    );
                // belowLine marks vertices on the kept side: at or under the line normally, at or
                // over it when inverted.
                if (mInvert)
                    belowLine = v => v.y >= lineStart.y;
                else
                    belowLine = v => v.y <= lineStart.y;

                crossLine = (v0, v1, uv0, uv1) =>
                    {
                        // lerpFactor is the fraction of the v0-to-v1 step at which the line is
                        // reached. With v0.y = -40, v1.y = -20 and the line at -25 it is 15 / 20 =
                        // 0.75, and both position and UV are interpolated by it.
                        float lerpFactor = Mathf.Abs(v0.y - lineStart.y) / Mathf.Abs(v1.y - v0.y);
                        Vector3 vLerp = new Vector3();
                        vLerp.x = Mathf.Lerp(v0.x, v1.x, lerpFactor);
                        vLerp.y = Mathf.Lerp(v0.y, v1.y, lerpFactor);
                        vLerp.z = Mathf.Lerp(v0.z, v1.z, lerpFactor);

						Vector2 uvLerp = new Vector2();
						uvLerp.x = Mathf.Lerp(uv0.x, uv1.x, lerpFactor);
						uvLerp.y = Mathf.Lerp(uv0.y, uv1.y, lerpFactor);

						return new KeyValuePair<Vector3, Vector2>(vLerp, uvLerp);
                    };
            }
            else if (fillDirection == FillDirection.Horizontal)
            {
                // Horizontal fill mirrors the vertical case, using a vertical line at left + width
                // × amount through the vertical centre.
                lineStart = new Vector3(dimension.x + (dimension.z - dimension.x) * (mInvert ? 1 - mFillAmount : mFillAmount), (dimension.y + dimension.w) / 2);
                uvStart = new Vector2(
                    mOuterUV.xMin + (lineStart.x - dimension.x) / (dimension.z - dimension.x) * mOuterUV.width,
                    mOuterUV.yMin + (lineStart.y - dimension.y) / (dimension.w - dimension.y) * mOuterUV.height
                    );
                if (mInvert)
                    belowLine = v => v.x >= lineStart.x;
                else
                    belowLine = v => v.x <= lineStart.x;

                crossLine = (v0, v1, uv0, uv1) =>
                    {
                        float lerpFactor = Mathf.Abs(v0.x - lineStart.x) / Mathf.Abs(v1.x - v0.x);
                        Vector3 vLerp = new Vector3();
                        vLerp.x = Mathf.Lerp(v0.x, v1.x, lerpFactor);
                        vLerp.y = Mathf.Lerp(v0.y, v1.y, lerpFactor);
                        vLerp.z = Mathf.Lerp(v0.z, v1.z, lerpFactor);

                        Vector2 uvLerp = new Vector2();
                        uvLerp.x = Mathf.Lerp(uv0.x, uv1.x, lerpFactor);
                        uvLerp.y = Mathf.Lerp(uv0.y, uv1.y, lerpFactor);

                        return new KeyValuePair<Vector3, Vector2>(vLerp, uvLerp);

                    };
            }
            else
            {
                // Other directions log an error; the buffers were already cleared above, so the
                // sprite draws nothing.
                DebugLogger.LogError("Circle Sprite NOT support " + fillDirection.ToString() + " now!");
                return;
            }

            // Every rebuilt vertex takes drawingColor, so the colour buffer keeps the same length
            // as the other two.
            Action<Vector3, Vector2> addPoint = (v, uv)=>
                {
                    verts.Add(v);
                    uvs.Add(uv);
                    cols.Add(drawingColor);
                };

            int vertCnt = vertsTmp.size;
            // Starting at 1 with a stride of 4 skips each quad's centre and reads its three arc
            // points.
            for (int i = 1; i < vertCnt; i += 4)
            {
                Vector3 v0 = vertsTmp[i];
                Vector3 v1 = vertsTmp[i + 1];
                Vector3 v2 = vertsTmp[i + 2];
                Vector2 uv0 = uvsTmp[i];
                Vector2 uv1 = uvsTmp[i + 1];
                Vector2 uv2 = uvsTmp[i + 2];

                bool b01 = belowLine(v0);
                bool b10 = belowLine(v1);
                bool b12 = belowLine(v2);

                // The eight in/out combinations of the three arc points are handled one by one.
                // Every emitted quad starts at lineStart, and where only three distinct points
                // remain the last one is repeated to keep four vertices per quad.
                if (b01 && b10 && b12)
                {
                    addPoint(lineStart, uvStart);
                    addPoint(v0, uv0);
                    addPoint(v1, uv1);
                    addPoint(v2, uv2);
                }
                else if (!b01 && !b10 && !b12) { }
                else if (b01 && !b10 && !b12)
                {
                    KeyValuePair<Vector3, Vector2> cross10 = crossLine(v0, v1, uv0, uv1);

                    addPoint(lineStart, uvStart);
                    addPoint(v0, uv0);
                    addPoint(cross10.Key, cross10.Value);
                    addPoint(cross10.Key, cross10.Value);
                }
                else if (b01 && b10 && !b12)
                {
                    KeyValuePair<Vector3, Vector2> cross12 = crossLine(v1, v2, uv1, uv2);

                    addPoint(lineStart, uvStart);
                    addPoint(v0, uv0);
                    addPoint(v1, uv1);
                    addPoint(cross12.Key, cross12.Value);
                }
                else if (!b01 && b10 && b12)
                {
                    KeyValuePair<Vector3, Vector2> cross01 = crossLine(v0, v1, uv0, uv1);

                    addPoint(lineStart, uvStart);
                    addPoint(cross01.Key, cross01.Value);
                    addPoint(v1, uv1);
                    addPoint(v2, uv2);
                }
                else if (!b01 && !b10 && b12)
                {
                    KeyValuePair<Vector3, Vector2> cross21 = crossLine(v1, v2, uv1, uv2);

                    addPoint(lineStart, uvStart);
                    addPoint(cross21.Key, cross21.Value);
                    addPoint(v2, uv2);
                    addPoint(v2, uv2);
                }
                else if (!b01 && b10 && !b12)
                {
                    KeyValuePair<Vector3, Vector2> cross01 = crossLine(v0, v1, uv0, uv1);
                    KeyValuePair<Vector3, Vector2> cross12 = crossLine(v1, v2, uv1, uv2);

                    addPoint(lineStart, uvStart);
                    addPoint(cross01.Key, cross01.Value);
                    addPoint(v1, uv1);
                    addPoint(cross12.Key, cross12.Value);
                }
                else if (b01 && !b10 && b12)
                {
                    // Only the middle point is outside, so the kept area splits in two and two
                    // quads are emitted, one on each side of it.
                    KeyValuePair<Vector3, Vector2> cross01 = crossLine(v0, v1, uv0, uv1);
                    KeyValuePair<Vector3, Vector2> cross12 = crossLine(v1, v2, uv1, uv2);

                    addPoint(lineStart, uvStart);
                    addPoint(v0, uv0);
                    addPoint(cross01.Key, cross01.Value);
                    addPoint(cross01.Key, cross01.Value);

                    addPoint(lineStart, uvStart);
                    addPoint(cross12.Key, cross12.Value);
                    addPoint(v2, uv2);
                    addPoint(v2, uv2);
                }
            }
        }
    }


    /// <summary>
    /// Recursively halves the arc from vertA to vertB; midPole is the normalized sum, so it lies on
    /// the unit circle halfway between them. At depth zero it appends the triple start, midpoint,
    /// end, and each level doubles the number of triples, so depth 2 appends four.
    /// </summary>
    private void SplitCircle(Vector3 vertA, Vector3 vertB, List<Vector3> verts, int recCnt)
    {
        Vector3 midPole = (vertA + vertB).normalized;
        if (recCnt > 0)
        {
            SplitCircle(vertA, midPole, verts, recCnt - 1);
            SplitCircle(vertB, midPole, verts, recCnt - 1);
        }
        else
        {
            verts.Add(vertA);
            verts.Add(midPole);
            verts.Add(vertB);
        }
    }
}
