/*
 * Lays out one rank tier's reward drops in a grid of up to five per row under a title, and sizes
 * its background to fit. GetHeight gives the row height the list uses. SetData returns the shown
 * drop items to a pool, places one pooled or new item per drop, and sizes the background with the
 * same height formula.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampWarRankRewardListItem:MonoBehaviour
{
    public GameObject DropItemTemplete;
    public GameObject dropRoot;

    public UILabel lbTitle;
    public UISprite bgSp;
    public float dropitemVerticalGap = 10f;
    public float dropItemHorizontalGap = 45f;
    public float dropItemWidth = 80f;
    public float dropItemHeight = 102f;
    public float rankAwardGap = 40f;
    public float dropItemTopGap = 10f;
    public float dropItemBottomGap = 10f;
    public float titleHeight = 50f;

    /// <summary>
    /// Number of drop items per grid row.
    /// </summary>
    private int maxNumRow = 5;

    private Queue<GameObject> dropPool = new Queue<GameObject>();
    private List<GameObject> showObj = new List<GameObject>();
    
    public float GetHeight(List<DropItemVO> awards)
    {
        if(awards == null)
        {
            // Null or empty lists get a fixed height of 150.
            return 150;
        }
        if (awards.Count == 0)
        {
            return 150;
        }
        int num = awards.Count;
        // Ceiling division: 7 drops give 1 full row plus a remainder, so 2 rows; 10 drops give
        // exactly 2 rows.
        int row = num % maxNumRow > 0 ? num / maxNumRow + 1 : num / maxNumRow;
        // Example with default sizes and 7 drops: 2×102 + 1×10 = 214 for the drops, plus
        // 50+40+10+10 = 110, for a total of 324.
        float dropAwardHeight = row * dropItemHeight + (row - 1) * dropitemVerticalGap;
        float titleAwardGap = titleHeight + rankAwardGap + dropItemTopGap + dropItemBottomGap;
        return dropAwardHeight + titleAwardGap;
    }

    public void SetData(BorderRankAward awardInfo)
    {
        if (awardInfo == null)
        {
            return;
        }
        CollectAllDrops();
        List<DropItemVO> awards = awardInfo.GetDropVos();
        
        int num = awards.Count;
        int row = num % maxNumRow > 0 ? num / maxNumRow + 1 : num / maxNumRow;
        for (int i = 0; i < num; i++)
        {
            GameObject oj = GetDropItem();
            DropItem dropItem = oj.GetComponent<DropItem>();
            dropItem.SetData(awards[i]);
            Utils.AddChild(dropRoot, oj, true, true);
            showObj.Add(oj);
            int curRow = i / maxNumRow;
            oj.transform.localPosition = GetDropLocalPos(i - curRow * maxNumRow, curRow);
        }
        // The background leaves out the title and rank gap, so a height of 324 gives 324 − 50 − 40
        // = 234.
        bgSp.height = (int)(GetHeight(awards) - titleHeight - rankAwardGap);
        lbTitle.text = awardInfo.GetRankName();
    }

    private void CollectAllDrops()
    {
        // Shown items are hidden and queued for reuse before the new drops are placed.
        for (int i = 0; i < showObj.Count; i++)
        {
            showObj[i].SetActive(false);
            dropPool.Enqueue(showObj[i]);
        }
        showObj.Clear();
    }

    private Vector3 GetDropLocalPos(int index,int row)
    {
        // Column 2 is centred at x 0, so with defaults the five columns sit at −250, −125, 0, 125
        // and 250. Row 0 sits at y −50 and each row steps down 112.
        float posX = (index - 2)*(dropItemWidth+dropItemHorizontalGap);
        float posY = -(dropItemTopGap + row * (dropitemVerticalGap + dropItemHeight) + dropItemWidth * 0.5f);
        return new Vector3(posX, posY,0);
    }

    private GameObject GetDropItem()
    {
        GameObject item = null;
        if (dropPool.Count > 0)
        {
            item = dropPool.Dequeue();
        }
        else
        {
            item = GameObject.Instantiate(DropItemTemplete) as GameObject;
        }
        item.SetActive(true);
        return item;
    }
}
