/*
 * Defines the protobuf-net wire contracts for generals. Replies (Rp…) carry lists or single
 * records, and requests (Rq…) lead with an RqData at tag 1, then name a city, general, fragment
 * type or count. Each class only holds data; protobuf-net reads the ProtoMember attributes to map
 * each property to a numbered protobuf field, so the tag numbers, not the property names, fix the
 * wire format. Lists are created at construction and have no setters, so decoding appends into
 * them and they are never null. Every class keeps an extension object, so fields with unknown
 * numbers survive a decode and re-encode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Every general of the player.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpGeneralList")]
    public class RpGeneralList : IExtensible
    {
        /// <summary>
        /// Created once and never replaced. protobuf-net adds each decoded repeated element to this
        /// same instance, so decoding into an object that already holds generals appends to it, and
        /// an empty list puts nothing on the wire.
        /// </summary>
        private readonly List<General> _generalList = new List<General>();
        [ProtoMember(1, Name = "generalList", DataFormat = DataFormat.Default)]
        public List<General> generalList
        {
            // Without a setter, callers fill the list with Add or Clear on the returned instance
            // rather than assigning a new one.
            get { return _generalList; }
        }
        /// <summary>
        /// Lazily holds any fields whose numbers this contract does not declare, so they are
        /// written back out when the object is encoded again.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an IExtensible
        /// reference. Extensible.GetExtensionObject creates the store through the ref only when
        /// createIfMissing is true; otherwise it returns whatever is already held, possibly null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One general that changed.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpGeneralInfo")]
    public class RpGeneralInfo : IExtensible
    {
        /// <summary>
        /// Null until set or decoded. An optional member holding null writes no field 1, so an
        /// RpGeneralInfo sent without info decodes with info still null, and readers must check for
        /// it.
        /// </summary>
        private General _info;
        [ProtoMember(1, IsRequired = false, Name = "info", DataFormat = DataFormat.Default)]
        public General info
        {
            get { return _info; }
            // Accepts null as well as a General, and stores the reference without copying it.
            set { _info = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// An action on one general of the city.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqGeneral")]
    public class RqGeneral : IExtensible
    {
        private RqData _rqData;
        /// <summary>
        /// Marked required in the contract, unlike the optional fields after it; every Rq class in
        /// these files puts its RqData at tag 1 the same way.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Starts as the empty string. Because DefaultValue("") matches that initializer,
        /// protobuf-net leaves an empty cityId off the wire, and a message decoded without field 2
        /// keeps the initial empty string here.
        /// </summary>
        private string _cityId = "";
        [ProtoMember(2, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        private string _generalId = "";
        /// <summary>
        /// Same default handling as cityId; tag 3 is written only when generalId differs from the
        /// declared default.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "generalId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string generalId
        {
            get { return _generalId; }
            set { _generalId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Raises the skills of a general; each GeneralSkillInfo gives a position and the levels added.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqUpgradeGeneralSkill")]
    public class RqUpgradeGeneralSkill : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _generalId = "";
        [ProtoMember(2, IsRequired = false, Name = "generalId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string generalId
        {
            get { return _generalId; }
            set { _generalId = value; }
        }
        /// <summary>
        /// Repeated tag 3, written in list order, one GeneralSkillInfo per entry; an empty list
        /// sends no skill entries at all.
        /// </summary>
        private readonly List<GeneralSkillInfo> _incrSkills = new List<GeneralSkillInfo>();
        [ProtoMember(3, Name = "incrSkills", DataFormat = DataFormat.Default)]
        public List<GeneralSkillInfo> incrSkills
        {
            get { return _incrSkills; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The fragments owned of one general.
    /// </summary>
    [Serializable, ProtoContract(Name = "GeneralFragment")]
    public class GeneralFragment : IExtensible
    {
        private string _name = "";
        [ProtoMember(1, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// A signed int sent with TwosComplement, which is a plain varint. Zero is left off the
        /// wire by protobuf-net's implicit zero default, a count such as 3 takes one byte, and a
        /// negative value would be sign-extended to ten bytes.
        /// </summary>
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
    /// Every general fragment the player owns.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpGeneralFragmentList")]
    public class RpGeneralFragmentList : IExtensible
    {
        /// <summary>
        /// Repeated tag 1; entries keep the order they were added or received, and nothing here
        /// merges two entries with the same name.
        /// </summary>
        private readonly List<GeneralFragment> _list = new List<GeneralFragment>();
        [ProtoMember(1, Name = "list", DataFormat = DataFormat.Default)]
        public List<GeneralFragment> list
        {
            get { return _list; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Composes the general whose fragments are type, using uniFragQty universal fragments.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqCompositeGeneral")]
    public class RqCompositeGeneral : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Optional string at tag 2; when left empty it is not written, and the receiver sees the
        /// initial empty string.
        /// </summary>
        private string _type = "";
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Unsigned, so a negative count cannot be expressed. 0 is omitted on write and decodes
        /// back to 0, so sending 0 and not sending the field read the same on the other end.
        /// </summary>
        private uint _uniFragQty;
        [ProtoMember(3, IsRequired = false, Name = "uniFragQty", DataFormat = DataFormat.TwosComplement)]
        public uint uniFragQty
        {
            get { return _uniFragQty; }
            set { _uniFragQty = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Decomposes the given generals and fragments.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqDeCompositeGeneral")]
    public class RqDeCompositeGeneral : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Two independent repeated string fields at tags 2 and 3. Either may be empty, and
        /// duplicate ids are kept as given because List does not deduplicate.
        /// </summary>
        private readonly List<string> _generalIds = new List<string>();
        [ProtoMember(2, Name = "generalIds", DataFormat = DataFormat.Default)]
        public List<string> generalIds
        {
            get { return _generalIds; }
        }
        private readonly List<string> _fragmentTypes = new List<string>();
        [ProtoMember(3, Name = "fragmentTypes", DataFormat = DataFormat.Default)]
        public List<string> fragmentTypes
        {
            get { return _fragmentTypes; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// One general collected in the illustration book.
    /// </summary>
    [Serializable, ProtoContract(Name = "GeneralIllustration")]
    public class GeneralIllustration : IExtensible
    {
        /// <summary>
        /// The only data member; an empty name is not written, so an entry decoded without it still
        /// holds the empty string.
        /// </summary>
        private string _name = "";
        [ProtoMember(1, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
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
    /// The generals collected so far.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpGeneralIllustrationList")]
    public class RpGeneralIllustrationList : IExtensible
    {
        /// <summary>
        /// Same append-on-decode behaviour as the other read-only lists.
        /// </summary>
        private readonly List<GeneralIllustration> _list = new List<GeneralIllustration>();
        [ProtoMember(1, Name = "list", DataFormat = DataFormat.Default)]
        public List<GeneralIllustration> list
        {
            get { return _list; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// How many times skill points were bought today.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpGeneralSkillPointBuyTimes")]
    public class RpGeneralSkillPointBuyTimes : IExtensible
    {
        /// <summary>
        /// Unsigned count with plain varint encoding. 0 is not written, so a reply with no field 1
        /// reads as zero purchases, and a count such as 200 needs two bytes because it exceeds 127.
        /// </summary>
        private uint _currentBuyTimes;
        [ProtoMember(1, IsRequired = false, Name = "currentBuyTimes", DataFormat = DataFormat.TwosComplement)]
        public uint currentBuyTimes
        {
            get { return _currentBuyTimes; }
            set { _currentBuyTimes = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// How many times energy was bought today.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpEnergyBuyTimes")]
    public class RpEnergyBuyTimes : IExtensible
    {
        /// <summary>
        /// The property shares its name with the setter keyword, so inside set the bare value is
        /// the incoming argument and _value is the backing field.
        /// </summary>
        private uint _value;
        [ProtoMember(1, IsRequired = false, Name = "value", DataFormat = DataFormat.TwosComplement)]
        public uint value
        {
            get { return _value; }
            set { _value = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Buys energy value times.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBuyEnergyTimes")]
    public class RqBuyEnergyTimes : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        /// <summary>
        /// Unsigned and omitted when 0; for example, value 5 is written as the tag 2 key followed
        /// by the single varint byte 5.
        /// </summary>
        private uint _value;
        [ProtoMember(2, IsRequired = false, Name = "value", DataFormat = DataFormat.TwosComplement)]
        public uint value
        {
            get { return _value; }
            set { _value = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
