/*
 * Declares protobuf-net message contracts that only carry data: each class maps its properties to
 * numbered wire fields, and no member does more than store a value. Messages nest by holding one
 * another as members or list elements. RpSumRechargeActivityInfoList holds SumRechargeActivityInfo
 * entries, whose RewardsInfo lists hold Reward items, and AccReward embeds a single Reward. Scalar
 * members have setters, while collection members are read-only lists created with the object, so
 * callers and the deserializer add items instead of assigning lists. Every class also implements
 * IExtensible, keeping fields it does not recognize in a private extension object.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Every field is marked required, so protobuf-net writes each one even when it holds its
    /// default value. Each value is preceded by a key computed as (tag &lt;&lt; 3) | wireType. That
    /// gives 0x0A for rqData and 0x12 for id, which are both length-delimited, and 0x18 for the
    /// varint pos.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimSumRecharge")]
    public class RqClaimSumRecharge : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _id;
        [ProtoMember(2, IsRequired = true, Name = "id", DataFormat = DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private uint _pos;
        /// <summary>
        /// TwosComplement on a uint means a plain base-128 varint. For example, pos = 300 is
        /// written as 0x18 0xAC 0x02. The low seven bits 0x2C get the continuation bit and become
        /// 0xAC, then 300 &gt;&gt; 7 = 2 follows as the last byte.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = "pos", DataFormat = DataFormat.TwosComplement)]
        public uint pos
        {
            get { return _pos; }
            set { _pos = value; }
        }
        /// <summary>
        /// Stores any fields read from the wire whose tags match no ProtoMember here, so they
        /// survive a read-then-write round trip. Extensible.GetExtensionObject creates this store
        /// lazily, only when createIfMissing is true.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    [Serializable, ProtoContract(Name = "RpSumRechargeActivityInfoList")]
    public class RpSumRechargeActivityInfoList : IExtensible
    {	
        /// <summary>
        /// The field initializer builds the list and no setter is exposed, so the list is never
        /// null and protobuf-net fills it by adding each element it reads. An empty list writes
        /// nothing at all for tag 1.
        /// </summary>
        private readonly List<SumRechargeActivityInfo> _sumRechargeActivityInfoList = new List<SumRechargeActivityInfo>();
        [ProtoMember(1, Name = "sumRechargeActivityInfoList", DataFormat = DataFormat.Default)]
        public List<SumRechargeActivityInfo> sumRechargeActivityInfoList
        {
            get { return _sumRechargeActivityInfoList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Only id, start, end and currentAmount are required. The two lists may be empty and then
    /// contribute no bytes.
    /// </summary>
    [Serializable, ProtoContract(Name = "SumRechargeActivityInfo")]
    public class SumRechargeActivityInfo : IExtensible
    {
        private string _id;
        [ProtoMember(1, IsRequired = true, Name = "id", DataFormat = DataFormat.Default)]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private long _start;
        /// <summary>
        /// A long with TwosComplement is written as an unsigned varint of its 64-bit pattern.
        /// Values 0 to 127 take one byte, but any negative value takes ten.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = "start", DataFormat = DataFormat.TwosComplement)]
        public long start
        {
            get { return _start; }
            set { _start = value; }
        }
        private long _end;
        /// <summary>
        /// Nothing here checks end against start; both are stored exactly as set or read.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = "end", DataFormat = DataFormat.TwosComplement)]
        public long end
        {
            get { return _end; }
            set { _end = value; }
        }
		
        /// <summary>
        /// Each RewardsInfo is written as its own length-delimited submessage under key 0x22: its
        /// byte length first, then its amount and rewards fields.
        /// </summary>
        private readonly List<RewardsInfo> _rewardsInfoList = new List<RewardsInfo>();
        [ProtoMember(4, Name = "rewardsInfoList", DataFormat = DataFormat.Default)]
        public List<RewardsInfo> rewardsInfoList
        {
            get { return _rewardsInfoList; }
        }
  
		private readonly List<uint> _claimStatus = new List<uint>();
        /// <summary>
        /// A repeated uint without IsPacked, so each entry carries its own key. Three entries 0, 1,
        /// 1 become 0x28 0x00 0x28 0x01 0x28 0x01, six bytes in all, read back in the same order.
        /// </summary>
        [ProtoMember(5, Name = "claimStatus", DataFormat = DataFormat.TwosComplement)]
        public List<uint> claimStatus
        {
            get { return _claimStatus; }
        }
  
        private uint _currentAmount;
        /// <summary>
        /// Required, so a zero amount is still sent as key 0x30 followed by 0x00, rather than being
        /// left out as an optional field would be.
        /// </summary>
        [ProtoMember(6, IsRequired = true, Name = "currentAmount", DataFormat = DataFormat.TwosComplement)]
        public uint currentAmount
        {
            get { return _currentAmount; }
            set { _currentAmount = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A threshold amount paired with the list of Reward items attached to it. Both travel together
    /// inside each rewardsInfoList entry.
    /// </summary>
    [Serializable, ProtoContract(Name = "RewardsInfo")]
    public class RewardsInfo : IExtensible
    {
        private uint _amount;
        [ProtoMember(1, IsRequired = true, Name = "amount", DataFormat = DataFormat.TwosComplement)]
        public uint amount
        {
            get { return _amount; }
            set { _amount = value; }
        }
        private readonly List<Reward> _rewards = new List<Reward>();
        /// <summary>
        /// Reward entries keep the order in which they were added or read. Each one costs its key,
        /// a length prefix and its own three fields.
        /// </summary>
        [ProtoMember(2, Name = "rewards", DataFormat = DataFormat.Default)]
        public List<Reward> rewards
        {
            get { return _rewards; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    [Serializable, ProtoContract(Name = "Reward")]
    public class Reward : IExtensible
    {
        private ItemType _type;
        /// <summary>
        /// An ItemType enum written as a varint of its numeric value under key 0x08.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "type", DataFormat = DataFormat.TwosComplement)]
        public ItemType type
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _name;
        /// <summary>
        /// Strings are written as UTF-8 bytes after a varint length prefix.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = "name", DataFormat = DataFormat.Default)]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private uint _num;
        [ProtoMember(3, IsRequired = true, Name = "num", DataFormat = DataFormat.TwosComplement)]
        public uint num
        {
            get { return _num; }
            set { _num = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The first class here whose rpData is optional. The same pattern recurs in the classes whose
    /// names start with Rp below.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAccRewards")]
    public class RpAccRewards : IExtensible
    {
        private RpData _rpData = null;
        /// <summary>
        /// With IsRequired false and DefaultValue(null), nothing is written for tag 1 while the
        /// property is null. After reading a message that lacks it, the property stays null, so
        /// callers must check it before use.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private uint _month;
        [ProtoMember(2, IsRequired = true, Name = "month", DataFormat = DataFormat.TwosComplement)]
        public uint month
        {
            get { return _month; }
            set { _month = value; }
        }
        private string _subject;
        [ProtoMember(3, IsRequired = true, Name = "subject", DataFormat = DataFormat.Default)]
        public string subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        private bool _isTodayClaimed;
        /// <summary>
        /// A bool is a one-byte varint, 0 or 1. Being required, false is still transmitted.
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = "isTodayClaimed", DataFormat = DataFormat.Default)]
        public bool isTodayClaimed
        {
            get { return _isTodayClaimed; }
            set { _isTodayClaimed = value; }
        }
        /// <summary>
        /// With no setter, deserializing into an instance that already has entries, as a merge
        /// does, appends to them instead of replacing them.
        /// </summary>
        private readonly List<AccReward> _rewardList = new List<AccReward>();
        [ProtoMember(5, Name = "rewardList", DataFormat = DataFormat.Default)]
        public List<AccReward> rewardList
        {
            get { return _rewardList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every field is required, including the embedded Reward.
    /// </summary>
    [Serializable, ProtoContract(Name = "AccReward")]
    public class AccReward : IExtensible
    {
        private uint _level;
        [ProtoMember(1, IsRequired = true, Name = "level", DataFormat = DataFormat.TwosComplement)]
        public uint level
        {
            get { return _level; }
            set { _level = value; }
        }
        private uint _times;
        [ProtoMember(2, IsRequired = true, Name = "times", DataFormat = DataFormat.TwosComplement)]
        public uint times
        {
            get { return _times; }
            set { _times = value; }
        }
        private bool _highlight;
        [ProtoMember(3, IsRequired = true, Name = "highlight", DataFormat = DataFormat.Default)]
        public bool highlight
        {
            get { return _highlight; }
            set { _highlight = value; }
        }
        private string _rewardId;
        [ProtoMember(4, IsRequired = true, Name = "rewardId", DataFormat = DataFormat.Default)]
        public string rewardId
        {
            get { return _rewardId; }
            set { _rewardId = value; }
        }
        private Reward _rewards;
        /// <summary>
        /// A single embedded Reward message, not a list, written length-delimited under key 0x2A.
        /// </summary>
        [ProtoMember(5, IsRequired = true, Name = "rewards", DataFormat = DataFormat.Default)]
        public Reward rewards
        {
            get { return _rewards; }
            set { _rewards = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A quest identified by string, with two counters.
    /// </summary>
    [Serializable, ProtoContract(Name = "ActivityQuest")]
    public class ActivityQuest : IExtensible
    {
        private string _questId;
        [ProtoMember(1, IsRequired = true, Name = "questId", DataFormat = DataFormat.Default)]
        public string questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        /// <summary>
        /// Nothing here relates curProcess to maxProcess; a value above maxProcess is stored
        /// unchanged.
        /// </summary>
        private uint _curProcess;
        [ProtoMember(2, IsRequired = true, Name = "curProcess", DataFormat = DataFormat.TwosComplement)]
        public uint curProcess
        {
            get { return _curProcess; }
            set { _curProcess = value; }
        }
        private uint _maxProcess;
        [ProtoMember(3, IsRequired = true, Name = "maxProcess", DataFormat = DataFormat.TwosComplement)]
        public uint maxProcess
        {
            get { return _maxProcess; }
            set { _maxProcess = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    [Serializable, ProtoContract(Name = "RpActivityQuests")]
    public class RpActivityQuests : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        /// <summary>
        /// ActivityQuest entries are separate submessages under key 0x12, kept in wire order.
        /// </summary>
        private readonly List<ActivityQuest> _quests = new List<ActivityQuest>();
        [ProtoMember(2, Name = "quests", DataFormat = DataFormat.Default)]
        public List<ActivityQuest> quests
        {
            get { return _quests; }
        }
		
        /// <summary>
        /// Each string is a separate length-delimited entry under key 0x1A. Duplicates are kept,
        /// since a List does no de-duplication.
        /// </summary>
        private readonly List<string> _claimed = new List<string>();
        [ProtoMember(3, Name = "claimed", DataFormat = DataFormat.Default)]
        public List<string> claimed
        {
            get { return _claimed; }
        }
  
        private uint _score;
        [ProtoMember(4, IsRequired = true, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public uint score
        {
            get { return _score; }
            set { _score = value; }
        }
        private long _updatedAt;
        /// <summary>
        /// A long varint like SumRechargeActivityInfo.start, so a negative value costs ten bytes.
        /// </summary>
        [ProtoMember(5, IsRequired = true, Name = "updatedAt", DataFormat = DataFormat.TwosComplement)]
        public long updatedAt
        {
            get { return _updatedAt; }
            set { _updatedAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// page and totalPage are plain required uints with no check between them. A page of 0 is still
    /// sent.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceApplicationList")]
    public class RpAllianceApplicationList : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private uint _page;
        [ProtoMember(2, IsRequired = true, Name = "page", DataFormat = DataFormat.TwosComplement)]
        public uint page
        {
            get { return _page; }
            set { _page = value; }
        }
        private uint _totalPage;
        [ProtoMember(3, IsRequired = true, Name = "totalPage", DataFormat = DataFormat.TwosComplement)]
        public uint totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        /// <summary>
        /// Holds only the entries for the page described by page and totalPage, appended in the
        /// order read.
        /// </summary>
        private readonly List<AllianceApplication> _applicationList = new List<AllianceApplication>();
        [ProtoMember(4, Name = "applicationList", DataFormat = DataFormat.Default)]
        public List<AllianceApplication> applicationList
        {
            get { return _applicationList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Same paging layout as RpAllianceApplicationList at the same tags 2 to 4, but with
    /// AllianceDiary entries at tag 4.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceDiaryList")]
    public class RpAllianceDiaryList : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private uint _page;
        [ProtoMember(2, IsRequired = true, Name = "page", DataFormat = DataFormat.TwosComplement)]
        public uint page
        {
            get { return _page; }
            set { _page = value; }
        }
        private uint _totalPage;
        [ProtoMember(3, IsRequired = true, Name = "totalPage", DataFormat = DataFormat.TwosComplement)]
        public uint totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        private readonly List<AllianceDiary> _diaryList = new List<AllianceDiary>();
        [ProtoMember(4, Name = "diaryList", DataFormat = DataFormat.Default)]
        public List<AllianceDiary> diaryList
        {
            get { return _diaryList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Has no paging fields: rpData at tag 1 and the score list at tag 2 only.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceDonateList")]
    public class RpAllianceDonateList : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
		
        private readonly List<AllianceDonateScore> _allianceDonateScoreList = new List<AllianceDonateScore>();
        [ProtoMember(2, Name = "allianceDonateScoreList", DataFormat = DataFormat.Default)]
        public List<AllianceDonateScore> allianceDonateScoreList
        {
            get { return _allianceDonateScoreList; }
        }
  
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// earned and limit are independent required uints. Nothing here keeps earned at or below
    /// limit.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceHelp")]
    public class RpAllianceHelp : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private uint _earned;
        [ProtoMember(2, IsRequired = true, Name = "earned", DataFormat = DataFormat.TwosComplement)]
        public uint earned
        {
            get { return _earned; }
            set { _earned = value; }
        }
        private uint _limit;
        [ProtoMember(3, IsRequired = true, Name = "limit", DataFormat = DataFormat.TwosComplement)]
        public uint limit
        {
            get { return _limit; }
            set { _limit = value; }
        }
        /// <summary>
        /// Two lists share the element type RpAllianceHelpJob. Only the tag, 4 here and 5 for
        /// selfJobList, decides which list an entry lands in when read.
        /// </summary>
        private readonly List<RpAllianceHelpJob> _otherJobList = new List<RpAllianceHelpJob>();
        [ProtoMember(4, Name = "otherJobList", DataFormat = DataFormat.Default)]
        public List<RpAllianceHelpJob> otherJobList
        {
            get { return _otherJobList; }
        }
		
        private readonly List<RpAllianceHelpJob> _selfJobList = new List<RpAllianceHelpJob>();
        [ProtoMember(5, Name = "selfJobList", DataFormat = DataFormat.Default)]
        public List<RpAllianceHelpJob> selfJobList
        {
            get { return _selfJobList; }
        }
  
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Wraps a required RpJobInfo with alliance, timing and count data, plus an optional player
    /// record.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceHelpJob")]
    public class RpAllianceHelpJob : IExtensible
    {
        private RpJobInfo _job;
        [ProtoMember(1, IsRequired = true, Name = "job", DataFormat = DataFormat.Default)]
        public RpJobInfo job
        {
            get { return _job; }
            set { _job = value; }
        }
        private string _allianceId;
        [ProtoMember(2, IsRequired = true, Name = "allianceId", DataFormat = DataFormat.Default)]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        private long _cutDuration;
        /// <summary>
        /// A long here, while RpAllianceHelper.cutDuration is a uint. Both are varints on the wire,
        /// so the same bytes for values 0 to 4294967295 parse as either type.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = "cutDuration", DataFormat = DataFormat.TwosComplement)]
        public long cutDuration
        {
            get { return _cutDuration; }
            set { _cutDuration = value; }
        }
        private RpPlayerInfo _playerInfo = null;
        /// <summary>
        /// Optional like rpData: omitted when null, and left null when absent from the input.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "playerInfo", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpPlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        private uint _duration;
        /// <summary>
        /// A uint, unlike cutDuration, so it cannot carry a negative value.
        /// </summary>
        [ProtoMember(5, IsRequired = true, Name = "duration", DataFormat = DataFormat.TwosComplement)]
        public uint duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        private uint _count;
        [ProtoMember(6, IsRequired = true, Name = "count", DataFormat = DataFormat.TwosComplement)]
        public uint count
        {
            get { return _count; }
            set { _count = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Pairs a required helper RpPlayerInfo and RpJobInfo with a uint cutDuration.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceHelper")]
    public class RpAllianceHelper : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private RpPlayerInfo _helperInfo;
        [ProtoMember(2, IsRequired = true, Name = "helperInfo", DataFormat = DataFormat.Default)]
        public RpPlayerInfo helperInfo
        {
            get { return _helperInfo; }
            set { _helperInfo = value; }
        }
        private uint _cutDuration;
        /// <summary>
        /// A uint varint. Assigning a value from the long RpAllianceHelpJob.cutDuration needs an
        /// explicit cast, which drops or wraps anything outside the uint range.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = "cutDuration", DataFormat = DataFormat.TwosComplement)]
        public uint cutDuration
        {
            get { return _cutDuration; }
            set { _cutDuration = value; }
        }
        private RpJobInfo _job;
        [ProtoMember(4, IsRequired = true, Name = "job", DataFormat = DataFormat.Default)]
        public RpJobInfo job
        {
            get { return _job; }
            set { _job = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Holds just the optional rpData and one required AllianceInfo submessage.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceInfo")]
    public class RpAllianceInfo : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private AllianceInfo _allianceInfo;
        [ProtoMember(2, IsRequired = true, Name = "allianceInfo", DataFormat = DataFormat.Default)]
        public AllianceInfo allianceInfo
        {
            get { return _allianceInfo; }
            set { _allianceInfo = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    [Serializable, ProtoContract(Name = "RpAllianceList")]
    public class RpAllianceList : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        /// <summary>
        /// An AllianceListType enum sent as a varint of its numeric value; being required, the zero
        /// value is still written.
        /// </summary>
        private AllianceListType _type;
        [ProtoMember(2, IsRequired = true, Name = "type", DataFormat = DataFormat.TwosComplement)]
        public AllianceListType type
        {
            get { return _type; }
            set { _type = value; }
        }
        private readonly List<AllianceSummary> _allianceList = new List<AllianceSummary>();
        /// <summary>
        /// Takes tag 5 though it is declared before totalPage (tag 3) and page (tag 4). The wire
        /// identifies members only by tag, so moving declarations changes nothing, while changing a
        /// tag number stops exchange with any peer that uses the old one.
        /// </summary>
        [ProtoMember(5, Name = "allianceList", DataFormat = DataFormat.Default)]
        public List<AllianceSummary> allianceList
        {
            get { return _allianceList; }
        }
  
        private uint _totalPage;
        [ProtoMember(3, IsRequired = true, Name = "totalPage", DataFormat = DataFormat.TwosComplement)]
        public uint totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        private uint _page;
        [ProtoMember(4, IsRequired = true, Name = "page", DataFormat = DataFormat.TwosComplement)]
        public uint page
        {
            get { return _page; }
            set { _page = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Paging here adds totalCount, and the tag order differs from the other lists: totalPage is
    /// tag 2 and page is tag 3.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpAllianceMemberList")]
    public class RpAllianceMemberList : IExtensible
    {
        private RpData _rpData = null;
        [ProtoMember(1, IsRequired = false, Name = "rpData", DataFormat = DataFormat.Default), DefaultValue(null)]
        public RpData rpData
        {
            get { return _rpData; }
            set { _rpData = value; }
        }
        private uint _totalPage;
        [ProtoMember(2, IsRequired = true, Name = "totalPage", DataFormat = DataFormat.TwosComplement)]
        public uint totalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; }
        }
        private uint _page;
        [ProtoMember(3, IsRequired = true, Name = "page", DataFormat = DataFormat.TwosComplement)]
        public uint page
        {
            get { return _page; }
            set { _page = value; }
        }
        /// <summary>
        /// A separate required uint. Nothing here derives it from memberList.Count or checks the
        /// two against each other.
        /// </summary>
        private uint _totalCount;
        [ProtoMember(4, IsRequired = true, Name = "totalCount", DataFormat = DataFormat.TwosComplement)]
        public uint totalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        /// <summary>
        /// AllianceMember entries are appended in read order under key 0x2A, one submessage per
        /// member.
        /// </summary>
        private readonly List<AllianceMember> _memberList = new List<AllianceMember>();
        [ProtoMember(5, Name = "memberList", DataFormat = DataFormat.Default)]
        public List<AllianceMember> memberList
        {
            get { return _memberList; }
        }
        /// <summary>
        /// Unknown-field storage as in every class above, created only when first requested with
        /// createIfMissing set.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
