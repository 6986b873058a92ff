/*
 * Shows the info panel for a resource tile on the map: its name, icons, coordinates and amount
 * left, and, when the tile is occupied, the occupier's name, head icon, camp, level and alliance
 * with its banner. A caller fills the panel once through SetInfo and then pushes changing values
 * through SetRemainTime, SetRemainValue, SetCurValue, SetMarchTime and SetGatherSpeed. The banner
 * prefab loads asynchronously in Start, so both SetInfo and the load callback go through
 * UpdateBannerInfo, and whichever of them runs last applies the stored flag. The ICityInfoView
 * members hand the menu data and template back to the city-info menu that hosts the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GDSKit;
using proto_structs;
using UnityEngine;

public class MapResourceInfoView : GUIView, ICityInfoView
{
	public GameObject menuGo;
	public CityInfoMenuItem menuItemTemplate;

	public UILabel lblMarchTime;
	public GameObject marchTimeBg;
	public GUIAnchor marchBgAnchor;
	public UILabel lblCoord;
	public UILabel lblResourceName;
	public UILabel lblRemainValue;
	public UILabel lblFixRemainValue;
	public GameObject objRemainTime;
	public UILabel lblRemainTime;
	public UILabel lblFixRemainTime;
	public UILabel lblPower;
	public GameObject objPower;
	public UILabel lblFixPower;
	public UILabel lblGuildName;
	public GameObject bannerRoot;
	/// <summary>
	/// Set only by the async load callback in Start, so it stays null until the banner prefab has
	/// loaded; UpdateBannerInfo and OnDestroy both check for that.
	/// </summary>
	AllianceBanner bannerComponent;
	public UILabel lblPlayerName;
	public UISprite sprPlayerIcon;
	public UISprite sprPlayCampIcon;
	public GameObject objPlayerInfo;
	public UILabel lblPlayerLevel;
	public UISprite sprResourceIcon;
	public UISprite sprResourceTypeIcon;
	public UIProgressBar pgbCurValue;
	public UILabel lblCurValue;
	public GameObject objGatherSpeed;
	public UISprite sprGatherSpeedTypeIcon;
	public UILabel lblFixGatherSpeed;
	public UILabel lblGatherSpeed;
	public TooltipBtn tooltip;

	public GameObject centerObj1;
	public GameObject centerObj2;

	bool _hasPlayer;
	/// <summary>
	/// Filled only when SetInfo receives an occupied tile; OnPlayerClicked passes whatever value
	/// was stored last.
	/// </summary>
	string _playerId;
	
	public Action<string> hdlOnPlayerClicked;

	RelationType _ePlayerType;
	bool _isInBattle;
	string _bannerFlag;
	List<CityInfoMenu.CityInfoMenuItemInfo> _menuInfos;

	void Start()
	{
		lblFixRemainTime.text = DI18n.T("common.time_left");
		lblFixRemainValue.text = DI18n.T("dialog.collectable_resource");
		lblFixPower.text = DI18n.T("common.team_power");
		lblFixGatherSpeed.text = DI18n.T("dialog.gather_speed");

		tooltip.msg = DI18n.T("hints.resource_tile");

		lblFixRemainTime.GetComponent<GUIAnchor>().SetDirty();
		lblFixRemainValue.GetComponent<GUIAnchor>().SetDirty();
		lblFixPower.GetComponent<GUIAnchor>().SetDirty();
		lblFixGatherSpeed.GetComponent<GUIAnchor>().SetDirty();

		UIEventListener.Get(sprPlayerIcon.gameObject).onClick = OnPlayerClicked;
		// Once the asset arrives, the banner is created, parented under bannerRoot and painted at
		// once, in case SetInfo has already run and stored a flag.
		App.ResMgr.LoadAsync<GameObject>(this, "AllianceBanner", obj =>
		{
		    GameObject bannerObj = UnityEngine.Object.Instantiate(obj) as GameObject;
		    bannerComponent = bannerObj.GetComponent<AllianceBanner>();

		    Utils.AddChildAndReset(bannerRoot, bannerObj);
		    UpdateBannerInfo();
		});
	}

	void UpdateBannerInfo()
	{
		// Skips if the banner hasn't loaded yet, because the load callback calls back here later,
		// or if no flag is stored, which leaves the banner unchanged.
		if (bannerComponent == null || string.IsNullOrEmpty(_bannerFlag))
			return;

		bannerComponent.SetFlagStr(_bannerFlag);
	}

	public void SetInfo(string coord, MapResource mapResource, bool hasPlayer, RelationType eType, bool isInBattle, List<CityInfoMenu.CityInfoMenuItemInfo> menuInfos)
	{
		_hasPlayer = hasPlayer;
		_ePlayerType = eType;
		_isInBattle = isInBattle;
		_menuInfos = menuInfos;

		// Looks up the resource tile table row by resource key and level; its field type picks
		// both the tile icon and the type icon below.
		resource_tile tileTableFile = App.GDSMgr.Getresource_tile(MapProxy.getMapResourceKey(mapResource.resourceType), (int)mapResource.resourceLevel);

		lblResourceName.text = DI18n.T(MapProxy.GetMapResourceNameKey(mapResource.resourceType, mapResource.resourceLevel));
		// The march time starts hidden, and SetMarchTime shows it again when given a non-empty
		// string.
		lblMarchTime.gameObject.SetActive(false);
		lblCoord.text = coord;
		sprResourceIcon.spriteName = MapPrefabDef.GetResourceTileIcon((ResourceType)tileTableFile.resource_field_type);
		string resType = MapPrefabDef.GetResourceTypeIcon((ResourceType)tileTableFile.resource_field_type);
		sprResourceTypeIcon.spriteName = resType;
		SetRemainValue(mapResource.resourceRemain);

		if (_hasPlayer)
		{
			_playerId = mapResource.owner.playerId;
			objPlayerInfo.gameObject.SetActive(true);
			lblPlayerName.text = mapResource.owner.playerName;
			lblPlayerName.GetComponent<GUIAnchor>().SetDirty();

			sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, mapResource.owner.playerIcon);
			sprPlayerIcon.gameObject.SetActive(true);
			sprPlayCampIcon.spriteName = PlayerInfoProxy.GetCampSmallIcon(mapResource.owner.playerCamp);
			sprPlayCampIcon.gameObject.SetActive(true);
			lblPlayerLevel.text = mapResource.owner.playerLevel.ToString();
			lblPlayerLevel.GetComponent<GUIAnchor>().SetDirty();

			lblGuildName.gameObject.SetActive(true);
			lblGuildName.text = AllianceProxy.GetAllianceShowNameText(mapResource.owner.allianceName, mapResource.owner.allianceTag);
			_bannerFlag = mapResource.owner.allianceFlag;
			UpdateBannerInfo();

			lblGuildName.GetComponent<GUIAnchor>().SetDirty();

			objPower.SetActive(false);
			// Only an occupied tile that belongs to the viewer shows the progress bar and the time
			// left; the bar starts at half until SetCurValue sets it.
			if (eType == RelationType.my)
			{
				pgbCurValue.gameObject.SetActive(true);
				objRemainTime.SetActive(true);
				pgbCurValue.value = 0.5f;
			}
			else
			{
				objRemainTime.SetActive(false);
				pgbCurValue.gameObject.SetActive(false);
			}

			centerObj1.gameObject.SetActive(true);
			centerObj2.gameObject.SetActive(false);
		}
		else
		{
			objPlayerInfo.gameObject.SetActive(false);
			lblGuildName.gameObject.SetActive(false);

			// Only the unoccupied branch sets the gather-speed type icon, and it reuses the
			// resource type sprite.
			sprGatherSpeedTypeIcon.spriteName = resType;

			objRemainTime.SetActive(false);

			objPower.SetActive(false);

			pgbCurValue.gameObject.SetActive(false);

			centerObj2.gameObject.SetActive(true);
			centerObj1.gameObject.SetActive(false);

			// The camp icon is hidden here and shown again in the owned branch.
			sprPlayCampIcon.gameObject.SetActive(false);
		}

		lblCoord.GetComponent<GUIAnchor>().SetDirty();
		lblResourceName.GetComponent<GUIAnchor>().SetDirty();
	}

	public void SetRemainTime(string remainTime)
	{
		lblRemainTime.text = remainTime;
		lblRemainTime.GetComponent<GUIAnchor>().SetDirty();
	}

	public void SetRemainValue(uint remainValue)
	{
		lblRemainValue.text = remainValue.ToString();
		lblRemainValue.GetComponent<GUIAnchor>().SetDirty();
	}

	public void SetCurValue(uint curValue,uint maxValue)
	{
		lblCurValue.text = UILabel.FormateNumberText(curValue.ToString(), UILabel.NumShowType.Full) + "/" + UILabel.FormateNumberText(maxValue.ToString(), UILabel.NumShowType.Full);
	    // The bar fills inversely to curValue: 3000 of 12000 gives 1 - 0.25 = 0.75.
	    pgbCurValue.value =  1 - (float)curValue / (float)maxValue;
		lblCurValue.GetComponent<GUIAnchor>().SetDirty();
	}

	#region ICityInfoView Members

	public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
	{
		return _menuInfos;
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

	/// <summary>
	/// Hangs the march time label under the city menu's anchor and places it below the menu's
	/// computed height; it does nothing if the label isn't wired.
	/// </summary>
	public void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount)
	{
		if (null == lblMarchTime)
			return;

		GUIAnchor anchor = lblMarchTime.GetComponent<GUIAnchor>();
		anchor.ParentAnchor = cityMenuAnchor;
		float itemHeight = menuItemTemplate.GetComponent<GUIAnchor>().Height;
		// The height is the items plus the gaps between them: 3 items of 60 with an interval of 10
		// give 180 + 20 = 200, so the label sits at (118, -188).
		float menuHeight = (itemHeight * menuCount) + (App.GUIMgr.MainChrome.cityInfoMenu.menuInterval * (menuCount - 1));
		Vector2 pos = new Vector2(118, 12 - menuHeight);
		anchor.Position = pos;
	}

	public void SetMarchTime(string time)
	{
		// A null or empty time hides both the label and its background, but the label text is
		// still rewritten with the prefix.
		lblMarchTime.gameObject.SetActive(!string.IsNullOrEmpty(time));
		marchTimeBg.SetActive(!string.IsNullOrEmpty(time));
		lblMarchTime.text = DI18n.T("common.march_time") + " " + time;
		if (!string.IsNullOrEmpty(time))
		{
			// The background is sized to the label width plus 40 before the anchor is refreshed
			// and the layouts are forced, so the new width takes effect within the same call.
			marchBgAnchor.width = lblMarchTime.width + 40;
			marchBgAnchor.SetDirty();
			marchBgAnchor.UpdateToAnchor();
			marchBgAnchor.ForceUpdateLayouts(false);
		}
	}

	public void SetGatherSpeed(int originalSpeed, int addSpeed)
	{
		objGatherSpeed.SetActive(true);
		// For 120 and 30 this shows "120+30/M"; with no bonus it shows just "120/M".
		lblGatherSpeed.text = originalSpeed + (addSpeed == 0 ? string.Empty : "+" + addSpeed) + "/M";
	}

	public void HideMarchTime()
	{
		lblMarchTime.gameObject.SetActive(false);
	}

	public void HideGatherSpeed()
	{
		objGatherSpeed.SetActive(false);
	}
	#endregion

	private void OnDestroy()
	{
		// The banner asset is unloaded only when the load callback has created a banner component.
		if (bannerComponent == null)
			return; 

		App.ResMgr.Unload("AllianceBanner", typeof(GameObject));
	}

	void OnPlayerClicked(GameObject obj)
	{
	    if (hdlOnPlayerClicked != null)
			hdlOnPlayerClicked(_playerId);
	}
}
