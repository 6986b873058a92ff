/*
 * Integer map coordinate value type: built from the protocol coordinate struct or two ints,
 * compared field by field, ordered by x then y, with a Manhattan-distance proximity test and a
 * random in-map point.
 */
using System;
using UnityEngine;
using proto_structs;

public struct Coord
{
    public int x;
    public int y;

    public Coord(proto_structs.Coord c)
    {
        x = (int)c.x;
        y = (int)c.y;
    }
    public Coord(int ax, int ay)
    {
        x = ax;
        y = ay;
    }

    public override string ToString()
    {
        return String.Format("({0}, {1})", x, y);
    }

    public override bool Equals(object other)
    {
        if (!(other is Coord))
        {
            return false;
        }
        Coord other_coord = (Coord)other;
        return this == other_coord;
    }

    public override int GetHashCode()
    {
        return x << 16 + y;
    }

    public bool Near(Coord other, int measure = 100)
    {
        // Strict Manhattan test: with the default measure 100, (0,0) and (60,40) sum to exactly
        // 100 and so are not near.
        return (Mathf.Abs(x - other.x) + Mathf.Abs(y - other.y)) < measure;
    }

    public static Coord RandomMapCoord()
    {
        Coord ret = new Coord();
        // Integer Range excludes its upper bound, so each axis lands in 0..1022.
        ret.x = UnityEngine.Random.Range(0, 1023);
        ret.y = UnityEngine.Random.Range(0, 1023);
        return ret;
    }

    public static bool operator <(Coord lhs, Coord rhs)
    {
        // x decides unless tied, so (1,9) < (2,0) and (3,1) < (3,2).
        if (lhs.x != rhs.x)
        {
            return lhs.x < rhs.x;
        }
        else
        {
            return lhs.y < rhs.y;
        }
    }

    public static bool operator >(Coord lhs, Coord rhs)
    {
        if (lhs != rhs)
        {
            return !(lhs < rhs);
        }
        return false;
    }

    public static bool operator ==(Coord lhs, Coord rhs)
    {
        return lhs.x == rhs.x && lhs.y == rhs.y;
    }

    public static bool operator !=(Coord lhs, Coord rhs)
    {
        return !(lhs.x == rhs.x && lhs.y == rhs.y);
    }
}
