/*
 * Shows a long list of items in a scrolling grid while keeping only the items near the visible
 * area alive. ReloadData asks the host for the item count, records each item's vertical range row
 * by row, sizes the scroll bounds and hooks the panel's clip movement to Refresh. Refresh compares
 * the live items with the visible index range, returns those out of view through
 * returnItemHandler, and then requests, parents, fills and positions the newly visible ones. The
 * get, return, count and update handlers must be set before ReloadData, and colLimit must be at
 * least 1 because indices are divided by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// 按行排列
/// 
/// 所有格子排列 ec:
/// (0,0) , (0,1) , (0,2)
/// (1,0) , (1,1) , (1,2)
/// X轴水平，Y轴垂直
/// </summary>
[RequireComponent(typeof(ScrollView))]
public class GridView : MonoBehaviour
{
	/// <summary>
	/// Start and size pair; for items, offsets are vertical distances down from the top of the
	/// content.
	/// </summary>
	public class Range<T>
	{
		public T offset;
		public T length;
	}


    //get GridView item which is not required
    public delegate GameObject GetItem(int row, int col);
    public GetItem getItemHandler;

    //reuse GridView item which is not required
    public delegate void ReturnItem(GameObject item, int row, int col);
    public ReturnItem returnItemHandler;

    public delegate int GetItemCount();
    public GetItemCount getItemCountHandler;

    public delegate void UpdateItemData(GameObject item, int row, int col);
    public UpdateItemData updateItemDataHandler;

    public delegate void AfterAddItem(GameObject item, int row, int col);
    public AfterAddItem afterAddItemHandler;


    public int cellHeight = 100;
    public int cellWidth = 100;
    public int horizontalInterval;  //行内每格之间的距离
    public int verticalInterval;    //列内每格之间的距离

    //the first cell's offset based on the horizontol start position 
    public int horizontalOffset; 

    //the first cell's offset based on the vertical start position 
    public int verticalOffset; 

    public int colLimit = 3; //一行几列
    public int depth;

    protected ScrollView scrollView;

    //[ mption:
    // {      0,   70 }
    // {     50,   20 },
    // {      70,  90 },
    // {     160, 120 },
    // {     280, 30 },
    // {     300, 60}   ]
    // 第一个格子从Y轴偏移0开始，高度为70，共占据(0,70)空间; 第二格从Y轴偏移50开始，高度为20，共占据(50,70)空间 ...
    protected List<Range<float>> itemRangeBuffer;


    //作为滑动的响应区域
    private UIDragScrollView _content;
    /// <summary>
    /// Created on first use; a newly made DragContent child also gets a UIWidget whose depth is
    /// taken from depth.
    /// </summary>
    private UIDragScrollView Content
    {
        get
        {
            if (_content == null)
            {
                var content = transform.Find("DragContent");
                // An existing DragContent child is reused.
                if (content == null)
                {
                    GameObject contentObject = new GameObject("DragContent");
                    Utils.AddChildAndReset(gameObject, contentObject, true, true);
                    _content = contentObject.GetOrAddComponent<UIDragScrollView>();

                    UIWidget widget = _content.gameObject.GetOrAddComponent<UIWidget>();
                    widget.depth = depth;
                }
                else
                {
                    _content = content.gameObject.GetOrAddComponent<UIDragScrollView>();
                }
            }
            return _content;
        }
    }

    /// <summary>
    /// Live items keyed by flat index, row × colLimit + col.
    /// </summary>
    private Dictionary<int, GameObject> currentItems = new Dictionary<int, GameObject>();

    //from left-top conner calculate the position of the forst cell
    private Vector3 CalcTopLeft()
    {
		// baseClipRegion holds the clip centre and size, so half the size is subtracted from x and
		// added to y to reach the top-left corner.
		Vector4 clipRegion = scrollView.panel.baseClipRegion;
        return new Vector3(clipRegion.x - clipRegion.z / 2, clipRegion.y + clipRegion.w / 2);
    }

	protected void SetBounds(float totalWidth, float totalLength)
	{
		Vector3 topLeft = CalcTopLeft();
		float minWidth = scrollView.panel.baseClipRegion.z;
		float minLenth = scrollView.panel.baseClipRegion.w;
		// Content smaller than the clip area is stretched to it, so the bounds never become
		// smaller than the view.
		totalLength = Mathf.Max(totalLength, minLenth);
		totalWidth = Mathf.Max(totalWidth, minWidth);

		Vector3 viewSize = scrollView.panel.GetViewSize();

		Vector3 boundsCenter = new Vector3(topLeft.x + totalWidth / 2, topLeft.y - totalLength / 2, 0);
		Vector3 boundsSize = new Vector3(totalWidth, totalLength, 0);

		scrollView.SetBounds(new Bounds(boundsCenter, boundsSize));


		// The DragContent collider and widget get the same rectangle, making the whole content
		// area a drag surface for scrolling.
		BoxCollider boxCollider = this.Content.gameObject.GetOrAddComponent<BoxCollider>();
		boxCollider.center = boundsCenter;
		boxCollider.size = boundsSize;


        UIWidget widget = this.Content.gameObject.GetOrAddComponent<UIWidget>();
        widget.rawPivot = UIWidget.Pivot.TopLeft;
        widget.width = (int)boundsSize.x;
        widget.height = (int)boundsSize.y;
	}



    private void PositionItem(GameObject item, int row, int col)
    {
        // Example: col 2 with cellWidth 100 and horizontalInterval 10 gives x = horizontalOffset +
        // 220; rows go downward, hence the negated y.
        int absOrXOffset = horizontalOffset + col * horizontalInterval + col * cellWidth;
        int absOrYOffset = verticalOffset + row * verticalInterval + row * cellHeight;

        item.transform.localPosition = CalcTopLeft() + new Vector3(absOrXOffset, -absOrYOffset);
    }

    private Range<float> CalcVisibleRange()
    {
        // clipOffset.y is negated to measure the scrolled distance in the same downward direction
        // as the item offsets.
        var region = scrollView.panel.finalClipRegion;
        return new Range<float>
        {
            offset = -scrollView.panel.clipOffset.y,
            length = region.w
        };
    }

	/// <summary>
	/// 查找第一列数据（例如：2行数据（0，0，0，1，1），那么只要找到第二列数据中offset+length>当前滑动框offset的第一个数据）
	/// </summary>
	/// <returns></returns>
    private Range<int> CalcVisibleItemRange()
    {
        // Example: items at offsets 0,0,0,110,110 with height 100, a view offset of 150 and a
        // length of 100. Item 3 is the first to end past 150 and nothing starts past 250, so the
        // range is items 3 to 4. When a later item does start past the view, that item is included
        // as the last one.
        var visibleRange = CalcVisibleRange();
        if (itemRangeBuffer.Count > 0)
        {
            //查找第一个与当前滑动响应区域有相交的项
            int firstColOffset = itemRangeBuffer.Count - 1;
            for (int index = 0; index < itemRangeBuffer.Count; ++index)
            {
                if (itemRangeBuffer[index].offset + itemRangeBuffer[index].length > visibleRange.offset)
                {
                    firstColOffset = index;
                    break;
                }
            }
  
			//查找第一个在该响应区域滑动结束边界线之外的滑动项
			int lastColOffset = itemRangeBuffer.Count - 1;
			for (int index = firstColOffset; index < itemRangeBuffer.Count; ++index)
			{
				if (itemRangeBuffer[index].offset > visibleRange.offset + visibleRange.length)
				{
					lastColOffset = index;
					break;
				}
			}

            return new Range<int>
            {
                offset = firstColOffset,
                length = lastColOffset - firstColOffset + 1
            };
        }
        else
        {
            return new Range<int> { offset = 0, length = 0 };
        }
    }

    public void IndexToRowCol(int index, out int row, out int col)
    {
        // Example: index 7 with colLimit 3 gives row 2, col 1.
        row = index / colLimit;
        col = index % colLimit;
    }

    public int RowColToIndex(int row, int col)
    {
        return row * colLimit + col;
    }

    protected virtual void AddChild(GameObject item, int row, int col)
    {
        Utils.AddChildAndReset(gameObject, item, true, true);
        if (afterAddItemHandler != null)
            afterAddItemHandler(item, row, col);
    }

    protected void Refresh(bool forceRefresh)
    {
        Range<int> visibleItemRange = CalcVisibleItemRange();

        List<int> returnItems = new List<int>();
        // Indices to drop are gathered first because currentItems cannot be changed while it is
        // being enumerated.
        foreach (var e in currentItems)
        {
            int index = e.Key;
            if (visibleItemRange.offset > index ||
                (visibleItemRange.offset + visibleItemRange.length - 1) < index)
            {
                returnItems.Add(index);
            }
        }

        int row = 0;
        int col = 0;

        foreach (var e in returnItems)
        {
            IndexToRowCol(e, out row, out col);

            var toRemove = currentItems[e];

            //可能会回收当前按下的项，如果当前在结束后响应，
            //并且press==true(响应),此时回收之后NGUI会抛错误
            //所以在回收之前刷新NGUI事件列表
            if (UICamera.currentTouch != null
                && UICamera.currentTouch.pressed != null
                && UICamera.currentTouch.pressed.transform.IsChildOf(currentItems[e].transform.parent))
            {
                // Items are children of this grid, so any press inside the grid is handed to the
                // DragContent object instead.
                UICamera.currentTouch.pressed = _content.gameObject;
            }

            returnItemHandler(toRemove, row, col);

            currentItems.Remove(e);
        }

        for (int e = visibleItemRange.offset;
            e < visibleItemRange.offset + visibleItemRange.length; ++e)
        {
            IndexToRowCol(e, out row, out col);

            //very important | add child and position
            if (!currentItems.ContainsKey(e))
            {
                var item = getItemHandler(row, col);

                AddChild(item, row, col);
                updateItemDataHandler(item, row, col);
                // Positioning comes after AddChild has parented the item, because localPosition is
                // relative to the parent.
                PositionItem(item, row, col);

                currentItems.Add(e, item);
            }
            else if (forceRefresh)
            {
                // With forceRefresh, items that stay visible are rebound as well, as ReloadData
                // requests.
                updateItemDataHandler(currentItems[e], row, col);
            }
        }
    }

    public void ReloadData()
    {
        // The onClipMove assignment below replaces any earlier handler, so repeated reloads don't
        // stack refreshes.
        scrollView = GetComponent<ScrollView>();

        //init scroll view
        scrollView.panel.onClipMove = (panel) =>
            {
                Refresh(false);
            };



        int itemsCount = getItemCountHandler();

        itemRangeBuffer = new List<Range<float>>(itemsCount);
        float yOffset = 0;// offset 
		int rowCounter = 0;// 计算行数

		// 按照colLimit划分行，为每一项记录所在行的偏移和高度
		while (true)
		{
			bool itemRangeFilled = false;
            // Each row adds one entry per column, all with the row's offset, until the index
            // reaches itemsCount. With 5 items, colLimit 3, cellHeight 100 and verticalInterval
            // 10, items 0-2 get offset 0 and items 3-4 get offset 110. With no items the loop
            // stops at once.
            for (int col = 0; col < colLimit; ++col)
            {
                if (rowCounter * colLimit + col == itemsCount)
                {
                    itemRangeFilled = true;
                    break;
                }
                
                itemRangeBuffer.Add(new Range<float>
					{
						offset = yOffset,
						length = cellHeight
					}
                );
            }
            if (itemRangeFilled)
            {
                break;
            }
			++rowCounter;
			yOffset += cellHeight + verticalInterval;
		}


        if (scrollView.movement == UIScrollView.Movement.Vertical)
        {
            //更新滚动条的边界区域
			float totalLength = 0;
            if (itemsCount > 0)
            {
				// The content height ends at the last item's bottom, 210 in the example above; an
				// empty grid gives 0, which SetBounds raises to the clip height.
				totalLength = itemRangeBuffer[itemsCount - 1].offset
					+ itemRangeBuffer[itemsCount - 1].length;
            }
            else
            {
                totalLength = yOffset;
            }

			int rows = itemsCount / colLimit + ((itemsCount % colLimit == 0) ? 0 : 1);
            int containerHeight = (rows > 0) ? (rows * cellHeight + (rows - 1) * verticalInterval) : 0;
            SetBounds(scrollView.panel.baseClipRegion.z, totalLength);
        }
        else if (scrollView.movement == UIScrollView.Movement.Horizontal)
        {
            // Horizontal scrolling spans the full row width and keeps the clip height.
            SetBounds(colLimit * cellWidth + (colLimit - 1) * horizontalInterval,
                scrollView.panel.baseClipRegion.w);
        }
        else
        {
            DebugLogger.LogError("Not supported!");
        }

        Refresh(true);
    }

    public void Clear()
    {
        // Every live item goes back to the host and the map is emptied; the next Refresh requests
        // the visible items again.
        foreach (var e in currentItems)
        {
            int row = 0, col = 0;
            IndexToRowCol(e.Key, out row, out col);

            returnItemHandler(e.Value, row, col);
        }
        currentItems.Clear();
    }

    public void ResetPosition()
    {
        // scrollView is only set by ReloadData, so before that this does nothing.
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }
}
