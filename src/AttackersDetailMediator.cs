/*
 * Opens the attackers-detail view for the march passed as the open parameter. It loads that
 * march's detail and the alarm level once, then refreshes the displayed time on each heartbeat.
 */
using proto_structs;

public class AttackersDetailMediator : Mediator<AttackersDetailDialog> {
    private MarchInfo _march;
    private MarchDetailInfo _detail;

    public override void OnOpen(object param) {
        base.OnOpen(param);
        AddListener(EventId.HeartBeat, OnHeartBeat);
        _march = param as MarchInfo;
        _detail = App.ProxyMgr.MarchProxy.GetMarchDetail(_march.id);
        var alarm_level = App.ProxyMgr.MarchProxy.GetAlarmLevelInfo();
        View.SetData(_detail, _march, alarm_level);
    }

    public void OnHeartBeat(object param) {
        View.RefreshTime();
    }
}
