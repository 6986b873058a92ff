/*
 * Describes, as protobuf-net contracts, the city side of the protocol: requests that act on a
 * city, its buildings, jobs, research, troops and the map, and the replies that report their
 * state. Every request class carries an RqData in field 1, which pairs it with its reply by
 * seqNum; the action's arguments follow. Reply classes hold either scalar state, such as the
 * RpCity stock and shield time, or get-only lists that protobuf-net fills by appending as it
 * reads. Times are server seconds, kept in long except RpJobInfo.runAt, which is ulong.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// The player's main city: position, stored resources and protection.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpCity")]
    public class RpCity : IExtensible
    {
        /// <summary>
        /// Only the field numbers go on the wire, not the property names. Renaming a property keeps
        /// compatibility with peers, while changing a ProtoMember number breaks every peer that
        /// still uses the old one.
        /// </summary>
        private string _id = "";
        [ProtoMember(1, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Coordinates are unsigned varints, so they cannot be negative; a coordinate of 127 takes
        /// one byte and 128 already takes two.
        /// </summary>
        private uint _x;
        [ProtoMember(2, IsRequired = false, Name = "x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(3, IsRequired = false, Name = "y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// Stock is ulong, so it cannot go below zero. Subtracting a cost larger than the stock
        /// wraps around instead: 100 minus 150 gives 2^64 − 50. Compare before subtracting.
        /// </summary>
        private ulong _food;
        [ProtoMember(4, IsRequired = false, Name = "food", DataFormat = DataFormat.TwosComplement)]
        public ulong food
        {
            get { return _food; }
            set { _food = value; }
        }
        private ulong _wood;
        [ProtoMember(5, IsRequired = false, Name = "wood", DataFormat = DataFormat.TwosComplement)]
        public ulong wood
        {
            get { return _wood; }
            set { _wood = value; }
        }
        private ulong _silver;
        [ProtoMember(6, IsRequired = false, Name = "silver", DataFormat = DataFormat.TwosComplement)]
        public ulong silver
        {
            get { return _silver; }
            set { _silver = value; }
        }
        /// <summary>server time (s) the protection shield lasts until</summary>
        private long _defenseUntil;
        /// <summary>
        /// Signed, so compare it directly with the current server time in seconds. With
        /// defenseUntil 5000 and now 4800, the shield has 200 s left; a value at or below now means
        /// no time remains.
        /// </summary>
        [ProtoMember(7, IsRequired = false, Name = "defenseUntil", DataFormat = DataFormat.TwosComplement)]
        public long defenseUntil
        {
            get { return _defenseUntil; }
            set { _defenseUntil = value; }
        }
        /// <summary>march team that defends the city</summary>
        private string _defenseTeamId = "";
        [ProtoMember(8, IsRequired = false, Name = "defenseTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string defenseTeamId
        {
            get { return _defenseTeamId; }
            set { _defenseTeamId = value; }
        }
        /// <summary>
        /// This list is get-only and created with the object, so it is never null; a city with no
        /// outer cities reads back as an empty list. protobuf-net adds to the existing list, so
        /// reading into an instance that already holds entries appends rather than replaces.
        /// </summary>
        private readonly List<SatelliteCity> _satelliteCities = new List<SatelliteCity>();
        [ProtoMember(9, Name = "satelliteCities", DataFormat = DataFormat.Default)]
        public List<SatelliteCity> satelliteCities
        {
            get { return _satelliteCities; }
        }
        /// <summary>
        /// Unknown fields from the peer land here and are written back unchanged if this object is
        /// serialized again.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every building of the city, one per slot.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpBuildingList")]
    public class RpBuildingList : IExtensible
    {
        /// <summary>
        /// Each Building is written as its own length-delimited field-1 record, in list order.
        /// Reading appends to this list, so clear it before reusing an instance for a new reply.
        /// </summary>
        private readonly List<Building> _buildingList = new List<Building>();
        [ProtoMember(1, Name = "buildingList", DataFormat = DataFormat.Default)]
        public List<Building> buildingList
        {
            get { return _buildingList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Production state of a resource building: value stored at lastUpdatedAt.
    /// </summary>
    [Serializable, ProtoContract(Name = "ResBuilding")]
    public class ResBuilding : IExtensible
    {
        /// <summary>
        /// Ties this production state to the building in the same slot of the city, the slot a
        /// request names in RqBuilding.slot.
        /// </summary>
        private uint _slot;
        [ProtoMember(1, IsRequired = false, Name = "slot", DataFormat = DataFormat.TwosComplement)]
        public uint slot
        {
            get { return _slot; }
            set { _slot = value; }
        }
        /// <summary>
        /// The amount stored as of lastUpdatedAt, not as of the moment the message is read;
        /// anything gained after that time is not included.
        /// </summary>
        private ulong _value;
        [ProtoMember(2, IsRequired = false, Name = "value", DataFormat = DataFormat.TwosComplement)]
        public ulong value
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>server time (s)</summary>
        private long _lastUpdatedAt;
        /// <summary>
        /// Tells how old value is: with lastUpdatedAt 1000 and a current server time of 1060, value
        /// is 60 seconds old.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "lastUpdatedAt", DataFormat = DataFormat.TwosComplement)]
        public long lastUpdatedAt
        {
            get { return _lastUpdatedAt; }
            set { _lastUpdatedAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Production state of the resource buildings that changed.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpResBuildingList")]
    public class RpResBuildingList : IExtensible
    {
        /// <summary>
        /// Lists only the buildings that changed, so merge entries into local state by slot rather
        /// than replacing the whole set with this list.
        /// </summary>
        private readonly List<ResBuilding> _resBuildingList = new List<ResBuilding>();
        [ProtoMember(1, Name = "resBuildingList", DataFormat = DataFormat.Default)]
        public List<ResBuilding> resBuildingList
        {
            get { return _resBuildingList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Upgrades (or collects from) the building in slot of city cityId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBuilding")]
    public class RqBuilding : IExtensible
    {
        /// <summary>
        /// This is the only required member. The other fields are optional and omitted while they
        /// hold their initial values, so a request with only rqData set is still well formed on the
        /// wire.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private uint _slot;
        /// <summary>
        /// Unsigned slot index inside the city chosen by cityId and cityPosition. Slot 0 is also
        /// the initial value and is not written, so on the wire it cannot be told apart from an
        /// unset slot.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "slot", DataFormat = DataFormat.TwosComplement)]
        public uint slot
        {
            get { return _slot; }
            set { _slot = value; }
        }
        private string _buildingId = "";
        [ProtoMember(4, IsRequired = false, Name = "buildingId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string buildingId
        {
            get { return _buildingId; }
            set { _buildingId = value; }
        }
        /// <summary>outer city index, 0 for the main city</summary>
        private int _cityPosition;
        /// <summary>
        /// Signed and written TwosComplement, so a negative index would cost ten bytes. Because 0
        /// is the initial value, a request for the main city leaves this field off entirely.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = "cityPosition", DataFormat = DataFormat.TwosComplement)]
        public int cityPosition
        {
            get { return _cityPosition; }
            set { _cityPosition = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A request about one city.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqCity")]
    public class RqCity : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One timed job (building, training, research, transport...); args depends on type.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpJobInfo")]
    public class RpJobInfo : IExtensible
    {
        /// <summary>
        /// The key that RpJobComplete.completedJobId and RqInstantJob.id use to refer back to this
        /// job.
        /// </summary>
        private string _id = "";
        [ProtoMember(1, IsRequired = false, Name = "id", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Numeric job kind. args is interpreted according to this value, so adding a kind also
        /// needs matching handling of args.
        /// </summary>
        private uint _type;
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.TwosComplement)]
        public uint type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Kept as one opaque string whose layout depends on type; it can only be parsed where the
        /// job kind is known.
        /// </summary>
        private string _args = "";
        [ProtoMember(3, IsRequired = false, Name = "args", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string args
        {
            get { return _args; }
            set { _args = value; }
        }
        /// <summary>server time (s) the job ends</summary>
        private ulong _runAt;
        /// <summary>
        /// Unlike the other server times, which are long, this is ulong. With runAt 1300 and now
        /// 1200, 100 s remain. With now 1400, unsigned subtraction wraps to a huge number instead
        /// of −100, so convert it to a signed value first.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "runAt", DataFormat = DataFormat.TwosComplement)]
        public ulong runAt
        {
            get { return _runAt; }
            set { _runAt = value; }
        }
        /// <summary>s</summary>
        private uint _duration;
        /// <summary>
        /// Total length of the job in seconds. Combined with runAt it gives progress: with duration
        /// 300 and 100 s remaining, (300 − 100) / 300 makes the job two thirds done.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = "duration", DataFormat = DataFormat.TwosComplement)]
        public uint duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every running job.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpJobInfoList")]
    public class RpJobInfoList : IExtensible
    {
        /// <summary>
        /// Empty, not null, when no job is running. Entries are appended in wire order as the reply
        /// is read.
        /// </summary>
        private readonly List<RpJobInfo> _jobList = new List<RpJobInfo>();
        [ProtoMember(1, Name = "jobList", DataFormat = DataFormat.Default)]
        public List<RpJobInfo> jobList
        {
            get { return _jobList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The job completedJobId has ended.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpJobComplete")]
    public class RpJobComplete : IExtensible
    {
        /// <summary>
        /// Compare with RpJobInfo.id to find which entry of the job list has finished.
        /// </summary>
        private string _completedJobId = "";
        [ProtoMember(1, IsRequired = false, Name = "completedJobId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string completedJobId
        {
            get { return _completedJobId; }
            set { _completedJobId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Finishes the job id at once, for gold.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqInstantJob")]
    public class RqInstantJob : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _id = "";
        /// <summary>
        /// Must equal the RpJobInfo.id of the job to finish.
        /// </summary>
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
    /// The level reached in one research.
    /// </summary>
    [Serializable, ProtoContract(Name = "ResearchInfo")]
    public class ResearchInfo : IExtensible
    {
        private string _name = "";
        /// <summary>
        /// The research key; a client starting this research sends the same string in
        /// RqResearch.name.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private int _level;
        /// <summary>
        /// Signed int written TwosComplement. Level 0 equals the initial value and is not sent, so
        /// an entry at level 0 reads back as 0 whether or not the field was on the wire.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "level", DataFormat = DataFormat.TwosComplement)]
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every research level of the player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpResearchList")]
    public class RpResearchList : IExtensible
    {
        /// <summary>
        /// One entry per research, appended on read; the list is empty, never null, when the player
        /// has none.
        /// </summary>
        private readonly List<ResearchInfo> _researchList = new List<ResearchInfo>();
        [ProtoMember(1, Name = "researchList", DataFormat = DataFormat.Default)]
        public List<ResearchInfo> researchList
        {
            get { return _researchList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Starts research name in cityId (empty name: asks for the list).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqResearch")]
    public class RqResearch : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private string _name = "";
        [ProtoMember(3, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The troops of the city by kind, each with its count per level.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpUnitList")]
    public class RpUnitList : IExtensible
    {
        private Unit _Infantry;
        /// <summary>
        /// Each troop kind is a separate optional sub-message. A kind absent from the reply stays
        /// null after reading, so check each one before use instead of assuming all four are
        /// present.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "Infantry", DataFormat = DataFormat.Default)]
        public Unit Infantry
        {
            get { return _Infantry; }
            set { _Infantry = value; }
        }
        private Unit _Pikeman;
        [ProtoMember(2, IsRequired = false, Name = "Pikeman", DataFormat = DataFormat.Default)]
        public Unit Pikeman
        {
            get { return _Pikeman; }
            set { _Pikeman = value; }
        }
        private Unit _Cavalry;
        [ProtoMember(3, IsRequired = false, Name = "Cavalry", DataFormat = DataFormat.Default)]
        public Unit Cavalry
        {
            get { return _Cavalry; }
            set { _Cavalry = value; }
        }
        private Unit _Archer;
        [ProtoMember(4, IsRequired = false, Name = "Archer", DataFormat = DataFormat.Default)]
        public Unit Archer
        {
            get { return _Archer; }
            set { _Archer = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Trains quantity troops of type and level.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTraining")]
    public class RqTraining : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private string _type = "";
        /// <summary>
        /// Troop kind given as text, whereas RpUnitList gives each kind its own numbered field.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        private int _level;
        [ProtoMember(4, IsRequired = false, Name = "level", DataFormat = DataFormat.TwosComplement)]
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }
        private ulong _quantity;
        /// <summary>
        /// Count as ulong. Zero is the initial value and is left off the wire, so a request sent
        /// without a quantity reads back as 0.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = "quantity", DataFormat = DataFormat.TwosComplement)]
        public ulong quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Dismisses quantity troops of type and level.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqDismissUnit")]
    public class RqDismissUnit : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        /// <summary>
        /// Has the same field numbers and types as RqTraining, so both can be filled the same way;
        /// only the message class tells the server whether troops are trained or dismissed.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private string _type = "";
        [ProtoMember(3, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        private int _level;
        [ProtoMember(4, IsRequired = false, Name = "level", DataFormat = DataFormat.TwosComplement)]
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }
        private ulong _quantity;
        [ProtoMember(5, IsRequired = false, Name = "quantity", DataFormat = DataFormat.TwosComplement)]
        public ulong quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Builds an outer city at satelliteCityPos.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBuildSatelliteCity")]
    public class RqBuildSatelliteCity : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private int _satelliteCityPos;
        /// <summary>
        /// Signed int written TwosComplement. A value of 0 equals the initial value and is not
        /// written.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "satelliteCityPos", DataFormat = DataFormat.TwosComplement)]
        public int satelliteCityPos
        {
            get { return _satelliteCityPos; }
            set { _satelliteCityPos = value; }
        }
        private SatelliteCityType _satelliteCityType;
        /// <summary>
        /// protobuf-net writes an enum as the varint of its numeric value, so reordering or
        /// renumbering SatelliteCityType members changes what goes on the wire.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = "satelliteCityType", DataFormat = DataFormat.Default)]
        public SatelliteCityType satelliteCityType
        {
            get { return _satelliteCityType; }
            set { _satelliteCityType = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the fortress level of another player (for the spy cost).
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGetPlayerFortressLevel")]
    public class RqGetPlayerFortressLevel : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _playerId = "";
        /// <summary>
        /// The other player's id; the reply to this request is an RpFortressLevel holding only a
        /// level, not a city.
        /// </summary>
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
    /// Fortress level of the player asked by RqGetPlayerFortressLevel.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpFortressLevel")]
    public class RpFortressLevel : IExtensible
    {
        private int _level;
        /// <summary>
        /// A level of 0 is not written, so a reply with no fields at all reads back as level 0.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "level", DataFormat = DataFormat.TwosComplement)]
        public int level
        {
            get { return _level; }
            set { _level = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// A map block and the time the client's copy of it was last updated.
    /// </summary>
    [Serializable, ProtoContract(Name = "BlockUpdateTime")]
    public class BlockUpdateTime : IExtensible
    {
        private uint _blockId;
        /// <summary>
        /// Names a map block, the same kind of id that RqMap.blockIds lists.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = "blockId", DataFormat = DataFormat.TwosComplement)]
        public uint blockId
        {
            get { return _blockId; }
            set { _blockId = value; }
        }
        private long _lastUpdatedAt;
        /// <summary>
        /// Time of the client's copy of the block; per RqMap, only changes after it are wanted.
        /// With a copy at 1000, a change at 1005 is newer and one at 990 is not.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "lastUpdatedAt", DataFormat = DataFormat.TwosComplement)]
        public long lastUpdatedAt
        {
            get { return _lastUpdatedAt; }
            set { _lastUpdatedAt = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the map blocks that changed since the given times.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqMap")]
    public class RqMap : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private readonly List<uint> _blockIds = new List<uint>();
        /// <summary>
        /// Not packed, so each id is written with its own tag: three ids cost three tag bytes plus
        /// their varint values. The list is never null and is empty when no id is added.
        /// </summary>
        [ProtoMember(2, Name = "blockIds", DataFormat = DataFormat.TwosComplement)]
        public List<uint> blockIds
        {
            get { return _blockIds; }
        }
        private readonly List<BlockUpdateTime> _blocks = new List<BlockUpdateTime>();
        /// <summary>
        /// Gives each block its own time, so a single request can ask for changes since a different
        /// time per block instead of one shared time.
        /// </summary>
        [ProtoMember(3, Name = "blocks", DataFormat = DataFormat.Default)]
        public List<BlockUpdateTime> blocks
        {
            get { return _blocks; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Asks for the details of one map tile.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqTile")]
    public class RqTile : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private uint _x;
        /// <summary>
        /// Uses the same unsigned form as RpCity.x and y. The tile (0, 0) is written with neither
        /// coordinate field, since both equal their initial value.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "x", DataFormat = DataFormat.TwosComplement)]
        public uint x
        {
            get { return _x; }
            set { _x = value; }
        }
        private uint _y;
        [ProtoMember(3, IsRequired = false, Name = "y", DataFormat = DataFormat.TwosComplement)]
        public uint y
        {
            get { return _y; }
            set { _y = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Details of a city-war tile: the teams reinforcing it.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpTileDetailsInfo")]
    public class RpTileDetailsInfo : IExtensible
    {
        private readonly List<SpyReinforceTeam> _reinforceTeams = new List<SpyReinforceTeam>();
        /// <summary>
        /// Empty, never null, when no team reinforces the tile; reading appends one
        /// SpyReinforceTeam per record in wire order.
        /// </summary>
        [ProtoMember(1, Name = "reinforceTeams", DataFormat = DataFormat.Default)]
        public List<SpyReinforceTeam> reinforceTeams
        {
            get { return _reinforceTeams; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
