/*
 * Groups a player's pending work as a protobuf-net message. It holds an optional embedded RpData
 * plus two repeated fields, one of MarchJob entries and one of BuildingJob entries, each kept in
 * its own list under its own tag.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpPlayerJobs")]
  public class RpPlayerJobs : global::ProtoBuf.IExtensible {
    public RpPlayerJobs() { }

    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// Both job lists are readonly and created with the object, so they are never null. Reading
    /// appends entries in wire order, and an empty list writes nothing.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MarchJob> _marchJobs = new global::System.Collections.Generic.List<MarchJob>();
    [global::ProtoBuf.ProtoMember(2, Name = @"marchJobs", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MarchJob> marchJobs {
      get { return _marchJobs; }
    }

    private readonly global::System.Collections.Generic.List<BuildingJob> _buildingJobs = new global::System.Collections.Generic.List<BuildingJob>();
    [global::ProtoBuf.ProtoMember(3, Name = @"buildingJobs", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<BuildingJob> buildingJobs {
      get { return _buildingJobs; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
