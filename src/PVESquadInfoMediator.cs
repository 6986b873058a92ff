/*
 * Drives the squad dialog that sets the player's march team against a PVE tile's enemy team or a
 * city-war team. OnOpen unpacks the arguments, fills both sides of the view, starts an
 * asynchronous path search whose length feeds the march time, then sets attack and sweep state.
 * Dragging a general onto another slot sends a swapped team layout to the server and, on success,
 * plays counter effects for the two slots. Event listeners redraw the team, the enemy side and the
 * sweep panel when server data changes, and the drag controller is locked while the selected team
 * is not idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class PVESquadInfoMediator : Mediator<PVESquadInfoDialog>
{
    enum ReqBattleType
    {
        Normal,
        CityWar_Buff,
    }


    MarchTeam mPlayerTeam;
    MarchTeam mPvePointTeam;
    MarchTeam mCityWarTeam;
    MapTileVO mMapTileVO;
    /// <summary>
    /// Path length in tiles from the player's city to the tile; 0 until CalcPathDone runs, which
    /// keeps the march time hidden.
    /// </summary>
    int mDistant;
    AbstractGoTween goTween;
    /// <summary>
    /// Guards ShowEditDisabledTips so a second locked drag does not start an overlapping fade.
    /// </summary>
    bool tweening;

    /// <summary>
    /// Starts true, so SetEditEnabled only calls the drag controller once the state flips to
    /// locked.
    /// </summary>
    bool mEditEnabled = true;
    string battleType = string.Empty;

    public PVESquadInfoMediator()
    {
    }

    public override void OnRegister()
    {
        base.OnRegister();

        App.GUIMgr.AddDropListener(DragDropController.DragType.Generals, ChangeGeneral);
        App.GUIMgr.AddDragListener(DragDropController.DragType.Generals, OnDragGeneral);
        App.GUIMgr.AddLockListener(DragDropController.DragType.Generals, ShowEditDisabledTips);

        AddListener(EventId.MarchTeamsReceived, OnMarchTeamReceived);
        AddListener(EventId.FTEPveSquadHighLightSquadList, OnFTESquadHightLightSquadList);
        AddListener(EventId.RaidRecordUpdated, OnRaidRecordUpdated);
        AddListener(EventId.PlayerItemsUpdated, OnPlayerItemUpdated);
        AddListener(EventId.PlayerUpdate, OnPlayerUpdated);
        AddListener(EventId.PveSweepReceived, OnSweepResultReceived);

        View.hdlBtnAttackClicked = OnBtnAttackClicked;
        View.hdlBtnSweepClicked = OnBtnSweepClicked;
    }

    public override void OnRemove()
    {
        base.OnRemove();

        App.GUIMgr.RmvDropListener(DragDropController.DragType.Generals, ChangeGeneral);
        App.GUIMgr.RmvDragListener(DragDropController.DragType.Generals, OnDragGeneral);
        App.GUIMgr.RmvLockListener(DragDropController.DragType.Generals, ShowEditDisabledTips);

        App.GUIMgr.ClearDragController(DragDropController.DragType.Generals);

        Go.killAllTweensWithTarget(View.marchingHint);
    }

    public override void OnOpen(object param)
    {
        // Registered per open, unlike the listeners in OnRegister.
        AddListener(EventId.MarchTeamSelected, OnMarchTeamSelected);

        object[] args = (object[])param;
        battleType = args[0] as string;
        mPlayerTeam = (MarchTeam)args[1];
        // The city-war callers pass the guards' team before the tile.
        mMapTileVO = (MapTileVO)args[args.Length - 1];
        mCityWarTeam = args.Length > 3 ? (MarchTeam)args[2] : null;
        // Both city-war types bypass the raid-level gate in SetCanAttack.
        bool isCityWarBuff = battleType == "citywarspot" || battleType == "citywarbuff";

        // Menu Command
        OpenSquadMenu();
        
        View.Init();
        
        // EM
        SetPveMarchTeam();

        // SELF CITY
        SetMyTeam(mPlayerTeam);

        // The search completes later through CalcPathDone, so SetCanAttack below can run before
        // any distance is known.
        App.ProxyMgr.MapProxy.StartCalcNewPath(App.ProxyMgr.CityProxy.city.Coord(), mMapTileVO.coord, CalcPathDone);
        SetCanAttack(isCityWarBuff);

        UpdateSweepInfo();
    }

    public override void OnBeforeRemove()
    {
        base.OnBeforeRemove();

        Utils.SetActive(View.mSquadUnits.gameObject, false);
        Utils.SetActive(View.eSquadUnits.gameObject, false);
    }

    bool CanAttack()
    {
         // Attacking allows one level past the raid progress: RaidProcess 4 permits levels up to
         // 5.
         return (App.ProxyMgr.RaidRecordProxy.RaidProcess + 1 >= mMapTileVO.pveLevel);
    }
    bool CanSweep()
    {
        // Sweeping needs the level already reached: RaidProcess 4 permits levels up to 4 only.
        return (App.ProxyMgr.RaidRecordProxy.RaidProcess >= mMapTileVO.pveLevel);
    }

    void CalcPathDone(List<Coord> coords, string key)
    {
        // Stored before the view check so the distance is kept even if the view is gone.
        mDistant = coords.Count;

        if (View == null)
        {
            return;
        }

        SetMarchTime();
    }

    void SetMarchTime()
    {
        if (mPlayerTeam == null)
        {
            return;
        }

        if (mDistant == 0)
        {
            return;
        }

        // In city-war mode the attack is forced on, yet the time still follows this raid-level
        // check.
        if (CanAttack())
        {
            View.SetMarchTime(App.ProxyMgr.MarchTeamProxy.GetMarchTime(mDistant, mPlayerTeam, MarchType.ATTACK_MARCH, MarchSubType.PVE_MARCH, Utils.IsMyCamp(mMapTileVO.coord)));
        }
        else
        {
            View.SetMarchTime(string.Empty);
        }
    }

    void SetPveMarchTeam()
    {
        string key = "pvetile" + mMapTileVO.pveLevel;
        // A city-war team takes priority; otherwise the enemy comes from a key built from the tile
        // level, e.g. level 7 gives "pvetile7".
        mPvePointTeam = mCityWarTeam ?? App.ProxyMgr.MarchTeamProxy.GetPVEEnemyTeam(key, mMapTileVO.coord.x, mMapTileVO.coord.y, mMapTileVO.pveLevel);
        View.SetTeam(mPvePointTeam, false);
    }

    void SetCanAttack(bool isCityWar = false)
    {
        bool canAttack = CanAttack();

        if (isCityWar)
        {
            canAttack = true;
        }

        string errormessage = string.Empty;
        if (!canAttack)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            // The message names the next level the player may attack, RaidProcess plus one.
            param.Add("pve_former_level", (App.ProxyMgr.RaidRecordProxy.RaidProcess + 1).ToString());

            errormessage = DI18n.T("popup.pve_level_limit", param);
        }

        View.SetCanAttack(canAttack, errormessage);
        SetMarchTime();
    }

    /// <summary>
    /// Accepts null when no team is selected: the player side is cleared and editing stays
    /// unlocked.
    /// </summary>
    void SetMyTeam(MarchTeam team)
    {
        mPlayerTeam = team;
        View.ClearTeams(true);
        View.SetTeam(mPlayerTeam, true);
        SetMarchTime();

        ShowTroopRelation();
        SetEditEnabled();
    }

    void OpenSquadMenu()
    {
        ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest param = new ConsoleMenuMediator.RaiseMarchTeamNavMenuRequest();
        App.EventMgr.Post(EventId.RaiseMarchTeamNavMenu, param);
    }

    void OnMarchTeamSelected(object param)
    {
        Tupple<uint, bool> selected = param as Tupple<uint, bool>;
        uint teamPostion = selected.Item1;
        bool changed = selected.Item2;

        // Item2 false means deselection; otherwise Item1 is the slot position looked up in the
        // team list.
        if ( changed == false )
            mPlayerTeam = null;
        else
            mPlayerTeam = App.ProxyMgr.MarchTeamProxy.GetTeamAtPos(teamPostion);

        SetMyTeam(mPlayerTeam);
    }

    void ShowTroopRelation()
    {
        if (mPlayerTeam == null || mPlayerTeam.generalList == null)
        {
            return;
        }

        // The enemy general goes in as the first argument, so 1 means its type counters the
        // player's general in that slot and the marker goes on the enemy side; an enemy Cavalry
        // over a player Infantry shows eBuffs. A result of 0 leaves both markers untouched.
        foreach( General ef in mPvePointTeam.generalList )
        {
            int pos = ef.teamPosition;
            int buff = GetTroopBuff(ef, GetGeneralAtPos(mPlayerTeam, pos));

            if (buff == 1)
            {
                View.eBuffs[pos].Show(true);
                View.mBuffs[pos].Show(false);
            }
            else if (buff == -1)
            {
                View.eBuffs[pos].Show(false);
                View.mBuffs[pos].Show(true);
            }
        }
    }

    void ShowTroopRelationEffect(uint fromPos, uint toPos)
    {
        if (mPlayerTeam == null || mPlayerTeam.generalList == null)
        {
            return;
        }

        foreach (General ef in mPvePointTeam.generalList)
        {
            int pos = ef.teamPosition;

            // Only the two slots just swapped get a fresh effect; every other enemy slot has its
            // effect removed.
            if (pos != (int)fromPos && pos != (int)toPos)
                View.RemoveBuffEffect(pos);          
            else
            {
                int buff = GetTroopBuff(ef, GetGeneralAtPos(mPlayerTeam, pos));

                GameObject buffEffect = null;
                // With the same argument order as ShowTroopRelation, 1 means the player is now
                // countered, hence the reduce effect and buff-down sound.
                if (buff == 1)
                {
                    buffEffect = (GameObject)GameObject.Instantiate (View.reduceBuffEffectPrefab);
                    App.SoundMgr.Play("se_squad_buff_down");
                }
                else if (buff == -1)
                {
                    buffEffect = (GameObject)GameObject.Instantiate (View.upgradBuffEffectPrefab);
                    App.SoundMgr.Play("se_squad_buff_up");
                }

                if (buffEffect != null)
                    View.SetBuffEffect(pos, buffEffect);
            }
        }
    }

    /// <summary>
    /// Linear scan by team slot; returns null when the slot is empty.
    /// </summary>
    General GetGeneralAtPos(MarchTeam mt, int pos)
    {
        foreach( General ef in mt.generalList )
        {
            if (ef.teamPosition == pos)
            {
                return ef;
            }
        }

        return null;
    }

    /// <summary>
    /// Counter cycle: Cavalry beats Infantry, Infantry beats PikeMan, PikeMan beats Cavalry,
    /// returning 1 when the first general wins, -1 when it loses and 0 otherwise; Archer always
    /// gives 0. Enum.Parse ignores case and throws ArgumentException for a unitType that is not a
    /// TroopType name.
    /// </summary>
    int GetTroopBuff(General my, General enemy)
    {
        if( my == null || enemy == null )
        {
            return 0;
        }

        TroopProxy.TroopType myType = (TroopProxy.TroopType)Enum.Parse(typeof(TroopProxy.TroopType), my.unitType, true);
        TroopProxy.TroopType enemyType = (TroopProxy.TroopType)Enum.Parse(typeof(TroopProxy.TroopType), enemy.unitType, true);

        int buff = 0;
        switch (myType)
        {
            case TroopProxy.TroopType.Archer:
                break;
            case TroopProxy.TroopType.Cavalry:
				if (enemyType == TroopProxy.TroopType.Infantry)
                {
                    buff = 1;
                }
				else if (enemyType == TroopProxy.TroopType.PikeMan)
                {
                    buff = -1;
                }
                break;
            case TroopProxy.TroopType.Infantry:
				if (enemyType == TroopProxy.TroopType.PikeMan)
                {
                    buff = 1;
                }
				else if (enemyType == TroopProxy.TroopType.Cavalry)
                {
                    buff = -1;
                }
                break;
            case TroopProxy.TroopType.PikeMan:
				if (enemyType == TroopProxy.TroopType.Cavalry)
                {
                    buff = 1;
                }
				else if (enemyType == TroopProxy.TroopType.Infantry)
                {
                    buff = -1;
                }
                break;
                
        }
        
        return buff;
    }

    void SetEditEnabled()
    {
        // No team counts as editable; a selected team is editable only while idle.
        bool enabled = mPlayerTeam == null || MarchTeamProxy.IsTeamInIdle(mPlayerTeam.status);

        if (mEditEnabled == enabled)
            return;

        mEditEnabled = enabled;

        if (mEditEnabled)
            App.GUIMgr.UnlockDragController(DragDropController.DragType.Generals);
        else
            App.GUIMgr.LockDragController(DragDropController.DragType.Generals);
    }

    void ShowEditDisabledTips()
    {
        if (tweening)
            return;

        tweening = true;
        View.marchingHint.alpha = 0;

        // Fades the hint from 0 to 1 in 0.2 seconds, pauses after the first ping-pong iteration,
        // resumes through a DelayTask given 2 seconds, then fades back out and clears the tweening
        // flag.
        GoTweenConfig tweenCfg = new GoTweenConfig()
            .floatProp("alpha", 1, false)
            .onIterationEnd(g =>
        {
            if (!g.isLoopingBackOnPingPong){
                // 1st loop ended.
                
                g.pause();
                // Kept so RestartTween can resume the paused tween.
                goTween = g;
                App.TaskMgr.Exec(new DelayTask(RestartTween(), 2f));
            }
            else
            {
                // 2nd loop ended.

                goTween = null;
                tweening = false;
            }
        });

        tweenCfg.setIterations(2, GoLoopType.PingPong);
        Go.to(View.marchingHint, 0.2f, tweenCfg);
    }

    IEnumerator RestartTween()
    {
        goTween.play();
        yield break;
    }

    void UpdateSweepInfo()
    {
        // Three states: hidden until the level is reached, a VIP requirement when the player's VIP
        // level is too low, otherwise the sweep ticket count.
        if (!CanSweep())
            View.SetSweepHide();
        else if (App.ProxyMgr.VIPProxy.VIPLevel() < App.ProxyMgr.VIPProxy.SweepVIPLevel)
            View.SetSweepLimited(App.ProxyMgr.VIPProxy.SweepVIPLevel);
        else
            View.SetSweepInfo(App.ProxyMgr.PlayerItemProxy.GetItemCount("sweep_ticket"));
    }

    void OnMarchTeamReceived(object param)
    {
        if (mPlayerTeam == null)
            return;
        
        // Refetched by id so the view shows the server's latest copy of the team.
        mPlayerTeam = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(mPlayerTeam.marchTeamId);
        SetMyTeam(mPlayerTeam);
    }
    
    void OnPlayerItemUpdated(object param)
    {
        UpdateSweepInfo();
    }
    
    void OnPlayerUpdated(object param)
    {
        UpdateSweepInfo();
    }
    
    void OnSweepResultReceived(object param)
    {
        Battle battle = param as Battle;
        App.GUIMgr.OpenDialog(GUIDialogId.BattleResult
                              , new Tupple<Battle, bool>(battle, battle.result.winner_faction_id == 0));
    }
    
    void OnRaidRecordUpdated(object param)
    {
        SetPveMarchTeam();
        // Passing false drops the city-war override, so attack state follows the raid level again.
        SetCanAttack(false);
        UpdateSweepInfo();
    }

    void OnFTESquadHightLightSquadList(object param)
    {
        Tupple< int, int > areas = param as Tupple< int, int >;

        // Replaces any earlier indices with the two areas from the event.
        View.hightLightableSquadAreaIndices.Clear();
        View.hightLightableSquadAreaIndices.Add(areas.Item1);
        View.hightLightableSquadAreaIndices.Add(areas.Item2);
    }
    
    void OnBtnAttackClicked()
    {
        // Energy is checked before any battle type, so an energy shortage always opens the
        // purchase dialog first.
        if (App.ProxyMgr.PlayerProxy.GetCurrentEnergy() < PlayerProxy.EnergyCostPVE)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.EnergyBuy);
        }
        else if (battleType == "citywarbuff")
        {
            if (mPlayerTeam != null)
            {
                App.GUIMgr.MainChrome.CloseCityInfoView();
                App.GUIMgr.CloseDialog(GUIDialogId.PVESquadInfo);
                App.ProxyMgr.CityWarProxy.RequestBuffMapMarch((uint)mMapTileVO.coord.x, (uint)mMapTileVO.coord.y, mPlayerTeam.marchTeamId);
            }
        }
        else if (battleType == "citywarspot")
        {
            if (mPlayerTeam != null)
            {
                App.GUIMgr.MainChrome.CloseCityInfoView();
                App.GUIMgr.CloseDialog(GUIDialogId.PVESquadInfo);
                App.ProxyMgr.CityWarProxy.RequestMarch((uint)mMapTileVO.coord.x, (uint)mMapTileVO.coord.y, mPlayerTeam.marchTeamId);
            }
        }
        else
        {
            // Same gate as CanAttack, but a confirmation popup explains the required level.
            if (App.ProxyMgr.RaidRecordProxy.RaidProcess + 1 < mMapTileVO.pveLevel)
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("pve_former_level", (App.ProxyMgr.RaidRecordProxy.RaidProcess + 1).ToString());

                App.GUIMgr.OpenConfirmation(DI18n.T("popup.pve_level_limit", param));
            }
            else
            {
                if (App.ProxyMgr.MarchTeamProxy.CanMarchWithConfirmation(mPlayerTeam))
                {
                    App.GUIMgr.MainChrome.CloseCityInfoView();
                    App.GUIMgr.CloseDialog(GUIDialogId.PVESquadInfo);
                    App.ProxyMgr.MarchProxy.RequestAttackPVEMarch(mMapTileVO.coord, mPlayerTeam.marchTeamId);
                }
            }
        }
    }

    void OnBtnSweepClicked()
    {
        if (App.ProxyMgr.PlayerProxy.GetCurrentEnergy() < PlayerProxy.EnergyCostPVE)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.EnergyBuy);
        }
        else if (App.ProxyMgr.PlayerItemProxy.GetItemCount("sweep_ticket") < 1)
        {
            App.GUIMgr.MainChrome.CloseCityInfoView();
            App.GUIMgr.CloseDialog(GUIDialogId.PVESquadInfo);
            App.GUIMgr.MainChrome.OpenEventMenu(new object[] { GUIViewId.ItemShopView, null, false });
        }
        else if (App.ProxyMgr.MarchTeamProxy.CanMarchWithConfirmation(mPlayerTeam))
        {
            // The dialog stays open; the result arrives later through OnSweepResultReceived.
            App.ProxyMgr.MarchProxy.RequestSweep(mMapTileVO.coord, mPlayerTeam.marchTeamId);     
        }
    }

    void OnDragGeneral(IDraggable sender, Vector2 delta, object param)
    {
        View.HighlightSquadArea();
    }

    void ChangeGeneral(IDraggable sender, IDroppable receiver, object param)
    {
        if ( mPlayerTeam == null )
            return ;

        // Cleared before the receiver check so a drop onto nothing still removes the highlight.
        View.CancelHighlightSquadArea();

        if (receiver == null)
            return;

        // The receiver's SquadUnit sits on the drop target itself, the sender's on a parent of the
        // dragged object.
        SquadUnit receiverUnit = (receiver as Draggable).GetComponent<SquadUnit>();
        SquadUnit senderUnit = (sender as Draggable).GetComponentInParent<SquadUnit>();

        if ( senderUnit == null || receiverUnit == null)
            return ;
        if ( senderUnit.position == receiverUnit.position )
            return ;

        General senderGeneral = MarchTeamProxy.GetMarchTeamGeneralByPos(mPlayerTeam, senderUnit.position);
        General receiverGeneral = MarchTeamProxy.GetMarchTeamGeneralByPos(mPlayerTeam, receiverUnit.position);

        if (senderGeneral == null)
            return;

        MarchTeamVO tacticParam = new MarchTeamVO();
        tacticParam.cityId = App.ProxyMgr.CityProxy.city.id;
        tacticParam.position = mPlayerTeam.position;
        tacticParam.marchTeamId = mPlayerTeam.marchTeamId;
        tacticParam.teamConfiguration = new List<MarchTeamVO.TeamConfiguration>(1);
        MarchTeamVO.TeamConfiguration newConf = new MarchTeamVO.TeamConfiguration();
        newConf.generalId = senderGeneral.id;
        newConf.unitType = senderGeneral.unitType;
        newConf.unitLevel = senderGeneral.unitLevel;
        newConf.unitQty = senderGeneral.unitQty;
        // The dragged general moves to the drop slot; if that slot is taken, its general moves to
        // the sender's slot, so general A at 1 dropped on B at 3 sends A at 3 and B at 1. An empty
        // target sends only the move.
        newConf.teamPosition = receiverUnit.position;

        tacticParam.teamConfiguration.Add(newConf);

        if (receiverGeneral != null)
        {
            MarchTeamVO.TeamConfiguration rtn = new MarchTeamVO.TeamConfiguration();
            rtn.generalId = receiverGeneral.id;
            rtn.unitType = receiverGeneral.unitType;
            rtn.unitLevel = receiverGeneral.unitLevel;
            rtn.unitQty = receiverGeneral.unitQty;
            rtn.teamPosition = senderUnit.position;

            tacticParam.teamConfiguration.Add(rtn);
        }
        

        // Effects play only after the server accepts the new layout.
        SocketMgr.SuccessCallback changeTeamSucceeded = () => {
            App.EventMgr.Post(EventId.GeneralDragInPveSquad, null);
            ShowTroopRelationEffect(senderUnit.position, receiverUnit.position);
        };

        App.ProxyMgr.MarchTeamProxy.UpdateMarchTeam(tacticParam, changeTeamSucceeded);
    }
}
