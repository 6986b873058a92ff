/*
 * Shows a battle report mail: a header with subject, battle location, time and coordinate, a
 * per-round report list, a replay button, a flag-placing failure note and a grid of gained or lost
 * resources. SetData parses the mail's report content into a BattleReport, then refreshes the
 * header, the battle result and the items in that order, each reading the stored mail and parsed
 * report. SetCoordModel has to be called before SetData for the header coordinate and the list's
 * coordinates to appear, because they are cloned from that model. Replay requests from both the
 * list and the button go through OnReplayClicked to hdlBtnReplayClicked with a round index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class BattleReportView : GUIView
{
	public UILabel lblHeaderSubject;
    public UILabel lblFixBattleAt; 
    public UILabel lblBattleAt;
    public UILabel lblHeaderBattleTime;
    public GameObject headerBattleCoordAnchor;
    public Color colCoord;

    /// <summary>
    /// Model the coordinate widgets are cloned from; null until SetCoordModel is called.
    /// </summary>
    private GameObject _battleCoordModel;		
	private BattleReportCoord _headerBattleCoord;
	
	public UIButton btnReplay;
	public UILabel lblBtnReplay;

    public UILabel lblHijackTitle;

    public Color gainResourceColor;
    public Color lostResourceColor;
    
	public BattleReportListView reportList;
    //
    public UIGrid itemGrid;
    public UILabel lblFlagResult; 
    public DropItem itemTemplate; 
    //
	private MailVo _mailVO;
    private BattleReport _battleReport;

    /// <summary>
    /// Receives the index of the round to replay; the header button always sends 0.
    /// </summary>
    public Action<int> hdlBtnReplayClicked;

    public void SetCoordModel(GameObject model)
    {
        _battleCoordModel = model;
    }

    void ReplaceKey()
    {
        lblBtnReplay.text = DI18n.T("button.replay");

        lblHijackTitle.text = DI18n.T("report.spoils") + ":";
    }
    
	/// <summary>
	/// The list's replay hook is assigned before the list's own Init runs.
	/// </summary>
	public void Init() 
    {
		ReplaceKey();
        reportList.hdlOnReplayBtnClicked = OnReplayClicked;
		reportList.Init();
	}

	public void SetData (MailVo mailVO) {
		_mailVO = mailVO;
		_battleReport = new BattleReport(_mailVO.ReportContent);

        RefreshHeader();

        RefreshBattleResult();

        RefreshItem();
	}
	
	private void RefreshHeader()
    {
        // step 1: title
        lblHeaderSubject.text = _mailVO.subject;

        // step 2: header battle info
        int round = 0;
        // The header always describes the first battle in the list; an empty battle list throws
        // here.
        Coord c = new Coord((int)_mailVO.ReportContent.battleReportContent.battleList[round].x,
                            (int)_mailVO.ReportContent.battleReportContent.battleList[round].y);

        lblFixBattleAt.text = DI18n.T("report.battle_at") + ":";

        BattleType type = _mailVO.ReportContent.battleReportContent.battleList[round].type;
        // The location text depends on the battle type; any other type leaves the label's previous
        // text as it was.
        switch (type)
        {
            case BattleType.BATTLE_TYPE_CITY:
                lblBattleAt.text = _mailVO.ReportContent.battleReportContent.battleList[round].defender_name 
                                   + DI18n.T("common.player_castle");
                break;
            case BattleType.BATTLE_TYPE_PRIVATE_RAID:
                lblBattleAt.text = App.ProxyMgr.MapProxy.GetPVEPointName(c);
                break;
            case BattleType.BATTLE_TYPE_WILD:
                lblBattleAt.text = DI18n.T(MapProxy.GetMapResourceNameKey(
                    _mailVO.ReportContent.battleReportContent.battleList[round].location.resourceType,
                    _mailVO.ReportContent.battleReportContent.battleList[round].location.resourceLevel));
                break;
            case BattleType.BATTLE_TYPE_FRONTIER_FORTRESS:
                MapTileVO stronghold 
                    = App.ProxyMgr.MapProxy.GetTile(c);
                // A frontier-fortress battle expects a stronghold tile at the battle coordinate;
                // the assert message carries the coordinate.
                Utils.Assert(stronghold.type == MapTileType.Stronghold, 
                    string.Format("error coord x : {0} , y : {1}", c.x, c.y));

                GDSKit.border_fortress_rule gds = stronghold.GetStrongholdGDS();
                // The name key is built from the tile id, so tile_id 12 gives
                // "border_fortress.12.name".
                lblBattleAt.text = DI18n.T("border_fortress." 
                                   + gds.tile_id + ".name");
                break;
        }

        lblHeaderBattleTime.text = TimeFormatter.TimeStampToUTC(_battleReport.battleTime);

        // The header coordinate is created only once and reused afterwards; earlier children of
        // the anchor are cleared before it is attached.
        if (_battleCoordModel != null && _headerBattleCoord == null)
        {
            GameObject obj = UnityEngine.GameObject.Instantiate(_battleCoordModel) as GameObject;
            _headerBattleCoord = obj.GetComponent<BattleReportCoord>();
            obj.SetActive(true);
            Utils.DestroyAllChildren(headerBattleCoordAnchor);
            Utils.AddChildAndReset(headerBattleCoordAnchor, obj, true, true);
            obj.GetComponent<GUIAnchor>().SetDirty();
            _headerBattleCoord = obj.GetComponent<BattleReportCoord>();
            
            // Same navigation as the side items: expand the console, close the Report dialog
            // without its callback, resume the chrome and move the map.
            _headerBattleCoord.onClickHandler = (bcoord) =>
            {
                App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();
                GUIMgr.GUIDialogCloseRequest info = new GUIMgr.GUIDialogCloseRequest();
                info.dialogId = GUIDialogId.Report;
                info.ignoreCloseCallback = true;
                App.GUIMgr.CloseDialog(info);
                App.GUIMgr.MainChrome.ResumeFromHide();
                App.ProxyMgr.MapProxy.MoveTo(bcoord, null);
            };
        }

        if (_headerBattleCoord != null)
        {
            _headerBattleCoord.SetData(c, colCoord);
        }
    }

    private void RefreshBattleResult()
    {
        reportList.SetData(_battleReport.roundList, _battleCoordModel);
		// The header replay button is shown only for single-round reports; for longer reports,
		// replay requests come from the list.
		Utils.SetActive(btnReplay.gameObject,_battleReport.roundList.Count == 1);

        Dictionary<string, object> dic = new Dictionary<string, object>();
        // Fills the level_diff placeholder of the failure text from the configured flag-placing
        // level parameter.
        dic.Add("level_diff", GDSKit.parameter.GetInstance("flagplacing_deltalevel").parameter_value);
        lblFlagResult.text = DI18n.T("report.flagplacing_fail", dic);
        // The note is shown only when flag placing failed because of the level difference.
        lblFlagResult.gameObject.SetActive(_battleReport.placedFlagStatus == PlacedFlagStatus.PLACED_FLAG_DELTA_LEVEL_FAILED);
    }
    
    private void RefreshItem()
    {
        List<DropItemVO> vos = new List<DropItemVO>();
        
        if (_battleReport.hijackInfo != null)
        {
            // k sets the sign of the resources: when isHijacked is set they show as losses, so a
            // hijacked silver value of 500 is listed as -500, and otherwise as +500.
            int k = _battleReport.isHijacked ? -1 : 1;
            if (!_battleReport.isHijacked)
            {
                // With hijack info present, glory is listed only when above zero, taken from the
                // attacker's feats when not hijacked and from the defender's when hijacked.
                if (_battleReport.featsAttacker > 0)
                    vos.Add(RewardParse.GetGlory(_battleReport.featsAttacker, 
                                                 DropItemVO.DropStyle.CountBelowIcon));
            }
            else
            {
                if (_battleReport.featsDefender > 0)
                    vos.Add(RewardParse.GetGlory(_battleReport.featsDefender, 
                                                 DropItemVO.DropStyle.CountBelowIcon));
            }

            vos.Add(RewardParse.GetResourceDropItem(ItemType.ITEM_SILVER, (int)(_battleReport.hijackInfo.silver) * k, 
                                                    DropItemVO.DropStyle.CountBelowIcon));
            vos.Add(RewardParse.GetResourceDropItem(ItemType.ITEM_WOOD, (int)(_battleReport.hijackInfo.wood) * k,
                                                    DropItemVO.DropStyle.CountBelowIcon));
            vos.Add(RewardParse.GetResourceDropItem(ItemType.ITEM_FOOD, (int)(_battleReport.hijackInfo.food) * k,
                                                    DropItemVO.DropStyle.CountBelowIcon));
            // Experience is listed only when it is non-zero.
            if (_battleReport.hijackInfo.exp != 0)
            {
                vos.Add(RewardParse.GetGeneralExp(_battleReport.hijackInfo.exp,
                                                  DropItemVO.DropStyle.CountBelowIcon));
            }

            vos.AddRange(RewardParse.GetDropItemInfo(
                 _battleReport.hijackInfo.itemList, DropItemVO.DropStyle.CountBelowIcon));
        }
        else
        {
            // With no hijack info, the three resources are still listed with zero, and glory is
            // listed even when it is zero.
            vos.Add(RewardParse.GetResourceDropItem(ItemType.ITEM_SILVER, 
                    0, DropItemVO.DropStyle.CountBelowIcon));
            vos.Add(RewardParse.GetResourceDropItem(ItemType.ITEM_WOOD, 
                    0, DropItemVO.DropStyle.CountBelowIcon));
            vos.Add(RewardParse.GetResourceDropItem(ItemType.ITEM_FOOD,
                    0, DropItemVO.DropStyle.CountBelowIcon));
            
            if (!_battleReport.isHijacked)
            {
                vos.Add(RewardParse.GetGlory(_battleReport.featsAttacker,
                                             DropItemVO.DropStyle.CountBelowIcon));
            }
            else
            {
                vos.Add(RewardParse.GetGlory(_battleReport.featsDefender,
                                             DropItemVO.DropStyle.CountBelowIcon));
            }
        }

        // The grid only grows: new children are added for the shortfall, and when fewer items are
        // needed the extras are hidden rather than destroyed.
        int diff = vos.Count - itemGrid.transform.childCount;
        for (; diff > 0; diff--)
        {
            DropItem dropItem = UnityEngine.GameObject.Instantiate(itemTemplate.gameObject).GetComponent<DropItem>();
            Utils.AddChildAndReset(itemGrid.gameObject, dropItem.gameObject, true, true);
            dropItem.transform.localScale = new Vector3(0.76f, 0.76f, 1f);
        }

        // Every child is visited, so children left over from an earlier, longer report are
        // deactivated.
        for (int i = 0; i < itemGrid.transform.childCount; i++)
        {
            DropItem testItem = itemGrid.transform.GetChild(i).GetComponent<DropItem>();
            bool exists = i < vos.Count;
            Utils.SetActive(testItem.gameObject, exists);
            if (exists)
            {
                testItem.SetData(vos[i]);
            }
        }
        
        // Re-lays out the grid after its children's activity and contents have changed.
        itemGrid.Reposition();
    }

	public void OnBtnReplayClicked()
	{
		// Replays round 0, the only round there is whenever this button is visible.
		OnReplayClicked(0);
	}

	private void OnReplayClicked(int index) {
        if (hdlBtnReplayClicked != null)
        {
		  hdlBtnReplayClicked(index);
        }
	}
}
