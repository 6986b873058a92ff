/*
 * protobuf-net contract for a user record. The id, current realm and creation time are required
 * fields, and totalCharge is optional with a default of 0. Unknown fields are kept through the
 * IExtensible extension object.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace proto_structs
{
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="User")]
  public partial class User : IExtensible
  {
    private string _id;
    private uint _currentRealmId;
    private ulong _createdAt;
    private ulong _totalCharge = default(ulong);
    private IExtension extensionObject;

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"currentRealmId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint currentRealmId
    {
      get { return _currentRealmId; }
      set { _currentRealmId = value; }
    }

    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"createdAt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong createdAt
    {
      get { return _createdAt; }
      set { _createdAt = value; }
    }

    /// <summary>
    /// The DefaultValue matches the initializer, so a total of 0 is not written and a missing field
    /// reads as 0.
    /// </summary>
    [global::System.ComponentModel.DefaultValue(default(ulong))]
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"totalCharge", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong totalCharge
    {
      get { return _totalCharge; }
      set { _totalCharge = value; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
