/*
 * Defines protobuf-net message contracts for map and march data: city-war capitals, resource tiles
 * and their occupants, marches with their timing and player details, march teams, realms and the
 * players in them. Each class is a plain set of properties over private fields. protobuf-net reads
 * the ProtoMember attributes to map each property to a numbered wire tag, so the tag numbers, not
 * the property names, are what a peer must agree on. Messages nest by reference: MarchInfo holds
 * MarchPlayerInfo, Coord and JobParams, MapResource holds ResourceTileOwner, MarchTeam holds a
 * General list and Realm holds a PlayerInRealm list. Every class also keeps an extension object,
 * so fields with unrecognised tags survive a read-and-write round trip.
 */
namespace proto_structs{
		/// <summary>
		/// The contract name MapCityWarCapital is the message name protobuf-net uses for this type.
		/// All ten members are marked required, so each one is written on every serialization, even
		/// when it holds a zero value.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MapCityWarCapital")]
  public class MapCityWarCapital : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// protobuf-net creates instances through this parameterless constructor before it fills fields
    /// from the stream, so the constructor must stay public and take no arguments.
    /// </summary>
    public MapCityWarCapital() {}
    
    private string _tileId;
    /// <summary>
    /// With DataFormat.Default, a string is written as a length-delimited UTF-8 field under tag 1.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"tileId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string tileId
    {
      // The getter and setter do no validation, so any string, including null, can be assigned.
      get { return _tileId; }
      set { _tileId = value; }
    }
    private uint _x;
    /// <summary>
    /// TwosComplement on a uint gives a plain varint. For example, x = 300 becomes key byte 0x10
    /// (tag 2 shifted left by 3, wire type 0) followed by 0xAC 0x02, so small coordinates cost
    /// fewer bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"x", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint x
    {
      get { return _x; }
      set { _x = value; }
    }
    private uint _y;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"y", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint y
    {
      get { return _y; }
      set { _y = value; }
    }
    private uint _monsterPower;
    /// <summary>
    /// Because this member is required, a zero power is still written as tag 4 followed by a
    /// one-byte varint 0x00 instead of being left out.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"monsterPower", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint monsterPower
    {
      get { return _monsterPower; }
      set { _monsterPower = value; }
    }
    private string _allianceId;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"allianceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceId
    {
      get { return _allianceId; }
      set { _allianceId = value; }
    }
    private string _allianceTag;
    /// <summary>
    /// The four alliance strings sit at tags 5 to 8 here, while ResourceTileOwner puts its
    /// same-named fields at tags 12 to 15. The two messages therefore cannot be decoded as each
    /// other, even where the names match.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"allianceTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceTag
    {
      get { return _allianceTag; }
      set { _allianceTag = value; }
    }
    private string _allianceName;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"allianceName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceName
    {
      get { return _allianceName; }
      set { _allianceName = value; }
    }
    private string _allianceFlag;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"allianceFlag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceFlag
    {
      get { return _allianceFlag; }
      set { _allianceFlag = value; }
    }
    private uint _reinforceCount;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"reinforceCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint reinforceCount
    {
      get { return _reinforceCount; }
      set { _reinforceCount = value; }
    }
    private long _takenAt;
    /// <summary>
    /// This is a signed long written as a TwosComplement varint. Non-negative values stay compact,
    /// but any negative value such as -1 takes the full ten varint bytes because the sign bits fill
    /// the top of the 64-bit pattern.
    /// </summary>
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"takenAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long takenAt
    {
      get { return _takenAt; }
      set { _takenAt = value; }
    }
    /// <summary>
    /// This field stores fields whose tags the class does not declare. protobuf-net fills it during
    /// reads and writes it back out, so data from a peer with a wider schema is not lost when this
    /// object is serialized again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// This is an explicit interface implementation, so it can only be reached through an
    /// IExtensible reference. Extensible.GetExtensionObject creates the store on demand when
    /// createIfMissing is true; otherwise it can return null when nothing has been stored.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// The message has seven required members plus one optional owner block, and the owner
		/// block is written only when that property is non-null.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MapResource")]
  public class MapResource : global::ProtoBuf.IExtensible
  {
    public MapResource() {}
    
    private string _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }
    private uint _x;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"x", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint x
    {
      get { return _x; }
      set { _x = value; }
    }
    private uint _y;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"y", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint y
    {
      get { return _y; }
      set { _y = value; }
    }
    private proto_structs.ResourceType _resourceType;
    /// <summary>
    /// The enum crosses the wire as its numeric value, so renumbering ResourceType members changes
    /// what both sides read.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"resourceType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.ResourceType resourceType
    {
      get { return _resourceType; }
      set { _resourceType = value; }
    }
    private uint _resourceLevel;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"resourceLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint resourceLevel
    {
      get { return _resourceLevel; }
      set { _resourceLevel = value; }
    }
    private uint _resourceRemain;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"resourceRemain", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint resourceRemain
    {
      get { return _resourceRemain; }
      set { _resourceRemain = value; }
    }
    private bool _taken;
    /// <summary>
    /// This required bool is written as a varint of 0 or 1, and it is written even when false.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"taken", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool taken
    {
      get { return _taken; }
      set { _taken = value; }
    }
    /// <summary>
    /// The null field initializer matches DefaultValue(null) below. When owner is null, nothing is
    /// written for tag 8, and a message without tag 8 leaves owner null after reading.
    /// </summary>
    private proto_structs.ResourceTileOwner _owner = null;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"owner", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.ResourceTileOwner owner
    {
      get { return _owner; }
      set { _owner = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// Describes whoever occupies a resource tile: player, march team, gathering figures,
		/// alliance and camp, in seventeen required members numbered 1 to 17.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ResourceTileOwner")]
  public class ResourceTileOwner : global::ProtoBuf.IExtensible
  {
    public ResourceTileOwner() {}
    
    private string _playerId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }
    private string _playerName;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerName
    {
      get { return _playerName; }
      set { _playerName = value; }
    }
    private string _playerIcon;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"playerIcon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerIcon
    {
      get { return _playerIcon; }
      set { _playerIcon = value; }
    }
    private uint _playerLevel;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"playerLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint playerLevel
    {
      get { return _playerLevel; }
      set { _playerLevel = value; }
    }
    private ulong _takenAt;
    /// <summary>
    /// This is an unsigned 64-bit varint. Unlike MapCityWarCapital.takenAt, which is a signed long,
    /// it cannot hold negative values, so the two takenAt fields cannot be swapped without a cast.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"takenAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong takenAt
    {
      get { return _takenAt; }
      set { _takenAt = value; }
    }
    private ulong _expiredAt;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"expiredAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong expiredAt
    {
      get { return _expiredAt; }
      set { _expiredAt = value; }
    }
    private string _marchTeamId;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"marchTeamId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string marchTeamId
    {
      get { return _marchTeamId; }
      set { _marchTeamId = value; }
    }
    private ulong _marchTeamPower;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"marchTeamPower", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong marchTeamPower
    {
      get { return _marchTeamPower; }
      set { _marchTeamPower = value; }
    }
    /// <summary>
    /// This is a uint, while MarchTeam.load is a ulong, so copying a team's load into this field
    /// needs a narrowing cast.
    /// </summary>
    private uint _marchTeamLoad;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"marchTeamLoad", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint marchTeamLoad
    {
      get { return _marchTeamLoad; }
      set { _marchTeamLoad = value; }
    }
    private double _gatherSpeedEffect;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"gatherSpeedEffect", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double gatherSpeedEffect
    {
      get { return _gatherSpeedEffect; }
      set { _gatherSpeedEffect = value; }
    }
    private ulong _startTaken;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"startTaken", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong startTaken
    {
      get { return _startTaken; }
      set { _startTaken = value; }
    }
    private string _allianceId;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"allianceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceId
    {
      get { return _allianceId; }
      set { _allianceId = value; }
    }
    private string _allianceTag;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"allianceTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceTag
    {
      get { return _allianceTag; }
      set { _allianceTag = value; }
    }
    private string _allianceName;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"allianceName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceName
    {
      get { return _allianceName; }
      set { _allianceName = value; }
    }
    private string _allianceFlag;
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name=@"allianceFlag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceFlag
    {
      get { return _allianceFlag; }
      set { _allianceFlag = value; }
    }
    private proto_structs.CampType _playerCamp;
    /// <summary>
    /// CampType is also used by PlayerInRealm.camp, so both messages carry the same enum numbering.
    /// </summary>
    [global::ProtoBuf.ProtoMember(16, IsRequired = true, Name=@"playerCamp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.CampType playerCamp
    {
      get { return _playerCamp; }
      set { _playerCamp = value; }
    }
    private uint _cityLevel;
    [global::ProtoBuf.ProtoMember(17, IsRequired = true, Name=@"cityLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint cityLevel
    {
      get { return _cityLevel; }
      set { _cityLevel = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs {
  
  /// <summary>
  /// Describes one march with nine required members and five optional ones. Each optional member is
  /// skipped on write when it equals its DefaultValue, and keeps its field initializer when absent
  /// on read, so for each optional member the initializer and the attribute must name the same
  /// value.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MarchInfo")]
  public class MarchInfo : global::ProtoBuf.IExtensible
  {
    public MarchInfo() {}
    
    private proto_structs.MarchPlayerInfo _playerInfo;
    /// <summary>
    /// This required nested message is written as a length-delimited sub-message holding a
    /// MarchPlayerInfo, whose own rpPlayerInfo is required in turn.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.MarchPlayerInfo playerInfo
    {
      get { return _playerInfo; }
      set { _playerInfo = value; }
    }
    /// <summary>
    /// Stays null unless set, and a null value writes nothing for tag 2.
    /// </summary>
    private proto_structs.MarchPlayerInfo _pvpTargetInfo = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"pvpTargetInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.MarchPlayerInfo pvpTargetInfo
    {
      get { return _pvpTargetInfo; }
      set { _pvpTargetInfo = value; }
    }
    private string _id;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }
    private proto_structs.MarchType _marchType;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"marchType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MarchType marchType
    {
      get { return _marchType; }
      set { _marchType = value; }
    }
    private string _marchTeamId;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"marchTeamId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string marchTeamId
    {
      get { return _marchTeamId; }
      set { _marchTeamId = value; }
    }
    private proto_structs.Coord _from;
    /// <summary>
    /// Coord is a class, so from and to are references, and a freshly constructed MarchInfo has
    /// both null until they are set or read from a stream.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"from", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.Coord from
    {
      get { return _from; }
      set { _from = value; }
    }
    private proto_structs.Coord _to;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"to", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.Coord to
    {
      get { return _to; }
      set { _to = value; }
    }
    private proto_structs.MarchStatus _marchStatus;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"marchStatus", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MarchStatus marchStatus
    {
      get { return _marchStatus; }
      set { _marchStatus = value; }
    }
    private proto_structs.JobParams _jobParams = null;
    /// <summary>
    /// This timing block is optional. When it is set, JobParams always writes endAt and duration,
    /// and writes startAt only when it is non-zero.
    /// </summary>
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"jobParams", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.JobParams jobParams
    {
      get { return _jobParams; }
      set { _jobParams = value; }
    }
    /// <summary>
    /// Initialised to string.Empty to match DefaultValue(""). An empty battleId is not written, and
    /// a message without tag 10 reads back as empty rather than null.
    /// </summary>
    private string _battleId = string.Empty;
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name=@"battleId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string battleId
    {
      get { return _battleId; }
      set { _battleId = value; }
    }
    /// <summary>
    /// Zero is the default, so a battleOrder of 0 is left off the wire and a reader that sees no
    /// tag 11 gets 0. A reader therefore cannot tell an explicit 0 from a value that was never set.
    /// </summary>
    private uint _battleOrder = default(uint);
    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name=@"battleOrder", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint battleOrder
    {
      get { return _battleOrder; }
      set { _battleOrder = value; }
    }
    private proto_structs.MarchLineModel _marchLineModel;
    /// <summary>
    /// This required enum is always written as its numeric value, even when that value is zero.
    /// </summary>
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"marchLineModel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MarchLineModel marchLineModel
    {
      get { return _marchLineModel; }
      set { _marchLineModel = value; }
    }
    private proto_structs.MarchSubType _subMarchType;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"subMarchType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MarchSubType subMarchType
    {
      get { return _subMarchType; }
      set { _subMarchType = value; }
    }
    /// <summary>
    /// The field starts at PVP_TARGET_TYPE_NONE, which is also its DefaultValue, so a march left at
    /// NONE sends no tag 14. Changing one of the two without the other would make a default-valued
    /// march read back differently from how it was sent.
    /// </summary>
    private proto_structs.PvpTargetType _pvpTargetType = proto_structs.PvpTargetType.PVP_TARGET_TYPE_NONE;
    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name=@"pvpTargetType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(proto_structs.PvpTargetType.PVP_TARGET_TYPE_NONE)]
    public proto_structs.PvpTargetType pvpTargetType
    {
      get { return _pvpTargetType; }
      set { _pvpTargetType = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// Holds the timing values for a march job, and startAt is the only optional member.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"JobParams")]
  public class JobParams : global::ProtoBuf.IExtensible
  {
    public JobParams() {}
    /// <summary>
    /// A startAt of 0 is not sent, so a reader sees 0 both when the sender set 0 and when it never
    /// set the field.
    /// </summary>
    private ulong _startAt = default(ulong);
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"startAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong startAt
    {
      get { return _startAt; }
      set { _startAt = value; }
    }
    private ulong _endAt;
    /// <summary>
    /// endAt and duration are required, independent fields, and nothing in this class derives one
    /// from the other or from startAt.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"endAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong endAt
    {
      get { return _endAt; }
      set { _endAt = value; }
    }
    private ulong _duration;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"duration", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong duration
    {
      get { return _duration; }
      set { _duration = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// Pairs a required RpPlayerInfo with an optional march team id.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MarchPlayerInfo")]
  public class MarchPlayerInfo : global::ProtoBuf.IExtensible
  {
    public MarchPlayerInfo() {}
    
    private proto_structs.RpPlayerInfo _rpPlayerInfo;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rpPlayerInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RpPlayerInfo rpPlayerInfo
    {
      get { return _rpPlayerInfo; }
      set { _rpPlayerInfo = value; }
    }
    private string _marchTeamId = string.Empty;
    /// <summary>
    /// Tag 6 follows tag 1 directly, and incoming fields with any other undeclared tag go to the
    /// extension object. An empty marchTeamId equals the DefaultValue and is not written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"marchTeamId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string marchTeamId
    {
      get { return _marchTeamId; }
      set { _marchTeamId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
	/// <summary>
	/// Holds a grid position, used for MarchInfo.from and MarchInfo.to. Both axes are unsigned and
	/// required, so (0, 0) is still sent as two one-byte varints, each after its own key.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Coord")]
  public class Coord : global::ProtoBuf.IExtensible
  {
    public Coord() {}
    
    private uint _x;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"x", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint x
    {
      get { return _x; }
      set { _x = value; }
    }
    private uint _y;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"y", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint y
    {
      get { return _y; }
      set { _y = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// Links a job to its march through the marchId string.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MarchJob")]
  public class MarchJob : global::ProtoBuf.IExtensible
  {
    public MarchJob() {}
    
    private string _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }
    private string _playerId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }
    private ulong _endAt;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"endAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong endAt
    {
      get { return _endAt; }
      set { _endAt = value; }
    }
    private uint _duration;
    /// <summary>
    /// Here duration is a uint, while JobParams.duration is a ulong, so a value above 4,294,967,295
    /// fits only in the latter.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"duration", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint duration
    {
      get { return _duration; }
      set { _duration = value; }
    }
    private string _marchId;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"marchId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string marchId
    {
      get { return _marchId; }
      set { _marchId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }
}
namespace proto_structs {
  
  /// <summary>
  /// Describes a march team with its list of generals and numeric stats. Apart from the list, every
  /// member is required.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MarchTeam")]
  public class MarchTeam : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// The constructor leaves generalList empty but non-null, because the field initializer creates
    /// the list, and protobuf-net adds decoded elements to that instance.
    /// </summary>
    public MarchTeam() {}
    
    private string _marchTeamId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"marchTeamId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string marchTeamId
    {
      get { return _marchTeamId; }
      set { _marchTeamId = value; }
    }
    private string _cityId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"cityId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string cityId
    {
      get { return _cityId; }
      set { _cityId = value; }
    }
    private proto_structs.MarchTeamStatus _status;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MarchTeamStatus status
    {
      get { return _status; }
      set { _status = value; }
    }
    /// <summary>
    /// This repeated field has no setter, so protobuf-net adds decoded General items to the
    /// existing list. Reading into an instance that already holds entries appends to it rather than
    /// replacing it, and an empty list writes nothing for tag 4.
    /// </summary>
    private readonly global::System.Collections.Generic.List<proto_structs.General> _generalList = new global::System.Collections.Generic.List<proto_structs.General>();
    /// <summary>
    /// Repeated members take no IsRequired flag and are written once per element, so three generals
    /// produce three tag-4 sub-messages.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, Name=@"generalList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<proto_structs.General> generalList
    {
      get { return _generalList; }
    }
  
    private ulong _power;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"power", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong power
    {
      get { return _power; }
      set { _power = value; }
    }
    private ulong _load;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"load", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong load
    {
      get { return _load; }
      set { _load = value; }
    }
    private ulong _speed;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"speed", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong speed
    {
      get { return _speed; }
      set { _speed = value; }
    }
    private uint _position;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"position", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint position
    {
      get { return _position; }
      set { _position = value; }
    }
    private bool _autoRefill;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"autoRefill", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool autoRefill
    {
      get { return _autoRefill; }
      set { _autoRefill = value; }
    }
    private double _gatherSpeedEffect;
    /// <summary>
    /// This double shares tag 10 with ResourceTileOwner.gatherSpeedEffect, and both are declared
    /// with the same type and format.
    /// </summary>
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"gatherSpeedEffect", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double gatherSpeedEffect
    {
      get { return _gatherSpeedEffect; }
      set { _gatherSpeedEffect = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// Describes a realm and the players listed in it.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Realm")]
  public class Realm : global::ProtoBuf.IExtensible
  {
    public Realm() {}
    
    private uint _id;
    /// <summary>
    /// The realm id is a numeric varint here, while the other id fields in this file are strings.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint id
    {
      get { return _id; }
      set { _id = value; }
    }
    private string _name;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }
    private proto_structs.Locale _locale;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"locale", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.Locale locale
    {
      get { return _locale; }
      set { _locale = value; }
    }
    private proto_structs.RealmStatus _status;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.RealmStatus status
    {
      get { return _status; }
      set { _status = value; }
    }
    private ulong _openAt;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"openAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong openAt
    {
      get { return _openAt; }
      set { _openAt = value; }
    }
    private bool _hasPlayer;
    /// <summary>
    /// hasPlayer is a separate required flag. Nothing in this class keeps it in step with
    /// playerList, so a sender must set both.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"hasPlayer", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool hasPlayer
    {
      get { return _hasPlayer; }
      set { _hasPlayer = value; }
    }
    /// <summary>
    /// Behaves like MarchTeam.generalList: reading appends to the existing list, and each
    /// PlayerInRealm travels as its own tag-7 sub-message.
    /// </summary>
    private readonly global::System.Collections.Generic.List<proto_structs.PlayerInRealm> _playerList = new global::System.Collections.Generic.List<proto_structs.PlayerInRealm>();
    [global::ProtoBuf.ProtoMember(7, Name=@"playerList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<proto_structs.PlayerInRealm> playerList
    {
      get { return _playerList; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
namespace proto_structs{
		/// <summary>
		/// Summarises one player inside a Realm in six required members. playerLevel, playerName
		/// and playerIcon have the same types as in ResourceTileOwner but different tags; for
		/// example, playerLevel is tag 2 here and tag 4 there.
		/// </summary>
		[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PlayerInRealm")]
  public class PlayerInRealm : global::ProtoBuf.IExtensible
  {
    public PlayerInRealm() {}
    
    private string _playerId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }
    private uint _playerLevel;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"playerLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint playerLevel
    {
      get { return _playerLevel; }
      set { _playerLevel = value; }
    }
    private string _playerName;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerName
    {
      get { return _playerName; }
      set { _playerName = value; }
    }
    private string _playerIcon;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"playerIcon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerIcon
    {
      get { return _playerIcon; }
      set { _playerIcon = value; }
    }
    private ulong _lastLoginAt;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"lastLoginAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong lastLoginAt
    {
      get { return _lastLoginAt; }
      set { _lastLoginAt = value; }
    }
    private proto_structs.CampType _camp;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"camp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.CampType camp
    {
      get { return _camp; }
      set { _camp = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// As in the other classes, unrecognised tags read into a PlayerInRealm are kept here and
    /// written back out when it is serialized again.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

}
