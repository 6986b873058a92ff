/*
 * Draws one rank tier: a localized rank-range caption above a grid of reward scraps, five per row.
 * The background and bounding box are sized to fit the number of rows. GetSlotLocalPosition
 * centres the five columns on the middle one.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentRankRewardListItem : MonoBehaviour
{
    private const string I18N_RANK_RANGE = "dialog.tournament_rank_reward.order";

    public GUIAnchor boundingBox;
    public UILabel lblRankRange;
    public GUIAnchor sprBg;
    public TournamentRewardScrap pfbScrap;
    public Transform trScrapRoot;

    public float topMargin = 40f;
    public float bottomMargin = 40f;
    public float horizontalInterval = 200f;
    public float verticalInterval = 150f;
    public float bgStartMargin = 52f;

    public void SetData(proto_structs.TournamentRankReword vo)
    {
        var paramDict = new Dictionary<string, object>();
        paramDict.Add("tournament_rank", GetRankStr(vo));
        lblRankRange.text = DI18n.T(I18N_RANK_RANGE, paramDict);

        var maxCount = vo.rewards.Count;
        // With no rewards, only the caption is set and the background keeps its prefab size.
        if (maxCount <= 0)
        {
            return;
        }
        // Ceiling division by five. Example: 7 rewards give 1 + 1 = 2 rows, and 10 rewards give 2
        // rows.
        var row = maxCount / 5 + (0 == maxCount % 5 ? 0 : 1);
        // Example with 2 rows: 40 + 40 + 2 × scrap height + 1 × 150. The bounding box then adds
        // bgStartMargin on top.
        sprBg.Height = topMargin + bottomMargin + row * pfbScrap.Height + (row - 1) * verticalInterval;
        sprBg.SetDirty();
        boundingBox.height = sprBg.height + bgStartMargin;
        boundingBox.SetDirty();
        for (int i = 0; i < maxCount; i++)
        {
            var tmpRow = i / 5;
            var tmpCol = i % 5;
            var scrap = Object.Instantiate(pfbScrap);
            scrap.SetData(vo.rewards[i]);
            Utils.AddChildAndReset(trScrapRoot.gameObject, scrap.gameObject);
            scrap.transform.localPosition = GetSlotLocalPosition(tmpRow, tmpCol);
        }
    }

    public Vector3 GetSlotLocalPosition(int row, int col)
    {
        // Columns 0 to 4 map to offsets of -2 to +2 times (scrap width + horizontalInterval), so
        // column 2 sits at x = 0. The y position steps down from topMargin by scrap height plus
        // verticalInterval per row, with a further half of the scrap width.
        return new Vector3((pfbScrap.Width + horizontalInterval) * (col - 2), 
            -(topMargin + (pfbScrap.Height + verticalInterval) * row + pfbScrap.Width / 2f),
            0f);
    }

    private string GetRankStr(proto_structs.TournamentRankReword vo)
    {
        var begin = "[ffd340]";
        var end = "[-]";

        // A negative endRank marks an open-ended tier, so startRank 101 shows as 101+. Equal
        // bounds show a single number, and anything else shows start-end. The numbers are wrapped
        // in a colour tag.
        if (vo.endRank < 0)
        {
            return begin + vo.startRank + end + "+";
        }
        if (vo.startRank == vo.endRank)
        {
            return begin + vo.startRank + end;
        }
        return begin + vo.startRank + "-" + vo.endRank + end;
    }
}
