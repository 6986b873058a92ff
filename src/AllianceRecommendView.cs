/// <summary>
/// Recommended guilds: a guild list only.
/// </summary>
public class AllianceRecommendView : GUIView
{
    public AllianceListView allianceListView;
}
