/*
 * Opens the alliance leaderboard dialog, passing on the open parameter as an
 * RpTournamentAllianceRankList.
 */
using UnityEngine;

using proto_structs;

public class TournamentAllianceRankMediator : Mediator<TournamentAllianceRankDialog> {
    public override void OnOpen(object param) {
        var arg = param as RpTournamentAllianceRankList;
        View.SetData(arg);
    }
}
