// Game server stand-in: the reply messages (src/proto_structs types) built from the state, one per client view of it.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using proto_structs;

	public static class Messages
	{
		public static User User(Account a)
		{
			return new User { id = a.UserId, currentRealmId = a.CurrentRealmId, createdAt = a.CreatedAt };
		}

		public static RpPlayer Player(GameState st, Player p)
		{
			return new RpPlayer
			{
				id = p.Id,
				userId = p.Account.UserId,
				name = p.Name,
				desc = p.Desc,
				level = p.Level,
				exp = p.Exp,
				power = st.Power(p),
				realmId = p.RealmId,
				gold = p.Gold,
				campType = p.Camp,
				icon = p.Icon,
				allianceId = st.AllianceIdOf(p),
				allianceTitle = st.LordOf(p).Title,
				alreadyJoinedAlliance = st.LordOf(p).AlreadyJoined,
				canJoinAllianceAt = st.LordOf(p).CanJoinAt,
				playerContributePoints = st.LordOf(p).ContributePoints,
				vipExperience = p.VipExp,
				accCounts = st.AccCounts(p, GameState.Now),
				claimedAcc = st.ClaimedAccToday(p, GameState.Now),
				energy = p.Energy,
				lastEnergySpawnAt = p.LastEnergySpawnAt,
				createAt = p.CreateAt,
				nameChangedTimes = p.NameChangedTimes,
				feats = p.Feats, featsLevel = p.FeatsLevel, getFeatsToday = st.GloryToday(p, GameState.Now), lastTimeFeatsAward = p.LastFeatsAwardAt,
				shareExp = p.ShareExp,
				growthPoint = p.GrowthPoint,
				shareSkillPoint = p.SkillPoints,
				lastSkillPointSpawnAt = st.SkillPointStart(p),
			};
		}

		public static RpCity City(City c)
		{
			var rp = new RpCity
			{
				id = c.Id, x = c.X, y = c.Y,
				food = c.Food, wood = c.Wood, silver = c.Silver,
				defenseUntil = c.DefenseUntil,
				defenseTeamId = c.DefenseTeamId ?? "",
			};
			for (int i = 1; i <= 4; i++)
				rp.satelliteCities.Add(new SatelliteCity { satelliteCityPos = i, satelliteCityType = c.Satellites[i - 1] });
			return rp;
		}

		public static RpBuildingList Buildings(City c)
		{
			var rp = new RpBuildingList();
			foreach (Slot s in c.Slots.Values)
				rp.buildingList.Add(new Building { id = s.BuildingId, level = s.Level, slot = s.Id, name = s.Name });
			return rp;
		}

		public static RpResBuildingList ResBuildings(City c)
		{
			var rp = new RpResBuildingList();
			foreach (Slot s in c.Slots.Values)
				if (s.Level > 0 && GameState.ResKind(s.Name) != null)
					rp.resBuildingList.Add(new ResBuilding { slot = s.Id, value = s.ResValue, lastUpdatedAt = s.ResUpdatedAt });
			return rp;
		}

		public static RpJobInfo Job(Job j)
		{
			return new RpJobInfo { id = j.Id, type = (uint)j.Kind, args = j.Args, runAt = j.RunAt, duration = j.Duration };
		}

		public static RpJobInfoList Jobs(Player p)
		{
			var rp = new RpJobInfoList();
			foreach (Job j in p.Jobs.Values) rp.jobList.Add(Job(j));
			return rp;
		}

		public static string TrainingArgs(string troop, int level, ulong qty)
		{
			return JsonConvert.SerializeObject(new Dictionary<string, object> { { "type", troop }, { "quantity", qty }, { "level", level } });
		}

		public static RpUnitList Units(Player p)
		{
			var rp = new RpUnitList { Infantry = new Unit(), Pikeman = new Unit(), Cavalry = new Unit(), Archer = new Unit() };
			foreach (var kv in p.Units)
			{
				if (kv.Value == 0) continue;
				string[] k = kv.Key.Split('|');
				Unit u;
				switch (k[0])
				{
					case "infantry": u = rp.Infantry; break;
					case "pikeman": u = rp.Pikeman; break;
					case "cavalry": u = rp.Cavalry; break;
					case "archer": u = rp.Archer; break;
					default: continue;
				}
				u.LevelList.Add(new LevelInfo { Level = int.Parse(k[1]), Quantity = kv.Value });
			}
			return rp;
		}

		public static RpGeneralList Generals(Player p)
		{
			var rp = new RpGeneralList();
			rp.generalList.AddRange(p.Generals);
			return rp;
		}

		public static RpPlayerItemList Items(Player p)
		{
			var rp = new RpPlayerItemList();
			foreach (var kv in p.Items) rp.itemList.Add(new PlayerItem { name = kv.Key, quantity = kv.Value });
			return rp;
		}

		public static RpResearchList Research(Player p)
		{
			var rp = new RpResearchList();
			foreach (var kv in p.Research) rp.researchList.Add(new ResearchInfo { name = kv.Key, level = kv.Value });
			return rp;
		}

		public static RpQuests Quests(GameState st, Player p)
		{
			List<uint> done;
			List<RpOnGoingQuest> open;
			st.QuestState(p, out done, out open);
			var rp = new RpQuests();
			rp.completedQuests.AddRange(done);
			rp.onGoingQuests.AddRange(open);
			return rp;
		}

		public static proto_structs.Realm Realm(RealmInfo r, Account a)
		{
			var rp = new proto_structs.Realm { id = r.Id, name = r.Name, locale = Locale.EN, status = RealmStatus.REALM_STATUS_LOW, openAt = 0 };
			Player p;
			if (a != null && a.Players.TryGetValue(r.Id, out p))
			{
				rp.hasPlayer = true;
				rp.playerList.Add(new PlayerInRealm
				{
					playerId = p.Id, playerLevel = p.Level, playerName = p.Name, playerIcon = p.Icon,
					lastLoginAt = (ulong)p.LastLoginAt, camp = p.Camp,
				});
			}
			return rp;
		}

		// The next daily refresh: midnight UTC, in s.
		public static ulong NextRefresh()
		{
			DateTime now = DateTime.UtcNow;
			return (ulong)new DateTimeOffset(now.Date.AddDays(1), TimeSpan.Zero).ToUnixTimeSeconds();
		}
	}
}
