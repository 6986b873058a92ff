/*
 * Keeps a set of icon menus parented under this object and lays out the visible ones in a row. The
 * row starts from a point derived from RightEdge and the total width, and the background is
 * resized to span the row.
 */
using System.Collections.Generic;
using UnityEngine;

public class TopLeftMenuLayout : MonoBehaviour
{
    public GameObject RightEdge;
    public GameObject Background;

    private List<ChromeIconsMenu> mMenuList = new List<ChromeIconsMenu>();
    
    public List<ChromeIconsMenu> TopLeftMenus
    {
        get
        {
            return mMenuList;
        }
    }

    private void Awake()
    {
    }

    public void AddSubMenu(ChromeIconsMenu menu)
    {
        mMenuList.Add(menu);
        Utils.AddChildAndReset(gameObject, menu.gameObject, true, true);
    }

    /// <summary>
    /// Adds up the widths of the visible menus, works out the row's left start, places each menu
    /// left to right, and then sizes and centres the background.
    /// </summary>
    public void Layout()
    {
        List<ChromeIconsMenu> visibleMenus = FindVisibleMenus();
        float width = 0;
        float heigth = 0;
        int menuCount = visibleMenus.Count;
        for (int i = 0; i < menuCount; i++)
        {
            ChromeIconsMenu menu = visibleMenus[i];
            GUIAnchor anchor = menu.GetComponent<GUIAnchor>();
            width += anchor.width;
            heigth = (heigth < anchor.height ? anchor.height : heigth);
        }
        Vector3 from = RightEdge.transform.localPosition;
        Vector3 to = from;
        // The start x is RightEdge's x minus the total width; for example, 300 - 200 gives 100.
        to.x -= width;
        to.y = transform.position.y;

        Vector3 leftPer = transform.position;
        leftPer.x -= width * 0.5f;
        // The start is limited to at most half the width left of this object's world x; for
        // example, with x 0 and width 200, a start of 100 becomes -100.
        if (to.x > leftPer.x)
        {
            to.x = leftPer.x;
        }

        // Keeps the left start for centring the background once the menus have moved.
        Vector3 subPos = to;
        for (int i = 0; i < menuCount; i++)
        {
            ChromeIconsMenu menu = visibleMenus[i];
            GUIAnchor anchor = menu.GetComponent<GUIAnchor>();
            Transform trans = menu.GetComponent<Transform>();
            trans.localPosition = to;
            to.x += anchor.width;
        }

        if (menuCount > 0)
        {
            Background.gameObject.SetActive(true);
            UISprite sp = Background.GetComponent<UISprite>();
            sp.width = (int)width;
            Transform trans = sp.GetComponent<Transform>();
            Vector3 posi = trans.localPosition;
            // Centres the background on the row: left start plus half the width.
            posi.x = subPos.x + width * 0.5f;
            trans.localPosition = posi;
        }
        else
        {
            Background.gameObject.SetActive(false);
        }
    }

    private List<ChromeIconsMenu> FindVisibleMenus()
    {
        List<ChromeIconsMenu> visibleMenus = new List<ChromeIconsMenu>();
        int menuCount = mMenuList.Count;
        for (int i = 0; i < menuCount; i++)
        {
            ChromeIconsMenu menu = mMenuList[i];
            // Every added menu must implement ITopLeftIconMenu, or this cast throws.
            ITopLeftIconMenu iMenu = (ITopLeftIconMenu)menu;
            if (iMenu.isShown)
            {
                visibleMenus.Add(menu);
            }
        }
        return visibleMenus;
    }
}
