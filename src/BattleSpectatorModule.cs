/*
 * Turns battle notifications into spectating sessions. Realtime events carry one battle and
 * playback events carry a list. Each handler builds a Ticket that records the battle, how it runs,
 * what view it needs and where the player came from. Distribute stores that ticket as curTicket
 * and calls a worker picked from a table by run type and watch type. Every worker covers the
 * screen with the global cloud mask and switches scene once the screen is covered. The scene's
 * exit callback then either chains to the next battle on the same ticket or calls CurtainCall,
 * which returns to the recorded entry point and clears the ticket.
 */
using System.Collections.Generic;
using proto_structs;

public class BattleSpectatorModule : Module
{
    /// <summary>
    /// Where a spectating session started. CurtainCall reads it to pick the scene to return to, and
    /// Distribute resolves OTHER_BATTLE to the running session's own entry point.
    /// </summary>
    public enum EntryPoint
    {
        UNKNOWN = -1,
        CITY_VIEW = 0,
        MAP_VIEW = 1,
        OTHER_BATTLE = 2,
    }

    /// <summary>
    /// State for one spectating session. It is shared through curTicket by the workers, the exit
    /// callbacks and CurtainCall.
    /// </summary>
    class Ticket
    {
        public proto_structs.Battle proto;
        /// <summary>
        /// Used only for playback: the battles still to be shown, head first. Realtime tickets
        /// leave it null.
        /// </summary>
        public List<proto_structs.Battle> protoStreak;
        public BattleView.RunEngineType runEngineType;
        public BattleView.WatchType watchType;
        public BattleSpectatorModule.EntryPoint entrypoint;
        /// <summary>
        /// When nonzero, StartCloud uses this event and specifiedUncoverChecker in place of the
        /// worker's own uncover settings.
        /// </summary>
        public EventId specifiedUncoverEvtId;
        public System.Predicate<object> specifiedUncoverChecker;
        public System.Action onAllExit;
        public System.Action onSwitchedTo;
        public System.Action onSwitchedBack;
        /// <summary>
        /// Map position to return to. A value of -1 means none was recorded, and CurtainCall then
        /// falls back to the battle's own x and y.
        /// </summary>
        public int mapX = -1;
        public int mapY = -1;
    }

    /// <summary>
    /// Extra fetches ExitRealtime makes after the first one returns no live battle, so at most two
    /// fetches run per exit.
    /// </summary>
    const int MAX_RETRY_TIMES = 1;

    /// <summary>
    /// The active session, or null when there is none. DistributeRealTime also reads it to ignore a
    /// repeat of the battle already being watched.
    /// </summary>
    Ticket curTicket;

    /// <summary>
    /// Workers indexed by (int)RunEngineType and then (int)WatchType, so the rows and columns have
    /// to stay in step with those enums' values.
    /// </summary>
    System.Action[,] workers;

    /// <summary>
    /// True only while StartCloud posts StartGlobalCloudMask, so the listener in Start can tell
    /// this module's own mask from one started elsewhere.
    /// </summary>
    bool preventSelf = false;

    void Start()
    {
        // The playback row repeats the PVP city worker in its first column, so a playback ticket
        // with SELF_CITY would be shown like any other city battle.
        if (workers == null)
        {
            // RunEngineType / WatchType
            workers = new System.Action[2, 4]{
                {
                    Worker_Realtime_SELF_CITY,
                    Worker_Realtime_PVP_CITY,
                    Worker_Realtime_PVP_WILD,
                    Worker_Realtime_PVE_WILD,
                }, 
                {
                    Worker_Playback_PVP_CITY,
                    Worker_Playback_PVP_CITY,
                    Worker_Playback_PVP_WILD,
                    Worker_Playback_PVE_WILD,
                }
            };
        } 

        AddListener(EventId.BattleSpectatorRealtime, DistributeRealTime);
        AddListener(EventId.BattleSpectatorPlayback, DistributePlayback);
        // Any cloud mask not posted by StartCloud drops the session, so a later realtime exit
        // finds no ticket and returns early.
        AddListener(EventId.StartGlobalCloudMask, (object param) =>
            {
                if (!preventSelf)
                {
                    curTicket = null;
                }
            });
    }

    void DistributeRealTime(object param)
    {
        proto_structs.Battle pb = param as proto_structs.Battle;
        // pb is cast with as and then dereferenced, so the payload has to be a Battle. A battle
        // whose id matches the one already being watched is ignored.
        if (null != curTicket && curTicket.proto.id == pb.id)
        {
            return;
        }

        var newTicket = new Ticket();
        newTicket.proto = param as proto_structs.Battle;
        newTicket.runEngineType = BattleView.RunEngineType.REALTIME;
        // Battle types outside these cases return without creating a session.
        switch (pb.type)
        {
            case BattleType.BATTLE_TYPE_CITY:
                if (App.ProxyMgr.BattleProxy.IsBattleInSelfCity(pb))
                {
                    newTicket.watchType = BattleView.WatchType.SELF_CITY;
                }
                else
                {
                    newTicket.watchType = BattleView.WatchType.PVP_CITY;
                }
                break;
            case BattleType.BATTLE_TYPE_PRIVATE_RAID:
                newTicket.watchType = BattleView.WatchType.PVE_WILD;
                break;
            case BattleType.BATTLE_TYPE_WILD:
            case BattleType.BATTLE_TYPE_FRONTIER_FORTRESS:
                newTicket.watchType = BattleView.WatchType.PVP_WILD;
                break;
            default:
                return;
        }

        // The current scene picks the entry point. For example, a city battle arriving while on
        // the map gets MAP_VIEW. Realtime tickets never record mapX or mapY, so CurtainCall later
        // focuses on the battle's own coordinates.
        if (App.SceneMgr.IsInCityScene)
        {
            // Notice：此分支代表从cityopen的轮询分发来的战斗
            if (newTicket.watchType == BattleView.WatchType.SELF_CITY)
            {
                // 已经在自己城内, 就不重复弹出战斗了
                return;
            }
            newTicket.entrypoint = EntryPoint.CITY_VIEW;
        }
        else if (App.SceneMgr.IsInMapScene)
        {
            newTicket.entrypoint = EntryPoint.MAP_VIEW;
        }
        else if (App.SceneMgr.IsInBattleScene)
        {
            // Notice: 此分支代表在3个战斗场景中观战的过程中又发现了新战
            newTicket.entrypoint = EntryPoint.OTHER_BATTLE;
        }
        else
        {
            //Notice: 其他场景的战斗结束后回到城内
            newTicket.entrypoint = EntryPoint.CITY_VIEW;
        }
        Distribute(newTicket);
    }

    void DistributePlayback(object param)
    {
        var newTicket = new Ticket();
        // The list is copied so ExitPlayback can remove entries without changing the caller's
        // list. It must hold at least one battle, because index 0 is read right away.
        newTicket.protoStreak = new List<proto_structs.Battle>(param as List<proto_structs.Battle>);
        newTicket.proto = newTicket.protoStreak[0];

        proto_structs.Battle pb = newTicket.protoStreak[0];
        // Only the first battle decides the watch type, and ExitPlayback replays later battles in
        // the streak through the same worker. City battles always use PVP_CITY here, never
        // SELF_CITY.
        switch (pb.type)
        {
            case BattleType.BATTLE_TYPE_CITY:
                newTicket.watchType = BattleView.WatchType.PVP_CITY;
                break;
            case BattleType.BATTLE_TYPE_PRIVATE_RAID:
                newTicket.watchType = BattleView.WatchType.PVE_WILD;
                break;
            case BattleType.BATTLE_TYPE_WILD:
            case BattleType.BATTLE_TYPE_FRONTIER_FORTRESS:
                newTicket.watchType = BattleView.WatchType.PVP_WILD;
                break;
            default:
                return;
        }

        newTicket.runEngineType = BattleView.RunEngineType.PLAYBACK;
        if (App.SceneMgr.IsInCityScene)
        {
            newTicket.entrypoint = EntryPoint.CITY_VIEW;
        }
        else if (App.SceneMgr.IsInMapScene)
        {
            newTicket.entrypoint = EntryPoint.MAP_VIEW;
            // The current map tile is recorded so CurtainCall can refocus it after the whole
            // streak.
            newTicket.mapX = MapView.Current.At.x;
            newTicket.mapY = MapView.Current.At.y;
        }
        else
        {
            // UNKNOWN is treated by CurtainCall the same way as the city.
            newTicket.entrypoint = EntryPoint.UNKNOWN;
        }
        // Undoes the HideExcept below once the player has been switched back.
        newTicket.onSwitchedBack = () =>
        {
            App.GUIMgr.MainChrome.ResumeFromHide();
        };

        // The session starts only inside the close callback, after all dialogs are closed and the
        // main chrome is hidden except MapMenu.
        App.GUIMgr.CloseAllDialogs(() =>
            {
                App.GUIMgr.MainChrome.HideExcept(typeof(MapMenu));
                Distribute(newTicket);
            });
    }

    void Distribute(Ticket newTicket)
    {
        // A battle found while already spectating inherits the running session's return target and
        // exit callbacks. Leaving the chained battle therefore goes back to where the first one
        // started. Only realtime events produce OTHER_BATTLE, which the assert checks. With no
        // running session, the ticket keeps OTHER_BATTLE and CurtainCall returns to the city.
        if (curTicket != null && newTicket.entrypoint == EntryPoint.OTHER_BATTLE)
        {
            Utils.Assert(newTicket.runEngineType == BattleView.RunEngineType.REALTIME, string.Empty);
            newTicket.entrypoint = curTicket.entrypoint;
            newTicket.mapX = curTicket.mapX;
            newTicket.mapY = curTicket.mapY;
            newTicket.onAllExit = curTicket.onAllExit;
            newTicket.onSwitchedBack = curTicket.onSwitchedBack;
        }

        curTicket = newTicket;
        // For example, a PLAYBACK ticket with PVP_WILD indexes the playback row and calls
        // Worker_Playback_PVP_WILD.
        workers[(int)curTicket.runEngineType, (int)curTicket.watchType]();
    }

    void StartCloud(CloudMaskArg cloudArg)
    {
        // The override replaces the predicate as well, even with null.
        if (curTicket.specifiedUncoverEvtId != 0)
        {
            cloudArg.uncoverEventId = curTicket.specifiedUncoverEvtId;
            cloudArg.uncoverPredicate = curTicket.specifiedUncoverChecker;
        }
        // The flag wraps the post so the listener in Start keeps curTicket, which the cover
        // callback and the exit callbacks still need.
        preventSelf = true;
        App.EventMgr.Post(EventId.StartGlobalCloudMask, cloudArg);
        preventSelf = false;
    }

    void Worker_Realtime_SELF_CITY()
    {
        var cloudArg = new CloudMaskArg();
        // The scene is switched only once the mask fully covers the screen. This worker passes no
        // scene argument and no exit callback.
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_city, null);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        // Realtime workers uncover when RealtimeBattleReadyToPlay is posted, not when the scene
        // loads.
        cloudArg.uncoverEventId = EventId.RealtimeBattleReadyToPlay;
        StartCloud(cloudArg);
    }

    void Worker_Realtime_PVP_CITY()
    {
        var cityArg = new ScenePvP_CITY.PVPCityArg();
        cityArg.retp = BattleView.RunEngineType.REALTIME;
        cityArg.attackerPlayerId = curTicket.proto.attacker.player_id;
        cityArg.defenderPlayerId = curTicket.proto.defender.player_id;
        cityArg.defenderCampType = (CampType)curTicket.proto.defender_camp;
        cityArg.battleData = curTicket.proto;
        // Realtime exits go through ExitRealtime, which may keep watching a newer battle at the
        // same spot.
        cityArg.exitCallback = ExitRealtime;

        var cloudArg = new CloudMaskArg();
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_pvp_city, cityArg);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        cloudArg.uncoverEventId = EventId.RealtimeBattleReadyToPlay;
        StartCloud(cloudArg);
    }

    void Worker_Realtime_PVE_WILD()
    {
        var arg = new ScenePvE.PVEWildArg();
        arg.retp = BattleView.RunEngineType.REALTIME;
        arg.attackerPlayerId = curTicket.proto.attacker.player_id;
        arg.battleData = curTicket.proto;
        arg.exitCallback = ExitRealtime;

        var cloudArg = new CloudMaskArg();
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_pve_wild, arg);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        cloudArg.uncoverEventId = EventId.RealtimeBattleReadyToPlay;
        StartCloud(cloudArg);
    }

    void Worker_Realtime_PVP_WILD()
    {
        var arg = new ScenePvP_Wild.PVPWildArg();
        arg.retp = BattleView.RunEngineType.REALTIME;
        arg.attackerPlayerId = curTicket.proto.attacker.player_id;
        arg.defenderPlayerId = curTicket.proto.defender.player_id;
        arg.battleData = curTicket.proto;
        arg.exitCallback = ExitRealtime;

        var cloudArg = new CloudMaskArg();
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_pvp_wild, arg);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        cloudArg.uncoverEventId = EventId.RealtimeBattleReadyToPlay;
        StartCloud(cloudArg);
    }

    void Worker_Playback_PVP_CITY()
    {
        var cityArg = new ScenePvP_CITY.PVPCityArg();
        cityArg.retp = BattleView.RunEngineType.PLAYBACK;
        // Playback arguments carry no player ids, only the battle data and the defender camp.
        cityArg.defenderCampType = (CampType)curTicket.proto.defender_camp;
        cityArg.battleData = curTicket.proto;
        cityArg.exitCallback = ExitPlayback;

        var cloudArg = new CloudMaskArg();
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_pvp_city, cityArg);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        cloudArg.uncoverEventId = EventId.SceneLoaded;
        // Playback uncovers on SceneLoaded filtered by this predicate. It unboxes the payload as
        // an int, so a SceneLoaded payload of another type would throw here.
        cloudArg.uncoverPredicate = (obj) =>
            {
                return (int)obj == 2;
            };
        StartCloud(cloudArg);
    }

    void Worker_Playback_PVE_WILD()
    {
        var arg = new ScenePvE.PVEWildArg();
        arg.retp = BattleView.RunEngineType.PLAYBACK;
        arg.battleData = curTicket.proto;
        arg.exitCallback = ExitPlayback;

        var cloudArg = new CloudMaskArg();
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_pve_wild, arg);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        cloudArg.uncoverEventId = EventId.SceneLoaded;
        // The same SceneLoaded filter as the city playback, with its own value.
        cloudArg.uncoverPredicate = (obj) =>
            {
                return (int)obj == 3;
            };
        StartCloud(cloudArg);
    }

    void Worker_Playback_PVP_WILD()
    {
        var arg = new ScenePvP_Wild.PVPWildArg();
        arg.retp = BattleView.RunEngineType.PLAYBACK;
        arg.battleData = curTicket.proto;
        arg.exitCallback = ExitPlayback;

        var cloudArg = new CloudMaskArg();
        cloudArg.onFinishCover = () =>
            {
                App.SceneMgr.SwitchToScene(SceneId.scn_pvp_wild, arg);
            };
        cloudArg.onStartUncover = curTicket.onSwitchedTo;
        cloudArg.uncoverEventId = EventId.SceneLoaded;
        cloudArg.uncoverPredicate = (obj) =>
            {
                return (int)obj == 6;
            };
        StartCloud(cloudArg);
    }

    void ExitRealtime()
    {
        // Notice：调用该方法是需要确保战斗数据是有效的未结束数据
        if (curTicket == null)
        {  
            return;
        }
        // For other watch types, the battle at the same world coordinates is fetched again to
        // decide whether to keep watching.
        if (curTicket.watchType != BattleView.WatchType.SELF_CITY)
        {
            // retry is captured by onData, so one count is shared by the first fetch and its
            // retries.
            int retry = 0;
            int worldX = (int)curTicket.proto.x;
            int worldY = (int)curTicket.proto.y;
            SocketMgr.FailCallbak onFail = () =>
                {
                    CurtainCall();
                };
            // Declared first and assigned afterwards so the lambda can hand itself to the retry
            // task.
            BattleProxy.OnBattleDataCallback onData = null;
            onData = (bi) =>
                {
                    var lastProto = curTicket.proto;
                    // A live battle with a new id replaces the ticket's proto and reruns the same
                    // worker, keeping the entry point and callbacks. The same id ends the session.
                    if (null != bi.info && !BattleProxy.IsBattleExpired(bi.info))
                    {
                        if (bi.info.id != lastProto.id)
                        {
                            curTicket.proto = bi.info;
                            workers[(int)curTicket.runEngineType, (int)curTicket.watchType]();
                        }
                        else
                        {
                            CurtainCall();
                        }
                    }
                    else if (retry < MAX_RETRY_TIMES)
                    {
                        // Trace with MAX_RETRY_TIMES 1: the first fetch returns no live battle,
                        // retry becomes 1 and one fetch runs after a 0.3 delay. If that also
                        // fails, 1 is not below 1 and CurtainCall ends the session.
                        ++retry;
                        var retryTask = new FetchBattleTask.Arg();
                        retryTask.x = worldX;
                        retryTask.y = worldY;
                        retryTask.interruptedEventId = EventId.StartGlobalCloudMask;
                        retryTask.delay = 0.3f;
                        retryTask.onFail = onFail;
                        retryTask.onData = onData;
                        App.TaskMgr.Exec(new FetchBattleTask(retryTask));
                    }
                    else
                    {
                        CurtainCall();
                    }
                };

            var fetchTask = new FetchBattleTask.Arg();
            fetchTask.x = worldX;
            fetchTask.y = worldY;
            fetchTask.interruptedEventId = EventId.StartGlobalCloudMask;
            fetchTask.onFail = onFail;
            fetchTask.onData = onData;
            App.TaskMgr.Exec(new FetchBattleTask(fetchTask));
        }
        else
        {
            // Notice: 自己城内出战事的时候特殊处理一下，执行完毕之后不能退回城内，而是退回到战斗记录中
            CurtainCall();
        }
    }

    void ExitPlayback()
    {
        // Drops the battle just shown. The next one reruns through Distribute on the same ticket,
        // so a streak of three plays three times before CurtainCall.
        curTicket.protoStreak.RemoveAt(0);

        if (curTicket.protoStreak.Count > 0)
        {
            curTicket.proto = curTicket.protoStreak[0];
            Distribute(curTicket);
        }
        else
        {
            CurtainCall();
        }
    }

    void CurtainCall()
    {
        // Every entry point other than MAP_VIEW returns to the city, including UNKNOWN and an
        // unresolved OTHER_BATTLE.
        if (curTicket.entrypoint == EntryPoint.CITY_VIEW)
        {
            GameUtils.SwitchToCityScene(curTicket.onSwitchedBack, curTicket.onAllExit);
        }
        else if (curTicket.entrypoint == EntryPoint.MAP_VIEW)
        {
            var mapMenuArg = new SceneMap.EnterArg();
            mapMenuArg.action = SceneMap.EnterArg.Action.FocusOnTile;
            if (curTicket.mapX >= 0 && curTicket.mapY >= 0)
            {
                mapMenuArg.coord = new Coord(curTicket.mapX, curTicket.mapY);
            }
            else
            {
                mapMenuArg.coord = new Coord((int)curTicket.proto.x, (int)curTicket.proto.y);
            }
            GameUtils.SwitchToMapScene(mapMenuArg, curTicket.onSwitchedBack, curTicket.onAllExit);
        }
        else
        {
            GameUtils.SwitchToCityScene(curTicket.onSwitchedBack, curTicket.onAllExit);
        }
        // Clearing the ticket ends the session, so a realtime event for the same battle id is no
        // longer ignored.
        curTicket = null;
    }
}
