/*
 * Fixes the numbers that protobuf-net writes on the wire for a set of int-backed enums: march
 * kinds, team states, report summaries, resources, realm load, raids, tournaments, items,
 * payments, outer cities, placed flags and skill triggers. Each enum carries a ProtoContract name,
 * and each member carries a ProtoEnum name and value; protobuf-net uses these to map between wire
 * numbers and members and to name them in any schema it emits. Only the number travels in a
 * message, so each Value, not the C# member name, decides whether both ends agree. In every member
 * here the Value matches the C# value and the ProtoEnum name matches the member name. No enum
 * holds state or refers to another.
 */
namespace proto_structs
{
	
    /// <summary>
    /// There is no member for 0, so a field of this type that is never assigned holds 0, which
    /// names no tier source; a switch over the members then falls through to its default branch.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"TierSourceType")]
    public enum TierSourceType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"TIER_POWER_RANK", Value = 1)]
        TIER_POWER_RANK = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TIER_LEVEL_RANK", Value = 2)]
        TIER_LEVEL_RANK = 2
    }
  
    /// <summary>
    /// Android = 1 is the only member, so any other number, including the 0 of an unset field,
    /// still casts to SDKPlatform without error but matches nothing named.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"SDKPlatform")]
    public enum SDKPlatform
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"Android", Value = 1)]
        Android = 1
    }

    /// <summary>
    /// GDS takes 0, so default(StaticResType) and any field left unassigned read as GDS rather than
    /// as an absent type; code that must tell "not set" from GDS needs a separate flag.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"StaticResType")]
    public enum StaticResType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"GDS", Value = 0)]
        GDS = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"LOCALE", Value = 1)]
        LOCALE = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ASSET_BUNDLE", Value = 2)]
        ASSET_BUNDLE = 2
    }
  
    /// <summary>
    /// Values run 1 through 8 without gaps and with no 0; a cast such as (MarchType)9 compiles and
    /// yields an undefined value instead of throwing, so Enum.IsDefined is the check that separates
    /// the eight named kinds from anything else.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"MarchType")]
    public enum MarchType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"ATTACK_MARCH", Value = 1)]
        ATTACK_MARCH = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SPY_MARCH", Value = 2)]
        SPY_MARCH = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MINING_MARCH", Value = 3)]
        MINING_MARCH = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TRANSPORT_MARCH", Value = 4)]
        TRANSPORT_MARCH = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"REINFORCE_MARCH", Value = 5)]
        REINFORCE_MARCH = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CITYWALL_TILE_MARCH", Value = 6)]
        CITYWALL_TILE_MARCH = 6,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CITYWALL_BUFF_MARCH", Value = 7)]
        CITYWALL_BUFF_MARCH = 7,
            
        [global::ProtoBuf.ProtoEnum(Name = @"FRONTIER_FORTRESS_MARCH", Value = 8)]
        FRONTIER_FORTRESS_MARCH = 8
    }
  
    /// <summary>
    /// Nine states numbered 1 to 9 in a row, none at 0; numeric order carries no meaning beyond the
    /// list, so a range test such as status &gt;= TEAM_MARCHING also takes in TEAM_BATTLE (7) and
    /// TEAM_DEFENDER_BATTLE (9).
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"MarchTeamStatus")]
    public enum MarchTeamStatus
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_LOCKED", Value = 1)]
        TEAM_LOCKED = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_IDLE", Value = 2)]
        TEAM_IDLE = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_MARCHING", Value = 3)]
        TEAM_MARCHING = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_MINING", Value = 4)]
        TEAM_MINING = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_REINFORCE", Value = 5)]
        TEAM_REINFORCE = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_RETREAT", Value = 6)]
        TEAM_RETREAT = 6,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_BATTLE", Value = 7)]
        TEAM_BATTLE = 7,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_WAITING", Value = 8)]
        TEAM_WAITING = 8,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TEAM_DEFENDER_BATTLE", Value = 9)]
        TEAM_DEFENDER_BATTLE = 9
    }
  
    /// <summary>
    /// SUMMARY_TYPE_BATTLE_LOSE sits at 0, so an unassigned summary type reads as a lost battle;
    /// won and lost pairs are not neighbours in number, for example BATTLE_WON is 1 while
    /// REINFORCE_WON is 5 and REINFORCE_LOSE is 6.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"ReportNotificationSummaryType")]
    public enum ReportNotificationSummaryType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_BATTLE_LOSE", Value = 0)]
        SUMMARY_TYPE_BATTLE_LOSE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_BATTLE_WON", Value = 1)]
        SUMMARY_TYPE_BATTLE_WON = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_GATHER_RESOURCE", Value = 2)]
        SUMMARY_TYPE_GATHER_RESOURCE = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_TRANSPORT", Value = 3)]
        SUMMARY_TYPE_TRANSPORT = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_SCOUT", Value = 4)]
        SUMMARY_TYPE_SCOUT = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_REINFORCE_WON", Value = 5)]
        SUMMARY_TYPE_REINFORCE_WON = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"SUMMARY_TYPE_REINFORCE_LOSE", Value = 6)]
        SUMMARY_TYPE_REINFORCE_LOSE = 6
    }
  
    /// <summary>
    /// Three operations numbered 1 to 3 with no 0, so an unset operation field matches none of
    /// them; CHECK_PLAYER_NAME is 3 even though it is listed after the two change operations.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"PlayerInfoOperationType")]
    public enum PlayerInfoOperationType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"CHANGE_PLAYER_NAME", Value = 1)]
        CHANGE_PLAYER_NAME = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CHANGE_PLAYER_ICON", Value = 2)]
        CHANGE_PLAYER_ICON = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CHECK_PLAYER_NAME", Value = 3)]
        CHECK_PLAYER_NAME = 3
    }
  
    /// <summary>
    /// Numeric order does not follow the listed order of progress: UNFINISHED has the highest
    /// value, 3, so a test such as status &lt; LEVEL_QUEST_STATUS_CLAIMED is true only for
    /// LEVEL_QUEST_STATUS_COMPLTED (1) and false for UNFINISHED.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"UpgradeLevelQuestStatus")]
    public enum UpgradeLevelQuestStatus
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"LEVEL_QUEST_STATUS_COMPLTED", Value = 1)]
        LEVEL_QUEST_STATUS_COMPLTED = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"LEVEL_QUEST_STATUS_CLAIMED", Value = 2)]
        LEVEL_QUEST_STATUS_CLAIMED = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"LEVEL_QUEST_STATUS_UNFINISHED", Value = 3)]
        LEVEL_QUEST_STATUS_UNFINISHED = 3
    }
  
    /// <summary>
    /// MEMBER_MANAGEMENT_NONE at 0 gives an unset field a named meaning, and the six actions take 1
    /// to 6 in list order.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"MemberManagementType")]
    public enum MemberManagementType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_NONE", Value = 0)]
        MEMBER_MANAGEMENT_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_PLAYER_INFO", Value = 1)]
        MEMBER_MANAGEMENT_PLAYER_INFO = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_REINFORCE", Value = 2)]
        MEMBER_MANAGEMENT_REINFORCE = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_TRANSPORT", Value = 3)]
        MEMBER_MANAGEMENT_TRANSPORT = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_MAIL", Value = 4)]
        MEMBER_MANAGEMENT_MAIL = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_CHANGE_TITLE", Value = 5)]
        MEMBER_MANAGEMENT_CHANGE_TITLE = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEMBER_MANAGEMENT_KICK_OUT", Value = 6)]
        MEMBER_MANAGEMENT_KICK_OUT = 6
    }
  
    /// <summary>
    /// Four resources numbered 1 to 4 and no 0; an array indexed straight by the value needs five
    /// slots with slot 0 unused, since RES_GOLD (4) indexes the fifth slot, or else each index must
    /// subtract 1.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"ResourceType")]
    public enum ResourceType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"RES_FOOD", Value = 1)]
        RES_FOOD = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RES_WOOD", Value = 2)]
        RES_WOOD = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RES_SILVER", Value = 3)]
        RES_SILVER = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RES_GOLD", Value = 4)]
        RES_GOLD = 4
    }
  
    /// <summary>
    /// Shares its level names with RealmPopulation but not its numbers: LOW is 2 here and 1 there,
    /// so a direct cast shifts by one, for example (RealmPopulation)REALM_STATUS_LOW gives MEDIUM
    /// (2) and REALM_STATUS_FULL (5) gives a value with no member; mapping LOW to FULL across means
    /// subtracting 1, and NONE and SHUTDOWN have no counterpart.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"RealmStatus")]
    public enum RealmStatus
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"REALM_STATUS_NONE", Value = 0)]
        REALM_STATUS_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"REALM_STATUS_SHUTDOWN", Value = 1)]
        REALM_STATUS_SHUTDOWN = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"REALM_STATUS_LOW", Value = 2)]
        REALM_STATUS_LOW = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"REALM_STATUS_MEDIUM", Value = 3)]
        REALM_STATUS_MEDIUM = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"REALM_STATUS_HIGH", Value = 4)]
        REALM_STATUS_HIGH = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"REALM_STATUS_FULL", Value = 5)]
        REALM_STATUS_FULL = 5
    }
  
    /// <summary>
    /// Four load levels 1 to 4 with nothing at 0, unlike RealmStatus, which adds NONE and SHUTDOWN
    /// below them.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"RealmPopulation")]
    public enum RealmPopulation
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"LOW", Value = 1)]
        LOW = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"MEDIUM", Value = 2)]
        MEDIUM = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"HIGH", Value = 3)]
        HIGH = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"FULL", Value = 4)]
        FULL = 4
    }
  
    /// <summary>
    /// RAID_TYPE_NONE at 0 is what an unassigned raid type reads as; the four kinds take 1 to 4.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"RaidType")]
    public enum RaidType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_TYPE_NONE", Value = 0)]
        RAID_TYPE_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_TYPE_SPY", Value = 1)]
        RAID_TYPE_SPY = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_TYPE_ATTACK", Value = 2)]
        RAID_TYPE_ATTACK = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_TYPE_WAITING", Value = 3)]
        RAID_TYPE_WAITING = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_TYPE_BATTLE", Value = 4)]
        RAID_TYPE_BATTLE = 4
    }
  
    /// <summary>
    /// Pairs ADD, UPDATE and DELETE (1 to 3) with NONE at 0, so an update whose type field was
    /// never set is read as NONE and not as any of the three actions.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"RaidUpdateType")]
    public enum RaidUpdateType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_UPDATE_TYPE_NONE", Value = 0)]
        RAID_UPDATE_TYPE_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_UPDATE_TYPE_ADD", Value = 1)]
        RAID_UPDATE_TYPE_ADD = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_UPDATE_TYPE_UPDATE", Value = 2)]
        RAID_UPDATE_TYPE_UPDATE = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RAID_UPDATE_TYPE_DELETE", Value = 3)]
        RAID_UPDATE_TYPE_DELETE = 3
    }
  
    /// <summary>
    /// NONE at 0 covers an unset target; city, resource and reinforce targets take 1 to 3.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"PvpTargetType")]
    public enum PvpTargetType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"PVP_TARGET_TYPE_NONE", Value = 0)]
        PVP_TARGET_TYPE_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"PVP_TARGET_TYPE_CITY", Value = 1)]
        PVP_TARGET_TYPE_CITY = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"PVP_TARGET_TYPE_RESOURCE", Value = 2)]
        PVP_TARGET_TYPE_RESOURCE = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"PVP_TARGET_TYPE_REINFORCE", Value = 3)]
        PVP_TARGET_TYPE_REINFORCE = 3
    }
  
    /// <summary>
    /// Two categories, 1 and 2, with no 0; the default 0 of an unset field names neither player nor
    /// alliance.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"TournamentCategory")]
    public enum TournamentCategory
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_CATEGORY_PLAYER", Value = 1)]
        TOURNAMENT_CATEGORY_PLAYER = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_CATEGORY_ALLIANCE", Value = 2)]
        TOURNAMENT_CATEGORY_ALLIANCE = 2
    }
  
    /// <summary>
    /// Seven rule types numbered 1 to 7 in a row with no 0 member.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"TournamentRuleType")]
    public enum TournamentRuleType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_BUILDING", Value = 1)]
        TOURNAMENT_RULE_TYPE_BUILDING = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_TRAINING", Value = 2)]
        TOURNAMENT_RULE_TYPE_TRAINING = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_KILLING", Value = 3)]
        TOURNAMENT_RULE_TYPE_KILLING = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_GATHERING", Value = 4)]
        TOURNAMENT_RULE_TYPE_GATHERING = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_GENERAL_EXP", Value = 5)]
        TOURNAMENT_RULE_TYPE_GENERAL_EXP = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_GENERAL_ENHANCE", Value = 6)]
        TOURNAMENT_RULE_TYPE_GENERAL_ENHANCE = 6,
            
        [global::ProtoBuf.ProtoEnum(Name = @"TOURNAMENT_RULE_TYPE_PLACED_FLAG", Value = 7)]
        TOURNAMENT_RULE_TYPE_PLACED_FLAG = 7
    }
  
    /// <summary>
    /// Twelve item types numbered 1 to 12 with no gaps and no 0; a value read from elsewhere above
    /// 12 still casts to this type and matches no member.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"PlayerItemType")]
    public enum PlayerItemType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_RESOURCE_BUNDLE", Value = 1)]
        ITEM_TYPE_RESOURCE_BUNDLE = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_SPEEDUP", Value = 2)]
        ITEM_TYPE_SPEEDUP = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_RANDOM_RELOCATE", Value = 3)]
        ITEM_TYPE_RANDOM_RELOCATE = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_FIXED_RELOCATE", Value = 4)]
        ITEM_TYPE_FIXED_RELOCATE = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_DEFENSE", Value = 5)]
        ITEM_TYPE_DEFENSE = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_MARCH_SPEEDUP", Value = 6)]
        ITEM_TYPE_MARCH_SPEEDUP = 6,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_GENERAL_EXP", Value = 7)]
        ITEM_TYPE_GENERAL_EXP = 7,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_GENERAL_GROWTH_POINT", Value = 8)]
        ITEM_TYPE_GENERAL_GROWTH_POINT = 8,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_EXTRA", Value = 9)]
        ITEM_TYPE_EXTRA = 9,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_ALLIANCE_MOVECITY", Value = 10)]
        ITEM_TYPE_ALLIANCE_MOVECITY = 10,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_MARCH_RECALL", Value = 11)]
        ITEM_TYPE_MARCH_RECALL = 11,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ITEM_TYPE_REBUILD_SATELLITE_CITY", Value = 12)]
        ITEM_TYPE_REBUILD_SATELLITE_CITY = 12
    }
  
    /// <summary>
    /// NONE at 0 marks an unset payment item; the three item kinds take 1 to 3.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"PaymentItemType")]
    public enum PaymentItemType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"NONE", Value = 0)]
        NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"RECHARGE", Value = 1)]
        RECHARGE = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"GOLDMINE", Value = 2)]
        GOLDMINE = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"OFFER", Value = 3)]
        OFFER = 3
    }

    /// <summary>
    /// The underlying type is int, so SCT_INVALID = -1 is legal in C#; protobuf encodes a negative
    /// enum number sign-extended to 64 bits, so -1 takes ten bytes as a varint while the members
    /// from 0 to 2 take one. CITY_TYPE_NONE (0), not SCT_INVALID, is what an unassigned field
    /// holds.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"SatelliteCityType")]
    public enum SatelliteCityType
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"CITY_TYPE_NONE", Value = 0)]
        CITY_TYPE_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CITY_TYPE_ECONOMY", Value = 1)]
        CITY_TYPE_ECONOMY = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CITY_TYPE_MILITARY", Value = 2)]
        CITY_TYPE_MILITARY = 2,

        // Marks no valid outer city; the server never sends it.
        [global::ProtoBuf.ProtoEnum(Name = @"SCT_INVALID", Value = -1)]
        SCT_INVALID = -1
    }

    /// <summary>
    /// PLACED_FLAG_NONE at 0 covers an unset status, SUCCESS is 1, and DELTA_LEVEL_FAILED at 2 is
    /// the only failure code listed.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"PlacedFlagStatus")]
    public enum PlacedFlagStatus
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"PLACED_FLAG_NONE", Value = 0)]
        PLACED_FLAG_NONE = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"PLACED_FLAG_SUCCESS", Value = 1)]
        PLACED_FLAG_SUCCESS = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"PLACED_FLAG_DELTA_LEVEL_FAILED", Value = 2)]
        PLACED_FLAG_DELTA_LEVEL_FAILED = 2
    }
  
    /// <summary>
    /// ALL sits at 0, so an unassigned trigger reads as ALL. The values are consecutive rather than
    /// powers of two and the type has no Flags attribute, so combining with | yields another member
    /// instead of a set, for example ATTACK_CITY | DEFEND_CITY is 3, which is ATTACK_PVE.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name = @"SkillEffectTriggerCondition")]
    public enum SkillEffectTriggerCondition
    {
            
        [global::ProtoBuf.ProtoEnum(Name = @"ALL", Value = 0)]
        ALL = 0,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ATTACK_CITY", Value = 1)]
        ATTACK_CITY = 1,
            
        [global::ProtoBuf.ProtoEnum(Name = @"DEFEND_CITY", Value = 2)]
        DEFEND_CITY = 2,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ATTACK_PVE", Value = 3)]
        ATTACK_PVE = 3,
            
        [global::ProtoBuf.ProtoEnum(Name = @"BATTLE_IN_RES", Value = 4)]
        BATTLE_IN_RES = 4,
            
        [global::ProtoBuf.ProtoEnum(Name = @"ATTACK_CITYWAR_TILE", Value = 5)]
        ATTACK_CITYWAR_TILE = 5,
            
        [global::ProtoBuf.ProtoEnum(Name = @"DEFENSE_CITYWAR_TILE", Value = 6)]
        DEFENSE_CITYWAR_TILE = 6,
            
        [global::ProtoBuf.ProtoEnum(Name = @"CITYWAR_PVE", Value = 7)]
        CITYWAR_PVE = 7,
            
        [global::ProtoBuf.ProtoEnum(Name = @"BATTLE_IN_FFORTRESS", Value = 8)]
        BATTLE_IN_FFORTRESS = 8
    }
}
