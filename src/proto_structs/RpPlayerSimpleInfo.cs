/*
 * Wraps a single required RpPlayerInfo message under tag 2, alongside the optional embedded RpData
 * under tag 1 that the other player messages also carry.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpPlayerSimpleInfo")]
  public class RpPlayerSimpleInfo : global::ProtoBuf.IExtensible {
    public RpPlayerSimpleInfo() { }

    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// info starts out null, and because it is required it is expected to hold a message whenever
    /// this object is written.
    /// </summary>
    private RpPlayerInfo _info;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"info", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public RpPlayerInfo info {
      get { return _info; }
      set { _info = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
