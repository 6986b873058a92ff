/*
 * Defines scripted guide steps as coroutine objects, each with an Exec enumerator that a runner
 * yields to and an OnEvent hook through which events are pushed in. The base class keeps a list of
 * awaited event ids and one shared predicate. A step registers ids with SetWaitEventId and then
 * yields WaitEventId, which spins frame by frame until OnEvent has removed every registered id.
 * Composite steps (building, training, quest reward, lucky draw, PVE) fill a child list inside
 * Exec, run the children in order, and forward each event to the child that is running. Several
 * children fake server responses through the socket manager so the flow can advance without real
 * replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FTEStepBase
{
    #region virtual functions

    /// <summary>
    /// Set to true only inside OnEvent, once the awaited list becomes empty. SetWaitEventId resets
    /// it to false, so a step can wait again after an earlier wait has finished.
    /// </summary>
    private bool gotWaitedEventId = false;
    /// <summary>
    /// Holds one entry per registration. Remove drops a single occurrence, so registering the same
    /// id twice needs two matching events before the wait ends.
    /// </summary>
    private List<EventId> waitedEventIds = new List<EventId>();
    /// <summary>
    /// Appends to the awaited list rather than replacing it. A non-null predicate replaces the
    /// shared one for all later events, while a null argument keeps whatever predicate was set
    /// before, which starts as accept-all.
    /// </summary>
    protected void SetWaitEventId(EventId waitedEventId, Predicate<object> predicator = null)
    {
        waitedEventIds.Add(waitedEventId);
        if (predicator != null)
        {
            this.predicator = predicator;
        }
        gotWaitedEventId = false;
    }

    /// <summary>
    /// Default filter that accepts every event parameter.
    /// </summary>
    private Predicate<object> predicator = (object obj) =>
    {
        return true;
    };
    /// <summary>
    /// An event counts only if its id is awaited and the predicate accepts its parameter; other
    /// events are ignored. Example: with A and B awaited, A leaves [B] and the flag stays false,
    /// then B empties the list and sets the flag.
    /// </summary>
    public virtual void OnEvent(EventId eventId, object param)
    {
        if (waitedEventIds.Contains(eventId) &&
        predicator(param))
        {
            waitedEventIds.Remove(eventId);
            if (waitedEventIds.Count == 0)
            {
                gotWaitedEventId = true;
            }
        }
    }

    /// <summary>
    /// Yields null once per frame until the flag is set. Nothing here registers ids, so
    /// SetWaitEventId has to run first or the flag never turns true.
    /// </summary>
    protected IEnumerator WaitEventId()
    {
        while (!gotWaitedEventId)
        {
            yield return null;
        }
    }
    /// <summary>
    /// The base step finishes at once; subclasses override it with their own sequence.
    /// </summary>
    public virtual IEnumerator Exec()
    {
        yield break;
    }
    #endregion
}

/// <summary>
/// Delays the sequence for the given duration by yielding Task.Wait.
/// </summary>
public class FTEStepWait : FTEStepBase
{
    float duration;
    public FTEStepWait(float duration)
    {
        this.duration = duration;
    }
    public override IEnumerator Exec()
    {
        yield return Task.Wait(duration);
    }
}


/// <summary>
/// Runs an enumerator supplied by the caller as a nested step.
/// </summary>
public class FTEStepCor : FTEStepBase
{
    IEnumerator cor;
    public FTEStepCor(IEnumerator cor)
    {
        this.cor = cor;
    }
    public override IEnumerator Exec()
    {
        yield return cor;
    }
}

public class FTEStepBattle : FTEStepBase
{
    public FTEStepBattle()
    {

    }
    /// <summary>
    /// Runs a scripted battle on frame counts: start it, wait 30 frames, post ClickBattleUI, wait
    /// 270 frames, show the mask, wait 30 more, then stop everything.
    /// </summary>
    public override IEnumerator Exec()
    {
        BattleView battle = BattleView.Current;
        battle.StartFTEBattle();

        yield return Task.WaitForFrames(30);

        App.EventMgr.Post(EventId.ClickBattleUI);

        yield return Task.WaitForFrames(270);

        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        fteMask.ShowMask(1f);

        yield return Task.WaitForFrames(30);

        // The engine may be missing or already stopped by now, so ForceStop is called only when it
        // exists and is still running. StopRunBattle below runs in either case.
        if (battle.CurEngine != null && battle.CurEngine.IsRunning)
        {
            battle.CurEngine.ForceStop();
        }

        battle.StopRunBattle();

    }

}

public class FTEStepBuilding : FTEStepBase
{
    /// <summary>
    /// The creator fills these fields before Exec. Name and level select the config entry whose
    /// need_time sets the fake job duration, slotId picks the city slot and the job id, and
    /// buildingLevels feeds the faked building list.
    /// </summary>
    public string buildingName = null;
    public int buildingLv = 0;
    public int slotId = 0;
    public Dictionary<uint, uint> buildingLevels = null;

    /// <summary>
    /// The child step now executing; OnEvent forwards events only to it.
    /// </summary>
    FTEStepBase _curStep;
    List<FTEStepBase> _steps = new List<FTEStepBase>();

    public FTEStepBuilding()
    {
    }

    public override IEnumerator Exec()
    {
        // Example: slotId 3 gives "fakeJobId_building_3". The same string goes into JOB_INFO and
        // later into JOB_COMPLETE, so the completion refers to the job that was started.
        string fakeJobId = "fakeJobId_building_" + slotId;

        // The user is led to focus the slot, click it and press the dialog's build button, and a
        // half-second pause follows.
        _steps.Add(new FTEStepCitySlotFocus(slotId));
        _steps.Add(new FTEStepCitySlotClick(slotId));
        _steps.Add(new FTEStepUIClick_Trigger("BuildingDialogBuildButton"));
        _steps.Add(new FTEStepWait(0.5f));
        // Builds the fake job locally instead of waiting for a server reply.
        _steps.Add(new FTEStepAction(() =>
        {
            var jobInfo = new proto_structs.RpJobInfo();
            jobInfo.id = fakeJobId;
            jobInfo.args = slotId.ToString();
            jobInfo.type = (uint)JobVO.JobType.Building;

            var need_time = GDSKit.city_building.GetInstance(buildingName, buildingLv).need_time;
            // need_time is divided by 1000 and rounded up, so 4500 becomes 4.5 and then 5; runAt
            // is the current server time plus that value.
            jobInfo.duration = (uint)Math.Ceiling(need_time / 1000.0f);
            jobInfo.runAt = App.ProxyMgr.ApplicationProxy.CurrentServerTime + jobInfo.duration;
            // The job is dispatched first, then the city holding the building at the given level,
            // and then every pending response is marked as received.
            App.SocketMgr.FakeDispatch(common.ResponseId.JOB_INFO, jobInfo);
            App.SocketMgr.FakeDispatch(common.ResponseId.CITY, OfflineDataHooker.FakeCityWithBuilding(buildingName, buildingLv));
            App.SocketMgr.FakeReceivedAllRCs();
        }));

        _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
        // With blockAction false this step returns once the line has finished typing, without
        // waiting for a click, so the finish step starts while the dialog is still shown.
        _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Left, DI18n.T("fte.dialog.event12"), false, 1));
        
        _steps.Add(new FTEStepBuildingFinish());
        _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
        // Completes the faked job under the same id, replaces the building list, then turns the
        // mask back on and clears its UI check.
        _steps.Add(new FTEStepAction(() =>
        {
            var jobComplete = new proto_structs.RpJobComplete();
            jobComplete.completedJobId = fakeJobId;
            App.SocketMgr.FakeDispatch(common.ResponseId.JOB_COMPLETE, jobComplete);
            App.SocketMgr.FakeDispatch(common.ResponseId.BUILDING_LIST, OfflineDataHooker.FakeBuildingListWith(buildingLevels));
            App.SocketMgr.FakeReceivedAllRCs();

            var fteMask = SingleInstanceComponent<FTEMask>.Get();
            fteMask.SetMask(true);
            fteMask.ClearUIResponsbleCheck();
        }));

        // _curStep is set before each yield so that events arriving while a child runs reach that
        // child.
        foreach (var step in _steps)
        {
            _curStep = step;
            yield return _curStep.Exec();
        }



    }
    /// <summary>
    /// Events that arrive before Exec has started any child are dropped, because _curStep is still
    /// null.
    /// </summary>
    public override void OnEvent(EventId eventId, object param)
    {
        if (_curStep != null)
        {
            _curStep.OnEvent(eventId, param);
        }
    }
}

public class FTEStepBuildingFinish : FTEStepBase
{
    /// <summary>
    /// Set by OnEvent; ends the focus loop in Exec.
    /// </summary>
    bool _eventRecved = false;

    public FTEStepBuildingFinish()
    {

    }
    /// <summary>
    /// Turns the mask off, then on every frame looks up the four buttons and focuses the first one
    /// that exists and is active. The order is instant-dialog free, instant, build-dialog free,
    /// speed-up. The lookup repeats each frame because the dialogs open and close while the user
    /// acts. Once the event arrives, focus is cleared with a null trigger.
    /// </summary>
    public override IEnumerator Exec()
    {
        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        fteMask.SetMask(false);

        while (!_eventRecved)
        {
            FTETrigger btnBuildDialogFree = fteMask.GetTrigger("BuildingDialogFreeButton");
            FTETrigger btnBuildDialogSpeedUp = fteMask.GetTrigger("BuildingDialogSpeedUpButton");
            FTETrigger btnInstantDialogInstant = fteMask.GetTrigger("InstantDialogInstantButton"); //立即完成
            FTETrigger btnInstantDialogFree = fteMask.GetTrigger("InstantDialogFreeButton"); //免费完成

            List<FTETrigger> triggers = new List<FTETrigger>()
            {
               btnInstantDialogFree,btnInstantDialogInstant, btnBuildDialogFree, btnBuildDialogSpeedUp,
            };

            foreach (var t in triggers)
            {
                if (t != null && t.gameObject.activeSelf)
                {
                    fteMask.FocusTrigger(t, true);
                    break;
                }
            }

            yield return null;
        }

        fteMask.FocusTrigger(null, true);

    }
    public override void OnEvent(EventId eventId, object param)
    {
        // Either a local job end or any socket request ends the wait; the parameter is not
        // checked.
        if (eventId == EventId.JobLocalEnd || eventId == EventId.SocketRequest)
        {
            _eventRecved = true;
        }
    }
}

public class FTEStepTraining : FTEStepBase
{
    public int slotId = 0;
    FTEStepBase _curStep;
    List<FTEStepBase> _steps = new List<FTEStepBase>();

    public FTEStepTraining()
    {
    }

    public override IEnumerator Exec()
    {
        // The enum name is lower-cased, so Infantry becomes "infantry". This string is used both
        // as the job argument type and in the faked city.
        string troopName = TroopProxy.TroopType.Infantry.ToString().ToLower();
        string fakeTrainJobId = "fakeTrainJob001";
        int trainDuration = 6; //造兵持续6s(客户端演示用)

        _steps.Add(new FTEStepCitySlotFocus(slotId));
        _steps.Add(new FTEStepCitySlotClick(slotId));
        _steps.Add(new FTEStepWait(0.5f));

        _steps.Add(new FTEStepUIClick_Trigger("CityInfoViewCustomButton"));
        _steps.Add(new FTEStepWait(0.5f));

        _steps.Add(new FTEStepAction(() =>
        {
            App.SocketMgr.FakeReceivedAllRCs(); //为了避免莫名其妙出现一些ResponseCode,以至于出不了弱引导
        }));

        _steps.Add(new FTEStepWait(0.5f));
        _steps.Add(new FTEStepUIClick_Trigger("TroopTrainingViewTrainButton_infantry_1"));

        // Fakes a training job: the arguments are JSON of level 1, quantity 20 and the troop type.
        // With trainDuration 6, runAt is the server time plus 6. The faked city uses the same
        // quantity of 20.
        _steps.Add(new FTEStepAction(() =>
        {
            var jobInfo = new proto_structs.RpJobInfo();
            jobInfo.id = fakeTrainJobId;

            var jobArg = new JobVO.TrainingJobArgs();
            jobArg.level = 1;
            jobArg.quantity = 20;
            jobArg.type = troopName;
            jobInfo.args = Newtonsoft.Json.JsonConvert.SerializeObject(jobArg);

            jobInfo.type = (uint)JobVO.JobType.Training;
            jobInfo.duration = (uint)trainDuration;
            jobInfo.runAt = App.ProxyMgr.ApplicationProxy.CurrentServerTime + jobInfo.duration;

            App.SocketMgr.FakeDispatch(common.ResponseId.JOB_INFO, jobInfo);
            App.SocketMgr.FakeDispatch(common.ResponseId.CITY, OfflineDataHooker.FakeCityWithTraining(troopName, 20));
            App.SocketMgr.FakeReceivedAllRCs();

        }));

        _steps.Add(new FTEStepWait(0.5f));
        _steps.Add(new FTEStepTrainFinish());


        // Fakes the finished training: the player after the gold cost, completion of the same job
        // id, and a unit list built from an empty list with three troop entries added. Afterwards
        // the mask is turned on again and its UI check cleared.
        _steps.Add(new FTEStepAction(() =>
        {
            App.SocketMgr.FakeDispatch(common.ResponseId.PLAYER, OfflineDataHooker.FakePlayerWithGoldCost(fakeTrainJobId));

            var jobComplete = new proto_structs.RpJobComplete();
            jobComplete.completedJobId = fakeTrainJobId;
            App.SocketMgr.FakeDispatch(common.ResponseId.JOB_COMPLETE, jobComplete);

            var unitList = OfflineDataHooker.FakeUnitListEmpty();
            OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.Infantry, 1, 220);
            OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.Cavalry, 1, 200);
            OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.PikeMan, 1, 100);
            App.SocketMgr.FakeDispatch(common.ResponseId.UNIT_LIST, unitList);

            App.SocketMgr.FakeReceivedAllRCs();

            var fteMask = SingleInstanceComponent<FTEMask>.Get();
            fteMask.SetMask(true);
            fteMask.ClearUIResponsbleCheck();
        }));

        // Waits one second before closing the main chrome's event menu.
        _steps.Add(new FTEStepWait(1.0f));

        _steps.Add(new FTEStepAction(() =>
        {
            App.GUIMgr.MainChrome.CloseEventMenu();
        }));

        foreach (var step in _steps)
        {
            _curStep = step;
            yield return _curStep.Exec();
        }
    }

    public override void OnEvent(EventId eventId, object param)
    {
        if (_curStep != null)
        {
            _curStep.OnEvent(eventId, param);
        }
    }
}


public class FTEStepTrainFinish : FTEStepBase
{
    bool _eventRecved = false;

    public FTEStepTrainFinish()
    {
    }
    /// <summary>
    /// Turns the mask off, then has the NPC appear and speak before the user is sent to the
    /// speed-up controls.
    /// </summary>
    public override IEnumerator Exec()
    {
        bool npcHide = false;

        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        fteMask.SetMask(false);

        fteMask.NPCShow(FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt);
        fteMask.NPCSpeak(FTEMask.Position.Left, DI18n.T("fte.dialog.event18"), 2);

        while (!_eventRecved)
        {
            FTETrigger btnTrainingDialogSpeedUp = fteMask.GetTrigger("TroopTrainingViewSpeedUpButton_infantry_1");
            FTETrigger btnInstantDialogInstant = fteMask.GetTrigger("InstantDialogInstantButton"); //立即完成

            // While the instant button exists the NPC at LeftBottom is hidden on every frame, and
            // npcHide records that this happened.
            if (btnInstantDialogInstant != null)
            {
                fteMask.NPCHide(FTEMask.Position.LeftBottom);
                npcHide = true;
            }

            List<FTETrigger> triggers = new List<FTETrigger>()
            {
               btnInstantDialogInstant, btnTrainingDialogSpeedUp,
            };

            // The instant button is preferred over the speed-up button; only the first one that
            // exists and is active gets focus in each frame.
            foreach (var t in triggers)
            {
                if (t != null && t.gameObject.activeSelf)
                {
                    fteMask.FocusTrigger(t, true);
                    break;
                }
            }

            yield return null;
        }

        // If the instant button never appeared, the NPC is hidden at the RightBottom position
        // instead.
        if (!npcHide)
        {
            fteMask.NPCHide(FTEMask.Position.RightBottom);
        }


        fteMask.FocusTrigger(null, true);

    }
    public override void OnEvent(EventId eventId, object param)
    {
        if (eventId == EventId.JobLocalEnd || eventId == EventId.SocketRequest)
        {
            _eventRecved = true;
        }
    }
}


public class FTEStepClaimQuestReward : FTEStepBase
{
    /// <summary>
    /// Filled by the creator: questId drives the faked city and player, nextQuestId the faked quest
    /// list, and isGainGeneral adds a second toaster round.
    /// </summary>
    public uint questId;
    public uint nextQuestId;
    public bool isGainGeneral;
    FTEStepBase _curStep;
    List<FTEStepBase> _steps = new List<FTEStepBase>();

    public FTEStepClaimQuestReward()
    {
    }

    public override System.Collections.IEnumerator Exec()
    {
        _steps.Add(new FTEStepUIClick_Trigger("QuestMenuClaimButton"));
        _steps.Add(new FTEStepWait(0.5f));

        // Fakes the claim response: the quest list moved on to nextQuestId, plus the city and
        // player for questId. Then the mask is turned back on.
        _steps.Add(new FTEStepAction(() =>
        {
            App.SocketMgr.FakeDispatch(common.ResponseId.QUESTS, OfflineDataHooker.FakeQuests(nextQuestId, false));
            App.SocketMgr.FakeDispatch(common.ResponseId.CITY, OfflineDataHooker.FakeCityWithQuest(questId));
            App.SocketMgr.FakeDispatch(common.ResponseId.PLAYER, OfflineDataHooker.FakePlayerWithQuest(questId));
            App.SocketMgr.FakeReceivedAllRCs(); //为了避免莫名其妙出现一些ResponseCode,以至于出不了弱引导
            var fte = SingleInstanceComponent<FTEMask>.Get();
            fte.SetMask(true);
        }));

        // Each toaster round waits until a toaster is shown and then for a guide click; only after
        // that click is HideToaster posted for that toaster type. Every FTEStepWaitEvent is a new
        // instance with its own wait list.
        _steps.Add(new FTEStepWaitEvent(EventId.ToasterShown));
        _steps.Add(new FTEStepWaitEvent(EventId.FTEClick, () => App.EventMgr.Post(EventId.HideToaster, Toaster.ToasterType.QuestReward)));
        if (isGainGeneral)
        {
            _steps.Add(new FTEStepWaitEvent(EventId.ToasterShown));
            _steps.Add(new FTEStepWaitEvent(EventId.FTEClick, () => App.EventMgr.Post(EventId.HideToaster, Toaster.ToasterType.GainGeneral)));
        }
        
        foreach (var step in _steps)
        {
            _curStep = step;
            yield return _curStep.Exec();
        }


        yield break;
    }

    public override void OnEvent(EventId eventId, object param)
    {
        if (_curStep != null)
        {
            _curStep.OnEvent(eventId, param);
        }
    }
}




public class FTEStepLuckyDraw : FTEStepBase
{
    /// <summary>
    /// generalName is the general put into the faked draw result; slotId is the city slot that
    /// opens the draw.
    /// </summary>
    public string generalName;
    public int slotId = 0;
    FTEStepBase _curStep;
    List<FTEStepBase> _steps = new List<FTEStepBase>();

    public FTEStepLuckyDraw()
    {
    }

    public override IEnumerator Exec()
    {
        _steps.Add(new FTEStepCitySlotFocus(slotId));
        _steps.Add(new FTEStepCitySlotClick(slotId));
        _steps.Add(new FTEStepWait(1.2f));
        _steps.Add(new FTEStepAction(() =>
        {
            var fte = SingleInstanceComponent<FTEMask>.Get();
            fte.SetMask(true);
            fte.ClearUIResponsbleCheck();
        }));
        _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, DI18n.T("fte.dialog.event21")));
        _steps.Add(new FTEStepNPCHide(FTEMask.Position.RightBottom));

        _steps.Add(new FTEStepAction(() =>
        {
            // Converts the world position of the draw item's icon to screen space with the current
            // GUI camera, so the hollow is placed over the icon on screen.
            var trigger = SingleInstanceComponent<FTEMask>.Get().GetTrigger("LuckyDraw_OpenSuperDraw");
            var drawItem = trigger.GetComponent<DrawItem>();
            Vector2 pos = (Vector2)App.GUIMgr.currentCamera.cachedCamera.WorldToScreenPoint(drawItem.icon.transform.position);
            SingleInstanceComponent<FTEMask>.Get().SetHollowPos(pos, 0.2f); //钻开(focus)
        }));

        _steps.Add(new FTEStepUIClick_Trigger("LuckyDraw_OpenSuperDraw"));

        // The hollow is removed once the click on the opened draw has happened.
        _steps.Add(new FTEStepAction(() =>
        {
            var fte = SingleInstanceComponent<FTEMask>.Get();
            fte.HideHollow();
        }));
        _steps.Add(new FTEStepWait(1.2f));
        _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, DI18n.T("fte.dialog.event22")));
        _steps.Add(new FTEStepNPCHide(FTEMask.Position.RightBottom));
        _steps.Add(new FTEStepUIClick_Trigger("LuckyDraw_DrawFree")); //点击"免费" 抽取一个武将


        // Fakes the draw result as a pond list with one general reward, count 1, named
        // generalName.
        _steps.Add(new FTEStepAction(() =>
        {
            var luckyDrawPondInfo = new proto_structs.RpLuckyDrawPondInfoList();
            var rewardItem = new proto_structs.Reward();
            rewardItem.type = proto_structs.ItemType.ITEM_GENERAL;
            rewardItem.name = generalName;
            rewardItem.num = 1;
            luckyDrawPondInfo.list.Add(rewardItem);
            App.SocketMgr.FakeDispatch(common.ResponseId.LUCKY_DRAW_POND_LIST, luckyDrawPondInfo);
            App.SocketMgr.FakeReceivedAllRCs(); //为了避免莫名其妙出现一些ResponseCode,以至于出不了弱引导
        }));

        _steps.Add(new FTEStepWait(3.0f));

        // Relies on the current dialog's mediator being a LuckyDrawMediator at this point; the
        // as-cast gives null for any other type.
        _steps.Add(new FTEStepAction(() =>
        {
            var dialog = App.GUIMgr.GetCurrentDialog();
            var luckyDarw = (dialog.mediator as LuckyDrawMediator);
            luckyDarw.ShowNPC();
        }));

        //进入武将召唤界面
        _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, DI18n.T("fte.dialog.event23")));
        _steps.Add(new FTEStepNPCHide(FTEMask.Position.RightBottom));
        // Back is clicked twice, and each click is its own step that waits for its own click.
        _steps.Add(new FTEStepUIClick_Trigger("LuckyDraw_Back"));
        _steps.Add(new FTEStepUIClick_Trigger("LuckyDraw_Back"));

        foreach (var step in _steps)
        {
            _curStep = step;
            yield return _curStep.Exec();
        }


        yield break;
    }

    public override void OnEvent(EventId eventId, object param)
    {
        if (_curStep != null)
        {
            _curStep.OnEvent(eventId, param);
        }
    }
}




/// <summary>
/// Waits for a single event id and then runs an optional action.
/// </summary>
public class FTEStepWaitEvent : FTEStepBase
{
    Action action = null;
    EventId actionEventId;
    Predicate<object> predicator = null;
    public FTEStepWaitEvent(EventId eventId, Action action = null, Predicate<object> predicator = null)
    {
        actionEventId = eventId;
        this.predicator = predicator;
        this.action = action;
    }
    /// <summary>
    /// Registration happens when Exec starts, not in the constructor, so a matching event sent
    /// earlier is not counted. A null predicate keeps the base predicate that is already set.
    /// </summary>
    public override IEnumerator Exec()
    {
        SetWaitEventId(actionEventId, predicator);
        yield return WaitEventId();
        if (action != null)
        {
            action();
        }
    }
}

/// <summary>
/// Runs its action within the first step of the enumerator, so the step finishes in the same frame.
/// </summary>
public class FTEStepAction : FTEStepBase
{
    Action action = null;
    public FTEStepAction(Action action)
    {
        this.action = action;
    }
    public override IEnumerator Exec()
    {
        if (action != null)
        {
            action();
        }
        yield break;
    }
}

/// <summary>
/// Yields a caller-supplied enumerator as a nested step, like FTEStepCor.
/// </summary>
public class FTEStepIEnumeratorAction : FTEStepBase
{
    IEnumerator cor = null;
    public FTEStepIEnumeratorAction(IEnumerator cor)
    {
        this.cor = cor;
    }
    public override IEnumerator Exec()
    {
        yield return cor;
    }
}

/// <summary>
/// Ends on the first event whose id is in the list, whatever its parameter is, and then runs the
/// action.
/// </summary>
public class FTEStepWaitAnyEvent : FTEStepBase
{
    Action action = null;
    List<EventId> actionEventIds = null;
    bool gotAnyActionEvent = false;

    /// <summary>
    /// The ids are copied into a new list, so later changes to the source collection do not affect
    /// this step.
    /// </summary>
    public FTEStepWaitAnyEvent(IEnumerable<EventId> eventIds, Action action)
    {
        actionEventIds = new List<EventId>();
        actionEventIds.AddRange(eventIds);
        this.action = action;
    }

    public override void OnEvent(EventId eventId, object param)
    {
        // The base call only matters if ids were registered through SetWaitEventId. The flag below
        // is set independently of it.
        base.OnEvent(eventId, param);
        if (actionEventIds != null)
        {
            if (actionEventIds.Contains(eventId))
            {
                gotAnyActionEvent = true;
            }
        }
    }

    public override IEnumerator Exec()
    {
        while (!gotAnyActionEvent)
        {
            yield return null;
        }
        if (action != null)
        {
            action();
        }
    }
}


/// <summary>
/// Wraps a bool in a reference type, so every holder of the same instance reads and writes one
/// value.
/// </summary>
public class ReferenceBool
{
    public bool value;
    public ReferenceBool(bool value)
    {
        this.value = value;
    }
}

/// <summary>
/// Polls a caller-supplied check once per frame and ends when it returns true.
/// </summary>
public class FTEStepWaitState<T> : FTEStepBase
{
    /// <summary>
    /// The parameter is passed by ref, so the check can update checkParam and keep state between
    /// frames, for example a counter it increases on each call.
    /// </summary>
    public delegate bool IsFinishState(ref T param);
    IsFinishState checkHdl;
    T checkParam;
    EventId responseEventId;
    Action<object> hdlResponseEvent;


    public FTEStepWaitState(IsFinishState checkFinishHdl, T checkParamDefuatValue, EventId responseEventId = EventId.None, Action<object> hdlResponseEvent = null)
    {
        checkHdl = checkFinishHdl;
        checkParam = checkParamDefuatValue;
        this.responseEventId = responseEventId;
        this.hdlResponseEvent = hdlResponseEvent;
    }

    /// <summary>
    /// When the event id equals responseEventId, which defaults to EventId.None, the parameter is
    /// passed to hdlResponseEvent.
    /// </summary>
    public override void OnEvent(EventId eventId, object param)
    {
        base.OnEvent(eventId, param);
        if (eventId == responseEventId)
        {
            hdlResponseEvent(param);
        }
    }

    public override IEnumerator Exec()
    {
        while (!checkHdl(ref checkParam))
        {
            yield return null;
        }
    }
}

/// <summary>
/// 显示npc
/// </summary>
public class FTEStepNPCShow : FTEStepBase
{
    /// <summary>
    /// The wait is registered before NPCShow is called, so an NPCActionFinish raised during that
    /// call is still counted. The step ends on that event.
    /// </summary>
    string npcName;
    FTEMask.Position position;
    public FTEStepNPCShow(FTEMask.Position position, string npcName)
    {
        this.npcName = npcName;
        this.position = position;
    }
    public override IEnumerator Exec()
    {
        SetWaitEventId(EventId.NPCActionFinish);
        SingleInstanceComponent<FTEMask>.Get().NPCShow(position, npcName);
        yield return WaitEventId();
    }
}

/// <summary>
/// 隐藏npc
/// </summary>
public class FTEStepNPCHide : FTEStepBase
{
    /// <summary>
    /// Like the show step, it registers NPCActionFinish before calling NPCHide and ends when that
    /// event arrives.
    /// </summary>
    FTEMask.Position position;
    public FTEStepNPCHide(FTEMask.Position position)
    {
        this.position = position;
    }
    public override IEnumerator Exec()
    {
        SetWaitEventId(EventId.NPCActionFinish);
        SingleInstanceComponent<FTEMask>.Get().NPCHide(position);
        yield return WaitEventId();
    }
}

/// <summary>
/// NPC说话
/// </summary>
public class FTEStepNPCSpeak : FTEStepBase
{
    FTEMask.Position position;
    List<string> words;
    int wordIndex;
    /// <summary>
    /// When false, Exec speaks only the first entry of words and returns once its typing ends,
    /// without waiting for a click.
    /// </summary>
    bool blockAction = true;

    public FTEStepNPCSpeak(FTEMask.Position position, string word, bool blockAction = true, int wordIndex = 0)
    {
        this.position = position;
        words = new List<string>() { word };
        this.blockAction = blockAction;
        this.wordIndex = wordIndex;
    }

    public FTEStepNPCSpeak(FTEMask.Position position, List<string> words, bool blockAction = true, int wordIndex = 0)
    {
        this.position = position;
        this.words = words;
        this.blockAction = blockAction;
        this.wordIndex = wordIndex;
    }


    /// <summary>
    /// For each entry: start speaking, wait until IsSpeaking is false, then wait for a guide click.
    /// If typing is still active at the click, it is finished and a second click is awaited. Each
    /// SetWaitEventId resets the flag, so the same wait can be reused for every click.
    /// </summary>
    public override IEnumerator Exec()
    {
        if (words != null && words.Count > 0)
        {
            foreach (var word in words)
            {
                SingleInstanceComponent<FTEMask>.Get().NPCSpeak(position, word, wordIndex);

                while (SingleInstanceComponent<FTEMask>.Get().IsSpeaking) //等说话结束
                {
                    yield return null;
                }

                if (blockAction)
                {
                    //等待继续
                    SetWaitEventId(EventId.FTEClick);
                    yield return WaitEventId();

                    //点击继续的时候,说话还没有结束
                    if (SingleInstanceComponent<FTEMask>.Get().typing != null && SingleInstanceComponent<FTEMask>.Get().typing.isActive)
                    {
                        SingleInstanceComponent<FTEMask>.Get().typing.Finish();
                        SetWaitEventId(EventId.FTEClick);
                        yield return WaitEventId();
                    }
                }
                else //不阻塞action
                {
                    yield break;
                }


            }


        }
    }
}

/// <summary>
/// 出现npc遮罩
/// </summary>
public class FTEStepNPCMaskShow : FTEStepBase
{
    public FTEStepNPCMaskShow()
    {
    }
    public override IEnumerator Exec()
    {
        // Registers NPCActionFinish before showing the NPC mask and ends when that event arrives.
        SetWaitEventId(EventId.NPCActionFinish);
        SingleInstanceComponent<FTEMask>.Get().NPCMaskShow();
        yield return WaitEventId();
    }
}

/// <summary>
/// 隐藏npc遮罩
/// </summary>
public class FTEStepNPCMaskHide : FTEStepBase
{
    public FTEStepNPCMaskHide()
    {
    }
    public override IEnumerator Exec()
    {
        // Registers NPCActionFinish before hiding the NPC mask and ends when that event arrives.
        SetWaitEventId(EventId.NPCActionFinish);
        SingleInstanceComponent<FTEMask>.Get().NPCMaskHide();
        yield return WaitEventId();
    }
}


public class FTEStepPve : FTEStepBase
{
    int _myCamp;
    FTEStepBase _curStep;
    List<FTEStepBase> _steps = new List<FTEStepBase>();

    public FTEStepPve(int camp)
    {
        this._myCamp = camp;
    }

    /// <summary>
    /// The map button was tapped before the login, so the PVE part starts on the map at the city.
    /// </summary>
    public override IEnumerator Exec()
    {
        // The coordinate lambda runs when the load step executes, so it reads the city proxy's
        // coordinates at that time, not at construction.
        _steps.Add(new FTEStepLoadMap(() => App.ProxyMgr.CityProxy.city.Coord()));
        foreach (var step in _steps)
        {
            _curStep = step;
            yield return _curStep.Exec();
        }
    }

    public override void OnEvent(EventId eventId, object param)
    {
        if (_curStep != null)
        {
            _curStep.OnEvent(eventId, param);
        }

        // A restart dialog turns the mask off and hides the drag animation, whichever child is
        // running at the time.
        if (eventId == EventId.OnShowRestartDialog)
        {
            var fteMask = SingleInstanceComponent<FTEMask>.Get();
            fteMask.SetMask(false);
            fteMask.HideDragAnimation();
        }
    }
}


public class FTEStepLoadMap : FTEStepBase
{
    public delegate Coord EvtGetCoord();

    public EvtGetCoord coord= null;

    public bool needDeposit = true;

    /// <summary>
    /// The constructor always assigns needDeposit, so its value comes from the caller and defaults
    /// to false here.
    /// </summary>
    public FTEStepLoadMap(EvtGetCoord coord, bool needDeposit = false)
    {
        this.needDeposit = needDeposit;
        this.coord = coord;
    }

    /// <summary>
    /// SceneLoaded is registered before the switch begins, so the load event is counted if it fires
    /// during the call. The coordinate is read from the delegate at this moment. onSwitchFinish
    /// writes a login log entry for the map switch.
    /// </summary>
    public override IEnumerator Exec()
    {
        SetWaitEventId(EventId.SceneLoaded);
        var param = new SceneMap.EnterArg();
        param.action = SceneMap.EnterArg.Action.FocusOnTile;
        param.coord = coord();
        Action onSwitchFinish = () =>
        {
            App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.FteSwitchMapScene, string.Empty);
        };

        if (needDeposit)
        {
            // With needDeposit set, a DepositBattleGoTask enumerator is handed to the scene
            // switch; otherwise that argument is null.
            var depositGoTask = new DepositBattleGoTask();
            GameUtils.SwitchToMapScene(param, null, null, depositGoTask.Exec(), onSwitchFinish);
        }
        else
        {
            GameUtils.SwitchToMapScene(param, null, null, null, onSwitchFinish);
        }
        yield return WaitEventId();
    }
}



public class FTEStepMapCameraMove : FTEStepBase
{
    public FTEStepLoadMap.EvtGetCoord coord = null;
    float duration = 0.2f;
    public FTEStepMapCameraMove(FTEStepLoadMap.EvtGetCoord coord, float duration = 0.2f)
    {
        this.coord = coord;
        this.duration = duration;
    }

    /// <summary>
    /// Reads the coordinate when the step runs, switches the map view to LOD 0 at that tile, then
    /// waits the given duration, 0.2 by default.
    /// </summary>
    public override IEnumerator Exec()
    {
        MapView.Current.SwithToLod0ByCoord(coord());
        yield return Task.Wait(duration);
    }
}
