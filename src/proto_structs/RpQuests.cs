/*
 * Defines two protobuf-net contracts for quest progress. The first pairs a quest id with a
 * completion count. The second holds an optional RpData, a repeated list of completed quest ids
 * and a repeated list of those ongoing quest entries.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace proto_structs {

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpOnGoingQuest")]
  public class RpOnGoingQuest : global::ProtoBuf.IExtensible {
    public RpOnGoingQuest() { }

    /// <summary>
    /// Both questId and completedCount are required unsigned varints, so a quest with a count of 0
    /// is still written with both values.
    /// </summary>
    private uint _questId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"questId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint questId {
      get { return _questId; }
      set { _questId = value; }
    }

    private uint _completedCount;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"completedCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint completedCount {
      get { return _completedCount; }
      set { _completedCount = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RpQuests")]
  public class RpQuests : global::ProtoBuf.IExtensible {
    public RpQuests() { }

    private RpData _rpData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"rpData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public RpData rpData {
      get { return _rpData; }
      set { _rpData = value; }
    }

    /// <summary>
    /// completedQuests is a repeated field of unsigned varints that is never null. Nothing here
    /// stops the same id from appearing twice or from also showing up among the ongoing quests.
    /// </summary>
    private readonly global::System.Collections.Generic.List<uint> _completedQuests = new global::System.Collections.Generic.List<uint>();
    [global::ProtoBuf.ProtoMember(2, Name = @"completedQuests", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<uint> completedQuests {
      get { return _completedQuests; }
    }

    /// <summary>
    /// Reading adds each ongoing entry to this list in wire order; an empty list writes nothing
    /// under tag 3.
    /// </summary>
    private readonly global::System.Collections.Generic.List<RpOnGoingQuest> _onGoingQuests = new global::System.Collections.Generic.List<RpOnGoingQuest>();
    [global::ProtoBuf.ProtoMember(3, Name = @"onGoingQuests", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<RpOnGoingQuest> onGoingQuests {
      get { return _onGoingQuests; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}

#endregion Designer generated code
