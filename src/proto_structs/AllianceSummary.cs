/*
 * A protobuf-net message type for alliance summary data. It has thirteen required fields tagged 1
 * to 13, each held in a private field behind a plain get/set property. Strings and bools use the
 * default wire format. Integer fields use TwosComplement, meaning plain varints. The IExtensible
 * implementation keeps unrecognised fields in extensionObject, so they survive a round trip.
 */
namespace proto_structs
{
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"AllianceSummary")]
  public partial class AllianceSummary : global::ProtoBuf.IExtensible
  {
    public AllianceSummary() {}
    
    private string _id;
    /// <summary>
    /// Tag numbers, not property names, identify fields on the wire; changing a tag breaks
    /// compatibility with existing messages.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id
    {
      get { return _id; }
      set { _id = value; }
    }
    private string _name;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }
    private string _tag;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"tag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string tag
    {
      get { return _tag; }
      set { _tag = value; }
    }
    private string _flag;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"flag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string flag
    {
      get { return _flag; }
      set { _flag = value; }
    }
    private string _desc;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"desc", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string desc
    {
      get { return _desc; }
      set { _desc = value; }
    }
    private uint _level;
    /// <summary>
    /// TwosComplement encodes the value as a plain varint instead of zigzag, which suits these
    /// unsigned counts.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint level
    {
      get { return _level; }
      set { _level = value; }
    }
    private uint _requiredLevel;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"requiredLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint requiredLevel
    {
      get { return _requiredLevel; }
      set { _requiredLevel = value; }
    }
    private ulong _power;
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"power", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong power
    {
      get { return _power; }
      set { _power = value; }
    }
    private string _leaderName;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"leaderName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string leaderName
    {
      get { return _leaderName; }
      set { _leaderName = value; }
    }
    private uint _memberCount;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"memberCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint memberCount
    {
      get { return _memberCount; }
      set { _memberCount = value; }
    }
    private bool _openApplication;
    /// <summary>
    /// Required bools are written even when false, because IsRequired makes protobuf-net emit
    /// default values.
    /// </summary>
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"openApplication", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool openApplication
    {
      get { return _openApplication; }
      set { _openApplication = value; }
    }
    private bool _openEnrollment;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"openEnrollment", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool openEnrollment
    {
      get { return _openEnrollment; }
      set { _openEnrollment = value; }
    }
    private ulong _appliedTime;
    /// <summary>
    /// A ulong on the wire; its time unit is not set by this type.
    /// </summary>
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"appliedTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong appliedTime
    {
      get { return _appliedTime; }
      set { _appliedTime = value; }
    }
    /// <summary>
    /// Created lazily by protobuf-net to store fields whose tags this class does not declare.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Explicit interface implementation, so it is only reachable through an IExtensible reference;
    /// createIfMissing controls lazy creation.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
