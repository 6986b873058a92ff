using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Alliance screen shown in the event menu: the join/create tabs for players without an alliance,
/// the function menu list, and the parent of the function sub-views.
/// </summary>
public class AllianceView : GUIView, IEventMenuView
{
    public UIToggle tglJoin;
    public UIToggle tglCreate;
    public UIGrid menuListView;
    public AllianceFuncMenuItem menuItemTemplate;
    public GameObject subViewParentObj;

    public Action<AllianceFuncMenuId> hdlChangeMenu;

    private Dictionary<AllianceFuncMenuId, AllianceFuncMenuItem> mMenuItems = new Dictionary<AllianceFuncMenuId, AllianceFuncMenuItem>();
    private AllianceFuncMenuId mCurMenuId = AllianceFuncMenuId.None;

    public void InitToggleLabel()
    {
        SetToggleLabel(tglJoin, DI18n.T("button.join_alliance"));
        SetToggleLabel(tglCreate, DI18n.T("button.create_alliance"));
    }

    private void SetToggleLabel(UIToggle tgl, string text)
    {
        foreach (var label in tgl.gameObject.GetComponentsInChildren<UILabel>(true))
        {
            label.text = text;
        }
    }

    /// <summary>
    /// The join and create tabs show only for the menus of a player without an alliance; the menu
    /// list hides on the create tab.
    /// </summary>
    public void UpdateToggleAndMenuItem(AllianceFuncMenuId selectMenuId)
    {
        bool noAlliance = IsNoAllianceMenu(selectMenuId);
        Utils.SetActive(tglJoin.gameObject, noAlliance);
        Utils.SetActive(tglCreate.gameObject, noAlliance);
        Utils.SetActive(menuListView.gameObject, selectMenuId != AllianceFuncMenuId.Create);
    }

    private static bool IsNoAllianceMenu(AllianceFuncMenuId menuId)
    {
        return menuId == AllianceFuncMenuId.Join || menuId == AllianceFuncMenuId.Recommend ||
            menuId == AllianceFuncMenuId.Board || menuId == AllianceFuncMenuId.Search ||
            menuId == AllianceFuncMenuId.Create;
    }

    /// <summary>
    /// Builds one menu item per id, in enum order. Join and Create are tabs, not items.
    /// </summary>
    public void LoadFuncMenu(HashSet<AllianceFuncMenuId> menuIdSet, Dictionary<AllianceFuncMenuId, uint> unReadCount)
    {
        foreach (var item in mMenuItems.Values)
        {
            Destroy(item.gameObject);
        }
        mMenuItems.Clear();

        var ids = new List<AllianceFuncMenuId>(menuIdSet);
        ids.Sort();
        foreach (var menuId in ids)
        {
            if (menuId == AllianceFuncMenuId.Join || menuId == AllianceFuncMenuId.Create)
            {
                continue;
            }

            var item = ((GameObject)Instantiate(menuItemTemplate.gameObject)).GetComponent<AllianceFuncMenuItem>();
            Utils.AddChildAndReset(menuListView.gameObject, item.gameObject);
            Utils.SetActive(item.gameObject, true);
            item.name = menuId.ToString();
            item.hdlClicked = SetShowMenu;

            var info = new AllianceMenuInfo();
            info.menuId = menuId;
            info.isSelect = menuId == mCurMenuId;
            unReadCount.TryGetValue(menuId, out info.unReadCount);
            item.SetData(info);
            mMenuItems[menuId] = item;
        }
        menuListView.Reposition();
    }

    /// <summary>
    /// Selects the menu item and shows its sub-view.
    /// </summary>
    public void SetShowMenu(AllianceFuncMenuId menuId)
    {
        mCurMenuId = menuId;
        foreach (var pair in mMenuItems)
        {
            pair.Value.SetSelect(pair.Key == menuId);
        }
        onFuncMenuSelect(menuId);
    }

    public void onFuncMenuSelect(AllianceFuncMenuId menuId)
    {
        if (hdlChangeMenu != null)
        {
            hdlChangeMenu(menuId);
        }
    }

    public void updateFuncMenu(AllianceFuncMenuId menuId, uint unReadCount)
    {
        AllianceFuncMenuItem item;
        if (mMenuItems.TryGetValue(menuId, out item))
        {
            item.SetUnReadCount(unReadCount);
        }
    }

    #region IEventMenuView
    public void SetFooterHandler(Action<EventMenuFooter.FooterInfo> setFooterHdl)
    {
    }

    public void AfterAttach()
    {
    }

    public bool HasFooter()
    {
        return false;
    }
    #endregion
}
