/// <summary>
/// Alliance research page; its content is all in the prefab.
/// </summary>
public class AllianceResearchView : GUIView
{
}
