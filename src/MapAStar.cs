/*
 * Finds paths on a 1024 by 1024 hex tile map. CalcPath reads the camps of the start and end tiles
 * and inserts the way points for that camp pair between them. It then drops way points that Near
 * reports as within 100 of a neighbour, runs CalcPathImp on each consecutive pair and joins the
 * segments. CalcPathImp is an A* search over one node grid that ResetNodes clears before every
 * search, with step costs from GetNearNodes and a distance estimate from CalcDis. MapAStarLua
 * offers the same CalcPath by calling a Lua script and converting the table it returns.
 */
using System;
using System.Collections.Generic;

public class MapAStar : IMapAStar
{
    /// <summary>
    /// Search record for one tile: state is None before it is seen, Open while in the heap and
    /// Close once expanded; pre links back toward the source; dis2Src is the cost so far and
    /// dis2Dst the estimate to the target.
    /// </summary>
    public class Node
    {
        public enum State {
            None,
            Open,
            Close,
        }

        public State state;
        public Node pre;
        public float dis2Src;
        public float dis2Dst;
        public Coord coord;
    }

    /// <summary>
    /// One candidate move: the target cell, its step cost, and the cells that must not be Block for
    /// the move to be allowed (null for the six direct neighbours).
    /// </summary>
    public class HexNear
    {
        public Coord coord;
        public float dis;
        public List<Coord> depends;
    }

    /// <summary>
    /// One Node per tile, indexed [x, y], allocated once and reused by every search.
    /// </summary>
    private Node[,] _nodes;
    private MapTileVO[] _wayPoints;
    /// <summary>
    /// Way points to pass when going from camp [a] to camp [b]; entries where a equals b stay null.
    /// </summary>
    private List<Coord>[,] _wayPointTransitions;

    public MapAStar()
    {
        _nodes = new Node[1024, 1024];
        // Must be loaded before InitWayPointTransitions, which indexes _wayPoints by camp.
        _wayPoints = App.ProxyMgr.MapProxy.GetWayPointsByCamp();
        InitWayPointTransitions();
        // Passing true allocates every Node; later calls only clear the fields.
        ResetNodes(true);
    }

    private void InitWayPointTransitions()
    {
        _wayPointTransitions = new List<Coord>[(int)MapCamp.Max, (int)MapCamp.Max];
        for (int i = 0; i < (int)MapCamp.Max; ++i)
        {
            for (int j = 0; j < (int)MapCamp.Max; ++j)
            {
                if (i == j) continue;
                if (_wayPointTransitions[i, j] == null)
                {
                    _wayPointTransitions[i, j] = new List<Coord>();
                }
                // Each list holds the way point of the start camp, then that of the end camp,
                // skipping MapCamp.None. For example, camp 1 to camp 2 gives [wp1, wp2], and None
                // to camp 2 gives [wp2].
                if (i != (int)MapCamp.None)
                {
                    _wayPointTransitions[i, j].Add(_wayPoints[i].coord);
                }
                if (j != (int)MapCamp.None)
                {
                    _wayPointTransitions[i, j].Add(_wayPoints[j].coord);
                }
            }
        }
    }

    /// <summary>
    /// Touches all 1,048,576 nodes and runs at the start of every CalcPathImp.
    /// </summary>
    private void ResetNodes(bool init = false)
    {
        for (int x = 0; x < 1024; ++x)
        {
            for (int y = 0; y < 1024; ++y)
            {
                if (init)
                {
                    _nodes[x, y] = new Node();
                    _nodes[x, y].coord = new Coord(x, y);
                }
                _nodes[x, y].pre = null;
                _nodes[x, y].state = Node.State.None;
                _nodes[x, y].dis2Src = 0;
                _nodes[x, y].dis2Dst = 0;
            }
        }
    }

    private Node GetNode(Coord coord)
    {
        // Coordinates outside 0..1023 on either axis give null.
        if (coord.x < 1024 && coord.x >=0 && coord.y <1024 && coord.y >= 0)
        {
            return _nodes[coord.x, coord.y];
        }
        return null;
    }

    /// <summary>
    /// Returns the cell one more step in the direction from pre to cur, using the row offsets that
    /// GetNearNodes uses. Example: pre (5,4), cur (6,4) gives dy 0 and cur.x &gt; pre.x, so (7,4).
    /// </summary>
    private Coord GetDirectLineNext(Coord pre, Coord cur)
    {
        int dy = cur.y - pre.y;
        if (dy == 0)
        {
            if (cur.x > pre.x)
            {
                return new Coord(cur.x + 1, cur.y);
            }
            else
            {
                return new Coord(cur.x - 1, cur.y);
            }
        }
        if (dy == 2)
        {
            return new Coord(cur.x, cur.y + 2);
        }
        if (dy == -2)
        {
            return new Coord(cur.x, cur.y - 2);
        }
        // Odd rows shift x by one. Example: pre (5,4) has offset 0 and cur (5,5) has offset 1; dy
        // is 1 and pre.x - 0 equals cur.x, so the result is (5 - 1, 6) = (4,6), the leftTop of
        // cur, just as (5,5) was the leftTop of pre.
        int preOffsetIndex = ((pre.y & 1) == 0 ? 0 : 1);
        int curOffsetIndex = ((cur.y & 1) == 0 ? 0 : 1);
        if (dy == 1)
        {

            if (pre.x - preOffsetIndex == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex, cur.y + 1);
            }
            else if (pre.x - preOffsetIndex + 1 == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex + 1, cur.y + 1);
            }
            else if (pre.x - preOffsetIndex - 1 == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex - 1, cur.y + 1);
            }
            else if (pre.x - preOffsetIndex + 2 == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex + 2, cur.y + 1);
            }
        }
        else if (dy == -1)
        {

            if (pre.x - preOffsetIndex == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex, cur.y - 1);
            }
            else if (pre.x - preOffsetIndex + 1 == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex + 1, cur.y - 1);
            }
            else if (pre.x - preOffsetIndex - 1 == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex - 1, cur.y - 1);
            }
            else if (pre.x - preOffsetIndex + 2 == cur.x)
            {
                return new Coord(cur.x - curOffsetIndex + 2, cur.y - 1);
            }
        }
        // Fallback for a pre and cur pair that matches none of the cases above.
        return new Coord();
    }

    private List<HexNear> GetNearNodes(Coord c)
    {
        // Example for c = (5,5): offset 1 gives leftTop (4,6), rightTop (5,6), left (4,5), right
        // (6,5), longTop (5,7) and leftLongTop (3,6).
        int offsetIndex = ((c.y & 1) == 0 ? 0 : 1);
        Coord leftTop = new Coord(c.x - offsetIndex, c.y + 1);
        Coord rightTop = new Coord(c.x - offsetIndex + 1, c.y + 1);
        Coord leftDown = new Coord(c.x - offsetIndex, c.y - 1);
        Coord rightDown = new Coord(c.x - offsetIndex + 1, c.y - 1);
        Coord left = new Coord(c.x - 1, c.y);
        Coord right = new Coord(c.x + 1, c.y);
        Coord longTop = new Coord(c.x, c.y + 2);
        Coord longDown = new Coord(c.x, c.y - 2);
        Coord leftLongTop = new Coord(c.x - offsetIndex - 1, c.y + 1);
        Coord rightLongTop = new Coord(c.x - offsetIndex + 2, c.y + 1);
        Coord leftLongDown = new Coord(c.x - offsetIndex - 1, c.y - 1);
        Coord rightLongDown = new Coord(c.x - offsetIndex + 2, c.y - 1);

        var r = new List<HexNear>();
        r.Add(new HexNear { coord = leftTop, dis = 1f, depends = null });
        r.Add(new HexNear { coord = rightTop, dis = 1f, depends = null });
        r.Add(new HexNear { coord = leftDown, dis = 1f, depends = null });
        r.Add(new HexNear { coord = rightDown, dis = 1f, depends = null });
        r.Add(new HexNear { coord = left, dis = 1f, depends = null });
        r.Add(new HexNear { coord = right, dis = 1f, depends = null });
        // These six moves cost 1.732 and list the two cells they pass between; CalcPathImp skips
        // the move if either of those cells is Block.
        r.Add(new HexNear { coord = longTop, dis = 1.732f, depends = new List<Coord>{ leftTop, rightTop } });
        r.Add(new HexNear { coord = longDown, dis = 1.732f, depends = new List<Coord>{ leftDown, rightDown } });
        r.Add(new HexNear { coord = leftLongTop, dis = 1.732f, depends = new List<Coord>{ leftTop, left} });
        r.Add(new HexNear { coord = rightLongTop, dis = 1.732f, depends = new List<Coord>{ rightTop, right} });
        r.Add(new HexNear { coord = leftLongDown, dis = 1.732f, depends = new List<Coord>{ leftDown, left} });
        r.Add(new HexNear { coord = rightLongDown, dis = 1.732f, depends = new List<Coord>{ rightDown, right} });
        return r;
    }

    public List<Coord> CalcPath(Coord src, Coord dst)
    {
        MapTileVO m1 = App.ProxyMgr.MapProxy.GetTile(src, null);
        MapTileVO m2 = App.ProxyMgr.MapProxy.GetTile(dst, null);
        List<Coord> transPath = new List<Coord>();
        transPath.Add(src);
        // Example: camps 1 and 2 give [src, wp1, wp2, dst]. A same-camp pair reads the null entry
        // and adds nothing.
        if (_wayPointTransitions[(int)m1.camp, (int)m2.camp] != null)
        {
            transPath.AddRange(_wayPointTransitions[(int)m1.camp, (int)m2.camp]);
        }
        transPath.Add(dst);
        // Each pass removes at most one point and restarts the scan. The loop stops when no
        // adjacent pair is near or only src and dst are left.
        while (transPath.Count > 2)
        {
            bool needRemove = false;
            for (int i = 0; i + 1 < transPath.Count; ++i)
            {
                if (transPath[i].Near(transPath[i + 1], 100))
                {
                    // When the near pair ends at dst, the earlier point is removed so dst stays;
                    // otherwise the later one goes so src stays.
                    if (i + 1 == transPath.Count - 1)
                    {
                        needRemove = true;
                        transPath.RemoveAt(i);
                        break;
                    }
                    else
                    {
                        needRemove = true;
                        transPath.RemoveAt(i + 1);
                        break;
                    }
                }
            }
            if (!needRemove)
            {
                break;
            }
        }
        List<Coord> r = new List<Coord>();
        for (int i = 0; i + 1 < transPath.Count; ++i)
        {
            List<Coord> segment = CalcPathImp(transPath[i], transPath[i + 1]);
            // Any unreachable segment makes the whole result null.
            if (segment == null)
            {
                return null;
            }
            r.AddRange(segment);
        }
        return r;
    }

    public List<Coord> CalcPathImp(Coord src, Coord dst)
    {
        // Clears state left over from the previous search.
        ResetNodes();
        Node srcNode = GetNode(src);
        // Equal start and end returns a one-element list without searching.
        if (src.x == dst.x && src.y == dst.y)
        {
            return new List<Coord> { src };
        }

        var openHeap = new MinHeap<Node>((lhr, rhr) =>
            {
                // Orders the open heap by cost so far plus estimate.
                return lhr.dis2Src + lhr.dis2Dst < rhr.dis2Src + rhr.dis2Dst;
            }
        );
        openHeap.Insert(srcNode);
        srcNode.state = Node.State.Open;
      
        MapTileVO targetTile = new MapTileVO();
        MapTileVO dependTile = new MapTileVO();
        bool findPath = true;
        while(findPath)
        {
            if (openHeap.HeapLen == 0)
            {
                break;
            }
            Node currentNode = openHeap.ExtractMin();
            // Nodes taken from the heap become Close and are never updated again, since only None
            // and Open are handled below.
            currentNode.state = Node.State.Close;

            Coord preDir;
            preDir = new Coord();
            // The source node has no predecessor, so it gets no direction bonus.
            if (currentNode.pre != null)
            {
                preDir = GetDirectLineNext(currentNode.pre.coord, currentNode.coord);
            }
            var nears = GetNearNodes(currentNode.coord);
            foreach (var hexNear in nears)
            {
                var coord = hexNear.coord;
                MapTileVO nearTile = App.ProxyMgr.MapProxy.GetTile(coord, targetTile);
                // Null tiles and Block tiles are never entered.
                if (nearTile == null || nearTile.type == MapTileType.Block)
                {
                    continue;
                }
                // 处理critical路径
                bool notNeed = false;
                if (hexNear.depends != null)
                {
                    foreach (var dependCoord in hexNear.depends)
                    {
                        MapTileVO mt = App.ProxyMgr.MapProxy.GetTile(dependCoord, dependTile);
                        if (mt != null && mt.type == MapTileType.Block)
                        {
                            notNeed = true;
                            break;
                        }
                    }
                }
                if (notNeed)
                {
                    continue;
                }

                Node node = GetNode(coord);
                // The goal is checked when it is generated as a neighbour, not when it is taken
                // from the heap, so the first expanded node that reaches it becomes its parent.
                if (coord.x == dst.x && coord.y == dst.y)
                {
                    node.pre = currentNode;
                    var tempNode = node;
                    var result = new List<Coord>();
                    // Walks pre links back to the source, whose pre was cleared by ResetNodes,
                    // then reverses the list so it runs from src to dst inclusive.
                    while (tempNode.pre != null)
                    {
                        result.Add(tempNode.coord);
                        tempNode = tempNode.pre;
                    }
                    result.Add(tempNode.coord);
                    result.Reverse();
                    return result;
                }
                float dis = hexNear.dis;
                // Continuing in the same line costs less. Example: a step of 1 becomes 0.8, and a
                // step of 1.732 becomes about 1.386.
                if (currentNode.pre != null)
                {
                    if (preDir.x == coord.x && preDir.y == coord.y)
                    {
                        dis *= 0.8f;
                    }
                }
                if (node.state == Node.State.None)
                {
                    // The estimate is computed once, the first time the node is seen.
                    node.dis2Dst = CalcDis(coord.x, coord.y, dst.x, dst.y);
                    node.dis2Src = currentNode.dis2Src + dis;
                    node.pre = currentNode;
                    openHeap.Insert(node);
                    node.state = Node.State.Open;
                }
                else if (node.state == Node.State.Open)
                {
                    // A cheaper route to an open node updates its cost and parent. Heapify then
                    // reorders the heap because the key has dropped.
                    if (node.dis2Src > currentNode.dis2Src + dis)
                    {
                        node.dis2Src = currentNode.dis2Src + dis;
                        node.pre = currentNode;
                        openHeap.Heapify();
                    }
                }
            }
        }
        // The heap ran empty without reaching dst.
        return null;
    }

    private float CalcDis(int srcx, int srcy, int dstx, int dsty)
    {
        // Straight-line distance between the two hex centres given by MapLayout.
        var layout = new MapLayout(0.5773672f);
        return (layout.HexCenter(new Coord(srcx, srcy)) - layout.HexCenter(new Coord(dstx, dsty))).magnitude;
    }
}

public class MapAStarLua : IMapAStar
{
    LuaUtil.LuaCaller _caller = new LuaUtil.LuaCaller("MapAStar");  

    public MapAStarLua()
    {
        // The script receives MapProxy before InitMapAStar runs.
        _caller.CallFunc("InitMapProxy", App.ProxyMgr.MapProxy);
        _caller.CallFunc("InitMapAStar");
    }


    public List<Coord> CalcPath(Coord src, Coord dst)
    {
        // Passes the four coordinates as separate integers; the first return value holds the path
        // table.
        var s = _caller.CallFunc("CalcPath", src.x, src.y, dst.x, dst.y);

        if (s != null && s.Length > 0)
        {
            var t = s[0] as LuaInterface.LuaTable;
            // Reads keys 1 to Keys.Count, so the Lua table must be a gap-free 1-based array of
            // entries with x and y fields.
            int len = t.Keys.Count;
            List<Coord> r = new List<Coord>();
            for (int i = 1; i <= len; ++i)
            {
                var tt = t[(object)i] as LuaInterface.LuaTable;
                int x = Convert.ToInt32(tt["x"]);
                int y = Convert.ToInt32(tt["y"]);
                r.Add(new Coord(x, y));
            }
            return r;
        }
        // Null when the script returns no values.
        return null;
    }
}
