/*
 * Holds the references for the alliance creation screen: name and tag inputs with their validity
 * icons and tips, the create button, cost and level labels, and a banner preview. The submit
 * handlers only drop focus from their inputs. initBanner clones the banner template, takes its
 * AllianceBanner component into objFlag and parents it under bannerRoot through
 * Utils.AddChildAndReset. The length constants are declared here but not read in this code.
 */
using UnityEngine;
/// <summary>
/// Alliance create view.
/// </summary>
public class AllianceCreateView :GUIView
{
    // 联盟名字长度上限
    const int MAX_NAME_LENGTH = 20;
    // 联盟tag长度上限
    const int MAX_TAG_LENGTH = 3;
    #region //UI管理
    public GameObject bannerRoot;   // alliance flag

    public UIInput inpName;
    public UIInput inpTag;
    public UIButton btnCreate;

    public UILabel lblNameDesc;
    public UILabel lblTagDesc;
    public UILabel lblCreateButton;
    public UILabel lblNeedMoney;
    public UIButton btnChangeFlag;
    public AllianceBanner objFlag;
    public UILabel lblChangeFlag;
    
    public UISprite sprValidName;
    public UILabel lblValidNameTips;
    public UISprite sprInvalidName;
    
    public UISprite sprValidTag;
    public UILabel lblValidTagTips;
    public UISprite sprInvalidTag;

    public UILabel lblCreateLevelLimit;
    // 有效旗子
    public UISprite sprValidFlag;
    public UILabel lblValidFlagTips;

    public GameObject createRoot;
    #endregion

    #region 生成
    // 联盟旗子
    public GameObject     allianceBannerTemplate;
    #endregion

    #region 事件处理
    /// <summary>
    /// Deselecting the input ends editing once the name is submitted.
    /// </summary>
    public void onSubmitName()
    {
        inpName.isSelected = false;
    }
    
    public void onSubmitTag()
    {
        inpTag.isSelected = false;
    }
    #endregion

    #region 生命周期
    /// <summary>
    /// Replaces objFlag with the banner on the new clone, so each call adds another banner under
    /// bannerRoot.
    /// </summary>
    public void initBanner()
    {
        GameObject newObj = Instantiate(allianceBannerTemplate) as GameObject;
        objFlag = newObj.GetComponent<AllianceBanner >() ;       
        Utils.AddChildAndReset(bannerRoot, objFlag.gameObject, true, true);
    }
    #endregion
}
