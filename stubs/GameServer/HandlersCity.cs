// Game server stand-in: the city requests. Building and upgrading (cost, requirements and time from city_building, one
// building job at a time in the city and one in its outer cities), collecting from resource buildings (rates and limits
// from building_farm/home/loggingcamp), training and dismissing troops (troop_stats, camp capacities), research
// (research), instant finishes for gold, and the timed jobs that finish on their own.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using common;
	using proto_structs;

	public partial class Handlers
	{
		void RegisterCity()
		{
			On(RequestId.H_PUT_UPGRADE_BUILDING, UpgradeBuilding);
			On(RequestId.H_INSTANCE_UPGRADE_BUILDING, InstantUpgradeBuilding);
			On(RequestId.H_PUT_INSTNANT_JOB, InstantJob);
			On(RequestId.H_GATHER_RES, GatherRes);
			On(RequestId.H_GATHER_RES_ALL, GatherResAll);
			On(RequestId.H_UNIT_LIST, UnitList);
			On(RequestId.H_TRAIN_UNIT, TrainUnit);
			On(RequestId.H_INSTANCE_TRAIN_UNIT, InstantTrainUnit);
			On(RequestId.H_DISSMISS_UNIT, DismissUnit);
			On(RequestId.H_RESEARCH_LIST, ResearchList);
			On(RequestId.H_UPGRADE_RESEARCH, UpgradeResearch);
			On(RequestId.H_INSTANT_RESEARCH, InstantResearch);
		}

		static uint Seconds(double s) { return (uint)Math.Max(1, Math.Ceiling(s)); }

		void CheckCity(Player p, string cityId)
		{
			if (!string.IsNullOrEmpty(cityId) && cityId != p.City.Id) throw new RuleException("That is not your city.");
		}

		Slot CitySlot(Player p, RqBuilding rq)
		{
			CheckCity(p, rq.cityId);
			Slot s;
			// An outer city's slot (OuterSlot) names its city; a request from its view names it too (collects don't).
			if ((rq.cityPosition != 0 && rq.slot / 10000 != rq.cityPosition) || !p.City.Slots.TryGetValue(rq.slot, out s)) throw new RuleException("No building slot " + rq.slot + ".");
			if (!string.IsNullOrEmpty(rq.buildingId) && rq.buildingId != s.BuildingId) throw new RuleException("That building is not in slot " + rq.slot + ".");
			return s;
		}

		// The next level's row, checked against the requirements and the building queue.
		GdsRow NextLevel(Player p, Slot s)
		{
			GdsRow next = m_St.BuildingRow(s.Name, s.Level + 1);
			if (next == null) throw new RuleException(s.Name + " is at its highest level.");
			if (m_St.JobOf(p, GameState.BuildingKind(s.Id), j => j.Slot == s.Id) != null) throw new RuleException("That building is already being upgraded.");
			string unmet = m_St.Unmet(p, next);
			if (unmet != null) throw new RuleException(unmet);
			return next;
		}

		string UpgradeBuilding(Reply r, object o)
		{
			Player p = r.Player;
			Slot s = CitySlot(p, (RqBuilding)o);
			GdsRow next = NextLevel(p, s);
			JobKind kind = GameState.BuildingKind(s.Id);
			if (m_St.JobOf(p, kind) != null) throw new RuleException("The builders are busy with another building.");
			m_St.Pay(p.City, (ulong)next.Int("need_food"), (ulong)next.Int("need_wood"), (ulong)next.Int("need_silver"));
			foreach (var item in next.Pairs("need_item")) m_St.TakeItem(p, item.Key, item.Value);
			// need_time is in ms (as the client reads it).
			Job j = m_St.AddJob(p, kind, s.Id.ToString(), Seconds(next.Int("need_time") / 1000.0), GameState.Now);
			j.Slot = s.Id;
			r.Push(ResponseId.CITY, Messages.City(p.City));
			if (next.Pairs("need_item").Count > 0) r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.JOB_INFO, Messages.Job(j));
			r.Done();
			return s.Name + " slot " + s.Id + " to level " + (s.Level + 1) + ", " + j.Duration + " s, job " + j.Id;
		}

		string InstantUpgradeBuilding(Reply r, object o)
		{
			Player p = r.Player;
			Slot s = CitySlot(p, (RqBuilding)o);
			GdsRow next = NextLevel(p, s);
			int gold = m_St.InstantGold(p, next.Int("need_time") / 1000, next.Int("need_food"), next.Int("need_wood"), next.Int("need_silver"));
			foreach (var item in next.Pairs("need_item"))
				if (m_St.ItemCount(p, item.Key) < item.Value) throw new RuleException("Needs " + item.Value + " " + item.Key + ".");
			m_St.PayGold(p, (ulong)gold);
			foreach (var item in next.Pairs("need_item")) m_St.TakeItem(p, item.Key, item.Value);
			m_St.LevelUp(p, s, GameState.Now);
			PushAfter(r, p, true, false, false);
			r.Done();
			return s.Name + " slot " + s.Id + " now level " + s.Level + " for " + gold + " gold";
		}

		string InstantJob(Reply r, object o)
		{
			var rq = (RqInstantJob)o;
			Player p = r.Player;
			Job j;
			if (!p.Jobs.TryGetValue(rq.id ?? "", out j)) throw new RuleException("No such job.");
			long now = GameState.Now;
			int gold = m_St.FinishGold(p, j, now);
			m_St.PayGold(p, (ulong)gold);
			m_St.Finish(p, j, now);
			PushAfter(r, p, GameState.IsBuilding(j.Kind), j.Kind == JobKind.Training, j.Kind == JobKind.Research, j);
			r.Done();
			return "job " + j.Id + " finished for " + gold + " gold";
		}

		// The lists a change touched, the jobs done (after the lists: the client's refresh on JOB_COMPLETE reads
		// them), then the lord (exp, level, gold, power) and the quests.
		void PushAfter(Reply r, Player p, bool buildings, bool units, bool research, params Job[] done)
		{
			if (buildings)
			{
				r.Push(ResponseId.BUILDING_LIST, Messages.Buildings(p.City));
				r.Push(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(p.City));
			}
			if (units) r.Push(ResponseId.UNIT_LIST, Messages.Units(p));
			if (research) r.Push(ResponseId.RESEARCH_LIST, Messages.Research(p));
			foreach (Job j in done) r.Push(ResponseId.JOB_COMPLETE, new RpJobComplete { completedJobId = j.Id });
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.PLAYER, Messages.Player(m_St, p));
			r.Push(ResponseId.PLAYER_ITEM_LIST, Messages.Items(p));
			r.Push(ResponseId.QUESTS, Messages.Quests(m_St, p));
		}

		// Called each second: the player's jobs whose time is up are finished and pushed.
		public string FinishDueJobs(Reply r, Player p)
		{
			long now = GameState.Now;
			List<Job> due = m_St.DueJobs(p, now);
			if (due.Count == 0) return null;
			bool b = false, u = false, re = false;
			var names = new List<string>();
			foreach (Job j in due)
			{
				m_St.Finish(p, j, now);
				b |= GameState.IsBuilding(j.Kind); u |= j.Kind == JobKind.Training; re |= j.Kind == JobKind.Research;
				names.Add(j.Id + " " + j.Kind);
			}
			PushAfter(r, p, b, u, re, due.ToArray());
			return "jobs done: " + string.Join(", ", names);
		}

		string GatherRes(Reply r, object o)
		{
			Player p = r.Player;
			Slot s = CitySlot(p, (RqBuilding)o);
			if (GameState.ResKind(s.Name) == null || s.Level == 0) throw new RuleException("Nothing to collect there.");
			ulong got = m_St.Collect(p.City, s, GameState.Now);
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(p.City));
			r.Done();
			return got + " " + GameState.ResKind(s.Name) + " from slot " + s.Id;
		}

		string GatherResAll(Reply r, object o)
		{
			Player p = r.Player;
			CheckCity(p, ((RqBuilding)o).cityId);
			long now = GameState.Now;
			var got = new Dictionary<string, ulong> { { "food", 0 }, { "wood", 0 }, { "silver", 0 } };
			foreach (Slot s in p.City.Slots.Values)
			{
				string kind = GameState.ResKind(s.Name);
				if (kind != null && s.Level > 0) got[kind] += m_St.Collect(p.City, s, now);
			}
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.RES_BUILDING_LIST, Messages.ResBuildings(p.City));
			r.Done();
			return "food " + got["food"] + ", wood " + got["wood"] + ", silver " + got["silver"];
		}

		string UnitList(Reply r, object o)
		{
			CheckCity(r.Player, ((RqCity)o).cityId);
			r.Push(ResponseId.UNIT_LIST, Messages.Units(r.Player));
			r.Done();
			return null;
		}

		// The troop row, checked: its camp and research, the camp's batch size and the troop capacity.
		GdsRow Trainable(Player p, RqTraining rq)
		{
			CheckCity(p, rq.cityId);
			string type = (rq.type ?? "").ToLowerInvariant();
			GdsRow row = m_St.TroopRow(type, rq.level);
			if (row == null) throw new RuleException("No troop " + rq.type + " of level " + rq.level + ".");
			if (rq.quantity == 0) throw new RuleException("Train at least one.");
			string unmet = m_St.Unmet(p, row);
			if (unmet != null) throw new RuleException(unmet);
			uint camp = m_St.MaxLevel(p, type + "camp");
			GdsRow campRow = m_St.BuildingLevelRow(type + "camp", camp);
			if (campRow == null) throw new RuleException("Build a " + type + "camp first.");
			if (rq.quantity > (ulong)campRow.Int("train_capacity")) throw new RuleException("The camp trains at most " + campRow.Int("train_capacity") + " at a time.");
			if (m_St.TroopCount(p) + rq.quantity > m_St.TroopCapacity(p)) throw new RuleException("Not enough room for more troops (capacity " + m_St.TroopCapacity(p) + ").");
			return row;
		}

		string TrainUnit(Reply r, object o)
		{
			var rq = (RqTraining)o;
			Player p = r.Player;
			GdsRow row = Trainable(p, rq);
			string type = row.Str("troop_name");
			if (m_St.JobOf(p, JobKind.Training, j => j.Troop == type) != null) throw new RuleException("The " + type + "camp is already training.");
			ulong q = rq.quantity;
			m_St.Pay(p.City, (ulong)row.Int("need_food") * q, (ulong)row.Int("need_wood") * q, (ulong)row.Int("need_silver") * q);
			// need_time is in ms per troop (TroopProxy.GetInstantTrainRuby).
			Job job = m_St.AddJob(p, JobKind.Training, Messages.TrainingArgs(type, rq.level, q), Seconds(row.Int("need_time") * (double)q / 1000), GameState.Now);
			job.Troop = type; job.TroopLevel = rq.level; job.Quantity = q;
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.JOB_INFO, Messages.Job(job));
			r.Done();
			return q + " " + type + " level " + rq.level + ", " + job.Duration + " s, job " + job.Id;
		}

		string InstantTrainUnit(Reply r, object o)
		{
			var rq = (RqTraining)o;
			Player p = r.Player;
			GdsRow row = Trainable(p, rq);
			ulong q = rq.quantity;
			int gold = m_St.InstantGold(p, row.Int("need_time") * (double)q / 1000, row.Int("need_food") * (double)q, 0, 0);
			m_St.PayGold(p, (ulong)gold);
			m_St.AddUnits(p, row.Str("troop_name"), rq.level, q);
			PushAfter(r, p, false, true, false);
			r.Done();
			return q + " " + row.Str("troop_name") + " level " + rq.level + " for " + gold + " gold";
		}

		string DismissUnit(Reply r, object o)
		{
			var rq = (RqDismissUnit)o;
			Player p = r.Player;
			CheckCity(p, rq.cityId);
			string key = (rq.type ?? "").ToLowerInvariant() + "|" + rq.level;
			ulong have;
			p.Units.TryGetValue(key, out have);
			if (rq.quantity == 0 || rq.quantity > have) throw new RuleException("You have " + have + " of those.");
			p.Units[key] = have - rq.quantity;
			ulong food = m_St.DismissFood((rq.type ?? "").ToLowerInvariant(), rq.level, rq.quantity);
			p.City.Food += food;
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.UNIT_LIST, Messages.Units(p));
			r.Done();
			return rq.quantity + " " + key + " dismissed, " + food + " food back";
		}

		string ResearchList(Reply r, object o)
		{
			CheckCity(r.Player, ((RqResearch)o).cityId);
			r.Push(ResponseId.RESEARCH_LIST, Messages.Research(r.Player));
			r.Done();
			return null;
		}

		GdsRow NextResearch(Player p, RqResearch rq)
		{
			CheckCity(p, rq.cityId);
			GdsRow next = m_St.ResearchRow(rq.name ?? "", m_St.ResearchLevel(p, rq.name ?? "") + 1);
			if (next == null) throw new RuleException("No further level of research " + rq.name + ".");
			if (m_St.JobOf(p, JobKind.Research) != null) throw new RuleException("A research is already under way.");
			string unmet = m_St.Unmet(p, next);
			if (unmet != null) throw new RuleException(unmet);
			return next;
		}

		string UpgradeResearch(Reply r, object o)
		{
			var rq = (RqResearch)o;
			Player p = r.Player;
			GdsRow next = NextResearch(p, rq);
			m_St.Pay(p.City, (ulong)next.Int("need_food"), (ulong)next.Int("need_wood"), (ulong)next.Int("need_silver"));
			// research need_time is in s (ResearchInfoDialog).
			Job j = m_St.AddJob(p, JobKind.Research, rq.name, Seconds(next.Int("need_time")), GameState.Now);
			j.Research = rq.name;
			r.Push(ResponseId.CITY, Messages.City(p.City));
			r.Push(ResponseId.JOB_INFO, Messages.Job(j));
			r.Done();
			return rq.name + " to level " + next.Int("research_level") + ", " + j.Duration + " s, job " + j.Id;
		}

		string InstantResearch(Reply r, object o)
		{
			var rq = (RqResearch)o;
			Player p = r.Player;
			GdsRow next = NextResearch(p, rq);
			int gold = m_St.InstantGold(p, next.Int("need_time"), next.Int("need_food"), next.Int("need_wood"), next.Int("need_silver"));
			m_St.PayGold(p, (ulong)gold);
			p.Research[rq.name] = next.Int("research_level");
			PushAfter(r, p, false, false, true);
			r.Done();
			return rq.name + " now level " + next.Int("research_level") + " for " + gold + " gold";
		}
	}
}
