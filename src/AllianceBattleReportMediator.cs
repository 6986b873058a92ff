/*
 * Drives the alliance battle report window, which has two pages switched by a pair of toggles:
 * raid alerts and raid history. Each time the window is shown, both cached proxy lists are
 * cleared, the raid page is selected and page 1 is requested. Proxy events and the heartbeat then
 * push the cached list into the list view for the current page. A tip label appears whenever that
 * page's list is empty.
 */
using UnityEngine;
using proto_structs;
public class AllianceBattleReportMediator : ShowHideMediator<AllianceBattleReportView>
{
    public override void OnRegister()
    {
        base.OnRegister();
        AddListener(EventId.AllianceRaidList, onUpdateRaidList);
        AddListener(EventId.AllianceRaidHistroyList, onUpdateRaidHistroyList);
        // While the raid page is open, each heartbeat re-sends the cached raid list to the view,
        // so entries refresh without a new server reply.
        AddListener(EventId.HeartBeat,OnHeartBeat);

        // Both toggles share one handler, which reads their values rather than which toggle fired.
        EventDelegate.Add(View.togRaidButton.onChange, onToggleChange);
        EventDelegate.Add(View.togRaidHistroy.onChange, onToggleChange);

    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        View.lblRaidButtonText.text = DI18n.T("button.alliance_pvp_alarm");
        View.lblRaidHistroyText.text = DI18n.T("button.alliance_pvp_report");

        View.lblRaidButtonTextUnCheck.text = DI18n.T("button.alliance_pvp_alarm");
        View.lblRaidHistroyTextUnCheck.text = DI18n.T("button.alliance_pvp_report");
        View.initList();
    }

    public override void OnShow()
    {
        base.OnShow();
        // Clearing here stops entries from an earlier opening from showing before fresh data comes
        // in.
        App.ProxyMgr.AllianceProxy.raidDataList.Clear();
        App.ProxyMgr.AllianceProxy.raidHistroyDataList.Clear();

        View.togRaidButton.value = true;
		View.lblTips.text = string.Empty;
        // onSwitchPage does nothing when pageType is already RAID, so the request after it makes
        // sure page 1 is fetched on every show.
        onSwitchPage(AllianceBattleReportView.PAGE_TYPE.RAID);
        App.ProxyMgr.AllianceProxy.GetRaidList(1);
    }

    void OnHeartBeat(object obj)
    {
        if (View.pageType == AllianceBattleReportView.PAGE_TYPE.RAID)
        {
            View.SetPvpReportList(App.ProxyMgr.AllianceProxy.raidDataList);
        }

    }

    void onUpdateRaidList(object obj)
    {
        if (View.pageType == AllianceBattleReportView.PAGE_TYPE.RAID)
        {
            View.SetPvpReportList(App.ProxyMgr.AllianceProxy.raidDataList);
        }
        updateTipsText();
    }

    void onUpdateRaidHistroyList(object obj)
    {
        if (View.pageType == AllianceBattleReportView.PAGE_TYPE.RAID_HISTROY)
        {
            View.SetHistroyReportList(App.ProxyMgr.AllianceProxy.raidHistroyDataList);
        }
        updateTipsText();

    }

    void updateTipsText()
    { 
	    // The tip text is set even while the label is hidden, so it reads correctly whenever the
	    // list turns empty.
	    if (View.pageType == AllianceBattleReportView.PAGE_TYPE.RAID)
	    {
		    View.lblTips.gameObject.SetActive(App.ProxyMgr.AllianceProxy.raidDataList.Count == 0);
			View.lblTips.text = DI18n.T("alliance.pvp_alarm.list_empty");
		    }
		    else
		    {
			    View.lblTips.gameObject.SetActive(App.ProxyMgr.AllianceProxy.raidHistroyDataList.Count == 0);
				View.lblTips.text = DI18n.T("alliance.pvp_report.list_empty");
			}
    }

    void onSwitchPage(AllianceBattleReportView.PAGE_TYPE pageType)
    {
        // Choosing the page already shown does nothing, so a toggle firing again sends no
        // duplicate request.
        if (View.pageType != pageType)
        {
            View.pageType = pageType;
            if (pageType == AllianceBattleReportView.PAGE_TYPE.RAID)
            {
                App.ProxyMgr.AllianceProxy.GetRaidList(1);
                // Only the raid list is cleared on switching; the history list keeps its entries
                // when that page is chosen again.
                App.ProxyMgr.AllianceProxy.raidDataList.Clear();
                View.listPvpReport.gameObject.SetActive(true);
                View.listReportHistroy.gameObject.SetActive(false);

                // Each page has a checked and an unchecked label; exactly one label of each pair
                // stays active.
                View.lblRaidButtonText.gameObject.SetActive(true);
                View.lblRaidButtonTextUnCheck.gameObject.SetActive(false);
                View.lblRaidHistroyTextUnCheck.gameObject.SetActive(true);
                View.lblRaidHistroyText.gameObject.SetActive(false);
            }
            else
            {
                App.ProxyMgr.AllianceProxy.GetRaidHistroy(1);
                View.listPvpReport.gameObject.SetActive(false);
                View.listReportHistroy.gameObject.SetActive(true);

                View.lblRaidButtonText.gameObject.SetActive(false);
                View.lblRaidButtonTextUnCheck.gameObject.SetActive(true);
                View.lblRaidHistroyTextUnCheck.gameObject.SetActive(false);
                View.lblRaidHistroyText.gameObject.SetActive(true);
            }
            updateTipsText();
        }

    }

    public void onToggleChange()
    {
        // The raid toggle is checked first, so it wins if both read true; if neither is true the
        // page stays the same.
        if (View.togRaidButton.value == true)
        {
            onSwitchPage(AllianceBattleReportView.PAGE_TYPE.RAID);
        }
        else if (View.togRaidHistroy.value == true)
        {
            onSwitchPage(AllianceBattleReportView.PAGE_TYPE.RAID_HISTROY);
        }
    }
}
