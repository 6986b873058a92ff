/*
 * Protocol Buffers contracts for alliance and ranking messages, serialized by protobuf-net from
 * their ProtoContract, ProtoMember and ProtoEnum attributes. Each class only holds data. Optional
 * members are written only when they differ from their default. List members are get-only and are
 * filled by the serializer adding to the existing list. Every request type carries RqData as
 * required field 1. The IExtensible member in each class keeps fields this contract does not
 * declare, so a message read and written again does not lose them. No value is checked here;
 * meaning and ranges are left to the code that builds and reads the messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Rank in an alliance; a lower value is a higher rank.
    /// </summary>
    [ProtoContract(Name = "AllianceTitle")]
    public enum AllianceTitle
    {
        /// <summary>
        /// NONE is 0, so a default AllianceTitle reads as NONE. The ProtoEnum Value has to stay
        /// equal to the C# value, because the number, not the name, goes over the wire.
        /// </summary>
        [ProtoEnum(Name = "ALLIANCE_TITLE_NONE", Value = 0)]
        ALLIANCE_TITLE_NONE = 0,
        [ProtoEnum(Name = "ALLIANCE_TITLE_LEADER", Value = 1)]
        ALLIANCE_TITLE_LEADER = 1,
        [ProtoEnum(Name = "ALLIANCE_TITLE_VICE_LEADER", Value = 2)]
        ALLIANCE_TITLE_VICE_LEADER = 2,
        [ProtoEnum(Name = "ALLIANCE_TITLE_OFFICER", Value = 3)]
        ALLIANCE_TITLE_OFFICER = 3,
        [ProtoEnum(Name = "ALLIANCE_TITLE_ELITE", Value = 4)]
        ALLIANCE_TITLE_ELITE = 4,
        [ProtoEnum(Name = "ALLIANCE_TITLE_MEMBER", Value = 5)]
        ALLIANCE_TITLE_MEMBER = 5,
    }
    /// <summary>
    /// Which alliance list RqAllianceList asks for.
    /// </summary>
    [ProtoContract(Name = "AllianceListType")]
    public enum AllianceListType
    {
        /// <summary>
        /// Numbering starts at 1, so default(AllianceListType) is 0, which is no named member; the
        /// list type has to be set explicitly.
        /// </summary>
        [ProtoEnum(Name = "ALLIANCE_LIST_BOARD", Value = 1)]
        ALLIANCE_LIST_BOARD = 1,
        [ProtoEnum(Name = "ALLIANCE_LIST_RECOMMENDED", Value = 2)]
        ALLIANCE_LIST_RECOMMENDED = 2,
        [ProtoEnum(Name = "ALLIANCE_LIST_SEARCHED", Value = 3)]
        ALLIANCE_LIST_SEARCHED = 3,
    }
    /// <summary>
    /// What RqAllianceApplicationManagement does with the applications.
    /// </summary>
    [ProtoContract(Name = "ApplicationManagementType")]
    public enum ApplicationManagementType
    {
        /// <summary>
        /// As in the other enums here, the values start at 1 and 0 is left unnamed.
        /// </summary>
        [ProtoEnum(Name = "APPLICATION_MANAGEMENT_TYPE_ACCEPETED", Value = 1)]
        APPLICATION_MANAGEMENT_TYPE_ACCEPETED = 1,
        [ProtoEnum(Name = "APPLICATION_MANAGEMENT_TYPE_DISMISS", Value = 2)]
        APPLICATION_MANAGEMENT_TYPE_DISMISS = 2,
    }
    /// <summary>
    /// Which alliance setting RqAllianceManagement changes.
    /// </summary>
    [ProtoContract(Name = "AllianceManagementType")]
    public enum AllianceManagementType
    {
        /// <summary>
        /// Nine actions share one request type and the number picks which one, so each value has to
        /// keep its number for as long as any peer reads it.
        /// </summary>
        [ProtoEnum(Name = "MANAGEMENT_DISMISS", Value = 1)]
        MANAGEMENT_DISMISS = 1,
        [ProtoEnum(Name = "MANAGEMENT_CANCEL_DISMISS", Value = 2)]
        MANAGEMENT_CANCEL_DISMISS = 2,
        [ProtoEnum(Name = "MANAGEMENT_CHANGE_OPEN_APPLICATION", Value = 3)]
        MANAGEMENT_CHANGE_OPEN_APPLICATION = 3,
        [ProtoEnum(Name = "MANAGEMENT_CHANGE_FLAG", Value = 4)]
        MANAGEMENT_CHANGE_FLAG = 4,
        [ProtoEnum(Name = "MANAGEMENT_CHANGE_DESC", Value = 5)]
        MANAGEMENT_CHANGE_DESC = 5,
        [ProtoEnum(Name = "MANAGEMENT_CHANGE_ANNOUNCEMENT", Value = 6)]
        MANAGEMENT_CHANGE_ANNOUNCEMENT = 6,
        [ProtoEnum(Name = "MANAGEMENT_CHANGE_OPEN_ENROLLMENT", Value = 7)]
        MANAGEMENT_CHANGE_OPEN_ENROLLMENT = 7,
        [ProtoEnum(Name = "MANAGEMENT_CHANGE_REQUIRED_LEVEL", Value = 8)]
        MANAGEMENT_CHANGE_REQUIRED_LEVEL = 8,
        [ProtoEnum(Name = "MANAGEMENT_UPGRADE", Value = 9)]
        MANAGEMENT_UPGRADE = 9,
    }
    /// <summary>
    /// Why creating an alliance was refused.
    /// </summary>
    [ProtoContract(Name = "AllianceValidateType")]
    public enum AllianceValidateType
    {
        /// <summary>
        /// One value per field that can clash; an AllianceValidateField names the field through
        /// this type.
        /// </summary>
        [ProtoEnum(Name = "VALIDATE_ALLIANCE_NAME_DUPLICATED", Value = 1)]
        VALIDATE_ALLIANCE_NAME_DUPLICATED = 1,
        [ProtoEnum(Name = "VALIDATE_ALLIANCE_TAG_DUPLICATED", Value = 2)]
        VALIDATE_ALLIANCE_TAG_DUPLICATED = 2,
        [ProtoEnum(Name = "VALIDATE_ALLIANCE_FLAG_DUPLICATED", Value = 3)]
        VALIDATE_ALLIANCE_FLAG_DUPLICATED = 3,
    }
    /// <summary>
    /// One refused field of an alliance creation, with the reason to show.
    /// </summary>
    [Serializable, ProtoContract(Name = "AllianceValidateField")]
    public class AllianceValidateField : IExtensible
    {
        /// <summary>
        /// _type starts at 0, which is not a named AllianceValidateType, and a field read without
        /// member 1 keeps that 0.
        /// </summary>
        private AllianceValidateType _type;
        /// <summary>
        /// TwosComplement sends the enum's number as a plain varint.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "type", DataFormat = DataFormat.TwosComplement)]
        public AllianceValidateType type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// message starts as an empty string rather than null; with DefaultValue(""), an empty
        /// message is left off the wire and reads back as empty.
        /// </summary>
        private string _message = "";
        [ProtoMember(2, IsRequired = false, Name = "message", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string message
        {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// Created only when GetExtensionObject is called with createIfMissing true; it then holds
        /// wire fields this contract does not declare.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// An explicit interface implementation, reachable only through an IExtensible reference;
        /// Extensible.GetExtensionObject stores a new extension in the ref field on first demand.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Sent before the RC of RqCreateAlliance when the alliance cannot be created.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceValidateFailed")]
    public class RpAllianceValidateFailed : IExtensible
    {
        /// <summary>
        /// The list is readonly and has no setter, so the serializer fills it by adding items;
        /// deserializing into an existing instance appends to what is already there.
        /// </summary>
        private readonly List<AllianceValidateField> _errorList = new List<AllianceValidateField>();
        /// <summary>
        /// Each AllianceValidateField is written as a nested message under field 1, repeated once
        /// per item.
        /// </summary>
        [ProtoMember(1, Name = "errorList", DataFormat = DataFormat.Default)]
        public List<AllianceValidateField> errorList
        {
            // Only a getter: callers can add or clear items but cannot swap in another list, so
            // the serializer always works on the instance it finds.
            get { return _errorList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Creates an alliance led by the player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqCreateAlliance")]
    public class RqCreateAlliance : IExtensible
    {
        /// <summary>
        /// rqData is the one required member of each request here; as a reference it starts null,
        /// and this class never fills it in.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// name, tag and flag are sent as plain strings, with no length or content check in this
        /// class.
        /// </summary>
        private string _name = "";
        [ProtoMember(2, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// DataFormat.Default for a string means a length-prefixed UTF-8 field.
        /// </summary>
        private string _tag = "";
        [ProtoMember(3, IsRequired = false, Name = "tag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        private string _flag = "";
        [ProtoMember(4, IsRequired = false, Name = "flag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Result of applying to an alliance: joined at once, or applied at appliedTime.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpApplyAlliance")]
    public class RpApplyAlliance : IExtensible
    {
        private string _allianceId = "";
        [ProtoMember(1, IsRequired = false, Name = "allianceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        /// <summary>
        /// false is the default and is not written, so a reply that omits field 2 reads as not
        /// joined directly.
        /// </summary>
        private bool _isDirectlyJoin;
        [ProtoMember(2, IsRequired = false, Name = "isDirectlyJoin", DataFormat = DataFormat.Default)]
        public bool isDirectlyJoin
        {
            get { return _isDirectlyJoin; }
            set { _isDirectlyJoin = value; }
        }
        /// <summary>
        /// Sent as an unsigned varint, so larger values take more bytes: a value below 128 takes
        /// one byte, and a value of 2^32 takes five.
        /// </summary>
        private ulong _appliedTime;
        [ProtoMember(3, IsRequired = false, Name = "appliedTime", DataFormat = DataFormat.TwosComplement)]
        public ulong appliedTime
        {
            get { return _appliedTime; }
            set { _appliedTime = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// How many raids the alliance is in.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceRaidCount")]
    public class RpAllianceRaidCount : IExtensible
    {
        /// <summary>
        /// Unsigned, so it can never be negative; a reply without field 1 reads as 0.
        /// </summary>
        private uint _raidCount;
        [ProtoMember(1, IsRequired = false, Name = "raidCount", DataFormat = DataFormat.TwosComplement)]
        public uint raidCount
        {
            get { return _raidCount; }
            set { _raidCount = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One page of the alliance's raids.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceRaidList")]
    public class RpAllianceRaidList : IExtensible
    {
        /// <summary>
        /// page, totalPage and totalCount arrive as separate unsigned fields, and this class does
        /// not check page against totalPage.
        /// </summary>
        private uint _page;
        [ProtoMember(1, IsRequired = false, Name = "page", DataFormat = DataFormat.TwosComplement)]
        public uint page
        {
            get { return _page; }
            set { _page = value; }
        }
        private uint _totalPage;
        [ProtoMember(2, IsRequired = false, Name = "totalPage", DataFormat = DataFormat.TwosComplement)]
        public uint totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        /// <summary>
        /// totalCount takes field 3 here, which puts raidList at field 4, while historyList in
        /// RpAllianceRaidHistoryList is field 3; field numbers are per message.
        /// </summary>
        private uint _totalCount;
        [ProtoMember(3, IsRequired = false, Name = "totalCount", DataFormat = DataFormat.TwosComplement)]
        public uint totalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        /// <summary>
        /// raidList is repeated field 4. An empty list writes nothing and reads back as an empty
        /// list, never null.
        /// </summary>
        private readonly List<AllianceRaid> _raidList = new List<AllianceRaid>();
        [ProtoMember(4, Name = "raidList", DataFormat = DataFormat.Default)]
        public List<AllianceRaid> raidList
        {
            get { return _raidList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One page of the alliance's finished raids.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceRaidHistoryList")]
    public class RpAllianceRaidHistoryList : IExtensible
    {
        /// <summary>
        /// The same paging fields as RpAllianceRaidList, but without a total count.
        /// </summary>
        private uint _page;
        [ProtoMember(1, IsRequired = false, Name = "page", DataFormat = DataFormat.TwosComplement)]
        public uint page
        {
            get { return _page; }
            set { _page = value; }
        }
        private uint _totalPage;
        [ProtoMember(2, IsRequired = false, Name = "totalPage", DataFormat = DataFormat.TwosComplement)]
        public uint totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        /// <summary>
        /// historyList is never null: it is created with the object, and the serializer only adds
        /// to it.
        /// </summary>
        private readonly List<AllianceRaidHistory> _historyList = new List<AllianceRaidHistory>();
        [ProtoMember(3, Name = "historyList", DataFormat = DataFormat.Default)]
        public List<AllianceRaidHistory> historyList
        {
            get { return _historyList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// How many members hold each title.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceTitleCount")]
    public class RpAllianceTitleCount : IExtensible
    {
        /// <summary>
        /// titleList entries are nested AllianceTitleCount messages, kept in the order they were
        /// written.
        /// </summary>
        private readonly List<AllianceTitleCount> _titleList = new List<AllianceTitleCount>();
        [ProtoMember(1, Name = "titleList", DataFormat = DataFormat.Default)]
        public List<AllianceTitleCount> titleList
        {
            get { return _titleList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A short entry for every alliance member.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceMembersShortcut")]
    public class RpAllianceMembersShortcut : IExtensible
    {
        /// <summary>
        /// memberList is filled in wire order, one AllianceMemberShortcut per entry.
        /// </summary>
        private readonly List<AllianceMemberShortcut> _memberList = new List<AllianceMemberShortcut>();
        [ProtoMember(1, Name = "memberList", DataFormat = DataFormat.Default)]
        public List<AllianceMemberShortcut> memberList
        {
            get { return _memberList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The player's donation points: in total and today.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAlliancePlayerDonatePoints")]
    public class RpAlliancePlayerDonatePoints : IExtensible
    {
        /// <summary>
        /// Both point totals are unsigned 64-bit, so neither can hold a negative value.
        /// </summary>
        private ulong _donatePoints;
        [ProtoMember(1, IsRequired = false, Name = "donatePoints", DataFormat = DataFormat.TwosComplement)]
        public ulong donatePoints
        {
            get { return _donatePoints; }
            set { _donatePoints = value; }
        }
        private ulong _dailyContributePoints;
        [ProtoMember(2, IsRequired = false, Name = "dailyContributePoints", DataFormat = DataFormat.TwosComplement)]
        public ulong dailyContributePoints
        {
            get { return _dailyContributePoints; }
            set { _dailyContributePoints = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// How many of one alliance shop ware (id) the player bought.
    /// </summary>
    [Serializable, ProtoContract(Name = "AllianceBuyRecord")]
    public class AllianceBuyRecord : IExtensible
    {
        /// <summary>
        /// id and quantity are signed ints sent as TwosComplement, so a negative value costs ten
        /// bytes on the wire: -1 is written as ten bytes, 5 as one.
        /// </summary>
        private int _id;
        [ProtoMember(1, IsRequired = false, Name = "id", DataFormat = DataFormat.TwosComplement)]
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        private int _quantity;
        [ProtoMember(2, IsRequired = false, Name = "quantity", DataFormat = DataFormat.TwosComplement)]
        public int quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// What the player bought in the alliance shop.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceWareBuyTimes")]
    public class RpAllianceWareBuyTimes : IExtensible
    {
        /// <summary>
        /// Entries are kept as written; nothing here merges two records with the same id.
        /// </summary>
        private readonly List<AllianceBuyRecord> _records = new List<AllianceBuyRecord>();
        [ProtoMember(1, Name = "records", DataFormat = DataFormat.Default)]
        public List<AllianceBuyRecord> records
        {
            get { return _records; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Buys quantity of the alliance shop ware id.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBuyAllianceWare")]
    public class RqBuyAllianceWare : IExtensible
    {
        /// <summary>
        /// The same rqData as the other requests, with id and quantity following as fields 2 and 3;
        /// either is left off when it is 0.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private int _id;
        [ProtoMember(2, IsRequired = false, Name = "id", DataFormat = DataFormat.TwosComplement)]
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// quantity is not checked here: a 0 is omitted, and a negative value is still sent, taking
        /// ten bytes.
        /// </summary>
        private int _quantity;
        [ProtoMember(3, IsRequired = false, Name = "quantity", DataFormat = DataFormat.TwosComplement)]
        public int quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One alliance in a ranking; info is the ranked value as text.
    /// </summary>
    [Serializable, ProtoContract(Name = "AllianceRankInfo")]
    public class AllianceRankInfo : IExtensible
    {
        /// <summary>
        /// rank and camp are signed ints; a 0 is not written, so a missing field and a 0 read the
        /// same.
        /// </summary>
        private int _rank;
        [ProtoMember(1, IsRequired = false, Name = "rank", DataFormat = DataFormat.TwosComplement)]
        public int rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        private int _camp;
        [ProtoMember(2, IsRequired = false, Name = "camp", DataFormat = DataFormat.TwosComplement)]
        public int camp
        {
            get { return _camp; }
            set { _camp = value; }
        }
        /// <summary>
        /// name, tag and flag describe the alliance, and each is dropped from the wire when empty.
        /// </summary>
        private string _name = "";
        [ProtoMember(3, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _tag = "";
        [ProtoMember(4, IsRequired = false, Name = "tag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        private string _flag = "";
        [ProtoMember(5, IsRequired = false, Name = "flag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
        private string _info = "";
        [ProtoMember(6, IsRequired = false, Name = "info", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string info
        {
            get { return _info; }
            set { _info = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// An alliance ranking; rank is the player's alliance's place (0 if unranked).
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceRankList")]
    public class RpAllianceRankList : IExtensible
    {
        private int _rank;
        [ProtoMember(1, IsRequired = false, Name = "rank", DataFormat = DataFormat.TwosComplement)]
        public int rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        /// <summary>
        /// rankList keeps the wire order of its entries, and each entry carries its own rank field.
        /// </summary>
        private readonly List<AllianceRankInfo> _rankList = new List<AllianceRankInfo>();
        [ProtoMember(2, Name = "rankList", DataFormat = DataFormat.Default)]
        public List<AllianceRankInfo> rankList
        {
            get { return _rankList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A player ranking; rank is the player's place (0 if unranked) and info the player's ranked value.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpPlayerRankList")]
    public class RpPlayerRankList : IExtensible
    {
        private int _rank;
        [ProtoMember(1, IsRequired = false, Name = "rank", DataFormat = DataFormat.TwosComplement)]
        public int rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        /// <summary>
        /// Text, like AllianceRankInfo.info, so a numeric value arrives as a string.
        /// </summary>
        private string _info = "";
        [ProtoMember(2, IsRequired = false, Name = "info", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string info
        {
            get { return _info; }
            set { _info = value; }
        }
        /// <summary>
        /// Holds RpPlayerRankInfo messages as repeated field 3, after the player's own rank and
        /// info.
        /// </summary>
        private readonly List<RpPlayerRankInfo> _rankList = new List<RpPlayerRankInfo>();
        [ProtoMember(3, Name = "rankList", DataFormat = DataFormat.Default)]
        public List<RpPlayerRankInfo> rankList
        {
            get { return _rankList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for a ranking.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqRankList")]
    public class RqRankList : IExtensible
    {
        /// <summary>
        /// The selection travels as four strings after the required rqData, and each one left empty
        /// is not sent.
        /// </summary>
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
        /// An empty value is omitted, so a request with only typ set writes fields 1 and 2 alone.
        /// </summary>
        private string _subtyp = "";
        [ProtoMember(3, IsRequired = false, Name = "subtyp", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string subtyp
        {
            get { return _subtyp; }
            set { _subtyp = value; }
        }
        /// <summary>
        /// playerId and filter are optional; the receiver cannot tell an empty string from a
        /// missing field.
        /// </summary>
        private string _playerId = "";
        [ProtoMember(4, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _filter = "";
        [ProtoMember(5, IsRequired = false, Name = "filter", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string filter
        {
            get { return _filter; }
            set { _filter = value; }
        }
        /// <summary>
        /// As in every class here, unknown fields read into this request are kept in
        /// extensionObject and written back out.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
