/// <summary>
/// Toggle groups shared by generated toggles; the value is the UIToggle group id (0 is no group).
/// </summary>
public enum UiToggleGroupType
{
    None = 0,
    AllianceChangeTitle = 1,
}
