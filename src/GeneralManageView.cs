/*
 * Hosts the general management screen: a general grid, the selected general's details, a star row,
 * and toggles switching between info, enhancement, skill, reborn and combo pages. Init must run
 * first. It localizes labels, locks tabs by player level, instantiates the info and skills pages
 * under their anchors, and then reads skill points, which needs generalSkills to exist. The
 * enhancement and reborn pages are created later through their Load methods. Effect objects are
 * replayed by switching them off and on, and are all switched off again, with the star effects,
 * when the view is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeneralManageView : GUIView
{
	public GeneralItemGrid generalGrid;

	// general info
	public UILabel lblGeneralName;
	public UILabel lblGeneralLevel;
	public LoadTexture texGeneral;
	public UISprite sprGeneralQuality;
	public Action enterSkillHandler;

	// top right effect trigger
	public GameObject levelUpEffectTemplate;
	public GameObject evolveEffectTemplate;
	public GameObject enhanceEffectTemplate;
	public GameObject rebornEffectTemplate;

    // 3d model anchor 
    public GameObject generalDisplay;

    public GameObject spineRoot;

	public UIGrid starGrid;
	public UISprite recTroop;
	public UILabel lblNoGenerals;
	public UILabel lblNoGeneralContent;

	public GameObject gnrMgrSwapButtons;
	public UIToggle tglSkill;
	public UIToggle tglInfo;
	public UIToggle tglReborn;
	public UIToggle tglEnhance;
	public UIToggle tglCombo;

	// for locked state
	public UIButton btnEnhanceLock;
	public UIButton btnSkillLock;

	public UpgradeHintFlag levelUpHint;
	public UpgradeHintFlag enhanceHint;
	public UpgradeHintFlag skillHint;

    public GameObject generalInfoAnchor;
    public GameObject generalEnhancementAnchor;
    public GameObject generalSkillsAnchor;
	public GameObject generalRebornAnchor;
	public GameObject generalComboAnchor;

	public GeneralInfo generalInfo;
	public GeneralEnhancement generalEnhancement;
    public GeneralSkills generalSkills;
	public GeneralReborn generalReborn;
	public GeneralCombo generalCombo;

	public GameObject generalSkillsTemplate;
    public GameObject generalEnhancementTemplate;
    public GameObject generalInfoTemplate;
    public GameObject generalRebornTemplate;

	/// <summary>
	/// Filled by Init from the grid's item template, not set in the inspector.
	/// </summary>
	[HideInInspector]
	public Color[] qualityColors;

	/// <summary>
	/// isAnimReposition is true from ShowStarEffect until OnAnimFinish, and animStarTran is the
	/// star whose effect OnAnimFinish resets.
	/// </summary>
	private bool isAnimReposition = false;
	private Transform animStarTran = null;
	
	public Action UpdateCombHandle;

	public void Init()
	{
		lblNoGenerals.text = DI18n.T("dialog.general.no.general");
		lblNoGeneralContent.text = DI18n.T("dialog.general.no.select.general");
		InitSwapButtons ();
		LoadGeneralInfos();
		LoadGeneralSkills();
		// Must follow LoadGeneralSkills, since it dereferences generalSkills.
		UpdateGeneralSkillPoints();

        qualityColors = generalGrid.itemTemplate.GetComponent<GeneralItem>().qualityColor;
	}

	public void InitSwapButtons()
	{
		// init static nouns in sub pages
		InitStaticLabels();
		
		// set for enhancement
		uint userLevel = App.ProxyMgr.PlayerProxy.player.level;
		// A feature is locked while the player's level is below its function_unlock player_level,
		// for example level 9 against 10 stays locked.
		bool enhanceIslocked = (long)userLevel < App.GDSMgr.Getfunction_unlock("general_enhance").player_level;
		bool skillIslocked = (long)userLevel < App.GDSMgr.Getfunction_unlock("general_skill").player_level;
		
		// A locked tab's toggle is disabled, its lock button shown to explain the requirement, and
		// its upgrade hint hidden.
		tglEnhance.enabled = !enhanceIslocked;
		btnEnhanceLock.gameObject.SetActive(enhanceIslocked);
		enhanceHint.gameObject.SetActive(!enhanceIslocked);
		// Hints are evaluated later against whichever general generalInfo then holds, and report
		// false until a general with an id is loaded.
		enhanceHint.hdlActive = () => {
			if(generalInfo != null && generalInfo.generalVO != null && generalInfo.generalVO.id != null) {
				return UpgradeHintFunc.CanGeneralEnhanceOrEnvolve(generalInfo.generalVO.id);
			}
			return false;
		};

		// for skill
		tglSkill.enabled = !skillIslocked;
		btnSkillLock.gameObject.SetActive(skillIslocked);
		skillHint.gameObject.SetActive(!skillIslocked);
		skillHint.hdlActive = () => {
			if(generalInfo != null && generalInfo.generalVO != null && generalInfo.generalVO.id != null) {
				return UpgradeHintFunc.CanGenralSkillLevelUp(generalInfo.generalVO.id);
			}
			return false;
		};

		// for level up
		levelUpHint.hdlActive = () => {
			if(generalInfo != null && generalInfo.generalVO != null && generalInfo.generalVO.id != null) {
				return UpgradeHintFunc.CanGeneralLevelUp(generalInfo.generalVO.id);
			}
			return false;
		};
	}

	private void InitStaticLabels()
	{
		// GetComponentsInChildren without includeInactive skips labels on inactive children, so
		// those keep their text.
		var infoLabels = tglInfo.GetComponentsInChildren<UILabel>();
		foreach(var l in infoLabels){
			l.text = DI18n.T("button.upgrade");
		}

		var enhanceLabels = tglEnhance.GetComponentsInChildren<UILabel>();
		foreach(var l in enhanceLabels){
			l.text = DI18n.T("button.increase_star");
		}

		var skillLabels = tglSkill.GetComponentsInChildren<UILabel>();
		foreach(var l in skillLabels){
			l.text = DI18n.T("button.skill");
		}
		
		var rebornLabels = tglReborn.GetComponentsInChildren<UILabel>();
		foreach(var l in rebornLabels){
			l.text = DI18n.T("button.reborn");
		}
		
		var comboLabels = tglCombo.GetComponentsInChildren<UILabel>();
		foreach(var l in comboLabels){
			l.text = DI18n.T("button.combo");
		}
	}

	private void LoadGeneralSkills()
	{
		// Each page prefab is added under its own anchor, with a y of -5000 passed as its
		// position.
		var go = Utils.AddPrefab(generalSkillsTemplate, generalSkillsAnchor, new Vector3(0f, -5000f, 0f));
		generalSkills = go.GetComponent<GeneralSkills>();
	}

	public void LoadGeneralEnhancement( Action callback )
	{
        var go = Utils.AddPrefab(generalEnhancementTemplate, generalEnhancementAnchor, new Vector3(0f, -5000f, 0f));
		generalEnhancement = go.GetComponent<GeneralEnhancement>();
		// The callback runs synchronously, after generalEnhancement is assigned, so the caller can
		// use it at once.
		callback();
	}

	private void LoadGeneralInfos()
	{
        var go = Utils.AddPrefab(generalInfoTemplate, generalInfoAnchor, new Vector3(0f, -5000f, 0f));
        generalInfo = go.GetComponent<GeneralInfo>();
	}
    
    public void LoadGeneralReborn( Action callback )
	{
        var go = Utils.AddPrefab(generalRebornTemplate, generalRebornAnchor, new Vector3(0f, -5000f, 0f));
		generalReborn = go.GetComponent<GeneralReborn>();
		callback();
	}

	/// <summary>
	/// Updates the general skill points.
	/// </summary>
	public void UpdateGeneralSkillPoints()
	{
        // Both the point count and the countdown take the current pool capacity; the countdown is
        // the next spawn time minus server time, in milliseconds.
        int currentCapacity = GameUtils.GetSkillPointPoolCapacity();
		bool isMax  = generalSkills.generalSkillPoints.SetSkillPoints(App.ProxyMgr.PlayerProxy.GetCurrentSkillPoint(currentCapacity), currentCapacity);
        generalSkills.generalSkillPoints.SetSkillPointCountDown(App.ProxyMgr.PlayerProxy.NextSkillPointSpawnTimeMS(currentCapacity) - App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS, currentCapacity);
	}

	public void OnToggleValueChanged()
	{
		// Only the skill and combo tabs react; if both were on, the skill branch wins.
		if (tglSkill.value && enterSkillHandler != null)
		{
			enterSkillHandler();
		}
		else if (tglCombo.value && UpdateCombHandle != null)
		{
			// The combo page is activated before its handler so the handler finds it active.
			generalComboAnchor.SetActive(true);
			UpdateCombHandle();
		}
	}

	/// <summary>
	/// Plays the level up effect.
	/// </summary>
	public void PlayLevelUpEffect() {
		// Switching off and back on restarts components that begin on enable, even if the effect
		// is still showing.
		levelUpEffectTemplate.SetActive(false);
		levelUpEffectTemplate.SetActive(true);
	}

	/// <summary>
	/// Plays the evolve effect.
	/// </summary>
	public void PlayEvolveEffect() {
		evolveEffectTemplate.SetActive(false);
		evolveEffectTemplate.SetActive(true);
	}

	public void PlayEnhanceEffect() {
		enhanceEffectTemplate.SetActive(false);
		enhanceEffectTemplate.SetActive(true);
	}

	/// <summary>
	/// Plays the reborn effect.
	/// </summary>
	public void PlayRebornEffect() {
		rebornEffectTemplate.SetActive(false);
		rebornEffectTemplate.SetActive(true);
	}

    private void OnDisable()
    {
		// Every effect and every star's animator and flash are reset, so nothing resumes mid-play
		// when the view is shown again.
		levelUpEffectTemplate.SetActive(false);
		evolveEffectTemplate.SetActive(false);
		rebornEffectTemplate.SetActive(false);
		enhanceEffectTemplate.SetActive(false);
		for (int i=0; i < starGrid.transform.childCount; i++)
		{
			ResetEffect(starGrid.transform.GetChild(i));
		}
    }

	/// <summary>
	/// Example: five star children and count 3 leave the first three active and hide two; a count
	/// of zero or less hides all, and a count above five shows all.
	/// </summary>
	public void ShowStars(int count, bool showNewStarAnim = false)
	{
		List<Transform> stars = new List<Transform>();
		for (int i = 0; i < starGrid.transform.childCount; i++)
		{
			stars.Add(starGrid.transform.GetChild(i));
		}
		
		for (int i = 1; i <= stars.Count; i++)
		{
			stars[i-1].gameObject.SetActive(i <= count);
		}
		// Asks the grid to lay out its children again after the active set changed.
		starGrid.repositionNow = true;
	}
	
	public void OnBtnEnhanceLockClicked()
	{
		var paramDict = new Dictionary<string, object>();
		// The message uses the same unlock level that InitSwapButtons compares against.
		paramDict.Add("player_level", App.GDSMgr.Getfunction_unlock("general_enhance").player_level);
		string dialogMsg = DI18n.T("popup.general_enhance.unlock_level", paramDict);
		
		App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, dialogMsg, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
	}
	
	public void OnBtnSkillLockClicked()
	{
		var paramDict = new Dictionary<string, object>();
		paramDict.Add("player_level", App.GDSMgr.Getfunction_unlock("general_skill").player_level);
		string dialogMsg = DI18n.T("popup.general_skill.unlock_level", paramDict);
		
		App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, dialogMsg, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
	}

	private void ShowStarEffect(Transform starTran)
	{
		// Enables the animator and toggles the star and its flash child to restart them, then
		// schedules OnAnimFinish one second later through Invoke.
		this.isAnimReposition = true;
		Transform trFlash = starTran.FindChild("EF_ani_xingxing");
		Animator anim = starTran.GetComponent<Animator>();
		GameObject go = starTran.gameObject;
		
		if (anim != null) {
			anim.enabled = true;
			go.SetActive(false);
			go.SetActive(true);
		}
		
		if (trFlash != null)
		{
			trFlash.gameObject.SetActive(false);
			trFlash.gameObject.SetActive(true);
		}
		
		this.animStarTran = starTran;
		this.Invoke("OnAnimFinish", 1);
	}
	
	private void ResetEffect(Transform starTran)
	{
		// Hides the flash and stops the animator, leaving the star's own active state unchanged.
		Transform trFlash = starTran.FindChild("EF_ani_xingxing");
		Animator anim = starTran.GetComponent<Animator>();
		
		if (trFlash != null)
		{
			trFlash.gameObject.SetActive(false);
		}
		
		if (anim != null) {
			anim.enabled = false;
		}
	}
	
	private void OnAnimFinish()
	{
		// Clears the effect, lays the grid out again and drops the stored star.
		if (this.animStarTran != null) {
			ResetEffect(this.animStarTran);
		}
		this.starGrid.repositionNow = true;
		this.isAnimReposition = false;
		this.animStarTran = null;
	}
	
	public void UpdateComboInfo(List<GeneralProxy.GeneralCombInfo> data)
	{
		// Combo data is applied only while the combo tab is selected.
		if (tglCombo.value)
		{
			generalCombo.SetData(data);
		}
	}
}
