/*
 * Two protobuf-net contracts: LevelInfo pairs a level with a quantity, and Unit holds a repeated
 * list of LevelInfo entries. Both implement IExtensible so that unknown fields are kept in
 * extensionObject.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;
namespace proto_structs
{
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="LevelInfo")]
  public partial class LevelInfo : IExtensible
  {
    private int _Level;
    private ulong _Quantity;
    private IExtension extensionObject;

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int Level
    {
      get { return _Level; }
      set { _Level = value; }
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Quantity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong Quantity
    {
      get { return _Quantity; }
      set { _Quantity = value; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="Unit")]
  public partial class Unit : IExtensible
  {
    /// <summary>
    /// The list is readonly and has only a getter, so protobuf-net adds decoded entries to this
    /// existing list. An empty list writes nothing for field 1.
    /// </summary>
    private readonly global::System.Collections.Generic.List<LevelInfo> _LevelList = new global::System.Collections.Generic.List<LevelInfo>();
    private IExtension extensionObject;

    /// <summary>
    /// The field is not marked required, so a message without entries decodes to an empty list.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, Name=@"LevelList", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<LevelInfo> LevelList
    {
      get { return _LevelList; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
