/*
 * Runs one squad slot of the console. OnClick picks the action by the slot's state: a locked slot
 * reports teamPosition, an empty slot asks for a new squad, and a squad's slot opens or closes its
 * sub menu. CreateSubMenus builds one entry per SubMenuItemType once. Opening runs PopupSubMenusCo
 * as a queued UI animation that first waits for the owner to close other slots; closing either
 * waits popDuration or hides at once. _popping and _popuped make taps during an animation do
 * nothing, and selectPositionHandler hears when the slot is chosen or released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One squad slot of the console. A locked slot reports its position, an empty one asks for a new
/// squad, and a squad's slot pops up its sub menu (squad, locate, speed up, recall); the slot also
/// shows the job progress or the waiting order of the squad's march.
/// </summary>
public class ConsoleNavigationTeamMenuItem : MonoBehaviour
{
    public enum SubMenuItemType
    {
        Squad,
        Position,
        Speedup,
        Recall,
        RecallMarch,
    }

    public UISprite sprGeneral;
    public GameObject lockRoot;
    public GameObject emptyRoot;
    public GameObject msgDot;
    public GameObject jobArea;
    public UIProgressBar pgbJob;
    public UILabel lblJobTime;
    public UILabel lblWaiting;
    public GameObject subMenuRoot;
    public GameObject subMenuTemplate;
    public float subMenuInterval = 80f;
    public float popDuration = 0.2f;

    [HideInInspector]
    public uint teamPosition;
    /// <summary>
    /// Gets the running animation task and this slot's position, and returns a coroutine that the
    /// popup waits on before showing its own entries.
    /// </summary>
    public Func<UIAnimTask, int, IEnumerator> closeOtherSubMenusHandler;
    public Action<uint> createNewTeamHandler;
    public Action<uint> lockedHandler;
    public Action<proto_structs.MarchTeam, SubMenuItemType> subMenuClickHandler;
    /// <summary>
    /// When null, a tap always closes an open sub menu; otherwise it closes only when this returns
    /// true.
    /// </summary>
    public Func<bool> isCanCancel;
    public Action<uint, bool> selectPositionHandler;

    private proto_structs.MarchTeam _team;
    private bool _locked = false;
    private bool _popping = false;
    private bool _popuped = false;
    private Dictionary<SubMenuItemType, GameObject> _subMenus = new Dictionary<SubMenuItemType, GameObject>();

    public bool Popping { get { return _popping; } }
    public bool Popuped { get { return _popuped; } }

    /// <summary>
    /// Locking drops the squad, hides the icon, empty mark and message dot, and closes the sub menu
    /// without releasing the selection. Unlocking only hides lockRoot, so SetData must draw the
    /// slot afterwards.
    /// </summary>
    public bool Locked
    {
        get { return _locked; }
        set
        {
            _locked = value;
            Utils.SetActive(lockRoot, value);
            if (value)
            {
                _team = null;
                Utils.SetActive(emptyRoot, false);
                Utils.SetActive(sprGeneral.gameObject, false);
                UpdateMsgDot(false);
                HideSubMenusImmediately();
            }
        }
    }

    /// <summary>
    /// team is null for an unlocked slot without a squad.
    /// </summary>
    public void SetData(proto_structs.MarchTeam team, string generalIconSprName)
    {
        _team = team;
        // The general icon shows only when the slot has a squad and a sprite name is given.
        bool hasIcon = team != null && !string.IsNullOrEmpty(generalIconSprName);
        Utils.SetActive(sprGeneral.gameObject, hasIcon);
        if (hasIcon)
        {
            sprGeneral.spriteName = generalIconSprName;
        }
        Utils.SetActive(emptyRoot, team == null);
        if (team == null)
        {
            HideSubMenusImmediately();
        }
    }

    public void UpdateMsgDot(bool show)
    {
        Utils.SetActive(msgDot, show);
    }

    public void CreateSubMenus()
    {
        // Runs once; later calls keep the entries already built.
        if (_subMenus.Count > 0)
        {
            return;
        }

        int index = 0;
        foreach (SubMenuItemType type in Enum.GetValues(typeof(SubMenuItemType)))
        {
            GameObject item = (GameObject)Instantiate(subMenuTemplate);
            Utils.AddChildAndReset(subMenuRoot, item);
            item.name = "SubMenu" + type;
            // Entries stack upward from the slot. With subMenuInterval 80, the first sits at 80,
            // the second at 160, and so on.
            item.transform.localPosition = new Vector3(0f, (index + 1) * subMenuInterval, 0f);
            var label = item.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = DI18n.T("button.squad_menu_" + type.ToString().ToLower());
            }
            // Each entry's click lambda captures its own type.
            SubMenuItemType itemType = type;
            UIEventListener.Get(item).onClick = go =>
            {
                if (subMenuClickHandler != null)
                {
                    subMenuClickHandler(_team, itemType);
                }
                // Hides at once after reporting, which keeps the squad chosen.
                HideSubMenusImmediately();
            };
            _subMenus.Add(type, item);
            index++;
        }
        // The root stays hidden until a popup shows it.
        Utils.SetActive(subMenuRoot, false);
    }

    void OnClick()
    {
        if (_locked)
        {
            if (lockedHandler != null)
            {
                lockedHandler(teamPosition);
            }
            return;
        }

        if (_team == null)
        {
            if (createNewTeamHandler != null)
            {
                createNewTeamHandler(teamPosition);
            }
            return;
        }

        // Taps during an opening or closing animation are ignored.
        if (_popping)
        {
            return;
        }

        if (_popuped)
        {
            // Closing by tapping the squad waits popDuration, then releases the selection.
            if (isCanCancel == null || isCanCancel())
            {
                App.TaskMgr.Exec(HideSubMenusCo(null, true));
            }
        }
        else
        {
            App.UIAnimMgr.StartAnim(GetRaiseUpAnimTask());
        }
    }

    public UIAnimTask GetRaiseUpAnimTask()
    {
        var animTask = new UIAnimTask(UIAnimTask.UIAnimType.ConsoleMenuMarchTeamRaiseUp);
        animTask.animTask = PopupSubMenusCo(animTask);
        // Any conflict returns Queue for this task.
        animTask.checkConflictHandler = para => UIAnimTask.UIAnimConflictType.Queue;
        return animTask;
    }

    /// <summary>
    /// Closes the other slots' sub menus, then shows the entries that fit the squad's state.
    /// </summary>
    private IEnumerator PopupSubMenusCo(UIAnimTask animTask)
    {
        // Ends at once if the menu is already open or the squad is gone by the time the queued
        // task runs.
        if (_popuped || _team == null)
        {
            yield break;
        }
        _popping = true;

        if (closeOtherSubMenusHandler != null)
        {
            yield return closeOtherSubMenusHandler(animTask, (int)teamPosition);
        }

        bool idle = _team.status == proto_structs.MarchTeamStatus.TEAM_IDLE;
        int index = 0;
        foreach (var kv in _subMenus)
        {
            // An idle squad shows only the Squad entry; a busy one shows all entries. Shown
            // entries are packed upward, so when idle the Squad entry sits at one interval above
            // the slot.
            bool show = kv.Key == SubMenuItemType.Squad || !idle;
            Utils.SetActive(kv.Value, show);
            if (show)
            {
                kv.Value.transform.localPosition = new Vector3(0f, (index + 1) * subMenuInterval, 0f);
                index++;
            }
        }
        Utils.SetActive(subMenuRoot, true);
        // The slot counts as open only after popDuration, so taps in between are ignored.
        yield return new WaitForSeconds(popDuration);

        _popping = false;
        _popuped = true;
        if (selectPositionHandler != null)
        {
            // Announces that this slot's squad is chosen.
            selectPositionHandler(teamPosition, true);
        }
    }

    public IEnumerator HideSubMenusCo(UIAnimTask animTask, bool notifySelect)
    {
        if (!_popuped)
        {
            yield break;
        }
        // Marks popping so taps are ignored while the close waits.
        _popping = true;
        yield return new WaitForSeconds(popDuration);
        HideSubMenusImmediately(notifySelect);
    }

    // Closing the menus at once (a tap elsewhere, a squad's state changed) keeps the squad chosen: the squad dialog
    // still marches it once the menus are closed. Only tapping the squad again lets it go.
    public void HideSubMenusImmediately()
    {
        HideSubMenusImmediately(false);
    }

    private void HideSubMenusImmediately(bool notifySelect)
    {
        // Release is announced only if the menu was open and the caller asked for it.
        bool wasPopuped = _popuped;
        Utils.SetActive(subMenuRoot, false);
        // Both flags are cleared, so an interrupted open or close leaves the slot tappable.
        _popping = false;
        _popuped = false;
        if (wasPopuped && notifySelect && selectPositionHandler != null)
        {
            selectPositionHandler(teamPosition, false);
        }
    }

    public void StartJobAreaDisplay()
    {
        // Showing the job area hides the waiting line; UpdateWaitingDesc shows it again.
        Utils.SetActive(jobArea, true);
        Utils.SetActive(lblWaiting.gameObject, false);
    }

    public void CloseJobAreaDisplay()
    {
        Utils.SetActive(jobArea, false);
    }

    /// <summary>
    /// remained below 0 marks a finished job: the bar is full and the time is cleared.
    /// </summary>
    public void UpdateJobProgress(long remained, long duration)
    {
        // A zero or negative duration is drawn like a finished job, which also avoids dividing by
        // zero.
        if (remained < 0 || duration <= 0)
        {
            pgbJob.value = 1f;
            lblJobTime.text = string.Empty;
            return;
        }
        // The bar shows the part already done. For example, 30 remaining of 120 gives 1 - 0.25 =
        // 0.75.
        pgbJob.value = 1f - (float)remained / duration;
        lblJobTime.text = TimeFormatter.FormatH2M2S2Trim((int)remained);
    }

    public void UpdateWaitingDesc(uint battleOrder)
    {
        Utils.SetActive(lblWaiting.gameObject, true);
        var param = new Dictionary<string, object>();
        // Fills the "order" placeholder of the localized text with the squad's place in line.
        param.Add("order", battleOrder);
        lblWaiting.text = DI18n.T("console.squad_waiting", param);
    }
}
