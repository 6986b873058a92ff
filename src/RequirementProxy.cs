/*
 * Answers two questions from config tables: what a building level, research level or player level
 * unlocks, and whether a building or troop training meets its requirements. DoInit scans every
 * city_building and troop_stats row into a reverse index keyed by serialized Dependency strings,
 * so the unlock lookups work only after DoInit has run. The checks read requirement fields from a
 * config row by name and compare each with the player's current resources, gold, level, buildings
 * and research. The results are collected as DependencyStatus entries in a CheckResult, whose
 * properties summarize what passes.
 */
using System;
using System.Collections.Generic;
using GDSKit;
using UnityEngine;

public class RequirementProxy : Proxy
{
    /// <summary>
    /// Maps a serialized prerequisite such as "BUILDING-name-3" to each building level or troop
    /// that lists it; null before DoInit and after DoDestroy.
    /// </summary>
    private Dictionary<string, List<Dependency>> unlockInfo;

    public RequirementProxy()
        : base()
    {

    }

    public override void DoInit()
    {
        InitUnlockInfo();
    }

    public override void DoDestroy()
    {
        DestroyUnlockInfo();
    }

    /// <summary>
    /// Exact-level lookup: level 5 finds only rows that require exactly level 5, not lower ones.
    /// Returns null when nothing is registered.
    /// </summary>
    public List<Dependency> GetBuildingWillUnlock(string name, int level)
    {
        return _GetUnlockInfo(Dependency.CreateBuildingDep(name, level));
    }

    public List<Dependency> GetResearchWillUnlock(string name, int level)
    {
        return _GetUnlockInfo(Dependency.CreateResearchDep(name, level));
    }

    /// <summary>
    /// The player-level key has a null name, so level 10 serializes as "PLAYER_LEVEL--10".
    /// </summary>
    public List<Dependency> GetPlayerLevelWillUnlock(int level)
    {
        return _GetUnlockInfo(Dependency.CreatePlayerLevelDep(level));
    }

    public CheckResult CheckBuildingReq(string name, int level)
    {
        return DoCheckBuilding(name, level);
    }

    public CheckResult CheckTrainingReq(string name, int level, int number)
    {
        return DoCheckTraining(name, level, number);
    }

    private void InitUnlockInfo()
    {
        unlockInfo = new Dictionary<string, List<Dependency>>();

        {//cal building
            // The always-true predicate makes Find return every row.
            List<city_building> citybuildings = city_building.Find(obj => { return true; });
            foreach (city_building bld in citybuildings)
            {
                Dependency selfDep = Dependency.CreateBuildingDep(bld.name, bld.level);

                // The player level is registered only when positive, while every listed building
                // and research requirement is registered as it stands.
                if (bld.need_playerlv > 0)
                {
                    RegisterUnlockInfo(Dependency.CreatePlayerLevelDep(bld.need_playerlv), selfDep);
                }

                foreach (city_building.composed_need_building bldreq in bld.need_building)
                {
                    RegisterUnlockInfo(Dependency.CreateBuildingDep(bldreq.name, bldreq.lv), selfDep);
                }

                foreach (city_building.composed_need_research rchreq in bld.need_research)
                {
                    RegisterUnlockInfo(Dependency.CreateResearchDep(rchreq.name, rchreq.lv), selfDep);
                }

            }
        }


        {//cal troop
            List<troop_stats> troopstats = troop_stats.Find(tp => { return true; });
            foreach (troop_stats tp in troopstats)
            {
                //we don't care about playerlevel
                Dependency selfDep = Dependency.CreateTroopDep(tp.troop_name, tp.troop_level);

                foreach (troop_stats.composed_need_building bldreq in tp.need_building)
                {
                    RegisterUnlockInfo(Dependency.CreateBuildingDep(bldreq.name, bldreq.lv), selfDep);
                }

                foreach (troop_stats.composed_need_research rchreq in tp.need_research)
                {
                    RegisterUnlockInfo(Dependency.CreateResearchDep(rchreq.name, rchreq.lv), selfDep);
                }
            }
        }

    }

    private void DestroyUnlockInfo()
    {
        unlockInfo = null;
    }


    /// <summary>
    /// Appends to the existing list for the key or creates a new one; a row that lists the same
    /// prerequisite twice is added twice.
    /// </summary>
    private void RegisterUnlockInfo(Dependency self, Dependency willunlock)
    {
        string sSelf = self.Serialize();
        if (unlockInfo.ContainsKey(sSelf))
        {
            unlockInfo[sSelf].Add(willunlock);
        }
        else
        {
            List<Dependency> willunlocks = new List<Dependency>();
            willunlocks.Add(willunlock);
            unlockInfo.Add(sSelf, willunlocks);
        }
    }

    private List<Dependency> _GetUnlockInfo(Dependency self)
    {
        Utils.AssertNotNull(unlockInfo);
        List<Dependency> ret = null;
        // TryGetValue leaves ret null when the key is absent.
        unlockInfo.TryGetValue(self.Serialize(), out ret);
        return ret;
    }

    /// <summary>
    /// Only FOOD, WOOD and SILVER map to a field name; DoCheckRequirement skips WORK and NONE
    /// before calling here.
    /// </summary>
    private int GetResourceDependCount(System.Object obj, CityProxy.ResType resType)
    {
        string field = null;
        switch (resType)
        {
            case CityProxy.ResType.FOOD:
                field = "need_food";
                break;
            case CityProxy.ResType.WOOD:
                field = "need_wood";
                break;
            case CityProxy.ResType.SILVER:
                field = "need_silver";
                break;
        }
        return Utils.GetField<int>(obj, field);
    }

    /// <summary>
    /// Works on any config row by field name, so buildings and troops share it. Resource, gold and
    /// player-level entries are added only when their value is positive, while every listed
    /// building and research requirement is added whatever its level.
    /// </summary>
    private CheckResult DoCheckRequirement(System.Object obj)
    {
        CheckResult ret = new CheckResult();

        CityProxy cityProxy = App.ProxyMgr.CityProxy;
        PlayerProxy playerProxy = App.ProxyMgr.PlayerProxy;
        ResearchProxy researchProxy = App.ProxyMgr.ResearchProxy;

        //res
        foreach (CityProxy.ResType resType in Enum.GetValues(typeof(CityProxy.ResType)))
        {
            // NONE and WORK have no need_ field, so they are skipped.
            if (resType == CityProxy.ResType.WORK || resType == CityProxy.ResType.NONE)
            {
                continue;
            }
            int depCount = GetResourceDependCount(obj, resType);
            if (depCount > 0)
            {
                // Compares the resource cost with the city's current stock of that resource.
                ret.AddDependencyStatus(new CheckResult.DependencyStatus(Dependency.DepType.RESOURCE, resType.ToString(), depCount, cityProxy.GetResource(resType)));
            }
        }

        //gold
        if (Utils.HasField(obj, "need_ruby"))
        {
            int depCount = Utils.GetField<int>(obj, "need_ruby");
            if (depCount > 0)
            {
                // Player gold goes through Convert.ToInt32 and is then widened to ulong for
                // comparison with need_ruby under the GOLD type.
                ret.AddDependencyStatus(new CheckResult.DependencyStatus(Dependency.DepType.GOLD, null, depCount, (ulong)Convert.ToInt32(playerProxy.player.gold)));
            }
        }

        //playerlv
        if (Utils.HasField(obj, "need_playerlv"))
        {
            int depCount = (int)Utils.GetField<int>(obj, "need_playerlv");
            if (depCount > 0)
            {
                ret.AddDependencyStatus(new CheckResult.DependencyStatus(Dependency.DepType.PLAYER_LEVEL, null, depCount, (ulong)Convert.ToInt32(playerProxy.player.level)));
            }
        }


        //need_building
        if (Utils.HasField(obj, "need_building"))
        {
            object[] need_bld_list = Utils.GetField<object[]>(obj, "need_building");
            foreach (object bldreq in need_bld_list)
            {
                // Uses the player's highest-level building of that name; with none, the current
                // level is 0, which fails any required level above 0.
                proto_structs.Building building = App.ProxyMgr.CityProxy.MaxSelfBuildingLevel(Utils.GetField<string>(bldreq, "name"));
                int dependLevel = building == null ? 0 : Convert.ToInt32(building.level);
                ret.AddDependencyStatus(new CheckResult.DependencyStatus(Dependency.DepType.BUILDING, Utils.GetField<string>(bldreq, "name"), Utils.GetField<int>(bldreq, "lv"), (ulong)dependLevel));
            }
        }

        //need_research
        if (Utils.HasField(obj, "need_research"))
        {
            object[] need_rch_list = Utils.GetField<object[]>(obj, "need_research");
            foreach (object rchreq in need_rch_list)
            {
                string researchName = Utils.GetField<string>(rchreq, "name");
                int dependLevel = Utils.GetField<int>(rchreq, "lv");
                // The current research level is compared with the required lv.
                int currentLevel = researchProxy.GetResearchLevel(researchName);
                ret.AddDependencyStatus(new CheckResult.DependencyStatus(Dependency.DepType.RESEARCH, researchName, dependLevel, (ulong)currentLevel));
            }
        }

        return ret;
    }

    private CheckResult DoCheckBuilding(string name, int level)
    {
        city_building bld = App.GDSMgr.Getcity_building(name, level);
        Utils.AssertNotNull(bld);

        System.Object obj = bld;
        return DoCheckRequirement(obj);
    }

    private CheckResult DoCheckTraining(string name, int level, int number)
    {
        troop_stats tp = App.GDSMgr.Gettroop_stats(name, level);
        Utils.AssertNotNull(tp);

        // Number is only asserted positive; resource costs are multiplied by it.
        Utils.Assert(number > 0);

        CheckResult ret = DoCheckRequirement(obj: tp);
        // Only RESOURCE values are multiplied: a cost of 200 food per unit for 10 units becomes
        // 2000 against the stock, while gold, level, building and research entries stay unchanged.
        foreach (CheckResult.DependencyStatus ds in ret.dependencies)
        {
            if (ds.dependency.type == Dependency.DepType.RESOURCE)
            {
                // Each DependencyStatus creates its own Dependency, so this changes only this
                // result and not the config row.
                ds.dependency.value *= number;
            }
        }
        return ret;
    }

    /////////////////////////////////////////////
    /// DATA
    /////////////////////////////////////////////
    public class Dependency
    {
        public enum DepType
        {
            RESOURCE,
            BUILDING,
            RESEARCH,
            TROOP,
            PLAYER_LEVEL,
            GOLD,
        }

        public DepType type;
        public string name;
        public int value;

        public Dependency(DepType tp, string name, int value)
        {
            this.type = tp;
            this.name = name;
            this.value = value;
        }

        public static Dependency CreateBuildingDep(string name, int level)
        {
            return new Dependency(DepType.BUILDING, name, level);
        }

        public static Dependency CreateResourceDep(CityProxy.ResType resType, int count)
        {
            return new Dependency(DepType.RESOURCE, resType.ToString(), count);
        }

        public static Dependency CreatePlayerLevelDep(int level)
        {
            return new Dependency(DepType.PLAYER_LEVEL, null, level);
        }

        public static Dependency CreateResearchDep(string name, int level)
        {
            return new Dependency(DepType.RESEARCH, name, level);
        }

        public static Dependency CreateTroopDep(string name, int count)
        {
            return new Dependency(DepType.TROOP, name, count);
        }

        /// <summary>
        /// Joins the enum name, the name and the value with '-': BUILDING, "farm", 3 gives
        /// "BUILDING-farm-3". These strings are the unlockInfo keys.
        /// </summary>
        public string Serialize()
        {
            return type + "-" + name + "-" + value;
        }

        /// <summary>
        /// Only resources count as exchangeable; gold does not, even though isOkExceptResource
        /// excuses it.
        /// </summary>
        public bool IsExchangeable
        {
            get
            {
                return type == DepType.RESOURCE;
            }
        }
    }

    public class CheckResult
    {
        public class DependencyStatus
        {
            public Dependency dependency;
            public ulong curValue;

            public DependencyStatus(Dependency.DepType type, string name, int value, ulong curValue)
            {
                dependency = new Dependency(type, name, value);
                this.curValue = curValue;
            }

            public bool isOk
            {
                get
                {
                    // Met when the current value is at least the required value, which is cast to
                    // ulong for the comparison.
                    return curValue >= (ulong)dependency.value;
                }
            }
        }

        public List<DependencyStatus> dependencies;

        public CheckResult()
        {
            dependencies = new List<DependencyStatus>();
        }

        /// <summary>
        /// Every entry must be met, so an empty result is true.
        /// </summary>
        public bool isOk
        {
            get
            {
                bool isOk = true;
                foreach (DependencyStatus di in dependencies)
                {
                    if (!di.isOk)
                    {
                        isOk = false;
                        break;
                    }
                }
                return isOk;
            }
        }

        /// <summary>
        /// Ignores unmet RESOURCE and GOLD entries, so it is true when only those fail.
        /// </summary>
        public bool isOkExceptResource
        {
            get
            {
                bool isOk = true;
                foreach (DependencyStatus di in dependencies)
                {
                    if (!di.isOk && di.dependency.type != Dependency.DepType.RESOURCE && di.dependency.type != Dependency.DepType.GOLD)
                    {
                        isOk = false;
                        break;
                    }
                }
                return isOk;
            }
        }

        /// <summary>
        /// True when everything is met, or when every unmet entry is a resource; any unmet gold,
        /// level, building or research entry makes it false.
        /// </summary>
        public bool IsExchangeable
        {
            get
            {
                if (isOk)
                {
                    return true;
                }

                bool exchangeable = true;
                foreach (DependencyStatus di in dependencies)
                {
                    if (!di.isOk && !di.dependency.IsExchangeable)
                    {
                        exchangeable = false;
                        break;
                    }
                }
                return exchangeable;
            }
        }

        public void AddDependencyStatus(DependencyStatus ds)
        {
            dependencies.Add(ds);
        }

        /// <summary>
        /// Drops only RESOURCE entries, so GOLD entries stay in the result.
        /// </summary>
        public List<DependencyStatus> GetDependenciesWithoutResource()
        {
            return dependencies.FindAll(d => { return d.dependency.type != Dependency.DepType.RESOURCE; });
        }

        public DependencyStatus GetDependency(Dependency.DepType depType)
        {
            // Returns the first entry of that type, or null; with several BUILDING entries only
            // the first is returned.
            return dependencies.Find(d => { return d.dependency.type == depType; });
        }
    }
}
