using System;
using UnityEngine;

/// <summary>
/// Alliance management page: the auto-join switch, the required level, the disband button with
/// its countdown, and the list of join applications. Each control shows only with its permission.
/// </summary>
public class AllianceManagementView : GUIView
{
    public AllianceApplicationListView appliactionListView;
    public UIToggle tglAutoJoin;
    public UIInput inpReqLevel;
    public UIButton btnDisband;
    public UILabel lblDisbandTime;
    public GameObject settingRoot;

    public Action hdlBtnDisbandClicked;
    public Action<uint> hdlChangeReqLevel;
    public Action<bool> hdlJoinConditionChange;

    // Set while the controls are filled from data, so their change events are not sent back.
    private bool mSettingData = false;

    public void Init()
    {
        var proxy = App.ProxyMgr.AllianceProxy;
        Utils.SetActive(tglAutoJoin.gameObject, proxy.isPlayerHasPurView(AlliancePurview.join_set));
        Utils.SetActive(inpReqLevel.gameObject, proxy.isPlayerHasPurView(AlliancePurview.require_level_set));
        Utils.SetActive(btnDisband.gameObject, proxy.isPlayerHasPurView(AlliancePurview.dismiss_alliance));
        Utils.SetActive(appliactionListView.gameObject, proxy.isPlayerHasPurView(AlliancePurview.deal_application));
    }

    /// <summary>
    /// null empties the settings until the alliance info arrives.
    /// </summary>
    public void SetSettingData(proto_structs.AllianceInfo info)
    {
        Utils.SetActive(settingRoot, info != null);
        if (info == null)
        {
            lblDisbandTime.text = string.Empty;
            return;
        }

        mSettingData = true;
        tglAutoJoin.value = info.openEnrollment;
        inpReqLevel.value = info.requiredLevel.ToString();
        mSettingData = false;
        RefreshDisbandTime(info);
    }

    public void RefreshDisbandTime(proto_structs.AllianceInfo info)
    {
        ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        if (info == null || info.dismissAt == 0 || info.dismissAt <= now)
        {
            lblDisbandTime.text = string.Empty;
            return;
        }
        lblDisbandTime.text = TimeFormatter.FormatH2M2S2Trim((int)(info.dismissAt - now));
    }

    public void OnAutoJoinChange()
    {
        if (mSettingData || hdlJoinConditionChange == null)
            return;
        hdlJoinConditionChange(tglAutoJoin.value);
    }

    public void OnReqLevelSubmit()
    {
        uint level;
        if (mSettingData || hdlChangeReqLevel == null || !uint.TryParse(inpReqLevel.value, out level))
            return;
        hdlChangeReqLevel(level);
    }

    public void OnBtnDisbandClicked()
    {
        if (hdlBtnDisbandClicked != null)
            hdlBtnDisbandClicked();
    }
}
