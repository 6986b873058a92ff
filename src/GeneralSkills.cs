/*
 * Builds the skill list of one general and plays unlock effects on its rows. SetData stores the
 * general and calls RefreshUI, which makes one SkillFinalInfo per skill slot from that slot's
 * current level and hands them to generalSkillList. Unlocked skill indices are queued and played
 * only on rows currently shown; the rest wait for a later call or OnEnable.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralSkills : MonoBehaviour
{
	public GeneralSkillPoints generalSkillPoints;
	public GeneralSkillList generalSkillList;
	public int yInterval = 10; // Y interval of gameobject


    GeneralProxy.GeneralFinalInfo _generalInfo;
    proto_structs.General _general;
    List<uint> unlockedSkills = new List<uint>();

    public void SetData(GeneralProxy.GeneralFinalInfo generalInfo, proto_structs.General vo)
    {
        _generalInfo = generalInfo;
        _general = vo;
		RefreshUI();
    }

	public void RefreshUI()
    {
		// Nothing happens until SetData has supplied both the info and the general.
		if (_generalInfo == null || _general == null)
			return;

        var skillItems = new List<SkillFinalInfo>();
        for (int j = 0; j < _generalInfo.skills.Count; j++)
        {
			skillItems.Add(_generalInfo.GetSkillFinalInfo((int)j, _general.SkillLevel(j)));
        }
        generalSkillList.SetData(skillItems, _generalInfo, _general);
    }

    public void PlayUnlockEffect(List<uint> skills)
    {
        unlockedSkills.AddRange(skills);
        TryToPlayUnlockEffect();
    }

    void TryToPlayUnlockEffect()
    {
        var unlockPlayed = new List<uint>();
        // Each queued index is played once; played ones are collected and removed after the loop,
        // because a List cannot change while foreach runs over it.
        foreach (var unlockSkill in unlockedSkills)
        {
            var skillItem = generalSkillList.GetItem((int)unlockSkill);
            if (skillItem != null)
            {
                skillItem.PlayUnlockEffect();
                unlockPlayed.Add(unlockSkill);
            }
        }
        foreach (var skill in unlockPlayed)
        {
            unlockedSkills.Remove(skill);
        }
    }

    public void OnEnable() {
        TryToPlayUnlockEffect();
    }
}
