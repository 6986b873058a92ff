/*
 * Runs one tutorial step over a city building slot. Exec puts up the mask, with its hollow and
 * arrow at the slot's screen point, and waits for the FTEClick event. It then removes both and
 * posts the slot click with slotId, so the slot acts only after the player's tap.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Opens a hole in the tutorial mask over a building slot, waits for the player's tap and then
/// clicks the slot.
/// </summary>
public class FTEStepCitySlotClick : FTEStepBase
{
    int slotId;

    public FTEStepCitySlotClick(int slotId)
    {
        this.slotId = slotId;
    }

    public override IEnumerator Exec()
    {
        var fteMask = SingleInstanceComponent<FTEMask>.Get();
        Vector2 screenPos = SlotScreenPosition();
        fteMask.SetMask(true);
        fteMask.SetHollowPos(screenPos, fteMask.hollowRaidusPercent);
        fteMask.SetArrowScreenPosition(screenPos);

        SetWaitEventId(EventId.FTEClick);
        yield return WaitEventId();

        fteMask.HideHollow();
        fteMask.HideArrow();
        App.EventMgr.Post(EventId.CityViewInteractiveClickTheSlot, slotId);
    }

    private Vector2 SlotScreenPosition()
    {
        CityView city = CityView.Current;
        SceneCameraMgr cameraMgr = SceneCameraMgr.Current;
        if (city == null || cameraMgr == null)
        {
            // Without a city or camera, the hollow and arrow aim at the screen center.
            return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        }
        CityBuildingSlot slot = city.buildingManager.GetSlot(slotId);
        Vector3 pos = cameraMgr.camera.WorldToScreenPoint(slot.transform.position);
        return new Vector2(pos.x, pos.y);
    }
}
