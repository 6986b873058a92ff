/*
 * Builds the per-level table a dialog shows for one city building: each row is a level from 1 to
 * BuildingConst.MaxLevel and each column is a stat read from generated level data. OnRegister
 * fills two lookup tables keyed by building name, one of column layouts and one of custom row
 * builders, and then initialises the view. Both tables must exist before OnOpen runs. OnOpen
 * stores the slot it is given, fetches that slot's building from the city proxy and passes the
 * result of CreateData to the view. CreateData sends a building to its custom builder if one is
 * registered, and otherwise to UpdateLevelInfo, which reads each level's values by reflection
 * using the layout for that name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using proto_structs;

public class BuildingLevelInfoMediator : Mediator<BuildingLevelInfoView>
{
    /// <summary>
    /// Slot id of the building being shown. OnOpen sets it from its parameter and CreateData reads
    /// it to look the building up.
    /// </summary>
    private uint mSolt;
    /// <summary>
    /// Column layout for each building, keyed by the same name string found in Building.name.
    /// InitFuncData fills it once per registration.
    /// </summary>
    private Dictionary<string, BuildingCreateDataConfig> mConfigDir;
    /// <summary>
    /// Row builders that replace UpdateLevelInfo for particular buildings. CreateData checks this
    /// table first, so a name here wins over its entry in mConfigDir.
    /// </summary>
    private Dictionary<string, Action<BuildingLevelInfoView.BuildingLevelInfo, proto_structs.Building>> mSpecialFuncDir;
    public override void OnRegister()
    {
        base.OnRegister();
        // CreateData reads both tables, so they are built here before any OnOpen can run.
        InitFuncData();
        // View.Init wires the list callbacks and creates the header row, which the view's SetData
        // later fills.
        View.Init();
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        // param has to be a boxed uint; unboxing an int or any other type throws
        // InvalidCastException here.
        mSolt = (uint)param;
        View.SetData(CreateData());
    }

    private void InitFuncData()
    {
        // Both tables are created fresh, so running this again does not hit the duplicate-key
        // exception that Dictionary.Add raises for a key already present.
        mConfigDir = new Dictionary<string, global::BuildingLevelInfoMediator.BuildingCreateDataConfig>();
        mSpecialFuncDir = new Dictionary<string, Action<BuildingLevelInfoView.BuildingLevelInfo, proto_structs.Building>>();
        // Sentry rows are built by UpdateSentryLevelInfo, so the sentry layout added further down
        // is not consulted by CreateData.
        mSpecialFuncDir.Add("sentry", UpdateSentryLevelInfo);
        // Each layout names a generated GDSKit type and lists its columns as tuples: the field
        // name on that type, the translation key for the column header, and whether the raw value
        // is divided by 100 before it is shown.
        BuildingCreateDataConfig fortressConfig = new BuildingCreateDataConfig();
        fortressConfig.gdsName = "building_fortress";
        fortressConfig.attrbuteList.Add(new Tupple<string, string, bool>("receive_help_time", "common.receive_help_time", false));
        mConfigDir.Add("fortress", fortressConfig);

        BuildingCreateDataConfig researchCenter = new BuildingCreateDataConfig();
        researchCenter.gdsName = "building_researchcenter";
        researchCenter.attrbuteList.Add(new Tupple<string, string, bool>("research_speed", "common.research_speed", true));
        mConfigDir.Add("researchcenter", researchCenter);

        BuildingCreateDataConfig wallConfig = new BuildingCreateDataConfig();
        wallConfig.gdsName = "building_wall";
        wallConfig.attrbuteList.Add(new Tupple<string, string, bool>("wall_health", "common.wall_health", false));
        mConfigDir.Add("wall", wallConfig);

        BuildingCreateDataConfig officerQuarterConfig = new BuildingCreateDataConfig();
        officerQuarterConfig.gdsName = "building_officerquarter";
        officerQuarterConfig.attrbuteList.Add(new Tupple<string, string, bool>("increase_skill_point", "common.skillpoint_capacity", false));
        mConfigDir.Add("officerquarter", officerQuarterConfig);

        BuildingCreateDataConfig warCampConfig = new BuildingCreateDataConfig();
        warCampConfig.gdsName = "building_hallofwar";
        warCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("squad_count", "common.squad_count", false));
        warCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("stamina_limit", "common.stamina_limit", false));
        mConfigDir.Add("hallofwar", warCampConfig);

        BuildingCreateDataConfig infantryCampConfig = new BuildingCreateDataConfig();
        infantryCampConfig.gdsName = "building_infantrycamp";
        // needUnLokc adds a final column holding the first unlock tip for each level; only the
        // four troop camps set it.
        infantryCampConfig.needUnLokc = true;
        infantryCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("troop_capacity", "common.troop_capacity", false));
        infantryCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("train_capacity", "common.infantry_train_capacity", false));
        mConfigDir.Add("infantrycamp", infantryCampConfig);

        BuildingCreateDataConfig pikemanCampConfig = new BuildingCreateDataConfig();
        pikemanCampConfig.gdsName = "building_pikemancamp";
        pikemanCampConfig.needUnLokc = true;
        pikemanCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("troop_capacity", "common.troop_capacity", false));
        pikemanCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("train_capacity", "common.pikeman_train_capacity", false));
        mConfigDir.Add("pikemancamp", pikemanCampConfig);

        BuildingCreateDataConfig cavalryCampConfig = new BuildingCreateDataConfig();
        cavalryCampConfig.gdsName = "building_cavalrycamp";
        cavalryCampConfig.needUnLokc = true;
        cavalryCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("troop_capacity", "common.troop_capacity", false));
        cavalryCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("train_capacity", "common.cavalry_train_capacity", false));
        mConfigDir.Add("cavalrycamp", cavalryCampConfig);


        BuildingCreateDataConfig archerCampConfig = new BuildingCreateDataConfig();
        archerCampConfig.gdsName = "building_archercamp";
        archerCampConfig.needUnLokc = true;
        archerCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("troop_capacity", "common.troop_capacity", false));
        archerCampConfig.attrbuteList.Add(new Tupple<string, string, bool>("train_capacity", "common.archer_train_capacity", false));
        mConfigDir.Add("archercamp", archerCampConfig);

        BuildingCreateDataConfig homeConfig = new BuildingCreateDataConfig();
        homeConfig.gdsName = "building_home";
        homeConfig.attrbuteList.Add(new Tupple<string, string, bool>("silver_collectlimit", "common.silver_collectlimit", false));
        homeConfig.attrbuteList.Add(new Tupple<string, string, bool>("silver_rate", "common.silver_rate", false));
        mConfigDir.Add("home", homeConfig);

        BuildingCreateDataConfig farmConfig = new BuildingCreateDataConfig();
        farmConfig.gdsName = "building_farm";
        farmConfig.attrbuteList.Add(new Tupple<string, string, bool>("food_collectlimit", "common.food_collectlimit", false));
        farmConfig.attrbuteList.Add(new Tupple<string, string, bool>("food_rate", "common.food_rate", false));
        mConfigDir.Add("farm", farmConfig);

        BuildingCreateDataConfig logCampconfig = new BuildingCreateDataConfig();
        logCampconfig.gdsName = "building_loggingcamp";
        logCampconfig.attrbuteList.Add(new Tupple<string, string, bool>("wood_collectlimit", "common.wood_collectlimit", false));
        logCampconfig.attrbuteList.Add(new Tupple<string, string, bool>("wood_rate", "common.wood_rate", false));
        mConfigDir.Add("loggingcamp", logCampconfig);

        BuildingCreateDataConfig storehouseConfig = new BuildingCreateDataConfig();
        storehouseConfig.gdsName = "building_storehouse";
        storehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("own_foodlimit", "common.own_foodlimit", false));
        storehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("own_silverlimit", "common.own_silverlimit", false));
        storehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("own_woodlimit", "common.own_woodlimit", false));
        storehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("protect_foodlimit", "common.protect_foodlimit", false));
        storehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("protect_silverlimit", "common.protect_silverlimit", false));
        storehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("protect_woodlimit", "common.protect_woodlimit", false));
        mConfigDir.Add("storehouse", storehouseConfig);

        BuildingCreateDataConfig sentryConfig = new BuildingCreateDataConfig();
        sentryConfig.gdsName = "building_sentry";
        sentryConfig.attrbuteList.Add(new Tupple<string, string, bool>("sentry_level", "common.sentry_level", false));
        sentryConfig.attrbuteList.Add(new Tupple<string, string, bool>("warning_level", "common.warning_level", false));
        sentryConfig.attrbuteList.Add(new Tupple<string, string, bool>("spy_level", "common.spy_level", false));
        mConfigDir.Add("sentry", sentryConfig);

        BuildingCreateDataConfig warehouseConfig = new BuildingCreateDataConfig();
        warehouseConfig.gdsName = "building_market";
        warehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("max_resource_transportation", "alliance.transport.max_resource", false));
        // tax_rate is flagged for scaling, so a stored 500 is shown as 5, while the other two
        // market columns show their stored values.
        warehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("tax_rate", "alliance.transport.tax_rate", true));
        warehouseConfig.attrbuteList.Add(new Tupple<string, string, bool>("squad_count", "common.squad_count", false));
        mConfigDir.Add("market", warehouseConfig);


        BuildingCreateDataConfig rallyPointConfig = new BuildingCreateDataConfig();
        rallyPointConfig.gdsName = "building_rallypoint";
        rallyPointConfig.attrbuteList.Add(new Tupple<string, string, bool>("squad_count", "common.squad_count", false));
        mConfigDir.Add("rallypoint", rallyPointConfig);

        #region 副建筑
        // The secondary buildings reuse one variable. Each Add stores the current object before
        // cfg is pointed at a new one, so the stored layouts stay separate.
        var cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_marchcenter";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("other_region_march_speed", "common.other_region_march_speed", true));
        mConfigDir.Add("secondary_marchcenter", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_robcenter";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("city_pvp_load", "common.city_pvp_load", true));
        mConfigDir.Add("secondary_robcenter", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_infantrygeneralstatue";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("infantry_general_leadership", "common.infantry_general_leadership", false));
        mConfigDir.Add("secondary_infantrygeneralstatue", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_pikemangeneralstatue";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("pikeman_general_leadership", "common.pikeman_general_leadership", false));
        mConfigDir.Add("secondary_pikemangeneralstatue", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_cavalrygeneralstatue";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("cavalry_general_leadership", "common.cavalry_general_leadership", false));
        mConfigDir.Add("secondary_cavalrygeneralstatue", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_archergeneralstatue";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("archer_general_leadership", "common.archer_general_leadership", false));
        mConfigDir.Add("secondary_archergeneralstatue", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_trainingpitch";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("troop_capacity", "common.troop_capacity", false));
        // Only the speed column is scaled; troop_capacity is shown as stored.
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("train_speed", "common.train_speed", true));
        mConfigDir.Add("secondary_trainingpitch", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_productionstatue";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("food_per_rate", "common.food_per_rate", true));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("wood_per_rate", "common.wood_per_rate", true));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("silver_per_rate", "common.silver_per_rate", true));
        mConfigDir.Add("secondary_productionstatue", cfg);        

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_storeroom";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("own_foodlimit", "common.own_foodlimit", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("own_woodlimit", "common.own_woodlimit", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("own_silverlimit", "common.own_silverlimit", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("protect_foodlimit", "common.protect_foodlimit", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("protect_woodlimit", "common.protect_woodlimit", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("protect_silverlimit", "common.protect_silverlimit", false));
        mConfigDir.Add("secondary_storeroom", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_transportfield";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("gather_per_rate", "common.gather_per_rate", true));
        mConfigDir.Add("secondary_transportfield", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_turret";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("wall_health", "common.wall_health", false));
        mConfigDir.Add("secondary_turret", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_home";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("silver_rate", "common.silver_rate", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("silver_collectlimit", "common.silver_collectlimit", false));
        mConfigDir.Add("secondary_home", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_loggingcamp";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("wood_rate", "common.wood_rate", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("wood_collectlimit", "common.wood_collectlimit", false));
        mConfigDir.Add("secondary_loggingcamp", cfg);

        cfg = new BuildingCreateDataConfig();
        cfg.gdsName = "building_secondary_farm";
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("food_rate", "common.food_rate", false));
        cfg.attrbuteList.Add(new Tupple<string, string, bool>("food_collectlimit", "common.food_collectlimit", false));
        mConfigDir.Add("secondary_farm", cfg);
        
        #endregion
    }

    private BuildingLevelInfoView.BuildingLevelInfo CreateData()
    {
        // When the slot holds no building, the method returns null and no rows are built.
        var build = App.ProxyMgr.CityProxy.GetBuilding(mSolt);
        if (build == null)
        {
            return null;
        }

        var ret = new BuildingLevelInfoView.BuildingLevelInfo();
        // The title comes from the translation key building.<name>.name, for example
        // building.farm.name.
        ret.buildingName = DI18n.T("building." + build.name + ".name");
        // curLevel is the building's current level; the view highlights the row whose 1-based
        // level equals it.
        ret.curLevel = (int)build.level;
        // A registered special builder replaces the generic path entirely; it adds its own headers
        // and rows.
        if (mSpecialFuncDir.ContainsKey(build.name))
        {
            mSpecialFuncDir[build.name](ret, build);
        }
        else
        {
            UpdateLevelInfo(ret, build);
        }
        return ret;
    }

    private void UpdateLevelInfo(BuildingLevelInfoView.BuildingLevelInfo buildLevelInfo, proto_structs.Building buildInfo)
    {
        // Every building name that reaches this path needs an entry in mConfigDir. The assertion
        // reports a missing one before the indexer below, which would throw KeyNotFoundException.
        Utils.Assert(mConfigDir.ContainsKey(buildInfo.name), "Lack building config info");
        BuildingCreateDataConfig config = mConfigDir[buildInfo.name];
        // Headers are added in the same order the row cells are filled below: level, then each
        // attribute in list order, then unlock if flagged. This keeps headers and cells aligned;
        // for the farm it gives three columns: level, food_collectlimit, food_rate.
        buildLevelInfo.titleInfo.Add(DI18n.T("common.level"));
        for (int i = 0; i < config.attrbuteList.Count; ++i)
        {
            buildLevelInfo.titleInfo.Add(DI18n.T(config.attrbuteList[i].Item2));
        }

        if (config.needUnLokc)
        {
            buildLevelInfo.titleInfo.Add(DI18n.T("common.unlock"));
        }

        // gdsName is resolved as GDSKit.<gdsName> in the calling assembly. That type must expose a
        // public static GetInstance taking the level, and public fields named as in the layout.
        Type instance = Assembly.GetCallingAssembly().GetType("GDSKit." + config.gdsName);
        BindingFlags flag = BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public;
        // One row is built per level from 1 to 25 (BuildingConst.MaxLevel), whatever the
        // building's current level is.
        for (int level = 1; level <= BuildingConst.MaxLevel; ++level)
        {
            // The level is boxed as an int, so reflection matches a GetInstance overload that
            // takes an int.
            object[] callerArguments = new object[1];
            callerArguments[0] = level;
            // This is a static call: the target is null, and InvokeMember passes the array to
            // GetInstance and returns that level's data object.
            object buildingDetailInfo = instance.InvokeMember("GetInstance", flag, null, null, callerArguments);
            BuildingLevelInfoView.BuildingLevelItemInfo itemInfo = new BuildingLevelInfoView.BuildingLevelItemInfo();
            itemInfo.infoStrList.Add(level.ToString());
            for (int i = 0; i < config.attrbuteList.Count; ++i)
            {
                // Reads the public field named by the tuple's first item from the level object.
                object val = instance.GetField(config.attrbuteList[i].Item1).GetValue(buildingDetailInfo);
                // Scaled columns go through a string round trip so that any numeric field type
                // parses to float. If parsing fails, TryParse leaves temp at 0. A stored 1500
                // becomes 15 before ToFloatString formats it.
                if (config.attrbuteList[i].Item3)
                {
                    float temp = 0.0f;
                    float.TryParse(val.ToString(), out temp);
                    itemInfo.infoStrList.Add(Utils.ToFloatString(temp / 100.0f));
                }
                else
                {
                    // All other values are shown using their own ToString.
                    itemInfo.infoStrList.Add(val.ToString());
                }
            }
            
            if (config.needUnLokc)
            {
                // Only the first unlock tip for this building and level is shown. When there is
                // none, an empty string keeps the cell count equal to the header count.
                var list = BuildingDetailUtils.GetUnlockTips(buildInfo.name, level);
                if (list != null && list.Count > 0)
                {
                    itemInfo.infoStrList.Add(list[0].Detail);
                }
                else
                {
                    itemInfo.infoStrList.Add(string.Empty);
                }
                
            }
            // Rows are appended in level order, so index i in buildInfoList holds level i + 1; the
            // view relies on this when highlighting.
            buildLevelInfo.buildInfoList.Add(itemInfo);
        }
    }

    /// <summary>
    /// Sentry rows have a fixed three columns: level, spy unlock and warning unlock, each header
    /// joined from two translated pieces. Cell text comes from BuildingDetailUtils.GetBuildingInfo,
    /// which is given the building name, the level and a ${...} placeholder for the stat.
    /// </summary>
    private void UpdateSentryLevelInfo(BuildingLevelInfoView.BuildingLevelInfo buildLevelInfo, proto_structs.Building buildInfo)
    {
        buildLevelInfo.titleInfo.Add(DI18n.T("common.level"));
        buildLevelInfo.titleInfo.Add(DI18n.T("common.spy") + DI18n.T("common.unlock"));
        buildLevelInfo.titleInfo.Add(DI18n.T("common.warning") + DI18n.T("common.unlock"));

        for (int level = 1; level<= BuildingConst.MaxLevel; ++level)
        {
            GDSKit.building_sentry gdsInfo = GDSKit.building_sentry.GetInstance(level);
            BuildingLevelInfoView.BuildingLevelItemInfo itemInfo = new BuildingLevelInfoView.BuildingLevelItemInfo();
            itemInfo.infoStrList.Add(level.ToString());
            itemInfo.infoStrList.Add(BuildingDetailUtils.GetBuildingInfo(buildInfo.name, level, "${spy_level}"));
            itemInfo.infoStrList.Add(BuildingDetailUtils.GetBuildingInfo(buildInfo.name, level, "${warning_level}"));
            buildLevelInfo.buildInfoList.Add(itemInfo);
        }
    }

    /// <summary>
    /// One building's column layout as filled in InitFuncData. attrbuteList starts empty, so
    /// columns are appended with Add in display order.
    /// </summary>
    private class BuildingCreateDataConfig
    {
        public string gdsName;
        public bool needUnLokc;
        public List<Tupple<string,string,bool>> attrbuteList = new List<Tupple<string, string, bool>>();
    }
}
