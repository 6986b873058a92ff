/*
 * Builds a static line mesh for a hex grid once, at Start. For every coordinate from -10 to 10 on
 * both axes it takes the hex center from a MapLayout of size 0.5. It then adds three of that
 * hexagon's edges, each as a thin quad of four vertices. CreateHexagonMesh turns every four
 * vertices into two triangles.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapGrid : MonoBehaviour
{
    private MapLayout _layout;

    private int ColStartIdx = -10;
    private int ColEndIdx = 10;
    private int RowStartIdx = -10;
    private int RowEndIdx = 10;

    private float HalfLineWidth = 0.015f;

    void Start ()
    {
        _layout = new MapLayout(0.5f);

        MeshFilter meshFilter = gameObject.GetOrAddComponent<MeshFilter>();
        meshFilter.mesh = CreateHexagonMesh();
        meshFilter.mesh.RecalculateBounds();
    }

    void Update ()
    {
    }

    Mesh CreateHexagonMesh()
    {
        Mesh mesh = new Mesh();
        mesh.name = "Hexagon";

        List<Vector3> vertices = new List<Vector3>();
        // Both loops are inclusive: 21 by 21 hexes with three quads each is 1323 quads, 5292
        // vertices and 7938 triangle indices.
        for (int i = ColStartIdx; i <= ColEndIdx; i++)
        {
            for (int j = RowStartIdx; j <= RowEndIdx; j++)
            {
                AddHexagon(vertices, _layout.HexCenter(new Coord{ x=i, y=j }));
            }
        }

        int num = vertices.Count / 4;
        int[] triangles = new int[num * 6];
        int k = 0;
        // Quad vertices run start-left, start-right, end-right, end-left, so triangles (0,1,2) and
        // (2,3,0) cover it.
        for (int i = 0; i < num; i++)
        {
            int base_idx = 4 * i;
            // #1
            triangles[k++] = base_idx;
            triangles[k++] = base_idx + 1;
            triangles[k++] = base_idx + 2;

            // #2
            triangles[k++] = base_idx + 2;
            triangles[k++] = base_idx + 3;
            triangles[k++] = base_idx;
        }

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles;

        return mesh;
    }

    void AddHexagon(List<Vector3> vertices, Vector3 center)
    {
        Vector3[] poly = _layout.HexVertices;
        AddLine(vertices, center + poly[0], center + poly[1]);
        AddLine(vertices, center + poly[1], center + poly[2]);
        AddLine(vertices, center + poly[2], center + poly[3]);
    }

    void AddLine(List<Vector3> vertices, Vector3 start, Vector3 end)
    {
        Vector3 dir = end - start;
        // Turning the edge 90 degrees in the XZ plane gives its sideways direction; scaled by
        // HalfLineWidth, each line is 0.03 wide.
        Vector3 normalDir = new Vector3(-dir.z, 0, dir.x).normalized * HalfLineWidth;
        vertices.Add(start - normalDir);
        vertices.Add(start + normalDir);
        vertices.Add(end + normalDir);
        vertices.Add(end - normalDir);
    }
}
