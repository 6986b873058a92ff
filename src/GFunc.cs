using System;
using System.Collections.Generic;

/// <summary>
/// General helpers.
/// </summary>
public static class GFunc
{
	/// <summary>
	/// Sorts in place keeping the order of equal elements.
	/// </summary>
	public static void StableSort<T>(List<T> list, Comparison<T> comparison)
	{
		Utils.StableSort(list, comparison);
	}
}
