/*
 * Drives the squad-editing dialog, which has four squad tabs, five squad-unit slots, a troop
 * selector, a stats panel and a row of general-combo icons. Callers set state fields such as
 * curSquad, curSquadIndex, activeSquadCount and isDefense, then call init; after that, updateSquad
 * or updateSquadExceptOne refills the slots and setCurState switches between the troop editor and
 * the stats panel. Troop and combo icons are recycled through two queues instead of being
 * destroyed. Choices made in the view are passed out through the Action fields, such as
 * setCurTroopUnit, sliderValueChanged and editSquadUnit. Combo icons are rebuilt from the generals
 * in the slots, and only the newly gained combos play the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using proto_structs;

public class SquadCenterView : GUIDialog
{

	/// <summary>
	/// Number of squad tabs; tab i is the child "squad"+(i+1), so tab index 0 is "squad1".
	/// </summary>
	private const int SQUAD_COUNT = 4;
	private const int SQUAD_UNIT_COUNT = 5;

	public MarchTeam curSquad;
	/// <summary>
	/// Zero-based tab index; selectSquadBtn and the defense flag lookups both depend on it.
	/// </summary>
	public uint curSquadIndex = 0;
	public int activeSquadCount = 0;
	
	private List<UIButton> _squadsBtnList;
	/// <summary>
	/// Holds five slots in position order, so position p sits at index p; generals are placed by
	/// indexing with teamPosition.
	/// </summary>
	private List<SquadUnit> _squadUnitList;

	/// <summary>
	/// Gets the troop unit the selector settles on, or null when no troop is left to pick.
	/// </summary>
	public Action<TroopUnit> setCurTroopUnit;
	public Action sliderValueChanged;

	public Action<SquadUnit> editSquadUnit;
	public Action<General> clickGeneralHandler;

#region components

#region general/squad area
	public GameObject squadUnitPrefab;
	public GameObject troopUnitPrefab;
	public GameObject upgradEffectPrefab;

	public Transform genaralsArea;
	public GeneralItemGrid generalGrid;
	public UIButton btnGetGeneral;

	public Transform squadsArea;
	public Transform squadBtns;
	public Transform squadUnits;

	public GameObject markAttack;	//攻防的标志
	public GameObject markDefence; 	//攻防的标志
	public UIButton btnDefence;
	public UIPanel marchingHint;
	public UILabel lblMarchingHint;
	public GameObject bgCollider;
	public GameObject castle;
	public TooltipBtn toolTipBtn_defense;
#endregion

#region troops/stats area

	public Transform statsArea;	// troop info view
	public UIButton btnAuto;
	public UIButton btnRefill;
	public UILabel powerTxt;
	public UILabel speedTxt;
	public UILabel carryTxt;

	public Transform troopsInfo;	// troop info view
	public UILabel noSquadUnitTips;

	public Transform troopsArea;	// troop edit view
	public GameObject troopSelect;	// all troop prefab
	public UILabel troopName;
	public UILabel troopTips;
	public UILabel troopCount;
	public TroopInfo curTroopInfo;
	public UISlider troopSlider;

	public UIButton btnConfirm;
	public UIButton btnCancel;
	public UIButton btnAdd;
	public UIButton btnSubstract;

	public UILabel noTroopsTips;
	public TooltipBtn toolTipBtn_autoRefill;
#endregion

#region strings
	public UILabel lblTitle;

	public UILabel lblGnrTitle;

	public UILabel lblTroopTitle;
	public UILabel lblTroopTitle2;

	public UILabel lblDefense;
	public UILabel lblRecommended;
	public UILabel lblLeftTroop;

	public UILabel lblStatsTitle;
	public UILabel lblPower;
	public UILabel lblSpeed;
	public UILabel lblCarry;

	public UILabel lblAutoRefill;
	public UILabel lblRefillAll;

	public UILabel lblConfirm;
	public UILabel lblCancel;

#endregion

#region combo info
	public GameObject comboTip;
	public GameObject generalComboInfotipTemp;
	public GameObject comboIconTemp;
	public GameObject comboIconRoot;
	public  GUIAnchor  comboIconAnchor;
	public float generalComboIconWidth = 100f;
	/// <summary>
	/// Created on the first ShowComboTip and reused after that.
	/// </summary>
	GeneralComboTipItem comboTipItem;
	public UIPanel comboTipPnl;
	/// <summary>
	/// Combos whose icons are shown now, in the same order as comboicons, which ShowComboIcons and
	/// ShowComboIconEffect depend on.
	/// </summary>
	List<GeneralProxy.GeneralCombInfo> currShowComboList = new List<GeneralProxy.GeneralCombInfo>();

#endregion

#endregion components

	/// <summary>
	/// initSquadArea reads curSquad, curSquadIndex, activeSquadCount and isDefense, so these should
	/// be set before this call.
	/// </summary>
	public void init() {
		InitStrings();
		initGeneralArea();
		initSquadArea();
	}

	void InitStrings()
	{
		lblTitle.text = DI18n.T ("building.hallofwar.name");
		lblGnrTitle.text = DI18n.T("common.generals");
		lblTroopTitle.text = DI18n.T("common.troops");
		lblTroopTitle2.text = DI18n.T("common.troops");
		lblDefense.text = DI18n.T("button.defense");
		lblRecommended.text = DI18n.T("common.recommend");
		lblLeftTroop.text = DI18n.T("common.troop_left");
		lblStatsTitle.text = DI18n.T("common.squad_stats");
		lblPower.text = DI18n.T("common.team_power");
		lblSpeed.text = DI18n.T("common.movespeed");
		lblCarry.text = DI18n.T("common.squad_load");
		lblAutoRefill.text = DI18n.T("button.auto_fill");
		lblRefillAll.text = DI18n.T("button.fill_all");
		lblConfirm.text = DI18n.T("button.confirm");
		lblCancel.text = DI18n.T("button.cancel");
		lblMarchingHint.text = DI18n.T("errors.marchteam_can_not_be_edited");
		toolTipBtn_defense.msg = DI18n.T("hints.defend_city");
		toolTipBtn_autoRefill.msg = DI18n.T("hints.auto_fill");
		noSquadUnitTips.text = DI18n.T("dialog.squad_empty_tips");
		noTroopsTips.text = DI18n.T("dialog.no_troops_for_generals");
	}
#region general/squad area
	void initGeneralArea()
	{
		generalGrid.isShowTeamPos = false;
		generalGrid.InitGridView(clickGeneralHandler, true);
		App.GUIMgr.AddDropable(DragDropController.DragType.Generals, generalGrid.GetComponentInParent<DraggableContainer>());
	}

#region states

	/// <summary>
	/// Both states first return the selector's troop units to the pool. Entering the editor reads
	/// generals[0], so that array needs at least one entry; leaving it fills one stats row per
	/// squad general.
	/// </summary>
	public void setCurState(SquadViewState state, GeneralLeadershipInfo[] generals)
	{
		switch(state)
		{
			case SquadViewState.EDIT_TROOPS_IN:
				closeTroopsArea();
				statsArea.gameObject.SetActive(false);
				troopsArea.gameObject.SetActive(true);
				updateStats();
				initTroopSelect(generals);
				break;
			case SquadViewState.EDIT_TROOPS_OUT:
				closeTroopsArea();
				statsArea.gameObject.SetActive(true);
				troopsArea.gameObject.SetActive(false);
				updateStats();
				updateTroopsInfo(generals);
				UpdateAutoRefillStatus();
				break;
		}
	}

#endregion

	public bool _isDefense = false;

	/// <summary>
	/// Clears all five slots and refills them from the team.
	/// </summary>
	public void updateSquad(MarchTeam team, uint squadIndex)
	{
		curSquad = team;
		curSquadIndex = squadIndex;
		updateSquadArea();
	}

	/// <summary>
	/// Keeps the slot at pos as it is, for example a slot whose general is being dragged, and
	/// clears and refills every other slot.
	/// </summary>
	public void updateSquadExceptOne(MarchTeam team, uint squadIndex, uint pos)
	{
		curSquad = team;
		curSquadIndex = squadIndex;

		selectSquadBtn((int)curSquadIndex);
		foreach (var su in _squadUnitList)
		{
			if(su.position == pos)
				continue;
			su.SetCurState(SquadUnit.SquadUnitState.EMPTY, null, null, 0);
		}
		if(curSquad != null && curSquad.generalList != null)
		{
			foreach(var g in curSquad.generalList)
			{
				if(g.teamPosition == pos)
					continue;
				_squadUnitList[(int)g.teamPosition].PutGeneralInSquadUnit(g, isDefense);
			}
		}
	}

	/// <summary>
	/// Button list first, because setActiveSquads and selectSquadBtn index into it.
	/// </summary>
	void initSquadArea()
	{
		_squadsBtnList = new List<UIButton>();
		// The proxy's position is zero-based, so it is compared with i-1; a value of 0 flags
		// "squad1".
		int defenseIndex = App.ProxyMgr.MarchTeamProxy.GetDefenseTeamPosition();
		for(int i = 1; i <= SQUAD_COUNT; i++)
		{
			Transform go = squadBtns.FindChild("squad" + i);
			_squadsBtnList.Add(go.GetComponent<UIButton>());
			if(defenseIndex == i - 1)
				go.FindChild("defenseFlag").gameObject.SetActive(true);
		}
		// With activeSquadCount 2, tabs 3 and 2 are locked.
		setActiveSquads(activeSquadCount);

		selectSquadBtn((int)curSquadIndex);

		// Slot i goes under the anchor "squadUnit"+i and gets position i-1, so positions run from
		// 0 to 4.
		_squadUnitList = new List<SquadUnit>(SQUAD_UNIT_COUNT);
		for(int i = 1; i <= SQUAD_UNIT_COUNT; i++)
		{
			GameObject go = (GameObject)Instantiate(squadUnitPrefab);
			go.name = "squadUnit" + i;
			FTEMask.AddTrigger(go.name, go, -1);
			Utils.AddChildAndReset(squadUnits.FindChild("squadUnit" + i).gameObject, go, true, true);
			go.transform.localRotation = Quaternion.Euler(0f, 0f, 35f);	//图给反了，改下角度
			SquadUnit squadUnit = go.GetComponent<SquadUnit>();
			squadUnit.SetHeadDragleable();
			// Delegates are copied by value, so each slot keeps whatever handler the field held at
			// this moment; a handler assigned later does not reach the slots.
			squadUnit.hdlOnSetState = hdlOnSquadUnitSetState;

			_squadUnitList.Add(squadUnit);
			squadUnit.position = (uint)(i - 1);
			squadUnit.SetCurState(SquadUnit.SquadUnitState.EMPTY, null, null, 0);


			App.GUIMgr.AddDropable(DragDropController.DragType.Generals, squadUnit);
			App.GUIMgr.AddDraggable(DragDropController.DragType.Generals, squadUnit);

			// The clicked object is the slot's own GameObject, so its SquadUnit comes back to the
			// editSquadUnit caller.
			UIEventListener.Get(go).onClick += delegate(GameObject obj)
            {
                editSquadUnit(obj.GetComponent<SquadUnit>());
            };
		}
		// teamPosition is used as the list index, so it must be between 0 and 4.
		if(curSquad != null && curSquad.generalList != null)
		{
			foreach(var g in curSquad.generalList)
			{
				_squadUnitList[(int)g.teamPosition].PutGeneralInSquadUnit(g, isDefense);
			}
		}
	}

	/// <summary>
	/// Emptying every slot first makes sure a general who left the team does not stay on screen.
	/// </summary>
	void updateSquadArea()
	{
		// update buttons
		selectSquadBtn((int)curSquadIndex);
		// update squads
		foreach (var su in _squadUnitList) {
			su.SetCurState(SquadUnit.SquadUnitState.EMPTY, null, null, 0);
		}
		if(curSquad != null && curSquad.generalList != null)
		{
			foreach(var g in curSquad.generalList)
			{
				_squadUnitList[(int)g.teamPosition].PutGeneralInSquadUnit(g, isDefense);
			}
		}
	}

	/// <summary>
	/// Locks the last SQUAD_COUNT-num tabs, from the end backwards; it only turns the lock on and
	/// never takes it off.
	/// </summary>
	void setActiveSquads(int num)
	{
		// With num=1, i runs 1..3 and locks indices 3, 2 and 1.
		for(int i = 1; i <= SQUAD_COUNT - num; i++) {
			_squadsBtnList[SQUAD_COUNT - i].transform.FindChild("seq").gameObject.SetActive(false);
			_squadsBtnList[SQUAD_COUNT - i].transform.FindChild("lock").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Every enabled tab is lowered to y=9, then the chosen one is raised to y=19; the chosen one
	/// is raised even if it is disabled.
	/// </summary>
	void selectSquadBtn(int index)
	{
		foreach(UIButton ub in _squadsBtnList)
		{
			if(ub.enabled)
			{
				ub.transform.FindChild("btn").localPosition = new Vector3(0, 9f);
				ub.transform.FindChild("seq").localPosition = new Vector3(0, 9f);
			}
		}
		// index must be between 0 and 3, or the list index throws.
		_squadsBtnList[index].transform.FindChild("btn").localPosition = new Vector3(0, 9f + 10f);
		_squadsBtnList[index].transform.FindChild("seq").localPosition = new Vector3(0, 9f + 10f);
	}

	/// <summary>
	/// Setting this also updates the toggle, the tab defense flags and the castle.
	/// </summary>
	public bool isDefense
	{
		get { return _isDefense; }
		set { _isDefense = value;
			btnDefence.GetComponent<ToggleButton>().curState = (_isDefense) ? ToggleButton.TOGGLE_STATE.ON : ToggleButton.TOGGLE_STATE.OFF;
			if(_isDefense)
			{
				// Only one tab can show the defense flag, so every flag is cleared before the
				// current tab's flag is lit.
				foreach(Transform st in squadBtns)
				{
					st.FindChild("defenseFlag").gameObject.SetActive(false);
				}
				squadBtns.FindChild("squad"+(curSquadIndex+1)).FindChild("defenseFlag").gameObject.SetActive(true);
			}
			else
			{
				squadBtns.FindChild("squad"+(curSquadIndex+1)).FindChild("defenseFlag").gameObject.SetActive(false);
			}

			// The castle is shown only for the defense team.
			castle.SetActive(isDefense);
		}
	}
#endregion

#region update components
	/// <summary>
	/// Without a squad, all three stats show 0.
	/// </summary>
	void updateStats()
	{
		if(curSquad != null)
		{
			powerTxt.text = curSquad.power.ToString();
			speedTxt.text = curSquad.speed.ToString();
			carryTxt.text = curSquad.load.ToString();
		}
		else
		{
			powerTxt.text = "0";
			speedTxt.text = "0";
			carryTxt.text = "0";
		}

	}

	/// <summary>
	/// Hides the content of whichever area is active by setting its alpha to 0, and shows the
	/// no-troops message.
	/// </summary>
	void ShowNoTroopTips()
	{
		if (statsArea.gameObject.activeSelf) {
			statsArea.FindChild ("content").GetComponent<UIWidget> ().alpha = 0;
		} else {
			troopsArea.FindChild ("content").GetComponent<UIWidget> ().alpha = 0;
		}
		noTroopsTips.gameObject.SetActive (true);
	}

	/// <summary>
	/// Restores both areas, since either one may have been faded.
	/// </summary>
	void HideNoTroopTips()
	{
		troopsArea.FindChild("content").GetComponent<UIWidget>().alpha = 1;
		statsArea.FindChild("content").GetComponent<UIWidget>().alpha = 1;
		noTroopsTips.gameObject.SetActive (false);
	}

	/// <summary>
	/// The hint shows only when every slot is EMPTY, and also when the list is empty.
	/// </summary>
	public void UpdateNoSquadUnit()
	{
		var isSquadUnitEmpty = true;
		foreach (var squadUnit in _squadUnitList) {
			if(squadUnit.curState == SquadUnit.SquadUnitState.EMPTY){
				continue;
			}
			isSquadUnitEmpty = false;
			break;
		}
		Utils.SetActive(noSquadUnitTips.gameObject, isSquadUnitEmpty);
	}

	/// <summary>
	/// generals[i] is paired by index with curSquad.generalList[i], so both must be in the same
	/// order.
	/// </summary>
	void updateTroopsInfo(GeneralLeadershipInfo[] generals)
	{
		if(generals == null || generals.Length == 0) {
			ShowNoTroopTips();
			return;
		}

		HideNoTroopTips();
		// There are five rows, one per slot; all are hidden and then only the occupied positions
		// are shown again.
		for (int i = 0; i < 5; i++) {
			troopsInfo.GetChild(i).gameObject.SetActive(false);
		}
		for(int i = 0; i < curSquad.generalList.Count; i++)
		{
			// Rows are named by position plus one, so position 0 fills "troop1".
			GameObject go = troopsInfo.FindChild("troop" + (curSquad.generalList[i].teamPosition + 1)).gameObject;
			go.SetActive(true);
			go.GetComponent<TroopInfo>().setData(
				generals[i].name, 
				curSquad.generalList[i].unitQty, 
				generals[i].leadership
				);

			go.GetComponent<TroopInfo>().teamPos = curSquad.generalList[i].teamPosition;
			// The row gives back only its team position, so the general is looked up again from
			// the squad when it is clicked.
			go.GetComponent<TroopInfo>().hdlGeneralClicked = (int teamPos) => {
				foreach(var g in curSquad.generalList)
				{
					if(g.teamPosition == teamPos)
						clickGeneralHandler(g);
				}
			};
		}
	}

	/// <summary>
	/// With no squad, the toggle shows OFF.
	/// </summary>
	void UpdateAutoRefillStatus()
	{
		if (curSquad != null) {
            btnAuto.GetComponent<ToggleButton>().curState = (curSquad.autoRefill == true) ? ToggleButton.TOGGLE_STATE.ON : ToggleButton.TOGGLE_STATE.OFF;
        } else {
            btnAuto.GetComponent<ToggleButton>().curState = ToggleButton.TOGGLE_STATE.OFF;
        }
	}

	/// <summary>
	/// The troop unit the selector last centered; used to pick which highlight it gets.
	/// </summary>
	TroopUnit currCenterUnit;

#region EDIT_TROOPS_IN

	/// <summary>
	/// factor 0 gives scale 1 and factor 1 gives scale 0.75; for example, 0.4 gives 0.9.
	/// </summary>
	void changingItemUpdateHandler(Transform trans, float factor)
	{
		var newScale = new Vector3 ();
		newScale.x = Mathf.Lerp (1.0f, 0.75f, factor);
		newScale.y = Mathf.Lerp (1.0f, 0.75f, factor);
		newScale.z = Mathf.Lerp (1.0f, 0.75f, factor);

		trans.localScale = newScale;

		// Units more than 0.2 away from the center get no glow. The centered recommended unit gets
		// the recommended glow, and any other near-center unit gets the plain glow.
		if (factor > 0.2f) {
			trans.FindChild("bgLight").gameObject.SetActive(false);
			trans.FindChild("bgLight_tuijian").gameObject.SetActive(false);
		} else if (currCenterUnit != null && trans == currCenterUnit.transform && currCenterUnit.isRecommended) {
			trans.FindChild("bgLight_tuijian").gameObject.SetActive(true);
			trans.FindChild("bgLight").gameObject.SetActive(false);
		} else {
			trans.FindChild("bgLight_tuijian").gameObject.SetActive(false);
			trans.FindChild("bgLight").gameObject.SetActive(true);	
		}
	}

	/// <summary>
	/// Runs each time the selector settles on a unit: it plays a sound, reports the unit, updates
	/// the labels and resets the slider.
	/// </summary>
	void troopSelectOnCenterHandler(GameObject centeredObject)
	{
		App.SoundMgr.Play("se_squad_down");
		var troopUnit = centeredObject.GetComponent<TroopUnit>();
		setCurTroopUnit(troopUnit);

		troopName.text = DI18n.T(GetTroopName(troopUnit.troopName, troopUnit.lv));
		troopCount.text = troopUnit.count.ToString();
		if (troopUnit.isRecommended)
						troopTips.gameObject.SetActive (true);
				else
						troopTips.gameObject.SetActive (false);
		currCenterUnit = troopUnit;

		// The slider goes back to full, and the listener is told so it can recompute the amount
		// for the new troop.
		troopSlider.value = 1f;
		sliderValueChanged();
	}

	/// <summary>
	/// ("infantry", 3) gives the key "troop.infantry_3.name".
	/// </summary>
	string GetTroopName(string name, int lv)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder ("troop.");
		builder.Append ( name);
		builder.Append ("_");
		builder.Append (lv);
		builder.Append (".name");
		return builder.ToString ();
	}

	/// <summary>
	/// Fills the selector from the first general's available troops, then picks which unit to
	/// center and sets up centering.
	/// </summary>
	void initTroopSelect(GeneralLeadershipInfo[] generals)
	{
		TroopUnit showTroop = null;
		TroopUnit recommendedTroop = null;
		int currlx = 0;
		ulong hasTroop = 0;
		// typeName is the lowercased enum name; showTroop and recommendedTroop are compared
		// against it.
		foreach(var tt in generals[0].availableTroops)
		{	
			string typeName = tt.Key.ToString().ToLower();	// this is the troop type string
			foreach(var v in tt.Value)
			{
				// Levels with no troops get no unit.
				if (v.Value==0)
					continue;
				// Total count of troops; if it stays 0, the no-troops message is shown.
				hasTroop += v.Value;
				TroopUnit troopUnit = SpawnGo(troopUnitPrefab);
				troopSelect.GetComponent<UIGrid>().AddChild(troopUnit.transform);
				var tran = troopUnit.transform;
				tran.localScale = Vector3.one;
				tran.localPosition= new Vector3(tran.localPosition.x,tran.localPosition.y,0);
				troopUnit.SetData(typeName, v.Key, v.Value);
				// A matching show troop is centered on, whatever the recommendation.
				if(!string.IsNullOrEmpty(generals[0].showTroop) && generals[0].showTroop == typeName && generals[0].showTroopLevel == v.Key)
				{
					showTroop = troopUnit;
					setCurTroopUnit(troopUnit);
				}

				// Only a level higher than the best one so far is recommended; since currlx starts
				// at 0, level 0 never is. With levels 1 and 3 of the recommended type, 1 is marked
				// first and then 3 takes over.
				troopUnit.isRecommended = (generals[0].recommendedTroop == null || generals[0].recommendedTroop != typeName || v.Key <= currlx) ? false : true;
				if(troopUnit.isRecommended)
				{
					if(recommendedTroop!=null)
						recommendedTroop.isRecommended = false;
					currlx = v.Key;
					recommendedTroop = troopUnit;
					if(string.IsNullOrEmpty(generals[0].showTroop))
					{
						showTroop = troopUnit;
						setCurTroopUnit(troopUnit);
					}
				}

				// Each unit scales and glows according to its distance from the center.
				troopUnit.GetComponent<UIScorllChangingItem>().updateHandler = changingItemUpdateHandler;
			}
		}

		// With no troops, the current unit is cleared so no stale choice stays in use.
		if(hasTroop==0){
			ShowNoTroopTips();
			setCurTroopUnit(null);
		}else{
			HideNoTroopTips();

			// Enabled again here because closeTroopsArea turned it off.
			var cc = troopSelect.GetComponent<UICenterOnChild>();
			cc.enabled = true;
			troopSelect.GetComponent<UICenterOnChild>().onCenter = troopSelectOnCenterHandler;
			if(showTroop != null)
				cc.CenterOn(showTroop.transform);
			else
			{
				// Without a preferred unit, the nearest child is centered and reported if there is
				// one.
				cc.Recenter();
				if(cc.centeredObject != null)
					setCurTroopUnit(cc.centeredObject.GetComponent<TroopUnit>());
			}

			// The info row shows the first general's name with zero counts until the slider
			// callback updates it.
			curTroopInfo.setData(generals[0].name, 0, 0);
			sliderValueChanged();
		}
	}

	/// <summary>
	/// Null-checked entry point for the slider's change event.
	/// </summary>
	public void OnSliderValueChanged()
	{
		if(sliderValueChanged != null)
			sliderValueChanged();
	}

#endregion

	/// <summary>
	/// Returns every active troop unit to the pool; the units stay children of the selector.
	/// </summary>
	void closeTroopsArea()
	{
		UICenterOnChild cc = troopSelect.GetComponent<UICenterOnChild>();
		// Centering is turned off first so it is not running over an emptied grid.
		cc.enabled = false;
		List<GameObject> gos = new List<GameObject>();
		for (int i = 0; i < troopSelect.transform.childCount; i++) {
			if(troopSelect.transform.GetChild(i).gameObject.activeSelf)
				gos.Add(troopSelect.transform.GetChild(i).gameObject);
		}
		// The active children are gathered first and deactivated afterwards.
		foreach (GameObject go in gos) {
			go.SetActive(false);
			pool.Enqueue(go);
		}
	}

#endregion

	/// <summary>
	/// Selects only those slot indices listed in hightLightableSquadAreaIndices.
	/// </summary>
	public void HighlightSquadArea() {
		int count = _squadUnitList.Count;
		for(int i=0;i<count;i++)
		{
			if(hightLightableSquadAreaIndices.Contains(i)) {
				_squadUnitList[i].Select();
			}
		}
	}

	/// <summary>
	/// The default of 100 matches no slot, since positions run from 0 to 4, so every slot is
	/// deselected.
	/// </summary>
	public void CancelHighlightSquadArea(uint pos = 100) {
		foreach(var su in _squadUnitList)
		{
			if(su.position == pos)
				continue;
			su.CancelSelect();
		}
	}


#region pool
	/// <summary>
	/// Holds inactive troop units taken back by closeTroopsArea.
	/// </summary>
	Queue<GameObject> pool = new Queue<GameObject>();

	/// <summary>
	/// Init runs only on newly created units; pooled ones are just reactivated.
	/// </summary>
	TroopUnit SpawnGo(GameObject prefab)
	{
		TroopUnit usableGo = null;
		if(pool.Count == 0)
		{
			usableGo = ((GameObject)Instantiate(prefab)).GetComponent<TroopUnit>();
			usableGo.Init();
		}
		else
		{
			usableGo = pool.Dequeue().GetComponent<TroopUnit>();
			usableGo.gameObject.SetActive(true);
		}
		return usableGo;
	}

#endregion

	/// <summary>
	/// Given to each slot when initSquadArea runs.
	/// </summary>
	public Action<SquadUnit, string> hdlOnSquadUnitSetState;

#region combo info

	/// <summary>
	/// While this is false, combo refreshes update the icons but play no gain effect.
	/// </summary>
	public bool needShowComboAinim = false;
	/// <summary>
	/// All five slots start out as highlightable.
	/// </summary>
	public List<int> hightLightableSquadAreaIndices = new List<int>() {0, 1, 2, 3, 4};

	List<GameObject> comboicons = new List<GameObject>();
	Queue<GameObject> combIconsPool = new Queue<GameObject>();

	/// <summary>
	/// The icon's parameter holds its combo: pressing shows the tip and releasing hides it; an icon
	/// without data is ignored.
	/// </summary>
	void OnComboTipPressed(GameObject go, bool ispressed)
	{
		UIEventListener lister = go.GetComponent<UIEventListener>();
		if(lister.parameter == null)
		{
			return;
		}
		if(ispressed)
		{
			GeneralProxy.GeneralCombInfo info = (GeneralProxy.GeneralCombInfo)lister.parameter;
			ShowComboTip(info);
		}
		else
		{
			HideComboTip();
		}
	}

	/// <summary>
	/// Stopping running tweens first keeps a fade-out that is still playing from fighting this
	/// fade-in.
	/// </summary>
	void ShowComboTip(GeneralProxy.GeneralCombInfo info)
	{
		Go.killAllTweensWithTarget(comboTipPnl);
		if(comboTipItem == null)
		{
			GameObject tip = (GameObject)Instantiate(generalComboInfotipTemp);
			Utils.AddChildAndReset(comboTip, tip, true, true);
			comboTipItem = tip.GetComponent<GeneralComboTipItem>();
		}
		comboTipItem.SetData(info);
		comboTipItem.canClick = false;
		GUIAnchor ar = comboTip.GetComponent<GUIAnchor>();
		// The anchor height is set to the tip's content height so the tip fits the combo text.
		ar.height = comboTipItem.GetHeight();
		Go.to(comboTipPnl, 0.4f, new GoTweenConfig().floatProp("alpha", 1));
	}

	void HideComboTip()
	{
		Go.killAllTweensWithTarget(comboTipPnl);
		Go.to(comboTipPnl, 0.4f, new GoTweenConfig().floatProp ("alpha", 0f));
	}

	/// <summary>
	/// The flag is set after the refresh, so the refresh started here animates only if an earlier
	/// call had already set it.
	/// </summary>
	public void UpdateCombo()
	{
		OnUpdateGeneralComboInfo();
		needShowComboAinim = true;
	}

	/// <summary>
	/// Works out the combos of the generals now in the slots and compares them with the shown list
	/// by general_combo_id. For example, shown {A,B} with new {B,C} drops A, adds C, leaves {B,C}
	/// shown, and C becomes the one to animate.
	/// </summary>
	public void OnUpdateGeneralComboInfo()
	{
		List<GeneralProxy.GeneralCombInfo> allList = null;
		List<General> generals = new List<General>();
		// Empty slots and names the proxy cannot resolve are skipped.
		for(int i=0;i< _squadUnitList.Count;i++)
		{
			var general_name = _squadUnitList[i].generalName;
			if(string.IsNullOrEmpty(general_name))
			{
				continue;
			}
			var g = App.ProxyMgr.GeneralProxy.GetGeneralByName(general_name);
			if(g!=null)
			{
				generals.Add(g);
			}
		}
		// A null result leaves the icons as they are.
		allList = App.ProxyMgr.GeneralProxy.GetComboInfoBySquardGnerals(generals);
		if (allList == null)
						return;

		List<GeneralProxy.GeneralCombInfo> addList = new List<GeneralProxy.GeneralCombInfo>();
		List<GeneralProxy.GeneralCombInfo> subList = new List<GeneralProxy.GeneralCombInfo>();
		// Nothing shown yet, so every combo is new.
		if(currShowComboList.Count == 0 && allList.Count > 0)
		{
			addList.AddRange(allList);
		}
		else if(currShowComboList.Count > 0 && allList.Count > 0)
		{
			// An old combo is marked for removal only when the last new entry is reached without
			// any match.
			for(int i=0;i<currShowComboList.Count;i++)
			{
				var oldInfo = currShowComboList[i];
				for(int j=0;j<allList.Count;j++)
				{
					var newInfo = allList[j];
					if(newInfo.gds.general_combo_id == oldInfo.gds.general_combo_id)
					{
						break;
					}
					else if(j == allList.Count - 1)
					{
						subList.Add(oldInfo);
					}
				}
			}

			// Removed in a separate pass so the list is not changed while the loop above is still
			// scanning it.
			for(int i=0;i<subList.Count;i++)
			{
				currShowComboList.Remove(subList[i]);
			}

			// If nothing is left, all new combos are added; otherwise only those with no match in
			// the remaining list are added.
			if(currShowComboList.Count > 0)
			{
				for(int i=0;i<allList.Count;i++)
				{
					var newInfo = allList[i];
					for(int j=0;j<currShowComboList.Count;j++)
					{
						var oldInfo = currShowComboList[j];
						if(newInfo.gds.general_combo_id == oldInfo.gds.general_combo_id)
						{
							break;
						}
						else if(j == currShowComboList.Count - 1)
						{
							addList.Add(newInfo);
						}
					}
				}
			}
			else
			{
				addList.AddRange(allList);
			}
		}
		else if(currShowComboList.Count > 0 && allList.Count == 0)
		{
			// No combos remain, so all are removed and ShowComboIcons clears the icons.
			currShowComboList.Clear ();
		}
		else
		{
			// Both lists are empty, so nothing changes.
			return;
		}

		currShowComboList.AddRange(addList);
		// Clearing addList keeps the layout update but skips the gain effect.
		if (!needShowComboAinim)
						addList.Clear ();
		ShowComboIcons(addList);
	}

	/// <summary>
	/// Makes the icon count match the shown list, lays out each icon, and plays the effect for the
	/// added combos after 0.3 seconds.
	/// </summary>
	void ShowComboIcons(List<GeneralProxy.GeneralCombInfo> addList)
	{

		// Surplus icons are taken from the end and pooled, so the ones that remain still line up
		// by index.
		if(currShowComboList.Count < comboicons.Count)
		{
			for(int i=comboicons.Count - currShowComboList.Count;i>0;i--)
			{
				int index = comboicons.Count - 1;
				GameObject go = comboicons[index];
				go.SetActive(false);
				combIconsPool.Enqueue(go);
				comboicons.RemoveAt(index);
			}
			
		}
		int currCount = comboicons.Count;
		// Existing icons are reused first, then pooled ones, then new instances.
		for(int i=0;i<currShowComboList.Count;i++)
		{
			GameObject iconItem = null;
			if(i < currCount)
			{
				iconItem = comboicons[i];
			}
			else
			{
				if(combIconsPool.Count > 0)
				{
					iconItem = combIconsPool.Dequeue();
				}
				else
				{
					iconItem = (GameObject)Instantiate(comboIconTemp);
				}
				comboicons.Add(iconItem);
			}
			iconItem.SetActive(true);
			SetComboIcon(i, iconItem);
		}
		if(addList.Count == 0)
		{
			return;
		}
		// The effect runs after the delay.
		App.TaskMgr.Exec(new DelayTask(ShowComboIconEffect(addList), 0.3f));
	}

	/// <summary>
	/// Sets the sprite, the press data and the position for the icon at this index, and turns off
	/// any old effect.
	/// </summary>
	void SetComboIcon(int index, GameObject iconItem)
	{
		int count =  currShowComboList.Count;
		GeneralProxy.GeneralCombInfo com_data = currShowComboList[index];
		UISprite sp_com_icon = iconItem.transform.FindChild("icon").GetComponent<UISprite>();
		GameObject effec_ef_jiangjunzuhe_buff = iconItem.transform.FindChild("ef_jiangjunzuhe_buff").gameObject;
		effec_ef_jiangjunzuhe_buff.SetActive(false);
		sp_com_icon.spriteName = "combo_" + com_data.gds.general_composition_icon;

		// onPress is assigned rather than added, so reusing an icon does not stack handlers.
		UIEventListener li = UIEventListener.Get(iconItem);
		li.parameter = com_data;
		li.onPress = OnComboTipPressed;
		Utils.AddChildAndReset(comboIconRoot, iconItem, false, true);
		var w = comboIconAnchor.width;
		// Icons fill from the right: with a width of 500 and an icon width of 100, index 0 sits at
		// 400 and index 1 at 300.
		iconItem.transform.localPosition = new Vector3( w - (index + 1)*generalComboIconWidth ,0,0);

	}

	/// <summary>
	/// Plays the effect only on icons whose combo is in addList, using matching indices in
	/// currShowComboList and comboicons.
	/// </summary>
	IEnumerator ShowComboIconEffect(List<GeneralProxy.GeneralCombInfo> addList)
	{
		if(addList == null || addList.Count <= 0)
		{
			yield break;
		}
		for(int i=0;i<currShowComboList.Count;i++)
		{
			if(addList.Contains( currShowComboList[i]))
			{
				GameObject go =  comboicons[i];
				if (go != null) {
					GameObject effic =  go.transform.FindChild("ef_jiangjunzuhe_buff").gameObject;
					// Turning the effect off before turning it on restarts it even if it was
					// already active.
					effic.SetActive(false);
					effic.SetActive(true);		
				}

			}
		}
	}
	
#endregion

}
