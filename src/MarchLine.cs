/*
 * Moves a column of troop transforms along a smoothed path so that they follow elapsed march time,
 * and tints the path mesh, the arrow and the troop materials by relation. Start records each
 * troop's signed offset from the middle of the column. InitMarchLine stores the march data, builds
 * the path and its mesh, and places the troops once. Update then repositions them every frame from
 * server time until the end time passes, when Arrive raises Arriving and destroys the object.
 * UpdateMarchState must supply a nonzero end time before any movement happens, and setRelation
 * needs the mesh built by SetMarchCorners.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarchLine : MonoBehaviour
{
    public delegate void ArrivingCallback(string marchId);

    /// <summary>
    /// Per-troop working data; node i belongs to troopList[i].
    /// </summary>
    private class sTroopNode
    {
        public Vector3 segment;
        public Vector3 position;
        /// <summary>
        /// After Start this holds the column-center distance minus the troop's cumulative distance.
        /// For three troops spaced 2 apart, the cumulative values 0, 2, 4 and center 2 give offsets
        /// 2, 0 and -2, so the first troop leads.
        /// </summary>
        public float disToMarchCenter;
        /// <summary>
        /// Scratch distance still to be walked along the path while a node is being placed.
        /// </summary>
        public float disTemp;
        public bool isFinish;	
    }

    private List<sTroopNode> troopNodeList;
    public List<Transform> troopList = new List<Transform>();
    public SpriteRenderer sprArrow;

    private const float CursorCount = 5f;
    private const float StartMargin = 4f;
    private const float EndMargin = 4f;

    public MeshFilter lineMeshFilter;
    public MeshRenderer lineMeshRenderer;
    private MarchLineMeshBase meshLine;
    private bool RangeDisplay = false;

    /// <summary>
    /// Scaled by _totalLength / _duration to get the per-frame rotation limit.
    /// </summary>
    public float MaxRotateDegreesDelta = 1.3f;

    private bool isFullLine
    {
        get;
        set;
    }

    public event ArrivingCallback Arriving;

    void Start()
    {
        troopNodeList = new List<sTroopNode>(troopList.Count);
        for (int i = 0; i < troopList.Count; ++i)
        {
            sTroopNode node = new sTroopNode();
            troopNodeList.Add(node);
        }

        Vector2 segment = Vector2.zero;
        Vector2 lastSegment = segment;
        Vector2 current = Vector2.zero;
        Vector2 last = Vector2.zero;

        float totalDis = 0;
        // Distances are measured on the XZ plane, ignoring height; node 0 keeps a cumulative
        // distance of zero.
        for (int i = 1; i < troopList.Count; ++i)
        {
            Transform currentTrans = troopList[i];
            Transform lastTrans = troopList[i - 1];

            current.x = currentTrans.position.x;
            current.y = currentTrans.position.z;
            last.x = lastTrans.position.x;
            last.y = lastTrans.position.z;

            totalDis += Vector2.Distance(current, last);
            troopNodeList[i].disToMarchCenter = totalDis;

            // The first pair only adds distance; later pairs log an error when the direction
            // between troops turns by more than 90 degrees.
            if (i == 1)
                continue;

            segment = last - current;
            if (Vector2.Dot(segment, lastSegment) < 0.0f)
            {
                Debug.LogError("MarchLine: Troop nodes is not in order line");
            }

            lastSegment = segment;
        }
        // Half of the chain length marks the column's middle.
        float centerDis = totalDis * 0.5f;
        for (int i = 0; i < troopNodeList.Count; ++i)
        {
            troopNodeList[i].disToMarchCenter = centerDis - troopNodeList[i].disToMarchCenter;
        }
    }

    /// <summary>
    /// Falls back to this object's own position when there are no troops.
    /// </summary>
    public Vector3 GetFocusPos()
    {
        if (troopList.Count == 0)
            return transform.position;
        return troopList[0].position;
    }

    public void InitMarchLine(MarchVO vo,
                              Vector3[] corners,
                              bool fullLine)
    {
        marchVO = vo;
        isFullLine = fullLine;
        SetMarchCorners(corners);
        updateGeneral();
    }

    public void SetMarchCorners(Vector3[] corners)
    {
        // The smoothed corners, not the raw ones, define every segment length and all troop
        // placement.
        _corners = MarchLineHelper.Smooth(corners, 1.0f, 3);

        _segLength = new float[_corners.Length - 1];
        _totalLength = 0;
        for (int i = 0; i < _corners.Length - 1; i++)
        {
            var l = (_corners[i + 1] - _corners[i]).magnitude;
            _segLength[i] = l;
            _totalLength += l;
        }

        // The flag must already be set here; InitMarchLine sets it before this call.
        if (isFullLine)
        {
            meshLine = new MarchLineMeshLong();
            meshLine.line = lineMeshFilter;
            meshLine.lineRender = lineMeshRenderer;
            meshLine.line.mesh = MarchLineHelper.CreateLineMesh(_corners, 0.1f);
        }
        else
        {
            meshLine = new MarchLineMeshShort();
            meshLine.line = lineMeshFilter;
            meshLine.lineRender = lineMeshRenderer;
            meshLine.line.mesh = MarchLineHelper.CreateLineMeshShort(_corners, 0.1f);
        }

        // Makes the next placement snap rotations instead of easing them.
        _isFirstUpdate = true;
    }

    void Update()
    {
        // Nothing moves until marchVO is assigned, and nothing moves after arrival.
        if (marchVO != null && !_arrived)
        {
            updateGeneral();
        }
    }

    void OnDestroy()
    {
        // Stops further updates and any later Arrive from raising Arriving.
        _arrived = true;
    }

    /// <summary>
    /// Both values are in server-time units; an end time of zero keeps updateGeneral idle.
    /// </summary>
    public void UpdateMarchState(ulong endTime, ulong duration)
    {
        _endTime = endTime;
        _duration = duration;
    }

    public void Arrive()
    {
        if (_arrived)
        {
            return;
        }

        // Subscribers get the march id before destruction; the _arrived check above stops a second
        // call.
        Arriving(marchVO.MarchInfo.id);
        _arrived = true;
        Destroy(gameObject);
    }

    private void updateLine(float rate)
    {
        if (RangeDisplay)
        {
            var h = rate * _totalLength * CursorCount;
            var s = h - (_dispLength * CursorCount / 2.0f);
            var e = h + (_dispLength * CursorCount / 2.0f);
        }
    }

    private void updateTroopListPosition(float rate)
    {
        // Distance the column's middle has covered; rate 0.5 on a path of length 10 gives 5.
        float totalLength = _totalLength * rate;
        for (int i = 0; i < troopNodeList.Count; ++i)
        {
            // Adding the offset puts leading troops ahead of the middle and trailing troops behind
            // it.
            troopNodeList[i].disTemp = totalLength + troopNodeList[i].disToMarchCenter;
            troopNodeList[i].isFinish = false;
        }

        // Each unplaced node consumes whole segments until its remaining distance fits inside one.
        // With segments of 4 and 6 and disTemp 7, the first segment leaves 3, and the node lands 3
        // along the second segment.
        for (int i = 0; i < _segLength.Length; ++i)
        {
            var segLen = _segLength[i];
            bool isFinish = true;
            for (int j = 0; j < troopNodeList.Count; ++j)
            {
                sTroopNode node = troopNodeList[j];
                if(node.isFinish)
                {
                    continue;
                }
                else
                {
                    // On the last segment a node is placed whatever distance remains, so troops
                    // past the end extend along the final direction.
                    if (i == _segLength.Length - 1)
                    {
                        node.position = (_corners[i+1] - _corners[i]).normalized * node.disTemp + _corners[i];
                        node.segment = (_corners[i+1] - _corners[i]).normalized;
                    }
                    else
                    {
                        // A negative disTemp fails this test on the first segment, which places
                        // the troop behind the start along that segment's line.
                        if (node.disTemp > segLen)
                        {
                            node.disTemp -= segLen;
                            isFinish = false;
                        }
                        else
                        {
                            node.position = (_corners[i + 1] - _corners[i]).normalized * node.disTemp + _corners[i];
                            node.segment = (_corners[i + 1] - _corners[i]).normalized;
                            node.isFinish = true;
                        }
                    }
                }
            }

            // Stops scanning segments once every remaining node has been placed.
            if (isFinish)
                break;
        }

        for (int i = 0; i < troopNodeList.Count; ++i)
        {
            sTroopNode node = troopNodeList[i];
            troopList[i].position = node.position;

            // The first placement faces each troop straight along its segment.
            if(_isFirstUpdate)
            {
                troopList[i].rotation = Quaternion.LookRotation(node.segment, Vector3.up);
            }
            else
            {
                Quaternion currentQuaternion = troopList[i].rotation;
                Quaternion quaternion = Quaternion.LookRotation(node.segment, Vector3.up);
                // The turn per frame is capped at MaxRotateDegreesDelta * _totalLength / _duration
                // degrees; 1.3 * 100 / 50 allows 2.6.
                troopList[i].rotation = Quaternion.RotateTowards(currentQuaternion, quaternion, MaxRotateDegreesDelta * _totalLength / _duration);
            }
        }

        _isFirstUpdate = false;
    }

    private void updateGeneral()
    {
        // Skips all work until UpdateMarchState supplies an end time, and after arrival.
        if (_endTime == 0 || _arrived) return;

        if (App.ProxyMgr.ApplicationProxy.CurrentServerTime >= _endTime)
        {
            Arrive();
        }
        else
        {
            // Fraction of the march already elapsed, counted from the start time _endTime -
            // _duration. With a duration of 60 and 15 elapsed, r is 0.25.
            var r = App.ProxyMgr.ApplicationProxy.DurationSince(_endTime - _duration) / (float)_duration;

            updateTroopListPosition(r);
            updateLine(r);
        }
    }

    private bool _isFirstUpdate = true;
    private ulong _endTime;
    private ulong _duration;

    private Vector3[] _corners;
    private float[] _segLength;
    private float _totalLength;
    private float _dispLength;

    public MarchVO marchVO;

    private bool _arrived;

    private void setDispLength(float r)
    {
        _dispLength = r;
        // Enabled only for a length strictly between epsilon and the full path length.
        RangeDisplay = r > float.Epsilon && r < _totalLength;
    }

    public void setRelation(RelationType _eRelation)
    {
        Color color = Color.red;
        Color arrowColor = Color.red;
        // Controls arrow visibility: own marches hide the arrow, while other relations and
        // unlisted values (red) show it.
        bool isOur = true;
        switch (_eRelation)
        {
            case RelationType.my:
                //自己 显示蓝色的
                color = new Color(24.0f / 255.0f, 111.0f / 255.0f, 1.0f, 1.0f);    //#186FFF
                arrowColor = new Color(24.0f / 255.0f, 111.0f / 255.0f, 1.0f);
                isOur = false;
                break;
            case RelationType.otherCamp:
                //别人 显示红色的
                color = Color.red;
                arrowColor = Color.red;
                break;
            case RelationType.guild:
                //联盟关系
                color = new Color(0f, 1.0f, 171f / 255f, 1.0f);
                arrowColor = new Color(0f, 206f / 255f, 160f / 255f, 151.0f / 255.0f);
                break;
            case RelationType.camp:
                //阵营关系
                color = new Color(1.0f, 153.0f / 255.0f, 0.0f, 1.0f);
                arrowColor = new Color(1.0f, 111.0f / 255.0f, 0.0f, 151.0f / 255.0f);
                break;
        }
        Utils.SetActive(sprArrow.gameObject, isOur);
        sprArrow.color = arrowColor;
        
        // Only child skinned meshes whose material has _ReplaceColor take the line color.
        SkinnedMeshRenderer[] arrayMeshRenderer = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var p in arrayMeshRenderer)
        {
            if (p.material == null)
                continue;
            if (!p.material.HasProperty("_ReplaceColor"))
                continue;
            p.material.SetColor("_ReplaceColor", color);
        }
        // meshLine is created by SetMarchCorners, which therefore has to run before this call.
        meshLine.SetColor(color);
    }
}
