/*
 * Defines the protobuf-net message contracts that carry march-team requests and replies about
 * marches on the map; each class is a plain holder whose properties map to numbered wire fields.
 * Every request puts an RqData at field 1, marked required, then ids, tile coordinates or counts;
 * the replies carry a battle, lists of marches or the teams reinforcing a city. Strings start as
 * "" and numbers as zero, matching the serializer's defaults, so fields left at or set to those
 * values are not written. Repeated fields are get-only lists that the serializer fills in place,
 * and every class keeps unknown wire fields in an extension object so they survive a decode and
 * re-encode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Creates a march team at position in city cityId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqCreateMarchTeam")]
    public class RqCreateMarchTeam : IExtensible
    {
        /// <summary>
        /// Tag 1 is RqData in every request class here, and the contract marks it required, so a
        /// request must have it set before it is sent.
        /// </summary>
        private RqData _rqData;
        /// <summary>
        /// The wire identifies values by field number, not by property name: tag 1 with a
        /// length-delimited payload gives the key byte (1 &lt;&lt; 3) | 2 = 0x0A. Renumbering a
        /// member breaks decoding on the other side, and the Name strings never appear in the
        /// bytes.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Starting at "" matches DefaultValue(""), so an unset city id is not written, and
        /// decoding a message without field 2 leaves it as "" rather than null.
        /// </summary>
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private uint _position;
        /// <summary>
        /// TwosComplement on a uint gives a plain base-128 varint, so position 5 takes one byte and
        /// 300 takes two (0xAC 0x02). Zero is the implicit default and is omitted.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "position", DataFormat = DataFormat.TwosComplement)]
        public uint position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// The list is readonly and get-only, so callers Add generals to it and the deserializer
        /// appends each field-4 entry to it; it is never null, and an empty list writes nothing at
        /// all.
        /// </summary>
        private readonly List<GeneralInMarchTeam> _generalInMarchTeam = new List<GeneralInMarchTeam>();
        [ProtoMember(4, Name = "generalInMarchTeam", DataFormat = DataFormat.Default)]
        public List<GeneralInMarchTeam> generalInMarchTeam
        {
            get { return _generalInMarchTeam; }
        }
        /// <summary>
        /// Stores any fields whose tags this class does not declare, so a message from a peer with
        /// more fields keeps them when it is written out again.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// Delegates to the protobuf-net helper, which creates the store on demand only when
        /// createIfMissing is true; otherwise it may return null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Replaces the generals and troops of a march team.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqUpdateMarchTeam")]
    public class RqUpdateMarchTeam : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        /// <summary>
        /// The team is chosen by string id at tag 3; tag numbers belong to each message, so tag 3
        /// is position in RqCreateMarchTeam but marchTeamId here.
        /// </summary>
        private string _marchTeamId = "";
        [ProtoMember(3, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        /// <summary>
        /// As in the create request, entries are appended in place; an empty list produces no
        /// field-4 entries, which the receiver cannot tell apart from a list that was never filled.
        /// </summary>
        private readonly List<GeneralInMarchTeam> _generalInMarchTeam = new List<GeneralInMarchTeam>();
        [ProtoMember(4, Name = "generalInMarchTeam", DataFormat = DataFormat.Default)]
        public List<GeneralInMarchTeam> generalInMarchTeam
        {
            get { return _generalInMarchTeam; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sets a march team operation (defence, auto refill...).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqUpdateMarchTeamOperation")]
    public class RqUpdateMarchTeamOperation : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(3, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        /// <summary>
        /// A nested message with no default value: left null it is skipped on output, and decoding
        /// without field 4 leaves it null, so readers must check for null before using it.
        /// </summary>
        private MarchTeamOperation _operation;
        [ProtoMember(4, IsRequired = false, Name = "operation", DataFormat = DataFormat.Default)]
        public MarchTeamOperation operation
        {
            get { return _operation; }
            set { _operation = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Takes one general out of a march team.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqDismissGeneralInMarchTeam")]
    public class RqDismissGeneralInMarchTeam : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(3, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        /// <summary>
        /// The general is named by string id at tag 4. Like cityId and marchTeamId before it, a
        /// value left as "" is dropped from the wire, so the receiver cannot tell an empty id from
        /// an absent one.
        /// </summary>
        private string _generalId = "";
        [ProtoMember(4, IsRequired = false, Name = "generalId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string generalId
        {
            get { return _generalId; }
            set { _generalId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Calls a marching team back home.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqRecallMarchTeam")]
    public class RqRecallMarchTeam : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Only the team id follows RqData here, with no cityId, so tag 2 carries the team id in
        /// this message rather than a city.
        /// </summary>
        private string _marchTeamId = "";
        [ProtoMember(2, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sends a team to gather on a resource tile.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqMiningMarch")]
    public class RqMiningMarch : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(2, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        /// <summary>
        /// Origin and target are four independent uint fields at tags 3 to 6. A coordinate of 0 is
        /// omitted like any other zero and reads back as 0, so a tile at x = 0 travels as an absent
        /// field.
        /// </summary>
        private uint _fromX;
        [ProtoMember(3, IsRequired = false, Name = "fromX", DataFormat = DataFormat.TwosComplement)]
        public uint fromX
        {
            get { return _fromX; }
            set { _fromX = value; }
        }
        private uint _fromY;
        [ProtoMember(4, IsRequired = false, Name = "fromY", DataFormat = DataFormat.TwosComplement)]
        public uint fromY
        {
            get { return _fromY; }
            set { _fromY = value; }
        }
        /// <summary>
        /// The target pair sits at tags 5 and 6 here, after the origin; other march requests put
        /// toX and toY at tags 3 and 4, so these fields cannot be copied between classes by tag.
        /// </summary>
        private uint _toX;
        [ProtoMember(5, IsRequired = false, Name = "toX", DataFormat = DataFormat.TwosComplement)]
        public uint toX
        {
            get { return _toX; }
            set { _toX = value; }
        }
        private uint _toY;
        [ProtoMember(6, IsRequired = false, Name = "toY", DataFormat = DataFormat.TwosComplement)]
        public uint toY
        {
            get { return _toY; }
            set { _toY = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sends a team to reinforce the city at the target.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqReinforceMarch")]
    public class RqReinforceMarch : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(2, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        /// <summary>
        /// Only the target is sent, at tags 3 and 4, with no origin fields; the message has the
        /// same layout as RqCityWarMarch and RqSweepMonster up to tag 4.
        /// </summary>
        private uint _toX;
        [ProtoMember(3, IsRequired = false, Name = "toX", DataFormat = DataFormat.TwosComplement)]
        public uint toX
        {
            get { return _toX; }
            set { _toX = value; }
        }
        private uint _toY;
        [ProtoMember(4, IsRequired = false, Name = "toY", DataFormat = DataFormat.TwosComplement)]
        public uint toY
        {
            get { return _toY; }
            set { _toY = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Spies on the tile at x, y owned by spyPlayerId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqSpy")]
    public class RqSpy : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// The coordinates are unsigned 32-bit varints: values 0 to 127 fit in one byte, 128 to
        /// 16383 in two, and so on up to five bytes.
        /// </summary>
        private uint _x;
        [ProtoMember(2, IsRequired = false, Name = "x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(3, IsRequired = false, Name = "y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// The player id comes after the coordinates at tag 4, whereas the march requests put their
        /// string ids before any coordinates.
        /// </summary>
        private string _spyPlayerId = "";
        [ProtoMember(4, IsRequired = false, Name = "spyPlayerId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string spyPlayerId
        {
            get { return _spyPlayerId; }
            set { _spyPlayerId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sweeps a monster tile already beaten, times times.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqSweepMonster")]
    public class RqSweepMonster : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(2, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        private uint _toX;
        [ProtoMember(3, IsRequired = false, Name = "toX", DataFormat = DataFormat.TwosComplement)]
        public uint toX
        {
            get { return _toX; }
            set { _toX = value; }
        }
        private uint _toY;
        [ProtoMember(4, IsRequired = false, Name = "toY", DataFormat = DataFormat.TwosComplement)]
        public uint toY
        {
            get { return _toY; }
            set { _toY = value; }
        }
        /// <summary>
        /// times is a plain count at tag 5; a value of 0 is omitted and decodes as 0, so the
        /// receiver sees no difference between 0 and unset. For example, times = 3 writes the key
        /// 0x28 followed by the byte 0x03.
        /// </summary>
        private uint _times;
        [ProtoMember(5, IsRequired = false, Name = "times", DataFormat = DataFormat.TwosComplement)]
        public uint times
        {
            get { return _times; }
            set { _times = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The battle of a sweep.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpSweepMonsterResult")]
    public class RpSweepMonsterResult : IExtensible
    {
        /// <summary>
        /// A reply with no RqData and a single optional nested Battle; a null battle is not
        /// written, and a decoded reply without field 1 leaves battle null.
        /// </summary>
        private Battle _battle;
        [ProtoMember(1, IsRequired = false, Name = "battle", DataFormat = DataFormat.Default)]
        public Battle battle
        {
            get { return _battle; }
            set { _battle = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sends a team to a frontier fortress of the player's camp.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqFrontierFortressMarch")]
    public class RqFrontierFortressMarch : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// The target is given by fortress id instead of coordinates, and marchTeamId sits at tag 3
        /// here rather than at tag 2 as in the other march requests.
        /// </summary>
        private string _fortressId = "";
        [ProtoMember(2, IsRequired = false, Name = "fortressId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string fortressId
        {
            get { return _fortressId; }
            set { _fortressId = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(3, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sends a team to a city-war tile.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqCityWarMarch")]
    public class RqCityWarMarch : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _marchTeamId = "";
        [ProtoMember(2, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        /// <summary>
        /// Team id at 2 and target at 3 and 4 give this class the same field layout as
        /// RqReinforceMarch. Equal values encode to identical bytes, because the contract name is
        /// not written, so the kind of march has to be known from outside the message.
        /// </summary>
        private uint _toX;
        [ProtoMember(3, IsRequired = false, Name = "toX", DataFormat = DataFormat.TwosComplement)]
        public uint toX
        {
            get { return _toX; }
            set { _toX = value; }
        }
        private uint _toY;
        [ProtoMember(4, IsRequired = false, Name = "toY", DataFormat = DataFormat.TwosComplement)]
        public uint toY
        {
            get { return _toY; }
            set { _toY = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sends resources to an alliance member at the target.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTransportMarch")]
    public class RqTransportMarch : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// allianceId takes tag 2, the slot that holds marchTeamId in the other march requests;
        /// this request carries no team id.
        /// </summary>
        private string _allianceId = "";
        [ProtoMember(2, IsRequired = false, Name = "allianceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        /// <summary>
        /// The origin and target use tags 3 to 6 in the same order as RqMiningMarch, so both
        /// messages write the same coordinate keys.
        /// </summary>
        private uint _fromX;
        [ProtoMember(3, IsRequired = false, Name = "fromX", DataFormat = DataFormat.TwosComplement)]
        public uint fromX
        {
            get { return _fromX; }
            set { _fromX = value; }
        }
        private uint _fromY;
        [ProtoMember(4, IsRequired = false, Name = "fromY", DataFormat = DataFormat.TwosComplement)]
        public uint fromY
        {
            get { return _fromY; }
            set { _fromY = value; }
        }
        private uint _toX;
        [ProtoMember(5, IsRequired = false, Name = "toX", DataFormat = DataFormat.TwosComplement)]
        public uint toX
        {
            get { return _toX; }
            set { _toX = value; }
        }
        private uint _toY;
        [ProtoMember(6, IsRequired = false, Name = "toY", DataFormat = DataFormat.TwosComplement)]
        public uint toY
        {
            get { return _toY; }
            set { _toY = value; }
        }
        /// <summary>
        /// Each amount is an unsigned 64-bit varint of up to 10 bytes, so the whole ulong range
        /// fits without overflow. For example, silver = 1000 encodes as 0xE8 0x07 after the key
        /// 0x38.
        /// </summary>
        private ulong _silver;
        [ProtoMember(7, IsRequired = false, Name = "silver", DataFormat = DataFormat.TwosComplement)]
        public ulong silver
        {
            get { return _silver; }
            set { _silver = value; }
        }
        private ulong _food;
        [ProtoMember(8, IsRequired = false, Name = "food", DataFormat = DataFormat.TwosComplement)]
        public ulong food
        {
            get { return _food; }
            set { _food = value; }
        }
        /// <summary>
        /// Any amount left at 0 is omitted, so a transport of food alone writes tag 8 and no tags 7
        /// or 9 among the resource fields.
        /// </summary>
        private ulong _wood;
        [ProtoMember(9, IsRequired = false, Name = "wood", DataFormat = DataFormat.TwosComplement)]
        public ulong wood
        {
            get { return _wood; }
            set { _wood = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// What the sentry tells about one hostile march: its team and power.
    /// </summary>
    [Serializable, ProtoContract(Name = "MarchDetailInfo")]
    public class MarchDetailInfo : IExtensible
    {
        /// <summary>march id</summary>
        private string _id = "";
        /// <summary>
        /// Starting at "" with DefaultValue("") means a detail decoded without field 1 reads as ""
        /// rather than null.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// The nested team is optional with no default, so it is null whenever field 2 is missing
        /// from the wire.
        /// </summary>
        private MarchTeam _marchTeam;
        [ProtoMember(2, IsRequired = false, Name = "marchTeam", DataFormat = DataFormat.Default)]
        public MarchTeam marchTeam
        {
            get { return _marchTeam; }
            set { _marchTeam = value; }
        }
        /// <summary>
        /// power is a 64-bit unsigned varint at tag 3; zero is omitted and reads back as 0.
        /// </summary>
        private ulong _power;
        [ProtoMember(3, IsRequired = false, Name = "power", DataFormat = DataFormat.TwosComplement)]
        public ulong power
        {
            get { return _power; }
            set { _power = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Marches heading for the player, with what the sentry can tell of each.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTargetMarchList")]
    public class RpTargetMarchList : IExtensible
    {
        /// <summary>
        /// marchList and detailList are separate repeated fields with their own tags. The
        /// serializer keeps each list in wire order but nothing in this class ties the two together
        /// by index or count.
        /// </summary>
        private readonly List<MarchInfo> _marchList = new List<MarchInfo>();
        [ProtoMember(1, Name = "marchList", DataFormat = DataFormat.Default)]
        public List<MarchInfo> marchList
        {
            get { return _marchList; }
        }
        /// <summary>
        /// Entries arrive at tag 2 and are appended to this readonly list; decoding into an
        /// instance that already holds entries adds to them rather than replacing them.
        /// </summary>
        private readonly List<MarchDetailInfo> _detailList = new List<MarchDetailInfo>();
        [ProtoMember(2, Name = "detailList", DataFormat = DataFormat.Default)]
        public List<MarchDetailInfo> detailList
        {
            get { return _detailList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every march in the map blocks the client watches.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpRefreshMarchesInBlock")]
    public class RpRefreshMarchesInBlock : IExtensible
    {
        /// <summary>
        /// With the same single list at tag 1 and the same element type, this class encodes exactly
        /// like RpUpdateMarchesInBlock, so which of the two was sent can only be known from outside
        /// the bytes.
        /// </summary>
        private readonly List<MarchInfo> _marchList = new List<MarchInfo>();
        [ProtoMember(1, Name = "marchList", DataFormat = DataFormat.Default)]
        public List<MarchInfo> marchList
        {
            get { return _marchList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A march in a watched block that changed.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpUpdateMarchesInBlock")]
    public class RpUpdateMarchesInBlock : IExtensible
    {
        /// <summary>
        /// Each MarchInfo is a separate field-1 entry appended in wire order; an empty list writes
        /// nothing, so an empty update decodes to an empty list.
        /// </summary>
        private readonly List<MarchInfo> _marchList = new List<MarchInfo>();
        [ProtoMember(1, Name = "marchList", DataFormat = DataFormat.Default)]
        public List<MarchInfo> marchList
        {
            get { return _marchList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A team reinforcing the player's city, and its owner.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpReinforceTeam")]
    public class RpReinforceTeam : IExtensible
    {
        /// <summary>
        /// player and team are independent optional nested messages at tags 1 and 2; either one can
        /// be null after decoding if its field was missing.
        /// </summary>
        private RpPlayerInfo _player;
        [ProtoMember(1, IsRequired = false, Name = "player", DataFormat = DataFormat.Default)]
        public RpPlayerInfo player
        {
            get { return _player; }
            set { _player = value; }
        }
        private MarchTeam _team;
        [ProtoMember(2, IsRequired = false, Name = "team", DataFormat = DataFormat.Default)]
        public MarchTeam team
        {
            get { return _team; }
            set { _team = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The teams reinforcing the player's city.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpReinforceTeams")]
    public class RpReinforceTeams : IExtensible
    {
        /// <summary>
        /// Each reinforcing team is a full nested RpReinforceTeam at tag 1, appended in the order
        /// received; the list is never null and is empty when no entries arrive.
        /// </summary>
        private readonly List<RpReinforceTeam> _teams = new List<RpReinforceTeam>();
        [ProtoMember(1, Name = "teams", DataFormat = DataFormat.Default)]
        public List<RpReinforceTeam> teams
        {
            get { return _teams; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
