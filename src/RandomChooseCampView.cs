/*
 * Random camp choice panel. Start localizes its labels and shows the gold and VIP rewards read
 * from game parameters. The random button calls hdlBtnRandomClick when one is set.
 */
using UnityEngine;

public class RandomChooseCampView : MonoBehaviour
{
    public UILabel lblTitle;
    public UIButton btnRandom;
    public UILabel lblRandom;
    public UILabel lblVipNum;
    public UILabel lblGold;
	public System.Action hdlBtnRandomClick;

	void Start()
	{
		// init string
		lblTitle.text = DI18n.T("dialog.random_camp.desc");
		lblRandom.text = DI18n.T("button.random_camp");
        // init reward item 
        string goldReward = App.GDSMgr.Getparameter("camp_random_reward_gold").parameter_value;
        int goldRewardNum = 0;
        // If the value is not an integer, goldRewardNum stays 0 and the label reads "x0".
        int.TryParse(goldReward, out goldRewardNum);
        lblGold.text = "x" + goldRewardNum;

        string vipReward = App.GDSMgr.Getparameter("camp_random_reward_vip").parameter_value;
        // The VIP reward is shown as the raw parameter text, without parsing.
        lblVipNum.text = vipReward;
    }

    private void SetRewardItem(Transform trRewardItem, string rewardIcon, string rewardTitle)
    {
        if (trRewardItem)
        {
            Transform imgRewardTransform = trRewardItem.Find("imgReward");
            if (imgRewardTransform)
            {
                LoadTexture imgReward = imgRewardTransform.GetComponent<LoadTexture>();
                if (imgReward)
                {
                    imgReward.spriteName = rewardIcon;
                }
            }
            Transform rewardTitleTransform = trRewardItem.Find("lblReward");
            if (rewardTitleTransform)
            {
                UILabel rewardLable = rewardTitleTransform.GetComponent<UILabel>();
                if (rewardLable)
                {
                    rewardLable.text = rewardTitle;
                }
            }
        }
    }

	public void OnBtnRandomClick()
	{
		// With no handler assigned, the click does nothing.
		if (hdlBtnRandomClick != null)
		{
			hdlBtnRandomClick();
		}
	}
}
