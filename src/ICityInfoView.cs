using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A view opened in the city info menu: it gives the menu items, the item template and the
/// parent for the items, and hears where the menu ended up.
/// </summary>
public interface ICityInfoView
{
    List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos();
    UnityEngine.Object GetMenuItemTemplate();
    GameObject GetMenuGo();
    IEnumerator LoadSubBuildingInfoViewCor();
    void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount);
}
