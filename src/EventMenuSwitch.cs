/*
 * Builds a column of event-menu rows and slides the NPC in while the rows appear. Init clones the
 * row template once per entry, each inside its own delayed sub-task, and runs them together with
 * the NPC slide in one MultiTask. When all of them finish, every UIPanel is refreshed. The created
 * rows are kept in _menuItems, which the highlight methods walk and Destroy empties. A click goes
 * two ways: the item's clickHandler drives highlighting here, and the UIEventListener forwards the
 * entry to eventMenu.OnMenuSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventMenuSwitch : MonoBehaviour
{
    public int itemBeginOffset = 30;
    public int itemInterval = 30;
    public float openDuration = 0.3f;
    public float closeDuration = 0.3f;
    public float highlightDuration = 0.2f;

    public GameObject menuList;
    public GameObject npc;
    public GameObject menuItemTemplate;
    public EventMenuClick eventMenu;

    public GUIAnchor layout;

    private IEnumerator openingAnim;
    private IEnumerator closingAnim;

    private List<EventMenuItem> _menuItems = new List<EventMenuItem>();

    /// <summary>
    /// Coroutine that yields nothing; it removes every child under menuList and forgets the tracked
    /// rows, so a later Init starts from an empty list.
    /// </summary>
    public IEnumerator Destroy()
    {
        Utils.DestroyAllChildren(menuList);
        _menuItems.Clear();
        yield break;
    }

    /// <summary>
    /// Highlights the clicked row first. Only when that call returns true are the other rows
    /// un-highlighted, and the loop stops at the first of them whose Highlight(false) returns true.
    /// </summary>
    public void OnMenuItemClick(EventMenuItem sender)
    {
        if (sender.Highlight(true))
        {
            foreach (var menu in _menuItems)
            {
                if (menu != sender)
                {
                    if (menu.Highlight(false))
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sets each row's highlight to whether its channel equals the given one, so rows that don't
    /// match are cleared and, when nothing matches, no row stays highlighted.
    /// </summary>
    public void HightItemByChannel(EventMenuMediator.EventMenuChannel channel)
    {
        foreach (var menu in _menuItems)
            menu.Highlight(menu.menuInfo.channel == channel);
    }

    public IEnumerator Init(List<EventMenuClick.EventMenuItemInfo> itemInfos)
    {
        var task = new MultiTask();
        foreach (var info in itemInfos)
        {
            // Per-iteration copy captured by the delayed lambda, so each callback builds its row
            // from its own entry.
            var tempInfo = info;
            task.AddSubTask(
                new DelayTask(() =>
                {
                    // Each sub-task waits info.order * 0.05 s before cloning; for example, order 4
                    // starts after 0.2 s, so lower orders appear first.
                    var menuItemObj = GameObject.Instantiate(menuItemTemplate) as GameObject;
                    menuItemObj.transform.parent = menuList.gameObject.transform;
                    menuItemObj.transform.localPosition = new Vector3(0, 0, 0);
                    // The collider is attached and sized while the clone is still inactive, before
                    // SetActive shows it.
                    var autoCollider = menuItemObj.AddComponent<ResizeCollider>();
                    autoCollider.button = true;
                    autoCollider.ResizeAndReposition();

                    menuItemObj.SetActive(true);

                    var menuItem = menuItemObj.GetComponent<EventMenuItem>();
                    menuItem.menuInfo = tempInfo;
                    menuItem.clickHandler = OnMenuItemClick;

                    // Rows join the list when their delayed callback runs, not when Init iterates.
                    _menuItems.Add(menuItem);

                    switch (tempInfo.type)
                    {
                        case EventMenuClick.EventType.EventChannel:
                            menuItem.Init(tempInfo);
                            break;
                        case EventMenuClick.EventType.Questions:
                            menuItem.Init(tempInfo);
                            break;
                        case EventMenuClick.EventType.GiftCodes:
                            menuItem.Init(tempInfo);
                            break;
                        case EventMenuClick.EventType.GMSChat:
                            menuItem.Init(tempInfo);
                            break;
                        case EventMenuClick.EventType.GMSChatGM:
                            menuItem.Init(tempInfo);
                            break;
                        default:
                            {
                                bool errMsg = true;
                                if (errMsg == true)
                                {
                                    DebugLogger.LogError(string.Format("EventMenu: Type {0} not found", tempInfo.type));
                                }
                            }
                            break;
                    }

                    // Forwards the click and its entry to eventMenu.OnMenuSelect, in addition to
                    // the highlight handler set on the item.
                    UIEventListener.Get(menuItemObj).onClick = eventMenu.OnMenuSelect;
                    UIEventListener.Get(menuItemObj).parameter = tempInfo;
                },
                    info.order * 0.05f)
            );
        }

        // The NPC moves localPositionX from 500 to 0 over openDuration plus itemInterval ms per
        // entry; with the defaults and 5 entries that is 0.3 + 5 * 30 / 1000 = 0.45 s.
        task.AddSubTask(
            new FloatPropertyUpdateAnimation(npc, 500, 0, "localPositionX",
                                                openDuration + itemInfos.Count * itemInterval/1000f));
        yield return task.Exec();

        // Panels are refreshed only after every row and the slide are done; with no registered
        // panels the coroutine just ends.
        if ((UIPanel.list == null) || (UIPanel.list.Count == 0)) yield break; 
        foreach (UIPanel p in UIPanel.list)
            p.Refresh();
    }

    /// <summary>
    /// Waits frame by frame until openingAnim has been assigned, then runs it.
    /// </summary>
    public IEnumerator Open()
    {
        while (openingAnim == null)
            yield return null;
        yield return openingAnim;
    }

    public IEnumerator Close()
    {
        // Clears openingAnim before the closing animation plays, so a later Open waits again for a
        // new opening animation.
        openingAnim = null;
        yield return closingAnim;
    }

    public void HideTemporally()
    {
        gameObject.SetActive(false);
    }

    public void ResumeFromHide()
    {
        gameObject.SetActive(true);
    }
}
