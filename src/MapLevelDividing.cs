/*
 * Draws translucent vertical strips along the hex sides where two neighbouring tiles share a camp
 * but differ in level, inside the rectangle set by xMin, yMin, width and height.
 * LevelDividingCoords reads each tile of that rectangle and two of its neighbours from the map
 * proxy, and records every qualifying side as a local coordinate, a direction and a camp.
 * CreateMesh turns each record into one quad through Append, and Init puts the result on the
 * object's MeshFilter. The rectangle fields must be set before Init; with the default width or
 * height of -1 no sides are found and the mesh is empty.
 */
using System.Collections.Generic;


using UnityEngine;

public class MapLevelDividing : MonoBehaviour
{
    /// <summary>
    /// Passed as the second argument to GetTile, one instance per lookup position, so the tile and
    /// its two neighbours each get their own object in an iteration.
    /// </summary>
    private MapTileVO reused_var_left = new MapTileVO();
    private MapTileVO reused_var_right = new MapTileVO();
    private MapTileVO reused_var_top = new MapTileVO();

    public MapLayout layout;
    public int xMin = -1;
    public int width = -1;
    public int yMin = -1;
    public int height = -1;
    public Vector3 offset = Vector3.zero;

    /// <summary>
    /// Strip colours indexed by camp, all but the last at one-third alpha; a camp outside 0 to 4
    /// throws when Append looks it up.
    /// </summary>
    private Color[] campDividingColor = new Color[] { new Color(0.4392157f, 0.8862745f, 1f, 0.33333334f), new Color(0.45882353f, 1f, 0.4392157f, 0.33333334f), new Color(1f, 0.8901961f, 0.4392157f, 0.33333334f), new Color(0.62352943f, 1f, 0.4392157f, 0.33333334f), Color.white };

    public MapLevelDividing()
    {
    }

    /// <summary>
    /// Adds one quad on the hex side between corners index and index+1, wrapping from 5 to 0, with
    /// its top edge raised 0.6 on y. Four vertices, UVs and colours are added together so that the
    /// three lists stay in step.
    /// </summary>
    private void Append(List<Vector3> vertices, List<Vector2> uvs, List<Color> cols, Coord coord, MapLayout.Direction dxt, int camp)
    {
        Vector3 vector = new Vector3(0f, 0.6f, 0f);
        Vector3 vector2 = this.layout.HexCenter(coord);
        int index = (int) dxt;
        int num2 = (index + 1) % 6;
        Vector2 item = new Vector2(0f, 0f);
        Vector2 vector4 = new Vector2(1f, 0f);
        Vector2 vector3 = new Vector2(1f, 1f);
        Vector2 vector5 = new Vector2(0f, 1f);
        vertices.Add(this.layout.HexVertices[index] + vector2);
        vertices.Add(this.layout.HexVertices[num2] + vector2);
        vertices.Add((this.layout.HexVertices[num2] + vector2) + vector);
        vertices.Add((this.layout.HexVertices[index] + vector2) + vector);
        uvs.Add(item);
        uvs.Add(vector4);
        uvs.Add(vector3);
        uvs.Add(vector5);
        Color color = this.campDividingColor[camp];
        cols.Add(color);
        cols.Add(color);
        cols.Add(color);
        cols.Add(color);
    }

    private Mesh CreateMesh()
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Color> cols = new List<Color>();
        List<Tupple<Coord, MapLayout.Direction, int>> list6 = this.LevelDividingCoords();
        using (List<Tupple<Coord, MapLayout.Direction, int>>.Enumerator enumerator = list6.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Coord coord;
                MapLayout.Direction direction;
                Tupple<Coord, MapLayout.Direction, int> current = enumerator.Current;
                coord = current.Item1;
                direction = current.Item2;
                this.Append(vertices, uvs, cols, coord, direction, current.Item3);
            }
        }
        Mesh mesh = new Mesh();
        mesh.name = "Hexagon";
        // Each record added exactly four vertices, so quad i owns vertices 4i to 4i+3; for i = 1
        // the triangles are 4,5,6 and 4,6,7.
        int length = vertices.Count / 4;
        int[] triangles = new int[length * 6];
        for (int i = 0; i < length; i++)
        {
            triangles[i * 6] = i * 4;
            triangles[(i * 6) + 1] = (i * 4) + 1;
            triangles[(i * 6) + 2] = (i * 4) + 2;
            triangles[(i * 6) + 3] = i * 4;
            triangles[(i * 6) + 4] = (i * 4) + 2;
            triangles[(i * 6) + 5] = (i * 4) + 3;
        }
        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors = cols.ToArray();
        mesh.triangles = triangles;
        return mesh;
    }

    /// <summary>
    /// False when either tile is null; a border needs the same camp and a different level.
    /// </summary>
    private bool IsDividing(MapTileVO a, MapTileVO b)
    {
        return ((((a != null) && (b != null)) && a.IsSameCamp(b)) && (a.level != b.level));
    }

    public void Init()
    {
        MeshFilter orAddComponent = base.gameObject.GetOrAddComponent<MeshFilter>();
        orAddComponent.mesh = this.CreateMesh();
        orAddComponent.mesh.RecalculateBounds();
    }

    private List<Tupple<Coord, MapLayout.Direction, int>> LevelDividingCoords()
    {
        List<Tupple<Coord, MapLayout.Direction, int>> list = new List<Tupple<Coord, MapLayout.Direction, int>>();
        for (int i = 0; i < this.width; i++)
        {
            for (int j = 0; j < this.height; j++)
            {
                // The Right and TopRight neighbours may lie outside the rectangle and are still
                // fetched, so sides on its right and top borders are tested too.
                Coord coord = new Coord(i + this.xMin, j + this.yMin);
                Coord coord2 = coord;
                Coord coord3 = MapLayout.Right(coord2);
                Coord coord4 = MapLayout.TopRight(coord2);
                MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(coord2, this.reused_var_left);
                MapTileVO other = App.ProxyMgr.MapProxy.GetTile(coord3, this.reused_var_right);
                MapTileVO vo3 = App.ProxyMgr.MapProxy.GetTile(coord4, this.reused_var_top);
                if ((tile != null) && (other != null))
                {
                    if (this.IsDividing(tile, other))
                    {
                        // Stored relative to xMin and yMin so HexCenter places the strip in local
                        // space; with xMin 10 and yMin 5, tile (12, 7) is stored as (2, 2).
                        Coord item = new Coord(coord2.x - this.xMin, coord2.y - this.yMin);
                        list.Add(new Tupple<Coord, MapLayout.Direction, int>(item, MapLayout.Direction.Right, tile.camp));
                    }
                }
                if ((tile != null) && (vo3 != null))
                {
                    if (this.IsDividing(tile, vo3))
                    {
                        Coord coord6 = new Coord(coord2.x - this.xMin, coord2.y - this.yMin);
                        list.Add(new Tupple<Coord, MapLayout.Direction, int>(coord6, MapLayout.Direction.TopRight, tile.camp));
                    }
                }
                // The Right and TopRight neighbours also touch each other; that side is recorded
                // as the TopLeft side of the Right tile, with that tile's camp.
                if ((other != null) && (vo3 != null))
                {
                    if (this.IsDividing(other, vo3))
                    {
                        Coord coord8 = new Coord(coord3.x - this.xMin, coord3.y - this.yMin);
                        list.Add(new Tupple<Coord, MapLayout.Direction, int>(coord8, MapLayout.Direction.TopLeft, other.camp));
                    }
                }
            }
        }
        return list;
    }

    private void Start()
    {
    }
}
