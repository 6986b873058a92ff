/*
 * Fills one skill row: icon, localized name, level, and a description whose placeholders hold
 * colored effect or buff values, all greyed when the skill is locked. It then sizes its anchor to
 * fit the description, never below minHeight, and GetHeight returns that size so callers can stack
 * rows.
 */
using UnityEngine;

public class SkillItem : MonoBehaviour
{

    public Color colorLocked;
    public Color colorValueUnlocked;
    public Color colorDescUnlocked;
    public UISprite skillIcon;
    public UILabel skillName;
    public UILabel skillDesc;
    public UILabel skillLevel;
    public UIAtlas grayAtlas;
    public GUIAnchor itemAnchor;
    public float minHeight = 135;
    public float bottomGap = 10;

    /// <summary>
    /// Height last applied; 135 until SetData runs.
    /// </summary>
    private float currHeight = 135;

    public void SetData(SkillFinalInfo skill, bool isUnlock)
    {
        skillIcon.spriteName = skill.skillIcon;
        skillName.text = DI18n.T("general_skill."+ skill.skillName + ".name");
        skillLevel.text = "Lv " + skill.level;
        if (!isUnlock)
        {
            skillName.color = colorLocked;
            skillLevel.color = colorLocked;
            skillIcon.atlas = grayAtlas;
            skillLevel.gameObject.SetActive(false);
        }
        // Effect values take priority over buffs; placeholders are named skill_value,
        // skill_value2, skill_value3 and so on.
        if (skill.effectInfoList !=null)
        {
			int cnt = skill.effectInfoList.Count;
			var tupples = new Tupple<string, string, Color>[cnt];
			for (int i=0;i<cnt;i++) 
			{
				// Percent values are multiplied by 100 and printed in fixed-point format, so 0.25
				// shows as 25.00 with the usual two decimals.
				float n = skill.effectInfoList[i].valueType == SkillFinalInfoDef.ValueType.PERCENT ? 100 : 1;
				tupples[i] = new Tupple<string, string, Color>("skill_value"+(i==0?"":(i+1).ToString()), string.Format("{0:F}", skill.effectInfoList[i].value * n), isUnlock?colorValueUnlocked:colorLocked);
			}
			skillDesc.text = Utils.DI18N_NGUIStringWithColors("general_skill."+skill.skillName.ToLower()+".desc", isUnlock? colorDescUnlocked: colorLocked, tupples);
        }
        else if(skill.buffInfoList != null)
        {
			int cnt = skill.buffInfoList.Count;
			var tupples = new Tupple<string, string, Color>[cnt];
			for (int i=0;i<cnt;i++) 
			{
				// Buff values are always treated as fractions and multiplied by 100.
				tupples[i] = new Tupple<string, string, Color>("buff_value"+(i==0?"":(i+1).ToString()), string.Format("{0:F}", skill.buffInfoList[i].buffValue * 100), isUnlock?colorValueUnlocked:colorLocked);
			}
			skillDesc.text = Utils.DI18N_NGUIStringWithColors("general_skill."+skill.skillName.ToLower()+".desc", isUnlock? colorDescUnlocked: colorLocked, tupples);
        }

        Vector3 pos = skillDesc.transform.localPosition;
        // The height runs from the item origin down to the description's bottom plus bottomGap. A
        // description at y -40 with height 60 and a gap of 10 gives 110, which is raised to
        // minHeight 135.
        float currHeight = Mathf.Abs(pos.y - skillDesc.height - bottomGap);
        if (currHeight <= minHeight)
        {
            this.currHeight = minHeight;
        }else if (currHeight > minHeight )
        {
            this.currHeight = currHeight;
        }
        // The anchor is laid out again only when the height changes, avoiding layout work for rows
        // of equal size.
        if (itemAnchor.Height != this.currHeight)
        {
            itemAnchor.Height = this.currHeight;
            itemAnchor.SetDirty();
            itemAnchor.ForceUpdateLayouts(false);
            itemAnchor.UpdateToAnchor();
        }
    }

    public float GetHeight()
    {
        return currHeight;
    }
}
