/*
 * Extension methods that normalize strings: ReCheck and TrimToLower trim (the latter also
 * lowercases invariantly), ResolvePhoneNum removes spaces and dashes.
 */
using System;

namespace MelraNix
{
    public static class StringHelper
    {
        public static string ReCheck(this string str)
        {
            if (str == null)
            {
                return "";
            }
            return str.Trim();
        }
        public static string TrimToLower(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            return str.Trim().ToLowerInvariant();
        }
        /// <summary>
        /// Null or empty input is returned unchanged, so null stays null here, unlike the two
        /// helpers above, which return an empty string.
        /// </summary>
        public static string ResolvePhoneNum(this string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }
            return str.Replace(" ", "").Replace("-", "");
        }
    }
}
