/*
 * Static helpers shared by game screens: tests for whether the city may be relocated, scene
 * switches behind a global cloud mask, the skill point cap, and merging server dictionaries into
 * local ones. Relocation runs the ordered relocateVerifiers list and reports the text key of the
 * first check that blocks. Each scene switch builds a CloudMaskArg whose onFinishCover performs
 * SwitchToScene and then posts StartGlobalCloudMask, so the swap happens once the mask covers the
 * screen. UpdateDictionary makes dst mirror src while keeping existing value objects when an
 * updater is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Callback = System.Action;

public static class GameUtils {

    /// <summary>
    /// Checked in this order and only the first match is reported; each pair holds a predicate that
    /// blocks relocation and the i18n key of its message.
    /// </summary>
    private static List<Tupple<Func<bool>, string>> relocateVerifiers = new List<Tupple<Func<bool>, string>>
    {
        new Tupple<Func<bool>, string>(IsSelfCityUnderAttack, "popup.city_under_attack_cannot_move_city"),
        new Tupple<Func<bool>, string>(IsEnemyMarchingToSelfCity, "popup.enemy_march_coming_cannot_move_city"),
        new Tupple<Func<bool>, string>(IsAllianceMarchingToSelfCity, "popup.friend_march_coming_cannot_move_city"),
        new Tupple<Func<bool>, string>(IsSelfMarchBusy, "popup.march_outside_cannot_move_city"),
    };

    public static bool IsAnchorableTile(MapTileVO vo)
    {
        // A tile qualifies only if it is a camp and no march in AllMarches has it as destination.
        if (vo.type != MapTileType.Camp)
            return false;
        var marches = App.ProxyMgr.MarchProxy.AllMarches;
        foreach (var item in marches)
        {
            if (item.Value.dst == vo.coord)
                return false;
        }
        return true;
    }

    public static bool CanDoRelocate(Coord c, out string reason)
    {
        // Gives the same result and reason as CanDoRandomRelocate.
        return CanDoRandomRelocate(out reason);
    }

    /// <summary>
    /// 当前是否可以用行囊随机迁移
    /// </summary>
    /// <param name="reason">不可以的原因</param>
    /// <returns></returns>
    public static bool CanDoRandomRelocate(out string reason)
    {
        foreach (var item in relocateVerifiers)
        {
            var handler = item.Item1;
            if (handler())
            {
                reason = item.Item2;
                return false;
            }
        }
        // On success reason is an empty string rather than null.
        reason = string.Empty;
        return true;
    }

    private static bool IsSelfCityUnderAttack()
    {
        return App.ProxyMgr.BattleProxy.IsSelfCityInBattle();
    }

    private static bool IsEnemyMarchingToSelfCity()
    {
        // Only attacker marches are scanned, and a single hostile-to-city march is enough to
        // block.
        var marches = App.ProxyMgr.MarchProxy.AttackerMarches;
        foreach (var item in marches)
        {
            var march = item.Value;
            if (march.IsHostileToCityMarch())
                return true;
        }
        return false;
    }

    private static bool IsAllianceMarchingToSelfCity()
    {
        return false;
    }

    private static bool IsSelfMarchBusy()
    {
        // Any own march that is not idle blocks relocation.
        var marches = App.ProxyMgr.MarchProxy.Marches;
        foreach (var item in marches)
        {
            var march = item.Value;
            if (!march.IsIdle())
                return true;
        }
        return false;
    }

    public class PerfTimer : IDisposable
    {
        int stamp;
        string name;

        public PerfTimer(string name)
        {
            this.name = name;
            stamp = Environment.TickCount;
        }

        public void Dispose()
        {
            var durr = Environment.TickCount - stamp;
        }
    }

    public static void SwitchToRealtimeBattleScene(proto_structs.Battle b)
    {
        App.EventMgr.Post(EventId.BattleSpectatorRealtime, b);
    }

    public static void SwitchToPlaybackBattleScene(List<proto_structs.Battle> battleList)
    {
        // An empty list shows a confirmation and posts no playback event.
        if (battleList.Count <= 0)
        {
            App.GUIMgr.OpenConfirmation("战斗列表为空!", null);
            return;
        }

        App.EventMgr.Post(EventId.BattleSpectatorPlayback, battleList);
    }

    public static void SwitchToCityScene(Action onStartUncover = null, Action onCloudUncovered = null, System.Collections.IEnumerator underCoverCor = null)
    {
        // Asserts the target scene is not already current before arming the mask.
        Utils.Assert(!App.SceneMgr.IsInCityScene, "Attempting switch to self.");
        var arg = new CloudMaskArg();
        // The scene switch is deferred to onFinishCover so it happens under the cloud; uncovering
        // waits on CityViewUncoverCloud.
        arg.onFinishCover = () => App.SceneMgr.SwitchToScene(SceneId.scn_city, null);
        arg.onStartUncover = onStartUncover;
        arg.onFinishUncover = onCloudUncovered;
        arg.underCoverCor = underCoverCor;
        arg.uncoverEventId = EventId.CityViewUncoverCloud;
        App.EventMgr.Post(EventId.StartGlobalCloudMask, arg);
    }

    public static void SwitchToOuterCity(int index, Action onStartUncover = null, Action onCloudUncovered = null, System.Collections.IEnumerator underCoverCor = null)
    {
        Utils.Assert(!App.SceneMgr.IsInOuterCityScene, "Attempting switch to self.");
        var arg = new CloudMaskArg();
        arg.onFinishCover = () => App.SceneMgr.SwitchToScene(SceneId.scn_outer_city, index);
        arg.onStartUncover = onStartUncover;
        arg.onFinishUncover = onCloudUncovered;
        arg.underCoverCor = underCoverCor;
        // The outer city reuses the city uncover event; index is passed to SwitchToScene as its
        // argument.
        arg.uncoverEventId = EventId.CityViewUncoverCloud;
        App.EventMgr.Post(EventId.StartGlobalCloudMask, arg);
    }

    public static void SwitchToMapScene(SceneMap.EnterArg arg = null, Action onStartUncover = null, Action onCloudUncovered = null, System.Collections.IEnumerator underCoverCor = null, Action OnSwitchFinish = null)
    {
        Utils.Assert(!App.SceneMgr.IsInMapScene, "Attempting switch to self.");
        var cmaArg = new CloudMaskArg();
        // Unlike the city switches, the map switch adds to uncoverEventIds, sets a predicate that
        // checks the map scene is active, and runs OnSwitchFinish right after SwitchToScene
        // returns.
        cmaArg.onFinishCover = () =>
        {
            App.SceneMgr.SwitchToScene(SceneId.scn_map, arg);
            if (OnSwitchFinish != null) { OnSwitchFinish(); }
        };
        cmaArg.onStartUncover = onStartUncover;
        cmaArg.onFinishUncover = onCloudUncovered;
        cmaArg.underCoverCor = underCoverCor;
        cmaArg.uncoverEventIds.Add(EventId.MapViewUncoverCloud);
        cmaArg.uncoverPredicate = (obj) => App.SceneMgr.IsInMapScene;
        App.EventMgr.Post(EventId.StartGlobalCloudMask, cmaArg);
    }

    public static int GetSkillPointPoolCapacity()
    {
        int result = 0;
        var officerQuarter = App.ProxyMgr.CityProxy.GetBuilding("officerquarter");
        // Without an officer quarter only the VIP limit counts; e.g. a building bonus of 5 plus a
        // VIP limit of 10 gives 15.
        if (officerQuarter != null)
        {
            var level = officerQuarter.level;
            result += GDSKit.building_officerquarter.GetInstance(Convert.ToInt32(level)).increase_skill_point;
        }
        result += App.ProxyMgr.VIPProxy.CurrentLevelGDS().skill_count_limit;
        return result;
    }

    public static void UpdateDictionary<K, T>(Dictionary<K, T> src, Dictionary<K, T> dst, Action<T, T> updater = null)
    {
        // Both dictionaries must be non-null. Example: dst {a:1, b:2} and src {b:5, c:3} remove a,
        // set b to 5 and add c, leaving {b:5, c:3}.
        Utils.AssertNotNull(src);
        Utils.AssertNotNull(dst);
        // 第一步：对于本地存在而在服务器数据中不存在的条目，认为被删除，清除。
        var oldKeys = dst.Keys;
        var dstData = new K[oldKeys.Count];
        oldKeys.CopyTo(dstData, 0); // 具体原因 CANNOT modify a collection to be iterated.
        foreach (var k in dstData)
        {
            if (!src.ContainsKey(k))
                dst.Remove(k);
        }
        // 第二步：通过迭代服务器数据，更新本地数据，对于本地不存在的key，直接Add，对于本地存在的key，通过updater更新。
        foreach (var kv in src)
        {
            if (dst.ContainsKey(kv.Key))
            {
                // 确定更新方式...
                Type type = typeof(T);
                // Value types, enums or a missing updater replace the entry; otherwise
                // updater(existing, incoming) changes the existing object, so dst keeps the same
                // instance other code may hold.
                if (type.IsValueType || type.IsEnum || updater == null)
                {
                    dst[kv.Key] = kv.Value;
                }
                else
                {
                    updater(dst[kv.Key], kv.Value);
                }
            }
            else
            {
                dst.Add(kv.Key, kv.Value);
            }
        }
    }
}
