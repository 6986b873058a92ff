/*
 * Displays one squad slot in one of three states: empty, showing only a general's head, or showing
 * a general with a formation of soldier sprites. SetCurState is the single entry point, and the
 * two PutGeneral methods pick a state from either the general's own troop fields or a TroopUnit.
 * Every state change first destroys the existing soldiers and unloads their prefabs. For a full
 * slot, a troop prefab and its role prefab load asynchronously, and the completion callback builds
 * nine actors that LayoutSoldiers arranges in a 3-by-3 grid. A separate effect child can be shown
 * and can expire through Invoke.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SquadUnit : Draggable {

	/// <summary>
	/// EMPTY shows nothing, GENERAL_IN shows the head only, and ALL_IN shows the head and the
	/// soldier formation.
	/// </summary>
	public enum SquadUnitState {
		EMPTY=0,
		GENERAL_IN,
		ALL_IN
	};

	public GameObject soldiers;
	public UISprite bg;

	public Color selectedColor;
	public Color normalColor;

    public uint position;
    public string generalName;

	public GameObject effectParent;

	public GeneralHeadInBattle gerHeadInBattle;

	/// <summary>
	/// Uniform scale applied to each soldier actor; its x sign is flipped for the side that is not
	/// defending.
	/// </summary>
	private const float soldierScaleFactor = 100.0f;

	private SquadUnitState _curState;
	public SquadUnitState curState {
		get { return _curState; }
	}

	/// <summary>
	/// The target names are what the latest load asked for, and the current names are the pair that
	/// is loaded and owned now. The load callback compares the two to ignore superseded loads, and
	/// UnloadSoldierPrefab releases only the current pair.
	/// </summary>
	private string mTargetPrefabName = string.Empty;
	private string mTargetRolePrefabName = string.Empty;
	private string mCurPrefabName = string.Empty;
	private string mCurRolePrefabName = string.Empty;

	private bool mCurIsDefense = false;

	/// <summary>
	/// Invoked at the end of every SetCurState with this unit and the troop type passed in, which
	/// is null when none was given.
	/// </summary>
	public Action<SquadUnit, string> hdlOnSetState = null;

    public void SetHeadDragleable()
    {
        App.GUIMgr.AddDraggable(DragDropController.DragType.Generals, gerHeadInBattle);
    }

    /// <summary>
    /// Each branch clears the soldiers through RemoveAllSoldiers, so calling ALL_IN again rebuilds
    /// the formation from scratch. isDefense is inverted before it is handed to the head.
    /// </summary>
    public void SetCurState(SquadUnitState state, proto_structs.General ger = null, string trooptype=null,  int troopLevel = 0, bool isDefense = false, UInt64 troopNumber = 0) {
        generalName = ger != null ? ger.name : null;
        switch(state) {
        case SquadUnitState.EMPTY: 
            _curState = SquadUnitState.EMPTY;
			soldiers.SetActive(false);
            Utils.SetActive(gerHeadInBattle.gameObject, false);
            RemoveAllSoldiers();
            break;
        case SquadUnitState.GENERAL_IN:
            _curState = SquadUnitState.GENERAL_IN;
            soldiers.SetActive(false);
            Utils.SetActive(gerHeadInBattle.gameObject, true);
            gerHeadInBattle.SetData(ger, trooptype, troopLevel, !isDefense);
            RemoveAllSoldiers();
            break;
        case SquadUnitState.ALL_IN:
            _curState = SquadUnitState.ALL_IN;
            soldiers.SetActive(true);
            Utils.SetActive(gerHeadInBattle.gameObject, true);
            gerHeadInBattle.SetData(ger, trooptype, troopLevel, !isDefense);
            RemoveAllSoldiers();
            CreateSquadSoldiersCo(trooptype, (int)troopNumber, isDefense);
            break;
        } //~switch

        if (hdlOnSetState != null)
        {
            hdlOnSetState(this, trooptype);
        }
	}//~func

	public void Select() {
		bg.color = selectedColor;
	}
    
	public void CancelSelect() {
		bg.color = normalColor;
	}

    /// <summary>
    /// A general with no unit type or a unit quantity of 0 gets only the head; otherwise the troop
    /// described by the general's own fields fills the slot.
    /// </summary>
    public void PutGeneralInSquadUnit(proto_structs.General ge, bool isDefense)
    {
        if (string.IsNullOrEmpty(ge.unitType) || ge.unitQty == 0)
        {
            SetCurState(SquadUnitState.GENERAL_IN, ge, ge.unitType, (int)ge.unitLevel, false, 0);
        }
        else
        {
            SetCurState(SquadUnitState.ALL_IN, ge, ge.unitType, (int)ge.unitLevel, isDefense, ge.unitQty);
        } //~if
	}//~func

    /// <summary>
    /// Soldiers take the TroopUnit's name, level and curConfigCount. A null unit or one with count
    /// 0 leaves only the head, which is still described by the general's own unit type and level.
    /// </summary>
    public void PutGeneralInSquadUnitWithTroop(proto_structs.General ge, TroopUnit tu, bool isDefense)
    {
        if (tu == null || tu.count == 0)
        {
            SetCurState(SquadUnitState.GENERAL_IN, ge, ge.unitType, (int)ge.unitLevel, isDefense, 0);
        }
        else
        {
            SetCurState(SquadUnitState.ALL_IN, ge, tu.troopName, (int)tu.lv, isDefense, (UInt64)tu.curConfigCount);
        }//~if
	}

    /// <summary>
    /// Recolors every soldier sprite with fixed red (242/255) and blue values and uses HUE/255 as
    /// green, so HUE is on a 0–255 scale; for example, HUE 128 gives green of about 0.50. Does
    /// nothing before any soldiers exist.
    /// </summary>
    public void SetColorStype(float HUE)
    {
        GameObject soldierActorsRoot = Utils.FindChild(soldiers, "soldier_actors_root");
        if (null == soldierActorsRoot)
        {
            return;
        }
        foreach (Transform child in soldierActorsRoot.transform)
        {
            // Each actor's first child under role_root is the role prefab instance added in
            // CreateSquadSoldiersCo, and its children carry the SpriteRenderers.
            Transform roleRoot = Utils.FindChild(child.gameObject, "role_root").transform.GetChild(0);
            var roleT = roleRoot;
            var count = roleT.childCount;
            for (int i = 0; i < count; i++)
            {
                var roleGO = roleT.GetChild(i).gameObject;
                SpriteRenderer spr = roleGO.GetComponent<SpriteRenderer>();
                spr.color = new Color(242.0f/255.0f, HUE / 255.0f, 0.8988235f);
            }
        }
    }

    /// <summary>
    /// Destroys immediately rather than at the end of the frame, so no old soldier remains when a
    /// new formation is added in the same call; then releases the loaded prefabs.
    /// </summary>
    void RemoveAllSoldiers() {
        foreach (Transform child in soldiers.transform) {
            DestroyImmediate(child.gameObject);
        }

		UnloadSoldierPrefab();
    } //~func

    /// <summary>
    /// Maps "archer" to "bowman" and "infantry" to "swordman"; any other type is used as its own
    /// prefab name.
    /// </summary>
    string TroopType2PrefabName(string troopType)
    {
        switch (troopType)
        {
            case "archer":
                return "bowman";
            case "infantry":
                return "swordman";
            default:
                return troopType;
        }
    }
    
    void CreateSquadSoldiersCo(string troopType, int troopNumber, bool isDefense) {

        mTargetPrefabName = TroopType2PrefabName(troopType);
		// The role prefab name is the base name plus "_b"; for example, "bowman" gives "bowman_b".
		mTargetRolePrefabName = mTargetPrefabName + "_b";

		mCurIsDefense = isDefense;

		var requests = new ResMgr.LoadRequestInfo[2];
		requests[0] = new ResMgr.LoadRequestInfo();
		requests[0].name = mTargetPrefabName;
		requests[0].type = typeof(GameObject);
		requests[1] = new ResMgr.LoadRequestInfo();
		requests[1].name = mTargetRolePrefabName;
		requests[1].type = typeof(GameObject);
		// The completion callback discards the loaded pair and unloads it if a later call changed
		// the targets or if the same pair is already current.
		App.ResMgr.LoadAsync(this, requests, delegate {
			// complete
			if (mTargetPrefabName != requests[0].name 
			    || mTargetRolePrefabName != requests[1].name
				|| (mCurRolePrefabName == mTargetRolePrefabName && mCurPrefabName == mTargetPrefabName)) {

				// not need this asset
				App.ResMgr.Unload(requests);
				return;
			}

			// Ownership passes to the current fields here, so UnloadSoldierPrefab will release
			// this pair later.
			mCurRolePrefabName = mTargetRolePrefabName;
			mCurPrefabName = mTargetPrefabName;

			GameObject soldierActorsRoot = new GameObject("soldier_actors_root");
			Utils.AddChildAndReset(soldiers, soldierActorsRoot);

			// The formation size is fixed at nine to match the 3-by-3 grid in LayoutSoldiers.
			int soldierNum = 9;
			var soldierActors = new GameObject[soldierNum];
			for (var i = 0; i < soldierNum; ++i) {

				var tpl = Instantiate(requests[0].obj as GameObject) as GameObject;

				var roleRoot = Utils.FindChild(tpl, "role_root");

				var rameTpl = Instantiate(requests[1].obj as GameObject) as GameObject;
				Utils.AddChildAndReset(roleRoot, rameTpl);

				Utils.AddChildAndReset(soldierActorsRoot, tpl);

				// Units that are not defending get a negative x scale, which mirrors the soldiers
				// to face the other way.
				tpl.transform.localScale = new Vector3((mCurIsDefense ? 1 : -1) * soldierScaleFactor, soldierScaleFactor, soldierScaleFactor);

				var archerAnim = rameTpl.GetComponent<Animator>();
				var idleState = mCurIsDefense ? "casual_lt" : "casual_ld";
				// A random normalized start time keeps the nine idle animations out of step.
				archerAnim.Play(idleState, 0, UnityEngine.Random.Range(0.0f, 1.0f));

				soldierActors[i] = tpl;
			} //~for

			// layout those actors
			LayoutSoldiers(troopType, soldierActors, mCurIsDefense);

		}, delegate(string error) {
			// failed
			Debug.LogError("SquadUnit loadAsync error: " + error);
		});

	} //~func

	/// <summary>
	/// Clearing the names after unloading stops a later call, such as OnDestroy after
	/// RemoveAllSoldiers, from releasing the same asset twice.
	/// </summary>
	void UnloadSoldierPrefab() {

		if (!string.IsNullOrEmpty(mCurPrefabName)) {
			App.ResMgr.Unload(mCurPrefabName, typeof(GameObject));
			mCurPrefabName = string.Empty;
		}

		if (!string.IsNullOrEmpty(mCurRolePrefabName)) {
			App.ResMgr.Unload(mCurRolePrefabName, typeof(GameObject));
			mCurRolePrefabName = string.Empty;
		}
	}//~func

	void OnDestroy() {
		UnloadSoldierPrefab();
	}

    /// <summary>
    /// Random jitter per troop type, held in a static dictionary so every SquadUnit of that troop
    /// type reuses the same pattern.
    /// </summary>
    private static Dictionary<string, Tupple<float, float>[]> offsets = new Dictionary<string, Tupple<float, float>[]>();
    /// <summary>
    /// Index i gives row i/3 and column i%3, each mapped to 1, 0 or -1, and x and y combine them
    /// into a diamond grid. With intervalY 22 and intervalX 42.68, actor 0 lands near (0, 44),
    /// actor 2 near (85.36, 0), actor 4 at the centre and actor 8 near (0, -44), each shifted by
    /// jitter of up to ±4.4. Defence negates both multipliers, turning the grid 180 degrees.
    /// </summary>
    void LayoutSoldiers(string troopType, GameObject[] soldierActors, bool isDefence) {

        var actorNumber = soldierActors.Length;
		
		var intervalY = 22.0f;
        var intervalX = intervalY * 1.94f;
        var randomOffset = intervalY * 0.2f;
        
        Tupple<float, float>[] offset;
        if (!offsets.ContainsKey(troopType) || offsets[troopType].Length != actorNumber)
        {
            offset = new Tupple<float, float>[actorNumber];
            for (int i = 0; i < actorNumber; ++i)
            {
                Tupple<float, float> os = new Tupple<float, float>();
                os.Item1 = UnityEngine.Random.Range(-randomOffset, randomOffset);
                os.Item2 = UnityEngine.Random.Range(-randomOffset, randomOffset);
                offset[i] = os;
            }
            offsets.Add(troopType, offset);
        }
        else
        {
            offset = offsets[troopType];
        }

        for(var i = 0; i < actorNumber; ++i)
        {
            var multiY = -1 * (i / 3) + 1.0f;
            var multiX = -1 * (i % 3) + 1.0f;

            if (isDefence)
            {
                multiY = -multiY;
                multiX = -multiX;
            }
            var x = intervalX * multiY - intervalX * multiX + offset[i].Item1;
            var y = intervalY * multiY + intervalY * multiX + offset[i].Item2;
            // z is 0.01 times y, so depth order follows vertical position.
            soldierActors[i].transform.localPosition = new Vector3(x, y, 0.01f * y);
        } //~for
	}//~func

    /// <summary>
    /// Any previous effect and its pending timer are removed first, so only one effect shows at a
    /// time. A duration of 0 keeps the effect until RemoveEffect or the next ShowEffect; otherwise
    /// it is destroyed after that many seconds.
    /// </summary>
    public void ShowEffect(GameObject effGo, float duration = 0)
    {
        CancelInvoke("DestroyEffect");
        DestroyEffect();

        Utils.AddChildAndReset(effectParent, effGo);
        // Passing true includes inactive children, so particle systems under disabled objects are
        // found and played as well.
        var psArr = effGo.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var ps in psArr)
        {
            ps.Play();
        }
        if (duration != 0)
        {
            Invoke("DestroyEffect", duration);
        }
    }

    void DestroyEffect()
    {
        Utils.DestroyAllChildren(effectParent);
    }

    public void RemoveEffect()
    {
        CancelInvoke("DestroyEffect");
        DestroyEffect();
    }
}//~class
