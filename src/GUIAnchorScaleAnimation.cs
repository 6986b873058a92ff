/*
 * Tweens a GUIAnchor's Size property from beginSize to endSize. The start size is applied at once,
 * so a replay always begins from beginSize.
 */
using UnityEngine;

public class GUIAnchorScaleAnimation : BaseAnimation
{
    public GUIAnchor target;
    public Vector2 beginSize;
    public Vector2 endSize;

    public GUIAnchorScaleAnimation(GUIAnchor target, Vector2 beginSize, Vector2 endSize, float animDuration = 0.6f)
        :base(animDuration)
    {
        this.target = target;
        this.beginSize = beginSize;
        this.endSize = endSize;
    }

    public override void DoAnimationImp()
    {
		target.Size = beginSize;

        this.tween = Go.to(target, animDuration,
            new GoTweenConfig().vector2Prop("Size", endSize).setEaseType(easeType));
    }
    
    public override BaseAnimation GetReverseAnimation()
    {
        // The reverse swaps the two sizes and always lasts 0.6 seconds, whatever this instance's
        // duration is.
        return new GUIAnchorScaleAnimation(target, endSize, beginSize, 0.6f);
    }

}
