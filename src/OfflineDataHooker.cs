/*
 * Builds a local game state for the offline tutorial without a server. It seeds the player,
 * building and city proxies directly. It pushes generals, quests and troops through
 * App.SocketMgr.FakeDispatch, as if they were server responses. The shape of each object depends
 * on the FTEStepSavePoint being resumed. Other helpers patch the live city or player in place
 * after simulated actions: quest rewards, building costs, training costs and gold spent. Search
 * helpers find a same-camp PVE tile near a coordinate, or a free level-1 camp tile in a region.
 * FakeCity reads FTEUtils.campInt, so the camp must be set before PrepareOfflineLaunch runs.
 */
using proto_structs;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfflineDataHooker
{
    #region public api
    /// <summary>
    /// Order of seeding: player, buildings, city, then an empty march-team list. Generals, quests
    /// and troops go through fake dispatches after that. The locale is cleared and reloaded last.
    /// </summary>
    public static void PrepareOfflineLaunch( FTEStepSavePoint save)
    {
        RpPlayer player = FakePlayer(save);
        App.ProxyMgr.PlayerProxy.Seed(player);

        RpBuildingList buildingList = FakeBuildingList(save);
        App.ProxyMgr.CityProxy.SeedBuilidingList(buildingList);

        RpCity city = FakeCity(save);
        App.ProxyMgr.CityProxy.SeedCity(city);

        App.ProxyMgr.MarchTeamProxy.marchTeamList = new RpMarchTeamList();

        //emit general list
        App.SocketMgr.FakeDispatch(common.ResponseId.GENERAL_LIST, FakeGeneralList(save));

        //emit quests
        FakeQuests(save);

        //troops
        FakeTroops(save);

        //load locale
        DI18n.Clear();
        DI18n.Load(App.ProxyMgr.ApplicationProxy.ApplicationLocale);
        DI18n.LoadOperationLocale();

    }

    #endregion

    #region private api

    /// <summary>
    /// Starts every save point at level 1 with 100 gold. FARM adds 100 exp. CAMP and TRAIN move to
    /// level 2 with 200 or 300 exp. Other save points keep level 1 and the default exp.
    /// </summary>
    private static RpPlayer FakePlayer( FTEStepSavePoint save )
    {
        RpPlayer player = new RpPlayer();
        player.level = 1;
        player.id = "0100000";
        player.name = DI18n.T("fte.defense.life");
        player.gold = 100;
        player.icon = App.ProxyMgr.PlayerInfoProxy.GetSystemIcon();

        switch (save)
        {
            case FTEStepSavePoint.FARM:
                player.exp = 100;
                break;
            case FTEStepSavePoint.CAMP:
                player.level = 2;
                player.exp = 200;
                break;
            case FTEStepSavePoint.TRAIN:
                player.level = 2;
                player.exp = 300;
                break;
        }
        
        return player;
    }

    /// <summary>
    /// NONE and BATTLE get the default-only layout. FARM sets the farm slot (29) to level 1. CAMP
    /// and TRAIN also set the camp slot (12) to level 1. Any other save point leaves the dictionary
    /// empty, so FakeBuildingListWith gives the same levels as the empty list.
    /// </summary>
    public static RpBuildingList FakeBuildingList( FTEStepSavePoint save )
    {
        Dictionary<uint, uint> slotLevelDict = new Dictionary<uint, uint>();

        switch (save)
        {
            case FTEStepSavePoint.NONE:
            case FTEStepSavePoint.BATTLE:
                return FakeBuildingListEmpty();
            case FTEStepSavePoint.FARM:
                slotLevelDict.Add(( uint ) OfflineData.farmSlotId, 1); break;
            case FTEStepSavePoint.CAMP:
            case FTEStepSavePoint.TRAIN:
                slotLevelDict.Add(( uint ) OfflineData.farmSlotId, 1);
                slotLevelDict.Add(( uint ) OfflineData.campSlotId, 1); break;
        }

        return FakeBuildingListWith(slotLevelDict);
    }

    private static RpCity FakeCity(FTEStepSavePoint save)
    {
        RpCity city = new RpCity();
        // Picks a fixed city position for campInt 0 to 3. Any other value leaves x and y at their
        // defaults.
        switch (FTEUtils.campInt)
        {
            case 0:
                city.x = 493; city.y = 815; break;
            case 1:
                city.x = 56; city.y = 401; break;
            case 2:
                city.x = 830; city.y = 536; break;
            case 3:
                city.x = 500; city.y = 185; break;
        }

        switch (save)
        {
            case FTEStepSavePoint.NONE:
            case FTEStepSavePoint.BATTLE:
                city.food = 1000;
                city.wood = 1000;
                city.silver = 1000;
                break;
            // Resources are a base of 1000 plus a save-point bonus. For example, FARM ends with
            // food 1486, wood 1069 and silver 1000. A save point not listed here keeps default
            // resources.
            case FTEStepSavePoint.FARM://farm lv1
                city.silver = 1000;
                city.food = 486 + 1000;
                city.wood = 69 + 1000;
                break;
            case FTEStepSavePoint.CAMP://infantry lv1
                city.food = 544 + 1000;
                city.wood = 172 + 1000;
                city.silver = 1000 + 58;
                break;
            case FTEStepSavePoint.TRAIN:
                city.food = 844 + 1000;
                city.wood = 372 + 1000;
                city.silver = 1000 + 58;
                break;
        }

        // Adds four satellite city entries at positions 1 to 4, each with no type.
        for (int i = 1; i <= 4; i++)
        {
            var sc = new SatelliteCity()
            {
                satelliteCityPos = i,
                satelliteCityType = SatelliteCityType.CITY_TYPE_NONE,
            };

            city.satelliteCities.Add(sc);
        }

        return city;
    }

    /// <summary>
    /// NONE, BATTLE and any unlisted save point return an empty list. LUCKYDRAW returns both
    /// generals with teamPosition -1. For SQUADCENTER, step sets up the squad: general 1 gets
    /// troops only when step is not 0 and always sits at team position 2. General 2 has no troops,
    /// gets -1 at step 2 and position 3 at step 3. At other steps its teamPosition is left at the
    /// General default.
    /// </summary>
    public static RpGeneralList FakeGeneralList( FTEStepSavePoint save , int step = 0 )
    {
        RpGeneralList list = new RpGeneralList();
        General general = null;

        switch (save)
        {
            case FTEStepSavePoint.NONE:
            case FTEStepSavePoint.BATTLE:
                //no generals
                break;
            case FTEStepSavePoint.LUCKYDRAW:
                general = FakeLuckyDrawGainGeneral(false);
                general.teamPosition = -1;
                list.generalList.Add(general);
                general = FakeTrainQuestGainGeneral();
                general.teamPosition = -1;
                list.generalList.Add(general);
                break;
            case FTEStepSavePoint.SQUADCENTER:
                //general1, has troop after training ping
                General general1withTroop = FakeLuckyDrawGainGeneral(step != 0);
                general1withTroop.teamPosition = OfflineData.SquadCenterTeamPos1;
                list.generalList.Add(general1withTroop);
                //general2, has no troop
                General general2NoTroop = FakeTrainQuestGainGeneral();
                list.generalList.Add(general2NoTroop);

                switch (step)
                {
                    case 2:
                        general2NoTroop.teamPosition = -1;
                        break;
                    case 3:
                        general2NoTroop.teamPosition = OfflineData.SquadCenterTeamPos2;
                        break;
                }

                break;
        }

        return list;
    }

    private static General FakeTrainQuestGainGeneral()
    {
    	General general = new General();

		// Takes the first drop of quest 5 whose drop_type is 2 and uses its drop_name as the
		// general's name. The assert fires if no such drop exists.
		GDSKit.quest quest_5 = GDSKit.quest.GetInstance ( 5 );
    	GDSKit.quest.composed_drop_content drop_content = null;
		foreach(var item in quest_5.drop_content)	{
			if (2 == item.drop_type)	{
				drop_content = item;
				break;
			}
		}
		Utils.Assert (drop_content != null, "Fte train quest_general error");
		
        general.name = drop_content.drop_name;
        general.level = 1;
        general.id = "FakeGeneral002";
        general.unitType = TroopProxy.TroopType.Cavalry.ToString().ToLower();
        general.unitLevel = 1;
        // This general always gets 46 cavalry, set here as a literal.
        general.unitQty = 46;

        GeneralSkillInfo skillInfo = new GeneralSkillInfo();
        skillInfo.level = 1;
        skillInfo.pos = 0;
        general.skillInfos.Add(skillInfo);

        return general;
    }

    private static General FakeLuckyDrawGainGeneral(bool hasTroop = true)
    {
        General general = new General();
        general.name = "Adeline";
        general.level = 1;
        general.id = "FakeGeneral001";
        general.unitType = TroopProxy.TroopType.Infantry.ToString().ToLower();
        general.unitLevel = 1;
        // With hasTroop the general gets 75 infantry (inLuckyDrawGerTeamCnt); without it, zero.
        general.unitQty = ( ulong )(hasTroop ? OfflineData.inLuckyDrawGerTeamCnt : 0);

        GeneralSkillInfo skillInfo = new GeneralSkillInfo();
        skillInfo.level = 1;
        skillInfo.pos = 0;
        general.skillInfos.Add(skillInfo);

        return general;
    }

    /// <summary>
    /// FARM dispatches quest 4 as ongoing, CAMP quest 5 and TRAIN quest 6. Every other save point
    /// dispatches no quest response at all.
    /// </summary>
    public static void FakeQuests( FTEStepSavePoint save )
    {
        switch (save)
        {
            case FTEStepSavePoint.FARM:
                App.SocketMgr.FakeDispatch(common.ResponseId.QUESTS, FakeQuests(OfflineData.upgrade_infantrycamp_1, false));
                break;

            case FTEStepSavePoint.CAMP:
                App.SocketMgr.FakeDispatch(common.ResponseId.QUESTS, FakeQuests(OfflineData.train_infantry_1_20, false));
                break;

            case FTEStepSavePoint.TRAIN:
                App.SocketMgr.FakeDispatch(common.ResponseId.QUESTS, FakeQuests(OfflineData.nextQuestId, false));
                break;
        }
    }

    /// <summary>
    /// TRAIN adds the 20 trained units to infantry, giving 220. Every other save point gets 200
    /// infantry. All cases get 200 cavalry and 100 pikemen, while archers stay empty, and a unit
    /// list is always dispatched.
    /// </summary>
    public static void FakeTroops(FTEStepSavePoint save)
    {
        RpUnitList unitList = FakeUnitListEmpty();

        switch (save)
        {
            case FTEStepSavePoint.TRAIN:
                FakeUnitListAdd(unitList, TroopProxy.TroopType.Infantry, 1, OfflineData.infantryCount + OfflineData.trainCnt);
                FakeUnitListAdd(unitList, TroopProxy.TroopType.Cavalry, 1, OfflineData.cavalryCount);
                FakeUnitListAdd(unitList, TroopProxy.TroopType.PikeMan, 1, OfflineData.pikemanCount);
                App.SocketMgr.FakeDispatch(common.ResponseId.UNIT_LIST, unitList);
                break;

            default:
                FakeUnitListAdd(unitList, TroopProxy.TroopType.Infantry, 1, OfflineData.infantryCount);
                FakeUnitListAdd(unitList, TroopProxy.TroopType.Cavalry, 1, OfflineData.cavalryCount);
                FakeUnitListAdd(unitList, TroopProxy.TroopType.PikeMan, 1, OfflineData.pikemanCount);
                App.SocketMgr.FakeDispatch(common.ResponseId.UNIT_LIST, unitList);
                break;
        }
    }

    /// <summary>
    /// Covers slots 1 to 33. Each slot is named after the first building of its block, at level 1
    /// when that building's level-1 data is marked default, otherwise 0.
    /// </summary>
    public static RpBuildingList FakeBuildingListEmpty()
    {
        RpBuildingList list = new RpBuildingList();

        list.buildingList.Clear();

        for (int i = 1; i <= 33; ++i)
        {
            GDSKit.city_block block = App.GDSMgr.Getcity_block(i);
            string name = block.building[0];
            GDSKit.city_building building = App.GDSMgr.Getcity_building(name, 1);

            list.buildingList.Add(new Building()
            {
                slot = ( uint )i,
                name = name,
                level = ( uint )(building.isdefault != 0 ? 1 : 0)
            });
        }

        return list;
    }

    /// <summary>
    /// A level from slotLevel wins when it is non-zero. A missing or zero entry falls back to 1 for
    /// default buildings and 0 for the rest. For example, {29: 1} gives slot 29 level 1 whatever
    /// its default flag is.
    /// </summary>
    public static RpBuildingList FakeBuildingListWith(Dictionary<uint, uint> slotLevel)
    {
        RpBuildingList list = new RpBuildingList();
        list.buildingList.Clear();

        for (uint i = 1; i <= 33; ++i)
        {
            GDSKit.city_block block = App.GDSMgr.Getcity_block((int)i);

            string name = block.building[0];
            GDSKit.city_building building = App.GDSMgr.Getcity_building(name, 1);

            var building_item = new Building();
            building_item.slot = i;
            building_item.name = name;

            uint level = 0;
            if (slotLevel.ContainsKey(i))
            {
                level = slotLevel[i];
            }

            if (level == 0 && building.isdefault != 0)
            {
                level = (uint)1;
            }

            building_item.level = level;

            list.buildingList.Add(building_item);
        }

        return list;
    }

    public static RpUnitList FakeUnitListEmpty()
    {
        return new RpUnitList()
        {
            Archer = new Unit(),
            Cavalry = new Unit(),
            Pikeman = new Unit(),
            Infantry = new Unit()
        };
    }

    /// <summary>
    /// Adds count to the LevelInfo for the given level, creating it with quantity 0 if missing.
    /// Repeated calls for one level add up, for example 200 then 20 gives 220. A troop type without
    /// a case is ignored.
    /// </summary>
    public static void FakeUnitListAdd( RpUnitList unitList , TroopProxy.TroopType type , int level , int count )
    {
        Unit unit = null;
        switch ( type )
        {
            case TroopProxy.TroopType.Archer:
                unit = unitList.Archer;break;
            case TroopProxy.TroopType.Cavalry:
                unit = unitList.Cavalry; break;
            case TroopProxy.TroopType.Infantry:
                unit = unitList.Infantry; break;
            case TroopProxy.TroopType.PikeMan:
                unit = unitList.Pikeman; break;
        }

        if (unit != null)
        {
            LevelInfo li = null;
            foreach (LevelInfo info in unit.LevelList)
            {
                if (info.Level == level)
                {
                    li = info;
                    break;
                }
            }

            if (li == null)
            { 
                li = new LevelInfo();
                li.Level = level;
                li.Quantity = 0;
                unit.LevelList.Add(li);
            }

            li.Quantity += ( ulong )count;
        }
    }

    /// <summary>
    /// Builds one idle team with the lucky-draw general (with troops) at position 2, plus the quest
    /// general at position 3 when hasQuest is true. Power is computed only after the generals are
    /// added, so it covers them.
    /// </summary>
    public static RpMarchTeamList FakeMarchTeamList( bool hasQuest = true )
    {
        RpMarchTeamList teamList = new RpMarchTeamList();
        MarchTeam team = new MarchTeam();
        team.cityId = string.Empty;
        team.marchTeamId = "fteTeam";
        team.status = MarchTeamStatus.TEAM_IDLE;
        team.load = 900;
        team.position = 0;
        team.speed = 90;

        General luckyDrawGeneral = FakeLuckyDrawGainGeneral(true);
        luckyDrawGeneral.teamPosition = OfflineData.SquadCenterTeamPos1;
        team.generalList.Add(luckyDrawGeneral);
        if (hasQuest)
        {
            General trainQuestGeneral = FakeTrainQuestGainGeneral();
            trainQuestGeneral.teamPosition = OfflineData.SquadCenterTeamPos2;
            team.generalList.Add(trainQuestGeneral);
        }

        team.power = App.ProxyMgr.MarchTeamProxy.GetPowerByMarchTeam(team, false);
        teamList.marchTeam.Add(team);

        return teamList;
    }

    /// <summary>
    /// Searches square rings around coord for radius 1 to 49. For each ring, e walks outward from
    /// the middle of each side, alternating sides: for r=2 the offsets are 0, 1, -1, 2. The four
    /// sides are checked at each offset. The first PVE tile of the given level in the player's camp
    /// is returned; (0,0) is returned if none is found.
    /// </summary>
    public static Coord NearestPVECoord( Coord coord , int level )
    {
        for (int r = 1; r < 50; r++)
        {
            int d = r * 2;
            for (int i = 0; i < d; i++)
            {
                int sign = i % 2 == 0 ? -1 : 1; 
                int e = (i + 1) / 2 * sign;
                Coord l = new Coord(coord.x - r, coord.y + e);
                Coord t = new Coord(coord.x - e, coord.y - r);
                Coord b = new Coord(coord.x + r, coord.y - e);
                Coord rc = new Coord(coord.x + e, coord.y + r);
                List<Coord> cs = new List<Coord>() { l , t , b , rc };
                foreach (Coord nc in cs)
                {
                    MapTileVO mt = App.ProxyMgr.MapProxy.GetTile(nc);
                    if (mt != null)
                    {
                        if (mt.type == MapTileType.PVE)
                        {
                            if (mt.pveLevel == level && mt.IsSameCamp(FTEUtils.campInt))
                            {
                                return nc;
                            }
                        }
                    }
                }
            }
        }

        return new Coord(0,0);
    }

    /// <summary>
    /// Takes the camp of the tile at coord and asks the map proxy for that camp's region rectangle
    /// (argument 1). It then tries 1001 random points with x in [area.x, area.x + width) and y
    /// likewise. A point is accepted if its tile is same-camp, of type Camp, at level 1, and has no
    /// city or resource data. If none matches, it returns (0,0). The tile lookup at coord has no
    /// null check before tile.camp is read.
    /// </summary>
    public static Coord GetRandomMiddleAreaCoord(Coord coord )
    {
        MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(coord);
        int camp = tile.camp;
        Rect area = new Rect();
        App.ProxyMgr.MapProxy.GetRegionRect(camp , 1 , out area);

        System.Random ran = new System.Random();

        MapTileVO defaultTile = new MapTileVO();
        MapTileVO found = null;
        for (int i = 0; i <= 1000; i++)
        {
            int x = ran.Next((int)area.width) + (int)area.x;
            int y = ran.Next((int)area.height) + (int)area.y;
            Coord nc = new Coord( x , y);
            MapTileVO mt = App.ProxyMgr.MapProxy.GetTile(nc , defaultTile);
            if (mt != null)
            {
                if ( mt.IsSameCamp(camp) && mt.type == MapTileType.Camp && mt.level == 1)
                {

                    TileData td = App.ProxyMgr.MapProxy.GetTileData(nc);
                    if (td == null || ((td.cityData == null) && ( td.resourceData == null)))
                    {

                        found = mt;
                        break;
                    }
                }
            }
        }

        return found != null ? found.coord : new Coord(0,0);
    }

    /// <summary>
    /// A completed quest goes only into completedQuests. Otherwise a single ongoing entry is
    /// created with completedCount 0.
    /// </summary>
    public static RpQuests FakeQuests( UInt32 questId , bool isCompleted )
    {
        RpQuests quests = new RpQuests();
        if (isCompleted)
        {
            //fake previous quest
            quests.completedQuests.Add(questId);
        }
        else
        {
            //fake current quest
            quests.onGoingQuests.Add(new RpOnGoingQuest());
            quests.onGoingQuests[0].questId = questId;
            quests.onGoingQuests[0].completedCount = 0;
        }
        
        return quests;
    }

    /// <summary>
    /// Adds the quest's food, wood and silver rewards to the live city object and returns that same
    /// object.
    /// </summary>
    public static RpCity FakeCityWithQuest( UInt32 questId)
    {
        GDSKit.quest quest = App.GDSMgr.Getquest((int)questId);

        //make res reward
        RpCity city = App.ProxyMgr.CityProxy.city;
        city.food += (ulong)QuestProxy.GetResRewardByQuestGDS(quest, ItemType.ITEM_FOOD);
        city.wood += (ulong)QuestProxy.GetResRewardByQuestGDS(quest, ItemType.ITEM_WOOD);
        city.silver += (ulong)QuestProxy.GetResRewardByQuestGDS(quest, ItemType.ITEM_SILVER);

        return city;
    }

    /// <summary>
    /// Adds the quest's exp to the live player, then raises the level by at most one. needExp is
    /// the gap between the exp values of the next and the current level. For example, thresholds of
    /// 100 and 300 give needExp 200, so a total exp of 250 levels the player up.
    /// </summary>
    public static RpPlayer FakePlayerWithQuest( UInt32 questId )
    {
        GDSKit.quest quest = App.GDSMgr.Getquest((int)questId);

        //make exp reward
        RpPlayer player = App.ProxyMgr.PlayerProxy.player;
        player.exp += ( ulong ) quest.quest_reward_exp;
        ulong lastExp = (ulong)GDSKit.player_level.GetInstance((int)player.level).player_exp;
        ulong needExp = (ulong)GDSKit.player_level.GetInstance((int)player.level + 1).player_exp - lastExp;

        if (player.exp >= needExp)
        {
            player.level++;
        }

        return player;
    }

    /// <summary>
    /// Subtracts the building's cost at level lv from the live city's resources, which are
    /// unsigned.
    /// </summary>
    public static RpCity FakeCityWithBuilding(string buildingName, int lv)
    {
        GDSKit.city_building building = App.GDSMgr.Getcity_building(buildingName, lv);

        RpCity city = App.ProxyMgr.CityProxy.city;
        city.food -= ( ulong ) building.need_food;
        city.wood -= ( ulong ) building.need_wood;
        city.silver -= ( ulong ) building.need_silver;

        return city;
    }

    /// <summary>
    /// Uses the first level-1 troop_stats row with the given name, and multiplies its per-unit
    /// costs by count. For example, a food cost of 10 with count 20 takes 200 food.
    /// </summary>
    public static RpCity FakeCityWithTraining( string troopName , int count )
    {
        var l = GDSKit.troop_stats.Find( ( ts ) =>
        {
            return ts.troop_name == troopName && ts.troop_level == 1;
        });

        RpCity city = App.ProxyMgr.CityProxy.city;
        city.food -= (ulong) (l[0].need_food * count);
        city.wood -= ( ulong ) (l[0].need_wood * count);
        city.silver -= ( ulong ) (l[0].need_silver * count);

        return city;
    }

    /// <summary>
    /// Takes the instant-finish cost of the job from the live player's gold.
    /// </summary>
    public static RpPlayer FakePlayerWithGoldCost( string jobId )
    {
        RpPlayer player = App.ProxyMgr.PlayerProxy.player;
        player.gold -= ( ulong ) App.ProxyMgr.JobProxy.GetInstantFinishRuby( jobId );

        return player;
    }
    #endregion
}

public class OfflineData
{
    /// <summary>
    /// Slot ids, quest ids and unit counts shared by the offline tutorial helpers. The team
    /// positions and general troop counts are used by FakeGeneralList and FakeMarchTeamList.
    /// </summary>
    public const int farmSlotId = 29;
    public const int campSlotId = 12;
    public const uint nextQuestId = 6;
    public const uint upgrade_farm_1 = 1;//farm lv 1, supply
    public const uint upgrade_infantrycamp_1 = 4;//camp to lv 1, train
    public const uint train_infantry_1_20 = 5;//train infantry lv 1 20 
    public const int infantryCount = 200;
    public const int cavalryCount = 200;
    public const int pikemanCount = 100;
    public const int trainCnt = 20;
    
    public const int SquadCenterTeamPos1 = 2;
    public const int SquadCenterTeamPos2 = 3;

    public const int inTrainGerTeamCnt = 46;
    public const int inLuckyDrawGerTeamCnt = 75;

    public const int luckyDrawSlotId = 100;
    public const string luckyDrawGeneral = "Adeline";
}
