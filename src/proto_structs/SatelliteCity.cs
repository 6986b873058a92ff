/*
 * protobuf-net contract that pairs a satellite city's position with its type. Both fields are
 * required and are written as varints, the enum by its numeric value. The IExtensible
 * implementation keeps unknown fields through extensionObject.
 */
using System;
using ProtoBuf;
namespace proto_structs
{
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="SatelliteCity")]
  public partial class SatelliteCity : IExtensible
  {
    private int _satelliteCityPos;
    private SatelliteCityType _satelliteCityType;
    private IExtension extensionObject;

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"satelliteCityPos", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int satelliteCityPos
    {
      get { return _satelliteCityPos; }
      set { _satelliteCityPos = value; }
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"satelliteCityType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public SatelliteCityType satelliteCityType
    {
      get { return _satelliteCityType; }
      set { _satelliteCityType = value; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
