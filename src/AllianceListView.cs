/*
 * Draws a paged, reusable list of guild summaries. AllianceListView hands its data list to a
 * ListView through callbacks for count, height, row fetch, row return and row drawing. Rows come
 * from a pool of AllianceListItem copies; each row draws one summary and reports button taps by
 * guild id back through the view's handlers. SetData merges each new page into the kept list, and
 * every change rebuilds the whole list through Reload. A drag past the bottom raises
 * hdlRequestData at most once per requestDataInterval seconds of real time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One guild of a guild list: banner text, leader, members, power, and a join button for guilds
/// open to enrollment or an apply button (off once applied) for the others.
/// </summary>
public class AllianceListItem : MonoBehaviour
{
    public UILabel lblName;
    public UILabel lblLeader;
    public UILabel lblMembers;
    public UILabel lblPower;
    public UILabel lblLevel;
    public UILabel lblDesc;
    public UIButton btnJoin;
    public UIButton btnApply;
    public UILabel lblApply;

    public Action<string> hdlBtnJoinClicked;
    public Action<string> hdlBtnApplyClicked;

    /// <summary>
    /// Id of the guild last drawn, which both buttons report; a tap before SetData reports an empty
    /// string.
    /// </summary>
    string mAllianceId = string.Empty;

    public void SetData(proto_structs.AllianceSummary data, proto_structs.AllianceListType listType)
    {
        mAllianceId = data.id;
        lblName.text = AllianceProxy.GetAllianceShowNameText(data.name, data.tag);
        lblLeader.text = data.leaderName;
        lblMembers.text = data.memberCount.ToString();
        lblPower.text = data.power.ToString();
        lblLevel.text = data.level.ToString();
        // Board entries show the guild's own words.
        Utils.SetActive(lblDesc.gameObject, listType == proto_structs.AllianceListType.ALLIANCE_LIST_BOARD);
        // The text is set even while the label is hidden, so switching list types needs no other
        // update.
        lblDesc.text = data.desc;

        // Exactly one of the two buttons shows for any guild.
        Utils.SetActive(btnJoin.gameObject, data.openEnrollment);
        Utils.SetActive(btnApply.gameObject, !data.openEnrollment);
        // Any appliedTime above 0 counts as applied: the apply button stays visible but disabled
        // and reads as applied.
        bool applied = data.appliedTime > 0;
        btnApply.isEnabled = !applied;
        lblApply.text = applied ? DI18n.T("button.applied") : DI18n.T("button.apply");
    }

    public void onBtnJoinClicked()
    {
        if (hdlBtnJoinClicked != null)
            hdlBtnJoinClicked(mAllianceId);
    }

    public void onBtnApplyClicked()
    {
        if (hdlBtnApplyClicked != null)
            hdlBtnApplyClicked(mAllianceId);
    }
}

/// <summary>
/// Paged guild list shared by the recommend, board and search views: pages are merged by guild id
/// in arrival order, and a drag past the end asks for the next page.
/// </summary>
public class AllianceListView : MonoBehaviour
{
    public ListView listView;
    public AllianceListItem itemTemplate;
    public GameObject emptyTip;
    public float itemHeight = 120f;
    public float requestDataInterval = 1f;

    public Action hdlRequestData;
    public Action<string> hdlBtnJoinDirectlyClicked;
    public Action<string> hdlBtnApplyClicked;

    Queue<AllianceListItem> mPool = new Queue<AllianceListItem>();
    List<proto_structs.AllianceSummary> mDataList = new List<proto_structs.AllianceSummary>();
    proto_structs.AllianceListType mListType = proto_structs.AllianceListType.ALLIANCE_LIST_RECOMMENDED;
    /// <summary>
    /// Starting far in the past lets the first drag past the end ask for data at once.
    /// </summary>
    float mLastRequestTime = -9999f;

    /// <summary>
    /// Must run before any data is shown, because the ListView learns the count, rows and drawing
    /// only through these handlers.
    /// </summary>
    public void Init()
    {
        listView.getItemCountHandler = () => mDataList.Count;
        listView.getItemHeightHandler = index => itemHeight;
        listView.getItemHandler = getItem;
        listView.returnItemHandler = returnItem;
        // Every row is drawn with the current mListType, so a SetData with another type changes
        // all rows at the next reload.
        listView.updateItemDataHandler = (item, index) => item.GetComponent<AllianceListItem>().SetData(mDataList[index], mListType);
        listView.dragEndFromBottom = dragToEnd;
    }

    /// <summary>
    /// Empties the list and redraws it; Reload then shows emptyTip because the count is 0.
    /// </summary>
    public void ClearData()
    {
        mDataList.Clear();
        Reload();
    }

    /// <summary>
    /// Shows the empty list tip until data arrives.
    /// </summary>
    public void SetNullData()
    {
        mDataList.Clear();
        Reload();
        Utils.SetActive(emptyTip, true);
    }

    /// <summary>
    /// Merges by guild id: a known guild is replaced in its place and a new one is appended. For
    /// example, [A, B] merged with the page [B2, C] gives [A, B2, C]. The list type passed in
    /// replaces the stored one for all rows.
    /// </summary>
    public void SetData(List<proto_structs.AllianceSummary> allianceList, proto_structs.AllianceListType listType)
    {
        mListType = listType;
        foreach (var summary in allianceList)
        {
            // A linear search for each entry, so a merge costs the page size times the list size.
            int index = mDataList.FindIndex(s => s.id == summary.id);
            if (index >= 0)
                mDataList[index] = summary;
            else
                mDataList.Add(summary);
        }
        Reload();
    }

    /// <summary>
    /// Updates the stored summary in place and redraws. An id not in the list does nothing.
    /// </summary>
    public void RefreshApplyInfo(string allianceId, ulong appliedTime)
    {
        var summary = mDataList.Find(s => s.id == allianceId);
        if (summary == null)
            return;
        summary.appliedTime = appliedTime;
        Reload();
    }

    /// <summary>
    /// Rebuilds every row rather than just the changed one, and shows emptyTip whenever the list is
    /// empty.
    /// </summary>
    void Reload()
    {
        Utils.SetActive(emptyTip, mDataList.Count == 0);
        listView.Clear();
        listView.ReloadData();
    }

    GameObject getItem(int index)
    {
        AllianceListItem item;
        if (mPool.Count > 0)
        {
            item = mPool.Dequeue();
        }
        else
        {
            // Handlers are hooked only when a row is created; pooled rows keep them. The lambdas
            // read the view's handlers at tap time, so handlers set after creation still apply.
            item = ((GameObject)Instantiate(itemTemplate.gameObject)).GetComponent<AllianceListItem>();
            item.hdlBtnJoinClicked = id => { if (hdlBtnJoinDirectlyClicked != null) hdlBtnJoinDirectlyClicked(id); };
            // Lists without an apply handler apply through the join handler.
            item.hdlBtnApplyClicked = id =>
            {
                var hdl = hdlBtnApplyClicked != null ? hdlBtnApplyClicked : hdlBtnJoinDirectlyClicked;
                if (hdl != null) hdl(id);
            };
        }
        Utils.SetActive(item.gameObject, true);
        return item.gameObject;
    }

    /// <summary>
    /// Returned rows are hidden and queued for the next getItem.
    /// </summary>
    void returnItem(GameObject item, int index)
    {
        Utils.SetActive(item, false);
        mPool.Enqueue(item.GetComponent<AllianceListItem>());
    }

    void dragToEnd()
    {
        // Example with an interval of 1: a request at 5.0 s blocks a drag at 5.4 s, because 5.0 +
        // 1 > 5.4, and allows one at 6.2 s.
        if (mLastRequestTime + requestDataInterval > Time.realtimeSinceStartup)
            return;
        mLastRequestTime = Time.realtimeSinceStartup;
        if (hdlRequestData != null)
            hdlRequestData();
    }
}
