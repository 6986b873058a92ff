using UnityEngine;

/// <summary>
/// Builds simple meshes.
/// </summary>
public static class MeshHelper
{
    // Segments of a full circle; a fan gets its share of them, at least one.
    public const int CIRCLE_SEGMENTS = 64;

    /// <summary>
    /// A fan (pie slice) of the given radius around the origin: it starts at the top and runs clockwise
    /// over fillRate (0..1) of the circle. Vertex 0 is the centre; the uvs map the circle onto the square
    /// of side uvWidth around uvCenter. Triangles wind clockwise.
    /// </summary>
    public static void CreateFan(float radius, float fillRate, Vector2 uvCenter, float uvWidth,
                                 out Vector3[] verts, out Vector2[] uvs, out int[] triangles)
    {
        fillRate = Mathf.Clamp01(fillRate);
        int segments = Mathf.CeilToInt(fillRate * CIRCLE_SEGMENTS);
        verts = new Vector3[segments == 0 ? 1 : segments + 2];
        uvs = new Vector2[verts.Length];
        triangles = new int[segments * 3];

        verts[0] = Vector3.zero;
        uvs[0] = uvCenter;
        if (segments == 0)
            return;

        float sweep = fillRate * 2f * Mathf.PI;
        for (int i = 0; i <= segments; i++)
        {
            float angle = Mathf.PI * 0.5f - sweep * i / segments;
            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);
            verts[i + 1] = new Vector3(x * radius, y * radius, 0f);
            uvs[i + 1] = new Vector2(uvCenter.x + x * uvWidth * 0.5f, uvCenter.y + y * uvWidth * 0.5f);
        }
        for (int i = 0; i < segments; i++)
        {
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }
    }
}
