// Stand-in for GoKit's AbstractTweenProperty: one value a tween changes. The tween checks the
// target (validateTarget), reads the start value when it first plays (prepareForUse), then calls
// tick with the time into the current iteration.
using System;

public abstract class AbstractTweenProperty
{
	protected bool _isRelative;
	protected GoTween _ownerTween;
	// (time, begin, change, duration) -> value, by the owner tween's ease type.
	protected Func<float, float, float, float, float> _easeFunction;

	public AbstractTweenProperty() { }

	public AbstractTweenProperty(bool isRelative)
	{
		_isRelative = isRelative;
	}

	internal void init(GoTween owner)
	{
		_ownerTween = owner;
		_easeFunction = GoEase.Equations.For(owner.easeType);
	}

	public virtual bool validateTarget(object target)
	{
		return true;
	}

	public virtual void prepareForUse() { }

	public abstract void tick(float totalElapsedTime);
}
