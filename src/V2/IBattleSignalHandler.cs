namespace V2
{
	/// <summary>
	/// A view-side listener of engine signals (Engine.signal*); batched signals are replayed on
	/// FlushBatching.
	/// </summary>
	public interface IBattleSignalHandler
	{
		void OnBattleEvent(string signalCode, object param1, object param2);
		void FlushBatching();
	}
}
