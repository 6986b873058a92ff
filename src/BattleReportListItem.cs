/*
 * Renders one battle round as a list entry with an attacker panel and a defender panel, both built
 * from sideTemplate on first use and reused afterwards. SetData picks a compact layout for a
 * negative index, which hides the round label, the replay button and the stretch buttons.
 * Otherwise it uses a full layout whose height follows an expand percentage. Button callbacks do
 * no layout themselves: they pass the stored round index to handlers set by the owner, which
 * changes the percentage and calls SetData again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleReportListItem : MonoBehaviour
{
    /// <summary>
    /// Heights used by GetItemHeight and by the list: shortHeight is the collapsed entry,
    /// totalWithBtnHeight is the fully expanded one, and heightInterval is the gap the list adds
    /// below each entry.
    /// </summary>
    public const float shortHeight = 234f;
    public const float totalNoBtnHeight = 870;
    public const float totalWithBtnHeight = 932;
    public const float heightInterval = 22f;

    public UILabel lblWinLose;
    public UISprite sprWinLoseBg;

    public UILabel lblRound;

    public UIButton btnStretch;
    public UIButton btnShrink;

    public UIPanel panel;
    public int panelDepth;

    public UILabel lblReplay;
    public UILabel lblRevenge;

    public GUIAnchor bgAnch;
    public GameObject objWin;
    public GameObject objLose;
    public UIButton btnReplay;

    public BattleReportSideItem sideTemplate;

    BattleReportSideItem _attackerSide;
    BattleReportSideItem _defenderSide;

    /// <summary>
    /// Round index reported by the click callbacks; a negative index passed to SetData is stored as
    /// 0.
    /// </summary>
    int mIndex = 0;

    public void Init()
    {
        sideTemplate.Init();
    }

    /// <summary>
    /// A negative index marks a reinforcement result, and percent (0 to 1) sets the height in the
    /// full layout.
    /// </summary>
    public void SetData(BattleReportRoundInfo roundInfo, GameObject coordModel, int index, bool isStretch = false, float percent = 0)
    {
        bool isReinforceResult = index < 0;
        mIndex = index < 0 ? 0 : index;

        // Side panels are created only once. The attacker anchors to the left top and the defender
        // to the right top, and both forward player clicks to the hdlOnPlayerClicked value held
        // when they are created.
        if (_attackerSide == null)
        {
            GameObject attacker = GameObject.Instantiate(sideTemplate.gameObject) as GameObject;
            Utils.AddChildAndReset(gameObject, attacker);
            attacker.transform.localPosition = new Vector3(0f, 0, 0f);
            attacker.name = "attacker";
            attacker.SetActive(true);
            _attackerSide = attacker.GetComponent<BattleReportSideItem>();
            _attackerSide.Init();
            _attackerSide.hdlPlayerClicked = hdlOnPlayerClicked;
            var anch = attacker.GetComponentInParent<GUIAnchor>();
            anch.anchorType = GUIAnchor.AnchorType.LeftTop;
            anch.SetDirty();
        }
        if (_defenderSide == null)
        {
            GameObject defender = GameObject.Instantiate(sideTemplate.gameObject) as GameObject;
            Utils.AddChildAndReset(gameObject, defender);
            defender.transform.localPosition = new Vector3(0f, 0, 0f);
            defender.name = "defender";
            defender.SetActive(true);
            _defenderSide = defender.GetComponent<BattleReportSideItem>();
            _defenderSide.Init();
            _defenderSide.hdlPlayerClicked = hdlOnPlayerClicked;
            var anch = defender.GetComponentInParent<GUIAnchor>();
            anch.anchorType = GUIAnchor.AnchorType.RightTop;
            anch.SetDirty();
        }

        _attackerSide.SetData(roundInfo.attacker, coordModel, true, isReinforceResult);
        _defenderSide.SetData(roundInfo.defender, coordModel, false, isReinforceResult);

        Utils.SetActive(objWin, roundInfo.isWin);
        Utils.SetActive(objLose, !roundInfo.isWin);

        lblReplay.text = DI18n.T("button.replay");
        lblWinLose.text = roundInfo.isWin ? DI18n.T("common.win") : DI18n.T("common.lose");

        Color winBgColor = new Color(0.054f, 0.227f, 0.447f);
        Color loseBgColor = new Color(0x57 / 255f, 0x01 / 255f, 0x01 / 255f, 127 / 255f);

        sprWinLoseBg.color = roundInfo.isWin ? winBgColor : loseBgColor;

        Utils.SetActive(lblRound.gameObject, !isReinforceResult);
        Utils.SetActive(btnReplay.gameObject, !isReinforceResult);

        if (isReinforceResult)
        {
            Utils.SetActive(btnStretch.gameObject, false);
            Utils.SetActive(btnShrink.gameObject, false);

            bgAnch.Height = shortHeight;
            bgAnch.SetDirty();
        }
        else
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Turn numbers are one-based, so index 0 shows turn 1.
            dic.Add("reinforce_turn", (mIndex + 1).ToString());
            lblRound.text = DI18n.T("report.reinforce.battle.turn", dic);
            lblRound.SetDirty();
            Utils.SetActive(btnStretch.gameObject, !isStretch);
            Utils.SetActive(btnShrink.gameObject, isStretch);
            // The clip region keeps its width and takes the computed height, and the root anchor
            // gets the same height.
            float height = GetItemHeight(percent);
            Vector2 size = new Vector2(panel.baseClipRegion.z, height);
            panel.SetRect(size.x / 2, size.y / -2, size.x, size.y);

            gameObject.GetComponent<GUIAnchor>().Height = height;
            bgAnch.SetDirty();
        }
    }

    /// <summary>
    /// The list view calls this before each reuse, so the entry's panel and both side panels return
    /// to panelDepth.
    /// </summary>
    public void ResetPanelSortOrder()
    {
        gameObject.GetComponent<UIPanel>().sortingOrder = panelDepth;
        gameObject.GetComponent<UIPanel>().depth = panelDepth;

        if (_attackerSide != null)
        {
            _attackerSide.ResetPanelSortOrder();
        }
        if (_defenderSide != null)
        {
            _defenderSide.ResetPanelSortOrder();
        }
    }

    /// <summary>
    /// Interpolates linearly between the collapsed and expanded heights, so percent 0.5 gives 234 +
    /// 698 × 0.5 = 583; percent is not clamped.
    /// </summary>
    public static float GetItemHeight(float percent)
    {
        return  shortHeight + (totalWithBtnHeight - shortHeight) * percent;
    }

    /// <summary>
    /// Callbacks set by the owning list; each click method invokes its handler with mIndex, and
    /// only when that handler is assigned.
    /// </summary>
    public Action<int> hdlOnStretchBtnClicked;
    public Action<int> hdlOnShrinkBtnClicked;
    public Action<string> hdlOnPlayerClicked;
    public Action<int> hdlOnRevengeBtnClicked;
    public Action<int> hdlOnReplayBtnClicked;

    public void onStretchBtnClicked()
    {
        if (hdlOnStretchBtnClicked != null)
        {
            hdlOnStretchBtnClicked(mIndex);
        }
    }

    public void onShrinkBtnClicked()
    {
        if (hdlOnShrinkBtnClicked != null)
        {
            hdlOnShrinkBtnClicked(mIndex);
        }
    }

    public void OnReplayBtnClicked()
    {
        if (hdlOnReplayBtnClicked != null)
        {
            hdlOnReplayBtnClicked(mIndex);
        }
    }

    public void OnRevengeBtnClicked()
    {
        if (hdlOnRevengeBtnClicked != null)
        {
            hdlOnRevengeBtnClicked(mIndex);
        }
    }
}
