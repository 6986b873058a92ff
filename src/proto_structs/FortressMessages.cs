/*
 * Defines the protobuf-net message contracts for the frontier fortress war: map positions,
 * fortress state, score ranking and rewards, battle sides and battle logs. Each request type (Rq…)
 * carries an RqData as required field 1, followed by its own keys such as block ids, a tile id or
 * a reward id. The reply types (Rp…) return the data. Small messages nest inside larger ones:
 * FFortressPos sits in both fortress state forms, FFortressUnit sits in FFortressCamp, which sits
 * in RpFrontierFortressDetails, and FFortressLog sits in RpFrontierFortressLogList. Apart from
 * GetFortressState, which derives a single state from a details reply, the classes only hold data
 * and share no state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Map position of a frontier fortress.
    /// </summary>
    [Serializable, ProtoContract(Name = "FFortressPos")]
    public class FFortressPos : IExtensible
    {
        /// <summary>
        /// Backing field for field 1 on the wire. With TwosComplement the value is written as a
        /// plain varint, so zero and small positive coordinates take one byte, while a negative
        /// coordinate takes ten.
        /// </summary>
        private int _x;
        [ProtoMember(1, IsRequired = false, Name = "x", DataFormat = DataFormat.TwosComplement)]
        public int x
        {
            get { return _x; }
            set { _x = value; }
        }
        /// <summary>
        /// Field 2. When a message omits it, y reads back as 0, so an unset y and a y of 0 decode
        /// the same way.
        /// </summary>
        private int _y;
        [ProtoMember(2, IsRequired = false, Name = "y", DataFormat = DataFormat.TwosComplement)]
        public int y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// Holds fields this contract does not know. Extensible.GetExtensionObject creates it
        /// lazily, and only when createIfMissing is true. Re-serializing an object therefore keeps
        /// any unknown fields it was read with instead of dropping them.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// State of one frontier fortress on the warfare map.
    /// </summary>
    [Serializable, ProtoContract(Name = "FrontierFortress")]
    public class FrontierFortress : IExtensible
    {
        /// <summary>
        /// Nested message. It stays null when the bytes carry no ffPos, so readers need a null
        /// check before reading x or y.
        /// </summary>
        private FFortressPos _ffPos;
        [ProtoMember(1, IsRequired = false, Name = "ffPos", DataFormat = DataFormat.Default)]
        public FFortressPos ffPos
        {
            get { return _ffPos; }
            set { _ffPos = value; }
        }
        /// <summary>
        /// Camp currently holding the fortress. When the field is absent it keeps the enum's
        /// default value.
        /// </summary>
        private CampType _takenBy;
        [ProtoMember(2, IsRequired = false, Name = "takenBy", DataFormat = DataFormat.Default)]
        public CampType takenBy
        {
            get { return _takenBy; }
            set { _takenBy = value; }
        }
        /// <summary>server time (s) the holder took it</summary>
        private ulong _ffTakenAt;
        [ProtoMember(3, IsRequired = false, Name = "ffTakenAt", DataFormat = DataFormat.TwosComplement)]
        public ulong ffTakenAt
        {
            get { return _ffTakenAt; }
            set { _ffTakenAt = value; }
        }
        /// <summary>a round is being fought</summary>
        private bool _roundBegin;
        /// <summary>
        /// Decides how roundTime below is read, so the two are meant to be set together.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "roundBegin", DataFormat = DataFormat.Default)]
        public bool roundBegin
        {
            get { return _roundBegin; }
            set { _roundBegin = value; }
        }
        /// <summary>server time (s) the current round ends, or the next one starts</summary>
        private ulong _roundTime;
        /// <summary>
        /// Unsigned 64-bit seconds written as a varint. RpFrontierFortressDetails keeps its times
        /// as signed long, so mixing the two needs a cast.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = "roundTime", DataFormat = DataFormat.TwosComplement)]
        public ulong roundTime
        {
            get { return _roundTime; }
            set { _roundTime = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Short state of a frontier fortress, broadcast to everyone.
    /// </summary>
    [Serializable, ProtoContract(Name = "FrontierFortressSimple")]
    public class FrontierFortressSimple : IExtensible
    {
        /// <summary>
        /// Carries the same position and camp as FrontierFortress but has no taken-at time. Its
        /// later fields are numbered differently: roundBegin is 3 here and 4 there, and roundTime
        /// is 4 here and 5 there. Bytes of one message must therefore never be decoded as the
        /// other, or the round fields land in the wrong members.
        /// </summary>
        private FFortressPos _ffPos;
        [ProtoMember(1, IsRequired = false, Name = "ffPos", DataFormat = DataFormat.Default)]
        public FFortressPos ffPos
        {
            get { return _ffPos; }
            set { _ffPos = value; }
        }
        private CampType _takenBy;
        [ProtoMember(2, IsRequired = false, Name = "takenBy", DataFormat = DataFormat.Default)]
        public CampType takenBy
        {
            get { return _takenBy; }
            set { _takenBy = value; }
        }
        /// <summary>
        /// Field 3 here, not 4 as in FrontierFortress.
        /// </summary>
        private bool _roundBegin;
        [ProtoMember(3, IsRequired = false, Name = "roundBegin", DataFormat = DataFormat.Default)]
        public bool roundBegin
        {
            get { return _roundBegin; }
            set { _roundBegin = value; }
        }
        private ulong _roundTime;
        /// <summary>
        /// Field 4 here, not 5 as in FrontierFortress. It is read the same way, according to
        /// roundBegin.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "roundTime", DataFormat = DataFormat.TwosComplement)]
        public ulong roundTime
        {
            get { return _roundTime; }
            set { _roundTime = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Short state of every frontier fortress.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpFrontierFortressSimpleInfo")]
    public class RpFrontierFortressSimpleInfo : IExtensible
    {
        /// <summary>
        /// Repeated field with no setter. The list is created with the object and never replaced,
        /// so a decoded reply with no entries has an empty list, never null. Code that builds a
        /// reply adds items to this list instead of assigning a new one.
        /// </summary>
        private readonly List<FrontierFortressSimple> _simpleInfo = new List<FrontierFortressSimple>();
        [ProtoMember(1, Name = "simpleInfo", DataFormat = DataFormat.Default)]
        public List<FrontierFortressSimple> simpleInfo
        {
            get { return _simpleInfo; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the fortresses in the given map blocks.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqFrontierFortressWarfareInfo")]
    public class RqFrontierFortressWarfareInfo : IExtensible
    {
        /// <summary>
        /// The only field marked IsRequired in these request types. Every Rq… message here carries
        /// it as field 1, while the remaining fields are optional.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Block ids asked for. The field is not packed, so each id goes on the wire with its own
        /// tag. An empty list writes no field at all.
        /// </summary>
        private readonly List<uint> _blockid = new List<uint>();
        [ProtoMember(2, Name = "blockid", DataFormat = DataFormat.TwosComplement)]
        public List<uint> blockid
        {
            get { return _blockid; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The fortresses of the blocks asked for.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpFrontierFortressWarfareInfo")]
    public class RpFrontierFortressWarfareInfo : IExtensible
    {
        /// <summary>
        /// One full FrontierFortress per entry, including ffTakenAt, which the Simple form leaves
        /// out. The list is readonly and starts empty, like every repeated field in these
        /// contracts.
        /// </summary>
        private readonly List<FrontierFortress> _frontierFortress = new List<FrontierFortress>();
        [ProtoMember(1, Name = "frontierFortress", DataFormat = DataFormat.Default)]
        public List<FrontierFortress> frontierFortress
        {
            get { return _frontierFortress; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One player of the fortress war score ranking.
    /// </summary>
    [Serializable, ProtoContract(Name = "FrontierFortressPlayerRank")]
    public class FrontierFortressPlayerRank : IExtensible
    {
        /// <summary>
        /// Strings start empty and carry DefaultValue(""). An empty name is therefore not written,
        /// and a missing one reads back as empty rather than null.
        /// </summary>
        private string _playerName = "";
        [ProtoMember(1, IsRequired = false, Name = "playerName", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string playerName
        {
            get { return _playerName; }
            set { _playerName = value; }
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
        /// <summary>
        /// A string like the other alliance fields. These types give it no format.
        /// </summary>
        private string _allianceFlag = "";
        [ProtoMember(4, IsRequired = false, Name = "allianceFlag", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string allianceFlag
        {
            get { return _allianceFlag; }
            set { _allianceFlag = value; }
        }
        /// <summary>
        /// Unsigned, so a score is never negative.
        /// </summary>
        private uint _score;
        [ProtoMember(5, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public uint score
        {
            get { return _score; }
            set { _score = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The player's fortress war score, the rewards claimed and the ranking.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpFrontierFortressScoreInfo")]
    public class RpFrontierFortressScoreInfo : IExtensible
    {
        /// <summary>
        /// The asking player's own score, kept apart from the ranking entries in
        /// frontierPlayerRank.
        /// </summary>
        private uint _score;
        [ProtoMember(1, IsRequired = false, Name = "score", DataFormat = DataFormat.TwosComplement)]
        public uint score
        {
            get { return _score; }
            set { _score = value; }
        }
        /// <summary>
        /// Reward ids kept as strings. The List itself does not stop duplicates, and these types
        /// apply no order.
        /// </summary>
        private readonly List<string> _claimedReward = new List<string>();
        [ProtoMember(2, Name = "claimedReward", DataFormat = DataFormat.Default)]
        public List<string> claimedReward
        {
            get { return _claimedReward; }
        }
        /// <summary>
        /// Ranking entries in the order they were added or decoded. Nothing here sorts them by
        /// score.
        /// </summary>
        private readonly List<FrontierFortressPlayerRank> _frontierPlayerRank = new List<FrontierFortressPlayerRank>();
        [ProtoMember(3, Name = "frontierPlayerRank", DataFormat = DataFormat.Default)]
        public List<FrontierFortressPlayerRank> frontierPlayerRank
        {
            get { return _frontierPlayerRank; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Claims a fortress war score reward.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqClaimFrontierFortressReward")]
    public class RqClaimFrontierFortressReward : IExtensible
    {
        /// <summary>
        /// Required field 1, as in every request here.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Empty by default and then not written. A request built without setting it carries no
        /// reward id at all.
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
    /// Every score reward claimed so far.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpClaimFrontierFortressReward")]
    public class RpClaimFrontierFortressReward : IExtensible
    {
        /// <summary>
        /// Readonly repeated list, empty rather than null when the reply has no ids.
        /// </summary>
        private readonly List<string> _rewardIds = new List<string>();
        [ProtoMember(1, Name = "rewardIds", DataFormat = DataFormat.Default)]
        public List<string> rewardIds
        {
            get { return _rewardIds; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One team fighting for a fortress; power falls to endPower between startAt and endAt (s).
    /// </summary>
    [Serializable, ProtoContract(Name = "FFortressUnit")]
    public class FFortressUnit : IExtensible
    {
        /// <summary>owner's player name</summary>
        private string _name = "";
        [ProtoMember(1, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Signed int written as a plain varint. These types do not check its range.
        /// </summary>
        private int _position;
        [ProtoMember(2, IsRequired = false, Name = "position", DataFormat = DataFormat.TwosComplement)]
        public int position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// GetFortressState counts every unit in the attacker camp, whether isWait is set or not,
        /// when it chooses between WAITING and FIGHTING.
        /// </summary>
        private bool _isWait;
        [ProtoMember(3, IsRequired = false, Name = "isWait", DataFormat = DataFormat.Default)]
        public bool isWait
        {
            get { return _isWait; }
            set { _isWait = value; }
        }
        /// <summary>
        /// power, endPower, startAt and endAt are signed 64-bit varints, and nothing here ties them
        /// together. endAt may equal startAt, so code that divides by endAt minus startAt has to
        /// allow for zero.
        /// </summary>
        private long _power;
        [ProtoMember(4, IsRequired = false, Name = "power", DataFormat = DataFormat.TwosComplement)]
        public long power
        {
            get { return _power; }
            set { _power = value; }
        }
        private long _endPower;
        [ProtoMember(5, IsRequired = false, Name = "endPower", DataFormat = DataFormat.TwosComplement)]
        public long endPower
        {
            get { return _endPower; }
            set { _endPower = value; }
        }
        private long _startAt;
        [ProtoMember(6, IsRequired = false, Name = "startAt", DataFormat = DataFormat.TwosComplement)]
        public long startAt
        {
            get { return _startAt; }
            set { _startAt = value; }
        }
        private long _endAt;
        [ProtoMember(7, IsRequired = false, Name = "endAt", DataFormat = DataFormat.TwosComplement)]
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
    /// One side of a fortress battle.
    /// </summary>
    [Serializable, ProtoContract(Name = "FFortressCamp")]
    public class FFortressCamp : IExtensible
    {
        /// <summary>
        /// GetFortressState treats a defender whose campType is CAMP_TYPE_NEUTRAL as no holder at
        /// all.
        /// </summary>
        private CampType _campType;
        [ProtoMember(1, IsRequired = false, Name = "campType", DataFormat = DataFormat.Default)]
        public CampType campType
        {
            get { return _campType; }
            set { _campType = value; }
        }
        /// <summary>
        /// Readonly list, never null. An attacker camp whose list is empty counts as having no
        /// attackers.
        /// </summary>
        private readonly List<FFortressUnit> _units = new List<FFortressUnit>();
        [ProtoMember(2, Name = "units", DataFormat = DataFormat.Default)]
        public List<FFortressUnit> units
        {
            get { return _units; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the battle details of a fortress.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqFFortressDetails")]
    public class RqFFortressDetails : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Identifies the fortress. The empty default is not written, so an unset tileId sends no
        /// tile.
        /// </summary>
        private string _tileId = "";
        [ProtoMember(2, IsRequired = false, Name = "tileId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tileId
        {
            get { return _tileId; }
            set { _tileId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Battle details of a fortress: both sides, when it was taken and when the last match was fought (s).
    /// </summary>
    [Serializable, ProtoContract(Name = "RpFrontierFortressDetails")]
    public class RpFrontierFortressDetails : IExtensible
    {
        private string _tileId = "";
        [ProtoMember(1, IsRequired = false, Name = "tileId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tileId
        {
            get { return _tileId; }
            set { _tileId = value; }
        }
        /// <summary>the fortress war is over</summary>
        private bool _isClosed;
        [ProtoMember(2, IsRequired = false, Name = "isClosed", DataFormat = DataFormat.Default)]
        public bool isClosed
        {
            get { return _isClosed; }
            set { _isClosed = value; }
        }
        /// <summary>
        /// Either side may be absent, and then it stays null. GetFortressState treats a null
        /// attacker like one with no units, and a null defender like a neutral one.
        /// </summary>
        private FFortressCamp _attacker;
        [ProtoMember(3, IsRequired = false, Name = "attacker", DataFormat = DataFormat.Default)]
        public FFortressCamp attacker
        {
            get { return _attacker; }
            set { _attacker = value; }
        }
        private FFortressCamp _defender;
        [ProtoMember(4, IsRequired = false, Name = "defender", DataFormat = DataFormat.Default)]
        public FFortressCamp defender
        {
            get { return _defender; }
            set { _defender = value; }
        }
        /// <summary>
        /// Signed seconds, unlike the unsigned ffTakenAt in FrontierFortress.
        /// </summary>
        private long _takenAt;
        [ProtoMember(5, IsRequired = false, Name = "takenAt", DataFormat = DataFormat.TwosComplement)]
        public long takenAt
        {
            get { return _takenAt; }
            set { _takenAt = value; }
        }
        private long _lastMatchAt;
        [ProtoMember(6, IsRequired = false, Name = "lastMatchAt", DataFormat = DataFormat.TwosComplement)]
        public long lastMatchAt
        {
            get { return _lastMatchAt; }
            set { _lastMatchAt = value; }
        }
        /// <summary>Closed, neutral (nobody holds it), waiting (held, no attackers) or fighting.</summary>
        public global::FortressState GetFortressState()
        {
            // The checks run in a fixed order and the first match wins. A closed fortress is
            // CLOSED even while units are listed, and a neutral one is NEUTRAL even when attackers
            // are present. Reordering these tests changes the state reported for such mixed data.
            if (isClosed)
            {
                return global::FortressState.CLOSED;
            }
            // A missing defender and a neutral defender mean the same here. Example: isClosed
            // false, defender null and attacker with three units gives NEUTRAL, not FIGHTING.
            if (defender == null || defender.campType == CampType.CAMP_TYPE_NEUTRAL)
            {
                return global::FortressState.NEUTRAL;
            }
            // Reached only when there is a non-neutral defender. A null attacker, or an attacker
            // with units.Count of 0, gives WAITING. Units flagged isWait still count, so a single
            // waiting unit already gives FIGHTING.
            if (attacker == null || attacker.units.Count == 0)
            {
                return global::FortressState.WAITING;
            }
            // Not closed, held by a non-neutral camp, and with at least one attacking unit.
            return global::FortressState.FIGHTING;
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One event of a fortress battle: a match (winner 0: attacker won) or a change of side.
    /// </summary>
    [Serializable, ProtoContract(Name = "FFortressLog")]
    public class FFortressLog : IExtensible
    {
        /// <summary>
        /// Empty by default and then not written, like the other strings in this entry.
        /// </summary>
        private string _id = "";
        [ProtoMember(1, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        private FFortressLogType _type;
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        public FFortressLogType type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Names of the two sides kept as plain strings. The camps are stored separately in
        /// attackerCamp and defenderCamp.
        /// </summary>
        private string _attacker = "";
        [ProtoMember(3, IsRequired = false, Name = "attacker", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string attacker
        {
            get { return _attacker; }
            set { _attacker = value; }
        }
        private string _defender = "";
        [ProtoMember(4, IsRequired = false, Name = "defender", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string defender
        {
            get { return _defender; }
            set { _defender = value; }
        }
        /// <summary>
        /// Camps stored alongside the names above. Nothing here checks that the names and camps
        /// agree.
        /// </summary>
        private CampType _attackerCamp;
        [ProtoMember(5, IsRequired = false, Name = "attackerCamp", DataFormat = DataFormat.Default)]
        public CampType attackerCamp
        {
            get { return _attackerCamp; }
            set { _attackerCamp = value; }
        }
        private CampType _defenderCamp;
        [ProtoMember(6, IsRequired = false, Name = "defenderCamp", DataFormat = DataFormat.Default)]
        public CampType defenderCamp
        {
            get { return _defenderCamp; }
            set { _defenderCamp = value; }
        }
        /// <summary>
        /// Plain signed counters written as varints. The class does not relate them to winner.
        /// </summary>
        private int _attackerWinTimes;
        [ProtoMember(7, IsRequired = false, Name = "attackerWinTimes", DataFormat = DataFormat.TwosComplement)]
        public int attackerWinTimes
        {
            get { return _attackerWinTimes; }
            set { _attackerWinTimes = value; }
        }
        private int _defenderWinTimes;
        [ProtoMember(8, IsRequired = false, Name = "defenderWinTimes", DataFormat = DataFormat.TwosComplement)]
        public int defenderWinTimes
        {
            get { return _defenderWinTimes; }
            set { _defenderWinTimes = value; }
        }
        /// <summary>
        /// A plain int rather than a CampType or bool. These types give no meaning to values other
        /// than the one described in the class summary.
        /// </summary>
        private int _winner;
        [ProtoMember(9, IsRequired = false, Name = "winner", DataFormat = DataFormat.TwosComplement)]
        public int winner
        {
            get { return _winner; }
            set { _winner = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the battle log of a fortress after lastId (empty: the whole log).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqFFortressLogList")]
    public class RqFFortressLogList : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _tileId = "";
        [ProtoMember(2, IsRequired = false, Name = "tileId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tileId
        {
            get { return _tileId; }
            set { _tileId = value; }
        }
        /// <summary>
        /// The empty default is not written. An unset lastId and an explicitly empty one therefore
        /// produce the same bytes and the same request.
        /// </summary>
        private string _lastId = "";
        [ProtoMember(3, IsRequired = false, Name = "lastId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string lastId
        {
            get { return _lastId; }
            set { _lastId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Battle log of a fortress, newest first; isFull when it is the whole log.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpFrontierFortressLogList")]
    public class RpFrontierFortressLogList : IExtensible
    {
        private string _tileId = "";
        [ProtoMember(1, IsRequired = false, Name = "tileId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string tileId
        {
            get { return _tileId; }
            set { _tileId = value; }
        }
        /// <summary>
        /// Reads back as false when the field is absent, so a reply that omits it is treated as a
        /// partial log.
        /// </summary>
        private bool _isFull;
        [ProtoMember(2, IsRequired = false, Name = "isFull", DataFormat = DataFormat.Default)]
        public bool isFull
        {
            get { return _isFull; }
            set { _isFull = value; }
        }
        /// <summary>
        /// Entries keep the order in which they were added or decoded. This class neither sorts nor
        /// removes duplicate ids.
        /// </summary>
        private readonly List<FFortressLog> _list = new List<FFortressLog>();
        [ProtoMember(3, Name = "list", DataFormat = DataFormat.Default)]
        public List<FFortressLog> list
        {
            get { return _list; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
