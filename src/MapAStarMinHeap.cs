using System;
using System.Collections.Generic;

/// <summary>
/// The open list of MapAsterAlgorithm: tiles ordered by distance from the source plus the
/// estimate to the destination. Every time a tile gets a heap index (pushed or moved),
/// hdlSetCoordHeapIndex is told, so the caller can find it again for Update.
/// </summary>
public class MapAStarMinHeap
{
	private struct Item
	{
		public Coord coord;
		public float dis2Src;
		public float dis2Dst;
		public float Total { get { return dis2Src + dis2Dst; } }
	}

	private List<Item> _items = new List<Item>();

	public Action<Coord, int> hdlSetCoordHeapIndex;

	public int GetCount()
	{
		return _items.Count;
	}

	public void Push(Coord coord, float dis2Src, float dis2Dst)
	{
		_items.Add(new Item { coord = coord, dis2Src = dis2Src, dis2Dst = dis2Dst });
		int i = _items.Count - 1;
		Notify(i);
		SiftUp(i);
	}

	// takes the tile with the smallest total; its heap index is not reported again
	public void Pop(out Coord coord, out float dis2Src)
	{
		Item top = _items[0];
		coord = top.coord;
		dis2Src = top.dis2Src;
		int last = _items.Count - 1;
		_items[0] = _items[last];
		_items.RemoveAt(last);
		if (_items.Count > 0)
		{
			Notify(0);
			SiftDown(0);
		}
	}

	public float GetDis2Src(int heapIdx)
	{
		return _items[heapIdx].dis2Src;
	}

	// a shorter distance from the source for the tile at heapIdx
	public void Update(int heapIdx, float dis2Src)
	{
		Item it = _items[heapIdx];
		it.dis2Src = dis2Src;
		_items[heapIdx] = it;
		SiftUp(heapIdx);
		SiftDown(heapIdx);
	}

	private void SiftUp(int i)
	{
		while (i > 0)
		{
			int p = (i - 1) / 2;
			if (_items[i].Total >= _items[p].Total)
			{
				break;
			}
			Swap(i, p);
			i = p;
		}
	}

	private void SiftDown(int i)
	{
		int n = _items.Count;
		while (true)
		{
			int l = 2 * i + 1, r = l + 1, m = i;
			if (l < n && _items[l].Total < _items[m].Total) m = l;
			if (r < n && _items[r].Total < _items[m].Total) m = r;
			if (m == i)
			{
				break;
			}
			Swap(i, m);
			i = m;
		}
	}

	private void Swap(int a, int b)
	{
		Item t = _items[a];
		_items[a] = _items[b];
		_items[b] = t;
		Notify(a);
		Notify(b);
	}

	private void Notify(int i)
	{
		if (hdlSetCoordHeapIndex != null)
		{
			hdlSetCoordHeapIndex(_items[i].coord, i);
		}
	}
}
