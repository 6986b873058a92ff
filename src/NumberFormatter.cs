/*
 * Turns integers into display strings. CommaNumber builds thousands-grouped text by peeling off
 * three-digit groups from the low end. CommaNumberSimple does the same through a format string.
 * ArabToRomeNumber emits Roman numerals greedily from two parallel tables.
 */
using UnityEngine;
using System;

public class NumberFormatter
{
	/// <summary>
	/// Paired by index with romeNum and kept in descending order, so the greedy loop always takes
	/// the largest value that still fits.
	/// </summary>
	private static int[] arabNum = {1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1};
	private static string[] romeNum = {"M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I"};
    /// <summary>
    /// re-formats the number into a comma-clustered string.
    /// http://stackoverflow.com/questions/5759070/c-sharp-number-to-string-format-for-number-definitions-larger-than-999
    /// </summary>
    public static string CommaNumber(int num)// 100000 = "100,000"
    {
        bool sign = num < 0;
        num = Mathf.Abs(num);

        string output = String.Empty;
        int highers = num / 1000;
        int lower = num % 1000;
        output = lower.ToString();
        // Inner groups need three digits: for 1005 this is "5", padded to "005", and the loop then
        // prefixes "1," to give "1,005".
        if (highers > 0 && output.Length < 3)
        {
            output = new string('0', 3 - output.Length) + output;
        }

        while (highers > 0)
        {
            lower = highers % 1000;
            highers = highers / 1000;

            string outputLower = lower.ToString();
            // The leading group stays unpadded, and a full three-digit group needs no padding.
            if (highers == 0 || outputLower.Length == 3)
            {
                output = outputLower + "," + output;
                continue;
            }
            string pad = new string('0', 3 - outputLower.Length);
            output = pad + outputLower + "," + output;

        }

        if (sign)
        {
            output = "-" + output;
        }
        return output;
    }

    public static string CommaNumberSimple(int num)// 100000 = "100,000"
    {
        return string.Format("{0:#,0}", num);
    }
	
	public static string ArabToRomeNumber(int num)
	{
		int idx = 0;
		
		System.Text.StringBuilder returnVal = new System.Text.StringBuilder();

		// Trace for 1994: M leaves 994, CM leaves 94, XC leaves 4 and IV leaves 0, giving
		// "MCMXCIV". Zero or negative input returns an empty string.
		for (; num > 0 && idx < arabNum.Length; ++idx)
		{
			for (; num >= arabNum[idx]; num -= arabNum[idx])
			{
				returnVal.Append(romeNum[idx]);
			}
		}
		
		return returnVal.ToString();
	}
}
