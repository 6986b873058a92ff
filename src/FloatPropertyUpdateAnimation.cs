/*
 * Animates any object's public float property, found by name through reflection. DoAnimationImp
 * first snaps the property to beginValue so every run starts from the same value, then tweens it
 * to endValue over animDuration with easeType.
 */
using System.Reflection;

public class FloatPropertyUpdateAnimation : BaseAnimation
{
    public object target;
    public float beginValue;
    public float endValue;
    public string propName;
	
	public FloatPropertyUpdateAnimation(object target, float beginValue, float endValue, string propName, float animDuration)
	: base(animDuration)
    {
        this.target = target;
        this.beginValue = beginValue;
        this.endValue = endValue;
        this.propName = propName;
    }
	public override void DoAnimationImp()
	{
		var type = target.GetType();
		PropertyInfo prop = type.GetProperty(this.propName);

		prop.SetValue(target, beginValue, null);
		
		this.tween = Go.to(this.target, this.animDuration,
			new GoTweenConfig().floatProp(propName, endValue).setEaseType(easeType));
	}
	
	/// <summary>
	/// Swaps the begin and end values but keeps target, property and duration. The new instance
	/// starts with the default easeType, not this one's.
	/// </summary>
	public override BaseAnimation GetReverseAnimation()
	{
		return new FloatPropertyUpdateAnimation(target, endValue, beginValue, propName, animDuration);
	}
}
