/*
 * Declares protobuf-net message contracts for several reward and event features, each a plain
 * property bag with a ProtoMember tag per field. Types named Rp… hold a state snapshot, usually as
 * a list of entries such as DailyQuest or GrowthFundQuest. Types named Rq… always put an RqData at
 * tag 1 and then an identifier (questId, position, rewardId, day or id) that selects one entry.
 * The types share no state and need no call order: protobuf-net reads and writes them through
 * their properties. Each type keeps unrecognised wire fields in its own extension object, so they
 * survive a read-then-write round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// One day of the seven-day login reward.
    /// </summary>
    [Serializable, ProtoContract(Name = "DailyQuest")]
    public class DailyQuest : IExtensible
    {
        /// <summary>the day</summary>
        private uint _questId;
        /// <summary>
        /// Tag 1 is the field's wire identity, so renumbering it breaks messages already in use,
        /// while renaming the property does not. TwosComplement on a uint is the plain varint
        /// encoding: 7 takes one byte and 300 takes two. Zero is not written, and an absent field
        /// reads back as zero.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "questId", DataFormat = DataFormat.TwosComplement)]
        public uint questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        /// <summary>
        /// The enum is written as a varint. When the status equals the enum's zero value,
        /// protobuf-net skips it, and the receiver gets the same zero value from the field's
        /// default.
        /// </summary>
        private DailyQuestStatus _status;
        [ProtoMember(2, IsRequired = false, Name = "status", DataFormat = DataFormat.Default)]
        public DailyQuestStatus status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// Holds fields read from the wire that this contract does not declare, so re-serializing
        /// the object writes them back out. It stays null until protobuf-net asks for it with
        /// createIfMissing set to true.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// Implemented explicitly, so it is reached only through IExtensible, which is how
        /// protobuf-net calls it. Extensible.GetExtensionObject creates the store on first demand
        /// and otherwise returns the existing one.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The seven-day login rewards and their states.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpDailyQuests")]
    public class RpDailyQuests : IExtensible
    {
        /// <summary>
        /// Created with the object and never replaced, so it is never null. The property has no
        /// setter, so the deserializer adds decoded entries to this instance. Merging a second
        /// message into the same object appends to the list rather than replacing it.
        /// </summary>
        private readonly List<DailyQuest> _quests = new List<DailyQuest>();
        /// <summary>
        /// Each DailyQuest is written as its own length-prefixed entry under tag 1, in list order.
        /// An empty list writes nothing, and the receiver then sees an empty list.
        /// </summary>
        [ProtoMember(1, Name = "quests", DataFormat = DataFormat.Default)]
        public List<DailyQuest> quests
        {
            get { return _quests; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims the login reward of day questId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimDailyQuest")]
    public class RqClaimDailyQuest : IExtensible
    {
        /// <summary>
        /// Stays null until a caller assigns it; nothing in this class fills it in.
        /// </summary>
        private RqData _rqData;
        /// <summary>
        /// Marked required, unlike every other field here. Every request type in this file uses the
        /// same tag 1 for RqData, so the leading field has one layout across all of them.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private uint _questId;
        /// <summary>
        /// Holds the same numeric kind of questId as DailyQuest.questId. A value of 0 is not
        /// written and decodes as 0, so an unset id and id 0 cannot be told apart on the wire.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "questId", DataFormat = DataFormat.TwosComplement)]
        public uint questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One daily kingdom quest in slot position; taken quests run as job jobId until runAt (s).
    /// </summary>
    [Serializable, ProtoContract(Name = "DailyKingdomQuest")]
    public class DailyKingdomQuest : IExtensible
    {
        /// <summary>
        /// The "" initializer means the property is not null after construction unless a caller
        /// sets null. DefaultValue("") marks the empty string as the default, so protobuf-net omits
        /// it and an absent field reads back as "".
        /// </summary>
        private string _questId = "";
        [ProtoMember(1, IsRequired = false, Name = "questId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        private uint _position;
        /// <summary>
        /// Holds the slot index, the same kind of value that RqDailyKingdomQuestOperation.position
        /// carries. Slot 0 is omitted when writing but still decodes as 0.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "position", DataFormat = DataFormat.TwosComplement)]
        public uint position
        {
            get { return _position; }
            set { _position = value; }
        }
        private uint _quality;
        /// <summary>
        /// Stored as a plain uint varint; nothing in this class limits its range.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "quality", DataFormat = DataFormat.TwosComplement)]
        public uint quality
        {
            get { return _quality; }
            set { _quality = value; }
        }
        private DailyKingdomQuestStatus _status;
        [ProtoMember(4, IsRequired = false, Name = "status", DataFormat = DataFormat.Default)]
        public DailyKingdomQuestStatus status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// This class does not check curProcess against maxProcess, so any pair of uints
        /// round-trips unchanged. For example, 3 and 5 arrive as 3 and 5.
        /// </summary>
        private uint _curProcess;
        [ProtoMember(5, IsRequired = false, Name = "curProcess", DataFormat = DataFormat.TwosComplement)]
        public uint curProcess
        {
            get { return _curProcess; }
            set { _curProcess = value; }
        }
        /// <summary>
        /// Holds the bound shown next to curProcess. A zero here is omitted like any other zero.
        /// </summary>
        private uint _maxProcess;
        [ProtoMember(6, IsRequired = false, Name = "maxProcess", DataFormat = DataFormat.TwosComplement)]
        public uint maxProcess
        {
            get { return _maxProcess; }
            set { _maxProcess = value; }
        }
        /// <summary>
        /// Defaults to null, and a null nested message is simply not written. When set, it is
        /// encoded as a length-prefixed Reward sub-message under tag 7.
        /// </summary>
        private Reward _reward;
        [ProtoMember(7, IsRequired = false, Name = "reward", DataFormat = DataFormat.Default)]
        public Reward reward
        {
            get { return _reward; }
            set { _reward = value; }
        }
        /// <summary>
        /// Follows the same empty-string rule as questId: "" is omitted and comes back as "".
        /// </summary>
        private string _jobId = "";
        [ProtoMember(8, IsRequired = false, Name = "jobId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string jobId
        {
            get { return _jobId; }
            set { _jobId = value; }
        }
        /// <summary>
        /// A 64-bit varint: values below 2^35 fit in five bytes, and the full ulong range needs up
        /// to ten. Zero is omitted and decodes as 0.
        /// </summary>
        private ulong _runAt;
        [ProtoMember(9, IsRequired = false, Name = "runAt", DataFormat = DataFormat.TwosComplement)]
        public ulong runAt
        {
            get { return _runAt; }
            set { _runAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The daily kingdom quests: stars earned (score), quests taken, free refreshes left, star rewards claimed.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpDailyKingdomQuests")]
    public class RpDailyKingdomQuests : IExtensible
    {
        /// <summary>
        /// Plain uint varint; a zero score is not written.
        /// </summary>
        private uint _score;
        [ProtoMember(1, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public uint score
        {
            get { return _score; }
            set { _score = value; }
        }
        /// <summary>
        /// Zero is omitted, so a receiver sees 0 whether the sender wrote 0 or left the field
        /// unset.
        /// </summary>
        private uint _takenQty;
        [ProtoMember(2, IsRequired = false, Name = "takenQty", DataFormat = DataFormat.TwosComplement)]
        public uint takenQty
        {
            get { return _takenQty; }
            set { _takenQty = value; }
        }
        /// <summary>
        /// Decoded independently of takenQty; this class keeps no relation between the two counts.
        /// </summary>
        private uint _freeQty;
        [ProtoMember(3, IsRequired = false, Name = "freeQty", DataFormat = DataFormat.TwosComplement)]
        public uint freeQty
        {
            get { return _freeQty; }
            set { _freeQty = value; }
        }
        /// <summary>
        /// Each string is written as a separate tag 4 entry, and an empty list writes nothing. List
        /// does not reject duplicates, so an id sent twice arrives twice. A check for whether an id
        /// is present has to search the list, for example with Contains.
        /// </summary>
        private readonly List<string> _claimedRewards = new List<string>();
        [ProtoMember(4, Name = "claimedRewards", DataFormat = DataFormat.Default)]
        public List<string> claimedRewards
        {
            get { return _claimedRewards; }
        }
        /// <summary>
        /// Each DailyKingdomQuest is a nested message under tag 5, and entries are kept in wire
        /// order. Like the other read-only lists here, a merge appends new entries to existing
        /// ones.
        /// </summary>
        private readonly List<DailyKingdomQuest> _quests = new List<DailyKingdomQuest>();
        [ProtoMember(5, Name = "quests", DataFormat = DataFormat.Default)]
        public List<DailyKingdomQuest> quests
        {
            get { return _quests; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Refreshes the daily kingdom quests.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqRefreshDailyKingdomQuest")]
    public class RqRefreshDailyKingdomQuest : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// If the request carries the enum's zero value, the field is not written, and the receiver
        /// reads that same zero value.
        /// </summary>
        private DailyKingdomQuestRefreshType _type;
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        public DailyKingdomQuestRefreshType type
        {
            get { return _type; }
            set { _type = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Takes or claims the daily kingdom quest in slot position.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqDailyKingdomQuestOperation")]
    public class RqDailyKingdomQuestOperation : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// questId and position travel together in the same request. This class does not check that
        /// they name the same DailyKingdomQuest entry; each decodes on its own.
        /// </summary>
        private string _questId = "";
        [ProtoMember(2, IsRequired = false, Name = "questId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        /// <summary>
        /// Position 0 is omitted and decodes as 0, the same as in DailyKingdomQuest.
        /// </summary>
        private uint _position;
        [ProtoMember(3, IsRequired = false, Name = "position", DataFormat = DataFormat.TwosComplement)]
        public uint position
        {
            get { return _position; }
            set { _position = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims a daily kingdom quest star reward.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimDailyKingdomQuestReward")]
    public class RqClaimDailyKingdomQuestReward : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// A string id: "" is omitted and an absent field reads back as "".
        /// </summary>
        private string _rewardId = "";
        [ProtoMember(2, IsRequired = false, Name = "rewardId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string rewardId
        {
            get { return _rewardId; }
            set { _rewardId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims the reward of a finished quest.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimQuest")]
    public class RqClaimQuest : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// A uint id at tag 2: 0 is not written and decodes as 0.
        /// </summary>
        private uint _id;
        [ProtoMember(2, IsRequired = false, Name = "id", DataFormat = DataFormat.TwosComplement)]
        public uint id
        {
            get { return _id; }
            set { _id = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims a daily activity reward.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimActivityQuest")]
    public class RqClaimActivityQuest : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Has the same shape as RqClaimDailyKingdomQuestReward.rewardId, a string at tag 2 after
        /// rqData, but it belongs to a separately named contract.
        /// </summary>
        private string _rewardId = "";
        [ProtoMember(2, IsRequired = false, Name = "rewardId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string rewardId
        {
            get { return _rewardId; }
            set { _rewardId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One level gift: questId is the level it needs.
    /// </summary>
    [Serializable, ProtoContract(Name = "UpgradeLevelQuest")]
    public class UpgradeLevelQuest : IExtensible
    {
        /// <summary>
        /// Holds a level number. Zero is omitted, so a level-0 entry still decodes with questId 0.
        /// </summary>
        private uint _questId;
        [ProtoMember(1, IsRequired = false, Name = "questId", DataFormat = DataFormat.TwosComplement)]
        public uint questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        private UpgradeLevelQuestStatus _status;
        [ProtoMember(2, IsRequired = false, Name = "status", DataFormat = DataFormat.Default)]
        public UpgradeLevelQuestStatus status
        {
            get { return _status; }
            set { _status = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every level gift and its state.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpUpgradeLevelQuest")]
    public class RpUpgradeLevelQuest : IExtensible
    {
        /// <summary>
        /// Read-only and never null. Entries are appended while decoding, and an empty list writes
        /// nothing.
        /// </summary>
        private readonly List<UpgradeLevelQuest> _quests = new List<UpgradeLevelQuest>();
        [ProtoMember(1, Name = "quests", DataFormat = DataFormat.Default)]
        public List<UpgradeLevelQuest> quests
        {
            get { return _quests; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims the level gift questId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimUpgradeLevelQuest")]
    public class RqClaimUpgradeLevelQuest : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private uint _questId;
        [ProtoMember(2, IsRequired = false, Name = "questId", DataFormat = DataFormat.TwosComplement)]
        public uint questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One growth fund step: questId is the fortress level it needs.
    /// </summary>
    [Serializable, ProtoContract(Name = "GrowthFundQuest")]
    public class GrowthFundQuest : IExtensible
    {
        private uint _questId;
        [ProtoMember(1, IsRequired = false, Name = "questId", DataFormat = DataFormat.TwosComplement)]
        public uint questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        private GrowthFundQuestStatus _status;
        [ProtoMember(2, IsRequired = false, Name = "status", DataFormat = DataFormat.Default)]
        public GrowthFundQuestStatus status
        {
            get { return _status; }
            set { _status = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The growth fund: bought or not, and its steps.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpGrowthFundQuest")]
    public class RpGrowthFundQuest : IExtensible
    {
        /// <summary>
        /// false is not written, so a receiver cannot tell an explicit false from an absent field;
        /// both read as false.
        /// </summary>
        private bool _isActivate;
        [ProtoMember(1, IsRequired = false, Name = "isActivate", DataFormat = DataFormat.Default)]
        public bool isActivate
        {
            get { return _isActivate; }
            set { _isActivate = value; }
        }
        /// <summary>
        /// Filled on decode whatever isActivate holds; the two fields are independent on the wire.
        /// </summary>
        private readonly List<GrowthFundQuest> _quests = new List<GrowthFundQuest>();
        [ProtoMember(2, Name = "quests", DataFormat = DataFormat.Default)]
        public List<GrowthFundQuest> quests
        {
            get { return _quests; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims the growth fund step questId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimGrowthFundQuest")]
    public class RqClaimGrowthFundQuest : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Carries the same kind of value as GrowthFundQuest.questId; 0 is omitted and decodes as
        /// 0.
        /// </summary>
        private uint _questId;
        [ProtoMember(2, IsRequired = false, Name = "questId", DataFormat = DataFormat.TwosComplement)]
        public uint questId
        {
            get { return _questId; }
            set { _questId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One day of the continuous recharge event (day 0: the streak reward).
    /// </summary>
    [Serializable, ProtoContract(Name = "ContinuousRechargeQuest")]
    public class ContinuousRechargeQuest : IExtensible
    {
        /// <summary>
        /// A signed int with TwosComplement, not zigzag, encoding. Small non-negative days take one
        /// byte, but a negative value would take ten. Day 0 is not written, yet it still decodes as
        /// 0.
        /// </summary>
        private int _day;
        [ProtoMember(1, IsRequired = false, Name = "day", DataFormat = DataFormat.TwosComplement)]
        public int day
        {
            get { return _day; }
            set { _day = value; }
        }
        /// <summary>
        /// Same encoding as day: a signed varint that is omitted when zero.
        /// </summary>
        private int _needGold;
        [ProtoMember(2, IsRequired = false, Name = "needGold", DataFormat = DataFormat.TwosComplement)]
        public int needGold
        {
            get { return _needGold; }
            set { _needGold = value; }
        }
        private ContinuousRechargeQuestStatus _status;
        [ProtoMember(3, IsRequired = false, Name = "status", DataFormat = DataFormat.Default)]
        public ContinuousRechargeQuestStatus status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// A repeated field: each Reward is its own length-prefixed sub-message under tag 4, and an
        /// empty list writes nothing.
        /// </summary>
        private readonly List<Reward> _rewards = new List<Reward>();
        [ProtoMember(4, Name = "rewards", DataFormat = DataFormat.Default)]
        public List<Reward> rewards
        {
            get { return _rewards; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The continuous recharge event: its time (s), today's day and recharge, the streak and its days.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpContinuousRechargeQuest")]
    public class RpContinuousRechargeQuest : IExtensible
    {
        /// <summary>
        /// A 64-bit unsigned varint that is omitted when zero.
        /// </summary>
        private ulong _startAt;
        [ProtoMember(1, IsRequired = false, Name = "startAt", DataFormat = DataFormat.TwosComplement)]
        public ulong startAt
        {
            get { return _startAt; }
            set { _startAt = value; }
        }
        /// <summary>
        /// Encoded like startAt. This class does not check that closeAt is after startAt.
        /// </summary>
        private ulong _closeAt;
        [ProtoMember(2, IsRequired = false, Name = "closeAt", DataFormat = DataFormat.TwosComplement)]
        public ulong closeAt
        {
            get { return _closeAt; }
            set { _closeAt = value; }
        }
        /// <summary>
        /// A signed int varint; zero is omitted.
        /// </summary>
        private int _date;
        [ProtoMember(3, IsRequired = false, Name = "date", DataFormat = DataFormat.TwosComplement)]
        public int date
        {
            get { return _date; }
            set { _date = value; }
        }
        /// <summary>
        /// A signed int, so negative totals survive a round trip but each costs ten bytes on the
        /// wire.
        /// </summary>
        private int _todayRecharge;
        [ProtoMember(4, IsRequired = false, Name = "todayRecharge", DataFormat = DataFormat.TwosComplement)]
        public int todayRecharge
        {
            get { return _todayRecharge; }
            set { _todayRecharge = value; }
        }
        /// <summary>
        /// Zero is omitted and decodes as 0.
        /// </summary>
        private int _continueDay;
        [ProtoMember(5, IsRequired = false, Name = "continueDay", DataFormat = DataFormat.TwosComplement)]
        public int continueDay
        {
            get { return _continueDay; }
            set { _continueDay = value; }
        }
        /// <summary>
        /// A signed int, encoded the same way as continueDay.
        /// </summary>
        private int _additionNeedDay;
        [ProtoMember(6, IsRequired = false, Name = "additionNeedDay", DataFormat = DataFormat.TwosComplement)]
        public int additionNeedDay
        {
            get { return _additionNeedDay; }
            set { _additionNeedDay = value; }
        }
        /// <summary>
        /// Each ContinuousRechargeQuest is a nested message under tag 7, kept in wire order.
        /// Duplicate day values are not rejected.
        /// </summary>
        private readonly List<ContinuousRechargeQuest> _quests = new List<ContinuousRechargeQuest>();
        [ProtoMember(7, Name = "quests", DataFormat = DataFormat.Default)]
        public List<ContinuousRechargeQuest> quests
        {
            get { return _quests; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims the continuous recharge reward of day.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimContinuousQuest")]
    public class RqClaimContinuousQuest : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Matches the day field of ContinuousRechargeQuest. Day 0 is not written but still decodes
        /// as 0, so a request for day 0 arrives intact.
        /// </summary>
        private int _day;
        [ProtoMember(2, IsRequired = false, Name = "day", DataFormat = DataFormat.TwosComplement)]
        public int day
        {
            get { return _day; }
            set { _day = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A text-only event; title and content are locale keys; it ends at endAt (s).
    /// </summary>
    [Serializable, ProtoContract(Name = "RpCustomActivityInfo")]
    public class RpCustomActivityInfo : IExtensible
    {
        private string _title = "";
        [ProtoMember(1, IsRequired = false, Name = "title", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }
        private string _content = "";
        [ProtoMember(2, IsRequired = false, Name = "content", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }
        /// <summary>
        /// Unlike the ulong timestamps elsewhere in this file, this one is a signed long. It is
        /// still plain varint, so a negative value takes ten bytes, and zero is omitted.
        /// </summary>
        private long _endAt;
        [ProtoMember(3, IsRequired = false, Name = "endAt", DataFormat = DataFormat.TwosComplement)]
        public long endAt
        {
            get { return _endAt; }
            set { _endAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims today's gold of a gold mine card.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimeGoldMine")]
    public class RqClaimeGoldMine : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// A string id: "" is omitted and decodes as "".
        /// </summary>
        private string _id = "";
        [ProtoMember(2, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Test purchase of product id (debug builds).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqFakePayment")]
    public class RqFakePayment : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Laid out like RqClaimeGoldMine: RqData at tag 1 and a string id at tag 2, with ""
        /// omitted.
        /// </summary>
        private string _id = "";
        [ProtoMember(2, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
