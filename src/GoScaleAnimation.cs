/*
 * Tweens a GameObject's transform scale from beginScale to endScale, after snapping localScale to
 * beginScale.
 */
using UnityEngine;

public class GoScaleAnimation : BaseAnimation
{
    public GameObject target;
    public Vector3 beginScale;
    public Vector3 endScale;

    public GoScaleAnimation(GameObject target, Vector3 beginScale, Vector3 endScale, float animDuration = 2f)
        :base(animDuration)
    {
        this.target = target;
        this.beginScale = beginScale;
        this.endScale = endScale;
    }

    public override void DoAnimationImp()
    {
        // When Utils.NearlyEquals reports the scales match, no tween is created, so DoAnimation
        // completes without waiting.
        if (Utils.NearlyEquals(endScale, beginScale))
            return;
       
        target.transform.localScale = beginScale;
        this.tween = Go.to(target.transform, animDuration,
            new GoTweenConfig().scale(endScale).setEaseType(easeType));
    }

}
