/*
 * Shows the frontier fortress score screen, with a daily tab and a season tab. On open it labels
 * the two tabs and wires their clicks. Each click assigns levelType, and the setter checks the
 * matching toggle and asks the border fortress proxy for the player's score info, but only when
 * the value changes. SetData receives the reply: it prepares the embedded CampWardScoreView and
 * then passes it the score record, or null.
 */
using UnityEngine;
using proto_structs;
using GDSKit;

/*
 * 1.激情内战积分
 * 
 * 2.激情内战积分（新增 排行带宝箱类型）
 */

public class CampWardScoreDialog  : GUIDialog   {

    public UIToggle tBtnDay;

    public UIToggle tBtnSeason;

    public UILabel lbDayWard;

    public UILabel lbSeasonWard;

    public CampWardScoreView schemeView;

    private RpFrontierFortressScoreInfo scoreData;

    public override void OnOpen()
    {
        base.OnOpen();
       
        // Sharing one group makes the two toggles mutually exclusive, so checking one clears the
        // other.
        tBtnSeason.group = tBtnDay.group;
        lbDayWard.text = DI18n.T("border_fortress.quest.daily");
        lbSeasonWard.text = DI18n.T("border_fortress.quest.total");
        DefaultInitView();
    }

    public override void OnInit() {
        // Because the backing field starts at -1, assigning 0 here counts as a change: the day
        // toggle is checked and the first request is sent.
        levelType = 0;
    }

    public void DefaultInitView() {
        UIEventListener.Get(tBtnDay.gameObject).onClick = (GameObject btn) => {
            levelType = 0;
        };

        UIEventListener.Get(tBtnSeason.gameObject).onClick = (GameObject btn) =>
        {
            levelType = 1;
        };
    }


    int _levelType = -1; //积分类型 0日排行榜 1赛季榜
    /// <summary>
    /// 积1=赛季 0=日
    /// </summary>
	public int levelType
    {
        get {
            return _levelType;
        }
        set {
            // Re-assigning the current value does nothing, so clicking the tab that is already
            // selected sends no new request.
            if (_levelType != value) {
                _levelType = value;
                if (value == 0) {
                    tBtnDay.value = true;
                }
                if (value == 1) {
                    tBtnSeason.value = true;
                }
                requestData();
            }
        }
    }


    public void requestData() {
        //默认赛季 type = 1 日排行 making == 0
        int type = levelType;
        App.ProxyMgr.BorderFortressProxy.ReqSelfScoreInfo();
    }

    public override void SetData(object data)
    {
        schemeView.SetData();

        if (data == null)
        {
            schemeView.SetDetailInfo(null);
            return;
        }

        scoreData = data as RpFrontierFortressScoreInfo;
        schemeView.SetDetailInfo(scoreData);
        
    }
}
