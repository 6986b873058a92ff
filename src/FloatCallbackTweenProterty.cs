using System;

/// <summary>
/// Tweens a float from a start to an end value and hands each value to a callback; works on any target.
/// </summary>
public class FloatCallbackTweenProterty : AbstractTweenProperty
{
    public FloatCallbackTweenProterty(float startValue, float endValue, Action<float> callback,
                                bool isRelative = false)
    : base(isRelative)
    {
        _startValue = startValue;
        _endValue = endValue;
        _callback = callback;
    }

    public override bool validateTarget(object target)
    {
        return true;
    }

    public override void prepareForUse()
    {
        // A "from" tween plays from the end value back to the start value, so the two are swapped
        // (a relative end value is an offset, so it is added to the start value first).
        if (_ownerTween.isFrom)
        {
            float tmp = _startValue;
            _startValue = _isRelative ? _startValue + _endValue : _endValue;
            _endValue = tmp;
        }

        // A relative tween treats the end value as an offset from the start value.
        if (_isRelative && !_ownerTween.isFrom)
            _diffValue = _endValue;
        else
            _diffValue = _endValue - _startValue;
    }

    public override void tick(float totalElapsedTime)
    {
        var value = _easeFunction(totalElapsedTime, _startValue, _diffValue, _ownerTween.duration);
        if (_callback != null)
            _callback(value);
    }

    protected float _startValue;
    protected float _endValue;

    protected float _diffValue;

    protected Action<float> _callback;
}
