/*
 * Loads scene decoration and background prefabs that depend on camp type when a scene starts.
 * Awake works out the camp from the scene: the player's camp in city and outer city scenes, the
 * defender's camp in city battles, and the map tile's camp in wild battles. It then gets prefab
 * names from GetSceneNeedLoadPrefab, which picks a pair of lookup tables by scene id. Each prefab
 * is loaded synchronously and instantiated.
 */
using proto_structs;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 静态加载Prefab，加载后永不卸载
/// </summary>
public class SceneStaticLoadMgr : MonoBehaviour
{
    /// <summary>
    /// W and S share prefabs here. NEUTRAL is missing, so a neutral camp loads nothing from this
    /// table.
    /// </summary>
    public static readonly Dictionary<CampType, string> cityDecorationPrefabNameDict = new Dictionary<CampType, string>()
    {
        {CampType.CAMP_TYPE_E, "city_decoration_desert"},
        {CampType.CAMP_TYPE_W, "city_decoration"},
        {CampType.CAMP_TYPE_N, "city_decoration_snow"},
        {CampType.CAMP_TYPE_S, "city_decoration"}
    };

    public static readonly Dictionary<CampType, string> cityBgPrefabNameDict = new Dictionary<CampType, string>()
    {
        {CampType.CAMP_TYPE_E, "pfb_city_bg_desert"},
        {CampType.CAMP_TYPE_W, "pfb_city_bg"},
        {CampType.CAMP_TYPE_N, "pfb_city_bg_snow"},
        {CampType.CAMP_TYPE_S, "pfb_city_bg"}
    };

    /// <summary>
    /// Outer city tables also have no NEUTRAL entry.
    /// </summary>
    public static readonly Dictionary<CampType, string> outerDecorationPrefabNameDict = new Dictionary<CampType, string>()
    {
        {CampType.CAMP_TYPE_E, "city_decoration_east_outercity"},
        {CampType.CAMP_TYPE_W, "city_decoration_outercity"},
        {CampType.CAMP_TYPE_N, "city_decoration_north_outercity"},
        {CampType.CAMP_TYPE_S, "city_decoration_outercity"}
    };

    public static readonly Dictionary<CampType, string> outereBgPrefabNameDict = new Dictionary<CampType, string>()
    {
        {CampType.CAMP_TYPE_E, "pfb_city_bg_east_outercity"},
        {CampType.CAMP_TYPE_W, "pfb_city_bg_outercity"},
        {CampType.CAMP_TYPE_N, "pfb_city_bg_north_outercity"},
        {CampType.CAMP_TYPE_S, "pfb_city_bg_outercity"}
    };

    /// <summary>
    /// Only the wild tables map NEUTRAL, which falls back to the W/S prefab.
    /// </summary>
    public static readonly Dictionary<CampType, string> wildDecorationPrefabNameDict = new Dictionary<CampType, string>()
    {
        {CampType.CAMP_TYPE_E, "city_decoration_east_pve"},
        {CampType.CAMP_TYPE_W, "city_decoration_pve"},
        {CampType.CAMP_TYPE_N, "city_decoration_north_pve"},
        {CampType.CAMP_TYPE_S, "city_decoration_pve"},
        {CampType.CAMP_TYPE_NEUTRAL, "city_decoration_pve"}
    };

    public static readonly Dictionary<CampType, string> wildBgPrefabNameDict = new Dictionary<CampType, string>()
    {
        {CampType.CAMP_TYPE_E, "pfb_city_bg_east_pve"},
        {CampType.CAMP_TYPE_W, "pfb_city_bg_pve"},
        {CampType.CAMP_TYPE_N, "pfb_city_bg_north_pve"},
        {CampType.CAMP_TYPE_S, "pfb_city_bg_pve"},
        {CampType.CAMP_TYPE_NEUTRAL, "pfb_city_bg_pve"}
    };

    private void Awake()
    {
        // Nothing is loaded outside play mode.
        if (Application.isPlaying)
        {
            // CAMP_TYPE_E is the fallback when the scene matches none of the checks below.
            CampType campType = CampType.CAMP_TYPE_E;

            if (App.SceneMgr.IsInCityScene || App.SceneMgr.IsInOuterCityScene)
            {
                campType = App.ProxyMgr.PlayerProxy.player.campType;
            }
            else if (App.SceneMgr.IsInCityBattleScene)
            {
                // The scene parameter must be of the matching arg type, since the as-cast result
                // is used without a null check.
                ScenePvP_CITY.PVPCityArg param = App.SceneMgr.Param as ScenePvP_CITY.PVPCityArg;
                campType = param.defenderCampType;
            }
            else if (App.SceneMgr.IsInPveWildScene)
            {
                ScenePvE.PVEWildArg param = App.SceneMgr.Param as ScenePvE.PVEWildArg;
                // The battle position is truncated to int coordinates to find the map tile whose
                // camp is used.
                Coord coord = new Coord((int)param.battleData.x, (int)param.battleData.y);
                MapTileVO vo = App.ProxyMgr.MapProxy.GetTile(coord);
                campType = vo.campType;
            }
            else if (App.SceneMgr.IsInPvpWildScene)
            {
                ScenePvP_Wild.PVPWildArg param = App.SceneMgr.Param as ScenePvP_Wild.PVPWildArg;
                Coord coord = new Coord((int)param.battleData.x, (int)param.battleData.y);
                MapTileVO vo = App.ProxyMgr.MapProxy.GetTile(coord);
                campType = vo.campType;
            }

            List<string> list = GetSceneNeedLoadPrefab(App.SceneMgr.CurrentSceneId, campType);
            for (int i = 0; i < list.Count; i++)
            {
                GameObject go = App.ResMgr.LoadSync<GameObject>(list[i]);
                // Clones are not kept, so nothing here destroys them later.
                GameObject cloneGo = GameObject.Instantiate(go);
            }
        }
    }

    public static List<string> GetSceneNeedLoadPrefab(SceneId sceneId, CampType campType)
    {
        List<string> list = new List<string>();
        // Example: scn_outer_city with CAMP_TYPE_N gives "city_decoration_north_outercity" and
        // then "pfb_city_bg_north_outercity". Scenes not listed return an empty list.
        switch (sceneId)
        {
            case SceneId.scn_city:
            case SceneId.scn_pvp_city:
                GetPrefabSafe(cityDecorationPrefabNameDict, list, campType);
                GetPrefabSafe(cityBgPrefabNameDict, list, campType);
                break;
            case SceneId.scn_outer_city:
                GetPrefabSafe(outerDecorationPrefabNameDict, list, campType);
                GetPrefabSafe(outereBgPrefabNameDict, list, campType);
                break;
            case SceneId.scn_pve_wild:
            case SceneId.scn_pvp_wild:
                GetPrefabSafe(wildDecorationPrefabNameDict, list, campType);
                GetPrefabSafe(wildBgPrefabNameDict, list, campType);
                break;
        }

        return list;
    }

    private static void GetPrefabSafe(Dictionary<CampType, string> dic, List<string> targetList, CampType campType)
    {
        string tgt = null;
        // A camp missing from the table leaves tgt null, so no entry is added instead of throwing.
        dic.TryGetValue(campType, out tgt);
        if (tgt != null)
        {
            targetList.Add(tgt);
        }
    }
}
