/*
 * Lets the player choose a head icon from a grid of default icons followed by general icons.
 * SetData installs the grid callbacks, builds mIconList and splits the player's current icon
 * string into a part type and a key, which become the selected entry. Selecting a grid item copies
 * that entry into the selection and reloads the grid, so only matching rows show as selected.
 * Confirming turns the selection back into a save string and passes it to hdlBtnChangeIconClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerChangeIconDialog : GUIDialog
{
    /// <summary>
    /// An icon choice made of a part type and an icon key.
    /// </summary>
    public class PlayerIconInfo
    {
        public PlayerIconPartType mPartType;
        public string mIcon;
        public PlayerIconInfo(PlayerIconPartType partType, string icon)
        {
            mPartType = partType;
            mIcon = icon;
        }
        /// <summary>
        /// Two instances are equal when both the part type and the icon key match, which is how the
        /// grid decides which row is selected.
        /// </summary>
        public override bool Equals(object obj)
        {
            PlayerIconInfo tmp = obj as PlayerIconInfo;
            return mPartType == tmp.mPartType && mIcon == tmp.mIcon;
        }
    }

    public GridView gridView;
    public UILabel lblConfirm;
    public UILabel lblTitle;

    public PlayerChangeIconGridItem itemTemplate;

    private Queue<GameObject> mPool = new Queue<GameObject>();
    private List<PlayerIconInfo> mIconList = new List<PlayerIconInfo>();
    /// <summary>
    /// The current selection. It is kept as its own object, and selection copies fields into it, so
    /// it never points at an entry in mIconList.
    /// </summary>
    private PlayerIconInfo mSelectIconInfo;
    public System.Action<string> hdlBtnChangeIconClicked;

    private int GetItemCount()
    {
        return mIconList == null ? 0 : mIconList.Count;
    }

    /// <summary>
    /// The select callback is wired only when an item is first cloned. Pooled items keep it.
    /// </summary>
    private GameObject GetItem(int rol, int col)
    {
        GameObject obj = null;
        if (mPool.Count > 0)
        {
            obj = mPool.Dequeue();
        }
        else
        {
            obj = GameObject.Instantiate(itemTemplate.gameObject) as GameObject;
            PlayerChangeIconGridItem item = obj.GetComponent<PlayerChangeIconGridItem>();
            item.hdlOnSelect = OnGridItemSelect;
        }
        
        Utils.SetActive(obj.gameObject, true);
        return obj;
    }

    /// <summary>
    /// Each row is drawn as selected when its entry equals the current selection by value.
    /// </summary>
    private void UpdateItem(GameObject item, int row, int col)
    {
        PlayerIconInfo data = mIconList[gridView.RowColToIndex(row, col)];
        PlayerChangeIconGridItem grid = item.GetComponent<PlayerChangeIconGridItem>();
        grid.SetData(data, mSelectIconInfo.Equals(data));
    }

    private void ReturnItem(GameObject item, int row, int col)
    {
        item.SetActive(false);
        mPool.Enqueue(item);
    }

    /// <summary>
    /// Assigns the grid handlers before ReloadData, which needs them. The list always holds the
    /// default icons first, then the general icons.
    /// </summary>
    public void SetData(string icon, List<string> canSelectGeneralIcon, List<string> canSelectDefaultIcon)
    {
        gridView.getItemHandler = GetItem;
        gridView.updateItemDataHandler = UpdateItem;
        gridView.returnItemHandler = ReturnItem;
        gridView.getItemCountHandler = GetItemCount;

        lblConfirm.text = DI18n.T("button.confirm");
        lblTitle.text = DI18n.T("dialog.reicon.title");
        lblTitle.GetComponent<GUIAnchor>().SetDirty();

        // The list is cleared first, so calling SetData again replaces the entries instead of
        // adding to them.
        mIconList.Clear();
        foreach(string iconGameName in canSelectDefaultIcon)
        {
            mIconList.Add(new PlayerIconInfo(PlayerIconPartType.Defalut, iconGameName));
        }
        foreach (string iconGameName in canSelectGeneralIcon)
        {
            mIconList.Add(new PlayerIconInfo(PlayerIconPartType.General, iconGameName));
        }

        PlayerIconPartType partType;
        string iconName;
        // Splits the saved icon string into a part type and a key, so that it can be compared with
        // the entries in the list.
        PlayerInfoProxy.GetPlayerIconTypeAndKey(icon, out partType, out iconName);
        mSelectIconInfo = new PlayerIconInfo(partType, iconName);
        gridView.ReloadData();
    }

    /// <summary>
    /// Copies the chosen values into the existing selection object and redraws the grid, so that
    /// the highlight moves to the matching row.
    /// </summary>
    public void OnGridItemSelect(PlayerIconInfo iconInfo)
    {
        mSelectIconInfo.mPartType = iconInfo.mPartType;
        mSelectIconInfo.mIcon = iconInfo.mIcon;
        gridView.ReloadData();
    }

    /// <summary>
    /// Turns the selected part type and key back into the saved icon string that PlayerInfoProxy
    /// produces, and sends it only if a handler is set.
    /// </summary>
    public void OnBtnChangeIconClicked()
    {
        string icon = PlayerInfoProxy.GetPlayerSaveIcon(mSelectIconInfo.mPartType, mSelectIconInfo.mIcon);
        if (hdlBtnChangeIconClicked != null)
        {
            hdlBtnChangeIconClicked(icon);
        }
    }
}
