using System;
using UnityEngine;

/// <summary>
/// Confirms an alliance upgrade: its gold cost against the alliance's gold and its duration. The
/// confirm button is off while the gold is short.
/// </summary>
public class AllianceUpgradeDialog : GUIDialog
{
    public UILabel lblNeedGold;
    public UILabel lblCurrentGold;
    public UILabel lblTime;
    public UIButton btnConfirm;

    public Action hdlBtnConfirmClicked;
    public Action hdlBtnCancelClicked;

    public void Init(UInt64 needGold, UInt64 currentGold, int time)
    {
        lblNeedGold.text = needGold.ToString();
        lblCurrentGold.text = currentGold.ToString();
        lblTime.text = TimeFormatter.FormatH2M2S2Trim(time);
        btnConfirm.isEnabled = currentGold >= needGold;
    }

    public void OnBtnConfirmClicked()
    {
        if (hdlBtnConfirmClicked != null)
            hdlBtnConfirmClicked();
    }

    public void OnBtnCancelClicked()
    {
        if (hdlBtnCancelClicked != null)
            hdlBtnCancelClicked();
    }
}
