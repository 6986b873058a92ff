/*
 * Builds a sprite mesh shaped as a disc whose lower half is a rounded arc and whose upper half is
 * a square. OnFill looks up the atlas sprite, converts its rectangle to texture coordinates and
 * calls Fill. Fill emits four-vertex quads fanned from the widget centre, taking the arc points
 * from SplitCircle, which halves segments recursively.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconSprite : UISprite {

    public override void OnFill(BetterList<UnityEngine.Vector3> verts, BetterList<UnityEngine.Vector2> uvs, BetterList<UnityEngine.Color32> cols) {
        Texture tex = mainTexture;
        if (tex == null)
            return;

        // The cached sprite is fetched from the atlas by name on first use; with no texture or no
        // sprite, nothing is drawn.
        if (mSprite == null)
            mSprite = atlas.GetSprite(spriteName);
        if (mSprite == null)
            return;

        Rect outer = new Rect(mSprite.x, mSprite.y, mSprite.width, mSprite.height);
        Rect inner = new Rect(mSprite.x + mSprite.borderLeft, mSprite.y + mSprite.borderTop, mSprite.width - mSprite.borderLeft - mSprite.borderRight, mSprite.height - mSprite.borderBottom - mSprite.borderTop);

        outer = NGUIMath.ConvertToTexCoords(outer, tex.width, tex.height);
        inner = NGUIMath.ConvertToTexCoords(inner, tex.width, tex.height);

        // The vertex count before filling is recorded so onPostFill learns where this sprite's
        // vertices begin.
        int offset = verts.size;
        mOuterUV = outer;
        mInnerUV = inner;

        this.Fill(verts, uvs, cols);

        if (onPostFill != null)
            onPostFill(this, offset, verts, uvs, cols);
    }

    private void Fill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) {
        List<Vector3> circle = new List<Vector3>();

        // Two quarter arcs at recursion depth 2 give 12 points each, and two square corners add 6,
        // so 30 points make 10 quads.
        SplitCircle(new Vector3(-1, 0), new Vector3(0, -1), circle, 2);
        SplitCircle(new Vector3(0, -1), new Vector3(1, 0), circle, 2);

        circle.Add(new Vector3(1, 0));
        circle.Add(new Vector3(1, 1));
        circle.Add(new Vector3(0, 1));

        circle.Add(new Vector3(0, 1));
        circle.Add(new Vector3(-1, 1));
        circle.Add(new Vector3(-1, 0));

        Vector4 dr = drawingDimensions;
        Color32 c = drawingColor;

        // Unit points in -1..1 are scaled to half the drawn size around its centre, and UVs are
        // mapped the same way into the outer UV rectangle.
        Vector3 circleCenter = new Vector3((dr.x + dr.z) / 2, (dr.y + dr.w) / 2);
        Vector3 vertScale = new Vector3((dr.z - dr.x) / 2, (dr.w - dr.y) / 2);

        Vector2 uvCenter = mOuterUV.center;
        Vector2 uvScale = new Vector2(mOuterUV.width / 2, mOuterUV.height / 2);

        // Each triple becomes a quad of centre plus three points, so vertices, UVs and colours
        // each grow by four per triple.
        int count = circle.Count / 3;

        for (int i = 0; i < count; i++) {
            verts.Add(circleCenter);
            uvs.Add(uvCenter);

            Vector3 v1 = circle[i * 3];
            Vector3 temp = v1;
            temp.Scale(vertScale);
            verts.Add(temp + circleCenter);
            Vector2 uv1 = v1.xy();
            uv1.Scale(uvScale);
            uvs.Add(uv1 + uvCenter);

            Vector3 v2 = circle[i * 3 + 1];
            temp = v2;
            temp.Scale(vertScale);
            verts.Add(temp + circleCenter);
            uv1 = v2.xy();
            uv1.Scale(uvScale);
            uvs.Add(uv1 + uvCenter);

            Vector3 v3 = circle[i * 3 + 2];
            temp = v3;
            temp.Scale(vertScale);
            verts.Add(temp + circleCenter);
            uv1 = v3.xy();
            uv1.Scale(uvScale);
            uvs.Add(uv1 + uvCenter);

            cols.Add(c);
            cols.Add(c);
            cols.Add(c);
            cols.Add(c);
        }
    }

    private void SplitCircle(Vector3 vertA, Vector3 vertB, List<Vector3> verts, int recCnt) {
        // Normalizing puts the midpoint back on the unit circle.
        Vector3 mid = (vertA + vertB).normalized;

        // Each level doubles the segments, so depth 2 yields 4 triples per quarter arc.
        if (recCnt > 0) {
            SplitCircle(vertA, mid, verts, recCnt - 1);
            SplitCircle(vertB, mid, verts, recCnt - 1);
        } else {
            verts.Add(vertA);
            verts.Add(mid);
            verts.Add(vertB);
        }
    }
}
