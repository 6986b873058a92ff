/*
 * Maps each chrome kind to its view class, mediator class and prefab name in one static table. The
 * static constructor fills that table before any static member is used, and the three getters read
 * from it. A kind with no entry makes the dictionary indexer throw KeyNotFoundException. Each
 * instance keeps lists of menus and a sorting order that is copied to a UIPanel on the same game
 * object. Open runs OpeningAnimation, which starts Open on every origin menu as subtasks of one
 * MultiTask, and InitMenus gives this chrome to each menu in allMenus.
 */
using System;
using System.Collections.Generic;

[Serializable]
public abstract class Chrome : GUIView
{
    public enum ChromeType
    {
        MainChrome,
        MapChrome
	};       

    public class ChromeInfo
    {
        public Type classType;
        public Type mediatorType;
        public string prefabName;
        public ChromeInfo(Type classType, Type mediatorType, string prefabName)
        {
            this.classType = classType;
            this.mediatorType = mediatorType;
            this.prefabName = prefabName;
        }
    }

    static public Dictionary<ChromeType, ChromeInfo> chromeTypeMap;

    static Chrome()
    {
        Dictionary<ChromeType, ChromeInfo> dict = new Dictionary<ChromeType, ChromeInfo>();
		dict.Add(ChromeType.MainChrome,        new ChromeInfo(typeof(MainChrome), typeof(MainChromeMediator), "MainChrome")); 
		// The map kind is registered with MapChromeT as its class type; GetClassType returns that
		// type for MapChrome.
		dict.Add(ChromeType.MapChrome,         new ChromeInfo(typeof(MapChromeT), typeof(MapChromeMediator), "MapChrome"));
        chromeTypeMap = dict;
    }

    public static Type GetClassType(Chrome.ChromeType chromeType)
    {
        return chromeTypeMap[chromeType].classType;
    }

    public static string GetPrefabName(Chrome.ChromeType chromeType)
    {
        return chromeTypeMap[chromeType].prefabName;
    }

    public static Type GetMediatorType(Chrome.ChromeType chromeType)
    {
        return chromeTypeMap[chromeType].mediatorType;
    }

	public ChromeType type;
	protected int _sortingOrder;
	protected List<ChromeIconsMenu> _originMenus = new List<ChromeIconsMenu>();
	public List<ChromeIconsMenu> allMenus = new List<ChromeIconsMenu>();
	protected List<ChromeIconsMenu> _TopLeftMenus = new List<ChromeIconsMenu>();

    public int SortingOrder
	{
		get
		{
			return _sortingOrder;
		}
		set
		{
			_sortingOrder = value;
			// If the game object has no UIPanel, only the stored value changes, and the getter
			// still returns it.
			UIPanel panel = this.gameObject.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.sortingOrder = _sortingOrder;
			}
		}
	}

	public System.Collections.IEnumerator Open()
	{
		yield return OpeningAnimation();
	}

	public virtual System.Collections.IEnumerator OpeningAnimation()
	{
		// All origin menus are added before Exec is called, so they run as one group instead of
		// one after another.
		MultiTask openOriginMenuTask = new MultiTask();
		foreach(ChromeIconsMenu menu in _originMenus)
		{
			openOriginMenuTask.AddSubTask(menu.Open());
        }
        yield return openOriginMenuTask.Exec();
	}

	public virtual System.Collections.IEnumerator ClosingAnimation()
	{
		yield break;
	}

	public void InitMenus()
	{
		// The list is copied first because InitMenu could add to or remove from allMenus. Changing
		// a List while a foreach runs over it throws InvalidOperationException.
		ChromeIconsMenu[] snapshot = allMenus.ToArray();
		foreach(ChromeIconsMenu menu in snapshot)
		{
			menu.InitMenu(this);
		}
	}

    public virtual void InitChrome()
    {
    }
}
