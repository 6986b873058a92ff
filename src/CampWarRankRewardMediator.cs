/*
 * Opens the rank reward dialog by casting the open parameter to a list of rank awards and passing
 * it to the view; a parameter of another type throws.
 */
using System.Collections.Generic;

using UnityEngine;

public class CampWarRankRewardMediator : Mediator<CampWarRankRewardDialog>
{
    public override void OnRegister()
    {
        base.OnRegister();
    }

    public override void OnOpen(object param)
    {

        base.OnOpen(param);
        List<BorderRankAward> awards = (List<BorderRankAward>)param;
        View.SetData(awards);
    }

    public override void OnRemove()
    {
        base.OnRemove();
    }
}
