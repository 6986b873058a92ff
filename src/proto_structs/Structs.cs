/*
 * Defines the protobuf-net message classes for tiles, buildings and build jobs, generals and their
 * skills, march team members, mail summaries and bodies, and report content. Each class is a plain
 * holder whose private fields are reached only through get/set properties, and protobuf-net uses
 * each ProtoMember field number to read and write them as protocol buffer fields. Classes nest one
 * another: MailSummary and ReinforceReportContent embed RpPlayerInfo, General holds a list of
 * GeneralSkillInfo, MailContent holds a list of MailAttachment, and ReportContent holds optional
 * report parts. Every class implements IExtensible and keeps fields it does not map in a lazily
 * created extension store, so they survive a decode and re-encode. No call order is needed beyond
 * setting values before serializing, and no state is shared between instances.
 */
namespace proto_structs
{
  /// <summary>
  /// Every member of TileInfo is optional and has a declared default, so an instance left at its
  /// defaults serializes to an empty message, and a reader cannot tell an unset field from one set
  /// to zero or empty.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"TileInfo")]
  public class TileInfo : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Deserialization builds instances through this parameterless constructor and only then
    /// assigns each field it reads, so any setup placed here runs before the decoded values arrive.
    /// </summary>
    public TileInfo() {}
    
    private uint _playerId;
    /// <summary>
    /// Field number 1, not the Name text or the property name, identifies this value on the wire,
    /// so a rename is harmless but a renumber breaks exchange with peers using the old number.
    /// TwosComplement writes the uint as a plain varint: 300 becomes the bytes 0xAC 0x02 after the
    /// key byte 0x08 (field 1, wire type 0).
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }
    private uint _playerLevel;
    /// <summary>
    /// Because the default is 0, a level of 0 is not written at all, and any non-zero level goes
    /// out after the key byte 0x10 (field 2, varint).
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"playerLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint playerLevel
    {
      get { return _playerLevel; }
      set { _playerLevel = value; }
    }
    /// <summary>
    /// The initializer matches the declared DefaultValue of "", so a fresh instance and one decoded
    /// from a message without field 3 end up in the same state. If the two ever differed, an
    /// omitted icon would decode as the initializer value rather than the declared default.
    /// </summary>
    private string _icon = string.Empty;
    /// <summary>
    /// DataFormat.Default makes this a length-prefixed UTF-8 field with key byte 0x1A (field 3,
    /// wire type 2), and an empty icon is skipped because it equals the default.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"icon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string icon
    {
      get { return _icon; }
      set { _icon = value; }
    }
    /// <summary>
    /// Holds fields whose numbers this class does not map. It stays null until protobuf-net needs
    /// it, and it lets such fields be written back out unchanged when the object is serialized
    /// again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// This is an explicit interface implementation, so it can only be reached through an
    /// IExtensible reference. The library helper creates the store on first use when
    /// createIfMissing is true; otherwise it hands back whatever the field holds, which may be
    /// null.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Building mixes required and optional fields. id, level, slot and name are written on every
  /// serialization even when zero, while rpData and effect are written only when they differ from
  /// their null or empty defaults.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"Building")]
  public class Building : global::ProtoBuf.IExtensible
  {
    public Building() {}
    
    /// <summary>
    /// This nested message writes nothing for field 1 while it is null. A Building decoded from a
    /// message without field 1 keeps rpData null, so readers must check it before dereferencing.
    /// </summary>
    private proto_structs.RpData _rpData = null;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.RpData rpData
    {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// Required string fields have no initializer, so a new Building holds null here until it is
    /// set.
    /// </summary>
    private string _id;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }

    /// <summary>
    /// IsRequired forces this value out even when it is 0, so a level of 0 costs two bytes (key
    /// 0x18, value 0x00) instead of none.
    /// </summary>
    private uint _level;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint level
    {
      get { return _level; }
      set { _level = value; }
    }

    private uint _slot;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"slot", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint slot
    {
      get { return _slot; }
      set { _slot = value; }
    }

    private string _name;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// The "" initializer matches DefaultValue, so a building with no effect decodes and re-encodes
    /// with field 6 omitted both times.
    /// </summary>
    private string _effect = "";
    /// <summary>
    /// Optional. Names the effect shown on a finished building; empty for plain ones.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"effect", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string effect
    {
      get { return _effect; }
      set { _effect = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// All four BuildingJob fields are required, so each serialization writes every one of them,
  /// including an endAt or duration of 0.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"BuildingJob")]
  public class BuildingJob : global::ProtoBuf.IExtensible
  {
    public BuildingJob() {}
    
    private string _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }

    /// <summary>
    /// This playerId is a string, while TileInfo.playerId is a uint. The two use different wire
    /// types (length-delimited versus varint) and cannot be swapped on the wire.
    /// </summary>
    private string _playerId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    /// <summary>
    /// This is an unsigned 64-bit varint. Each byte carries seven bits, so large values take up to
    /// ten bytes.
    /// </summary>
    private ulong _endAt;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"endAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong endAt
    {
      get { return _endAt; }
      set { _endAt = value; }
    }

    /// <summary>
    /// No relation between duration and endAt is enforced here; each is set and read on its own.
    /// </summary>
    private uint _duration;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"duration", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint duration
    {
      get { return _duration; }
      set { _duration = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// RpPlayerInfo is a snapshot of player, alliance and position values, embedded by
  /// MailSummary.senderInfo and by both player fields of ReinforceReportContent. All fourteen
  /// fields are required, so every embedding carries the full set even when values are empty or
  /// zero.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RpPlayerInfo")]
  public class RpPlayerInfo : global::ProtoBuf.IExtensible
  {
    public RpPlayerInfo() {}
    
    /// <summary>
    /// The enum travels as a varint number, so peers must agree on the numeric values of CampType,
    /// not on member names.
    /// </summary>
    private proto_structs.CampType _camp;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"camp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.CampType camp
    {
      get { return _camp; }
      set { _camp = value; }
    }

    private string _playerId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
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

    private uint _playerLevel;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"playerLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint playerLevel
    {
      get { return _playerLevel; }
      set { _playerLevel = value; }
    }

    /// <summary>
    /// Because this field is required, an empty allianceId is still sent: the key byte 0x32 (field
    /// 6, wire type 2) followed by a zero length.
    /// </summary>
    private string _allianceId;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"allianceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceId
    {
      get { return _allianceId; }
      set { _allianceId = value; }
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

    private string _allianceTag;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"allianceTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceTag
    {
      get { return _allianceTag; }
      set { _allianceTag = value; }
    }

    /// <summary>
    /// Like camp, this enum is written as a varint, and it is written even when it holds the enum's
    /// zero value.
    /// </summary>
    private proto_structs.AllianceTitle _allianceTitle;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"allianceTitle", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.AllianceTitle allianceTitle
    {
      get { return _allianceTitle; }
      set { _allianceTitle = value; }
    }

    /// <summary>
    /// A required ulong, so a vipExperience of 0 is still written, as the key byte 0x58 followed by
    /// 0x00.
    /// </summary>
    private ulong _vipExperience;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"vipExperience", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong vipExperience
    {
      get { return _vipExperience; }
      set { _vipExperience = value; }
    }

    /// <summary>
    /// cityX and cityY are separate required uint fields, so the coordinate (0, 0) is still written
    /// explicitly rather than omitted.
    /// </summary>
    private uint _cityX;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"cityX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint cityX
    {
      get { return _cityX; }
      set { _cityX = value; }
    }

    private uint _cityY;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"cityY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint cityY
    {
      get { return _cityY; }
      set { _cityY = value; }
    }

    private uint _featsLevel;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"featsLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint featsLevel
    {
      get { return _featsLevel; }
      set { _featsLevel = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Fields 1 to 5, 10, 11 and 13 are required. Fields 6 to 9 are optional with defaults, so a
  /// general whose unitType is empty and whose unitQty, unitLevel and teamPosition are 0 sends none
  /// of fields 6 to 9.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"General")]
  public class General : global::ProtoBuf.IExtensible
  {
    public General() {}

    private string _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }

    private string _cityId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"cityId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string cityId
    {
      get { return _cityId; }
      set { _cityId = value; }
    }

    private string _name;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// Signed ints with TwosComplement are written as plain varints, so a negative level such as -1
    /// takes ten bytes, while non-negative values are as compact as a uint.
    /// </summary>
    private int _level;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int level
    {
      get { return _level; }
      set { _level = value; }
    }

    /// <summary>
    /// A signed 64-bit varint, so a negative curexp also costs ten bytes on the wire.
    /// </summary>
    private long _curexp;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"curexp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long curexp
    {
      get { return _curexp; }
      set { _curexp = value; }
    }

    private string _unitType = string.Empty;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"unitType", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string unitType
    {
      get { return _unitType; }
      set { _unitType = value; }
    }

    private ulong _unitQty;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"unitQty", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    public ulong unitQty
    {
      get { return _unitQty; }
      set { _unitQty = value; }
    }

    private int _unitLevel;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"unitLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int unitLevel
    {
      get { return _unitLevel; }
      set { _unitLevel = value; }
    }

    /// <summary>
    /// Here teamPosition is an optional int whose 0 is omitted, while
    /// GeneralInMarchTeam.teamPosition is a required uint. Copying between the two needs a cast,
    /// and an unchecked cast turns -1 into 4294967295.
    /// </summary>
    private int _teamPosition;
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"teamPosition", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int teamPosition
    {
      get { return _teamPosition; }
      set { _teamPosition = value; }
    }

    /// <summary>
    /// This field is required and numbered 10. protobuf-net writes members in field-number order,
    /// so its place after the optional block has no effect on the output.
    /// </summary>
    private int _enhanseTimes;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"enhanseTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int enhanseTimes
    {
      get { return _enhanseTimes; }
      set { _enhanseTimes = value; }
    }

    private int _evolveTimes;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"evolveTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int evolveTimes
    {
      get { return _evolveTimes; }
      set { _evolveTimes = value; }
    }
    
    /// <summary>
    /// The list is created once and has no setter, so deserialization adds each decoded
    /// GeneralSkillInfo to it. Decoding into an object that already holds skills therefore appends
    /// rather than replaces. Each element is written as its own field 12 entry, and an empty list
    /// writes nothing.
    /// </summary>
    private readonly global::System.Collections.Generic.List<proto_structs.GeneralSkillInfo> _skillInfos = new global::System.Collections.Generic.List<proto_structs.GeneralSkillInfo>();
    [global::ProtoBuf.ProtoMember(12, Name=@"skillInfos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<proto_structs.GeneralSkillInfo> skillInfos
    {
      get { return _skillInfos; }
    }

    /// <summary>
    /// Required, so a finalLeaderShip of 0 is still written after the key byte 0x68.
    /// </summary>
    private uint _finalLeaderShip;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"finalLeaderShip", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint finalLeaderShip
    {
      get { return _finalLeaderShip; }
      set { _finalLeaderShip = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// GeneralSkillInfo is one entry of General.skillInfos. Both values are required, so every list
  /// element carries its pos and level even when they are 0, and nothing here keeps pos values
  /// unique within a list.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GeneralSkillInfo")]
  public class GeneralSkillInfo : global::ProtoBuf.IExtensible
  {
    public GeneralSkillInfo() {}
    
    private uint _pos;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"pos", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint pos
    {
      get { return _pos; }
      set { _pos = value; }
    }

    private uint _level;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint level
    {
      get { return _level; }
      set { _level = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// GeneralInMarchTeam carries the same unit and team values as fields 6 to 9 of General, but
  /// every field is required and teamPosition is unsigned. Zeros and empty strings are therefore
  /// always written here, where General would omit them.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"GeneralInMarchTeam")]
  public class GeneralInMarchTeam : global::ProtoBuf.IExtensible
  {
    public GeneralInMarchTeam() {}
    
    /// <summary>
    /// Only this id string is stored; no reference to a General instance is kept or checked.
    /// </summary>
    private string _generalId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"generalId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string generalId
    {
      get { return _generalId; }
      set { _generalId = value; }
    }

    private string _unitType;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"unitType", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string unitType
    {
      get { return _unitType; }
      set { _unitType = value; }
    }

    private ulong _unitQty;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"unitQty", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong unitQty
    {
      get { return _unitQty; }
      set { _unitQty = value; }
    }

    private int _unitLevel;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"unitLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int unitLevel
    {
      get { return _unitLevel; }
      set { _unitLevel = value; }
    }

    private uint _teamPosition;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"teamPosition", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint teamPosition
    {
      get { return _teamPosition; }
      set { _teamPosition = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// MailSummary field numbers run 1, 2, then 4 to 15. Number 3 is not mapped here, so a value
  /// arriving under it goes to the extension store and is written back out on re-serialization
  /// rather than lost.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MailSummary")]
  public class MailSummary : global::ProtoBuf.IExtensible
  {
    public MailSummary() {}
    
    private string _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }

    private string _recipientId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"recipientId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string recipientId
    {
      get { return _recipientId; }
      set { _recipientId = value; }
    }

    private string _senderId;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"senderId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string senderId
    {
      get { return _senderId; }
      set { _senderId = value; }
    }

    private string _senderIcon;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"senderIcon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string senderIcon
    {
      get { return _senderIcon; }
      set { _senderIcon = value; }
    }

    private string _senderName;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"senderName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string senderName
    {
      get { return _senderName; }
      set { _senderName = value; }
    }

    /// <summary>
    /// The enum is written as a varint even when it holds its zero value, because the field is
    /// required.
    /// </summary>
    private proto_structs.MailType _mailType;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"mailType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MailType mailType
    {
      get { return _mailType; }
      set { _mailType = value; }
    }

    private string _subject;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"subject", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string subject
    {
      get { return _subject; }
      set { _subject = value; }
    }

    private string _summary;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"summary", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string summary
    {
      get { return _summary; }
      set { _summary = value; }
    }

    /// <summary>
    /// createdAt and readAt are both required ulongs, so a readAt of 0 is still sent; nothing in
    /// this class gives 0 any special meaning.
    /// </summary>
    private ulong _createdAt;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"createdAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong createdAt
    {
      get { return _createdAt; }
      set { _createdAt = value; }
    }

    private ulong _readAt;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"readAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong readAt
    {
      get { return _readAt; }
      set { _readAt = value; }
    }

    /// <summary>
    /// Required bools are each written as a one-byte varint after their key, so even false costs
    /// two bytes.
    /// </summary>
    private bool _markAsFavor;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"markAsFavor", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool markAsFavor
    {
      get { return _markAsFavor; }
      set { _markAsFavor = value; }
    }

    private bool _hasAttachment;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"hasAttachment", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool hasAttachment
    {
      get { return _hasAttachment; }
      set { _hasAttachment = value; }
    }

    /// <summary>
    /// hasAttachment and attachmentClaimed are independent flags, and nothing here stops
    /// attachmentClaimed being true while hasAttachment is false.
    /// </summary>
    private bool _attachmentClaimed;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"attachmentClaimed", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool attachmentClaimed
    {
      get { return _attachmentClaimed; }
      set { _attachmentClaimed = value; }
    }

    /// <summary>
    /// This nested RpPlayerInfo repeats the sender id, icon and name that are also stored at the
    /// top level, and nothing here keeps the two copies in agreement.
    /// </summary>
    private proto_structs.RpPlayerInfo _senderInfo;
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name=@"senderInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RpPlayerInfo senderInfo
    {
      get { return _senderInfo; }
      set { _senderInfo = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// MailContent holds three required strings and a repeated attachment list. A new instance has
  /// null strings and an empty list until they are filled.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MailContent")]
  public class MailContent : global::ProtoBuf.IExtensible
  {
    public MailContent() {}
    
    private string _text;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"text", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text
    {
      get { return _text; }
      set { _text = value; }
    }

    private string _linkText;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"linkText", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string linkText
    {
      get { return _linkText; }
      set { _linkText = value; }
    }

    private string _linkUrl;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"linkUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string linkUrl
    {
      get { return _linkUrl; }
      set { _linkUrl = value; }
    }

    /// <summary>
    /// As with General.skillInfos, the list has no setter, so decoded MailAttachment entries are
    /// appended to it, and an empty list writes nothing for field 4.
    /// </summary>
    private readonly global::System.Collections.Generic.List<proto_structs.MailAttachment> _attachments = new global::System.Collections.Generic.List<proto_structs.MailAttachment>();
    [global::ProtoBuf.ProtoMember(4, Name=@"attachments", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<proto_structs.MailAttachment> attachments
    {
      get { return _attachments; }
    }
  
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// ReportContent has six optional nested report parts, each null by default and written only when
  /// set. Nothing here limits how many are set at once, so readers must test each one for null.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ReportContent")]
  public class ReportContent : global::ProtoBuf.IExtensible
  {
    public ReportContent() {}
    
    /// <summary>
    /// A decoded message without field 1 leaves this null, because protobuf-net builds the nested
    /// object only when the field is present.
    /// </summary>
    private proto_structs.BattleReportContent _battleReportContent = null;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"battleReportContent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.BattleReportContent battleReportContent
    {
      get { return _battleReportContent; }
      set { _battleReportContent = value; }
    }

    private proto_structs.GatherReportContent _gatherReportContent = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"gatherReportContent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.GatherReportContent gatherReportContent
    {
      get { return _gatherReportContent; }
      set { _gatherReportContent = value; }
    }

    private proto_structs.TransportReportContent _transportContent = null;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"transportContent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.TransportReportContent transportContent
    {
      get { return _transportContent; }
      set { _transportContent = value; }
    }

    private proto_structs.ReinforceReportContent _reinforceContent = null;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"reinforceContent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.ReinforceReportContent reinforceContent
    {
      get { return _reinforceContent; }
      set { _reinforceContent = value; }
    }

    /// <summary>
    /// spyContent and spyedContent use separate types and field numbers 5 and 6, so each must be
    /// checked on its own.
    /// </summary>
    private proto_structs.SpyReportContent _spyContent = null;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"spyContent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.SpyReportContent spyContent
    {
      get { return _spyContent; }
      set { _spyContent = value; }
    }

    private proto_structs.SpyedReportContent _spyedContent = null;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"spyedContent", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.SpyedReportContent spyedContent
    {
      get { return _spyedContent; }
      set { _spyedContent = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// ReinforceReportContent pairs a MarchTeam with the sending and receiving players and the
  /// coordinates of both ends. All seven fields are required and are written on every
  /// serialization.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ReinforceReportContent")]
  public class ReinforceReportContent : global::ProtoBuf.IExtensible
  {
    public ReinforceReportContent() {}
    
    private proto_structs.MarchTeam _marchTeam;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"marchTeam", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.MarchTeam marchTeam
    {
      get { return _marchTeam; }
      set { _marchTeam = value; }
    }

    /// <summary>
    /// fromPlayer and toPlayer are separate fields, and protobuf-net writes nested messages by
    /// value. Assigning one RpPlayerInfo instance to both writes its data twice and decodes as two
    /// distinct objects.
    /// </summary>
    private proto_structs.RpPlayerInfo _fromPlayer;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"fromPlayer", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RpPlayerInfo fromPlayer
    {
      get { return _fromPlayer; }
      set { _fromPlayer = value; }
    }

    private proto_structs.RpPlayerInfo _toPlayer;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"toPlayer", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RpPlayerInfo toPlayer
    {
      get { return _toPlayer; }
      set { _toPlayer = value; }
    }

    /// <summary>
    /// These coordinates are stored apart from fromPlayer.cityX and cityY, and nothing here links
    /// them, so the two sets can differ.
    /// </summary>
    private uint _fromX;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"fromX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint fromX
    {
      get { return _fromX; }
      set { _fromX = value; }
    }

    private uint _fromY;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"fromY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint fromY
    {
      get { return _fromY; }
      set { _fromY = value; }
    }

    /// <summary>
    /// Like fromX and fromY, a toX or toY of 0 is still written because the fields are required.
    /// </summary>
    private uint _toX;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"toX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint toX
    {
      get { return _toX; }
      set { _toX = value; }
    }

    private uint _toY;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"toY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint toY
    {
      get { return _toY; }
      set { _toY = value; }
    }

    /// <summary>
    /// As in the other classes, this store keeps fields this class does not map, so they survive a
    /// decode and re-encode of the report.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}
