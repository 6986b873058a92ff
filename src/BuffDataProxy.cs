/*
 * Collects numeric buff bonuses from game-table rows, VIP level, nobility rank, city buildings,
 * research, general illustrations and captured fortresses into seven BuffDataCluster instances,
 * and answers queries by summing all of them. Each source has its own cluster, so an event clears
 * and rebuilds only that source's cluster and leaves the others alone. Every write goes through
 * AppendBuff and DoAppendBuff, where a filter string can send the value to a special handler
 * instead of straight into the cluster. Lookups are string arrays whose first element is an
 * attribute key and whose later elements narrow it by troop, condition or resource. DoInit must
 * run before any event or query, because it creates the clusters and registers the handlers.
 */
using System;
using System.Collections.Generic;

public class BuffDataProxy : Proxy, EventKit.IEventListener {
	/// <summary>
	/// Used as the catch-all value in a key part, as the default troop and condition in queries,
	/// and as the root passed to every cluster.
	/// </summary>
	public const string WILDCARD = "[*]";
	public const string BUILDING_SPEED = "build";
	public const string RESEARCH_SPEED = "research";
	public const string MARCH_SPEED = "march_speed";
	public const string MARCH_SPEED_OTHER_CAMP = "march_speed_other_camp";
	public const string GATHER_SPEED = "gather_speed";
    public const string TRAINING_SPEED = "train_troop";
    public const string TROOP_CAPACITY_ADDITIVE = "troop_capacity_additive";
    public const string CITYWALL_HP_ADDITIVE = "citywall_hp_additive";

	public const string TROOP_ATTACK = "attack";
	public const string TROOP_DEFENCE = "defense";
	public const string TROOP_LIFE = "life";
	public const string TROOP_ATTACK_SPEED = "attack_speed";
	public const string TROOP_MOVE_SPEED = "speed";
	public const string TROOP_RANGE = "range";
	public const string TROOP_LOAD = "load";
	public const string GENERAL_LEADERSHIP_ADDITIVE = "general_leadership_additive";
    

	public const string RESOURCE_PRODUCE = "resource_produce";
	public const string RESOURCE_CAPACITY = "resource_capacity";
	public const string RESOURCE_CAPACITY_ADDITIVE = "resource_capacity_additive";
	public const string RESOURCE_COLLECT_CAPACITY = "resource_collect_capacity";
	public const string RESOURCE_COLLECT_CAPACITY_ADDITIVE = "resource_collect_capacity_additive";
	public const string RESOURCE_PROTECT = "resource_protect";
	public const string RESOURCE_PROTECT_ADDITIVE = "resource_protect_additive";

	public const string FOOD = "food";
	public const string WOOD = "wood";
	public const string SILVER = "silver";
	public const string INFANTRY = "infantry";
	public const string PIKEMAN = "pikeman";
	public const string CAVALRY = "cavalry";
	public const string ARCHER = "archer";

	public const string NEITHER = "neither";
	public const string SIEGE = "siege";
	public const string CASTLE_DEFENCING = "castle_defencing";
	public const string PVE_RAIDING = "pve_raiding";
	public const string RESOURCE_GATHERING = "resource_gathering";

	public const string FRONT_FORTRESS_RAID = "front_fortress_raid";
	

	/// <summary>
	/// Maps a filter string to a handler that replaces the plain cluster append; only the two
	/// building-tier filters are registered, in DoInit.
	/// </summary>
	private Dictionary<string, Action<BuffDataCluster, double, string[]>> specialBuffHandlers;
	private BuffDataCluster[] dataClusters;
	private BuffDataCluster playerCluster;
	private BuffDataCluster cityCluster;
	private BuffDataCluster staticCluster;
	private BuffDataCluster researchCluster;
	private BuffDataCluster illustrationCluster;
	private BuffDataCluster itemCluster;
	private BuffDataCluster fortressCluster;
	/// <summary>
	/// Squad-composition buffs from research, grouped by the attribute they affect; filled only in
	/// AddAllResearchBuff and read only by GetSquadAttrInteractionBuff.
	/// </summary>
	private Dictionary<string, List<GDSKit.march_team_buff>> squadInteractionBuffs;
	/// <summary>
	/// Keyed by the target ids in march_team_buff rows (1 to 5); an id outside this range throws
	/// KeyNotFoundException in GetSquadAttrInteractionBuff.
	/// </summary>
	private Dictionary<int, string> interactionMap = new Dictionary<int, string> {
		{1, INFANTRY},
		{2, PIKEMAN},
		{3, CAVALRY},
		{4, ARCHER},
		{5, WILDCARD},
	};
	/// <summary>
	/// Translates a table's numeric target id into a key part, with 0 meaning any troop; ids
	/// outside 0 to 4 throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<int, string> buffTargetIdMapping = new Dictionary<int, string> {
		{0, WILDCARD},
		{1, INFANTRY},
		{2, PIKEMAN},
		{3, CAVALRY},
		{4, ARCHER},
	};
	/// <summary>
	/// Translates a table's numeric trigger condition into a key part, with 0 meaning any
	/// condition; ids outside 0 to 4 throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<int, string> buffConditionMapping = new Dictionary<int, string> {
		{0, WILDCARD},
		{1, SIEGE},
		{2, CASTLE_DEFENCING},
		{3, PVE_RAIDING},
		{4, RESOURCE_GATHERING},
	};
	/// <summary>
	/// Filter values that send a building-speed buff through the tier handlers, which add it only
	/// when the city's tile meets the level check.
	/// </summary>
	private const string FILTER_BUILDING_SPEED_TIER2 = "build_in_mid_or_high";
	private const string FILTER_BUILDING_SPEED_TIER3 = "build_in_high";

	public BuffDataProxy() {
		// buildingHandlers is declared further down, in the building region, but it is created
		// here with the other dictionaries so that InitBuildingBuffHandlers can fill it.
		buildingHandlers = new Dictionary<string, Action<proto_structs.Building>>();
		specialBuffHandlers = new Dictionary<string, Action<BuffDataCluster, double, string[]>>();
		squadInteractionBuffs = new Dictionary<string, List<GDSKit.march_team_buff>>();
	}

	public override void DoInit() {
		// The array order sets the order GetBuff walks the clusters; the named fields alias the
		// same objects so each source can clear its own cluster.
		dataClusters = new BuffDataCluster[7];
		dataClusters[0] = staticCluster = CreateDataCluster();
		dataClusters[1] = playerCluster = CreateDataCluster();
		dataClusters[2] = cityCluster = CreateDataCluster();
		dataClusters[3] = researchCluster = CreateDataCluster();
		dataClusters[4] = illustrationCluster = CreateDataCluster();
		dataClusters[5] = itemCluster = CreateDataCluster();
		dataClusters[6] = fortressCluster = CreateDataCluster();

		App.EventMgr.Register(EventId.PlayerUpdate, this);
		App.EventMgr.Register(EventId.BuildingListReceived, this);
		App.EventMgr.Register(EventId.ResearchDataReceived, this);
		App.EventMgr.Register(EventId.GeneralIllustrationUpdated, this);
		App.EventMgr.Register(EventId.FortressSimpleInfoRecv, this);

		// The special handlers must exist before AddStaticBuff runs, because every append checks
		// this dictionary.
		specialBuffHandlers.Add(FILTER_BUILDING_SPEED_TIER2, Handler_BuildingSpeedInTier2);
		specialBuffHandlers.Add(FILTER_BUILDING_SPEED_TIER3, Handler_BuildingSpeedInTier3);

		InitBuildingBuffHandlers();

		AddStaticBuff();
		
	}

	private BuffDataCluster CreateDataCluster() {
		// Every cluster gets the same dependency layout, so a key that is valid in one cluster is
		// valid in all seven and GetBuff can add them up.
		var dataCluster = new BuffDataCluster(WILDCARD);
		RegisterClusterDependency(dataCluster);
		return dataCluster;
	}

	private void RegisterClusterDependency(BuffDataCluster dataCluster) {
		string[] troopNames = new string[] { INFANTRY, PIKEMAN, CAVALRY, ARCHER };
		string[] conditions = new string[] { NEITHER, SIEGE, CASTLE_DEFENCING, PVE_RAIDING, RESOURCE_GATHERING, FRONT_FORTRESS_RAID };
		string[] squadNames = new string[] { WILDCARD };
		string[] resourceTypes = new string[] { FOOD, WOOD, SILVER };

		// Troop attributes take a troop name and then a condition, matching the three-part keys
		// that GetTroopAttrBuff and its siblings build.
		dataCluster.RegisterDependency(TROOP_ATTACK, new string[][] { troopNames, conditions});
		dataCluster.RegisterDependency(TROOP_DEFENCE, new string[][] { troopNames, conditions});
		dataCluster.RegisterDependency(TROOP_LIFE, new string[][] { troopNames, conditions});
		dataCluster.RegisterDependency(TROOP_MOVE_SPEED, new string[][] { troopNames, conditions});
		dataCluster.RegisterDependency(TROOP_ATTACK_SPEED, new string[][] { troopNames, conditions});
		dataCluster.RegisterDependency(TROOP_RANGE, new string[][] { troopNames, conditions});

		// March speed takes a squad name, which here is only the wildcard, and then a condition;
		// AddStaticBuff and GetMarchSpeedBuff use that shape.
		dataCluster.RegisterDependency(MARCH_SPEED, new string[][] { squadNames, conditions});

		dataCluster.RegisterDependency(GENERAL_LEADERSHIP_ADDITIVE, troopNames);
		// Troop load has SIEGE as its only second part, which matches the two shapes
		// GetTroopLoadBuff asks for.
		dataCluster.RegisterDependency(TROOP_LOAD, new string[]{SIEGE});
		dataCluster.RegisterDependency(GATHER_SPEED, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_PRODUCE, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_CAPACITY, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_CAPACITY_ADDITIVE, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_COLLECT_CAPACITY, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_COLLECT_CAPACITY_ADDITIVE, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_PROTECT, resourceTypes);
		dataCluster.RegisterDependency(RESOURCE_PROTECT_ADDITIVE, resourceTypes);
	}

	public override void DoDestroy() {
		specialBuffHandlers.Clear();
		buildingHandlers.Clear();
		// Each cluster loses both its layout and its values, so the proxy cannot be used again
		// until DoInit rebuilds it.
		Utils.Foreach(dataClusters, (Action<BuffDataCluster>)((cluster) => {
			cluster.ClearDependencies();
			cluster.ClearBuffData();
		}));
		App.EventMgr.Remove(EventId.PlayerUpdate, this);
		App.EventMgr.Remove(EventId.BuildingListReceived, this);
		App.EventMgr.Remove(EventId.ResearchDataReceived, this);
		App.EventMgr.Remove(EventId.GeneralIllustrationUpdated, this);
		App.EventMgr.Remove(EventId.FortressSimpleInfoRecv, this);
		
	}

	/// <summary>
	/// Each event clears only the cluster fed by that source before rebuilding it, so repeated
	/// events replace values instead of stacking them.
	/// </summary>
	public void OnEvent(EventId eventId, object param) {
		switch (eventId)
		{
			case EventId.PlayerUpdate:
				playerCluster.ClearBuffData();
				AddVIPBuff();
				AddNobilityBuff();
				break;
			case EventId.BuildingListReceived:
				cityCluster.ClearBuffData();
				AddAllBuildingBuff();
				break;
			case EventId.ResearchDataReceived:
				researchCluster.ClearBuffData();
				AddAllResearchBuff();
				break;
			case EventId.GeneralIllustrationUpdated:
				illustrationCluster.ClearBuffData();
				AddAllIllustrationBuff();
				break;
			case EventId.FortressSimpleInfoRecv:
				fortressCluster.ClearBuffData();
				AddFotressBuff();
				break;
			default:
				// Only the five events registered in DoInit are expected; any other id throws.
				throw new NotSupportedException();
		}
	}

	private void AddStaticBuff() {
		// The parameter is optional; when it is missing, no static buff is added. int.Parse throws
		// if the stored text is not an integer.
		if (GDSKit.parameter.HasInstance("fortress_march_speedup")) {
			int value = int.Parse(GDSKit.parameter.GetInstance("fortress_march_speedup").parameter_value);
			// The stored value is scaled by 1/10000, so 2000 becomes 0.2, and it is filed under
			// march speed for any squad during a front fortress raid. An empty filter matches
			// neither special key, so the value goes straight to the cluster.
			AppendBuff(staticCluster, string.Empty, value / 10000.0, new string[] { MARCH_SPEED, WILDCARD, FRONT_FORTRESS_RAID });
		}
	}

	private void AddAllResearchBuff() {
		// Squad buffs are rebuilt from scratch here, together with researchCluster, because
		// research is their only source.
		squadInteractionBuffs.Clear();
		var proxy = App.ProxyMgr.ResearchProxy;
		foreach (var pair in proxy.LevelDict) {
			// Research entries at level 0 or below give no buff.
			if (pair.Value <= 0)
				continue;
			var gds = GDSKit.research.GetInstance(pair.Key, pair.Value);
			// Buff types 2 and 3 carry a buff_table row with a target and a trigger condition;
			// type 1 points to a march_team_buff row; any other type is skipped.
			if (gds.buff_type == 2 || gds.buff_type == 3) {
				// The research key is passed as the filter, so a key equal to one of the
				// building-tier filters would go through its special handler.
				AppendGDSBuffTable(researchCluster, pair.Key, GDSKit.buff_table.GetInstance(gds.buff_id), new string[] { buffTargetIdMapping[gds.buff_targetid], buffConditionMapping[gds.buff_triggercondition] });
			}
			else if(gds.buff_type == 1) {
				HandleSquadInteractionBuff(GDSKit.march_team_buff.GetInstance(gds.buff_id.ToString()));
			}
		}
	}

	private void HandleSquadInteractionBuff(GDSKit.march_team_buff buff) {
		List<GDSKit.march_team_buff> bufflist = null;
		// Groups rows by effect attribute. An attribute's list is created the first time it is
		// seen and reused for later rows, so duplicate rows are kept and counted twice.
		if (!squadInteractionBuffs.TryGetValue(buff.march_team_buff_effect_attr, out bufflist)) {
			bufflist = new List<GDSKit.march_team_buff>();
			squadInteractionBuffs.Add(buff.march_team_buff_effect_attr, bufflist);
		}
		bufflist.Add(buff);
	}

	private void AddAllIllustrationBuff() {
		var ip = App.ProxyMgr.IllustrationProxy;
		if (ip == null)
			return;
		// The predicate returns false every time, so it never reports a match; it runs for the
		// side effect of appending a buff for each collection requirement the player meets.
		GDSKit.general_illustrations.Find((gds) => {
			int count = gds.need_general_count;
			int quality = gds.need_general_quality;
			// A required quality of 0 is passed on as -1, and any other quality is passed
			// unchanged.
			quality = quality == 0 ? -1 : quality;
			if (ip.GetCollectionNumberByQuality(quality) >= count) {
				// No extra parts are passed, so a type that is not a resource type is stored under
				// its buff_type alone.
				AppendGDSBuffTable(illustrationCluster, gds.general_collection_effect_name, GDSKit.buff_table.GetInstance(gds.buff_table_id));
			}
			return false; 
		});
	}

	private void AddVIPBuff() {
		// VIP level needs a loaded player; without one the player cluster stays as it was just
		// cleared.
		if( null == App.ProxyMgr || App.ProxyMgr.PlayerProxy == null || App.ProxyMgr.PlayerProxy.player == null)
		{
			return;
		}
		int vipLevel = App.ProxyMgr.VIPProxy.VIPLevel();
		if (vipLevel <= 0)
			return;
		var vip = GDSKit.vip.GetInstance(vipLevel);
		// VIP values are added as stored, without the 1/10000 scaling used for building and static
		// buffs.
		AppendBuff(playerCluster, string.Empty, vip.silver_production_speed, new string[] { RESOURCE_PRODUCE, SILVER });
		AppendBuff(playerCluster, string.Empty, vip.food_production_speed, new string[] { RESOURCE_PRODUCE, FOOD });
		AppendBuff(playerCluster, string.Empty, vip.wood_production_speed, new string[] { RESOURCE_PRODUCE, WOOD });
		AppendBuff(playerCluster, string.Empty, vip.troop_attack, new string[] { TROOP_ATTACK });
		AppendBuff(playerCluster, string.Empty, vip.troop_defense, new string[] { TROOP_DEFENCE });
		AppendBuff(playerCluster, string.Empty, vip.march_speed, new string[] { MARCH_SPEED });
		AppendBuff(playerCluster, string.Empty, vip.construction_speed, new string[] { BUILDING_SPEED });
	}

	private void AddNobilityBuff() {
		// The glory data is cast to int, so a missing or non-integer value throws here; a rank of
		// 0 or below adds nothing.
		int rank = (int)App.ProxyMgr.PlayerProxy.GetGloryDat("MyRank", null);
		if (rank <= 0)
			return;
		var nobility = GDSKit.player_nobility.GetInstance(rank);
		// Every buff id listed for the rank is appended, and then the rank's flat leadership bonus
		// is added for all troops.
		foreach (var buffid in nobility.rank_buff_id) {
			AppendGDSBuffTable(playerCluster, string.Empty, GDSKit.buff_table.GetInstance(buffid));
		}
		AppendBuff(playerCluster, string.Empty, nobility.rank_leader_ship, new string[] { GENERAL_LEADERSHIP_ADDITIVE });
	}

	private void AddFotressBuff() {
		var simpleFortressInfo = App.ProxyMgr.BorderFortressProxy.GetSimpleFortressInfo();
		if (simpleFortressInfo == null)
			return;
		foreach (var simpleInfo in simpleFortressInfo.simpleInfo) {
			// Only fortresses held by the player's own camp give a buff.
			if (simpleInfo.takenBy != App.ProxyMgr.PlayerProxy.player.campType)
				continue;
			var strongholdRule = App.ProxyMgr.MapProxy.GetTile(new Coord(simpleInfo.ffPos.x, simpleInfo.ffPos.y), null).GetStrongholdGDS();
			// The target is always the wildcard (id 0), and the condition comes from the
			// stronghold rule. If the condition is also the wildcard, the default case in
			// AppendGDSBuffTable trims both parts and leaves only the buff type.
			AppendGDSBuffTable(fortressCluster, string.Empty, GDSKit.buff_table.GetInstance(strongholdRule.buff_id), new string[] { buffTargetIdMapping[0], buffConditionMapping[strongholdRule.buff_triggercondition] });
		}
	}

	/// <summary>
	/// The params form lets callers list key parts inline; DoAppendBuff takes the array as built.
	/// </summary>
	private void AppendBuff(BuffDataCluster cluster, string filter, double value, params string[] parts) {
		DoAppendBuff(cluster, filter, value, parts);
	}

	private void DoAppendBuff(BuffDataCluster cluster, string filter, double value, string[] parts) {
		// A filter matching a special key replaces the normal append, so the handler alone decides
		// whether the value is stored and under which key.
		if (specialBuffHandlers.ContainsKey(filter)) {
			specialBuffHandlers[filter](cluster, value, parts);
		}
		else {
			cluster.AppendBuff(value, parts);
		}
	}

	private void Handler_BuildingSpeedInTier2(BuffDataCluster cluster, double value, string[] parts) {
		Coord coord = VOExtension.Coord(App.ProxyMgr.CityProxy.city);
		MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(coord, null);
		if (tile.IsSameCamp(proto_structs.CampType.CAMP_TYPE_NEUTRAL) || tile.level >= 1) {	//保险起见，直接在这里检查，而不是整个buffCluster。虽然它基本是静态的。
			// Overwrites the caller's first key part so the value is stored under the build speed
			// key whatever type it arrived with. With parts {x, WILDCARD}, the cluster receives
			// {build, WILDCARD}.
			parts[0] = BUILDING_SPEED;
			cluster.AppendBuff(value, parts);
		}
	}

	private void Handler_BuildingSpeedInTier3(BuffDataCluster cluster, double value, string[] parts) {
		Coord coord = VOExtension.Coord(App.ProxyMgr.CityProxy.city);
		MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(coord, null);
		// Same as tier 2, but a non-neutral tile needs level 2 or higher instead of 1.
		if (tile.IsSameCamp(proto_structs.CampType.CAMP_TYPE_NEUTRAL) || tile.level >= 2) {	//保险起见，直接在这里检查，而不是整个buffCluster。虽然它基本是静态的。
			parts[0] = BUILDING_SPEED;
			cluster.AppendBuff(value, parts);
		}
	}

	/// <summary>
	/// Returns the sum over all seven clusters. For example, 0.1 from research plus 0.05 from VIP
	/// gives 0.15 for the same key.
	/// </summary>
	public double GetBuff(params string[] parts) {
		double ret = .0;
		Utils.Foreach(dataClusters, (Action<BuffDataCluster>)((cluster) => {
			ret += cluster.GetBuff(parts);
		}));
		return ret;
	}

	public double GetMarchSpeedBuff(string condition = "") {
		// An empty condition means the plain case, NEITHER, not the wildcard.
		if (string.IsNullOrEmpty(condition))
			return GetBuff(new string[] { MARCH_SPEED, WILDCARD, NEITHER });
		return GetBuff(new string[] { MARCH_SPEED, WILDCARD, condition });
	}

	public double GetTroopAttrBuff(string attr, string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { attr, troopName, condition });
	}

	public double GetTroopAttackBuff(string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { TROOP_ATTACK, troopName, condition });
	}

	public double GetTroopDefenceBuff(string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { TROOP_DEFENCE, troopName, condition });
	}

	public double GetTroopAttackSpeedBuff(string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { TROOP_ATTACK_SPEED, troopName, condition });
	}

	public double GetTroopLifeBuff(string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { TROOP_LIFE, troopName, condition });
	}

	public double GetTroopMoveSpeedBuff(string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { TROOP_MOVE_SPEED, troopName, condition });
	}

	public double GetTroopRangeBuff(string troopName = WILDCARD, string condition = WILDCARD) {
		return GetBuff(new string[] { TROOP_RANGE, troopName, condition });
	}

	public double GetTroopLoadBuff(bool isSiege) {
		if (isSiege) {
			// Siege looks up the two-part key that HDL_RobCenter writes; otherwise only the bare
			// attribute key is asked for.
			return GetBuff(new string[] { TROOP_LOAD, SIEGE });
		}
		else {
			return GetBuff(new string[] { TROOP_LOAD });
		}
	}

	public int GetLeadershipBuff(string troopName = "") {
		if (string.IsNullOrEmpty(troopName)) {
			// Convert.ToInt32 rounds to the nearest integer and sends halves to the even number,
			// so 2.5 becomes 2 and 3.5 becomes 4.
			return Convert.ToInt32(GetBuff(GENERAL_LEADERSHIP_ADDITIVE));
		}
		else {
			return Convert.ToInt32(GetBuff(new string[] { GENERAL_LEADERSHIP_ADDITIVE, troopName }));
		}
	}

	public double GetResourceProduceBuff(CityProxy.ResType rt) {
		// The enum name is lowercased to form the resource key, so a member spelled Food maps to
		// the FOOD key; a name that is not one of the registered resource types would not match
		// them.
		return GetBuff(RESOURCE_PRODUCE, rt.ToString().ToLower());
	}

	public int GetResourceCapacityAdditiveBuff(CityProxy.ResType rt) {
		// The additive value is rounded to an int with Convert.ToInt32; the multiplier forms below
		// stay as double.
		return Convert.ToInt32(GetBuff(new string[] { RESOURCE_CAPACITY_ADDITIVE, rt.ToString().ToLower() }));
	}

	public double GetResourceCapacityBuff(CityProxy.ResType rt) {
		return GetBuff(new string[] { RESOURCE_CAPACITY, rt.ToString().ToLower() });
	}

	public int GetResourceCollectCapAdditiveBuff(CityProxy.ResType rt) {
		return Convert.ToInt32(GetBuff(new string[] { RESOURCE_COLLECT_CAPACITY_ADDITIVE, rt.ToString().ToLower() }));
	}

	public double GetResourceCollectCapBuff(CityProxy.ResType rt) {
		return GetBuff(new string[] { RESOURCE_COLLECT_CAPACITY, rt.ToString().ToLower() });
	}

	public int GetResourceProtectAdditiveBuff(CityProxy.ResType rt) {
		return Convert.ToInt32(GetBuff(new string[] { RESOURCE_PROTECT_ADDITIVE, rt.ToString().ToLower() }));
	}

	public double GetResourceProtectBuff(CityProxy.ResType rt) {
		return GetBuff(new string[] { RESOURCE_PROTECT, rt.ToString().ToLower() });
	}

	/// <summary>
	/// Adds one buff_value for each general in the team whose unit type matches the row's condition
	/// target and who has units, but only for rows whose effect target equals troopType. A row
	/// worth 0.02 with three cavalry generals adds 0.06.
	/// </summary>
	public double GetSquadAttrInteractionBuff(string attr, string troopType, proto_structs.MarchTeam team) {
		double offset = 0.0;
		List<GDSKit.march_team_buff> bufflist = null;
		if (squadInteractionBuffs.TryGetValue(attr, out bufflist)) {
			foreach (var buff in bufflist) {
				// Only the per-count effect is supported; any other pairing of condition and
				// effect throws NotImplementedException.
				if (buff.march_team_buff_condition == "count" && buff.march_team_buff_effect == "buff_foreach_count") {
					if (troopType != interactionMap[buff.march_team_buff_effect_target])
						continue;
					foreach (var general in team.generalList) {
						// Generals with no units are ignored, even if their unit type matches.
						if (general.unitQty == 0)
							continue;
						if (general.unitType == interactionMap[buff.march_team_buff_condition_target]) {
							offset += buff.march_team_buff_value;
						}
					}
				}
				else {
					throw new NotImplementedException();
				}
			}
		}
		return offset;
	}

	private void UnitTest() {
		// Builds a separate cluster with a four-level layout and appends one buff with only the
		// attribute and one with a wildcard second part and "B" third part.
		var testCluster = new BuffDataCluster(WILDCARD);
		testCluster.RegisterDependency("test", new string[][] { new string[] { "a", "b", "c", "d" }, new string[] { "A", "B", "C", "D" }, new string[] { "aa", "bb", "cc", "dd" }, new string[] { "AA", "BB", "CC", "DD" } });
		AppendBuff(testCluster, string.Empty, 1.0, "test");
		AppendBuff(testCluster, String.Empty, 1.0, new string[] { "test", BuffDataProxy.WILDCARD, "B" });
	}

	#region 静态建筑
	private Dictionary<string, Action<proto_structs.Building>> buildingHandlers;

	private void AddAllBuildingBuff() {
		// The building list can be null before it is received, and then the city cluster stays as
		// it was just cleared.
		if (App.ProxyMgr.CityProxy.bdlist == null)
			return;
		foreach (var pair in App.ProxyMgr.CityProxy.bdlist) {
			// Entries that are null or at level 0 are skipped; a building whose name has no
			// handler adds nothing.
			if (pair.Value == null || pair.Value.level == 0)	//level检查是因为有一个空城市布局中存在空建筑。
				continue;
			Action<proto_structs.Building> handler = null;
			if (buildingHandlers.TryGetValue(pair.Value.name, out handler)) {
				handler(pair.Value);
			}
		}
	}
	
	private void InitBuildingBuffHandlers() {
		// Keys are building names; each handler reads that building's level row and files its
		// values in cityCluster, using the building name as the filter.
		buildingHandlers.Add("researchcenter", HDL_ResearchCenter);
		buildingHandlers.Add("secondary_archergeneralstatue", HDL_ArcherGeneralStatue);
		buildingHandlers.Add("secondary_cavalrygeneralstatue", HDL_CavalryGeneralStatue);
		buildingHandlers.Add("secondary_infantrygeneralstatue", HDL_InfantryGeneralStatue);
		buildingHandlers.Add("secondary_pikemangeneralstatue", HDL_PikemanGeneralStatue);
		buildingHandlers.Add("secondary_marchcenter", HDL_MarchCenter);
		buildingHandlers.Add("secondary_productionstatue", HDL_ProductionStatue);
		buildingHandlers.Add("secondary_robcenter", HDL_RobCenter);
		buildingHandlers.Add("secondary_storeroom", HDL_StoreRoom);
		buildingHandlers.Add("secondary_trainingpitch", HDL_TrainingPitch); 
		buildingHandlers.Add("secondary_transportfield", HDL_TransportField);
		buildingHandlers.Add("secondary_turret", HDL_Turret);
	}

	private void HDL_ResearchCenter(proto_structs.Building b) {
		var gds = GDSKit.building_researchcenter.GetInstance((int)b.level);
		// Research speed is scaled by 1/10000, so 1500 becomes 0.15.
		AppendBuff(cityCluster, b.name, gds.research_speed / 10000.0, RESEARCH_SPEED);
	}

	private void HDL_ArcherGeneralStatue(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_archergeneralstatue.GetInstance((int)b.level);
		// Leadership is added as a raw value under the archer troop key; the other statues do the
		// same for their own troop types.
		AppendBuff(cityCluster, b.name, gds.archer_general_leadership, GENERAL_LEADERSHIP_ADDITIVE, ARCHER);
	}

	private void HDL_CavalryGeneralStatue(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_cavalrygeneralstatue.GetInstance((int)b.level);
		AppendBuff(cityCluster, b.name, gds.cavalry_general_leadership, GENERAL_LEADERSHIP_ADDITIVE, CAVALRY);
	}

	private void HDL_InfantryGeneralStatue(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_infantrygeneralstatue.GetInstance((int)b.level);
		AppendBuff(cityCluster, b.name, gds.infantry_general_leadership, GENERAL_LEADERSHIP_ADDITIVE, INFANTRY);
	}

	private void HDL_PikemanGeneralStatue(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_pikemangeneralstatue.GetInstance((int)b.level);
		AppendBuff(cityCluster, b.name, gds.pikeman_general_leadership, GENERAL_LEADERSHIP_ADDITIVE, PIKEMAN);
	}

	private void HDL_MarchCenter(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_marchcenter.GetInstance((int)b.level);
		// The rate is scaled by 1/10000 and stored under the march speed key for other camps, not
		// under MARCH_SPEED.
		AppendBuff(cityCluster, b.name, gds.other_region_march_speed / 10000.0, MARCH_SPEED_OTHER_CAMP);
	}

	private void HDL_ProductionStatue(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_productionstatue.GetInstance((int)b.level);
		// Each of the three resource rates is scaled by 1/10000 separately.
		AppendBuff(cityCluster, b.name, gds.food_per_rate / 10000.0, RESOURCE_PRODUCE, FOOD);
		AppendBuff(cityCluster, b.name, gds.wood_per_rate / 10000.0, RESOURCE_PRODUCE, WOOD);
		AppendBuff(cityCluster, b.name, gds.silver_per_rate / 10000.0, RESOURCE_PRODUCE, SILVER);
	}

	private void HDL_RobCenter(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_robcenter.GetInstance((int)b.level);
		// Stored under the troop load and SIEGE key, which GetTroopLoadBuff(true) reads.
		AppendBuff(cityCluster, b.name, gds.city_pvp_load / 10000.0, TROOP_LOAD, SIEGE);
	}

	private void HDL_StoreRoom(proto_structs.Building b) {
		var gds = GDSKit.building_storehouse.GetInstance((int)b.level);
		// Capacity and protection limits are flat additive amounts, added unscaled and read back
		// as integers by the additive getters.
		AppendBuff(cityCluster, b.name, gds.own_foodlimit, RESOURCE_CAPACITY_ADDITIVE, FOOD);
		AppendBuff(cityCluster, b.name, gds.own_woodlimit, RESOURCE_CAPACITY_ADDITIVE, WOOD);
		AppendBuff(cityCluster, b.name, gds.own_silverlimit, RESOURCE_CAPACITY_ADDITIVE, SILVER);
		AppendBuff(cityCluster, b.name, gds.protect_foodlimit, RESOURCE_PROTECT_ADDITIVE, FOOD);
		AppendBuff(cityCluster, b.name, gds.protect_woodlimit, RESOURCE_PROTECT_ADDITIVE, WOOD);
		AppendBuff(cityCluster, b.name, gds.protect_silverlimit, RESOURCE_PROTECT_ADDITIVE, SILVER);
	}

	private void HDL_TrainingPitch(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_trainingpitch.GetInstance((int)b.level);
		// Capacity is added as a raw amount, while training speed is scaled by 1/10000.
		AppendBuff(cityCluster, b.name, gds.troop_capacity, TROOP_CAPACITY_ADDITIVE);
		AppendBuff(cityCluster, b.name, gds.train_speed / 10000.0, TRAINING_SPEED);
	}

	private void HDL_TransportField(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_transportfield.GetInstance((int)b.level);
		// The one gather rate applies equally to food, wood and silver.
		AppendBuff(cityCluster, b.name, gds.gather_per_rate / 10000.0, GATHER_SPEED, FOOD);
		AppendBuff(cityCluster, b.name, gds.gather_per_rate / 10000.0, GATHER_SPEED, WOOD);
		AppendBuff(cityCluster, b.name, gds.gather_per_rate / 10000.0, GATHER_SPEED, SILVER);
	}

	private void HDL_Turret(proto_structs.Building b) {
		var gds = GDSKit.building_secondary_turret.GetInstance((int)b.level);
		// Wall health is a flat amount with no extra key parts.
		AppendBuff(cityCluster, b.name, gds.wall_health, CITYWALL_HP_ADDITIVE);
	}
	#endregion

	/// <summary>
	/// Named resource buff types map to fixed two-part keys and ignore the passed parts; any other
	/// type is stored under buff_type followed by the parts.
	/// </summary>
	private void AppendGDSBuffTable(BuffDataCluster cluster, string filter, GDSKit.buff_table gds, params string[] parts) {
		switch (gds.buff_type) {			//注意原表的buff_resource_safe_speed 与 buff_resource_open_speed是保护和掠夺，与RESOURCE_PROTECT无关。
			case "silver_produce":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_PRODUCE, SILVER);
				break;
			case "food_produce":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_PRODUCE, FOOD);
				break;
			case "wood_produce":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_PRODUCE, WOOD);
				break;
			case "silver_collect":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_COLLECT_CAPACITY, SILVER);
				break;
			case "food_collect":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_COLLECT_CAPACITY, FOOD);
				break;
			case "wood_collect":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_COLLECT_CAPACITY, WOOD);
				break;
			case "silver_limit":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_CAPACITY, SILVER);
				break;
			case "food_limit":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_CAPACITY, FOOD);
				break;
			case "wood_limit":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_CAPACITY, WOOD);
				break;
			case "silver_protect":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_PROTECT, SILVER);
				break;
			case "food_protect":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_PROTECT, FOOD);
				break;
			case "wood_protect":
				AppendBuff(cluster, filter, gds.buff_value, RESOURCE_PROTECT, WOOD);
				break;
			default:
				var l = new List<string>();
				l.Add(gds.buff_type);
				l.AddRange(parts);
				// Trailing wildcards are dropped, but the buff type is always kept. For "attack"
				// with {WILDCARD, WILDCARD} the key is {"attack"}; with {"cavalry", WILDCARD} it
				// is {"attack", "cavalry"}.
				while (l.Count > 1 && l[l.Count - 1] == WILDCARD) { 
					l.RemoveAt(l.Count - 1);
				}
				// This calls DoAppendBuff directly because the list has already been turned into
				// the finished key array.
				DoAppendBuff(cluster, filter, gds.buff_value, l.ToArray());
				break;
		}
	}
}	//class
