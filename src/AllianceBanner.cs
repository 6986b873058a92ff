/*
 * Draws an alliance flag from three layered sprites: shape, pattern and symbol, each tinted by an
 * index into colors. A flag is stored as six dash-separated integers in a fixed order: shape,
 * shape color, pattern, pattern color, symbol, symbol color. SetFlagStr parses that form and
 * redraws every layer through Flush, and GetFlagStr writes it back. The index properties redraw
 * only the layer they change. The pattern sprite depends on both pattern and shape, so it is
 * redrawn when either one changes.
 */
using UnityEngine;

public class AllianceBanner : MonoBehaviour 
{
	/// <summary>
	/// These counts are read only by GetRandomizedFlagStr when it picks random indices.
	/// </summary>
	public int shapeCount = 5;
	public int patternCount = 9;
	public int symbolCount = 22;
	
	public Color[] colors;

	public UISprite sprShape;
	public UISprite sprPattern;
	public UISprite sprSymbol;

	int shapeIdx, shapeColorIdx;
	int patternIdx, patternColorIdx;
	int symbolIdx, symbolColorIdx;

	public static string GetShapeSprName(int shapeIdx)
	{
		// Indices are zero-based and sprite names one-based, so shapeIdx 2 gives "shape_3".
		return "shape_" + (shapeIdx + 1);
	}

	public static string GetPatternSprName(int shapeIdx, int patternIdx)
	{
		// Each pattern has one sprite per shape, so patternIdx 0 on shapeIdx 4 gives
		// "pattern_1_5".
		return "pattern_" + (patternIdx + 1) + "_" + (shapeIdx + 1);
	}

	public static string GetSymbolSprName(int symbolIdx)
	{
		return "symbol_" + (symbolIdx + 1);
	}
	
	public int ShapeIdx
	{
		get 
		{
			return shapeIdx;
		}
		set
		{
			// Setting the current value does nothing, so a layer is drawn only after a real
			// change, or by Flush.
			if (shapeIdx == value)
				return;
			
			shapeIdx = value;
			sprShape.spriteName = GetShapeSprName(shapeIdx);
			
			// The pattern sprite name includes the shape index, so it must be redrawn along with
			// the shape.
			sprPattern.spriteName = GetPatternSprName(shapeIdx, patternIdx);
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
				return;
			
			shapeColorIdx = value;
			// The index must lie within colors, or the array access throws.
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
				return;
			
			patternIdx = value;
			sprPattern.spriteName = GetPatternSprName(shapeIdx, patternIdx);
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
				return;
			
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
				return;
			
			symbolIdx = value;
			sprSymbol.spriteName = GetSymbolSprName(symbolIdx);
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
				return;
			
			symbolColorIdx = value;
			sprSymbol.color = colors[symbolColorIdx];
		}
	}

	/// <summary>
	/// A null string, or one that does not split into exactly six parts, hides the banner instead
	/// of drawing it. A part that is not an integer makes int.Parse throw.
	/// </summary>
	public void SetFlagStr(string flagStr)
	{
		if (flagStr == null)
		{
			gameObject.SetActive(false);
			return;
		}

		var arr = flagStr.Split('-');
		if (arr.Length != 6)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		Utils.Assert(arr.Length == 6, "");
		
		// Fields are written directly rather than through the properties, so no equality check
		// skips a layer, and Flush then redraws all three layers.
		shapeIdx = int.Parse(arr[0]);
		shapeColorIdx = int.Parse(arr[1]);
		patternIdx = int.Parse(arr[2]);
		patternColorIdx = int.Parse(arr[3]);
		symbolIdx = int.Parse(arr[4]);
		symbolColorIdx = int.Parse(arr[5]);
		
		Flush();
	}

	void Flush()
	{
		sprShape.spriteName = "shape_" + (shapeIdx+1);
		sprPattern.spriteName = "pattern_" + (patternIdx+1) + "_" + (shapeIdx + 1);
		sprSymbol.spriteName = "symbol_" + (symbolIdx+1);
		
		sprShape.color = colors[shapeColorIdx];
		sprPattern.color = colors[patternColorIdx];
		sprSymbol.color = colors[symbolColorIdx];
	}
	
	public string GetFlagStr()
	{
		string[] arr = new string[6] 
		{ 
			shapeIdx.ToString(), shapeColorIdx.ToString(),
			patternIdx.ToString(), patternColorIdx.ToString(),
			symbolIdx.ToString(), symbolColorIdx.ToString(),
		};
		return string.Join("-", arr);
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so shapeCount 5 yields shape indices
	/// 0 to 3. The result is only returned and is not applied to the banner.
	/// </summary>
	public string GetRandomizedFlagStr()
	{
		string[] arr = new string[6] 
		{ 
			Random.Range(0, shapeCount-1).ToString(), Random.Range(0, colors.Length-1).ToString(),
			Random.Range(0, patternCount-1).ToString(), Random.Range(0, colors.Length-1).ToString(),
			Random.Range(0, symbolCount-1).ToString(), Random.Range(0, colors.Length-1).ToString(),
		};
		return string.Join("-", arr);
	}
}
