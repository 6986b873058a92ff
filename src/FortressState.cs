/// <summary>
/// State of a border fortress battle (RpFrontierFortressDetails.GetFortressState); UNKNOWN until
/// the details arrive.
/// </summary>
public enum FortressState
{
	UNKNOWN,
	CLOSED,
	NEUTRAL,
	WAITING,
	FIGHTING,
}
