/*
 * Battle overlay that shows one general badge with a connecting reel for each squad, and one HP
 * bar for each building, then repositions them on every BattleUIProxy update. Init must run first,
 * because it fills the three dictionaries keyed by the proxy's squad and building keys. UpdateView
 * refreshes those entries and drops the ones whose keys have vanished, and CloseView destroys them
 * all. Badge positions come from screen positions converted through the GUI camera. Before they
 * are applied, one pass pushes overlapping badge rectangles apart, most crowded first, away from
 * the common centre of all badges.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BattleUIView : MonoBehaviour
{
    public GameObject targetBarPrefab;
    public GameObject generalHeadPrefab;
    public BattleStatusUI status;
    public Transform parent;
    public GeneralUIReel pfbReel;
    public float GeneralUISpeed = 0.06f;

    private Dictionary<string, GeneralHeadInBattle> generals = new Dictionary<string, GeneralHeadInBattle>();
    private Dictionary<string, TargetBar> targets = new Dictionary<string, TargetBar>();
    private Dictionary<string, GeneralUIReel> reels = new Dictionary<string, GeneralUIReel>();
    /// <summary>
    /// World position of the last anchor a reel was drawn to. All squads share this one value, and
    /// it is replaced whenever a squad's anchor differs from it by more than the threshold.
    /// </summary>
    private Vector2 lastActorRootUIPos = Vector2.zero;

    /**
	 * 初始化UI
	 */
    public void Init(BattleUIProxy vo)
    {
        status.Init(vo);
        //顶层的武将画板ID最大，底层最小
        const int IDINTERVAL = 200;
        // Each badge's widget depths are raised by 200 for every squad created before it, so the
        // third squad's widgets get +400. Later badges therefore draw above earlier ones as long
        // as a badge's own depths span less than 200.
        var depthIdx = 0;
        foreach (var t in vo.squadsInfo)
        {
            var go = Instantiate(generalHeadPrefab) as GameObject;
            Utils.AddChildAndReset(parent.gameObject, go, true, true);
            var ge = go.GetComponent<GeneralHeadInBattle>();
            ge.Init(t.Value, GetGeneralHeadUIFlagColor(t.Value.isAttacker));
            // Dictionary.Add throws if the same key arrives twice.
            generals.Add(t.Key, ge);

            //逐个上调UI深度
            var widgets = go.GetComponentsInChildren<UIWidget>();
            foreach (var w in widgets)
                w.depth += (depthIdx * IDINTERVAL);

            var r = Instantiate(pfbReel);
            Utils.SetActive(r.gameObject, true);
            Utils.AddChildAndReset(parent.gameObject, r.gameObject, true, true);
            reels.Add(t.Key, r);

            ++depthIdx;
        }

        foreach (var t in vo.buildingsInfo)
        {
            var bar = NGUITools.AddChild(gameObject, targetBarPrefab)
                .GetComponent<TargetBar>();
            bar.transform.position = GetUIPos(t.Value.screenPos);
            // HP fraction shown by the bar; a maxHP of 0 makes this float division give NaN or
            // Infinity rather than throw.
            bar.progressBar.value = t.Value.curHP / t.Value.maxHP;
            targets.Add(t.Key, bar);
        }

        RegulateGeneralHeads(vo, true);
    }

    /// <summary>
    /// Picks the badge background from the watch mode and the local player's side. In the PVP modes
    /// the player's own side is blue and the other red, while a spectator sees the attacker yellow
    /// and the defender red. PVE_WILD only checks whether the player is the attacker, replays
    /// always show attacker red and defender blue, and any other mode returns Color.clear.
    /// </summary>
    public Color GetGeneralHeadUIFlagColor(bool isAttacker)
    {
        var battlePanel = BattleView.Current;
        switch (battlePanel.CurWatchType)
        {
            case BattleView.WatchType.REPLAY:
                return isAttacker ? GeneralHeadInBattle.flagColorRed : GeneralHeadInBattle.flagColorBlue;
            case BattleView.WatchType.PVE_WILD:
                {
                    var playerId = App.ProxyMgr.PlayerProxy.player.id;
                    if (battlePanel.RunningBattleData.attacker.player_id == playerId)
                        return isAttacker ? GeneralHeadInBattle.flagColorBlue : GeneralHeadInBattle.flagColorRed;
                    else
                        return isAttacker ? GeneralHeadInBattle.flagColorYellow : GeneralHeadInBattle.flagColorRed;
                }
            case BattleView.WatchType.PVP_CITY:
                {
                    var playerId = App.ProxyMgr.PlayerProxy.player.id;
                    if (battlePanel.RunningBattleData.attacker.player_id == playerId)
                        return isAttacker ? GeneralHeadInBattle.flagColorBlue : GeneralHeadInBattle.flagColorRed;
                    else if (battlePanel.RunningBattleData.defender.player_id == playerId)
                        return isAttacker ? GeneralHeadInBattle.flagColorRed : GeneralHeadInBattle.flagColorBlue;
                    else
                        return isAttacker ? GeneralHeadInBattle.flagColorYellow : GeneralHeadInBattle.flagColorRed;
                }
            case BattleView.WatchType.PVP_WILD:
                {
                    var playerId = App.ProxyMgr.PlayerProxy.player.id;
                    if (battlePanel.RunningBattleData.attacker.player_id == playerId)
                    {
                        return isAttacker ? GeneralHeadInBattle.flagColorBlue : GeneralHeadInBattle.flagColorRed;
                    }
                    else if (battlePanel.RunningBattleData.defender.player_id == playerId)
                    {
                        return isAttacker ? GeneralHeadInBattle.flagColorRed : GeneralHeadInBattle.flagColorBlue;
                    }
                    else
                        return isAttacker ? GeneralHeadInBattle.flagColorYellow : GeneralHeadInBattle.flagColorRed;
                }
            default:
                break;
        }

        return Color.clear;
    }

    /**
	 * 更新视图
	 * @param vo
	 */
    public void UpdateView(BattleUIProxy vo)
    {
        RegulateGeneralHeads(vo, false);

        // The removal inside the foreach is followed at once by break, so the enumerator is never
        // advanced after the dictionary changes. As a result only one vanished bar is removed per
        // call, and the bars after it keep their old position and value for that call.
        foreach (var t in targets)
        {
            if (!vo.buildingsInfo.ContainsKey(t.Key))
            {
                targets.Remove(t.Key);
                Destroy(t.Value.gameObject);
                break;
            }
            t.Value.transform.position = GetUIPos(vo.buildingsInfo[t.Key].screenPos);
            t.Value.progressBar.value = vo.buildingsInfo[t.Key].curHP / vo.buildingsInfo[t.Key].maxHP;
        }

        // The status panel is shown and refreshed only while battle time remains.
        if (vo.battleSecondLeft > 0)
        {
            Utils.SetActive(status.gameObject, true);
            status.SetData(vo);
        }
        else
        {
            Utils.SetActive(status.gameObject, false);
        }
    }

    /**
	 * 释放数据
	 */
    public void CloseView()
    {
        foreach (var t in generals)
            Destroy(t.Value.gameObject);
        generals.Clear();
        foreach (var t in targets)
            Destroy(t.Value.gameObject);
        targets.Clear();
        foreach (var t in reels)
            Destroy(t.Value.gameObject);
        reels.Clear();
        status.gameObject.SetActive(false);
    }

    /// <summary>
    /// Converts a screen point, with z set to 0, into a world point through the current GUI camera.
    /// </summary>
    private Vector3 GetUIPos(Vector2 pos)
    {
        return App.GUIMgr.currentCamera.cachedCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
    }

    /// <summary>
    /// Builds a box 85 x 107 half-extents, scaled by the badge's lossyScale and centred 95 scaled
    /// units above pos. With scale 1, pos (100, 200) gives a centre of (100, 295), spanning x 15 to
    /// 185 and y 188 to 402.
    /// </summary>
    private Rect GetUIBoundingRect_Hardcode(GeneralHeadInBattle ge, Vector2 pos)
    {
        var confWidth = 85f * ge.transform.lossyScale.x;
        var confHeight = 107f * ge.transform.lossyScale.y;
        var trans = new Vector2(pos.x, pos.y + 95f * ge.transform.lossyScale.y);

        return new Rect(trans.x - confWidth, trans.y - confHeight, confWidth * 2f, confHeight * 2f);
    }

    /// <summary>
    /// Working record for one badge while overlaps are resolved. rect is moved in place, while
    /// origPos keeps the unmoved anchor that sets the push direction; IsOverlappingExist fills
    /// overlappings and urgency.
    /// </summary>
    private class GeneralUILocation
    {

        public string key;
        public GeneralHeadInBattle uiRef;
        public Vector2 origPos;
        public Rect rect;
        public float urgency;	//急迫度
        private Vector2 offset;
        public List<GeneralUILocation> overlappings = new List<GeneralUILocation>();

        public GeneralUILocation(string key, GeneralHeadInBattle uiRef, Vector2 origPos, Rect rect)
        {
            this.key = key;
            this.uiRef = uiRef;
            this.origPos = origPos;
            this.rect = rect;
            // Keeps the offset from the rect centre to the anchor, so DesiredPos follows the rect
            // wherever it is pushed.
            offset = origPos - rect.center;
        }

        public Vector2 DesiredPos
        {
            get
            {
                return rect.center + offset;
            }
        }
    }

    /// <summary>
    /// 解决ui重叠的问题
    /// </summary>
    /// <param name="vo"></param>
    /// <param name="initial"></param>
    private void RegulateGeneralHeads(BattleUIProxy vo, bool initial)
    {
        // Stale squads are collected first and removed afterwards because a Dictionary cannot be
        // changed while it is being enumerated. The check runs only when the counts differ, and
        // each removed badge takes its reel with it.
        if (generals.Count != vo.squadsInfo.Count)
        {
            var missingKeys = new List<string>();
            foreach (var ge in generals)
            {
                if (!vo.squadsInfo.ContainsKey(ge.Key))
                {
                    missingKeys.Add(ge.Key);
                }
            }

            foreach (var missingKey in missingKeys)
            {
                var uiRef = generals[missingKey];
                generals.Remove(missingKey);
                Destroy(uiRef.gameObject);

                var reel = reels[missingKey];
                reels.Remove(missingKey);
                Destroy(reel.gameObject);
            }
        }

        foreach (var ge in generals)
        {
            // Every reel is hidden here and shown again further down only for badges whose anchor
            // moved.
            Utils.SetActive(reels[ge.Key].gameObject, false);
            ge.Value.SetData(vo.squadsInfo[ge.Key]);
            ge.Value.transform.position = GetUIPos(vo.squadsInfo[ge.Key].screenPos);
        }

        var locations = new List<GeneralUILocation>();
        foreach (var ge in generals)
        {
            // Uses the same box as GetUIBoundingRect_Hardcode, built in screen space around the
            // anchor raised by 95 * lossyScale.y.
            var confWidth = 85f * ge.Value.transform.lossyScale.x;
            var confHeight = 107f * ge.Value.transform.lossyScale.y;
            var pos = new Vector2(vo.squadsInfo[ge.Key].screenPos.x, vo.squadsInfo[ge.Key].screenPos.y + 95f * ge.Value.transform.lossyScale.y);
            var rect = new Rect(pos.x - confWidth, pos.y - confHeight, confWidth * 2f, confHeight * 2f);

            locations.Add(new GeneralUILocation(ge.Key, ge.Value, pos, rect));
        }

        // Runs at most one detect-and-resolve pass, and leaves early when no rectangles overlap.
        for (var q = 0; q < 1; ++q)
        {
            if (!IsOverlappingExist(locations))
                break;
            RegulateOverlappingRects_Roughly(locations);
        }

        // Each badge goes to its rect centre, which is the raised anchor itself whenever the rect
        // was not pushed.
        foreach (var location in locations)
            location.uiRef.transform.position = GetUIPos(location.rect.center);

        foreach (var ge in generals)
        {
            var worldPos = GetUIPos(vo.squadsInfo[ge.Key].screenPos);
            var uiPos = ge.Value.transform.position;
            // A threshold of 0.01 on squared distance means a move of more than 0.1 units. The
            // reel is then drawn from the badge to the previously recorded anchor and tweened to
            // local zero over GeneralUISpeed seconds.
            if ((lastActorRootUIPos - (Vector2)worldPos).sqrMagnitude > 0.01)
            {
                var reel = reels[ge.Key];
                Utils.SetActive(reel.gameObject, true);
                reel.SetData(uiPos, lastActorRootUIPos);
                TweenPosition.Begin(reel.gameObject, GeneralUISpeed, Vector3.zero);
                lastActorRootUIPos = worldPos;
            }
        }
    }

    /// <summary>
    /// Records each overlapping pair once, skipping any pair already present in the other
    /// location's overlappings list. Both sides gain urgency 100 / squared centre distance: centres
    /// 20 apart add 0.25 each, and coinciding centres add +Infinity.
    /// </summary>
    private bool IsOverlappingExist(List<GeneralUILocation> locations)
    {
        var overlappingExist = false;
        for (int j = locations.Count, i = 0; i < j; ++i)
        {
            for (var k = i + 1; k < j; ++k)
            {
                if (locations[k].overlappings.Contains(locations[i]))
                    continue;
                if (locations[i].rect.Overlaps(locations[k].rect))
                {
                    float urgency = 100f / (locations[i].rect.center - locations[k].rect.center).sqrMagnitude;

                    locations[i].overlappings.Add(locations[k]);
                    locations[i].urgency += urgency;
                    locations[k].overlappings.Add(locations[i]);
                    locations[k].urgency += urgency;
                    overlappingExist = true;
                }
            }
        }
        return overlappingExist;
    }

    /// <summary>
    /// After the sort, earlier locations act as fixed obstacles for later ones. Each overlapping
    /// badge steps outward from the shared centre until it clears every badge that came before it.
    /// </summary>
    private void RegulateOverlappingRects_Roughly(List<GeneralUILocation> locations)
    {
        var generalCount = locations.Count;

        // Most urgent first.
        locations.Sort(delegate (GeneralUILocation lhr, GeneralUILocation rhr)
        {
            return rhr.urgency.CompareTo(lhr.urgency);
        }
        );
        //取得重心来畅通别大哥移动的空间
        var baricenter = Vector2.zero;
        foreach (var x in locations)
            baricenter += x.rect.center;
        baricenter /= (float)generalCount;

        //逐个尝试解决重叠, 急迫度越大越先行动
        foreach (var self in locations)
        {
            // A badge with no recorded overlap stays where it is.
            if (self.urgency == 0)
                continue;

            var direction = (self.origPos - baricenter).normalized;
            // Step size is one tenth of width plus height, so a 170 x 214 rect moves 38.4 units
            // per step.
            var speed = (self.rect.width + self.rect.height) / 10;

            // A badge whose anchor sits on the centre moves up, else it would never get clear.
            if (direction == Vector2.zero)
                direction = Vector2.up;
            while (CheckOverlapping(self, locations))
            {
                var x = self.rect;
                // rect is a field of a class instance, so Set updates the stored value in place.
                self.rect.Set(x.x + speed * direction.x, x.y + speed * direction.y, x.width, x.height);
                baricenter.x += speed * direction.x / generalCount;
                baricenter.y += speed * direction.y / generalCount;
            }
        }
    }

    /// <summary>
    /// Stops at self, so only locations sorted before it are tested. The first, most urgent badge
    /// therefore never moves.
    /// </summary>
    private bool CheckOverlapping(GeneralUILocation self, List<GeneralUILocation> locations)
    {
        foreach (var location in locations)
        {
            if (location == self)
                break;

            if (self.rect.Overlaps(location.rect))
                return true;
        }
        return false;
    }
}
