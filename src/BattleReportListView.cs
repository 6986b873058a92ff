/*
 * Drives a virtualized ListView of battle rounds: it supplies the item count, per-row heights and
 * row data, and recycles row objects through a pool. Each row is collapsed, fully stretched (its
 * index is in mStretchData), or animating (mCurIndex, with progress in mCurPercent). A stretch or
 * shrink click starts a tween that updates the progress and reloads the list every frame so the
 * heights follow it; a stretch also scrolls the row toward the top. Only one animation runs at a
 * time, and clicks during it are ignored.
 */
using proto_structs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleReportListView : MonoBehaviour
{
    public ListView listView;
    public BattleReportListItem reportItemTemplate;

    Queue<BattleReportListItem> mPool = new Queue<BattleReportListItem>();

    List<BattleReportRoundInfo> mBattleRoundList;

    /// <summary>
    /// Indices of rows that are fully expanded.
    /// </summary>
    HashSet<int> mStretchData = new HashSet<int>();

    public Action<string> hdlOnPlayerClicked;
    public Action<int> hdlOnReplayBtnClicked;

    GameObject mCoordModel;
    /// <summary>
    /// Row being animated, or -1 when idle; mCurPercent holds its expand progress from 0 to 1.
    /// </summary>
    int mCurIndex = -1;
    float mCurPercent = 0;
    GoTween m_numScrollTween;

    /// <summary>
    /// Total scroll distance for the current stretch and the part already applied, so each frame
    /// moves only the difference.
    /// </summary>
    float mNeedScrollViewMove = 0;
    float mCurMove = 0;

    public float animationTime = 0.3f;

    public HashSet<UIPanel> testAllPanel = new HashSet<UIPanel>();

    public void Init()
    {
        reportItemTemplate.Init();
    }

    /// <summary>
    /// Handlers are bound before ReloadData so the first layout already queries this view.
    /// </summary>
    public void SetData(List<BattleReportRoundInfo> roundList, GameObject coordModel)
    {
        listView.getItemCountHandler = GetItemCount;
        listView.getItemHeightHandler = GetItemHeight;
        listView.getItemHandler = GetItem;
        listView.returnItemHandler = ReturnItem;
        listView.updateItemDataHandler = UpdateItem;

        mCoordModel = coordModel;

        mBattleRoundList = roundList;

        if (mBattleRoundList.Count <= 1)
        {
            //这个时候数据不足一页,将滑动禁止
            listView.gameObject.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            listView.gameObject.GetComponent<UIScrollView>().enabled = true;
        }

        listView.ReloadData();

        RefreshPanel();
    }

    int GetItemCount()
    {
        return mBattleRoundList.Count;
    }

    /// <summary>
    /// Every row gets heightInterval added. With three rounds and row 2 animating at 0.5, the
    /// result is 583 + 22 = 605, while a single round always gets 870 + 22 = 892.
    /// </summary>
    float GetItemHeight(int index)
    {
        float height = 0;
        if (mBattleRoundList.Count == 1)
        {
            height = BattleReportListItem.totalNoBtnHeight;
        }
        else if (mStretchData.Contains(index))
        {
            height = BattleReportListItem.totalWithBtnHeight;
        }
        else if (mCurIndex == index)
        {
            height = BattleReportListItem.GetItemHeight(mCurPercent);
        }
        else
        {
            height = BattleReportListItem.shortHeight;
        }

        return height + BattleReportListItem.heightInterval;
    }

    void UpdateItem(GameObject obj, int index)
    {
        var item = obj.GetComponent<BattleReportListItem>();
        // A single round is passed index -1, so the item uses its compact layout. The percent is 1
        // for stretched rows, the live progress for the animating row, and 0 otherwise.
        item.SetData(mBattleRoundList[index], mCoordModel, mBattleRoundList.Count > 1 ? index : - 1, mStretchData.Contains(index), mStretchData.Contains(index) ? 1.0f: mCurIndex == index? mCurPercent:0);
    }

    void ReturnItem(GameObject obj, int index)
    {
        Utils.SetActive(obj, false);
        mPool.Enqueue(obj.GetComponent<BattleReportListItem>());
    }

    GameObject GetItem(int index)
    {
        BattleReportListItem item = null;
        if (mPool.Count > 0)
        {
            item = mPool.Dequeue();
        }
        else
        {
            // Handlers are wired only when an item is created and pooled items keep them, so
            // hdlOnPlayerClicked and hdlOnReplayBtnClicked must be set before the first SetData.
            GameObject itemObj = GameObject.Instantiate(reportItemTemplate.gameObject) as GameObject;
            item = itemObj.GetComponent<BattleReportListItem>();
            item.hdlOnShrinkBtnClicked = OnBtnShrinkClicked;
            item.hdlOnStretchBtnClicked = OnBtnStretchClicked;
            item.hdlOnPlayerClicked = hdlOnPlayerClicked;
            item.hdlOnReplayBtnClicked = hdlOnReplayBtnClicked;

            // Every created item's panel is remembered so RefreshPanel can mark all of them dirty.
            testAllPanel.Add(item.GetComponent<UIPanel>());
        }

        Utils.SetActive(item.gameObject, true);

        item.ResetPanelSortOrder();

        return item.gameObject;
    }

    void OnBtnStretchClicked(int index)
    {
        if (mStretchData.Contains(index))
        {
            return;
        }

        if (mCurIndex >= 0)
        {
            return;
        }

        beginAnimation(true, index);
    }

    void OnBtnShrinkClicked(int index)
    {
        if (!mStretchData.Contains(index))
        {
            return;
        }

        if (mCurIndex >= 0)
        {
            return; 
        }

        beginAnimation(false, index);
    }

    void beginAnimation(bool isStretch, int index)
    {
        mCurIndex = index;

        GoTweenConfig tweenConfig = new GoTweenConfig();

        if (isStretch)
        {
            //伸长的时候给PanelManager的影响是最顶端显示，以保证RenderQueue在最高，这样就能盖住上面的详细信息
            listView.SetWithPanel(false);
            //设置滚动的位置
            mNeedScrollViewMove = listView.GetItemToTopMove(index);
        }
        else
        {
            //为了处理快速点击的时候Item未焕发出来的情况，提前处理，这样不会导致部分item一直未快速地收缩起来
            mStretchData.Remove(mCurIndex);
        }
        //处理滑动还未停止的问题
        listView.StopMove();
        
        // The tween drives percent from 0 to 1, and any value from 0.99 up snaps to 1 and ends the
        // animation. On a stretch the row is then added to mStretchData, and mCurIndex is cleared
        // in both directions.
        FloatCallbackTweenProterty scrollTweenProperty = new FloatCallbackTweenProterty(0, 1, delegate(float percent)
        {
            bool isFinished = false;
            if (percent >= 0.99f)
            {
                percent = 1.0f;
                isFinished = true;
            }

            if (isStretch)
            {
                mCurPercent = percent;
            }
            else
            {
                mCurPercent = 1 - percent;
            }

            if (isFinished)
            {
                if (isStretch)
                {
                    mStretchData.Add(mCurIndex);
                }

                mCurIndex = -1;
            }

            if (isStretch)
            {
                // For example, a needed move of 300 at percent 0.4 gives 120; if 90 was applied
                // before, the view scrolls by 30.
                float move = mCurPercent * mNeedScrollViewMove;
                float realMove = move - mCurMove;
                listView.MoveScrollView(new Vector3(0, realMove, 0));
                mCurMove = move;
            }

            listView.ReloadData();
            
            // On finish the scroll offset resets, panel handling returns to normal, the tween is
            // removed and all item panels are refreshed.
            if (isFinished)
            {
                mCurMove = 0;
                listView.SetWithPanel(true);
                Go.removeTween(m_numScrollTween);

                RefreshPanel();
            }
        }, false);
        tweenConfig.addTweenProperty(scrollTweenProperty);
        m_numScrollTween = Go.to(transform, animationTime, tweenConfig);
    }

    void RefreshPanel()
    {
        foreach (var panel in testAllPanel)
        {
            panel.SetDirty();
        }
    }
}
