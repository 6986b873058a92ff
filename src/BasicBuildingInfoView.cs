/*
 * Fills the shared building info panel with localized title, description and level text. It shows
 * the center button only when that button has text, and passes center-button clicks to an optional
 * handler.
 */
using System;
using UnityEngine;

public class BasicBuildingInfoView : MonoBehaviour
{
    public UILabel lblTitle;
    public UILabel lblLevel;
    public UILabel lblDesc;
    public UILabel lblCenterBtn;
    public UIButton btnCenter;
    public CityInfoMenuItem menuItemTemplate;
    public GameObject menuGo;

    public Action hdlCenterBtnClicked;

    /// <summary>
    /// all label can be "", will hide center btn when centerBtnContent is ""
    /// </summary>
    public void SetTexts(string buildingType, string level, string centerBtnContent)
    {
        // The buildingType string becomes part of a localization key: "X" gives "building.X.name"
        // and "building.X.desc".
        lblTitle.text = DI18n.T("building." + buildingType + ".name");
        lblDesc.text = DI18n.T("building." + buildingType + ".desc");
        lblLevel.text = DI18n.T("common.level") + " " + level;
        // Null or empty content hides the center button, so its label is left unchanged in that
        // case.
        if(string.IsNullOrEmpty(centerBtnContent))
        {
            Utils.SetActive(btnCenter.gameObject, false);
        }
        else
        {
            Utils.SetActive(btnCenter.gameObject, true);
            lblCenterBtn.text = centerBtnContent;
        }
        
        // Each label's GUIAnchor is flagged after its text changes.
        lblTitle.GetComponent<GUIAnchor>().SetDirty();
        lblDesc.GetComponent<GUIAnchor>().SetDirty();
        lblLevel.GetComponent<GUIAnchor>().SetDirty();
    }
    public void OnCenterBtnClicked()
    {
        // Clicks do nothing while no handler is assigned.
        if(hdlCenterBtnClicked != null)
        {
            hdlCenterBtnClicked();
        }
    }
}
