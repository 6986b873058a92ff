/*
 * Carries a read-only style profile of one player as a protobuf-net message. It holds an optional
 * embedded RpData, required identity and level fields, three optional alliance strings, and
 * required unsigned counters for battle outcomes, spying, rank, camp and featsLevel. Nothing here
 * computes or validates anything. Each value is set by whoever builds the message and travels by
 * tag number, so renumbering a tag breaks data or peers using the old layout.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  /// <summary>
  /// The class is a plain holder with a parameterless constructor, which protobuf-net uses to
  /// create an instance before filling it field by field.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpPlayerDetailInfo")]
  public class RpPlayerDetailInfo : global::ProtoBuf.IExtensible {
    public RpPlayerDetailInfo() { }

    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// playerId, playerName, playerIcon and allianceId are required and have no initializer, so
    /// they start out null and are written on every serialization.
    /// </summary>
    private string _playerId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId {
      get { return _playerId; }
      set { _playerId = value; }
    }

    private string _playerName;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerName {
      get { return _playerName; }
      set { _playerName = value; }
    }

    private string _playerIcon;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"playerIcon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerIcon {
      get { return _playerIcon; }
      set { _playerIcon = value; }
    }

    private uint _playerLevel;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"playerLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint playerLevel {
      get { return _playerLevel; }
      set { _playerLevel = value; }
    }

    private ulong _playerExp;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"playerExp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong playerExp {
      get { return _playerExp; }
      set { _playerExp = value; }
    }

    private string _allianceId;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"allianceId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceId {
      get { return _allianceId; }
      set { _allianceId = value; }
    }

    /// <summary>
    /// The field initializer and the DefaultValue are both "". As a result, an input that lacks tag
    /// 8 reads back as an empty string rather than null, and an empty name can be omitted when
    /// writing. Tags 9 and 10 follow the same rule.
    /// </summary>
    private string _allianceName = "";
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"allianceName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string allianceName {
      get { return _allianceName; }
      set { _allianceName = value; }
    }

    private string _allianceTag = "";
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"allianceTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string allianceTag {
      get { return _allianceTag; }
      set { _allianceTag = value; }
    }

    private string _allianceFlag = "";
    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"allianceFlag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string allianceFlag {
      get { return _allianceFlag; }
      set { _allianceFlag = value; }
    }

    /// <summary>
    /// The battle and spy counters from tag 11 to tag 17 are unsigned varints. They cannot go below
    /// zero, and a uint counter that passes its maximum wraps on the assigning side, not here.
    /// </summary>
    private uint _killTroopCount;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name = @"killTroopCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint killTroopCount {
      get { return _killTroopCount; }
      set { _killTroopCount = value; }
    }

    private uint _loseTroopCount;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name = @"loseTroopCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint loseTroopCount {
      get { return _loseTroopCount; }
      set { _loseTroopCount = value; }
    }

    private uint _attackWinTimes;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name = @"attackWinTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint attackWinTimes {
      get { return _attackWinTimes; }
      set { _attackWinTimes = value; }
    }

    private uint _attackLoseTimes;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name = @"attackLoseTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint attackLoseTimes {
      get { return _attackLoseTimes; }
      set { _attackLoseTimes = value; }
    }

    private uint _spyTimes;
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name = @"spyTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint spyTimes {
      get { return _spyTimes; }
      set { _spyTimes = value; }
    }

    private uint _defenseWinTimes;
    [global::ProtoBuf.ProtoMember(16, IsRequired = true, Name = @"defenseWinTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint defenseWinTimes {
      get { return _defenseWinTimes; }
      set { _defenseWinTimes = value; }
    }

    private uint _defenseLoseTimes;
    [global::ProtoBuf.ProtoMember(17, IsRequired = true, Name = @"defenseLoseTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint defenseLoseTimes {
      get { return _defenseLoseTimes; }
      set { _defenseLoseTimes = value; }
    }

    /// <summary>
    /// rank is unsigned here, while the rank list entry stores a signed int. Copying between the
    /// two needs a cast in the code that does it.
    /// </summary>
    private uint _rank;
    [global::ProtoBuf.ProtoMember(18, IsRequired = true, Name = @"rank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint rank {
      get { return _rank; }
      set { _rank = value; }
    }

    /// <summary>
    /// camp reuses the CampType enum that the player message sends under tag 12, but it travels
    /// here under tag 19.
    /// </summary>
    private CampType _camp;
    [global::ProtoBuf.ProtoMember(19, IsRequired = true, Name = @"camp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public CampType camp {
      get { return _camp; }
      set { _camp = value; }
    }

    private uint _featsLevel;
    [global::ProtoBuf.ProtoMember(20, IsRequired = true, Name = @"featsLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint featsLevel {
      get { return _featsLevel; }
      set { _featsLevel = value; }
    }

    /// <summary>
    /// Unknown tags read from input are kept here and written back on serialization; the holder is
    /// created only on demand.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
