/*
 * Declares protobuf-net message contracts for alliance data: the alliance record, its members and
 * applicants, diary entries, raids and raid history, donation scores and bookmarks. Each class
 * keeps one private backing field per property, and the ProtoMember number on the property fixes
 * where that value sits in the binary encoding. RaidPlayerInfo, RaidHistoryPlayerInfo and
 * ContributeDiary also appear as nested members inside other contracts here. Every class
 * implements IExtensible, so wire fields a class has no property for are kept in a per-instance
 * extension store instead of being dropped. The classes contain no logic; protobuf-net reads and
 * writes them entirely through the attributes.
 */
using System;
using ProtoBuf;
using System.ComponentModel;

namespace proto_structs
{
    /// <summary>
    /// Largest contract here, with nineteen members: fields 1 to 18 are marked required, so
    /// protobuf-net writes them even when they hold a default such as 0, false or the empty string,
    /// while upgradeAt (19) is optional. Field numbers 1 to 15 fit in a one-byte key and 16 and
    /// above need two bytes, so createdAt, dismissAt, placedFlag and upgradeAt each cost one extra
    /// byte per message.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceInfo")]
    public class AllianceInfo : IExtensible
    {
        /// <summary>
        /// Strings use DataFormat.Default, which encodes them as length-delimited fields: for field
        /// 1 the key byte is 0x0A (1 &lt;&lt; 3 | wire type 2), followed by a varint byte count and
        /// then the UTF-8 bytes.
        /// </summary>
        private string _id;
        /// <summary>
        /// The number in ProtoMember, not the Name or the property name, identifies the field in
        /// the binary form; renumbering it makes data written earlier decode into a different
        /// member or be ignored.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _name;
        [ProtoMember(2, IsRequired = true, Name = @"name", DataFormat = DataFormat.Default)]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _tag;
        [ProtoMember(3, IsRequired = true, Name = @"tag", DataFormat = DataFormat.Default)]
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        private string _flag;
        [ProtoMember(4, IsRequired = true, Name = @"flag", DataFormat = DataFormat.Default)]
        public string flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
        private string _desc;
        [ProtoMember(5, IsRequired = true, Name = @"desc", DataFormat = DataFormat.Default)]
        public string desc
        {
            get { return _desc; }
            set { _desc = value; }
        }
        private string _announcement;
        [ProtoMember(6, IsRequired = true, Name = @"announcement", DataFormat = DataFormat.Default)]
        public string announcement
        {
            get { return _announcement; }
            set { _announcement = value; }
        }
        private uint _level;
        /// <summary>
        /// TwosComplement selects plain varint encoding, so small values stay short: 5 is one byte
        /// and 300 becomes 0xAC 0x02, preceded by the key 0x38 (7 &lt;&lt; 3 | wire type 0).
        /// </summary>
        [ProtoMember(7, IsRequired = true, Name = @"level", DataFormat = DataFormat.TwosComplement)]
        public uint level
        {
            get { return _level; }
            set { _level = value; }
        }
        private uint _requiredLevel;
        [ProtoMember(8, IsRequired = true, Name = @"requiredLevel", DataFormat = DataFormat.TwosComplement)]
        public uint requiredLevel
        {
            get { return _requiredLevel; }
            set { _requiredLevel = value; }
        }
        /// <summary>
        /// ulong values also go out as varints, seven bits per byte, so a value that uses all 64
        /// bits takes ten bytes while values under 128 take one.
        /// </summary>
        private ulong _power;
        [ProtoMember(9, IsRequired = true, Name = @"power", DataFormat = DataFormat.TwosComplement)]
        public ulong power
        {
            get { return _power; }
            set { _power = value; }
        }
        private string _leaderName;
        [ProtoMember(10, IsRequired = true, Name = @"leaderName", DataFormat = DataFormat.Default)]
        public string leaderName
        {
            get { return _leaderName; }
            set { _leaderName = value; }
        }
        private uint _memberCount;
        [ProtoMember(11, IsRequired = true, Name = @"memberCount", DataFormat = DataFormat.TwosComplement)]
        public uint memberCount
        {
            get { return _memberCount; }
            set { _memberCount = value; }
        }
        private uint _applicationCount;
        [ProtoMember(12, IsRequired = true, Name = @"applicationCount", DataFormat = DataFormat.TwosComplement)]
        public uint applicationCount
        {
            get { return _applicationCount; }
            set { _applicationCount = value; }
        }
        private ulong _gold;
        [ProtoMember(13, IsRequired = true, Name = @"gold", DataFormat = DataFormat.TwosComplement)]
        public ulong gold
        {
            get { return _gold; }
            set { _gold = value; }
        }
        /// <summary>
        /// A bool is written as a varint 0 or 1; because the field is required, false is still sent
        /// as key 0x70 followed by 0x00 rather than left out.
        /// </summary>
        private bool _openApplication;
        [ProtoMember(14, IsRequired = true, Name = @"openApplication", DataFormat = DataFormat.Default)]
        public bool openApplication
        {
            get { return _openApplication; }
            set { _openApplication = value; }
        }
        private bool _openEnrollment;
        [ProtoMember(15, IsRequired = true, Name = @"openEnrollment", DataFormat = DataFormat.Default)]
        public bool openEnrollment
        {
            get { return _openEnrollment; }
            set { _openEnrollment = value; }
        }
        /// <summary>
        /// Field 16 is the first number needing a two-byte key: 16 &lt;&lt; 3 = 128, which encodes
        /// as 0x80 0x01.
        /// </summary>
        private ulong _createdAt;
        [ProtoMember(16, IsRequired = true, Name = @"createdAt", DataFormat = DataFormat.TwosComplement)]
        public ulong createdAt
        {
            get { return _createdAt; }
            set { _createdAt = value; }
        }
        private ulong _dismissAt;
        [ProtoMember(17, IsRequired = true, Name = @"dismissAt", DataFormat = DataFormat.TwosComplement)]
        public ulong dismissAt
        {
            get { return _dismissAt; }
            set { _dismissAt = value; }
        }
        /// <summary>
        /// Field 18 gives the key 144, encoded as 0x90 0x01, and the value itself is an ordinary
        /// uint varint.
        /// </summary>
        private uint _placedFlag;
        [ProtoMember(18, IsRequired = true, Name = @"placedFlag", DataFormat = DataFormat.TwosComplement)]
        public uint placedFlag
        {
            get { return _placedFlag; }
            set { _placedFlag = value; }
        }
        /// <summary>
        /// The initializer and the DefaultValue attribute agree on 0: protobuf-net skips writing
        /// upgradeAt when it equals 0, and a reader that finds the field absent keeps the initial
        /// value, so both sides see 0. If the two ever differed, an omitted value would read back
        /// as the initializer rather than the sent value. Its key is 19 &lt;&lt; 3 = 152, encoded
        /// as 0x98 0x01.
        /// </summary>
        private ulong _upgradeAt = default(ulong);
        [DefaultValue(default(ulong))]
        [ProtoMember(19, IsRequired = false, Name = @"upgradeAt", DataFormat = DataFormat.TwosComplement)]
        public ulong upgradeAt
        {
            get { return _upgradeAt; }
            set { _upgradeAt = value; }
        }
        /// <summary>
        /// Holds wire fields this class has no property for; protobuf-net fills it during
        /// deserialization and writes it back on serialization, so unrecognised fields survive a
        /// read and rewrite through this type.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// Extensible.GetExtensionObject creates the store on demand only when createIfMissing is
        /// true; with false and nothing stored yet it returns null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// A join request with five required fields; numbers 1 to 4 line up with the same four
    /// properties in AllianceMember and RaidPlayerInfo, but that match is only by number, so
    /// renumbering one contract does not change the others.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceApplication")]
    public class AllianceApplication : IExtensible
    {
        private string _playerId;
        [ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _playerName;
        [ProtoMember(2, IsRequired = true, Name = @"playerName", DataFormat = DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private string _playerIcon;
        [ProtoMember(3, IsRequired = true, Name = @"playerIcon", DataFormat = DataFormat.Default)]
        public string playerIcon
        {
            get { return _playerIcon; }
            set { _playerIcon = value; }
        }
        private uint _playerLevel;
        [ProtoMember(4, IsRequired = true, Name = @"playerLevel", DataFormat = DataFormat.TwosComplement)]
        public uint playerLevel
        {
            get { return _playerLevel; }
            set { _playerLevel = value; }
        }
        private ulong _appliedTime;
        /// <summary>
        /// Sent as a ulong varint; the contract fixes no unit or epoch for this value.
        /// </summary>
        [ProtoMember(5, IsRequired = true, Name = @"appliedTime", DataFormat = DataFormat.TwosComplement)]
        public ulong appliedTime
        {
            get { return _appliedTime; }
            set { _appliedTime = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Roster entry with ten required members; title and camp use TwosComplement, so their values
    /// are written as varints like the plain integer fields.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceMember")]
    public class AllianceMember : IExtensible
    {
        private string _playerId;
        [ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _playerName;
        [ProtoMember(2, IsRequired = true, Name = @"playerName", DataFormat = DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private string _playerIcon;
        [ProtoMember(3, IsRequired = true, Name = @"playerIcon", DataFormat = DataFormat.Default)]
        public string playerIcon
        {
            get { return _playerIcon; }
            set { _playerIcon = value; }
        }
        private uint _playerLevel;
        [ProtoMember(4, IsRequired = true, Name = @"playerLevel", DataFormat = DataFormat.TwosComplement)]
        public uint playerLevel
        {
            get { return _playerLevel; }
            set { _playerLevel = value; }
        }
        /// <summary>
        /// allianceTitle in AllianceDiary and title in AllianceTitleCount use the same
        /// AllianceTitle type with the same DataFormat, so a value decodes alike in all three
        /// contracts.
        /// </summary>
        private AllianceTitle _title;
        [ProtoMember(5, IsRequired = true, Name = @"title", DataFormat = DataFormat.TwosComplement)]
        public AllianceTitle title
        {
            get { return _title; }
            set { _title = value; }
        }
        private ulong _power;
        [ProtoMember(6, IsRequired = true, Name = @"power", DataFormat = DataFormat.TwosComplement)]
        public ulong power
        {
            get { return _power; }
            set { _power = value; }
        }
        private ulong _lastActiveAt;
        [ProtoMember(7, IsRequired = true, Name = @"lastActiveAt", DataFormat = DataFormat.TwosComplement)]
        public ulong lastActiveAt
        {
            get { return _lastActiveAt; }
            set { _lastActiveAt = value; }
        }
        /// <summary>
        /// x and y are fields 8 and 9 here, each a plain uint varint; AllianceMemberShortcut uses
        /// numbers 2 and 3 for properties with the same names, so the two encodings do not match
        /// field for field.
        /// </summary>
        private uint _x;
        [ProtoMember(8, IsRequired = true, Name = @"x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(9, IsRequired = true, Name = @"y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// camp uses CampType with TwosComplement both here and in RaidPlayerInfo, field 10 here
        /// and field 9 there.
        /// </summary>
        private CampType _camp;
        [ProtoMember(10, IsRequired = true, Name = @"camp", DataFormat = DataFormat.TwosComplement)]
        public CampType camp
        {
            get { return _camp; }
            set { _camp = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Reduced member record holding only playerId, x and y; because numbering restarts at 1, its
    /// bytes cannot be read as an AllianceMember without the values landing in other members.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceMemberShortcut")]
    public class AllianceMemberShortcut : IExtensible
    {
        private string _playerId;
        [ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private uint _x;
        [ProtoMember(2, IsRequired = true, Name = @"x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(3, IsRequired = true, Name = @"y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Pairs gold with contribute as two required ulong varints; among these contracts it appears
    /// only as optional field 7 of AllianceDiary.
    /// </summary>
    [Serializable, ProtoContract(Name = @"ContributeDiary")]
    public class ContributeDiary : IExtensible
    {
        private ulong _gold;
        [ProtoMember(1, IsRequired = true, Name = @"gold", DataFormat = DataFormat.TwosComplement)]
        public ulong gold
        {
            get { return _gold; }
            set { _gold = value; }
        }
        private ulong _contribute;
        [ProtoMember(2, IsRequired = true, Name = @"contribute", DataFormat = DataFormat.TwosComplement)]
        public ulong contribute
        {
            get { return _contribute; }
            set { _contribute = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Mixes required and optional members: Id, type, allianceTitle and CreatedAt are always
    /// written, while playerName, operatorName, contributeDiary and AllianceLevel are left out
    /// whenever they equal their declared default.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceDiary")]
    public class AllianceDiary : IExtensible
    {
        private string _Id;
        [ProtoMember(1, IsRequired = true, Name = @"Id", DataFormat = DataFormat.Default)]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        private AllianceDiaryType _type;
        [ProtoMember(2, IsRequired = true, Name = @"type", DataFormat = DataFormat.TwosComplement)]
        public AllianceDiaryType type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Starts as the empty string, matching DefaultValue(""), so an entry sent without this
        /// field reads back as "" rather than null, and protobuf-net skips writing it when it is
        /// "".
        /// </summary>
        private string _playerName = string.Empty;
        [DefaultValue("")]
        [ProtoMember(3, IsRequired = false, Name = @"playerName", DataFormat = DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        /// <summary>
        /// Follows the same rule as playerName: an empty operatorName is left off the wire and
        /// comes back empty after a read.
        /// </summary>
        private string _operatorName = string.Empty;
        [DefaultValue("")]
        [ProtoMember(4, IsRequired = false, Name = @"operatorName", DataFormat = DataFormat.Default)]
        public string operatorName
        {
            get { return _operatorName; }
            set { _operatorName = value; }
        }
        private AllianceTitle _allianceTitle;
        [ProtoMember(5, IsRequired = true, Name = @"allianceTitle", DataFormat = DataFormat.TwosComplement)]
        public AllianceTitle allianceTitle
        {
            get { return _allianceTitle; }
            set { _allianceTitle = value; }
        }
        private ulong _CreatedAt;
        [ProtoMember(6, IsRequired = true, Name = @"CreatedAt", DataFormat = DataFormat.TwosComplement)]
        public ulong CreatedAt
        {
            get { return _CreatedAt; }
            set { _CreatedAt = value; }
        }
        /// <summary>
        /// Null by default and omitted from the output while null, so readers get null unless the
        /// sender set it; when present it is written as a length-delimited ContributeDiary
        /// sub-message under key 0x3A (7 &lt;&lt; 3 | wire type 2).
        /// </summary>
        private ContributeDiary _contributeDiary = null;
        [DefaultValue(null)]
        [ProtoMember(7, IsRequired = false, Name = @"contributeDiary", DataFormat = DataFormat.Default)]
        public ContributeDiary contributeDiary
        {
            get { return _contributeDiary; }
            set { _contributeDiary = value; }
        }
        /// <summary>
        /// Optional with default 0, so after a round trip a level of 0 cannot be told apart from a
        /// field that was never sent.
        /// </summary>
        private uint _AllianceLevel = default(uint);
        [DefaultValue(default(uint))]
        [ProtoMember(8, IsRequired = false, Name = @"AllianceLevel", DataFormat = DataFormat.TwosComplement)]
        public uint AllianceLevel
        {
            get { return _AllianceLevel; }
            set { _AllianceLevel = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Pairs one title value with a count; both are required, so a count of 0 is still written
    /// rather than omitted.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceTitleCount")]
    public class AllianceTitleCount : IExtensible
    {
        private AllianceTitle _title;
        [ProtoMember(1, IsRequired = true, Name = @"title", DataFormat = DataFormat.TwosComplement)]
        public AllianceTitle title
        {
            get { return _title; }
            set { _title = value; }
        }
        private uint _count;
        [ProtoMember(2, IsRequired = true, Name = @"count", DataFormat = DataFormat.TwosComplement)]
        public uint count
        {
            get { return _count; }
            set { _count = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Nests two RaidPlayerInfo messages, attacker and defender, each written as a length-delimited
    /// sub-message under keys 0x12 and 0x1A, followed by varint fields type and raidAt.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceRaid")]
    public class AllianceRaid : IExtensible
    {
        private string _id;
        [ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private RaidPlayerInfo _attacker;
        [ProtoMember(2, IsRequired = true, Name = @"attacker", DataFormat = DataFormat.Default)]
        public RaidPlayerInfo attacker
        {
            get { return _attacker; }
            set { _attacker = value; }
        }
        private RaidPlayerInfo _defender;
        [ProtoMember(3, IsRequired = true, Name = @"defender", DataFormat = DataFormat.Default)]
        public RaidPlayerInfo defender
        {
            get { return _defender; }
            set { _defender = value; }
        }
        private RaidType _type;
        [ProtoMember(4, IsRequired = true, Name = @"type", DataFormat = DataFormat.TwosComplement)]
        public RaidType type
        {
            get { return _type; }
            set { _type = value; }
        }
        private ulong _raidAt;
        [ProtoMember(5, IsRequired = true, Name = @"raidAt", DataFormat = DataFormat.TwosComplement)]
        public ulong raidAt
        {
            get { return _raidAt; }
            set { _raidAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Participant record nested in AllianceRaid; after the four player fields it shares with
    /// AllianceMember it carries allianceId and allianceTag, then x, y and camp as fields 7 to 9.
    /// </summary>
    [Serializable, ProtoContract(Name = @"RaidPlayerInfo")]
    public class RaidPlayerInfo : IExtensible
    {
        private string _playerId;
        [ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _playerName;
        [ProtoMember(2, IsRequired = true, Name = @"playerName", DataFormat = DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private string _playerIcon;
        [ProtoMember(3, IsRequired = true, Name = @"playerIcon", DataFormat = DataFormat.Default)]
        public string playerIcon
        {
            get { return _playerIcon; }
            set { _playerIcon = value; }
        }
        private uint _playerLevel;
        [ProtoMember(4, IsRequired = true, Name = @"playerLevel", DataFormat = DataFormat.TwosComplement)]
        public uint playerLevel
        {
            get { return _playerLevel; }
            set { _playerLevel = value; }
        }
        private string _allianceId;
        [ProtoMember(5, IsRequired = true, Name = @"allianceId", DataFormat = DataFormat.Default)]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        private string _allianceTag;
        [ProtoMember(6, IsRequired = true, Name = @"allianceTag", DataFormat = DataFormat.Default)]
        public string allianceTag
        {
            get { return _allianceTag; }
            set { _allianceTag = value; }
        }
        private uint _x;
        [ProtoMember(7, IsRequired = true, Name = @"x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(8, IsRequired = true, Name = @"y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        private CampType _camp;
        [ProtoMember(9, IsRequired = true, Name = @"camp", DataFormat = DataFormat.TwosComplement)]
        public CampType camp
        {
            get { return _camp; }
            set { _camp = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Raid history entry with seven required members; attacker and defender use
    /// RaidHistoryPlayerInfo rather than RaidPlayerInfo, so only names and alliance identity travel
    /// with each side.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceRaidHistory")]
    public class AllianceRaidHistory : IExtensible
    {
        private string _id;
        [ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private MarchType _type;
        [ProtoMember(2, IsRequired = true, Name = @"type", DataFormat = DataFormat.TwosComplement)]
        public MarchType type
        {
            get { return _type; }
            set { _type = value; }
        }
        private BattleResult _result;
        [ProtoMember(3, IsRequired = true, Name = @"result", DataFormat = DataFormat.TwosComplement)]
        public BattleResult result
        {
            get { return _result; }
            set { _result = value; }
        }
        private RaidHistoryPlayerInfo _attacker;
        [ProtoMember(4, IsRequired = true, Name = @"attacker", DataFormat = DataFormat.Default)]
        public RaidHistoryPlayerInfo attacker
        {
            get { return _attacker; }
            set { _attacker = value; }
        }
        private RaidHistoryPlayerInfo _defender;
        [ProtoMember(5, IsRequired = true, Name = @"defender", DataFormat = DataFormat.Default)]
        public RaidHistoryPlayerInfo defender
        {
            get { return _defender; }
            set { _defender = value; }
        }
        private BattleLocation _location;
        [ProtoMember(6, IsRequired = true, Name = @"location", DataFormat = DataFormat.Default)]
        public BattleLocation location
        {
            get { return _location; }
            set { _location = value; }
        }
        private ulong _createdAt;
        [ProtoMember(7, IsRequired = true, Name = @"createdAt", DataFormat = DataFormat.TwosComplement)]
        public ulong createdAt
        {
            get { return _createdAt; }
            set { _createdAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Four required strings only; unlike RaidPlayerInfo it has no icon, level, x, y or camp, and
    /// its allianceId and allianceTag sit at fields 3 and 4 instead of 5 and 6.
    /// </summary>
    [Serializable, ProtoContract(Name = @"RaidHistoryPlayerInfo")]
    public class RaidHistoryPlayerInfo : IExtensible
    {
        private string _playerId;
        [ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _playerName;
        [ProtoMember(2, IsRequired = true, Name = @"playerName", DataFormat = DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private string _allianceId;
        [ProtoMember(3, IsRequired = true, Name = @"allianceId", DataFormat = DataFormat.Default)]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        private string _allianceTag;
        [ProtoMember(4, IsRequired = true, Name = @"allianceTag", DataFormat = DataFormat.Default)]
        public string allianceTag
        {
            get { return _allianceTag; }
            set { _allianceTag = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// One player's score entry; donateScore is a ulong varint, so scores up to 127 take one byte
    /// and each further seven bits of magnitude adds a byte.
    /// </summary>
    [Serializable, ProtoContract(Name = @"AllianceDonateScore")]
    public class AllianceDonateScore : IExtensible
    {
        private string _playerId;
        [ProtoMember(1, IsRequired = true, Name = @"playerId", DataFormat = DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _playerName;
        [ProtoMember(2, IsRequired = true, Name = @"playerName", DataFormat = DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private ulong _donateScore;
        [ProtoMember(3, IsRequired = true, Name = @"donateScore", DataFormat = DataFormat.TwosComplement)]
        public ulong donateScore
        {
            get { return _donateScore; }
            set { _donateScore = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Eight required members: desc and title are length-delimited strings, category and type use
    /// TwosComplement varints, x and y are uint varints, and tileInfo is carried as field 8.
    /// </summary>
    [Serializable, ProtoContract(Name = @"Bookmark")]
    public class Bookmark : IExtensible
    {
        private string _id;
        [ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private BookmarkCategory _category;
        [ProtoMember(2, IsRequired = true, Name = @"category", DataFormat = DataFormat.TwosComplement)]
        public BookmarkCategory category
        {
            get { return _category; }
            set { _category = value; }
        }
        private uint _x;
        [ProtoMember(3, IsRequired = true, Name = @"x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(4, IsRequired = true, Name = @"y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        private string _desc;
        [ProtoMember(5, IsRequired = true, Name = @"desc", DataFormat = DataFormat.Default)]
        public string desc
        {
            get { return _desc; }
            set { _desc = value; }
        }
        private string _title;
        [ProtoMember(6, IsRequired = true, Name = @"title", DataFormat = DataFormat.Default)]
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }
        private BookmarkType _type;
        [ProtoMember(7, IsRequired = true, Name = @"type", DataFormat = DataFormat.TwosComplement)]
        public BookmarkType type
        {
            get { return _type; }
            set { _type = value; }
        }
        private TileInfo _tileInfo;
        [ProtoMember(8, IsRequired = true, Name = @"tileInfo", DataFormat = DataFormat.Default)]
        public TileInfo tileInfo
        {
            get { return _tileInfo; }
            set { _tileInfo = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
