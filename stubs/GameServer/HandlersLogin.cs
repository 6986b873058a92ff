// Game server stand-in: the login path as the client drives it (GStatusLogin, LoginProxy): random key, device
// registration (RSA-encrypted device id bound to the key), announcements, realm and camp lists, creating a lord,
// logging in with the first data push, and the heartbeat.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		const string MobileIdSplitter = "|-|"; // LoginProxy.MOBILE_ID_SPLITTER
		static RSA s_Rsa;
		static readonly Random s_Random = new Random();

		// A new device has a lord in the first realm at once; without, its first login chooses a camp and plays the
		// first-time tutorial (GStatusLogin: the first realm's hasPlayer).
		public bool LordOnRegister = true;

		// Shown before the realm list; none unless the server is given some.
		public readonly List<string> Announcements = new List<string>();

		void RegisterLogin()
		{
			On(RequestId.HEART_BEAT, HeartBeat, true);
			On(RequestId.H_GET_CLIENT_RANDOM_KEY, RandomKey, true);
			On(RequestId.H_DEVICE_REG, DeviceReg, true);
			On(RequestId.H_GET_ANNOUNCEMENT_LIST, AnnouncementList, true);
			On(RequestId.H_GET_REALM_LIST, RealmList, true);
			On(RequestId.H_CAMP_STATUS_LIST, CampStatusList, true);
			On(RequestId.H_CREATE_USER, CreateUser, true);
			On(RequestId.H_USER_LOGIN, UserLogin, true);
			On(RequestId.H_CREATE_LOADING_LOG, LoadingLog);
			On(RequestId.H_PUT_REGISTER_SDK, RegisterSdk);
			On(RequestId.H_GET_TRIGGER_FTE, GetTriggerFte);
			On(RequestId.H_SET_TRIGGER_FTE, SetTriggerFte);
		}

		string HeartBeat(Reply r, object rq)
		{
			r.Done();
			return null;
		}

		// A new key for this connection, and the server time (ns) the client sets its clock from.
		string RandomKey(Reply r, object rq)
		{
			long key;
			lock (s_Random) key = 1 + (long)(s_Random.NextDouble() * (long.MaxValue - 1));
			r.Session.RandomKey = key;
			r.Push(ResponseId.CLIENT_RANDOM_KEY, new RpRandomKey { key = key, nanoSecs = GameState.NowMs * 1000000 });
			r.Done();
			return null;
		}

		static RSA Rsa
		{
			get
			{
				if (s_Rsa == null)
				{
					RSA rsa = RSA.Create();
					rsa.ImportFromPem(ServerKey.PrivatePem);
					s_Rsa = rsa;
				}
				return s_Rsa;
			}
		}

		// mobileId is RSA(PKCS#1 v1.5) of "<mobile id>|-|<random key>" in Base64: it must decrypt and carry this connection's key.
		string DeviceReg(Reply r, object o)
		{
			var rq = (RqDeviceReg)o;
			if (r.Session.RandomKey == 0) throw new RuleException("Ask for the random key first.");
			string plain;
			try
			{
				plain = Encoding.UTF8.GetString(Rsa.Decrypt(Convert.FromBase64String(rq.mobileId ?? ""), RSAEncryptionPadding.Pkcs1));
			}
			catch (Exception)
			{
				throw new RuleException("Device registration refused: the device id is not encrypted with the server's key.");
			}
			int at = plain.LastIndexOf(MobileIdSplitter, StringComparison.Ordinal);
			long key;
			if (at < 0 || !long.TryParse(plain.Substring(at + MobileIdSplitter.Length), out key) || key != r.Session.RandomKey)
				throw new RuleException("Device registration refused: it does not carry this connection's random key.");
			string mobileId = plain.Substring(0, at);
			string device = mobileId.Length > 0 ? "mobile:" + mobileId : "device:" + rq.deviceId;
			if (mobileId.Length == 0 && string.IsNullOrEmpty(rq.deviceId)) throw new RuleException("Device registration refused: no device id.");
			bool created;
			Account a = m_St.Register(device, out created, LordOnRegister);
			r.Session.Account = a;
			r.Push(ResponseId.DEVICE_REG, new RpDeviceReg { token = a.Token, user = Messages.User(a) });
			r.Done();
			return (created ? "new user " : "user ") + a.UserId + " for " + device;
		}

		string AnnouncementList(Reply r, object rq)
		{
			var rp = new RpAnnouncementList();
			foreach (string s in Announcements) rp.announcementList.Add(new Announcement { content = s });
			r.Push(ResponseId.ANNOUNCEMENT_LIST, rp);
			r.Done();
			return null;
		}

		// The realms, each saying whether this device's user has a lord there.
		string RealmList(Reply r, object rq)
		{
			var rp = new RpRealmList();
			foreach (RealmInfo realm in m_St.Realms) rp.realmList.Add(Messages.Realm(realm, r.Session.Account));
			r.Push(ResponseId.REALM_LIST, rp);
			r.Done();
			return null;
		}

		string CampStatusList(Reply r, object o)
		{
			var rq = (RqGetCampStatusList)o;
			if (m_St.FindRealm(rq.realmId) == null) throw new RuleException("No realm " + rq.realmId + ".");
			var rp = new RpCampStatusList { recommended = m_St.RecommendedCamp(rq.realmId) };
			foreach (CampType c in new[] { CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_S, CampType.CAMP_TYPE_W })
				rp.campList.Add(new CampStatus { campType = c });
			r.Push(ResponseId.CAMP_STATUS_LIST, rp);
			r.Done();
			return "realm " + rq.realmId;
		}

		Account CheckToken(Reply r, string userId, string token)
		{
			Account a = userId != null ? m_St.FindUser(userId) : r.Session.Account;
			if (a == null) throw new RuleException("No such user.", ErrorId.E_USER_NOT_EXIST_FOR_ID);
			if (a.Token.Length == 0 || a.Token != token) throw new RuleException("The login token is not valid; register the device again.", ErrorId.E_USER_NOT_EXIST_FOR_ID);
			return a;
		}

		// A new lord in the realm; the session is then logged in as it (the client treats the RC as the login).
		string CreateUser(Reply r, object o)
		{
			var rq = (RqCreateUser)o;
			Account a = CheckToken(r, null, rq.token);
			if (m_St.FindRealm(rq.realmId) == null) throw new RuleException("No realm " + rq.realmId + ".");
			if (rq.camp < CampType.CAMP_TYPE_N || rq.camp > CampType.CAMP_TYPE_W) throw new RuleException("Choose a camp.");
			string name = rq.playerName;
			if (string.IsNullOrEmpty(name) || name.Length > 24) name = "Lord " + a.UserId.Substring(1);
			Player p = m_St.CreatePlayer(a, rq.realmId, rq.camp, name, rq.playerIcon, rq.playerDesc);
			m_St.RandomCampReward(p, rq.isRecommend);
			LogIn(r, a, p);
			PushLoginData(r, p, false);
			r.Done();
			return "lord " + p.Id + " '" + p.Name + "' in realm " + p.RealmId + ", camp " + p.Camp;
		}

		string UserLogin(Reply r, object o)
		{
			var rq = (RqUserLogin)o;
			Account a = CheckToken(r, rq.userId, rq.loginToken);
			Player p;
			if (!a.Players.TryGetValue(rq.realmId, out p) || p.Id != rq.playerId)
				throw new RuleException("No such lord in realm " + rq.realmId + ".", ErrorId.E_USER_NOT_EXIST_FOR_ID);
			LogIn(r, a, p);
			PushLoginData(r, p, true);
			r.Done();
			return (rq.isLogin ? "login " : "relogin ") + p.Id + " realm " + p.RealmId;
		}

		void LogIn(Reply r, Account a, Player p)
		{
			r.Session.Account = a;
			r.Session.Player = p;
			a.CurrentRealmId = p.RealmId;
			long now = GameState.Now;
			p.LastLoginAt = now;
			foreach (Job j in m_St.DueJobs(p, now)) m_St.Finish(p, j, now);
		}

		// What the client holds of its lord, sent on login before LOGIN_COMPLETE (LoginProxy.OnLoginComplete
		// reads the player; GeneralProxy's list handler reads the player's level, so PLAYER comes first).
		void PushLoginData(Reply r, Player p, bool complete)
		{
			r.Push(ResponseId.USER, new RpUser { user = Messages.User(p.Account) });
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.JOB_INFO_LIST, Messages.Jobs(p));
			r.Push(ResponseId.BUILDING_LIST, Messages.Buildings(p.City));
			r.Push(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(p.City));
			r.Push(ResponseId.UNIT_LIST, Messages.Units(p));
			r.Push(ResponseId.GENERAL_LIST, Messages.Generals(p));
			r.Push(ResponseId.RESEARCH_LIST, Messages.Research(p));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.QUESTS, Messages.Quests(m_St, p));
			PushEconomyLogin(r, p);
			PushActivities(r, p);
			PushRealmLoginData(r, p);
			PushAllianceLogin(r, p);
			r.Push(ResponseId.LOGIN_DATA, new RpLoginData { nextRefreshTime = Messages.NextRefresh() });
			if (complete) r.Push(ResponseId.LOGIN_COMPLETE, new RpLoginComplete());
		}

		string LoadingLog(Reply r, object o)
		{
			var rq = (RqLoadingLog)o;
			r.Done();
			return rq.typ + " " + rq.time + " ms";
		}

		string RegisterSdk(Reply r, object o)
		{
			var rq = (RqSDkRegister)o;
			r.Done();
			return rq.type + " token " + rq.value;
		}

		string GetTriggerFte(Reply r, object rq)
		{
			var rp = new RpTriggerFteLog();
			rp.steps.AddRange(r.Session.Account.FteSteps);
			r.Push(ResponseId.GET_TRIGGER_FTE, rp);
			r.Done();
			return null;
		}

		string SetTriggerFte(Reply r, object o)
		{
			var rq = (RqTriggerFteLog)o;
			if (!r.Session.Account.FteSteps.Contains(rq.step)) r.Session.Account.FteSteps.Add(rq.step);
			r.Done();
			return "step " + rq.step;
		}
	}
}
