/*
 * Moves a GameObject's transform in local space from beginPos to endPos with a Go tween, after
 * snapping it to beginPos.
 */
using UnityEngine;

public class GoSlideAnimation:BaseAnimation
{

    public GameObject target;

    public Vector3 beginPos;

    public Vector3 endPos;

	public GoSlideAnimation(GameObject target,Vector3 beginPos,Vector3 endPos, float animDuration = 2f)
		:base(animDuration)
    {
        this.target = target;
        this.beginPos = beginPos;
        this.endPos = endPos;
    }

	public override void DoAnimationImp()
	{
        // When the positions nearly match, no tween starts and DoAnimation finishes at once.
        if (Utils.NearlyEquals(endPos, beginPos))
            return;

		target.transform.localPosition = beginPos;

		this.tween = Go.to(target.transform, animDuration,
			new GoTweenConfig().localPosition(endPos).setEaseType(easeType));
	}
}
