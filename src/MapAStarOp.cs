/*
 * Plans a map route in two stages: a short checkpoint list (start, camp waypoints or a stronghold,
 * end) chosen from the camps of the two end tiles, then a grid A* search between each consecutive
 * pair, joined in order. Per-camp-pair waypoint lists and strongholds are built once in the
 * constructor from MapProxy and read on every call. Endpoints are put in a fixed order before
 * planning and the result is flipped back, so a pair is searched in the same direction whichever
 * end is the start.
 */
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class MapAStarOp : IMapAStar
{
    private MapTileVO[] _wayPoints;
    private Coord[] _strongholds;
    private List<Coord>[,] _wayPointTransitions;
    private Coord[,] _wayPointTransitionsWithStronghold;

    private MapAsterAlgorithm mAlgorithm = new MapAsterAlgorithm();

    public MapAStarOp()
    {
        _wayPoints = App.ProxyMgr.MapProxy.GetWayPointsByCamp();
        _strongholds = App.ProxyMgr.MapProxy.GetStrongholdPts();
        InitWayPointTransitions();
    }

    public List<Coord> CalcPath(Coord src, Coord dst)
    {
        // Swap so src is the lexicographically smaller coord; rev remembers to flip the finished
        // path.
        bool rev = false;
        if (src > dst)
        {
            Coord tmp = src;
            src = dst;
            dst = tmp;
            rev = true;
        }

        MapTileVO src_tile = App.ProxyMgr.MapProxy.GetTile(src);
        MapTileVO dst_tile = App.ProxyMgr.MapProxy.GetTile(dst);

        List<Coord> transitions = new List<Coord>();
        CalcWayPtPath(src_tile, dst_tile, src_tile.camp, dst_tile.camp, transitions);

        List<Coord> path = new List<Coord>();

        // Thins checkpoints within Manhattan distance 100 of the next one, one per pass, until no
        // close pair remains or only the two ends are left. Ends are never dropped: when the close
        // pair ends at the last point the earlier point goes, otherwise the later one, e.g. [S, A,
        // B, D] with A near B becomes [S, A, D].
        while (transitions.Count > 2)
        {
            bool combined = false;
            for (int i = 0; i + 1 < transitions.Count; ++i)
            {
                if (transitions[i].Near(transitions[i + 1]))
                {
                    if (i + 1 == transitions.Count - 1)
                    {
                        combined = true;
                        transitions.RemoveAt(i);
                    }
                    else
                    {
                        combined = true;
                        transitions.RemoveAt(i + 1);
                    }
                    break;
                }
            }

            if (!combined)
            {
                break;
            }
        }

        // Each leg is searched separately by the grid A* and appended in checkpoint order.
        for (int i = 0; i + 1 < transitions.Count; ++i)
        {
            List<Coord> subPath = mAlgorithm.CalcPathImp(transitions[i], transitions[i + 1]);
            path.AddRange(subPath);
        }

        if (rev)
        {
            path.Reverse();
        }

        return path;
    }

    /// <summary>
    /// Neutral on either side, or camps that match or are opposite per GetOppositeCamp, go through
    /// the camp waypoints; other camp pairs go through their stronghold, and when an end tile is
    /// itself a stronghold both routes are built and the shorter checkpoint polyline wins, ties
    /// going to the waypoint route.
    /// </summary>
    private void CalcWayPtPath(MapTileVO src_tile, MapTileVO dst_tile, int src_camp, int dst_camp, List<Coord> transitions)
    {
        int neutralCamp = System.Convert.ToInt32(CampType.CAMP_TYPE_NEUTRAL);

        if (src_camp == neutralCamp || dst_camp == neutralCamp)
        {
            CalcNormalPath(transitions, src_tile, dst_tile, src_camp, dst_camp);
        }
        else if (src_camp == (int)MapTileVO.GetOppositeCamp((CampType)dst_camp) || src_camp == dst_camp)
        {
            CalcNormalPath(transitions, src_tile, dst_tile, src_camp, dst_camp);
        }
        else if (src_tile.level == (int)CityLevel.STRONG_HOLE || dst_tile.level == (int)CityLevel.STRONG_HOLE)
        {
            List<Coord> pathWithStronghold = new List<Coord>();
            CalcStrongholdPath(pathWithStronghold, src_tile, dst_tile, src_camp, dst_camp);
            List<Coord> otherPath = new List<Coord>();
            CalcNormalPath(otherPath, src_tile, dst_tile, src_camp, dst_camp);
            float pathLen_1 = CalcPathLen(pathWithStronghold);
            float pathLen_2 = CalcPathLen(otherPath);
            if (pathLen_1 < pathLen_2)
            {
                transitions.AddRange(pathWithStronghold);
            }
            else
            {
                transitions.AddRange(otherPath);
            }
        }
        else
        {
            CalcStrongholdPath(transitions, src_tile, dst_tile, src_camp, dst_camp);
        }
    }

    private void CalcStrongholdPath(List<Coord> path, MapTileVO src_tile, MapTileVO dst_tile, int src_camp, int dst_camp)
    {
        path.Add(src_tile.coord);
        // Camp pairs without an assigned stronghold hold the default (0,0), read here as no middle
        // point, giving a direct src-to-dst leg. Neutral camps never reach this table, since
        // CalcWayPtPath routes them elsewhere, and it has no neutral row.
        Coord middle = _wayPointTransitionsWithStronghold[src_camp, dst_camp];
        if (middle.x != 0 || middle.y != 0)
        {
            path.Add(middle);
        }
        path.Add(dst_tile.coord);
    }

    private void CalcNormalPath(List<Coord> path, MapTileVO src_tile, MapTileVO dst_tile, int src_camp, int dst_camp)
    {
        path.Add(src_tile.coord);
        // Same-camp cells are left null by InitWayPointTransitions, so same-camp routes have no
        // intermediate checkpoints.
        if (_wayPointTransitions[src_camp, dst_camp] != null)
        {
            path.AddRange(_wayPointTransitions[src_camp, dst_camp]);
        }
        path.Add(dst_tile.coord);
    }

    /// <summary>
    /// Sums straight-line segment lengths, e.g. [(0,0),(3,4),(3,10)] gives 5 + 6 = 11; fewer than
    /// two points give 0.
    /// </summary>
    private float CalcPathLen(List<Coord> path)
    {
        int count = path.Count;
        float ret = 0f;
        Vector2 v1 = new Vector2(0f, 0f);
        Vector2 v2 = new Vector2(0f, 0f);
        for (int i = 0; i < count - 1; ++i)
        {
            var c1 = path[i];
            var c2 = path[i + 1];
            v1.x = c1.x;
            v1.y = c1.y;
            v2.x = c2.x;
            v2.y = c2.y;
            float t = (v1 - v2).magnitude;
            ret += t;
        }

        return ret;
    }

    private void InitWayPointTransitions()
    {
        // Indexed [srcCamp, dstCamp] with neutral as the last index: each cell lists the source
        // camp's waypoint then the destination camp's, leaving out neutral's, so a camp-to-neutral
        // route passes only its own waypoint; _wayPoints is read by camp value.
        _wayPointTransitions = new List<Coord>[(int)CampType.CAMP_TYPE_NEUTRAL + 1, (int)CampType.CAMP_TYPE_NEUTRAL + 1];
        for (int i = 0; i <= (int)CampType.CAMP_TYPE_NEUTRAL; ++i)
        {
            for (int j = 0; j <= (int)CampType.CAMP_TYPE_NEUTRAL; ++j)
            {
                if (i == j)
                {
                    continue;
                }

                if (_wayPointTransitions[i, j] == null)
                {
                    _wayPointTransitions[i, j] = new List<Coord>();
                }

                if (i != (int)CampType.CAMP_TYPE_NEUTRAL)
                {
                    _wayPointTransitions[i, j].Add(_wayPoints[i].coord);
                }
                if (j != (int)CampType.CAMP_TYPE_NEUTRAL)
                {
                    _wayPointTransitions[i, j].Add(_wayPoints[j].coord);
                }
            }
        }

        // Four strongholds, each shared by one pair of camps and stored in both orders.
        _wayPointTransitionsWithStronghold = new Coord[(int)CampType.CAMP_TYPE_NEUTRAL, (int)CampType.CAMP_TYPE_NEUTRAL];
        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_KAII, (int)CampType.CAMP_TYPE_LONGZILIAN] = _strongholds[0];
        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_LONGZILIAN, (int)CampType.CAMP_TYPE_KAII] = _strongholds[0];

        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_LONGZILIAN, (int)CampType.CAMP_TYPE_HUDADS] = _strongholds[1];
        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_HUDADS, (int)CampType.CAMP_TYPE_LONGZILIAN] = _strongholds[1];

        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_ZHIPEMAN, (int)CampType.CAMP_TYPE_KAII] = _strongholds[2];
        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_KAII, (int)CampType.CAMP_TYPE_ZHIPEMAN] = _strongholds[2];

        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_HUDADS, (int)CampType.CAMP_TYPE_ZHIPEMAN] = _strongholds[3];
        _wayPointTransitionsWithStronghold[(int)CampType.CAMP_TYPE_ZHIPEMAN, (int)CampType.CAMP_TYPE_HUDADS] = _strongholds[3];
    }
}
