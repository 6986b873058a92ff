/*
 * Renders an alliance banner as three stacked sprite layers (shape, pattern and symbol), each
 * tinted by an entry of the shared colors palette. Sprites are fetched from the sprite lists by
 * names built from one-based indices. The pattern sprite name also carries the shape index, so a
 * shape change reloads the pattern too. Each property setter applies one change at once and
 * ignores a value equal to the current one, while SetFlagStr writes all six indices into the
 * fields and then Flush redraws every layer.
 */
using UnityEngine;

public class MapAllianceBanner : MonoBehaviour
{
    /// <summary>
    /// Palette shared by all three layers; a color index outside its length throws
    /// IndexOutOfRangeException when applied.
    /// </summary>
    public Color[] colors;

    public SpriteRenderer sprShape;
    public SpriteRenderer sprPattern;
    public SpriteRenderer sprSymbol;

    public Sprite2DList sprShapeList;
    public Sprite2DList sprPatternList;
    public Sprite2DList sprSymbolList;

    private int shapeIdx;
    private int shapeColorIdx;
    private int patternIdx;
    private int patternColorIdx;
    private int symbolIdx;
    private int symbolColorIdx;

    public int shapeCount = 5;
    public int patternCount = 9;
    public int symbolCount = 22;

    public Sprite GetShapeSprName(int shapeIdx)
    {
        return sprShapeList.Get(string.Format("shape_{0}", shapeIdx + 1));
    }

    /// <summary>
    /// Pattern art is per shape: shapeIdx 2 with patternIdx 0 asks for "pattern_1_3".
    /// </summary>
    public Sprite GetPatternSprName(int shapeIdx, int patternIdx)
    {
        return sprPatternList.Get(string.Format("pattern_{0}_{1}", patternIdx + 1, shapeIdx + 1));
    }

    public Sprite GetSymbolSprName(int symbolIdx)
    {
        return sprSymbolList.Get(string.Format("symbol_{0}", symbolIdx + 1));
    }

    public int ShapeIdx
    {
        get
        {
            return shapeIdx;
        }
        set
        {
            // Because equal values return early, setting a property to the field's current value
            // never touches the renderers.
            if (shapeIdx == value)
            {
                return;
            }

            shapeIdx = value;
            sprShape.sprite = GetShapeSprName(shapeIdx);
            // The pattern is reloaded here as well because its sprite name includes the shape
            // index.
            sprPattern.sprite = GetPatternSprName(shapeIdx, patternIdx);
        }
    }

    public int ShapeColorIdx
    {
        get
        {
            return shapeColorIdx;
        }
        set
        {
            if (value == shapeColorIdx)
            {
                return;
            }

            shapeColorIdx = value;
            sprShape.color = colors[shapeColorIdx];
        }
    }

    public int PatternIdx
    {
        get
        {
            return patternIdx;
        }
        set
        {
            if (patternIdx == value)
            {
                return;
            }
            patternIdx = value;
            sprPattern.sprite = GetPatternSprName(shapeIdx, patternIdx);
        }
    }

    public int PatternColorIdx
    {
        get
        {
            return patternColorIdx;
        }
        set
        {
            if (patternColorIdx == value)
            {
                return;
            }
            patternColorIdx = value;
            sprPattern.color = colors[patternColorIdx];
        }
    }

    public int SymbolIdx
    {
        get
        {
            return symbolIdx;
        }
        set
        {
            if (symbolIdx == value)
            {
                return;
            }
            symbolIdx = value;
            sprSymbol.sprite = GetSymbolSprName(symbolIdx);
        }
    }

    public int SymbolColorIdx
    {
        get
        {
            return symbolColorIdx;
        }
        set
        {
            if (symbolColorIdx == value)
            {
                return;
            }

            symbolColorIdx = value;
            sprSymbol.color = colors[symbolColorIdx];
        }
    }

    /// <summary>
    /// Expects six dash-separated integers in the order shape, shape color, pattern, pattern color,
    /// symbol, symbol color; "1-0-2-3-4-5" gives shape 1 in color 0, pattern 2 in color 3 and
    /// symbol 4 in color 5. A null or empty flag hides the banner instead, and int.Parse throws
    /// FormatException on a non-numeric part.
    /// </summary>
    public void SetFlagStr(string flagStr)
    {
        if (string.IsNullOrEmpty(flagStr))
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        string[] parts = flagStr.Split('-');
        Utils.Assert(parts.Length == 6, string.Empty);

        // Fields are written directly, not through the properties, so the equality checks cannot
        // skip a layer and each renderer is set once in Flush.
        shapeIdx = int.Parse(parts[0]);
        shapeColorIdx = int.Parse(parts[1]);
        patternIdx = int.Parse(parts[2]);
        patternColorIdx = int.Parse(parts[3]);
        symbolIdx = int.Parse(parts[4]);
        symbolColorIdx = int.Parse(parts[5]);

        Flush();
    }

    /// <summary>
    /// Reassigns every sprite and color from the current fields, whatever changed.
    /// </summary>
    private void Flush()
    {
        sprShape.sprite = GetShapeSprName(shapeIdx);
        sprPattern.sprite = GetPatternSprName(shapeIdx, patternIdx);
        sprSymbol.sprite = GetSymbolSprName(symbolIdx);
        sprShape.color = colors[shapeColorIdx];
        sprPattern.color = colors[patternColorIdx];
        sprSymbol.color = colors[symbolColorIdx];
    }
}
