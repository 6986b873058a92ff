using System.Collections;

/// <summary>
/// Clicks a map tile for the player: the tile is centred at MapView.MapInfoHighlightPos by the
/// camera step before. With mask_hole the mask opens over it, with wait_event the tap is awaited
/// first.
/// </summary>
public class FTEStepMapCoordClick : FTEStepBase
{
    FTEStepLoadMap.EvtGetCoord coord;
    bool maskHole;
    bool waitEvent;

    public FTEStepMapCoordClick(FTEStepLoadMap.EvtGetCoord coord, bool mask_hole = false, bool wait_event = false)
    {
        this.coord = coord;
        this.maskHole = mask_hole;
        this.waitEvent = wait_event;
    }

    public override IEnumerator Exec()
    {
        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        if (maskHole)
        {
            fteMask.SetMask(true);
            fteMask.SetHollowPos(MapView.MapInfoHighlightPos, fteMask.hollowRaidusPercent);
            fteMask.SetArrowScreenPosition(MapView.MapInfoHighlightPos);
        }

        if (waitEvent)
        {
            SetWaitEventId(EventId.FTEClick);
            yield return WaitEventId();
        }

        if (maskHole)
        {
            fteMask.HideHollow();
            fteMask.HideArrow();
            fteMask.SetMask(false);
        }

        if (MapView.Current != null && MapView.Current.onClickHandler != null)
        {
            MapView.Current.onClickHandler(coord());
        }
    }
}
