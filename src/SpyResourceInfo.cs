/*
 * Builds the resource row of a spy report: one SpyResourceUnit each for food, wood and silver,
 * placed left to right. The level info decides whether hijackable amounts are hidden and whether
 * silver is shown exactly. For a report whose typ is 1, the available column and its title are
 * hidden.
 */
using proto_structs;
using UnityEngine;

public class SpyResourceInfo : MonoBehaviour
{
	public UILabel lblTitleInCity;
	public UILabel lblTitleAvailable;
	public GameObject spyResUnitTemplate;
	public GameObject goContent;

	public float xInterval = 285;
	public float xOffset = 180;

	void Start()
	{
		InitString();
	}

	void InitString()
	{
		lblTitleInCity.text = DI18n.T("report.spy.own_resources");
		lblTitleAvailable.text = DI18n.T("report.spy.rob_resources");
	}

	public void SetData(proto_structs.SpyReportContent content, MarchProxy.SpyLevelInfo levelInfo)
	{
		Utils.DestroyAllChildren(goContent);
		// isResource is true only when typ is 1; it hides the available amounts in each unit and
		// the available title.
		bool isResource = content.typ == 1;
		float curXOffset = xOffset;

		// Food and wood are always shown exactly; silver is exact only with showSilver. With the
		// defaults the three units sit at x 180, 465 and 750.
		AddUnit(curXOffset, "item_less_food", content.food, content.food_can_hijack, !levelInfo.showAvailable, true, isResource);
		curXOffset += xInterval;
		AddUnit(curXOffset, "item_less_wood", content.wood, content.wood_can_hijack, !levelInfo.showAvailable, true, isResource);
		curXOffset += xInterval;
		AddUnit(curXOffset, "item_less_silver", content.silver, content.silver_can_hijack, !levelInfo.showAvailable, levelInfo.showSilver, isResource);

		lblTitleAvailable.gameObject.SetActive(!isResource);

		GetComponent<GUIAnchor>().SetDirty();
		GetComponent<GUIAnchor>().ForceUpdateLayouts(true);
	}

	/// <summary>
	/// Adds one unit under goContent at the given x. Callers must clear goContent first, as SetData
	/// does.
	/// </summary>
	public void AddUnit(float xOffset, string iconName, ulong inCity, ulong available, bool unknown, bool exact, bool isResource)
	{
		var go = GameObject.Instantiate(spyResUnitTemplate) as GameObject;
		Utils.AddChildAndReset(goContent, go);
        go.GetComponent<SpyResourceUnit>().SetData(iconName, inCity, available, unknown, exact, isResource);
        go.GetComponent<GUIAnchor>().Position = new UnityEngine.Vector2(xOffset, 0);
		go.SetActive(true);
	}
}
