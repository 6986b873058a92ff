
/// <summary>
/// Converts a toggle group enum value to its underlying integer.
/// </summary>
public static class UiToggleGroupDef
{
    public static int getUiToggleGroup(UiToggleGroupType groupType)
    {
        return (int)groupType;
    }
}
