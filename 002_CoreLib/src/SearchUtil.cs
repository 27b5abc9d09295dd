/*
 * Accumulates an OR-joined AQS filter from the shared search text, adding one property clause per
 * call.
 */
using System;
using Windows.Storage;

namespace CoreLib
{
    public abstract class SearchUtil
    {
        public static string QueryStr { get; set; }

        public static string GetUserSearchFilter(string SearchKey, string UserSearchFilter, string aqsStr)
        {
            // Empty text returns "" and discards the whole filter passed in, not just this clause.
            if (aqsStr.Length == 0)
            {
                return "";
            }
            if (UserSearchFilter.Equals(""))
            {
                UserSearchFilter = SearchKey + "(" + aqsStr + ")";
            }
            else
            {
                UserSearchFilter = UserSearchFilter + " OR " + SearchKey + "(" + aqsStr + ")";
            }
            return UserSearchFilter;
        }
    }
}
