// Stand-in for NGUI's UIPlayTween: plays the tweens of a target object (of its tween group) in the chosen direction.
using UnityEngine;
using AnimationOrTween;

public class UIPlayTween : MonoBehaviour
{
	// Defaults to this object.
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Direction playDirection = Direction.Forward;
	public bool includeChildren = false;

	// Forward plays in playDirection, false in the opposite one; Toggle flips each tween.
	public void Play(bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (playDirection == Direction.Toggle)
			{
				tw.Toggle();
				continue;
			}
			tw.Play((playDirection == Direction.Forward) == forward);
		}
	}
}
