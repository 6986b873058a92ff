/// <summary>
/// Alliance store page; its content is all in the prefab.
/// </summary>
public class AllianceStoreView : GUIView
{
}
