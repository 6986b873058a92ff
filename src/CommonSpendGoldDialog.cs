/*
 * Popup asking the player to spend gold: Init fills in the amount, the prompt text and the
 * localized buy label, and the spend button calls whatever hdlBtnSpendGold holds.
 */
using System;
using UnityEngine;


public class CommonSpendGoldDialog : GUIDialog
{
    public UILabel lblGold;
    public UIButton btnGold;
    public UILabel lblConfirm;
    public UILabel btnTipLb;

    public Action hdlBtnSpendGold;

    public void Init(int gold, string text)
    {
        lblGold.text = gold.ToString();
        lblConfirm.text = text;
        btnTipLb.text = DI18n.T("button.buy");
    }
    
    public void OnBtnSpendGold()
    {
        if (hdlBtnSpendGold != null)
        {
            hdlBtnSpendGold();
        }
    }

    
}
