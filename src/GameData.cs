/// <summary>
/// Client-side game state flags shared between views.
/// </summary>
public class GameData
{
    /// <summary>
    /// Whether the city wall was last loaded as collapsed.
    /// </summary>
    public bool IsWallCollapsed;
}
