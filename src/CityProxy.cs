/*
 * Holds the client's view of the player's city: the city record, a slot-keyed building table,
 * collection state for resource buildings and the defence wall's battle state. Server responses
 * registered in DoInit seed these tables and then post events so views can refresh, while wall
 * state arrives through the event manager. Most queries read _bdlist_dict, so they expect a
 * building list to have arrived first. Resource amounts are worked out locally from each
 * ResBuilding's stored value, its lastUpdatedAt and the production rates in config. Upgrade,
 * gather and instant-build cost helpers turn this state into socket requests or ruby prices.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using proto_structs;
using common;
using GDSKit;

public class CityProxy : Proxy, EventKit.IEventListener
{
	public CityProxy() : base(){}
	
	/// <summary>
	/// Replaced whole by SeedCity on each CITY response and set to null by DoDestroy.
	/// </summary>
	private RpCity _city;
	/// <summary>
	/// Slot-keyed building table; it stays null until the first building list arrives and becomes a
	/// new dictionary on every list, so methods that index it before then throw.
	/// </summary>
	private Dictionary<uint, Building> _bdlist_dict=null;
	/// <summary>
	/// Filled from the buildingInfo asset on the first GetBuildingDisplayVO call and kept for the
	/// proxy's lifetime.
	/// </summary>
	private Dictionary<string, BuildingInfoDisplayVO> _buildingDisplayVO;
	/// <summary>
	/// The key is slotID.
	/// </summary>
	private Dictionary<uint, ResBuilding> resBldDict = new Dictionary<uint, ResBuilding>();
	/// <summary>
	/// The city wall as the battle's wall events left it; cleared when the own city's battle ends.
	/// </summary>
	private bool _wallCollapsed = false;
	/// <summary>
	/// Per-piece damage values from the last DefenceWallDamaged event, or null when none has come
	/// or the battle has ended.
	/// </summary>
	private float[] _wallDamage = null;

	public enum ResType {NONE, SILVER, FOOD, WOOD, WORK}
	/// <summary>
	/// Floor, per hour, applied to each production rate in GetInstantBuildRubyByProductRate, so a
	/// zero rate never becomes a divisor.
	/// </summary>
	public int MIN_RESOURCE_PRODUCT_RATE = 18000;

	public BuildingInfoDisplayVO GetBuildingDisplayVO(string name)
	{
		// On first use this parses the buildingInfo JSON list into a name-keyed cache and unloads
		// the asset; later calls only read the cache. An unknown name returns null, a missing
		// asset throws, and a name repeated in the JSON makes Add throw.
		if (_buildingDisplayVO == null)
		{
            var displayText = App.ResMgr.LoadSync<TextAsset>("buildingInfo");
			if (displayText != null)
			{
				_buildingDisplayVO = new Dictionary<string, BuildingInfoDisplayVO>();
				var voList = JsonConvert.DeserializeObject<List<BuildingInfoDisplayVO>>(displayText.text);
				
				for(int i = 0; i < voList.Count; i++)
				{
					_buildingDisplayVO.Add(voList[i].name, voList[i]);
				}

                App.ResMgr.Unload("buildingInfo", typeof(TextAsset));
			}
			else
			{
				throw new UnityException("Config/buildingInfo is not exist.");
			}
		}
		
		if (_buildingDisplayVO.ContainsKey(name))
		{
			return _buildingDisplayVO[name];
		}
		return null;
	}
	
	public override void DoInit()
	{
		// Only logs errors for missing config rows; initialisation goes on.
		CheckBuildingTypes();
		RegisterListeners();
	}
	
	public override void DoDestroy()
	{
		UnRegisterListeners();
		_city = null;
	}
	
	public RpCity city{
		get{return _city;}
	}
	
	public void SeedCity(RpCity city)
	{
		_city = city;
	}

	public Dictionary<uint, Building> bdlist{
		get{return _bdlist_dict;}
	}

	// For debugging. Check if building type names used in the program are legal.
	void CheckBuildingTypes()
	{
		// Casts each value 0 through 17 to BuildingType and checks that its lowercased name has a
		// level-1 row in the city building table.
		for (int e = 0; e < 18; ++e)
		{
			string bldName = ((BuildingType)e).ToString().ToLower();
			var gdsCityBld = city_building.GetInstance(bldName, 1);
			if (gdsCityBld == null)
			{
				Debug.LogError(bldName + " does not occur in city_building.csv");
			}
		}
	}

	private void OnJobInfo(object rp)
	{
		RpJobInfo jif = rp as RpJobInfo;
	}

	public void RegisterListeners()
	{
		App.SocketMgr.AddListener(ResponseId.CITY, OnRqCity);
		App.SocketMgr.AddListener(ResponseId.BUILDING_LIST, OnRqBuildingList);
		App.SocketMgr.AddListener(ResponseId.JOB_INFO, OnJobInfo);
		App.SocketMgr.AddListener(ResponseId.RES_BUILDING_LIST, OnRqResBuildingList);
		App.EventMgr.Register(EventId.DefenceWallDamaged, this);
		App.EventMgr.Register(EventId.DefenceWallCollapsed, this);
		App.EventMgr.Register(EventId.DefenceWallRecovered, this);
		App.EventMgr.Register(EventId.SelfCityBattleEnded, this);

	}
	
	public void UnRegisterListeners()
	{
		App.SocketMgr.RmListener(ResponseId.CITY, OnRqCity);
		App.SocketMgr.RmListener(ResponseId.BUILDING_LIST, OnRqBuildingList);
		App.SocketMgr.RmListener(ResponseId.JOB_INFO, OnJobInfo);
		App.SocketMgr.RmListener(ResponseId.RES_BUILDING_LIST, OnRqResBuildingList);
		App.EventMgr.Remove(EventId.DefenceWallDamaged, this);
		App.EventMgr.Remove(EventId.DefenceWallCollapsed, this);
		App.EventMgr.Remove(EventId.DefenceWallRecovered, this);
		App.EventMgr.Remove(EventId.SelfCityBattleEnded, this);

		
	}
	
	private void OnRqCity(object rp)
	{
		RpCity city = rp as RpCity;
		if (city != null) 
		{
			SeedCity(city);
			// Both events are posted after the city is stored, so listeners that read city already
			// see the new record.
			App.EventMgr.Post(EventId.CityReceived, null);
			App.EventMgr.Post(EventId.MarchTeamsReceived, null);
		}
	}

	private void OnRqBuildingList(object rp)
	{
		RpBuildingList rpBuilding = rp as RpBuildingList;
		if (rpBuilding != null) 
		{
			SeedBuilidingList(rpBuilding);
			App.EventMgr.Post(EventId.BuildingListReceived, null);

		}
	}
    public void OnRqResBuildingList(object rp)
    {
        RpResBuildingList resBuildList = rp as RpResBuildingList;
		// Merges into resBldDict instead of replacing it, so slots missing from a later list keep
		// their previous entry.
		foreach (ResBuilding resBuild in resBuildList.resBuildingList) {
			if (resBldDict.ContainsKey(resBuild.slot)) {
	            resBldDict[resBuild.slot] = resBuild;
			} else {
				// 开分城后，出现ResBuilding数据服务器返回两次，所以加客户端保护。
				resBldDict.Add(resBuild.slot, resBuild);
			}
		}
        App.EventMgr.Post(EventId.ResBuildingUpdated, null);
        
    }
	public JobVO GetBuildingJob(uint slot)
	{
		// Scans every job and returns the first building job whose slot id equals slot. Jobs with
		// empty args are logged and skipped, because no slot can be read from them. Returns null
		// when nothing matches.
		Dictionary<string, JobVO> Jobs = App.ProxyMgr.JobProxy.Jobs; 
		foreach (var job in Jobs.Values)
		{
			if (!JobProxy.IsBuildingJob(job.Type))
			{
				continue;
			}
			else if (job.JobData.args == string.Empty)
			{
				Debug.LogError("GetBuildingJob  job.JobData.args ==  ");
				continue;
			}
			else
			{
				uint newslot = job.GetSlotId();
				if(newslot == slot)
				{
					return job;
				}
			}
		}
		
		return null;
	}

	public static bool IsCampBuilding(string buildingName)
	{
		// Compares against lowercased enum names with exact equality, so the caller must pass a
		// name that is already lowercase.
		return 
			buildingName == BuildingType.InfantryCamp.ToString().ToLower() ||
			buildingName == BuildingType.CavalryCamp.ToString().ToLower() ||
			buildingName == BuildingType.ArcherCamp.ToString().ToLower() ||
			buildingName == BuildingType.PikemanCamp.ToString().ToLower();
	}

	public bool IsInBuilding(uint slot)
	{
		JobVO job =  GetBuildingJob(slot);
		return (job != null);
	}

	/// <summary>
	/// A building that carries an effect is shown in its completed form, which the effect names.
	/// </summary>
	public static string GetCompletedBuildingName(Building b)
	{
		return b.effect;
	}

	/// <summary>
	/// Names starting with "wood" (wood, woods, wood_2...) all use the one "woods" model.
	/// </summary>
	public static bool isWoodLike(string name)
	{
		return name != null && name.ToLower().StartsWith("wood");
	}

	public void OnEvent(EventId eventId, object param)
	{
		// Only the four registered wall and battle events change state. DefenceWallDamaged
		// replaces the whole damage array, and a param that is not a float[] sets it to null.
		switch (eventId)
		{
		case EventId.DefenceWallDamaged:
			_wallDamage = param as float[];
			break;
		case EventId.DefenceWallCollapsed:
			_wallCollapsed = true;
			break;
		case EventId.DefenceWallRecovered:
			_wallCollapsed = false;
			break;
		case EventId.SelfCityBattleEnded:
			_wallCollapsed = false;
			_wallDamage = null;
			break;
		}
	}

	public bool GetIsWallCollapsed()
	{
		return _wallCollapsed;
	}

	/// <summary>
	/// True when any of the five front pieces has damage.
	/// </summary>
	public bool IsWallDamaged()
	{
		if (_wallDamage == null)
			return false;
		foreach (float d in _wallDamage)
		{
			if (d > 0f)
				return true;
		}
		return false;
	}

	public float[] GetWallDamage()
	{
		return _wallDamage;
	}

	
	//计算出这个_buildingList用于建筑升级的数据查询
	public void SeedBuilidingList(RpBuildingList bdList)
	{
		// A new dictionary each time, so entries from an earlier list never survive; a slot
		// repeated within one list makes Add throw.
		_bdlist_dict=new Dictionary<uint, Building>();
		for(int e = 0;e < bdList.buildingList.Count;e++)
		{
			_bdlist_dict.Add(bdList.buildingList[e].slot,bdList.buildingList[e]);
			if(IsInBuilding(bdList.buildingList[e].slot))
			{
			
			}
		}
                    
		// Every city block without a server building gets a placeholder with an empty id, level 0
		// and the first name listed for that block, so every block slot is present in the table.
		List<city_block> cityBolcks = city_block.Find((cb)=>{return true;});
		foreach(city_block cityBlock in cityBolcks) 
		{
			if(!_bdlist_dict.ContainsKey((uint)cityBlock.block))
			{
				city_block fildCityBlock = App.GDSMgr.Getcity_block(cityBlock.block);
				_bdlist_dict.Add((uint)cityBlock.block, new Building(){id = string.Empty, level = 0, name = fildCityBlock.building[0], slot=(uint)cityBlock.block});
			}
		}
		
		
	}

	//直接得到所需建筑的最大等级
	public Building MaxSelfBuildingLevel(string name)
	{
		Building building = null;
		// Starting at -1 lets level-0 placeholders be returned too; when levels are equal, the
		// first entry met in dictionary order wins.
		int maxLevel = -1;
		// Names that belong to the outer city are answered from the outer city currently shown,
		// not from _bdlist_dict.
		if(App.ProxyMgr.OuterCityProxy.IsBuildNameInOuterCity(name))
		{
			return App.ProxyMgr.OuterCityProxy.GetBuildingByOuterCityIndexAndName(OuterCityView.Current.outerCityIndex, name);
		}
		
		foreach(KeyValuePair<uint, Building> pair in _bdlist_dict) 
		{
			if(pair.Value.name == name)
			{
				int buildingLeveL = Convert.ToInt32(pair.Value.level);
				if(buildingLeveL > maxLevel)
				{
					maxLevel = buildingLeveL;
					building = pair.Value;
				}
			}
		}

	
		return building;
	}

	public Building MaxSelfBuildingLevel(BuildingType type)
	{
		return MaxSelfBuildingLevel(type.ToString().ToLower());
	}

	//根据建筑的slot得到建筑的VO.
	public Building GetBuilding(uint slotId)
	{
		if(bdlist.ContainsKey(slotId))
		{
			return bdlist[slotId];

		}
		return null;
	}
	
	//根据建筑的name得到建筑的VO.
	public Building GetBuilding(string name)
	{        
		// Only the argument is lowercased, so stored names must already be lowercase to match; the
		// first match in dictionary order is returned.
		return App.ProxyMgr.CityProxy.GetBuilding((Building b) =>
		                                                {
															return b.name == name.ToLower();
		});
	}
	
	public Building GetBuilding(Predicate<Building> bdPredict) 
	{
		// When no building list has arrived yet, this returns null instead of throwing.
		if(bdlist == null) return null;
		foreach (Building bd in bdlist.Values) 
		{
			if (bdPredict(bd)) 
			{
				return bd;
			}
		}
		return null;
	}

	//发送二级协议要求城池升级.
	public void UpgradeBuilding(uint slot , SocketMgr.SuccessCallback successCallback = null , SocketMgr.FailCallbak failCallback = null)
	{
		RqBuilding rq = RequestVO.Create<RqBuilding>();
		
		// cityPosition is filled only for outer-city slots. The slot must exist in _bdlist_dict,
		// or the indexer below throws.
		if(OuterCityProxy.IsSlotInOuterCity(slot))
		{
			rq.cityPosition = OuterCityView.Current.outerCityIndex;
		}
		
		rq.slot = slot;
		rq.cityId = _city.id;
		rq.buildingId = _bdlist_dict[slot].id;
		App.SocketMgr.SendProto(common.RequestId.H_PUT_UPGRADE_BUILDING,
		                        rq.rqData.seqNum,
		                        rq,
		                        true,
		                        successCallback,
		                        failCallback
		                        );
	}

	public void InstanceUpgradeBuilding(uint slot, SocketMgr.SuccessCallback successCallback = null , SocketMgr.FailCallbak failCallback = null)
	{
		// Builds the same request as UpgradeBuilding; the only difference is the instant-upgrade
		// request id.
		RqBuilding rq = RequestVO.Create<RqBuilding>();

		if(OuterCityProxy.IsSlotInOuterCity(slot))
		{
			rq.cityPosition = OuterCityView.Current.outerCityIndex;
		}

		rq.slot = slot;
		rq.cityId = _city.id;
		rq.buildingId = _bdlist_dict[slot].id;
		App.SocketMgr.SendProto(common.RequestId.H_INSTANCE_UPGRADE_BUILDING,
		                        rq.rqData.seqNum,
		                        rq,
		                        true,
		                        successCallback,
		                        failCallback
		                        );
	}

	public bool IsUnderProtection(bool isNewbieProtection)
	{
		// Without newbie protection, any defenseUntil in the future counts. With it, the city
		// counts as protected only if defenseUntil lies within 5 of createAt plus the configured
		// new_player_protection_time and is still in the future. Example: createAt 1000 and
		// protection 500 give 1500; defenseUntil 1503 passes the window, while 1510 returns false.
		long currTime = Convert.ToInt64(App.ProxyMgr.ApplicationProxy.CurrentServerTime);

		if (!isNewbieProtection)
		{
			return currTime < city.defenseUntil;
		}
		
		long protectionTime = long.Parse(GDSKit.parameter.GetInstance("new_player_protection_time").parameter_value);
		long gameEnrolledTime = protectionTime + App.ProxyMgr.PlayerProxy.player.createAt;
		
		// GM might change defenseUntil so that there is subtle difference between gameEnrolledTime and defenseUntil.
		int toleranceMs = 5;
		if(city.defenseUntil >= gameEnrolledTime - toleranceMs && city.defenseUntil <= gameEnrolledTime + toleranceMs)
		{
			return currTime < city.defenseUntil;
		}
		else
		{
			return false;
		}
	}

	public ulong GetResource(CityProxy.ResType t) {
		// Only silver, wood and food can be read; NONE and WORK throw.
		switch (t) {
		case ResType.SILVER:
			return city.silver;
		case ResType.WOOD:
			return city.wood;
		case ResType.FOOD:
			return city.food;
		default:
			throw new System.Exception();
		}
	}
	public ulong GetResourceULong(CityProxy.ResType t) {
		switch (t) {
		case ResType.SILVER:
			return city.silver;
		case ResType.WOOD:
			return city.wood;
		case ResType.FOOD:
			return city.food;
		default:
			throw new System.Exception();
		}
	}
	

	// Get Resource Storage Capacity
	public ulong GetResourceCapacity(CityProxy.ResType t) {
		// Sums the own-city limits of every storehouse, with level 0 looked up as level -1 in the
		// storehouse table. It then adds the flat buff, scales by 1 + percent buff and rounds up.
		// Example: limits 1000 and 500, flat buff 100 and percent 0.2 give ceil(1600 × 1.2) =
		// 1920.
		int ownCityCapacity = 0;
		foreach (KeyValuePair<uint, Building> kvp in _bdlist_dict) {
			if (kvp.Value.level >= 0 && "storehouse" == kvp.Value.name) {
				int level = (kvp.Value.level == 0) ? -1 : (int)kvp.Value.level;
				var storehouse = building_storehouse.GetInstance(level);
				switch (t) {
				case ResType.SILVER:
					ownCityCapacity += storehouse.own_silverlimit;
					break;
				case ResType.WOOD:
					ownCityCapacity += storehouse.own_woodlimit;
					break;
				case ResType.FOOD:
					ownCityCapacity += storehouse.own_foodlimit;
					break;
				
				default:
					throw new System.Exception();
				}
			}
		}
		
		int additiveBuff = App.ProxyMgr.BuffDataProxy.GetResourceCapacityAdditiveBuff(t);
		double percentBuff =  App.ProxyMgr.BuffDataProxy.GetResourceCapacityBuff(t);
		return (ulong) Math.Ceiling((ownCityCapacity + additiveBuff) * (1 + percentBuff));
	}
	
	public static bool IsResearchCenter(Building b)
	{
		return b.name == "researchcenter";
	}
	public static bool IsResBuilding(Building b) {
		return ResType.NONE != GetResType(b);
	}
	public static ResType GetResType(Building b) {
		// Main and secondary farm, home and logging camp names map to their resource; every other
		// name gives NONE.
		switch (b.name) {
		case "farm":
		case "secondary_farm":
			return ResType.FOOD;
		case "home":
		case "secondary_home":
			return ResType.SILVER;
		case "loggingcamp":
		case "secondary_loggingcamp":
			return ResType.WOOD;
		default:
			return ResType.NONE;
		}
	}
	private int CalculateResNumber(long serverTime, long lastUpdate, float rate) {
		// The amount produced between lastUpdate and serverTime, floored. A lastUpdate later than
		// serverTime gives 0 instead of a negative count. Example: rate 0.5 over 301 time units
		// gives 150.
		return Math.Max(0, (int) Math.Floor(rate * (serverTime - lastUpdate)));
	}
	private float GetResRate(Building b) {
		int level = (int) b.level;
		// Level 0 produces nothing. Otherwise the table rate for the level is divided by 3600 and
		// scaled by 1 + the produce buff, and a non-resource building throws. Example: food_rate
		// 3600 with a 0.5 buff gives 1.5.
		if (level <= 0) {
			return 0.0f;
		}
		float rate = 0.0f;
		double bufferRate = 0.0;
		switch (GetResType(b)) {
		case ResType.FOOD:
			var farmInfo = building_farm.GetInstance(level);
			rate = farmInfo.food_rate;
			bufferRate = App.ProxyMgr.BuffDataProxy.GetResourceProduceBuff(ResType.FOOD);
			break;
		case ResType.SILVER:
			var homeInfo = building_home.GetInstance(level);
			rate = homeInfo.silver_rate;
			bufferRate = App.ProxyMgr.BuffDataProxy.GetResourceProduceBuff(ResType.SILVER);
			break;
		case ResType.WOOD:
			var loggingcampInfo = building_loggingcamp.GetInstance(level);
			rate = loggingcampInfo.wood_rate;
			bufferRate = App.ProxyMgr.BuffDataProxy.GetResourceProduceBuff(ResType.WOOD);
			break;
		default:
			throw new System.Exception();
		}
		return (float) (rate * (bufferRate + 1.0) / (3600.0));
	}
	public int GetCollectCapacity(uint slot) {
		// The indexer throws for an unknown slot. Capacity is (table collect limit + flat buff) ×
		// (1 + percent buff), rounded up; for example, 1000 + 200 with 0.1 gives 1320. Level 0 and
		// non-resource buildings give 0.
		Building b = _bdlist_dict[slot];
		int level = (int) b.level;
		if (level <= 0) {
			return 0;
		}
		ResType type = GetResType(b);
		int additiveBuffer = App.ProxyMgr.BuffDataProxy.GetResourceCollectCapAdditiveBuff(type);
		double buffCaptiBuffer = App.ProxyMgr.BuffDataProxy.GetResourceCollectCapBuff(type);
		switch (type) {
		case ResType.FOOD:
			int foodCap = building_farm.GetInstance(level).food_collectlimit;
			return (int) Math.Ceiling((foodCap + additiveBuffer) * (1 + buffCaptiBuffer));
		case ResType.SILVER:
			int silverCap = building_home.GetInstance(level).silver_collectlimit;
			return (int) Math.Ceiling((silverCap + additiveBuffer) * (1 + buffCaptiBuffer));
		case ResType.WOOD:
			int woodCap = building_loggingcamp.GetInstance(level).wood_collectlimit;
			return (int) Math.Ceiling((woodCap + additiveBuffer) * (1 + buffCaptiBuffer));
		default:
			return 0;
		}
	}
	public int GetResCollectable(uint slot) {
		Building b = null;
		ResBuilding rb = null;
		// Needs both a built resource building and its ResBuilding record, or it returns 0. It
		// adds the amount produced since lastUpdatedAt to the stored value and caps the total at
		// the collect capacity: a value of 100 plus 200 produced, against a cap of 250, returns
		// 250.
		_bdlist_dict.TryGetValue(slot, out b);

		if (b == null || b.level <= 0 || !IsResBuilding(b)) {
			return 0;
		}
		resBldDict.TryGetValue(slot, out rb);
		if(rb == null) {
			return 0;
		}

		long serverTime = (long) App.ProxyMgr.ApplicationProxy.CurrentServerTime;
		int newNumber = CalculateResNumber(serverTime, rb.lastUpdatedAt, GetResRate(b));
		ulong totalNumber = rb.value + (ulong) newNumber;
		ulong capacity = (ulong) GetCollectCapacity(slot);
		if (totalNumber >= capacity) {
			return (int) capacity;
		} else {
			return (int) totalNumber;
		}
	}
	public int GetResCollectableOfType(CityProxy.ResType t) {
		int result = 0;
		foreach (KeyValuePair<uint, Building> kvp in _bdlist_dict) {
			if (GetResType(kvp.Value) == t) {
				result += GetResCollectable(kvp.Key);
			}
		}
		return result;
	}
	public int GetResCollectCapacityOfType(CityProxy.ResType t) {
		int result = 0;
		foreach (KeyValuePair<uint, Building> kvp in _bdlist_dict) {
			if (GetResType(kvp.Value) == t) {
				result += GetCollectCapacity(kvp.Key);
			}
		}
		return result;
	}
	public float GetProductRateOfType(CityProxy.ResType t) {
		// The sum uses the same time unit as GetResRate; GetInstantBuildRubyByProductRate
		// multiplies it by 3600.
		float rate = 0;
		foreach (KeyValuePair<uint, Building> kvp in _bdlist_dict) {
			if (GetResType(kvp.Value) == t) {
				rate += GetResRate(kvp.Value);
			}
		}
		return rate;
	}
	public void CollectRes(uint slot, SocketMgr.SuccessCallback successCallback) {
		Building b = _bdlist_dict[slot];
		// The assert fires for a non-resource slot. Nothing is sent when the locally computed
		// amount is 0, so the server is asked only when the client expects a gain.
		Utils.Assert(IsResBuilding(b), "Try to collect resource in a not-resource-building.");
		if (GetResCollectable(slot) <= 0) {
			return;
		}
		RqBuilding rq = RequestVO.Create<RqBuilding>();
		rq.slot = slot;
		rq.cityId = _city.id;
		rq.buildingId = b.id;
		App.SocketMgr.SendProto(RequestId.H_GATHER_RES, rq.rqData.seqNum, rq, true, successCallback);
	}
	
	public void CollectAll(int cityPos, SocketMgr.SuccessCallback successCallback) {
		// Gathers from all buildings in one request. The building id is left empty and slot is 0,
		// and cityPos fills cityPosition as the outer-city upgrades do.
		RqBuilding rq = RequestVO.Create<RqBuilding>();
		rq.cityId = _city.id;//当前城池的Id
		rq.cityPosition = cityPos;
		rq.buildingId = String.Empty;
		rq.slot = 0;
		App.SocketMgr.SendProto(RequestId.H_GATHER_RES_ALL, rq.rqData.seqNum, rq, true, successCallback);
	}

	public double DiscountFactor(int orgGold) 
	{
		// Falls as orgGold grows and never drops below 0.5, which is reached at orgGold 50000.
		// Example: orgGold 10000 gives 50000 / 60000 ≈ 0.833.
		return Math.Max(0.5, 50000d / ((double)(50000 + orgGold)));
	}

	public int GetInstantBuildRubyByProductRate(
		float timeNeeded,
	    double timeBuff,
		float foodNeeded,
		float woodNeeded,
		float silverNeeded)
	{
		// Each summed rate goes back to per hour through × 3600 and is raised to
		// MIN_RESOURCE_PRODUCT_RATE if lower. Time costs 80 rubies per 3600 of buffed time, and
		// each resource costs 80 rubies per hour of production it equals. The sum is then
		// discounted. Example: 3600 time with no buff plus 18000 food at the floor rate give 80 +
		// 80 = 160, and ceil(160 × 50000/50160) = 160.
		double foodSec = App.ProxyMgr.CityProxy.GetProductRateOfType(CityProxy.ResType.FOOD) * 3600d;
		if (foodSec < MIN_RESOURCE_PRODUCT_RATE) {
			foodSec = MIN_RESOURCE_PRODUCT_RATE;
		}
		double woodSec = App.ProxyMgr.CityProxy.GetProductRateOfType(CityProxy.ResType.WOOD) * 3600d;
		if (woodSec < MIN_RESOURCE_PRODUCT_RATE) {
			woodSec = MIN_RESOURCE_PRODUCT_RATE;
		}
		double silverSec = App.ProxyMgr.CityProxy.GetProductRateOfType(CityProxy.ResType.SILVER) * 3600d;
		if (silverSec < MIN_RESOURCE_PRODUCT_RATE) {
			silverSec = MIN_RESOURCE_PRODUCT_RATE;
		}

		double rubyPerHour = 80d;
		int timeRubyCost = (int)Math.Ceiling((timeNeeded / (1 + timeBuff)) * rubyPerHour / 3600);
		int resourceRubyCost = (int)Math.Ceiling(foodNeeded * rubyPerHour / foodSec 
		                                         + woodNeeded * rubyPerHour / woodSec
		                                         + silverNeeded * rubyPerHour / silverSec);
		int initRubyCost = timeRubyCost + resourceRubyCost;
		return (int)Math.Ceiling(initRubyCost * DiscountFactor(initRubyCost));
	}

	public int GetInstantBuildRuby(string buildingName, int nextLv)
	{
		// Reads the config row for the next level and passes need_time divided by 1000, together
		// with the build buff, as the time inputs.
		var cb = App.GDSMgr.Getcity_building(buildingName, nextLv);
		return GetInstantBuildRubyByProductRate((cb.need_time / 1000), 
		                                        App.ProxyMgr.BuffDataProxy.GetBuff("build"),
		                                        cb.need_food,
		                                        cb.need_wood,
		                                        cb.need_silver
		                                        );
	}

	public static bool IsRallypoint(Building b)
	{
		return b.name == "rallypoint";
	}
	public static bool IsReinforce(Building b)
	{
		return b.name =="reinforce";
	}
	public building_market getMarketGDSInfo(int level = 0)
	{
		// Level 0 means the market's current level from the building table; without a market
		// building the lookup returns null and reading its level throws.
		if(level == 0)
		{
			level = (int)GetBuilding(BuildingType.Market.ToString()).level;
		}
		building_market res = App.GDSMgr.Getbuilding_market(level);
		return res;
	}

	private void getTransportTimeDone(List<Coord> coords, string key)
	{
		// Path callback. The march time comes from the number of path coordinates and a throwaway
		// team with speed 50, and the formatted time string is posted for listeners.
		int dist = coords.Count;
		
		MarchTeam fakeTeam = new MarchTeam();
		fakeTeam.speed = 50l;
		string time = App.ProxyMgr.MarchTeamProxy.GetMarchTime(dist, fakeTeam,
		                                                       MarchType.TRANSPORT_MARCH, MarchSubType.RES_GATHER_MARCH,
		                                                       true);
		
		// send event data
		App.EventMgr.Post(EventId.AllianceTransportTimeEnd,
		                  time);
	}

	public void getTransportTime(Coord dest)
	{
		// Starts a path search from this city's coordinate; the result comes back only through the
		// AllianceTransportTimeEnd event.
		App.ProxyMgr.MapProxy.StartCalcNewPath(this.city.Coord(),
		                                       dest,
		                                       getTransportTimeDone,
		                                       null);


	}

	/// <summary>
	/// Determines whether this instance is market and rallypoint actived.
	/// </summary>
	/// <returns><c>true</c> if this instance is market and rallypoint actived; otherwise, <c>false</c>.</returns>
	public bool isMarketAndRallypointActived()
	{
		// Depends only on alliance membership; no market or rally point building is checked.
		return App.ProxyMgr.PlayerProxy.player.alreadyJoinedAlliance;
	}

	public bool IsBuildingUpgradable(uint slot)
	{
		// Returns false for an unknown slot, a building whose function is not yet available, any
		// existing job of the slot's job type, a running building job on the slot, or a level of
		// 25 or more. Otherwise the requirement check for the next level decides.
		Building bVO = App.ProxyMgr.CityProxy.GetBuilding(slot);

		if(bVO != null)
		{                
			if(AppEnv.BuildingFunctionNotAviYet(bVO.name))
			{
				return false;
			}
			
			JobVO.JobType type = OuterCityProxy.GetSlotJobType(slot);
			foreach(var pair in App.ProxyMgr.JobProxy.Jobs)
			{
				if(pair.Value.Type == type)
				{
					return false;
				}
			}
			
			if(App.ProxyMgr.CityProxy.IsInBuilding(slot))
			{
				return false;
			}
			
			if(bVO.level < 25)
			{
				RequirementProxy.CheckResult checkRes = App.ProxyMgr.RequirementProxy.CheckBuildingReq(bVO.name, (int)bVO.level + 1);
				return checkRes.isOk;
			}
		}
		return false;
	}
}
