/*
 * Casts the open parameter to the rule list and passes it to the dialog's SetData.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentRuleMediator : Mediator<TournamentRuleDialog>
{
    public override void OnOpen(object param)
    {
        var rules = param as List<proto_structs.TournamentRules>;
        View.SetData(rules);
    }
}
