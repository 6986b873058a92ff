#pragma warning disable 1591, 0612, 3021 // csharp_disable_proto_field_warnings
#region Designer generated code

using pb = global::ProtoBuf;

namespace proto_structs
{
	/// <summary> Battles </summary>
	[pb::ProtoContract(Name = @"Battle")]
	[global::System.Serializable]
	public class Battle : pb::IExtensible
	{
		/// <summary>
		/// Holds fields with unknown tag numbers so a message read and written again keeps data
		/// from a newer schema instead of dropping it.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// Explicit implementation of the protobuf-net extension hook; createIfMissing false
		/// returns null when no unknown fields were read.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// The ref lets protobuf-net create the extension store lazily on first unknown field,
			// so messages without extras allocate nothing.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> The battle id </summary>
		[pb::ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = pb::DataFormat.Default)]
		public string id { get; set; }

		/// <summary> The battle type </summary>
		[pb::ProtoMember(2, IsRequired = true, Name = @"type", DataFormat = pb::DataFormat.TwosComplement)]
		public BattleType type { get; set; }

		/// <summary> The battle status </summary>
		[pb::ProtoMember(3, IsRequired = true, Name = @"status", DataFormat = pb::DataFormat.TwosComplement)]
		public BattleStatus status { get; set; }

		/// <summary> when the battle was created, server timestamp</summary>
		[pb::ProtoMember(4, IsRequired = true, Name = @"createdAt", DataFormat = pb::DataFormat.TwosComplement)]
		public ulong createdAt { get; set; }

		/// <summary> when the battle was started, server timestamp</summary>
		[global::System.ComponentModel.DefaultValue(default(ulong))]
		[pb::ProtoMember(5, IsRequired = false, Name = @"startedAt", DataFormat = pb::DataFormat.TwosComplement)]
		public ulong startedAt { get; set; }

		/// <summary> when the battle was siezed, server timestamp, only for NORMAL type</summary>
		[pb::ProtoMember(6, IsRequired = false, Name = @"siegedAt", DataFormat = pb::DataFormat.TwosComplement)]
		[global::System.ComponentModel.DefaultValue(default(ulong))]
		public ulong siegedAt { get; set; }

		/// <summary> when the battle was hijacked, server timestamp, only for NORMAL type</summary>
		[global::System.ComponentModel.DefaultValue(default(ulong))]
		[pb::ProtoMember(7, IsRequired = false, Name = @"hijackdAt", DataFormat = pb::DataFormat.TwosComplement)]
		public ulong hijackdAt { get; set; }

		/// <summary> The attacking party info</summary>
		[pb::ProtoMember(8, IsRequired = true, Name = @"attacker", DataFormat = pb::DataFormat.Default)]
		public TroopInfo attacker { get; set; }

		/// <summary> The defending party's info</summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[pb::ProtoMember(9, IsRequired = false, Name = @"defender", DataFormat = pb::DataFormat.Default)]
		public TroopInfo defender { get; set; }

		/// <summary> The battle result info, only set when the battle is finished</summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[pb::ProtoMember(10, IsRequired = false, Name = @"result", DataFormat = pb::DataFormat.Default)]
		public BattleResultInfo result { get; set; }

		/// <summary> The hijack info, only set when the battle is hijack type</summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[pb::ProtoMember(11, IsRequired = false, Name = @"hijackInfo", DataFormat = pb::DataFormat.Default)]
		public HijackInfo hijackInfo { get; set; }

		/// <summary> The world map X coordinates</summary>
		[pb::ProtoMember(12, IsRequired = true, Name = @"x", DataFormat = pb::DataFormat.TwosComplement)]
		public uint x { get; set; }

		/// <summary> The world map Y coordinates</summary>
		[pb::ProtoMember(13, IsRequired = true, Name = @"y", DataFormat = pb::DataFormat.TwosComplement)]
		public uint y { get; set; }

		/// <summary> The attacker name</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(14, IsRequired = false, Name = @"attacker_name", DataFormat = pb::DataFormat.Default)]
		public string attacker_name { get; set; } = "";

		/// <summary> attacker's level</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(15, IsRequired = false, Name = @"attacker_level", DataFormat = pb::DataFormat.TwosComplement)]
		public uint attacker_level { get; set; }

		/// <summary> attacker's fortress level</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(16, IsRequired = false, Name = @"attacker_fortress_level", DataFormat = pb::DataFormat.TwosComplement)]
		public uint attacker_fortress_level { get; set; }

		/// <summary> The attacker avatar</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(17, IsRequired = false, Name = @"attacker_icon", DataFormat = pb::DataFormat.Default)]
		public string attacker_icon { get; set; } = "";

		/// <summary> attacker's camp, NONE, ROW, COL</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(18, IsRequired = false, Name = @"attacker_camp", DataFormat = pb::DataFormat.TwosComplement)]
		public uint attacker_camp { get; set; }

		/// <summary> The defender's name</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(19, IsRequired = false, Name = @"defender_name", DataFormat = pb::DataFormat.Default)]
		public string defender_name { get; set; } = "";

		/// <summary> defender's level</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(20, IsRequired = false, Name = @"defender_level", DataFormat = pb::DataFormat.TwosComplement)]
		public uint defender_level { get; set; }

		/// <summary> defender's fortress level</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(21, IsRequired = false, Name = @"defender_fortress_level", DataFormat = pb::DataFormat.TwosComplement)]
		public uint defender_fortress_level { get; set; }

		/// <summary> The defender avatar</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(22, IsRequired = false, Name = @"defender_icon", DataFormat = pb::DataFormat.Default)]
		public string defender_icon { get; set; } = "";

		/// <summary> defender's camp, NONE, ROW, COL</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(23, IsRequired = false, Name = @"defender_camp", DataFormat = pb::DataFormat.TwosComplement)]
		public uint defender_camp { get; set; }

		/// <summary>location where the battle take place, for rpt</summary>
		[pb::ProtoMember(24, IsRequired = true, Name = @"location", DataFormat = pb::DataFormat.Default)]
		public BattleLocation location { get; set; }

		/// <summary> attacker's allianceID</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(25, IsRequired = false, Name = @"attackerAllianceId", DataFormat = pb::DataFormat.Default)]
		public string attackerAllianceId { get; set; } = "";

		/// <summary> attacker's allianceName</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(26, IsRequired = false, Name = @"attackerAllianceName", DataFormat = pb::DataFormat.Default)]
		public string attackerAllianceName { get; set; } = "";

		/// <summary> attacker's allianceTag</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(27, IsRequired = false, Name = @"attackerAllianceTag", DataFormat = pb::DataFormat.Default)]
		public string attackerAllianceTag { get; set; } = "";

		/// <summary> attacker's AllianceFlag</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(28, IsRequired = false, Name = @"attackerAllianceFlag", DataFormat = pb::DataFormat.Default)]
		public string attackerAllianceFlag { get; set; } = "";

		/// <summary> defender's allianceID</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(29, IsRequired = false, Name = @"defenderAllianceId", DataFormat = pb::DataFormat.Default)]
		public string defenderAllianceId { get; set; } = "";

		/// <summary> defender's allianceName</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(30, IsRequired = false, Name = @"defenderAllianceName", DataFormat = pb::DataFormat.Default)]
		public string defenderAllianceName { get; set; } = "";

		/// <summary> defender's allianceTag</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(31, IsRequired = false, Name = @"defenderAllianceTag", DataFormat = pb::DataFormat.Default)]
		public string defenderAllianceTag { get; set; } = "";

		/// <summary> defender's AllianceFlag</summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(32, IsRequired = false, Name = @"defenderAllianceFlag", DataFormat = pb::DataFormat.Default)]
		public string defenderAllianceFlag { get; set; } = "";

		/// <summary> get the push info, this is the last turn feed</summary>
		[pb::ProtoMember(33, IsRequired = true, Name = @"lastTurn", DataFormat = pb::DataFormat.Default)]
		public bool lastTurn { get; set; }

		/// <summary> feats getted by attacker last turn.</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(34, IsRequired = false, Name = @"attackerGetFeats", DataFormat = pb::DataFormat.TwosComplement)]
		public uint attackerGetFeats { get; set; }

		/// <summary> feats getted by defender last turn</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(35, IsRequired = false, Name = @"defenderGetFeats", DataFormat = pb::DataFormat.TwosComplement)]
		public uint defenderGetFeats { get; set; }
	}

	/// <summary> Used to pinpoint the location of the battle </summary>
	[pb::ProtoContract(Name = @"BattleLocation")]
	[global::System.Serializable]
	public class BattleLocation : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> The battle location type</summary>
		[pb::ProtoMember(1, IsRequired = true, Name = @"locationType", DataFormat = pb::DataFormat.TwosComplement)]
		public BattleLocationType locationType { get; set; }

		/// <summary> if BattleLocationType == CITY, the City name</summary>
		[pb::ProtoMember(2, IsRequired = true, Name = @"cityName", DataFormat = pb::DataFormat.Default)]
		public string cityName { get; set; }

		/// <summary> if BattleLocationType == CITY, the City level</summary>
		[pb::ProtoMember(3, IsRequired = true, Name = @"cityLevel", DataFormat = pb::DataFormat.TwosComplement)]
		public uint cityLevel { get; set; }

		/// <summary> if BattleLocationType == RESOURCE, the resource kind</summary>
		[pb::ProtoMember(4, IsRequired = true, Name = @"resourceType", DataFormat = pb::DataFormat.TwosComplement)]
		public ResourceType resourceType { get; set; }

		/// <summary> if BattleLocationType == RESOURCE, the resource level</summary>
		[pb::ProtoMember(5, IsRequired = true, Name = @"resourceLevel", DataFormat = pb::DataFormat.TwosComplement)]
		public uint resourceLevel { get; set; }

		/// <summary> if BattleLocationType == PVE, the pve level</summary>
		[pb::ProtoMember(6, IsRequired = true, Name = @"pveLevel", DataFormat = pb::DataFormat.TwosComplement)]
		public uint pveLevel { get; set; }
	}

	/// <summary> The attack/defend troop info </summary>
	[pb::ProtoContract(Name = @"TroopInfo")]
	[global::System.Serializable]
	public class TroopInfo : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> Hold player id if this is a player's troop </summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(1, IsRequired = false, Name = @"player_id", DataFormat = pb::DataFormat.Default)]
		public string player_id { get; set; } = "";

		/// <summary> Hold the march team id if this is a player's troop </summary>
		[global::System.ComponentModel.DefaultValue("")]
		[pb::ProtoMember(2, IsRequired = false, Name = @"march_team_id", DataFormat = pb::DataFormat.Default)]
		public string march_team_id { get; set; } = "";
		/// <summary>
		/// Repeated field with no setter; protobuf-net appends into the existing list while
		/// reading, so an empty list, never null, means no groups.
		/// </summary>
		[pb::ProtoMember(3, Name = @"groups", DataFormat = pb::DataFormat.Default)]
		public global::System.Collections.Generic.List<UnitGroupInfo> groups { get; } = new global::System.Collections.Generic.List<UnitGroupInfo>();

		/// <summary> The total wall hp, only set if the defender has a wall</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(4, IsRequired = false, Name = @"wall_hp", DataFormat = pb::DataFormat.TwosComplement)]
		public uint wall_hp { get; set; }

		/// <summary> The wall level, only set if the defender has a wall</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(5, IsRequired = false, Name = @"wall_lvl", DataFormat = pb::DataFormat.TwosComplement)]
		public uint wall_lvl { get; set; }

		/// <summary> The total player city power(only the player's city) </summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(6, IsRequired = false, Name = @"power", DataFormat = pb::DataFormat.TwosComplement)]
		public uint power { get; set; }
	}

	/// <summary> Hijack info </summary>
	[pb::ProtoContract(Name = @"HijackInfo")]
	[global::System.Serializable]
	public class HijackInfo : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> The points/food resource stolen(Credits)</summary>
		[pb::ProtoMember(1, IsRequired = true, Name = @"food", DataFormat = pb::DataFormat.TwosComplement)]
		public ulong food { get; set; }

		/// <summary> The silver resources stolen</summary>
		[pb::ProtoMember(2, IsRequired = true, Name = @"silver", DataFormat = pb::DataFormat.TwosComplement)]
		public ulong silver { get; set; }

		/// <summary> The wood resources stolen</summary>
		[pb::ProtoMember(3, IsRequired = true, Name = @"wood", DataFormat = pb::DataFormat.TwosComplement)]
		public ulong wood { get; set; }

		/// <summary> The items found </summary>
		[pb::ProtoMember(4, Name = @"itemList", DataFormat = pb::DataFormat.Default)]
		public global::System.Collections.Generic.List<Reward> itemList { get; } = new global::System.Collections.Generic.List<Reward>();

		/// <summary> The exp number found</summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(5, IsRequired = false, Name = @"exp", DataFormat = pb::DataFormat.TwosComplement)]
		public uint exp { get; set; }
	}

	/// <summary> army unit group, a collection of Soldier of the same type </summary>
	[pb::ProtoContract(Name = @"UnitGroupInfo")]
	[global::System.Serializable]
	public class UnitGroupInfo : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> The unit's name</summary>
		[pb::ProtoMember(1, IsRequired = true, Name = @"unit_name", DataFormat = pb::DataFormat.Default)]
		public string unit_name { get; set; }

		/// <summary> The unit's level</summary>
		[pb::ProtoMember(2, IsRequired = true, Name = @"unit_level", DataFormat = pb::DataFormat.TwosComplement)]
		public int unit_level { get; set; }

		/// <summary> quantity of unit</summary>
		[pb::ProtoMember(3, IsRequired = true, Name = @"unit_qty", DataFormat = pb::DataFormat.TwosComplement)]
		public long unit_qty { get; set; }

		/// <summary> Troop position in army</summary>
		[pb::ProtoMember(4, IsRequired = true, Name = @"pos", DataFormat = pb::DataFormat.TwosComplement)]
		public int pos { get; set; }

		/// <summary> single attack force, not multiplied by unit_qty</summary>
		[pb::ProtoMember(5, IsRequired = true, Name = @"attack", DataFormat = pb::DataFormat.TwosComplement)]
		public int attack { get; set; }

		/// <summary> single defense force, not multiplied by unit_qty</summary>
		[pb::ProtoMember(6, IsRequired = true, Name = @"defense", DataFormat = pb::DataFormat.TwosComplement)]
		public int defense { get; set; }

		/// <summary> single Life point, not multiplied by unit_qty</summary>
		[pb::ProtoMember(7, IsRequired = true, Name = @"life", DataFormat = pb::DataFormat.TwosComplement)]
		public int life { get; set; }

		/// <summary>  Distance to attack</summary>
		[pb::ProtoMember(8, IsRequired = true, Name = @"range", DataFormat = pb::DataFormat.TwosComplement)]
		public int range { get; set; }

		/// <summary> Movement speed</summary>
		[pb::ProtoMember(9, IsRequired = true, Name = @"move_speed", DataFormat = pb::DataFormat.TwosComplement)]
		public int move_speed { get; set; }

		/// <summary> Attack frequency</summary>
		[pb::ProtoMember(10, IsRequired = true, Name = @"attack_speed", DataFormat = pb::DataFormat.TwosComplement)]
		public int attack_speed { get; set; }

		/// <summary> Hero's name</summary>
		[pb::ProtoMember(11, IsRequired = true, Name = @"hero_name", DataFormat = pb::DataFormat.Default)]
		public string hero_name { get; set; }

		/// <summary> hero's level, 0 for no hero</summary>
		[pb::ProtoMember(12, IsRequired = true, Name = @"hero_level", DataFormat = pb::DataFormat.TwosComplement)]
		public int hero_level { get; set; }
		/// <summary>
		/// Repeated and getter-only like groups; protobuf-net appends decoded entries to this list,
		/// and it stays empty when the wire carries none.
		/// </summary>
		[pb::ProtoMember(13, Name = @"skillInfos", DataFormat = pb::DataFormat.Default)]
		public global::System.Collections.Generic.List<GeneralSkillInfo> skillInfos { get; } = new global::System.Collections.Generic.List<GeneralSkillInfo>();

		/// <summary> hero's evolve stage</summary>
		[pb::ProtoMember(14, IsRequired = true, Name = @"hero_evolve", DataFormat = pb::DataFormat.TwosComplement)]
		public uint hero_evolve { get; set; }

		/// <summary> hero's enhance level</summary>
		[pb::ProtoMember(15, IsRequired = true, Name = @"hero_enhance", DataFormat = pb::DataFormat.TwosComplement)]
		public uint hero_enhance { get; set; }
		/// <summary>
		/// Required field: protobuf-net writes it even when it is 0, and a payload lacking it fails
		/// to deserialize, so the sender must always set it.
		/// </summary>
		[pb::ProtoMember(16, IsRequired = true, Name = @"finalLeaderShip", DataFormat = pb::DataFormat.TwosComplement)]
		public uint finalLeaderShip { get; set; }
	}

	/// <summary>
	/// Only pos and quantity are carried; match pos against UnitGroupInfo.pos from the same side's
	/// TroopInfo to recover unit details.
	/// </summary>
	[pb::ProtoContract(Name = @"SimpleUnit")]
	[global::System.Serializable]
	public class SimpleUnit : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> Troop position</summary>
		[pb::ProtoMember(1, IsRequired = true, Name = @"pos", DataFormat = pb::DataFormat.TwosComplement)]
		public int pos { get; set; }

		/// <summary> quantity of unit</summary>
		[pb::ProtoMember(2, IsRequired = true, Name = @"quantity", DataFormat = pb::DataFormat.TwosComplement)]
		public long quantity { get; set; }
	}

	/// <summary> The battle (final) result info </summary>
	[pb::ProtoContract(Name = @"BattleResultInfo")]
	[global::System.Serializable]
	public class BattleResultInfo : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary> The total game turns</summary>
		[pb::ProtoMember(1, IsRequired = true, Name = @"total_turns", DataFormat = pb::DataFormat.TwosComplement)]
		public int total_turns { get; set; }

		/// <summary> The winner faction id, 0 or 1</summary>
		[pb::ProtoMember(2, IsRequired = true, Name = @"winner_faction_id", DataFormat = pb::DataFormat.TwosComplement)]
		public int winner_faction_id { get; set; }

		/// <summary> Contains the remaining attacker's army unit quantity</summary>
		[pb::ProtoMember(3, Name = @"attacker_remains", DataFormat = pb::DataFormat.Default)]
		public global::System.Collections.Generic.List<SimpleUnit> attacker_remains { get; } = new global::System.Collections.Generic.List<SimpleUnit>();

		/// <summary> Contains the remaining defender's army unit quantity</summary>
		[pb::ProtoMember(4, Name = @"defender_remains", DataFormat = pb::DataFormat.Default)]
		public global::System.Collections.Generic.List<SimpleUnit> defender_remains { get; } = new global::System.Collections.Generic.List<SimpleUnit>();

		/// <summary>
		/// Absent from the wire reads as 0, so a missing value cannot be told apart from a wall
		/// left with no hp; read it together with defender.wall_hp, which is also 0 when there is
		/// no wall.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(default(uint))]
		[pb::ProtoMember(5, IsRequired = false, Name = @"wall_hp_remain", DataFormat = pb::DataFormat.TwosComplement)]
		public uint wall_hp_remain { get; set; }
	}

	/// <summary> Includes the battle summary info </summary>
	[pb::ProtoContract(Name = @"RpBattleInfo")]
	[global::System.Serializable]
	public class RpBattleInfo : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Optional message field that stays null when absent, so callers must null-check it before
		/// reading status from it.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[pb::ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = pb::DataFormat.Default)]
		public RpData rpData { get; set; }

		/// <summary> Battle info </summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[pb::ProtoMember(2, IsRequired = false, Name = @"info", DataFormat = pb::DataFormat.Default)]
		public Battle info { get; set; }
	}

	/// <summary> Get battle list </summary>
	[pb::ProtoContract(Name = @"RpBattleList")]
	[global::System.Serializable]
	public class RpBattleList : pb::IExtensible
	{
		/// <summary>
		/// Same unknown-field store as in Battle; keeps unrecognised tags for round-tripping.
		/// </summary>
		private pb::IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this while reading and writing; it is not meant for direct use.
		/// </summary>
		pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Lazily creates the store through the ref only when createIfMissing is true.
			return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// May be null when the reply omits it; battleList is still usable in that case because it
		/// is initialized here and never null.
		/// </summary>
		[global::System.ComponentModel.DefaultValue(null)]
		[pb::ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = pb::DataFormat.Default)]
		public RpData rpData { get; set; }
		/// <summary>
		/// Appended to in wire order during deserialization; an empty list is a valid reply meaning
		/// no battles.
		/// </summary>
		[pb::ProtoMember(2, Name = @"battleList", DataFormat = pb::DataFormat.Default)]
		public global::System.Collections.Generic.List<Battle> battleList { get; } = new global::System.Collections.Generic.List<Battle>();
	}
}

#pragma warning restore 1591, 0612, 3021
#endregion
