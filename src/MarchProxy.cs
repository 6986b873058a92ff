/*
 * Tracks map marches from server pushes and sends march, spy, reinforce and sweep requests. Socket
 * handlers for own, attacker and block march lists drop malformed entries, reconcile one id set
 * per category, and merge each accepted march into a single dictionary keyed by march id. The
 * category caches hold the same MarchVO objects as that dictionary. When a march's endpoints
 * change, an asynchronous path calculation is started and tracked per march, and its result is
 * handed back to the march when it arrives. After each merge, battling marches are regrouped by
 * destination tile and events are posted for listeners.
 */
using System;
using System.Collections.Generic;
using GDSKit;
using UnityEngine;

public class MarchProxy : Proxy
{
	public enum SpyType
	{
		Attacker, 
		Defender, 
		Reinforce, 
		Coattack
	}

	/// <summary>
	/// Per-march record of the endpoints most recently sent for path calculation, plus how many
	/// calculations are still outstanding for that march.
	/// </summary>
	private class CalcPathData
	{
		private proto_structs.Coord _from;

		private proto_structs.Coord _to;

		private int _count;

		/// <summary>
		/// The count starts at zero, and NeedCalcNewPath increments it right after construction, so
		/// a new record always stands at one pending calculation.
		/// </summary>
		public CalcPathData(proto_structs.Coord _from, proto_structs.Coord _to)
		{
			UpdatePathData(_from, _to);
			_count = 0;
		}

		/// <summary>
		/// Compares coordinates field by field, so two different Coord objects with equal x and y
		/// count as the same path.
		/// </summary>
		public bool IsSamePath(proto_structs.Coord from, proto_structs.Coord to)
		{
			return _from.x == from.x && _from.y == from.y && _to.x == to.x && _to.y == to.y;
		}

		public void UpdatePathData(proto_structs.Coord from, proto_structs.Coord to)
		{
			_from = from;
			_to = to;
		}

		public void AddCount()
		{
			_count++;
		}

		public void DecCount()
		{
			_count--;
		}

		/// <summary>
		/// A zero or negative count means no calculation is outstanding and the record can be
		/// dropped.
		/// </summary>
		public bool NeedRemove()
		{
			return _count <= 0;
		}
	}

	public class SpyLevelInfo
	{
		public bool showSilver;

		public bool showAvailable;

		public bool showPower;

		public bool showDetail;

		public bool showReinforceCount;

		public bool showReinforcePower;

		public bool showReinforceDetail;

		public bool showReinforcePlayer;

		public bool showBuff;
	}

	public class AttackersAlarmLevelInfo
	{
		public bool showPlayer;

		public bool showTime;

		public bool showPower;

		public bool showDetail;
	}

	public const int MaxReinforceMarchsCount = 10;

	private bool _spying;

	/// <summary>
	/// Keyed by march id. An entry exists from the moment a path request is started until its last
	/// callback returns, so CalcPathDone can index it directly.
	/// </summary>
	private Dictionary<string, CalcPathData> _calculatingPaths = new Dictionary<string, CalcPathData>();

	/// <summary>
	/// Master store of every known march, shared by all categories. Entries are updated in place,
	/// so references held in the category caches see new data.
	/// </summary>
	private Dictionary<string, MarchVO> _allMarches = new Dictionary<string, MarchVO>();

	/// <summary>
	/// Each category keeps an id set and a cache. The set decides membership, and the cache is
	/// rebuilt from the set after each merge and points into _allMarches.
	/// </summary>
	private HashSet<string> _attackerMarchesSet = new HashSet<string>();

	private Dictionary<string, MarchVO> _attackerCacheMarches = new Dictionary<string, MarchVO>();

	/// <summary>
	/// Replaced wholesale by each attacker march list and searched by GetMarchDetail.
	/// </summary>
	private List<proto_structs.MarchDetailInfo> _detailList = new List<proto_structs.MarchDetailInfo>();

	private HashSet<string> _selfMarchesSet = new HashSet<string>();

	private Dictionary<string, MarchVO> _selfCacheMarches = new Dictionary<string, MarchVO>();

	private HashSet<string> _blockMarchesSet = new HashSet<string>();

	private Dictionary<string, MarchVO> _blockCacheMarches = new Dictionary<string, MarchVO>();

	/// <summary>
	/// Battling marches grouped by their destination tile. It is rebuilt from scratch by
	/// UpdateTileMarches.
	/// </summary>
	private Dictionary<Coord, List<proto_structs.MarchInfo>> _tileMarches = new Dictionary<Coord, List<proto_structs.MarchInfo>>();

	private List<proto_structs.RpReinforceTeam> _reinforceTeams = new List<proto_structs.RpReinforceTeam>();

	public override void DoInit()
	{
		RegisterNetworkHandlers();
	}

	public override void DoDestroy()
	{
		UnRegisterNetworkHandlers();
	}

	/// <summary>
	/// RmListener is later given the same handler method groups, so each pair added here is removed
	/// symmetrically in UnRegisterNetworkHandlers.
	/// </summary>
	public void RegisterNetworkHandlers()
	{
		App.SocketMgr.AddListener(common.ResponseId.TARGET_MARCH_LIST, OnRpAttackerMarchList);
		App.SocketMgr.AddListener(common.ResponseId.MARCHES, OnRpMarches);
		App.SocketMgr.AddListener(common.ResponseId.REFRESH_MARCHES_IN_BLOCKS, OnRpRefreshMarchesInBlocks);
		App.SocketMgr.AddListener(common.ResponseId.UPDATE_MARCHES_IN_BLOCKS, OnRpUpdateMarchesInBlocks);
		App.SocketMgr.AddListener(common.ResponseId.REINFORCE_TEAMS, OnRpReinforceTeams);
		App.SocketMgr.AddListener(common.ResponseId.FORTRESS_LEVEL, OnRpFotress);
		App.SocketMgr.AddListener(common.ResponseId.SWEEP_MONSTER_RESULT, OnRpSweepResult);
	}

	public void UnRegisterNetworkHandlers()
	{
		App.SocketMgr.RmListener(common.ResponseId.TARGET_MARCH_LIST, OnRpAttackerMarchList);
		App.SocketMgr.RmListener(common.ResponseId.MARCHES, OnRpMarches);
		App.SocketMgr.RmListener(common.ResponseId.REFRESH_MARCHES_IN_BLOCKS, OnRpRefreshMarchesInBlocks);
		App.SocketMgr.RmListener(common.ResponseId.UPDATE_MARCHES_IN_BLOCKS, OnRpUpdateMarchesInBlocks);
		App.SocketMgr.RmListener(common.ResponseId.REINFORCE_TEAMS, OnRpReinforceTeams);
		App.SocketMgr.RmListener(common.ResponseId.FORTRESS_LEVEL, OnRpFotress);
		App.SocketMgr.RmListener(common.ResponseId.SWEEP_MONSTER_RESULT, OnRpSweepResult);
	}

	/// <summary>
	/// Rebuilds lines for every known march. The values are copied into a new list first, so the
	/// dictionary is not read while lines are being finished and recalculated.
	/// </summary>
	public void CreateMarchlines()
	{
		List<MarchVO> newMarches = new List<MarchVO>(_allMarches.Values);
		CreateMarchlines(newMarches);
	}

	/// <summary>
	/// Only starts a calculation when the endpoints differ from the ones already pending. Unlike
	/// CreateMarchlines, it does not finish the current line or reset the march data first.
	/// </summary>
	private void UpdateMarchFromTo(MarchVO marchVo)
	{
		if (NeedCalcNewPath(marchVo.MarchInfo))
		{
			App.ProxyMgr.MapProxy.StartCalcNewPath(marchVo.src, marchVo.dst, CalcPathDone, marchVo.MarchInfo.id);
		}
	}

	private void CreateMarchlines(List<MarchVO> newMarches)
	{
		// Without a map view, no lines are touched at all, and path calculations are not queued
		// either.
		if (!(MapView.Current == null))
		{
			for (int i = 0; i < newMarches.Count; i++)
			{
				MarchVO marchVO = newMarches[i];
				// Any existing line is finished first, so the march is redrawn from the new path
				// rather than extended.
				if (MapView.Current.MarchLines.ContainsKey(marchVO.MarchInfo.id))
				{
					MapView.Current.FinishMarch(marchVO.MarchInfo.id);
				}
				// Marches whose status has no line are only cleared. The others have their data
				// reset before a new path is requested, and the line is rebuilt when CalcPathDone
				// delivers the coordinates.
				if (marchVO.HasMarchLine() && NeedCalcNewPath(marchVO.MarchInfo))
				{
					marchVO.ResetData();
					App.ProxyMgr.MapProxy.StartCalcNewPath(marchVO.src, marchVO.dst, CalcPathDone, marchVO.MarchInfo.id);
				}
			}
		}
	}

	/// <summary>
	/// Returns false when a calculation for the same from and to is already pending. Otherwise it
	/// stores the new endpoints and adds one pending calculation. For example, if march A is
	/// computing from (1,1) to (5,5) and is then redirected to (6,6), the count becomes 2 and a
	/// second request is made.
	/// </summary>
	private bool NeedCalcNewPath(proto_structs.MarchInfo marchInfo)
	{
		if (_calculatingPaths.ContainsKey(marchInfo.id))
		{
			if (_calculatingPaths[marchInfo.id].IsSamePath(marchInfo.from, marchInfo.to))
			{
				return false;
			}
			_calculatingPaths[marchInfo.id].UpdatePathData(marchInfo.from, marchInfo.to);
		}
		else
		{
			_calculatingPaths[marchInfo.id] = new CalcPathData(marchInfo.from, marchInfo.to);
		}
		_calculatingPaths[marchInfo.id].AddCount();
		return true;
	}

	/// <summary>
	/// Counterpart of NeedCalcNewPath. In the redirect example, the first reply lowers the count to
	/// 1 and keeps the record, and the second reply lowers it to 0 and removes it. Both replies are
	/// passed to the march if it is still known and still has a line.
	/// </summary>
	private void CalcPathDone(List<Coord> coords, string marchId)
	{
		_calculatingPaths[marchId].DecCount();
		if (_calculatingPaths[marchId].NeedRemove())
		{
			_calculatingPaths.Remove(marchId);
		}
		if (_allMarches.ContainsKey(marchId) && _allMarches[marchId].HasMarchLine())
		{
			_allMarches[marchId].CalcPathDone(coords);
		}
	}

	public Dictionary<string, MarchVO> AllMarches
	{
		get
		{
			return _allMarches;
		}
	}

	/// <summary>
	/// Merges a batch of march infos into _allMarches and sorts changed marches into three lists:
	/// list needs a brand-new line, list2 has new endpoints, and list3 has a new status. The lists
	/// are processed only after the whole batch is stored, so every lookup in _allMarches finds
	/// current data.
	/// </summary>
	private void UpdateMarchesInfo(List<proto_structs.MarchInfo> newMarchInfos)
	{
		List<string> list = new List<string>();
		List<string> list2 = new List<string>();
		List<string> list3 = new List<string>();
		for (int i = 0; i < newMarchInfos.Count; i++)
		{
			proto_structs.MarchInfo marchInfo = newMarchInfos[i];
			// An idle march leaves every structure: its map line, the category sets and caches,
			// and the master dictionary. The loop then moves on, so nothing below runs for it.
			if (MarchVO.IsMarchIdle(marchInfo.marchStatus))
			{
				RemoveMarchline(marchInfo.id);
				OnRemoveMarchData(marchInfo.id);
				_allMarches.Remove(marchInfo.id);
				continue;
			}
			// Line classification happens only while a map view exists. Without one, the march
			// data below is still stored.
			if ((bool)MapView.Current)
			{
				if (!MarchVO.HasMarchLine(marchInfo.marchStatus))
				{
					MapView.Current.FinishMarch(marchInfo.id);
				}
				else
				{
					MarchVO marchVO = (_allMarches.ContainsKey(marchInfo.id) ? _allMarches[marchInfo.id] : null);
					// A march reuses its line only if it is already known, already has a line on
					// the map, and keeps the same model. Otherwise it is queued for a fresh line.
					if (marchVO != null && MapView.Current.MarchLines.ContainsKey(marchInfo.id) && marchVO.IsSameModel(marchInfo))
					{
						if (!marchVO.IsSamePath(marchInfo))
						{
							list2.Add(marchInfo.id);
						}
						if (!marchVO.IsSameStatus(marchInfo))
						{
							list3.Add(marchInfo.id);
						}
					}
					else
					{
						list.Add(marchInfo.id);
					}
				}
			}
			// Existing entries are overwritten in place rather than replaced, which keeps the
			// MarchVO instances held by the category caches valid.
			if (_allMarches.ContainsKey(marchInfo.id))
			{
				_allMarches[marchInfo.id].MarchInfo = marchInfo;
				_allMarches[marchInfo.id].src = new Coord(marchInfo.from);
				_allMarches[marchInfo.id].dst = new Coord(marchInfo.to);
				continue;
			}
			MarchVO marchVO2 = new MarchVO(marchInfo);
			_allMarches.Add(marchVO2.MarchInfo.id, marchVO2);
			// The march sound plays only for a newly seen march that belongs to the logged-in
			// player, and only after login has succeeded.
			if (App.ProxyMgr.LoginProxy.LoginSuccessful && marchVO2.MarchInfo.playerInfo != null && marchVO2.MarchInfo.playerInfo.rpPlayerInfo.playerId == App.ProxyMgr.PlayerProxy.player.id)
			{
				App.SoundMgr.Play("se_map_marchvoice");
			}
		}
		for (int j = 0; j < list2.Count; j++)
		{
			string marchId = list2[j];
			UpdateMarchFromTo(_allMarches[marchId]);
		}
		// list3 is filled only inside the map-view branch above, so MapView.Current is set
		// whenever this loop runs.
		for (int k = 0; k < list3.Count; k++)
		{
			proto_structs.MarchInfo marchInfo2 = _allMarches[list3[k]].MarchInfo;
			MapView.Current.UpdateMarchState(marchInfo2.id, marchInfo2.jobParams.endAt, (uint)marchInfo2.jobParams.duration);
		}
		List<MarchVO> list4 = new List<MarchVO>();
		for (int l = 0; l < list.Count; l++)
		{
			string marchId2 = list[l];
			list4.Add(_allMarches[marchId2]);
		}
		// New lines go through CreateMarchlines, which finishes any stale line and queues a path
		// calculation.
		CreateMarchlines(list4);
	}

	public void ClearAllMarchData()
	{
		_selfMarchesSet.Clear();
		_attackerMarchesSet.Clear();
		_blockMarchesSet.Clear();
		_selfCacheMarches.Clear();
		_attackerCacheMarches.Clear();
		_allMarches.Clear();
	}

	/// <summary>
	/// Removes the id from the self, attacker and block sets and from the self and attacker caches.
	/// Removing it from _allMarches is left to the caller.
	/// </summary>
	private void OnRemoveMarchData(string marchId)
	{
		_selfMarchesSet.Remove(marchId);
		_attackerMarchesSet.Remove(marchId);
		_blockMarchesSet.Remove(marchId);
		_selfCacheMarches.Remove(marchId);
		_attackerCacheMarches.Remove(marchId);
	}

	private void RemoveMarchline(string marchId)
	{
		if ((bool)MapView.Current)
		{
			MapView.Current.FinishMarch(marchId);
		}
	}

	/// <summary>
	/// Reconciles one category against a full snapshot from the server. Ids in the snapshot join
	/// the set. Ids in the set but missing from the snapshot leave it, and leave _allMarches too
	/// once no other category still holds them. After that the batch is merged, the cache is
	/// rebuilt from the set, and tile groups are refreshed.
	/// </summary>
	private void UpdateMarchesIndex(HashSet<string> currentMarchesSet, Dictionary<string, MarchVO> cachedCurrentMarchesDic, List<proto_structs.MarchInfo> newMarchInfos, bool isAttackerMarches)
	{
		HashSet<string> hashSet = new HashSet<string>();
		List<string> list = new List<string>();
		for (int i = 0; i < newMarchInfos.Count; i++)
		{
			proto_structs.MarchInfo marchInfo = newMarchInfos[i];
			hashSet.Add(marchInfo.id);
			if (!currentMarchesSet.Contains(marchInfo.id))
			{
				currentMarchesSet.Add(marchInfo.id);
			}
		}
		// Ids to drop are collected first and removed in a separate loop, because changing a
		// HashSet while iterating it with foreach throws.
		foreach (string current in currentMarchesSet)
		{
			if (hashSet.Contains(current))
			{
				continue;
			}
			// This reads the cache from before this snapshot, so the toaster reflects the march's
			// last known state. It is shown only for the player's own marches that vanish while
			// retreating.
			if (!isAttackerMarches && cachedCurrentMarchesDic[current].IsRetreat())
			{
				App.GUIMgr.ShowTextToaster(DI18n.T("toaster.march_back_to_city"));
			}
			list.Add(current);
		}
		for (int j = 0; j < list.Count; j++)
		{
			string marchId = list[j];
			// The id is taken out of this category's set before ShouldMarchBeRemoved runs, so that
			// check looks only at the other categories. For example, a march in both the self and
			// block sets that drops out of the self list stays in _allMarches.
			currentMarchesSet.Remove(marchId);
			if (ShouldMarchBeRemoved(marchId))
			{
				RemoveMarchline(marchId);
				_allMarches.Remove(marchId);
			}
		}
		UpdateMarchesInfo(newMarchInfos);
		if (cachedCurrentMarchesDic != null)
		{
			cachedCurrentMarchesDic.Clear();
			// The cache ends up holding exactly the ids in the set, each mapped to the shared
			// MarchVO from _allMarches.
			foreach (string current2 in currentMarchesSet)
			{
				cachedCurrentMarchesDic[current2] = _allMarches[current2];
			}
		}
		UpdateTileMarches();
	}

	/// <summary>
	/// True only when no category set still contains the id.
	/// </summary>
	private bool ShouldMarchBeRemoved(string marchId)
	{
		return !_selfMarchesSet.Contains(marchId) && !_blockMarchesSet.Contains(marchId) && !_attackerMarchesSet.Contains(marchId);
	}

	public MarchVO GetMarchByMarchId(string marchId)
	{
		return (!_allMarches.ContainsKey(marchId)) ? null : _allMarches[marchId];
	}

	/// <summary>
	/// Returns true for a march whose status carries a job but has no job parameters, and logs it
	/// as JSON. The handlers pass it to RemoveAll, so such entries never reach the merge, where job
	/// parameters are read.
	/// </summary>
	private bool IsMarchIllegal(proto_structs.MarchInfo info)
	{
		bool flag = true;
		if (MarchVO.MarchHasJob(info.marchStatus) && info.jobParams == null)
		{
			flag = false;
		}
		if (!flag)
		{
			UnityEngine.Debug.LogError("Illegal MarchInfo : " + Newtonsoft.Json.JsonConvert.SerializeObject(info, Newtonsoft.Json.Formatting.Indented));
		}
		return !flag;
	}

	/// <summary>
	/// Each spy level unlocks one more field, in field order, with level 1 unlocking none. For
	/// example, level 4 sets showSilver, showAvailable and showPower, and level 10 or higher sets
	/// all nine. An unknown sentry level gives level 0 and an all-false object, never null.
	/// </summary>
	public SpyLevelInfo GetSpyLevelInfo(int sentryLevel)
	{
		building_sentry building_sentry = building_sentry.GetInstance(sentryLevel);
		int num = (building_sentry != null) ? building_sentry.spy_level : 0;
		SpyLevelInfo spyLevelInfo = new SpyLevelInfo();
		if (num == 0)
		{
			return spyLevelInfo;
		}
		if (num > 1)
		{
			spyLevelInfo.showSilver = true;
		}
		if (num > 2)
		{
			spyLevelInfo.showAvailable = true;
		}
		if (num > 3)
		{
			spyLevelInfo.showPower = true;
		}
		if (num > 4)
		{
			spyLevelInfo.showDetail = true;
		}
		if (num > 5)
		{
			spyLevelInfo.showReinforceCount = true;
		}
		if (num > 6)
		{
			spyLevelInfo.showReinforcePower = true;
		}
		if (num > 7)
		{
			spyLevelInfo.showReinforceDetail = true;
		}
		if (num > 8)
		{
			spyLevelInfo.showReinforcePlayer = true;
		}
		if (num > 9)
		{
			spyLevelInfo.showBuff = true;
		}
		return spyLevelInfo;
	}

	/// <summary>
	/// Returns null when the sentry's warning level is 0, including when the sentry is unbuilt.
	/// VisibleAttackersMarches uses that null to hide attackers entirely.
	/// </summary>
	public AttackersAlarmLevelInfo GetAlarmLevelInfo()
	{
		proto_structs.Building building = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Sentry.ToString().ToLower());
		// A level of 0 means the sentry is not built, so no config row is looked up.
		building_sentry building_sentry = (building.level != 0u) ? building_sentry.GetInstance((int)building.level) : null;
		int num = (building_sentry != null) ? building_sentry.warning_level : 0;
		AttackersAlarmLevelInfo attackersAlarmLevelInfo = new AttackersAlarmLevelInfo();
		if (num == 0)
		{
			return null;
		}
		if (num > 1)
		{
			attackersAlarmLevelInfo.showPlayer = true;
		}
		if (num > 2)
		{
			attackersAlarmLevelInfo.showTime = true;
		}
		if (num > 3)
		{
			attackersAlarmLevelInfo.showPower = true;
		}
		if (building.level > 4)
		{
			attackersAlarmLevelInfo.showDetail = true;
		}
		return attackersAlarmLevelInfo;
	}

	/// <summary>
	/// Returns null when spying is allowed. Otherwise it returns a localized reason.
	/// </summary>
	public string AbleToSpy(uint x, uint y)
	{
		proto_structs.Building building = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Sentry.ToString().ToLower());
		building_sentry building_sentry = (building.level != 0u) ? building_sentry.GetInstance((int)building.level) : null;
		int num = (building_sentry != null) ? building_sentry.spy_level : 0;
		// Finds the lowest sentry level whose config allows spying, for the locked message. It
		// starts at 99 so that any configured level replaces it.
		List<building_sentry> list = building_sentry.Find((building_sentry bs) => bs.spy_level >= 1);
		int num2 = 99;
		foreach (building_sentry current in list)
		{
			if (current.sentry_level < num2)
			{
				num2 = current.sentry_level;
			}
		}
		if (num < 1)
		{
			return DI18n.T("spy.cannot_spy_locked", new Dictionary<string, object>
			{
				{
					"building_level",
					num2
				}
			});
		}
		TileData tileData = App.ProxyMgr.MapProxy.GetTileData(new Coord((int)x, (int)y));
		if (tileData != null && tileData.cityData != null)
		{
			// The target city is protected while its defense end time is still ahead of the
			// current server time.
			long num3 = tileData.cityData.defenseUntil - Convert.ToInt64(App.ProxyMgr.ApplicationProxy.CurrentServerTime);
			if (num3 > 0L)
			{
				return DI18n.T("spy.cannot_spy_protected_city");
			}
		}
		return null;
	}

	/// <summary>
	/// Reply to RequestFortressLevel, used for resource tiles that have an owner. With spy level 3
	/// and fortress level 5, the cost is 500*2 + 200*5 + 200 = 2200, which is posted to listeners.
	/// </summary>
	private void OnRpFotress(object vo)
	{
		proto_structs.RpFortressLevel rpFortressLevel = vo as proto_structs.RpFortressLevel;
		proto_structs.Building building = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Sentry.ToString().ToLower());
		building_sentry building_sentry = (building.level != 0u) ? building_sentry.GetInstance((int)building.level) : null;
		int num = (building_sentry != null) ? building_sentry.spy_level : 0;
		int arg = 500 * (num - 1) + 200 * rpFortressLevel.level + 200;
		App.EventMgr.Post(EventId.SpyCostGot, arg);
	}

	public void RequestFortressLevel(string playerId)
	{
		proto_structs.RqGetPlayerFortressLevel rqGetPlayerFortressLevel = RequestVO.Create<proto_structs.RqGetPlayerFortressLevel>();
		rqGetPlayerFortressLevel.playerId = playerId;
		App.SocketMgr.SendProto(common.RequestId.H_GET_PLAYER_FORTRESS_LEVEL, rqGetPlayerFortressLevel.rqData.seqNum, rqGetPlayerFortressLevel, true, null, null);
	}

	public int GetSpyCost(uint x, uint y)
	{
		// Each coefficient falls back to 100 when the parameter table lacks it.
		int num = (!parameter.HasInstance("spy_sentry_coefficient")) ? 100 : int.Parse(parameter.GetInstance("spy_sentry_coefficient").parameter_value);
		int num2 = (!parameter.HasInstance("spy_fortress_coefficient")) ? 100 : int.Parse(parameter.GetInstance("spy_fortress_coefficient").parameter_value);
		int num3 = (!parameter.HasInstance("spy_base_coefficient")) ? 100 : int.Parse(parameter.GetInstance("spy_base_coefficient").parameter_value);
		proto_structs.Building building = App.ProxyMgr.CityProxy.GetBuilding(BuildingType.Sentry.ToString().ToLower());
		building_sentry building_sentry = (building.level != 0u) ? building_sentry.GetInstance((int)building.level) : null;
		int num4 = (building_sentry != null) ? building_sentry.spy_level : 0;
		TileData tileData = App.ProxyMgr.MapProxy.GetTileData(new Coord((int)x, (int)y));
		if (tileData != null && tileData.cityData != null)
		{
			// For a city tile, with all coefficients at 100, spy level 3 and city level 10, the
			// cost is 100*2 + 100*10 + 100 = 1300.
			int result = num * (num4 - 1) + num2 * (int)tileData.cityData.cityLevel + num3;
			return result;
		}
		// For an owned resource tile, the cost is not known yet. A fortress level request is sent,
		// and the cost arrives later through the SpyCostGot event.
		if (tileData != null && tileData.resourceData != null && tileData.resourceData.owner != null)
		{
			RequestFortressLevel(tileData.resourceData.owner.playerId);
		}
		// Zero is returned both for tiles that cannot be priced and for owned resource tiles whose
		// cost will arrive by event.
		return 0;
	}

	public bool Spying
	{
		get
		{
			return _spying;
		}
	}

	public void RequestSpy(uint x, uint y, string playerId)
	{
		// Set before sending and cleared in the callback passed with the request, so Spying stays
		// true while a spy request is pending.
		_spying = true;
		proto_structs.RqSpy rqSpy = RequestVO.Create<proto_structs.RqSpy>();
		rqSpy.x = x;
		rqSpy.y = y;
		rqSpy.spyPlayerId = playerId;
		App.SocketMgr.SendProto(common.RequestId.H_GET_SPY_INFO, rqSpy.rqData.seqNum, rqSpy, true, delegate
		{
			_spying = false;
		}, null);
	}

	public Dictionary<string, MarchVO> AttackerMarches
	{
		get
		{
			return _attackerCacheMarches;
		}
	}

	public proto_structs.MarchDetailInfo GetMarchDetail(string marchId)
	{
		return _detailList.Find((proto_structs.MarchDetailInfo md) => md.id == marchId);
	}

	private void OnRpAttackerMarchList(object vo)
	{
		proto_structs.RpTargetMarchList rpTargetMarchList = vo as proto_structs.RpTargetMarchList;
		_detailList = rpTargetMarchList.detailList;
		rpTargetMarchList.marchList.RemoveAll((proto_structs.MarchInfo _marchInfo) => IsMarchIllegal(_marchInfo));
		UpdateMarchesIndex(_attackerMarchesSet, _attackerCacheMarches, rpTargetMarchList.marchList, true);
		App.EventMgr.Post(EventId.AttackerMarchesReceived);
	}

	/// <summary>
	/// Filters the attacker cache down to hostile marches. The result is a new dictionary, so
	/// callers can change it freely.
	/// </summary>
	public Dictionary<string, MarchVO> VisibleAttackersMarches()
	{
		if (GetAlarmLevelInfo() == null)
		{
			return null;
		}
		Dictionary<string, MarchVO> dictionary = new Dictionary<string, MarchVO>();
		foreach (KeyValuePair<string, MarchVO> current in AttackerMarches)
		{
			if (current.Value.IsHostileMarch())
			{
				dictionary.Add(current.Key, current.Value);
			}
		}
		return dictionary;
	}

	public Dictionary<string, MarchVO> Marches
	{
		get
		{
			return _selfCacheMarches;
		}
	}

	/// <summary>
	/// Linear scan that returns the first march carrying that team id, or null.
	/// </summary>
	public MarchVO GetMarchByMarchTeamId(string marchTeamId)
	{
		foreach (KeyValuePair<string, MarchVO> current in _allMarches)
		{
			if (current.Value.MarchInfo.marchTeamId == marchTeamId)
			{
				return current.Value;
			}
		}
		return null;
	}

	public bool IsMine(string marchId)
	{
		return _selfMarchesSet.Contains(marchId);
	}

	public void RequestAttackPVEMarch(Coord dst, string teamId)
	{
		DoRequestAttackMarch(dst, teamId);
	}

	/// <summary>
	/// If the player's city is under protection, the attack is sent only after the player confirms
	/// in a dialog. Otherwise it is sent at once.
	/// </summary>
	public void RequestAttackCityMarch(Coord dst, string teamId)
	{
		if (App.ProxyMgr.CityProxy.IsUnderProtection(false))
		{
			App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(DI18n.T("popup.cancel_protection"), delegate
			{
				DoRequestAttackMarch(dst, teamId);
			}), null, null, GUIMgr.GUIDialogWaitOption.Inherited);
			return;
		}
		DoRequestAttackMarch(dst, teamId);
	}

	public void RequestFFortressMarch(string fortressId, string teamId)
	{
		// Asserts that the fortress belongs to the player's own camp before any request is built.
		Utils.Assert(BorderFortressProxy.IsMyCampFortress(fortressId));
		if (App.ProxyMgr.CityProxy.IsUnderProtection(false))
		{
			App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(DI18n.T("popup.cancel_protection"), delegate
			{
				DoRequestFFortressMarch(fortressId, teamId);
			}), null, null, GUIMgr.GUIDialogWaitOption.Inherited);
			return;
		}
		DoRequestFFortressMarch(fortressId, teamId);
	}

	private void DoRequestFFortressMarch(string fortressId, string teamId)
	{
		proto_structs.RqFrontierFortressMarch rqFrontierFortressMarch = RequestVO.Create<proto_structs.RqFrontierFortressMarch>();
		rqFrontierFortressMarch.fortressId = fortressId;
		rqFrontierFortressMarch.marchTeamId = teamId;
		App.SocketMgr.SendProto(common.RequestId.H_CREATE_FRONTIER_FORTRESS_MARCH, rqFrontierFortressMarch.rqData.seqNum, rqFrontierFortressMarch, true, null, null);
	}

	private void DoRequestAttackMarch(Coord dst, string teamId)
	{
		// The march always starts from the player's city. The coordinates are narrowed to ushort
		// to fit the request fields.
		Coord coord = new Coord((int)App.ProxyMgr.CityProxy.city.x, (int)App.ProxyMgr.CityProxy.city.y);
		proto_structs.RqAttackMarch rqAttackMarch = RequestVO.Create<proto_structs.RqAttackMarch>();
		rqAttackMarch.fromX = (ushort)coord.x;
		rqAttackMarch.fromY = (ushort)coord.y;
		rqAttackMarch.toX = (ushort)dst.x;
		rqAttackMarch.toY = (ushort)dst.y;
		rqAttackMarch.marchTeamId = teamId;
		rqAttackMarch.siegeCount = 0u;
		App.SocketMgr.SendProto(common.RequestId.H_POST_ATTACK_MARCH, rqAttackMarch.rqData.seqNum, rqAttackMarch, true, null, null);
	}

	public void RequestMiningMarch(Coord dst, string teamId)
	{
		TileData tileData = App.ProxyMgr.MapProxy.GetTileData(dst);
		// Confirmation is asked for only when the city is protected and the target resource is
		// owned by someone who is neither the player nor a guild member. Unowned tiles and
		// friendly tiles skip the dialog.
		if (App.ProxyMgr.CityProxy.IsUnderProtection(false) && tileData != null && tileData.resourceData != null && tileData.resourceData.owner != null)
		{
			RelationType relation = TempRelationFunc.GetRelation(tileData.resourceData.owner.playerId, tileData.resourceData.owner.allianceId, tileData.resourceData.owner.playerCamp);
			bool flag = relation != RelationType.my && relation != RelationType.guild;
			if (flag)
			{
				App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, Action>(DI18n.T("popup.cancel_protection"), delegate
				{
					DoRequestMiningMarch(dst, teamId);
				}), null, null, GUIMgr.GUIDialogWaitOption.Inherited);
				return;
			}
		}
		DoRequestMiningMarch(dst, teamId);
	}

	private void DoRequestMiningMarch(Coord dst, string teamId)
	{
		Coord coord = new Coord((int)App.ProxyMgr.CityProxy.city.x, (int)App.ProxyMgr.CityProxy.city.y);
		proto_structs.RqMiningMarch rqMiningMarch = RequestVO.Create<proto_structs.RqMiningMarch>();
		rqMiningMarch.fromX = (ushort)coord.x;
		rqMiningMarch.fromY = (ushort)coord.y;
		rqMiningMarch.toX = (ushort)dst.x;
		rqMiningMarch.toY = (ushort)dst.y;
		rqMiningMarch.marchTeamId = teamId;
		App.SocketMgr.SendProto(common.RequestId.H_POST_MINING_MARCH, rqMiningMarch.rqData.seqNum, rqMiningMarch, true, null, null);
	}

	private void OnRpMarches(object vo)
	{
		proto_structs.RpMarches rpMarches = vo as proto_structs.RpMarches;
		// Malformed entries are removed from the received list itself before it is indexed as the
		// player's own marches.
		rpMarches.marches.RemoveAll(delegate(proto_structs.MarchInfo march)
		{
			bool flag = IsMarchIllegal(march);
			return flag;
		});
		UpdateMarchesIndex(_selfMarchesSet, _selfCacheMarches, rpMarches.marches, false);
		App.EventMgr.Post(EventId.MyMarchUpdated);
	}

	/// <summary>
	/// Additive variant of UpdateMarchesIndex: block lists only add ids and never drop missing
	/// ones. Ids leave the block set only when a march turns idle or all data is cleared.
	/// </summary>
	private void UpdateMarchesIndexBlock(HashSet<string> currentMarchesSet, Dictionary<string, MarchVO> cachedCurrentMarchesDic, List<proto_structs.MarchInfo> newMarchInfos)
	{
		HashSet<string> hashSet = new HashSet<string>();
		for (int i = 0; i < newMarchInfos.Count; i++)
		{
			proto_structs.MarchInfo marchInfo = newMarchInfos[i];
			hashSet.Add(marchInfo.id);
			if (!currentMarchesSet.Contains(marchInfo.id))
			{
				currentMarchesSet.Add(marchInfo.id);
			}
		}
		UpdateMarchesInfo(newMarchInfos);
		if (cachedCurrentMarchesDic != null)
		{
			cachedCurrentMarchesDic.Clear();
			foreach (string current in currentMarchesSet)
			{
				cachedCurrentMarchesDic[current] = _allMarches[current];
			}
		}
		UpdateTileMarches();
	}

	private void OnRpRefreshMarchesInBlocks(object vo)
	{
		proto_structs.RpRefreshMarchesInBlock rpRefreshMarchesInBlock = vo as proto_structs.RpRefreshMarchesInBlock;
		rpRefreshMarchesInBlock.marchList.RemoveAll((proto_structs.MarchInfo _marchInfo) => IsMarchIllegal(_marchInfo));
		UpdateMarchesIndexBlock(_blockMarchesSet, _blockCacheMarches, rpRefreshMarchesInBlock.marchList);
	}

	private void OnRpUpdateMarchesInBlocks(object vo)
	{
		proto_structs.RpUpdateMarchesInBlock rpUpdateMarchesInBlock = vo as proto_structs.RpUpdateMarchesInBlock;
		// A block update is treated as being about a single march; the first entry's id is added
		// to the block set after the illegal entries are filtered out.
		rpUpdateMarchesInBlock.marchList.RemoveAll((proto_structs.MarchInfo _marchInfo) => IsMarchIllegal(_marchInfo));
		if (rpUpdateMarchesInBlock.marchList.Count > 0 && !_blockMarchesSet.Contains(rpUpdateMarchesInBlock.marchList[0].id))
		{
			_blockMarchesSet.Add(rpUpdateMarchesInBlock.marchList[0].id);
		}
		UpdateMarchesInfo(rpUpdateMarchesInBlock.marchList);
		// Tile groups are refreshed here, but _blockCacheMarches is not rebuilt on this path.
		UpdateTileMarches();
		App.EventMgr.Post(EventId.BlockMarchesReceived);
	}

	public Dictionary<Coord, List<proto_structs.MarchInfo>> TileMarches
	{
		get
		{
			return _tileMarches;
		}
	}

	public List<proto_structs.MarchInfo> GetTileMarchList(Coord coord)
	{
		return (!_tileMarches.ContainsKey(coord)) ? null : _tileMarches[coord];
	}

	/// <summary>
	/// True when at least one battling march targets that tile.
	/// </summary>
	public bool IsInBattle(Coord coord)
	{
		return _tileMarches.ContainsKey(coord) && _tileMarches[coord].Count > 0;
	}

	/// <summary>
	/// Regroups every battling march in _allMarches by its destination. The table is cleared first,
	/// so marches that stopped battling drop out.
	/// </summary>
	private void UpdateTileMarches()
	{
		_tileMarches.Clear();
		foreach (KeyValuePair<string, MarchVO> current in AllMarches)
		{
			if (current.Value.IsBattling())
			{
				if (!_tileMarches.ContainsKey(current.Value.dst))
				{
					_tileMarches.Add(current.Value.dst, new List<proto_structs.MarchInfo>());
				}
				_tileMarches[current.Value.dst].Add(current.Value.MarchInfo);
			}
		}
		App.EventMgr.Post(EventId.TileMarchesUpdated);
	}

	public List<proto_structs.RpReinforceTeam> ReinforceTeams
	{
		get
		{
			return _reinforceTeams;
		}
	}

	public void RequestReinforceMarch(Coord dst, string teamId)
	{
		Coord coord = new Coord((int)App.ProxyMgr.CityProxy.city.x, (int)App.ProxyMgr.CityProxy.city.y);
		proto_structs.RqReinforceMarch rqReinforceMarch = RequestVO.Create<proto_structs.RqReinforceMarch>();
		rqReinforceMarch.toX = (ushort)dst.x;
		rqReinforceMarch.toY = (ushort)dst.y;
		rqReinforceMarch.marchTeamId = teamId;
		App.SocketMgr.SendProto(common.RequestId.H_PUT_REINFORCE_MARCH, rqReinforceMarch.rqData.seqNum, rqReinforceMarch, true, null, null);
	}

	private void OnRpReinforceTeams(object vo)
	{
		proto_structs.RpReinforceTeams rpReinforceTeams = vo as proto_structs.RpReinforceTeams;
		// The whole list is replaced by the server's copy rather than merged.
		_reinforceTeams = rpReinforceTeams.teams;
		App.EventMgr.Post(EventId.AllianceReinforceReceived);
	}

	public void GetReinforceMarches()
	{
		proto_structs.RqData rqData = RequestVO.CreateEmpty();
		App.SocketMgr.SendProto(common.RequestId.H_GET_REINFORCE_TEAMS, rqData.seqNum, rqData, true, null, null);
	}

	public void RequestSweep(Coord dst, string teamId)
	{
		proto_structs.RqSweepMonster rqSweepMonster = RequestVO.Create<proto_structs.RqSweepMonster>();
		rqSweepMonster.marchTeamId = teamId;
		// Each request sweeps exactly once.
		rqSweepMonster.times = 1u;
		rqSweepMonster.toX = (uint)dst.x;
		rqSweepMonster.toY = (uint)dst.y;
		App.SocketMgr.SendProto(common.RequestId.H_PUT_SWEEP_MONSTER, rqSweepMonster.rqData.seqNum, rqSweepMonster, true, null, null);
	}

	private void OnRpSweepResult(object vo)
	{
		proto_structs.RpSweepMonsterResult rpSweepMonsterResult = vo as proto_structs.RpSweepMonsterResult;
		App.EventMgr.Post(EventId.PveSweepReceived, rpSweepMonsterResult.battle);
	}

	/// <summary>
	/// Only acts on transport jobs whose id matches a known march that is still marching. It
	/// focuses that march on the map, switching to the map scene first if needed.
	/// </summary>
	public void HandlePositionTransport(JobVO job)
	{
		if (job == null || job.Type != JobVO.JobType.Transport)
		{
			return;
		}
		string jobID = job.JobID;
		MarchVO marchByMarchId = this.GetMarchByMarchId(jobID);
		if (marchByMarchId != null)
		{
			proto_structs.MarchStatus marchStatus = marchByMarchId.MarchInfo.marchStatus;
			if (marchStatus != proto_structs.MarchStatus.MARCH_STATUS_MARCHING)
			{
				return;
			}
			if (App.SceneMgr.IsInMapScene)
			{
				MapView.Current.SetFocusMarch(marchByMarchId.MarchInfo.id, true);
			}
			else
			{
				GameUtils.SwitchToMapScene(new SceneMap.EnterArg
				{
					action = SceneMap.EnterArg.Action.FocusOnMarch,
					marchId = marchByMarchId.MarchInfo.id
				}, null, null, null, null);
			}
		}
	}
}
