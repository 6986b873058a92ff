/*
 * Defines the protobuf-net message contracts for tournaments: a list of tournaments, each with its
 * schedule, tiers, score milestones, rank rewards and scoring rules, and request and reply pairs
 * for a standing summary and for player, alliance and alliance-member rankings. TournamentInfo
 * nests TournamentTier, which nests TournamentScoreReword and TournamentRankReword, and both of
 * those carry lists of Reward. Each request class starts with an RqData in field 1 followed by the
 * tournament id, and each ranking reply pairs the caller's own rank and score with a list of
 * entries. The only logic is GetStage, which places the current server time against the three
 * tournament timestamps. Every class keeps fields it does not declare through IExtensible, so they
 * survive decoding and re-encoding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// One scoring rule of a tournament; id is the row of the rule's GDS table.
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentRules")]
    public class TournamentRules : IExtensible
    {
        /// <summary>
        /// Has no initializer, so it holds the enum's zero value until set, and a message that
        /// lacks field 1 decodes to that same zero value.
        /// </summary>
        private TournamentRuleType _type;
        /// <summary>
        /// The number in ProtoMember is the wire tag, while Name only labels the field in a
        /// generated schema. The C# property can be renamed, but the tag must stay fixed, or peers
        /// built on the same contract would read the value into a different field.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        public TournamentRuleType type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Starts as "" and carries a matching DefaultValue, so protobuf-net leaves an unset id off
        /// the wire, and a decoded message without field 2 keeps "" instead of null.
        /// </summary>
        private string _id = "";
        [ProtoMember(2, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Holds fields whose tags this class does not declare, so an object decoded from a newer
        /// layout and encoded again still carries them. Extensible.GetExtensionObject creates the
        /// holder only when called with createIfMissing true; otherwise it can return null.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A score milestone of a tournament and the chest it opens.
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentScoreReword")]
    public class TournamentScoreReword : IExtensible
    {
        private int _score;
        /// <summary>
        /// TwosComplement is the plain varint encoding. Under protobuf-net's implicit zero default
        /// a score of 0 is not written at all, small positive scores take one or two bytes, and any
        /// negative int takes ten.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public int score
        {
            get { return _score; }
            set { _score = value; }
        }
        private string _chestIcon = "";
        [ProtoMember(2, IsRequired = false, Name = "chestIcon", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string chestIcon
        {
            get { return _chestIcon; }
            set { _chestIcon = value; }
        }
        /// <summary>
        /// Readonly with a getter only, so the list is created with the object and callers fill it
        /// in place. protobuf-net adds decoded entries to this same list, so decoding into an
        /// instance that already holds rewards appends to them rather than replacing them.
        /// </summary>
        private readonly List<Reward> _rewards = new List<Reward>();
        /// <summary>
        /// Repeated field without IsRequired. An empty list writes nothing, so a milestone with no
        /// rewards and one from a message that omitted field 3 look the same after decoding.
        /// </summary>
        [ProtoMember(3, Name = "rewards", DataFormat = DataFormat.Default)]
        public List<Reward> rewards
        {
            get { return _rewards; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The rewards for the ranks startRank..endRank (endRank < 0: no upper limit).
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentRankReword")]
    public class TournamentRankReword : IExtensible
    {
        private int _startRank;
        [ProtoMember(1, IsRequired = false, Name = "startRank", DataFormat = DataFormat.TwosComplement)]
        public int startRank
        {
            get { return _startRank; }
            set { _startRank = value; }
        }
        private int _endRank;
        /// <summary>
        /// A negative endRank leaves the range open, so startRank 11 with endRank -1 covers rank 11
        /// and everything after it. Because -1 is a negative int, this one value costs ten bytes on
        /// the wire, while 0 is not sent at all.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "endRank", DataFormat = DataFormat.TwosComplement)]
        public int endRank
        {
            get { return _endRank; }
            set { _endRank = value; }
        }
        private readonly List<Reward> _rewards = new List<Reward>();
        /// <summary>
        /// Appends on decode like TournamentScoreReword.rewards. An object reused for another
        /// message must have this list cleared first, or the old rewards stay ahead of the new
        /// ones.
        /// </summary>
        [ProtoMember(3, Name = "rewards", DataFormat = DataFormat.Default)]
        public List<Reward> rewards
        {
            get { return _rewards; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One tier of a tournament with its score milestones and rank rewards.
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentTier")]
    public class TournamentTier : IExtensible
    {
        /// <summary>
        /// Milestones stay in wire order, and nothing here sorts them by score, so code reading
        /// them sees the order the sender used.
        /// </summary>
        private readonly List<TournamentScoreReword> _scoreRewards = new List<TournamentScoreReword>();
        [ProtoMember(1, Name = "scoreRewards", DataFormat = DataFormat.Default)]
        public List<TournamentScoreReword> scoreRewards
        {
            get { return _scoreRewards; }
        }
        /// <summary>
        /// Rank ranges for this tier only. The tournament-level ranges use the same
        /// TournamentRankReword type but live in TournamentInfo.totalRankRewards.
        /// </summary>
        private readonly List<TournamentRankReword> _rankRewards = new List<TournamentRankReword>();
        [ProtoMember(2, Name = "rankRewards", DataFormat = DataFormat.Default)]
        public List<TournamentRankReword> rankRewards
        {
            get { return _rankRewards; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A tournament: when it shows, opens and closes (server time, s), its tiers and rules.
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentInfo")]
    public class TournamentInfo : IExtensible
    {
        private string _id = "";
        [ProtoMember(1, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _templateId = "";
        [ProtoMember(2, IsRequired = false, Name = "templateId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string templateId
        {
            get { return _templateId; }
            set { _templateId = value; }
        }
        /// <summary>
        /// Left at the enum's zero value when field 3 is missing. RqTournamentSummary carries a
        /// category of the same type in its own field 3.
        /// </summary>
        private TournamentCategory _category;
        [ProtoMember(3, IsRequired = false, Name = "category", DataFormat = DataFormat.Default)]
        public TournamentCategory category
        {
            get { return _category; }
            set { _category = value; }
        }
        /// <summary>
        /// visibleAt, openAt and closeAt are the three bounds GetStage compares with. All start at
        /// 0, so an object whose times were never set or sent counts every one of them as already
        /// passed.
        /// </summary>
        private long _visibleAt;
        [ProtoMember(4, IsRequired = false, Name = "visibleAt", DataFormat = DataFormat.TwosComplement)]
        public long visibleAt
        {
            get { return _visibleAt; }
            set { _visibleAt = value; }
        }
        private long _openAt;
        [ProtoMember(5, IsRequired = false, Name = "openAt", DataFormat = DataFormat.TwosComplement)]
        public long openAt
        {
            get { return _openAt; }
            set { _openAt = value; }
        }
        private long _closeAt;
        [ProtoMember(6, IsRequired = false, Name = "closeAt", DataFormat = DataFormat.TwosComplement)]
        public long closeAt
        {
            get { return _closeAt; }
            set { _closeAt = value; }
        }
        private string _bg_image = "";
        [ProtoMember(7, IsRequired = false, Name = "bg_image", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string bg_image
        {
            get { return _bg_image; }
            set { _bg_image = value; }
        }
        /// <summary>
        /// Each tier is a separate nested message with no id field of its own, so tiers are told
        /// apart only by their position in this list.
        /// </summary>
        private readonly List<TournamentTier> _tierList = new List<TournamentTier>();
        [ProtoMember(8, Name = "tierList", DataFormat = DataFormat.Default)]
        public List<TournamentTier> tierList
        {
            get { return _tierList; }
        }
        private readonly List<TournamentRankReword> _totalRankRewards = new List<TournamentRankReword>();
        /// <summary>
        /// Holds TournamentRankReword entries like the per-tier rankRewards, but at the tournament
        /// level, so the same negative-endRank reading applies to them.
        /// </summary>
        [ProtoMember(9, Name = "totalRankRewards", DataFormat = DataFormat.Default)]
        public List<TournamentRankReword> totalRankRewards
        {
            get { return _totalRankRewards; }
        }
        private readonly List<TournamentRules> _scroeRules = new List<TournamentRules>();
        /// <summary>
        /// Scoring rules arrive as a plain list, and duplicate or conflicting entries are not
        /// filtered here.
        /// </summary>
        [ProtoMember(10, Name = "scroeRules", DataFormat = DataFormat.Default)]
        public List<TournamentRules> scroeRules
        {
            get { return _scroeRules; }
        }
        /// <summary>Stage of the tournament at the current server time.</summary>
        public global::TournamentStage GetStage()
        {
            // The server time is read once so that all three comparisons use the same instant, and
            // it is converted to long to match the timestamp fields.
            long now = (long)global::App.ProxyMgr.ApplicationProxy.CurrentServerTime;
            // The tests run from earliest to latest and each bound is exclusive. With visibleAt
            // 100, openAt 200 and closeAt 300: now 99 gives NOT_VISIBLE, 100 to 199 give
            // NOT_START, 200 to 299 give RUNNING, and 300 gives CLOSED.
            if (now < visibleAt)
            {
                return global::TournamentStage.NOT_VISIBLE;
            }
            // Only reached once now >= visibleAt. If openAt is not after visibleAt this test can
            // never pass, and the result goes straight from NOT_VISIBLE to RUNNING.
            if (now < openAt)
            {
                return global::TournamentStage.NOT_START;
            }
            if (now < closeAt)
            {
                return global::TournamentStage.RUNNING;
            }
            // Also the result for a freshly constructed TournamentInfo, whose three times are 0,
            // at any non-negative server time.
            return global::TournamentStage.CLOSED;
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every tournament the player can see.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTournamentList")]
    public class RpTournamentList : IExtensible
    {
        /// <summary>
        /// An empty list sends no field at all. Because the list is created with the object, an
        /// empty reply decodes to an empty list, never null.
        /// </summary>
        private readonly List<TournamentInfo> _list = new List<TournamentInfo>();
        [ProtoMember(1, Name = "list", DataFormat = DataFormat.Default)]
        public List<TournamentInfo> list
        {
            get { return _list; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the player's (or alliance's) standing in a tournament.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTournamentSummary")]
    public class RqTournamentSummary : IExtensible
    {
        /// <summary>
        /// No initializer, so it is null until the caller sets it.
        /// </summary>
        private RqData _rqData;
        /// <summary>
        /// Field 1 is the only member marked IsRequired in this message, and every other field left
        /// at its default is kept off the wire.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _tournamentId = "";
        [ProtoMember(2, IsRequired = false, Name = "tournamentId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tournamentId
        {
            get { return _tournamentId; }
            set { _tournamentId = value; }
        }
        private TournamentCategory _category;
        [ProtoMember(3, IsRequired = false, Name = "category", DataFormat = DataFormat.Default)]
        public TournamentCategory category
        {
            get { return _category; }
            set { _category = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The standing in a tournament: score, tier and ranks (0 when unranked).
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTournamentSummary")]
    public class RpTournamentSummary : IExtensible
    {
        /// <summary>
        /// None of the four ints has a DefaultValue, so protobuf-net treats 0 as their default. A
        /// rank of 0 is not sent, and a missing field reads back as 0, which is how the unranked
        /// value arrives.
        /// </summary>
        private int _score;
        [ProtoMember(1, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public int score
        {
            get { return _score; }
            set { _score = value; }
        }
        private int _tier;
        [ProtoMember(2, IsRequired = false, Name = "tier", DataFormat = DataFormat.TwosComplement)]
        public int tier
        {
            get { return _tier; }
            set { _tier = value; }
        }
        private int _tierRank;
        [ProtoMember(3, IsRequired = false, Name = "tierRank", DataFormat = DataFormat.TwosComplement)]
        public int tierRank
        {
            get { return _tierRank; }
            set { _tierRank = value; }
        }
        private int _totalRank;
        [ProtoMember(4, IsRequired = false, Name = "totalRank", DataFormat = DataFormat.TwosComplement)]
        public int totalRank
        {
            get { return _totalRank; }
            set { _totalRank = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One player in a tournament ranking.
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentPlayerRankInfo")]
    public class TournamentPlayerRankInfo : IExtensible
    {
        private string _playerId = "";
        [ProtoMember(1, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private string _name = "";
        [ProtoMember(2, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private uint _level;
        /// <summary>
        /// level is unsigned, so TwosComplement is an ordinary varint here and never takes the
        /// ten-byte negative form; level 30, for example, takes one byte.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "level", DataFormat = DataFormat.TwosComplement)]
        public uint level
        {
            get { return _level; }
            set { _level = value; }
        }
        private CampType _campType;
        /// <summary>
        /// No initializer, so an entry sent without a camp shows the enum's zero value.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "campType", DataFormat = DataFormat.Default)]
        public CampType campType
        {
            get { return _campType; }
            set { _campType = value; }
        }
        /// <summary>
        /// allianceName, allianceTag and allianceFlag all default to "" and are left off the wire
        /// when empty, so an entry sent without them decodes with all three empty.
        /// </summary>
        private string _allianceName = "";
        [ProtoMember(5, IsRequired = false, Name = "allianceName", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceName
        {
            get { return _allianceName; }
            set { _allianceName = value; }
        }
        private string _allianceTag = "";
        [ProtoMember(6, IsRequired = false, Name = "allianceTag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceTag
        {
            get { return _allianceTag; }
            set { _allianceTag = value; }
        }
        private string _allianceFlag = "";
        [ProtoMember(7, IsRequired = false, Name = "allianceFlag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceFlag
        {
            get { return _allianceFlag; }
            set { _allianceFlag = value; }
        }
        private int _rank;
        /// <summary>
        /// rank and score are taken as sent; nothing here checks that ranks in a list are unique or
        /// in order.
        /// </summary>
        [ProtoMember(8, IsRequired = false, Name = "rank", DataFormat = DataFormat.TwosComplement)]
        public int rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        private int _score;
        [ProtoMember(9, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public int score
        {
            get { return _score; }
            set { _score = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One alliance in a tournament ranking.
    /// </summary>
    [Serializable, ProtoContract(Name = "TournamentAllianceRankInfo")]
    public class TournamentAllianceRankInfo : IExtensible
    {
        /// <summary>
        /// The tag numbers differ from TournamentPlayerRankInfo: allianceName is 2 here and 5
        /// there, and rank is 6 here and 8 there. One entry type must therefore not be decoded as
        /// the other, even though their field names overlap.
        /// </summary>
        private string _allianceId = "";
        [ProtoMember(1, IsRequired = false, Name = "allianceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        private string _allianceName = "";
        [ProtoMember(2, IsRequired = false, Name = "allianceName", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceName
        {
            get { return _allianceName; }
            set { _allianceName = value; }
        }
        private string _allianceTag = "";
        [ProtoMember(3, IsRequired = false, Name = "allianceTag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceTag
        {
            get { return _allianceTag; }
            set { _allianceTag = value; }
        }
        private string _allianceFlag = "";
        [ProtoMember(4, IsRequired = false, Name = "allianceFlag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceFlag
        {
            get { return _allianceFlag; }
            set { _allianceFlag = value; }
        }
        private CampType _allianceCamp;
        [ProtoMember(5, IsRequired = false, Name = "allianceCamp", DataFormat = DataFormat.Default)]
        public CampType allianceCamp
        {
            get { return _allianceCamp; }
            set { _allianceCamp = value; }
        }
        private int _rank;
        [ProtoMember(6, IsRequired = false, Name = "rank", DataFormat = DataFormat.TwosComplement)]
        public int rank
        {
            get { return _rank; }
            set { _rank = value; }
        }
        private int _score;
        [ProtoMember(7, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public int score
        {
            get { return _score; }
            set { _score = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for a player ranking of a tournament: the player's tier, or all tiers (isTotal).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTournamentPlayerRankList")]
    public class RqTournamentPlayerRankList : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _tournamentId = "";
        [ProtoMember(2, IsRequired = false, Name = "tournamentId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tournamentId
        {
            get { return _tournamentId; }
            set { _tournamentId = value; }
        }
        private string _playerId = "";
        /// <summary>
        /// Tag 3 is playerId here and allianceId in RqTournamentAllianceRankList, so the two
        /// requests share their layout but not the meaning of field 3.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }
        private bool _isTotal;
        /// <summary>
        /// false is the default and is not written, so a request that never sets isTotal asks for
        /// the single-tier ranking.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "isTotal", DataFormat = DataFormat.Default)]
        public bool isTotal
        {
            get { return _isTotal; }
            set { _isTotal = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A player ranking of a tournament, with the asking player's own rank and score.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTournamentPlayerRankList")]
    public class RpTournamentPlayerRankList : IExtensible
    {
        private int _myRank;
        /// <summary>
        /// myRank and myScore are kept apart from rankList, and nothing here links them to an entry
        /// of the list, so they are read directly rather than found by searching it.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "myRank", DataFormat = DataFormat.TwosComplement)]
        public int myRank
        {
            get { return _myRank; }
            set { _myRank = value; }
        }
        private int _myScore;
        [ProtoMember(2, IsRequired = false, Name = "myScore", DataFormat = DataFormat.TwosComplement)]
        public int myScore
        {
            get { return _myScore; }
            set { _myScore = value; }
        }
        private readonly List<TournamentPlayerRankInfo> _rankList = new List<TournamentPlayerRankInfo>();
        /// <summary>
        /// Holds TournamentPlayerRankInfo, the same entry type RpTournamentMemberRankList uses.
        /// Like every list here, it appends when decoding into a reused object.
        /// </summary>
        [ProtoMember(3, Name = "rankList", DataFormat = DataFormat.Default)]
        public List<TournamentPlayerRankInfo> rankList
        {
            get { return _rankList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for an alliance ranking of a tournament: the alliance's tier, or all tiers (isTotal).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTournamentAllianceRankList")]
    public class RqTournamentAllianceRankList : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _tournamentId = "";
        [ProtoMember(2, IsRequired = false, Name = "tournamentId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tournamentId
        {
            get { return _tournamentId; }
            set { _tournamentId = value; }
        }
        private string _allianceId = "";
        [ProtoMember(3, IsRequired = false, Name = "allianceId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceId
        {
            get { return _allianceId; }
            set { _allianceId = value; }
        }
        private bool _isTotal;
        /// <summary>
        /// As in the player request, an unset isTotal is false and is not sent.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "isTotal", DataFormat = DataFormat.Default)]
        public bool isTotal
        {
            get { return _isTotal; }
            set { _isTotal = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// An alliance ranking of a tournament, with the player's alliance's rank and score.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTournamentAllianceRankList")]
    public class RpTournamentAllianceRankList : IExtensible
    {
        private int _myRank;
        /// <summary>
        /// As in the player reply, a 0 here means either the field was absent or the sender sent 0,
        /// and the two cannot be told apart.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "myRank", DataFormat = DataFormat.TwosComplement)]
        public int myRank
        {
            get { return _myRank; }
            set { _myRank = value; }
        }
        private int _myScore;
        [ProtoMember(2, IsRequired = false, Name = "myScore", DataFormat = DataFormat.TwosComplement)]
        public int myScore
        {
            get { return _myScore; }
            set { _myScore = value; }
        }
        private readonly List<TournamentAllianceRankInfo> _rankList = new List<TournamentAllianceRankInfo>();
        [ProtoMember(3, Name = "rankList", DataFormat = DataFormat.Default)]
        public List<TournamentAllianceRankInfo> rankList
        {
            get { return _rankList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the ranking of the members of the player's alliance.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTournamentMemberRankList")]
    public class RqTournamentMemberRankList : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _tournamentId = "";
        [ProtoMember(2, IsRequired = false, Name = "tournamentId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tournamentId
        {
            get { return _tournamentId; }
            set { _tournamentId = value; }
        }
        /// <summary>
        /// This request has no category or isTotal field; after rqData it carries only the
        /// tournament id and this player id.
        /// </summary>
        private string _playerId = "";
        [ProtoMember(3, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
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
    /// The ranking of the alliance's members in a tournament.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTournamentMemberRankList")]
    public class RpTournamentMemberRankList : IExtensible
    {
        /// <summary>
        /// Tags 1 to 3 match RpTournamentPlayerRankList field for field and use the same entry
        /// type, so the bytes of either reply decode as the other.
        /// </summary>
        private int _myRank;
        [ProtoMember(1, IsRequired = false, Name = "myRank", DataFormat = DataFormat.TwosComplement)]
        public int myRank
        {
            get { return _myRank; }
            set { _myRank = value; }
        }
        private int _myScore;
        [ProtoMember(2, IsRequired = false, Name = "myScore", DataFormat = DataFormat.TwosComplement)]
        public int myScore
        {
            get { return _myScore; }
            set { _myScore = value; }
        }
        private readonly List<TournamentPlayerRankInfo> _rankList = new List<TournamentPlayerRankInfo>();
        [ProtoMember(3, Name = "rankList", DataFormat = DataFormat.Default)]
        public List<TournamentPlayerRankInfo> rankList
        {
            get { return _rankList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
