/*
 * Displays a PVE tile's details and offers attack and bookmark entries whose handlers are set from
 * outside, such as by MapPVESpaceInfoMediator. SetData fills labels from the coordinate text, the
 * name key, the enemy power and a pve_configuration row. It then creates one drop item per entry
 * under the drops grid. The other ICityInfoView members return inspector-assigned objects or do
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapPVESpaceInfoView : GUIView, ICityInfoView
{
	public GameObject menuGo;
	public UILabel spaceName;
	public UILabel coord;
	public UILabel power;
	public CityInfoMenuItem menuItemTemplate;
	public UILabel gainDesc;
	public UILabel dropDesc;
	public UISprite spaceIcon;
	public UIGrid drops;
	public GameObject dropItemTemplate;
	public UILabel cityLv;
	public Color canNotAttLblColor;
	public TooltipBtn tooltip;
	public UILabel gainSilver;
	public UILabel gainFood;
	public UILabel gainWood;
	public UILabel gainExp;
	public System.Action squadInfoHandler;
	public System.Action bookmarkHandler;
	private Color _oriColor;
	
	void Start()
	{
		// Saved once, when Unity calls Start.
		_oriColor = menuItemTemplate.lblMenu.color;
	}

	public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
	{
		List<CityInfoMenu.CityInfoMenuItemInfo> res = new List<CityInfoMenu.CityInfoMenuItemInfo>();
		res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.attack", "icon_btn_attack", squadInfoHandler, "MapPVESpaceInfoViewAttackButton"));
		res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.bookmark", "icon_btn_bookmark", bookmarkHandler));
		return res;
	}

	public UnityEngine.Object GetMenuItemTemplate()
	{
		return menuItemTemplate;
	}

	public GameObject GetMenuGo()
	{
		return menuGo;
	}

	public IEnumerator LoadSubBuildingInfoViewCor()
	{
		yield break;
	}
	
	public void AfterOpening (GUIAnchor cityMenuAnchor, int menuCount){}

	public void SetData(string c,string name,ulong p,GDSKit.pve_configuration config,List<DropItemVO> dropItems)
	{
		coord.text =c;
		gainDesc.text =DI18n.T ("dialog.pvetile.drop");
		dropDesc.text =DI18n.T ("dialog.pvetile.chance_to_drop");
		// The name key wraps the passed name, e.g. "pvetile3" gives "pvetile.pvetile3.name".
		spaceName.text =DI18n.T("pvetile."+name+".name");
		power.text =DI18n.T ("common.power")+": "+UILabel.FormateNumberText(p.ToString(),UILabel.NumShowType.Full);

		tooltip.msg = DI18n.T("hints.pve_tile");
		// Bonus and level labels come straight from the config row, so config must be non-null
		// here.
		gainSilver.text = config.silver_bonus.ToString();
		gainFood.text = config.food_bonus.ToString();
		gainWood.text = config.wood_bonus.ToString();
		gainExp.text = config.exp_bonus.ToString ();
		cityLv.text =config.pve_tile_level.ToString();
		// Items are only appended; nothing here removes children from an earlier call.
		foreach (var d in dropItems) {
			var go = NGUITools.AddChild(drops.gameObject,dropItemTemplate);
			var drop = go.GetComponent<DropItem>();
			drop.SetData(d);
		}
		// The grid is asked to lay out the new children, and the anchors are marked dirty so they
		// recompute positions for the new text.
		drops.repositionNow = true;
		coord.GetComponent<GUIAnchor> ().SetDirty ();
		spaceName.GetComponent<GUIAnchor> ().SetDirty ();
		power.GetComponent<GUIAnchor> ().SetDirty ();
	}
}
