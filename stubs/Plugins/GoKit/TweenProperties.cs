// Stand-in for GoKit's built-in tween properties: a public property or field of the target, found
// by name through reflection (float, Vector2, Vector3, Color), and a Material's colour.
using System;
using System.Reflection;
using UnityEngine;

public abstract class MemberTweenProperty<T> : AbstractTweenProperty
{
	readonly string _name;
	readonly Type _targetType;	// when set, the target must be of this type
	protected readonly T _endValue;
	protected T _startValue;
	protected T _diffValue;
	object _target;
	PropertyInfo _property;
	FieldInfo _field;

	protected MemberTweenProperty(string name, T endValue, bool isRelative, Type targetType) : base(isRelative)
	{
		_name = name;
		_endValue = endValue;
		_targetType = targetType;
	}

	public override bool validateTarget(object target)
	{
		if (target == null || (_targetType != null && !_targetType.IsInstanceOfType(target)))
			return false;
		Type type = target.GetType();
		_property = type.GetProperty(_name, BindingFlags.Public | BindingFlags.Instance);
		if (_property != null && (_property.PropertyType != typeof(T) || !_property.CanRead || !_property.CanWrite))
			_property = null;
		if (_property == null)
		{
			_field = type.GetField(_name, BindingFlags.Public | BindingFlags.Instance);
			if (_field != null && _field.FieldType != typeof(T))
				_field = null;
		}
		_target = target;
		return _property != null || _field != null;
	}

	public override void prepareForUse()
	{
		_startValue = (T)(_property != null ? _property.GetValue(_target, null) : _field.GetValue(_target));
		_diffValue = _isRelative ? _endValue : Subtract(_endValue, _startValue);
	}

	public override void tick(float totalElapsedTime)
	{
		T value = Ease(totalElapsedTime, _ownerTween.duration);
		if (_property != null)
			_property.SetValue(_target, value, null);
		else
			_field.SetValue(_target, value);
	}

	protected abstract T Subtract(T a, T b);
	protected abstract T Ease(float t, float d);
}

public class FloatTweenProperty : MemberTweenProperty<float>
{
	public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, endValue, isRelative, null) { }

	protected override float Subtract(float a, float b) { return a - b; }
	protected override float Ease(float t, float d) { return _easeFunction(t, _startValue, _diffValue, d); }
}

public class Vector2TweenProperty : MemberTweenProperty<Vector2>
{
	public Vector2TweenProperty(string propertyName, Vector2 endValue, bool isRelative = false) : base(propertyName, endValue, isRelative, null) { }

	protected override Vector2 Subtract(Vector2 a, Vector2 b) { return a - b; }
	protected override Vector2 Ease(float t, float d)
	{
		return new Vector2(_easeFunction(t, _startValue.x, _diffValue.x, d), _easeFunction(t, _startValue.y, _diffValue.y, d));
	}
}

public class Vector3TweenProperty : MemberTweenProperty<Vector3>
{
	public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative = false, Type targetType = null) : base(propertyName, endValue, isRelative, targetType) { }

	protected override Vector3 Subtract(Vector3 a, Vector3 b) { return a - b; }
	protected override Vector3 Ease(float t, float d)
	{
		return new Vector3(_easeFunction(t, _startValue.x, _diffValue.x, d), _easeFunction(t, _startValue.y, _diffValue.y, d), _easeFunction(t, _startValue.z, _diffValue.z, d));
	}
}

public class ColorTweenProperty : MemberTweenProperty<Color>
{
	public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName, endValue, isRelative, null) { }

	protected override Color Subtract(Color a, Color b) { return a - b; }
	protected override Color Ease(float t, float d)
	{
		return EaseColor(_easeFunction, t, _startValue, _diffValue, d);
	}

	internal static Color EaseColor(Func<float, float, float, float, float> ease, float t, Color start, Color diff, float d)
	{
		return new Color(ease(t, start.r, diff.r, d), ease(t, start.g, diff.g, d), ease(t, start.b, diff.b, d), ease(t, start.a, diff.a, d));
	}
}

public class MaterialColorTweenProperty : AbstractTweenProperty
{
	readonly Color _endValue;
	readonly string _colorName;
	Color _startValue;
	Color _diffValue;
	Material _target;

	public MaterialColorTweenProperty(Color endValue, string colorName = "_Color", bool isRelative = false) : base(isRelative)
	{
		_endValue = endValue;
		_colorName = colorName;
	}

	/// <summary>
	/// Only a Material is taken here. GoKit's version also takes a GameObject, Transform or
	/// Renderer and tweens the colour of its renderer's material.
	/// </summary>
	public override bool validateTarget(object target)
	{
		_target = target as Material;
		return _target != null;
	}

	public override void prepareForUse()
	{
		_startValue = _target.GetColor(_colorName);
		_diffValue = _isRelative ? _endValue : _endValue - _startValue;
	}

	public override void tick(float totalElapsedTime)
	{
		_target.SetColor(_colorName, ColorTweenProperty.EaseColor(_easeFunction, totalElapsedTime, _startValue, _diffValue, _ownerTween.duration));
	}
}
