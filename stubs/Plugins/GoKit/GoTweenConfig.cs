// Stand-in for GoKit's GoTweenConfig: the fluent list of what a tween changes (its properties)
// and how (ease, delay, iterations, loop type, handlers).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();

	public int iterations = 1;
	/// <summary>
	/// This is fixed here, while GoKit starts it from Go.defaultLoopType, which is
	/// RestartFromBeginning unless the game sets it.
	/// </summary>
	public GoLoopType loopType = GoLoopType.RestartFromBeginning;
	public float delay;
	/// <summary>
	/// This is fixed here as well, while GoKit starts it from Go.defaultEaseType, which is Linear
	/// unless the game sets it.
	/// </summary>
	public GoEaseType easeType = GoEaseType.Linear;
	public Action<AbstractGoTween> onCompleteHandler;
	public Action<AbstractGoTween> onIterationEndHandler;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
	{
		_properties.Add(tweenProp);
		return this;
	}

	// Transform properties.
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty("localPosition", endValue, isRelative, typeof(Transform)));
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty("localScale", endValue, isRelative, typeof(Transform)));
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty("eulerAngles", endValue, isRelative, typeof(Transform)));
	}

	// A colour of a Material, by the shader property's name.
	public GoTweenConfig materialColor(Color endValue, string colorName = "_Color", bool isRelative = false)
	{
		return addTweenProperty(new MaterialColorTweenProperty(endValue, colorName, isRelative));
	}

	// Any public property or field of the target, by name.
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
	{
		return addTweenProperty(new Vector2TweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty(propertyName, endValue, isRelative, null));
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setIterations(int iterations)
	{
		this.iterations = iterations;
		return this;
	}

	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	public GoTweenConfig onIterationEnd(Action<AbstractGoTween> onIterationEnd)
	{
		onIterationEndHandler = onIterationEnd;
		return this;
	}
}
