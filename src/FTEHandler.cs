/// <summary>
/// Input kinds a tutorial trigger can wait on, as building views name them when they register.
/// </summary>
public static class FTEHandler
{
    public enum TriggerTypes
    {
        OnClick,
        OnPress,
    }
}
