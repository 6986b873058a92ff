/*
 * Lists the reward tiers for tournament ranks. SetData instantiates one
 * TournamentRankRewardListItem per tier up front and keeps each one inactive under the dialog. The
 * ListView then shows them by activating the stored item for each index, instead of spawning new
 * rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentRankRewardDialog : GUIDialog
{
    public const string I18N_TITLE = "dialog.tournament_rank_reward.title";

    public UILabel lblTitle;
    public ListView lsvRewards;
    public TournamentRankRewardListItem pfbItem;

    public float rewardVerticalInterval = 60f;
    private List<TournamentRankRewardListItem> items = new List<TournamentRankRewardListItem>();

    public void SetData(List<proto_structs.TournamentRankReword> voList)
    {
        lblTitle.text = DI18n.T(I18N_TITLE);
        foreach (var vo in voList)
        {
            // Each item sizes itself in its own SetData, so it must be filled before the ListView
            // asks for heights.
            var item = Instantiate(pfbItem);
            item.SetData(vo);
            Utils.SetActive(item.gameObject, false);
            Utils.AddChildAndReset(this.gameObject, item.gameObject);
            items.Add(item);
        }

        lsvRewards.getItemCountHandler = () => items.Count;
        // Row height is the item's GUIAnchor height, as resized by the item for its reward count,
        // plus rewardVerticalInterval of spacing.
        lsvRewards.getItemHeightHandler = (idx) => items[idx].GetComponent<GUIAnchor>().Height + rewardVerticalInterval;
        lsvRewards.getItemHandler = (idx) =>
        {
            var item = items[idx];
            Utils.SetActive(item.gameObject, true);
            return item.gameObject;
        };
        lsvRewards.updateItemDataHandler = (obj, index) => { };

        lsvRewards.ResetPosition();
        lsvRewards.ReloadData();
    }
}
