/*
 * Turns per-building display templates into UnlockTipVO rows for the building detail dialog.
 * Templates come from a JSON text asset named buildingDetail, loaded and unloaded on each lookup.
 * They hold two kinds of placeholder: #{key} becomes a translation and ${field} becomes a
 * game-data value read by reflection for the building and level. The info variant prints one
 * level's value, while the next-level variant prints the value plus the gain to level + 1, with
 * special formats for rate fields, the wall buff and sentry levels. Unlock tips come from
 * RequirementProxy dependencies instead of templates.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Newtonsoft.Json;

public class BuildingDetailUtils {
    /// <summary>
    /// Calls the GDS manager's public method named Getbuilding_ plus the type with the level, then
    /// reads the named public field of the result; e.g. ("wall", 3, "x") calls Getbuilding_wall(3)
    /// and returns its field x. An unknown type or field name leaves a null MethodInfo or FieldInfo
    /// and throws.
    /// </summary>
    public static object GetBuildingGdsField(string buildingType, int level, string fieldName) {
        GDSKit.GDSMgr gdsMgr = App.GDSMgr;
        MethodInfo methodInfo = gdsMgr.GetType().GetMethod("Getbuilding_" +buildingType);
        object building = methodInfo.Invoke(gdsMgr, new object[]{level});
        FieldInfo fieldInfo = building.GetType().GetField(fieldName);
        return fieldInfo.GetValue(building);
    }

    public static BuildingDetailDispVO GetBuildingDetailDispVO(string buildingType, int level) {
        // The whole asset is deserialized on every call and unloaded right after; the first entry
        // whose name equals the building type is returned, or null.
        TextAsset jsonDisp = App.ResMgr.LoadSync<TextAsset>("buildingDetail");
        var dispVOs = JsonConvert.DeserializeObject<List<BuildingDetailDispVO>>(jsonDisp.text);
        App.ResMgr.Unload("buildingDetail", typeof(TextAsset));
        foreach(BuildingDetailDispVO vo in dispVOs) {
            if(vo.name == buildingType) {
                return vo;
            }
        }
        return null;
    }

    public static string GetNextLvBuildingInfo(string buildingType, int level, string template) {
        // First pass: each #{key} becomes DI18n.T(key). Substring(2, Length - 3) strips the
        // two-character opener and the closing brace, so #{abc} yields abc, and the lazy match
        // stops at the first closing brace.
        string voiceResult = Regex.Replace(template, @"#{.*?}", match => {
            string find = match.Value;
            string replace = find.Substring(2, find.Length - 3);
            return DI18n.T(replace);
        });
        // Second pass runs on the translated text, so ${field} placeholders that came from
        // translations are filled too. Each field is read at level and level + 1 and unboxed to
        // int, which throws unless the field is exactly int.
        string ret = Regex.Replace(voiceResult, @"\${.*?}", match => {
            string find = match.Value;
            string replace = find.Substring(2, find.Length - 3);
            int cur = (int)GetBuildingGdsField(buildingType, level, replace);
            int next = (int)GetBuildingGdsField(buildingType, level + 1, replace);

            // The wall buff is added to both levels, so it cancels out of the printed gain.
            if(buildingType == BuildingType.Wall.ToString().ToLower()) {
                int buff = Convert.ToInt32(App.ProxyMgr.BuffDataProxy.GetBuff(new string[]{"citywall_hp_additive"}));
                cur += buff;
                next += buff;
            }
            
            // Rate values are in units of 1/10000: tax_rate going from 1500 to 1200 prints 15% -
            // [00FF00]3%, and a listed increase field going from 1000 to 1200 prints 10% +
            // [00FF00]2%. These checks run before the sentry rules.
            if(IsFieldDecreasePercentShow(replace)) {
                return string.Format("{0:0%} - [00FF00]{1:0%}", cur * 0.0001f, (cur - next) * 0.0001f);
            }

            if(IsFieldIncreasePercentShow(replace)) {
                return string.Format("{0:0%} + [00FF00]{1:0%}", cur * 0.0001f, (next - cur) * 0.0001f);
            }
            // For sentry fields a zero next value prints the locked text, and spy_level or
            // warning_level print the description key for the next level.
            if(buildingType == BuildingType.Sentry.ToString().ToLower()) {
                if(next == 0){
                    return DI18n.T("common.locked");
                }
                if(replace == "spy_level"  && next >0 ){
                    return DI18n.T("spy.level_" + next + ".desc");
                }
                if(replace == "warning_level"  && next > 0 ){
                    return DI18n.T("warning.level_" + next + ".desc");
                }
            }
            // Default: current value plus its gain, e.g. 100 and 150 print 100[00FF00] + 50, with
            // both numbers passed through FormateNumberText.
            return UILabel.FormateNumberText(cur.ToString(), UILabel.NumShowType.Full) + "[00FF00] + " + UILabel.FormateNumberText((next - cur).ToString(), UILabel.NumShowType.Full);
        });
        return ret;
    }

    /// <summary>
    /// Fields printed as a percentage with a gain in GetNextLvBuildingInfo; GetBuildingInfo treats
    /// this list and the decrease list alike.
    /// </summary>
    public static bool IsFieldIncreasePercentShow(string fieldName) {
        if(fieldName.Equals("research_speed")  
            || fieldName.Equals("train_speed")  
            || fieldName.Equals("other_region_march_speed")  
            || fieldName.Equals("city_pvp_load")  
            || fieldName.Equals("food_per_rate")  
            || fieldName.Equals("wood_per_rate")  
            || fieldName.Equals("silver_per_rate")  
            || fieldName.Equals("gather_per_rate")){
            return true;
        }
        return false;
    }

    public static bool IsFieldDecreasePercentShow(string fieldName) {
        if(fieldName.Equals("tax_rate")){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same two passes as GetNextLvBuildingInfo, for one level only: rates print as a single
    /// percentage (1500 gives 15%), a sentry zero prints locked, and sentry levels map to their own
    /// description key.
    /// </summary>
    public static string GetBuildingInfo(string buildingType, int level, string template) {
        string voiceResult = Regex.Replace(template, @"#{.*?}", match => {
            string find = match.Value;
            string replace = find.Substring(2, find.Length - 3);
            return DI18n.T(replace);
        });
        string ret = Regex.Replace(voiceResult, @"\${.*?}", match => {
            string find = match.Value;
            string replace = find.Substring(2, find.Length - 3);
            int val = (int)GetBuildingGdsField(buildingType, level, replace);

            if(buildingType == BuildingType.Wall.ToString().ToLower()) {
                val += Convert.ToInt32(App.ProxyMgr.BuffDataProxy.GetBuff(new string[]{"citywall_hp_additive"}));
            }
            
            if(IsFieldIncreasePercentShow(replace) || IsFieldDecreasePercentShow(replace)) {
                return string.Format("{0:0%}", val * 0.0001f);
            }
            if(buildingType == BuildingType.Sentry.ToString().ToLower()) {
                if(val == 0){
                    return DI18n.T("common.locked");
                }
                if(replace == "spy_level"){
                    return DI18n.T("spy.level_" + val + ".desc");
                }
                if(replace == "warning_level"){
                    return DI18n.T("warning.level_" + val + ".desc");
                }
            }
            return string.Empty + UILabel.FormateNumberText(val.ToString(), UILabel.NumShowType.Full);
        });
        return ret;
    }

    /// <summary>
    /// One tip per template entry, with title and detail both at the given level; empty when the
    /// building has no entry or no infos.
    /// </summary>
    public static List<UnlockTipVO> GetGDSTips(string buildingType, int level) {
        BuildingDetailDispVO more = GetBuildingDetailDispVO(buildingType, level);
        List<UnlockTipVO> ret = new List<UnlockTipVO>();
        if(more != null && more.infos != null) {
            foreach(BuildingDetailDispVO.Info info in more.infos) {
                UnlockTipVO vo = new UnlockTipVO();
                vo.Title = BuildingDetailUtils.GetBuildingInfo(buildingType, level, info.title);
                vo.Detail = BuildingDetailUtils.GetBuildingInfo(buildingType, level, info.detail);
                vo.Icon = info.icon;
                ret.Add(vo);
            }
        }
        return ret;
    }

    /// <summary>
    /// Like GetGDSTips, but the detail shows the gain from level to level + 1 while the title stays
    /// at level.
    /// </summary>
    public static List<UnlockTipVO> GetNextLvGDSTips(string buildingType, int level) {
        BuildingDetailDispVO more = GetBuildingDetailDispVO(buildingType, level);
        List<UnlockTipVO> ret = new List<UnlockTipVO>();
        if(more != null && more.infos != null) {
            foreach(BuildingDetailDispVO.Info info in more.infos) {
                UnlockTipVO vo = new UnlockTipVO();
                vo.Title = BuildingDetailUtils.GetBuildingInfo(buildingType, level, info.title);
                vo.Detail = BuildingDetailUtils.GetNextLvBuildingInfo(buildingType, level, info.detail);
                vo.Icon = info.icon;
                ret.Add(vo);
            }
        }
        return ret;
    }

    public static List<UnlockTipVO> GetUnlockTips(string buildingType, int level) {
        // Every tip shares the translated unlock title. The detail depends on the dependency type,
        // only building and troop tips get an icon, and unknown types show the raw name.
        List<RequirementProxy.Dependency> deps = App.ProxyMgr.RequirementProxy.GetBuildingWillUnlock(buildingType, level);
        List<UnlockTipVO> ret = new List<UnlockTipVO>();
        if(deps != null && deps.Count > 0) {
            string unlockKey = DI18n.T("common.unlock");
            foreach(RequirementProxy.Dependency dep in deps) {
                UnlockTipVO vo = new UnlockTipVO();
                vo.Title = unlockKey;
                switch (dep.type) {
                    case RequirementProxy.Dependency.DepType.BUILDING:
                        vo.Detail = DI18n.T("building." + dep.name + ".name") + " " + dep.value;
                        vo.Icon = "icon_s_" + dep.name.ToLower();
                        break;
                    case RequirementProxy.Dependency.DepType.PLAYER_LEVEL:
                        vo.Detail = DI18n.T("common.player_level") + " " + dep.value;
                        break;
                    case RequirementProxy.Dependency.DepType.TROOP:
                        vo.Detail = DI18n.T("troop." + dep.name.ToLower() + "_" + dep.value + ".name");
                        vo.Icon = "unlock_"+dep.name.ToLower();
                        break;
                    case RequirementProxy.Dependency.DepType.RESEARCH:
                        vo.Detail = DI18n.T("research."+dep.name+".name") + " " + dep.value;
                        break;
                    default:
                        vo.Detail = dep.name;
                        break;
                }
                ret.Add(vo);
            }
        }
        return ret;
    }
}

/// <summary>
/// Shape of one entry in the buildingDetail JSON: name is matched against the building type, and
/// each Info holds title, detail and icon templates.
/// </summary>
[Serializable]
public class BuildingDetailDispVO {
    public string name;
    public List<Info> infos;
    public class Info {
        public string title;
        public string detail;
        public string icon;
    }
}

/// <summary>
/// One tip row for the detail view: title, detail text and icon name.
/// </summary>
public class UnlockTipVO {
    public string Title { get; set; }
    public string Detail { get; set; }
    public string Icon { get; set; }
}
