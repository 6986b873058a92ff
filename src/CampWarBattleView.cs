/*
 * Shows the two fortress panels of a frontier fortress war, a countdown label and a level-limit
 * notice. InitBase must run first. It gives each panel its tile id and stores the ordered tile
 * ids. SetData later uses those ids to send each server fortress record to the panel whose id
 * matches the stronghold rule's tile_id. Each heartbeat is forwarded to both panels, and the
 * countdown is recomputed from the last stored war info.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class CampWarBattleView : MonoBehaviour
{
    public CampFortressItem fortress1;
    public CampFortressItem fortress2;

    public UILabel lbBeginDesc;
    public UILabel lbBeginTime;

    public GameObject tipBtn;
    public UILabel lbLevelLimit;

    public Action<string> clickCoordHandler;
    /// <summary>
    /// SetTime reads this on every heartbeat; while it is null, or holds a record count other than
    /// two, the countdown label is left unchanged.
    /// </summary>
    private RpFrontierFortressWarfareInfo warInfo;

    /// <summary>
    /// Index 0 belongs to fortress1 and index 1 to fortress2; SetData relies on this order to route
    /// records.
    /// </summary>
    private List<string> tileArrs = new List<string>();

    void Start()
    {
        lbBeginDesc.text = DI18n.T("border_fortress.tile.end_in");

        UIEventListener.Get(tipBtn).onClick = OnClickTip;
    }

    public void OnHeartBeat(object param)
    {
        fortress1.OnHeartBeat(param);
        fortress2.OnHeartBeat(param);

        SetTime();
    }

    void OnClickTip(GameObject go)
    {
        App.GUIMgr.OpenDialog(GUIDialogId.CommonInfoTip,DI18n.T("hints.border_fortress.warfare"));
    }

    public void SetData(RpFrontierFortressWarfareInfo warInfo)
    {
        this.warInfo = warInfo;
        if (warInfo == null)
        {
            fortress1.SetData(null);
            fortress2.SetData(null);
        }
        else
        {
            // Records are routed only when exactly two arrive; any other count leaves both panels
            // showing their previous data.
            if (warInfo.frontierFortress.Count == 2)
            {
                for (int i = 0; i < warInfo.frontierFortress.Count; i++)
                {
                    var fortress = warInfo.frontierFortress[i];
                    Coord c = new Coord(fortress.ffPos.x, fortress.ffPos.y);
                    MapTileVO tileVo = App.ProxyMgr.MapProxy.GetTile(c);
                    if (tileVo != null && tileVo.type == MapTileType.Stronghold)
                    {
                        var rule = tileVo.GetStrongholdGDS();
                        // tileArrs needs at least one entry here, and a second when the first id
                        // does not match; a record whose tile matches neither id is skipped.
                        if (rule.tile_id.Equals(tileArrs[0]))
                        {
                            fortress1.SetData(fortress);
                        }
                        else if (rule.tile_id.Equals(tileArrs[1]))
                        {
                            fortress2.SetData(fortress);
                        }
                    }
                }
            }
            // The description switches to the end-in text as soon as any fortress round has begun,
            // otherwise it shows the start-in text.
            bool iFOpen = CheckOpen(warInfo);
            if (iFOpen)
            {
                lbBeginDesc.text = DI18n.T("border_fortress.tile.end_in");
            }
            else
            {
                lbBeginDesc.text = DI18n.T("border_fortress.tile.start_in");
            }
           
        }
        // Runs for null war info too, so the level notice is refreshed on every SetData call.
        CheckLevel();
    }

    public void InitBase(List<string> tiles)
    {
        if (tiles != null)
        {
            int fortressCount = tiles.Count;
            // One tile id initialises only fortress1; two or more initialise both from the first
            // two ids, and any extra ids are ignored.
            if (fortressCount == 1)
            {
                fortress1.InitFortress(tiles[0]);
            }
            else if (fortressCount >= 2)
            {
                fortress1.InitFortress(tiles[0]);
                fortress2.InitFortress(tiles[1]);
            }
        }
        // The stored ids are fully replaced; a null list leaves them empty.
        tileArrs.Clear();
        if (tiles != null)
            tileArrs.AddRange(tiles);
        // The current handler value is copied, so clickCoordHandler must be set before InitBase;
        // reassigning it later does not reach the panels.
        fortress1.clickCoordHandler = clickCoordHandler;
        fortress2.clickCoordHandler = clickCoordHandler;
    }

    private bool CheckOpen(RpFrontierFortressWarfareInfo warInfo)
    {
        if (warInfo == null)
            return false;
        for (int i = 0; i < warInfo.frontierFortress.Count; i++)
        {
            var fortress = warInfo.frontierFortress[i];
            if (fortress.roundBegin)
            {
                return true;
            }
        }
        return false;
    }

    private void SetTime()
    {
        if (warInfo != null && warInfo.frontierFortress.Count == 2)
        {
            var fortress1 = warInfo.frontierFortress[0];
            var fortress2 = warInfo.frontierFortress[1];
            // If both records share the same round state, the countdown uses the first record's
            // time; otherwise it uses the record whose round has begun.
            if (fortress1.roundBegin == fortress2.roundBegin)
            {
                int deltaTime = 0;
                deltaTime = (int)(fortress1.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
                // Example: roundTime 1000 and server time 940 give 60 seconds; a time already
                // passed, such as 880, also shows as a positive 60.
                deltaTime = Mathf.Abs(deltaTime);
                lbBeginTime.text = TimeFormatter.FormatH2M2S2Trim(deltaTime);
            }
            else
            {
                var selectFortress = fortress1.roundBegin ? fortress1 : fortress2;
                int deltaTime = Mathf.Abs((int)(selectFortress.roundTime - App.ProxyMgr.ApplicationProxy.CurrentServerTime));
                lbBeginTime.text = TimeFormatter.FormatH2M2S2Trim(deltaTime);
            }
        }
    }

    private void CheckLevel()
    {
        // Defaults to level 1 when the parameter table has no fortress_level_limit row. Example:
        // limit 10 and player level 7 shows the notice with 10 filled in; level 10 clears it.
        int needLevel = 1;
        if (GDSKit.parameter.HasInstance("fortress_level_limit"))
        {
            needLevel = Convert.ToInt32(GDSKit.parameter.GetInstance("fortress_level_limit").parameter_value);
        }
        int level = (int)App.ProxyMgr.PlayerProxy.player.level;
        if (level < needLevel)
        {
            var dic = new Dictionary<string, object>();
            dic.Add("fortress_level_limit", needLevel);
            lbLevelLimit.text = DI18n.T("border_fortress.warfare.level_lim", dic);
        }
        else
        {
            lbLevelLimit.text = string.Empty;
        }
    }
}
