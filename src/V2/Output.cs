/*
 * Class with only an empty constructor; it holds no state and no behavior.
 */
namespace V2 
{
	public class Output
	{
		public Output() {}
	}
}
