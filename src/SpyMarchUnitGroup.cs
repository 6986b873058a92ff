/*
 * Rebuilds a row of SpyMarchUnit slots under unitsAnchor each time data is set. It destroys any
 * previous children first, then spaces the new slots xInterval apart starting at x 0. The
 * spy-report overload always makes defaultUnitCount slots, matched to generals by team position.
 * The alarm overload makes one slot per known general, sorted by team position, or the default
 * count of unknown slots.
 */
using proto_structs;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpyMarchUnitGroup : MonoBehaviour
{
	public GameObject unitTemplate;
	public GameObject unitsAnchor;

	public float xInterval = 190;
	public int defaultUnitCount = 5;

	public void SetData(proto_structs.MarchTeam team, bool unknown)
	{
		Utils.DestroyAllChildren(unitsAnchor);
		float curXPos = 0;
		
		// Slot i shows the general whose teamPosition equals i. Generals at positions at or beyond
		// defaultUnitCount are not shown, and positions without a general show as empty.
		for (int i = 0; i < defaultUnitCount; ++i)
		{
			GameObject currentObj = Instantiate(unitTemplate) as GameObject;
			Utils.AddChildAndReset(unitsAnchor, currentObj);
			currentObj.transform.localPosition = new UnityEngine.Vector3(0f, 4000f, 0f);

			if (unknown)
			{
				currentObj.GetComponent<SpyMarchUnit>().SetUnknown(true);
			}
			else
			{
				// find general with this position
				General gnr = null;
				if (team != null)
				{
					gnr = team.generalList.Find(g => g.teamPosition == i);
				}
				if (gnr != null)
				{
					currentObj.GetComponent<SpyMarchUnit>().SetData(gnr);
				}
				else
				{
					currentObj.GetComponent<SpyMarchUnit>().SetEmpty();
				}
			}
			// With the default 190 interval, slots sit at x 0, 190, 380, 570 and 760.
			currentObj.GetComponent<GUIAnchor>().Position = new UnityEngine.Vector2(curXPos, 0);
			curXPos += xInterval;

			currentObj.SetActive(true);
		}
	}

	public void SetData(proto_structs.MarchDetailInfo detail)
	{
		// A missing detail or march team makes all defaultUnitCount slots show as unknown.
		bool isUnknown = (detail == null) || (detail.marchTeam == null);
		Utils.DestroyAllChildren(unitsAnchor);
		float curXPos = 0;
		List<General> gnrs = null;
		if (!isUnknown)
		{
			gnrs = SortGenerals(detail.marchTeam.generalList);
		}

		// When known, the slot count equals the number of generals, so an empty general list draws
		// no slots.
		for (int i = 0; i < (isUnknown ? defaultUnitCount : gnrs.Count); ++i)
		{
			GameObject currentObj = Instantiate(unitTemplate) as GameObject;
			Utils.AddChildAndReset(unitsAnchor, currentObj);
			currentObj.transform.localPosition = new UnityEngine.Vector3(0f, 4000f, 0f);

			currentObj.GetComponent<SpyMarchUnit>().SetUnknown(isUnknown);
			if (!isUnknown)
			{
				currentObj.GetComponent<SpyMarchUnit>().SetData(gnrs[i]);
			}
			currentObj.GetComponent<GUIAnchor>().Position = new UnityEngine.Vector2(curXPos, 0);
			curXPos += xInterval;

			currentObj.SetActive(true);
		}
	}

	private List<General> SortGenerals(List<General> general_list)
	{
		// The list is copied before sorting so the caller's list keeps its order.
		List<General> sortedList = new List<General>(general_list);
		sortedList.Sort(new GeneralComparer());
		return sortedList;
	}
}

/// <summary>
/// Orders generals by ascending teamPosition.
/// </summary>
class GeneralComparer : IComparer<General>
{
	public int Compare(General x, General y)
	{
		General x1 = x;
		General y1 = y;

		return (x1.teamPosition - y1.teamPosition);
	}
}
