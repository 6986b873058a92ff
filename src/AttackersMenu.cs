/*
 * Side menu listing marches that attack the player, with two independent states. Opened or closed
 * is driven by the inherited slide animations, while folded or unfolded fades the march list in or
 * out. SetData orders the marches into one list and updates the count label, but the list view is
 * reloaded only while unfolded; unfolding reloads it from the stored data. onUnfoldHdl must be set
 * before the first unfold, because FoldCo invokes it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AttackersMenu : ChromeIconsMenu
{
    public AttackersMarchList marchList;
    public GameObject     marchesContent;
    public UILabel        lblMarchCount;
    public GameObject     attackEffect;

    public float foldDuration = 0.3f;
    public int   effectOffset = 20;

    private bool _folding = false;
    private bool _folded = true;

    public Action onUnfoldHdl;

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);

        GUIAnchor rootLayout = GetComponent<GUIAnchor>();
        float width = rootLayout.width;
        float yy = rootLayout.Position.y;

        // Slides from the menu's width plus effectOffset to the left of x 0, ending at x 0 and
        // keeping the anchor's vertical position. Closing runs the same path in reverse.
        openingAnim = new GUIAnchorSlideAnimation(
            Utils.GetLayoutFromGUIView(this),
            new Vector2(-width - effectOffset, yy),
            new Vector2(0, yy),
            openDuration);
        closingAnim = new GUIAnchorSlideAnimation(
            Utils.GetLayoutFromGUIView(this),
            new Vector2(0, yy),
            new Vector2(-width - effectOffset, yy),
            closeDuration);

        marchList.Init();
    }

    public override IEnumerator Open(params object[] args)
    {
        attackEffect.SetActive(true);
        yield return base.Open(args);
    }

    public override IEnumerator Close()
    {
        attackEffect.SetActive(false);

        // When the menu is unfolded, closing and folding run together through a MultiTask, so the
        // list fades while the menu slides away.
        if (!this.Folded)
        {
            MultiTask closeTask = new MultiTask();
            closeTask.AddSubTask(base.Close());
            closeTask.AddSubTask(FoldCo());
            yield return closeTask.Exec();
        }
        else
        {
            yield return base.Close();
        }
    }

    public bool Folded
    {
        get { return this._folded; }
    }

    public bool Folding
    {
        get { return this._folding; }
    }

    /// <summary>
    /// Toggles between folded and unfolded. A call made while a fold is running returns at once, so
    /// overlapping clicks cannot start two animations.
    /// </summary>
    public IEnumerator FoldCo()
    {
        if (this._folding)
        {
            yield break;
        }

        _folding = true;

        if (_folded)
        {
            onUnfoldHdl();
        }

        UIPanel pnl = marchesContent.GetComponent<UIPanel>();
        // Both alpha ends come from the state before the toggle: unfolding fades the panel from 0
        // to 1, and folding fades it from 1 to 0.
        float beginAlpha = _folded ? 0 : 1;
        float endAlpha = _folded ? 1 : 0;
        BaseAnimation foldAnim = new UIPanelAlphaAnimation(pnl, beginAlpha, endAlpha, foldDuration);

        // When unfolding, the content is activated and loaded before the fade starts. When
        // folding, it is deactivated only after the fade, so it stays visible while fading.
        if (_folded)
        {
            marchesContent.SetActive(_folded);
            marchList.SetData(_attackerMarches);
        }

        yield return foldAnim.DoAnimation();

        if (!_folded)
        {
            marchesContent.SetActive(_folded);
        }

        // The state flips only after the animation ends, so Folded reports the old state for the
        // whole fade.
        _folded = !_folded;
        _folding = false;
    }

    public void OnFoldClick()
    {
        if (_folding)
        {
            return;
        }
        
        App.TaskMgr.Exec(this.FoldCo());
    }

    private List<proto_structs.MarchInfo> _attackerMarches = new List<proto_structs.MarchInfo>();

    /// <summary>
    /// Builds the display order in three groups. Marches in battle come first, in the dictionary's
    /// enumeration order, followed by waiting marches by ascending battleOrder, then marching ones
    /// by time left to arrival. Marches with any other status are left out, and the count label
    /// shows the combined total.
    /// </summary>
    public void SetData(Dictionary<string, MarchVO> attackerMarches)
    {
        _attackerMarches.Clear();

        List<proto_structs.MarchInfo> waitingMarches = new List<proto_structs.MarchInfo>();
        foreach (MarchVO march in attackerMarches.Values)
        {
            if (march.MarchInfo.marchStatus == proto_structs.MarchStatus.MARCH_STATUS_BATTLE)
            {
                _attackerMarches.Add(march.MarchInfo);
            }
        }

        foreach (MarchVO march in attackerMarches.Values)
        {
            if (march.MarchInfo.marchStatus == proto_structs.MarchStatus.MARCH_STATUS_WAITING)
            {
                waitingMarches.Add(march.MarchInfo);
            }
        }

        waitingMarches.Sort((proto_structs.MarchInfo m1, proto_structs.MarchInfo m2) =>
            {
                return m1.battleOrder.CompareTo(m2.battleOrder);
            });
        _attackerMarches.AddRange(waitingMarches);

        // The same temporary list is reused to collect the marching group.
        waitingMarches.Clear();
        foreach (MarchVO march in attackerMarches.Values)
        {
            if (march.MarchInfo.marchStatus == proto_structs.MarchStatus.MARCH_STATUS_MARCHING)
            {
                // Marching players from the player's own alliance are skipped, while battle and
                // waiting marches are kept whatever their alliance.
                if (App.ProxyMgr.AllianceProxy.IsSameAlliance(march.MarchInfo.playerInfo.rpPlayerInfo.allianceId))
                {
                    continue;
                }
                waitingMarches.Add(march.MarchInfo);
            }
        }

        // Sorts soonest arrival first, and a march without jobParams sorts after those that have
        // them. For example, marches ending 50 and 100 from now come out as 50, then 100, then the
        // one with none.
        waitingMarches.Sort((proto_structs.MarchInfo m1, proto_structs.MarchInfo m2) =>
			{
                if (m1.jobParams != null && m2.jobParams != null)
                {
                	return (m1.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime).CompareTo(m2.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
                }
                else if (m1.jobParams == null)
                {
              		return m2.jobParams == null ? 0 : 1;
                }
               else if (m2.jobParams == null)
               {
               		return -1;
               }
               return 0;
			});

        _attackerMarches.AddRange(waitingMarches);

        waitingMarches.Clear();


        lblMarchCount.text = _attackerMarches.Count.ToString();
        RefreshUI();
    }

    private void RefreshUI()
    {
        // While folded, the list view is left as it was; FoldCo reloads it when unfolding.
        if (!_folded)
        {
            marchList.SetData(_attackerMarches);
        }
    }
}
