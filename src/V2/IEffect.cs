namespace V2
{
	/// <summary>
	/// What an effect can be applied to: a unit, a squad or the field.
	/// </summary>
	public interface IEffectTarget
	{
		void AddEffect(ContinuousEffect eft);
		void RemoveEffect(string eftType);
		bool IsValid { get; }
	}

	/// <summary>
	/// A skill effect: Enter applies it to a target, Exit takes it off.
	/// </summary>
	public interface IEffect
	{
		void Enter(IEffectTarget target);
		void Exit(IEffectTarget target);
	}
}
