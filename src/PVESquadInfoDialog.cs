/*
 * Shows the PVE squad screen: five slots for the player's team and five for the enemy, each with a
 * buff marker, plus team power labels, the attack button with its explanation or cost, and the
 * sweep controls. Init must run first, because it creates every slot and buff marker that the
 * other methods index into. SetTeam and ClearTeams fill or empty one side, and the highlight and
 * effect methods act only on the player's side. The sweep methods switch between hidden, locked
 * and available states, and button clicks are forwarded through hdlBtnAttackClicked and
 * hdlBtnSweepClicked.
 */
using System;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

/// <summary>
/// A marker over one squad slot that shows at most one of an up-buff icon or a debuff icon.
/// </summary>
public class PVESquadInfoBuff : MonoBehaviour
{
    public GameObject objUpBuff;
    public GameObject objDebuff;

    public void HideAll()
    {
        Utils.SetActive(objUpBuff, false);
        Utils.SetActive(objDebuff, false);
    }

    /// <summary>
    /// Shows exactly one of the two icons: the up-buff when true, the debuff otherwise.
    /// </summary>
    public void Show(bool isUpBuff)
    {
        Utils.SetActive(objUpBuff, isUpBuff);
        Utils.SetActive(objDebuff, !isUpBuff);
    }
}

public class PVESquadInfoDialog : GUIDialog
{
	/// <summary>
	/// The number of slots per side; Init creates this many and expects children named squadUnit1
	/// through squadUnit5 under each side's root.
	/// </summary>
	private const int SQUAD_UNIT_COUNT = 5;

    public UIButton btnAttack;
    public UILabel lblAttack;
    public UILabel lblAttackExplanation;
    public GameObject objAttackConsume;
    public UILabel lblMarchTime;
    public UILabel lblEnergy;

    public UIButton btnSweep;
    public UILabel lblSweep;
    public GameObject objSweepLimited;
    public UILabel lblSweepVipOpenLevel;
    public UISprite sprSweepVipOpenLevel;
    public UILabel lblSweepLimited;
    public GameObject objSweepDetailInfo;
    public UILabel lblSweepOwnReel;
    public UILabel lblSweepOwnReelCount;
    public GameObject objSweepConsume;
    public UILabel lblSweepEnergyConsume;
    public UILabel lblSweepReelConsume;

    public UILabel lblMyFixPower;
    public UILabel lblMyPower;
    public UILabel lblPvePower; // “挑战 怪物的战力”
    public UILabel lblPveFixPower;

    public Transform mSquadUnits;
    public Transform eSquadUnits;

    public UIPanel marchingHint;
    public UILabel lblMarchingHint;

	public float buffEffectTime = 2f;
    public GameObject troopsRelation;
    public GameObject upgradBuffEffectPrefab;
    public GameObject reduceBuffEffectPrefab;
    public GameObject squadUnitPrefab;
    public PVESquadInfoBuff squadBuffTemplate;

    List<SquadUnit> mSquadUnitList;
    List<SquadUnit> eSquadUnitList;
    public List<PVESquadInfoBuff> mBuffs;
    public List<PVESquadInfoBuff> eBuffs;

    /// <summary>
    /// The slot indices HighlightSquadArea may select; by default, all five.
    /// </summary>
    public HashSet<int> hightLightableSquadAreaIndices = new HashSet<int> { 0, 1, 2, 3, 4 };
    public Action hdlBtnAttackClicked;
    public Action hdlBtnSweepClicked;

    public void Init()
    {
        mSquadUnitList = new List<SquadUnit>(SQUAD_UNIT_COUNT);
        eSquadUnitList = new List<SquadUnit>(SQUAD_UNIT_COUNT);
        mBuffs = new List<PVESquadInfoBuff>();
        eBuffs = new List<PVESquadInfoBuff>();

        GameObject squadUnit;
        SquadUnit squadUnitScript;
        GameObject squadUnitSpawnPos;
        // The loop counts from 1 to match the child names, while each unit's position is i - 1,
        // giving positions 0 to 4, which SetTeam indexes by.
        for (int i = 1; i <= SQUAD_UNIT_COUNT; i++)
        {
            squadUnit = UnityEngine.Object.Instantiate(squadUnitPrefab) as GameObject;
            squadUnitSpawnPos = mSquadUnits.FindChild("squadUnit" + i).gameObject;

            PVESquadInfoBuff squadBuff = UnityEngine.Object.Instantiate(squadBuffTemplate).GetComponent<PVESquadInfoBuff>();
            Utils.SetActive(squadBuff.gameObject, true);
            mBuffs.Add(squadBuff);
            // The marker and the unit share one spawn point; both are reset to it, and the unit is
            // then tilted 35 degrees.
            Utils.AddChildAndReset(squadUnitSpawnPos, squadBuff.gameObject);
            Utils.AddChildAndReset(squadUnitSpawnPos, squadUnit);
            squadUnit.transform.localRotation = Quaternion.Euler(0, 0, 35);
            squadUnitScript = squadUnit.GetComponent<SquadUnit>();
            squadUnitScript.SetHeadDragleable();

            // Only the player's slots are registered for general drag and drop and get a tutorial
            // trigger named after the slot; enemy slots get neither.
            App.GUIMgr.AddDropable(DragDropController.DragType.Generals, squadUnitScript);
            App.GUIMgr.AddDraggable(DragDropController.DragType.Generals, squadUnitScript);
            squadUnitScript.name = "squadUnit" + i;
            FTEMask.AddTrigger(squadUnitScript.name, squadUnitScript.gameObject);
            
            mSquadUnitList.Add(squadUnitScript);
            squadUnitScript.position = (uint)(i - 1);
            // Every slot starts empty, and ResetBuffs after the loop hides all ten markers.
            squadUnitScript.SetCurState(SquadUnit.SquadUnitState.EMPTY, null, null, 0, false, 0);
            
            squadUnit = UnityEngine.Object.Instantiate(squadUnitPrefab) as GameObject;
            squadUnitSpawnPos = eSquadUnits.FindChild("squadUnit" + i).gameObject;

            PVESquadInfoBuff squadBuff2 = UnityEngine.Object.Instantiate(squadBuffTemplate).GetComponent<PVESquadInfoBuff>();
            Utils.SetActive(squadBuff2.gameObject, true);
            eBuffs.Add(squadBuff2);
            Utils.AddChildAndReset(squadUnitSpawnPos, squadBuff2.gameObject);
            Utils.AddChildAndReset(squadUnitSpawnPos, squadUnit);
            squadUnit.transform.localRotation = Quaternion.Euler(0, 0, 35);
            squadUnitScript = squadUnit.GetComponent<SquadUnit>();
            eSquadUnitList.Add(squadUnitScript);
            squadUnitScript.position = (uint)(i - 1);
            squadUnitScript.SetCurState(SquadUnit.SquadUnitState.EMPTY, null, null, 0, false, 0);
        }

        ResetBuffs();

        lblMyFixPower.text = DI18n.T("common.team_power");
        lblPveFixPower.text = DI18n.T("dialog.pve_squad.power");
        lblAttack.text = DI18n.T("common.attack");
        lblMarchingHint.text = DI18n.T("errors.marchteam_can_not_be_edited");

        lblSweepOwnReel.text = DI18n.T("dialog.sweep.own_ticket");
        lblSweep.text = DI18n.T("button.sweep");
        lblSweepLimited.text = DI18n.T("dialog.sweep.unlock");

        lblEnergy.text = PlayerProxy.EnergyCostPVE.ToString();
        lblSweepEnergyConsume.text = PlayerProxy.EnergyCostPVE.ToString();
        // A sweep consumes one reel and the same energy as an attack.
        lblSweepReelConsume.text = 1.ToString();

        // An empty string hides the march time label until a caller sets one.
        SetMarchTime(string.Empty);
        FTEMask.AddTrigger("PveSpaceInfoDialogAttackButton", btnAttack.gameObject,2);
        FTEMask.AddTrigger("PveSpaceInfoDialogArmRelation", troopsRelation.gameObject);
    }

    public void SetTeam(MarchTeam team, bool isMine)
    {
        // A null team only zeroes that side's power label; its slots keep whatever they were
        // showing.
        if (team == null)
        {
            if(isMine)
                lblMyPower.text = "0";
            else
                lblPvePower.text = "0";
            return;
        }

        List<SquadUnit> targetList = isMine ? mSquadUnitList : eSquadUnitList;
        if (team.generalList != null)
        {
            foreach (General general in team.generalList)
            {
                // general.teamPosition indexes the slot list directly, so it must lie between 0
                // and 4.
                targetList[general.teamPosition].PutGeneralInSquadUnit(general, !isMine);
				// Enemy generals get a different hue style and a red flag background on their
				// head.
				if (!isMine) {
					targetList[general.teamPosition].SetColorStype(V2.BattleConfig.sharedInstance.dstHUE_GERRN);
					targetList[general.teamPosition].GetComponentInChildren<GeneralHeadInBattle>().sprBg.color = GeneralHeadInBattle.flagColorRed;
				}
            }
        }

        if(isMine)
            lblMyPower.text = team.power.ToString();
        else
            lblPvePower.text = team.power.ToString();
    }

    public void ClearTeams(bool isMine)
    {
        List<SquadUnit> targetList = isMine ? mSquadUnitList : eSquadUnitList;
        foreach (SquadUnit squadUnit in targetList)
        {
            squadUnit.SetCurState(SquadUnit.SquadUnitState.EMPTY, null, null, 0, false, 0);
        }

        // ResetBuffs hides the markers on both sides, even though only one side's slots are
        // emptied.
        ResetBuffs();
    }

    public void HighlightSquadArea()
    {
        // Selects the player slots whose index is in the highlight set, while
        // CancelHighlightSquadArea below clears all five regardless of the set.
        for (int i = 0; i < mSquadUnitList.Count; i++)
        {
            if (hightLightableSquadAreaIndices.Contains(i))
            {
                mSquadUnitList[i].Select();
            }
        }
    }

    public void CancelHighlightSquadArea()
    {
        for (int i = 0; i < mSquadUnitList.Count; i++)
        {
            mSquadUnitList[i].CancelSelect();
        }
    }

    public void ResetBuffs()
    {
        foreach (var squadInfoBuff in mBuffs)
        {
            squadInfoBuff.HideAll();
        }

        foreach (var squadInfoBuff in eBuffs)
        {
            squadInfoBuff.HideAll();
        }
    }

    public void SetBuffEffect(int teamPos, GameObject effGo)
    {
        // Buff effects apply only to the player's slots and are shown for buffEffectTime.
        mSquadUnitList[teamPos].ShowEffect(effGo, buffEffectTime);
    }

    public void RemoveBuffEffect(int teamPos)
    {
        mSquadUnitList[teamPos].RemoveEffect();
    }

    public void SetCanAttack(bool canAttack, string explanation)
    {
        // When attack is blocked, the button is disabled, the explanation replaces the cost and
        // its text is set; when attack is allowed, the old explanation text stays in the hidden
        // label.
        btnAttack.isEnabled = canAttack;
        Utils.SetActive(lblAttackExplanation.gameObject, !canAttack);
        Utils.SetActive(objAttackConsume, canAttack);
        if(!canAttack)
            lblAttackExplanation.text = explanation;
    }

    public void SetMarchTime(string timeStr)
    {
        lblMarchTime.text = timeStr;
        Utils.SetActive(lblMarchTime.gameObject, !string.IsNullOrEmpty(timeStr));
    }

    #region Sweep
    public void SetSweepHide()
    {
        Utils.SetActive(btnSweep.gameObject, false);
        Utils.SetActive(objSweepDetailInfo, false);
        Utils.SetActive(objSweepLimited.gameObject, false);
    }

    /// <summary>
    /// In the locked state the button shows but is disabled, and the required VIP level and its
    /// icon from the VIP table are displayed.
    /// </summary>
    public void SetSweepLimited(int openVipLevel)
    {
        Utils.SetActive(btnSweep.gameObject, true);
        Utils.SetActive(objSweepDetailInfo, false);
        Utils.SetActive(objSweepConsume, false);
        Utils.SetActive(objSweepLimited, true);

        btnSweep.isEnabled = false;

        lblSweepVipOpenLevel.text = openVipLevel.ToString();
        GDSKit.vip vipInfo = App.ProxyMgr.VIPProxy.GetGds(openVipLevel);
        sprSweepVipOpenLevel.spriteName = vipInfo.vip_icon;
    }

    /// <summary>
    /// In the available state the button is enabled, and the cost and the count of owned reels are
    /// shown.
    /// </summary>
    public void SetSweepInfo(int sweepReelCount)
    {
        Utils.SetActive(btnSweep.gameObject, true);
        Utils.SetActive(objSweepDetailInfo, true);
        Utils.SetActive(objSweepConsume, true);
        Utils.SetActive(objSweepLimited, false);

        btnSweep.isEnabled = true;

        lblSweepOwnReelCount.text = sweepReelCount.ToString();
    }
    #endregion

    public void OnAttackBtnClicked()
    {
        if (hdlBtnAttackClicked != null)
            hdlBtnAttackClicked();
    }

    public void OnSweepBtnClicked()
    {
        if (hdlBtnSweepClicked != null)
            hdlBtnSweepClicked();
    }
}
