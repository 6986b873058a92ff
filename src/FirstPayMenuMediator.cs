/// <summary>
/// Mediator bound to FirstPayMenu; it declares no members of its own.
/// </summary>
public class FirstPayMenuMediator : Mediator<FirstPayMenu>
{
}
