/*
 * Hierarchical timing profiler. Each BeginProfile pushes a token onto a breadcrumb stack and opens
 * the node at that path in a per-root tree. The matching EndProfile closes that node, adds its
 * elapsed time to the node's totals and pops the stack. Child nodes are created lazily, so the
 * same token nested under different parents gets separate nodes. Time spent in the profiler's own
 * bookkeeping is charged to each ancestor's sample_cost and subtracted when that ancestor closes.
 * Calls must pair in last-in-first-out order.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

internal class PerfTool
{
    public enum DumpStyle
    {
        NATIVE = -1,

        DESCEND_TOTAL_TIME = 0,

        DESCEND_INVOKE_COUNT = 1,

        DESCEND_AVERAGE_INVOKE_TIME = 2,

        DESCEND_MAX_INVOKE_TIME = 3,
    };

    /// <summary>
    /// Shared instance that PerfStub calls, and all nesting state lives in its fields.
    /// </summary>
    private static PerfTool _instance = new PerfTool();

    public static PerfTool Instance
    {
        get { return _instance; }
    }

    #region INTERFACE

    public PerfTool()
    {
    }

    public void BeginProfile(string token)
    {
        DoBegin(token);
    }

    public void EndProfile(string token)
    {
        DoEnd(token);
    }

    public string GetResultDump(DumpStyle style)
    {
        return DoDump(style);
    }

    public void Reset()
    {
        // Call this only while no sample is open, because EndProfile reads the top of the
        // breadcrumb stack.
        _breadcrumbs.Clear();
        roots.Clear();
    }

    #endregion

    #region INTERNAL IMPL

    private void DoBegin(string token)
    {
        var current = Utils.UnixTimeMS;

        // We're open the new profile
        if (_breadcrumbs.Count == 0 && !roots.ContainsKey(token))
        {
            roots.Add(token, new PerfTreeNode(token));
        }
        _breadcrumbs.Add(token);

        // Resolving after the push gives the node named by the full path, so the path ["A","B"]
        // resolves to A's child B.
        var node = SeekCurNode();
        node.Open();
        AmendSampleCost(node, current);
    }

    private void DoEnd(string token)
    {
        var current = Utils.UnixTimeMS;

        // "break pair warning";
        Utils.Assert(_breadcrumbs[_breadcrumbs.Count - 1] == token, System.String.Empty);

        // Resolve before popping, so that the closed node is the one at this token's own path.
        var node = SeekCurNode();
        node.Close(current);

        _breadcrumbs.RemoveAt(_breadcrumbs.Count - 1);
        AmendSampleCost(node, current);
    }

    private PerfTreeNode SeekCurNode()
    {
        var cur = roots[_breadcrumbs[0]];
        var nxt = cur;
        for (int seeker = 1, count = _breadcrumbs.Count; seeker < count; ++seeker)
        {
            nxt = cur.GetChild(_breadcrumbs[seeker]);
            cur = nxt;
        }
        return nxt;
    }

    /// <summary>
    /// Charges the time from stub to now, which is the cost of this Begin or End call, to every
    /// ancestor of cur. Close subtracts that cost so that enclosing samples exclude profiler
    /// overhead.
    /// </summary>
    private void AmendSampleCost(PerfTreeNode cur, ulong stub)
    {
        var ascend = cur.parent;
        var current = Utils.UnixTimeMS;
        while (ascend != null)
        {
            ascend.sample_cost += (current - stub);
            ascend = ascend.parent;
        }
    }

    private string DoDump(DumpStyle style)
    {
        if (style == DumpStyle.NATIVE)
        {
            return DoDumpNative();
        }
        else
        {
            // Indexing works because the array order matches the enum values 0 to 3.
            var cmp = comparers[(int)style];
            return DoDumpRespective(cmp);
        }
    }

    private string DoDumpNative()
    {
        var sb = new StringBuilder();
        

        return sb.ToString();
    }

    private string DoDumpRespective(NodeComparer comparer)
    {
        return String.Empty;
    }

    private static int Comparer_INVOKE_COUNT(PerfTreeNode lhr, PerfTreeNode rhr)
    {
        return 0;
    }

    private static int Comparer_TOTAL_TIME(PerfTreeNode lhr, PerfTreeNode rhr)
    {
        return 0;
    }

    private static int Comparer_AVERAGE_INVOKE_TIME(PerfTreeNode lhr, PerfTreeNode rhr)
    {
        return 0;
    }

    private static int Comparer_MAX_INVOKE_TIME(PerfTreeNode lhr, PerfTreeNode rhr)
    {
        return 0;
    }

    private delegate int NodeComparer(PerfTreeNode lhr, PerfTreeNode rhr);

    private static NodeComparer[] comparers = { Comparer_TOTAL_TIME, Comparer_INVOKE_COUNT, Comparer_AVERAGE_INVOKE_TIME, Comparer_MAX_INVOKE_TIME };

    #endregion

    /// <summary>
    /// Stack of open tokens from outermost to innermost; an empty stack means no sample is open.
    /// </summary>
    private List<string> _breadcrumbs = new List<string>();

    private Dictionary<string, PerfTreeNode> roots = new Dictionary<string, PerfTreeNode>();

    #region INNER CLASS

    private class PerfTreeNode
    {
        /// <summary>
        /// These start at the opposite extremes so that the first Close sets both.
        /// </summary>
        public double max = Double.MinValue;
        public double min = Double.MaxValue;

        public PerfTreeNode parent;
        public string token;

        public double total;
        public int invokes;

        /// <summary>
        /// Reset on each Open, so it holds only the overhead accrued within the current invocation.
        /// </summary>
        public double sample_cost;

        private Dictionary<string, PerfTreeNode> childrens;
        private ulong startstamp;

        public PerfTreeNode(string token)
        {
            this.token = token;
        }

        public PerfTreeNode GetChild(string token)
        {
            PerfTreeNode node = null;
            if (childrens == null)
            {
                childrens = new Dictionary<string, PerfTreeNode>();
                node = new PerfTreeNode(token);
                node.parent = this;
                childrens.Add(token, node);
                return node;
            }

            if (!childrens.TryGetValue(token, out node))
            {
                node = new PerfTreeNode(token);
                node.parent = this;
                childrens.Add(token, node);
            }
            return node;
        }

        public void Open()
        {
            ++invokes;
            sample_cost = 0;
            startstamp = Utils.UnixTimeMS;
        }

        public void Close(ulong stub)
        {
            // For example, a node opened at 1000 and closed at 1050, with 4 of nested profiler
            // cost, gets a delta of 46.
            var delta = stub - startstamp - sample_cost;
            total += delta;
            max = Math.Max(delta, max);
            min = Math.Min(delta, min);
        }
    }

    #endregion
}
