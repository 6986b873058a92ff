/*
 * Guides the player toward finishing one quest. Exec branches on the quest's type and questGDS
 * fields, and each branch either clicks a city building, opens a menu or dialog, or moves the map
 * or the city. Building clicks go through the ClickTheBuilding overloads. Map targets come from
 * FindTile's random sampling or from FindSatisfiedPVETile's nearest-tile search.
 * QuestProxy.bGuideToCityInfoMenu is cleared when Exec starts and set again only on the
 * building-click and PVE paths.
 */
using System.Collections;

/// <summary>
/// The task to show popup window to guide the player to complete quest
/// </summary>
public class QuestGuideTask : Task, EventKit.IEventListener
{
	public QuestGuideTask(Quest q)
	{
		mQ = q;
	}
	
	public Quest quest{
		set{
			mQ = value;		
		}
	}
	
	/// <summary>
	/// The whole run happens on the coroutine's first step. QuestGuideDone is posted after any
	/// branch for a non-null quest, even when no case matches, but an exception thrown by a branch
	/// skips that post.
	/// </summary>
	public override IEnumerator Exec()
	{
		App.ProxyMgr.QuestProxy.bGuideToCityInfoMenu = false;
		if(mQ!=null)
		{
			switch(mQ.type)
			{
				case Quest.QuestType.Construction:
					App.GUIMgr.MainChrome.CloseEventMenu();
					App.EventMgr.Post(EventId.QuestGuideInfoUpdate, 1);
					// Several buildings share these names, so the highest-level one still below
					// quest_target_param1 is chosen. Farms at levels 2, 4 and 5 with target 5 give
					// the level-4 slot. If none is below the target, slot stays -1 and the
					// exception is thrown.
					if(IsMultiBuilding(mQ.questGDS.quest_target))
					{
						int max_level = -1;
						int slot = -1;
						foreach(proto_structs.Building b in App.ProxyMgr.CityProxy.bdlist.Values)
						{
							if(b.name == mQ.questGDS.quest_target && b.level< mQ.questGDS.quest_target_param1 && b.level > max_level)
							{
								max_level = (int)b.level;
								slot = (int)b.slot;
							}
						}
						
						if(slot!=-1)
						{
							ClickTheBuilding(slot);
						}
						else
						{
							throw new UnityEngine.UnityException("I don't know how to guide...");
						}
					}
					else
					{
						ClickTheBuilding(mQ.questGDS.quest_target);
					}
				break;
				
				case Quest.QuestType.Military:
					App.GUIMgr.MainChrome.CloseEventMenu();
					if(mQ.questGDS.quest_type == "train")
					{
						App.EventMgr.Post(EventId.QuestGuideInfoUpdate, 2);
						// A target 'x_y' clicks the building named 'xcamp'.
						ClickTheBuilding(mQ.questGDS.quest_target.Split('_')[0]+"camp");
					}
					else if(mQ.questGDS.quest_type == "pve_level")
					{
						App.EventMgr.Post(EventId.QuestGuideInfoUpdate, 1);
						TrySearchNearestPVETileAndClick();
					}
					else if(mQ.questGDS.quest_type == "gather")
					{
						// Outside the map it only switches scene; on the map it recenters on the
						// player's city.
						if(!App.SceneMgr.IsInMapScene)
						{
							GameUtils.SwitchToMapScene();
						}else{
							MapView.Current.GoTo(App.ProxyMgr.CityProxy.city.Coord());
						}
					}
				break;
				
				case Quest.QuestType.General:
					if(mQ.questGDS.quest_type == "general_enhance_level")
					{
						// Below the unlock level, a confirmation dialog shows the required level
						// instead of opening the general view.
						if(App.ProxyMgr.PlayerProxy.player.level >= GDSKit.function_unlock.GetInstance("general_enhance").player_level)
						{	
							App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.GeneralView, mQ.questGDS.quest_type});
						}
						else
						{
							var text = new System.Collections.Generic.Dictionary<string, object>();
							text.Add("player_level", App.GDSMgr.Getfunction_unlock("general_enhance").player_level);
							string CombatPower = DI18n.T("popup.general_enhance.unlock_level",text);
						
							App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, CombatPower);
						}
					}
					else if(mQ.questGDS.quest_type == "general_skill_level")
					{
						if(App.ProxyMgr.PlayerProxy.player.level >= GDSKit.function_unlock.GetInstance("general_skill").player_level)
						{	
							App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.GeneralView, mQ.questGDS.quest_type});
						}
						else
						{
							var text = new System.Collections.Generic.Dictionary<string, object>();
							text.Add("player_level", App.GDSMgr.Getfunction_unlock("general_skill").player_level);
							string CombatPower = DI18n.T("popup.general_skill.unlock_level",text);
						
							App.GUIMgr.OpenDialog(GUIDialogId.Confirmation, CombatPower);
						}
					}
					else
					{
						App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.GeneralView, null, false});
					}
				break;
				
				case Quest.QuestType.Research:
					// The research view receives the sort of the research's level-1 entry.
					GDSKit.research  q_research= GDSKit.research.GetInstance(mQ.questGDS.quest_target, 1);//现阶段固定等级为1
					App.GUIMgr.MainChrome.OpenEventMenu(new object[]{GUIViewId.ResearchView, q_research.research_sort});
				break;
				
				case Quest.QuestType.Other:
					App.GUIMgr.MainChrome.CloseEventMenu();
					if(mQ.questGDS.quest_type == "move_city")
					{
						App.EventMgr.Post(EventId.QuestGuideInfoUpdate, 1);
						MoveCityTo();
					}
					else if(mQ.questGDS.quest_type == "luckydraw")
					{
						App.GUIMgr.OpenDialog(GUIDialogId.LuckyDraw);
					}
				break;
			}
			//使任务提示框消失
			App.EventMgr.Post(EventId.QuestGuideDone);
		}
		yield break;
	}
	
	private bool IsMultiBuilding(string quest_target)
	{
		return quest_target == "farm" || quest_target == "home" || quest_target == "loggingcamp";
	}
	
	private void ClickTheBuilding(string name)
	{
		proto_structs.Building building = App.ProxyMgr.CityProxy.GetBuilding((b)=>{return b.name==name;});
		
		ClickTheBuilding((int)building.slot);
	}
	
	/// <summary>
	/// The focus event takes the slot as uint and the click event takes it as int, and they are
	/// posted in that order. Outside the city scene, both wait for the scene-switch callback.
	/// </summary>
	private void ClickTheBuilding(int slot)
	{
		App.ProxyMgr.QuestProxy.bGuideToCityInfoMenu = true;
		if(!App.SceneMgr.IsInCityScene)
		{
			GameUtils.SwitchToCityScene(null,()=>
			{
				App.EventMgr.Post(EventId.CityViewInteractiveFocusToSlot,(uint)slot);
				App.EventMgr.Post(EventId.CityViewInteractiveClickTheSlot,slot);
			});
		}
		else
		{
			App.EventMgr.Post(EventId.CityViewInteractiveFocusToSlot,(uint)slot);
			App.EventMgr.Post(EventId.CityViewInteractiveClickTheSlot,slot);
		}
	}
	
	
	/// <summary>
	/// Does nothing when FindTile finds no tile.
	/// </summary>
	private void MoveCityTo()
	{
		MapTileVO tile = FindTile();
		if(tile!=null)
		{
			App.ProxyMgr.MapProxy.MoveTo(tile.coord);
		}
	}

	
	/// <summary>
	/// A quest_target_param1 of 3 selects the neutral camp's region and neutral tiles. Other values
	/// select that level's region of the camp owning the city's tile, and same-camp tiles of that
	/// level. Up to 1001 random points are tried, with x running from region.x to region.x + width
	/// - 1. Returns null if none passes IsTileValid.
	/// </summary>
	private MapTileVO FindTile()
	{
		proto_structs.RpCity city  = App.ProxyMgr.CityProxy.city;
		MapTileVO curTile = App.ProxyMgr.MapProxy.GetTile(city.Coord());
		int targetCamp = (int)proto_structs.CampType.CAMP_TYPE_NEUTRAL;
		int level = mQ.questGDS.quest_target_param1;
		if(level != 3)
		{
			targetCamp = curTile.camp;
		}
		UnityEngine.Rect region;
		region = new UnityEngine.Rect();
		App.ProxyMgr.MapProxy.GetRegionRect(targetCamp,level,out region);
		
		System.Random random = new System.Random();
		MapTileVO empty = new MapTileVO();
		MapTileVO target = null;
		for(var i = 0; i <= 1000;i++)//随机出现x,y不满足条件的值时多侥幸几次
		{
			int x = random.Next((int)region.width) + (int)region.x;
			int y = random.Next((int)region.height) + (int)region.y;
			MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(new Coord(x,y),empty);
			if(tile!=null && IsTileValid(curTile,tile,mQ.questGDS.quest_target_param1))
			{
				target = tile;
				break;
			}
		}
		return target;
	}
	
	private bool IsTileValid(MapTileVO current,MapTileVO tile, int p)
	{
		if(p == 3)
		{
			return tile.IsNeutral();
		}
		else
		{
			return current.IsSameCamp(tile) && tile.level == p;
		}
	}
	
	/// <summary>
	/// The flag is set even when no tile is found. When a tile is found, the map moves to it and
	/// then fires its click handler there.
	/// </summary>
	private void TrySearchNearestPVETileAndClick()
	{
		App.ProxyMgr.QuestProxy.bGuideToCityInfoMenu = true;
		MapTileVO tile = FindSatisfiedPVETile(mQ.questGDS.quest_target_param1);
		if(tile!=null)
		{
			App.ProxyMgr.MapProxy.MoveTo(tile.coord,delegate()
			{
				MapView.Current.onClickHandler(tile.coord);//触发，打开menu
			});
		}
	}
	
	/// <summary>
	/// Keeps same-camp PVE tiles of the given level that are not in raid cooldown and not targeted
	/// by a battling march. The comparer subtracts squared distances from the city: from (10,10), a
	/// tile at (12,10) scores 4 against 9 for (10,13), giving -5 and ordering it ahead.
	/// </summary>
	private MapTileVO FindSatisfiedPVETile(int level)
	{
		System.Collections.Generic.HashSet<Coord> battlingCoords = new System.Collections.Generic.HashSet<Coord>();
		foreach(var pair in App.ProxyMgr.MarchProxy.Marches)
		{
			if(pair.Value.IsBattling())
			{
				battlingCoords.Add(pair.Value.dst);
			}
		}
		
		Coord orig = App.ProxyMgr.CityProxy.city.Coord();
		int myCamp = (int)App.ProxyMgr.PlayerProxy.player.campType;
		System.Predicate<MapTileVO> filter = delegate(MapTileVO obj)
		{
			if(obj.type == MapTileType.PVE && obj.pveLevel == level && obj.IsSameCamp(myCamp))
			{
				ulong t;
				if(App.ProxyMgr.RaidRecordProxy.IsInCoolDown((uint)obj.coord.x,(uint)obj.coord.y,obj.pveLevel, out t))
				{
					return false;
				}
				
				if(battlingCoords.Contains(obj.coord))
					return false;
				return true;
			}
			return false;
		};
		
		MapTileVO tile =  App.ProxyMgr.MapProxy.SearchTileVO(orig, 20,filter,delegate(MapTileVO lhr, MapTileVO rhr) {
			int l = (orig.x - lhr.coord.x) * (orig.x - lhr.coord.x) + (orig.y - lhr.coord.y) * (orig.y - lhr.coord.y);
			int r = (orig.x - rhr.coord.x) * (orig.x - rhr.coord.x) + (orig.y - rhr.coord.y) * (orig.y - rhr.coord.y);
			return l-r;
		});
		return tile;
	}
	
	/// <summary>
	/// Runs the stored callback at most once per assignment.
	/// </summary>
	public virtual void OnEvent(EventId eventId, object param)
	{
		if(callback!=null)
		{
			callback();
			callback = null;
		}
	}
	
	private Quest mQ;
	private System.Action callback;
}
