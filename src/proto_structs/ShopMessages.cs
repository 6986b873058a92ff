/*
 * Declares protobuf-net contracts for the bag, shop, black market and lucky draw messages. The
 * classes hold fields only, and protobuf-net writes and reads each field under the tag number in
 * its ProtoMember attribute, so the tags, not the property names or their order, fix the wire
 * layout. Every class whose name begins with Rq carries a required rqData at tag 1 and numbers its
 * own fields from 2. Lists are built together with their owner and have no setter, so they are
 * never null and the serializer fills them in place. Each class also keeps an extension object
 * that holds fields with tags it does not declare.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// One item in the player's bag.
    /// </summary>
    [Serializable, ProtoContract(Name = "PlayerItem")]
    public class PlayerItem : IExtensible
    {
        /// <summary>
        /// The initializer matches the DefaultValue attribute, so a name left at that value is not
        /// written. A message without field 1 reads back with the same value instead of null.
        /// </summary>
        private string _name = "";
        [ProtoMember(1, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// TwosComplement writes a plain varint: a quantity of 5 takes one byte, but -1 is
        /// sign-extended to 64 bits and takes ten bytes. Zero is the implicit default and is not
        /// written.
        /// </summary>
        private int _quantity;
        [ProtoMember(2, IsRequired = false, Name = "quantity", DataFormat = DataFormat.TwosComplement)]
        public int quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        /// <summary>
        /// Starts null and is created by GetExtensionObject only when createIfMissing is true.
        /// protobuf-net uses it to keep unknown tags so they can be written out again.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Every item in the player's bag.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpPlayerItemList")]
    public class RpPlayerItemList : IExtensible
    {
        /// <summary>
        /// Readonly with a getter only, so protobuf-net adds decoded items to this same list.
        /// Reading into an object that already holds items appends to them rather than replacing
        /// them.
        /// </summary>
        private readonly List<PlayerItem> _itemList = new List<PlayerItem>();
        [ProtoMember(1, Name = "itemList", DataFormat = DataFormat.Default)]
        public List<PlayerItem> itemList
        {
            get { return _itemList; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Uses qty of item name; args depend on the item.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqUseItem")]
    public class RqUseItem : IExtensible
    {
        /// <summary>
        /// The only field here marked IsRequired; the others are left off the wire while they hold
        /// their defaults.
        /// </summary>
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _name = "";
        [ProtoMember(2, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Unsigned, so a negative count cannot be expressed here, unlike the signed quantity of
        /// RqBuyItem and PlayerItem.
        /// </summary>
        private uint _qty;
        [ProtoMember(3, IsRequired = false, Name = "qty", DataFormat = DataFormat.TwosComplement)]
        public uint qty
        {
            get { return _qty; }
            set { _qty = value; }
        }
        /// <summary>
        /// Opaque bytes: the class gives them no layout, and while the field is null nothing is
        /// written for tag 4.
        /// </summary>
        private byte[] _args;
        [ProtoMember(4, IsRequired = false, Name = "args", DataFormat = DataFormat.Default)]
        public byte[] args
        {
            get { return _args; }
            set { _args = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Buys quantity of item name with gold.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqBuyItem")]
    public class RqBuyItem : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _name = "";
        [ProtoMember(2, IsRequired = false, Name = "name", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Signed int, so nothing in this class keeps out zero or a negative count.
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
    /// One ware of the black market (key is the mystery_shop row), its price and how many were bought.
    /// </summary>
    [Serializable, ProtoContract(Name = "BlackMarketItem")]
    public class BlackMarketItem : IExtensible
    {
        private string _key = "";
        [ProtoMember(1, IsRequired = false, Name = "key", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// Unsigned, so a price cannot be negative; a zero price is not written and reads back as
        /// zero.
        /// </summary>
        private uint _price;
        [ProtoMember(2, IsRequired = false, Name = "price", DataFormat = DataFormat.TwosComplement)]
        public uint price
        {
            get { return _price; }
            set { _price = value; }
        }
        /// <summary>
        /// Unsigned count; zero is left off the wire like the other numeric defaults.
        /// </summary>
        private uint _currentBuyQuantity;
        [ProtoMember(3, IsRequired = false, Name = "currentBuyQuantity", DataFormat = DataFormat.TwosComplement)]
        public uint currentBuyQuantity
        {
            get { return _currentBuyQuantity; }
            set { _currentBuyQuantity = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The black market wares, the time (s) of the last refresh and the refreshes bought today.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpBlackMarketList")]
    public class RpBlackMarketList : IExtensible
    {
        /// <summary>
        /// A uint of seconds, so it runs from 0 to 4294967295; zero is not written and reads back
        /// as zero.
        /// </summary>
        private uint _lastRefreshTime;
        [ProtoMember(1, IsRequired = false, Name = "lastRefreshTime", DataFormat = DataFormat.TwosComplement)]
        public uint lastRefreshTime
        {
            get { return _lastRefreshTime; }
            set { _lastRefreshTime = value; }
        }
        private uint _currentRefreshTimes;
        [ProtoMember(2, IsRequired = false, Name = "currentRefreshTimes", DataFormat = DataFormat.TwosComplement)]
        public uint currentRefreshTimes
        {
            get { return _currentRefreshTimes; }
            set { _currentRefreshTimes = value; }
        }
        /// <summary>
        /// Kept in wire order. Like itemList in RpPlayerItemList, it is never null and grows on
        /// each read into the same object.
        /// </summary>
        private readonly List<BlackMarketItem> _items = new List<BlackMarketItem>();
        [ProtoMember(3, Name = "items", DataFormat = DataFormat.Default)]
        public List<BlackMarketItem> items
        {
            get { return _items; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Draws times from the lucky draw pond type.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqDrawLucky")]
    public class RqDrawLucky : IExtensible
    {
        private RqData _rqData;
        [ProtoMember(1, IsRequired = true, Name = "rqData", DataFormat = DataFormat.Default)]
        public RqData rqData
        {
            get { return _rqData; }
            set { _rqData = value; }
        }
        private string _type = "";
        [ProtoMember(2, IsRequired = false, Name = "type", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// Signed and sent as a plain varint, so a negative times is encoded in ten bytes and
        /// nothing here rejects it.
        /// </summary>
        private int _times;
        [ProtoMember(3, IsRequired = false, Name = "times", DataFormat = DataFormat.TwosComplement)]
        public int times
        {
            get { return _times; }
            set { _times = value; }
        }
        /// <summary>
        /// False is the implicit default and is not written, so field 4 appears on the wire only
        /// when free is true.
        /// </summary>
        private bool _free;
        [ProtoMember(4, IsRequired = false, Name = "free", DataFormat = DataFormat.Default)]
        public bool free
        {
            get { return _free; }
            set { _free = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// What the last lucky draw gave.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpLuckyDrawPondInfoList")]
    public class RpLuckyDrawPondInfoList : IExtensible
    {
        /// <summary>
        /// Holds Reward entries in wire order; a reply with no entries gives an empty list, not
        /// null.
        /// </summary>
        private readonly List<Reward> _list = new List<Reward>();
        [ProtoMember(1, Name = "list", DataFormat = DataFormat.Default)]
        public List<Reward> list
        {
            get { return _list; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
