/*
 * Shows one alliance menu entry and reports its taps. SetData keeps the entry's info and draws its
 * localized name, selection mark and unread badge, and a tap hands the entry's menu id to
 * hdlClicked. SetSelect and SetUnReadCount store the new value in that info and redraw it. The
 * badge hides at a count of 0, but its label still gets the number.
 */
using System;
using UnityEngine;

/// <summary>
/// One entry of the alliance function menu with its unread badge.
/// </summary>
public class AllianceFuncMenuItem : MonoBehaviour
{
    public UILabel lblName;
    public GameObject selectRoot;
    public GameObject unReadRoot;
    public UILabel lblUnRead;

    public Action<AllianceFuncMenuId> hdlClicked;

    private AllianceMenuInfo mInfo;

    public void SetData(AllianceMenuInfo info)
    {
        mInfo = info;
        lblName.text = DI18n.T("alliance.menu." + info.menuId.ToString().ToLower());
        SetSelect(info.isSelect);
        SetUnReadCount(info.unReadCount);
    }

    public void SetSelect(bool isSelect)
    {
        mInfo.isSelect = isSelect;
        Utils.SetActive(selectRoot, isSelect);
    }

    public void SetUnReadCount(uint count)
    {
        mInfo.unReadCount = count;
        Utils.SetActive(unReadRoot, count > 0);
        lblUnRead.text = count.ToString();
    }

    void OnClick()
    {
        if (hdlClicked != null)
        {
            hdlClicked(mInfo.menuId);
        }
    }
}
