/*
 * Keeps the client-side picture of a city's troops. It holds per-type, per-level counts received
 * from the server, camp building stats loaded at init, and the capacity and training limits
 * derived from them. DoInit loads the camp tables and subscribes to the unit-list response. Each
 * response replaces the stored list, rebuilds the available-troop table and total, then posts
 * UnitListReceived so views can refresh. Other methods combine these counts with march teams,
 * training jobs, buildings, buffs and food to answer limit queries, and send train, instant-train
 * and dismiss requests.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using ProtoBuf;
using System.Linq;
using proto_structs;
using common;
using GDSKit;

public class TroopProxy : Proxy
{


    /// <summary>
    /// Per-level camp stats: troopCap adds to the city's troop capacity, and trainCap bounds the
    /// count returned by GetMaxCanTrainingTroopIgnoreFood.
    /// </summary>
    public class TroopBuildingProp
    {
        public int troopCap;
        public int trainCap;
    }

    /// <summary>
    /// Values 1 to 4 are the trainable types; None (-1) is skipped when the available-troop table
    /// is built.
    /// </summary>
    public enum TroopType
    {
        None = -1,
        Infantry = 1,
        PikeMan = 2,
        Cavalry = 3,
        Archer = 4,

    }

	private RpUnitList _unitList;
    /// <summary>
    /// Sum of all counts in _availableTroops, set by CalcAvailableTroops; zero until the first unit
    /// list arrives.
    /// </summary>
    private UInt64 _availableTroopCount;
    private Dictionary<TroopType, Dictionary<int, UInt64>> _availableTroops;

	/// <summary>
	/// Camp stats keyed by troop type, then by camp level; filled once in InitBuildingGDS.
	/// </summary>
	private Dictionary<TroopType, Dictionary<int, TroopBuildingProp>> _troopBuildingProps =
					new Dictionary<TroopType, Dictionary<int, TroopBuildingProp>>();

    public Dictionary<TroopType, Dictionary<int, TroopBuildingProp>> TroopBuildingProps {
        get {
            return _troopBuildingProps;
        }
    }

	/// <summary>
	/// Parses ignoring case, so "archer" and "Archer" both give Archer; an unknown name makes
	/// Enum.Parse throw.
	/// </summary>
	public static TroopType TroopNameToType(string troopName)
	{

		return (TroopType) (int) System.Enum.Parse(typeof(TroopType), troopName, true);
	}

    public override void DoInit ()
    {
        InitBuildingGDS();

         RegisterNetworkHandlers();
    }

    /// <summary>
    /// Each filter accepts every row, so TroopProps gets each camp's full table; because
    /// Dictionary.Add is used, a second call would throw on the duplicate key.
    /// </summary>
    public void InitBuildingGDS()
    {
        building_infantrycamp.building_infantrycampFilter f1 = delegate(building_infantrycamp obj) {
                return true;
            };
        _troopBuildingProps.Add(TroopType.Infantry, new TroopProps<building_infantrycamp>("infantry", f1).Props);

        building_pikemancamp.building_pikemancampFilter f2 = delegate(building_pikemancamp obj) {
                return true;
            };
        _troopBuildingProps.Add(TroopType.PikeMan, new TroopProps<building_pikemancamp>("pikeman", f2).Props);

        building_cavalrycamp.building_cavalrycampFilter f3 = delegate(building_cavalrycamp obj) {
                return true;
            };
        _troopBuildingProps.Add(TroopType.Cavalry, new TroopProps<building_cavalrycamp>("cavalry", f3).Props);

        building_archercamp.building_archercampFilter f4 = delegate(building_archercamp obj) {
                return true;
            };
        _troopBuildingProps.Add(TroopType.Archer, new TroopProps<building_archercamp>("archer", f4).Props);

    }

    /// <summary>
    /// Copies each type's level table from the stored unit list into _availableTroops and sums
    /// every count into _availableTroopCount, so _unitList must already be set. Inner dictionaries
    /// are kept and overwritten level by level. Since GetLevelDic seeds all levels up to the
    /// maximum, every level is present, zero or not. Example: infantry {1:10, 2:5} and archer {1:3}
    /// give a total of 18.
    /// </summary>
    public void CalcAvailableTroops()
    {
        UInt64 troopCount = 0;

        if (_availableTroops == null) {
            _availableTroops = new Dictionary<TroopType, Dictionary<int, UInt64>>();
        }

        foreach (TroopType tp in Enum.GetValues(typeof(TroopType)))
        {
            if (tp == TroopType.None) {
                continue;
            }

            if (! _availableTroops.ContainsKey (tp)) {
                _availableTroops.Add (tp, new Dictionary<int,ulong> ());
            }

            foreach (var pair in LevelDic(tp)) {
                if (! _availableTroops[tp].ContainsKey(pair.Key)) {
                    _availableTroops[tp].Add(pair.Key, pair.Value);
                }
                else {
                    _availableTroops[tp][pair.Key] = pair.Value;
                }

                troopCount += pair.Value;
            }
        }
        _availableTroopCount = troopCount;
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }

    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener (ResponseId.UNIT_LIST, OnRpUnitList);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener (ResponseId.UNIT_LIST, OnRpUnitList);
    }

	public RpUnitList UnitList {
		get { return _unitList; }
	}

  


    /// <summary>
    /// Starts levels 1 to GetMaxTroopLevel(tp) at zero, then adds each server entry's quantity to
    /// its level, so repeated levels accumulate; a level outside that range has no key and the
    /// indexer throws.
    /// </summary>
    private Dictionary<int, ulong> GetLevelDic(TroopType tp, Unit unit)
    {
        Dictionary<int, ulong> result = new Dictionary<int, ulong>();

        for (int i = 1; i <= GetMaxTroopLevel(tp); ++i) {
            result.Add(i, 0);
        }

        foreach (var li in unit.LevelList) {
            result [(int)li.Level] += li.Quantity;
        }

        return result;
    }


    /// <summary>
    /// Highest level per type, filled lazily by GetMaxTroopLevel.
    /// </summary>
    Dictionary<TroopType, int> maxLevelDict = new Dictionary<TroopType, int>();

    private int GetMaxTroopLevel(TroopType tp)
    {
        int ret = -1;
        if (!maxLevelDict.TryGetValue(tp, out ret))
        {
            string troopName = tp.ToString();
            // On a cache miss, the predicate returns false for every row and only records the
            // highest troop_level whose troop_name matches the enum name ignoring case; the result
            // is cached even if nothing matched and it stayed -1.
            troop_stats.Find(o =>
            {
                if (!string.Equals(o.troop_name, troopName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                ret = Math.Max(ret, o.troop_level);
                return false;
            });

            maxLevelDict.Add(tp, ret);
        }

        Utils.Assert(ret >= 1);
        return ret;
    }

    /// <summary>
    /// Builds a fresh level table from the matching field of the stored unit list; None gives null.
    /// </summary>
    public Dictionary<int, UInt64> LevelDic(TroopType troopType)
    {
        switch (troopType) {
            case TroopType.Infantry:
                return GetLevelDic(troopType, _unitList.Infantry);

            case TroopType.PikeMan:
                return GetLevelDic(troopType, _unitList.Pikeman);

            case TroopType.Cavalry:
                return GetLevelDic(troopType, _unitList.Cavalry);

            case TroopType.Archer:
                return GetLevelDic(troopType, _unitList.Archer);
        }
        return null;
    }

    public UInt64 AvailableTroopCount {
        get {
            return _availableTroopCount;
        }
    }

    /// <summary>
    /// Available troops. Format:
    /// { type, {level, count} }
    /// </summary>
    /// <value>The available troops.</value>
    public Dictionary<TroopType, Dictionary<int, UInt64>> AvailableTroops {
        get {
            return _availableTroops;
        }
    }

    /// <summary>
    /// Troops at home plus those assigned to march teams.
    /// </summary>
    public UInt64 OwnedAllTroopCount {
        get { return AvailableTroopCount + App.ProxyMgr.MarchTeamProxy.AssingedTroopCount; }
    }

    /// <summary>
    /// 获取某兵种某等级的数量，包括已派出的数量（用于分兵上限）和训练中的数量
    /// </summary>
    public UInt64 GetOwnedTroopCount(TroopType type, int level)
    {
        // Generals and training jobs are matched against the lowercase type name, e.g. PikeMan
        // becomes "pikeman".
        String truopType = type.ToString().ToLower();
        // Throws if the type or level is absent; once a unit list has arrived, the table holds
        // levels 1 to the type's maximum.
        UInt64 availableTroop = _availableTroops[type][level];
        UInt64 inBattleTroop = 0;

        List<MarchTeam> teams = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam();
        foreach (MarchTeam team in teams)
        {
            foreach (proto_structs.General g in team.generalList)
            {
                if (g.unitType == truopType && g.unitLevel == level)
                {
                    inBattleTroop += g.unitQty;
                }
            }
        }

        UInt64 inTrainningQty = 0;
        foreach (JobVO job in App.ProxyMgr.JobProxy.TrainingJobs)
        {
            JobVO.TrainingJobArgs ja = job.TrainingArgs;
            if (ja.type == truopType && ja.level == level)
            {
                inTrainningQty += (UInt64)ja.quantity;
            }
        }

        // Example: 40 at home, 25 with generals in teams and 10 in training jobs give 75.
        return availableTroop + inBattleTroop + inTrainningQty;
    }

    /// <summary>
    /// Sums troopCap for each camp at its current level, finding the building by the lowercase type
    /// name plus "camp" (Cavalry gives "cavalrycamp"). A missing building, or a level without
    /// stats, adds nothing. The troop_capacity_additive buff is then added.
    /// </summary>
    public UInt64 TroopCapacity {
        get {
            UInt64 capacity = 0;
            foreach (var pair in _troopBuildingProps) {
                string buildingName = pair.Key.ToString() + "camp";
                buildingName = buildingName.ToLower();

                Building building = App.ProxyMgr.CityProxy.GetBuilding (b => b.name == buildingName);

                if (building != null) {
                    TroopBuildingProp props = null;
                    bool hasProp = pair.Value.TryGetValue ((int)building.level, out props);
                    if (hasProp) {
                        capacity += (UInt64)props.troopCap;
                    }
                }
            }
            UInt64 additiveCapacity = System.Convert.ToUInt64(App.ProxyMgr.BuffDataProxy.GetBuff("troop_capacity_additive"));
            return capacity + additiveCapacity;
        }
    }

    /// <summary>
    /// Capacity minus troops at home, in training jobs and assigned to marches. The early return
    /// keeps the unsigned subtraction from wrapping. Example: capacity 1000, home 600, training 100
    /// and assigned 200 leave 100; with 450 assigned the sum is 1150 and the result is 0.
    /// </summary>
    public UInt64 MaxTrainingNumber {
        get {
            UInt64 alivingTroopCount = AvailableTroopCount;
            int trainingCount = 0;
            foreach (var pair in App.ProxyMgr.JobProxy.Jobs) {
                if (pair.Value.Type == JobVO.JobType.Training) {
                    trainingCount += pair.Value.TrainingArgs.quantity;
                }
            }

            UInt64 comingTotalCount = alivingTroopCount + (UInt64)trainingCount + App.ProxyMgr.MarchTeamProxy.AssingedTroopCount;
            if (comingTotalCount > TroopCapacity) {
                return 0;
            }

            UInt64 leftCapacity = TroopCapacity - alivingTroopCount - (UInt64)trainingCount - App.ProxyMgr.MarchTeamProxy.AssingedTroopCount;
            return leftCapacity;
        }
    }

    /// <summary>
    /// 获取兵种的即时训练工作所需的钻石数
    /// </summary>
    /// <returns>The instant build ruby by product rate.</returns>
    /// <param name="troopStats">Troop stats.</param>
    /// <param name="troopCount">Troop count.</param>
    public int GetInstantTrainRuby(troop_stats troopStats, UInt64 troopCount) {
        // need_time times count, divided by 1000, gives the seconds passed on: need_time 3000 and
        // 20 troops give 60. Negative food is clamped to zero before pricing.
        float seconds = troopStats.need_time * (float)troopCount / 1000;
        float food = troopStats.need_food * (float)troopCount;
        if (food < 0)
            food = 0;
        return App.ProxyMgr.CityProxy.GetInstantBuildRubyByProductRate(seconds, App.ProxyMgr.BuffDataProxy.GetBuff("train_troop"), food, 0, 0);
    }

    /// <summary>
    /// Troops the city's food can pay for, by integer division: 1050 food at 100 per troop gives
    /// 10.
    /// </summary>
    public UInt64 GetAvailableTroopTrainingCount(troop_stats troopStats)
    {
        return (App.ProxyMgr.CityProxy.GetResourceULong (CityProxy.ResType.FOOD)) / (UInt64)troopStats.need_food;
    }

    /// <summary>
    /// Asks for the current city's unit list; OnRpUnitList handles UNIT_LIST responses.
    /// </summary>
    public void GetUnitList()
    {
        RqCity rq = RequestVO.Create<RqCity>();
        rq.cityId = App.ProxyMgr.CityProxy.city.id;
        App.SocketMgr.SendProto (RequestId.H_UNIT_LIST, rq.rqData.seqNum, rq, true);
    }

    public void TrainUnit(string type, int level, UInt64 qty)
    {
        RqTraining rq = RequestVO.Create<RqTraining>();
        rq.cityId = App.ProxyMgr.CityProxy.city.id;
        rq.level = level;
        rq.quantity = qty;
        rq.type = type;

        App.SocketMgr.SendProto (RequestId.H_TRAIN_UNIT, rq.rqData.seqNum, rq, true);
    }

    /// <summary>
    /// Same request body as TrainUnit, but sent as an instant training with an optional success
    /// callback.
    /// </summary>
    public void InstantTrainUnit(string type, int level, UInt64 qty, SocketMgr.SuccessCallback sc = null)
    {
        RqTraining rq = RequestVO.Create<RqTraining>();
        rq.cityId = App.ProxyMgr.CityProxy.city.id;
        rq.level = level;
        rq.quantity = qty;
        rq.type = type;
        App.SocketMgr.SendProto(RequestId.H_INSTANCE_TRAIN_UNIT, rq.rqData.seqNum, rq, true, sc);
    }

    public void DismissUnit(string type, int level, UInt64 qty, SocketMgr.SuccessCallback cb)
    {
        RqDismissUnit rq = RequestVO.Create <RqDismissUnit>();
        rq.cityId = App.ProxyMgr.CityProxy.city.id;
        rq.level = level;
        rq.quantity = qty;
        rq.type = type;

        App.SocketMgr.SendProto (RequestId.H_DISSMISS_UNIT, rq.rqData.seqNum, rq, true, cb);
    }


    /// <summary>
    /// The new list must be stored before CalcAvailableTroops reads it, and the event is posted
    /// only after the tables are rebuilt, so listeners see fresh counts.
    /// </summary>
    private void OnRpUnitList(object vo)
    {
        RpUnitList rp = vo as RpUnitList;

        _unitList = rp;

        CalcAvailableTroops();

        App.EventMgr.Post (EventId.UnitListReceived);
    }

    /// <summary>
    /// 获取兵营的兵种
    /// </summary>
    /// <returns>The troop type.</returns>
    /// <param name="buildingType">Building type.</param>
    public static string GetTroopType(string buildingType)
    {
        // Removes every "camp" in the name, so "archercamp" gives "archer"; GetBuildingType does
        // the reverse.
        return buildingType.Replace("camp", string.Empty);
    }

    /// <summary>
    /// 获取兵种的兵营类
    /// </summary>
    /// <returns>The building type.</returns>
    /// <param name="troopType">Troop type.</param>
    public static string GetBuildingType(string troopType)
    {
        return troopType + "camp";
    }

    /// <summary>
    /// The smaller of the food limit and the camp-and-capacity limit; Mathf.Min compares them as
    /// floats and the result is truncated to int.
    /// </summary>
    public int GetMaxCanTrainingTroopCount(troop_stats troopStat)
    {
        UInt64 troopTrainingCnt = GetAvailableTroopTrainingCount(troopStat);
        int capCnt = GetMaxCanTrainingTroopIgnoreFood (troopStat);
        return (int) (Mathf.Min(troopTrainingCnt, capCnt));
    }
    /// <summary>
    /// Finds the camp named after the troop plus "camp". Returns 0 if the camp is at level 0, or if
    /// its type or level has no camp stats. Otherwise returns trainCap capped by MaxTrainingNumber:
    /// trainCap 500 with 120 capacity left gives 120.
    /// </summary>
    public int GetMaxCanTrainingTroopIgnoreFood(troop_stats troopStat)
    {
        // 受兵营限制的训练数量
        Building cuurBuild = App.ProxyMgr.CityProxy.GetBuilding (obj => {
            return (obj.name == troopStat.troop_name + "camp");
        });
		if (cuurBuild.level == 0)
		{
			return 0;
		}

        Dictionary<TroopProxy.TroopType, Dictionary<int, TroopProxy.TroopBuildingProp>> buildingProps = App.ProxyMgr.TroopProxy.TroopBuildingProps;

        TroopProxy.TroopType troopType = TroopProxy.TroopNameToType (troopStat.troop_name);
		if (!buildingProps.ContainsKey(troopType))
		{
			return 0;
		}
        Dictionary<int, TroopProxy.TroopBuildingProp> camp = buildingProps [troopType];

		if (camp == null || !camp.ContainsKey((int)cuurBuild.level))
		{
			return 0;
		}

        int capCnt = Mathf.Min(camp[(int)cuurBuild.level].trainCap, (int)App.ProxyMgr.TroopProxy.MaxTrainingNumber);
        return capCnt;
    }

    public UInt64 GetMaxCanDismissTroopCount(string troopName, int level)
    {
        // The count at home for that level, taken from a fresh level table.
        var dict = LevelDic((TroopType)System.Enum.Parse(typeof(TroopType), troopName, true));
        return dict[level];
    }

    public int GetDismissFood(string troopName, int level, int count)
    {
        troop_stats stat = troop_stats.GetInstance (troopName, level);
        // Half the food cost of training that many, rounded down: need_food 30 and count 5 give
        // 75.
        return (int)Mathf.Floor(stat.need_food * count * 0.5f);
    }

    public string GetDi18nTroopName(string troopName, int level)
    {
        // Builds keys such as troop.archer_2.name.
        return DI18n.T("troop." + troopName + "_" + level + ".name");
    }

    /// <summary>
    /// 根据兵种的等级获取兵种的材质名
    /// </summary>
    /// <returns>The troop spritename.</returns>
    /// <param name="troopLevel">Troop level.</param>
    public static string GetTroopSpritename(int troopLevel)
    {
        // Level 3 gives "icon_troop_level3".
        return "icon_troop_level" + troopLevel;
    }
}
