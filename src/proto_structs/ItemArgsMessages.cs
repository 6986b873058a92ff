/*
 * Defines the argument payloads for item use, one protobuf-net contract per kind of item effect.
 * Each holds only the targets that effect needs: a job, a city, a position, a player or a march
 * team, while EmptyItemArgs holds none. These classes share no base type or discriminating tag, so
 * their bytes do not say which class they hold, and the decoder must choose the class from
 * context. Empty strings and zero numbers are left off the wire, so a field that was never sent
 * decodes to the same initial value. As elsewhere, unknown fields are kept in each extension
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Argument of a speed-up item (RqUseItem.args): the job to speed up.
    /// </summary>
    [Serializable, ProtoContract(Name = "SpeedUpItemArgs")]
    public class SpeedUpItemArgs : IExtensible
    {
        /// <summary>
        /// Empty by default and not written when empty, so the decoder cannot tell an empty job id
        /// from a missing one.
        /// </summary>
        private string _jobId = "";
        [ProtoMember(1, IsRequired = false, Name = "jobId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string jobId
        {
            get { return _jobId; }
            set { _jobId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Argument of the outer city rebuild item: which outer city, rebuilt as which type.
    /// </summary>
    [Serializable, ProtoContract(Name = "RebuildSatelliteCityItemArgs")]
    public class RebuildSatelliteCityItemArgs : IExtensible
    {
        /// <summary>
        /// Tag 1 of three. The city, position and type travel together in one message, but each is
        /// optional on its own.
        /// </summary>
        private string _cityId = "";
        [ProtoMember(1, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        /// <summary>
        /// Signed position with plain varint. Position 0 and an absent field both decode as 0, and
        /// a negative position would take ten bytes.
        /// </summary>
        private int _satelliteCityPos;
        [ProtoMember(2, IsRequired = false, Name = "satelliteCityPos", DataFormat = DataFormat.TwosComplement)]
        public int satelliteCityPos
        {
            get { return _satelliteCityPos; }
            set { _satelliteCityPos = value; }
        }
        /// <summary>
        /// Carried as the varint of the enum's underlying number at tag 3. The field has no
        /// initializer, so it starts at the enum's default until set or decoded.
        /// </summary>
        private SatelliteCityType _satelliteCityType;
        [ProtoMember(3, IsRequired = false, Name = "satelliteCityType", DataFormat = DataFormat.Default)]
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
    /// Argument of the city relocation item: where to.
    /// </summary>
    [Serializable, ProtoContract(Name = "RelocateItemArgs")]
    public class RelocateItemArgs : IExtensible
    {
        private string _cityId = "";
        [ProtoMember(1, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string cityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }
        /// <summary>
        /// Target x at tag 2 and y at tag 3, each its own varint. Sending (0, 12) writes only tag
        /// 3, and the receiver reads x back as 0.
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
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Argument of the random relocation item.
    /// </summary>
    [Serializable, ProtoContract(Name = "RandomLocateItemArgs")]
    public class RandomLocateItemArgs : IExtensible
    {
        /// <summary>
        /// Names only the city; unlike RelocateItemArgs there is no position field.
        /// </summary>
        private string _cityId = "";
        [ProtoMember(1, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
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
    /// Argument of the alliance relocation item: next to which member.
    /// </summary>
    [Serializable, ProtoContract(Name = "AllianceMoveCityItemArgs")]
    public class AllianceMoveCityItemArgs : IExtensible
    {
        /// <summary>
        /// The single target is a player id string; it is not written when empty.
        /// </summary>
        private string _playerId = "";
        [ProtoMember(1, IsRequired = false, Name = "playerId", DataFormat = DataFormat.Default)]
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
    /// Argument of a city shield item.
    /// </summary>
    [Serializable, ProtoContract(Name = "DefenseItemArgs")]
    public class DefenseItemArgs : IExtensible
    {
        /// <summary>
        /// Identical in shape to ResourceItemArgs and RandomLocateItemArgs, a lone city id at tag
        /// 1, so their encoded bytes are indistinguishable.
        /// </summary>
        private string _cityId = "";
        [ProtoMember(1, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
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
    /// Argument of a resource item.
    /// </summary>
    [Serializable, ProtoContract(Name = "ResourceItemArgs")]
    public class ResourceItemArgs : IExtensible
    {
        private string _cityId = "";
        [ProtoMember(1, IsRequired = false, Name = "cityId", DataFormat = DataFormat.Default)]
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
    /// Argument of the march recall item.
    /// </summary>
    [Serializable, ProtoContract(Name = "RecallMarchItemArgs")]
    public class RecallMarchItemArgs : IExtensible
    {
        /// <summary>
        /// Empty by default; a recall without a team id encodes to zero bytes.
        /// </summary>
        private string _marchTeamId = "";
        [ProtoMember(1, IsRequired = false, Name = "marchTeamId", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string marchTeamId
        {
            get { return _marchTeamId; }
            set { _marchTeamId = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Argument of items that need none.
    /// </summary>
    [Serializable, ProtoContract(Name = "EmptyItemArgs")]
    public class EmptyItemArgs : IExtensible
    {
        /// <summary>
        /// With no ProtoMember fields, an instance encodes to zero bytes, and decoding any input
        /// only fills the extension object with whatever fields it finds.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
