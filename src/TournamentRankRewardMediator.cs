/*
 * Casts the open parameter to the list of rank reward tiers and passes it to the dialog's SetData.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentRankRewardMediator : Mediator<TournamentRankRewardDialog>
{
    public override void OnOpen(object param)
    {
        var vo = param as List<proto_structs.TournamentRankReword>;
        View.SetData(vo);
    }
}
