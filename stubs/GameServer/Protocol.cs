// Game server stand-in: the wire side of the game socket. Frames are the client's own (NetKit.BytesWrapper),
// bodies are protobuf-net messages of src/proto_structs: a request's handle is its common.RequestId, a reply's
// handle its common.ResponseId, and the reply type for each ResponseId is the one the client's SocketRouter maps.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using common;
	using NetKit;
	using ProtoBuf.Meta;
	using proto_structs;

	public static class Protocol
	{
		// The message type each request is sent as (read from the client's SendProto calls).
		static readonly Dictionary<RequestId, Type> s_RequestTypes = new Dictionary<RequestId, Type>
		{
			{ RequestId.HEART_BEAT, typeof(RqData) },
			{ RequestId.H_GET_CLIENT_RANDOM_KEY, typeof(RqData) },
			{ RequestId.H_DEVICE_REG, typeof(RqDeviceReg) },
			{ RequestId.H_GET_ANNOUNCEMENT_LIST, typeof(RqData) },
			{ RequestId.H_GET_REALM_LIST, typeof(RqData) },
			{ RequestId.H_CAMP_STATUS_LIST, typeof(RqGetCampStatusList) },
			{ RequestId.H_CREATE_USER, typeof(RqCreateUser) },
			{ RequestId.H_USER_LOGIN, typeof(RqUserLogin) },
			{ RequestId.H_CREATE_LOADING_LOG, typeof(RqLoadingLog) },
			{ RequestId.H_PUT_REGISTER_SDK, typeof(RqSDkRegister) },
			{ RequestId.H_GET_TRIGGER_FTE, typeof(RqData) },
			{ RequestId.H_SET_TRIGGER_FTE, typeof(RqTriggerFteLog) },

			{ RequestId.H_PUT_UPGRADE_BUILDING, typeof(RqBuilding) },
			{ RequestId.H_INSTANCE_UPGRADE_BUILDING, typeof(RqBuilding) },
			{ RequestId.H_GATHER_RES, typeof(RqBuilding) },
			{ RequestId.H_GATHER_RES_ALL, typeof(RqBuilding) },
			{ RequestId.H_PUT_INSTNANT_JOB, typeof(RqInstantJob) },
			{ RequestId.H_UNIT_LIST, typeof(RqCity) },
			{ RequestId.H_TRAIN_UNIT, typeof(RqTraining) },
			{ RequestId.H_INSTANCE_TRAIN_UNIT, typeof(RqTraining) },
			{ RequestId.H_DISSMISS_UNIT, typeof(RqDismissUnit) },
			{ RequestId.H_RESEARCH_LIST, typeof(RqResearch) },
			{ RequestId.H_UPGRADE_RESEARCH, typeof(RqResearch) },
			{ RequestId.H_INSTANT_RESEARCH, typeof(RqResearch) },

			{ RequestId.H_GENERAL_LIST, typeof(RqCity) },
			{ RequestId.H_GET_PLAYER_ITEM_LIST, typeof(RqData) },
			{ RequestId.H_USE_ITEM, typeof(RqUseItem) },
			{ RequestId.H_BUY_ITEM, typeof(RqBuyItem) },
			{ RequestId.H_BUY_AND_USE_ITEM, typeof(RqUseItem) },
			{ RequestId.H_PUT_CLAIM_QUEST, typeof(RqClaimQuest) },
			{ RequestId.H_GET_MAIL_LIST, typeof(RqGetMailList) },
			{ RequestId.H_GET_ENERGY_BUY_TIMES, typeof(RqData) },
			{ RequestId.H_GET_BOOKMARK_LIST, typeof(RqData) },
			{ RequestId.H_PUT_FAKE_PAYMENT, typeof(RqFakePayment) },
			{ RequestId.H_PUT_CLAIME_GOLDMINE, typeof(RqClaimeGoldMine) },
			{ RequestId.H_PUT_CLAIME_FIRST_RECHARGE_GIFT, typeof(RqData) },
		};

		static Dictionary<ResponseId, Type> s_ResponseTypes;

		public static Type RequestType(RequestId id)
		{
			Type t;
			return s_RequestTypes.TryGetValue(id, out t) ? t : null;
		}

		// The client's own table (SocketRouter._protoTypeMap), so a reply can't be sent as a type the client won't decode.
		public static Type ResponseType(ResponseId id)
		{
			if (s_ResponseTypes == null)
			{
				var router = new SocketRouter();
				FieldInfo f = typeof(SocketRouter).GetField("_protoTypeMap", BindingFlags.NonPublic | BindingFlags.Instance);
				s_ResponseTypes = new Dictionary<ResponseId, Type>((Dictionary<ResponseId, Type>)f.GetValue(router));
			}
			Type t;
			return s_ResponseTypes.TryGetValue(id, out t) ? t : null;
		}

		public static object Decode(Type type, byte[] body)
		{
			using (var ms = new MemoryStream(body ?? new byte[0]))
				return RuntimeTypeModel.Default.Deserialize(ms, null, type);
		}

		public static byte[] Encode(object msg)
		{
			using (var ms = new MemoryStream())
			{
				RuntimeTypeModel.Default.Serialize(ms, msg);
				return ms.ToArray();
			}
		}

		// One frame on the wire, written by the client's framing code.
		public static byte[] Frame(short handle, byte[] body)
		{
			var sd = new SocketData { handleId = handle, version = 0, data = body };
			var buf = new byte[BytesWrapper.HEAD_LEN + body.Length];
			int end = BytesWrapper.Wrap(buf, 0, sd);
			if (end != buf.Length) Array.Resize(ref buf, end);
			return buf;
		}

		// The request's sequence number, read from the raw body: field 1 is either the seqNum itself (a bare RqData)
		// or the embedded rqData, whose field 1 is the seqNum.
		public static uint SeqNum(byte[] body)
		{
			if (body == null || body.Length == 0) return 0;
			int pos = 0;
			while (pos < body.Length)
			{
				ulong key = Varint(body, ref pos);
				int field = (int)(key >> 3), wire = (int)(key & 7);
				if (field == 1 && wire == 0) return (uint)Varint(body, ref pos);
				if (field == 1 && wire == 2)
				{
					int len = (int)Varint(body, ref pos);
					var inner = new byte[Math.Min(len, body.Length - pos)];
					Array.Copy(body, pos, inner, 0, inner.Length);
					return SeqNum(inner);
				}
				if (!Skip(body, ref pos, wire)) return 0;
			}
			return 0;
		}

		static bool Skip(byte[] b, ref int pos, int wire)
		{
			switch (wire)
			{
				case 0: Varint(b, ref pos); return true;
				case 1: pos += 8; return true;
				case 2: int len = (int)Varint(b, ref pos); pos += len; return true;
				case 5: pos += 4; return true;
				default: return false;
			}
		}

		static ulong Varint(byte[] b, ref int pos)
		{
			ulong v = 0;
			int shift = 0;
			while (pos < b.Length)
			{
				byte x = b[pos++];
				v |= (ulong)(x & 0x7f) << shift;
				if ((x & 0x80) == 0) break;
				shift += 7;
			}
			return v;
		}
	}
}
