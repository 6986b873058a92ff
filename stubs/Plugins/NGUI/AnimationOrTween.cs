// Stand-in for NGUI's AnimationOrTween namespace: the play direction of tweens.
namespace AnimationOrTween
{
	public enum Direction { Reverse, Toggle, Forward }
}
