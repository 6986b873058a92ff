/*
 * Lays out one spied team as three child views: a unit group, a player panel and a resource panel.
 * Each SetData overload chooses which views show data and how much is revealed from the level
 * info. The attacker overload serves alarm details, the other serves spy reports for defenders and
 * reinforcements. Player icon clicks go from the player panel through OnPlayerIconClicked to
 * hdlOnPlayerIconClicked.
 */
using proto_structs;
using System;
using UnityEngine;

public class SpyMarchTeam : MonoBehaviour
{
	public SpyMarchUnitGroup unitGroup;
	public SpyPlayerInfo playerInfo;
	public SpyResourceInfo resourceInfo;

	public Action<string /* player Id */> hdlOnPlayerIconClicked;

	public float defenderUnitGroupPosY = -180;

	void Start()
	{
		// The player panel's clicks are wired here, so they reach hdlOnPlayerIconClicked only
		// after Start has run.
		playerInfo.hdlOnPlayerIconClicked = OnPlayerIconClicked;
		playerInfo.Init();
	}

	public void SetData(proto_structs.MarchInfo march, proto_structs.MarchDetailInfo detail, MarchProxy.AttackersAlarmLevelInfo levelInfo)
	{
		resourceInfo.gameObject.SetActive(false);

		// Passing null makes the group draw the default number of unknown slots instead of real
		// generals.
		unitGroup.SetData(levelInfo.showDetail ? detail : null);
		playerInfo.SetData(MarchProxy.SpyType.Attacker, march, detail, levelInfo);
	}

	/// <summary>
	/// Only Defender and Reinforce are handled; any other spy type changes nothing.
	/// </summary>
	public void SetData(MarchProxy.SpyType spyType, proto_structs.SpyReportContent content, MarchProxy.SpyLevelInfo levelInfo, int index = 0)
	{
		if (spyType == MarchProxy.SpyType.Defender)
		{
			resourceInfo.SetData(content, levelInfo);

			// The unit group's anchor is moved to defenderUnitGroupPosY, -180 by default, only in
			// the defender case.
			var pos = unitGroup.GetComponent<GUIAnchor>().Position;
			pos.y = defenderUnitGroupPosY;
			unitGroup.GetComponent<GUIAnchor>().Position = pos;
			unitGroup.SetData(content.def_team, !levelInfo.showDetail);

			playerInfo.SetData(spyType, content, levelInfo);
		}
		else if (spyType == MarchProxy.SpyType.Reinforce)
		{
			resourceInfo.gameObject.SetActive(false);

			// index picks the entry in reinforceTeams, so it must be within that list's range.
			unitGroup.SetData(content.reinforceTeams[index].team, !levelInfo.showReinforceDetail);
			playerInfo.SetData(spyType, content, levelInfo, index);
		}
	}

	private void OnPlayerIconClicked(string playerId)
	{
		if (hdlOnPlayerIconClicked != null)
		{
			hdlOnPlayerIconClicked(playerId);
		}
	}

}
