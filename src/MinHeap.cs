/*
 * Keeps items in a List laid out as an implicit binary tree, where item i has children 2i+1 and
 * 2i+2, so the first item is one that no other item is less than. Insert appends and sifts the new
 * item up. ExtractMin moves the last item to the root and sifts it down. Each takes steps
 * proportional to the tree's height, about log2 n.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A binary heap ordered by less(a, b) (true when a goes before b); ExtractMin takes the first.
/// </summary>
public class MinHeap<T>
{
	private List<T> _items = new List<T>();
	private Func<T, T, bool> _less;

	public MinHeap(Func<T, T, bool> less)
	{
		_less = less;
	}

	public MinHeap(T[] vals, Func<T, T, bool> less)
	{
		_less = less;
		_items.AddRange(vals);
		Heapify();
	}

	public int HeapLen
	{
		get { return _items.Count; }
	}

	public void Insert(T item)
	{
		_items.Add(item);
		SiftUp(_items.Count - 1);
	}

	public T ExtractMin()
	{
		if (_items.Count == 0)
		{
			throw new InvalidOperationException("MinHeap is empty");
		}
		T min = _items[0];
		int last = _items.Count - 1;
		_items[0] = _items[last];
		_items.RemoveAt(last);
		if (_items.Count > 0)
		{
			SiftDown(0);
		}
		return min;
	}

	// restores the order after keys changed in place
	public void Heapify()
	{
		// Starts at the last item that has a child and works back to the root. With 7 items it
		// sifts indices 2, 1 and 0, since indices 3 to 6 are leaves.
		for (int i = _items.Count / 2 - 1; i >= 0; --i)
		{
			SiftDown(i);
		}
	}

	public void Print()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _items.Count; ++i)
		{
			if (i > 0) sb.Append(' ');
			sb.Append(_items[i]);
		}
		UnityEngine.Debug.Log(sb.ToString());
	}

	private void SiftUp(int i)
	{
		while (i > 0)
		{
			int p = (i - 1) / 2;
			// Equal items stop the climb, because less must be strictly true for a swap.
			if (!_less(_items[i], _items[p]))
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
			if (l < n && _less(_items[l], _items[m])) m = l;
			if (r < n && _less(_items[r], _items[m])) m = r;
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
		T t = _items[a];
		_items[a] = _items[b];
		_items[b] = t;
	}
}
