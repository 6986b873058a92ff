/*
 * Declares protobuf-net contracts for chat, map bookmarks, mail and reports, and player details
 * and renaming. The classes whose names begin with Rq put a required rqData at tag 1 and number
 * their own fields from 2, while the others start at tag 1, so matching fields sit under different
 * tags in paired classes. Strings start at the value named in their DefaultValue attribute, which
 * keeps them non-null and keeps unchanged ones off the wire. Nested messages and enums have no
 * such setup and stay null or at their zero value when absent. Each class keeps an extension
 * object for tags it does not declare.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Sends a chat message to a channel (realm id, camp or alliance id).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqChat")]
    public class RqChat : IExtensible
    {
        /// <summary>
        /// Marked IsRequired, the only such field here; the other fields are written only when they
        /// differ from their defaults.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// An enum written as its numeric value; when the field is absent it reads back as the
        /// enum's zero value.
        /// </summary>
        private ChatChannelType _channelType;
        [ProtoMember(2, IsRequired = false, Name = "channelType", DataFormat = DataFormat.Default)]
        public ChatChannelType channelType
        {
            get { return _channelType; }
            set { _channelType = value; }
        }
        /// <summary>
        /// The meaning of this string depends on channelType, and the class keeps no check that the
        /// two agree.
        /// </summary>
        private string _channel = "";
        [ProtoMember(3, IsRequired = false, Name = "channel", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        /// <summary>
        /// Message text; the class sets no length limit.
        /// </summary>
        private string _msg = "";
        [ProtoMember(4, IsRequired = false, Name = "msg", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
        /// <summary>
        /// Same enum and name as msgType in RpChatMessage, but under tag 5 here and tag 4 there, so
        /// copying between the two must go by property, not by tag.
        /// </summary>
        private ChatMsgType _msgType;
        [ProtoMember(5, IsRequired = false, Name = "msgType", DataFormat = DataFormat.Default)]
        public ChatMsgType msgType
        {
            get { return _msgType; }
            set { _msgType = value; }
        }
        /// <summary>
        /// Starts null; GetExtensionObject creates it only when createIfMissing is true, which lets
        /// unknown tags that were read in be written out again.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One chat message and who sent it.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpChatMessage")]
    public class RpChatMessage : IExtensible
    {
        /// <summary>
        /// Tags here start at 1 because there is no rqData. Channel type, channel and text sit one
        /// tag lower than the matching fields of RqChat and also carry different names.
        /// </summary>
        private ChatChannelType _chatChannelType;
        [ProtoMember(1, IsRequired = false, Name = "chatChannelType", DataFormat = DataFormat.Default)]
        public ChatChannelType chatChannelType
        {
            get { return _chatChannelType; }
            set { _chatChannelType = value; }
        }
        /// <summary>
        /// Counterpart of channel in RqChat, at tag 2 here instead of 3.
        /// </summary>
        private string _chatChannel = "";
        [ProtoMember(2, IsRequired = false, Name = "chatChannel", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string chatChannel
        {
            get { return _chatChannel; }
            set { _chatChannel = value; }
        }
        /// <summary>
        /// Same text as msg in RqChat under a different name and tag, 3 here against 4 there.
        /// </summary>
        private string _chatMessage = "";
        [ProtoMember(3, IsRequired = false, Name = "chatMessage", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string chatMessage
        {
            get { return _chatMessage; }
            set { _chatMessage = value; }
        }
        private ChatMsgType _msgType;
        [ProtoMember(4, IsRequired = false, Name = "msgType", DataFormat = DataFormat.Default)]
        public ChatMsgType msgType
        {
            get { return _msgType; }
            set { _msgType = value; }
        }
        /// <summary>
        /// False is not written, so only a message flagged true carries field 5.
        /// </summary>
        private bool _system;
        [ProtoMember(5, IsRequired = false, Name = "system", DataFormat = DataFormat.Default)]
        public bool system
        {
            get { return _system; }
            set { _system = value; }
        }
        /// <summary>
        /// An unsigned 64-bit varint; the unit is not fixed by this class, and zero is left off the
        /// wire.
        /// </summary>
        private ulong _sendAt;
        [ProtoMember(6, IsRequired = false, Name = "sendAt", DataFormat = DataFormat.TwosComplement)]
        public ulong sendAt
        {
            get { return _sendAt; }
            set { _sendAt = value; }
        }
        /// <summary>
        /// A plain id string; playerInfo at tag 8 is separate and may be absent even when this is
        /// set.
        /// </summary>
        private string _playerId = "";
        [ProtoMember(7, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        /// <summary>
        /// No initializer, so this stays null when tag 8 is missing, and readers must check it
        /// before use.
        /// </summary>
        private RpPlayerInfo _playerInfo;
        [ProtoMember(8, IsRequired = false, Name = "playerInfo", DataFormat = DataFormat.Default)]
        public RpPlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Creates, updates or deletes the bookmark at x, y.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBookmark")]
    public class RqBookmark : IExtensible
    {
        /// <summary>
        /// The class carries no field naming the action, so bookmarkId, position, category and desc
        /// are all it sends besides rqData.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _bookmarkId = "";
        [ProtoMember(2, IsRequired = false, Name = "bookmarkId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string bookmarkId
        {
            get { return _bookmarkId; }
            set { _bookmarkId = value; }
        }
        /// <summary>
        /// Unsigned, so coordinates below zero cannot be sent. (0, 0) is valid data, but both zeros
        /// are left off the wire and read back as zero.
        /// </summary>
        private uint _x;
        [ProtoMember(3, IsRequired = false, Name = "x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(4, IsRequired = false, Name = "y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// An enum written as its number; when absent, it reads back as the enum's zero value.
        /// </summary>
        private BookmarkCategory _category;
        [ProtoMember(5, IsRequired = false, Name = "category", DataFormat = DataFormat.Default)]
        public BookmarkCategory category
        {
            get { return _category; }
            set { _category = value; }
        }
        /// <summary>
        /// Free text with no length limit in this class.
        /// </summary>
        private string _desc = "";
        [ProtoMember(6, IsRequired = false, Name = "desc", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string desc
        {
            get { return _desc; }
            set { _desc = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The bookmark created, updated or deleted.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpBookmark")]
    public class RpBookmark : IExtensible
    {
        /// <summary>
        /// No initializer, so it is null when the reply omits tag 1.
        /// </summary>
        private Bookmark _bookmark;
        [ProtoMember(1, IsRequired = false, Name = "bookmark", DataFormat = DataFormat.Default)]
        public Bookmark bookmark
        {
            get { return _bookmark; }
            set { _bookmark = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every bookmark of the player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpBookmarkList")]
    public class RpBookmarkList : IExtensible
    {
        /// <summary>
        /// Readonly and getter-only, so protobuf-net appends each decoded Bookmark. The list is
        /// never null, and reading into a used object adds to its entries.
        /// </summary>
        private readonly List<Bookmark> _bookmarkList = new List<Bookmark>();
        [ProtoMember(1, Name = "bookmarkList", DataFormat = DataFormat.Default)]
        public List<Bookmark> bookmarkList
        {
            get { return _bookmarkList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the mails of a category received after lastFetchTime (s).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGetMailList")]
    public class RqGetMailList : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// An enum; when absent it reads as its zero value, so a request that never sets category
        /// still decodes as one.
        /// </summary>
        private MailCategory _category;
        [ProtoMember(2, IsRequired = false, Name = "category", DataFormat = DataFormat.Default)]
        public MailCategory category
        {
            get { return _category; }
            set { _category = value; }
        }
        /// <summary>
        /// Unsigned 64-bit varint. A value of 0 is not written, so a request with 0 sends no tag 3
        /// and the reader still sees 0.
        /// </summary>
        private ulong _lastFetchTime;
        [ProtoMember(3, IsRequired = false, Name = "lastFetchTime", DataFormat = DataFormat.TwosComplement)]
        public ulong lastFetchTime
        {
            get { return _lastFetchTime; }
            set { _lastFetchTime = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the content of a mail.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGetMailContent")]
    public class RqGetMailContent : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Same tag, name and type as in RqGetReportContent. The wire carries no class name, so the
        /// bytes of one message parse as the other, and only the receiver's choice of class tells
        /// them apart.
        /// </summary>
        private string _reportNotificationId = "";
        [ProtoMember(2, IsRequired = false, Name = "reportNotificationId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string reportNotificationId
        {
            get { return _reportNotificationId; }
            set { _reportNotificationId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the content of a report.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGetReportContent")]
    public class RqGetReportContent : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _reportNotificationId = "";
        [ProtoMember(2, IsRequired = false, Name = "reportNotificationId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string reportNotificationId
        {
            get { return _reportNotificationId; }
            set { _reportNotificationId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The content of a report.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpReportContent")]
    public class RpReportContent : IExtensible
    {
        /// <summary>
        /// Tag 1 here, where the request classes put the same id under tag 2 after rqData.
        /// </summary>
        private string _reportNotificationId = "";
        [ProtoMember(1, IsRequired = false, Name = "reportNotificationId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string reportNotificationId
        {
            get { return _reportNotificationId; }
            set { _reportNotificationId = value; }
        }
        /// <summary>
        /// Null when tag 2 is absent; nothing in this class builds a ReportContent.
        /// </summary>
        private ReportContent _reportContent;
        [ProtoMember(2, IsRequired = false, Name = "reportContent", DataFormat = DataFormat.Default)]
        public ReportContent reportContent
        {
            get { return _reportContent; }
            set { _reportContent = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Applies an operation to several mails of a category.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBulkUpdateMails")]
    public class RqBulkUpdateMails : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Category and operation are enums that read back as their zero values when absent, so an
        /// unset operation still decodes as a value.
        /// </summary>
        private MailCategory _category;
        [ProtoMember(2, IsRequired = false, Name = "category", DataFormat = DataFormat.Default)]
        public MailCategory category
        {
            get { return _category; }
            set { _category = value; }
        }
        private MailOperation _operation;
        [ProtoMember(3, IsRequired = false, Name = "operation", DataFormat = DataFormat.Default)]
        public MailOperation operation
        {
            get { return _operation; }
            set { _operation = value; }
        }
        /// <summary>
        /// Duplicates are kept and order is preserved. An empty list writes nothing under tag 4,
        /// and reading into a used object appends to the ids already there.
        /// </summary>
        private readonly List<string> _mailIds = new List<string>();
        [ProtoMember(4, Name = "mailIds", DataFormat = DataFormat.Default)]
        public List<string> mailIds
        {
            get { return _mailIds; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sends a mail to a player (by id, or by name when the id is empty).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqSendPlayerMail")]
    public class RqSendPlayerMail : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Both recipient fields are optional and independent; nothing here stops a request from
        /// setting both or neither.
        /// </summary>
        private string _recipientId = "";
        [ProtoMember(2, IsRequired = false, Name = "recipientId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string recipientId
        {
            get { return _recipientId; }
            set { _recipientId = value; }
        }
        /// <summary>
        /// Left off the wire while unchanged, like recipientId.
        /// </summary>
        private string _recipientName = "";
        [ProtoMember(3, IsRequired = false, Name = "recipientName", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string recipientName
        {
            get { return _recipientName; }
            set { _recipientName = value; }
        }
        /// <summary>
        /// Subject and content have no length limit in this class and are omitted while unchanged.
        /// </summary>
        private string _subject = "";
        [ProtoMember(4, IsRequired = false, Name = "subject", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        private string _content = "";
        [ProtoMember(5, IsRequired = false, Name = "content", DataFormat = DataFormat.Default)]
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
    /// Asks for the details of a player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGetPlayerDetailInfo")]
    public class RqGetPlayerDetailInfo : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Same single-string layout after rqData as the mail and report content requests, under
        /// tag 2.
        /// </summary>
        private string _playerId = "";
        [ProtoMember(2, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Changes (or checks) the player's name or icon.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqPlayerInfoOperation")]
    public class RqPlayerInfoOperation : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// An enum written as its number. playerName and playerIcon are both present whatever its
        /// value, so this class does not decide which of them counts.
        /// </summary>
        private PlayerInfoOperationType _type;
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        public PlayerInfoOperationType type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Sent only when changed from its initial value, so a message may carry just one of the
        /// two strings.
        /// </summary>
        private string _playerName = "";
        [ProtoMember(3, IsRequired = false, Name = "playerName", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }
        /// <summary>
        /// Sent only when changed from its initial value, like playerName.
        /// </summary>
        private string _playerIcon = "";
        [ProtoMember(4, IsRequired = false, Name = "playerIcon", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerIcon
        {
            get { return _playerIcon; }
            set { _playerIcon = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Whether a new player name is allowed, and why not.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpCheckPlayerName")]
    public class RpCheckPlayerName : IExtensible
    {
        /// <summary>
        /// False is the implicit default and is not written, so a refusal carries no tag 1 and
        /// reads back as false.
        /// </summary>
        private bool _isOk;
        [ProtoMember(1, IsRequired = false, Name = "isOk", DataFormat = DataFormat.Default)]
        public bool isOk
        {
            get { return _isOk; }
            set { _isOk = value; }
        }
        /// <summary>
        /// Left off the wire while unchanged; the class does not tie it to isOk, so both fields may
        /// be set together.
        /// </summary>
        private string _errorMessage = "";
        [ProtoMember(2, IsRequired = false, Name = "errorMessage", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string errorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
