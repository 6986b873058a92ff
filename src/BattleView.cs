/*
 * Drives the on-screen presentation of a battle simulation. Init picks a realtime or playback
 * engine runner and a matching flow controller, then DoUpdateProcedure advances them each frame
 * and starts or finishes visible play. The actor, missile and UI managers are hooked to the
 * engine's squads and arrow events only while a battle plays. When the player views their own city
 * and no battle is running, a defence-team parade engine is shown instead, and starting a battle
 * removes it. A summary dialog is shown when the local player or their alliance took part, and
 * static fields hold the current instance, detail settings and an angle lookup table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Mono.Data.Sqlite;
using proto_structs;

using V2;

/// <summary>
/// Managers, runner and flow controller are created by Init and released by CleanUp or
/// StopRunBattle, so most members expect Init to have run first.
/// </summary>
public class BattleView : MonoBehaviour {

  public enum RunEngineType {
    REALTIME,
    PLAYBACK,
  }

  public enum WatchType {
    SELF_CITY,
    PVP_CITY,
    PVP_WILD,
    PVE_WILD,
    REPLAY,
  }

  /// <summary>
  /// Scale from engine logic units to actor local units: a logic x of 1000 becomes 1000 * 0.0035 =
  /// 3.5 units under BattleActorRoot.
  /// </summary>
  public const float xFactor = 35e-4f;
  public const float yFactor = 35e-4f;
  public const float zFactor = 35e-4f;

  public const float actorScale = 0.4f;

  const int MINIMUM_PLAYING_TICKS = 100;
  /// <summary>
  /// Handed to every RealtimeEngineRunner built here as its tick cap for one update.
  /// </summary>
  const int MAX_ENGINE_TICK_PER_UPDATE = 100;

  BattleFlowController flowController;
  BattleEngineRunner engineRunner;

  bool isInited;

  string attackerPlayerId;
  string defenderPlayerId;

  System.Action exitCallback;

  /// <summary>
  /// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened view.
  /// </summary>
  public static BattleView Current { get; set; }

  WatchType watchType;
  RunEngineType runEngineType;

  bool isDetached;
  Battle _runningBattleData;

  Engine paradeEngine;
  GameObject paradeColliderContainer;
  MarchTeam cachedVO;

  void Awake() {
    Current = this;
  }

  void Start() {
    InitInteractive();

    // Per-frame work runs through the app's update manager rather than Unity's Update, and
    // OnDestroy removes the same delegate so it is not called after destruction.
    App.UpdateMgr.AddUpdate(DoUpdateProcedure);
  }

  void LateUpdate() {
    UpdateInteractive();
  }

  void OnDestroy() {
    App.UpdateMgr.RmvUpdate(DoUpdateProcedure);

    DestroyInteractive();

    Current = null;
  }

  public BattleEngineRunner EngineRunner {
    get {
      return engineRunner;
    }
  }

  public Engine CurEngine {
    get {
      return engineRunner == null ? null : engineRunner.AssociatedEngine;
    }
  }

  public ulong LastUpdateServerTimeMS { get; set; }

  /// <summary>
  /// Unlike CurEngine, which yields null without a runner, this asserts that a runner exists.
  /// </summary>
  public ulong CurrentEngineTimeMS {
    get {
      Utils.AssertNotNull(engineRunner);

      return engineRunner.AssociatedEngine.CurrentTimeMS;
    }
  }

  /// <summary>
  /// The managers are built before the engine setup because the playback path calls StartRunBattle
  /// and UpdateDefenceParade may start a parade, and both use actorMgr and uiAgent.
  /// RefreshPerformanceConfig runs first so squadUnitNumber is current when it feeds
  /// BattleConfig.squadMinionCount. isInited is set last, which keeps DoUpdateProcedure idle until
  /// setup is complete.
  /// </summary>
  public void Init(WatchType tp, RunEngineType retp, System.Action exitCallback, string attackerId = "", string defenderId = "", Battle battleData = null) {
    missleMgr = new MissleManager(this);
    actorMgr = new BattleActorMgr(this);
    actorMgr.Init();
    uiAgent = new BattleUIAgent(this);

    watchType = tp;
    runEngineType = retp;

    _runningBattleData = battleData;

    this.exitCallback = exitCallback;
    attackerPlayerId = attackerId;
    defenderPlayerId = defenderId;

    RefreshPerformanceConfig();

    if (runEngineType == RunEngineType.REALTIME) {
      InitBattleData_Realtime();
    } else if (runEngineType == RunEngineType.PLAYBACK) {
      InitBattleData_Playback();
    }

    UpdateDefenceParade();

    isInited = true;
  }

  /// <summary>
  /// Static, so one detail setting is shared by every view. A BattleDetailLevel other than 1, 2 or
  /// 3 keeps whatever values were set before.
  /// </summary>
  static int squadUnitNumber = 64;
  static bool enableBattleEffect = true;

  public void RefreshPerformanceConfig() {
    if (App.GameSettingMgr != null) {
      int battleDetailLevel = App.GameSettingMgr.BattleDetailLevel;
      if (battleDetailLevel == 1) {
        squadUnitNumber = 8;
        enableBattleEffect = false;
      } else if (battleDetailLevel == 2) {
        squadUnitNumber = 48;
        enableBattleEffect = false;
      } else if (battleDetailLevel == 3) {
        squadUnitNumber = 64;
        enableBattleEffect = true;
      }
    }
  }

  /// <summary>
  /// The parade and battle are stopped first because both still use actorMgr, missleMgr and
  /// uiAgent. Once those are nulled, Init must run again before the view is reused.
  /// </summary>
  public void CleanUp() {
    StopDefenceTeamParade();
    StopRunBattle();

    missleMgr.Destroy();
    missleMgr = null;
    actorMgr.Destroy();
    actorMgr = null;
    uiAgent.Destroy();
    uiAgent = null;

    isInited = false;
  }

  public WatchType CurWatchType {
    get {
      return watchType;
    }
  }

  public RunEngineType RunType {
    get {
      return runEngineType;
    }
  }

  public bool IsDetached {
    get {
      return false;
    }
    set {
      isDetached = value;
    }
  }

  /// <summary>
  /// When the value changes back to attached, buffered batching is flushed on every troop actor and
  /// on the wall actor if one exists.
  /// </summary>
  public bool IsDetached_TODO {
    get {
      return isDetached;
    }
    private set {
      if (isDetached == value) {
        return;
      }

      isDetached = value;

      if (!isDetached) {
        foreach (TroopActorV2 actor in actorMgr.troopActors) {
          actor.FlushBatching();
        }

        if (null != actorMgr.wallActor) {
          actorMgr.wallActor.FlushBatching();
        }
      }
    }
  }

  /// <summary>
  /// Server time is sampled every frame, even before init, so it is current on the first engine
  /// update.
  /// </summary>
  void DoUpdateProcedure() {
    LastUpdateServerTimeMS = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;

    if (!isInited) {
      return;
    }

    if (engineRunner != null) {
      DoUpdateBattleEngine();
    }

    if (actorMgr != null) {
      actorMgr.Update();
    }
  }

  void DoUpdateBattleEngine() {
    Engine engine = engineRunner.AssociatedEngine;
    Utils.Assert(engine.IsRunning, string.Empty);

    flowController.Update();
    engineRunner.Update();

    // Presentation starts only once the engine clock has caught up with server time. With the
    // engine at 5000 ms and the server at 5200 ms the runner keeps ticking while nothing is shown.
    // Ended takes priority over starting.
    bool canPlay = engine.CurrentTimeMS >= LastUpdateServerTimeMS;
    if (Engine.Stage.Ended == engine.EngineStage) {
      AutoFinishRunBattle();
    } else if (canPlay && !isBattlePlaying) {
      StartRunBattle();
    }
  }

  /// <summary>
  /// A parade takes precedence. Battle UI is refreshed only while the engine runs and play is
  /// visible.
  /// </summary>
  public void UpdateUI() {
    if (paradeEngine != null) {
      uiAgent.UpdateParade(paradeEngine);
    } else if (engineRunner != null && engineRunner.AssociatedEngine.IsRunning) {
      if (isBattlePlaying) {
        uiAgent.Update();
      }
    }
  }

  public Battle RunningBattleData {
    get {
      return _runningBattleData;
    }
  }

  /// <summary>
  /// For the player's own city, the first battle at the city's coordinates is used. Other watch
  /// types need battle data passed to Init. If nothing is found, engineRunner stays null, so the
  /// engine path in DoUpdateProcedure is skipped and the parade can show.
  /// </summary>
  void InitBattleData_Realtime() {
    BattleProxy battleProxy = App.ProxyMgr.BattleProxy;
    if (watchType == WatchType.SELF_CITY) {
      RpCity city = App.ProxyMgr.CityProxy.city;
      foreach (Battle battleData in battleProxy.BattleList) {
        if (battleData.x == city.x && battleData.y == city.y) {
          _runningBattleData = battleData;
          break;
        }
      }
    } else {
      Utils.AssertNotNull(_runningBattleData);
    }

    if (_runningBattleData == null) {
      return;
    }

    // The proxy caches one engine per battle and it is launched only while still uninitialized, so
    // reopening the view resumes a simulation that already exists.
    Engine engine = battleProxy.GetCachedEngine(_runningBattleData);
    if (Engine.Stage.Uninitialized == engine.EngineStage) {
      BattleConfig config = new BattleConfig();
      config.squadMinionCount = squadUnitNumber;
      engine.Launch(_runningBattleData.id, V2.Input.CreateInstance(_runningBattleData, config));
    }

    this.engineRunner = new RealtimeEngineRunner(this, engine, MAX_ENGINE_TICK_PER_UPDATE);

    if (watchType == WatchType.SELF_CITY) {
      this.flowController = new SelfCityBattleFlowController();
    } else {
      this.flowController = new RealtimeBattleFlowController();
    }

    this.flowController.Init(this, this.engineRunner.AssociatedEngine);
  }

  /// <summary>
  /// Playback always launches a fresh engine and starts visible play at once, without the
  /// server-time wait used in realtime.
  /// </summary>
  void InitBattleData_Playback() {
    Utils.AssertNotNull(_runningBattleData);

    Engine engine = new Engine();
    BattleConfig config = new BattleConfig();
    config.squadMinionCount = squadUnitNumber;
    engine.Launch("playback_id", V2.Input.CreateInstance(_runningBattleData, config));
    this.engineRunner = new PlaybackEngineRunner(this, engine);

    this.flowController = new PlaybackBattleFlowController();
    this.flowController.Init(this, engine);

    StartRunBattle();
  }

  /// <summary>
  /// Acts only for realtime viewing of the player's own city. If the battle is gone, it stops and
  /// shows the result. If the id is the same, only the data object is swapped and the engine keeps
  /// running. If the id is new, the old run is stopped and a new runner and controller are built,
  /// and DoUpdateBattleEngine starts play once the engine catches up.
  /// </summary>
  public void OnBattleUpdated() {
    if (runEngineType != RunEngineType.REALTIME) {
      return;
    }
    if (watchType != WatchType.SELF_CITY) {
      return;
    }

    if (null == _runningBattleData) {
      if (AppEnv.BattleVerbose) {
        Debug.LogError("OnBattleUpdated::InitBattleData_Realtime");
      }
      // No battle was bound yet, so this tries to bind the one that may now exist at the city.
      InitBattleData_Realtime();
    } else {
      // try to find last battle data
      Battle newBattleData = null;
      BattleProxy battleProxy = App.ProxyMgr.BattleProxy;
      RpCity city = App.ProxyMgr.CityProxy.city;
      foreach (Battle battleData in battleProxy.BattleList) {
        if (battleData.x == city.x && battleData.y == city.y) {
          newBattleData = battleData;
          break;
        }
      }

      // The battle at the city is no longer listed, so the current run is ended and its result
      // shown from the last data held.
      if (newBattleData == null) {
        if (AppEnv.BattleVerbose) {
          Debug.LogError("OnBattleUpdated::ForceEndCurrentBattleAndShowResult");
        }
        StopRunBattle();

        bool isWinToMe;
        if (WillShowBattleResult(out isWinToMe)) {
          Battle battleData = _runningBattleData;

          if (AppEnv.BattleVerbose) {
            Debug.LogError("OnBattleUpdated::ShowBattleResultDialog");
            Debug.LogError(JsonConvert.SerializeObject(battleData, Formatting.Indented));
          }

          App.SoundMgr.Play(isWinToMe ? "se_battle_win" : "se_battle_lose");
          ShowBattleResultDialog(battleData, isWinToMe);
        }
        // Cleared so that a later update that finds a battle takes the first branch and binds it
        // fresh.
        _runningBattleData = null;
      } else if (null != newBattleData && newBattleData.id == _runningBattleData.id) {
        if (AppEnv.BattleVerbose) {
          Debug.LogError("OnBattleUpdated::ReplaceBattleData");
        }
        // Same battle id, so the running engine is kept and only the newer data object replaces
        // the old one.
        _runningBattleData = newBattleData;
      } else {
        if (AppEnv.BattleVerbose) {
          Debug.LogError("OnBattleUpdated::ForceStopCurrentAndStartNewBattle");
        }
        // A different battle now occupies the city, so the old presentation and runner are torn
        // down before the new engine is attached.
        StopRunBattle();
        _runningBattleData = newBattleData;

        Engine engine = battleProxy.GetCachedEngine(newBattleData);
        if (Engine.Stage.Uninitialized == engine.EngineStage) {
          BattleConfig config = new BattleConfig();
          config.squadMinionCount = squadUnitNumber;
          engine.Launch(_runningBattleData.id, V2.Input.CreateInstance(_runningBattleData, config));
        }
        engineRunner = new RealtimeEngineRunner(this, engine, MAX_ENGINE_TICK_PER_UPDATE);

        flowController = new SelfCityBattleFlowController();
        flowController.Init(this, engine);
      }
    }
  }

  /// <summary>
  /// Builds a synthetic Battle that holds only defender groups, one per general of the team,
  /// launches a separate engine on it and spawns blue actors for its minions so the idle defence
  /// team is displayed.
  /// </summary>
  void StartDefenceTeamParade(MarchTeam mt) {
    Battle battle = new Battle();
    battle.defender = new proto_structs.TroopInfo();
    battle.attacker = new proto_structs.TroopInfo();
    foreach (General general in mt.generalList) {
      // Generals with no units are skipped, so no empty group reaches the engine input.
      if (0 == general.unitQty) {
        continue;
      }

      UnitGroupInfo group = new UnitGroupInfo();
      group.hero_name = general.name;
      group.hero_level = general.level;
      group.hero_evolve = (uint)general.evolveTimes;
      group.pos = general.teamPosition;
      group.unit_level = general.unitLevel;
      group.unit_name = general.unitType;
      group.unit_qty = System.Convert.ToInt64(general.unitQty);
      battle.defender.groups.Add(group);
    }

    BattleConfig config = new BattleConfig();
    config.squadMinionCount = squadUnitNumber;

    paradeEngine = new Engine();
    paradeEngine.Launch("", V2.Input.CreateInstance(battle, config));
    foreach (KeyValuePair<int, BaseSquad> pair in paradeEngine.ctx.squadDict) {
      TroopSquad squad = pair.Value as TroopSquad;
      foreach (V2.TroopUnit unit in squad.minions) {
        actorMgr.AddTroopActor(unit, config.dstHUE_BLUE);
      }
    }

    uiAgent.InitBattleUIForParade(paradeEngine);

    InitParadeTriggerColliders();

    App.EventMgr.Post(EventId.ShowParadeUI, null);
  }

  /// <summary>
  /// Does nothing without a parade. Otherwise it clears the shared squad and building info in the
  /// UI proxy and destroys all battle actors, so the parade actors go too.
  /// </summary>
  void StopDefenceTeamParade() {
    if (paradeEngine == null) {
      return;
    }

    DestroyParadeTriggerColliders();

    paradeEngine = null;

    var battleUIProxy = App.ProxyMgr.BattleUIProxy;
    battleUIProxy.squadsInfo.Clear();
    battleUIProxy.buildingsInfo.Clear();

    actorMgr.DestroyBattleActors();

    App.EventMgr.Post(EventId.CloseParadeUI, null);
  }

  /// <summary>
  /// Adds one box collider per parade squad under a container, so all of them are removed together
  /// by DestroyParadeTriggerColliders.
  /// </summary>
  void InitParadeTriggerColliders() {
    paradeColliderContainer = new GameObject("ParadeColliderContainer");
    Utils.AddChildAndReset(BattleActorRoot, paradeColliderContainer);

    foreach (KeyValuePair<int, BaseSquad> pair in paradeEngine.ctx.squadDict) {
      TroopSquad squad = pair.Value as TroopSquad;
      GameObject colliderGO = new GameObject("ParadeUITrigger");
      Utils.AddChildAndReset(paradeColliderContainer, colliderGO);

      // logic pos
      float posX = 0, posY = 0;
      // The collider is centred on the mean minion position. For minions at (0,0), (100,0),
      // (0,100) and (100,100) the centre is (50,50), which maps to (0.175, 0.175, 0).
      foreach (V2.TroopUnit unit in squad.minions) {
        posX += unit.position.x;
        posY += unit.position.y;
      }
      posX /= squad.minions.Count;
      posY /= squad.minions.Count;

      colliderGO.transform.localPosition = LogicPos2ActorPos(posX, posY);

      // The footprint is the minion spacing times the layout's row and column counts, scaled into
      // actor units, with zero depth.
      BattleConfig cfg = BattleConfig.sharedInstance;
      float rows = cfg.squadMinionIntervalX * paradeEngine.ctx.squadLayout.Rows;
      float columns = cfg.squadMinionIntervalY * paradeEngine.ctx.squadLayout.Columns;
      BoxCollider collider = colliderGO.AddComponent<BoxCollider>();
      collider.size = new Vector3(rows * xFactor, columns * yFactor, 0);
    }
  }

  void DestroyParadeTriggerColliders() {
    if (null != paradeColliderContainer) {
      DestroyImmediate(paradeColliderContainer);
    }
  }

  /// <summary>
  /// Applies only to the player's own city with no battle. The cached team is compared with the
  /// proxy's current one, so an unchanged team is not rebuilt, and the parade is shown again only
  /// while the team is idle.
  /// </summary>
  public void UpdateDefenceParade() {
    if (CurWatchType == WatchType.SELF_CITY && RunningBattleData == null) {
      MarchTeam input = App.ProxyMgr.MarchTeamProxy.GetDefenseTeam();
      if (cachedVO != null && Utils.CompareProto(cachedVO, input)) {
        return;
      }
      cachedVO = input;

      StopDefenceTeamParade();

      MarchTeam defendTM = App.ProxyMgr.MarchTeamProxy.GetDefenseTeam();
      if (defendTM != null && MarchTeamProxy.IsTeamInIdle(defendTM.status)) {
        StartDefenceTeamParade(defendTM);
      }
    }
  }

  /// <summary>
  /// Picks each side's colour relative to the local player. In PVP_CITY, when the local player
  /// defends, the attacker is red and the defender blue. A spectator sees an orange attacker and a
  /// red defender. REPLAY and any other type throw.
  /// </summary>
  public float SquadHUE(bool isAttacker, BattleConfig cfg) {
    if (watchType == WatchType.SELF_CITY) {
      return isAttacker ? cfg.dstHUE_RED : cfg.dstHUE_BLUE;
    } else if (watchType == WatchType.PVE_WILD) {
      string selfId = App.ProxyMgr.PlayerProxy.player.id;
      if (RunningBattleData.attacker.player_id == selfId) {
        return isAttacker ? cfg.dstHUE_BLUE : cfg.dstHUE_GERRN;
      } else {
        return isAttacker ? cfg.dstHUE_ORANGE : cfg.dstHUE_GERRN;
      }
    } else if (watchType == WatchType.PVP_CITY) {
      string selfId = App.ProxyMgr.PlayerProxy.player.id;
      if (RunningBattleData.attacker.player_id == selfId) {
        return isAttacker ? cfg.dstHUE_BLUE : cfg.dstHUE_RED;
      } else if (RunningBattleData.defender.player_id == selfId) {
        return isAttacker ? cfg.dstHUE_RED : cfg.dstHUE_BLUE;
      } else {
        return isAttacker ? cfg.dstHUE_ORANGE : cfg.dstHUE_RED;
      }
    } else if (watchType == WatchType.PVP_WILD) {
      string selfId = App.ProxyMgr.PlayerProxy.player.id;
      if (RunningBattleData.attacker.player_id == selfId) {
        return isAttacker ? cfg.dstHUE_BLUE : cfg.dstHUE_RED;
      } else if (RunningBattleData.defender.player_id == selfId) {
        return isAttacker ? cfg.dstHUE_RED : cfg.dstHUE_BLUE;
      } else {
        return isAttacker ? cfg.dstHUE_ORANGE : cfg.dstHUE_RED;
      }
    } else {
      throw new System.ArgumentOutOfRangeException("watchType");
    }
  }

  /// <summary>
  /// The z axis is negated, so a positive logic height becomes a negative local z.
  /// </summary>
  public Vector3 LogicPos2ActorPos(float x, float y, float z = 0f) {
    return new Vector3(x * xFactor, y * xFactor, z * -zFactor);
  }

  /// <summary>
  /// Projects a unit step along the logic angle through BattleActorRoot and the scene camera, then
  /// returns the angle on screen. The result therefore depends on the camera at the time of the
  /// call.
  /// </summary>
  public float LogicAspect2ActorAspect(float x, float y, float angle) {
    Vector3 actorPos1 = LogicPos2ActorPos(x, y, 0);
    Vector3 actorPos2 = new Vector3(actorPos1.x + (float)System.Math.Cos(angle),
                                    actorPos1.y + (float)System.Math.Sin(angle),
                                    0);

    Vector3 screenPos1 = SceneCameraMgr.Current.camera.WorldToScreenPoint(this.BattleActorRoot.transform.TransformPoint(actorPos1));
    Vector3 screenPos2 = SceneCameraMgr.Current.camera.WorldToScreenPoint(this.BattleActorRoot.transform.TransformPoint(actorPos2));

    return V2.SpaceInfo.AngleFromOffset(screenPos2.x - screenPos1.x, screenPos2.y - screenPos1.y);
  }

  // NOTE, for performance
  static float[] aspectTransformerLookupTable;
  /// <summary>
  /// The table is built once, on the first call, from the camera pose at that moment and at logic
  /// origin, then shared statically; the x and y arguments are not used. For 45.5 degrees,
  /// intDegree is 45 and the weight is 0.5, giving the midpoint of table[45] and table[46]. Angles
  /// of 360 degrees or more wrap through % 360.
  /// </summary>
  public float LogicAspect2ActorAspectOptimized(float x, float y, float angle) {
    while (angle < 0) {
      angle += (float)System.Math.PI * 2;
    }

    if (null == aspectTransformerLookupTable) {
      aspectTransformerLookupTable = new float[360];
      for (int degree = 0; degree < 360; ++degree) {
        aspectTransformerLookupTable[degree] = LogicAspect2ActorAspect(0, 0, degree / 180.0f * (float)System.Math.PI);
      }
    }

    float doubleDegree = angle / (float)System.Math.PI * 180.0f;
    int intDegree = (int)doubleDegree;
    float intDegreePercent = doubleDegree - intDegree;

    int tableIndex = intDegree % 360;
    int tableNextIndex = (intDegree + 1) % 360;
    float transIntAngle = aspectTransformerLookupTable[tableIndex];
    float transIntAngleNext = aspectTransformerLookupTable[tableNextIndex];

    // Handles the wrap between adjacent entries. If table[359] is 6.27 and table[0] is 0.01, the
    // first becomes 6.27 - 2π ≈ -0.013, so the blend stays near zero instead of jumping across the
    // circle.
    if (transIntAngleNext < transIntAngle) {
      transIntAngle -= (float)System.Math.PI * 2;
    }
    float angleResult = transIntAngle * (1 - intDegreePercent) + transIntAngleNext * intDegreePercent;

    return angleResult;
  }

  InputWrapper _input;
  InputKit.ClickGesture _clickGesture;

  void InitInteractive() {
    _input = new InputWrapper();

    _clickGesture = new InputKit.ClickGesture(_input);
    _clickGesture.ClickHandler = OnClick;
  }

  /// <summary>
  /// The gesture reads input only between Begin and End. This runs in LateUpdate, so it follows all
  /// Update work in the frame.
  /// </summary>
  void UpdateInteractive() {
    if (null != _input) {
      _input.Begin();
      _clickGesture.Update();
      _input.End();
    }
  }

  /// <summary>
  /// Clicks count only during visible play. The sample records truncated screen coordinates, so a
  /// click at (120.7, 33.2) is logged as "120,33,battle".
  /// </summary>
  void OnClick(Vector2 screenPos) {
    if (isBattlePlaying) {
      App.EventMgr.Post(EventId.ClickBattleUI, null);

      string[] samples = new string[] { string.Format("{0},{1},battle", (int)screenPos.x, (int)screenPos.y) };
      App.StatisticsMgr.AddOperationSample(samples);
    }
  }

  void DestroyInteractive() {
    _input = null;
  }

  public GameObject BattleActorRoot;
  public GameObject BattleActorRotateStub;

  MissleManager missleMgr;

  public static bool EnableBattleEffect {
    get {
      return enableBattleEffect;
    }
  }

  BattleActorMgr actorMgr;

  public BattleActorMgr ActorMgr {
    get {
      return actorMgr;
    }
  }

  BattleUIAgent uiAgent;

  bool isBattlePlaying;

  public bool IsBattlePlaying {
    get {
      return isBattlePlaying;
    }
  }

  int playingTickCount;

  /// <summary>
  /// Repeated calls while playing return early, so the horn sound and engine hooks are added once
  /// per run.
  /// </summary>
  void StartRunBattle(bool isShowUI = true) {
    Utils.Assert(CurEngine != null && CurEngine.IsRunning, string.Empty);

    if (isBattlePlaying) {
      return;
    }

    App.SoundMgr.Play("se_battle_horn");

    isBattlePlaying = true;

    AttachEngineWithRepresentation(isShowUI);
  }

  /// <summary>
  /// Returns false until the last-turn packet has arrived, while a lucky draw dialog is open, or
  /// when neither the player nor their alliance took part. For a defender with winner_faction_id 1,
  /// attackerWinResult is false, so isWinToMe is true.
  /// </summary>
  bool WillShowBattleResult(out bool isWinToMe) {
    isWinToMe = false;

    if (null == _runningBattleData) {
      return false;
    }

    if (App.GUIMgr.GetCurrentDialog() != null && App.GUIMgr.GetCurrentDialog().dialogId == GUIDialogId.LuckyDraw) {
      return false;
    }

    bool attackerWinResult = _runningBattleData.result.winner_faction_id == 0;
    // note: check by result, the attacker win/lose to defender
    if ((RunType == RunEngineType.REALTIME || RunType == RunEngineType.PLAYBACK)) {
      if (!_runningBattleData.lastTurn) {
        // ensure the lastTurn packet had been received
        return false;
      }
      string selfId = App.ProxyMgr.PlayerProxy.playerId;
      // private battle
      if (selfId == _runningBattleData.attacker.player_id) {
        isWinToMe = attackerWinResult;
        return true;
      } else if (selfId == _runningBattleData.defender.player_id) {
        isWinToMe = !attackerWinResult;
        return true;
      } else if (App.ProxyMgr.AllianceProxy.HasAlliance()) {
        // alliance battle
        string selfAllianceId = App.ProxyMgr.PlayerProxy.player.allianceId;
        if (selfAllianceId == _runningBattleData.attackerAllianceId) {
          isWinToMe = attackerWinResult;
          return true;
        } else if (selfAllianceId == _runningBattleData.defenderAllianceId) {
          isWinToMe = !attackerWinResult;
          return true;
        } else {
          // neither
          return false;
        }
      } else {
        return false;
      }
    }

    return false;
  }

  /// <summary>
  /// After stopping, either the result dialog is shown or, when viewing another location with no
  /// result to show, the view exits. The battle data is then removed from the proxy.
  /// ShowBattleResultDialog has already received the object, so clearing the field afterwards does
  /// not affect it.
  /// </summary>
  void AutoFinishRunBattle() {
    Utils.Assert(CurEngine != null && Engine.Stage.Ended == CurEngine.EngineStage, string.Empty);

    StopRunBattle();

    bool isWinToMe;
    if (WillShowBattleResult(out isWinToMe)) {
      Battle battleData = _runningBattleData;

      App.SoundMgr.Play(isWinToMe ? "se_battle_win" : "se_battle_lose");
      ShowBattleResultDialog(battleData, isWinToMe);
    } else if (watchType != WatchType.SELF_CITY) {
      App.TaskMgr.Exec(StopWatching());
    }

    App.ProxyMgr.BattleProxy.DeleteBattleData(_runningBattleData);
    _runningBattleData = null;
  }

  public void ForceStopWatching() {
    App.TaskMgr.Exec(StopWatching());
  }

  IEnumerator StopWatching() {
    Utils.AssertNotNull(exitCallback);
    exitCallback();
    yield break;
  }

  /// <summary>
  /// Actors are always destroyed, but detaching runs only while playing, because hooks are attached
  /// only by StartRunBattle. Nulling engineRunner stops the engine path in DoUpdateProcedure until
  /// a new runner is set.
  /// </summary>
  public void StopRunBattle() {
    actorMgr.DestroyBattleActors();
    missleMgr.DestroyMissleActors();
    actorMgr.DestroyWallActor();

    if (isBattlePlaying) {
      DetachEngineWithRepresentation();
    }

    isBattlePlaying = false;
    playingTickCount = 0;

    flowController = null;
    if (null != engineRunner) {
      engineRunner.Destroy();
      engineRunner = null;
    }
  }

  /// <summary>
  /// The parade is stopped first because it shares actorMgr. Missiles already in flight get actors
  /// and hooks directly, since their launch events fired before this subscription.
  /// </summary>
  void AttachEngineWithRepresentation(bool isShowUI = true) {
    StopDefenceTeamParade();

    Engine engine = CurEngine;
    Utils.AssertNotNull(engine);
    Utils.Assert(engine.IsRunning, string.Empty);

    engine.ctx.arrowLooseHandler += this.missleMgr.AddMissle;
    engine.ctx.arrowUpdateHandler += this.missleMgr.UpdateMissle;
    engine.ctx.arrowHitHandler += this.missleMgr.MissleHit;

    bool wallActive = false;

    foreach (KeyValuePair<int, BaseSquad> pair in engine.ctx.squadDict) {
      if (SquadType.TROOP_SQUAD == pair.Value.ST) {
        TroopSquad squad = pair.Value as TroopSquad;

        // A squad counts as the attacker when its faction matches the configured attacker faction,
        // and that decides its colour through SquadHUE.
        float hue = SquadHUE(squad.FactionId == engine.ctx.cfg.attackerFactionId, engine.ctx.cfg);

        if (BattleUtil.trigger_UseCommander) {
          actorMgr.AddTroopActor(squad.commander, hue);
        }

        foreach (V2.TroopUnit unit in squad.minions) {
          actorMgr.AddTroopActor(unit, hue);
        }
      } else if (SquadType.WALL_SQUAD == pair.Value.ST) {
        WallSquad squad = pair.Value as WallSquad;

        actorMgr.AddWallActor(squad.Wall);

        wallActive = true;
      }
    }

    foreach (Missle missle in engine.ctx.missles) {
      missleMgr.AddMissle(missle);
      missle.onHitHook = this.missleMgr.MissleHit;
      missle.onLooseHook = this.missleMgr.AddMissle;
      missle.onUpdateHook = this.missleMgr.UpdateMissle;
    }

    App.SoundMgr.StopAllBgmAndRandomList();
    engineRunner.EnableSound();

    if (isShowUI) {
      uiAgent.ConnectBattleUI();
    }

    // Tells listeners whether a wall squad exists, so wall UI can match a battle that starts with
    // the wall already gone.
    if (wallActive) {
      App.EventMgr.Post(EventId.DefenceWallRecovered, null);
    } else {
      App.EventMgr.Post(EventId.DefenceWallCollapsed, false);
    }
  }

  /// <summary>
  /// Reverses AttachEngineWithRepresentation: it disconnects the UI and sound, unsubscribes the
  /// missile manager and clears the unit, wall and missile hooks, so the engine no longer calls
  /// into destroyed actors. City music resumes only for the player's own city outside FTE.
  /// </summary>
  void DetachEngineWithRepresentation() {
    Engine engine = CurEngine;
    Utils.AssertNotNull(engine);

    uiAgent.DisconnectBattleUI();
    engineRunner.DisableSound();

    if (watchType == WatchType.SELF_CITY && !AppEnv.IsFTE) {
      App.SoundMgr.PlayCityBgmAndRandomList();
    }

    engine.ctx.arrowLooseHandler -= this.missleMgr.AddMissle;
    engine.ctx.arrowUpdateHandler -= this.missleMgr.UpdateMissle;
    engine.ctx.arrowHitHandler -= this.missleMgr.MissleHit;

    foreach (KeyValuePair<int, BaseSquad> pair in engine.ctx.squadDict) {
      if (SquadType.TROOP_SQUAD == pair.Value.ST) {
        TroopSquad squad = pair.Value as TroopSquad;
        if (null != squad.commander) {
          squad.commander.ClearSignalHandler();
        }
        foreach (V2.TroopUnit unit in squad.minions) {
          unit.ClearSignalHandler();
        }
      } else if (SquadType.WALL_SQUAD == pair.Value.ST) {
        WallSquad squad = pair.Value as WallSquad;
        squad.Wall.ClearSignalHandler();
      }
    }

    foreach (Missle missle in engine.ctx.missles) {
      missle.onHitHook = null;
      missle.onLooseHook = null;
      missle.onUpdateHook = null;
    }
  }

  /// <summary>
  /// When the attacker won on the last turn and no hijack info is present, full battle info is
  /// fetched first. The dialog then uses the response's info if present and falls back to the held
  /// data on either callback. Outside the player's own city, the StopWatching coroutine is passed
  /// to the dialog so the view can exit from there.
  /// </summary>
  void ShowBattleResultDialog(Battle b, bool isWinToMe) {
    System.Action<Battle> proc = delegate(Battle obj) {
      App.GUIMgr.CloseAllDialogs(delegate() {
        App.GUIMgr.OpenDialog(GUIDialogId.BattleSummaryDialog, new Tupple<Battle, bool>(obj, isWinToMe),
                              null, watchType == WatchType.SELF_CITY ? null : StopWatching(), GUIMgr.GUIDialogWaitOption.Inherited);
      });
    };

    if (b.lastTurn && b.result.winner_faction_id == 0 && b.hijackInfo == null) {
      App.ProxyMgr.BattleProxy.GetBattleInfoByBattleId(b.id, delegate() {
        proc(b);
      }, delegate(RpBattleInfo resp) {
        if (resp.info != null) {
          proc(resp.info);
        } else {
          proc(b);
        }
      });
    } else {
      App.GUIMgr.CloseAllDialogs(delegate() {
        App.GUIMgr.OpenDialog(GUIDialogId.BattleSummaryDialog, new Tupple<Battle, bool>(b, isWinToMe),
                              null, watchType == WatchType.SELF_CITY ? null : StopWatching(), GUIMgr.GUIDialogWaitOption.Inherited);
      });
    }
  }

  /// <summary>
  /// Runs a battle from an input created without server data, using the playback runner, and shows
  /// it at once.
  /// </summary>
  public void RunLocalBattle() {
    Engine localRun = new Engine();
    BattleConfig config = new BattleConfig();
    config.squadMinionCount = squadUnitNumber;
    V2.Input input = V2.Input.CreateInstance(null, config);
    localRun.Launch("", input);

    engineRunner = new PlaybackEngineRunner(this, localRun);

    flowController = new PlaybackBattleFlowController();
    flowController.Init(this, localRun);

    StartRunBattle();
  }

  /// <summary>
  /// Like RunLocalBattle, but with localized side names and a FTE flow controller, and play starts
  /// without connecting the battle UI.
  /// </summary>
  public void PrepareFTEBattle() {
    Engine localRun = new Engine();
    BattleConfig config = new BattleConfig();
    config.squadMinionCount = squadUnitNumber;
    V2.Input input = V2.Input.CreateInstance(null, config);
    input.attackerName = DI18n.T("fte.attack.life");
    input.defenderName = DI18n.T("fte.defense.life");
    localRun.Launch("", input);

    engineRunner = new PlaybackEngineRunner(this, localRun);

    flowController = new FTEBattleFlowController();
    flowController.Init(this, localRun);

    StartRunBattle(false);
  }

  /// <summary>
  /// Must follow PrepareFTEBattle, because the cast assumes the FTE flow controller installed
  /// there. It ends the approach stage and then connects the UI that was held back.
  /// </summary>
  public void StartFTEBattle() {
    Utils.AssertNotNull(engineRunner);

    ((FTEBattleFlowController)flowController).EndApproachingStage();

    uiAgent.ConnectBattleUI();
  }
}
