/*
 * Lays out one row of a building level table: label 0 stays where the prefab puts it, and the
 * remaining labels split the sort-parent width evenly as columns. Init must run on one item first,
 * because it stores that item's second label, sort parent and vertical padding in static fields.
 * GetItemHeight and the column width use those fields for every item. A caller measures a row with
 * GetItemHeight and passes the result to SetData, while SetTitle draws the header at the item's
 * own anchor height.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingLevelInfoListItem : MonoBehaviour
{
    private static UILabel standardLab;// 之所以使用静态，是因为这是一个公用标准
    private static GUIAnchor standardSortParentAnch;

    public GUIAnchor topAnchor;
    public UILabel[] lblList;
    
    public GUIAnchor titleBgAnchor;
    public UISprite curLevelBgr;
    public Color colCurLevel;
    public Color colDefault;
    public GUIAnchor anchSortParent;
    private static float edgeInterval = 0;//1个单元上方和下方空余高度

    public void Init()
    {
        // Padding is the item height minus the first label's height, e.g. 60 - 40 = 20, and it is
        // shared by all items.
        edgeInterval = this.GetComponent<GUIAnchor>().Height - lblList[0].height;

        standardLab = lblList[1];
        standardSortParentAnch = anchSortParent;
    }
    public void SetData(List<string> infoStrList, float height, bool isCurLevel)
    {
        // Any extra prefab labels beyond the strings are hidden in SetStrContent.
        Utils.Assert(infoStrList.Count > 0, "Data illegal");
        Utils.Assert(infoStrList.Count <= lblList.Length, "UI prefab illegal");
        Utils.SetActive(titleBgAnchor.gameObject, false);
        Utils.SetActive(curLevelBgr.gameObject, isCurLevel);
        topAnchor.Height = height;
        curLevelBgr.width = (int)(height);//根据高度重置宽度，保持图片比例不变形
        SetStrContent(infoStrList, height, isCurLevel? colCurLevel:colDefault);
        
    }
    public void SetTitle(List<string> infoStrList)
    {
        Utils.SetActive(titleBgAnchor.gameObject, true);
        Utils.SetActive(curLevelBgr.gameObject, false);
        titleBgAnchor.SetDirty();
        SetStrContent(infoStrList, this.GetComponent<GUIAnchor>().Height, colDefault);
    }


    private void SetStrContent(List<string> infoStrList, float height, Color col)
    {
        for (int i = 0; i < lblList.Length; i++)//遍历Prefab上所有的Lable
        {
            UILabel lab = lblList[i];
            Utils.SetActive(lab.gameObject, i < infoStrList.Count);//没有对应数据的格子直接设会Active为false
            if (i >= infoStrList.Count)
                continue;

            lab.text = Utils.ToHtmlColor(col) + infoStrList[i];
            if (i <= 0)
                continue;

            float pivotAdjustX = 1f;
            // With two strings the single content column is centered: it gets the full width W,
            // and x = W * (1 - 0.5) = W/2. With three strings, x = wid * (i - 1), so the two
            // W/2-wide columns sit at 0 and W/2.
            if (infoStrList.Count == 2)
            {
                lab.pivot = UIWidget.Pivot.Center;
                pivotAdjustX = 0.5f;
            }

            float wid = GetContentLableWidth(infoStrList.Count - 1);

            Vector3 vec = lab.transform.localPosition;
            vec.x = wid * (i - pivotAdjustX);
            // Labels are dropped to half the row height.
            vec.y = -height / 2;
            lab.transform.localPosition = vec;
            lab.width = (int)(wid);
        }
    }

    private static float GetContentLableWidth(int labelCount)
    {
        return standardSortParentAnch.Width / labelCount;
    }


    public static float GetItemHeight(List<string> content)
    {
        string outStr = string.Empty;
        standardLab.width = (int)GetContentLableWidth(content.Count - 1);//初始化一次
        int height = 0;
        // Needs at least two entries, since entry 0 is never measured and the width divides by
        // Count - 1.
        Utils.Assert(content.Count > 1, "Input content error");
        for (int i = 1; i < content.Count; i++)
        {
            standardLab.Wrap(content[i], out outStr);
            // The tallest column sets the height, e.g. 3 wrapped lines at label height 20 gives
            // 60, and edgeInterval is added on return.
            int strHeight = outStr.Split('\n').Length * standardLab.height;
            height = height > strHeight ? height : strHeight;
        }
        return height + edgeInterval;
    }
}
