/*
 * Mediator for the squad centre screen, where the player assigns generals and troop counts to the
 * positions of one march team and sends each change to MarchTeamProxy as a MarchTeamVO request.
 * The screen has two modes: EDIT_TROOPS_OUT shows the whole squad, and EDIT_TROOPS_IN edits one
 * selected squad unit through curSquadUnit, curGeneral and curTroopUnit. A gesture that needs
 * local follow-up work stores it in saveCallback and calls ConfirmConfigAuto. That method runs the
 * callback at once when nothing is pending, or sends the pending troop choice first and leaves the
 * callback to OnUnitListReceived. gestureLock blocks new drops and edits until one of those paths
 * clears it. Proxy events (generals, march teams, unit list) redraw the view, and how much is
 * redrawn depends on the current mode and the isRefresh flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using proto_structs;



/// <summary>
/// Holds the shown team, the selection being edited and the deferred-action state; View is the
/// SquadCenterView it drives.
/// </summary>
public class SquadCenterMediator : Mediator<SquadCenterView> {
    /// <summary>
    /// Copied from the city on open and on each march-team update; IsDefense compares it with
    /// curSquad.marchTeamId.
    /// </summary>
    private string mDefenseTeamId = string.Empty;

    private bool mIsDebug = false;

    /// <summary>
    /// Null when the proxy has no team at curSquadIndex; ConfirmConfig then creates a team instead
    /// of updating one.
    /// </summary>
    private MarchTeam curSquad;
    /// <summary>
    /// Zero-based squad index, set from the open parameter or from the clicked squad button.
    /// </summary>
    private uint curSquadIndex;

    private bool isDefense;

    /// <summary>
    /// The current general's leadership; a value of zero makes the slider and the add/remove
    /// buttons do nothing.
    /// </summary>
    private ulong maxTroopCount;

    /// <summary>
    /// Selection for EDIT_TROOPS_IN; curTroopUnit stays null until the view reports a troop choice
    /// through SetCurTroopUnit.
    /// </summary>
    private General curGeneral;
    private SquadUnit curSquadUnit;
    private TroopUnit curTroopUnit;

    /// <summary>
    /// The screen opens in the squad overview mode.
    /// </summary>
    private SquadViewState curState = SquadViewState.EDIT_TROOPS_OUT;
    /// <summary>
    /// Starts true, so SetEditEnabled only has to call the drag controller when the team turns out
    /// not to be idle.
    /// </summary>
    private bool mEditEnabled = true;

    /// <summary>
    /// One entry per general, in the same order as curSquad.generalList; null when the squad or its
    /// list is absent.
    /// </summary>
    private GeneralLeadershipInfo[] infos;

    /// <summary>
    /// When set, the next OnMarchteamsReceived in EDIT_TROOPS_IN redraws every unit instead of all
    /// but the selected one; that call clears the flag again.
    /// </summary>
    private bool isRefresh;

    /// <summary>
    /// Deferred follow-up for a gesture, run either inside ConfirmConfigAuto or by
    /// OnUnitListReceived, then set back to null.
    /// </summary>
    private System.Action saveCallback;

    /// <summary>
    /// Blocks further drops and unit edits while an operation is pending.
    /// </summary>
    private bool gestureLock;

    /// <summary>
    /// Holds the hint tween while it is paused between fading in and fading out.
    /// </summary>
    private AbstractGoTween goTween = null;

    /// <summary>
    /// Keeps ShowEditDisabledTips from starting a second tween while one is running.
    /// </summary>
    private bool tweening = false;

    /// <summary>
    /// Gates View.UpdateCombo in UpdateGeneralsComboInfo.
    /// </summary>
    private bool needRefreshCombo = true;

    public SquadCenterMediator() { }

    private void TTDebug(object msg) {
        if(mIsDebug) {
        }
    }

    //-------------------------------------------------------------------------
    override public void OnRegister() {
        // Event subscriptions are made here once; the handlers below redraw from the proxies
        // whenever data arrives.
        base.OnRegister();

        AddListener(EventId.GeneralsReceived, new EventKit.EventHandler(OnGeneralsReceived));
        AddListener(EventId.MarchTeamsReceived, new EventKit.EventHandler(OnMarchteamsReceived));
        AddListener(EventId.UnitListReceived, new EventKit.EventHandler(OnUnitListReceived));
        AddListener(EventId.FTESquadCenterHighLightSquad, OnFTELockSquadCenter);

        // The grid reports its changes so the "get general" button can be shown when the grid is
        // empty.
        View.generalGrid.hdlOnGeneralDataChanged = OnGeneralGridChanged;
    }
    //-------------------------------------------------------------------------
    override public void OnBeforeRemove()
    {
        base.OnBeforeRemove();
        // Hides the squad and troop areas before the mediator is removed.
        View.squadUnits.gameObject.SetActive(false);
        View.troopsArea.gameObject.SetActive(false);

        // centeredObject can be null when the troop list has no centred item.
        GameObject selectedObj = View.troopSelect.GetComponent<UICenterOnChild>().centeredObject;
        if(selectedObj != null)
        {
            // Turns off the particle effect under the centred troop item, if that item has one.
            ParticleSystem particle = selectedObj.GetComponentInChildren<ParticleSystem>();
            if(particle != null)
            {
                particle.gameObject.SetActive(false);
            } 
        }
    }
    override public void OnRemove() {
        // Runs before base.OnRemove and the listener removal so that a pending troop choice or
        // deferred action is still sent or run while the selection and View exist.
        ConfirmConfigAuto();
        base.OnRemove();
        // Undoes the three drag/drop registrations made in AddButtonListener.
        App.GUIMgr.RmvDropListener(DragDropController.DragType.Generals, ChangeGeneral);
        App.GUIMgr.RmvDragListener(DragDropController.DragType.Generals, ShowDropArea);
        App.GUIMgr.RmvLockListener(DragDropController.DragType.Generals, ShowEditDisabledTips);
        App.GUIMgr.ClearDragController(DragDropController.DragType.Generals);
        
        // Stops the edit-disabled hint tween so it cannot keep running after the screen closes.
        Go.killAllTweensWithTarget(View.marchingHint);

        // Records for the first-time flow that the squad centre has been visited.
        FTEUtils.hasSquadCenterFinish = true;
    }
    override public void OnOpen(object param) {
        mDefenseTeamId = App.ProxyMgr.CityProxy.city.defenseTeamId;
        // param must be a boxed uint; unboxing any other type throws InvalidCastException.
        curSquadIndex = (uint)param;
        int activeSquadCount = App.ProxyMgr.MarchTeamProxy.ActiveSquadCount;
        this.curSquad = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(curSquadIndex);
        // infos must be built before View.setCurState below, which receives it.
        ResetGeneralLeadershipInfos();

        this.isDefense = IsDefense();

        // The view callbacks and fields must be set before View.init.
        View.hdlOnSquadUnitSetState = OnSquadUnitSetState;
        View.curSquad = this.curSquad;
        View.curSquadIndex = curSquadIndex;
        View.activeSquadCount = activeSquadCount;
        View.setCurTroopUnit = SetCurTroopUnit;
        View.sliderValueChanged = SetTroopInfo;
        View.editSquadUnit = EditSquadUnit;
        View.isDefense = this.isDefense;

        View.clickGeneralHandler = ClickGeneralHandler;

        View.init();

        View.setCurState(curState, infos);
        
        AddButtonListener();
        
        // Fills the general grid; this works because curState is still EDIT_TROOPS_OUT at this
        // point.
        OnGeneralsReceived(null);
        // Locks general dragging when the opened team is not idle.
        SetEditEnabled(IsEditEnabled());

        UpdateGeneralsComboInfo();
    }

    //-------------------------------------------------------------------------
    private void SetEditEnabled(bool value)
    {
        // The drag controller is only locked or unlocked when the value actually changes.
        if (mEditEnabled == value) return;

        mEditEnabled = value;
        if (mEditEnabled)
        {
            App.GUIMgr.UnlockDragController(DragDropController.DragType.Generals);
        }
        else
        {
            App.GUIMgr.LockDragController(DragDropController.DragType.Generals);
        }
    }
    
    //-------------------------------------------------------------------------
    private void ShowEditDisabledTips()
    {
        // Fades View.marchingHint in over 0.2 s and holds it. The first fade is followed by a
        // two-second pause, then the tween fades it back out.
        if (tweening) return;

        tweening = true;
        View.marchingHint.alpha = 0.0f;
        GoTweenConfig tweenConfig = new GoTweenConfig()
            .floatProp("alpha", 1.0f)
            .onIterationEnd((g) =>
                {
                    // With PingPong and two iterations, the first iteration fades the hint in. The
                    // tween is paused here and kept in goTween, and RestartTween resumes it 2
                    // seconds later, so the hint stays fully visible before fading out.
                    if (!g.isLoopingBackOnPingPong)
                    {
                        g.pause();
                        goTween = g;
                        App.TaskMgr.Exec(new DelayTask(RestartTween(), 2.0f));
                    }
                    else
                    {
                        // The fade-out has ended, so state is cleared and the next call can run
                        // the tween again.
                        goTween = null;
                        tweening = false;
                    }
                });
        tweenConfig.loopType = GoLoopType.PingPong;
        tweenConfig.iterations = 2;
        Go.to(View.marchingHint, 0.2f, tweenConfig);
    }

    //-------------------------------------------------------------------------
    private IEnumerator RestartTween()
    {
        // Resumes the tween that onIterationEnd stored just before it scheduled this task; yield
        // break makes the method an iterator for DelayTask.
        goTween.play();
        yield break;
    }
    
    //-------------------------------------------------------------------------
    private void AddButtonListener() {
        // ChangeSquadHandler reads the squad number from the last character of each button's name.
        foreach(Transform item in View.squadBtns) {
            UIEventListener.Get(item.gameObject).onClick += ChangeSquadHandler;
        }

        UIEventListener.Get(View.btnDefence.gameObject).onClick += Set2Defense;
        UIEventListener.Get(View.btnAuto.gameObject).onClick += Set2AutoRefill;
        UIEventListener.Get(View.btnRefill.gameObject).onClick += RefillAll;
        UIEventListener.Get(View.btnConfirm.gameObject).onClick += ConfirmConfig;
        UIEventListener.Get(View.btnCancel.gameObject).onClick += CancelConfig;
        UIEventListener.Get(View.btnGetGeneral.gameObject).onClick += GetGeneral;
        UIEventListener.Get(View.btnAdd.gameObject).onClick += AddOneTroop;
        UIEventListener.Get(View.btnSubstract.gameObject).onClick += RemoveOneTroop;

        // A tap on the background leaves EDIT_TROOPS_IN and saves the edit in progress.
        UIEventListener.Get(View.bgCollider).onClick += GoBackToEditOut;

        // Drop swaps or assigns generals, drag highlights the drop targets, and lock shows the
        // edit-disabled hint; OnRemove removes all three.
        App.GUIMgr.AddDropListener(DragDropController.DragType.Generals, ChangeGeneral);
        App.GUIMgr.AddDragListener(DragDropController.DragType.Generals, ShowDropArea);
        App.GUIMgr.AddLockListener(DragDropController.DragType.Generals, ShowEditDisabledTips);
        (View.btnAdd.GetComponent<UILongPressButton>()).OnLongPress = this.AddOneTroop;
        (View.btnSubstract.GetComponent<UILongPressButton>()).OnLongPress = this.RemoveOneTroop;
    }
    //-------------------------------------------------------------------------
    private void ResetGeneralLeadershipInfos() {
        // Rebuilds infos from the team's saved generals, filling only name and leadership and
        // leaving the troop fields null.
        infos = null;
        if(curSquad != null && curSquad.generalList != null) {
            infos = new GeneralLeadershipInfo[curSquad.generalList.Count];
            for(int i = 0; i < curSquad.generalList.Count; i++) {
                infos[i] = new GeneralLeadershipInfo();
                infos[i].name = curSquad.generalList[i].name;
                infos[i].leadership = curSquad.generalList[i].finalLeaderShip;
                infos[i].recommendedTroop = null;
                infos[i].showTroop = null;
                infos[i].availableTroops = null;
            }
        }
    }
    private bool IsDefense() {
        // False when no team exists at this index.
        return (curSquad != null && curSquad.marchTeamId == mDefenseTeamId);
    }
    //-------------------------------------------------------------------------
    private bool IsEditEnabled()
    {
        // A missing team counts as editable; otherwise editing is allowed only when the proxy
        // reports the team status as idle.
        return (curSquad == null || MarchTeamProxy.IsTeamInIdle(curSquad.status));
    }

    //-------------------------------------------------------------------------
    private void OnSquadUnitSetState(SquadUnit sq, string troopType) {
        if(sq.generalName != null) {
            GDSKit.general_stats general_stats = GDSKit.general_stats.GetInstance(sq.generalName);
            if(general_stats.recommend_troop == troopType) {
                // A new copy of the effect prefab is instantiated for each call.
                sq.ShowEffect((GameObject)Object.Instantiate(View.upgradEffectPrefab), 0.0f);
            } else {
                sq.RemoveEffect();
            }
        } else {
            sq.RemoveEffect();
        }

        View.UpdateNoSquadUnit();
    }

    //-------------------------------------------------------------------------
    public void SetCurTroopUnit(TroopUnit tu) {
        // Called by the view when a troop is picked in EDIT_TROOPS_IN; it needs curSquadUnit and
        // curGeneral to be set already.
        curTroopUnit = tu;
        curSquadUnit.PutGeneralInSquadUnitWithTroop(curGeneral, curTroopUnit, isDefense);
    }

    //-------------------------------------------------------------------------
    public void SetTroopInfo() {
        if(maxTroopCount == 0){
            return;
        }
        if(curTroopUnit == null){
            return;
        }

        ulong maxCount = maxTroopCount;
        maxCount = (curTroopUnit.count > maxTroopCount) ? maxTroopCount : curTroopUnit.count;
        
        // The product is a float, and the cast truncates it, so the slider never configures more
        // than the cap.
        curTroopUnit.curConfigCount = (ulong)(maxCount * View.troopSlider.value);

        View.curTroopInfo.setData(null, curTroopUnit.curConfigCount, maxTroopCount);
        // Shows the troops still left over: owned minus configured, 150 in the example.
        View.troopCount.text = (curTroopUnit.count - curTroopUnit.curConfigCount).ToString();
    }

    //-------------------------------------------------------------------------
    public void EditSquadUnit(SquadUnit su) {
        // Ignores empty units, a team that cannot be edited, and a tap on the unit already
        // selected in EDIT_TROOPS_IN (&& binds tighter than ||, so the last two tests go
        // together).
        if(su.curState == SquadUnit.SquadUnitState.EMPTY || !mEditEnabled ||
            (curSquadUnit != null && curSquadUnit.position == su.position) && curState == SquadViewState.EDIT_TROOPS_IN) {
            return;
        }
        if(gestureLock) {
            return;
        }
        gestureLock = true;
        // Selection switch, deferred until the previous unit's pending troop choice has been sent,
        // or run at once when there is none.
        saveCallback = () => {
            // The previous unit only showed a general dropped in without a troop, and no saved
            // general sits there, so that general goes back to the grid and the unit is emptied.
            if(curSquadUnit != null && curTroopUnit == null) {
                General g = GetGeneralAtPosition(curSquadUnit.position);
                if(g == null) {
                    curSquadUnit.SetCurState(SquadUnit.SquadUnitState.EMPTY);
                    curGeneral.unitQty = 0;
                    curGeneral.unitType = string.Empty;
                    View.generalGrid.AddGeneral(curGeneral);
                }
            }
            SetCurSquadUnit(su);
            curGeneral = GetGeneralAtPosition(su.position);
            curState = SquadViewState.EDIT_TROOPS_IN;
            GeneralLeadershipInfo gi = GetGeneralInfo(curGeneral);
            // The slider and the buttons are capped by this leadership.
            maxTroopCount = gi.leadership;
            View.setCurState(curState, new GeneralLeadershipInfo[] {
                gi
            });
        };
        // Sends the previous selection if a troop was chosen, so the callback then waits for
        // OnUnitListReceived; otherwise it runs immediately.
        ConfirmConfigAuto();
    }

    //-------------------------------------------------------------------------
    private void ChangeGeneral(IDraggable sender, IDroppable receiver, object param) {
        if(sender == receiver) {
            return;
        }
        // Drop highlights are cleared even when the drop is rejected below.
        if(curSquadUnit != null) {
            View.CancelHighlightSquadArea(curSquadUnit.position);
        } else {
            View.CancelHighlightSquadArea(100);
        }
        // A drop outside any target, or one made while an operation is pending, only clears the
        // highlight.
        if(receiver == null || gestureLock) {
            return;
        }
        // The dragged item sits under a squad unit when it comes from the squad, and has no
        // SquadUnit parent when it comes from the grid.
        SquadUnit senderUnit = (sender as Draggable).GetComponentInParent<SquadUnit>();
        SquadUnit receiverUnit = (receiver as Draggable).GetComponent<SquadUnit>();
        if(receiverUnit != null) {
            if(senderUnit == null) {
                gestureLock = true;
                saveCallback = () => {
                    // Deferred so that a troop choice pending on the currently selected unit is
                    // sent first.
                    AddGeneralToSquadUnit((General)param, receiverUnit);
                };
                needRefreshCombo = true;
                ConfirmConfigAuto();
            } else if(senderUnit.curState != SquadUnit.SquadUnitState.EMPTY) {
                gestureLock = true;
                saveCallback = () => {
                    ChangeGeneralsBetweenSquadUnits(senderUnit, receiverUnit);
                };
                needRefreshCombo = true;
                ConfirmConfigAuto();
            }
        } else {
            if(senderUnit != null) {
                gestureLock = true;
                // The lock is released inside DeleteSquadUnit when nothing had to be sent, or by
                // OnUnitListReceived after a dismissal.
                DeleteSquadUnit(senderUnit.position);
                needRefreshCombo = true;
                UpdateGeneralsComboInfo();
            }
        }
    }

    //-------------------------------------------------------------------------
    private void ChangeGeneralsBetweenSquadUnits(SquadUnit fromSu, SquadUnit toSu) {
        App.SoundMgr.Play("se_array_answer");
        uint fromPos = fromSu.position;
        uint toPos = toSu.position;
        // The selected unit is the source, so the selection moves to the target unit.
        if(curSquadUnit != null && fromPos == curSquadUnit.position) {
            SetCurSquadUnit(toSu);
            General g1 = GetGeneralAtPosition(fromPos);
            if(g1 == null) {
                // The general here was never saved but a troop is chosen, so a General with that
                // troop is added locally. This lets ChangeGeneralPosition find it at fromPos and
                // send it to toPos.
                if(curTroopUnit != null) {
                    isRefresh = true;
                    g1 = new General();
                    g1.teamPosition = (int)fromPos;
                    g1.id = curGeneral.id;
                    curSquad.generalList.Add(g1);
                    g1.unitType = curTroopUnit.troopName;
                    g1.unitQty = curTroopUnit.curConfigCount;
                    g1.unitLevel = curTroopUnit.lv;
                    ChangeGeneralPosition(fromPos, toPos);
                } else {
                    // No troop is chosen, so the general is only shown on the target unit. A saved
                    // general at the target is sent to fromPos; otherwise the source is emptied.
                    curSquadUnit.PutGeneralInSquadUnit(curGeneral, isDefense);
                    General gto = GetGeneralAtPosition(toPos);
                    if(gto != null) {
                        ChangeGeneralPosition(fromPos, toPos, true);
                    } else {
                        fromSu.SetCurState(SquadUnit.SquadUnitState.EMPTY);
                    }
                }
            } else {
                // Copies the unsent troop choice into the saved general so the move request
                // carries it.
                isRefresh = true;
                if(curTroopUnit != null) {
                    g1.unitType = curTroopUnit.troopName;
                    g1.unitQty = curTroopUnit.curConfigCount;
                    g1.unitLevel = curTroopUnit.lv;
                }
                ChangeGeneralPosition(fromPos, toPos);
            }
        } else if(curSquadUnit != null && toPos == curSquadUnit.position) {
            SetCurSquadUnit(fromSu);
            
            General g2 = GetGeneralAtPosition(toPos);
            if(g2 == null) {
                if(curTroopUnit != null) {
                    isRefresh = true;
                    g2 = new General();
                    g2.teamPosition = (int)toPos;
                    g2.id = curGeneral.id;
                    curSquad.generalList.Add(g2);
                    g2.unitType = curTroopUnit.troopName;
                    g2.unitQty = curTroopUnit.curConfigCount;
                    g2.unitLevel = curTroopUnit.lv;
                } else {
                    curSquadUnit.PutGeneralInSquadUnit(curGeneral, isDefense);
                }
            } else {
                isRefresh = true;
                if(curTroopUnit != null) {
                    g2.unitType = curTroopUnit.troopName;
                    g2.unitQty = curTroopUnit.curConfigCount;
                    g2.unitLevel = curTroopUnit.lv;
                }
            }
            // isToPosFirst lists the selected unit's general (at toPos) first, heading to fromPos.
            ChangeGeneralPosition(fromPos, toPos, true);
        } else { 
            // Neither unit is selected, so this is a plain swap of saved generals.
            ChangeGeneralPosition(fromPos, toPos);
        }
    }

    //-------------------------------------------------------------------------
    private void AddGeneralToSquadUnit(General theGeneral, SquadUnit theSquadUnit) {
        // gi starts with the proxy's available troops plus whatever the new general already holds.
        GeneralLeadershipInfo gi = GetGeneralInfo(theGeneral);
        // The target unit is occupied. Its general (the saved one, or curGeneral if unsaved) goes
        // back to the grid, and its troops are first credited to gi so the new general can take
        // them.
        if(theSquadUnit.curState != SquadUnit.SquadUnitState.EMPTY) {
            General refill = GetGeneralAtPosition(theSquadUnit.position);
            if(refill == null) {
                refill = curGeneral;
            }
            // Must run before unitQty is cleared, because AddTroopTo reads it.
            AddTroopTo(gi, refill);
            refill.unitQty = 0;
            refill.unitType = string.Empty;
            View.generalGrid.AddGeneral(refill);
        }
        // A different unit was selected; if it only showed an unsaved general, that general
        // returns to the grid and the unit is emptied.
        if(curSquadUnit != null && curSquadUnit.position != theSquadUnit.position) {
            General refill = GetGeneralAtPosition(curSquadUnit.position);
            if(refill == null) {
                refill = curGeneral;
                View.generalGrid.AddGeneral(refill);
                curSquadUnit.SetCurState(SquadUnit.SquadUnitState.EMPTY);
            }
        }
        curState = SquadViewState.EDIT_TROOPS_IN;
        SetCurSquadUnit(theSquadUnit);
        curGeneral = theGeneral;
        curSquadUnit.PutGeneralInSquadUnit(curGeneral, isDefense);
        // The general now sits in the squad, so it leaves the grid.
        View.generalGrid.RmvGeneral(curGeneral);
        maxTroopCount = gi.leadership;
        View.setCurState(curState, new GeneralLeadershipInfo[] {
            gi
        });
        // The sound name is built from the recommended troop type.
        App.SoundMgr.Play("se_city_" + gi.recommendedTroop + "_trainingcomplete");

        App.EventMgr.Post(EventId.GeneralDropInSquad);

        UpdateGeneralsComboInfo();
    }

    //-------------------------------------------------------------------------
    private void ChangeSquadHandler(GameObject go) {
            // Takes the last character of the button name as the one-based squad number: a name
            // ending in "3" gives index 2.
            uint i = uint.Parse(go.name.Substring(go.name.Length - 1)) - 1;
            // Indices beyond the unlocked squads show the unlock requirement instead.
            if(i > View.activeSquadCount - 1) {
                LockedTeamClicked(i);
                return;
            }
            if(i == curSquadIndex) {
                return;
            }
            // Saves and leaves any unit edit on the old squad before switching.
            GoBackToEditOut(null);
            curSquadIndex = i;
            curSquad = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(curSquadIndex);
            isDefense = IsDefense();
            View.curSquadIndex = curSquadIndex;
            View.isDefense = isDefense;
            View.updateSquad(curSquad, curSquadIndex);
            ResetGeneralLeadershipInfos();
            View.setCurState(SquadViewState.EDIT_TROOPS_OUT, infos);
            SetEditEnabled(IsEditEnabled());
            needRefreshCombo = true;
            View.needShowComboAinim = false;
            UpdateGeneralsComboInfo();
            App.SoundMgr.Play("se_squad_slide");
    }

    //-------------------------------------------------------------------------
    private void LockedTeamClicked(uint position) {
        // Converts back to the one-based squad number for the unlock lookup.
        int level = App.ProxyMgr.MarchTeamProxy.GetUnlockSquadBuildingLv((int)position + 1);

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("hallofwar_level", level);
        App.GUIMgr.OpenConfirmation(DI18n.T("popup.march-team-locked", dict), null);
    }

    //-------------------------------------------------------------------------
    private void CancelConfig(GameObject go) {
        // Needs a selected unit. The unit gets back its saved general, or is emptied, and any
        // general dropped in without being saved returns to the grid; nothing is sent.
        General g = GetGeneralAtPosition(curSquadUnit.position);
        if(g == null) {
            curSquadUnit.SetCurState(SquadUnit.SquadUnitState.EMPTY);
            View.generalGrid.AddGeneral(curGeneral);
        } else {
            curSquadUnit.PutGeneralInSquadUnit(g, isDefense);
            if(g.id != curGeneral.id) {
                View.generalGrid.AddGeneral(curGeneral);
            }
        }
        SetCurSquadUnit(null);
        curState = SquadViewState.EDIT_TROOPS_OUT;
        View.setCurState(curState, infos);
    }
    //-------------------------------------------------------------------------
    private void GetGeneral(GameObject go) {
        // The lucky-draw shortcut does nothing in publication builds.
        if (AppEnv.IsPublication)
        {
            return;
        }

        // The draw dialog opens only after all open dialogs have closed.
        App.GUIMgr.CloseAllDialogs(delegate() {
            App.GUIMgr.OpenDialog(GUIDialogId.LuckyDraw, null);
            }
        );
    }

    //-------------------------------------------------------------------------
    private void AddOneTroop(bool isPressed) {
        // Long-press handler; it acts only while the button is reported as pressed.
        if (isPressed) {
            AddOneTroop(null);
        }
    }
    private void AddOneTroop(GameObject go) {
        if(maxTroopCount == 0){
            return;
        }
        if(curTroopUnit == null){
            return;
        }

        ulong maxCount = maxTroopCount;
        maxCount = (curTroopUnit.count > maxTroopCount) ? maxTroopCount : curTroopUnit.count;
        
        // Adds one troop at a time up to the cap, the smaller of the owned count and the
        // leadership.
        if(curTroopUnit.curConfigCount < maxCount) {
            curTroopUnit.curConfigCount ++;
            View.curTroopInfo.setData(null, curTroopUnit.curConfigCount, maxTroopCount);
            View.troopCount.text = (curTroopUnit.count - curTroopUnit.curConfigCount).ToString();

            // The slider callback is detached while the slider moves, so SetTroopInfo does not
            // recompute curConfigCount from the float ratio and overwrite the exact count.
            View.sliderValueChanged = null;
            View.troopSlider.value = (float)curTroopUnit.curConfigCount / maxCount;
            View.sliderValueChanged = SetTroopInfo;
        }   
    }

    //-------------------------------------------------------------------------
    private void RemoveOneTroop(bool isPressed) {
        if (isPressed) {
            RemoveOneTroop(null);
        }
    }
    private void RemoveOneTroop(GameObject go) {
        // The zero check keeps the unsigned count from wrapping below zero.
        if(maxTroopCount == 0 || curTroopUnit == null || curTroopUnit.curConfigCount == 0) {
            return;
        }

        ulong maxCount = maxTroopCount;
        maxCount = (curTroopUnit.count > maxTroopCount) ? maxTroopCount : curTroopUnit.count;

        curTroopUnit.curConfigCount --;
        View.curTroopInfo.setData(null, curTroopUnit.curConfigCount, maxTroopCount);
        View.troopCount.text = (curTroopUnit.count - curTroopUnit.curConfigCount).ToString();
        // Detached for the same reason as in AddOneTroop.
        View.sliderValueChanged = null;
        View.troopSlider.value = (float)curTroopUnit.curConfigCount / maxCount;
        View.sliderValueChanged = SetTroopInfo;
    }

    //-------------------------------------------------------------------------
    private GeneralLeadershipInfo GetGeneralInfo(General ge) {
        GeneralLeadershipInfo gi = new GeneralLeadershipInfo();
        gi.name = ge.name;
        gi.leadership = ge.finalLeaderShip;
        gi.recommendedTroop = App.GDSMgr.Getgeneral_stats(ge.name).recommend_troop;
        gi.showTroop = ge.unitType;
        gi.showTroopLevel = ge.unitLevel;
        gi.availableTroops = App.ProxyMgr.TroopProxy.AvailableTroops;
        if(ge.unitQty > 0) {
            // The proxy's outer dictionary is copied, and so is the inner per-level dictionary of
            // the general's troop type, so the += below leaves the proxy's own counts alone.
            Dictionary<TroopProxy.TroopType, Dictionary<int, ulong>> dict = new Dictionary<TroopProxy.TroopType, Dictionary<int, ulong>>(App.ProxyMgr.TroopProxy.AvailableTroops);
            // The case-insensitive parse throws for a troop type name the enum does not define.
            TroopProxy.TroopType t = (TroopProxy.TroopType)System.Enum.Parse(typeof(TroopProxy.TroopType), ge.unitType, true);
            if(dict.ContainsKey(t)) {
                dict[t] = new Dictionary<int, ulong>(dict[t]);
                if(dict[t].ContainsKey(ge.unitLevel)) {
                    dict[t][ge.unitLevel] += ge.unitQty;
                } else {
                    dict[t].Add(ge.unitLevel, ge.unitQty);
                }
            } else {
                dict.Add(t, new Dictionary<int, ulong>(1));
                dict[t].Add(ge.unitLevel, ge.unitQty);
            }
            gi.availableTroops = dict;
        } else {
            gi.availableTroops = App.ProxyMgr.TroopProxy.AvailableTroops;
        }
        return gi;
    }

    //-------------------------------------------------------------------------
    private void AddTroopTo(GeneralLeadershipInfo gi, General ge) {
        // Credits a general's held troops onto gi's current map, so repeated calls add up. Only
        // generals holding troops change anything.
        if(ge.unitQty > 0) {
            // Copied as in GetGeneralInfo: gi.availableTroops may be the proxy's own dictionary.
            Dictionary<TroopProxy.TroopType, Dictionary<int, ulong>> dict = new Dictionary<TroopProxy.TroopType, Dictionary<int, ulong>>(gi.availableTroops);
            TroopProxy.TroopType t = (TroopProxy.TroopType)System.Enum.Parse(typeof(TroopProxy.TroopType), ge.unitType, true);
            if(dict.ContainsKey(t)) {
                dict[t] = new Dictionary<int, ulong>(dict[t]);
                if(dict[t].ContainsKey(ge.unitLevel)) {
                    dict[t][ge.unitLevel] += ge.unitQty;
                } else {
                    dict[t].Add(ge.unitLevel, ge.unitQty);
                }
            } else {
                dict.Add(t, new Dictionary<int, ulong>(1));
                dict[t].Add(ge.unitLevel, ge.unitQty);
            }
            gi.availableTroops = dict;
        }
    }

    //-------------------------------------------------------------------------
    private General GetGeneralAtPosition(uint p) {
        // Linear search of the saved generals; returns null when there is no team, no list or no
        // general at that position.
        if(curSquad == null || curSquad.generalList == null) {
            return null;
        }
        foreach(General g in curSquad.generalList) {
            if(g.teamPosition == p) {
                return g;
            }
        }
        return null;
    }

    //-------------------------------------------------------------------------
    private void SetCurSquadUnit(SquadUnit su) {
        // Every drop highlight is cleared first; passing null only deselects.
        View.CancelHighlightSquadArea(100);
        curSquadUnit = su;
        if(curSquadUnit != null) {
            TTDebug("Highlight");
            curSquadUnit.Select();
        }
    }

    //-------------------------------------------------------------------------
    private void ShowDropArea(IDraggable sender, Vector2 delta, object param) {
        // While a general is dragged, the possible drop units are highlighted.
        View.HighlightSquadArea();
    }
 
    //-------------------------------------------------------------------------
    private void GoBackToEditOut(GameObject go) {
        // Does nothing when no unit is selected.
        if(curSquadUnit == null) {
            return;
        }
        // The state is set before ConfirmConfigAuto so that a refresh it triggers redraws in
        // overview mode.
        curState = SquadViewState.EDIT_TROOPS_OUT;
        ConfirmConfigAuto();
        SetCurSquadUnit(null);
    }

    //-------------------------------------------------------------------------
    private void ClickGeneralHandler(General ge) {
        // The general detail dialog is not opened during the first-time flow.
        if (AppEnv.IsFTE)
        {
            return;
        }

        App.GUIMgr.OpenDialog(GUIDialogId.GeneralDetail, ge, null);
    }

    //-------------------------------------------------------------------------
    private void ConfirmConfigAuto() {
        // No unit is selected, so there is nothing to send: the deferred action runs now and the
        // lock is released.
        if(curSquadUnit == null) {
            if(saveCallback != null) {
                saveCallback();
                saveCallback = null;
            }
            
            UpdateGeneralsComboInfo();
            gestureLock = false;
            return;
        }
        // A unit is selected but no troop is chosen, so nothing is sent. Without a deferred
        // action, the view is reloaded from the proxies and anything shown but unsaved is dropped.
        if(curTroopUnit == null) {
            if(saveCallback != null) {
                saveCallback();
                saveCallback = null;
            } else {
                OnMarchteamsReceived(null);
                OnGeneralsReceived(null);
            }
            gestureLock = false;
            return;
        }
        TTDebug("ConfirmConfigAuto");
        // A troop is chosen: the selection is sent, and saveCallback and gestureLock are left for
        // OnUnitListReceived.
        ConfirmConfig(null);
    }

    //-------------------------------------------------------------------------
    private void ConfirmConfig(GameObject go) {
        // Reaching here assumes curSquadUnit is set whenever curGeneral is. Nothing is sent before
        // a troop is chosen, as when the confirm button is pressed with no troops available.
        if(curGeneral == null || curTroopUnit == null) {
            return;
        }
        // One configuration entry places curGeneral with the chosen troop at the selected
        // position.
        MarchTeamVO mt = new MarchTeamVO();
        mt.cityId = App.ProxyMgr.CityProxy.city.id;
        mt.position = curSquadIndex;
        mt.teamConfiguration = new System.Collections.Generic.List<MarchTeamVO.TeamConfiguration>(1);
        mt.teamConfiguration.Add(new MarchTeamVO.TeamConfiguration());
        mt.teamConfiguration[0].generalId = curGeneral.id;
        mt.teamConfiguration[0].unitType = curTroopUnit.troopName;
        mt.teamConfiguration[0].unitLevel = curTroopUnit.lv;
        mt.teamConfiguration[0].unitQty = curTroopUnit.curConfigCount;
        TTDebug(curSquadUnit.position);
        mt.teamConfiguration[0].teamPosition = curSquadUnit.position;
        
        
        // The first saved configuration creates the team; later ones update it by id.
        if(curSquad == null) {
            App.ProxyMgr.MarchTeamProxy.CreateMarchTeam(mt);
        } else {
            mt.marchTeamId = curSquad.marchTeamId;
            App.ProxyMgr.MarchTeamProxy.UpdateMarchTeam(mt);
        }
    }

    //-------------------------------------------------------------------------
    private void DeleteSquadUnit(uint pos) {
        // Removes the general at a position. An unsaved general is only cleared from the view; a
        // saved one is returned to the grid and dismissed through the proxy.
        General g = GetGeneralAtPosition(pos);
        // Nothing was saved there, so there is no request to send and the lock is released here.
        if(g == null) {
            if(curSquadUnit != null && pos == curSquadUnit.position) {
                curSquadUnit.SetCurState(SquadUnit.SquadUnitState.EMPTY);
                View.generalGrid.AddGeneral(curGeneral);
                SetCurSquadUnit(null);
                curState = SquadViewState.EDIT_TROOPS_OUT;
                ResetGeneralLeadershipInfos();
                View.setCurState(curState, infos);
            }
            gestureLock = false;
            return;
        }

        // Clears the general's troops locally before it returns to the grid.
        g.unitQty = 0;
        g.unitType = string.Empty;
        View.generalGrid.AddGeneral(g);

        MarchTeamVO mt = new MarchTeamVO();
        mt.cityId = App.ProxyMgr.CityProxy.city.id;
        mt.marchTeamId = curSquad.marchTeamId;
        mt.teamConfiguration = new System.Collections.Generic.List<MarchTeamVO.TeamConfiguration>(1);
        mt.teamConfiguration.Add(new MarchTeamVO.TeamConfiguration());
        // The dismissal request carries only the general id.
        mt.teamConfiguration[0].generalId = g.id;
        if(curSquadUnit != null && pos == curSquadUnit.position) {
            curState = SquadViewState.EDIT_TROOPS_OUT;
        }
        App.ProxyMgr.MarchTeamProxy.DismissGeneralInMarchTeam(mt);
    }

    //-------------------------------------------------------------------------
    private void ChangeGeneralPosition(uint fromPos, uint toPos, bool isToPosFirst = false) {
        // Sends one update that moves up to two generals. By default, the general at fromPos goes
        // to toPos and then the one at toPos goes to fromPos. With A at 2 and B at 4 the entries
        // are [A→4, B→2], or [B→2, A→4] when isToPosFirst is set and B exists.
        if(curSquad == null) {
            return;
        }
        General fromGeneral = GetGeneralAtPosition(fromPos);
        General toGeneral = GetGeneralAtPosition(toPos);
        MarchTeamVO mt = new MarchTeamVO();
        mt.cityId = App.ProxyMgr.CityProxy.city.id;
        mt.position = curSquadIndex;
        mt.marchTeamId = curSquad.marchTeamId;
        mt.teamConfiguration = new System.Collections.Generic.List<MarchTeamVO.TeamConfiguration>();
        General firstMove = null;
        General secondMove = null;
        uint firstPos = 0;
        uint secondPos = 0;
        if(isToPosFirst && toGeneral != null) {
            firstMove = toGeneral;
            firstPos = fromPos;
            secondMove = fromGeneral;
            secondPos = toPos;
        } else {
            firstMove = fromGeneral;
            firstPos = toPos;
            secondMove = toGeneral;
            secondPos = fromPos;
        }
        // Nothing is sent when the first mover is missing.
        if(firstMove == null) {
            return;
        }
        mt.teamConfiguration.Add(new MarchTeamVO.TeamConfiguration());
        mt.teamConfiguration[0].generalId = firstMove.id;
        mt.teamConfiguration[0].unitType = firstMove.unitType;
        mt.teamConfiguration[0].unitLevel = firstMove.unitLevel;
        mt.teamConfiguration[0].unitQty = firstMove.unitQty;
        mt.teamConfiguration[0].teamPosition = firstPos;
        if(secondMove != null) {
            mt.teamConfiguration.Add(new MarchTeamVO.TeamConfiguration());
            mt.teamConfiguration[1].generalId = secondMove.id;
            mt.teamConfiguration[1].unitType = secondMove.unitType;
            mt.teamConfiguration[1].unitLevel = secondMove.unitLevel;
            mt.teamConfiguration[1].unitQty = secondMove.unitQty;
            mt.teamConfiguration[1].teamPosition = secondPos;
        }
        App.ProxyMgr.MarchTeamProxy.UpdateMarchTeam(mt);
    }

    //-------------------------------------------------------------------------
    private void Set2Defense(GameObject go) {
        if(curSquad != null) {
            // Deferred through ConfirmConfigAuto so that a pending troop choice is sent before the
            // defence change.
            saveCallback = () => {
                MarchTeamVO mt = new MarchTeamVO();
                mt.cityId = App.ProxyMgr.CityProxy.city.id;
                mt.marchTeamId = curSquad.marchTeamId;
                proto_structs.MarchTeamOperation op;
                if(isDefense) {
                    App.SoundMgr.Play("se_other_defenceoff");
                    op = MarchTeamOperation.CANCLE_DEFENCE;
                    // The city's defense id is changed locally before the request, so the next
                    // OnMarchteamsReceived reads the new value.
                    App.ProxyMgr.CityProxy.city.defenseTeamId = string.Empty;
                } else {
                    App.SoundMgr.Play("se_other_defenceon");
                    op = MarchTeamOperation.SET_DEFENCE;
                    App.ProxyMgr.CityProxy.city.defenseTeamId = curSquad.marchTeamId;
                }
                // Makes the next march-team update redraw every unit.
                isRefresh = true;
                App.ProxyMgr.MarchTeamProxy.SetDefenceMarchTeam(mt, op);
            };
            ConfirmConfigAuto();
        }
    }

    //-------------------------------------------------------------------------
    private void RefillAll(GameObject go) {
        // A team that is not idle shows the hint instead.
        if (!mEditEnabled)
        {
            ShowEditDisabledTips();
            return;
        }

        if(curSquad == null) {
            return;
        }
        // available is the proxy's own dictionary, so the subtraction below also lowers the stock
        // seen by later generals in the loop.
        Dictionary<TroopProxy.TroopType, Dictionary<int, ulong>> available = App.ProxyMgr.TroopProxy.AvailableTroops;
        MarchTeamVO mt = new MarchTeamVO();
        mt.cityId = App.ProxyMgr.CityProxy.city.id;
        mt.position = curSquadIndex;
        mt.marchTeamId = curSquad.marchTeamId;
        mt.teamConfiguration = new System.Collections.Generic.List<MarchTeamVO.TeamConfiguration>();
        // Assumes infos is in the same order as generalList, as ResetGeneralLeadershipInfos builds
        // it. A general with no troop type, as one just dismissed or replaced, is skipped;
        // Enum.Parse throws for an unknown one.
        for(int i = 0; i < curSquad.generalList.Count; i++) {
            if(string.IsNullOrEmpty(curSquad.generalList[i].unitType)) {
                continue;
            }
            TroopProxy.TroopType t = (TroopProxy.TroopType)System.Enum.Parse(typeof(TroopProxy.TroopType), curSquad.generalList[i].unitType, true);
            ulong available_qty = 0;
            if(available.ContainsKey(t) && available[t].ContainsKey(curSquad.generalList[i].unitLevel)) {
                available_qty = available[t][curSquad.generalList[i].unitLevel];
            }
            // Tops up a general below leadership. With leadership 500, 200 held and 400 in stock,
            // the total is 600, capped to 500, and 300 is taken from the stock, leaving 100.
            if(curSquad.generalList[i].unitQty < infos[i].leadership && available_qty > 0) {
                MarchTeamVO.TeamConfiguration tc = new MarchTeamVO.TeamConfiguration();
                tc.generalId = curSquad.generalList[i].id;
                tc.unitType = curSquad.generalList[i].unitType;
                tc.unitLevel = curSquad.generalList[i].unitLevel;
                available_qty += curSquad.generalList[i].unitQty;
                tc.unitQty = (available_qty > infos[i].leadership) ? infos[i].leadership : available_qty;
                tc.teamPosition = (uint)curSquad.generalList[i].teamPosition;
                mt.teamConfiguration.Add(tc);
                if(available.ContainsKey(t) && available[t].ContainsKey(curSquad.generalList[i].unitLevel)) {
                    available[t][curSquad.generalList[i].unitLevel] -= (tc.unitQty - curSquad.generalList[i].unitQty);
                }
            }
        }
        // A request is sent only when at least one general was topped up.
        if(mt.teamConfiguration.Count > 0) {
            App.ProxyMgr.MarchTeamProxy.UpdateMarchTeam(mt);
        }
    }
    
    //-------------------------------------------------------------------------
    private void Set2AutoRefill(GameObject go) {
        // The auto-refill toggle is sent at once, not deferred like Set2Defense, and only for an
        // existing, editable team.
        if(curSquad != null) {
            if (!mEditEnabled)
            {
                ShowEditDisabledTips();
                return;
            }

            MarchTeamVO mt = new MarchTeamVO();
            mt.cityId = App.ProxyMgr.CityProxy.city.id;
            mt.marchTeamId = curSquad.marchTeamId;
            proto_structs.MarchTeamOperation op;
            if(curSquad.autoRefill) {
                op = MarchTeamOperation.CANCLE_AUTO_REFILL;
            } else {
                op = MarchTeamOperation.SET_AUTO_REFILL;
            }
            App.ProxyMgr.MarchTeamProxy.SetDefenceMarchTeam(mt, op);
        }
    }

    //-------------------------------------------------------------------------
    public void OnMarchteamsReceived(object param) {
        // Reloads the team after a march-team update and redraws according to the mode.
        mDefenseTeamId = App.ProxyMgr.CityProxy.city.defenseTeamId;
        this.curSquad = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(curSquadIndex);
        this.isDefense = IsDefense();
        View.curSquadIndex = curSquadIndex;
        View.isDefense = isDefense;
        // Overview mode: full redraw, infos rebuilt, selection cleared and the edit lock
        // recomputed.
        if(curState == SquadViewState.EDIT_TROOPS_OUT) {
            View.updateSquad(curSquad, curSquadIndex);
            ResetGeneralLeadershipInfos();
            curState = SquadViewState.EDIT_TROOPS_OUT;
            SetCurSquadUnit(null);
            View.setCurState(curState, infos);
            SetEditEnabled(IsEditEnabled());
        } else if(curState == SquadViewState.EDIT_TROOPS_IN) {
            // Edit mode needs a selected unit. The full redraw is requested once through
            // isRefresh; otherwise the selected unit is left alone so the unsent edit stays on
            // screen.
            if(isRefresh) {
                isRefresh = false;
                View.updateSquad(curSquad, curSquadIndex);
            } else {
                View.updateSquadExceptOne(curSquad, curSquadIndex, curSquadUnit.position);
            }
        }
        UpdateGeneralsComboInfo();
    }

    //-------------------------------------------------------------------------
    public void OnGeneralsReceived(object param) {
        // The grid is only rebuilt in overview mode, because during editing it has local changes
        // such as the general removed on drop.
        if(curState == SquadViewState.EDIT_TROOPS_OUT) {
            System.Collections.Generic.List<proto_structs.General> generals = App.ProxyMgr.GeneralProxy.GetGeneralListForMarchteam();
            if(generals != null){
                View.generalGrid.needUpgradeFlag = false;
                View.generalGrid.SetData(generals);
            }
        }
    }

    //-------------------------------------------------------------------------
    private void OnGeneralGridChanged()
    {
        // The "get general" button is shown only when the grid is empty.
        bool hasGeneral = View.generalGrid.GetGeneralCount() > 0;
        Utils.SetActive(View.btnGetGeneral.gameObject, !hasGeneral);
        Utils.SetActive(View.generalGrid.gameObject, hasGeneral);
    }

    //-------------------------------------------------------------------------
    public void OnUnitListReceived(object param) {
        // Finishes the step that was waiting for the troop list: runs the deferred action, or in
        // edit mode reloads the selected general's saved state and leadership.
        if(saveCallback != null) {
            saveCallback();
            saveCallback = null;
        } else {
            if(curState == SquadViewState.EDIT_TROOPS_IN) {
                General g = GetGeneralAtPosition(curSquadUnit.position);
                if(curGeneral != null && g != null) {
                    curGeneral = GetGeneralAtPosition(curSquadUnit.position);
                    GeneralLeadershipInfo gi = GetGeneralInfo(curGeneral);
                    maxTroopCount = gi.leadership;
                    View.setCurState(curState, new GeneralLeadershipInfo[] {gi});
                }
            }
        }
        // Always releases the gesture lock.
        gestureLock = false;
    }

    //-------------------------------------------------------------------------
    private void OnFTELockSquadCenter(object param)
    {
        // param must be a boxed int; only that squad area may then be highlighted.
        int availableSquadIndex = (int)param;
        View.hightLightableSquadAreaIndices = new List<int>{availableSquadIndex};
    }
    #region misc

    //---------------------------------
    private void UpdateGeneralsComboInfo()
    {
        // Redraws the general combo display only while needRefreshCombo is set.
        if (needRefreshCombo)
            View.UpdateCombo();
    }

    #endregion // misc
}
