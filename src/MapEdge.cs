/*
 * Keeps border blocks along the map edge, spawned from a pool only where the camera's padded view
 * reaches the border rows and columns. Start sizes the grid from the layout's hex tile size and
 * puts the border one index outside it on each side. Each frame the padded view is recomputed.
 * When it differs from the last one, blocks whose keys fall outside it go back to the pool, and
 * border cells inside it that have no block get one, placed by GetBlockPosition.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEdge : MonoBehaviour
{
	public int blockSize = 1;
	public float xMax = 1773.568f;
	public float yMax = 1536f;
	public GameObject invisRoot;
	public MapView mapView;
	public GameObject edgeBlock;
	public Vector3 offset;

	private int blockGridWidth;
	private int blockGridHeight;
	//夹在横向视野区域左右边界外一块的横向格子编号
	private int xMinIdx;
	private int xMaxIdx;
	//夹在纵向视野区域上下边界外一块的纵向格子编号
	private int yMinIdx;
	private int yMaxIdx;

	//横坐标最左边的像素位置
	public float xMin;
	//纵坐标最上方的像素位置
	public float yMin;

	private Dictionary<IntVector2, GameObject> blocks = new Dictionary<IntVector2, GameObject>();
	private IntRect curVisArea = new IntRect();
	private GameObjectPool pool;

	void Start ()
	{
		pool = new GameObjectPool(invisRoot);

		// With blockSize 1 the grid is 1024 tile widths across, floored, so the border columns are
		// -1 and this count.
		blockGridWidth = Mathf.FloorToInt(1024f * mapView.Layout.HexTileWidth / blockSize);
		blockGridHeight = Mathf.FloorToInt(1024f * mapView.Layout.HexTileHeight / blockSize);

		xMinIdx = -1;
		xMaxIdx = blockGridWidth;

		yMinIdx = -1;
		yMaxIdx = blockGridHeight;
	}

	void Update ()
	{
		RefreshBlocks();
	}

	IntRect GetVisibleArea()
	{
		// Three extra blocks per side spawn edges just before they scroll into view; visRect x
		// 10.4, width 20.2 and blockSize 1 give x 7 and w 27.
		int w = 3;
		IntRect rect = new IntRect();
		Rect visRect = mapView.Layout.VisibleRect(mapView.MapCamera);
		rect.x = Mathf.FloorToInt(visRect.x / blockSize) - w;
		rect.y = Mathf.FloorToInt(visRect.y / blockSize) - w;
		rect.w = Mathf.CeilToInt(visRect.width / blockSize) + 2 * w;
		rect.h = Mathf.CeilToInt(visRect.height / blockSize) + 2 * w;
		return rect;
	}

	List<IntVector2> GetVisibleBlocks(IntRect visibleArea)
	{
		List<IntVector2> arr = new List<IntVector2>();
		for (int i = visibleArea.y; i < visibleArea.y + visibleArea.h; i++)
		{
			for (int j = visibleArea.x; j < visibleArea.x + visibleArea.w; j++)
			{
				// Only cells on one of the four border indices are returned, so interior cells
				// never get a block.
				if (j == xMinIdx || j == xMaxIdx || i == yMinIdx || i == yMaxIdx)
				{
					IntVector2 p = new IntVector2();
					p.x = j;
					p.y = i;
					arr.Add(p);
				}
			}
		}
		return arr;
	}

	Vector3 GetBlockPosition(IntVector2 coord)
	{
		// Grid y maps to world z, and border cells snap to the xMin/xMax/yMin/yMax limits instead
		// of index times blockSize; coord (-1, 5) lands at (xMin, 0, 5) plus offset.
		float posX = coord.x * blockSize;
		if (coord.x == xMinIdx)
			posX = xMin;
		else if (coord.x == xMaxIdx)
			posX = xMax;

		float posZ = coord.y * blockSize;
		if (coord.y == yMinIdx)
			posZ = yMin;
		else if (coord.y == yMaxIdx)
			posZ = yMax;

		return new Vector3(posX, 0, posZ) + offset;
	}

	void RefreshBlocks()
	{
		IntRect areaNow = GetVisibleArea();
		if (areaNow == curVisArea)
			return;
		curVisArea = areaNow;

		List<IntVector2> keysToSpawn = GetVisibleBlocks(curVisArea);

		if (blocks.Count > 0)
		{
			// Keys are gathered first because a Dictionary cannot be changed while it is being
			// enumerated.
			List<IntVector2> keysToRecycle = new List<IntVector2>();
			foreach (KeyValuePair<IntVector2, GameObject> pair in blocks)
			{
				if (!curVisArea.Contains(pair.Key))
				{
					// Unity's bool conversion is false for a destroyed GameObject, so only live
					// objects go back to the pool; the key is dropped either way.
					if (pair.Value)
					{
						pool.RecycleGo(edgeBlock.name, pair.Value);
					}

					keysToRecycle.Add(pair.Key);
				}
			}
				
			foreach (IntVector2 p in keysToRecycle)
			{
				blocks.Remove(p);
			}
		}

		if (keysToSpawn.Count > 0)
		{
			foreach (IntVector2 p in keysToSpawn)
			{
				if (!blocks.ContainsKey(p))
				{
					GameObject go = pool.SpawnGo(edgeBlock);
					blocks.Add(p, go);
					Utils.AddChildAndReset(gameObject, go);
					// Set after parenting, so the position is local to this object.
					go.transform.localPosition = GetBlockPosition(p);
				}
			}
		}
	}
}
