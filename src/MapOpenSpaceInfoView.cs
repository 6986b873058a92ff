/*
 * Shows the info panel for an open map tile and builds its action menu. SetData stores the tile
 * and fills the coordinate and a camp-based area name. GetMenuInfos later reads that stored tile
 * to decide whether a relocate entry appears and whether it is enabled. The two Action fields are
 * handed to the menu items exactly as they stand when GetMenuInfos runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;

public class MapOpenSpaceInfoView : GUIView, ICityInfoView {
	public GameObject menuGo;
	public UILabel spaceName;
	public UILabel coord;
	public CityInfoMenuItem menuItemTemplate;

	public Action hdlBookmarkHandler;
	public Action hdlRelocateClicked;
	
	/// <summary>
	/// Tile last passed to SetData. While it is still null, GetMenuInfos offers only the bookmark
	/// entry.
	/// </summary>
	private MapTileVO vo;

	public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
	{
		List<CityInfoMenu.CityInfoMenuItemInfo> res = new List<CityInfoMenu.CityInfoMenuItemInfo>();
		if (vo != null && GameUtils.IsAnchorableTile(vo))
		{
			bool isEnabled = true;
			string hint = string.Empty;
			uint playerLevel = App.ProxyMgr.PlayerProxy.player.level;
			int camp = (int)App.ProxyMgr.PlayerProxy.player.campType;
			
			// Relocation is allowed only onto the player's own camp or neutral ground; any other
			// camp disables the entry with a hint.
			if (!vo.IsSameCamp(camp)
			    && !vo.IsSameCamp(CampType.CAMP_TYPE_NEUTRAL))
			{
				isEnabled = false;
                hint = DI18n.T("dialog.move_city.other_camp");
			}
			else
			{
				int unlockLevel = 0;
				int destLevel = vo.level;
				// The destLevel checks run after the neutral check, so level 1 or 2 overrides it:
				// a neutral tile of level 2 uses move_to_high_area. Any other level on an own-camp
				// tile leaves unlockLevel at 0, which never blocks.
				if (vo.IsSameCamp(CampType.CAMP_TYPE_NEUTRAL))
				{
					unlockLevel = App.GDSMgr.Getfunction_unlock("move_to_neutral_area").player_level;
				}
				if (destLevel == 1)
				{
					unlockLevel = App.GDSMgr.Getfunction_unlock("move_to_middle_area").player_level;
				}
				else if (destLevel == 2)
				{
					unlockLevel = App.GDSMgr.Getfunction_unlock("move_to_high_area").player_level;
				}
				
				if (playerLevel < unlockLevel)
				{
					isEnabled = false;
					Dictionary<string, object> param = new Dictionary<string, object> ();
					param.Add ("player_level", unlockLevel);
					hint = DI18n.T ("dialog.move_city.level_limit", param);
				}
			}
			// A disabled item stays in the menu and carries the hint saying why.
			res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.relocate", "icon_btn_teleport", hdlRelocateClicked, "MoveCityButton", isEnabled, null, hint));
		}
		// Bookmark is added in every case, even when no tile has been set.
		res.Add (new CityInfoMenu.CityInfoMenuItemInfo ("button.bookmark", "icon_btn_bookmark", hdlBookmarkHandler));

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

	public void SetData(MapTileVO vo)
	{
		this.vo = vo;
		coord.text = vo.coord.ToString();
		// Neutral tiles get the center name, other tiles a name by camp. A camp outside the four
		// cases leaves the label's earlier text.
		if (vo.IsNeutral()) {
			spaceName.text = DI18n.T ("common.center_tile_name");
		} else {
			switch (vo.campType) {
			case CampType.CAMP_TYPE_N:
				spaceName.text = DI18n.T ("common.north_tile_name");
				break;
			case CampType.CAMP_TYPE_W:
				spaceName.text = DI18n.T ("common.west_tile_name");
				break;
			case CampType.CAMP_TYPE_S:
				spaceName.text = DI18n.T ("common.south_tile_name");
				break;
			case CampType.CAMP_TYPE_E:
				spaceName.text = DI18n.T ("common.east_tile_name");
				break;
			}
		}
	}
}
