/*
 * Opens the locate dialog prefilled with the Coord passed as param.
 */
using UnityEngine;

public class MapLocateMediator : Mediator<MapLocateDialog>
{
    public override void OnOpen(object param)
    {
        var coord = (Coord)param;
        View.SetData(coord);
    }
}
