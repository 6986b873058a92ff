/*
 * Opens the member leaderboard dialog, passing on the open parameter as an
 * RpTournamentMemberRankList.
 */
using UnityEngine;

using proto_structs;

public class TournamentMemberRankMediator : Mediator<TournamentMemberRankDialog> {
    public override void OnOpen(object param) {
        var arg = param as RpTournamentMemberRankList;
        View.SetData(arg);
    }
}
