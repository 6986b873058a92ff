// Stand-in for GoKit's Go: holds the running tweens and plays them each frame, from the Update of
// a hidden "GoKit" object (kept across scene loads), by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
	static readonly List<AbstractGoTween> s_Tweens = new List<AbstractGoTween>();
	static GoKitDriver s_Driver;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	// Starts playing the tween (or chain) on the frame loop.
	public static void addTween(AbstractGoTween tween)
	{
		if (tween.isDone || s_Tweens.Contains(tween))
			return;
		s_Tweens.Add(tween);
		tween._state = AbstractGoTween.State.Running;
		if (s_Driver == null)
		{
			var go = new GameObject("GoKit");
			Object.DontDestroyOnLoad(go);
			s_Driver = go.AddComponent<GoKitDriver>();
		}
	}

	// Stops the tween where it is; its complete handler does not run.
	public static bool removeTween(AbstractGoTween tween)
	{
		if (tween == null)
			return false;
		if (!tween.isDone)
			tween._state = AbstractGoTween.State.Destroyed;
		return s_Tweens.Remove(tween);
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (var tween in s_Tweens.ToArray())
		{
			var t = tween as GoTween;
			if (t != null && ReferenceEquals(t.target, target))
				removeTween(t);
		}
	}

	public static void killAllTweens()
	{
		foreach (var tween in s_Tweens.ToArray())
			removeTween(tween);
	}

	internal static bool holds(AbstractGoTween tween)
	{
		return s_Tweens.Contains(tween);
	}

	internal static void update(float deltaTime)
	{
		foreach (var tween in s_Tweens.ToArray())
		{
			if (tween._state == AbstractGoTween.State.Running)
				tween.advance(deltaTime);
			if (tween.isDone)
				s_Tweens.Remove(tween);
		}
	}
}

// The hidden component whose Update plays the tweens.
internal class GoKitDriver : MonoBehaviour
{
	void Update()
	{
		Go.update(Time.deltaTime);
	}
}
