/*
 * Unity component that owns one socket connection and one SocketRouter and tracks every request by
 * its sequence number. SendProto queues a request and, once queued, records callbacks, a timeout
 * counter, the send time and the request id under that number. Each frame Update reacts to
 * connection state changes, moves received frames into the router and dispatches them; RC and
 * ERROR messages then complete or fail the matching request. TimeoutChecker fails requests that
 * waited too long with a synthetic error. Init must run before the first Update, since Update
 * dispatches through _router unconditionally.
 */
using System;
using System.IO;
using NetKit;
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf.Meta;
using proto_structs;


public class SocketMgr : MonoBehaviour
{
    public delegate void ReceiveDelegate(common.ResponseId responseType, object baseVO);

    public delegate void SuccessCallback();

    public delegate void FailCallbak();

    /// <summary>
    /// Subscribes straight to the router's event, so subscribers hear every dispatched message; a
    /// later Init builds a new router and these subscriptions are lost.
    /// </summary>
    public event ReceiveDelegate ReceiveHandler
    {
        add { _router.ReceivedHandler += value; }
        remove { _router.ReceivedHandler -= value; }
    }

    /// <summary>
    /// Taken around timeoutCounters by TimeoutChecker and by the send path that adds counters.
    /// </summary>
    private object timeoutCountersLock = new object();

    //超时的时间设置30秒
    private const uint MAX_TIMEOUT = 30;
    /// <summary>
    /// All five maps are keyed by request sequence number. The first three are cleared by
    /// ClearCallbacks and ResetAllStatus; handleTimeStamps and requestSeqMap are emptied only by
    /// OnRC.
    /// </summary>
    private readonly Dictionary<uint, TimeoutCounter> timeoutCounters = new Dictionary<uint, TimeoutCounter>();
    private readonly Dictionary<uint, SuccessCallback> successCallbacks = new Dictionary<uint, SuccessCallback>();
    private readonly Dictionary<uint, FailCallbak> failCallbacks = new Dictionary<uint, FailCallbak>();
    private readonly Dictionary<uint, common.RequestId> requestSeqMap = new Dictionary<uint, common.RequestId>();
    private readonly Dictionary<uint, ulong> handleTimeStamps = new Dictionary<uint, ulong>();

    public const byte VERSION = 0; //protocol version

    class TimeoutCounter
    {
        /// <summary>
        /// Ticks of TimeoutChecker since the request was queued. With one tick per second and the
        /// test count &gt; MAX_TIMEOUT, a request fails on the 31st tick, about 31 seconds after
        /// sending.
        /// </summary>
        public uint count;
        public common.RequestId requestId;
    }

    private SocketConnection _conn;

    private SocketRouter _router;

    public SocketConnectionState State
    {
        get
        {
            if (_conn == null)
            {
                return SocketConnectionState.UnInit;
            }
            else
            {
                return _conn.State;
            }
        }
    }

    /// <summary>
    /// Builds a fresh router, so listeners added before this call are gone. CancelInvoke first
    /// stops repeats left by an earlier Init so timers are not doubled; the heartbeat then fires at
    /// once and every 180 seconds, the timeout check every second.
    /// </summary>
    public void Init()
    {
        _router = new SocketRouter();
        _router.AddListener(common.ResponseId.RE, OnRE);
        _router.AddListener(common.ResponseId.RC, OnRC);
        _router.AddListener(common.ResponseId.ERROR, OnError);

        this.CancelInvoke();
        this.InvokeRepeating("SocketHeartBeat", 0.0f, 180.0f);
        this.InvokeRepeating("TimeoutChecker", 0.0f, 1.0f);
    }

    /// <summary>
    /// Sent without mask or callbacks; HEART_BEAT is in the bootstrap set so it goes out before a
    /// session exists, and SendProto gives it no timeout counter.
    /// </summary>
    void SocketHeartBeat()
    {
        if (_conn != null && _conn.State == SocketConnectionState.Connected)
        {
            var baseVO = RequestVO.CreateEmpty();
            SendProto(common.RequestId.HEART_BEAT, baseVO.seqNum, baseVO, false, null, null);
        }
    }

    /// <summary>
    /// Only on resume of a logged-in, connected client: the connection is marked interrupted, the
    /// mask is hidden, and each request still holding a success callback is completed as if its RC
    /// had arrived.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause &&
            _conn != null &&
            _conn.State == SocketConnectionState.Connected &&
            App.ProxyMgr != null &&
            App.ProxyMgr.LoginProxy != null &&
            App.ProxyMgr.LoginProxy.LoginSuccessful)
        {
            //设置状态为断开连接
            _conn.Interrupt();
            App.GUIMgr.ShowScreenLoading(false);
            FakeReceivedAllRCs();
        }
    }

    SocketConnectionState preState = SocketConnectionState.UnInit;
    SocketConnectionState lastHandledState = SocketConnectionState.UnInit;

    //核心Update,每帧调用
    protected void Update()
    {
        KeyValuePair<SocketConnectionState, SocketConnectionState>[] stateFlow = _conn != null ? _conn.GetStateFlow() : null;
        if (stateFlow != null)
        {
            foreach (var item in stateFlow)
            {
                var from = item.Key;
                var to = item.Value;
                // This return leaves Update entirely, so on such a frame neither received frames
                // nor queued messages are processed.
                if (to == lastHandledState)
                {
                    return;
                }
                lastHandledState = to;
                if (to == SocketConnectionState.Interrupt)
                {
                    // Dropping the session and all pending callbacks and counters means no
                    // callback registered before the drop runs later. A failure while still
                    // connecting is reported as ConnectFailed, any other drop as ConnectionLost.
                    sessionAvailable = false;
                    ResetAllStatus();
                    if (from == SocketConnectionState.Connecting)
                    {
                        App.EventMgr.Post(EventId.ConnectFailed);
                    }
                    else
                    {
                        App.EventMgr.Post(EventId.ConnectionLost);
                    }
                }
                else if (to == SocketConnectionState.Connected)
                {
                    App.EventMgr.Post(EventId.ConnectSuccess);
                }
            }
        }

        // Reads until the connection yields no frame; Dispatch below runs even when disconnected,
        // so messages already queued are still delivered.
        while (_conn != null && _conn.State == SocketConnectionState.Connected)
        {
            var sockData = _conn.RecvSocketData();
            if (sockData == null)
            {
                break;
            }
            _router.Enqueue(sockData);
        }

        _router.Dispatch();
    }

    private void OnApplicationQuit()
    {
        Close();
    }

    void ResetAllStatus()
    {
        successCallbacks.Clear();
        failCallbacks.Clear();
        timeoutCounters.Clear();
    }

    /// <summary>
    /// False until set through SessionAvailable and reset on every Interrupt; while false only the
    /// bootstrap requests below may be sent.
    /// </summary>
    private bool sessionAvailable = false;

    private static readonly HashSet<common.RequestId> bootstrapRequestIdSet = new HashSet<common.RequestId>()
    {
        common.RequestId.HEART_BEAT,
        common.RequestId.H_DEVICE_REG,
        common.RequestId.H_GET_ANNOUNCEMENT_LIST,
        common.RequestId.H_GET_REALM_LIST,
        common.RequestId.H_CAMP_STATUS_LIST,
        common.RequestId.H_USER_LOGIN,
        common.RequestId.H_CREATE_USER,
        common.RequestId.H_GET_CLIENT_RANDOM_KEY,
    };

    public bool SessionAvailable
    {
        get { return sessionAvailable; }
        set { sessionAvailable = value; }
    }

    /// <summary>
    /// In IsFTEFakeFode mode nothing is sent and the request counts as sent at once. Otherwise a
    /// request is silently dropped when not connected, or when the session is unavailable and the
    /// id is not a bootstrap one; onSendOK then never runs, so no mask, counter or callback is
    /// recorded and neither callback ever fires.
    /// </summary>
    void SendProtoImp(common.RequestId requestType, object baseVO, Action onSendOK)
    {
        if (AppEnv.IsFTEFakeFode)
        {
            App.EventMgr.Post(EventId.SocketRequest, requestType);
            onSendOK();
            return;
        }

        if (_conn == null || _conn.State != SocketConnectionState.Connected)
        {
            return;
        }
        if (!sessionAvailable && !bootstrapRequestIdSet.Contains(requestType))
        {
            return;
        }

        PBMsg pbMsg = new PBMsg();
        pbMsg.handle_id_ = (short)requestType;
        pbMsg.obj_ = baseVO;
        // Any other code using pb_send_ must lock the same queue object.
        lock (_conn.pb_send_)
        {
            _conn.pb_send_.Enqueue(pbMsg);
        }

        onSendOK();
    }

    /// <summary>
    /// Encodes a queued request into a frame carrying the request id and VERSION, posting
    /// SocketRequest as it goes.
    /// </summary>
    public static SocketData ConvertToSocketData(PBMsg pb)
    {
        common.RequestId requestId = (common.RequestId) pb.handle_id_;
        object vo = pb.obj_;

        App.EventMgr.Post(EventId.SocketRequest, requestId);

        SocketData sockData = new SocketData();
        sockData.handleId = (short) requestId;
        sockData.version = VERSION;

        // If protobuf-net cannot serialize the object's type, the error is logged and data is left
        // unassigned.
        if (RuntimeTypeModel.Default.CanSerialize(vo.GetType()))
        {
            using (MemoryStream ms = new MemoryStream())
            {
                RuntimeTypeModel.Default.Serialize(ms, vo);
                var data = ms.ToArray();
                sockData.data = data;
            }
        }
        else
        {
            DebugLogger.LogError("Can not serialize object to proto: " + requestId);
        }

        return sockData;
    }

    public void Connect(string ip, int port)
    {
        _conn = new SocketConnection();
        _conn.Connect(ip, port);
    }

    /// <summary>
    /// 关闭连接，结束线程.
    /// </summary>
    public void Close()
    {
        // Nulling _conn makes State report UnInit and keeps Update and TimeoutChecker away from
        // the connection.
        if (_conn != null)
        {
            _conn.Close();
            _conn = null;
        }
    }

    public void AddListener(common.ResponseId responseType, Action<object> responseCallback)
    {
        _router.AddListener(responseType, responseCallback);
    }

    public void RmListener(common.ResponseId responseType, Action<object> responseCallback)
    {
        _router.RmListener(responseType, responseCallback);
    }

    // Forms some proxies call with: the ids as plain numbers, or the message type named as a type
    // argument. They only forward to the forms above.
    public void AddListener(int responseType, Action<object> responseCallback)
    {
        AddListener((common.ResponseId)responseType, responseCallback);
    }

    public void AddListener(uint responseType, Action<object> responseCallback)
    {
        AddListener((common.ResponseId)responseType, responseCallback);
    }

    public void RmListener(int responseType, Action<object> responseCallback)
    {
        RmListener((common.ResponseId)responseType, responseCallback);
    }

    public void RmListener(uint responseType, Action<object> responseCallback)
    {
        RmListener((common.ResponseId)responseType, responseCallback);
    }

    public void SendProto(int requestType, uint seqNum, object baseVO, bool showMask = true,
        SuccessCallback successCallback = null, FailCallbak failCallback = null)
    {
        SendProto((common.RequestId)requestType, seqNum, baseVO, showMask, successCallback, failCallback);
    }

    public void SendProto(uint requestType, uint seqNum, object baseVO, bool showMask = true,
        SuccessCallback successCallback = null, FailCallbak failCallback = null)
    {
        SendProto((common.RequestId)requestType, seqNum, baseVO, showMask, successCallback, failCallback);
    }

    public void SendProto<T>(common.RequestId requestType, uint seqNum, T baseVO, bool showMask = true,
        SuccessCallback successCallback = null, FailCallbak failCallback = null)
    {
        SendProto(requestType, seqNum, (object)baseVO, showMask, successCallback, failCallback);
    }


    //客户端socket超时的处理
    void TimeoutChecker()
    {
        // With no connection the counters are not advanced, so timeouts pause.
        if (_conn == null)
        {
            return;
        }
        lock (timeoutCountersLock)
        {
            //记录已经timeout的响应in-request序列
            var removedTimeoutMap = new List<Tupple<uint, common.RequestId>>();
            // Expired entries are only collected in this loop because OnError and ClearCallbacks
            // remove them from timeoutCounters, which cannot happen while foreach walks it.
            foreach (var timeoutCounter in timeoutCounters)
            {
                //增加计数
                timeoutCounters[timeoutCounter.Key].count++;
                if (timeoutCounters[timeoutCounter.Key].count > MAX_TIMEOUT)
                {
                    var removedTimeout = new Tupple<uint, common.RequestId>();
                    removedTimeout.Item1 = timeoutCounter.Key;
                    removedTimeout.Item2 = timeoutCounter.Value.requestId;
                    Debug.LogError(timeoutCounter.Value.requestId + " TimeOut SeqNum = " + timeoutCounter.Key);
                    removedTimeoutMap.Add(removedTimeout);
                }
            }
            foreach (var removedTimeout in removedTimeoutMap)
            {
                //发送error通知
                RpError errorVO = new RpError();
                // A synthetic error carrying only the sequence number goes through OnError, so the
                // request fails as if the server had sent ERROR: fail callback, hidden mask,
                // RpErrorReceived posted.
                errorVO.seqNum = removedTimeout.Item1;
                OnError(errorVO);
                ClearCallbacks(removedTimeout.Item1);
            }

            // Posted once per tick however many requests expired.
            if(removedTimeoutMap.Count > 0)
                App.EventMgr.Post(EventId.Timeout);
        }
    }

    /// <summary>
    /// Keys are copied first because OnRC removes entries from successCallbacks. Only requests with
    /// a success callback are completed.
    /// </summary>
    public void FakeReceivedAllRCs()
    {
        var sns = new List<uint>();
        foreach (var pair in successCallbacks)
        {
            sns.Add(pair.Key);
        }

        foreach (var sn in sns)
        {
            var rc = new RpRC();
            rc.seqNum = sn;
            OnRC(rc);
        }
    }

    public void FakeDispatch(common.ResponseId responseId, object protoVo)
    {
        _router.FakeDispatch(responseId, protoVo);
    }

    /// <summary>
    /// With showMask the callbacks are wrapped to hide the mask first; they are then never null and
    /// get registered even when the caller passes none, so the mask is cleared on RC or error.
    /// Without the mask, null callbacks are not registered.
    /// </summary>
    public void SendProto(common.RequestId requestType,
        uint seqNum,
        object baseVO,
        bool showMask = true,
        SuccessCallback successCallback = null,
        FailCallbak failCallback = null)
    {
        SuccessCallback success;
        FailCallbak fail;
        if (showMask)
        {
            success = delegate
            {
                if (showMask)
                {
                    App.GUIMgr.ShowScreenLoading(false);
                }
                if (successCallback != null) successCallback();
            };
            fail = delegate
            {
                if (showMask)
                {
                    App.GUIMgr.ShowScreenLoading(false);
                }
                if (failCallback != null) failCallback();
            };
        }
        else
        {
            success = successCallback;
            fail = failCallback;
        }

        // Runs only once the request is queued. Dictionary.Add throws if seqNum is already
        // pending, so each in-flight request needs its own number. Example: seqNum 7 with the mask
        // registers success, fail and a counter under 7; an RC for 7 runs success and clears all
        // three.
        Action onSendOK = delegate
        {
            if (success != null)
            {
                successCallbacks.Add(seqNum, success);
            }
            if (fail != null)
            {
                failCallbacks.Add(seqNum, fail);
            }
            if (requestType != common.RequestId.HEART_BEAT && !AppEnv.IsFTEFakeFode)
            {
                lock (timeoutCountersLock)
                {
                    TimeoutCounter counter = new TimeoutCounter();
                    counter.requestId = requestType;
                    timeoutCounters.Add(seqNum, counter);
                }
            }
            if (showMask)
            {
                App.GUIMgr.ShowScreenLoading(true);
            }


            handleTimeStamps.Add(seqNum, Utils.UnixTimeMS);
            requestSeqMap.Add(seqNum, requestType);
        };
        SendProtoImp(requestType, baseVO, onSendOK);
    }

    /// <summary>
    /// Latency is the current time minus the send time: sent at 1000 ms, answered at 1250 ms gives
    /// a 250 ms sample under the request id's name. The fail callback is dropped unused.
    /// </summary>
    void OnRC(object vo)
    {
        var rc = vo as RpRC;

        Utils.Assert(handleTimeStamps.ContainsKey(rc.seqNum), string.Empty);
        Utils.Assert(requestSeqMap.ContainsKey(rc.seqNum), string.Empty);

        ulong elapsedMs = Utils.UnixTimeMS - handleTimeStamps[rc.seqNum];
        common.RequestId requestId = requestSeqMap[rc.seqNum];
        App.StatisticsMgr.AddRequestSample(new string[] {requestId.ToString(), "Requests"}, elapsedMs);
        handleTimeStamps.Remove(rc.seqNum);
        requestSeqMap.Remove(rc.seqNum);

        // success
        if (successCallbacks.ContainsKey(rc.seqNum))
        {
            successCallbacks[rc.seqNum]();
        }

        ClearCallbacks(rc.seqNum);
    }

    /// <summary>
    /// Registered so RE messages have a listener; it does nothing with them.
    /// </summary>
    void OnRE(object vo)
    {
    }

    void ClearCallbacks(uint seqNum)
    {
        if (successCallbacks.ContainsKey(seqNum))
        {
            successCallbacks.Remove(seqNum);
        }
        if (failCallbacks.ContainsKey(seqNum))
        {
            failCallbacks.Remove(seqNum);
        }
        if (timeoutCounters.ContainsKey(seqNum))
        {
            timeoutCounters.Remove(seqNum);
        }
    }

    /// <summary>
    /// Also called by TimeoutChecker with a synthetic error. The mask is hidden even for requests
    /// sent without it.
    /// </summary>
    void OnError(object vo)
    {
        var rs = vo as RpError;
        App.GUIMgr.ShowScreenLoading(false);
        if (failCallbacks.ContainsKey(rs.seqNum))
        {
            failCallbacks[rs.seqNum]();
        }
        ClearCallbacks(rs.seqNum);
        App.EventMgr.Post(EventId.RpErrorReceived, rs);
    }
}
