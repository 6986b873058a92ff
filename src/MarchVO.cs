/*
 * Wraps one server MarchInfo record with its route coordinates and the helpers that the map layer
 * and UI read. The constructor and the MarchInfo setter both copy the record's from and to into
 * src and dst. CalcPathDone stores a computed path, then CheckDataComplete asks MapView.Current to
 * create the march's line the first time and to refresh it with OnCalcNewPath on later results.
 * _hasMarchLineCreate tracks which of the two applies, and ResetData makes the next result create
 * the line again. The other methods map the record's status, type and line-model enums to
 * booleans, localization keys or display names, and most status and type switches throw
 * NotImplementedException on a value they do not list.
 */
using proto_structs;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarchVO
{
    /// <summary>
    /// Coarse line style that GetMarchLineModel collapses the server's MarchLineModel values into;
    /// several server values share one entry.
    /// </summary>
    public enum eMarchLineModel
    {
        eMLM_BattleWin = 0,
        eMLM_BattleLose,
        eMLM_ResourceFull,
        eMLM_ResourceEmpty,
    };
    /// <summary>
    /// Values are single bits (eDCT_FromTo is 1 &lt;&lt; 0 = 1), so they can be combined and tested
    /// with a bitwise AND, as CheckDataComplete does.
    /// </summary>
    public enum eDataChangeType
    {
        eDCT_Null = 0,
        eDCT_FromTo = 1 << 0,
    }
    
    public delegate void DataFromToRefreshCallback(MarchVO march);
    public delegate void CreateNewCallback(MarchVO march);
    
    

    /// <summary>
    /// Set to eDCT_FromTo by CalcPathDone; once a line exists, CheckDataComplete calls
    /// OnCalcNewPath only while this bit is set.
    /// </summary>
    MarchVO.eDataChangeType m_dataChangeType;
    MarchInfo m_marchInfo;
    /// <summary>
    /// Starts as an empty list and is replaced by reference in CalcPathDone; Paths hands out that
    /// same list object.
    /// </summary>
    List<Coord> _paths = new List<Coord>();

    /// <summary>
    /// True once MapView.Current.CreateMarch has been called for this march; ResetData clears it so
    /// the next completed path creates the line again instead of refreshing it.
    /// </summary>
    bool _hasMarchLineCreate;

    /// <summary>
    /// Recomputed from MarchInfo.from and to by the constructor and the MarchInfo setter, so direct
    /// writes to src or dst are overwritten by the next MarchInfo assignment.
    /// </summary>
    public Coord src;
    public Coord dst;

    /// <summary>
    /// The record must not be null, because updateScrAndDst reads its from and to fields at once.
    /// No path or line is set up here; that waits for CalcPathDone.
    /// </summary>
    public MarchVO(MarchInfo march)
    {
        m_marchInfo = march;
        updateScrAndDst();
    }

    public List<Coord> Paths
    {
        get
        {
            return _paths;
        }
    }

    public MarchInfo MarchInfo
    {
        get
        {
            return m_marchInfo;
        }
        // Replacing the record refreshes src and dst but keeps the current path, the change flag
        // and the line-created state.
        set
        {
            m_marchInfo = value;
            updateScrAndDst();
        }
    }

    /// <summary>
    /// Entry point for a finished path computation: stores the list, marks the from/to change, then
    /// lets CheckDataComplete create or refresh the map line. A null list makes IsDataComplete
    /// false, so nothing reaches MapView.
    /// </summary>
    public void CalcPathDone(List<Coord> coords)
    {
        _paths = coords;

        m_dataChangeType = MarchVO.eDataChangeType.eDCT_FromTo;
        
        CheckDataComplete();
    }

    public void ResetData()
    {
        _hasMarchLineCreate = false;
    }

    void updateScrAndDst()
    {
        src = new Coord(m_marchInfo.from);
        dst = new Coord(m_marchInfo.to);
    }

    /// <summary>
    /// If MapView.Current is null at the first complete result, _hasMarchLineCreate stays false, so
    /// a later CalcPathDone tries CreateMarch again rather than OnCalcNewPath.
    /// </summary>
    void CheckDataComplete()
    {
        if (!IsDataComplete())
        {
            return;
        }

        if (_hasMarchLineCreate == false)
        {
            if (MapView.Current != null)
            {
                MapView.Current.CreateMarch(this);
                _hasMarchLineCreate = true;
            }
        }
        else if ((m_dataChangeType & eDataChangeType.eDCT_FromTo) != 0 && MapView.Current != null)
        {
            MapView.Current.OnCalcNewPath(this);
        }
    }

    bool IsDataComplete()
    {
        return m_marchInfo != null && _paths != null;
    }


    /// <summary>
    /// Only the retreating and marching statuses produce a key; any other status leaves text empty,
    /// and that is still passed to DI18n.T. While marching, an ATTACK_MARCH yields the key
    /// dialog.march.attack, for example.
    /// </summary>
    public string GetOrientationDesc()
    {
        string text = string.Empty;
        switch (MarchInfo.marchStatus)
        {
            case MarchStatus.MARCH_STATUS_RETREAT:
                {
                    text = "dialog.march.return";
                    break;
                }
            case MarchStatus.MARCH_STATUS_MARCHING:
                {
                    switch (MarchInfo.marchType)
                    {
                        case MarchType.ATTACK_MARCH:
                            text = "dialog.march.attack";
                            break;
                        case MarchType.MINING_MARCH:
                            text = "dialog.march.gathering";
                            break;
                        case MarchType.TRANSPORT_MARCH:
                            text = "alliance.transport_target";
                            break;
                        case MarchType.REINFORCE_MARCH:
                            text = "dialog.march.reinforce";
                            break;
                        case MarchType.FRONTIER_FORTRESS_MARCH:
                            text = "dialog.march.tofortress";
                            break;
                        case MarchType.SPY_MARCH:
                            // No orientation key for spy marches, so text stays empty.
                            break;
                        default:
                            // Types without a case here throw while marching.
                            throw new NotImplementedException(MarchInfo.marchType.ToString());
                    }
                    break;
                }
        }

        return DI18n.T(text);
    }

    /// <summary>
    /// Resolves the name from the tile at dst. PVE tiles build a key from the level, so pveLevel 3
    /// gives pvetile.pvetile3.name. Camp tiles use cached TileData through the static overload.
    /// Other tile types and a null tile return empty.
    /// </summary>
    public string GetDestinationName()
    {
        MapTileVO mapTileVO = App.ProxyMgr.MapProxy.GetTile(dst);
        if (mapTileVO == null)
        {
            return string.Empty;
        }

        if (mapTileVO.type == MapTileType.PVE)
        {
            return DI18n.T("pvetile.pvetile" + mapTileVO.pveLevel + ".name");
        }
        else if (mapTileVO.type == MapTileType.Camp)
        {
            TileData tileData = App.ProxyMgr.MapProxy.GetTileData(dst.x, dst.y);
            if (tileData != null)
            {
                return GetDestinationName(tileData);
            }
            else
            {
                // No cached tile data yet, so a request for dst is sent and this call returns
                // empty.
                App.ProxyMgr.MapProxy.RequestCoordData(dst);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// City data takes priority over resource data. A city name is the player name followed by the
    /// localized common.player_castle text, and a resource tile is named through
    /// MapProxy.GetMapResourceNameKey with its type and level. tileData itself is dereferenced, so
    /// it must not be null.
    /// </summary>
    public static string GetDestinationName(TileData tileData)
    {
        if (tileData.cityData != null)
        {
            return tileData.cityData.playerName + DI18n.T("common.player_castle");
        }
        else if (tileData.resourceData != null)
        {
            return DI18n.T(MapProxy.GetMapResourceNameKey(tileData.resourceData.resourceType, tileData.resourceData.resourceLevel));
        }

        return string.Empty;
    }

    public MarchVO.eMarchLineModel GetMarchLineModel()
    {
        return GetMarchLineModel(m_marchInfo);
    }

    /// <summary>
    /// Unlike the status switches, an unlisted value does not throw; it keeps the eMLM_BattleLose
    /// default. For example, MARCH_LINE_TRANSPORT maps to eMLM_ResourceFull and
    /// MARCH_LINE_REINFORCE_RETREAT maps to eMLM_BattleWin.
    /// </summary>
    public static MarchVO.eMarchLineModel GetMarchLineModel(MarchInfo marchInfo)
    {
        MarchVO.eMarchLineModel result = MarchVO.eMarchLineModel.eMLM_BattleLose;
        switch (marchInfo.marchLineModel)
        {
            case MarchLineModel.MARCH_LINE_ATTACK_LOSS:
                result = MarchVO.eMarchLineModel.eMLM_BattleLose;
                break;
            case MarchLineModel.MARCH_LINE_ATTACK_MARCHING:
            case MarchLineModel.MARCH_LINE_ATTACK_WIN:
            case MarchLineModel.MARCH_LINE_GATHER_ATTACK_MARCHING:
            case MarchLineModel.MARCH_LINE_REINFORCE:
            case MarchLineModel.MARCH_LINE_REINFORCE_RETREAT:
                result = MarchVO.eMarchLineModel.eMLM_BattleWin;
                break;
            case MarchLineModel.MARCH_LINE_GATHER_MARCHING:
            case MarchLineModel.MARCH_LINE_GATHER_EMPTY:
                result = MarchVO.eMarchLineModel.eMLM_ResourceEmpty;
                break;
            case MarchLineModel.MARCH_LINE_GATHER_FULL:
            case MarchLineModel.MARCH_LINE_TRANSPORT:
                result = MarchVO.eMarchLineModel.eMLM_ResourceFull;
                break;
        }

        return result;
    }

    /// <summary>
    /// Compares the collapsed models, so different raw values can match: a current
    /// MARCH_LINE_ATTACK_WIN and a new MARCH_LINE_REINFORCE both give eMLM_BattleWin and count as
    /// the same.
    /// </summary>
    public bool IsSameModel(MarchInfo newInfo)
    {
        return this.GetMarchLineModel() == MarchVO.GetMarchLineModel(newInfo);
    }

    /// <summary>
    /// Compares only the endpoint coordinates of the two records, not the computed Paths list.
    /// </summary>
    public bool IsSamePath(MarchInfo newInfo)
    {
        return m_marchInfo.from.x == newInfo.from.x && m_marchInfo.from.y == newInfo.from.y && m_marchInfo.to.x == newInfo.to.x && m_marchInfo.to.y == newInfo.to.y;
    }


    /// <summary>
    /// Returns false whenever either record lacks jobParams, even when both lack them; otherwise
    /// both endAt and duration must match.
    /// </summary>
    public bool IsSameStatus(MarchInfo newInfo)
    {
        if (m_marchInfo.jobParams == null || newInfo.jobParams == null)
        {
            return false;
        }
        else
        {
            return m_marchInfo.jobParams.endAt == newInfo.jobParams.endAt && m_marchInfo.jobParams.duration == newInfo.jobParams.duration;
        }
    }


    /// <summary>
    /// Same truth table as IsMarching: true only for marching or retreating.
    /// </summary>
    public bool HasMarchLine()
    {
        return HasMarchLine(m_marchInfo.marchStatus);
    }

    public static bool HasMarchLine(MarchStatus marchStatus)
    {
        bool result = false;
        switch (marchStatus)
        {
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_RETREAT:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
            case MarchStatus.MARCH_STATUS_MINING:
                result = false;
                break;
            default:
                throw new NotImplementedException(marchStatus.ToString());
        }

        return result;
    }

    /// <summary>
    /// A transport march can never be recalled. The other listed types defer to CanRecallWithBreak,
    /// so for them the answer depends on status (marching or waiting).
    /// </summary>
    public bool CanCallBack()
    {
        bool result = false;
        switch (m_marchInfo.marchType)
        {
            case MarchType.ATTACK_MARCH:
            case MarchType.SPY_MARCH:
            case MarchType.MINING_MARCH:
            case MarchType.REINFORCE_MARCH:
            case MarchType.FRONTIER_FORTRESS_MARCH:
                result = CanRecallWithBreak();
                break;
            case MarchType.TRANSPORT_MARCH:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchType.ToString());
        }

        return result;
    }

    /// <summary>
    /// True for every listed type except TRANSPORT_MARCH.
    /// </summary>
    public bool HasMarchTeam()
    {
        bool result = false;
        switch (MarchInfo.marchType)
        {
            case MarchType.ATTACK_MARCH:
            case MarchType.SPY_MARCH:
            case MarchType.MINING_MARCH:
            case MarchType.REINFORCE_MARCH:
            case MarchType.FRONTIER_FORTRESS_MARCH:
                result = true;
                break;
            case MarchType.TRANSPORT_MARCH:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchType.ToString());
        }

        return result;
    }


    /// <summary>
    /// Only ATTACK_MARCH counts here, while IsHostileMarch also counts MINING_MARCH.
    /// </summary>
    public bool IsHostileToCityMarch()
    {
        bool result = false;
        switch (MarchInfo.marchType)
        {
            case MarchType.ATTACK_MARCH:
                result = true;
                break;
            case MarchType.SPY_MARCH:
            case MarchType.MINING_MARCH:
            case MarchType.TRANSPORT_MARCH:
            case MarchType.REINFORCE_MARCH:
            case MarchType.FRONTIER_FORTRESS_MARCH:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchType.ToString());
        }

        return result;
    }

    public bool IsHostileMarch()
    {
        bool result = false;
        switch (MarchInfo.marchType)
        {
            case MarchType.ATTACK_MARCH:
            case MarchType.MINING_MARCH:
                result = true;
                break;
            case MarchType.SPY_MARCH:
            case MarchType.TRANSPORT_MARCH:
            case MarchType.REINFORCE_MARCH:
            case MarchType.FRONTIER_FORTRESS_MARCH:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchType.ToString());
        }

        return result;
    }

    /// <summary>
    /// Unlike HasMarchLine, mining also counts here, so a march in MARCH_STATUS_MINING has a job
    /// but no line.
    /// </summary>
    public static bool MarchHasJob(MarchStatus marchStatus)
    {
        bool result = false;
        switch (marchStatus)
        {
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_RETREAT:
            case MarchStatus.MARCH_STATUS_MINING:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
                result = false;
                break;
            default:
                throw new NotImplementedException(marchStatus.ToString());
        }

        return result;
    }

    public bool HasJob()
    {
        return MarchHasJob(MarchInfo.marchStatus);
    }

    /// <summary>
    /// True for marching or waiting. This and CanRecallNoBreak never both return true: that one
    /// covers encamped and mining, and neither allows NOT_RUN, RETREAT, DONE or BATTLE.
    /// </summary>
    public bool CanRecallWithBreak()
    {
        bool result = false;
        switch (MarchInfo.marchStatus)
        {
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_WAITING:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_RETREAT:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_BATTLE:
            case MarchStatus.MARCH_STATUS_MINING:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchStatus.ToString());
        }

        return result;
    }

    public bool CanRecallNoBreak()
    {
        bool result = false;
        switch (MarchInfo.marchStatus)
        {
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_RETREAT:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
                result = false;
                break;
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_MINING:
                result = true;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchStatus.ToString());
        }

        return result;
    }

    public bool IsMarching()
    {
        bool result = false;
        switch (MarchInfo.marchStatus)
        {
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_RETREAT:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
            case MarchStatus.MARCH_STATUS_MINING:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchStatus.ToString());
        }

        return result;
    }

    /// <summary>
    /// Waiting counts as battling, so a waiting march is both battling and recallable with a break.
    /// </summary>
    public bool IsBattling()
    {
        bool result = false;
        switch (MarchInfo.marchStatus)
        {
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_RETREAT:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_MINING:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchStatus.ToString());
        }

        return result;
    }


    public bool IsIdle()
    {
        return IsMarchIdle(MarchInfo.marchStatus);
    }

    /// <summary>
    /// Only MARCH_STATUS_DONE is idle; NOT_RUN is not.
    /// </summary>
    public static bool IsMarchIdle(MarchStatus marchStatus)
    {
        bool result = false;
        switch (marchStatus)
        {
            case MarchStatus.MARCH_STATUS_DONE:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_RETREAT:
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
            case MarchStatus.MARCH_STATUS_MINING:
                result = false;
                break;
            default:
                throw new NotImplementedException(marchStatus.ToString());
        }

        return result;
    }

    /// <summary>
    /// Only MARCH_STATUS_RETREAT returns true; a retreating march also counts as marching in
    /// IsMarching.
    /// </summary>
    public bool IsRetreat()
    {
        bool result = false;
        switch (MarchInfo.marchStatus)
        {
            case MarchStatus.MARCH_STATUS_RETREAT:
                result = true;
                break;
            case MarchStatus.MARCH_STATUS_NOT_RUN:
            case MarchStatus.MARCH_STATUS_MARCHING:
            case MarchStatus.MARCH_STATUS_ENCAMP:
            case MarchStatus.MARCH_STATUS_DONE:
            case MarchStatus.MARCH_STATUS_WAITING:
            case MarchStatus.MARCH_STATUS_BATTLE:
            case MarchStatus.MARCH_STATUS_MINING:
                result = false;
                break;
            default:
                throw new NotImplementedException(MarchInfo.marchStatus.ToString());
        }

        return result;
    }

}
