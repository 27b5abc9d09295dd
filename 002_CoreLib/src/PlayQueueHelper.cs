
/*
 * Declares sort direction, a plus/minus operator and sort types. NO_SORT is pinned at 10, leaving
 * 8 and 9 unassigned.
 */
namespace CoreLib
{
    public enum eumSort
    {
        desc = 0,
        asc
    }

    public enum eumOperator
    {
        plus = 0,
        minus
    }

    public enum eSortType
    {
        SORT_NAME_ASC = 0,
        SORT_NAME_DESC,
        SORT_TITLE_ASC,
        SORT_TITLE_DESC,
        SORT_DATE_ASC,
        SORT_DATE_DESC,
        SORT_SKIP,
        SORT_TRACKNUMBER,
        NO_SORT = 10
    }
}
