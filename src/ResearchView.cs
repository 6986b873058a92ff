/*
 * Shows a research tree as one tab per category and a scrollable board of slots joined by
 * connector lines. Init creates the tabs and sets the pool creators, then SetData rebuilds the
 * board for the chosen category: it recycles slots, sizes the scroll area from the column count,
 * fills each slot with its label, level text and job times, and calls DoLayout to place slots and
 * draw lines and staggers. All slots, lines and staggers come from Lazyman pools; after each
 * rebuild the items in use are shown and the spare ones hidden. Init must run before SetData,
 * which reads categories and toggles and draws from the pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchView : GUIView, IEventMenuView {
    /// <summary>
    /// Color tags wrapped around label text, with colorSuffix closing each prefix.
    /// </summary>
    private const string colorSuffix = "[-]";
    private const string unlockedColorPrefix = "[f0c067]";
    private const string lockedColorPrefix = "[c4b596]";
    private const string maxLevelColorPrefix = "[15d740]";

    public Action<ResearchGraphVO> hdlSlotClicked;
    public Action<int> hdlToggleClicked;

    public GameObject swapButtonRoot;
    public ResearchToggle toggleTemplate;

    public ScrollView scrollViewBoard;

    /// <summary>
    /// Row anchors for the four slot styles; GetDesiredPosition picks the array by style and the
    /// entry by row minus one, so rows start at 1.
    /// </summary>
    public Transform[] layout1;
    public Transform[] layout2;
    public Transform[] layout3;
    public Transform[] layout4;

    /// <summary>
    /// intervalStub's local x is the spacing between columns; intervalStub2's local x is how far a
    /// connector runs right of an ancestor slot before it turns.
    /// </summary>
    public Transform intervalStub;
    public Transform intervalStub2;

    public ResearchSlot slotTemplate;

    public UISprite horizonLineTemplate;
    public UISprite verticalLineTemplate;
    public UISprite staggerTemplate;

    public GUIAnchor dragContent;
    public GameObject horizonLineRoot;
    public GameObject verticalLineRoot;
    public GameObject staggerRoot;

    public Color unlockLineColor = new Color(102f / 255, 70f / 255, 24f / 255);
    public Color lockedLineColor = new Color(79f / 255, 79f / 255, 79f / 255);

    public Color unlockStaggerColor = new Color(218f / 255, 149f / 255, 51f / 255);
    public Color lockedStaggerColor = new Color(170f / 255, 170f / 255, 170f / 255);

    /// <summary>
    /// Extra board width added after the last column.
    /// </summary>
    public float extraLableWidth = 230f;

    private List<string> categories;
    private List<ResearchToggle> toggles = new List<ResearchToggle>();

    /// <summary>
    /// Pools that reuse instantiated objects across rebuilds instead of destroying them.
    /// </summary>
    private Lazyman<ResearchSlot> slots = new Lazyman<ResearchSlot>();
    private Lazyman<UISprite> horizonLines = new Lazyman<UISprite>();
    private Lazyman<UISprite> verticalLines = new Lazyman<UISprite>();
    private Lazyman<UISprite> staggers = new Lazyman<UISprite>();

    public void Init(List<string> researchSorts, int defaultIdx) {
        // The creators must be set before any Get, which is why they come before the SetData call
        // at the end of Init.
        slots.creator = () => { return Instantiate<ResearchSlot>(slotTemplate); };
        horizonLines.creator = () => { return Instantiate<UISprite>(horizonLineTemplate); };
        verticalLines.creator = () => { return Instantiate<UISprite>(verticalLineTemplate); };
        staggers.creator = () => { return Instantiate<UISprite>(staggerTemplate); };

        categories = researchSorts;
        int count = categories.Count;
        float width = toggleTemplate.gameObject.GetComponent<GUIAnchor>().Width;
        for (int i = 0; i < count; ++i) {
            string cat = categories[i];

            var toggle = Instantiate<ResearchToggle>(toggleTemplate);
            toggle.callback = OnToggleClicked;
            Utils.SetActive(toggle.gameObject, true);
            toggles.Add(toggle);

            Utils.AddChildAndReset(swapButtonRoot, toggle.gameObject);
            var anim = toggle.GetComponent<GUIAnchor>();
            // Toggles run left to right, each overlapping the previous by 5 units: with width 120,
            // toggle 2 sits at x = 230.
            anim.Position = new Vector2((width - 5f) * i, 0);
            anim.SetDirty();

            // cat is a per-iteration local, so each hint checks its own category.
            toggle.hint.GetComponent<UpgradeHintFlag>().hdlActive = () => {
                return App.ProxyMgr.ResearchProxy.IsUpgradable(cat);
            };
        }

        SetData(defaultIdx);
        GetComponent<GUIAnchor>().ForceUpdateLayouts();
    }

    private void OnToggleClicked(int idx) {
        if (hdlToggleClicked != null) {
            hdlToggleClicked(idx);
        }
    }

    private string GetToggleDesc(string category) {
        return DI18n.T("research.sort." + category);
    }

    private string GetToggleIcon(string category) {
        return category;
    }

    public void SetData(int idx) {
        // idx indexes both categories and the toggles list, which Init built in the same order.
        Utils.Assert(idx >= 0 && idx < categories.Count);
        for (int i = 0; i < categories.Count; ++i) {
            toggles[i].SetData(i, i == idx, GetToggleDesc(categories[i]), GetToggleIcon(categories[i]));
        }

        string category = categories[idx];

        // Returns every slot to storage so the Gets below reuse them; any slot left in storage is
        // hidden further down.
        slots.Flush();

        ResearchProxy researchProxy = App.ProxyMgr.ResearchProxy;
        Utils.AssertNotNull(researchProxy);
        ResearchGraphVO[][] graph = researchProxy.GraphTreeDict[category];
        // The tree data is refreshed before its levels, lock flags and ancestors are read below.
        researchProxy.TreeHelper.RefreshTreeData(graph);

        // The first column's x is used as a margin on both sides: with layout1[0] x = 100, 5
        // columns and an interval of 200, the width is 200 + 800 + 230 = 1230.
        dragContent.Width = layout1[ 0 ].localPosition.x * 2 + (graph.Length - 1) * intervalStub.localPosition.x + extraLableWidth;
        dragContent.SetDirty();
        // Centering the bounds at (width/2, -height/2) makes the content extend right and down
        // from the board origin.
        scrollViewBoard.SetBounds(new Bounds(new Vector2(dragContent.width / 2, -dragContent.height / 2), dragContent.Size));

        foreach (ResearchGraphVO[] column in graph) {
            foreach (ResearchGraphVO item in column) {
                ResearchSlot slot = slots.Get();

                ulong startTime = 0;
                ulong endTime = 0;
                // Slots without a job keep 0 for both times; otherwise the job's end time and
                // duration are scaled by 1000, so EndTime 5000 and Duration 60 give end 5000000
                // and start 4940000.
                if (!String.IsNullOrEmpty(item.jobId)) {
                    JobVO jobVo = App.ProxyMgr.JobProxy.GetJobByJobID(item.jobId);
                    Utils.AssertNotNull(jobVo);

                    endTime = jobVo.EndTime * 1000;
                    startTime = endTime - jobVo.Duration * 1000;
                }

                slot.SetData(item, GetSlotIcon(item), GetSlotDesc(item), GetSlotLevelStr(item), startTime, endTime);
                slot.callback = OnSlotClick;
                Utils.AddChildAndReset(dragContent.gameObject, slot.gameObject);
            }
        }

        slots.ForeachDeck((ResearchSlot slot) => { Utils.SetActive(slot.gameObject, true); });
        slots.ForeachStorage((ResearchSlot slot) => { Utils.SetActive(slot.gameObject, false); });

        // DoLayout needs every slot of this category already in the deck, because it sorts the
        // deck and maps each VO to its slot.
        DoLayout();

        RefreshHourglasses();
    }

    /// <summary>
    /// Scrolls the board so the leftmost column holding a research below max level starts at the
    /// left edge. If every slot is maxed or there are none, minCol stays int.MaxValue and the
    /// offset is clamped to the farthest scroll. Example: minCol 3 with an interval of 200 gives an
    /// offset of 400, which is then capped at the bounds width minus the clip width.
    /// </summary>
    public void ResetPosition() {
        int minCol = int.MaxValue;

        slots.ForeachDeck((ResearchSlot slot) => {
            if (slot.VO.curLevel < slot.VO.maxLevel) {
                minCol = Math.Min(minCol, slot.VO.column);
            }
        });

        float offset = (minCol - 1) * intervalStub.localPosition.x;

        scrollViewBoard.ResetPosition();
        if (offset > 0) {
            offset = Math.Min(offset, scrollViewBoard.bounds.size.x - scrollViewBoard.panel.baseClipRegion.z);
            scrollViewBoard.MoveRelative(new Vector3(-offset, 0, 0));
        }
    }

    /// <summary>
    /// A toggle shows an hourglass when any research job's next level (current level + 1) belongs
    /// to that toggle's category.
    /// </summary>
    private void RefreshHourglasses() {
        List<JobVO> jobs = App.ProxyMgr.JobProxy.GetJobsByType(JobVO.JobType.Research);
        for (int i = 0; i < categories.Count; ++i) {
            string cat = categories[i];
            bool visible = null != jobs.Find((job) => {
                GDSKit.research rData = GDSKit.research.GetInstance(job.GetResearchName(), App.ProxyMgr.ResearchProxy.GetResearchLevel(job.GetResearchName()) + 1);
                return rData.research_sort == cat;
            });

            toggles[i].SetHourglass(visible);
        }
    }

    private void OnSlotClick(ResearchGraphVO vo) {
        if (hdlSlotClicked != null) {
            hdlSlotClicked(vo);
        }
    }

    private string GetSlotIcon(ResearchGraphVO vo) {
        return vo.name;
    }

    private string GetSlotDesc(ResearchGraphVO vo) {
        string prefix = DI18n.T("research." + vo.name + ".name");
        string color = vo.isGraphicUnlocked ? unlockedColorPrefix : lockedColorPrefix;

        return color + prefix + colorSuffix;
    }

    /// <summary>
    /// At max level the whole "cur/max" is green. Below max, locked slots show it all in the locked
    /// color, while unlocked ones color only the current level: cur 2, max 5 gives
    /// [f0c067]2[-][c4b596]/5[-].
    /// </summary>
    private string GetSlotLevelStr(ResearchGraphVO vo) {
        if (vo.curLevel >= vo.maxLevel) {
            return maxLevelColorPrefix + vo.curLevel + "/" + vo.maxLevel + colorSuffix;
        } else {
            if (!vo.isGraphicUnlocked) {
                return lockedColorPrefix + vo.curLevel + "/" + vo.maxLevel + colorSuffix;
            } else {
                return unlockedColorPrefix + vo.curLevel + colorSuffix + lockedColorPrefix + "/" + vo.maxLevel + colorSuffix;
            }
        }
    }

    #region Layout
    private void DoLayout() {
        // Slots with more ancestors come first, so merging slots claim their ancestors with mode 2
        // before single-parent slots try the same ancestors.
        slots.deck.Sort((ResearchSlot lhr, ResearchSlot rhr) => {
            return lhr.VO.ancestors.Count > rhr.VO.ancestors.Count ? -1 : 1;
        });

        // Maps each VO to its slot so an ancestor's slot can be found when drawing edges.
        Dictionary<ResearchGraphVO, ResearchSlot> mapping = new Dictionary<ResearchGraphVO, ResearchSlot>();

        slots.ForeachDeck((slot) => {
            slot.transform.localPosition = GetDesiredPosition(slot.VO.column, slot.VO.row, slot.VO.style);
            mapping.Add(slot.VO, slot);
        });

        horizonLines.Flush();
        verticalLines.Flush();
        staggers.Flush();

        // Holds the connector mode first used from each ancestor; a later edge from that ancestor
        // with a different mode is a conflict and gets a direct route instead.
        Dictionary<ResearchGraphVO, int> occupied = new Dictionary<ResearchGraphVO, int>();
        slots.ForeachDeck((slot) => {
            ResearchGraphVO item_vo = slot.VO;
            if (item_vo.ancestors.Count <= 0) {
                // This is root node
                return;
            }

            foreach (ResearchGraphVO anc_vo in item_vo.ancestors) {
                Utils.Assert(anc_vo.column == item_vo.column - 1);

                // Mode 2 when the child merges several parents, 1 when the parent fans out to
                // several children, 0 for a plain one-to-one edge.
                int mode = 0;
                if (item_vo.ancestors.Count > 1) {
                    mode = 2;
                } else if (anc_vo.descendants.Count > 1) {
                    mode = 1;
                } else {
                    mode = 0;
                }

                bool Overlapping = occupied.ContainsKey(anc_vo);
                bool Conflicted = Overlapping && (occupied[anc_vo] != mode);
                if (!Conflicted) {
                    if (!Overlapping) {
                        occupied.Add(anc_vo, mode);
                    }

                    DrawLine(item_vo.isGraphicUnlocked, slot, mapping[anc_vo], 0);

                    switch (mode) {
                        case 2:
                            // For a merge the stagger sits on the child's left junction; for a
                            // fan-out it sits on the parent's right turning point.
                            DrawStagger(item_vo.isGraphicUnlocked, slot, 0);
                            break;
                        case 1:
                            DrawStagger(item_vo.isGraphicUnlocked, mapping[anc_vo], 1);
                            break;
                        case 0:
                            break;
                    }
                } else {
                    // A conflicting edge runs along the child's row back to the ancestor's x and
                    // then vertically at that x, with a stagger at the corner when the child has
                    // several parents.
                    int conflictMode = occupied[anc_vo];
                    Utils.Assert(mode != 0 && conflictMode != 0);

                    DrawLine(item_vo.isGraphicUnlocked, slot, mapping[anc_vo], 1);

                    if (item_vo.ancestors.Count > 1) {
                        DrawStagger2(item_vo.isGraphicUnlocked, new Vector2(mapping[anc_vo].PosX, slot.PosY));
                    }
                }
            }
        });

        horizonLines.ForeachDeck((obj) => { Utils.SetActive(obj.gameObject, true); });
        horizonLines.ForeachStorage((obj) => { Utils.SetActive(obj.gameObject, false); });

        verticalLines.ForeachDeck((obj) => { Utils.SetActive(obj.gameObject, true); });
        verticalLines.ForeachStorage((obj) => { Utils.SetActive(obj.gameObject, false); });

        staggers.ForeachDeck((obj) => { Utils.SetActive(obj.gameObject, true); });
        staggers.ForeachStorage((obj) => { Utils.SetActive(obj.gameObject, false); });
    }

    // mode == 0: draw line from "begin" to middle and then to "end"
    // mode == 1: draw line from "begin" to "end"
    // mode == 2 : not supported
    private void DrawLine(bool isUnlocked, ResearchSlot from, ResearchSlot to, int mode) {
        // Unlocked items are drawn one depth above the template and locked items one below, so
        // unlocked lines stay on top where they cross.
        var color = isUnlocked ? unlockLineColor : lockedLineColor;
        var depthOffset = isUnlocked ? 1 : -1;

        if (mode == 0) {
            if (from.VO.style == to.VO.style && from.VO.row == to.VO.row) {
                DrawHorizonLine(from.PosX, to.PosX, from.PosY, color, depthOffset);
            } else {
                // Three segments meet at the ancestor's x + offset2: with an interval of 200 and a
                // stub2 x of 80, ancestor x 0 and child x 200 give segments 0–80 and 80–200 and a
                // vertical line at 80.
                float offset2 = intervalStub2.localPosition.x;
                float offset = intervalStub.localPosition.x - offset2;

                DrawHorizonLine(to.PosX, to.PosX + offset2, to.PosY, color, depthOffset);
                DrawHorizonLine(from.PosX, from.PosX - offset, from.PosY, color, depthOffset);
                DrawVerticalLine(to.PosY, from.PosY, to.PosX + offset2, color, depthOffset);
            }
        } else if (mode == 1) {
            // Horizontal along the child's row to the ancestor's x, then vertical at the
            // ancestor's x.
            DrawHorizonLine(to.PosX, from.PosX, from.PosY, color, depthOffset);
            DrawVerticalLine(to.PosY, from.PosY, to.PosX, color, depthOffset);
        } else {
            throw new NotSupportedException();
        }
    }

    // Draw horizon line from "from" to "to" at position "y".
    private void DrawHorizonLine(float from, float to, float y, Color color, int depthOffset) {
        // Endpoints are put in order, so callers may pass them either way.
        float begin = from < to ? from : to;
        float end = from >= to ? from : to;

        UISprite line = horizonLines.Get();
        Utils.AddChildAndReset(horizonLineRoot, line.gameObject);
        line.depth = horizonLineTemplate.depth + depthOffset;
        line.color = color;
        // The length is grown by the line thickness and shifted back by half of it so joined
        // segments cover each other's corners: from 0 to 80 with height 4 gives width 84 at x =
        // -2.
        line.width = Mathf.CeilToInt(end - begin) + line.height;
        line.transform.localPosition = new Vector2(begin - line.height / 2f, y);
    }

    // Draw vertical line from "from" to "to" at position "x".
    private void DrawVerticalLine(float from, float to, float x, Color color, int depthOffset) {
        float begin = from < to ? from : to;
        float end = from >= to ? from : to;

        UISprite line = verticalLines.Get();
        Utils.AddChildAndReset(verticalLineRoot, line.gameObject);
        line.depth = verticalLineTemplate.depth + depthOffset;
        line.color = color;
        line.height = Mathf.CeilToInt(end - begin) + line.width;
        line.transform.localPosition = new Vector2(x, begin - line.width / 2f);
    }

    // Draw a stagger where.
    // style:
    //    0 : left
    //    1 : right
    private void DrawStagger(bool isUnlocked, ResearchSlot where, int style) {
        // These are the same junction points DrawLine uses in its three-segment route, so the
        // staggers land on the line corners.
        float offset2 = intervalStub2.localPosition.x;
        float offset = intervalStub.localPosition.x - offset2;

        switch (style) {
            case 0:
                DrawStagger2(isUnlocked, new Vector2(where.PosX - offset, where.PosY));
                break;
            case 1:
                DrawStagger2(isUnlocked, new Vector2(where.PosX + offset2, where.PosY));
                break;
            default:
                throw new NotSupportedException();
        }
    }

    private void DrawStagger2(bool isUnlocked, Vector2 pos) {
        var depthOffset = isUnlocked ? 1 : -1;

        UISprite stagger = staggers.Get();
        Utils.AddChildAndReset(staggerRoot, stagger.gameObject);
        stagger.transform.localPosition = pos;
        stagger.color = isUnlocked ? unlockStaggerColor : lockedStaggerColor;
        stagger.depth = staggerTemplate.depth + depthOffset;
    }

    private Vector2 GetDesiredPosition(int col, int row, int style) {
        // Columns start at 1: column 3 with an interval of 200, style 2 and row 1 gives x = 400 +
        // layout2[0] x and y = layout2[0] y. A style outside 1–4 throws.
        float xOff = (col - 1) * intervalStub.localPosition.x;
        Transform pos = null;
        switch (style) {
            case 1:
                pos = layout1[ row - 1 ];
                break;
            case 2:
                pos = layout2[ row - 1 ];
                break;
            case 3:
                pos = layout3[ row - 1 ];
                break;
            case 4:
                pos = layout4[ row - 1 ];
                break;
            default:
                throw new NotSupportedException();
        }

        return new Vector2( xOff + pos.localPosition.x, pos.localPosition.y );
    }
    #endregion

    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> setFooterHdl) {
        // This view have not footer content
    }

    public void AfterAttach() {
    }

    /// <summary>
    /// No footer is shown, so SetFooterHandler ignores its handler.
    /// </summary>
    public bool HasFooter() {
        return false;
    }

    /// <summary>
    /// Object pool: deck holds the items in use and storage the spare ones. Items are never
    /// destroyed, and activation is left to the callers.
    /// </summary>
    private class Lazyman<T> {
        public Func<T> creator;
        public List<T> deck = new List<T>();
        public List<T> storage = new List<T>();

        public void ForeachDeck(Action<T> proc) {
            foreach (T t in deck) {
                proc(t);
            }
        }

        public void ForeachStorage(Action<T> proc) {
            foreach (T t in storage) {
                proc(t);
            }
        }

        /// <summary>
        /// Reuses the most recently stored item first, and calls creator only when storage is
        /// empty.
        /// </summary>
        public T Get() {
            if (storage.Count > 0) {
                // It has elements in storage, then pick last up
                int rear = storage.Count - 1;
                var t = storage[rear];
                storage.RemoveAt(rear);
                deck.Add(t);
                return t;
            } else {
                // Has no elements in storage, create one
                Utils.AssertNotNull(creator);
                T t = creator();
                deck.Add(t);
                return t;
            }
        }

        /// <summary>
        /// Moves everything in use back to storage without deactivating it, so callers hide the
        /// leftovers after refilling.
        /// </summary>
        public void Flush() {
            storage.AddRange(deck);
            deck.Clear();
        }
    }
}
