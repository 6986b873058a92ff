/*
 * Draws a six-axis property chart as a filled polygon inside a unit square. Each of the six
 * properties moves one hexagon corner toward the center, and FillTriangles fans six triangles from
 * the center through the moved corners.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopPropertySprite : PolygonSprite
{
    /// <summary>
    /// Each corner computed from it lies 0.5 from the center (0.433² + 0.25² ≈ 0.25), so the six
    /// corners form a regular hexagon touching the top and bottom edges.
    /// </summary>
    const float rdotsquare3 = 0.433f;

    List<Vector2> propPoints = new List<Vector2>();

    static List<Vector2> _fullPropPoints;
    static TroopPropertySprite()
    {
        List<Vector2> tmp = new List<Vector2>();

        tmp.Add(new Vector2(0.5f, 0));
        tmp.Add(new Vector2(0.5f - rdotsquare3, 0.25f));
        tmp.Add(new Vector2(0.5f - rdotsquare3, 0.75f));
        tmp.Add(new Vector2(0.5f, 1));
        tmp.Add(new Vector2(0.5f + rdotsquare3, 0.75f));
        tmp.Add(new Vector2(0.5f + rdotsquare3, 0.25f));

        _fullPropPoints = tmp;
    }

    private static Vector2 _centerPoint = new Vector2(0.5f, 0.5f);

    float[] _properties;

    public void SetProperties(float[] properties)
    {
        _properties = properties;

        UpdatePolygon();
    }

    public void UpdatePolygon()
    {
        // Any array that does not have exactly six values is ignored, and the previous polygon
        // stays as it was.
        if (_properties == null || _properties.Length != 6)
        {
            return;
        }
        propPoints.Clear();

        for (int i = 0; i < 6; i++)
        {
            var pt = _fullPropPoints[i];
            // Mathf.Lerp clamps its factor to 0..1. A property of 0 collapses a corner to the
            // center and 1 reaches the full corner. For example, 0.5 on corner 0 gives (0.5,
            // 0.25).
            var newPt = new Vector2(Mathf.Lerp(_centerPoint.x, pt.x, _properties[i]), Mathf.Lerp(_centerPoint.y, pt.y, _properties[i]));
            propPoints.Add(newPt);
        }

        MarkAsChanged();
    }

    public override void FillTriangles(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        if (propPoints.Count != 6)
        {
            return;
        }

        for (int i = 0; i < 6; i++)
        {
            // The last triangle wraps back to the first corner to close the fan.
            if (i == 5)
            {
                FillTriangle(verts, uvs, cols, _centerPoint, propPoints[i], propPoints[0]);
            }
            else
            {
                FillTriangle(verts, uvs, cols, _centerPoint, propPoints[i], propPoints[i + 1]);
            }
        }
    }
}
