/*
 * Drives the first-time tutorial as an ordered list of step objects, run one after another by a
 * coroutine, while server responses are injected locally through FakeDispatch until the account is
 * created. On registration the module hooks the global event stream and restores saved progress
 * from PlayerPrefs, or from the login proxy's start point. It then builds the step list starting
 * from that point and executes the steps in turn, forwarding every posted event to whichever step
 * is running. Progress is kept two ways: a save point at block boundaries, and an (event id,
 * sub-step) analytics marker that only moves forward. After the last step the module asks the game
 * to remove it and destroys the tutorial UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using EventKit;
using common;

/// <summary>
/// Holds the step list and the progress for one tutorial pass. Its PlayerPrefs keys only become
/// specific to the device and realm after InitPlayerFTEInfo has run.
/// </summary>
public class FTEModule : Module {
    public FTEModule() {
    }

    /// <summary>
    /// These are default key names. InitPlayerFTEInfo overwrites these statics with the
    /// mobileId:realmId prefix, and being static, the prefixed values stay in place for any later
    /// instance.
    /// </summary>
    private static string FTESaveKey = "FTESave";
    private static string FTEEventKey = "fte_event_log_id";
    private static string FTESecondStepKey = "fet_second_step";

    /// <summary>
    /// LoadFTEGDS builds this list once by appending, and ExecFTESteps consumes it in order.
    /// </summary>
    private List<FTEStepBase> _steps = new List<FTEStepBase>();
    /// <summary>
    /// These are extra per-event callbacks that OnEvent consults after the current step.
    /// SetResponder keeps at most one handler per event id.
    /// </summary>
    private Dictionary<EventId, EventHandler> _nRouter = new Dictionary<EventId, EventHandler>();

    /// <summary>
    /// ExecFTESteps sets this before each Exec so OnEvent can forward events to the step that is
    /// running. It is null until the first step starts.
    /// </summary>
    private FTEStepBase _curStep;
    /// <summary>
    /// This is where a resumed run begins. LoadFTEGDS adds a block only when this value is at or
    /// before that block's save point in enum order.
    /// </summary>
    private FTEStepSavePoint _curStepSavePoint;
    private int _myCamp;
    /// <summary>
    /// This is the highest analytics event id sent so far, paired with curr_second_step. It stays
    /// -1 until InitPlayerFTEInfo loads it or sets it to 0.
    /// </summary>
    private int curr_fte_event_log_id = -1;
    private int curr_second_step = 0;

    /// <summary>
    /// Registers or replaces the handler for an event id. A second call for the same id overwrites
    /// the entry instead of hitting the duplicate-key error that Dictionary.Add throws.
    /// </summary>
    private void SetResponder(EventId eventId, EventHandler handler) {
        if (_nRouter.ContainsKey(eventId)) {
            _nRouter[eventId] = handler;
        } else {
            _nRouter.Add(eventId, handler);
        }
    }

    /// <summary>
    /// Logs the CG-animation milestone at most once per device and realm. The stored marker is
    /// checked against 1 and raised to 1 after sending, so a second call returns early. The key is
    /// built from GetFteSavePrefix directly, which makes it the same key InitPlayerFTEInfo later
    /// reads as FTEEventKey.
    /// </summary>
    public static void SendFteCGAnimEvent()
    {
        App.ProxyMgr.ApplicationProxy.isSendFTELog = true;
        // With a prefix of "dev:5", the key read here is "dev:5:fte_event_log_id". A stored 2
        // written by SendChooseCamp also satisfies >= 1, so this milestone is not sent again after
        // the later one.
        if (PlayerPrefs.GetInt(GetFteSavePrefix() + ":" + "fte_event_log_id", -1) >= 1)
            return;
        App.ProxyMgr.ApplicationProxy.SendFTELog(1.ToString(), LoadingLogProxy.LogType.fte_event_log);
        PlayerPrefs.SetInt(GetFteSavePrefix() + ":" + "fte_event_log_id", 1);
        App.ProxyMgr.ApplicationProxy.isSendFTELog = false;
    }
    /// <summary>
    /// Follows the same pattern as SendFteCGAnimEvent for the camp-choice milestone, using 2 as
    /// both the threshold and the stored value.
    /// </summary>
    public static void SendChooseCamp()
    {
        App.ProxyMgr.ApplicationProxy.isSendFTELog = true;
        if (PlayerPrefs.GetInt(GetFteSavePrefix() + ":" + "fte_event_log_id", -1) >= 2)
            return;
        App.ProxyMgr.ApplicationProxy.SendFTELog(2.ToString(), LoadingLogProxy.LogType.fte_event_log);
        PlayerPrefs.SetInt(GetFteSavePrefix() + ":" + "fte_event_log_id", 2);
        App.ProxyMgr.ApplicationProxy.isSendFTELog = false;
    }
    /// <summary>
    /// Sends an analytics marker only when (id, second_step) moves past the last one, so replayed
    /// or resumed steps send no duplicates. An older id is ignored, the same id needs a larger
    /// sub-step, and a newer id is accepted with its sub-step replacing the old one. Example: with
    /// the last marker at Choose_Camp step 2, step 1 is dropped, step 3 sends "&lt;id&gt;-3", and a
    /// later id with step 0 sends just "&lt;id&gt;".
    /// </summary>
    private void SendFteEventLog(FTE_Event_Log_ID id, int second_step = 0, bool save = true)
    {
        if ((int)id < curr_fte_event_log_id)
            return;
        if ((int)id == curr_fte_event_log_id)
        {
            if (curr_second_step >= second_step)
                return;
        }
        else
            curr_fte_event_log_id = (int)id;

        // Negative sub-steps collapse to 0 here. Because the suffix test below checks second_step
        // > 0, they also get no suffix on the log id.
        curr_second_step = (second_step <= 0 ? 0 : second_step);
        string log_id = string.Empty;
        if (second_step > 0)
            log_id = ((int)id).ToString() + "-" + second_step.ToString();
        else
            log_id = ((int)id).ToString();

        App.ProxyMgr.ApplicationProxy.SendFTELog(log_id, LoadingLogProxy.LogType.fte_event_log);
        // With save=false the in-memory marker still advances, so later calls are compared against
        // it; only the PlayerPrefs copy stays unchanged.
        if (save)
        {
            PlayerPrefs.SetInt(FTEEventKey, curr_fte_event_log_id);
            PlayerPrefs.SetInt(FTESecondStepKey, curr_second_step);
        }
    }

    #region life cycle

    /// <summary>
    /// Subscribes to events before starting the coroutine so that events posted by the first steps
    /// reach OnEvent. The AppEnv flags keep the app in tutorial mode until OnRemove restores them.
    /// </summary>
    public override void OnRegister() {
        base.OnRegister();
        App.EventMgr.PostHandler += OnEvent;
        AppEnv.SceneGestureEnabled = false;
        AppEnv.IsFTEFakeFode = true;
        App.ProxyMgr.ApplicationProxy.isSendFTELog = true;
        StartCoroutine(Task.Recursion(RunFTE()));
    }

    /// <summary>
    /// Undoes OnRegister's subscription and flags and clears the clickable-UI filter that the squad
    /// steps set on the mask, then lets the base class finish.
    /// </summary>
    public override void OnRemove() {
        App.EventMgr.PostHandler -= OnEvent;
        AppEnv.SceneGestureEnabled = true;
        AppEnv.IsFTEFakeFode = false;
        App.ProxyMgr.ApplicationProxy.isSendFTELog = false;
        SingleInstanceComponent<FTEMask>.Get().ClearUIResponsbleCheck();
        base.OnRemove();
    }

    /// <summary>
    /// The running step sees each event before any handler registered through SetResponder. A null
    /// handler stored for an id is skipped.
    /// </summary>
    private void OnEvent(EventId eventId, object param) {
        if (_curStep != null) {
            _curStep.OnEvent(eventId, param);
        }
        if (_nRouter.ContainsKey(eventId)) {
            var handle = _nRouter[eventId];
            if (handle != null) {
                handle(param);
            }
        }
    }

    #endregion

    // Run FTE

    private IEnumerator RunFTE() {
        // InitFTE must run first, because LoadFTEGDS reads _curStepSavePoint and _myCamp while
        // building steps. NPC image names and dialog texts are concatenated with _myCamp and
        // translated at build time, not when the step runs.
        InitFTE();
        LoadFTEGDS();
        yield return ExecFTESteps();
    }

    private void InitFTE() {
        // Progress is loaded before PrepareOfflineLaunch because that call is handed the resulting
        // save point.
        InitPlayerFTEInfo();
        _myCamp = FTEUtils.campInt;
        OfflineDataHooker.PrepareOfflineLaunch(_curStepSavePoint);
        App.ProxyMgr.PlayerProxy.player.campType = (CampType)_myCamp;
        App.GUIMgr.CreateFTE(false);
    }

    /// <summary>
    /// Joins the device's mobileId and the realm being created with ':', so each realm on a device
    /// keeps its progress under separate keys.
    /// </summary>
    private static string GetFteSavePrefix() {
        uint realmId = App.ProxyMgr.LoginProxy.CurrentCreatingRealmId;
        string mobileId = App.ProxyMgr.ApplicationProxy.mobileId;
        string prefix = mobileId + ":" + realmId;
        return prefix;
    }

    private void InitPlayerFTEInfo() {
        // Rewrites the static key names with the prefix. Every later PlayerPrefs access in this
        // class goes through these keys.
        FTESaveKey = GetFteSavePrefix() + ":" + "FTESave";
        FTEEventKey = GetFteSavePrefix() + ":" + "fte_event_log_id";
        FTESecondStepKey = GetFteSavePrefix() + ":" + "fet_second_step";

        if (PlayerPrefs.HasKey(FTESaveKey)) {
            _curStepSavePoint = (FTEStepSavePoint)PlayerPrefs.GetInt(FTESaveKey);
        }
        if (PlayerPrefs.HasKey(FTEEventKey))
        {
            curr_fte_event_log_id = PlayerPrefs.GetInt(FTEEventKey);
        }
        else
        {
            // A missing key replaces the -1 field default with 0.
            curr_fte_event_log_id = 0;
        }
        if (PlayerPrefs.HasKey(FTESecondStepKey))
        {
            curr_second_step = PlayerPrefs.GetInt(FTESecondStepKey);
        }
        else
        {
            curr_second_step = 0;
        }

        // A save point supplied by the login proxy takes precedence over the locally stored one
        // whenever it is not NONE.
        if (App.ProxyMgr.LoginProxy.FteBeginSavePoint != FTEStepSavePoint.NONE) {
            _curStepSavePoint = App.ProxyMgr.LoginProxy.FteBeginSavePoint;
        }
    }

    /// <summary>
    /// Updates memory and PlayerPrefs together so a restart resumes from newSave. The step list
    /// already built for this run is not changed.
    /// </summary>
    private void SavePlayerFTEInfo(FTEStepSavePoint newSave) {
        _curStepSavePoint = newSave;
        PlayerPrefs.SetInt(FTESaveKey, (int)newSave);
    }

    /// <summary>
    /// Clears only the resume point; DeletePlayerEventInfo clears the analytics marker keys.
    /// </summary>
    private void DeletePlayerFTEInfo() {
        PlayerPrefs.DeleteKey(FTESaveKey);
    }

    private void DeletePlayerEventInfo()
    {
        PlayerPrefs.DeleteKey(FTEEventKey);
        PlayerPrefs.DeleteKey(FTESecondStepKey);
    }

    /// <summary>
    /// Builds the whole run up front as one linear list: an opening mask reset, then either the
    /// intro or a plain city load, then a chain of blocks guarded by save points. Each block ends
    /// by saving the next save point, so after a restart the guards drop finished blocks. For
    /// example, once the farm block has saved CAMP, a restart adds a city load plus the camp,
    /// training and final blocks, provided CAMP follows BATTLE and FARM in enum order.
    /// </summary>
    private void LoadFTEGDS() {
        // Voice data is chosen from the resume point before any step exists.
        FTETempVoiceData.initFTEVoices(_curStepSavePoint);
        // This step is first on every path and hides leftover mask elements before any NPC or city
        // step runs.
        _steps.Add(new FTEStepAction(delegate {
            SingleInstanceComponent<FTEMask>.Get().HideAll();
            SingleInstanceComponent<FTEMask>.Get().FocusTrigger(null, true);
        }));

        // Only a run with no save point gets the intro: map load, NPC dialogs, the scripted battle
        // and the burning-city scene. The intro ends by saving BATTLE.
        if (_curStepSavePoint == FTEStepSavePoint.NONE) {
            _steps.Add(new FTEStepLoadMap(() => {
                    return App.ProxyMgr.CityProxy.city.Coord();
                }));
            _steps.Add(new FTEStepWait(0.5f));
            _steps.Add(new FTEStepNPCMaskShow());
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Left, "wraithlord"));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Left, new List<string> { DI18n.T("fte.dialog.event1") }, true));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Right, "wraithgeneral_right"));
            // Each dialog line is followed by a marker with a rising sub-step, so SendFteEventLog
            // reports how far into the intro the player got.
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 1, true);
            }));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, new List<string> { DI18n.T("fte.dialog.event2") }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 2, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.Left));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.Right));
            _steps.Add(new FTEStepNPCMaskHide());
            _steps.Add(new FTEStepAction(delegate {
                // Installs an empty CitySceneLoadedHandler for the city load below. The action at
                // the end of the dialogs sets it back to null.
                App.GUIMgr.CitySceneLoadedHandler = delegate {
                };
            }));
            // The callback turns off city gestures and prepares the battle view ahead of
            // FTEStepBattle later in this branch.
            _steps.Add(new FTEStepLoadCity(true, delegate {
                App.EventMgr.Post(EventId.CityViewInteractiveGestureEnabled, false);
                BattleView.Current.PrepareFTEBattle();
            }));
            _steps.Add(new FTEStepAction(delegate {
                }));
            _steps.Add(new FTEStepCityCameraMove(new Vector3(-6.7f, 14.7f, -30.2f), 1.0f));
            _steps.Add(new FTEStepNPCMaskShow());
            // Names are resolved here at build time. For example, with _myCamp 2 this shows
            // "fte_0_2" and the next step speaks the text for "fte.dialog.event3_2".
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Right, "fte_0_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, new List<string> { DI18n.T("fte.dialog.event3_" + _myCamp) }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 3, true);
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Left, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Left, new List<string> { DI18n.T("fte.dialog.event4_" + _myCamp) }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 4, true);
            }));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, new List<string> { DI18n.T("fte.dialog.event5_" + _myCamp) }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 5, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.Left));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Left, "wraithlord"));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Left, new List<string> { DI18n.T("fte.dialog.event6") }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 6, true);
            }));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Right, new List<string> { DI18n.T("fte.dialog.event7_" + _myCamp) }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 7, true);
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Left, "wraithgeneral_left"));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Left, new List<string> { DI18n.T("fte.dialog.event8") }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.Choose_Camp, 8, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.Left));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.Right));
            _steps.Add(new FTEStepNPCMaskHide());

            _steps.Add(new FTEStepAction(delegate {
                App.GUIMgr.CitySceneLoadedHandler = null;
                SendFteEventLog(FTE_Event_Log_ID.NPC_Show_Kind_Daimon, 0, true);
            }));
            _steps.Add(new FTEStepBattle());
            _steps.Add(new FTEStepCityCameraMove(new Vector3(-1f, 14.7f, -22.34f), 0.1f));

            // Starts the fire sound and the damage effect. The sound is stopped in the action
            // after the 0.7 s wait, and the effect is unloaded in that action's chrome-switch
            // callback.
            _steps.Add(new FTEStepAction(delegate {
                App.SoundMgr.Play("se_map_buildingfire", 0.5f);
                CityView.Current.LoadDamageEffect();
                PatrolManager.Instant.Hide();
                SingleInstanceComponent<FTEMask>.Get().HideMask(1);
            }));
            _steps.Add(new FTEStepCityCameraMove(new Vector3(0f, 14.7f, -21.34f), 2f));
            _steps.Add(new FTEStepNPCMaskShow());
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.Left, "wraithgeneral_left"));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.Left, new List<string> { DI18n.T("fte.dialog.event9") }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.NPC_Show_Kind_Daimon, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.Left));
            _steps.Add(new FTEStepNPCMaskHide());
            _steps.Add(new FTEStepAction(delegate {
                SingleInstanceComponent<FTEMask>.Get().ShowMask(1);
            }));
            _steps.Add(new FTEStepWait(0.7f));
            _steps.Add(new FTEStepAction(delegate {
                App.SoundMgr.Stop("se_map_buildingfire");
                PatrolManager.Instant.Show();
                App.SoundMgr.PlayCityBgmAndRandomList();
                // The damage effect is unloaded and the mask hidden only inside the chrome-switch
                // callback, where the collect-animation sync is also posted.
                App.GUIMgr.SwitchChrome(Chrome.ChromeType.MainChrome, delegate {
                    App.EventMgr.Post(EventId.SyncCollectAnimationPos, null); // Sync Collecting Anim Position after hide mask
                    CityView.Current.UnloadDamageEffect();
                    SingleInstanceComponent<FTEMask>.Get().HideMask(1);
                }, true);
                SendFteEventLog(FTE_Event_Log_ID.NPC_Show_Kind_Daimon, 2, true);
            }));
            _steps.Add(new FTEStepWait(2f));
            // Marks the intro as done, so a restart from here skips the NONE branch.
            _steps.Add(new FTEStepAction(delegate {
                FTEStepSavePoint nextSave = FTEStepSavePoint.BATTLE;
                SavePlayerFTEInfo(nextSave);
                SendFteEventLog(FTE_Event_Log_ID.City_Battle_Show, 0, true);
            }));
        }
        else {
            // A resumed run loads the city with false and no callback, instead of the intro
            // variant.
            _steps.Add(new FTEStepLoadCity(false));
        }

        // Farm block: injects the quest list, guides the farm build in slot 29, completes and
        // claims quest 1, then saves FARM.
        if (_curStepSavePoint <= FTEStepSavePoint.BATTLE) {
            _steps.Add(new FTEStepAction(delegate {
                // Quest data is injected through FakeDispatch as a QUESTS response. The second
                // argument changes from false here to true once the farm is built.
                App.SocketMgr.FakeDispatch(ResponseId.QUESTS, OfflineDataHooker.FakeQuests(1, false));
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, new List<string> { DI18n.T("fte.dialog.event10"), DI18n.T("fte.dialog.event11") }, true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.City_Battle_Show, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            // buildingLevels lists every building expected after this step. The infantry-camp step
            // below repeats slot 29 alongside its own slot 12.
            _steps.Add(new FTEStepBuilding {
                buildingName = "farm",
                buildingLv = 1,
                slotId = 29,
                buildingLevels = new Dictionary<uint, uint> { { 29, 1 } }
            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.City_Battle_Show, 2, true);
            }));
            _steps.Add(new FTEStepWait(1));
            _steps.Add(new FTEStepAction(delegate {
                App.SocketMgr.FakeDispatch(ResponseId.QUESTS, OfflineDataHooker.FakeQuests(1, true));
                App.SocketMgr.FakeReceivedAllRCs();
                SendFteEventLog(FTE_Event_Log_ID.FTE_Build_Farm, 0, true);
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event13"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Build_Farm, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            // Quest ids chain from 1 to 4 here, then 4 to 5, and 5 to 6 in the training block.
            _steps.Add(new FTEStepClaimQuestReward {
                questId = 1,
                nextQuestId = 4,
            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Build_Farm, 2, true);
            }));
            _steps.Add(new FTEStepAction(delegate {
                const FTEStepSavePoint nextSave = FTEStepSavePoint.FARM;
                SavePlayerFTEInfo(nextSave);
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Build_Farm_Quest, 0, true);
            }));
        }

        // Infantry-camp block: builds in slot 12, completes and claims quest 4, then saves CAMP.
        if (_curStepSavePoint <= FTEStepSavePoint.FARM) {
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event14"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Build_Farm_Quest, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));

            _steps.Add(new FTEStepBuilding {
                buildingName = "infantrycamp",
                buildingLv = 1,
                slotId = 12,
                buildingLevels = new Dictionary<uint, uint> { { 29, 1 }, { 12, 1 } }
            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Build_Farm_Quest, 2, true);
            }));
            _steps.Add(new FTEStepAction(delegate {
                App.SocketMgr.FakeDispatch(ResponseId.QUESTS, OfflineDataHooker.FakeQuests(4, true));
                App.SocketMgr.FakeReceivedAllRCs();
                SendFteEventLog(FTE_Event_Log_ID.FTE_Build_Camp, 0, true);
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event16"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Build_Camp, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            _steps.Add(new FTEStepClaimQuestReward {
                questId = 4,
                nextQuestId = 5,
            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Build_Camp, 2, true);
            }));
            _steps.Add(new FTEStepAction(delegate {
                const FTEStepSavePoint nextSave = FTEStepSavePoint.CAMP;
                SavePlayerFTEInfo(nextSave);
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Buid_Camp_Quest, 0, true);
            }));
        }

        // Training block: trains in the camp's slot 12, claims quest 5 along with a general, then
        // saves TRAIN.
        if (_curStepSavePoint <= FTEStepSavePoint.CAMP) {
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event17"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Buid_Camp_Quest, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            _steps.Add(new FTEStepTraining {
                slotId = 12,
            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Buid_Camp_Quest, 2, true);
            }));
            _steps.Add(new FTEStepAction(delegate {
                App.SocketMgr.FakeDispatch(ResponseId.QUESTS, OfflineDataHooker.FakeQuests(5, true));
                App.SocketMgr.FakeReceivedAllRCs();
                SendFteEventLog(FTE_Event_Log_ID.FTE_Train, 0, true);
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event19"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Train, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            _steps.Add(new FTEStepClaimQuestReward {
                questId = 5,
                nextQuestId = 6,
                isGainGeneral = true,

            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Train, 2, true);
            }));
            _steps.Add(new FTEStepAction(delegate {
                FTEStepSavePoint nextSave = FTEStepSavePoint.TRAIN;
                SavePlayerFTEInfo(nextSave);
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Train_Quest, 0, true);
            }));
        }

        // Lucky-draw block: draws the named general in slot 100, then saves LUCKYDRAW and injects
        // the general list for that point.
        if (_curStepSavePoint <= FTEStepSavePoint.TRAIN) {
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event20"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Train_Quest, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            _steps.Add(new FTEStepLuckyDraw {
                slotId = 100,
                generalName = "Adeline",
            });
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Recv_Train_Quest, 2, true);
            }));
            // Saving LUCKYDRAW here means a restart re-enters at the final block below without
            // repeating the draw.
            _steps.Add(new FTEStepAction(delegate {
                FTEStepSavePoint nextSave = FTEStepSavePoint.LUCKYDRAW;
                SavePlayerFTEInfo(nextSave);
                App.SocketMgr.FakeDispatch(ResponseId.GENERAL_LIST, OfflineDataHooker.FakeGeneralList(FTEStepSavePoint.LUCKYDRAW, 0));
                SendFteEventLog(FTE_Event_Log_ID.FTE_Lucky_Draw, 0, true);
            }));
        }

        // Final block: squad setup, account creation through login, PVE and the return to the
        // city. Nothing in it saves a newer point, so a restart before login repeats this whole
        // block.
        if (_curStepSavePoint <= FTEStepSavePoint.LUCKYDRAW) {
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event24"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Lucky_Draw, 1, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));

            _steps.Add(new FTEStepAction(delegate {
                // The HUD is shown for the squad screen, suppressed again once the second drop is
                // answered, and shown for good after a successful login.
                AppEnv.SuppressHUD = false;
                App.SocketMgr.FakeReceivedAllRCs();
            }));
            _steps.Add(new FTEStepUIClick_Trigger("ConsoleNavigationMenu0"));

            _steps.Add(new FTEStepWait(1));
            // push squad unit
            _steps.Add(new FTEStepAction(delegate {
                // Turns off the blocking mask and limits clicks to the named UI items;
                // "squadUnit"+3 yields "squadUnit3". OnRemove clears this filter.
                SingleInstanceComponent<FTEMask>.Get().SetMask(false);
                var mask = SingleInstanceComponent<FTEMask>.Get();
                mask.SetResponsbleUIName(new List<string>(){"GeneralItem_0_0",
                                                            "squadUnit"+3,
                                                            "DragContent"});

                App.EventMgr.Post(EventId.FTESquadCenterHighLightSquad, 2);
            }));

            _steps.Add(new FTEStepPlayDragAnim("GeneralItem_0_0", "squadUnit" + 3));
            // Advances only when the general is dropped into a squad, then hides the drag hint.
            _steps.Add(new FTEStepWaitEvent(EventId.GeneralDropInSquad, () => {
                SingleInstanceComponent<FTEMask>.Get().HideDragAnimation();
            }));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Lucky_Draw, 2, true);
            }));
            // drag general to squad unit
            _steps.Add(new FTEStepAction(delegate {
                SingleInstanceComponent<FTEMask>.Get().SetResponsbleUIName(new List<string>(){"GeneralItem_0_0",
                                                            "squadUnit"+4,
                                                            "DragContent"});
                App.EventMgr.Post(EventId.FTESquadCenterHighLightSquad, 3);
            }));
            _steps.Add(new FTEStepPlayDragAnim("GeneralItem_0_0", "squadUnit" + 4));
            // The second drop is awaited as an outgoing socket request. The callback answers it
            // locally with march teams, a unit list of infantry, cavalry and pikemen, and the
            // general list, then marks all responses as received.
            _steps.Add(new FTEStepWaitEvent(EventId.SocketRequest, delegate {
                App.SocketMgr.FakeDispatch(ResponseId.MARCH_TEAM_LIST, OfflineDataHooker.FakeMarchTeamList(false));
                var unitList = OfflineDataHooker.FakeUnitListEmpty();
                OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.Infantry, 1, 145);
                OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.Cavalry, 1, 154);
                OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.PikeMan, 1, 100);
                App.SocketMgr.FakeDispatch(ResponseId.UNIT_LIST, unitList);
                App.SocketMgr.FakeDispatch(ResponseId.GENERAL_LIST, OfflineDataHooker.FakeGeneralList(FTEStepSavePoint.SQUADCENTER, 2));
                App.SocketMgr.FakeReceivedAllRCs();
                SingleInstanceComponent<FTEMask>.Get().HideDragAnimation();
                // Two markers are sent in a row. The FTE_Squad_Drop_General one is accepted only
                // if that id orders after FTE_Lucky_Draw.
                SendFteEventLog(FTE_Event_Log_ID.FTE_Lucky_Draw, 3, true);
                AppEnv.SuppressHUD = true;
                SendFteEventLog(FTE_Event_Log_ID.FTE_Squad_Drop_General, 0, true);
            } ));

            _steps.Add(new FTEStepUIClick_Trigger("DialogTemplateCloseButton"));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Squad_Drop_General, 1, true);
            }));
            // This predicate is polled until FTEUtils.hasSquadCenterFinish turns true; returning
            // false keeps the step waiting. On completion it dispatches the finished march-team
            // list, the same unit list and the next general-list stage.
            _steps.Add(new FTEStepWaitState<bool>((ref bool param) => {
                    if (!FTEUtils.hasSquadCenterFinish) {
                        return false;
                    }
                    App.SocketMgr.FakeDispatch(ResponseId.MARCH_TEAM_LIST, OfflineDataHooker.FakeMarchTeamList(true));
                    var unitList = OfflineDataHooker.FakeUnitListEmpty();
                    OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.Infantry, 1, 145);
                    OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.Cavalry, 1, 154);
                    OfflineDataHooker.FakeUnitListAdd(unitList, TroopProxy.TroopType.PikeMan, 1, 100);
                    App.SocketMgr.FakeDispatch(ResponseId.UNIT_LIST, unitList);
                    App.SocketMgr.FakeDispatch(ResponseId.GENERAL_LIST, OfflineDataHooker.FakeGeneralList(FTEStepSavePoint.SQUADCENTER, 3));
                    App.SocketMgr.FakeReceivedAllRCs();
                    return true;
                }, true));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event25"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Squad_Drop_General, 2, true);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));

            // click map button to quit FTE and connect to server
            _steps.Add(new FTEStepAction(delegate {
                // The scene switch is disabled while the map button is the tutorial target, and
                // re-enabled once the login result arrives.
                App.GUIMgr.MainChrome.mapMenu.DisableSwitchSceneButton();
            }));
            _steps.Add(new FTEStepUIClick_Trigger("MapButton"));
            _steps.Add(new FTEStepAction( delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Squad_Drop_General, 3, true);
            } ));
            _steps.Add(new FTEStepAction(delegate {
                // Clears IsFTEFakeFode before posting FteBeginConnectServer.
                AppEnv.IsFTEFakeFode = false;
                App.EventMgr.Post(EventId.FteBeginConnectServer);
                SendFteEventLog(FTE_Event_Log_ID.FTE_Click_Map_Button, 0, true);
            }));
            // Waits for a real socket connection: any state other than Connected returns false.
            // The ref flag lets the Interrupt branch change the mask only once, even though the
            // predicate is polled repeatedly.
            _steps.Add(new FTEStepWaitState<bool>((ref bool param) => {
                if (App.SocketMgr.State == SocketConnectionState.Interrupt) {
                    if (param) {
                        // ensure only report once
                        SingleInstanceComponent<FTEMask>.Get().SetMask(false);
                        param = false;
                    }
                    return false;
                }
                else if (App.SocketMgr.State != SocketConnectionState.Connected) {
                    return false;
                }
                return true;
            }, true));
            // Either login outcome ends the wait; the next action branches on LoginSuccessful.
            _steps.Add(new FTEStepWaitAnyEvent( new EventId[] {
                EventId.LoginComplete,
                EventId.LoginFailed
            }, delegate {
            }));
            _steps.Add(new FTEStepAction(delegate {
                App.GUIMgr.MainChrome.mapMenu.EnableSwitchSceneButton();
                // On success both progress records are deleted, so a later launch for this device
                // and realm finds no local save point. On failure the environment is reset and the
                // app restarts.
                if (App.ProxyMgr.LoginProxy.LoginSuccessful) {
                    AppEnv.SuppressHUD = false;
                    DeletePlayerFTEInfo();
                    DeletePlayerEventInfo();
                } else {
                    Debug.LogError("Create User Error!!!");
                    AppEnv.Reset();
                    App.Restart();
                }
            }));
            // PVE start
            _steps.Add(new FTEStepPve(_myCamp));
            _steps.Add(new FTEStepAction(delegate {
                // save=false advances the in-memory marker without rewriting the keys just
                // deleted.
                SendFteEventLog(FTE_Event_Log_ID.FTE_Click_Map_Button, 1, false);
            }));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_PVE, 0, false);
            }));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event31"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_PVE, 1, false);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            _steps.Add(new FTEStepWait(0.5f));
            // flow back to CityView
            _steps.Add(new FTEStepUIClick_Trigger("CityButton"));
            // Waits until the city scene has loaded after the city button is clicked.
            _steps.Add(new FTEStepWaitEvent(EventId.SceneLoaded, delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Back_To_City, 0, true);
            } ));
            _steps.Add(new FTEStepNPCShow(FTEMask.Position.LeftBottom, "fte_1_" + _myCamp));
            _steps.Add(new FTEStepNPCSpeak(FTEMask.Position.LeftBottom, DI18n.T("fte.dialog.event32"), true));
            _steps.Add(new FTEStepAction(delegate {
                SendFteEventLog(FTE_Event_Log_ID.FTE_Back_To_City, 1, false);
            }));
            _steps.Add(new FTEStepNPCHide(FTEMask.Position.LeftBottom));
            // set up fte over
            _steps.Add(new FTEStepAction(delegate {
                // Ends tutorial mode and posts FTEFinish before the coroutine reaches its cleanup.
                AppEnv.IsFTE = false;
                App.EventMgr.Post(EventId.FTEFinish);
                SendFteEventLog(FTE_Event_Log_ID.FTE_Evnt_End, 0, false);
            }));
        }
    }

    /// <summary>
    /// Runs the steps strictly one at a time: each Exec enumerator is yielded to completion before
    /// the next step becomes _curStep. A step that never completes halts the tutorial at that
    /// point.
    /// </summary>
    private IEnumerator ExecFTESteps() {
        foreach (var step in _steps) {
            _curStep = step;
            yield return _curStep.Exec();
        }
        // Runs only after the last step. It removes this module and JobWatchModule by name, then
        // destroys the tutorial UI.
        App.Game.RemoveModule("FTEModule");
        App.Game.RemoveModule("JobWatchModule");
        App.GUIMgr.DestroyFTE();
        yield break;
    }
}
