/*
 * Grows an axis-aligned integer box to cover every point passed to Merge.
 */
using System;
using UnityEngine;
using Mono.Data.Sqlite;

public class IntegerBounds
{
    public int minX;
    public int maxX;
    public int minY;
    public int maxY;

    public IntegerBounds()
    {
        // Starts inverted so the first Merge sets all four edges to that point; until then minX >
        // maxX.
        minX = Int32.MaxValue;
        maxX = Int32.MinValue;
        minY = Int32.MaxValue;
        maxY = Int32.MinValue;
    }

    public void Merge(int x, int y)
    {
        if (minX > x)
        {
            minX = x;
        }

        if (maxX < x)
        {
            maxX = x;
        }

        if (minY > y)
        {
            minY = y;
        }

        if (maxY < y)
        {
            maxY = y;
        }
    }
}
