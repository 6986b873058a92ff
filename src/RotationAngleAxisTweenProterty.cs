using UnityEngine;

/// <summary>
/// Tweens a Transform's local rotation as an angle about a fixed axis.
/// </summary>
public class RotationAngleAxisTweenProterty : AbstractTweenProperty
{
    public RotationAngleAxisTweenProterty(Vector3 axis, float startValue, float endValue,
	                            bool isRelative = false)
    : base(isRelative)
    {
        _axis = axis;
        _startValue = startValue;
        _endValue = endValue;
    }

    public override bool validateTarget(object target)
    {
        this.target = target as Transform;
        return this.target != null;
    }

    public override void prepareForUse()
    {
        // A "from" tween plays from the end value back to the start value, so the two are swapped
        // (a relative end value is an offset, so it is added to the start value first).
        if(_ownerTween.isFrom)
        {
            float tmp = _startValue;
            _startValue = _isRelative ? _startValue + _endValue : _endValue;
            _endValue = tmp;
        }

        // A relative tween treats the end value as an offset from the start value.
        if( _isRelative && !_ownerTween.isFrom )
            _diffValue = _endValue;
        else
            _diffValue = _endValue - _startValue;
    }

    public override void tick( float totalElapsedTime )
    {
        var value = _easeFunction( totalElapsedTime, _startValue, _diffValue, _ownerTween.duration );
        // This overwrites the whole local rotation, not just the component around the axis.
        target.localRotation = Quaternion.AngleAxis(value, _axis);
    }

    protected Vector3 _axis;

    protected float _startValue;
    protected float _endValue;

    protected float _diffValue;


    protected Transform target;
}
