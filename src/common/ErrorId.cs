namespace common
{
	/// <summary>
	/// Error codes the server puts in RpError.errorId.
	/// </summary>
	public enum ErrorId
	{
		E_USER_NOT_EXIST_FOR_ID = 1,
		E_KICK_OFF_BY_ANOTHER_DEV = 2,
		E_GOLD_NOT_SATISFIED = 3,
		E_BAN_TO_POST = 4,
	}
}
