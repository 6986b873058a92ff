// Game server stand-in: the alliances of each realm and their members, with the rules the alliance requests are checked
// against. Members are the server's own players and the computed lords of a realm, made once per realm from its id (names,
// levels, camps and cities follow from their number): three computed alliances are peopled with them, the rest stay free
// and ask to join the alliances players create. Requests change them: create, apply and accept, titles, leave and kick,
// settings, upgrades, donations, the store, help and the alliance move. The alarms are the map's marches against members;
// the battle reports are what the map's battles tell AllianceBattle; a transport's march is the map's, its rules are here.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using proto_structs;

	// A lord as the alliances see him: a player of the server, or a computed lord of a realm (Player null).
	public class AllianceLord
	{
		public string Id;
		public Player Player;
		public uint RealmId;
		public string NpcName, NpcIcon;
		public uint NpcLevel, NpcX, NpcY;
		public ulong NpcPower;
		public CampType NpcCamp;
		public long NpcActiveAt;

		public AllianceData Alliance;
		public AllianceTitle Title;
		public bool AlreadyJoined;
		public long CanJoinAt;                 // s; no joining until then
		public ulong ContributePoints;         // spent in the alliance store
		public ulong DonateTotal, DonateToday; // donation points in the current alliance, all time and today
		public long DonateDay;
		public uint HelpEarned;                // points earned by helping today
		public long HelpDay;
		public readonly Dictionary<int, int> WaresBought = new Dictionary<int, int>();
		public long WareDay;
		public NpcJob Job;                     // a computed lord's building job, open to help

		public bool IsNpc { get { return Player == null; } }
		public string Name { get { return Player != null ? Player.Name : NpcName; } }
		public string Icon { get { return Player != null ? Player.Icon : NpcIcon; } }
		public uint Level { get { return Player != null ? Player.Level : NpcLevel; } }
		public uint X { get { return Player != null ? Player.City.X : NpcX; } }
		public uint Y { get { return Player != null ? Player.City.Y : NpcY; } }
		public CampType Camp { get { return Player != null ? Player.Camp : NpcCamp; } }
	}

	public class AllianceData
	{
		public string Id;
		public uint RealmId;
		public string Name, Tag, Flag, Desc = "", Announcement = "";
		public uint Level = 1, RequiredLevel = 1;
		public ulong Gold;
		public bool OpenApplication = true, OpenEnrollment;
		public long CreatedAt, DismissAt, UpgradeAt;
		public uint PlacedFlag;
		public readonly List<AllianceLord> Members = new List<AllianceLord>();
		public readonly List<KeyValuePair<AllianceLord, long>> Applications = new List<KeyValuePair<AllianceLord, long>>();
		public readonly List<AllianceDiary> Diary = new List<AllianceDiary>();
		public readonly List<AllianceRaidHistory> History = new List<AllianceRaidHistory>();

		public AllianceLord Leader { get { return Members.Find(m => m.Title == AllianceTitle.ALLIANCE_TITLE_LEADER); } }
		public long AppliedAt(AllianceLord l)
		{
			foreach (var kv in Applications) if (kv.Key == l) return kv.Value;
			return 0;
		}
	}

	public class NpcJob
	{
		public string Id;
		public ulong RunAt;
		public uint Duration;
	}

	// Helps given to one job (a player's job id or a computed lord's).
	public class JobHelp
	{
		public uint Count;
		public long Cut;
		public readonly HashSet<string> Helpers = new HashSet<string>();
	}

	// One help given: whose job, which one, by how much.
	public class HelpGiven
	{
		public AllianceLord Owner;
		public Job Job;       // a player's job (null for a computed lord's)
		public uint Cut;
	}

	// Something that came due with time: an upgrade done, an alliance disbanded.
	public class AllianceDue
	{
		public AllianceData Alliance;
		public List<AllianceLord> Members;
		public bool Upgraded, Disbanded;
	}

	public partial class GameState
	{
		public const int AlliancePageSize = 10;
		public const long RejoinCooldown = 3600;   // s after leaving, past the new lord's protection
		public const uint HelpMax = 10;            // helps a job can get
		public const uint HelpPointLimit = 30;     // contribution points a day from helping
		public const int AllianceNameMin = 3, AllianceNameMax = 20, AllianceTagLength = 3;
		public const string MoveCityItem = "alliance_movecity";

		// The kinds of diary lines (alliance.diary.<n>).
		public const int DiaryCreated = 1, DiaryJoined = 2, DiaryLeft = 3, DiaryKicked = 4, DiaryTitle = 5, DiaryDonated = 6, DiaryUpgraded = 7;

		// What each title may do, by AlliancePurview index (the client's table: AllianceProxy.DoInit).
		static readonly Dictionary<AllianceTitle, bool[]> s_Purview = new Dictionary<AllianceTitle, bool[]>
		{
			{ AllianceTitle.ALLIANCE_TITLE_LEADER, new[] { true, true, true, true, true, true, true, true, true, true, true, true, true, false, true } },
			{ AllianceTitle.ALLIANCE_TITLE_VICE_LEADER, new[] { false, false, false, true, true, true, true, true, true, true, true, true, true, true, true } },
			{ AllianceTitle.ALLIANCE_TITLE_OFFICER, new[] { false, false, false, false, false, false, false, true, true, true, true, true, true, true, false } },
			{ AllianceTitle.ALLIANCE_TITLE_ELITE, new[] { false, false, false, false, false, false, false, false, false, false, false, true, true, true, false } },
			{ AllianceTitle.ALLIANCE_TITLE_MEMBER, new[] { false, false, false, false, false, false, false, false, false, false, false, false, true, true, false } },
		};

		public static readonly AllianceTitle[] Titles =
		{
			AllianceTitle.ALLIANCE_TITLE_LEADER, AllianceTitle.ALLIANCE_TITLE_VICE_LEADER, AllianceTitle.ALLIANCE_TITLE_OFFICER,
			AllianceTitle.ALLIANCE_TITLE_ELITE, AllianceTitle.ALLIANCE_TITLE_MEMBER,
		};

		static readonly string[] s_NpcNames =
		{
			"Aldric", "Brenna", "Cedric", "Dagna", "Edwin", "Freya", "Gunnar", "Helga", "Ivor",
			"Jorun", "Kara", "Leofric", "Maren", "Njal", "Osric", "Petra", "Ragna", "Sigrid",
		};
		static readonly string[][] s_NpcAlliances = { new[] { "Iron Wolves", "IWF" }, new[] { "Golden Lions", "GLN" }, new[] { "Storm Riders", "STR" } };
		static readonly int[] s_NpcAllianceSize = { 4, 5, 6 };

		readonly Dictionary<string, AllianceLord> m_Lords = new Dictionary<string, AllianceLord>();
		readonly HashSet<uint> m_PeopledRealms = new HashSet<uint>();
		public readonly List<AllianceData> AllAlliances = new List<AllianceData>();
		readonly Dictionary<string, JobHelp> m_JobHelp = new Dictionary<string, JobHelp>();

		public static bool HasPurview(AllianceTitle title, AlliancePurview purview)
		{
			bool[] row;
			return s_Purview.TryGetValue(title, out row) && row[(int)purview];
		}

		// A lower title number ranks higher.
		public static bool Outranks(AllianceTitle a, AllianceTitle b)
		{
			return a != AllianceTitle.ALLIANCE_TITLE_NONE && (b == AllianceTitle.ALLIANCE_TITLE_NONE || a < b);
		}

		public static long Day(long now) { return now / 86400; }

		#region lords

		IEnumerable<Player> ServerPlayers()
		{
			foreach (Account a in m_ByUser.Values)
				foreach (Player p in a.Players.Values)
					yield return p;
		}

		public AllianceLord LordOf(Player p)
		{
			AllianceLord l;
			if (!m_Lords.TryGetValue(p.Id, out l))
			{
				l = new AllianceLord { Id = p.Id, Player = p, RealmId = p.RealmId };
				m_Lords[p.Id] = l;
			}
			PeopleRealm(p.RealmId);
			return l;
		}

		public AllianceLord FindLord(string id)
		{
			AllianceLord l;
			if (id != null && m_Lords.TryGetValue(id, out l)) return l;
			foreach (Player p in ServerPlayers())
				if (p.Id == id) return LordOf(p);
			return null;
		}

		public IEnumerable<AllianceLord> LordsOfRealm(uint realmId)
		{
			PeopleRealm(realmId);
			foreach (Player p in ServerPlayers())
				if (p.RealmId == realmId) LordOf(p);
			foreach (AllianceLord l in m_Lords.Values)
				if (l.RealmId == realmId) yield return l;
		}

		// The rankings' view of the alliances (GameStateRealm).
		partial void AllianceOf(Player p, ref AllianceCard card)
		{
			AllianceLord l = LordOf(p);
			if (l.Alliance != null) card = new AllianceCard { Id = l.Alliance.Id, Name = l.Alliance.Name, Tag = l.Alliance.Tag, Flag = l.Alliance.Flag, Title = l.Title };
		}

		partial void AlliancesOf(uint realmId, List<AllianceCard> into)
		{
			PeopleRealm(realmId);
			foreach (AllianceData a in AllAlliances)
				if (a.RealmId == realmId)
				{
					// Its computed lords count too: power, flags and camp (the leader's) from all its members.
					AllianceLord leader = a.Leader;
					into.Add(new AllianceCard { Id = a.Id, Name = a.Name, Tag = a.Tag, Flag = a.Flag, Power = AlliancePower(a), PlacedFlags = a.PlacedFlag,
						Camp = leader != null ? leader.Camp : CampType.CAMP_TYPE_NONE });
				}
		}

		public ulong LordPower(AllianceLord l)
		{
			return l.Player != null ? Power(l.Player) : l.NpcPower;
		}

		public string AllianceIdOf(Player p)
		{
			AllianceData a = LordOf(p).Alliance;
			return a != null ? a.Id : "";
		}

		// The lord as others see him, with his alliance (PLAYER_SIMPLE_INFO, a transport's target).
		public RpPlayerInfo LordInfo(AllianceLord l)
		{
			AllianceData a = l.Alliance;
			return new RpPlayerInfo
			{
				camp = l.Camp, playerId = l.Id, playerName = l.Name, playerIcon = l.Icon, playerLevel = l.Level,
				allianceId = a != null ? a.Id : "", allianceName = a != null ? a.Name : "", allianceFlag = a != null ? a.Flag : "",
				allianceTag = a != null ? a.Tag : "", allianceTitle = l.Title,
				vipExperience = l.Player != null ? l.Player.VipExp : 0, cityX = l.X, cityY = l.Y, featsLevel = 0,
			};
		}

		// The computed lords of a realm and their three alliances, made the first time the realm is looked at.
		void PeopleRealm(uint realmId)
		{
			if (!m_PeopledRealms.Add(realmId)) return;
			long now = Now;
			var camps = new[] { CampType.CAMP_TYPE_N, CampType.CAMP_TYPE_E, CampType.CAMP_TYPE_S, CampType.CAMP_TYPE_W };
			var inCamp = new int[4];
			var lords = new List<AllianceLord>();
			for (int i = 0; i < s_NpcNames.Length; i++)
			{
				int c = i % 4, k = inCamp[c]++;
				uint level = (uint)(3 + (i * 7 + realmId * 3) % 13);
				// Cities on the camp's home quarter, one tile off the grid the players' cities are put on.
				var l = new AllianceLord
				{
					Id = "n" + realmId + "-" + (i + 1),
					RealmId = realmId,
					NpcName = s_NpcNames[(i + realmId * 5) % s_NpcNames.Length],
					NpcIcon = DefaultIcon(),
					NpcLevel = level,
					NpcPower = level * 1200 + (ulong)(i * 137 % 1000),
					NpcCamp = camps[c],
					NpcX = (uint)(HomeX[c] + (k % 20) * 3 + 1),
					NpcY = (uint)(HomeY[c] + (k / 20) * 3 + 1),
					NpcActiveAt = now - (i * 911 % 7200),
				};
				m_Lords[l.Id] = l;
				lords.Add(l);
			}
			int next = 0;
			for (int n = 0; n < s_NpcAlliances.Length; n++)
			{
				var a = new AllianceData
				{
					Id = "a" + realmId + "-" + (n + 1),
					RealmId = realmId,
					Name = s_NpcAlliances[n][0],
					Tag = s_NpcAlliances[n][1],
					Flag = n + "-" + (n + 1) + "-" + (n + 2) + "-" + n + "-" + (n * 3 + 1) + "-" + (n + 2),
					Level = (uint)Math.Min(n + 1, MaxAllianceLevel()),
					RequiredLevel = n == 2 ? 8u : 1u,
					Gold = (ulong)(20000 * (n + 1)),
					OpenEnrollment = n == 0,
					OpenApplication = true,
					CreatedAt = now - 86400 * (n + 3),
				};
				a.Desc = "Lords of level " + a.RequiredLevel + " and above welcome.";
				AllAlliances.Add(a);
				for (int m = 0; m < s_NpcAllianceSize[n]; m++)
				{
					AllianceLord l = lords[next++];
					AllianceTitle t = m == 0 ? AllianceTitle.ALLIANCE_TITLE_LEADER : AllianceTitle.ALLIANCE_TITLE_MEMBER;
					if (m > 0 && m < 4 && TitleCount(a, (AllianceTitle)(m + 1)) < TitleLimit(a, (AllianceTitle)(m + 1))) t = (AllianceTitle)(m + 1);
					Enter(l, a, t);
					l.DonateTotal = l.NpcLevel * 10;
				}
			}
		}

		#endregion

		#region tables

		public GdsRow AllianceRow(uint level)
		{
			return Gds["alliance"].By("alliance_level", level);
		}

		public int MaxAllianceLevel()
		{
			int max = 0;
			foreach (GdsRow r in Gds["alliance"].Rows) max = Math.Max(max, r.Int("alliance_level"));
			return max;
		}

		public int TitleLimit(AllianceData a, AllianceTitle t)
		{
			GdsRow r = AllianceRow(a.Level);
			return r != null ? r.Int("rank_" + (int)t + "_limit") : 0;
		}

		public int TitleCount(AllianceData a, AllianceTitle t)
		{
			return a.Members.FindAll(m => m.Title == t).Count;
		}

		public int MemberLimit(AllianceData a)
		{
			GdsRow r = AllianceRow(a.Level);
			return r != null ? r.Int("quantity_limit") : 0;
		}

		public ulong DailyDonateLimit(AllianceData a)
		{
			GdsRow r = AllianceRow(a.Level);
			return r != null ? (ulong)r.Int("contribute_limit") : 0;
		}

		public ulong AlliancePower(AllianceData a)
		{
			ulong sum = 0;
			foreach (AllianceLord m in a.Members) sum += LordPower(m);
			return sum;
		}

		long ParameterValue(string name)
		{
			GdsRow r = Gds["parameter"].By("parameter_name", name);
			return r != null ? long.Parse(r.Str("parameter_value"), CultureInfo.InvariantCulture) : 0;
		}

		#endregion

		#region membership

		public AllianceData FindAlliance(string id)
		{
			return AllAlliances.Find(a => a.Id == id);
		}

		// The alliances of the realm in list order: recommended ones the lord may join, searched by name or tag.
		public List<AllianceData> AllianceList(AllianceLord l, AllianceListType type, string search)
		{
			PeopleRealm(l.RealmId);
			var list = AllAlliances.FindAll(a => a.RealmId == l.RealmId);
			switch (type)
			{
				case AllianceListType.ALLIANCE_LIST_RECOMMENDED:
					list = list.FindAll(a => a.OpenApplication && a.RequiredLevel <= l.Level && a.Members.Count < MemberLimit(a));
					list.Sort((x, y) => y.Members.Count.CompareTo(x.Members.Count));
					break;
				case AllianceListType.ALLIANCE_LIST_SEARCHED:
					if (!string.IsNullOrEmpty(search))
						list = list.FindAll(a => a.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0 || a.Tag.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
					break;
				default:
					list.Sort((x, y) => AlliancePower(y).CompareTo(AlliancePower(x)));
					break;
			}
			return list;
		}

		public static List<T> Page<T>(List<T> all, uint page, out uint totalPage)
		{
			totalPage = (uint)((all.Count + AlliancePageSize - 1) / AlliancePageSize);
			int from = (int)Math.Max(page, 1) - 1;
			from *= AlliancePageSize;
			return from >= all.Count ? new List<T>() : all.GetRange(from, Math.Min(AlliancePageSize, all.Count - from));
		}

		public void Diary(AllianceData a, int kind, AllianceLord who, AllianceLord by, long now, ContributeDiary contribute = null)
		{
			a.Diary.Add(new AllianceDiary
			{
				Id = NewId("d"), type = (AllianceDiaryType)kind, playerName = who != null ? who.Name : "", operatorName = by != null ? by.Name : "",
				allianceTitle = who != null ? who.Title : AllianceTitle.ALLIANCE_TITLE_NONE, CreatedAt = (ulong)now, contributeDiary = contribute,
				AllianceLevel = a.Level,
			});
		}

		void Enter(AllianceLord l, AllianceData a, AllianceTitle title)
		{
			l.Alliance = a;
			l.Title = title;
			l.AlreadyJoined = true;
			l.DonateTotal = 0;
			l.DonateToday = 0;
			a.Members.Add(l);
			foreach (AllianceData other in AllAlliances) other.Applications.RemoveAll(kv => kv.Key == l);
		}

		void Quit(AllianceLord l)
		{
			if (l.Alliance != null) l.Alliance.Members.Remove(l);
			l.Alliance = null;
			l.Title = AllianceTitle.ALLIANCE_TITLE_NONE;
		}

		AllianceData AllianceOrThrow(AllianceLord l)
		{
			if (l.Alliance == null) throw new RuleException("You are not in an alliance.");
			return l.Alliance;
		}

		void CheckPurview(AllianceLord l, AlliancePurview purview)
		{
			AllianceOrThrow(l);
			if (!HasPurview(l.Title, purview))
				throw new RuleException("Your title (" + l.Title + ") has no right to " + purview.ToString().Replace('_', ' ') + ".");
		}

		void CheckFree(AllianceLord l, long now)
		{
			if (l.Alliance != null) throw new RuleException("You are already in an alliance.");
			if (now <= l.CanJoinAt) throw new RuleException("You left an alliance lately: you can join another in " + (l.CanJoinAt - now) + " s.");
		}

		public static bool ValidFlag(string flag)
		{
			if (string.IsNullOrEmpty(flag)) return false;
			string[] f = flag.Split('-');
			int n;
			return f.Length == 6 && Array.TrueForAll(f, s => int.TryParse(s, out n) && n >= 0);
		}

		// Creates the lord's alliance; null with the reasons when its name, tag or banner is already taken.
		public AllianceData CreateAlliance(Player p, string name, string tag, string flag, long now, List<AllianceValidateField> taken)
		{
			AllianceLord l = LordOf(p);
			CheckFree(l, now);
			name = (name ?? "").Trim();
			tag = (tag ?? "").Trim();
			if (name.Length < AllianceNameMin) throw new RuleException("The alliance name needs at least " + AllianceNameMin + " letters.");
			if (name.Length > AllianceNameMax) throw new RuleException("The alliance name may have at most " + AllianceNameMax + " letters.");
			if (tag.Length != AllianceTagLength) throw new RuleException("The alliance tag needs exactly " + AllianceTagLength + " letters.");
			if (!ValidFlag(flag)) throw new RuleException("Choose a banner.");
			long needLevel = ParameterValue("creat_alliance_need_level");
			if (p.Level < needLevel) throw new RuleException("Founding an alliance needs lord level " + needLevel + ".");
			if (AllAlliances.Exists(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)))
				taken.Add(new AllianceValidateField { type = AllianceValidateType.VALIDATE_ALLIANCE_NAME_DUPLICATED, message = "The name " + name + " is taken." });
			if (AllAlliances.Exists(a => string.Equals(a.Tag, tag, StringComparison.OrdinalIgnoreCase)))
				taken.Add(new AllianceValidateField { type = AllianceValidateType.VALIDATE_ALLIANCE_TAG_DUPLICATED, message = "The tag " + tag + " is taken." });
			if (AllAlliances.Exists(a => a.Flag == flag))
				taken.Add(new AllianceValidateField { type = AllianceValidateType.VALIDATE_ALLIANCE_FLAG_DUPLICATED, message = "That banner is taken." });
			if (taken.Count > 0) return null;
			PayGold(p, (ulong)ParameterValue("creat_alliance_need_gold"));
			var al = new AllianceData { Id = NewId("a"), RealmId = p.RealmId, Name = name, Tag = tag, Flag = flag, CreatedAt = now };
			AllAlliances.Add(al);
			Enter(l, al, AllianceTitle.ALLIANCE_TITLE_LEADER);
			Diary(al, DiaryCreated, l, l, now);
			// The free lords of the realm ask to join a new alliance they may join.
			foreach (AllianceLord free in LordsOfRealm(p.RealmId))
				if (free.IsNpc && free.Alliance == null && free.Level >= al.RequiredLevel)
					al.Applications.Add(new KeyValuePair<AllianceLord, long>(free, now));
			return al;
		}

		// Joins at once (open enrollment) or applies; true when joined.
		public bool Apply(Player p, string allianceId, long now)
		{
			AllianceLord l = LordOf(p);
			CheckFree(l, now);
			AllianceData a = FindAlliance(allianceId);
			if (a == null || a.RealmId != l.RealmId) throw new RuleException("No such alliance.");
			if (l.Level < a.RequiredLevel) throw new RuleException(a.Name + " takes lords of level " + a.RequiredLevel + " and above.");
			if (a.Members.Count >= MemberLimit(a)) throw new RuleException(a.Name + " is full.");
			if (a.OpenEnrollment)
			{
				Enter(l, a, AllianceTitle.ALLIANCE_TITLE_MEMBER);
				Diary(a, DiaryJoined, l, null, now);
				return true;
			}
			if (!a.OpenApplication) throw new RuleException(a.Name + " takes no applications.");
			a.Applications.RemoveAll(kv => kv.Key == l);
			a.Applications.Add(new KeyValuePair<AllianceLord, long>(l, now));
			return false;
		}

		// Accepts or turns down an application; the lord who joined (null when turned down).
		public AllianceLord AnswerApplication(Player p, string playerId, bool accept, long now)
		{
			AllianceLord op = LordOf(p);
			CheckPurview(op, AlliancePurview.deal_application);
			AllianceData a = op.Alliance;
			AllianceLord who = a.Applications.Find(kv => kv.Key.Id == playerId).Key;
			if (who == null) throw new RuleException("No such application.");
			a.Applications.RemoveAll(kv => kv.Key == who);
			if (!accept) return null;
			if (who.Alliance != null) throw new RuleException(who.Name + " has joined another alliance.");
			if (a.Members.Count >= MemberLimit(a)) throw new RuleException("The alliance is full.");
			Enter(who, a, AllianceTitle.ALLIANCE_TITLE_MEMBER);
			Diary(a, DiaryJoined, who, op, now);
			return who;
		}

		public void Leave(Player p, long now)
		{
			AllianceLord l = LordOf(p);
			AllianceData a = AllianceOrThrow(l);
			if (l.Title == AllianceTitle.ALLIANCE_TITLE_LEADER) throw new RuleException("The leader can't leave: hand the leadership on or disband the alliance.");
			Diary(a, DiaryLeft, l, null, now);
			Quit(l);
			// A new lord (still under protection) may join again at once.
			if (now > p.CreateAt + ParameterValue("new_player_protection_time")) l.CanJoinAt = now + RejoinCooldown;
		}

		AllianceLord MemberOrThrow(AllianceData a, string playerId)
		{
			AllianceLord m = a.Members.Find(x => x.Id == playerId);
			if (m == null) throw new RuleException("That lord is not in your alliance.");
			return m;
		}

		public AllianceLord Kick(Player p, string playerId, long now)
		{
			AllianceLord op = LordOf(p);
			CheckPurview(op, AlliancePurview.kick_off_alliance_member);
			AllianceLord m = MemberOrThrow(op.Alliance, playerId);
			if (!Outranks(op.Title, m.Title)) throw new RuleException("You can only expel lords below your title.");
			Diary(op.Alliance, DiaryKicked, m, op, now);
			Quit(m);
			return m;
		}

		// Gives a member a title; the leader handing on the leadership takes the member's old title.
		public AllianceLord ChangeTitle(Player p, string playerId, AllianceTitle title, long now)
		{
			AllianceLord op = LordOf(p);
			CheckPurview(op, AlliancePurview.change_rank);
			AllianceData a = op.Alliance;
			AllianceLord m = MemberOrThrow(a, playerId);
			if (m == op) throw new RuleException("You can't change your own title.");
			if (Array.IndexOf(Titles, title) < 0) throw new RuleException("No such title.");
			if (!Outranks(op.Title, m.Title)) throw new RuleException("You can only change the title of lords below you.");
			if (title == m.Title) throw new RuleException(m.Name + " already has that title.");
			if (title == AllianceTitle.ALLIANCE_TITLE_LEADER)
			{
				if (op.Title != AllianceTitle.ALLIANCE_TITLE_LEADER) throw new RuleException("Only the leader can hand on the leadership.");
				op.Title = m.Title;
				m.Title = title;
			}
			else
			{
				if (!Outranks(op.Title, title)) throw new RuleException("You can only give titles below your own.");
				if (TitleCount(a, title) >= TitleLimit(a, title)) throw new RuleException("No place is left for that title.");
				m.Title = title;
			}
			Diary(a, DiaryTitle, m, op, now);
			return m;
		}

		public void Manage(Player p, RqAllianceManagement rq, long now)
		{
			AllianceLord op = LordOf(p);
			AllianceData a = AllianceOrThrow(op);
			switch (rq.type)
			{
				case AllianceManagementType.MANAGEMENT_DISMISS:
					CheckPurview(op, AlliancePurview.dismiss_alliance);
					if (a.DismissAt != 0) throw new RuleException("The alliance is already being disbanded.");
					GdsRow row = AllianceRow(a.Level);
					a.DismissAt = now + (row != null ? row.Int("disband_time") : 0);
					break;
				case AllianceManagementType.MANAGEMENT_CANCEL_DISMISS:
					CheckPurview(op, AlliancePurview.dismiss_alliance);
					a.DismissAt = 0;
					break;
				case AllianceManagementType.MANAGEMENT_CHANGE_OPEN_APPLICATION:
					CheckPurview(op, AlliancePurview.join_set);
					a.OpenApplication = rq.openApplication;
					break;
				case AllianceManagementType.MANAGEMENT_CHANGE_OPEN_ENROLLMENT:
					CheckPurview(op, AlliancePurview.join_set);
					a.OpenEnrollment = rq.openEnrollment;
					break;
				case AllianceManagementType.MANAGEMENT_CHANGE_REQUIRED_LEVEL:
					CheckPurview(op, AlliancePurview.require_level_set);
					int maxLevel = 0;
					foreach (GdsRow r in Gds["player_level"].Rows) maxLevel = Math.Max(maxLevel, r.Int("player_lv"));
					if (rq.requiredLevel < 1 || rq.requiredLevel > maxLevel) throw new RuleException("The required level goes from 1 to " + maxLevel + ".");
					a.RequiredLevel = rq.requiredLevel;
					break;
				case AllianceManagementType.MANAGEMENT_CHANGE_FLAG:
					CheckPurview(op, AlliancePurview.change_flag);
					if (!ValidFlag(rq.flag)) throw new RuleException("Choose a banner.");
					if (AllAlliances.Exists(x => x != a && x.Flag == rq.flag)) throw new RuleException("That banner is taken.");
					a.Flag = rq.flag;
					break;
				case AllianceManagementType.MANAGEMENT_CHANGE_DESC:
					CheckPurview(op, AlliancePurview.edit_outside_announcement);
					a.Desc = rq.desc ?? "";
					break;
				case AllianceManagementType.MANAGEMENT_CHANGE_ANNOUNCEMENT:
					CheckPurview(op, AlliancePurview.edit_inside_announcement);
					a.Announcement = rq.announcement ?? "";
					break;
				case AllianceManagementType.MANAGEMENT_UPGRADE:
					CheckPurview(op, AlliancePurview.upgrade_alliance);
					if (a.UpgradeAt >= now) throw new RuleException("The alliance is already being upgraded.");
					if (a.Level >= MaxAllianceLevel()) throw new RuleException("The alliance is at its highest level.");
					GdsRow cur = AllianceRow(a.Level);
					ulong fund = (ulong)cur.Int("need_fund");
					if (a.Gold < fund) throw new RuleException("The alliance fund needs " + fund + " gold.");
					a.Gold -= fund;
					a.UpgradeAt = now + cur.Int("need_time");
					break;
				default:
					throw new RuleException("Unknown alliance setting.");
			}
		}

		#endregion

		#region donations and store

		void RollDay(AllianceLord l, long now)
		{
			if (l.DonateDay != Day(now)) { l.DonateDay = Day(now); l.DonateToday = 0; }
			if (l.HelpDay != Day(now)) { l.HelpDay = Day(now); l.HelpEarned = 0; }
			if (l.WareDay != Day(now)) { l.WareDay = Day(now); l.WaresBought.Clear(); }
		}

		public void RollDays(AllianceLord l) { RollDay(l, Now); }

		// alliance_contribute's row for a kind of donation (contribute_content "type|name|quantity").
		public GdsRow ContributeRow(ItemType type)
		{
			return Gds["alliance_contribute"].Find(r => r.Str("contribute_content").Split('|')[0] == ((int)type).ToString(CultureInfo.InvariantCulture));
		}

		// Donates whole bundles; the points (capped by what is left of today's limit) and the fund gained.
		public ulong Donate(Player p, ulong food, ulong wood, ulong silver, ulong item, long now, out ulong fund)
		{
			AllianceLord l = LordOf(p);
			AllianceData a = AllianceOrThrow(l);
			RollDay(l, now);
			var gifts = new[]
			{
				new KeyValuePair<ItemType, ulong>(ItemType.ITEM_FOOD, food), new KeyValuePair<ItemType, ulong>(ItemType.ITEM_WOOD, wood),
				new KeyValuePair<ItemType, ulong>(ItemType.ITEM_SILVER, silver), new KeyValuePair<ItemType, ulong>(ItemType.ITEM_NORMAL, item),
			};
			ulong points = 0;
			fund = 0;
			string itemName = null;
			foreach (var g in gifts)
			{
				if (g.Value == 0) continue;
				GdsRow row = ContributeRow(g.Key);
				if (row == null) throw new RuleException("The alliance takes no " + g.Key + ".");
				string[] content = row.Str("contribute_content").Split('|');
				ulong bundle = ulong.Parse(content[2], CultureInfo.InvariantCulture);
				if (g.Value % bundle != 0) throw new RuleException(content[1] + " is given in bundles of " + bundle + ".");
				points += g.Value / bundle * (ulong)row.Int("contribute");
				fund += g.Value / bundle * (ulong)row.Int("alliance_resource");
				if (g.Key == ItemType.ITEM_NORMAL)
				{
					itemName = content[1];
					if ((ulong)ItemCount(p, itemName) < g.Value) throw new RuleException("Not enough " + itemName + ".");
				}
			}
			if (points == 0) throw new RuleException("Nothing to donate.");
			ulong left = DailyDonateLimit(a) - Math.Min(DailyDonateLimit(a), l.DonateToday);
			if (left == 0) throw new RuleException("Today's contribution limit is reached.");
			points = Math.Min(points, left);
			Pay(p.City, food, wood, silver);
			if (itemName != null) TakeItem(p, itemName, (int)item);
			l.DonateToday += points;
			l.DonateTotal += points;
			l.ContributePoints += points;
			a.Gold += fund;
			Diary(a, DiaryDonated, l, null, now, new ContributeDiary { gold = fund, contribute = points });
			return points;
		}

		public Dictionary<int, int> WaresBought(AllianceLord l)
		{
			RollDay(l, Now);
			return l.WaresBought;
		}

		// Buys from the alliance store with contribution points; today's buys of a ware are capped by its ware_quantity.
		public ulong BuyWare(Player p, int wareId, int qty, long now)
		{
			AllianceLord l = LordOf(p);
			AllianceData a = AllianceOrThrow(l);
			RollDay(l, now);
			GdsRow row = Gds["alliance_shop"].By("ware_id", wareId);
			if (row == null) throw new RuleException("No such ware.");
			if (qty <= 0) throw new RuleException("Buy at least one.");
			if (a.Level < (uint)row.Int("limit_alliance_level")) throw new RuleException("The alliance needs level " + row.Int("limit_alliance_level") + ".");
			string[] content = row.Str("ware_content").Split('|');
			int bought;
			l.WaresBought.TryGetValue(wareId, out bought);
			int cap = int.Parse(content[2], CultureInfo.InvariantCulture);
			if (bought + qty > cap) throw new RuleException("Only " + (cap - bought) + " left today.");
			ulong cost = (ulong)row.Int("ware_price") * (ulong)qty;
			if (l.ContributePoints < cost) throw new RuleException("Needs " + cost + " contribution points.");
			l.ContributePoints -= cost;
			l.WaresBought[wareId] = bought + qty;
			Give(p, new List<string[]> { new[] { content[0], content[1], qty.ToString(CultureInfo.InvariantCulture) } });
			return cost;
		}

		#endregion

		#region help

		JobHelp HelpOf(string jobId)
		{
			JobHelp h;
			if (!m_JobHelp.TryGetValue(jobId, out h)) m_JobHelp[jobId] = h = new JobHelp();
			return h;
		}

		public JobHelp JobHelpOf(string jobId) { return HelpOf(jobId); }

		// A computed lord's building job: a new one as soon as the last is over.
		public NpcJob NpcJobOf(AllianceLord l, long now)
		{
			if (l.Job == null || (long)l.Job.RunAt <= now)
			{
				uint d = 600 + l.NpcLevel * 120;
				l.Job = new NpcJob { Id = NewId("j"), Duration = d, RunAt = (ulong)(now + d) };
			}
			return l.Job;
		}

		// A lord's jobs open for help: building and research jobs longer than the free 5 minutes, under the help cap.
		public List<KeyValuePair<string, Job>> OpenJobs(AllianceLord l, long now)
		{
			var list = new List<KeyValuePair<string, Job>>();
			if (l.IsNpc)
			{
				NpcJob nj = NpcJobOf(l, now);
				if (HelpOf(nj.Id).Count < HelpMax) list.Add(new KeyValuePair<string, Job>(nj.Id, null));
				return list;
			}
			foreach (Job j in l.Player.Jobs.Values)
				if ((j.Kind == JobKind.Building || j.Kind == JobKind.Research) && j.Duration > 300 && (long)j.RunAt > now && HelpOf(j.Id).Count < HelpMax)
					list.Add(new KeyValuePair<string, Job>(j.Id, j));
			return list;
		}

		// The other members' jobs this lord has not helped yet.
		public List<KeyValuePair<AllianceLord, KeyValuePair<string, Job>>> JobsToHelp(AllianceLord l, long now)
		{
			var list = new List<KeyValuePair<AllianceLord, KeyValuePair<string, Job>>>();
			if (l.Alliance == null) return list;
			foreach (AllianceLord m in l.Alliance.Members)
			{
				if (m == l) continue;
				foreach (var j in OpenJobs(m, now))
					if (!HelpOf(j.Key).Helpers.Contains(l.Id)) list.Add(new KeyValuePair<AllianceLord, KeyValuePair<string, Job>>(m, j));
			}
			return list;
		}

		// Each help takes 1% of the job's time off (at least a minute) and earns a point, up to the day's limit.
		public List<HelpGiven> HelpAll(Player p, long now)
		{
			AllianceLord l = LordOf(p);
			AllianceOrThrow(l);
			RollDay(l, now);
			var done = new List<HelpGiven>();
			foreach (var kv in JobsToHelp(l, now))
			{
				JobHelp h = HelpOf(kv.Value.Key);
				Job j = kv.Value.Value;
				uint duration = j != null ? j.Duration : kv.Key.Job.Duration;
				uint cut = Math.Max(60u, duration / 100);
				if (j != null) j.RunAt = j.RunAt > cut ? j.RunAt - cut : 0;
				else kv.Key.Job.RunAt -= cut;
				h.Count++;
				h.Cut += cut;
				h.Helpers.Add(l.Id);
				if (l.HelpEarned < HelpPointLimit) { l.HelpEarned++; l.ContributePoints++; }
				done.Add(new HelpGiven { Owner = kv.Key, Job = j, Cut = cut });
			}
			if (done.Count == 0) throw new RuleException("No one needs help now.");
			return done;
		}

		#endregion

		#region transport and move

		AllianceLord MemberAt(AllianceData a, uint x, uint y)
		{
			return a.Members.Find(m => m.X == x && m.Y == y);
		}

		// The alliance rules of a transport (the march itself is the map's): the target is another member's city; the
		// market sends at most max_resource_transportation, squad_count at a time (busy: transports out now), and keeps
		// tax_rate (1/10000) on the way. The amounts delivered, as silver, food, wood.
		public ulong[] TransportLoad(Player p, uint toX, uint toY, ulong silver, ulong food, ulong wood, int busy)
		{
			AllianceLord l = LordOf(p);
			AllianceData a = AllianceOrThrow(l);
			AllianceLord to = MemberAt(a, toX, toY);
			if (to == null || to == l) throw new RuleException("No other member of your alliance lives there.");
			uint market = MaxLevel(p, "market");
			GdsRow row = market > 0 ? BuildingLevelRow("market", market) : null;
			if (row == null) throw new RuleException("Build a market first.");
			ulong total = silver + food + wood;
			if (total == 0) throw new RuleException("Load something to send.");
			if (total > (ulong)row.Int("max_resource_transportation")) throw new RuleException("The market sends at most " + row.Int("max_resource_transportation") + " at a time.");
			if (busy >= row.Int("squad_count")) throw new RuleException("All transport squads are out.");
			ulong keep = (ulong)(10000 - row.Int("tax_rate"));
			return new[] { silver * keep / 10000, food * keep / 10000, wood * keep / 10000 };
		}

		bool Occupied(uint realmId, uint x, uint y)
		{
			foreach (AllianceLord l in LordsOfRealm(realmId))
				if (l.X == x && l.Y == y) return true;
			return false;
		}

		// The alliance move (item alliance_movecity): the city goes to the nearest free tile by a member's city.
		public void MoveCityNear(Player p, string memberId)
		{
			AllianceLord l = LordOf(p);
			AllianceData a = AllianceOrThrow(l);
			AllianceLord m = MemberOrThrow(a, memberId);
			if (m == l) throw new RuleException("Choose another member.");
			if (ItemCount(p, MoveCityItem) < 1) throw new RuleException("You have no " + MoveCityItem + ".");
			for (int r = 1; r <= 5; r++)
				for (int dy = -r; dy <= r; dy++)
					for (int dx = -r; dx <= r; dx++)
					{
						if (Math.Max(Math.Abs(dx), Math.Abs(dy)) != r) continue;
						long x = m.X + dx, y = m.Y + dy;
						if (x < 0 || y < 0 || Occupied(p.RealmId, (uint)x, (uint)y)) continue;
						TakeItem(p, MoveCityItem, 1);
						p.City.X = (uint)x;
						p.City.Y = (uint)y;
						return;
					}
			throw new RuleException("There is no free place near " + m.Name + ".");
		}

		#endregion

		#region battle reports

		RaidPlayerInfo RaidInfo(AllianceLord l)
		{
			AllianceData a = l.Alliance;
			return new RaidPlayerInfo
			{
				playerId = l.Id, playerName = l.Name, playerIcon = l.Icon, playerLevel = l.Level, allianceId = a != null ? a.Id : "",
				allianceTag = a != null ? a.Tag : "", x = l.X, y = l.Y, camp = l.Camp,
			};
		}

		// The attacks on their way to the members' cities and the members' own on their way to other lords' (the map's
		// marches): the alliance's alarms.
		public List<AllianceRaid> AllianceRaids(AllianceData a)
		{
			var list = new List<AllianceRaid>();
			Action<March, AllianceLord, AllianceLord> add = (x, attacker, defender) => list.Add(new AllianceRaid
			{
				id = x.Info.id, attacker = RaidInfo(attacker), defender = RaidInfo(defender), type = RaidType.RAID_TYPE_ATTACK,
				raidAt = x.Info.jobParams != null ? x.Info.jobParams.endAt : 0,
			});
			foreach (AllianceLord m in a.Members)
				if (m.Player != null)
				{
					foreach (March x in MarchesAgainst(m.Player))
						add(x, LordOf(x.Owner), m);
					foreach (March x in MarchesOf(m.Player))
						if (x.Target != null && LordOf(x.Target).Alliance != a && x.Info.marchStatus == MarchStatus.MARCH_STATUS_MARCHING
							&& x.Info.marchType == MarchType.ATTACK_MARCH)
							add(x, m, LordOf(x.Target));
				}
			return list;
		}

		// A battle a member fought (the map's and the city war's battles between lords tell it): a line in the battle reports
		// of each side's alliance. The result is the attacker's win, or a defender's win by its number, 2.
		public void AllianceBattle(Player attacker, Player defender, MarchType type, bool attackerWon, BattleLocation location, long now)
		{
			BattleResult result = attackerWon ? BattleResult.RESULT_ATTACKER : (BattleResult)2;
			AllianceLord a = LordOf(attacker), d = LordOf(defender);
			Func<AllianceLord, RaidHistoryPlayerInfo> info = l => new RaidHistoryPlayerInfo
			{
				playerId = l.Id, playerName = l.Name, allianceId = l.Alliance != null ? l.Alliance.Id : "", allianceTag = l.Alliance != null ? l.Alliance.Tag : "",
			};
			var h = new AllianceRaidHistory { id = NewId("h"), type = type, result = result, attacker = info(a), defender = info(d), location = location, createdAt = (ulong)now };
			if (a.Alliance != null) a.Alliance.History.Add(h);
			if (d.Alliance != null && d.Alliance != a.Alliance) d.Alliance.History.Add(h);
		}

		#endregion

		#region time

		// What time has brought: upgrades finished, alliances disbanded.
		public List<AllianceDue> SettleAlliances(long now)
		{
			var due = new List<AllianceDue>();
			foreach (AllianceData a in AllAlliances.ToArray())
			{
				if (a.UpgradeAt != 0 && a.UpgradeAt < now)
				{
					a.UpgradeAt = 0;
					a.Level++;
					Diary(a, DiaryUpgraded, null, null, now);
					due.Add(new AllianceDue { Alliance = a, Members = new List<AllianceLord>(a.Members), Upgraded = true });
				}
				if (a.DismissAt != 0 && a.DismissAt <= now)
				{
					var members = new List<AllianceLord>(a.Members);
					foreach (AllianceLord m in members) Quit(m);
					AllAlliances.Remove(a);
					due.Add(new AllianceDue { Alliance = a, Members = members, Disbanded = true });
				}
			}
			return due;
		}

		#endregion
	}
}
