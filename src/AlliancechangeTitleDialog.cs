/*
 * Lets the player pick a new alliance title from a grid of title items and hands the pick to
 * hdlConfirmBtnClicked. SetData builds one item per title on its first call and keys it by title
 * in mAlliance. Later calls only refresh those same items, so later lists must use titles from the
 * first list. Each item's select callback goes to onSelectTitleChange, which stores the new
 * selection and decides again whether the confirm button shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlliancechangeTitleDialog : GUIDialog
{
    public UIGrid titleGrid;
    public UIButton btnConfirm;

    public UILabel lblConfirm;

    public AllianceTitleItem titleTemplate;

    private proto_structs.AllianceTitle mCurSelectTitle;
    private proto_structs.AllianceTitle mCurTitle;

    private proto_structs.AllianceTitle mMyTitle;

    /// <summary>
    /// Title-to-item map that SetData fills once. updateConfirmBtnState also reads it, so every
    /// title that can be selected needs an entry, or the Dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<proto_structs.AllianceTitle, AllianceTitleItem> mAlliance = new Dictionary<proto_structs.AllianceTitle, AllianceTitleItem>();

    public System.Action<proto_structs.AllianceTitle> hdlConfirmBtnClicked;

    private void Start()
    {
        // Set on the template so that items cloned from it with Instantiate share this dialog's
        // toggle group.
        titleTemplate.togSelect.group = UiToggleGroupDef.getUiToggleGroup(UiToggleGroupType.AllianceChangeTitle);
    }

    public void SetData(List<AllianceTitleItemInfo> titleInfoList, proto_structs.AllianceTitle curTitle, proto_structs.AllianceTitle selfTitle)
    {
        mCurTitle = curTitle;
        // The selection starts at the current title, so the confirm button starts hidden.
        mCurSelectTitle = curTitle;
        mMyTitle = selfTitle;

        lblConfirm.text = DI18n.T("button.confirm");
        lblConfirm.GetComponent<GUIAnchor>().SetDirty();

        // 首次初始化
        if (mAlliance.Count == 0)
        {
            // Runs only while the map is empty. Each clone is named after its title and parented
            // under the grid, and then Reposition lays them all out.
            for (int i = 0; i < titleInfoList.Count; i++)
            {
                AllianceTitleItemInfo info = titleInfoList[i];
                AllianceTitleItem item = Object.Instantiate(titleTemplate.gameObject).GetComponent<AllianceTitleItem>();
                Utils.SetActive(item.gameObject, true);
                Utils.AddChildAndReset(titleGrid.gameObject, item.gameObject, true, true);
                item.hdlOnSelect = onSelectTitleChange;
                item.name = info.allianceTitle.ToString();
                mAlliance[info.allianceTitle] = item;
            }
            titleGrid.Reposition();
        }

        for (int i = 0; i < titleInfoList.Count; i++)
        {
            AllianceTitleItemInfo info = titleInfoList[i];
            AllianceTitleItem item = mAlliance[info.allianceTitle];
            item.SetData(info);
            // Marks the current selection again on every refresh.
            if (info.allianceTitle == mCurSelectTitle)
            {
                item.SetSelect();
            }

            // A row is clickable when both the viewer and the row are leader, or when the viewer's
            // title is higher than the row's and the row is not full. Any other row is disabled.
            if (mMyTitle == proto_structs.AllianceTitle.ALLIANCE_TITLE_LEADER && info.allianceTitle == proto_structs.AllianceTitle.ALLIANCE_TITLE_LEADER)
            {
                item.SetClickAble(true);
            }
            else if (AllianceProxy.isTitleHigher(mMyTitle, info.allianceTitle) && !item.isFullCount())
            {
                item.SetClickAble(true);
            }
            else
            {
                item.SetClickAble(false);
            }
        }

        updateConfirmBtnState();
    }

    void updateConfirmBtnState()
    {
        // Confirm is hidden while the selection equals the current title. Otherwise it shows when
        // a leader picks leader, and for other titles only while the target is not full.
        if (mCurSelectTitle == mCurTitle)
        {
            Utils.SetActive(btnConfirm.gameObject, false);
        }
        else
        {
            AllianceTitleItem targetItem = mAlliance[mCurSelectTitle];
            if (mMyTitle == proto_structs.AllianceTitle.ALLIANCE_TITLE_LEADER && mCurSelectTitle == proto_structs.AllianceTitle.ALLIANCE_TITLE_LEADER)
            {
                Utils.SetActive(btnConfirm.gameObject, true);
            }
            else
            {
                Utils.SetActive(btnConfirm.gameObject, !targetItem.isFullCount());
            }
        }
    }

    public void onConfirmBtnClicked()
    {
        if (hdlConfirmBtnClicked != null)
            hdlConfirmBtnClicked.Invoke(mCurSelectTitle);
    }

    private void onSelectTitleChange(proto_structs.AllianceTitle title)
    {
        // Picking the title that is already selected does nothing.
        if (mCurSelectTitle == title)
            return;

        mCurSelectTitle = title;

        updateConfirmBtnState();
    }
}
