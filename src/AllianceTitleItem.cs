using System;
using UnityEngine;

/// <summary>
/// One title choice of the change-title dialog: its name, icon and holders against the limit; a
/// title that cannot be granted is not clickable.
/// </summary>
public class AllianceTitleItem : MonoBehaviour
{
    public UIToggle togSelect;
    public UILabel lblTitle;
    public UISprite sprTitle;
    public UILabel lblCount;
    public UIButton btnSelect;

    public Action<proto_structs.AllianceTitle> hdlOnSelect;

    private AllianceTitleItemInfo mInfo;

    public void SetData(AllianceTitleItemInfo info)
    {
        mInfo = info;
        lblTitle.text = AllianceProxy.getTitle(info.allianceTitle);
        sprTitle.spriteName = AllianceProxy.getTitleIcon(info.allianceTitle);
        lblCount.text = info.curCount + "/" + info.limitCount;
    }

    public void SetSelect()
    {
        togSelect.value = true;
    }

    public void SetClickAble(bool clickAble)
    {
        btnSelect.isEnabled = clickAble;
        togSelect.enabled = clickAble;
    }

    public bool isFullCount()
    {
        return mInfo != null && mInfo.curCount >= mInfo.limitCount;
    }

    /// <summary>
    /// Bound to the toggle's change; only turning on reports the title.
    /// </summary>
    public void OnToggleChange()
    {
        if (togSelect.value && mInfo != null && hdlOnSelect != null)
            hdlOnSelect(mInfo.allianceTitle);
    }
}
