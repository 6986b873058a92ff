using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// The four camps and the neutral side. The camps are numbered 0 to 3 (the locale keys
    /// common.camp0..3 and the camp art follow the number); each camp has a compass name and a
    /// faction name for the same value. NEUTRAL also bounds the camp-indexed tables.
    /// </summary>
    [ProtoContract(Name = "CampType")]
    public enum CampType
    {
        [ProtoEnum(Name = "CAMP_TYPE_NONE", Value = -1)]
        CAMP_TYPE_NONE = -1,
        [ProtoEnum(Name = "CAMP_TYPE_N", Value = 0)]
        CAMP_TYPE_N = 0,
        [ProtoEnum(Name = "CAMP_TYPE_E", Value = 1)]
        CAMP_TYPE_E = 1,
        [ProtoEnum(Name = "CAMP_TYPE_S", Value = 2)]
        CAMP_TYPE_S = 2,
        [ProtoEnum(Name = "CAMP_TYPE_W", Value = 3)]
        CAMP_TYPE_W = 3,
        [ProtoEnum(Name = "CAMP_TYPE_KAII", Value = 0)]
        CAMP_TYPE_KAII = CAMP_TYPE_N,
        [ProtoEnum(Name = "CAMP_TYPE_LONGZILIAN", Value = 1)]
        CAMP_TYPE_LONGZILIAN = CAMP_TYPE_E,
        [ProtoEnum(Name = "CAMP_TYPE_HUDADS", Value = 2)]
        CAMP_TYPE_HUDADS = CAMP_TYPE_S,
        [ProtoEnum(Name = "CAMP_TYPE_ZHIPEMAN", Value = 3)]
        CAMP_TYPE_ZHIPEMAN = CAMP_TYPE_W,
        [ProtoEnum(Name = "CAMP_TYPE_NEUTRAL", Value = 4)]
        CAMP_TYPE_NEUTRAL = 4,
        /// <summary>One past the last camp a player can belong to.</summary>
        [ProtoEnum(Name = "CAMP_TYPE_MAX", Value = 4)]
        CAMP_TYPE_MAX = 4,
    }

    /// <summary>
    /// The folder a bookmark is kept in.
    /// </summary>
    [ProtoContract(Name = "BookmarkCategory")]
    public enum BookmarkCategory
    {
        [ProtoEnum(Name = "FAVOR", Value = 0)]
        FAVOR = 0,
        [ProtoEnum(Name = "FRIEND", Value = 1)]
        FRIEND = 1,
        [ProtoEnum(Name = "ENEMY", Value = 2)]
        ENEMY = 2,
    }

    /// <summary>
    /// Kind of tile a bookmark points at. The client names none of the kinds, so the number passes
    /// through as sent.
    /// </summary>
    [ProtoContract(Name = "BookmarkType", EnumPassthru = true)]
    public enum BookmarkType
    {
    }

    /// <summary>
    /// Kind of an alliance diary entry. The client names none of the kinds, so the number passes
    /// through as sent.
    /// </summary>
    [ProtoContract(Name = "AllianceDiaryType", EnumPassthru = true)]
    public enum AllianceDiaryType
    {
    }

    /// <summary>
    /// Where a battle is fought.
    /// </summary>
    [ProtoContract(Name = "BattleType")]
    public enum BattleType
    {
        [ProtoEnum(Name = "BATTLE_TYPE_CITY", Value = 1)]
        BATTLE_TYPE_CITY = 1,
        [ProtoEnum(Name = "BATTLE_TYPE_WILD", Value = 2)]
        BATTLE_TYPE_WILD = 2,
        [ProtoEnum(Name = "BATTLE_TYPE_PRIVATE_RAID", Value = 3)]
        BATTLE_TYPE_PRIVATE_RAID = 3,
        [ProtoEnum(Name = "BATTLE_TYPE_FRONTIER_FORTRESS", Value = 4)]
        BATTLE_TYPE_FRONTIER_FORTRESS = 4,
    }

    /// <summary>
    /// State of a battle. Any state the client does not name (a battle under way) passes through as
    /// its number.
    /// </summary>
    [ProtoContract(Name = "BattleStatus", EnumPassthru = true)]
    public enum BattleStatus
    {
        [ProtoEnum(Name = "BATTLE_STATUS_NOT_STARTED", Value = 1)]
        BATTLE_STATUS_NOT_STARTED = 1,
        [ProtoEnum(Name = "BATTLE_STATUS_CLOSED", Value = 3)]
        BATTLE_STATUS_CLOSED = 3,
    }

    /// <summary>
    /// What stands on the tile a battle is fought on.
    /// </summary>
    [ProtoContract(Name = "BattleLocationType")]
    public enum BattleLocationType
    {
        [ProtoEnum(Name = "LOCATION_CITY", Value = 1)]
        LOCATION_CITY = 1,
        [ProtoEnum(Name = "LOCATION_RESOURCE", Value = 2)]
        LOCATION_RESOURCE = 2,
    }

    /// <summary>
    /// Winner of a raid. Only the attacker's win is named; any other outcome passes through as its
    /// number.
    /// </summary>
    [ProtoContract(Name = "BattleResult", EnumPassthru = true)]
    public enum BattleResult
    {
        [ProtoEnum(Name = "RESULT_ATTACKER", Value = 1)]
        RESULT_ATTACKER = 1,
    }
}
