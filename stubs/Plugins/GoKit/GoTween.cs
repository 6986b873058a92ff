// Stand-in for GoKit's GoTween: tweens the properties its config names on one target, over a
// duration, after a delay, for a number of iterations (-1: forever), restarting or ping-ponging.
using System.Collections.Generic;
using UnityEngine;

public class GoTween : AbstractGoTween
{
	public object target { get; private set; }
	public float duration { get; private set; }
	// "From" tweens (end value to start value) are not made by this stand-in.
	public bool isFrom { get; private set; }

	internal readonly GoEaseType easeType;

	readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();
	readonly int _iterations;
	readonly GoLoopType _loopType;
	float _delayLeft;
	float _elapsed;
	int _completedIterations;
	bool _started;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		easeType = config.easeType;
		_iterations = config.iterations;
		_loopType = config.loopType;
		_delayLeft = config.delay;
		_onComplete = config.onCompleteHandler;
		_onIterationEnd = config.onIterationEndHandler;
		foreach (var p in config._properties)
		{
			p.init(this);
			if (p.validateTarget(target))
				_properties.Add(p);
			else
				Debug.LogWarning("GoTween: " + p.GetType().Name + " can not tween " + (target == null ? "null" : target.GetType().Name));
		}
	}

	internal override float advance(float dt)
	{
		if (_delayLeft > 0f)
		{
			_delayLeft -= dt;
			if (_delayLeft > 0f)
				return 0f;
			dt = -_delayLeft;
			_delayLeft = 0f;
		}
		start();
		while (true)
		{
			_elapsed += dt;
			if (_elapsed < duration)
			{
				apply(_elapsed);
				return 0f;
			}
			dt = _elapsed - duration;
			_elapsed = duration;
			apply(duration);
			if (_state != State.Running)
				return 0f;

			_completedIterations++;
			if (_onIterationEnd != null)
				_onIterationEnd(this);
			if (isDone)
				return 0f;
			if (_iterations >= 0 && _completedIterations >= _iterations)
			{
				finish();
				return dt;
			}
			if (_loopType == GoLoopType.PingPong)
				isLoopingBackOnPingPong = !isLoopingBackOnPingPong;
			_elapsed = 0f;
			// A handler may have paused it; a zero duration plays one iteration a frame.
			if (_state != State.Running || duration <= 0f)
				return 0f;
		}
	}

	public override void complete()
	{
		if (isDone)
			return;
		start();
		_delayLeft = 0f;
		// A ping-pong with an even count of iterations ends where it began.
		isLoopingBackOnPingPong = _loopType == GoLoopType.PingPong && _iterations > 0 && _iterations % 2 == 0;
		apply(duration);
		finish();
	}

	// The start values are read when the tween first plays, after its delay.
	void start()
	{
		if (_started)
			return;
		_started = true;
		foreach (var p in _properties)
			p.prepareForUse();
	}

	void apply(float elapsed)
	{
		float t = isLoopingBackOnPingPong ? duration - elapsed : elapsed;
		foreach (var p in _properties)
		{
			p.tick(t);
			if (_state == State.Destroyed)
				return;
		}
	}
}
