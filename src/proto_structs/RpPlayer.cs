/*
 * Describes one player as a protobuf-net message. Tag 1 holds an optional embedded RpData, and
 * tags 2 to 32 hold identity strings, progression counters, resource amounts, alliance membership
 * and several signed time-like values. Every member except rpData, growthPoint, accCounts and
 * claimedAcc is IsRequired, so those values are written on every serialization even when they hold
 * zero, false or an empty string. The three optional scalars start at zero or false, which is also
 * what a reader leaves in place when their tags are absent. Because the wire format identifies
 * fields by tag number, those numbers must stay fixed.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  /// <summary>
  /// No setter checks its value, so ranges and relations between fields, such as level against exp
  /// or energy against its spawn time, are kept only by the code that assigns them.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpPlayer")]
  public class RpPlayer : global::ProtoBuf.IExtensible {
    public RpPlayer() { }

    /// <summary>
    /// rpData is an optional embedded message. When it is null it is left out of the output, and
    /// after a read it stays null unless tag 1 was present in the input.
    /// </summary>
    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// Strings such as this one have no initializer and start out null. After a read, a string
    /// stays null only when its tag was missing from the input.
    /// </summary>
    private string _id;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id {
      get { return _id; }
      set { _id = value; }
    }

    private string _userId;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"userId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string userId {
      get { return _userId; }
      set { _userId = value; }
    }

    private string _name;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name {
      get { return _name; }
      set { _name = value; }
    }

    private string _desc;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"desc", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string desc {
      get { return _desc; }
      set { _desc = value; }
    }

    /// <summary>
    /// Unsigned fields under TwosComplement are written as plain varints, so a level of 5 costs one
    /// byte after its tag.
    /// </summary>
    private uint _level;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint level {
      get { return _level; }
      set { _level = value; }
    }

    private ulong _exp;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"exp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong exp {
      get { return _exp; }
      set { _exp = value; }
    }

    private ulong _power;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"power", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong power {
      get { return _power; }
      set { _power = value; }
    }

    private uint _realmId;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name = @"realmId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint realmId {
      get { return _realmId; }
      set { _realmId = value; }
    }

    private ulong _gold;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name = @"gold", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong gold {
      get { return _gold; }
      set { _gold = value; }
    }

    /// <summary>
    /// shareExp is signed and not zigzag-encoded, so a negative value costs ten bytes where a small
    /// positive one costs one or two.
    /// </summary>
    private long _shareExp;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"shareExp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long shareExp {
      get { return _shareExp; }
      set { _shareExp = value; }
    }

    /// <summary>
    /// The enum is written as a varint of its mapped value under tag 12. allianceTitle at tag 17 is
    /// written the same way.
    /// </summary>
    private CampType _campType;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"campType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public CampType campType {
      get { return _campType; }
      set { _campType = value; }
    }

    private string _icon;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name = @"icon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string icon {
      get { return _icon; }
      set { _icon = value; }
    }

    private uint _shareSkillPoint;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name = @"shareSkillPoint", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint shareSkillPoint {
      get { return _shareSkillPoint; }
      set { _shareSkillPoint = value; }
    }

    /// <summary>
    /// lastSkillPointSpawnAt and the other long time-like fields are passed through as raw numbers.
    /// Their unit and epoch come from the code that fills them, and this class converts nothing.
    /// </summary>
    private long _lastSkillPointSpawnAt;
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name = @"lastSkillPointSpawnAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long lastSkillPointSpawnAt {
      get { return _lastSkillPointSpawnAt; }
      set { _lastSkillPointSpawnAt = value; }
    }

    private string _allianceId;
    [global::ProtoBuf.ProtoMember(16, IsRequired = true, Name = @"allianceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceId {
      get { return _allianceId; }
      set { _allianceId = value; }
    }

    private AllianceTitle _allianceTitle;
    [global::ProtoBuf.ProtoMember(17, IsRequired = true, Name = @"allianceTitle", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public AllianceTitle allianceTitle {
      get { return _allianceTitle; }
      set { _allianceTitle = value; }
    }

    /// <summary>
    /// growthPoint is optional with a default of 0. A reader that finds tag 18 missing leaves it at
    /// 0, and the serializer may skip a value equal to that default.
    /// </summary>
    private long _growthPoint;
    [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"growthPoint", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(0L)]
    public long growthPoint {
      get { return _growthPoint; }
      set { _growthPoint = value; }
    }

    /// <summary>
    /// This bool is required, so false is written explicitly. claimedAcc below is optional instead,
    /// and reads as false when absent.
    /// </summary>
    private bool _alreadyJoinedAlliance;
    [global::ProtoBuf.ProtoMember(19, IsRequired = true, Name = @"alreadyJoinedAlliance", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool alreadyJoinedAlliance {
      get { return _alreadyJoinedAlliance; }
      set { _alreadyJoinedAlliance = value; }
    }

    private uint _accCounts;
    /// <summary>
    /// accCounts is optional like growthPoint: an input without tag 20 leaves it at 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"accCounts", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(0L)]
    public uint accCounts {
      get { return _accCounts; }
      set { _accCounts = value; }
    }

    private bool _claimedAcc;
    [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"claimedAcc", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(false)]
    public bool claimedAcc {
      get { return _claimedAcc; }
      set { _claimedAcc = value; }
    }

    private ulong _vipExperience;
    [global::ProtoBuf.ProtoMember(22, IsRequired = true, Name = @"vipExperience", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong vipExperience {
      get { return _vipExperience; }
      set { _vipExperience = value; }
    }

    private uint _nameChangedTimes;
    [global::ProtoBuf.ProtoMember(23, IsRequired = true, Name = @"nameChangedTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint nameChangedTimes {
      get { return _nameChangedTimes; }
      set { _nameChangedTimes = value; }
    }

    private uint _energy;
    [global::ProtoBuf.ProtoMember(24, IsRequired = true, Name = @"energy", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint energy {
      get { return _energy; }
      set { _energy = value; }
    }

    private long _lastEnergySpawnAt;
    [global::ProtoBuf.ProtoMember(25, IsRequired = true, Name = @"lastEnergySpawnAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long lastEnergySpawnAt {
      get { return _lastEnergySpawnAt; }
      set { _lastEnergySpawnAt = value; }
    }

    private ulong _playerContributePoints;
    [global::ProtoBuf.ProtoMember(26, IsRequired = true, Name = @"playerContributePoints", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong playerContributePoints {
      get { return _playerContributePoints; }
      set { _playerContributePoints = value; }
    }

    private long _canJoinAllianceAt;
    [global::ProtoBuf.ProtoMember(27, IsRequired = true, Name = @"canJoinAllianceAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long canJoinAllianceAt {
      get { return _canJoinAllianceAt; }
      set { _canJoinAllianceAt = value; }
    }

    private long _createAt;
    [global::ProtoBuf.ProtoMember(28, IsRequired = true, Name = @"createAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long createAt {
      get { return _createAt; }
      set { _createAt = value; }
    }

    private uint _feats;
    [global::ProtoBuf.ProtoMember(29, IsRequired = true, Name = @"feats", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint feats {
      get { return _feats; }
      set { _feats = value; }
    }

    private uint _featsLevel;
    [global::ProtoBuf.ProtoMember(30, IsRequired = true, Name = @"featsLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint featsLevel {
      get { return _featsLevel; }
      set { _featsLevel = value; }
    }

    private long _lastTimeFeatsAward;
    [global::ProtoBuf.ProtoMember(31, IsRequired = true, Name = @"lastTimeFeatsAward", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long lastTimeFeatsAward {
      get { return _lastTimeFeatsAward; }
      set { _lastTimeFeatsAward = value; }
    }

    private uint _getFeatsToday;
    [global::ProtoBuf.ProtoMember(32, IsRequired = true, Name = @"getFeatsToday", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint getFeatsToday {
      get { return _getFeatsToday; }
      set { _getFeatsToday = value; }
    }

    /// <summary>
    /// Keeps any incoming tags this class lacks, for example ones above 32, and writes them back
    /// out on the next serialization of this instance.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
