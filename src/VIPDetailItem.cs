/*
 * Fills one VIP tier panel: a vertically stacked list of the tier's visible perks inside a scroll
 * view, and a centered row of reward icons beneath. SetData rebuilds the perk rows from scratch on
 * each call and sizes the scroll bounds from their total height. It then passes the rewards to
 * SetVipExtraAward, which reuses a pool of icon objects kept across calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class VIPDetailItem : MonoBehaviour
{
    public GameObject scrollRegion;
    public GameObject vipPropItemTeamplate;
    public ScrollView scrollView;
    public UILabel lblVIPLevel;
    public UISprite sprVIPLevel;
    public float itemVertSpacing = 5;
    public UIGrid grid;
    public GameObject dropItemTemp;

    /// <summary>
    /// Center point for the reward row; SetData resets it on every call before SetVipExtraAward
    /// uses it.
    /// </summary>
    private Vector3 originGridPos = Vector3.zero;
    public UILabel rewardTitle;
    /// <summary>
    /// Pool of reward icons that only grows. Surplus entries are hidden rather than destroyed.
    /// </summary>
    private List<GameObject> awards = new List<GameObject>();

    public void SetData(int vipLevel, List<VIPProxy.VIPPropertyVO> vos, List<DropItemVO> awardList = null)
    {
        lblVIPLevel.text = vipLevel.ToString();
        sprVIPLevel.spriteName = vipLevel > 0 ? GDSKit.vip.GetInstance(vipLevel).vip_icon : "vip_icon_0";
        Utils.DestroyAllChildren(scrollRegion);
        GUIAnchor rAnchor = scrollRegion.GetComponent<GUIAnchor>();
        float nextY = 0;

        originGridPos = new Vector3(303, -143, 0);
        foreach (VIPProxy.VIPPropertyVO vo in vos)
        {
            if (!vo.Visible())
            {
                continue;
            }
            var tWin = Instantiate(vipPropItemTeamplate);
            var subPropItem = tWin.GetComponent<VIPDetailPropItem>();
            var tWinAnchor = tWin.GetComponent<GUIAnchor>();
            Utils.AddChildAndReset(scrollRegion, tWin, true, true);
            tWinAnchor.Position = new Vector2(0, nextY);
            tWin.SetActive(true);

            subPropItem.SetData(vo);

            // Row height is the absolute distance from the name label's local y down past its
            // height, e.g. a label at y -10 with height 20 gives 30.
            tWinAnchor.Height = Mathf.Abs(subPropItem.lblName.gameObject.transform.localPosition.y - subPropItem.lblName.height);

            rAnchor.SetDirty();
            rAnchor.ForceUpdateLayouts(true);
            // Rows go downward: with height 30 and spacing 5 they sit at y 0, -35 and -70. nextY
            // ends at -105, which includes one trailing spacing.
            nextY -= (tWinAnchor.Height + itemVertSpacing);
        }

        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("vip_level", vipLevel);
        rewardTitle.text = DI18n.T("dialog.vip.vip_rewards", values);
        SetBounds(rAnchor.Width, Mathf.Abs(nextY));

        SetVipExtraAward(awardList);
    }

    /// <summary>
    /// An NGUI clip region holds its center in x,y and its size in z,w, so this is the top-left
    /// corner, e.g. a clip of (0, 0, 400, 300) gives (-200, 150).
    /// </summary>
    private Vector3 CalcTopLeft()
    {
        Vector4 t = scrollView.panel.baseClipRegion;
        return new Vector3(t.x - t.z / 2, t.y + t.w / 2, 0f);
    }

    private void SetBounds(float totalWidth, float totalLength)
    {
        Vector3 minPos = CalcTopLeft();
        float extraWidth = scrollView.panel.baseClipRegion.z;
        float extraLength = scrollView.panel.baseClipRegion.w;

        // Bounds are never smaller than the visible clip area, so short content fills the view,
        // e.g. 120 of content in a clip 300 high becomes 300.
        totalLength = Mathf.Max(totalLength, extraLength);
        totalWidth = Mathf.Max(totalWidth, extraWidth);

        scrollView.panel.GetViewSize();
        Vector3 center = new Vector3(minPos.x + totalWidth / 2, minPos.y - totalLength / 2, 0f);
        Vector3 size = new Vector3(totalWidth, totalLength, 0f);
        scrollView.SetBounds(new Bounds(center, size));
    }

    private void SetVipExtraAward(List<DropItemVO> awardList)
    {
        if (awardList == null)
        {
            return;
        }
        // Shifts left by half a cell per extra icon so the row is centered on originGridPos.x;
        // with cellWidth 100 and 3 awards, x = 303 - 100 = 203.
        grid.transform.localPosition = new Vector3(originGridPos.x - grid.cellWidth / 2 * (awardList.Count - 1), originGridPos.y, 0);
        // When growing, pooled icons are refreshed and new ones are created for the remainder.
        // Otherwise the first awardList.Count pooled icons are refreshed and the rest are hidden.
        if (awardList.Count > awards.Count)
        {
            var listAwards = new List<GameObject>();
            for (int i = 0; i < awardList.Count; i++)
            {
                GameObject item = null;
                if (i < awards.Count)
                {
                    item = awards[i];
                    item.SetActive(true);
                    item.name = "item" + i;
                    var ii = item.GetComponent<DropItem>();
                    ii.SetData(awardList[i]);
                }
                else
                {
                    item = NGUITools.AddChild(grid.gameObject, dropItemTemp);
                    item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    listAwards.Add(item);

                    item.SetActive(true);
                    item.name = "item" + i;
                    var ii = item.GetComponent<DropItem>();
                    ii.SetData(awardList[i]);
                    var count = ii.count.transform;
                    count.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                    var label = ii.gridLabel.transform;
                    label.localPosition = new Vector3(label.localPosition.x, label.localPosition.y - 10, label.localPosition.z);
                }
            }
            // New icons join the pool only after the loop, so awards.Count stays fixed while
            // indices are compared against it.
            awards.AddRange(listAwards);
        }
        else
        {
            for (int i = 0; i < awards.Count; i++)
            {
                var item = awards[i];
                if (i < awardList.Count)
                {
                    item = awards[i];
                    item.SetActive(true);
                    item.name = "item" + i;
                    var ii = item.GetComponent<DropItem>();
                    ii.SetData(awardList[i]);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }
        grid.repositionNow = true;
    }
}
