/*
 * protobuf-net contract for the login request. It carries a request header plus the user, realm,
 * player, token and locale, all marked required, and an optional isLogin flag. The numbers in the
 * ProtoMember attributes fix the wire layout, so they must match the other side of the connection.
 * The IExtensible implementation stores unknown fields in extensionObject so that they survive a
 * round trip.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace proto_structs
{
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name="RqUserLogin")]
  public partial class RqUserLogin : IExtensible
  {
    private RqData _rqData;
    private string _userId;
    private uint _realmId;
    private string _playerId;
    private string _loginToken;
    private Locale _locale;
    private bool _isLogin = false;
    private IExtension extensionObject;

    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public RqData rqData
    {
      get { return _rqData; }
      set { _rqData = value; }
    }

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"userId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string userId
    {
      get { return _userId; }
      set { _userId = value; }
    }

    /// <summary>
    /// TwosComplement writes the value as a plain varint.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"realmId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint realmId
    {
      get { return _realmId; }
      set { _realmId = value; }
    }

    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId
    {
      get { return _playerId; }
      set { _playerId = value; }
    }

    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"loginToken", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string loginToken
    {
      get { return _loginToken; }
      set { _loginToken = value; }
    }

    /// <summary>
    /// The enum is written by its numeric value.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"locale", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public Locale locale
    {
      get { return _locale; }
      set { _locale = value; }
    }

    /// <summary>
    /// The DefaultValue matches the field's false initializer, so protobuf-net skips writing false
    /// and a missing field reads as false.
    /// </summary>
    [global::System.ComponentModel.DefaultValue(default(bool))]
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"isLogin", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool isLogin
    {
      get { return _isLogin; }
      set { _isLogin = value; }
    }

    /// <summary>
    /// Creates the extension store only when createIfMissing is true.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

}
