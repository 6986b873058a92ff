using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 按行排列，行高可变
///
/// A scrolled list of rows of varying length (height in a vertical list, width in a horizontal
/// one). Only the rows in view (plus one past the end) exist; rows come from getItemHandler and
/// go back through returnItemHandler when they leave the view.
/// </summary>
[RequireComponent(typeof(ScrollView))]
public class ListView : MonoBehaviour
{
    public delegate GameObject GetItem(int index);
    public GetItem getItemHandler;

    public delegate void ReturnItem(GameObject item, int index);
    public ReturnItem returnItemHandler;

    public delegate int GetItemCount();
    public GetItemCount getItemCountHandler;

    public delegate float GetItemHeight(int index);
    public GetItemHeight getItemHeightHandler;

    public delegate void UpdateItemData(GameObject item, int index);
    public UpdateItemData updateItemDataHandler;

    public delegate void AfterAddItem(GameObject item, int index);
    public AfterAddItem afterAddItemHandler;

    /// <summary>
    /// A drag ended with the end of the list in view.
    /// </summary>
    public Action dragEndFromBottom;

    /// <summary>
    /// The list left, or came back to, its start.
    /// </summary>
    public Action dragAwayFromStartHandler;
    public Action dragToStartHandler;

    public int interval;    //行之间的距离
    public int offset;      //the first row's offset from the start
    public int depth;

    protected ScrollView scrollView;

    // 每一行占据的区间：从列表起点沿滑动方向的偏移与长度
    protected List<GridView.Range<float>> itemRangeBuffer = new List<GridView.Range<float>>();

    private Dictionary<int, GameObject> currentItems = new Dictionary<int, GameObject>();
    private bool followPanel = true;
    private bool atStart = true;
    private bool hooked;

    /// <summary>
    /// Where each row sits along the list, in row order.
    /// </summary>
    public List<GridView.Range<float>> ItemRanges
    {
        get { return itemRangeBuffer; }
    }

    bool IsHorizontal
    {
        get { return scrollView.movement == UIScrollView.Movement.Horizontal; }
    }

    //作为滑动的响应区域
    private UIDragScrollView _content;
    private UIDragScrollView Content
    {
        get
        {
            if (_content == null)
            {
                var content = transform.Find("DragContent");
                GameObject contentObject = content != null ? content.gameObject : null;
                if (contentObject == null)
                {
                    contentObject = new GameObject("DragContent");
                    Utils.AddChildAndReset(gameObject, contentObject, true, true);
                }
                _content = contentObject.GetOrAddComponent<UIDragScrollView>();
                UIWidget widget = contentObject.GetOrAddComponent<UIWidget>();
                widget.depth = depth;
            }
            return _content;
        }
    }

    private Vector3 CalcTopLeft()
    {
        Vector4 clipRegion = scrollView.panel.baseClipRegion;
        return new Vector3(clipRegion.x - clipRegion.z / 2, clipRegion.y + clipRegion.w / 2);
    }

    /// <summary>
    /// Sizes are raised to at least the clip region so a short list still fills the view.
    /// </summary>
    private void SetBounds(float totalWidth, float totalLength)
    {
        Vector3 topLeft = CalcTopLeft();
        totalWidth = Mathf.Max(totalWidth, scrollView.panel.baseClipRegion.z);
        totalLength = Mathf.Max(totalLength, scrollView.panel.baseClipRegion.w);

        Vector3 boundsCenter = new Vector3(topLeft.x + totalWidth / 2, topLeft.y - totalLength / 2, 0);
        Vector3 boundsSize = new Vector3(totalWidth, totalLength, 0);
        scrollView.SetBounds(new Bounds(boundsCenter, boundsSize));

        // The drag area covers the whole content so dragging between rows still scrolls.
        BoxCollider boxCollider = this.Content.gameObject.GetOrAddComponent<BoxCollider>();
        boxCollider.center = boundsCenter;
        boxCollider.size = boundsSize;

        UIWidget widget = this.Content.gameObject.GetOrAddComponent<UIWidget>();
        widget.rawPivot = UIWidget.Pivot.TopLeft;
        widget.width = (int)boundsSize.x;
        widget.height = (int)boundsSize.y;
    }

    private void PositionItem(GameObject item, int index)
    {
        float along = itemRangeBuffer[index].offset;
        item.transform.localPosition = CalcTopLeft() + (IsHorizontal ? new Vector3(along, 0) : new Vector3(0, -along));
    }

    /// <summary>
    /// The stretch of the list now in view, measured from the start of the list.
    /// </summary>
    private GridView.Range<float> CalcVisibleRange()
    {
        var region = scrollView.panel.finalClipRegion;
        if (IsHorizontal)
            return new GridView.Range<float> { offset = scrollView.panel.clipOffset.x, length = region.z };
        return new GridView.Range<float> { offset = -scrollView.panel.clipOffset.y, length = region.w };
    }

    private float TotalLength
    {
        get
        {
            if (itemRangeBuffer.Count == 0)
                return 0;
            var last = itemRangeBuffer[itemRangeBuffer.Count - 1];
            return last.offset + last.length;
        }
    }

    /// <summary>
    /// From the first row that reaches into the view to the first row past its end.
    /// </summary>
    private GridView.Range<int> CalcVisibleItemRange()
    {
        var visibleRange = CalcVisibleRange();
        if (itemRangeBuffer.Count == 0)
            return new GridView.Range<int> { offset = 0, length = 0 };

        int first = itemRangeBuffer.Count - 1;
        for (int index = 0; index < itemRangeBuffer.Count; ++index)
        {
            if (itemRangeBuffer[index].offset + itemRangeBuffer[index].length > visibleRange.offset)
            {
                first = index;
                break;
            }
        }

        int last = itemRangeBuffer.Count - 1;
        for (int index = first; index < itemRangeBuffer.Count; ++index)
        {
            if (itemRangeBuffer[index].offset > visibleRange.offset + visibleRange.length)
            {
                last = index;
                break;
            }
        }
        return new GridView.Range<int> { offset = first, length = last - first + 1 };
    }

    protected virtual void AddChild(GameObject item, int index)
    {
        Utils.AddChildAndReset(gameObject, item, true, true);
        if (followPanel)
            FollowPanel(item);
    }

    /// <summary>
    /// Puts the row's own panels just above the list's panel.
    /// </summary>
    private void FollowPanel(GameObject item)
    {
        UIPanel listPanel = scrollView.panel;
        foreach (UIPanel pnl in item.GetComponentsInChildren<UIPanel>(true))
        {
            pnl.sortingOrder = listPanel.sortingOrder;
            pnl.depth = listPanel.depth + 1;
        }
    }

    protected void Refresh(bool forceRefresh)
    {
        GridView.Range<int> visibleItemRange = CalcVisibleItemRange();

        List<int> returnItems = new List<int>();
        foreach (var e in currentItems)
        {
            int index = e.Key;
            if (visibleItemRange.offset > index ||
                (visibleItemRange.offset + visibleItemRange.length - 1) < index)
            {
                returnItems.Add(index);
            }
        }

        foreach (var index in returnItems)
        {
            var toRemove = currentItems[index];
            // A row being pressed is handed over to the drag area before it is returned, so NGUI
            // does not keep a press on a recycled row.
            if (UICamera.currentTouch != null
                && UICamera.currentTouch.pressed != null
                && UICamera.currentTouch.pressed.transform.IsChildOf(toRemove.transform))
            {
                UICamera.currentTouch.pressed = Content.gameObject;
            }
            returnItemHandler(toRemove, index);
            currentItems.Remove(index);
        }

        for (int index = visibleItemRange.offset; index < visibleItemRange.offset + visibleItemRange.length; ++index)
        {
            if (!currentItems.ContainsKey(index))
            {
                var item = getItemHandler(index);
                // Parent, then data, then position, since AddChild resets the transform; the added row is
                // handed on with its data.
                AddChild(item, index);
                if (updateItemDataHandler != null)
                    updateItemDataHandler(item, index);
                if (afterAddItemHandler != null)
                    afterAddItemHandler(item, index);
                PositionItem(item, index);
                currentItems.Add(index, item);
            }
            else
            {
                if (forceRefresh && updateItemDataHandler != null)
                    updateItemDataHandler(currentItems[index], index);
                // Heights may have changed since the row was placed.
                PositionItem(currentItems[index], index);
            }
        }

        CheckStart();
    }

    private void CheckStart()
    {
        bool nowAtStart = CalcVisibleRange().offset <= 0.5f;
        if (nowAtStart == atStart)
            return;
        atStart = nowAtStart;
        if (atStart)
        {
            if (dragToStartHandler != null)
                dragToStartHandler();
        }
        else if (dragAwayFromStartHandler != null)
        {
            dragAwayFromStartHandler();
        }
    }

    private void OnDragFinished()
    {
        var visible = CalcVisibleRange();
        if (dragEndFromBottom != null && itemRangeBuffer.Count > 0 && visible.offset + visible.length >= TotalLength - 0.5f)
            dragEndFromBottom();
    }

    /// <summary>
    /// Asks the handlers for the rows again and lays them out; rows in view get their data again.
    /// </summary>
    public void ReloadData()
    {
        scrollView = GetComponent<ScrollView>();
        scrollView.panel.onClipMove = (panel) =>
        {
            Refresh(false);
        };
        if (!hooked)
        {
            hooked = true;
            scrollView.onDragFinished += OnDragFinished;
        }

        int itemsCount = getItemCountHandler();
        itemRangeBuffer = new List<GridView.Range<float>>(itemsCount);
        float along = offset;
        for (int i = 0; i < itemsCount; ++i)
        {
            float length = getItemHeightHandler != null ? getItemHeightHandler(i) : 0f;
            itemRangeBuffer.Add(new GridView.Range<float> { offset = along, length = length });
            along += length + interval;
        }

        // Rows past the new count are returned.
        List<int> gone = new List<int>();
        foreach (var e in currentItems)
        {
            if (e.Key >= itemsCount)
                gone.Add(e.Key);
        }
        foreach (int index in gone)
        {
            returnItemHandler(currentItems[index], index);
            currentItems.Remove(index);
        }

        if (IsHorizontal)
            SetBounds(TotalLength, scrollView.panel.baseClipRegion.w);
        else
            SetBounds(scrollView.panel.baseClipRegion.z, TotalLength);

        Refresh(true);
    }

    /// <summary>
    /// Hands every live row back to returnItemHandler and forgets it.
    /// </summary>
    public void Clear()
    {
        foreach (var e in currentItems)
            returnItemHandler(e.Value, e.Key);
        currentItems.Clear();
    }

    public void ResetPosition()
    {
        if (scrollView != null)
            scrollView.ResetPosition();
    }

    /// <summary>
    /// With follow, rows added from now on put their panels just above the list's panel; without,
    /// they keep their own.
    /// </summary>
    public void SetWithPanel(bool follow)
    {
        followPanel = follow;
        if (follow)
        {
            foreach (var e in currentItems)
                FollowPanel(e.Value);
        }
    }

    /// <summary>
    /// How far the list must scroll to bring row index to the start of the view.
    /// </summary>
    public float GetItemToTopMove(int index)
    {
        if (index < 0 || index >= itemRangeBuffer.Count)
            return 0;
        return itemRangeBuffer[index].offset - CalcVisibleRange().offset;
    }

    public void MoveScrollView(Vector3 relative)
    {
        scrollView.MoveRelative(relative);
    }

    public void StopMove()
    {
        if (scrollView == null)
            return;
        scrollView.currentMomentum = Vector3.zero;
        scrollView.DisableSpring();
    }

    void OnDestroy()
    {
        if (scrollView != null && hooked)
            scrollView.onDragFinished -= OnDragFinished;
    }
}
