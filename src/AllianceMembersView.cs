/*
 * Shows an alliance's members. AllianceMemberListView keeps a sorted copy of the member list and
 * feeds it to a ListView. It reuses pooled AllianceMemberItem rows, each drawing one member and
 * reporting a tap by player id. A drag past the bottom raises hdlRequestData at most once per
 * requestDataInterval seconds of real time. AllianceMembersView switches between that list and the
 * title explanation and tells hdlOnMembersShowChange which one is showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One member row: icon, name, level, title and power; a tap reports the player id.
/// </summary>
public class AllianceMemberItem : MonoBehaviour
{
    public UISprite sprPlayerIcon;
    public UILabel lblPlayerName;
    public UILabel lblPlayerLevel;
    public UILabel lblTitle;
    public UISprite sprTitle;
    public UILabel lblPower;

    public Action<string> hdlClicked;

    /// <summary>
    /// Empty until SetData, so a tap on an undrawn row reports an empty id.
    /// </summary>
    string mPlayerId = string.Empty;

    public void SetData(proto_structs.AllianceMember data)
    {
        mPlayerId = data.playerId;
        sprPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, data.playerIcon);
        lblPlayerName.text = data.playerName;
        lblPlayerLevel.text = data.playerLevel.ToString();
        // The title text and its icon both come from AllianceProxy, keyed by the member's title
        // value.
        lblTitle.text = AllianceProxy.getTitle(data.title);
        sprTitle.spriteName = AllianceProxy.getTitleIcon(data.title);
        lblPower.text = data.power.ToString();
    }

    void OnClick()
    {
        if (hdlClicked != null)
            hdlClicked(mPlayerId);
    }
}

/// <summary>
/// Member list, highest title first and then by power; a drag past the end asks for more.
/// </summary>
public class AllianceMemberListView : MonoBehaviour
{
    public ListView listView;
    public AllianceMemberItem itemTemplate;
    public float itemHeight = 100f;
    public float requestDataInterval = 1f;

    public Action hdlRequestData;
    public Action<string> hdlMemberClicked;

    Queue<AllianceMemberItem> mPool = new Queue<AllianceMemberItem>();
    List<proto_structs.AllianceMember> mDataList = new List<proto_structs.AllianceMember>();
    /// <summary>
    /// Starting far in the past lets the first drag past the end ask at once.
    /// </summary>
    float mLastRequestTime = -9999f;

    /// <summary>
    /// Must run before SetData, since the ListView reaches the data only through these handlers.
    /// </summary>
    public void Init()
    {
        listView.getItemCountHandler = () => mDataList.Count;
        listView.getItemHeightHandler = index => itemHeight;
        listView.getItemHandler = getItem;
        // A returned row is hidden and queued for reuse by getItem.
        listView.returnItemHandler = (item, index) =>
        {
            Utils.SetActive(item, false);
            mPool.Enqueue(item.GetComponent<AllianceMemberItem>());
        };
        listView.updateItemDataHandler = (item, index) => item.GetComponent<AllianceMemberItem>().SetData(mDataList[index]);
        listView.dragEndFromBottom = () =>
        {
            // Example with an interval of 1: after a request at 3.0 s, drags before 4.0 s are
            // ignored.
            if (mLastRequestTime + requestDataInterval > Time.realtimeSinceStartup)
                return;
            mLastRequestTime = Time.realtimeSinceStartup;
            if (hdlRequestData != null)
                hdlRequestData();
        };
    }

    public void ClearData()
    {
        mDataList.Clear();
        listView.Clear();
        listView.ReloadData();
    }

    /// <summary>
    /// Replaces the whole list instead of merging, so each call must carry every member to show.
    /// The copy keeps the sort from reordering the caller's list.
    /// </summary>
    public void SetData(List<proto_structs.AllianceMember> memberList)
    {
        mDataList = new List<proto_structs.AllianceMember>(memberList);
        // Lower title values come first, and within a title higher power comes first. For example,
        // members with title 2 and powers 500 and 800 sort as 800 then 500, both after any member
        // with title 1. List.Sort is not stable, so members equal in both may swap.
        mDataList.Sort((a, b) =>
        {
            if (a.title != b.title)
                return a.title.CompareTo(b.title);
            return b.power.CompareTo(a.power);
        });
        listView.Clear();
        listView.ReloadData();
    }

    GameObject getItem(int index)
    {
        AllianceMemberItem item;
        if (mPool.Count > 0)
        {
            item = mPool.Dequeue();
        }
        else
        {
            item = ((GameObject)Instantiate(itemTemplate.gameObject)).GetComponent<AllianceMemberItem>();
            // Hooked once at creation; it reads hdlMemberClicked at tap time, so later changes to
            // that handler apply to pooled rows.
            item.hdlClicked = id => { if (hdlMemberClicked != null) hdlMemberClicked(id); };
        }
        Utils.SetActive(item.gameObject, true);
        return item.gameObject;
    }
}

/// <summary>
/// Alliance members page: a members tab with the member list and a titles tab that explains the
/// titles.
/// </summary>
public class AllianceMembersView : GUIView
{
    public AllianceMemberListView memberListView;
    public UIToggle tglMembers;
    public UIToggle tglTitles;
    public GameObject titlesRoot;

    public Action<bool> hdlOnMembersShowChange;

    /// <summary>
    /// Calls OnTabChange directly, so the view and listener update even if the toggle's own change
    /// event does not run.
    /// </summary>
    public void ShowMembersView()
    {
        tglMembers.value = true;
        OnTabChange();
    }

    /// <summary>
    /// Bound to both tabs' change; tells the mediator whether the member list shows.
    /// </summary>
    public void OnTabChange()
    {
        // Only the members toggle is read; any other state shows the titles.
        bool showMembers = tglMembers.value;
        Utils.SetActive(memberListView.gameObject, showMembers);
        Utils.SetActive(titlesRoot, !showMembers);
        if (hdlOnMembersShowChange != null)
            hdlOnMembersShowChange(showMembers);
    }
}
