/*
 * Declares protobuf-net message contracts for lucky draws, mail, the map, marches, transport
 * notices, operation locales and payments, each class mapping private fields to numbered wire
 * fields through ProtoMember attributes. Every class implements IExtensible, so fields this code
 * does not declare are kept in a lazily created extension object instead of being dropped. Most
 * classes whose contract name starts with "Rp" put an optional rpData message at tag 1 and their
 * own payload at tags 2 and up; RpOperationLocale is the one without it. Collection properties are
 * getter-only lists created with the object, so the serializer adds decoded items to them rather
 * than replacing them. Tag numbers, not the order in which properties are declared, identify each
 * field on the wire, so a tag must not change once peers exchange these messages.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace proto_structs
{
    /// <summary>
    /// One lucky-draw entry: a string type plus a timestamp-like long and two int counters, all
    /// required, so each is written even when it holds zero or its default.
    /// </summary>
    [Serializable, ProtoContract(Name="LuckDrawRecord")]
    public class LuckDrawRecord : IExtensible
    {
        private string _type;
        /// <summary>
        /// Encoded with DataFormat.TwosComplement, a plain varint, so a negative value costs ten
        /// bytes on the wire while small positives cost one or two; the same holds for every long
        /// and int field below.
        /// </summary>
        private long _lastDrawAt;
        private int _dayDrawTimes;
        private int _drawTimes;
        /// <summary>
        /// Backing store for unknown fields met during deserialization; stays null until
        /// GetExtensionObject is asked to create it.
        /// </summary>
        private IExtension extensionObject;

        public LuckDrawRecord()
        {
        }

        /// <summary>
        /// Explicit IExtensible member that protobuf-net calls; passing createIfMissing as false
        /// returns the current store, possibly null, and true allocates one into extensionObject
        /// through the ref argument.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        /// <summary>
        /// Required string at tag 1, written with DataFormat.Default as length-prefixed UTF-8; for
        /// example "ab" becomes tag byte 0x0A, length 0x02, then the two characters.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="type", DataFormat=DataFormat.Default)]
        public string type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="lastDrawAt", DataFormat=DataFormat.TwosComplement)]
        public long lastDrawAt
        {
            get
            {
                return this._lastDrawAt;
            }
            set
            {
                this._lastDrawAt = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="dayDrawTimes", DataFormat=DataFormat.TwosComplement)]
        public int dayDrawTimes
        {
            get
            {
                return this._dayDrawTimes;
            }
            set
            {
                this._dayDrawTimes = value;
            }
        }

        [ProtoMember(4, IsRequired=true, Name="drawTimes", DataFormat=DataFormat.TwosComplement)]
        public int drawTimes
        {
            get
            {
                return this._drawTimes;
            }
            set
            {
                this._drawTimes = value;
            }
        }
    }

    /// <summary>
    /// Carries a list of LuckDrawRecord entries under tag 2, next to the shared optional rpData at
    /// tag 1.
    /// </summary>
    [Serializable, ProtoContract(Name="RpLuckDrawRecords")]
    public class RpLuckDrawRecords : IExtensible
    {
        private RpData _rpData;
        /// <summary>
        /// Readonly and allocated here, so recs is never null; deserializing into an instance that
        /// already holds records appends to them instead of clearing them.
        /// </summary>
        private readonly List<LuckDrawRecord> _recs = new List<LuckDrawRecord>();
        private IExtension extensionObject;

        public RpLuckDrawRecords()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        /// <summary>
        /// Repeated message field: each record is written as its own tag 2 length-delimited entry
        /// in list order, and an empty list writes nothing at all.
        /// </summary>
        [ProtoMember(2, Name="recs", DataFormat=DataFormat.Default)]
        public List<LuckDrawRecord> recs
        {
            get
            {
                return this._recs;
            }
        }

        /// <summary>
        /// Optional, with DefaultValue null, so a null rpData leaves out tag 1 entirely and a
        /// message without tag 1 decodes with rpData still null.
        /// </summary>
        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }
    }

    /// <summary>
    /// Pairs a required string id with a required MailContent message, plus the optional rpData at
    /// tag 1.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMailContent")]
    public class RpMailContent : IExtensible
    {
        private RpData _rpData;
        private string _reportNotificationId;
        private MailContent _mailContent;
        private IExtension extensionObject;

        public RpMailContent()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        /// <summary>
        /// Required at tag 2; the id is carried as an opaque string and nothing in this class
        /// checks its format.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="reportNotificationId", DataFormat=DataFormat.Default)]
        public string reportNotificationId
        {
            get
            {
                return this._reportNotificationId;
            }
            set
            {
                this._reportNotificationId = value;
            }
        }

        /// <summary>
        /// Required nested message at tag 3, encoded as a length-prefixed MailContent whose layout
        /// is set by that type's own contract.
        /// </summary>
        [ProtoMember(3, IsRequired=true, Name="mailContent", DataFormat=DataFormat.Default)]
        public MailContent mailContent
        {
            get
            {
                return this._mailContent;
            }
            set
            {
                this._mailContent = value;
            }
        }
    }

    /// <summary>
    /// A mail listing: a required MailCategory at tag 2 and the summaries at tag 3.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMailList")]
    public class RpMailList : IExtensible
    {
        private RpData _rpData;
        private readonly List<MailSummary> _mailList = new List<MailSummary>();
        private MailCategory _category;
        private IExtension extensionObject;

        public RpMailList()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        /// <summary>
        /// Enum written as a varint of its numeric value using TwosComplement, so the members of
        /// MailCategory must keep their numbers to stay readable by existing peers.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="category", DataFormat=DataFormat.TwosComplement)]
        public MailCategory category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
            }
        }

        /// <summary>
        /// Repeated MailSummary entries in list order; an empty category simply carries no tag 3
        /// entries.
        /// </summary>
        [ProtoMember(3, Name="mailList", DataFormat=DataFormat.Default)]
        public List<MailSummary> mailList
        {
            get
            {
                return this._mailList;
            }
        }
    }

    /// <summary>
    /// Snapshot of one map block: blockId at tag 2, five lists at tags 3 through 7 and a required
    /// lastUpdatedAt at tag 8.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMap")]
    public class RpMap : IExtensible
    {
        private RpData _rpData;
        private uint _blockId;
        private readonly List<MapCity> _mapCities = new List<MapCity>();
        private readonly List<MapResource> _mapResources = new List<MapResource>();
        private readonly List<MapBuff> _mapBuffs = new List<MapBuff>();
        private readonly List<MapCityWarCapital> _mapCityWarCapitals = new List<MapCityWarCapital>();
        /// <summary>
        /// Repeated RaidRecord entries at tag 7; like the other lists here it is readonly, so a
        /// decode adds to whatever the instance already holds.
        /// </summary>
        private readonly List<RaidRecord> _recList = new List<RaidRecord>();
        /// <summary>
        /// Required long at tag 8, declared after the lists but still numbered last, so it is
        /// always present even when zero.
        /// </summary>
        private long _lastUpdatedAt;
        private IExtension extensionObject;

        public RpMap()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        /// <summary>
        /// The lists are declared before rpData and blockId here, but their tags 3 to 7 still
        /// follow tags 1 and 2, which fixes the wire layout regardless of declaration order.
        /// </summary>
        [ProtoMember(3, Name="mapCities", DataFormat=DataFormat.Default)]
        public List<MapCity> mapCities
        {
            get
            {
                return this._mapCities;
            }
        }

        [ProtoMember(4, Name="mapResources", DataFormat=DataFormat.Default)]
        public List<MapResource> mapResources
        {
            get
            {
                return this._mapResources;
            }
        }

        [ProtoMember(5, Name="mapBuffs", DataFormat=DataFormat.Default)]
        public List<MapBuff> mapBuffs
        {
            get
            {
                return this._mapBuffs;
            }
        }

        [ProtoMember(6, Name="mapCityWarCapitals", DataFormat=DataFormat.Default)]
        public List<MapCityWarCapital> mapCityWarCapitals
        {
            get
            {
                return this._mapCityWarCapitals;
            }
        }

        [ProtoMember(7, Name="recList", DataFormat=DataFormat.Default)]
        public List<RaidRecord> recList
        {
            get
            {
                return this._recList;
            }
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        /// <summary>
        /// uint with TwosComplement is a plain varint; a blockId of 300 encodes as tag byte 0x10
        /// then 0xAC 0x02, since 300 splits into low seven bits 44 with the continuation bit set
        /// and a high part of 2.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="blockId", DataFormat=DataFormat.TwosComplement)]
        public uint blockId
        {
            get
            {
                return this._blockId;
            }
            set
            {
                this._blockId = value;
            }
        }

        [ProtoMember(8, IsRequired=true, Name="lastUpdatedAt", DataFormat=DataFormat.TwosComplement)]
        public long lastUpdatedAt
        {
            get
            {
                return this._lastUpdatedAt;
            }
            set
            {
                this._lastUpdatedAt = value;
            }
        }
    }

    /// <summary>
    /// Uses the same tags and types as RpMap for rpData (1), blockId (2) and mapCities (3), so
    /// those three fields line up when one layout's bytes are read with the other.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMapCities")]
    public class RpMapCities : IExtensible
    {
        private RpData _rpData;
        private uint _blockId;
        private readonly List<MapCity> _mapCities = new List<MapCity>();
        private IExtension extensionObject;

        public RpMapCities()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(3, Name="mapCities", DataFormat=DataFormat.Default)]
        public List<MapCity> mapCities
        {
            get
            {
                return this._mapCities;
            }
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="blockId", DataFormat=DataFormat.TwosComplement)]
        public uint blockId
        {
            get
            {
                return this._blockId;
            }
            set
            {
                this._blockId = value;
            }
        }
    }

    /// <summary>
    /// Here mapResources sits at tag 3, while in RpMap the same list type sits at tag 4, so the two
    /// layouts are not interchangeable for resources.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMapResources")]
    public class RpMapResources : IExtensible
    {
        private RpData _rpData;
        private uint _blockId;
        private readonly List<MapResource> _mapResources = new List<MapResource>();
        private IExtension extensionObject;

        public RpMapResources()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="blockId", DataFormat=DataFormat.TwosComplement)]
        public uint blockId
        {
            get
            {
                return this._blockId;
            }
            set
            {
                this._blockId = value;
            }
        }

        [ProtoMember(3, Name="mapResources", DataFormat=DataFormat.Default)]
        public List<MapResource> mapResources
        {
            get
            {
                return this._mapResources;
            }
        }
    }

    /// <summary>
    /// A single tile addressed by required x and y, with an optional MapCity and an optional
    /// MapResource; either, both or neither of them may be present.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMapTile")]
    public class RpMapTile : IExtensible
    {
        private RpData _rpData;
        private uint _x;
        private uint _y;
        private MapCity _mapCity;
        private MapResource _mapResource;
        private IExtension extensionObject;

        public RpMapTile()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        /// <summary>
        /// Optional message at tag 4 with DefaultValue null, so a tile without a city omits the tag
        /// and decodes with mapCity null.
        /// </summary>
        [ProtoMember(4, IsRequired=false, Name="mapCity", DataFormat=DataFormat.Default), DefaultValue((string) null)]
        public MapCity mapCity
        {
            get
            {
                return this._mapCity;
            }
            set
            {
                this._mapCity = value;
            }
        }

        /// <summary>
        /// Optional at tag 5 under the same rule as mapCity; callers need a null check before using
        /// it.
        /// </summary>
        [ProtoMember(5, IsRequired=false, Name="mapResource", DataFormat=DataFormat.Default), DefaultValue((string) null)]
        public MapResource mapResource
        {
            get
            {
                return this._mapResource;
            }
            set
            {
                this._mapResource = value;
            }
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        /// <summary>
        /// Required uint at tag 2; x equal to 5 is written as 0x10 then 0x05, and x equal to 0 is
        /// still written because the field is required.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="x", DataFormat=DataFormat.TwosComplement)]
        public uint x
        {
            get
            {
                return this._x;
            }
            set
            {
                this._x = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="y", DataFormat=DataFormat.TwosComplement)]
        public uint y
        {
            get
            {
                return this._y;
            }
            set
            {
                this._y = value;
            }
        }
    }

    /// <summary>
    /// A list of MarchTeam messages at tag 2, beside the optional rpData.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMarchTeamList")]
    public class RpMarchTeamList : IExtensible
    {
        private RpData _rpData;
        private readonly List<MarchTeam> _marchTeam = new List<MarchTeam>();
        private IExtension extensionObject;

        public RpMarchTeamList()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(2, Name="marchTeam", DataFormat=DataFormat.Default)]
        public List<MarchTeam> marchTeam
        {
            get
            {
                return this._marchTeam;
            }
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }
    }

    /// <summary>
    /// A list of MarchInfo messages at tag 2, in the same shape as RpMarchTeamList but with a
    /// different element type.
    /// </summary>
    [Serializable, ProtoContract(Name="RpMarches")]
    public class RpMarches : IExtensible
    {
        private RpData _rpData;
        private readonly List<MarchInfo> _marches = new List<MarchInfo>();
        private IExtension extensionObject;

        public RpMarches()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(2, Name="marches", DataFormat=DataFormat.Default)]
        public List<MarchInfo> marches
        {
            get
            {
                return this._marches;
            }
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }
    }

    /// <summary>
    /// A required bool flag and a required player name string, plus the optional rpData.
    /// </summary>
    [Serializable, ProtoContract(Name="RpTransportNotify")]
    public class RpTransportNotify : IExtensible
    {
        private RpData _rpData;
        private bool _receiver;
        private string _playerName;
        private IExtension extensionObject;

        public RpTransportNotify()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        /// <summary>
        /// Required bool at tag 2 sent as a varint, so false still goes out as 0x10 0x00 and true
        /// as 0x10 0x01.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="receiver", DataFormat=DataFormat.Default)]
        public bool receiver
        {
            get
            {
                return this._receiver;
            }
            set
            {
                this._receiver = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="playerName", DataFormat=DataFormat.Default)]
        public string playerName
        {
            get
            {
                return this._playerName;
            }
            set
            {
                this._playerName = value;
            }
        }
    }

    /// <summary>
    /// The one class in this namespace without rpData: a required Locale enum at tag 1 and a list
    /// of key/value string pairs at tag 2.
    /// </summary>
    [Serializable, ProtoContract(Name="RpOperationLocale")]
    public class RpOperationLocale : IExtensible
    {
        private Locale _locale;
        private readonly List<LocalePair> _localeList = new List<LocalePair>();
        private IExtension extensionObject;

        public RpOperationLocale()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        /// <summary>
        /// The list keeps entries in wire order and keeps any duplicate keys; nothing in this class
        /// merges or checks them, so any lookup by key is up to the caller.
        /// </summary>
        [ProtoMember(2, Name="localeList", DataFormat=DataFormat.Default)]
        public List<LocalePair> localeList
        {
            get
            {
                return this._localeList;
            }
        }

        [ProtoMember(1, IsRequired=true, Name="locale", DataFormat=DataFormat.TwosComplement)]
        public Locale locale
        {
            get
            {
                return this._locale;
            }
            set
            {
                this._locale = value;
            }
        }
    }

    /// <summary>
    /// One string key and string value, both required, used as the elements of
    /// RpOperationLocale.localeList.
    /// </summary>
    [Serializable, ProtoContract(Name="LocalePair")]
    public class LocalePair : IExtensible
    {
        private string _key;
        private string _value;
        private IExtension extensionObject;

        public LocalePair()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, IsRequired=true, Name="key", DataFormat=DataFormat.Default)]
        public string key
        {
            get
            {
                return this._key;
            }
            set
            {
                this._key = value;
            }
        }

        /// <summary>
        /// Inside the setter, the bare name value refers to the implicit setter parameter rather
        /// than this property, so the assignment stores the incoming value and does not call the
        /// property again.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="value", DataFormat=DataFormat.Default)]
        public string value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }
    }

    /// <summary>
    /// Holds only a required string id at tag 1, used as an element of
    /// RpPaymentStatus.rechargeList.
    /// </summary>
    [Serializable, ProtoContract(Name="PaymentRechargeRec")]
    public class PaymentRechargeRec : IExtensible
    {
        private string _id;
        private IExtension extensionObject;

        public PaymentRechargeRec()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, IsRequired=true, Name="id", DataFormat=DataFormat.Default)]
        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
    }

    /// <summary>
    /// A purchase record with a required id, two required long values (buyAt, claimAt) and a
    /// required int lastDays, each written even when zero.
    /// </summary>
    [Serializable, ProtoContract(Name="PaymentGoldMineRec")]
    public class PaymentGoldMineRec : IExtensible
    {
        private string _id;
        private long _buyAt;
        private long _claimAt;
        private int _lastDays;
        private IExtension extensionObject;

        public PaymentGoldMineRec()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, IsRequired=true, Name="id", DataFormat=DataFormat.Default)]
        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="buyAt", DataFormat=DataFormat.TwosComplement)]
        public long buyAt
        {
            get
            {
                return this._buyAt;
            }
            set
            {
                this._buyAt = value;
            }
        }

        [ProtoMember(3, IsRequired=true, Name="claimAt", DataFormat=DataFormat.TwosComplement)]
        public long claimAt
        {
            get
            {
                return this._claimAt;
            }
            set
            {
                this._claimAt = value;
            }
        }

        /// <summary>
        /// int with TwosComplement: a value such as 30 is the single byte 0x1E after tag byte 0x20,
        /// while any negative value is sign-extended to ten bytes.
        /// </summary>
        [ProtoMember(4, IsRequired=true, Name="lastDays", DataFormat=DataFormat.TwosComplement)]
        public int lastDays
        {
            get
            {
                return this._lastDays;
            }
            set
            {
                this._lastDays = value;
            }
        }
    }

    /// <summary>
    /// Holds only a required string id at tag 1, used as an element of RpPaymentStatus.orderList,
    /// and shaped the same as PaymentRechargeRec under its own contract name.
    /// </summary>
    [Serializable, ProtoContract(Name="PaymentOrderRec")]
    public class PaymentOrderRec : IExtensible
    {
        private string _id;
        private IExtension extensionObject;

        public PaymentOrderRec()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, IsRequired=true, Name="id", DataFormat=DataFormat.Default)]
        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
    }

    /// <summary>
    /// Gathers three independent record lists (recharge at tag 2, gold mine at 3, order at 4) and a
    /// required FirstRechargeStatusType at tag 5.
    /// </summary>
    [Serializable, ProtoContract(Name="RpPaymentStatus")]
    public class RpPaymentStatus : IExtensible
    {
        private RpData _rpData;
        /// <summary>
        /// All three lists are readonly and created with the object, so each reads as empty rather
        /// than null when its tag is absent from the message.
        /// </summary>
        private readonly List<PaymentRechargeRec> _rechargeList = new List<PaymentRechargeRec>();
        private readonly List<PaymentGoldMineRec> _goldMineList = new List<PaymentGoldMineRec>();
        private readonly List<PaymentOrderRec> _orderList = new List<PaymentOrderRec>();
        private FirstRechargeStatusType _frStatus;
        private IExtension extensionObject;

        public RpPaymentStatus()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        [ProtoMember(2, Name="rechargeList", DataFormat=DataFormat.Default)]
        public List<PaymentRechargeRec> rechargeList
        {
            get
            {
                return this._rechargeList;
            }
        }

        [ProtoMember(3, Name="goldMineList", DataFormat=DataFormat.Default)]
        public List<PaymentGoldMineRec> goldMineList
        {
            get
            {
                return this._goldMineList;
            }
        }

        [ProtoMember(4, Name="orderList", DataFormat=DataFormat.Default)]
        public List<PaymentOrderRec> orderList
        {
            get
            {
                return this._orderList;
            }
        }

        /// <summary>
        /// Required enum at tag 5, written as a varint of its numeric value even when that value is
        /// zero.
        /// </summary>
        [ProtoMember(5, IsRequired=true, Name="frStatus", DataFormat=DataFormat.TwosComplement)]
        public FirstRechargeStatusType frStatus
        {
            get
            {
                return this._frStatus;
            }
            set
            {
                this._frStatus = value;
            }
        }
    }

    /// <summary>
    /// Reports a required item id string and a required bool result, alongside the optional rpData.
    /// </summary>
    [Serializable, ProtoContract(Name="RpRechargeCompleted")]
    public class RpRechargeCompleted : IExtensible
    {
        private RpData _rpData;
        private string _itemId;
        private bool _rechargeOK;
        private IExtension extensionObject;

        public RpRechargeCompleted()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [DefaultValue((string) null), ProtoMember(1, IsRequired=false, Name="rpData", DataFormat=DataFormat.Default)]
        public RpData rpData
        {
            get
            {
                return this._rpData;
            }
            set
            {
                this._rpData = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="itemId", DataFormat=DataFormat.Default)]
        public string itemId
        {
            get
            {
                return this._itemId;
            }
            set
            {
                this._itemId = value;
            }
        }

        /// <summary>
        /// Required at tag 3, so a false result is sent explicitly as 0x18 0x00 rather than left
        /// out of the message.
        /// </summary>
        [ProtoMember(3, IsRequired=true, Name="rechargeOK", DataFormat=DataFormat.Default)]
        public bool rechargeOK
        {
            get
            {
                return this._rechargeOK;
            }
            set
            {
                this._rechargeOK = value;
            }
        }
    }
}
