/// <summary>
/// The frames a dialog can open in; InitGUITask registers the prefab of each.
/// </summary>
public enum GUIDialogTemplateId
{
    MainPage,
    PopUp,
    FadeInAndOut,
    Empty,
    Blur,
}
