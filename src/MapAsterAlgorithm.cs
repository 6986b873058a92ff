/*
 * Grid A* over offset rows, where each cell has six adjacent cells at cost 1 and six further cells
 * at cost 1.732 reachable only when both cells between are open. Per-cell search state lives in a
 * 1024×1024 array of packed Nodes, cleared at the start of every CalcPathImp call, and the
 * min-heap writes entry slots back into those nodes so costs can be lowered in place. Blocking
 * comes from a supplied tile array, or from MapProxy when none is given. GetNearNodes and the Test
 * methods rebuild the neighbor set by hand to cross-check the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class MapAsterAlgorithm
{
    private const int NeighborCount = 12;

    /// <summary>
    /// Packs a cell's search state into one uint: the low 24 bits hold heapIndex, where 0 means
    /// unvisited, 1 closed, and 2 or more open at heap slot value minus 2; the high 8 bits hold the
    /// direction from this cell back to its predecessor, stored plus one so −1 (no predecessor)
    /// encodes as 0.
    /// </summary>
    public struct Node
    {
        const int StateNone = 0;
        const int StateClose = 1;
        const int IndexOffset = 2;

        uint data;

        int heapIndex
        {
            get
            {
                return (((int)data) & 0x00ffffff);
            }
            set
            {
                data = (data & 0xff000000) | ((uint)value);
            }
        }

        int preNeighborIndex
        {
            get
            {
                uint tmp = (((uint)data) & 0xff000000);
                var t = tmp >> 24;
                return (int)t - 1;
            }
            set
            {
                // Low bits are masked off first, so adding the shifted value equals OR-ing it;
                // index 11 stores 12 in the top byte.
                data = (data & 0x00ffffff) + (uint)((value + 1) << 24);
            }
        }

        public bool IsNone()
        {
            return heapIndex == StateNone;
        }

        public Node SetNone()
        {
            heapIndex = StateNone;
            return this;
        }

        public bool IsClose()
        {
            return heapIndex == StateClose;
        }

        public Node SetClose()
        {
            heapIndex = StateClose;
            return this;
        }

        public bool IsOpen()
        {
            return heapIndex >= IndexOffset;
        }

        public int GetHeapIndex()
        {
            return heapIndex - IndexOffset;
        }

        public Node SetHeapIndex(int heapIdx)
        {
            heapIndex = heapIdx + IndexOffset;
            return this;
        }

        public Node SetPreNeighborIndex(int preNeighborIndex)
        {
            this.preNeighborIndex = preNeighborIndex;
            return this;
        }

        public int GetPreNeighborIndex()
        {
            return preNeighborIndex;
        }

        /// <summary>
        /// Returns the cell itself when there is no predecessor, which is how backtracking in
        /// CalcPathImp knows it has reached the start.
        /// </summary>
        public Coord GetPreCoord(Coord selfCoord)
        {
            if (preNeighborIndex < 0)
            {
                return selfCoord;
            }
            else
            {
                Coord preCoord;
                GetNeighbor(selfCoord, preNeighborIndex, out preCoord);
                return preCoord;
            }
        }
    }

    /// <summary>
    /// One step direction: offset is added after shifting x one column left on odd rows when
    /// needOffsetX is set; dis is the step cost; for second-ring steps the two depend indices name
    /// the adjacent directions whose cells must both be open.
    /// </summary>
    public struct NeighborItem
    {
        public Coord offset;
        public bool needOffsetX;
        public float dis;
        public bool hasDepends;
        public int dependNeighboIdx0;
        public int dependNeighboIdx1;

        public NeighborItem(Coord offset, bool needOffsetX, float dis, bool hasDepends, int dependNeighboIdx0, int dependNeighboIdx1)
        {
            this.offset = offset;
            this.needOffsetX = needOffsetX;
            this.dis = dis;
            this.hasDepends = hasDepends;
            this.dependNeighboIdx0 = dependNeighboIdx0;
            this.dependNeighboIdx1 = dependNeighboIdx1;
        }
    }

    public MapAsterAlgorithm(MapTileVO[,] map = null )
    {
        mMap = map;
    }

    /// <summary>
    /// Indices 0-5 are adjacent cells, 6-11 the second ring. From even row (5,4), index 0 is (5,5)
    /// and 1 is (6,5); from odd row (5,5), index 0 is (4,6) and 1 is (5,6). Index 6 from (5,4)
    /// reaches (4,5) and depends on (5,5) and (4,4).
    /// </summary>
    public static NeighborItem[] neighborsInfo = new NeighborItem[] {
        new NeighborItem(new Coord(0, 1),  true,   1.0f,  false,  0, 0),
        new NeighborItem(new Coord(1, 1),  true,   1.0f,  false,  0, 0),
        new NeighborItem(new Coord(0, -1), true,   1.0f,  false,  0, 0),
        new NeighborItem(new Coord(1, -1), true,   1.0f,  false,  0, 0),
        new NeighborItem(new Coord(-1, 0), false,  1.0f,  false,  0, 0),
        new NeighborItem(new Coord(1, 0),  false,  1.0f,  false,  0, 0),

        new NeighborItem(new Coord(-1, 1), true,  1.732f,  true,  0, 4),
        new NeighborItem(new Coord(2, 1),  true,  1.732f,  true,  1, 5),
        new NeighborItem(new Coord(-1, -1),true,  1.732f,  true,  2, 4),
        new NeighborItem(new Coord(2, -1), true,  1.732f,  true,  3, 5),
        new NeighborItem(new Coord(0, 2),  false, 1.732f,  true,  0, 1),
        new NeighborItem(new Coord(0, -2), false, 1.732f,  true,  2, 3),
    };

    /// <summary>
    /// Opposite direction for each index: from (5,4) index 0 gives (5,5), and from (5,5) index 3
    /// gives back (5,4).
    /// </summary>
    public static int[] inverseNeighborIndex = new int[] { 3, 2, 1, 0, 5, 4, 9, 8, 7, 6, 11,10 };

    /// <summary>
    /// Indexed [y, x], covering 0..1023 on each axis.
    /// </summary>
    private Node[,] _nodes = new Node[1024,1024];

    private Node GetNode(Coord coord)
    {
        return _nodes[coord.y, coord.x];
    }

    private void SetNodeNone(Coord c)
    {
        _nodes[c.y, c.x] = _nodes[c.y, c.x].SetNone();
    }

    private void SetNodeClose(Coord c)
    {
        _nodes[c.y, c.x] = _nodes[c.y, c.x].SetClose();
    }

    private void SetNodeHeapIndex(Coord c, int heapIdx)
    {
        _nodes[c.y, c.x] = _nodes[c.y, c.x].SetHeapIndex(heapIdx);
    }

    private void SetNodePreNeighborIndex(Coord c, int preNeighborIdx)
    {
        _nodes[c.y, c.x] = _nodes[c.y, c.x].SetPreNeighborIndex(preNeighborIdx);
    }

    private Coord GetNodePreCoord(Coord c)
    {
        return _nodes[c.y, c.x].GetPreCoord(c);
    }

    /// <summary>
    /// Clears every node to unvisited with no predecessor, on every search.
    /// </summary>
    private void ResetNodes()
    {
        for (int i = 0; i < 1024; ++i)
        {
            for (int j = 0; j < 1024; ++j)
            {
                Coord c = new Coord(i, j);
                SetNodeNone(c);
                SetNodePreNeighborIndex(c, -1);
            }
        }
    }

    /// <summary>
    /// A missing tile counts as blocked; with a supplied array, coords outside it are blocked as
    /// well.
    /// </summary>
    private bool IsBlock(Coord c)
    {
        MapTileVO vo = null;
        if (mMap == null)
        {
            vo = App.ProxyMgr.MapProxy.GetTile(c);
        }
        else if (c.y >= 0 && c.y < mMap.GetLength(0) && c.x >= 0 && c.x < mMap.GetLength(1))
        {
            vo = mMap[c.y, c.x];
        }
        return vo == null || vo.type == MapTileType.Block;
    }

    public List<Coord> CalcPathImp(Coord src, Coord dst)
    {
        ResetNodes();
        MapAStarMinHeap heap = new MapAStarMinHeap();
        // Lets the heap store a coord's slot in its node, which is where the index passed to
        // GetDis2Src and Update below is read from.
        heap.hdlSetCoordHeapIndex = (Coord coord, int heapIdx) => 
        {
            SetNodeHeapIndex(coord, heapIdx);
        };

        // The start enters with cost 0 and heuristic 0; its predecessor stays −1 from ResetNodes.
        heap.Push(src, 0, 0);
        while (true)
        {
            if (heap.GetCount() == 0)
            {
                break;
            }

            Coord curCoord;
            float dis = 0;
            heap.Pop(out curCoord, out dis);

            // Marking closed after Pop overrides any slot left in the node, so closed cells fail
            // both the IsNone and IsOpen checks below and are never queued again.
            SetNodeClose(curCoord);

            for (int i = 0; i < NeighborCount; ++i)
            {
                Coord nc;
                float ndis;
                bool nhasDepends;
                Coord ndsc0;
                Coord ndsc1;

                GetNeighbor(curCoord, i, out nc, out ndis, out nhasDepends, out ndsc0, out ndsc1);

                if (IsBlock(nc))
                {
                    continue;
                }

                // Second-ring steps also need both cells they pass between to be open, so a path
                // cannot cut diagonally through a one-cell gap.
                if (nhasDepends)
                {
                    if (IsBlock(ndsc0) || IsBlock(ndsc1))
                    {
                        continue;
                    }
                }

                Node nextNode = GetNode(nc);

                int invNeighborIdx = GetInverseNeighborIndex(i);

                // The current cell's back-direction equals the inverse of i only when this step
                // continues the previous one; arriving by index 5 stores back-direction 4, and
                // inverse(5) is 4.
                if (_nodes[curCoord.y, curCoord.x].GetPreNeighborIndex() == invNeighborIdx)
                {
                    ndis = ndis * 0.99f;    // 减去一定的折线误差
                }

                // The goal is accepted as soon as it appears as a neighbor, not when popped.
                // Backtracking follows back-directions from dst until a cell is its own
                // predecessor, then reverses, so the list runs from src to dst with both ends
                // included.
                if (nc == dst)
                {
                    SetNodePreNeighborIndex(nc, invNeighborIdx);

                    Coord t = dst;
                    List<Coord> c = new List<Coord>();
                    while (true)
                    {
                        c.Add(t);
                        Coord preTmp = GetNodePreCoord(t);
                        if (preTmp == t)
                        {
                            break;
                        }
                        t = preTmp;
                    }

                    c.Reverse();
                    return c;
                }

                // Unvisited cells are queued with cost so far plus step cost and a CalcDis
                // heuristic; open cells get the lower cost and a new predecessor only when this
                // route is cheaper.
                if (nextNode.IsNone())
                {
                    SetNodePreNeighborIndex(nc, invNeighborIdx);
                    heap.Push(nc, dis + ndis, CalcDis(nc.x, nc.y, dst.x, dst.y));
                }
                else if (nextNode.IsOpen())
                {
                    int heapIdx = nextNode.GetHeapIndex();
                    float preDis = heap.GetDis2Src(heapIdx);
                    float td = dis + ndis;
                    if (td < preDis)
                    {
                        SetNodePreNeighborIndex(nc, invNeighborIdx);
                        heap.Update(heapIdx, td);
                    }
                }
            }
        }

        // Reached when the heap drains, for instance when dst itself is blocked.
        Debug.LogError("Cant Find A Path");
        return null;
    }

    public static int GetInverseNeighborIndex(int neighborIdx)
    {
        return inverseNeighborIndex[neighborIdx];
    }

    /// <summary>
    /// Linear search over the 12 directions; −1 when dstneighbor is none of them.
    /// </summary>
    public static int GetNeighborIndex(Coord c, Coord dstneighbor)
    {
        for (int i = 0; i < NeighborCount; ++i)
        {
            Coord nc;
            GetNeighbor(c, i, out nc);
            if (nc == dstneighbor)
            {
                return i;
            }
        }
        return -1;
    }

    public static void GetNeighbor(Coord c, int neighborIdx, out Coord neightborCoord)
    {
        NeighborItem item = neighborsInfo[neighborIdx];
        // On odd rows only the directions flagged needOffsetX shift one column left before the
        // offset is added.
        int _offsetX = ((c.y & 1) == 0) ? 0 : 1;
        if (!item.needOffsetX)
        {
            _offsetX = 0;
        }
        neightborCoord = new Coord(c.x - _offsetX + item.offset.x, c.y + item.offset.y);
    }

    public static void GetNeighbor(Coord c, int neighborIdx, 
            out Coord neightborCoord, out float dis, out bool hasDepends, out Coord dependCoord0, out Coord dependCoord1)
    {
        NeighborItem item = neighborsInfo[neighborIdx];
        int _offsetX = ((c.y & 1) == 0) ? 0 : 1;
        int offsetX = _offsetX;
        if (!item.needOffsetX)
        {
            offsetX = 0;
        }
        neightborCoord = new Coord(c.x - offsetX + item.offset.x, c.y + item.offset.y);
        dis = item.dis;
        hasDepends = item.hasDepends;
        // Depend cells use c's row parity with each depend's own needOffsetX; without depends both
        // come back as (0,0) and CalcPathImp does not read them.
        if (hasDepends)
        {
            NeighborItem depend0 = neighborsInfo[item.dependNeighboIdx0];
            int d0OffsetX = depend0.needOffsetX ? _offsetX : 0;
            dependCoord0 = new Coord(c.x - d0OffsetX + depend0.offset.x, c.y + depend0.offset.y);
            NeighborItem depend1 = neighborsInfo[item.dependNeighboIdx1];
            int d1OffsetX = depend1.needOffsetX ? _offsetX : 0;
            dependCoord1 = new Coord(c.x - d1OffsetX + depend1.offset.x, c.y + depend1.offset.y);
        }
        else
        {
            dependCoord0 = new Coord();
            dependCoord1 = new Coord();
        }
    }

    public class HexNear
    {
        public Coord coord;
        public float dis;
        public List<Coord> depends;
    }

    /// <summary>
    /// Lists the same 12 neighbors by hand, in another order and with explicit depend coords, for
    /// TestNeighborCoord to compare against the table.
    /// </summary>
    private List<HexNear> GetNearNodes(Coord c)
    {
        int offsetX = ((c.y & 1) == 0) ? 0 : 1;

        Coord n1 = new Coord(c.x - offsetX, c.y + 1);
        Coord n2 = new Coord(c.x - offsetX + 1, c.y + 1);
        Coord n4 = new Coord(c.x - offsetX, c.y - 1);
        Coord n5 = new Coord(c.x - offsetX + 1, c.y - 1);
        Coord n7 = new Coord(c.x - 1, c.y);
        Coord n8 = new Coord(c.x + 1, c.y);

        Coord n9 = new Coord(c.x, c.y + 2);
        Coord n10 = new Coord(c.x, c.y - 2);

        Coord naramb1 = new Coord(c.x - offsetX - 1, c.y + 1);
        Coord naramb2 = new Coord(c.x - offsetX + 2, c.y + 1);
        Coord naramb3 = new Coord(c.x - offsetX - 1, c.y - 1);
        Coord naramb4 = new Coord(c.x - offsetX + 2, c.y - 1);


        List<HexNear> nears = new List<HexNear>();
        nears.Add(new HexNear { coord = n1, dis = 1, depends = null });
        nears.Add(new HexNear { coord = n2, dis = 1, depends = null });
        nears.Add(new HexNear { coord = n4, dis = 1, depends = null });
        nears.Add(new HexNear { coord = n5, dis = 1, depends = null });
        nears.Add(new HexNear { coord = n7, dis = 1, depends = null });
        nears.Add(new HexNear { coord = n8, dis = 1, depends = null });

        nears.Add(new HexNear { coord = n9, dis = 1.732f, 
            depends = new List<Coord>() { n1, n2 }});
        nears.Add(new HexNear { coord = n10, dis = 1.732f,
            depends = new List<Coord>() { n4, n5 } });
        nears.Add(new HexNear { coord = naramb1, dis = 1.732f, 
            depends = new List<Coord>() { n1, n7 } });
        nears.Add(new HexNear { coord = naramb2, dis = 1.732f, 
            depends = new List<Coord>() { n2, n8 } });
        nears.Add(new HexNear { coord = naramb3, dis = 1.732f, 
            depends = new List<Coord>() { n4, n7 } });
        nears.Add(new HexNear { coord = naramb4, dis = 1.732f, 
            depends = new List<Coord>() { n5, n8} });


        return nears;
    }

    /// <summary>
    /// Heuristic cost on the same grid. Coords are doubled with even rows shifted right by one, so
    /// cells in adjacent rows differ by 1 in x and 2 in y; the difference is split into two
    /// diagonal components, rewritten when their signs differ, and priced as cost-1 steps plus
    /// 1.732 steps. E.g. (5,4) to (5,6): doubled (11,8) and (11,12), components 1 and 1, result
    /// 1.732; (5,4) to (6,4): components 1 and −1 become 0 and 1, result 1.
    /// </summary>
    public static float CalcDis(int srcx, int srcy, int dstx, int dsty)
    {
        srcx = srcx * 2 + (srcy % 2 == 0 ? 1 : 0);
        srcy = srcy * 2;

        dstx = dstx * 2 + (dsty % 2 == 0 ? 1 : 0);
        dsty = dsty * 2;

        int xDiff = dstx - srcx;
        int yDiff = dsty - srcy;
        int tmpWidthDiff = (xDiff + yDiff / 2) / 2;
        int tmpHeightDiff = (yDiff / 2 - xDiff) / 2;

        if (tmpWidthDiff * tmpHeightDiff < 0)
        {
            int t1 = Math.Abs(tmpWidthDiff + tmpHeightDiff);
            int t2 = Math.Min(Math.Abs(tmpWidthDiff), Math.Abs(tmpHeightDiff));

            tmpWidthDiff = t1;
            tmpHeightDiff = t2;
        }

        int tmpMax = Math.Max(Math.Abs(tmpWidthDiff), Math.Abs(tmpHeightDiff));
        int tmpMin = Math.Min(Math.Abs(tmpWidthDiff), Math.Abs(tmpHeightDiff));

        return tmpMax - tmpMin + tmpMin * 1.732f;
    }

    /// <summary>
    /// Logs "0", "1" or "2" and returns false at the first mismatch in coord or either depend cell,
    /// with depends matching in either order; adjacent cells compare (0,0) with (0,0).
    /// </summary>
    private bool TestNeighborCoord(Coord curCoord)
    {
        foreach (HexNear near in GetNearNodes(curCoord))
        {
            Coord nc = near.coord;
            float nd = near.dis;
            bool hasDepends = (near.depends != null);
            Coord ndsc0 = new Coord();
            Coord ndsc1 = new Coord();
            if (hasDepends)
            {
                ndsc0 = near.depends[0];
                ndsc1 = near.depends[1];
            }

            int neighborIdx = GetNeighborIndex(curCoord, nc);

            Coord nc2;
            float nd2;
            bool hasDepends2;
            Coord ndsc2_0;
            Coord ndsc2_1;

            GetNeighbor(curCoord, neighborIdx, out nc2, out nd2, out hasDepends2, out ndsc2_0, out ndsc2_1);
            if (nc != nc2)
            {
                Debug.LogError("0");
                return false;
            }

            if (ndsc0 != ndsc2_0 && ndsc0 != ndsc2_1)
            {
                Debug.LogError("1");
                return false;
            }

            if (ndsc1 != ndsc2_0 && ndsc1 != ndsc2_1)
            {
                Debug.LogError("2");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Covers all four x/y parity combinations; results show only through the logs.
    /// </summary>
    private void TestNeighbor()
    {
        Debug.LogError("TestNeighbor In");
        Coord[] testCoords = new Coord[] {
            new Coord(100, 100),
            new Coord(101, 100),
            new Coord(100, 101),
            new Coord(101, 101),
        };
        foreach (Coord curCoord in testCoords)
        {
            TestNeighborCoord(curCoord);
        }
    }

    /// <summary>
    /// Optional tile array indexed [y, x]; null makes IsBlock ask MapProxy instead.
    /// </summary>
    private MapTileVO[,] mMap;
}
