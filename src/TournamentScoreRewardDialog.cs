/*
 * Shows a list of rewards in a grid: SetData keeps the list and gives the GridView callbacks that
 * build one list item per reward from a prefab, and destroy it when the grid returns it.
 */
using proto_structs;
using System.Collections.Generic;
using UnityEngine;

public class TournamentScoreRewardDialog : GUIDialog
{
    public const string I18N_CONFIRM = "button.confirm";

    public UILabel lblConfirm;

    public GridView gridRewards;
    public TournamentScoreRewardListItem pfbListItem;

    private List<Reward> voList;

    public void SetData(List<Reward> rewardList)
    {
        this.voList = rewardList;
        this.lblConfirm.text = DI18n.T(I18N_CONFIRM);
        this.gridRewards.getItemCountHandler = () =>
        {
            return this.voList.Count;
        };
        this.gridRewards.getItemHandler = (row, col) =>
        {
            // Assumes five cells per row, so row 2, column 3 maps to reward 13.
            int index = row * 5 + col;
            var item = GameObject.Instantiate(this.pfbListItem);
            item.SetData(this.voList[index]);
            return item.gameObject;
        };
        this.gridRewards.returnItemHandler = (item, row, col) =>
        {
            GameObject.DestroyImmediate(item);
        };
        // Left empty because cells are filled once in getItemHandler and destroyed on return,
        // never refilled.
        this.gridRewards.updateItemDataHandler = (item, row, col) =>
        {
        };
        this.gridRewards.ResetPosition();
        this.gridRewards.ReloadData();
    }
}
