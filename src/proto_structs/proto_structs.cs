/*
 * Declares plain data classes that protobuf-net maps to protocol buffer messages. Each class keeps
 * private backing fields behind get/set properties. The ProtoMember number on each property, not
 * its name or where it sits in the source, is its identity on the wire. The serializer reads and
 * writes the properties and calls GetExtensionObject to keep field numbers a class does not
 * declare; a property whose type is another class, such as the SpyReinforceTeam list in
 * SpyReportContent, is written as a nested value. Repeated members are get-only lists created with
 * their owner, so they are never null and reading adds to them. Required members are written even
 * at zero or false, while optional ones are left out when they equal their DefaultValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace proto_structs
{
    /// <summary>
    /// Every one of the nine members is required: three ulong amounts at fields 1 to 3, four uint
    /// members at 4 to 7 and two RpPlayerInfo values at 8 and 9. Serializable also opens the class
    /// to the .NET runtime serializers, which work on the private fields rather than on the
    /// ProtoMember numbers.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"TransportReportContent")]
    public class TransportReportContent : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Backing fields start at zero or null, and a reader that finds a field missing leaves
        /// that starting value in place. The serializer reaches them only through the properties
        /// below, because the ProtoMember attributes sit on the properties.
        /// </summary>
        private ulong _food;
        private ulong _silver;
        private ulong _wood;
        private uint _fromX;
        private uint _fromY;
        private uint _toX;
        private uint _toY;
        private RpPlayerInfo _fromPlayer;
        private RpPlayerInfo _toPlayer;
        /// <summary>
        /// Holds fields met while reading that this class does not declare, so they can be written
        /// back out unchanged. It stays null until GetExtensionObject is called with
        /// createIfMissing true.
        /// </summary>
        private ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// TwosComplement on an unsigned type is a plain base-128 varint. For food = 300 the output
        /// is the tag byte 0x08 ((1 &lt;&lt; 3) | wire type 0) followed by 0xAC 0x02. Because the
        /// member is required, food = 0 still costs two bytes, 0x08 0x00.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"food", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong food
        {
            get { return _food; }
            set { _food = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"silver", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong silver
        {
            get { return _silver; }
            set { _silver = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"wood", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong wood
        {
            get { return _wood; }
            set { _wood = value; }
        }

        /// <summary>
        /// The four uint members at fields 4 to 7 each take one to five varint bytes after their
        /// tag. Any value below 128 takes a single byte.
        /// </summary>
        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"fromX", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint fromX
        {
            get { return _fromX; }
            set { _fromX = value; }
        }

        [ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"fromY", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint fromY
        {
            get { return _fromY; }
            set { _fromY = value; }
        }

        [ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"toX", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint toX
        {
            get { return _toX; }
            set { _toX = value; }
        }

        [ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"toY", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint toY
        {
            get { return _toY; }
            set { _toY = value; }
        }
        //fromPlayer
        [ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"fromPlayer", DataFormat = ProtoBuf.DataFormat.Default)]
        public RpPlayerInfo fromPlayer
        {
            // Returns the stored reference itself, so changes made through it show up the next
            // time this message is serialized.
            get { return _fromPlayer; }
            set { _fromPlayer = value; }
        }
        //toPlayer
        [ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"toPlayer", DataFormat = ProtoBuf.DataFormat.Default)]
        public RpPlayerInfo toPlayer
        {
            get { return _toPlayer; }
            set { _toPlayer = value; }
        }

        #region IExtensible
        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through an
        /// IExtensible reference. With createIfMissing true, Extensible.GetExtensionObject creates
        /// the store and saves it into extensionObject through the ref parameter. With false it
        /// returns the current value, which may be null.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }

    /// <summary>
    /// Members are declared out of field-number order, each backing field next to its property.
    /// Fields are written in ascending number order from 1 to 8, so moving declarations around does
    /// not change the bytes.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"BattleReportContent")]
    public class BattleReportContent : ProtoBuf.IExtensible
    {

        /// <summary>
        /// Does the same as the implicit constructor the compiler would add. The two list fields
        /// are filled by their initializers, which run before this body.
        /// </summary>
        public BattleReportContent() { }
        /// <summary>
        /// Readonly and created with the object, so battleList is never null. An empty list writes
        /// nothing at field 1. A reader that finds several field 1 entries adds one Battle per
        /// entry, in wire order.
        /// </summary>
        private readonly System.Collections.Generic.List<Battle> _battleList = new System.Collections.Generic.List<Battle>();
        //战斗的battleList
        [ProtoBuf.ProtoMember(1, Name = @"battleList", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<Battle> battleList
        {
            // Has no setter, so the serializer fills the list it gets here by adding to it.
            // Deserializing into an instance that already holds battles keeps the old ones and
            // appends the new ones after them.
            get { return _battleList; }
        }

        /// <summary>
        /// Fields 2 and 3 are required, so both are written even when zero. A reader that finds
        /// either one missing leaves the zero the backing field starts with.
        /// </summary>
        private uint _attacker_x;
        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"attacker_x", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint attacker_x
        {
            get { return _attacker_x; }
            set { _attacker_x = value; }
        }
        private uint _attacker_y;
        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"attacker_y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint attacker_y
        {
            get { return _attacker_y; }
            set { _attacker_y = value; }
        }
        /// <summary>
        /// Repeated strings at field 4, each written as its own tag, length and UTF-8 bytes. Like
        /// battleList it is get-only, so reading into a reused instance appends names to those
        /// already present.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _absenteeList = new System.Collections.Generic.List<string>();

        [ProtoBuf.ProtoMember(4, Name = @"absenteeList", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<string> absenteeList
        {
            get { return _absenteeList; }
        }

        /// <summary>
        /// Fields 5 and 6 follow the same rules as fields 2 and 3: they are required uint varints
        /// that are written even at zero.
        /// </summary>
        private uint _defender_x;
        [ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"defender_x", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint defender_x
        {
            get { return _defender_x; }
            set { _defender_x = value; }
        }
        private uint _defender_y;
        [ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"defender_y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint defender_y
        {
            get { return _defender_y; }
            set { _defender_y = value; }
        }
        /// <summary>
        /// Optional with DefaultValue false, so only true produces bytes at field 7. Nothing in
        /// this class ties this flag to placedFlagStatus; both can be set at once.
        /// </summary>
        private bool _isPlacedFlagFailed;
        //是否插旗失败, 随着插旗设计进来
        [ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"isPlacedFlagFailed", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(false)]
        public bool isPlacedFlagFailed
        {
            get { return _isPlacedFlagFailed; }
            set { _isPlacedFlagFailed = value; }
        }
        //新设计后, 占地步骤
        private PlacedFlagStatus _placedFlagStatus;
        /// <summary>
        /// PlacedFlagStatus is an enum, since it appears as an attribute argument, and it is
        /// written as its integer value in a varint. Because of the DefaultValue, a status equal to
        /// PLACED_FLAG_NONE is not written, so readers cannot tell it from a sender that never set
        /// field 8.
        /// </summary>
        [ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"placedFlagStatus", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [DefaultValue(PlacedFlagStatus.PLACED_FLAG_NONE)]
        public PlacedFlagStatus placedFlagStatus
        {
            get { return _placedFlagStatus; }
            set { _placedFlagStatus = value; }
        }


        #region IExtensible
        /// <summary>
        /// Works the same as in the other classes. Here extensionObject is declared below the
        /// method, which C# allows because member order inside a class does not affect name lookup.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        private ProtoBuf.IExtension extensionObject;
        #endregion
    }

    /// <summary>
    /// All ten members are required, including the string at field 1 and the nested values at
    /// fields 9 and 10.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"GatherReportContent")]
    public class GatherReportContent : ProtoBuf.IExtensible
    {
        private string _marchTeamId;
        /// <summary>
        /// startAt and endAt are signed longs sent as TwosComplement varints, not ZigZag. A
        /// non-negative value takes up to nine bytes, and a negative one always takes ten.
        /// </summary>
        private long _startAt;
        private long _endAt;
        private uint _duration;
        private ResourceType _resourceType;
        /// <summary>
        /// resourceLevel and the uint members X and Y at fields 6 to 8 are one to five byte
        /// varints. Each one is written even when it is 0.
        /// </summary>
        private uint _resourceLevel;
        private uint _X;
        private uint _Y;
        private HijackInfo _hijackInfo;
        private RpPlayerInfo _playerInfo;
        private ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// A string is written as its tag, a varint byte length and its UTF-8 bytes. An empty
        /// string therefore costs two bytes: the tag 0x0A and the length 0x00.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"marchTeamId", DataFormat = ProtoBuf.DataFormat.Default)]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"startAt", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long startAt
        {
            get { return _startAt; }
            set { _startAt = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"endAt", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long endAt
        {
            get { return _endAt; }
            set { _endAt = value; }
        }

        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"duration", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// The enum is written as its underlying integer in a varint at field 5, so a value with no
        /// named member still round-trips as a number.
        /// </summary>
        [ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"resourceType", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ResourceType resourceType
        {
            get { return _resourceType; }
            set { _resourceType = value; }
        }

        [ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"resourceLevel", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint resourceLevel
        {
            get { return _resourceLevel; }
            set { _resourceLevel = value; }
        }

        [ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"X", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint X
        {
            get { return _X; }
            set { _X = value; }
        }

        [ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"Y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint Y
        {
            get { return _Y; }
            set { _Y = value; }
        }
        /// <summary>
        /// hijackInfo and playerInfo use the Default data format, which leaves the encoding choice
        /// to the serializer based on the member's type. The getters hand back the stored
        /// reference.
        /// </summary>
        [ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"hijackInfo", DataFormat = ProtoBuf.DataFormat.Default)]
        public HijackInfo hijackInfo
        {
            get { return _hijackInfo; }
            set { _hijackInfo = value; }
        }

        [ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"playerInfo", DataFormat = ProtoBuf.DataFormat.Default)]
        public RpPlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
    /// <summary>
    /// All three members are optional with a DefaultValue. An instance with power 0 and both
    /// references null therefore adds no bytes of its own. In a reinforceTeams list it costs only
    /// three bytes: the two-byte tag 0x82 0x01 for field 16 and a length of 0.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"SpyReinforceTeam")]
    public class SpyReinforceTeam : ProtoBuf.IExtensible
    {
        private ulong _power;
        private RpPlayerInfo _player_info;
        private MarchTeam _team;
        private ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// DefaultValue(default(ulong)) is 0, so a power of 0 is left off the wire. A reader then
        /// sees the same 0 from the fresh backing field.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"power", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [DefaultValue(default(ulong))]
        public ulong power
        {
            get { return _power; }
            set { _power = value; }
        }

        /// <summary>
        /// When player_info or team is null, nothing is written for it. A reader that finds the
        /// field missing keeps the null.
        /// </summary>
        [ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"player_info", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(null)]
        public RpPlayerInfo player_info
        {
            get { return _player_info; }
            set { _player_info = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"team", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(null)]
        public MarchTeam team
        {
            get { return _team; }
            set { _team = value; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
    /// <summary>
    /// Fields 1 to 6 are required ulong amounts and fields 7 to 10 are optional with defaults.
    /// Fields 11 to 15 are required again, and field 16 is a repeated list of SpyReinforceTeam.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"SpyReportContent")]
    public class SpyReportContent : ProtoBuf.IExtensible
    {
        //侦查里面的资源有抢夺上限
        private ulong _food;
        private ulong _silver;
        private ulong _wood;
        /// <summary>
        /// Each _can_hijack member is a separate ulong at fields 4 to 6. Nothing in this class
        /// checks it against the matching amount at fields 1 to 3, so whoever fills the message
        /// decides how they relate.
        /// </summary>
        private ulong _food_can_hijack;
        private ulong _silver_can_hijack;
        private ulong _wood_can_hijack;
        /// <summary>
        /// wall_lvl and def_power are optional; see their DefaultValue attributes below for when
        /// they are omitted.
        /// </summary>
        private uint _wall_lvl;
        private ulong _def_power;
        private MarchTeam _def_team;
        private RpPlayerInfo _player_info;
        private uint _X;
        private uint _Y;
        /// <summary>
        /// _typ is kept as a raw uint, not an enum, so any number round-trips unchanged.
        /// </summary>
        private uint _typ;
        private string _target_name;
        private uint _sentry_lvl;
        /// <summary>
        /// Stores unknown fields for this message only. It is separate from the stores inside any
        /// nested MarchTeam or SpyReinforceTeam.
        /// </summary>
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"food", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong food
        {
            get { return _food; }
            set { _food = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"silver", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong silver
        {
            get { return _silver; }
            set { _silver = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"wood", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong wood
        {
            get { return _wood; }
            set { _wood = value; }
        }

        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"food_can_hijack", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong food_can_hijack
        {
            get { return _food_can_hijack; }
            set { _food_can_hijack = value; }
        }

        [ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"silver_can_hijack", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong silver_can_hijack
        {
            get { return _silver_can_hijack; }
            set { _silver_can_hijack = value; }
        }

        [ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"wood_can_hijack", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong wood_can_hijack
        {
            get { return _wood_can_hijack; }
            set { _wood_can_hijack = value; }
        }

        /// <summary>
        /// Optional with default 0, so a wall_lvl of 0 is absent from the wire rather than written
        /// as zero. This is unlike the required sentry_lvl at field 15.
        /// </summary>
        [ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"wall_lvl", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [DefaultValue(default(uint))]
        public uint wall_lvl
        {
            get { return _wall_lvl; }
            set { _wall_lvl = value; }
        }

        [ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"def_power", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [DefaultValue(default(ulong))]
        public ulong def_power
        {
            get { return _def_power; }
            set { _def_power = value; }
        }

        /// <summary>
        /// def_team and player_info may be left null. DefaultValue(null) with IsRequired false
        /// means nothing is written for them then.
        /// </summary>
        [ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"def_team", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(null)]
        public MarchTeam def_team
        {
            get { return _def_team; }
            set { _def_team = value; }
        }

        [ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"player_info", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(null)]
        public RpPlayerInfo player_info
        {
            get { return _player_info; }
            set { _player_info = value; }
        }

        /// <summary>
        /// Field numbers 1 to 15 fit in a one-byte tag: X at field 11 is tag 0x58, that is (11
        /// &lt;&lt; 3) | 0. reinforceTeams at field 16 needs two tag bytes.
        /// </summary>
        [ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"X", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint X
        {
            get { return _X; }
            set { _X = value; }
        }

        [ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"Y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        [ProtoBuf.ProtoMember(13, IsRequired = true, Name = @"typ", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint typ
        {
            get { return _typ; }
            set { _typ = value; }
        }

        /// <summary>
        /// target_name is required, so an empty name still writes its tag and a zero length.
        /// </summary>
        [ProtoBuf.ProtoMember(14, IsRequired = true, Name = @"target_name", DataFormat = ProtoBuf.DataFormat.Default)]
        public string target_name
        {
            get { return _target_name; }
            set { _target_name = value; }
        }

        /// <summary>
        /// Required, so sentry_lvl is written even when it is 0, unlike wall_lvl at field 7.
        /// </summary>
        [ProtoBuf.ProtoMember(15, IsRequired = true, Name = @"sentry_lvl", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint sentry_lvl
        {
            get { return _sentry_lvl; }
            set { _sentry_lvl = value; }
        }
        /// <summary>
        /// Readonly list created with the object, so it is never null. Each SpyReinforceTeam is
        /// written as its own length-prefixed entry at field 16, and reading into a reused instance
        /// appends to it.
        /// </summary>
        private readonly System.Collections.Generic.List<SpyReinforceTeam> _reinforceTeams = new System.Collections.Generic.List<SpyReinforceTeam>();

        [ProtoBuf.ProtoMember(16, Name = @"reinforceTeams", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<SpyReinforceTeam> reinforceTeams
        {
            get { return _reinforceTeams; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion

    }

    /// <summary>
    /// A small message with a required string at field 1, an optional nested player at field 2 that
    /// is skipped when null, and required uint members X and Y at fields 3 and 4.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"SpyedReportContent")]
    public class SpyedReportContent : ProtoBuf.IExtensible
    {
        private string _target_name;
        private RpPlayerInfo _spy_player_info;
        private uint _X;
        private uint _Y;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"target_name", DataFormat = ProtoBuf.DataFormat.Default)]
        public string target_name
        {
            get { return _target_name; }
            set { _target_name = value; }
        }

        /// <summary>
        /// Optional, so a null spy_player_info produces no bytes. The getter then returns null, and
        /// callers must allow for that.
        /// </summary>
        [ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"spy_player_info", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(null)]
        public RpPlayerInfo spy_player_info
        {
            get { return _spy_player_info; }
            set { _spy_player_info = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"X", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint X
        {
            get { return _X; }
            set { _X = value; }
        }

        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"Y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }

    /// <summary>
    /// All three members are required. type is an ItemType written as an integer varint, name is a
    /// length-prefixed string, and quantity is a ulong varint, so a quantity of 0 is still sent.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"MailAttachment")]
    public class MailAttachment : ProtoBuf.IExtensible
    {
        private ItemType _type;
        private string _name;
        private ulong _quantity;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"type", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ItemType type
        {
            get { return _type; }
            set { _type = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"name", DataFormat = ProtoBuf.DataFormat.Default)]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"quantity", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
    /// <summary>
    /// Four required members: a string at field 1, uint members x and y at fields 2 and 3, and a
    /// signed long at field 4.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"MapBuff")]
    public class MapBuff : ProtoBuf.IExtensible
    {
        private string _buffId;
        private uint _x;
        private uint _y;
        private long _createdAt;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"buffId", DataFormat = ProtoBuf.DataFormat.Default)]
        public string buffId
        {
            get { return _buffId; }
            set { _buffId = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"x", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// createdAt is a signed long under TwosComplement, so, as in GatherReportContent, a
        /// negative value always takes ten bytes.
        /// </summary>
        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"createdAt", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long createdAt
        {
            get { return _createdAt; }
            set { _createdAt = value; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }

    /// <summary>
    /// Fields 1 to 16 are all required, field 17 is an optional PlacedFlagAlliance, field 18 is a
    /// repeated SatelliteCity list and field 19 is a required CampType. Fields 17 to 19 need
    /// two-byte tags.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"MapCity")]
    public class MapCity : ProtoBuf.IExtensible
    {
        private string _id;
        private string _playerId;
        private uint _x;
        private uint _y;
        private string _cityName;
        private string _playerName;
        private ulong _playerPower;
        private uint _playerLevel;
        private string _playerDesc;
        private string _playerIcon;
        private uint _cityLevel;
        private long _defenseUntil;
        private string _allianceId;
        private string _allianceTag;
        private string _allianceName;
        private string _allianceFlag;
        /// <summary>
        /// placedFlagAlliance may be null. With DefaultValue(null), nothing is written for it then,
        /// and a reader leaves the backing field null.
        /// </summary>
        private PlacedFlagAlliance _placedFlagAlliance;
        private CampType _camp;
        private ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Declared among the plain fields but written at field 18, after placedFlagAlliance and
        /// before camp, because only the number decides the position. Being readonly and get-only,
        /// it is appended to on reads into a reused instance.
        /// </summary>
        private readonly System.Collections.Generic.List<SatelliteCity> _satelliteCities = new System.Collections.Generic.List<SatelliteCity>();

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = ProtoBuf.DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"playerId", DataFormat = ProtoBuf.DataFormat.Default)]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"x", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }

        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"y", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }

        [ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"cityName", DataFormat = ProtoBuf.DataFormat.Default)]
        public string cityName
        {
            get { return _cityName; }
            set { _cityName = value; }
        }

        [ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"playerName", DataFormat = ProtoBuf.DataFormat.Default)]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }

        [ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"playerPower", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong playerPower
        {
            get { return _playerPower; }
            set { _playerPower = value; }
        }

        [ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"playerLevel", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint playerLevel
        {
            get { return _playerLevel; }
            set { _playerLevel = value; }
        }

        [ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"playerDesc", DataFormat = ProtoBuf.DataFormat.Default)]
        public string playerDesc
        {
            get { return _playerDesc; }
            set { _playerDesc = value; }
        }

        [ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"playerIcon", DataFormat = ProtoBuf.DataFormat.Default)]
        public string playerIcon
        {
            get { return _playerIcon; }
            set { _playerIcon = value; }
        }

        [ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"cityLevel", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public uint cityLevel
        {
            get { return _cityLevel; }
            set { _cityLevel = value; }
        }

        /// <summary>
        /// defenseUntil is a signed long varint. Non-negative values take up to nine bytes and
        /// negative values take ten.
        /// </summary>
        [ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"defenseUntil", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long defenseUntil
        {
            get { return _defenseUntil; }
            set { _defenseUntil = value; }
        }

        /// <summary>
        /// The four alliance strings at fields 13 to 16 are required. Each one that holds an empty
        /// string still writes its tag and a zero length.
        /// </summary>
        [ProtoBuf.ProtoMember(13, IsRequired = true, Name = @"allianceId", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }

        [ProtoBuf.ProtoMember(14, IsRequired = true, Name = @"allianceTag", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceTag
        {
            get { return _allianceTag; }
            set { _allianceTag = value; }
        }

        [ProtoBuf.ProtoMember(15, IsRequired = true, Name = @"allianceName", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceName
        {
            get { return _allianceName; }
            set { _allianceName = value; }
        }

        [ProtoBuf.ProtoMember(16, IsRequired = true, Name = @"allianceFlag", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceFlag
        {
            get { return _allianceFlag; }
            set { _allianceFlag = value; }
        }
        [ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"placedFlagAlliance", DataFormat = ProtoBuf.DataFormat.Default)]
        [DefaultValue(null)]
        public PlacedFlagAlliance placedFlagAlliance
        {
            get { return _placedFlagAlliance; }
            set { _placedFlagAlliance = value; }
        }

        [ProtoBuf.ProtoMember(18, Name = @"satelliteCities", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<SatelliteCity> satelliteCities
        {
            get { return _satelliteCities; }
        }

        /// <summary>
        /// camp needs a two-byte tag, 0x98 0x01, because (19 &lt;&lt; 3) | 0 is 152, above the
        /// one-byte limit of 127. The enum value follows as a varint.
        /// </summary>
        [ProtoBuf.ProtoMember(19, IsRequired = true, Name = @"camp", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public CampType camp
        {
            get { return _camp; }
            set { _camp = value; }
        }

        #region IExtensible
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
    /// <summary>
    /// Used by MapCity at field 17. All four members are required, so whenever an instance is
    /// present, all four are written, even with empty strings or a placedUntil of 0.
    /// </summary>
    [Serializable, ProtoBuf.ProtoContract(Name = @"PlacedFlagAlliance")]
    public class PlacedFlagAlliance : ProtoBuf.IExtensible
    {
        private string _allianceTag;
        private string _allianceName;
        private string _allianceFlag;
        private long _placedUntil;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"allianceTag", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceTag
        {
            get { return _allianceTag; }
            set { _allianceTag = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"allianceName", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceName
        {
            get { return _allianceName; }
            set { _allianceName = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"allianceFlag", DataFormat = ProtoBuf.DataFormat.Default)]
        public string allianceFlag
        {
            get { return _allianceFlag; }
            set { _allianceFlag = value; }
        }

        /// <summary>
        /// placedUntil is a signed long varint like MapCity.defenseUntil, with the same ten-byte
        /// cost for negative values.
        /// </summary>
        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"placedUntil", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long placedUntil
        {
            get { return _placedUntil; }
            set { _placedUntil = value; }
        }

        #region IExtensible
        /// <summary>
        /// Keeps unknown fields of this nested message in its own extensionObject, apart from the
        /// store in the enclosing MapCity.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        #endregion
    }
}
