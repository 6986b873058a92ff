// Stand-in for NGUI's UIGrid: lays its children out in cells (cellWidth x cellHeight, maxPerLine to a line) by setting
// their localPosition on Reposition, after sorting them as asked; repositionNow makes it happen on the next Update.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	// Where the block of cells sits against the grid's own position.
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	// 0: a single line.
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Inactive children take no cell.
	public bool hideInactive = true;

	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;

	[System.NonSerialized] public bool repositionNow = false;



	// The children that take cells, sorted.
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorting != Sorting.None)
		{
			if (sorting == Sorting.Alphabetic) Sort(list, SortByName);
			else if (sorting == Sorting.Horizontal) Sort(list, SortHorizontal);
			else if (sorting == Sorting.Vertical) Sort(list, SortVertical);
			else if (onCustomSort != null) Sort(list, onCustomSort);
		}
		return list;
	}

	// Stable, so equal children keep their order.
	static void Sort(List<Transform> list, System.Comparison<Transform> cmp)
	{
		for (int i = 1; i < list.Count; ++i)
		{
			Transform item = list[i];
			int j = i - 1;
			while (j >= 0 && cmp(list[j], item) > 0) { list[j + 1] = list[j]; --j; }
			list[j + 1] = item;
		}
	}

	public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	// Puts the transform under the grid and lays the grid out again.
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	// Takes the transform out of the grid and lays the rest out again.
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (!list.Remove(t)) return false;
		t.parent = null;
		ResetPosition(list);
		if (onReposition != null) onReposition();
		return true;
	}

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public virtual void Reposition()
	{
		repositionNow = false;
		ResetPosition(GetChildList());
		if (onReposition != null) onReposition();
	}

	protected void ResetPosition(List<Transform> list)
	{
		int x = 0;
		int y = 0;
		int maxX = 0;
		int maxY = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		// Cells were laid from the top-left; other pivots shift the block onto the grid's position.
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = UIWidget.GetPivotOffset(pivot);
			float w, h;
			if (arrangement == Arrangement.Horizontal) { w = maxX * cellWidth; h = maxY * cellHeight; }
			else { w = maxY * cellWidth; h = maxX * cellHeight; }
			float fx = w * po.x;
			float fy = -h * (1f - po.y);
			for (int i = 0; i < list.Count; ++i)
			{
				Transform t = list[i];
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}
	}
}
