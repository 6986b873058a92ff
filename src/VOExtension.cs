using proto_structs;

/// <summary>
/// Values worked out from the messages the server sends.
/// </summary>
public static class VOExtension
{
    /// <summary>
    /// The city's position as a map coordinate.
    /// </summary>
    public static global::Coord Coord(this RpCity city)
    {
        return new global::Coord((int)city.x, (int)city.y);
    }
}
