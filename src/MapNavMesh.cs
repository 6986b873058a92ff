/*
 * Converts between world positions and a scaled Unity nav mesh space, and finds paths between hex
 * coordinates. Both conversions scale x and z linearly and set y to zero. CalcPath moves hex
 * centers into nav mesh space, asks NavMesh for a path, and maps its corners back to world space.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto_structs;

public class MapNavMesh
{
    Vector2 _worldSize;
    Vector2 _navMeshSize;
    MapLayout _layout;
 
    public MapNavMesh(MapLayout layout, Vector2 navMeshSize)
    {
        _navMeshSize = navMeshSize;
        _layout = layout;

        // The world is taken as 1024 hexes per side, so a HexTileWidth of 2 gives a width of 2048;
        // with a nav mesh width of 512, world x 1024 maps to 256.
        _worldSize = new Vector2(_layout.HexTileWidth * 1024f, _layout.HexTileHeight * 1024f);
    }

    public Vector3 NavMesh2World(Vector3 posOnNavMesh)
    {
        var worldPosX = posOnNavMesh.x / _navMeshSize.x * _worldSize.x;
        var worldPosZ = posOnNavMesh.z / _navMeshSize.y * _worldSize.y;
        return new Vector3(worldPosX, 0, worldPosZ);
    }

    public Vector3 World2NavMesh(Vector3 worldPos)
    {
        var tilePosX = worldPos.x / _worldSize.x * _navMeshSize.x;
        var tilePosZ = worldPos.z / _worldSize.y * _navMeshSize.y;
        return new Vector3(tilePosX, 0, tilePosZ);
    }

    public Vector3 World2NavMesh(Coord coord)
    {
        var posInWorld = _layout.HexCenter(coord);
        return World2NavMesh(posInWorld);
    }

    public Vector3[] CalcPath(Coord src, Coord dst)
    {
        var p = new NavMeshPath();
        var src2 = World2NavMesh(src);
        var dst2 = World2NavMesh(dst);
        // A failed calculation or an empty corner list returns null, so callers must check for it.
        if (NavMesh.CalculatePath(src2, dst2, NavMesh.AllAreas, p))
        {
            var lstCorners = new List<Vector3>();
            foreach (var corner in p.corners)
            {
                lstCorners.Add(NavMesh2World(corner));
            }
            if (lstCorners.Count > 0)
            {
                return lstCorners.ToArray();
            }
        }
        return null;
    }
}
