using System.Collections;

/// <summary>
/// Moves the city camera onto a building slot.
/// </summary>
public class FTEStepCitySlotFocus : FTEStepBase
{
    int slotId;
    float duration;

    public FTEStepCitySlotFocus(int slotId, float duration = 0.3f)
    {
        this.slotId = slotId;
        this.duration = duration;
    }

    public override IEnumerator Exec()
    {
        App.EventMgr.Post(EventId.CityViewInteractiveFocusToSlot, (uint)slotId);
        yield return Task.Wait(duration);
    }
}
