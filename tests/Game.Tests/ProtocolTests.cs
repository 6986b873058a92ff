/*
 * Checks the client's SocketMgr end to end over a loopback TCP socket. A background task plays the
 * server: it reads the client's frames with BytesWrapper, skips heartbeats, answers the first
 * other request with one framed reply, and stays open until the client closes. The test connects,
 * sends a random-key request and waits for the reply to reach its listener. It then checks the
 * captured request's handle id, version and big-endian header.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using NetKit;
using proto_structs;
using ProtoBuf.Meta;
using UnityEngine;
using Xunit;

public class SocketTests
{
	/// <summary>
	/// The server end: reads frames with the client's framing, passes heartbeats, answers the first
	/// other request with one frame. rawFrame is that request's frame as it came over the wire.
	/// </summary>
	static SocketData ServeOne(TcpListener server, Func<SocketData, SocketData> answer, out byte[] rawFrame)
	{
		using (TcpClient client = server.AcceptTcpClient())
		{
			NetworkStream stream = client.GetStream();
			stream.ReadTimeout = 5000;
			var buf = new byte[4096];
			int len = 0;
			while (true)
			{
				int frameLen = 0;
				// Unwrap leaves frameLen at 0 while the buffer holds no whole frame, and more
				// bytes are then read after those already held.
				SocketData frame = BytesWrapper.Unwrap(buf, ref frameLen, len);
				if (frameLen == 0)
				{
					int n = stream.Read(buf, len, buf.Length - len);
					if (n <= 0)
						throw new IOException("client closed before a whole frame");
					len += n;
					continue;
				}
				rawFrame = new byte[frameLen];
				Array.Copy(buf, rawFrame, frameLen);
				// The consumed frame is shifted out, keeping any bytes of the next frame at the
				// buffer's start.
				Array.Copy(buf, frameLen, buf, 0, len - frameLen);
				len -= frameLen;
				// Heartbeats and frames that unwrap to null are consumed and skipped.
				if (frame == null || frame.handleId == (short)common.RequestId.HEART_BEAT)
					continue;

				var outBuf = new byte[4096];
				int outLen = BytesWrapper.Wrap(outBuf, 0, answer(frame));
				stream.Write(outBuf, 0, outLen);
				// Stay open until the client closes.
				while (stream.Read(buf, 0, buf.Length) > 0) { }
				return frame;
			}
		}
	}

	static byte[] Serialize(object vo)
	{
		using (var ms = new MemoryStream())
		{
			// Serialises with protobuf-net's default model, the same model the request is read
			// with.
			RuntimeTypeModel.Default.Serialize(ms, vo);
			return ms.ToArray();
		}
	}

	[Fact]
	public void RequestGoesOutFramedAndTheResponseReachesItsHandler()
	{
		// The EventMgr is created only if no earlier test has set one.
		if (App.EventMgr == null)
			App.EventMgr = new EventKit.EventMgr();
		var events = new EventLog(App.EventMgr, EventId.ConnectSuccess);
		// Port 0 lets the OS pick a free port, which is read back from LocalEndpoint when
		// connecting.
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		byte[] rawFrame = null;
		var serving = System.Threading.Tasks.Task.Run(() => ServeOne(server, rq =>
		{
			var rqData = (RqData)RuntimeTypeModel.Default.Deserialize(new MemoryStream(rq.data), null, typeof(RqData));
			// The reply echoes the request's seqNum, which the test checks came back.
			var reply = new RpRandomKey { rpData = new RpData { seqNum = rqData.seqNum }, key = 424242, nanoSecs = 5 };
			return new SocketData { handleId = (short)common.ResponseId.CLIENT_RANDOM_KEY, version = 0, data = Serialize(reply) };
		}, out rawFrame));

		var go = new GameObject("SocketMgrUnderTest");
		SocketMgr socket = go.AddComponent<SocketMgr>();
		try
		{
			socket.Init();
			RpRandomKey received = null;
			socket.AddListener(common.ResponseId.CLIENT_RANDOM_KEY, vo => received = (RpRandomKey)vo);

			socket.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
			Assert.True(TestEnv.FramesUntil(() => events.Has(EventId.ConnectSuccess) && socket.State == SocketConnectionState.Connected, 500, 5), "not connected");

			RqData rd = RequestVO.CreateEmpty();
			socket.SendProto(common.RequestId.H_GET_CLIENT_RANDOM_KEY, rd.seqNum, rd, false);
			Assert.True(TestEnv.FramesUntil(() => received != null, 1000, 5), "the response did not reach its handler");

			Assert.Equal(424242, received.key);
			Assert.Equal(rd.seqNum, received.rpData.seqNum);
			socket.Close();
			Assert.True(serving.Wait(5000));
			SocketData request = serving.Result;
			Assert.Equal((short)common.RequestId.H_GET_CLIENT_RANDOM_KEY, request.handleId);
			Assert.Equal(SocketMgr.VERSION, request.version);
			// The header is in network order: length of the rest of the frame, then the handle id.
			Assert.Equal(rawFrame.Length - 4, BinaryPrimitives.ReadInt32BigEndian(rawFrame));
			Assert.Equal((short)common.RequestId.H_GET_CLIENT_RANDOM_KEY, BinaryPrimitives.ReadInt16BigEndian(rawFrame.AsSpan(4)));
		}
		finally
		{
			// Close runs again in finally, so a failed assertion still releases the socket and the
			// listener.
			socket.Close();
			UnityEngine.Object.DestroyImmediate(go);
			events.Stop();
			server.Stop();
		}
	}
}
