/*
 * Shows the level table built by the mediator as a titled dialog, with a fixed header row and a
 * recycled, virtual list of level rows. Init must run first: it gives the list its count, height,
 * fill, return and create callbacks, and clones the row template as the header. SetData stores the
 * table, measures each row's height once and reloads the list. The list then calls back into this
 * class for each visible row, taking rows from a pool of hidden clones before creating new ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Component = UnityEngine.Component;

public class BuildingLevelInfoView : GUIDialog
{
    public class BuildingLevelInfo
    {
        public int curLevel;
        public string buildingName;
        public List<string> titleInfo = new List<string>();
        public List<BuildingLevelItemInfo> buildInfoList = new List<BuildingLevelItemInfo>();
    }

    public class BuildingLevelItemInfo
    {
        public float itemHeight;
        public List<string> infoStrList = new List<string>();
    }

    /// <summary>
    /// Every list callback reads this, so SetData must run before the list reloads.
    /// </summary>
    private BuildingLevelInfo mBuildInfo = null;
    public UILabel lblTitle;
    public ListView listView;
    /// <summary>
    /// Rows handed back by the list wait here, inactive, until GetItem reuses them.
    /// </summary>
    private Queue<GameObject> mPool = new Queue<GameObject>();
    public GameObject titleParent;
    public BuildingLevelInfoListItem listItemTemplate;
    private BuildingLevelInfoListItem mTitle;

    public void Init()
    {
        listView.getItemCountHandler = GetItemCount;
        listView.getItemHeightHandler = GetItemHeight;
        listView.updateItemDataHandler = UpdateItem;
        listView.returnItemHandler = ReturnItem;
        listView.getItemHandler = GetItem;

        listItemTemplate.Init();
        mTitle = Instantiate(listItemTemplate.gameObject).GetComponent<BuildingLevelInfoListItem>();
        Utils.SetActive(mTitle.gameObject, true);
        Utils.AddChildAndReset(titleParent, mTitle.gameObject);
    }

    public void SetData(BuildingLevelInfo levelInfo)
    {
        mBuildInfo = levelInfo;
        mTitle.SetTitle(levelInfo.titleInfo);
        // The template is switched on only while the row heights are measured, then hidden again
        // afterwards.
        Utils.SetActive(listItemTemplate.gameObject, true);
        for (int i = 0; i < mBuildInfo.buildInfoList.Count; ++i)
        {
            // Each height is cached on its row so that GetItemHeight and UpdateItem can reuse it.
            mBuildInfo.buildInfoList[i].itemHeight = BuildingLevelInfoListItem.GetItemHeight(mBuildInfo.buildInfoList[i].infoStrList);
        }
        Utils.SetActive(listItemTemplate.gameObject, false);
        lblTitle.text = levelInfo.buildingName;
        lblTitle.GetComponent<GUIAnchor>().SetDirty();
        listView.ReloadData();
    }

    private int GetItemCount()
    {
        return mBuildInfo.buildInfoList.Count;
    }

    private float GetItemHeight(int index)
    {
        // Adds 20 units of spacing, so a row measured at 60 takes 80 in the list.
        return mBuildInfo.buildInfoList[index].itemHeight + 20.0f;
    }

    private void UpdateItem(GameObject item, int index)
    {
        BuildingLevelInfoListItem temp = item.GetComponent<BuildingLevelInfoListItem>();
        // Index is 0-based and rows start at level 1, so a level 3 building highlights the row at
        // index 2.
        temp.SetData(mBuildInfo.buildInfoList[index].infoStrList, mBuildInfo.buildInfoList[index].itemHeight, index + 1 == mBuildInfo.curLevel);
    }

    private void ReturnItem(GameObject item, int index)
    {
        // Returned rows are deactivated and kept for reuse rather than destroyed.
        Utils.SetActive(item, false);
        mPool.Enqueue(item);
    }

    private GameObject GetItem(int idnex)
    {
        GameObject ret = null;
        if (mPool.Count > 0)
        {
            ret = mPool.Dequeue();
        }
        else
        {
            // New rows are clones of the template, which SetData leaves inactive, so every row is
            // activated below before it is returned.
            ret = (GameObject)Instantiate(listItemTemplate.gameObject);
        }
        Utils.SetActive(ret, true);
        return ret;
    }
}
