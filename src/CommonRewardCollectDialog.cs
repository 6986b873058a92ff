/*
 * Shows a grid of rewards with one claim button. Init binds the grid callbacks to the given array
 * and reloads the grid. A button click is passed on to ClaimClkFunc, which the mediator sets after
 * calling Init.
 */
using UnityEngine;
using System;
using proto_structs;

public class CommonRewardCollectDialog : GUIDialog
{
    public UIButton btnClickButton;
    public UILabel lblButtonText;
    public GridView gridRewards;
    public TournamentScoreRewardListItem pfbListItem;

    private Reward[] mVoList;
    private System.Action mOnClaimClickFunc = null;
    public System.Action ClaimClkFunc
    { get { return mOnClaimClickFunc; } set { mOnClaimClickFunc = value; } }

    public void Init(Reward[] reward_list)
    {
        mVoList = reward_list;

        gridRewards.getItemCountHandler = () => {
            return mVoList.Length;
        };

        gridRewards.getItemHandler = (int row, int col) =>
        {
            // Assumes five items per grid row, so row 1, column 2 maps to index 7.
            int index = row * 5 + col;
            TournamentScoreRewardListItem item = GameObject.Instantiate(pfbListItem) as TournamentScoreRewardListItem;
            item.SetData(mVoList[index]);
            return item.gameObject;
        };
        gridRewards.returnItemHandler = (GameObject item, int row, int col) =>
        {
            // Returned items are destroyed rather than pooled, and each item gets its data when it
            // is created, which is why the update handler below does nothing.
            DestroyImmediate(item);
        };
        gridRewards.updateItemDataHandler = (GameObject item, int row, int col) =>
        {
        };

        gridRewards.ResetPosition();
        gridRewards.ReloadData();
    }

    public void OnClaimBtnClicked()
    {
        if (mOnClaimClickFunc != null)
        {
            mOnClaimClickFunc();
        }
    }
}
