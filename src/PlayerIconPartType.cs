/// <summary>
/// Source of a player icon; the name is the prefix of the saved icon string ("Defalut_01").
/// </summary>
public enum PlayerIconPartType
{
    Defalut,
    General,
}
