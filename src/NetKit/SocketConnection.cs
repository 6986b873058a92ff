/*
 * Runs a TCP client on a dedicated worker thread, which connects and then loops every 10 ms,
 * polling for readable data and writable space. Received bytes are appended to a RecvBuffer, from
 * which the caller pulls SocketData frames with RecvSocketData. Outgoing frames enter a SendBuffer
 * either directly through SendSocketData or from the two public message queues, which the worker
 * drains on each pass. Both the caller (through Close and Interrupt) and the worker change State,
 * each change is logged as an (old, new) pair that GetStateFlow hands out and clears, and the loop
 * stops once State leaves Connected.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System;
using System.IO;
using DamienG.Security.Cryptography;
using Newtonsoft.Json;
using System.Text;

namespace NetKit
{
    public class SocketConnection
    {
        #region Public Fields
        /// <summary>
        /// The worker reads this on every loop iteration; volatile means a value set by Close or
        /// Interrupt on another thread is seen there.
        /// </summary>
        volatile SocketConnectionState _state;
        /// <summary>
        /// Set only when a SocketException is caught, either while connecting or inside the loop.
        /// </summary>
        SocketError _error;
        #endregion

        #region Private Fields
        Thread _worker;
        string ip;
        int port;
        #endregion

        #region Public Properties
        /// <summary>
        /// The worker locks each queue while draining it, so code enqueueing from another thread
        /// must lock the same queue object for that lock to protect anything.
        /// </summary>
        public Queue<PBMsg> pb_send_ = new Queue<PBMsg>();
        public Queue<PBMsg> json_send_ = new Queue<PBMsg>();
        /// <summary>
        /// Returns the recorded transitions in order and empties the list, or null when none
        /// happened since the last call. For example, Connect followed by a successful connect
        /// yields (previous, Connecting) and then (Connecting, Connected).
        /// </summary>
        public KeyValuePair<SocketConnectionState, SocketConnectionState>[] GetStateFlow() 
        {
            lock (stateChangeEvts)
            {
                if (stateChangeEvts.Count <= 0)
                {
                    return null;
                }
                KeyValuePair<SocketConnectionState, SocketConnectionState>[] ret = stateChangeEvts.ToArray();
                stateChangeEvts.Clear();
                return ret;
            }                        
        }
        List<KeyValuePair<SocketConnectionState, SocketConnectionState>> stateChangeEvts = new List<KeyValuePair<SocketConnectionState, SocketConnectionState>>();
        /// <summary>
        /// Socket连接状态
        /// </summary>
        public SocketConnectionState State
        {
            get { return _state; }
            // Every assignment records a pair, even when the new value equals the old one.
            private set
            {
                var oldState = _state;
                _state = value;
                lock (stateChangeEvts)
                {                    
                    stateChangeEvts.Add(new KeyValuePair<SocketConnectionState, SocketConnectionState>(oldState, _state));
                }
            }
        }

        /// <summary>
        /// Socket错误类型.此值小于等于0表示没有错误
        /// 此值仅在State==SocketConnectState.Interrupt是有意义
        /// </summary>
        public SocketError SocketError
        {
            get { return _error; }
        }
        #endregion

        #region Buffer
        /// <summary>
        /// Each Receive reads at most 256 bytes; the inner loop keeps reading while the socket
        /// stays readable.
        /// </summary>
        byte[] _recvBytes = new byte[256];
        //from app to net
        SendBuffer _sendBuf = new SendBuffer();
        //from net to app
        RecvBuffer _recvBuf = new RecvBuffer();
        #endregion

        #region Public Methods
        /// <summary>
        /// 异步连接到服务器
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="port">端口</param>
        public void Connect(string ip, int port)
        {
            // Only stores the endpoint and starts the worker. The connect itself happens on the
            // worker thread, and its outcome shows up in State, which is set to Connecting before
            // the thread starts.
            this.ip = ip;
            this.port = port;
            State = SocketConnectionState.Connecting;
            _worker = new Thread(Worker);
            _worker.Start();
        }

        /// <summary>
        /// 异步关闭Socket
        /// </summary>
        public void Close()
        {
            // Only requests the close: the worker leaves its loop on seeing a state other than
            // Connected, shuts the socket down, and then sets Closed.
            State = SocketConnectionState.Closing;
        }

        public void Interrupt()
        {
            // Ends the worker loop like Close does, but the worker then leaves the state at
            // Interrupt instead of switching it to Closed.
            State = SocketConnectionState.Interrupt;
        }

        public void SendSocketData(SocketData sockData)
        {
            // SendBuffer locks internally, so this may be called from any thread. It throws when
            // the frame would overflow the 1 MB buffer.
            _sendBuf.Write(sockData);
        }

        public SocketData RecvSocketData()
        {
            // Each call extracts at most one frame, so call it repeatedly to drain several.
            return _recvBuf.Read();
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// Runs on the worker thread on every pass. All protobuf messages are framed before any
        /// JSON ones, and JSON messages are serialized with Newtonsoft to UTF-8 with version 0.
        /// </summary>
        void UpdateSendBuf()
        {
            lock (pb_send_)
            {
                while (pb_send_.Count > 0)
                {
                    var msg = pb_send_.Dequeue();
                    var pb = SocketMgr.ConvertToSocketData(msg);
                    _sendBuf.Write(pb);
                }
            }
            lock (json_send_)
            {
                while (json_send_.Count > 0)
                {
                    var msg = json_send_.Dequeue();
                    var json = new SocketData();
                    json.handleId = msg.handle_id_;
                    json.version = 0;
                    var msgTxt = JsonConvert.SerializeObject(msg.obj_);
                    json.data = Encoding.UTF8.GetBytes(msgTxt);
                    _sendBuf.Write(json);
                }
            }
        }
        public void Worker()
        {
            // ip must be a literal IPv4 address: Parse runs before the try block, and the socket
            // is InterNetwork.
            IPAddress ipAddress = IPAddress.Parse(ip);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // With DontLinger, Close discards unsent data instead of waiting for it. NoDelay
            // disables Nagle so small frames go out immediately.
            // Same as the DontLinger option, set through SO_LINGER, which every platform supports.
            sock.LingerState = new LingerOption(false, 0);
            sock.NoDelay = true;
            sock.SendBufferSize = 1024 * 32;
            sock.SendTimeout = 10000; //10秒超时
            // In blocking mode, Connect waits until it succeeds or fails, while Poll decides when
            // reads and writes happen inside the loop.
            sock.Blocking = true;

            try
            {
                sock.Connect(remoteEP);
                if (sock.Connected)
                {
                    // If Close or Interrupt ran while connecting, their state is kept, so the loop
                    // below is skipped.
                    if (State == SocketConnectionState.Connecting)
                        State = SocketConnectionState.Connected;
                }
                else
                {
                    State = SocketConnectionState.Interrupt;
                    DebugLogger.LogError("# Connect Error");
                }
            }
            catch (SocketException ex)
            {
                _error = ex.SocketErrorCode;
                State = SocketConnectionState.Interrupt;
            }
            catch (System.Exception)
            {
                State = SocketConnectionState.Interrupt;
            }

            while (State == SocketConnectionState.Connected)
            {
                try
                {
                    // Poll waits 10 microseconds, which keeps each pass short. A readable socket
                    // that returns 0 bytes means the peer has closed.
                    while (sock.Poll(10, SelectMode.SelectRead))
                    {
                        int recvSize = 0;
                        SocketError errCode = SocketError.Success;
                        recvSize = sock.Receive(_recvBytes, 0, _recvBytes.Length, SocketFlags.None, out errCode);
                        if (errCode == SocketError.Success && recvSize > 0)
                        {
                            //将接收到的信息通过信号的方式传送给主线程
                            _recvBuf.Write(_recvBytes, recvSize);
                        }
                        else if (errCode == SocketError.Success && recvSize == 0)
                        {
                            // Returns directly, which skips the shutdown block below and leaves
                            // State at Interrupt.
                            sock.Close();
                            State = SocketConnectionState.Interrupt;
                            return;
                        }
                        else if ((int)errCode == 10035 || (int)errCode == 997 || (int)errCode == 10055)
                        {
                            continue;
                        }
                        else
                        {
                            // Any other error throws into the catch below, which sets Interrupt,
                            // so the loop ends after the sleep.
                            throw (new System.Exception(
                                "Socket Receive " + recvSize + " bytes, SocketError " + errCode));
                        }
                    }
                    // Queued messages move into the send buffer only once nothing is left to read.
                    this.UpdateSendBuf();                                       
                    if (sock.Poll(10, SelectMode.SelectWrite))
                    {
                        // Read takes the whole accumulated buffer at once and resets it, so frames
                        // written in the meantime wait for the next pass.
                        byte[] wbuffer = _sendBuf.Read();
                        if (wbuffer != null && wbuffer.Length > 0)
                        {

                            int dataLen = wbuffer.Length;
                            int sendPos = 0;
                            // Send may accept only part of the data, so sendPos advances until the
                            // whole block is out; for example, 5000 bytes might go as 4096 and
                            // then 904.
                            while (sendPos < dataLen)
                            {
                                SocketError errCode = SocketError.Success;
                                int send = sock.Send(wbuffer, sendPos, dataLen - sendPos, SocketFlags.None, out errCode);
                                if (errCode == SocketError.Success && send > 0)
                                {
                                    sendPos += send;
                                }
                                else if ((int)errCode == 10035 || (int)errCode == 997 || (int)errCode == 10055)
                                {
                                    // A retryable code resends from the same position.
                                    continue;
                                }
                                else
                                {
                                    throw (new System.Exception(
                                        "Socket Send " + send + " bytes, SocketError " + errCode));
                                }
                            }
                        }
                    }
                }
                catch (SocketException ex)
                {
                    _error = ex.SocketErrorCode;
                    State = SocketConnectionState.Interrupt;
                }
                catch (System.Exception)
                {
                    State = SocketConnectionState.Interrupt;
                }
                Thread.Sleep(10);
            }
            // Reached after Close, Interrupt or a caught error; shutdown runs only if the socket
            // still reports a connection.
            try
            {
                if (sock.Connected)
                {
                    sock.Shutdown(SocketShutdown.Both);
                    sock.Close();
                }
            }
            catch (System.Exception ex)
            {
                DebugLogger.LogError(ex);
                State = SocketConnectionState.Interrupt;
            }
            // Interrupt is kept as the final state; any other state, including Closing, ends as
            // Closed.
            if (State != SocketConnectionState.Interrupt)
            {
                State = SocketConnectionState.Closed;
            }
        }
        #endregion
    }

    #region SocketData
    /// <summary>
    /// One frame: the payload bytes, a handle id, a version, and a CRC32 field that GetCRC fills.
    /// </summary>
    public class SocketData
    {
        public byte[] data;
        public short handleId;
        public byte version;
        public uint crc;
        public uint GetCRC()
        {
            crc = Crc32.Compute(data);
            return crc;
        }
        /// <summary>
        /// Recomputes the CRC of data, storing it in crc as a side effect, and compares it with the
        /// supplied value.
        /// </summary>
        public bool CheckCRC(uint uncheckedCrc)
        {
            GetCRC();
            return Crc32.Compute(data) == uncheckedCrc;
        }
    }
    /// <summary>
    /// Base for the send and receive buffers, each a fixed 1 MB array; buffer and dataLen are read
    /// and written only under syncObj.
    /// </summary>
    public abstract class SocketDataBuffer
    {

        #region Const
        protected const int BUF_LEN = 1048576; //1M
        #endregion

        #region Protected Fields
        /// <summary>
        /// 消息包体的总长度
        /// </summary>
        protected int dataLen = 0;
        #endregion

        #region Private Fields
        /// <summary>
        /// 线程锁
        /// </summary>
        protected object syncObj = new object();
        protected byte[] buffer = new byte[BUF_LEN];
        #endregion
        public virtual void Clear()
        {
            lock (syncObj)
            {
                dataLen = 0;
            }
        }
    }

    public class SendBuffer : SocketDataBuffer
    {
        public void Write(SocketData sockData)
        {
            lock (syncObj)
            {
                // A frame is rejected with an exception rather than partly written when its
                // payload plus 13 bytes would go past BUF_LEN. Wrap returns the new end offset.
                if (dataLen + sockData.data.Length + 13 > BUF_LEN)
                {
                    throw (new System.Exception("send buffer is full"));
                }
                var newDataLen = BytesWrapper.Wrap(buffer, dataLen, sockData);
                dataLen = newDataLen;
            }
        }
        /// <summary>
        /// Returns an empty array, not null, when nothing is buffered. The used region is zeroed
        /// before the length is reset.
        /// </summary>
        public byte[] Read()
        {
            lock (syncObj)
            {
                var retArray = new byte[dataLen];
                Array.Copy(buffer, retArray, dataLen);
                Array.Clear(buffer, 0, dataLen);
                dataLen = 0;
                return retArray;
            }
        }
    }

    public class RecvBuffer : SocketDataBuffer
    {
        /// <summary>
        /// Throws before copying when the bytes would overflow, so earlier data stays intact. On
        /// the worker thread this ends in Interrupt through the loop's catch.
        /// </summary>
        public void Write(byte[] data, int len)
        {
            lock (syncObj)
            {
                if (dataLen + len > BUF_LEN)
                {
                    throw new System.Exception("recv buffer is full");
                }
                Array.Copy(data, 0, buffer, dataLen, len);
                dataLen += len;
            }
        }
        /// <summary>
        /// Unwrap reports in headLen how many bytes it consumed, and zero leaves the buffer as it
        /// is. Otherwise the remaining bytes shift to the front: for example, 100 buffered with 30
        /// consumed leaves 70 starting at index 0.
        /// </summary>
        public SocketData Read()
        {
            lock (syncObj)
            {
                int headLen = 0;
                SocketData sockData = BytesWrapper.Unwrap(buffer, ref headLen, dataLen);
                if (headLen != 0)
                {
                    dataLen -= headLen;
                    Array.Copy(buffer, headLen, buffer, 0, Math.Min(dataLen, BUF_LEN - headLen));
                }
                return sockData;
            }
        }
    }
    #endregion
}
