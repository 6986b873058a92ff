/// <summary>
/// A rectangle of whole cells: x, y the first cell, w, h the size.
/// </summary>
public struct IntRect
{
	public int x;
	public int y;
	public int w;
	public int h;

	public bool Contains(IntVector2 p)
	{
		return p.x >= x && p.x < x + w && p.y >= y && p.y < y + h;
	}

	public static bool operator ==(IntRect a, IntRect b)
	{
		return a.x == b.x && a.y == b.y && a.w == b.w && a.h == b.h;
	}

	public static bool operator !=(IntRect a, IntRect b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is IntRect && this == (IntRect)obj;
	}

	public override int GetHashCode()
	{
		return ((x * 397 ^ y) * 397 ^ w) * 397 ^ h;
	}
}
