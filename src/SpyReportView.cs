/*
 * Shows a scouting report the player sent: a header with the subject, target location and time,
 * and a recycled list of scouted teams. The defending team is row 0. One row per reinforcing team
 * follows when the spy level info allows it. InitListView must be called before SetData, which
 * stores the mail and spy info, redraws the header and reloads the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpyReportView : GUIView
{
    #region inspector
    public UILabel lblHeaderSubject;
    public UILabel lblHeaderSpyAt;
    public UILabel lblHeaderSpyTime;
    public ListView lvTeams;
    public GameObject spyMarchTeamTemplate;

    public GameObject headerSpyCoordAnchor;
    public Color colCoord;
    public Color spyAtColor;
    public Color spyAtLocationColor;
    #endregion

    /// <summary>
    /// Fixed height returned for every row.
    /// </summary>
    public float listItemHieght = 610f;

    private GameObject _headerSpyCoordModel;
    
    private BattleReportCoord _headerSpyCoord;
    private MailVo _mailVO;
    private MarchProxy.SpyLevelInfo _spyInfo;

    private Queue<GameObject> _pool = new Queue<GameObject>();

    public void InitListView()
    {
        lvTeams.getItemCountHandler = delegate {
            // A missing mail or missing spy content gives an empty list.
            if(_mailVO == null ||_mailVO.ReportContent.spyContent == null) {
                return 0;
            }
            else {
                // For example, with reinforcement counts shown and two reinforcing teams the list
                // has three rows: row 0 is the defender, and rows 1 and 2 map to reinforce teams 0
                // and 1 through index minus one.
                if(_spyInfo.showReinforceCount) {
                    return 1 + _mailVO.ReportContent.spyContent.reinforceTeams.Count;
                }
                else {
                    return 1;
                }
            }
        };
        lvTeams.getItemHeightHandler = delegate {
            return listItemHieght;
        };
        lvTeams.getItemHandler = delegate(int index) {
            GameObject go = null;
            if(_pool.Count > 0) {
                go = _pool.Dequeue();
            }
            else {
                go = (GameObject)Instantiate(spyMarchTeamTemplate);
                // New rows get anchor position adaptation turned off and the icon click handler
                // set once; pooled rows keep both.
                go.GetComponent<GUIAnchor>().adaptPosition = false;
                go.GetComponent<SpyMarchTeam>().hdlOnPlayerIconClicked = OnPlayerIconClicked;
            }
            return go;
        };
        lvTeams.updateItemDataHandler = delegate(GameObject item, int index) {
            // Rows returned to the pool are deactivated, so each update reactivates them.
            item.SetActive(true);
            if(index == 0) {
                item.GetComponent<SpyMarchTeam>().SetData(MarchProxy.SpyType.Defender, _mailVO.ReportContent.spyContent, _spyInfo, 0);
            }
            else {
                item.GetComponent<SpyMarchTeam>().SetData(MarchProxy.SpyType.Reinforce, _mailVO.ReportContent.spyContent, _spyInfo, index-1);
            }
        };
        lvTeams.returnItemHandler = delegate(GameObject item, int index) {
            item.SetActive(false);
            _pool.Enqueue(item);
        };
        lvTeams.afterAddItemHandler = delegate(GameObject item, int index) {
        };
    }

    public void SetData(MailVo mailVO, MarchProxy.SpyLevelInfo spyInfo)
    {
        _mailVO = mailVO;
        _spyInfo = spyInfo;
        RefreshHeader();
        lvTeams.ReloadData();
    }

    public void SetCoordModel(GameObject model)
    {
        _headerSpyCoordModel = model;
    }

    private void RefreshHeader()
    {
        lblHeaderSubject.text = _mailVO.subject;
        Coord coord = new Coord((int)_mailVO.ReportContent.spyContent.X, (int)_mailVO.ReportContent.spyContent.Y);
        string lColor = Utils.ToHtmlColor(spyAtColor);
        string rColor = Utils.ToHtmlColor(spyAtLocationColor);
        lblHeaderSpyAt.text = lColor + DI18n.T("report.locate_at") + " " + rColor + _mailVO.ReportContent.spyContent.target_name;
        lblHeaderSpyTime.text = TimeFormatter.TimeStampToUTC(_mailVO.createdAt);
        // The coordinate widget is built once, on the first refresh after a model is set; later
        // refreshes only update its coordinate and color.
        if(_headerSpyCoordModel != null && _headerSpyCoord == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(_headerSpyCoordModel);
            go.SetActive(true);
            Utils.DestroyAllChildren(headerSpyCoordAnchor);
            Utils.AddChildAndReset(headerSpyCoordAnchor, go, true, true);
            go.GetComponent<GUIAnchor>().SetDirty();
            _headerSpyCoord = go.GetComponent<BattleReportCoord>();
            _headerSpyCoord.onClickHandler = delegate(Coord c) {
                // The expand action runs only when the console menu is not folded. Then the report
                // dialog closes without its close callback, the chrome is restored and the map
                // moves to the coordinate.
                if(false == App.GUIMgr.MainChrome.consoleMenu.Folded) {
                    App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();
                }
                GUIMgr.GUIDialogCloseRequest request = new GUIMgr.GUIDialogCloseRequest();
                request.dialogId = GUIDialogId.Report;
                request.ignoreCloseCallback = true;
                App.GUIMgr.CloseDialog(request);
                App.GUIMgr.MainChrome.ResumeFromHide();
                App.ProxyMgr.MapProxy.MoveTo(c);
            };
        }
        
        if(_headerSpyCoord != null)
        {
            _headerSpyCoord.SetData(coord, colCoord);
        }
    }

    void OnPlayerIconClicked(string playerId)
    {
        // Clicks on the current PlayerProxy id are ignored; other players open the
        // player-operation dialog.
        if(App.ProxyMgr.PlayerProxy.playerId != playerId) {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
        }
    }
}
