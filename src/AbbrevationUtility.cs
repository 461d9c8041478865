/*
 * Formats a number for display with a one-decimal K, M, B or T suffix; values below 1000 are
 * returned unabbreviated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AbbrevationUtility
{
    private static readonly SortedDictionary<long, string> abbrevations = new SortedDictionary<long, string>
 {
     {1000, "K"},
     {1000000, "M"},
     {1000000000, "B"},
     {1000000000000, "T"}
 };

    public static string AbbreviateNumber(float number)
    {
        // Walking the sorted keys backwards picks the largest one not above the magnitude: 2500000
        // gives "2.5M" and -1500 gives "-1.5K".
        for (int i = abbrevations.Count - 1; i >= 0; i--)
        {
            KeyValuePair<long, string> pair = abbrevations.ElementAt(i);
            if (Mathf.Abs(number) >= pair.Key)
            {
                return (System.Math.Round(number / pair.Key, 1)).ToString() + pair.Value;
            }
        }
        return number.ToString();
    }
}
