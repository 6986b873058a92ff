namespace V2
{
	/// <summary>
	/// A brain that its host ticks once per engine tick; the host passes itself in.
	/// </summary>
	public interface AI
	{
		void UpdateTick(AIHost host, Context ctx);
	}

	/// <summary>
	/// Anything that carries an AI (a squad or a unit).
	/// </summary>
	public interface AIHost
	{
		AI AI { get; }
	}
}
