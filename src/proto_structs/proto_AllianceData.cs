#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::ProtoBuf;
using System;
using System.Collections.Generic;

namespace proto_structs {

  #region Messages
  /// <summary>
  /// Pairs an optional RpData at tag 1 with a required User at tag 2. Peers match fields by these
  /// tag numbers, not by the C# names, so renumbering a tag breaks the exchange even when the
  /// property keeps its name.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RpUser")]
  public class RpUser : pb::IExtensible {
    /// <summary>
    /// Starts null, and its property declares DefaultValue(null), so leaving it unset means tag 1
    /// is simply absent from the output.
    /// </summary>
    private proto_structs.RpData _rpData;
    /// <summary>
    /// Also starts null, but its property is required, so there is no default-value skipping for
    /// it.
    /// </summary>
    private proto_structs.User _user;
    /// <summary>
    /// Extension buffer handed to protobuf-net through GetExtensionObject; it stays null until the
    /// serializer asks for it with createIfMissing true, so a message without unknown fields never
    /// allocates one.
    /// </summary>
    private pb::IExtension extensionObject;
    
    /// <summary>
    /// Public parameterless constructor the serializer can call to create an empty instance before
    /// it fills the properties from the stream.
    /// </summary>
    public RpUser() {}
    
    /// <summary>
    /// Optional member: when rpData is null nothing is written, and a reader that finds no tag 1
    /// leaves the property at null.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public proto_structs.RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }
    /// <summary>
    /// IsRequired true tells the serializer to write tag 2 without comparing the value against a
    /// default; the User object is nested as a length-prefixed sub-message.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"user", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.User user {
      get { return _user; }
      set { _user = value; }
    }
    
    #region Implementation of pb::IExtensible 
    /// <summary>
    /// Passes the private field by ref so Extensible.GetExtensionObject can create and store the
    /// buffer in place; with createIfMissing false it returns whatever is already stored, which may
    /// be null.
    /// </summary>
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds the RqData at tag 1 plus a required page number at tag 2.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceApplicationList")]
  public class RqAllianceApplicationList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// Page 0 is still sent because the member is required: it goes out as the key byte 0x10 (tag
    /// 2, varint wire type) followed by 0x00.
    /// </summary>
    private uint _page;
    private pb::IExtension extensionObject;
    
    public RqAllianceApplicationList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    /// <summary>
    /// TwosComplement writes the uint as a plain varint, low seven bits first with the high bit
    /// marking continuation, so 300 becomes 0xAC 0x02.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"page", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint page {
      get { return _page; }
      set { _page = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Carries a management type plus a repeated list of player id strings, so one message can name
  /// several players at once.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceApplicationManagement")]
  public class RqAllianceApplicationManagement : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// The enum travels as its numeric value, so changing the numbers behind
    /// ApplicationManagementType members changes what peers read, even if the names stay the same.
    /// </summary>
    private proto_structs.ApplicationManagementType _type;
    /// <summary>
    /// Read-only and created up front, so playerIds is never null; because the property has no
    /// setter, deserialization adds entries to this same list instance.
    /// </summary>
    private readonly global::System.Collections.Generic.List<string> _playerIds = new global::System.Collections.Generic.List<string>();
    private pb::IExtension extensionObject;
    
    public RqAllianceApplicationManagement() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    /// <summary>
    /// Written as a varint of the enum's underlying integer; required, so even the zero-valued
    /// member is sent.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.ApplicationManagementType type {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// Repeated field with no IsRequired. Each id is written as its own tag-3 length-prefixed
    /// string in list order, so three ids give three tag-3 entries and duplicates are kept. An
    /// empty list writes nothing, so on the wire an empty list cannot be told apart from an absent
    /// one.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, Name=@"playerIds", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public List<string> playerIds {
      // Callers change the contents with Add, Remove or Clear rather than by assigning a new list,
      // since there is no setter.
      get { return _playerIds; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Has exactly the same fields and tags as RqAllianceApplicationList, so the bytes of either are
  /// identical in form. Protobuf carries no type name, so the receiver has to know from context
  /// which of the two it is reading.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceDiaryList")]
  public class RqAllianceDiaryList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private uint _page;
    private pb::IExtension extensionObject;
    
    public RqAllianceDiaryList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    /// <summary>
    /// A uint varint takes at most five bytes; 4294967295 is the largest page value that can be
    /// expressed.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"page", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint page {
      get { return _page; }
      set { _page = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds the RqData at tag 1 and a required DonateListType at tag 2.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqDonateList")]
  public class RqDonateList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// Until it is assigned, this holds the enum's zero value; being required, that zero is still
    /// written rather than skipped.
    /// </summary>
    private proto_structs.DonateListType _type;
    private pb::IExtension extensionObject;
    
    public RqDonateList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.DonateListType type {
      get { return _type; }
      set { _type = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Carries a list type, an optional search text and a required page number at tags 2 to 4.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceList")]
  public class RqAllianceList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private proto_structs.AllianceListType _type;
    /// <summary>
    /// Initialised to string.Empty to match the DefaultValue("") on its property, so an untouched
    /// instance leaves tag 3 out instead of writing an empty string.
    /// </summary>
    private string _searchTag = string.Empty;
    private uint _page;
    private pb::IExtension extensionObject;
    
    public RqAllianceList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.AllianceListType type {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// Only a non-empty searchTag reaches the wire. A reader that sees no tag 3 keeps the empty
    /// initial value, so "no search" and "empty search" arrive the same.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"searchTag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string searchTag {
      get { return _searchTag; }
      set { _searchTag = value; }
    }
    /// <summary>
    /// Tag 4 is required, so page 0 is written as 0x20 0x00.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"page", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint page {
      get { return _page; }
      set { _page = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds a management type plus six optional settings. Tags 3 to 8 follow the property order, not
  /// the order in which the backing fields are declared.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceManagement")]
  public class RqAllianceManagement : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private proto_structs.AllianceManagementType _type;
    /// <summary>
    /// The three strings start empty to match their DefaultValue(""), so unset text fields add no
    /// bytes to the message.
    /// </summary>
    private string _desc = string.Empty;
    private string _flag = string.Empty;
    private string _announcement = string.Empty;
    /// <summary>
    /// requiredLevel 0 and the two bools at false equal their declared defaults, so in that state
    /// tags 3, 4 and 5 are left out. A reader then gets 0 or false either way, so setting one of
    /// them to zero or false looks the same as not sending it.
    /// </summary>
    private uint _requiredLevel;
    private bool _openApplication;
    private bool _openEnrollment;
    private pb::IExtension extensionObject;
    
    public RqAllianceManagement() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.AllianceManagementType type {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// Optional uint with default 0: a level of 12 is written as 0x18 0x0C, while 0 writes nothing.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"requiredLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint requiredLevel {
      get { return _requiredLevel; }
      set { _requiredLevel = value; }
    }
    /// <summary>
    /// A bool is a one-byte varint, so openApplication = true becomes 0x20 0x01; false is skipped
    /// because it equals the default.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"openApplication", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool openApplication {
      get { return _openApplication; }
      set { _openApplication = value; }
    }
    /// <summary>
    /// When true, this is sent as 0x28 0x01 under tag 5; when false, it is omitted like
    /// openApplication.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"openEnrollment", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(default(bool))]
    public bool openEnrollment {
      get { return _openEnrollment; }
      set { _openEnrollment = value; }
    }
    /// <summary>
    /// Tag 6, even though _desc is the first backing field declared; wire identity comes from this
    /// number alone.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"desc", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string desc {
      get { return _desc; }
      set { _desc = value; }
    }
    /// <summary>
    /// Optional string at tag 7; an empty flag adds no bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"flag", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string flag {
      get { return _flag; }
      set { _flag = value; }
    }
    /// <summary>
    /// Optional string at tag 8, skipped when empty just like desc and flag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"announcement", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string announcement {
      get { return _announcement; }
      set { _announcement = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Same shape as the other paged requests: RqData at tag 1 and a required page at tag 2.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceMemberList")]
  public class RqAllianceMemberList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private uint _page;
    private pb::IExtension extensionObject;
    
    public RqAllianceMemberList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"page", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint page {
      get { return _page; }
      set { _page = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// All four members are required: the type, the target player id and a title.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceMemberManagement")]
  public class RqAllianceMemberManagement : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private proto_structs.MemberManagementType _type;
    /// <summary>
    /// Has no initialiser, so it starts null, unlike the optional strings elsewhere that start
    /// empty; it also has no DefaultValue.
    /// </summary>
    private string _playerId;
    private proto_structs.AllianceTitle _title;
    private pb::IExtension extensionObject;
    
    public RqAllianceMemberManagement() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.MemberManagementType type {
      get { return _type; }
      set { _type = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"playerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string playerId {
      get { return _playerId; }
      set { _playerId = value; }
    }
    /// <summary>
    /// The title goes out as the numeric value of AllianceTitle, and even its zero value is
    /// written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"title", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public proto_structs.AllianceTitle title {
      get { return _title; }
      set { _title = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Its only member is RqData, so its bytes are just that tag-1 sub-message, and the receiver must
  /// know from context which request it holds.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceMembersShortcut")]
  public class RqAllianceMembersShortcut : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private pb::IExtension extensionObject;
    
    public RqAllianceMembersShortcut() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds three required strings (recipient, subject and content) at tags 2 to 4.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceMessage")]
  public class RqAllianceMessage : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// Like _subject and _content, this starts null because there is no initialiser.
    /// </summary>
    private string _recipient;
    private string _subject;
    private string _content;
    private pb::IExtension extensionObject;
    
    public RqAllianceMessage() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"recipient", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string recipient {
      get { return _recipient; }
      set { _recipient = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"subject", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string subject {
      get { return _subject; }
      set { _subject = value; }
    }
    /// <summary>
    /// Protobuf strings are UTF-8 with a varint byte-count prefix, so the length counts bytes, not
    /// characters: "é" counts as two.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"content", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string content {
      get { return _content; }
      set { _content = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds four required unsigned 64-bit amounts at tags 2 to 5.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqDonate")]
  public class RqDonate : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// Every amount is required, so a donation of 0 wood is still written rather than skipped.
    /// </summary>
    private ulong _wood;
    private ulong _silver;
    private ulong _food;
    private ulong _item;
    private pb::IExtension extensionObject;
    
    public RqDonate() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    /// <summary>
    /// A ulong varint takes one to ten bytes; 1000 is written as 0xE8 0x07.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"wood", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong wood {
      get { return _wood; }
      set { _wood = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"silver", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong silver {
      get { return _silver; }
      set { _silver = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"food", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong food {
      get { return _food; }
      set { _food = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"item", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong item {
      get { return _item; }
      set { _item = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Carries only RqData, so its encoded form is indistinguishable from
  /// RqAllianceMembersShortcut's; the receiver tells them apart from context.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqDonatePoints")]
  public class RqDonatePoints : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private pb::IExtension extensionObject;
    
    public RqDonatePoints() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Paged request with a required page at tag 2, laid out exactly like the other list requests.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceRaidHistoryList")]
  public class RqAllianceRaidHistoryList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private uint _page;
    private pb::IExtension extensionObject;
    
    public RqAllianceRaidHistoryList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"page", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint page {
      get { return _page; }
      set { _page = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Same layout as RqAllianceRaidHistoryList, so the two can only be told apart from context.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAllianceRaidList")]
  public class RqAllianceRaidList : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private uint _page;
    private pb::IExtension extensionObject;
    
    public RqAllianceRaidList() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"page", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint page {
      get { return _page; }
      set { _page = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds the RqData plus a required string id at tag 2; the id starts null until it is assigned.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqApplyAlliance")]
  public class RqApplyAlliance : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private string _id;
    private pb::IExtension extensionObject;
    
    public RqApplyAlliance() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string id {
      get { return _id; }
      set { _id = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds a city id, a general id, a unit type, a quantity and a level, all required. Here type is
  /// a free string, not an enum.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAssignUnit")]
  public class RqAssignUnit : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private string _cityId;
    private string _generalId;
    private string _type;
    private ulong _quantity;
    /// <summary>
    /// This is a signed int with TwosComplement, so a negative value is sign-extended to 64 bits:
    /// level -1 takes ten bytes (nine 0xFF then 0x01), while level 5 takes one.
    /// </summary>
    private int _level;
    private pb::IExtension extensionObject;
    
    public RqAssignUnit() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"cityId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string cityId {
      get { return _cityId; }
      set { _cityId = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"generalId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string generalId {
      get { return _generalId; }
      set { _generalId = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string type {
      get { return _type; }
      set { _type = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"quantity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong quantity {
      get { return _quantity; }
      set { _quantity = value; }
    }
    /// <summary>
    /// Tag 6 is required, so level 0 is still written as 0x30 0x00.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int level {
      get { return _level; }
      set { _level = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds source and target grid coordinates, a march team id and a siege count, all required.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqAttackMarch")]
  public class RqAttackMarch : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// Each coordinate is an unsigned int, so negative positions cannot be expressed, and a
    /// coordinate of 0 is still sent.
    /// </summary>
    private uint _toX;
    private uint _toY;
    private uint _fromX;
    private uint _fromY;
    private string _marchTeamId;
    private ulong _siegeCount;
    private pb::IExtension extensionObject;
    
    public RqAttackMarch() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"toX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint toX {
      get { return _toX; }
      set { _toX = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"toY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint toY {
      get { return _toY; }
      set { _toY = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"fromX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint fromX {
      get { return _fromX; }
      set { _fromX = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"fromY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint fromY {
      get { return _fromY; }
      set { _fromY = value; }
    }
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"marchTeamId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string marchTeamId {
      get { return _marchTeamId; }
      set { _marchTeamId = value; }
    }
    /// <summary>
    /// An unsigned 64-bit count at tag 7; like every member here it is required, so zero is
    /// written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"siegeCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong siegeCount {
      get { return _siegeCount; }
      set { _siegeCount = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Everything after rqData is optional, so a request may carry any mix of battle id, coordinates
  /// and team id.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqBattle")]
  public class RqBattle : pb::IExtensible {
    private proto_structs.RqData _rqData;
    /// <summary>
    /// battleId and teamId start empty to match their DefaultValue(""), so unset ids add nothing to
    /// the message.
    /// </summary>
    private string _battleId = string.Empty;
    private uint _x;
    private uint _y;
    private string _teamId = string.Empty;
    private pb::IExtension extensionObject;
    
    public RqBattle() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"battleId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string battleId {
      get { return _battleId; }
      set { _battleId = value; }
    }
    /// <summary>
    /// With default 0, an x of 0 is never written and reads back as 0, so position 0 and "no x"
    /// look the same on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"x", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint x {
      get { return _x; }
      set { _x = value; }
    }
    /// <summary>
    /// Behaves like x at tag 4: it is omitted when 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"y", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint y {
      get { return _y; }
      set { _y = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"teamId", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string teamId {
      get { return _teamId; }
      set { _teamId = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds a required string key and a required uint quantity at tags 2 and 3.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqBuyBlackMarketItems")]
  public class RqBuyBlackMarketItems : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private string _key;
    private uint _quantity;
    private pb::IExtension extensionObject;
    
    public RqBuyBlackMarketItems() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"key", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string key {
      get { return _key; }
      set { _key = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"quantity", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint quantity {
      get { return _quantity; }
      set { _quantity = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  /// <summary>
  /// Holds the RqData plus a single required bool named type.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"RqRefreshBlackMarketItems")]
  public class RqRefreshBlackMarketItems : pb::IExtensible {
    private proto_structs.RqData _rqData;
    private bool _type;
    private pb::IExtension extensionObject;
    
    public RqRefreshBlackMarketItems() {}
    
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rqData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public proto_structs.RqData rqData {
      get { return _rqData; }
      set { _rqData = value; }
    }
    /// <summary>
    /// Required, so false is still sent as 0x10 0x00, while true is sent as 0x10 0x01.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool type {
      get { return _type; }
      set { _type = value; }
    }
    
    #region Implementation of pb::IExtensible 
    pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing) 
      { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    #endregion
  }
  
  #endregion
  
}

#pragma warning restore 1591, 0612, 3021
#endregion
