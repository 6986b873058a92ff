/*
 * Dialog view with two tabs, fortress war and score, and each toggle shows its own child view.
 * InitBase labels the tabs, selects the war tab and lets the score view set itself up.
 * OnToggleChange calls the handler of whichever tab is on, then shows each view only when its
 * toggle is on. The data setters pass server records straight to the child views.
 */
using System;
using UnityEngine;
using proto_structs;

public class CampWarDialog : GUIDialog
{
    public CampWarBattleView battleView;
    public CampWardScoreView scoreInfoView;

    public UILabel lbTitle;
    public UIToggle tglWar;
    public UIToggle tglScore;
    public UpgradeHintFlag scoreFlag;
    public UpgradeHintFlag warFlag;

    public Action tglWarHandle;
    public Action tglScoreHandle;


    public void SetScoreViewData(RpFrontierFortressScoreInfo scoreInfo)
    {
        scoreInfoView.SetDetailInfo(scoreInfo);
    }

    public void SetBattleViewData(RpFrontierFortressWarfareInfo warInfo)
    {
        battleView.SetData(warInfo);
    }

    private void InitToggle()
    {
        {
            // Every label under the toggle gets the same tab text, including labels for other
            // visual states.
            var uiLabes = tglWar.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < uiLabes.Length; i++)
            {
                uiLabes[i].text = DI18n.T("border_fortress.warfare.tab");
            }
        }
        {
            var uiLabes = tglScore.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < uiLabes.Length; i++)
            {
                uiLabes[i].text = DI18n.T("border_fortress.quest.tab");
            }
        }
        tglWar.value = true;
        tglScore.value = false;
        battleView.gameObject.SetActive(tglWar.value);
        scoreInfoView.gameObject.SetActive(tglScore.value);
    }

    public void InitBase()
    {
        InitToggle();

        scoreInfoView.SetData();
    }

    public void OnToggleChange()
    {
        
        // War is checked first, so if both toggles are on only the war handler runs, even though
        // both views are shown.
        if (tglWar.value)
        {
            if (tglWarHandle != null)
                tglWarHandle();
        }
        else if(tglScore.value)
        {
            if(tglScoreHandle!=null)
               tglScoreHandle();
        }
        battleView.gameObject.SetActive(tglWar.value);
        scoreInfoView.gameObject.SetActive(tglScore.value);
    }
}
