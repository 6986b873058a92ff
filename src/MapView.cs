using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map scene's view. It keeps the camera over a tile (At), asks the server for the
/// blocks around it, shows one marker object per occupied or special tile near it (named
/// "tile_x_y_kind", clickable) and one MarchLine per march. Clicking the view clicks the tile at
/// its centre. Callbacks go to its mediator (MapMediator).
/// </summary>
public class MapView : MonoBehaviour
{
	public enum LodState
	{
		Lod0,	// close, one area of tiles
		Lod1,	// far, the camps
	}

	public const float CameraHeightNormal = 15f;
	public const float CameraHeightFar = 60f;
	public const float CameraTilt = 50f;		// degrees down from the horizon
	public const int VisibleRadius = 8;			// tiles shown around At

	public static MapView Current { get; private set; }

	/// <summary>
	/// The screen point the focused tile is kept at (the middle of the screen).
	/// </summary>
	public static Vector2 MapInfoHighlightPos
	{
		get { return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f); }
	}

	public Camera MapCamera;
	public bool EditMode;
	public bool GestureEnabled = true;

	public Action<Coord> onClickHandler;
	public Action<Coord> onClickBattlingHandler;
	public Action<Coord> hdlCameraMoved;
	public Action<MarchLine> openMarchInfoHandler;
	public Action onDragBeginHomecompass;
	public Action onDragUpdateHomecompass;
	public Action onDragEndUpdateHomecompass;

	private MapLayout _layout = new MapLayout(1f);
	private Coord _at;
	private LodState _state = LodState.Lod0;
	private float _cameraHeight = CameraHeightNormal;
	private Dictionary<string, MarchLine> _marchLines = new Dictionary<string, MarchLine>();
	private string _focusMarchId;
	private bool _followFocus;
	private HashSet<Coord> _highlights = new HashSet<Coord>();
	private Dictionary<Coord, GameObject> _tileMarkers = new Dictionary<Coord, GameObject>();
	private GameObject _tilesRoot;
	private GameObject _marchesRoot;

	public MapLayout Layout { get { return _layout; } }
	public Coord At { get { return _at; } }
	public LodState State { get { return _state; } }
	public Dictionary<string, MarchLine> MarchLines { get { return _marchLines; } }

	void Awake()
	{
		Current = this;
		if (MapCamera == null)
		{
			GameObject camGo = new GameObject("MapCamera");
			camGo.transform.parent = transform;
			MapCamera = camGo.AddComponent<Camera>();
		}
		_tilesRoot = new GameObject("Tiles");
		_tilesRoot.transform.parent = transform;
		_marchesRoot = new GameObject("Marches");
		_marchesRoot.transform.parent = transform;
	}

	void OnDestroy()
	{
		if (Current == this)
		{
			Current = null;
		}
	}

	void Update()
	{
		// a followed march keeps the camera over its troops
		if (_followFocus && _focusMarchId != null)
		{
			MarchLine line;
			if (_marchLines.TryGetValue(_focusMarchId, out line) && line != null)
			{
				Coord c = _layout.WorldPos2Coord(line.GetFocusPos());
				if (c != _at)
				{
					SetAt(c);
				}
			}
		}
	}

	// a click on the view is a click on the tile in its middle
	void OnClick()
	{
		if (GestureEnabled)
		{
			ClickTile(_at);
		}
	}

	void ClickTile(Coord c)
	{
		if (App.ProxyMgr.MarchProxy.IsInBattle(c) && onClickBattlingHandler != null)
		{
			onClickBattlingHandler(c);
			return;
		}
		ShowHighLight(c);
		if (onClickHandler != null)
		{
			onClickHandler(c);
		}
	}

	#region life

	/// <summary>
	/// Starts over the player's city: camera, data of the blocks around, march lines.
	/// </summary>
	public IEnumerator Init()
	{
		_state = LodState.Lod0;
		_cameraHeight = CameraHeightNormal;
		_at = App.ProxyMgr.CityProxy.city.Coord();
		PlaceCamera();
		UpdateVisibleBlocks(true);
		App.ProxyMgr.MarchProxy.CreateMarchlines();
		RefreshTiles();
		yield return null;
	}

	public void CleanUp()
	{
		ClearMarches();
		foreach (var kv in _tileMarkers)
		{
			Destroy(kv.Value);
		}
		_tileMarkers.Clear();
		_highlights.Clear();
		_focusMarchId = null;
		_followFocus = false;
	}

	#endregion

	#region camera

	// the camera looks at At from its height, tilted down
	void PlaceCamera()
	{
		Vector3 target = _layout.HexCenter(_at);
		float back = _cameraHeight / Mathf.Tan(CameraTilt * Mathf.Deg2Rad);
		Transform t = MapCamera.transform;
		t.rotation = Quaternion.Euler(CameraTilt, 0f, 0f);
		t.position = target + new Vector3(0f, _cameraHeight, -back);
	}

	void SetAt(Coord c)
	{
		_at = new Coord(Mathf.Clamp(c.x, 0, MapConst.MAP_WIDTH - 1), Mathf.Clamp(c.y, 0, MapConst.MAP_HEIGHT - 1));
		PlaceCamera();
		UpdateVisibleBlocks(false);
		RefreshTiles();
		if (onDragUpdateHomecompass != null)
		{
			onDragUpdateHomecompass();
		}
		if (hdlCameraMoved != null)
		{
			hdlCameraMoved(_at);
		}
	}

	/// <summary>
	/// Puts the tile in the middle of the view; a followed march is let go.
	/// </summary>
	public void GoTo(Coord c)
	{
		MoveTo(c);
	}

	/// <summary>
	/// Moves the view to the tile; a followed march is let go.
	/// </summary>
	public void MoveTo(Coord c)
	{
		_followFocus = false;
		SetAt(c);
	}

	public void SwithToLod1()
	{
		_state = LodState.Lod1;
		_cameraHeight = CameraHeightFar;
		PlaceCamera();
	}

	public void SwithToLod0ByCoord(Coord c)
	{
		_state = LodState.Lod0;
		_cameraHeight = CameraHeightNormal;
		SetAt(c);
	}

	/// <summary>
	/// Brings the camera to the height (and field of view) over the duration.
	/// </summary>
	public IEnumerator CameraHeightMoveAnim(float height, float duration, float fieldOfView)
	{
		float startHeight = _cameraHeight;
		float startFov = MapCamera.fieldOfView;
		float t = 0f;
		while (t < duration)
		{
			t += Time.deltaTime;
			float r = duration > 0f ? Mathf.Clamp01(t / duration) : 1f;
			_cameraHeight = Mathf.Lerp(startHeight, height, r);
			MapCamera.fieldOfView = Mathf.Lerp(startFov, fieldOfView, r);
			PlaceCamera();
			if (r >= 1f)
			{
				break;
			}
			yield return null;
		}
		_cameraHeight = height;
		MapCamera.fieldOfView = fieldOfView;
		PlaceCamera();
	}

	/// <summary>
	/// After the city moved: the view goes to its new tile and shows it.
	/// </summary>
	public IEnumerator RelocateEffectCor(Coord c)
	{
		MoveTo(c);
		yield return null;
		RefreshSelfCity();
	}

	#endregion

	#region highlight

	public void ShowHighLight(Coord c)
	{
		_highlights.Add(c);
	}

	public void HideHighlight(Coord c)
	{
		_highlights.Remove(c);
	}

	#endregion

	#region tiles

	// the blocks of the tiles around At
	void UpdateVisibleBlocks(bool force)
	{
		List<uint> ids = new List<uint>();
		int x0 = Mathf.Max(0, _at.x - VisibleRadius), x1 = Mathf.Min(MapConst.MAP_WIDTH - 1, _at.x + VisibleRadius);
		int y0 = Mathf.Max(0, _at.y - VisibleRadius), y1 = Mathf.Min(MapConst.MAP_HEIGHT - 1, _at.y + VisibleRadius);
		for (int by = y0 / MapBlockData.BLOCK_HEIGHT; by <= y1 / MapBlockData.BLOCK_HEIGHT; ++by)
		{
			for (int bx = x0 / MapBlockData.BLOCK_WIDTH; bx <= x1 / MapBlockData.BLOCK_WIDTH; ++bx)
			{
				ids.Add(MapBlockData.TileCoord2BlockId(bx * MapBlockData.BLOCK_WIDTH, by * MapBlockData.BLOCK_HEIGHT));
			}
		}
		App.ProxyMgr.MapProxy.SetVisibleBlocks(ids, force);
	}

	bool IsNearAt(Coord c, int margin)
	{
		return Mathf.Abs(c.x - _at.x) <= VisibleRadius + margin && Mathf.Abs(c.y - _at.y) <= VisibleRadius + margin;
	}

	/// <summary>
	/// What the marker of a tile says: city (with the owner's relation), resource, buff, capital,
	/// pve (in cooldown or not), stronghold; "_battle" when a battle runs there; null for a plain tile.
	/// </summary>
	string TileKind(Coord c, MapTileVO probe)
	{
		string kind = null;
		TileData td = App.ProxyMgr.MapProxy.GetTileData(c);
		MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(c, probe);
		if (td != null && td.cityData != null)
		{
			var city = td.cityData;
			kind = "city_" + TempRelationFunc.GetRelation(city.playerId, city.allianceId, city.camp);
		}
		else if (td != null && td.resourceData != null)
		{
			kind = "resource";
		}
		else if (td != null && td.mapBuffData != null)
		{
			kind = "buff";
		}
		else if (td != null && td.captialData != null)
		{
			kind = "capital";
		}
		else if (tile != null && tile.type == MapTileType.PVE)
		{
			ulong endAt;
			kind = App.ProxyMgr.RaidRecordProxy.IsInCoolDown((uint)c.x, (uint)c.y, tile.pveLevel, out endAt) ? "pve_cooldown" : "pve";
		}
		else if (tile != null && tile.type == MapTileType.Stronghold)
		{
			kind = "stronghold";
		}
		else if (tile != null && tile.type == MapTileType.Capital)
		{
			kind = "capital";
		}
		if (kind != null && App.ProxyMgr.MarchProxy.IsInBattle(c))
		{
			kind += "_battle";
		}
		return kind;
	}

	// rebuilds the markers of the tiles around At
	void RefreshTiles()
	{
		Dictionary<Coord, string> want = new Dictionary<Coord, string>();
		MapTileVO probe = new MapTileVO();
		for (int y = _at.y - VisibleRadius; y <= _at.y + VisibleRadius; ++y)
		{
			for (int x = _at.x - VisibleRadius; x <= _at.x + VisibleRadius; ++x)
			{
				if (!MapProxy.IsInMap(x, y))
				{
					continue;
				}
				Coord c = new Coord(x, y);
				string kind = TileKind(c, probe);
				if (kind != null)
				{
					want[c] = "tile_" + x + "_" + y + "_" + kind;
				}
			}
		}

		List<Coord> gone = new List<Coord>();
		foreach (var kv in _tileMarkers)
		{
			if (!want.ContainsKey(kv.Key))
			{
				gone.Add(kv.Key);
			}
		}
		foreach (Coord c in gone)
		{
			Destroy(_tileMarkers[c]);
			_tileMarkers.Remove(c);
		}

		foreach (var kv in want)
		{
			GameObject go;
			if (!_tileMarkers.TryGetValue(kv.Key, out go) || go == null)
			{
				go = new GameObject(kv.Value);
				go.transform.parent = _tilesRoot.transform;
				go.transform.position = _layout.HexCenter(kv.Key);
				Coord c = kv.Key;
				UIEventListener.Get(go).onClick = (GameObject g) => { ClickTile(c); };
				_tileMarkers[kv.Key] = go;
			}
			go.name = kv.Value;
		}
	}

	/// <summary>
	/// A block arrived (coord is its first tile).
	/// </summary>
	public void OnMapDataUpdateEvent(Coord coord)
	{
		if (IsNearAt(coord, MapBlockData.BLOCK_WIDTH))
		{
			RefreshTiles();
		}
	}

	public void RefreshSelfCity()
	{
		RefreshTiles();
	}

	public void RefreshPVECooldown()
	{
		RefreshTiles();
	}

	public void RefreshTileMarches()
	{
		RefreshTiles();
	}

	public void RefreshAllianceMembersPos()
	{
		RefreshTiles();
	}

	/// <summary>
	/// Everything again: the blocks around (asked anew), the markers and the march lines.
	/// </summary>
	public void RefreshView()
	{
		UpdateVisibleBlocks(true);
		RefreshTiles();
		App.ProxyMgr.MarchProxy.CreateMarchlines();
	}

	#endregion

	#region marches

	Vector3[] Corners(List<Coord> path)
	{
		Vector3[] corners = new Vector3[path.Count];
		for (int i = 0; i < path.Count; ++i)
		{
			corners[i] = _layout.HexCenter(path[i]);
		}
		return corners;
	}

	/// <summary>
	/// A line for a march whose route is known: the whole route for the player's own marches, the
	/// last stretch for others', coloured by the owner's relation.
	/// </summary>
	public void CreateMarch(MarchVO vo)
	{
		string id = vo.MarchInfo.id;
		FinishMarch(id);

		GameObject prefab = App.ResMgr.LoadSync<GameObject>("MarchLine");
		GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject();
		go.name = "march_" + id;
		go.transform.parent = _marchesRoot.transform;
		MarchLine line = go.GetComponent<MarchLine>();
		if (line == null)
		{
			line = go.AddComponent<MarchLine>();
		}
		if (line.lineMeshFilter == null)
		{
			line.lineMeshFilter = go.AddComponent<MeshFilter>();
		}
		if (line.lineMeshRenderer == null)
		{
			line.lineMeshRenderer = go.AddComponent<MeshRenderer>();
		}
		if (line.sprArrow == null)
		{
			GameObject arrow = new GameObject("sprArrow");
			arrow.transform.parent = go.transform;
			line.sprArrow = arrow.AddComponent<SpriteRenderer>();
		}

		RelationType relation = RelationType.otherCamp;
		var owner = vo.MarchInfo.playerInfo != null ? vo.MarchInfo.playerInfo.rpPlayerInfo : null;
		if (owner != null)
		{
			relation = TempRelationFunc.GetRelation(owner.playerId, owner.allianceId, owner.camp);
		}

		line.InitMarchLine(vo, Corners(vo.Paths), relation == RelationType.my);
		if (vo.MarchInfo.jobParams != null)
		{
			line.UpdateMarchState(vo.MarchInfo.jobParams.endAt, vo.MarchInfo.jobParams.duration);
		}
		line.setRelation(relation);
		line.Arriving += FinishMarch;
		UIEventListener.Get(go).onClick = (GameObject g) =>
		{
			if (openMarchInfoHandler != null)
			{
				openMarchInfoHandler(line);
			}
		};
		_marchLines[id] = line;
	}

	// a new route for a march that has a line
	public void OnCalcNewPath(MarchVO vo)
	{
		MarchLine line;
		if (_marchLines.TryGetValue(vo.MarchInfo.id, out line) && line != null)
		{
			line.SetMarchCorners(Corners(vo.Paths));
		}
		else
		{
			CreateMarch(vo);
		}
	}

	public void UpdateMarchState(string marchId, ulong endAt, uint duration)
	{
		MarchLine line;
		if (_marchLines.TryGetValue(marchId, out line) && line != null)
		{
			line.UpdateMarchState(endAt, duration);
		}
	}

	/// <summary>
	/// Takes the march's line off the map (when it arrived or has no line any more).
	/// </summary>
	public void FinishMarch(string marchId)
	{
		MarchLine line;
		if (!_marchLines.TryGetValue(marchId, out line))
		{
			return;
		}
		_marchLines.Remove(marchId);
		if (line != null)
		{
			Destroy(line.gameObject);
		}
		if (_focusMarchId == marchId)
		{
			_focusMarchId = null;
			_followFocus = false;
		}
	}

	public void ClearMarches()
	{
		foreach (string id in new List<string>(_marchLines.Keys))
		{
			FinishMarch(id);
		}
	}

	/// <summary>
	/// Focuses a march (null for none): the view goes to its troops, and with follow keeps them in
	/// the middle while they march.
	/// </summary>
	public void SetFocusMarch(string marchId, bool follow = false)
	{
		_focusMarchId = marchId;
		_followFocus = follow && marchId != null;
		if (marchId == null)
		{
			return;
		}
		MarchLine line;
		MarchVO vo;
		if (_marchLines.TryGetValue(marchId, out line) && line != null)
		{
			SetAt(_layout.WorldPos2Coord(line.GetFocusPos()));
		}
		else if (App.ProxyMgr.MarchProxy.AllMarches.TryGetValue(marchId, out vo))
		{
			SetAt(vo.dst);
		}
	}

	#endregion
}
