/*
 * Shows one reward by creating a TournamentRewardScrap from the prefab, filling it and parenting
 * it under trItemRoot.
 */
using UnityEngine;

public class TournamentScoreRewardListItem : MonoBehaviour
{
    public Transform trItemRoot;
    public TournamentRewardScrap pfbItem;

    public void SetData(proto_structs.Reward ri)
    {
        TournamentRewardScrap scrap = GameObject.Instantiate(this.pfbItem);
        scrap.SetData(ri);
        Utils.AddChildAndReset(this.trItemRoot.gameObject, scrap.gameObject, true, true);
    }
}
