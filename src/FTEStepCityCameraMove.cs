using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens the city camera to a position and waits for the tween.
/// </summary>
public class FTEStepCityCameraMove : FTEStepBase
{
    Vector3 position;
    float duration;

    public FTEStepCityCameraMove(Vector3 position, float duration)
    {
        this.position = position;
        this.duration = duration;
    }

    public override IEnumerator Exec()
    {
        App.EventMgr.Post(EventId.CityViewInteractiveTweenCameraTo, new Tupple<Vector3, float>(position, duration));
        yield return Task.Wait(duration);
    }
}
