/*
 * Reward grid for the daily-activity collect dialog. SetData binds the grid callbacks to the given
 * list and reloads the grid, and the mediator drives the button fields.
 */
using System.Collections.Generic;
using UnityEngine;
using proto_structs;

public class DailyActivityColloectDialog : GUIDialog
{
    public UIButton btnClickButton;
    public UILabel lblButtonText;

    public GridView gridRewards;
    public TournamentScoreRewardListItem pfbListItem;

    private List<Reward> voList = null;
    public void SetData(List<Reward> rewardList)
    {
        voList = rewardList;

        gridRewards.getItemCountHandler = () => {
            return voList.Count;
        };

        gridRewards.getItemHandler = (int row, int col) =>
        {
            // Five items per row, so row 2, column 4 maps to index 14.
            int index = row * 5 + col;
            TournamentScoreRewardListItem item = GameObject.Instantiate(pfbListItem) as TournamentScoreRewardListItem;
            item.SetData(voList[index]);
            return item.gameObject;
        };
        gridRewards.returnItemHandler = (GameObject item, int row, int col) =>
        {
            // Rows are destroyed rather than pooled, and each item is filled when it is created,
            // so the update handler below does nothing.
            DestroyImmediate(item);
        };
        gridRewards.updateItemDataHandler = (GameObject item, int row, int col) =>
        {
        };

        gridRewards.ResetPosition();
        gridRewards.ReloadData();
    }

}
