/*
 * Keeps a local SQLite cache of the current player's mails and reports and syncs it with the game
 * server over the socket layer. DoInit registers three response handlers, works out a per-player
 * database folder, and creates the messages table. List responses insert summary rows with an
 * empty content column. Content responses later fill that column with Base64-encoded protobuf.
 * Read, claim and delete actions send a request and also update the local rows right away without
 * waiting for the server. Paging, counting and unread queries then read only from this cache.
 * Every query closes the connection after it runs.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;
using System.Security.Cryptography;
using Mono.Data.Sqlite;
using System.Linq;
using System.Reflection;


public class MailProxy : Proxy
{
	public static Dictionary<string, MailProxy> _instances;

	/// <summary>
	/// Holds whatever DbInstance last returned. Every database call goes through DbInstance(), so
	/// it is fetched again each time.
	/// </summary>
	private DbAccess db;
	private string messageTableName = "messages";
	/// <summary>
	/// Prefixed to the file name in CreateDefaultDirectory. A different value points to a new
	/// database file, which then gets a fresh table and reset fetch times.
	/// </summary>
	string dbVersion = "v06_";
	private string dbName = "messageDb.sqdb";
	private string dbPath = string.Empty;
	private string dbDirPath = string.Empty;
	/// <summary>
	/// Page size used by SelectTotalMessageByTypeAndPage for both the page count and the LIMIT
	/// clause.
	/// </summary>
	private int numPerPage = 10;
	/// <summary>
	/// Scratch value overwritten by TotalMessageCount and UnreadMessageCount on each call. It
	/// carries no state between calls.
	/// </summary>
	private int totalMessageCount = 0;

	// mail
	public List<string> mailTypes = new List<string>(){// 邮件类型 :MailType
		Convert.ToInt32(MailType.PLAYER_MAIL).ToString(),
		Convert.ToInt32(MailType.SYSTEM_MAIL).ToString(),
	};

	// reports
	public List<string> reportTypes = new List<string>(){// 报告类型 MailType
		Convert.ToInt32(MailType.PVE_BATTLE_REPORT).ToString(),
		Convert.ToInt32(MailType.PVP_BATTLE_REPORT).ToString(),
		Convert.ToInt32(MailType.GATHER_REPORT).ToString(),
		Convert.ToInt32(MailType.TRANSPORT_REPORT).ToString(),
		Convert.ToInt32(MailType.REINFORCE).ToString(),
		Convert.ToInt32(MailType.SPY_MAIL).ToString(),
		Convert.ToInt32(MailType.SPYED_MAIL).ToString(),
	};

	// reports use to get tips on mainmenu
	public List<string> unreadReportHintTypes = new List<string>(){// 报告类型 MailType
		Convert.ToInt32(MailType.PVP_BATTLE_REPORT).ToString(),
		Convert.ToInt32(MailType.TRANSPORT_REPORT).ToString(),
		Convert.ToInt32(MailType.REINFORCE).ToString(),
		Convert.ToInt32(MailType.SPY_MAIL).ToString(),
		Convert.ToInt32(MailType.SPYED_MAIL).ToString(),
	};

	/// <summary>
	/// Copies an attachment into a Reward and casts quantity to uint.
	/// </summary>
	public static Reward GetRewardInfoByMailAttachment(MailAttachment mailInfo)
	{
		return new Reward() {
			num = (uint)mailInfo.quantity,
			name = mailInfo.name,
			type = mailInfo.type,
		};
	}


	/// <summary>
	/// Listeners are added first. SetDbDirPath must run before CreateDefaultDirectory, because the
	/// latter builds dbPath from dbDirPath. Tables are created last, once the folder exists.
	/// </summary>
	public override void DoInit()
	{
		App.SocketMgr.AddListener(common.ResponseId.MAIL_LIST, OnMailListUpdated);
		App.SocketMgr.AddListener(common.ResponseId.MAIL_CONTENT, OnMailContentUpdated);
		App.SocketMgr.AddListener(common.ResponseId.REPORT_CONTENT, OnReportContentUpdated);

		SetDbDirPath();
		// create directory if it doesn't exist
		CreateDefaultDirectory();

		//Create Tables
		CreateDefaultTables();
	}

	/// <summary>
	/// Removes exactly the three handlers DoInit added.
	/// </summary>
	public override void DoDestroy()
	{
		App.SocketMgr.RmListener(common.ResponseId.MAIL_LIST, OnMailListUpdated);
		App.SocketMgr.RmListener(common.ResponseId.MAIL_CONTENT, OnMailContentUpdated);
		App.SocketMgr.RmListener(common.ResponseId.REPORT_CONTENT, OnReportContentUpdated);
	}

	/// <summary>
	/// Builds a PlayerPrefs key from "lft", the player's realm and id, and the category's integer
	/// value, so each player and category keeps its own fetch time. With no player the key is plain
	/// "lft", shared by every category.
	/// </summary>
	public string lastFetchTimeKey(MailCategory mailCategory)
	{
		var key = "lft";
		var player = App.ProxyMgr.PlayerProxy.player;
		if (player != null) {
			key += player.realmId + player.id + Convert.ToInt32(mailCategory);
		}
		return key;
	}

	/// <summary>
	/// PlayerPrefs.GetInt gives 0 for a missing key. Ten is subtracted so the next fetch overlaps
	/// the last one slightly, and the result is clamped at 0. A stored 1000 asks for mail since
	/// 990, while a stored 5 or a missing key asks from 0.
	/// </summary>
	public UInt64 GetLastFetchTime(MailCategory mailCategory)
	{
		var result = PlayerPrefs.GetInt(lastFetchTimeKey(mailCategory)) - 10;
		if (result < 0) {
			result = 0;
		}
		return Convert.ToUInt64(result);
	}

	/// <summary>
	/// Stored as an int because PlayerPrefs only keeps 32-bit integers. CreateMessageTable sets
	/// this to 0 so a new database fetches everything.
	/// </summary>
	public void UpdateLastFetchTime(MailCategory mailCategory, UInt64 time)
	{
		PlayerPrefs.SetInt(lastFetchTimeKey(mailCategory), Convert.ToInt32(time));
	}

	/// <summary>
	/// Incremental fetch: the server gets only the last fetch time and the category.
	/// OnMailListUpdated inserts the reply and moves the fetch time forward.
	/// </summary>
	public void GetMailList(MailCategory category)
	{
		var rq = RequestVO.Create<RqGetMailList>();
		rq.lastFetchTime = GetLastFetchTime(category);
		rq.category = category;
		App.SocketMgr.SendProto(common.RequestId.H_GET_MAIL_LIST, rq.rqData.seqNum, rq);
	}

	/// <summary>
	/// The local row is marked read as soon as the request is sent, not when the content arrives.
	/// OnMailContentUpdated later stores the body.
	/// </summary>
	public void GetMailContent(string mailId)
	{
		var rq = RequestVO.Create<RqGetMailContent>();
		rq.reportNotificationId = mailId;
		App.SocketMgr.SendProto(common.RequestId.H_GET_MAIL_CONTENT, rq.rqData.seqNum, rq, true);

		// set mail to readed
		ReadMessage(mailId);
	}

	/// <summary>
	/// Same flow as GetMailContent, but the request id differs and the reply arrives through
	/// OnReportContentUpdated.
	/// </summary>
	public void GetReportContent(string mailId)
	{
		var rq = RequestVO.Create<RqGetReportContent>();
		rq.reportNotificationId = mailId;
		App.SocketMgr.SendProto(common.RequestId.H_GET_REPORT_CONTENT, rq.rqData.seqNum, rq, true);

		// set mail to readed
		ReadMessage(mailId);
	}

	/// <summary>
	/// Only sends the request. The local markAsFavor column is not changed here.
	/// </summary>
	public void MarkFavorMail(string mailId)
	{
		var rq = RequestVO.Create<RqBulkUpdateMails>();
		rq.operation = MailOperation.MARK_AS_FAVOR;
		rq.mailIds.AddRange(new string[] { mailId });
		App.SocketMgr.SendProto(common.RequestId.H_BULK_UPDATE_MAILS, rq.rqData.seqNum, rq, true);
	}

	/// <summary>
	/// Only mails not yet read are collected, and their in-memory readAt is set at once. If all are
	/// already read, nothing is sent and no event is posted.
	/// </summary>
	public void BulkReadMails(List<MailVo> mails)
	{
		List<string> unreadMailIds = new List<string>();
		foreach (MailVo mail in mails) {
			if (!mail.HasRead()) {
				unreadMailIds.Add(mail.id);
				mail.readAt = Utils.UnixTime;
			}
		}
		if (unreadMailIds.Count <= 0)
			return;

		var rq = RequestVO.Create<RqBulkUpdateMails>();
		rq.operation = MailOperation.READ_MAILS;
		rq.mailIds.AddRange(unreadMailIds);
		App.SocketMgr.SendProto(common.RequestId.H_BULK_UPDATE_MAILS, rq.rqData.seqNum, rq);

		// The same ids are marked read in the database, which uses server time rather than
		// Utils.UnixTime. After that, listeners are told through MailReaded.
		ReadMessage(unreadMailIds);
		App.EventMgr.Post(EventId.MailReaded, null);
	}

	/// <summary>
	/// Wraps a single id in an array so it goes through the bulk path.
	/// </summary>
	public void DeleteMail(string mailId, SocketMgr.SuccessCallback successCallback = null)
	{
		BulkDeleteMails(new string[] { mailId }, successCallback);
	}

	/// <summary>
	/// The server request and the local delete both happen right away. The optional callback only
	/// runs on server success, while the local rows are already gone.
	/// </summary>
	public void BulkDeleteMails(string[] mailIds, SocketMgr.SuccessCallback successCallback = null)
	{
		var rq = RequestVO.Create<RqBulkUpdateMails>();
		rq.operation = MailOperation.DELETE_MAILS;
		rq.mailIds.AddRange(mailIds);
		App.SocketMgr.SendProto(common.RequestId.H_BULK_UPDATE_MAILS, rq.rqData.seqNum, rq, true, successCallback);

		DeleteMessage(mailIds);

		// The id array is copied into a List for the MailDeleted event payload.
		var ids = new List<string>();
		ids.AddRange(mailIds);
		App.EventMgr.Post(EventId.MailDeleted, ids);
	}

	/// <summary>
	/// The in-memory mails and the local rows are marked claimed before the request goes out. The
	/// reward toasters are built only in the success callback.
	/// </summary>
	public void BulkClaimAttachments(List<MailVo> mails)
	{
		string[] mailIds = new string[mails.Count];
		for (int i = 0; i < mails.Count; i++) {
			mailIds[i] = mails[i].id;
			mails[i].attachmentClaimed = true;
		}

		var rq = RequestVO.Create<RqBulkUpdateMails>();
		rq.operation = MailOperation.CLAIM_ATTACHMENT;
		rq.mailIds.AddRange(mailIds);
		ClaimMessage(mailIds);
		// The callback reads mail.MailContent.attachments, so each mail passed in needs its
		// content already loaded.
		App.SocketMgr.SendProto(common.RequestId.H_BULK_UPDATE_MAILS, rq.rqData.seqNum, rq, true, () => {
			// summary glory and gold
			RewardToaster.MailAttachmentToasterInfo mailAttachmentToasterInfo = new RewardToaster.MailAttachmentToasterInfo();
			mailAttachmentToasterInfo.title = DI18n.T("toaster.claim_mail_reward");
			List<Reward> rewardList = new List<Reward>();
			List<string> generalNameList = new List<string>();
			for (int i=0; i<mails.Count; i++) {
				MailVo mail = mails[i];
				foreach (var att in mail.MailContent.attachments) {
					switch (att.type) {
					// Gold from all claimed mails is added into one total on the toaster instead
					// of one drop per attachment.
					case ItemType.ITEM_GOLD:
						mailAttachmentToasterInfo.goldReward += (int)att.quantity;
						break;

					case ItemType.ITEM_FOOD:
					case ItemType.ITEM_WOOD:
					case ItemType.ITEM_SILVER:
						// There is no icon in item. We need to use config to get icon when new item is added.
						break;
						
					case ItemType.ITEM_NORMAL:
					case ItemType.ITEM_GENERAL_FRAGMENTS:
						// Items and fragments with the same name and type are merged. For example,
						// two attachments of one item with quantities 3 and 2 become a single
						// Reward with num 5.
						Reward oldReward = rewardList.Find(obj => obj.name == att.name && obj.type == att.type);
						if (oldReward != null) {
							oldReward.num += (uint)att.quantity;
						} else {
							Reward rewardVO = new Reward();
							rewardVO.type = att.type;
							rewardVO.name = att.name;
							rewardVO.num = (uint)att.quantity;
							rewardList.Add(rewardVO);
						}
						break;
					case ItemType.ITEM_GENERAL:
						// rewardList only ever holds ITEM_NORMAL and ITEM_GENERAL_FRAGMENTS
						// entries, so this lookup finds nothing for a general. Each general
						// attachment adds its name, and each name gets its own toaster below.
						Reward generalReward = rewardList.Find(obj => obj.name == att.name && obj.type == att.type);
						if (generalReward == null) {
							generalNameList.Add(att.name);
						}
						break;
                    case ItemType.ITEM_GENERAL_EXPLOIT:
						// Exploit points go straight to a glory drop item with the count shown
						// under the icon.
						DropItemVO exploiteToasterInfo = RewardParse.GetGlory((uint)att.quantity, DropItemVO.DropStyle.CountBelowIcon);
						mailAttachmentToasterInfo.dropVOs.Add(exploiteToasterInfo);
						break;
					}
				}
			}
			// Merged rewards become drop items only after every mail has been scanned, so each
			// distinct item appears once.
			foreach(var it in rewardList) {
				DropItemVO rewardToasterInfo = RewardParse.GetDropItemInfo(it, DropItemVO.DropStyle.CountBelowIcon);
				mailAttachmentToasterInfo.dropVOs.Add(rewardToasterInfo);
			}

			// Only two ITEM drops are ordered against each other, by their config order. Any pair
			// with a non-item drop compares as equal.
			mailAttachmentToasterInfo.dropVOs.Sort((x, y) => {
				if (x.mDropType == DropItemVO.DropType.ITEM && y.mDropType == DropItemVO.DropType.ITEM) {
					return x.mItemInfo.order.CompareTo(y.mItemInfo.order);
				}
				return 0;
			});

			// Show attachments
			App.GUIMgr.ShowToaster(mailAttachmentToasterInfo);
			// The combined reward toaster is shown first, then one GainGeneralToaster per general
			// name gathered.
			for (int i = 0; i < generalNameList.Count; ++i){
				App.GUIMgr.ShowToaster(new GainGeneralToaster.GainGeneralToasterInfo(generalNameList[i]));
			}
		});
	}

	public void SendPlayerMail()
	{
		var rq = RequestVO.Create<RqSendPlayerMail>();
		rq.recipientId = "playerId";
		rq.recipientName = "playerNameWhenPlayerIdIsNull";
		rq.subject = "mailSubject";
		rq.content = "mailContent";
		App.SocketMgr.SendProto(common.RequestId.H_SEND_PLAYER_MESSAGE, rq.rqData.seqNum, rq, true);
	}

	/// <summary>
	/// Stores the received summaries, moves the category's fetch time to the current Unix time,
	/// then posts MailsReceived so views can re-query the cache.
	/// </summary>
	private void OnMailListUpdated(object rp)
	{
		RpMailList msg = rp as RpMailList;
		if (msg != null) {
			App.ProxyMgr.MailProxy.SeedMailList(msg);
		}

		UpdateLastFetchTime(msg.category, Utils.UnixTime);

		App.EventMgr.Post(EventId.MailsReceived, null);
	}
	/// <summary>
	/// Serializes the mail content back to protobuf and writes it as Base64 into the row with the
	/// same id. Base64 contains no quote characters, so only the id needs escaping.
	/// </summary>
	private void OnMailContentUpdated(object rp)
	{
		RpMailContent msg = rp as RpMailContent;
		if (msg != null) {
			// mail content update when receive mail content
			System.IO.MemoryStream stream = new MemoryStream();
			ProtoBuf.Serializer.Serialize<MailContent>(stream, msg.mailContent);
			var sql = @"UPDATE messages SET content = '" + Convert.ToBase64String(stream.ToArray()) + "' WHERE id = '" + EscapeSql(msg.reportNotificationId) + "'";
			DbInstance().ExecuteNonQuery(sql);
			DbInstance().CloseSqlConnection();
		}

		App.EventMgr.Post(EventId.MailContentReceived, msg.mailContent);

	}

	/// <summary>
	/// Stores report content the same way as mail content.
	/// </summary>
	private void OnReportContentUpdated(object rp)
	{
		RpReportContent msg = rp as RpReportContent;
		if (msg != null) {
			// mail content update when receive mail content
			System.IO.MemoryStream stream = new MemoryStream();
			ProtoBuf.Serializer.Serialize<ReportContent>(stream, msg.reportContent);
			var sql = @"UPDATE messages SET content = '" + Convert.ToBase64String(stream.ToArray()) + "' WHERE id = '" + EscapeSql(msg.reportNotificationId) + "'";
			DbInstance().ExecuteNonQuery(sql);
			DbInstance().CloseSqlConnection();
		}
		App.EventMgr.Post(EventId.ReportContentReceived, msg.reportContent);
		// While a spy march is active, the report dialog opens right away. It gets the first page
		// of cached reports plus the id of the report that just arrived.
		if (App.ProxyMgr.MarchProxy.Spying) {
			string reportId = msg.reportNotificationId;
			MailList mailList = SelectTotalMessageByTypeAndPage(MailCategory.MAIL_CATEGORY_REPORTS, 1);
			var tupple = new Tupple<MailList, string>();
			tupple.Item1 = mailList;
			tupple.Item2 = reportId;
			App.GUIMgr.OpenDialog(GUIDialogId.Report, tupple, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
		}
	}

	/// <summary>
	/// Seeds the mail list.
	/// protobuf --> db
	/// </summary>
	private void SeedMailList(RpMailList dr)
	{
		// insert the rows
		InsertMessages(dr);
	}

	/// <summary>
	/// Insert messages from the received mail list
	/// </summary>
	public void InsertMessages(RpMailList dr)
	{
		// Every summary becomes one row. Booleans are stored as 0 or 1 and mailType as its enum
		// integer. Content starts empty and is filled later by the content handlers. GenerateData
		// skips empty content when reading.
		if (dr.mailList.Count > 0) {
			foreach(MailSummary obj in dr.mailList) {
				Dictionary<string, string> dictonary = new Dictionary<string, string>();
				dictonary.Add("id", obj.id);
				dictonary.Add("recipientId", obj.recipientId);
				dictonary.Add("senderId", obj.senderId);
				dictonary.Add("senderName", obj.senderName);
				dictonary.Add("senderIcon", obj.senderIcon);
				dictonary.Add("mailType", Convert.ToInt32(obj.mailType).ToString());
				dictonary.Add("subject", obj.subject);
				dictonary.Add("summary", obj.summary);
				dictonary.Add("content", string.Empty);
				dictonary.Add("createdAt", obj.createdAt.ToString());
				dictonary.Add("readAt", obj.readAt.ToString());
				dictonary.Add("markAsFavor", Convert.ToInt32(obj.markAsFavor).ToString());
				dictonary.Add("hasAttachment", Convert.ToInt32(obj.hasAttachment).ToString());
				dictonary.Add("attachmentClaimed", Convert.ToInt32(obj.attachmentClaimed).ToString());
				// serialize sender
				System.IO.MemoryStream stream = new MemoryStream();
				// Sender info is stored as Base64 protobuf so a whole message fits in one text
				// column. GenerateData decodes it the same way.
				ProtoBuf.Serializer.Serialize<RpPlayerInfo>(stream, obj.senderInfo);
				dictonary.Add("senderInfo", Convert.ToBase64String(stream.ToArray()));

				// A Dictionary enumerates Keys and Values in matching order, so the two arrays
				// line up column for value.
				string[] tmpArray = new string[dictonary.Keys.Count];
				string[] tmpArray2 = new string[dictonary.Values.Count];
				dictonary.Keys.CopyTo(tmpArray, 0);
				dictonary.Values.CopyTo(tmpArray2, 0);
				DbInstance().InsertIntoSpecific(messageTableName, tmpArray, tmpArray2);
				DbInstance().CloseSqlConnection();
			}
		}
	}

	/// <summary>
	/// Only rows without an unclaimed attachment are removed locally: hasAttachment is 0, or
	/// attachmentClaimed is 1. Favorites and any other category return before anything runs or is
	/// sent.
	/// </summary>
	public void DeleteAllByType(MailCategory messageCategory)
	{
		string sql = string.Empty;
		switch (messageCategory) {
		case MailCategory.MAIL_CATEGORY_MAILS:
			sql = "DELETE FROM " + messageTableName + " WHERE " + "recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "') and " + "(hasAttachment = 0 or attachmentClaimed = 1)";
			break;

		case MailCategory.MAIL_CATEGORY_REPORTS:
			sql = "DELETE FROM " + messageTableName + " WHERE " + "recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", reportTypes.ToArray()) + "') and " + "(hasAttachment = 0 or attachmentClaimed = 1)";
			break;
			
		default:
			return;
		}
		DbInstance().ExecuteNonQuery(sql);
		DbInstance().CloseSqlConnection();

		var rq = RequestVO.Create<RqBulkUpdateMails>();
		rq.operation = MailOperation.DELETE_ALL_MAILS;
		rq.category = messageCategory;
		// The request carries a single "-1" id because the server message expects a non-empty id
		// list for this operation.
		rq.mailIds.Add("-1");	// Follow the old action's proto structure. However, it needs to be refined. Ex: empty array
		App.SocketMgr.SendProto(common.RequestId.H_BULK_UPDATE_MAILS, rq.rqData.seqNum, rq, true);

		// An empty list signals a bulk delete, not a set of specific ids.
		App.EventMgr.Post(EventId.MailDeleted, new List<string>());
	}

	/// <summary>
	/// Get messages by type, and paging.
	/// </summary>
	/// <returns>The total message by type and page.</returns>
	/// <param name="messageCategory">Message category.</param>
	/// <param name="page">Page.</param>
	public MailList SelectTotalMessageByTypeAndPage(MailCategory messageCategory, int page = 1)
	{
		// reader open
		SqliteDataReader sqReader;
		// Runs two queries: first a count to work out the page total, then the page itself.
		// Favorites filter on markAsFavor, and any unknown category is treated as mails.
		string totalCountSqlStr;
		switch (messageCategory) 
		{
		case MailCategory.MAIL_CATEGORY_MAILS:
			totalCountSqlStr = "SELECT COUNT(0) FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "')";
			break;
		case MailCategory.MAIL_CATEGORY_REPORTS:
			totalCountSqlStr = "SELECT COUNT(0) FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", reportTypes.ToArray()) + "')";
			break;
		case MailCategory.MAIL_CATEGORY_FAVOR:
			totalCountSqlStr = "SELECT COUNT(0) FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "markAsFavor = 1";
			break;
		default:
			totalCountSqlStr = "SELECT COUNT(0) FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "')";
			break;
		}
		sqReader = DbInstance().ExecuteQuery(totalCountSqlStr);
		double totalMessageCountByType = Convert.ToDouble(sqReader.GetValue(0));
		sqReader.Close();
		DbInstance().CloseSqlConnection();
		// Pages are counted by rounding up. For example, 23 rows with 10 per page give 3 pages,
		// while 0 rows give 0 pages.
		int totalPage = Convert.ToInt32(Math.Ceiling(totalMessageCountByType / Convert.ToDouble(numPerPage)));
		// An out-of-range page falls back to 1. With 0 total pages every request becomes page 1
		// and returns an empty list.
		if (page < 1 || page > totalPage) {
			page = 1;
		}

		// The offset for the LIMIT clause. Page 3 starts at row 20.
		int start = (page - 1) * numPerPage;
		string sql;
		switch (messageCategory) 
		{
		case MailCategory.MAIL_CATEGORY_MAILS:
			// Newest first by createdAt, using SQLite's "LIMIT offset, count" form.
			sql = @"SELECT * FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "')" + " ORDER BY createdAt DESC LIMIT " + start + ", " + numPerPage;
			break;
		case MailCategory.MAIL_CATEGORY_REPORTS:
			sql = @"SELECT * FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", reportTypes.ToArray()) + "')" + " ORDER BY createdAt DESC LIMIT " + start + ", " + numPerPage;
			break;
		case MailCategory.MAIL_CATEGORY_FAVOR:
			sql = @"SELECT * FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "markAsFavor = 1" + " ORDER BY createdAt DESC LIMIT " + start + ", " + numPerPage;
			break;
		default:
			sql = @"SELECT * FROM " + messageTableName + " WHERE recipientId='" + EscapeSql(App.ProxyMgr.PlayerProxy.player.id) + "' and " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "')" + " ORDER BY createdAt DESC LIMIT " + start + ", " + numPerPage;
			break;
		}
		// reader open
		sqReader = DbInstance().ExecuteQuery(sql);
		MailList dr = new MailList();
		dr.SetData(GenerateData(sqReader));
		dr.currentPage = page;
		dr.totalPage = totalPage;
		// reader close
		sqReader.Close();
		DbInstance().CloseSqlConnection();

		return dr;
	}

	// delete messages, params: messages id array
	public bool DeleteMessage(string[] messageIds)
	{
		// Removes rows locally only. The server request is sent by the BulkDeleteMails caller.
		_bulkDeleteMessages(messageIds);
		return true;
	}

	// bulk deletion of messages
	private void _bulkDeleteMessages(string[] messageIds)
	{
		// Each id is escaped and the ids are joined into a quoted IN list. For example, a and b
		// become IN ('a','b').
		string tmp = string.Join("','", messageIds.Select(id => EscapeSql(id)).ToArray());
		string sql = "DELETE FROM " + messageTableName + " WHERE id IN ('" + tmp + "')";
		DbInstance().ExecuteNonQuery(sql);
		DbInstance().CloseSqlConnection();
	}

	//read message, params: one message id
	public bool ReadMessage(string messageId)
	{
		// Wraps one id in a list and reuses the bulk update.
		List<string> messageIds = new List<string>();
		messageIds.Add(messageId);
		_bulkReadMessages(messageIds);
		return true;
	}

	//read messages, params: messages id arrary
	public bool ReadMessage(List<string> messageIds)
	{
		_bulkReadMessages(messageIds);
		return true;
	}

	// bulk reading of messages
	private bool _bulkReadMessages(List<string> messageIds)
	{
		// readAt is set to the current server time. A non-zero readAt is what UnreadMessageCount
		// treats as read.
		string sql = "UPDATE messages SET readAt = " + App.ProxyMgr.ApplicationProxy.CurrentServerTime.ToString() + " WHERE id IN ('" + string.Join("','", messageIds.Select(id => EscapeSql(id)).ToArray()) + "')";
		DbInstance().ExecuteNonQuery(sql);
		DbInstance().CloseSqlConnection();
		return true;
	}


	//claim message, params: one message id
	public bool ClaimMessage(string messageId)
	{
		// Wraps one id in an array for the bulk claim path.
		_bulkClaimAttachments(new string[] { messageId });
		return true;
	}

	//claim messages, params: messages id arrary
	public bool ClaimMessage(string[] messageIds)
	{
		_bulkClaimAttachments(messageIds);
		return true;
	}

	// bulk claiming of attachments
	private bool _bulkClaimAttachments(string[] messageIds)
	{
		// Claiming also stamps readAt, so a claimed message counts as read too.
		string sql = "UPDATE messages SET attachmentClaimed = 1, " + "readAt = " + App.ProxyMgr.ApplicationProxy.CurrentServerTime.ToString() + " WHERE id IN ('" + string.Join("','", messageIds.Select(id => EscapeSql(id)).ToArray()) + "')";
		DbInstance().ExecuteNonQuery(sql);
		DbInstance().CloseSqlConnection();
		return true;
	}

	// escape a value for use inside a quoted SQL literal
	private static string EscapeSql(string value)
	{
		// Doubles each single quote so the value stays inside a quoted SQL literal. For example,
		// O'Neil becomes O''Neil. Null is passed through unchanged.
		return value == null ? null : value.Replace("'", "''");
	}

	// transform data from reader to object
	private List<MailVo> GenerateData(SqliteDataReader sqReader)
	{
		List<MailVo> mails = new List<MailVo>();

		//filter data by fields
		string[] fields = new string[]{
			"id", 
			"recipeintId", 
			"senderId", 
			"senderName", 
			"senderIcon", 
			"mailType", 
			"subject", 
			"summary", 
			"content", 
			"createdAt", 
			"updatedAt", 
			"readAt", 
			"hasAttachment", 
			"attachmentClaimed",
			"senderInfo"
		};
		
		// reflection info from object
		FieldInfo[] mailFildInfos = typeof(MailVo).GetFields(BindingFlags.Public | BindingFlags.Instance);
		
		// Each public instance field of MailVo is read from the column with the same name, so each
		// such field needs a matching column.
		while (sqReader.Read()) {
			MailVo mail = new MailVo();
			foreach (FieldInfo fi in mailFildInfos) {
				string n = fi.Name.ToString();
				int r = sqReader.GetOrdinal(n); //The column that this field's value exists in.
				object value = sqReader.GetValue(r);
				switch (n) {
				case "content":
					// An empty string means the content has not been fetched yet, so the content
					// object is left unset. The payload is decoded as ReportContent or MailContent
					// according to mail.IsReport() at the point this field is reached.
					if (Convert.ToString(value) != string.Empty) {
						MemoryStream stream = new MemoryStream(Convert.FromBase64String(Convert.ToString(value)));
						if (mail.IsReport()) {
							mail.ReportContent = ProtoBuf.Serializer.Deserialize<ReportContent>(stream);
						} else {
							mail.MailContent = ProtoBuf.Serializer.Deserialize<MailContent>(stream);
						}
					}
					break;
				case "senderInfo":
					if (Convert.ToString(value) != string.Empty) {
						MemoryStream stream = new MemoryStream(Convert.FromBase64String(Convert.ToString(value)));
						mail.senderInfo = ProtoBuf.Serializer.Deserialize<RpPlayerInfo>(stream);
					}
					break;
				case "mailType":
					// mailType is stored as an integer, and Enum.Parse accepts a numeric string.
					// For example, "3" gives the MailType whose value is 3.
					mail.mailType = (MailType)Enum.Parse(typeof(MailType), value.ToString());
					break;
				default:
					// Other fields are converted by their declared type name. A field whose type
					// is not one of these five keeps its default value.
					switch (fi.FieldType.ToString()) {
					case "System.Int32":
						fi.SetValue(mail, Convert.ToInt32(value));
						break;
					case "System.Int64":
						fi.SetValue(mail, Convert.ToInt64(value));
						break;
					case "System.UInt64":
						fi.SetValue(mail, Convert.ToUInt64(value));
						break;
					case "System.String":
						fi.SetValue(mail, Convert.ToString(value));
						break;
					case "System.Boolean":
						fi.SetValue(mail, Convert.ToBoolean(value));
						break;
					}
					break;
				}
			}
			mails.Add(mail);
		}
		return mails;
	}

	public void ClearCache()
	{

	}

	/// <summary>
	/// Counts every row in this database file for the category, with no recipientId filter.
	/// Favorites use markAsFavor, and any unknown category is counted as mails.
	/// </summary>
	public int TotalMessageCount(MailCategory category)
	{
		totalMessageCount = 0;
		string sql;
		switch (category) 
		{
		case MailCategory.MAIL_CATEGORY_MAILS:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "')";
			break;
		case MailCategory.MAIL_CATEGORY_REPORTS:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "mailType IN ('" + string.Join("','", reportTypes.ToArray()) + "')";
			break;
		case MailCategory.MAIL_CATEGORY_FAVOR:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "markAsFavor = 1";
			break;
		default:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "')";
			break;
		}

		// reader open
		SqliteDataReader sqReader = DbInstance().ExecuteQuery(sql);
		totalMessageCount = Convert.ToInt32(sqReader.GetValue(0));
		// reader close
		sqReader.Close();
		DbInstance().CloseSqlConnection();
		// Negative counts are clamped to 0 before returning.
		if (totalMessageCount < 0) {
			totalMessageCount = 0;
		}
		return totalMessageCount;
	}

	/// <summary>
	/// A row counts as unread while readAt is 0. For reports, only the unreadReportHintTypes subset
	/// is counted, so PVE battle and gather reports never add to this number.
	/// </summary>
	public int UnreadMessageCount(MailCategory category)
	{
		totalMessageCount = 0;
		string sql;
		switch (category) 
		{
		case MailCategory.MAIL_CATEGORY_MAILS:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "') AND readAt = 0";
			break;
		case MailCategory.MAIL_CATEGORY_REPORTS:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "mailType IN ('" + string.Join("','", unreadReportHintTypes.ToArray()) + "') AND readAt = 0";
			break;
		case MailCategory.MAIL_CATEGORY_FAVOR:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "markAsFavor = 1 AND readAt = 0";
			break;
		default:
			sql = "SELECT COUNT(0) FROM " + messageTableName + " WHERE " + "mailType IN ('" + string.Join("','", mailTypes.ToArray()) + "') AND readAt = 0";
			break;
		}
		
		// reader open
		SqliteDataReader sqReader = DbInstance().ExecuteQuery(sql);
		totalMessageCount = Convert.ToInt32(sqReader.GetValue(0));
		// reader close
		sqReader.Close();
		DbInstance().CloseSqlConnection();
		if (totalMessageCount < 0) {
			totalMessageCount = 0;
		}
		return totalMessageCount;
	}

	// Instance
	public DbAccess DbInstance()
	{
		// The path must already be set by CreateDefaultDirectory. Each call returns the access
		// object for dbPath under the name "message".
		db = DbAccess.GetInstance(dbPath, "message");
		return db;
	}

	// Set Db Directory path
	private void SetDbDirPath()
	{
		// These placeholders stay in the folder name when no user or player is loaded yet.
		string createdAt = "000";
		string realmId = "0";
		string playerId = "0";

		var user = App.ProxyMgr.ApplicationProxy.user;
		if (user != null) {
			realmId = user.currentRealmId.ToString();
			createdAt = user.createdAt.ToString();
		}

		var player = App.ProxyMgr.PlayerProxy.player;
		if (player != null) {
			playerId = player.id;
		}

		// The folder name combines account creation time, realm and player id, so each player in
		// each realm gets its own database.
		string dirName = "cat_" + createdAt  + "r_" + realmId + "_p_" +  playerId;
		string dbDirName = dirName;

		// Outside debug builds the name is replaced by its lowercase 32-character MD5 hex string.
		// Debug builds keep the readable name.
		if (!AppEnv.IsDebug) {
			// md5 for dir
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] bytes = encoding.GetBytes(dirName);
			var md5 = (HashAlgorithm)CryptoConfig.CreateFromName("MD5");
			byte[] resultCode = md5.ComputeHash(bytes);
			dbDirName = BitConverter.ToString(resultCode).Replace("-", string.Empty).ToLower();
		}

		dbDirPath = Application.persistentDataPath + "/" + dbDirName + "/";
		// if data is not login, we delete all data.
		if (realmId == "0" && playerId == "0" && Directory.Exists(dbDirPath)) {
			var di = new DirectoryInfo(dbDirPath);
			foreach (var file in di.GetFiles()) {
				file.Delete();
			}
		}
	}

	// create directory if it doesn't exist
	private void CreateDefaultDirectory()
	{
		// dbPath is the folder plus the version prefix and file name. The folder is created if
		// needed before any table is made.
		dbPath = dbDirPath + dbVersion + dbName;
		if (!Directory.Exists(dbDirPath)) {
			Directory.CreateDirectory(dbDirPath);
		}
	}

	// Create Tables
	private void CreateDefaultTables()
	{
		// Any exception during table setup is swallowed, so DoInit always finishes.
		try {
			// messages
			CreateMessageTable();
		} catch (Exception) {
		}
	}

	// Create table messages
	private void CreateMessageTable()
	{
		// Column names and the types array below are matched by position and must stay the same
		// length. GenerateData reads these columns by name.
		string[] fields = new string[]{
			"id", 
			"recipientId", 
			"senderId", 
			"senderName", 
			"senderIcon", 
			"mailType", 
			"subject", 
			"summary", 
			"content", 
			"markAsFavor",
			"hasAttachment",
			"attachmentClaimed",
			"createdAt", 
			"updatedAt", 
			"readAt",
			"senderInfo"
		};
		
		string[] types = new string[]{
			"text", 
			"text", 
			"text", 
			"text", 
			"text", 
			"integer", 
			"text", 
			"text", 
			"text", 
			"integer",
			"integer",
			"integer",
			"integer", 
			"integer", 
			"integer",
			"text"
		};
		
		try {
			// Indexes and the reset of the fetch times run only when CreateTable returns 1. They
			// are then followed by the fetch-time reset, so a new database starts its first list
			// fetch from time 0.
			if (DbInstance().CreateTable(messageTableName, fields, types) == 1) {
				// index
				string[] sqlIndexs = new string[]{
					"CREATE UNIQUE INDEX " + "index_on_" + messageTableName + "_id_and_mailType " + "ON " + messageTableName + " (id, mailType) ",
					"CREATE INDEX " + "index_on_" + messageTableName + "_created_at " + "ON " + messageTableName + " (createdAt) ",
					"CREATE INDEX " + "index_on_" + messageTableName + "_read_at " + "ON " + messageTableName + " (readAt) ",
					"CREATE INDEX " + "index_on_" + messageTableName + "_markAsFavor " + "ON " + messageTableName + " (markAsFavor) "
				};
		
				//create index
				foreach (string ss in sqlIndexs) {
					DbInstance().ExecuteNonQuery(ss);
				}
				DbInstance().CloseSqlConnection();

				// All three categories are reset. GetLastFetchTime then clamps 0 minus 10 to 0.
				UpdateLastFetchTime(MailCategory.MAIL_CATEGORY_MAILS, 0);
				UpdateLastFetchTime(MailCategory.MAIL_CATEGORY_REPORTS, 0);
				UpdateLastFetchTime(MailCategory.MAIL_CATEGORY_FAVOR, 0);
			}
		} catch (Exception) {
		}
	}

	public static void Clear()
	{
	}
}
