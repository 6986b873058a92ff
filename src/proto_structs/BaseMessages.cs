/*
 * Defines the protobuf-net contracts that every exchange shares. RqData holds the sequence number
 * a client puts into each request. RpData, RpRC, RpRE and RpError carry a sequence number back, so
 * a reply can be matched to the request that produced it. Each class writes its members as
 * numbered protobuf fields and implements IExtensible, so unknown fields survive a read followed
 * by a write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace proto_structs
{
    /// <summary>
    /// Carried as field 1 (rqData) of every request; seqNum pairs the request with its RC/ERROR reply. Sent alone for requests with no arguments.
    /// </summary>
    [Serializable, ProtoContract(Name = "RqData")]
    public class RqData : IExtensible
    {
        /// <summary>
        /// TwosComplement writes this as a plain varint: a seqNum of 300 takes two bytes, and the
        /// whole uint range fits in at most five bytes.
        /// </summary>
        private uint _seqNum;
        [ProtoMember(1, IsRequired = false, Name = "seqNum", DataFormat = DataFormat.TwosComplement)]
        public uint seqNum
        {
            get { return _seqNum; }
            set { _seqNum = value; }
        }
        /// <summary>
        /// Holds protobuf fields this contract does not declare. GetExtensionObject creates the
        /// holder only when createIfMissing is true, so a message read without unknown fields keeps
        /// this null.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Carried as field 1 (rpData) of some responses.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpData")]
    public class RpData : IExtensible
    {
        /// <summary>
        /// Uses the same encoding as RqData.seqNum, so a reply is paired with its request by
        /// comparing the two uint values directly.
        /// </summary>
        private uint _seqNum;
        [ProtoMember(1, IsRequired = false, Name = "seqNum", DataFormat = DataFormat.TwosComplement)]
        public uint seqNum
        {
            get { return _seqNum; }
            set { _seqNum = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Request completed: the server handled the request numbered seqNum.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpRC")]
    public class RpRC : IExtensible
    {
        /// <summary>
        /// Matched against the seqNum the client sent in RqData to tell which request the server
        /// finished.
        /// </summary>
        private uint _seqNum;
        [ProtoMember(1, IsRequired = false, Name = "seqNum", DataFormat = DataFormat.TwosComplement)]
        public uint seqNum
        {
            get { return _seqNum; }
            set { _seqNum = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// Request echo, sent by the server with the seqNum it received.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpRE")]
    public class RpRE : IExtensible
    {
        private uint _seqNum;
        [ProtoMember(1, IsRequired = false, Name = "seqNum", DataFormat = DataFormat.TwosComplement)]
        public uint seqNum
        {
            get { return _seqNum; }
            set { _seqNum = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    /// <summary>
    /// The request numbered seqNum failed; errorId is a common.ErrorId.
    /// </summary>
    [Serializable, ProtoContract(Name = "RpError")]
    public class RpError : IExtensible
    {
        private uint _seqNum;
        [ProtoMember(1, IsRequired = false, Name = "seqNum", DataFormat = DataFormat.TwosComplement)]
        public uint seqNum
        {
            get { return _seqNum; }
            set { _seqNum = value; }
        }
        /// <summary>
        /// This is a signed int written as TwosComplement rather than ZigZag. A negative id such as
        /// -1 therefore costs ten bytes on the wire, while 5 costs one byte.
        /// </summary>
        private int _errorId;
        [ProtoMember(2, IsRequired = false, Name = "errorId", DataFormat = DataFormat.TwosComplement)]
        public int errorId
        {
            get { return _errorId; }
            set { _errorId = value; }
        }
        /// <summary>
        /// Starts as a non-null string that matches its DefaultValue. protobuf-net can then leave
        /// the field off while it keeps that initial value, and a reply without the field reads
        /// back that same value instead of null.
        /// </summary>
        private string _message = "";
        [ProtoMember(3, IsRequired = false, Name = "message", DataFormat = DataFormat.Default)]
        [DefaultValue("")]
        public string message
        {
            get { return _message; }
            set { _message = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
