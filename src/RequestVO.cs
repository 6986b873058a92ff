/*
 * Builds request objects stamped with sequence numbers from a shared static counter that starts at
 * 10.
 */
using System;
using System.Reflection;

/// <summary>
/// 对应meta协议中的request结构
/// </summary>
public class RequestVO
{
    const string SeqNumName = "seqNum";
    //rqDataName in meta
    const string RqDataName = "rqData";

    public uint SeqNum;

    public static uint gSeqNum = 10;

    /// <summary>
    /// Finds a public property named rqData on T through reflection and, if it exists, fills it
    /// with a new RqData carrying the next number. Otherwise it logs an error and returns T without
    /// one, leaving the counter unchanged.
    /// </summary>
    public static T Create<T>() where T : new()
    {
        var newRequest = new T();
        var newRqData = new proto_structs.RqData();

        var reqPropInfo = typeof(T).GetProperty(RqDataName);
        if (reqPropInfo != null)
        {
            newRqData.seqNum = gSeqNum;
            reqPropInfo.SetValue(newRequest, newRqData, null);
            gSeqNum++;
        }
        else
        {
            DebugLogger.LogError("# Type " + typeof(T) + " must contains a public field " + RqDataName);
        }
        return newRequest;
    }

    /// <summary>
    /// Uses the same counter as Create; for example, if the first Create takes 10, this then
    /// returns 11.
    /// </summary>
    public static proto_structs.RqData CreateEmpty()
    {
        var newRqData = new proto_structs.RqData();
        newRqData.seqNum = gSeqNum;
        ++gSeqNum;
        return newRqData;
    }
}
