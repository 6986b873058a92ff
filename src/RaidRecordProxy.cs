/*
 * Caches the raid records the server sends, keyed by tile position, and answers whether a tile is
 * still cooling down. DoInit creates the cache and subscribes to the record-list response, and
 * DoDestroy unsubscribes. Each response merges its records into the cache, raises the highest raid
 * level seen so far, and posts an update event so views can refresh.
 */
using System.Collections.Generic;
using common;
using GDSKit;
using proto_structs;

public class RaidRecordProxy : Proxy
{
    Dictionary<int, RaidRecord> _raidRecList;
    int m_currRaidProcess;

    public int RaidProcess
    {
        get
        {
            return m_currRaidProcess;
        }
    }

    public override void DoInit()
    {
        _raidRecList = new Dictionary<int, RaidRecord>();
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        UnRegisterNetworkHandlers();
    }

    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(ResponseId.RAID_RECORD_LIST, OnRpRaidRecordList);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(ResponseId.RAID_RECORD_LIST, OnRpRaidRecordList);
    }

    /// <summary>
    /// Packs a tile position into one dictionary key as x * 10000 + y, so x = 12, y = 34 gives
    /// 120034.
    /// </summary>
    int PosToKey(uint x, uint y)
    {
        var key = (int)x * 10000 + (int)y;

        return key;
    }
        
    /// <summary>
    /// A tile is cooling down when its record exists and createdAt + refresh_time, taken from the
    /// level's tile configuration, is later than the server time. For example, createdAt 1000 with
    /// refresh_time 300 gives endAt 1300, which is still in cooldown at server time 1200. A tile
    /// with no record gives false with endAt 0.
    /// </summary>
    public bool IsInCoolDown(uint x, uint y, int level, out ulong endAt)
    {
        var inCoolDown = false;

        var conf = pve_configuration.GetInstance("pvetile" + level);

        var key = PosToKey(x, y);

        if (!_raidRecList.ContainsKey(key))
        {
            endAt = 0;

            return inCoolDown;
        }
            
        var raidRec = _raidRecList[key];

        if (raidRec == null)
        {
            endAt = 0;

            return inCoolDown;
        }

        endAt = raidRec.createdAt + (ulong)conf.refresh_time;

        inCoolDown = endAt > App.ProxyMgr.ApplicationProxy.CurrentServerTime;

        return inCoolDown;
    }

    public RaidRecord GetRaidRecord(uint x, uint y)
    {
        var key = PosToKey(x, y);

        if (!_raidRecList.ContainsKey(key))
        {
			return null;
        }

        return _raidRecList[key];
    }

    /// <summary>
    /// Records overwrite earlier ones with the same position and are never removed. The raid
    /// process only grows to the highest level received.
    /// </summary>
    private void OnRpRaidRecordList(object vo)
    {
        var rpRaidRecordList = vo as RpRaidRecordList;

        foreach (var raidRec in rpRaidRecordList.recList)
        {
            var key = PosToKey(raidRec.x, raidRec.y);
            
            _raidRecList[key] = raidRec;

            if (raidRec.level > m_currRaidProcess)
            {
                m_currRaidProcess = raidRec.level;
            }
        }

        App.EventMgr.Post(EventId.RaidRecordUpdated, null);
    }
}
