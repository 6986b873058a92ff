/*
 * Shows the general skill point count, a buy button and the time until the next point.
 * SetSkillPoints must be called before SetSkillPointCountDown, which compares the stored count
 * with the maximum.
 */
using System;
using UnityEngine;

public class GeneralSkillPoints : MonoBehaviour
{
    public UILabel lblSkillPoint;
    public UILabel lblTime;
    public UILabel lblTitle1;
    public UILabel lblTitle2;
    public UIButton btnBuy;
    public TooltipBtn tooltip;

    public System.Action generalSkillPointsBuyHandler;

    /// <summary>
    /// Starting value that no real count matches, so the first SetSkillPoints call always updates
    /// the label.
    /// </summary>
    int _skillPoints = -100;

    public void Awake()
    {
        lblTitle1.text = DI18n.T("dialog.general.skill.point");
        lblTitle2.text = DI18n.T("dialog.general.skill.point.needtime");
        tooltip.msg = DI18n.T("hints.general_skill");
    }

    /// <summary>
    /// Returns false and changes nothing when the count is unchanged; the buy button shows only at
    /// zero points.
    /// </summary>
    public bool SetSkillPoints(int skillPoints, int max)
    {
        if (skillPoints == _skillPoints)
        {
            return false;
        }
        _skillPoints = skillPoints;
        lblSkillPoint.text = skillPoints.ToString();
        btnBuy.gameObject.SetActive(skillPoints == 0);
        return true;
    }

    public void SetSkillPointCountDown(UInt64 ms, int max)
    {
        // At the maximum there is no countdown, so both its label and its title hide.
        bool hide = max == _skillPoints;

        lblTime.gameObject.SetActive(!hide);
        lblTitle2.gameObject.SetActive(!hide);
        if (!hide)
        {
            // ms is cast to int and then divided, e.g. 90500 ms becomes 90 seconds.
            lblTime.text = TimeFormatter.FormatH2M2S2Trim((int)ms / 1000);
        }
    }

    public void OnGeneralSkillPointsBuy()
    {
        if (generalSkillPointsBuyHandler != null)
        {
            generalSkillPointsBuyHandler();
        }
    }
}
