/*
 * Fills a general's stat panel with five named values, a vertical stack of skill entries and a
 * how-to-get text placed under the skills, and can also wire press tips to the stat rows. SetData
 * does the layout, and GetHeight then reports the height reached by the source label, so it only
 * has meaning after SetData. Pressing a stat row fades in a tip for that row, and releasing fades
 * it out.
 */
using UnityEngine;
using System;
using System.Linq;
using proto_structs;
using System.Collections.Generic;


public class GeneralDetailAttribute : MonoBehaviour
{
    public UIGrid properties;
    public UIGrid values;
    public UIGrid skills;

    public UILabel generalSource;
	public UILabel lbprop0;
	public UILabel lbprop1;
	public UILabel lbprop2;
	public UILabel lbprop3;
    public UILabel lbprop4;
    public UILabel lbvalue0;
    public UILabel lbvalue1;
    public UILabel lbvalue2;
    public UILabel lbvalue3;
    public UILabel lbvalue4;

    public GameObject skillItemTemplate;

    public List<GameObject> propColliders;

    public UIPanel tipPnl;
    public UILabel tipLb;
    public UISprite tipBg;
    public Transform propTipTran;

    /// <summary>
    /// Tip y for the row above index 0; each row index moves the tip down by 35.
    /// </summary>
    float tipStartY = -10f;

    /// <summary>
    /// Tip text keys in stat order (attack, life, defense, leadership, growth rate), indexed by
    /// collider position.
    /// </summary>
    List<string> propTipKeys;

    public void SetData(General ge, GeneralProxy.GeneralFinalInfo generalFinalInfo, bool setTip = false)
    {	
        string generalName = generalFinalInfo.name.ToLower();
        generalSource.text = DI18n.T("general."+ generalName +".how_to_get");
			
		//set general propertity
		lbprop0.text = DI18n.T("common.attack");
		lbvalue0.text = generalFinalInfo.GetFinalAttack(ge.level, ge.enhanseTimes, ge.evolveTimes).ToString();
		lbprop1.text = DI18n.T("common.life");
		lbvalue1.text = generalFinalInfo.GetFinalLife(ge.level, ge.enhanseTimes, ge.evolveTimes).ToString();
		lbprop2.text = DI18n.T("common.defense");
		lbvalue2.text = generalFinalInfo.GetFinalDefence(ge.level, ge.enhanseTimes, ge.evolveTimes).ToString();
		lbprop3.text = DI18n.T("common.leadership");
        // A positive stored final leadership is shown as is; otherwise leadership is computed from
        // the level, enhance and evolve counts.
        if (ge.finalLeaderShip > 0)
        {
            lbvalue3.text = ge.finalLeaderShip.ToString();
        }
        else
        {
            lbvalue3.text = generalFinalInfo.GetFinalLeadership(ge.level, ge.enhanseTimes, ge.evolveTimes).ToString();
        }
		lbprop4.text = DI18n.T("common.growrate");
        lbvalue4.text = generalFinalInfo.GetFinalEnhance(ge.level, ge.enhanseTimes, ge.evolveTimes).ToString();

        //set general skill
        Utils.DestroyAllChildren(skills);
        skills.sorting = UIGrid.Sorting.Vertical;
        // Skill entries stack downward from y 0, each moved down by the height the previous
        // SkillItem reported after its SetData.
        float currY = 0;
        for (int i = 0; i < generalFinalInfo.skills.Count; i++)
        {
            SkillFinalInfo skill = generalFinalInfo.GetSkillFinalInfo(i, ge.SkillLevel(i));
            // The unlock level comes from the skill entry whose skill_position equals i; the skill
            // counts as unlocked once evolveTimes reaches that level.
            int skillUnlockLevel = generalFinalInfo.skills.Find(
                                        skl => skl.skill_position == i).skill_unlock_level;
			bool isUnlocked = ge.evolveTimes >= skillUnlockLevel;
            GameObject pieceItem = (GameObject)GameObject.Instantiate(skillItemTemplate);
            pieceItem.SetActive(true);
            skills.gameObject.AddChildAndReset(pieceItem, true, true);
            var skillItemScript = pieceItem.GetComponent<SkillItem>();
            skillItemScript.SetData(skill, isUnlocked);
            pieceItem.transform.SetLocalY(currY);
            currY -= skillItemScript.GetHeight();
        }

        // Total height of the skill stack, since currY ended at minus the sum of the item heights.
        float skillHeight = Mathf.Abs(currY);

        //set source
        float posY = this.skills.transform.localPosition.y - skillHeight ;
        var sourceTf = this.generalSource.transform;
        float posX = sourceTf.localPosition.x;
        // The source label sits 20 units below the bottom of the skill list.
        sourceTf.localPosition = new Vector3(posX, posY - 20);
        if (setTip)
        {
            InitPropTip();
        }
    }

    public float GetHeight()
    {
        // Absolute value of the source label's y minus its height, so it depends on the position
        // SetData gave the label.
        return Mathf.Abs(this.generalSource.transform.localPosition.y - this.generalSource.height);
    }

    void InitPropTip()
    {
        // Without colliders, no listeners are set and no keys are built.
        if (propColliders == null || propColliders.Count <= 0)
        {
            return;
        }

        if (propTipKeys == null)
        {
            propTipKeys = new List<string>();
            propTipKeys.Add("hints.general.attack");
            propTipKeys.Add("hints.general.hp");
            propTipKeys.Add("hints.general.defense");
            propTipKeys.Add("hints.general.leadership");
            propTipKeys.Add("hints.general.growrate");
        }

        // Each collider carries its index as the listener parameter, which OnPress uses to pick
        // the key and the tip row. Assigning onPress, rather than adding to it, keeps repeated
        // SetData calls from stacking handlers.
        for (int i = 0; i < propColliders.Count; i++)
        {
            var comp = UIEventListener.Get(propColliders[i]);
            comp.parameter = i;
            comp.onPress = OnPress;
        }
    }

    void OnPress(GameObject go, bool ispressed)
    {
        if (ispressed)
        {
            int i = (int)UIEventListener.Get(go).parameter;
            // Indexes past the end of the key list show nothing.
            if (i >= propTipKeys.Count)
            {
                return;
            }
            // Stopping running fades first keeps an earlier fade-out from fighting this fade-in.
            Go.killAllTweensWithTarget(tipPnl);
            SetTipText(DI18n.T(propTipKeys[i]));
            // Example: index 2 gives -10 - 3 * 35 = -115.
            float tipY = tipStartY - (i + 1) * 35;
            propTipTran.localPosition = new Vector3(propTipTran.localPosition.x, tipY, 0);
            Go.to(tipPnl, 0.4f, new GoTweenConfig().floatProp("alpha", 1));
        }
        else
        {
            Go.killAllTweensWithTarget(tipPnl);
            Go.to(tipPnl, 0.4f, new GoTweenConfig().floatProp("alpha", 0));
        }
    }

    void SetTipText(string text)
    {
        if (tipLb == null)
        {
            return;
        }

        tipLb.text = text;
        if (tipBg != null)
        {
            // The background height follows the label's height after the new text is set, plus 40.
            tipBg.height = tipLb.height + 40;
        }
    }

}
