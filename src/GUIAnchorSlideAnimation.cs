/*
 * Slides a GUIAnchor by tweening its Position property from beginPos to endPos. The start position
 * is applied at once, so a replay begins from beginPos.
 */
using UnityEngine;

public class GUIAnchorSlideAnimation : BaseAnimation
{
    public GUIAnchor target;
    public Vector2 beginPos;
    public Vector2 endPos;

    public GUIAnchorSlideAnimation(GUIAnchor target, Vector2 beginPos, Vector2 endPos, float animDuration = 0.6f) 
        : base(animDuration)
    {
        this.target = target;
        this.beginPos = beginPos;
        this.endPos = endPos;
    }

    public override void DoAnimationImp()
    {
        target.Position = beginPos;
        
        this.tween = Go.to(target, animDuration,
            new GoTweenConfig().vector2Prop("Position", endPos).setEaseType(easeType));
    }

    public override BaseAnimation GetReverseAnimation()
    {
       // The reverse swaps the two positions and always lasts 0.6 seconds, whatever this
       // instance's duration is.
       return new GUIAnchorSlideAnimation(target, endPos, beginPos, 0.6f);
    }
}
