using System;
using System.Collections.Generic;
using System.Globalization;

namespace CoreLib
{
    /// <summary>
    /// Orders names and titles as a file list does: case ignored, and runs of digits compared by
    /// their value, so "file2" sorts before "file10". A null string sorts first.
    /// </summary>
    public class SortStrComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped, so "007" equals "7". A longer digit run is the
                    // larger number, so runs of any length compare without parsing or overflow.
                    // For example, "2" (one digit) sorts before "10" (two digits).
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    int result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                        return result;
                }
                else
                {
                    int startX = i, startY = j;
                    while (i < x.Length && !char.IsDigit(x[i])) i++;
                    while (j < y.Length && !char.IsDigit(y[j])) j++;
                    // Text runs compare in the current culture, ignoring case.
                    int result = string.Compare(x.Substring(startX, i - startX), y.Substring(startY, j - startY),
                        CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
                    if (result != 0)
                        return result;
                }
            }
            // When one string runs out first, the shorter rest sorts first, so "file" comes before
            // "file1".
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
