/*
 * Shows one score milestone chest with its icon, score and active state; a click opens the score
 * reward dialog with the chest's reward list as its parameter.
 */
using proto_structs;
using UnityEngine;

public class TournamentScoreRewardItem : MonoBehaviour
{
    public UISprite sprIcon;

    public UISprite sprBg;
    public UISprite sprBgActive;

    public UILabel lblScore;

    public UIButton btnSelf;

    private TournamentScoreReword vo;

    public void SetData(TournamentScoreReword reward, bool isActive)
    {
        this.vo = reward;
        // Active chests use the icon name with "_open" appended; inactive ones use the plain name.
        this.sprIcon.spriteName = isActive ? (reward.chestIcon + "_open") : reward.chestIcon;
        Utils.SetActive(this.sprBgActive.gameObject, isActive);
        this.lblScore.text = reward.score.ToString();
    }

    public void OnSelfClicked()
    {
        App.GUIMgr.OpenDialog(
            GUIDialogId.TournamentScoreReward,
            this.vo.rewards,
            null,
            null,
            GUIMgr.GUIDialogWaitOption.Inherited
        );
    }
}
