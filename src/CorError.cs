/// <summary>
/// An error a coroutine step ends with: a code and a message.
/// </summary>
public class CorError
{
	public readonly int code;
	public readonly string msg;

	public CorError(int code, string msg)
	{
		this.code = code;
		this.msg = msg;
	}
}
