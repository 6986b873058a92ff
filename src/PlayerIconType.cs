/// <summary>
/// Size of a player icon sprite: the head in the misc atlas or the bust.
/// </summary>
public enum PlayerIconType
{
    Head,
    Middle,
}
