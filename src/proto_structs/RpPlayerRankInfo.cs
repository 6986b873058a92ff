/*
 * Holds one row of a player ranking as a protobuf-net message. It has eight required fields: a
 * signed rank, a name, a camp as a plain int, three alliance strings, an info string and a player
 * id. Unlike most messages here, it has no RpData member.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpPlayerRankInfo")]
  public class RpPlayerRankInfo : global::ProtoBuf.IExtensible {
    public RpPlayerRankInfo() { }

    /// <summary>
    /// rank is a signed int under TwosComplement, so a negative rank would be written as a ten-byte
    /// varint.
    /// </summary>
    private int _rank;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"rank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int rank {
      get { return _rank; }
      set { _rank = value; }
    }

    private string _name;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// camp is a bare int, not CampType, so any integer is accepted and passed through with no enum
    /// mapping.
    /// </summary>
    private int _camp;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"camp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int camp {
      get { return _camp; }
      set { _camp = value; }
    }

    /// <summary>
    /// These alliance strings are required and start out null, unlike the optional,
    /// empty-string-initialised alliance strings in the detail record. A player with no alliance
    /// must therefore be given explicit values before writing.
    /// </summary>
    private string _allianceName;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"allianceName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceName {
      get { return _allianceName; }
      set { _allianceName = value; }
    }

    private string _allianceTag;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"allianceTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceTag {
      get { return _allianceTag; }
      set { _allianceTag = value; }
    }

    private string _allianceFlag;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name = @"allianceFlag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string allianceFlag {
      get { return _allianceFlag; }
      set { _allianceFlag = value; }
    }

    private string _info;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name = @"info", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string info {
      get { return _info; }
      set { _info = value; }
    }

    private string _playerId;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name = @"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId {
      get { return _playerId; }
      set { _playerId = value; }
    }

    /// <summary>
    /// Unknown tags are preserved here across a read and write, and the holder is created only when
    /// requested.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
