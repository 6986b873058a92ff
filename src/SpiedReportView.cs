/*
 * Shows the report a player receives after being scouted: a header with the subject, target
 * location and time, and the scout's details in a SpyPlayerInfo panel. The header coordinate
 * widget is cloned from the SetCoordModel model on the first refresh that has one. Later refreshes
 * only update its coordinate.
 */
using UnityEngine;

public class SpiedReportView : GUIView
{
    #region inspector
    public UILabel lblHeaderSubject;
    public UILabel lblHeaderSpyAt;
    public UILabel lblHeaderSpyTime;
    public SpyPlayerInfo playerInfo;

    public GameObject headerSpyCoordAnchor;
    public Color colCoord;
    public Color spyAtColor;
    public Color spyAtLocationColor;
    #endregion

    private GameObject _headerSpyCoordModel;
    private BattleReportCoord _headerSpyCoord;
    private MailVo _mailVO;

    public void SetData(MailVo mailVO)
    {
        _mailVO = mailVO;
        RefreshHeader();
        playerInfo.hdlOnPlayerIconClicked = OnPlayerIconClicked;
        playerInfo.SetData(mailVO.ReportContent.spyedContent);
    }

    public void SetCoordModel(GameObject model)
    {
        _headerSpyCoordModel = model;
    }
    
    private void RefreshHeader()
    {
        lblHeaderSubject.text = _mailVO.subject;
        Coord coord = new Coord((int)_mailVO.ReportContent.spyedContent.X, (int)_mailVO.ReportContent.spyedContent.Y);
        string lColor = Utils.ToHtmlColor(spyAtColor);
        string rColor = Utils.ToHtmlColor(spyAtLocationColor);
        // Each part is prefixed with an HTML-style color string, so the "located at" text and the
        // target name take different colors.
        lblHeaderSpyAt.text = lColor + DI18n.T("report.locate_at") + " " + rColor + _mailVO.ReportContent.spyedContent.target_name;
        lblHeaderSpyTime.text = TimeFormatter.TimeStampToUTC(_mailVO.createdAt);
        // Without a model no coordinate is shown. Once created, the widget is kept, and the
        // anchor's earlier children are cleared only at that moment.
        if(_headerSpyCoordModel != null && _headerSpyCoord == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(_headerSpyCoordModel);
            go.SetActive(true);
            Utils.DestroyAllChildren(headerSpyCoordAnchor);
            Utils.AddChildAndReset(headerSpyCoordAnchor, go, true, true);
            go.GetComponent<GUIAnchor>().SetDirty();
            _headerSpyCoord = go.GetComponent<BattleReportCoord>();
            _headerSpyCoord.onClickHandler = delegate(Coord c) {
                App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();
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
        // Clicks on the current PlayerProxy id do nothing; any other player opens the
        // player-operation dialog.
        if(App.ProxyMgr.PlayerProxy.playerId != playerId) {
            App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
        }
    }
}
