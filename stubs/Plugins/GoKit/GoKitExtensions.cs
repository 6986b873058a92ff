// Stand-in for GoKit's Transform shortcut extensions: each starts a tween through Go.to.
using UnityEngine;

public static class GoKitExtensions
{
	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}
}
