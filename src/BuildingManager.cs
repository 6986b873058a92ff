/*
 * Manages the building objects of the city scene. A server building list keyed by slot is loaded
 * in a coroutine, which first destroys objects whose slot is gone, whose level changed or whose
 * locked outer-city placeholder became creatable. It then instantiates prefabs for slots that have
 * no object, slot 1 first, and attaches a mediator to each. BuildingGameObjectDict,
 * BuildingVODict, BuildingJobDict and _childrenMediators are kept in step by slot across load,
 * unload and click paths. Raycast hits from scene clicks go to resource collection or to building
 * clicks, and a lock flag drops new clicks until the click effect animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingManager
{
    /// <summary>
    /// Orders slot ids for the sorted load list: slot 1 sorts before any other slot and the rest
    /// follow ascending order, so keys {5, 1, 3} load as 1, 3, 5.
    /// </summary>
    protected class BuildingLoadSort : IComparer<uint>
    {
        private HashSet<uint> mCoreBuildingSlot = null;
            
        public BuildingLoadSort(HashSet<uint> coreBuildingSlot)
        {
            mCoreBuildingSlot = coreBuildingSlot;
        }
        
        public int Compare(uint slotX, uint slotY)
        {
            if (slotX == 1)
            {
                return -1;
            }

            if (slotY == 1)
            {
                return 1;
            }

            return slotX.CompareTo(slotY);
        }
    }

    public class StaticBuildingConfigItem
    {
        public uint slotId;

        public string _buildingName;

        public Action clickCallback;

        public StaticBuildingConfigItem(uint aSlotId, string aBuildingName, Action aClickCallback)
        {
            slotId = aSlotId;
            _buildingName = aBuildingName;
            clickCallback = aClickCallback;
        }

        /// <summary>
        /// Resolves the name used for prefabs and sounds. Names without "secondarycity_" pass
        /// through unchanged. Otherwise the integer after the last underscore is the outer city
        /// index, and the name is swapped according to that city's type and state. For example,
        /// "secondarycity_2" for an economy city becomes "economy_secondarycity_2".
        /// </summary>
        public string buildingName
        {
            get
            {
                if (!_buildingName.Contains("secondarycity_"))
                {
                    return _buildingName;
                }

                // int.Parse throws if the text after the last underscore is not an integer, so any
                // name containing "secondarycity_" must end in one.
                int cityIndex = int.Parse(_buildingName.Substring(_buildingName.LastIndexOf("_") + 1));
                proto_structs.SatelliteCityType cityType = App.ProxyMgr.OuterCityProxy.GetCityType(cityIndex);

                // A typeless city shows the lock variant only while it is LockedUnCreated; in any
                // other state it falls through to the raw name below.
                if (cityType == proto_structs.SatelliteCityType.CITY_TYPE_NONE)
                {
                    var state = App.ProxyMgr.OuterCityProxy.GetOuterCityState(cityIndex);
                    if (state == OuterCityProxy.OuterCityState.LockedUnCreated)
                    {
                        return "secondarycity_lock_" + cityIndex;
                    }
                }
                else if (cityType == proto_structs.SatelliteCityType.CITY_TYPE_ECONOMY)
                {
                    return "economy_secondarycity_" + cityIndex;
                }
                else if (cityType == proto_structs.SatelliteCityType.CITY_TYPE_MILITARY)
                {
                    return "military_secondarycity_" + cityIndex;
                }

                return _buildingName;
            }
        }
    }


	#region 事件定义 

	public delegate void EvtBuildingClicked(uint slot);

	#endregion

	#region 成员变量

    const string SlotPrefix = "Slot";

    /// <summary>
    /// Numeric slot of the city wall, taken from the BuildingSlot enum.
    /// </summary>
    public const int CITY_WALL_SLOT_ID = (int)BuildingSlot.City_Wall;

	public Transform BuildingsRoot;

    public ResourceCollectionGroup resColloctAnim = null;

    public Camera CityCamera = null;

	/// <summary>
	/// Live building instances keyed by slot; a slot is only added after its prefab was
	/// instantiated and its mediator attached.
	/// </summary>
	private Dictionary<uint, CityBuilding> BuildingGameObjectDict;

    public EvtBuildingClicked hdlBuildingClicked;

    public EvtBuildingClicked hdlResourceCollectClicked;

	private Dictionary<uint, GameObject> ScaffoldDict;

	/// <summary>
	/// The latest server building list, replaced on each load and compared against existing objects
	/// to decide what to destroy.
	/// </summary>
	private Dictionary<uint, proto_structs.Building> BuildingVODict;

    /// <summary>
    /// Pending jobs keyed by the slot each JobVO reports; scaffolds whose slot has no entry here
    /// are destroyed on load.
    /// </summary>
    private Dictionary<uint, JobVO> BuildingJobDict;

    /// <summary>
    /// Building names treated as core: their slots are gathered at construction and their loading
    /// posts the cloud-uncover event.
    /// </summary>
    private HashSet<string> mCoreBuildingNameSet = null;

    private HashSet<uint> mCoreBuildingSlot = null;

    #endregion
	#region 公开方法  
	#region 构造函数  

	public BuildingManager(Transform buildingroot, 
        ResourceCollectionGroup rescolloctanim, 
        Camera camera)
	{
		BuildingGameObjectDict = new Dictionary<uint, CityBuilding>();
		ScaffoldDict = new Dictionary<uint, GameObject>();
		BuildingVODict = new Dictionary<uint, proto_structs.Building>();
        BuildingJobDict = new Dictionary<uint, JobVO>();

	    // The name set must exist before the Find call below, because its callback reads it.
	    mCoreBuildingNameSet = new HashSet<string> {"fortress", "secondary_economycenter", "secondary_militarycenter" };

        mCoreBuildingSlot = new HashSet<uint>();

		_childrenMediators = new Dictionary<uint, CityBuildingMediator>();

	    // Collects the slots of every visited city block whose first listed building name is a
	    // core name; the callback returns true after each block.
	    GDSKit.city_block.Find(
	        cb =>
	        {
	            if (mCoreBuildingNameSet.Contains(cb.building[0]))
	            {
	                mCoreBuildingSlot.Add((uint)cb.block);
	            }

	            return true;
	        }
            );

        BuildingsRoot = buildingroot;

	    resColloctAnim = rescolloctanim;

	    CityCamera = camera;

        // Runs last because it needs the player's camp type from the proxies to configure the
        // pretreater.
        LoadBuildingPretreater();
    }

	#endregion
	#region Property  

	/// <summary>
	/// Live view of the loaded building instances; it reflects later loads and unloads without
	/// being re-read.
	/// </summary>
	public Dictionary<uint, CityBuilding>.ValueCollection BuildingGameObjects
	{
		get { return this.BuildingGameObjectDict.Values; }
	}	
	#endregion

	/// <summary>
	/// Maps a slot id to its CityBuildingSlot under BuildingsRoot. Outer-city slots are first
	/// converted to their build index, so the child searched is "Slot_&lt;index&gt;".
	/// Transform.Find returns null for a missing child, and GetComponent then throws.
	/// </summary>
	public CityBuildingSlot GetSlot(int slotId)
	{
	    if (OuterCityProxy.IsSlotInOuterCity((uint) slotId))
	    {
	        slotId = App.ProxyMgr.OuterCityProxy.SlotIDToBuildIndex((uint)slotId);
	    }

		string slotname = SlotPrefix+"_"+slotId;
		return BuildingsRoot.Find(slotname).GetComponent<CityBuildingSlot>();
	}

    public void LoadBuildingList(Dictionary<uint, proto_structs.Building> bdlist, Dictionary<uint, JobVO> jobList, bool init)
    {
        // Starts the load coroutine through the task manager and returns at once; the
        // CityBeginLoading and CityEndLoading events mark its span.
        App.TaskMgr.Exec(LoadBuildingListCor(bdlist, jobList, init));
    }

    /// <summary>
    /// Tries the scaffold prefab for the requested view, such as "scaffold_barracks_2", and falls
    /// back to view 0, "scaffold_barracks_0". The fallback is not checked against the resource
    /// manager.
    /// </summary>
    private string GetScaffoldPrefabName(string buildingName,int viewIndex)
    {
        string scaffoldname ="scaffold_"+buildingName.ToLower()+"_"+viewIndex;
        if (!App.ResMgr.Contains(typeof(GameObject),scaffoldname))
        {
            scaffoldname = "scaffold_" + buildingName.ToLower() + "_0";  // Use default scaffold
        }
        return scaffoldname;
    }

    /// <summary>
    /// Picks a building prefab in three steps: the display level for the requested view, then
    /// display level 1 for that view, then "_1_1". For example "farm" at display level 3, view 0
    /// tries "building_farm_3_0", then "building_farm_1_0", then returns "building_farm_1_1"
    /// unchecked.
    /// </summary>
    private string GetBuildingPrefabName(string buildingName, uint buildingLevel, int viewIndex)
    {
        string bdpfn = "building_" + buildingName.ToLower() + "_" + BuildingUtils.BuildingLevel2DispLevel(buildingName,buildingLevel) + "_" + viewIndex;
        if (!App.ResMgr.Contains(typeof(GameObject), bdpfn))
        {
            bdpfn = "building_" + buildingName.ToLower() + "_1_" + viewIndex;
        }
        if (!App.ResMgr.Contains(typeof(GameObject), bdpfn))
        {
            bdpfn = "building_" + buildingName.ToLower() + "_1_1";
        }
        return bdpfn;
    }

    /// <summary>
    /// Unlike the other prefab names, the building name here is not lowercased.
    /// </summary>
    private string GetBuildingCompletedPrefabName(string buildingName, int viewIndex)
    {
        return "cpef_" + buildingName + "_" + viewIndex; 
    }

    /// <summary>
    /// Finishes a newly instantiated building: every Billboard in it, inactive ones included, faces
    /// the city camera. The wall is registered and moved to the "Wall" layer, and the pretreater,
    /// if one was loaded, processes the object.
    /// </summary>
    private void BuildingPostProc(GameObject buildingGo, proto_structs.Building buildingVO)
    {
        var aEdificeSpine = buildingGo.GetComponentsInChildren<Billboard>(true);
        if(aEdificeSpine != null)
        {
            foreach(var bb in aEdificeSpine)
            {
                bb.FacingCamera = CityCamera;
            }
        }

		if (buildingVO.name == BuildingType.Wall.ToString().ToLower())
		{
            // If the wall prefab lacks CityBuildingWall, the error is logged and BuildingWall
            // becomes null, so later damage and collapse calls do nothing.
            CityBuildingWall component = buildingGo.GetComponent<CityBuildingWall>();  
            if (component == null)
            {
                UnityEngine.Debug.LogError(buildingGo.name + " Must Has Component CityBuildingWall");
            }
            BuildingWall = component;


            // Sets the layer on the wall and its children recursively.
            GameObjectExtension.SetLayerRec(buildingGo, LayerMask.NameToLayer("Wall"));
		}

        if (buildingPretreater != null)
        {
            buildingPretreater.Pretreat(buildingGo);
        }
	}

    private CityBuildingWall BuildingWall;

    private CityBuildingPretreater buildingPretreater;

    /// <summary>
    /// Unity's overloaded equality makes a destroyed root compare equal to null, so this reports
    /// the scene's building root being gone mid-load.
    /// </summary>
    private bool HasBuildingRemoved
    {
        get
        {
            return BuildingsRoot == null;
        }
    }

   
    private bool mLoadingBuilding;


    public bool LoadingBuilding
    {
        get { return mLoadingBuilding; }
    }

    /// <summary>
    /// Built once on first use and shared by every instance, since it is static.
    /// </summary>
    private static List<StaticBuildingConfigItem> mStaticBuildingConfigs = null;

	#endregion
    private IEnumerator LoadBuildingListCor(Dictionary<uint, proto_structs.Building> bdlist, Dictionary<uint, JobVO> jobList, bool init)
    {
		

        List<uint> levelUpSlot = new List<uint>();

		// Jobs must be recorded before the scaffold cleanup below, because that cleanup keeps only
		// scaffolds whose slot has a job.
		App.EventMgr.Post(EventId.CityBeginLoading, null);

        foreach (KeyValuePair<uint, JobVO> kv in jobList)
        {
            JobVO jo = kv.Value;
            string scaffoldname = this.GetScaffoldPrefabName(jo.Type.ToString(), 0);
            BuildingJobDict[jo.GetSlotId()] = jo;
        }

        // The new list must replace BuildingVODict before UnLoadUnuseBuilding runs, since that
        // method compares existing objects against it and fills levelUpSlot with upgraded slots.
        BuildingVODict = bdlist;
        UnLoadUnsedScaffold();
        UnLoadUnuseBuilding(levelUpSlot);

		//Ensure mainbuilding is first
        SortedDictionary<uint, proto_structs.Building> sortedBdList = new SortedDictionary<uint, proto_structs.Building>(new BuildingLoadSort(mCoreBuildingSlot));
        foreach (var bdItem in bdlist)
        {
            sortedBdList.Add(bdItem.Key, bdItem.Value); 
        }

        // Walks slots in the comparer's order, with one yield per slot so loading spreads over
        // several resumptions. Slots that already have an object are left as they are.
        foreach(var kv in sortedBdList)
        {
            // Stops creating buildings once the root is gone, since GetSlot would then fail.
            if (HasBuildingRemoved)
            {
                break;
            }

			uint slotId = kv.Key;
            proto_structs.Building vo = kv.Value;
            
            
			CityBuildingSlot slotObj = this.GetSlot((int)slotId);
			CityBuilding building = null;

			if (!BuildingGameObjectDict.TryGetValue(slotId, out building))
			{
                string bdfn; 
				bdfn = vo.name;  //default prefab
			
                // A non-empty effect list switches the prefab to the completed building's name,
                // and every wood-like result shares the single "woods" prefab.
                if (vo.effect != null && vo.effect.Length > 0)
                {
                    bdfn = CityProxy.GetCompletedBuildingName(vo);
                    if (CityProxy.isWoodLike(bdfn))
                    {
                        bdfn = "woods";
                    }
                }

                string bdpfn = this.GetBuildingPrefabName(bdfn, vo.level, 0);
			    // When no prefab exists the slot gets no object and no dictionary entry, so a
			    // later load retries it.
			    if (App.ResMgr.Contains(typeof (GameObject), bdpfn))
			    {
                    // Core buildings post the cloud uncover event, and on the initial load also
                    // the scene-switch-done event, before their prefab is instantiated.
                    if (mCoreBuildingNameSet.Contains(vo.name))
                    {
                        App.EventMgr.Post(EventId.CityViewUncoverCloud, null);
                        if (init)
                        {
                            App.EventMgr.Post(EventId.SceneSwitchDone, SceneSwitcher.SceneSwitcherType.GameLoading);
                        }
                    }

                    GameObject pfObj = GameObject.Instantiate(App.ResMgr.LoadSync<GameObject>(bdpfn));
                    building = pfObj.GetOrAddComponent<CityBuilding>();
                    building.HideAllEffect();
                    slotObj.AddBuilding(building);
                    this.BuildingPostProc(pfObj, vo);
                    if (BuildingGameObjectDict.ContainsKey(slotId))
                    {
                        BuildingGameObjectDict[slotId] = building; 
                    }
                    else
                    {
                        BuildingGameObjectDict.Add(slotId, building);
                    }

                    // Slots destroyed earlier because their level changed play the completion
                    // animation on their rebuilt object.
                    if (levelUpSlot.Contains(slotId))
			        {
			            building.PlayCompleteAnim();
			        }

                    building.SetData(vo);
                    // Attaches the mediator for this slot; this requires that the slot has no
                    // mediator entry yet.
                    OnBuildingLoad(building,slotId);
			    }
			}
			yield return building;
        }

        // When the root vanished, the done and end events are still posted, so each
        // CityBeginLoading is followed by a CityEndLoading.
        if (HasBuildingRemoved)
        {
            App.EventMgr.Post(EventId.CityViewInitialLoadBuildingDone, this);
            App.EventMgr.Post(EventId.CityEndLoading, null);
            yield break;
        }
        UpdateUpgradableFlag();

        App.GameData.IsWallCollapsed = App.ProxyMgr.CityProxy.GetIsWallCollapsed();
        // In the outer city scene the wall is always shown intact. Otherwise the collapse state
        // from the proxy is applied without effect, and any stored front damage is applied too.
        if (App.SceneMgr.IsInOuterCityScene)
        {
            SetWallCollapsed(false, false);
        }
        else
        {
            SetWallCollapsed(App.GameData.IsWallCollapsed, false);
            if (App.ProxyMgr.CityProxy.IsWallDamaged())
            {
                SetWallDamage(App.ProxyMgr.CityProxy.GetWallDamage());
            }
        }
		
		// Initial loading of building; the scene loaded is the outer city's when in it (HUDMediator labels its buildings).
		if (init)
		{
			App.EventMgr.Post(EventId.CityViewInitialLoadBuildingDone, this);
			App.EventMgr.Post(EventId.SceneLoaded, App.SceneMgr.IsInOuterCityScene ? SceneId.scn_outer_city : SceneId.scn_city);
		}

        App.EventMgr.Post(EventId.CityEndLoading, null);
    }

	public void UnloadScaffold(uint slotId)
	{
		// Destroys and forgets the scaffold for one slot; unknown slots are ignored.
		if (ScaffoldDict.ContainsKey(slotId))
		{
			NGUITools.Destroy(ScaffoldDict[slotId]);
			ScaffoldDict.Remove(slotId);
		}
	}

    /// <summary>
    /// Keys are gathered first and removed after the loop, because removing from a Dictionary while
    /// enumerating it throws. Entries holding a null GameObject are kept.
    /// </summary>
    public void UnLoadUnsedScaffold()
    {
        List<uint> LocalDelKeyList = new List<uint>();
        foreach(var kv in ScaffoldDict)
        {
            GameObject bdGo = kv.Value;
            uint slotId = kv.Key;
            if (bdGo != null && !BuildingJobDict.ContainsKey(slotId))
            {
                LocalDelKeyList.Add(slotId);
                NGUITools.Destroy(bdGo);
            }
        }

        foreach(uint slotId in LocalDelKeyList)
        {
            ScaffoldDict.Remove(slotId);
        }
    }    

    

    /// <summary>
    /// Decides per existing object whether it must go: a destroyed instance, a slot missing from
    /// the new list, a changed level, or a lock placeholder whose outer city is now
    /// UnlockUnCreated. Destroyed slots leave BuildingGameObjectDict so the load loop rebuilds
    /// them.
    /// </summary>
    public void UnLoadUnuseBuilding(List<uint>levelUpSlot)
    {
        
        List<uint> LocalDelKeyList = new List<uint>();// Local Delete Key List

        // Find Building should Destroy
        foreach (KeyValuePair<uint, CityBuilding> kv in BuildingGameObjectDict)
        {
            CityBuilding building = kv.Value;
            uint slotId = kv.Key;
            // A null entry is dropped from the dictionary without calling OnBuildingUnload.
            if (building == null)
            {
                LocalDelKeyList.Add(slotId);
            }
            else if (!BuildingVODict.ContainsKey(slotId))  // Already destoryed
            {

                LocalDelKeyList.Add(slotId);
                OnBuildingUnload(building,slotId);
                NGUITools.Destroy(building.gameObject);  
            }
            else if (building.building.level != BuildingVODict[slotId].level) // upgraded, destory it to reload it
            {
                // Recorded so the rebuilt object plays its completion animation.
                levelUpSlot.Add(slotId);
                LocalDelKeyList.Add(slotId);
                if (building.slot != null)
                {
                    // Clears the slot's reference so it does not point at the destroyed object.
                    building.slot.building = null;
                }

                OnBuildingUnload(building,slotId);
                NGUITools.Destroy(building.gameObject);  
            }
            else if (building.building.name.Contains("secondarycity_lock"))
            {
                // For example "secondarycity_lock_3" yields outer city index 3.
                var scSlotId = int.Parse(building.building.name.Substring(building.building.name.LastIndexOf("_") + 1)); //secondarycity_lock_0
                var state = App.ProxyMgr.OuterCityProxy.GetOuterCityState(scSlotId);
                if (state == OuterCityProxy.OuterCityState.UnlockUnCreated)
                {
                    LocalDelKeyList.Add(slotId);

                    OnBuildingUnload(building,slotId);
                    NGUITools.Destroy(building.gameObject);  
                }
            }
        }

        // do Destroy
        foreach (uint slotId in LocalDelKeyList)
        {
            BuildingGameObjectDict.Remove(slotId);
        }
    }

    private void LoadBuildingPretreater()
    {
        // Loads the pretreater prefab asset and reads its component without instantiating it. If
        // either is missing, buildingPretreater stays null and post-processing skips it.
        var pretreaterGo = App.ResMgr.LoadSync<GameObject>("CityBuildingPretreater");
        if (pretreaterGo != null)
        {
            buildingPretreater = pretreaterGo.GetComponent<CityBuildingPretreater>();

            if (buildingPretreater != null)
            {
                buildingPretreater.SetCamp((int) App.ProxyMgr.PlayerProxy.player.campType);
            }
        }
    }
	
    /// <summary>
    /// Collects only when the proxy reports a positive collectable amount. Full storage shows a
    /// popup with the localized resource name, for example 5000 stored of a 5000 capacity.
    /// </summary>
    public void OnResourceCollectClicked(uint slot)
    {
        CityProxy cityPxy = App.ProxyMgr.CityProxy;
        proto_structs.Building res = cityPxy.GetBuilding(slot);
        CityProxy.ResType resType = CityProxy.GetResType(res);
        ulong pre = cityPxy.GetResource(resType);
        int oldValue = cityPxy.GetResCollectableOfType(resType);
        ulong maxDepository = cityPxy.GetResourceCapacity(resType);

        if (oldValue > 0)
        {
            if (pre >= maxDepository)
            {
                var data = new Dictionary<string, object> { { "resourceType", DI18n.T("common." + resType.ToString()) } };
                App.GUIMgr.OpenConfirmation(DI18n.T("popup.resource-at-full-capacity", data), null);
            }
            else
            {
                // pre is captured before the request. With 1000 before and 1250 after, the event
                // and both animations run; with no increase nothing is played.
                cityPxy.CollectRes(slot,
                    delegate
                    {
                        ulong cur = cityPxy.GetResource(resType);
                        if (cur > pre) // server timer bug : if just collected some resource in 2 hour cycle, server will return 0 as resource to collect
                        {
                            App.EventMgr.Post(EventId.CollectResources, resType);
                            PlayCollectAnimation(resType, slot);
                            this.PlayCollectAnimation(slot);
                        }
                    });
            }
        }
    }

    /// <summary>
    /// Starts the flying resource effect from viewport point (0.5, 0), the bottom centre of the
    /// screen.
    /// </summary>
    public void PlayCollectAnimation(CityProxy.ResType res)
    {
        resColloctAnim.Play(res, new Vector2(0.5f, 0));
    }

    /// <summary>
    /// Converts the slot's collect position from world space to viewport coordinates and drops z,
    /// so the effect starts over the building.
    /// </summary>
    public void PlayCollectAnimation(CityProxy.ResType res, uint slot)
    {
        CityBuildingSlot slotObj = this.GetSlot((int)slot);
        Vector3 v3 = CityCamera.WorldToViewportPoint(slotObj.GetCollectAnimationPos());
        resColloctAnim.Play(res, v3.xy());
    }

    /// <summary>
    /// Plays the building's own collect animation when the slot has a live object.
    /// </summary>
    public void PlayCollectAnimation(uint slotId)
    {
        CityBuilding building = null;
        if (this.BuildingGameObjectDict.TryGetValue(slotId, out building))
        {
            if (building != null)
            {
                building.PlayResCollectAnim();
            }
        }
    }
	
	#region LevelUp
    /// <summary>
    /// Reads the on-screen positions of the resource, ticket and timestone counters and makes them
    /// the targets of the flying effects.
    /// </summary>
    public void SyncCollectAnimationPos()
    {
        Vector2 res_v2, ticket_v2, timestone_v2;
        App.GUIMgr.MainChrome.GetResScreenPosition(out res_v2, out ticket_v2, out timestone_v2);
        resColloctAnim.SetTargetScreenPos(res_v2, ticket_v2, timestone_v2);
    }

    /// <summary>
    /// Shows each loaded building's level-up marker only where the proxy reports the slot as
    /// upgradable; buildings without a marker are skipped.
    /// </summary>
    public void UpdateUpgradableFlag()
    {
        foreach (var kv in this.BuildingGameObjectDict)
        {
            if (kv.Value.levelUpFlag)
            {
                kv.Value.levelUpFlag.SetActive(App.ProxyMgr.CityProxy.IsBuildingUpgradable(kv.Key));
            }
        }
    }
	#endregion

    #region Static buildings

    /// <summary>
    /// Static buildings are client-defined and are not part of the server list. Each entry binds a
    /// slot, a base name and a click action, and the four secondary cities pass their index 1 to 4
    /// to OnClickOuterCity.
    /// </summary>
    private static List<StaticBuildingConfigItem> GetStaticBuildingConfigs()
    {
        if (mStaticBuildingConfigs == null)
        {
            mStaticBuildingConfigs = new List<StaticBuildingConfigItem>();
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.Gacha, "gacha", OnBuildingGachaClicked));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.Reinforce, "reinforce", OnBuildingReinforceClicked));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.TroopFlag, "troopflag", OnBuildingTroopFlagClicked));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.EventCenter, "eventcenter", OnBuildingTournamentClicked));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.SecondaryCity_1, "secondarycity_1", () =>
            {
                OnClickOuterCity(1);
            }));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.SecondaryCity_2, "secondarycity_2", () =>
            {
                OnClickOuterCity(2);
            }));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.SecondaryCity_3, "secondarycity_3", () =>
            {
                OnClickOuterCity(3);
            }));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.SecondaryCity_4, "secondarycity_4", () =>
            {
                OnClickOuterCity(4);
            }));
            mStaticBuildingConfigs.Add(new StaticBuildingConfigItem((uint)BuildingSlot.MysteryShop, "mysteryshop", OnBuildingMysteryshopClicked));
        }
        return mStaticBuildingConfigs;
    }

    /// <summary>
    /// Linear scan of the static configuration for a matching slot.
    /// </summary>
    private bool IsStaticBuilding(uint slotId)
    {
        bool ret = false;
        foreach (StaticBuildingConfigItem item in GetStaticBuildingConfigs())
        {
            if (item.slotId == slotId)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Runs the first matching entry that has a callback. The sound key uses the resolved name, so
    /// an economy secondary city plays "se_city_economy_secondarycity_&lt;index&gt;".
    /// </summary>
    private void OnStaticBuildingClicked(uint slotId)
    {
        foreach (StaticBuildingConfigItem item in GetStaticBuildingConfigs())
        {
            if (item.slotId == slotId && item.clickCallback != null)
            {
                App.SoundMgr.Play("se_city_" + item.buildingName, null);
                item.clickCallback();
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds one shared static dictionary on each call: it is cleared and refilled, so a
    /// reference from an earlier call sees the new contents. Each entry is level 1 and named
    /// through the buildingName getter at call time.
    /// </summary>
    public static Dictionary<uint, proto_structs.Building> GetStaticBuildings()
    {
        if (mStaticBuildingVOs == null)
        {
            mStaticBuildingVOs = new Dictionary<uint, proto_structs.Building>();
        }

        mStaticBuildingVOs.Clear();

        foreach (StaticBuildingConfigItem item in GetStaticBuildingConfigs())
        {
            uint slotId = item.slotId;
            proto_structs.Building b = new proto_structs.Building();
            b.slot = slotId;
            b.level = 1;
            b.name = item.buildingName;
            mStaticBuildingVOs.Add(slotId, b);
        }
        return mStaticBuildingVOs;
    }

    private static Dictionary<uint, proto_structs.Building> mStaticBuildingVOs;

    private static void OnBuildingGachaClicked()
    {
        // In a publication build the gacha building does nothing when clicked.
        if (AppEnv.IsPublication)
        {
            return;
        }

        App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);
        App.GUIMgr.OpenDialog(GUIDialogId.LuckyDraw);
    }

    private static void OnBuildingReinforceClicked()
    {
        App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);
        App.GUIMgr.OpenDialog(GUIDialogId.AllianceReinforce);
    }

    private static void OnBuildingTroopFlagClicked()
    {
        App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);

        BuildingInfoDisplayVO vo = new BuildingInfoDisplayVO();
        // The troop training view is opened with the infantry camp's lowercased type name.
        vo.name = BuildingType.InfantryCamp.ToString().ToLower();
        App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.TroopTrainingView, vo, false, "stats");
    }

    private static void OnBuildingTournamentClicked()
    {
        App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);
        App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.TournamentView);
    }

    private static void OnBuildingMysteryshopClicked()
    {
        App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);
        var mysteryshopFun = App.GDSMgr.Getfunction_unlock("mystery_shop");
        var needLvl = mysteryshopFun.player_level;
        int curLvl = (int)App.ProxyMgr.PlayerProxy.player.level;
        // Compares the player level with the unlock level, for example needing 10 at level 9 shows
        // the "need level" popup instead of the shop.
        if (curLvl >= needLvl)
        {
            App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.ItemShopView, ItemFilterType.MysteryShop);
        }
        else
        {
            var data = new Dictionary<string, object> { { "player_level", needLvl } };
            App.GUIMgr.OpenConfirmation(DI18n.T("popup.blackmarket.need_level", data), null);
        }
    }

    /// <summary>
    /// Routes by outer city state: locked shows the unlock level read from the
    /// "secondary_city&lt;index&gt;" entry, unlocked but uncreated opens the creation dialog, and
    /// any other state switches to that outer city.
    /// </summary>
    private static void OnClickOuterCity(int index)
    {
        var state = App.ProxyMgr.OuterCityProxy.GetOuterCityState(index);
        if (state == OuterCityProxy.OuterCityState.LockedUnCreated)
        {
            //Tutorial_SecondaryCity
            var data = new Dictionary<string, object> { { "player_level", GDSKit.function_unlock.GetInstance("secondary_city" + index).player_level } };

            var text = DI18n.T("popup.secondary_city.unlock", data);
            App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, text);
        }
        else if (state == OuterCityProxy.OuterCityState.UnlockUnCreated)
        {
            App.GUIMgr.OpenDialog(GUIDialogId.OuterCityCreate, index);
        }
        else
        {
            GameUtils.SwitchToOuterCity(index, null, null);
        }
        
    }
    #endregion

    /// <summary>
    /// Empty coroutine handed to the building detail dialog; it ends on its first step.
    /// </summary>
    private IEnumerator AfterOpenBuildingDetail()
    {
        yield break;
    }

        
    /// <summary>
    /// Static slots run their own callback and return without consulting the proxy's building list.
    /// Other slots need an entry in that list, or the click is reported as SceneClickType.None.
    /// </summary>
    public void OnBuildingClicked(uint slot)
    {
        if (IsStaticBuilding(slot))
        {
            OnStaticBuildingClicked(slot);
            App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);
            return;
        }

        CityProxy cityPxy = App.ProxyMgr.CityProxy;
        proto_structs.Building bd = null;
        cityPxy.bdlist.TryGetValue(slot, out bd);

        if (bd != null)
        {
            App.SoundMgr.Play("se_city_" + bd.name, null);

            if (AppEnv.BuildingFunctionNotAviYet(bd.name))
            {
                App.GUIMgr.ShowTextToaster(DI18n.T("popup.more-functions-is-coming-soon"), -1);
                return;
            }

            // Market and rally point are gated on the proxy's activation check; when it fails the
            // player is guided to join an alliance.
            if (bd.name == BuildingType.Market.ToString().ToLower() || CityProxy.IsRallypoint(bd))
            {
                if (!App.ProxyMgr.CityProxy.isMarketAndRallypointActived())
                {
                    App.ProxyMgr.PlayerProxy.GuideToJoinAlliance();
                    return;
                }
            }

            string szBuildingName = bd.name;
            // All camp buildings share the "archercamp" display data.
            if (CityProxy.IsCampBuilding(bd.name))
            {
                szBuildingName = "archercamp";
            }

            BuildingInfoDisplayVO dvo = App.ProxyMgr.CityProxy.GetBuildingDisplayVO(szBuildingName);

            // An unbuilt building, level 0, opens the detail dialog when it has no display data or
            // its display data uses the city info menu. The parameter pairs the slot with false.
            if(bd.level == 0 && (dvo == null || dvo.isOpenCityInfoMenu))
			{
				App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);

                Tupple<uint, bool> detailParam = new Tupple<uint, bool>();
                detailParam.Item1 = bd.slot;
                detailParam.Item2 = false;

				App.GUIMgr.OpenDialog(GUIDialogId.BuildingDetail, detailParam, null, AfterOpenBuildingDetail());
			} 
			else
			{
				// Existing display data is overwritten with this building's name, slot and level
				// before use.
				if (dvo != null)
				{
                    dvo.name = bd.name;
                    dvo.slot = bd.slot;
					dvo.lv = bd.level;
				}
				else
				{
					dvo = new BuildingInfoDisplayVO();
					dvo.name = bd.name;
					dvo.slot = bd.slot;
					dvo.lv = bd.level;
				}

				// use city building infomenu
				if (dvo.isOpenCityInfoMenu)
				{
					App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuilding);
                    // During a battle on the player's own city the wall opens no info view, but
                    // the camera still focuses the slot.
                    if (!App.ProxyMgr.BattleProxy.IsSelfCityInBattle() || bd.slot != (uint)BuildingSlot.City_Wall)
                    {
                        App.GUIMgr.MainChrome.OpenCityInfoView(GUIViewId.BaseBuildingInfoView, dvo);
                    }

                    App.EventMgr.Post(EventId.CityViewInteractiveFocusToSlot, slot);
				}
				else
				{
					App.EventMgr.Post(EventId.SceneClick, SceneClickType.CityBuildingDonotPopupCityInfo);
					App.GUIMgr.OpenDialog(dvo.customMenuDID);
				}
			}

            
		}
		else
		{
			App.EventMgr.Post(EventId.SceneClick, SceneClickType.None);
		}
    }

	#region PopUp MediatorItem

	private Dictionary<uint, CityBuildingMediator> _childrenMediators;

    /// <summary>
    /// Checks run in this order and the first match wins; buildings matching none get the base
    /// mediator.
    /// </summary>
    private Type GetMediatorType(proto_structs.Building building)
    {
        if (CityProxy.IsResBuilding(building))
        {
            return typeof(ResBuildingMediator);
		}
		else if(CityProxy.IsCampBuilding(building.name))
		{
			return typeof(CampBuildingMediator);
		}
		else if(CityProxy.IsReinforce(building))
		{
			return typeof(ReinforceBuildingMediator);
		}
		else if(CityProxy.IsResearchCenter(building))
		{
			return typeof(ResearchBuildingMediator);
        }
        return typeof(CityBuildingMediator);
    }

    /// <summary>
    /// Calls OnRemove on each tracked mediator; the entries stay in the dictionary.
    /// </summary>
    public void RemoveChildrenMediators()
    {
        foreach (var kv in _childrenMediators)
        {
            kv.Value.OnRemove();
        }
    }

    private void OnBuildingLoad(CityBuilding cityBuilding,uint slotId)
	{
        var mediator = App.Game.AttachMediator(GetMediatorType(cityBuilding.building), cityBuilding.gameObject, slotId) as CityBuildingMediator;

        // Dictionary.Add throws if the slot already has a mediator, so a slot must be unloaded
        // before it is loaded again.
        _childrenMediators.Add(slotId,mediator);
	}

    private void OnBuildingUnload(CityBuilding cityBuilding,uint slotId)
    {
        App.Game.RemoveMediator(cityBuilding.gameObject);
        _childrenMediators.Remove(slotId);
    }

	#endregion

    /// <summary>
    /// Set when a building click starts and cleared by the click effect's completion callback;
    /// while set, scene clicks and ClickTheSlot are ignored.
    /// </summary>
    private bool _clickAnimationing = false;

    /// <summary>
    /// Returns false when clicks are locked or a hit was handled here, and true only when no hit
    /// led to a slot with a positive id.
    /// </summary>
    public bool OnSceneClick(RaycastHit[] hits)
    {
        if (_clickAnimationing)
        {
            return false;
        }

        // Resource collector colliders are checked across all hits first, so collecting wins over
        // opening the building. A collector on a slot id of 0 or less falls through to the
        // building pass.
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.name == "ResCollectCollider")
            {
                //incpetion bug : 资源面板打开中，也会出发“采集资源”
                App.EventMgr.Post(EventId.SceneClick, SceneClickType.None);
				GameObject go = hit.collider.gameObject;
				CityBuildingSlot slotObj = NGUITools.FindInParents<CityBuildingSlot>(go);
				if (slotObj != null)
				{
					int slot = (int)slotObj.building.building.slot;
					if (slot > 0)
					{
                        OnResourceCollectClicked((uint)slot);
                       
			            return false;
					}
				}
            }
        }
        
        // The first hit in array order under a slot with a positive id is clicked, and the lock
        // stays until its click animation completes.
        foreach (RaycastHit hit in hits)
        {
            GameObject go = hit.collider.gameObject;
			CityBuildingSlot slotObj = NGUITools.FindInParents<CityBuildingSlot>(go);
			if (slotObj != null)
			{
				int slot = (int)slotObj.building.building.slot;

				if (slot > 0)
				{
                    if (App.ProxyMgr.BattleProxy.IsSelfCityInBattle() && slot == (int)BuildingSlot.City_Wall) // disable main_building click when in unclear attack
                    {
                        App.EventMgr.Post(EventId.SceneClick, SceneClickType.None);
                        return false;
                    }

                    _clickAnimationing = true;
                    this.OnBuildingClicked((uint)slot);
                    ClickEffectAnim.Add(slotObj.gameObject, () =>
                    {
                        _clickAnimationing = false;
                    });

					return false;
				}
			}
        }

        return true;
    }

    /// <summary>
    /// A main-city slot clicked while the outer city scene is shown switches scenes first and then
    /// re-sends the focus and click as events. Any other slot is clicked directly and locked until
    /// its animation ends.
    /// </summary>
    public void ClickTheSlot(int slotId)
    {
        if (_clickAnimationing)
        {
            return;
        }

        _clickAnimationing = true;

        CityBuildingSlot slotObj = this.GetSlot(slotId);

        //LandMark System
        if (App.ProxyMgr.OuterCityProxy.IsSlotInMainCity((uint) slotId) && App.SceneMgr.IsInOuterCityScene)
        {
            GameUtils.SwitchToCityScene(null, () =>
            {
                App.EventMgr.Post(EventId.CityViewInteractiveFocusToSlot, (uint)slotId);
                App.EventMgr.Post(EventId.CityViewInteractiveClickTheSlot, slotId);
            },null);
        }
        else
        {
            this.OnBuildingClicked((uint)slotId);
            ClickEffectAnim.Add(slotObj.gameObject, () =>
            {
                _clickAnimationing = false;
            });
        }
        
    }

    /// <summary>
    /// Both wall setters do nothing until a wall object has been loaded and registered in
    /// BuildingPostProc.
    /// </summary>
    public void SetWallDamage(float[] damage)
    {
        if (this.BuildingWall != null)
        {
            this.BuildingWall.SetFrontDamage(damage);
        }
    }

    public void SetWallCollapsed(bool collapsed, bool playEffect)
    {
        if (BuildingWall != null)
        {
            this.BuildingWall.SetDamaged(collapsed, playEffect);
        }
    }
}
