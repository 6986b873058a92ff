/*
 * Holds the client's list of active battles and fetches details of single battles from the server.
 * Socket listeners, added in DoInit and removed in DoDestroy, feed it. A battle-list response
 * replaces the stored list after invalid entries are dropped, then posts update events and any
 * self-city start or end event. A battle-info response goes to the oldest queued caller callback.
 * The request methods build an RqBattle keyed by tile, battle id or march team, and they queue
 * their data callback before sending. This pairs replies with callers in send order. Engines are
 * also cached per battle id until the battle's computed end time passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using proto_structs;
using common;
using V2;

public class BattleProxy : Proxy
{

	public delegate void OnBattleDataCallback(RpBattleInfo battle);

	private List<Battle> _battleList = new List<Battle>();
	/// <summary>
	/// FIFO of pending data callbacks. Each BATTLE_INFO response pops the oldest, so responses are
	/// paired with requests purely by order.
	/// </summary>
	private Queue<OnBattleDataCallback> callbacks = new Queue<OnBattleDataCallback>();

	public BattleProxy()
	{
	}

	public override void DoInit ()
	{
		App.SocketMgr.AddListener(ResponseId.BATTLE_LIST, OnRpBattleList);
		App.SocketMgr.AddListener(ResponseId.BATTLE_INFO, OnRpBattleInfo);
	}

	public override void DoDestroy ()
	{
		App.SocketMgr.RmListener(ResponseId.BATTLE_LIST, OnRpBattleList);
		App.SocketMgr.RmListener(ResponseId.BATTLE_INFO, OnRpBattleInfo);
	}

	public static bool IsBattleExpired(Battle b)
	{
		// A battle that fails the legality checks is treated as already expired.
		if (IsIllegalBattle(b))
		{
			return true;
		}
		ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
		// startedAt is in seconds and is scaled to ms. The end time is the start plus (total_turns
		// + 320) thirtieths of a second. For example, total_turns 280 gives span 600, and 600 *
		// 1000 / 30 = 20000 ms after start, using integer division.
		ulong span = (ulong)b.result.total_turns + 100 + 220;
		ulong startTime = b.startedAt * 1000;
		ulong finishTime = startTime + span * 1000 / 30;
		return now > finishTime;
	}

	public bool IsSelfCityInBattle()
	{
		if (_battleList == null)
		{
			return false;
		}

		// A battle counts only if it sits on the player's city tile and its finish time has not
		// passed.
		foreach (var b in _battleList)
		{
			// 战斗城市有我
			if (IsBattleInSelfCity(b) && !IsBattleExpired(b))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsBattleInSelfCity(Battle b)
	{
		RpCity City = App.ProxyMgr.CityProxy.city;
		// Both conditions are needed: the battle must be of city type and must sit exactly on the
		// player's city tile.
		return b.type == BattleType.BATTLE_TYPE_CITY && b.x == City.x && b.y == City.y;
	}

	/// <summary>
	/// Cache entry that pairs an engine with the battle's start time and computed removal time,
	/// both in server milliseconds.
	/// </summary>
	private class EngineSlot
	{
		public V2.Engine engine;
		public ulong startAtMS;
		public ulong removeAtMS;
	}
	
	/// <summary>
	/// Keyed by battle id. Expired entries are purged lazily at the start of each GetCachedEngine
	/// call.
	/// </summary>
	private Dictionary<string, EngineSlot> engineCache = new Dictionary<string, EngineSlot>();

	public V2.Engine GetCachedEngine(Battle b)
	{
		// 先清空过期的引擎
		FlushEngineCache();

		// 如果已经缓存这场战斗的数据, 直接复用
		EngineSlot es = null;
		if (engineCache.TryGetValue(b.id, out es))
		{
			return es.engine;
		}

		// 没有缓存, 只能主动重新计算
		es = new EngineSlot();
		es.engine = new V2.Engine();
		// The removal time uses the same formula as IsBattleExpired, so the entry lives until the
		// battle counts as expired. The engine itself is created here with no data from the
		// battle.
		es.startAtMS = b.startedAt * 1000;
		ulong span = (ulong)b.result.total_turns + 100 + 220;
		es.removeAtMS = es.startAtMS + span * 1000 / 30;

		// Add cannot hit a duplicate key, because the lookup above found no entry for this id.
		engineCache.Add(b.id, es);
		return es.engine;
	}

	private void FlushEngineCache()
	{
		// 到期时间是服务器毫秒级计时器上的时间
		// 战斗开始计时也是服务器秒级计时器上的时间, 在计算创建引擎时就进行了转换
		// 因此清空引擎只能认为服务器毫秒计时器代表客户端的现在
		// 即服务器现在时间超过创建引擎时间的推演时长之后, 则清空
		ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;

		// Removes entries whose removal time is strictly before now. An entry whose removal time
		// equals now survives until a later call.
		Utils.RemoveAll<string, EngineSlot>(this.engineCache, delegate(EngineSlot obj)
		                                    {
			return obj.removeAtMS < now;
		});
	}

	public void GetBattleRunningAtTile(int x, int y, SocketMgr.FailCallbak failCallback, OnBattleDataCallback dataCallback)
	{
		// Coordinates must be non-negative because they are cast to uint for the request.
		Utils.Assert(x >= 0, string.Empty);
		Utils.Assert(y >= 0, string.Empty);

		RqBattle proto = RequestVO.Create<RqBattle>();
		proto.x = (uint)x;
		proto.y = (uint)y;

		SendRqBattle(proto, failCallback, dataCallback);
	}

	public void GetBattleInfoByBattleId(string battleId, SocketMgr.FailCallbak failCallback, OnBattleDataCallback dataCallback)
	{
		Utils.Assert(!string.IsNullOrEmpty(battleId), string.Empty);

		RqBattle proto = RequestVO.Create<RqBattle>();
		proto.battleId = battleId;

		SendRqBattle(proto, failCallback, dataCallback);
	}

	public void GetBattleInfoByMarchTeamId(string marchTeamId, SocketMgr.FailCallbak failCallback, OnBattleDataCallback dataCallback)
	{
		Utils.Assert(!string.IsNullOrEmpty(marchTeamId), string.Empty);

		RqBattle proto = RequestVO.Create<RqBattle>();
		proto.teamId = marchTeamId;

		SendRqBattle(proto, failCallback, dataCallback);
	}

	private void SendRqBattle(RqBattle proto, SocketMgr.FailCallbak failCallback, OnBattleDataCallback dataCallback)
	{
		// The data callback is queued before the send, so it is already waiting when the reply
		// arrives.
		callbacks.Enqueue(dataCallback);

		// On failure, the head of the callback queue is dropped if the queue is non-empty, and
		// then the caller's failure handler runs.
		SocketMgr.FailCallbak Failed = delegate ()
		{
			if (callbacks.Count > 0)
			{
				callbacks.Dequeue();
			}
			failCallback();
		};

		// The success argument is null. Queued data callbacks are served by OnRpBattleInfo
		// instead.
		App.SocketMgr.SendProto(RequestId.H_GET_BATTLE_INFO, proto.rqData.seqNum, proto, true,
		                            null, Failed);
	}
	
	public void DeleteBattleData(Battle b)
	{
		if (b == null) {
			return;
		}

		// Matches by id rather than by reference, so another instance of the same battle is
		// removed too.
		_battleList.RemoveAll(delegate (Battle obj)
		                      {
			return b.id == obj.id;
		});

		// The end event is posted only when the removed battle was on the player's city tile.
		if (IsBattleInSelfCity(b))
		{
			App.EventMgr.Post(EventId.SelfCityBattleEnded, null);
		}
	}

	public List<Battle> BattleList
	{
		get
		{
			return _battleList;
		}
	}

	private static bool IsIllegalBattle(Battle b)
	{
		// Starts as illegal. The do-while(false) lets any failed check break out, so only a battle
		// that passes every check reaches result = false.
		bool result = true;
		do
		{
			if (b.attacker == null)
			{
				break;
			}
			if (b.defender == null)
			{
				break;
			}
			if (b.result == null)
			{
				break;
			}
			// 1. 是否已经结束
			if (b.status == BattleStatus.BATTLE_STATUS_CLOSED)
			{
				break;
			}
			// 2. 是否未开始
			if (b.status == BattleStatus.BATTLE_STATUS_NOT_STARTED)
			{
				break;
			}
			// 3. 是否已经时间超时
			ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
			ulong startAt = b.startedAt * 1000;
			// This window leaves out the extra 100 used in IsBattleExpired and adds five minutes.
			// For example, total_turns 280 gives (500 * 1000) / 30 = 16666 ms, plus 300000 ms.
			ulong duratAt = (ulong)((b.result.total_turns + 220) * 1000) / 30;
			ulong extraAt = 5 * 60 * 1000;
			if (now > startAt + duratAt + extraAt)
			{
				break;
			}
			result = false;
		}
		while (false);
		
		return result;
	}

	// 协议用户处理
	private void OnRpBattleList(object vo)
	{
		RpBattleList list = vo as RpBattleList;

		if (AppEnv.BattleVerbose) {
			Debug.LogError("OnRpBattleList");
			Debug.LogError(JsonConvert.SerializeObject(vo, Formatting.Indented));
		}

		// Invalid battles are stripped from the incoming list before it is compared and stored.
		list.battleList.RemoveAll((Battle obj) =>
		                          {
			return IsIllegalBattle(obj);
		});

		// extras feeds the start check and missed feeds the end check. Both comparisons match
		// battles by id and treat a null entry as unequal to anything.
		List<Battle> extras = Utils.ComplementList<Battle>(list.battleList, _battleList, delegate(Battle lhr, Battle rhr)
		                                                   {
			if (lhr == null || rhr == null)
			{
				return false;
			}
			return lhr.id == rhr.id;
		});

		List<Battle> missed = Utils.ComplementList<Battle>(_battleList, list.battleList, delegate(Battle lhr, Battle rhr)
		                                                   {
			if (lhr == null || rhr == null)
			{
				return false;
			}
			return lhr.id == rhr.id;
		});

		bool HasBattleStarted = false;
		bool HasBattleEnded = false;
		foreach (Battle battle in extras)
		{
			if (IsBattleInSelfCity(battle))
			{
				HasBattleStarted = true;
				break;
			}
		}
		foreach (Battle battle in missed)
		{
			if (IsBattleInSelfCity(battle))
			{
				HasBattleEnded = true;
				break;
			}
		}

		// The stored list is replaced before the update event is posted, so listeners read the new
		// list.
		_battleList = list.battleList;
		App.EventMgr.Post(EventId.BattleDataUpdated, null);

		// If a self-city battle both appeared and disappeared in one update, only the start event
		// is posted.
		if (HasBattleStarted) {
			App.EventMgr.Post(EventId.SelfCityBattleStarted, null);
		} else if (HasBattleEnded) {
			App.EventMgr.Post(EventId.SelfCityBattleEnded, null);
		}
	}

	private void OnRpBattleInfo(object vo)
	{
		// A response that arrives with no pending callback is ignored. A null callback still uses
		// up its queue slot.
		if (callbacks.Count > 0)
		{
			RpBattleInfo proto = vo as RpBattleInfo;
			OnBattleDataCallback callback = callbacks.Dequeue();
			if (callback != null)
			{
				callback(proto);
			}
		}
	}

}
