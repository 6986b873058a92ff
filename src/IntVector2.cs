/// <summary>
/// A pair of ints; equal when both parts are, so it can key a dictionary.
/// </summary>
public struct IntVector2
{
    public int x;
    public int y;

    public override bool Equals(object obj)
    {
        return obj is IntVector2 && this == (IntVector2)obj;
    }

    public override int GetHashCode()
    {
        return x * 73856093 ^ y * 19349663;
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !(a == b);
    }
}
