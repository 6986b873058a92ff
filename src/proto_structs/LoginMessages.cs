/*
 * Defines the protobuf-net contracts for the login flow: device registration, player creation,
 * realm and camp lists, announcements, login progress signals, tutorial step logs, push and timing
 * logs, and gift code redemption. RqDeviceReg and RqCreateUser each carry a token field and repeat
 * several device fields, such as appVersion and the three weltevel_deviceId strings, under
 * different tag numbers. Requests lead with RqData at tag 1 and otherwise hold optional scalars
 * that protobuf-net omits at their defaults. Replies are mostly lists, a single status or a flag,
 * and marker messages such as RpLoginComplete carry no fields at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Registers the device before login; the reply is an RpDeviceReg with the login token.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqDeviceReg")]
    public class RqDeviceReg : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Fields 2 to 14 are all optional, so a registration may send any subset, and only
        /// non-empty strings reach the wire. The peer matches fields by tag number, so the numbers
        /// must stay fixed even if names change.
        /// </summary>
        private string _mobileId = "";
        [ProtoMember(2, IsRequired = false, Name = "mobileId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string mobileId
        {
            get { return _mobileId; }
            set { _mobileId = value; }
        }
        private string _deviceId = "";
        [ProtoMember(3, IsRequired = false, Name = "deviceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string deviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }
        private string _deviceType = "";
        [ProtoMember(4, IsRequired = false, Name = "deviceType", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string deviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }
        private string _appId = "";
        [ProtoMember(5, IsRequired = false, Name = "appId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string appId
        {
            get { return _appId; }
            set { _appId = value; }
        }
        private string _appVersion = "";
        [ProtoMember(6, IsRequired = false, Name = "appVersion", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }
        private string _channel = "";
        [ProtoMember(7, IsRequired = false, Name = "channel", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        /// <summary>
        /// This request carries its own token at tag 8, separate from the token the RpDeviceReg
        /// reply returns at its tag 1.
        /// </summary>
        private string _token = "";
        [ProtoMember(8, IsRequired = false, Name = "token", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        private string _ext = "";
        [ProtoMember(9, IsRequired = false, Name = "ext", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string ext
        {
            get { return _ext; }
            set { _ext = value; }
        }
        private string _ip = "";
        [ProtoMember(10, IsRequired = false, Name = "ip", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        /// <summary>
        /// Tag 11 uses the default format for its type. There is no initializer, so it starts at
        /// the C# default for Locale until set or decoded.
        /// </summary>
        private Locale _locale;
        [ProtoMember(11, IsRequired = false, Name = "locale", DataFormat = DataFormat.Default)]
        public Locale locale
        {
            get { return _locale; }
            set { _locale = value; }
        }
        /// <summary>
        /// Three parallel strings at tags 12, 13 and 14, each empty and unwritten by default.
        /// RqCreateUser repeats the same three names at tags 11, 12 and 13, so the same name does
        /// not mean the same number across the two messages.
        /// </summary>
        private string _weltevel_deviceId = "";
        [ProtoMember(12, IsRequired = false, Name = "weltevel_deviceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string weltevel_deviceId
        {
            get { return _weltevel_deviceId; }
            set { _weltevel_deviceId = value; }
        }
        private string _weltevel_deviceId1 = "";
        [ProtoMember(13, IsRequired = false, Name = "weltevel_deviceId1", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string weltevel_deviceId1
        {
            get { return _weltevel_deviceId1; }
            set { _weltevel_deviceId1 = value; }
        }
        private string _weltevel_deviceId2 = "";
        [ProtoMember(14, IsRequired = false, Name = "weltevel_deviceId2", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string weltevel_deviceId2
        {
            get { return _weltevel_deviceId2; }
            set { _weltevel_deviceId2 = value; }
        }
        /// <summary>
        /// Keeps unrecognised tags, for example numbers above 14, so they can be written back out.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Device registration reply: the token for RqUserLogin/RqCreateUser and the account.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpDeviceReg")]
    public class RpDeviceReg : IExtensible
    {
        /// <summary>
        /// Tag 1 of the reply; an empty token is not written and decodes as the empty string.
        /// </summary>
        private string _token = "";
        [ProtoMember(1, IsRequired = false, Name = "token", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        /// <summary>
        /// Null until decoded. An absent field 2 leaves it null, so a reply can hold a token
        /// without a User.
        /// </summary>
        private User _user;
        [ProtoMember(2, IsRequired = false, Name = "user", DataFormat = DataFormat.Default)]
        public User user
        {
            get { return _user; }
            set { _user = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Creates the player in realmId with the chosen camp.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqCreateUser")]
    public class RqCreateUser : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Unsigned realm number. Because zero is omitted, realm 0 and an unset realm look the same
        /// on the wire.
        /// </summary>
        private uint _realmId;
        [ProtoMember(2, IsRequired = false, Name = "realmId", DataFormat = DataFormat.TwosComplement)]
        public uint realmId
        {
            get { return _realmId; }
            set { _realmId = value; }
        }
        /// <summary>
        /// camp and gender are enum values sent as varints of their numbers, with no initializer
        /// beyond the enum default.
        /// </summary>
        private CampType _camp;
        [ProtoMember(3, IsRequired = false, Name = "camp", DataFormat = DataFormat.Default)]
        public CampType camp
        {
            get { return _camp; }
            set { _camp = value; }
        }
        private GenderType _gender;
        [ProtoMember(4, IsRequired = false, Name = "gender", DataFormat = DataFormat.Default)]
        public GenderType gender
        {
            get { return _gender; }
            set { _gender = value; }
        }
        /// <summary>
        /// Name, icon and description are three independent optional strings; nothing in this
        /// contract limits their length or content.
        /// </summary>
        private string _playerName = "";
        [ProtoMember(5, IsRequired = false, Name = "playerName", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        private string _playerIcon = "";
        [ProtoMember(6, IsRequired = false, Name = "playerIcon", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerIcon
        {
            get { return _playerIcon; }
            set { _playerIcon = value; }
        }
        private string _playerDesc = "";
        [ProtoMember(7, IsRequired = false, Name = "playerDesc", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerDesc
        {
            get { return _playerDesc; }
            set { _playerDesc = value; }
        }
        private string _token = "";
        [ProtoMember(8, IsRequired = false, Name = "token", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string token
        {
            get { return _token; }
            set { _token = value; }
        }
        /// <summary>
        /// A bool sent as varint 0 or 1. False is the implicit default and is not written, so only
        /// true reaches the wire.
        /// </summary>
        private bool _isRecommend;
        [ProtoMember(9, IsRequired = false, Name = "isRecommend", DataFormat = DataFormat.Default)]
        public bool isRecommend
        {
            get { return _isRecommend; }
            set { _isRecommend = value; }
        }
        /// <summary>
        /// The same name as RqDeviceReg's appVersion, but at tag 10 here instead of 6.
        /// </summary>
        private string _appVersion = "";
        [ProtoMember(10, IsRequired = false, Name = "appVersion", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }
        /// <summary>
        /// The weltevel_deviceId trio sits at tags 11 to 13 here, one lower than in RqDeviceReg.
        /// </summary>
        private string _weltevel_deviceId = "";
        [ProtoMember(11, IsRequired = false, Name = "weltevel_deviceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string weltevel_deviceId
        {
            get { return _weltevel_deviceId; }
            set { _weltevel_deviceId = value; }
        }
        private string _weltevel_deviceId1 = "";
        [ProtoMember(12, IsRequired = false, Name = "weltevel_deviceId1", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string weltevel_deviceId1
        {
            get { return _weltevel_deviceId1; }
            set { _weltevel_deviceId1 = value; }
        }
        private string _weltevel_deviceId2 = "";
        [ProtoMember(13, IsRequired = false, Name = "weltevel_deviceId2", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string weltevel_deviceId2
        {
            get { return _weltevel_deviceId2; }
            set { _weltevel_deviceId2 = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the camps open for new players in a realm.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGetCampStatusList")]
    public class RqGetCampStatusList : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// The realm whose camps are requested. 0 is omitted, so an unset realm and realm 0 decode
        /// alike.
        /// </summary>
        private uint _realmId;
        [ProtoMember(2, IsRequired = false, Name = "realmId", DataFormat = DataFormat.TwosComplement)]
        public uint realmId
        {
            get { return _realmId; }
            set { _realmId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One camp that a new player may choose.
    /// </summary>
    [Serializable, ProtoContract(Name = "CampStatus")]
    public class CampStatus : IExtensible
    {
        /// <summary>
        /// The only member, so a CampStatus with the enum's default value can encode to an empty
        /// body.
        /// </summary>
        private CampType _campType;
        [ProtoMember(1, IsRequired = false, Name = "campType", DataFormat = DataFormat.Default)]
        public CampType campType
        {
            get { return _campType; }
            set { _campType = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The camps of a realm, answer to RqGetCampStatusList, and the camp recommended to a new player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpCampStatusList")]
    public class RpCampStatusList : IExtensible
    {
        /// <summary>
        /// Camp entries in the order received. The recommended value at tag 2 is a separate single
        /// field, and nothing in this contract requires it to appear in campList.
        /// </summary>
        private readonly List<CampStatus> _campList = new List<CampStatus>();
        [ProtoMember(1, Name = "campList", DataFormat = DataFormat.Default)]
        public List<CampStatus> campList
        {
            get { return _campList; }
        }
        /// <summary>
        /// Has no initializer, so a reply that leaves out tag 2 decodes with the enum default here.
        /// </summary>
        private CampType _recommended;
        [ProtoMember(2, IsRequired = false, Name = "recommended", DataFormat = DataFormat.Default)]
        public CampType recommended
        {
            get { return _recommended; }
            set { _recommended = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every realm the client may log into.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpRealmList")]
    public class RpRealmList : IExtensible
    {
        /// <summary>
        /// Repeated tag 1 holding Realm entries; an empty list means the message body is empty.
        /// </summary>
        private readonly List<Realm> _realmList = new List<Realm>();
        [ProtoMember(1, Name = "realmList", DataFormat = DataFormat.Default)]
        public List<Realm> realmList
        {
            get { return _realmList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sent instead of a login when the realm refuses it; content is shown to the player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpRealmValidateFailed")]
    public class RpRealmValidateFailed : IExtensible
    {
        /// <summary>
        /// Free text. An empty content is omitted, so a refusal sent without text still decodes,
        /// with content as the empty string.
        /// </summary>
        private string _content = "";
        [ProtoMember(1, IsRequired = false, Name = "content", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One announcement shown before the realm list.
    /// </summary>
    [Serializable, ProtoContract(Name = "Announcement")]
    public class Announcement : IExtensible
    {
        private string _content = "";
        [ProtoMember(1, IsRequired = false, Name = "content", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The announcements to show at login, newest first.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAnnouncementList")]
    public class RpAnnouncementList : IExtensible
    {
        /// <summary>
        /// Entries are appended in wire order; the list itself never reorders them.
        /// </summary>
        private readonly List<Announcement> _announcementList = new List<Announcement>();
        [ProtoMember(1, Name = "announcementList", DataFormat = DataFormat.Default)]
        public List<Announcement> announcementList
        {
            get { return _announcementList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sent once at login, before LOGIN_COMPLETE.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpLoginData")]
    public class RpLoginData : IExtensible
    {
        /// <summary>server time (s) of the next daily refresh</summary>
        private ulong _nextRefreshTime;
        /// <summary>
        /// A ulong with plain varint encoding: a seconds value such as 1,000,000 fits in 20 bits
        /// and so takes three bytes at 7 bits per byte, and 0 is not sent.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "nextRefreshTime", DataFormat = DataFormat.TwosComplement)]
        public ulong nextRefreshTime
        {
            get { return _nextRefreshTime; }
            set { _nextRefreshTime = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Login finished; everything the login sends has been sent.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpLoginComplete")]
    public class RpLoginComplete : IExtensible
    {
        /// <summary>
        /// With no members, the encoded body is zero bytes long; any fields a peer adds land in
        /// this extension object.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks the client to restart (new version or maintenance).
    /// </summary>
    [Serializable, ProtoContract(Name = "RpReboot")]
    public class RpReboot : IExtensible
    {
        /// <summary>
        /// False is the default and is not sent, so an RpReboot with an empty body decodes with
        /// reboot false.
        /// </summary>
        private bool _reboot;
        [ProtoMember(1, IsRequired = false, Name = "reboot", DataFormat = DataFormat.Default)]
        public bool reboot
        {
            get { return _reboot; }
            set { _reboot = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Records one tutorial trigger step as done.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTriggerFteLog")]
    public class RqTriggerFteLog : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// The step is an id string. An empty step is not sent, so a request without one arrives
        /// holding the empty string.
        /// </summary>
        private string _step = "";
        [ProtoMember(2, IsRequired = false, Name = "step", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string step
        {
            get { return _step; }
            set { _step = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The tutorial trigger steps done so far.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTriggerFteLog")]
    public class RpTriggerFteLog : IExtensible
    {
        /// <summary>
        /// Repeated strings in received order; duplicates are not removed by this list.
        /// </summary>
        private readonly List<string> _steps = new List<string>();
        [ProtoMember(1, Name = "steps", DataFormat = DataFormat.Default)]
        public List<string> steps
        {
            get { return _steps; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Registers the push notification token.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqSDkRegister")]
    public class RqSDkRegister : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Platform enum at tag 2, followed by the registered token text at tag 3 and a channel
        /// string at tag 4, each optional.
        /// </summary>
        private SDKPlatform _type;
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        public SDKPlatform type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Inside this property's setter, the bare value is the setter argument, not the property,
        /// so value = value here would assign to itself.
        /// </summary>
        private string _value = "";
        [ProtoMember(3, IsRequired = false, Name = "value", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string value
        {
            get { return _value; }
            set { _value = value; }
        }
        private string _channel = "";
        [ProtoMember(4, IsRequired = false, Name = "channel", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A client timing log (typ names the measure, time in ms).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqLoadingLog")]
    public class RqLoadingLog : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _typ = "";
        [ProtoMember(2, IsRequired = false, Name = "typ", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string typ
        {
            get { return _typ; }
            set { _typ = value; }
        }
        /// <summary>
        /// Signed milliseconds with plain varint: 250 needs 8 bits and so takes two bytes, 0 is
        /// omitted, and a negative time would be sign-extended to ten bytes.
        /// </summary>
        private int _time;
        [ProtoMember(3, IsRequired = false, Name = "time", DataFormat = DataFormat.TwosComplement)]
        public int time
        {
            get { return _time; }
            set { _time = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Redeems a gift code.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqUseCDKey")]
    public class RqUseCDKey : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Sent as given. An empty code is not written, so the receiver gets no field 2 at all.
        /// </summary>
        private string _cdkey = "";
        [ProtoMember(2, IsRequired = false, Name = "cdkey", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cdkey
        {
            get { return _cdkey; }
            set { _cdkey = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Gift code result: 0 redeemed, 1 wrong code, 2 already used.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpUseCDKey")]
    public class RpUseCDKey : IExtensible
    {
        /// <summary>
        /// 0 is omitted on write by protobuf-net's implicit zero default, so a reply with no field
        /// 1 decodes to 0, the redeemed case. The values 1 and 2 each take one varint byte.
        /// </summary>
        private int _status;
        [ProtoMember(1, IsRequired = false, Name = "status", DataFormat = DataFormat.TwosComplement)]
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
