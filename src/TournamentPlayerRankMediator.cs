/*
 * Casts the open parameter to the leaderboard reply and passes it to the dialog's SetData.
 */
using UnityEngine;

public class TournamentPlayerRankMediator : Mediator<TournamentPlayerRankDialog>
{
    public override void OnOpen(object param)
    {
        var vo = param as proto_structs.RpTournamentPlayerRankList;
        View.SetData(vo);
    }
}
