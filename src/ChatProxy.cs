/*
 * Keeps the client's chat history and channel filter. Messages pushed by the server reach
 * OnChatMsgReceived, pass a duplicate check, and are stored by AddMsg under a running integer id,
 * while each channel's queue holds those ids oldest first. allMsg and channelMsg must stay in
 * step, because GetMsgByChannel looks up every queued id in allMsg. The filter is a bit mask over
 * ChannelSave that is kept in PlayerPrefs and changed through SetChannelFilter; both a run of
 * evictions and a filter change post ChatFilterUpdated. DoInit creates the stores, so it must run
 * before the other members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using daldemex = proto_structs;

public class ChatProxy : Proxy
{
    /// <summary>
    /// PlayerPrefs key under which the filter mask is stored.
    /// </summary>
    private const string CHANNEL_FILTER = "CHANNEL_FILTER";
    /// <summary>
    /// Per-channel cap: once a queue holds this many ids, each new message in that channel evicts
    /// the channel's oldest one.
    /// </summary>
    private const int MAX_MSG_EACH_CHANNEL = 500;
    /// <summary>
    /// Number of evictions after which ChatFilterUpdated is posted and the count restarts.
    /// </summary>
    private const int RELOAD_COUNTER_GAP = 50;

    private Dictionary<int, daldemex.RpChatMessage> allMsg;
    private Dictionary<daldemex.ChatChannelType, Queue<int>> channelMsg;
    /// <summary>
    /// Next id to hand out. It only grows, and the clear methods do not reset it, so ids stay
    /// unique for the proxy's life.
    /// </summary>
    private int msgIndex = 1;
    /// <summary>
    /// Bit mask of ChannelSave values. The default 7 is 1|2|4, so all three channels are set.
    /// </summary>
    private int channelFilter = 7;
    private int reloadCounter;

    public ChatProxy()
    {
    }

    public override void DoInit()
    {
        // The stores are created before the listener is added, so a pushed message never finds
        // them null.
        InitAllMsg();
        InitChannelFilter();
        App.SocketMgr.AddListener(common.ResponseId.CHAT_MSG, OnChatMsgReceived);
    }

    public override void DoDestroy()
    {
        App.SocketMgr.RmListener(common.ResponseId.CHAT_MSG, OnChatMsgReceived);
    }

    private void InitAllMsg()
    {
        allMsg = new Dictionary<int, daldemex.RpChatMessage>();
        channelMsg = new Dictionary<daldemex.ChatChannelType, Queue<int>>();
        InitChannelMsgDic();
    }

    private void InitChannelMsgDic()
    {
        // Only these three channels get a queue up front; any other type gets one lazily in
        // AddMsg.
        channelMsg.Add(daldemex.ChatChannelType.CH_REALM, new Queue<int>());
        channelMsg.Add(daldemex.ChatChannelType.CH_CAMP, new Queue<int>());
        channelMsg.Add(daldemex.ChatChannelType.CH_ALLIANCE, new Queue<int>());
    }

    private void InitChannelFilter()
    {
        // A saved mask wins; on first run the default is written so later reads find the key.
        if (PlayerPrefs.HasKey(CHANNEL_FILTER))
        {
            channelFilter = PlayerPrefs.GetInt(CHANNEL_FILTER);
        }
        else
        {
            PlayerPrefs.SetInt(CHANNEL_FILTER, channelFilter);
        }
    }

    /// <summary>
    /// Two messages count as the same when both send time and sender id match, checked by a linear
    /// scan over every stored message.
    /// </summary>
    private bool CheckMsgDuplicate(daldemex.RpChatMessage msg)
    {
        foreach (KeyValuePair<int, daldemex.RpChatMessage> item in allMsg)
        {
            if (item.Value.sendAt == msg.sendAt && item.Value.playerId == msg.playerId)
                return true;
        }
        return false;
    }

    private void AddMsg(daldemex.RpChatMessage msg)
    {
        if (CheckMsgDuplicate(msg))
            return;

        daldemex.ChatChannelType t = msg.chatChannelType;
        if (!channelMsg.ContainsKey(t))
            channelMsg.Add(t, new Queue<int>());
        int deleteI = -1;
        // With 500 ids queued for a channel, the 501st message drops that channel's oldest id from
        // both stores and counts one eviction. The 550th message brings the count to 50, posts the
        // event and resets it.
        if (channelMsg[t].Count >= MAX_MSG_EACH_CHANNEL)
        {
            deleteI = channelMsg[t].Dequeue();
            allMsg.Remove(deleteI);
            reloadCounter++;
            if (reloadCounter >= RELOAD_COUNTER_GAP)
            {
                App.EventMgr.Post(EventId.ChatFilterUpdated, null);
                reloadCounter = 0;
            }
        }

        // The message is stored and queued under the current id before the counter moves on, so
        // the id equals the value OnChatMsgReceived read beforehand.
        allMsg.Add(msgIndex, msg);
        channelMsg[t].Enqueue(msgIndex);
        msgIndex++;
    }

    /// <summary>
    /// Bit values used in the filter mask. Member names must match the toggle object names that
    /// ChatSettingMediator parses.
    /// </summary>
    public enum ChannelSave
    {
        CH_REALM = 1,
        CH_CAMP = 2,
        CH_ALLIANCE = 4,
    }

    public Dictionary<int, daldemex.RpChatMessage> GetAllMsg()
    {
        // Copies the dictionary, so callers can change the result without touching the store; the
        // message objects themselves are shared.
        Dictionary<int, daldemex.RpChatMessage> d = new Dictionary<int, daldemex.RpChatMessage>(allMsg);
        return d;
    }

    /// <summary>
    /// Returns the channel's messages in queue order, oldest first, or an empty list for a channel
    /// that has no queue.
    /// </summary>
    public List<daldemex.RpChatMessage> GetMsgByChannel(daldemex.ChatChannelType t)
    {
        List<daldemex.RpChatMessage> msgList = new List<daldemex.RpChatMessage>();
        if (!channelMsg.ContainsKey(t))
            return msgList;
        foreach (int i in channelMsg[t])
        {
            msgList.Add(allMsg[i]);
        }
        return msgList;
    }

    public int GetChannelFilter()
    {
        return channelFilter;
    }

    public bool IsChannelFiltered(ChannelSave cs)
    {
        // True when the channel's bit is set. With mask 5, CH_REALM (1) and CH_ALLIANCE (4) give
        // true and CH_CAMP (2) gives false.
        return (channelFilter & (int)cs) > 0;
    }

    /// <summary>
    /// Any int is accepted and stored as is; the change is saved to PlayerPrefs and announced
    /// through ChatFilterUpdated.
    /// </summary>
    public void SetChannelFilter(int newFilter)
    {
        channelFilter = newFilter;
        PlayerPrefs.SetInt(CHANNEL_FILTER, newFilter);
        App.EventMgr.Post(EventId.ChatFilterUpdated, null);
    }

    public void ClearAllMsgs()
    {
        allMsg.Clear();
        channelMsg.Clear();
        InitChannelMsgDic();
    }

    public void ClearMsgsByChannel(daldemex.ChatChannelType type)
    {
        // The keys are copied first because removing entries while enumerating the dictionary
        // itself would throw.
        List<int> toRemove = new List<int>(allMsg.Keys);
        foreach (int i in toRemove)
        {
            if (allMsg[i].chatChannelType == type)
            {
                allMsg.Remove(i);
            }
        }
        channelMsg[type].Clear();
    }

    public void SendMessage(daldemex.ChatChannelType t, string msg,
        Action<daldemex.RpChatMessage> beforeSendCallback,
        Action successCallback = null, Action failCallback = null)
    {
        // The channel string is the player's realm id, camp type or alliance id, chosen by channel
        // type. An alliance message without an alliance, or any other type, is logged and dropped
        // before anything is built or sent.
        string channel = string.Empty;
        daldemex.RpPlayer player = App.ProxyMgr.PlayerProxy.player;
        switch (t)
        {
            case daldemex.ChatChannelType.CH_REALM:
                channel = player.realmId.ToString();
                break;
            case daldemex.ChatChannelType.CH_CAMP:
                channel = player.campType.ToString();
                break;
            case daldemex.ChatChannelType.CH_ALLIANCE:
                if (!string.IsNullOrEmpty(player.allianceId))
                {
                    channel = player.allianceId.ToString();
                }
                else
                {
                    Debug.LogError("You are not in any alliance.");
                    return;
                }
                break;
            default:
                Debug.LogError("You cannot speak here.");
                return;
        }

        daldemex.RqChat rqPData = RequestVO.Create<daldemex.RqChat>();
        rqPData.channelType = t;
        rqPData.channel = channel;
        rqPData.msg = msg;
        rqPData.msgType = daldemex.ChatMsgType.TEXT;

        // Local copy of the outgoing message, filled from the player and, when the player is in an
        // alliance, from the alliance info. This method does not store it.
        daldemex.RpChatMessage newMsg = new daldemex.RpChatMessage();
        newMsg.chatChannelType = t;
        newMsg.chatMessage = msg;
        newMsg.chatChannel = channel;
        newMsg.msgType = daldemex.ChatMsgType.TEXT;
        newMsg.system = false;
        newMsg.sendAt = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        newMsg.playerId = player.id;
        newMsg.playerInfo = new daldemex.RpPlayerInfo();
        newMsg.playerInfo.playerIcon = player.icon;
        newMsg.playerInfo.playerName = player.name;
        newMsg.playerInfo.camp = player.campType;
        if (!string.IsNullOrEmpty(player.allianceId))
        {
            newMsg.playerInfo.allianceId = player.allianceId;
            daldemex.AllianceInfo ali = App.ProxyMgr.AllianceProxy.allianceInfo;
            newMsg.playerInfo.allianceName = ali.name;
            newMsg.playerInfo.allianceTag = ali.tag;
            newMsg.playerInfo.allianceFlag = ali.flag;
        }
        // Handed to the caller before the request goes out. It is invoked without a null check, so
        // callers must pass one.
        beforeSendCallback(newMsg);

        App.SocketMgr.SendProto(common.RequestId.H_PUT_CHAT_MSG, rqPData.rqData.seqNum,
            rqPData, false,
            () =>
            {
                if (successCallback != null)
                    successCallback();
            },
            () =>
            {
                if (failCallback != null)
                    failCallback();
            });
    }

    private void OnChatMsgReceived(object rp)
    {
        daldemex.RpChatMessage serverMsg = rp as daldemex.RpChatMessage;
        // Item1 is read before AddMsg runs, so it is the id the message is stored under.
        Tupple<int, daldemex.RpChatMessage> param = new Tupple<int, daldemex.RpChatMessage>();
        param.Item1 = msgIndex;
        param.Item2 = serverMsg;
        // A failed cast or a duplicate is ignored without posting any event.
        if (serverMsg != null && !CheckMsgDuplicate(serverMsg))
        {
            AddMsg(serverMsg);
            App.EventMgr.Post(EventId.ChatMsgReceived, param);
        }
    }
}
