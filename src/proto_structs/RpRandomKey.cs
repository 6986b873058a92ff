/*
 * Carries a required signed key and a required signed nanoSecs value next to the optional embedded
 * RpData, as a protobuf-net message.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpRandomKey")]
  public class RpRandomKey : global::ProtoBuf.IExtensible {
    public RpRandomKey() { }

    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// key and nanoSecs are signed longs under plain-varint TwosComplement, so a negative value
    /// takes ten bytes. Both are written even when they are zero.
    /// </summary>
    private long _key;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"key", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long key {
      get { return _key; }
      set { _key = value; }
    }

    private long _nanoSecs;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"nanoSecs", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long nanoSecs {
      get { return _nanoSecs; }
      set { _nanoSecs = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
