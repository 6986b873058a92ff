/*
 * Dialog for buying general skill points, with widget groups for the purchase, the current VIP
 * allowance and the next VIP level. InitStatic fills only the fixed localized texts.
 */
using UnityEngine;

public class SkillPointDialog : GUIDialog
{
	#region MonoBehaviour implementation
    public GameObject objBuyRoot;//购买技能点子物体
    public GameObject objInfoRoot;//当前vip增加次数许可
    public GameObject objIncVipRoot;
    public UILabel lblTitle;
    public UILabel lblBuyResult;
    public UILabel lblBuy;
    public UIButton btnBuy;
    public UILabel lblGold;
	public UILabel lblBuyTimes;
    public GameObject objNextVipRoot;//提高vip许可子物体
	public UISprite sprNextVip;
    public UILabel lblNextVipFront;
    public UILabel lblNextVipEnd;
    public UILabel lblNextVipLevel;
    public TooltipBtn tip;
    public UILabel lblIncreaseVip;
    public UILabel lblIncreaseVipDesc;
    public UIButton btnIncreaseVip;

    #endregion

    /// <summary>
    /// Sets the title, buy button, purchase result, tooltip and VIP upgrade texts; the gold price,
    /// buy counts and next-VIP labels are not set here.
    /// </summary>
    public void InitStatic()
	{
        lblTitle.text = DI18n.T("dialog.buy_general_skill");
        lblBuy.text = DI18n.T("button.buy");
        lblBuyResult.text = DI18n.T("dialog.buy_skill.information2");
        tip.msg = DI18n.T("hints.buy.skill.information");

        lblIncreaseVip.text = DI18n.T("button.upgrade_vip");
        lblIncreaseVipDesc.text = DI18n.T("dialog.buy_skill.information1");
	}


}
