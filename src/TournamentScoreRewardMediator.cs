/*
 * Casts the open parameter to a reward list with as and gives it to the dialog.
 */
using System.Collections.Generic;
using proto_structs;

public class TournamentScoreRewardMediator : Mediator<TournamentScoreRewardDialog>
{
    public override void OnOpen(object param)
    {
        var voList = param as List<Reward>;
        View.SetData(voList);
    }
}
