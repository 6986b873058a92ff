/*
 * Defines two protobuf-net message contracts. The first is a record of five numeric values, every
 * one required. The second is a list message that carries an optional embedded RpData next to a
 * repeated field of those records. The ProtoMember tag numbers, not the property names or
 * declaration order, decide where each value sits on the wire, so changing a tag breaks reading of
 * data written under the old number.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  /// <summary>
  /// Every member is IsRequired, so all five values are written on each serialization even when
  /// they are zero.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RaidRecord")]
  public class RaidRecord : global::ProtoBuf.IExtensible {
    public RaidRecord() { }

    private uint _x;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"x", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint x {
      get { return _x; }
      set { _x = value; }
    }

    private uint _y;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"y", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint y {
      get { return _y; }
      set { _y = value; }
    }

    /// <summary>
    /// level is signed, and TwosComplement is plain varint rather than zigzag, so a negative level
    /// takes ten bytes on the wire instead of one or two.
    /// </summary>
    private int _level;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int level {
      get { return _level; }
      set { _level = value; }
    }

    private ulong _createdAt;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"createdAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong createdAt {
      get { return _createdAt; }
      set { _createdAt = value; }
    }

    private uint _raidTimes;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"raidTimes", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint raidTimes {
      get { return _raidTimes; }
      set { _raidTimes = value; }
    }

    /// <summary>
    /// Holds any fields read with tags this class does not declare, so they survive a
    /// read-then-write round trip; the shared helper creates the holder only when asked with
    /// createIfMissing set to true.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpRaidRecordList")]
  public class RpRaidRecordList : global::ProtoBuf.IExtensible {
    public RpRaidRecordList() { }

    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// The list is readonly and initialised here, so recList is never null and has no setter;
    /// deserialization adds the records it reads into this same list, and an empty list puts
    /// nothing under tag 2.
    /// </summary>
    private readonly global::System.Collections.Generic.List<RaidRecord> _recList = new global::System.Collections.Generic.List<RaidRecord>();
    [global::ProtoBuf.ProtoMember(2, Name = @"recList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<RaidRecord> recList {
      get { return _recList; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
