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

			{ RequestId.H_UPGRADE_GENERAL, typeof(RqGeneral) },
			{ RequestId.H_PUT_ENHANCE_GENERAL, typeof(RqGeneral) },
			{ RequestId.H_PUT_ENVOLE_GENERAL, typeof(RqGeneral) },
			{ RequestId.H_PUT_UPGRADE_GENERAL_SKILL, typeof(RqUpgradeGeneralSkill) },
			{ RequestId.H_PUT_REBORN_GENERAL, typeof(RqGeneral) },
			{ RequestId.H_GET_GENERAL_SKILL_POINT_BUYTIMES, typeof(RqData) },
			{ RequestId.H_PUT_BUY_GENERAL_SKILL_POINT, typeof(RqData) },
			{ RequestId.H_PUT_COMPOSITE_GENERAL, typeof(RqCompositeGeneral) },
			{ RequestId.H_PUT_DECOMPOSITE_GENERAL, typeof(RqDeCompositeGeneral) },
			{ RequestId.H_GET_BLACKMARKET_ITEMS, typeof(RqData) },
			{ RequestId.H_PUT_BLACKMARKET_BUY_ITEMS, typeof(RqBuyBlackMarketItems) },
			{ RequestId.H_PUT_BLACKMARKET_REFRESH_ITEMS, typeof(RqRefreshBlackMarketItems) },
			{ RequestId.H_CREATE_MARCH_TEAM, typeof(RqCreateMarchTeam) },
			{ RequestId.H_UPDATE_MARCH_TEAM, typeof(RqUpdateMarchTeam) },
			{ RequestId.H_DISMISS_GENERAL_IN_MARCH_TEAM, typeof(RqDismissGeneralInMarchTeam) },
			{ RequestId.H_UPDATE_MARCH_TEAM_OPERATION, typeof(RqUpdateMarchTeamOperation) },

			{ RequestId.H_GENERAL_LIST, typeof(RqCity) },
			{ RequestId.H_GET_PLAYER_ITEM_LIST, typeof(RqData) },
			{ RequestId.H_USE_ITEM, typeof(RqUseItem) },
			{ RequestId.H_BUY_ITEM, typeof(RqBuyItem) },
			{ RequestId.H_BUY_AND_USE_ITEM, typeof(RqUseItem) },
			{ RequestId.H_PUT_CLAIM_QUEST, typeof(RqClaimQuest) },
			{ RequestId.H_GET_MAIL_LIST, typeof(RqGetMailList) },
			{ RequestId.H_GET_MAIL_CONTENT, typeof(RqGetMailContent) },
			{ RequestId.H_GET_REPORT_CONTENT, typeof(RqGetReportContent) },
			{ RequestId.H_BULK_UPDATE_MAILS, typeof(RqBulkUpdateMails) },
			{ RequestId.H_SEND_PLAYER_MESSAGE, typeof(RqSendPlayerMail) },
			{ RequestId.H_PUT_CHAT_MSG, typeof(RqChat) },
			{ RequestId.H_GET_ENERGY_BUY_TIMES, typeof(RqData) },
			{ RequestId.H_PUT_BUY_ENERGY_TIMES, typeof(RqBuyEnergyTimes) },
			{ RequestId.H_GET_PLAYER_DETAIL_INFO, typeof(RqGetPlayerDetailInfo) },
			{ RequestId.H_GET_PLAYER_SIMPLE_INFO, typeof(RqGetPlayerDetailInfo) },
			{ RequestId.H_PLAYER_INFO_OPERATION, typeof(RqPlayerInfoOperation) },
			{ RequestId.H_GET_USE_CDKEY, typeof(RqUseCDKey) },
			{ RequestId.H_PUT_UPGRADE_FEATS_LEVEL, typeof(RqData) },
			{ RequestId.H_GET_FEATS_AWARD, typeof(RqData) },
			{ RequestId.H_GET_RANK_LIST, typeof(RqRankList) },
			{ RequestId.H_GET_TOURNAMENT_SUMMARY, typeof(RqTournamentSummary) },
			{ RequestId.H_GET_TOURNAMENT_PLAYER_RANK_LIST, typeof(RqTournamentPlayerRankList) },
			{ RequestId.H_GET_TOURNAMENT_ALLIANCE_RANK_LIST, typeof(RqTournamentAllianceRankList) },
			{ RequestId.H_GET_TOURNAMENT_RANK_ALLIANCE_MEMBER, typeof(RqTournamentMemberRankList) },
			{ RequestId.H_GET_FFORTRESS_DETAILS, typeof(RqFFortressDetails) },
			{ RequestId.H_GET_FFORTRESS_LOG_LIST, typeof(RqFFortressLogList) },
			{ RequestId.H_GET_FRONTIER_FORTRESS_WARFARE_INFO, typeof(RqFrontierFortressWarfareInfo) },
			{ RequestId.H_GET_FRONTIER_FORTRESS_SCORE_INFO, typeof(RqData) },
			{ RequestId.H_POST_CLAIM_FRONTIER_FORTRESS_SCORE_REWARD, typeof(RqClaimFrontierFortressReward) },
			{ RequestId.H_POST_BUILD_SATELLITE_CITY, typeof(RqBuildSatelliteCity) },
			{ RequestId.H_ALLIANCE_LIST, typeof(RqAllianceList) },
			{ RequestId.H_ALLIANCE_INFO, typeof(RqData) },
			{ RequestId.H_CREATE_ALLIANCE, typeof(RqCreateAlliance) },
			{ RequestId.H_APPLY_ALLIANCE, typeof(RqApplyAlliance) },
			{ RequestId.H_LEAVE_ALLIANCE, typeof(RqData) },
			{ RequestId.H_ALLIANCE_DIARY_LIST, typeof(RqAllianceDiaryList) },
			{ RequestId.H_ALLIANCE_APPLICATION_LIST, typeof(RqAllianceApplicationList) },
			{ RequestId.H_ALLIANCE_APPLICATION_MANAGEMENT, typeof(RqAllianceApplicationManagement) },
			{ RequestId.H_ALLIANCE_MEMBER_LIST, typeof(RqAllianceMemberList) },
			{ RequestId.H_ALLIANCE_MEMBER_MANAGEMENT, typeof(RqAllianceMemberManagement) },
			{ RequestId.H_ALLIANCE_MANAGEMENT, typeof(RqAllianceManagement) },
			{ RequestId.H_GET_ALLIANCE_MEMBERS_SHORTCUT, typeof(RqAllianceMembersShortcut) },
			{ RequestId.H_GET_ALLIANCE_RAID_LIST, typeof(RqAllianceRaidList) },
			{ RequestId.H_GET_ALLIANCE_RAID_HISTORY_LIST, typeof(RqAllianceRaidHistoryList) },
			{ RequestId.H_GET_ALLIANCE_HELP, typeof(RqData) },
			{ RequestId.H_PUT_DO_ALLIANCE_HELP, typeof(RqData) },
			{ RequestId.H_POST_ALLIANCE_DONATE, typeof(RqDonate) },
			{ RequestId.H_GET_ALLIANCE_PLAYER_DONATE_POINTS, typeof(RqDonatePoints) },
			{ RequestId.H_GET_ALLIANCE_DONATE_LIST, typeof(RqDonateList) },
			{ RequestId.H_GET_ALLIANCE_WARE_BUY_TIMES, typeof(RqData) },
			{ RequestId.H_PUT_BUY_ALLIANCE_WARE, typeof(RqBuyAllianceWare) },
			{ RequestId.H_GET_BOOKMARK_LIST, typeof(RqData) },
			{ RequestId.H_GET_MAP, typeof(RqMap) },
			{ RequestId.H_CREATE_BOOKMARK, typeof(RqBookmark) },
			{ RequestId.H_UPDATE_BOOKMARK, typeof(RqBookmark) },
			{ RequestId.H_DELETE_BOOKMARK, typeof(RqBookmark) },
			{ RequestId.H_POST_ATTACK_MARCH, typeof(RqAttackMarch) },
			{ RequestId.H_POST_MINING_MARCH, typeof(RqMiningMarch) },
			{ RequestId.H_PUT_REINFORCE_MARCH, typeof(RqReinforceMarch) },
			{ RequestId.H_CREATE_FRONTIER_FORTRESS_MARCH, typeof(RqFrontierFortressMarch) },
			{ RequestId.H_RECALL_MARCH_TEAM, typeof(RqRecallMarchTeam) },
			{ RequestId.H_PUT_TRANSPORT_MARCH, typeof(RqTransportMarch) },
			{ RequestId.H_PUT_SWEEP_MONSTER, typeof(RqSweepMonster) },
			{ RequestId.H_GET_SPY_INFO, typeof(RqSpy) },
			{ RequestId.H_PUT_CREATE_CITYWAR_TILE_MARCH, typeof(RqCityWarMarch) },
			{ RequestId.H_PUT_CREATE_CITYWAR_BUFF_MARCH, typeof(RqCityWarMarch) },
			{ RequestId.H_GET_TILE_DETAILS_INFO, typeof(RqTile) },
			{ RequestId.H_GET_BATTLE_INFO, typeof(RqBattle) },
			{ RequestId.H_GET_REINFORCE_TEAMS, typeof(RqData) },
			{ RequestId.H_GET_PLAYER_FORTRESS_LEVEL, typeof(RqGetPlayerFortressLevel) },
			{ RequestId.H_PUT_FAKE_PAYMENT, typeof(RqFakePayment) },
			{ RequestId.H_PUT_CLAIME_GOLDMINE, typeof(RqClaimeGoldMine) },
			{ RequestId.H_PUT_CLAIME_FIRST_RECHARGE_GIFT, typeof(RqData) },
			{ RequestId.H_GET_ACTIVITY_QUEST_LIST, typeof(RqData) },
			{ RequestId.H_PUT_CLAIM_ACTIVITY_QUEST, typeof(RqClaimActivityQuest) },
			{ RequestId.H_REFRESH_DAILY_KINGDOM_QUEST, typeof(RqRefreshDailyKingdomQuest) },
			{ RequestId.H_TAKE_DAILY_KINGDOM_QUEST, typeof(RqDailyKingdomQuestOperation) },
			{ RequestId.H_CLAIM_DAILY_KINGDOM_QUEST, typeof(RqDailyKingdomQuestOperation) },
			{ RequestId.H_CLAIM_DAILY_KINGDOM_QUEST_REWARD, typeof(RqClaimDailyKingdomQuestReward) },
			{ RequestId.H_CLAIM_DAILY_QUEST, typeof(RqClaimDailyQuest) },
			{ RequestId.H_GET_ACC_REWARDS, typeof(RqData) },
			{ RequestId.H_CLAIM_ACC_REWARD, typeof(RqData) },
			{ RequestId.H_CLAIM_UPGRADE_LEVEL_QUEST, typeof(RqClaimUpgradeLevelQuest) },
			{ RequestId.H_POST_ACTIVATE_GROWTH_FUND, typeof(RqData) },
			{ RequestId.H_POST_CLAIM_GROWTH_FUND_QUEST, typeof(RqClaimGrowthFundQuest) },
			{ RequestId.H_PUT_CLAIM_SUMRECHARGE, typeof(RqClaimSumRecharge) },
			{ RequestId.H_POST_CLAIM_CONTINUOUS_RECHARGE_QUEST, typeof(RqClaimContinuousQuest) },
			{ RequestId.H_DRAW_LUCKY, typeof(RqDrawLucky) },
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
