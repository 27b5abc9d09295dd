/*
 * Holds one sort choice as an eSortType paired with its display name, both set by the constructor
 * and changeable afterwards. Name returns the same text as sortName but cannot be assigned.
 */
using System;

namespace CoreLib
{
    public class SortInformation
    {
        private String _sortName;
        private eSortType _sortType;
        public SortInformation(eSortType sorttype, String sortname)
        {
            _sortType = sorttype;
            _sortName = sortname;
        }

        public String sortName
        {
            get { return _sortName; }
            set { _sortName = value; }
        }

        public eSortType sortType
        {
            get { return _sortType; }
            set { _sortType = value; }
        }
        public String Name
        {
            get
            {
                return _sortName;
            }
        }
    }
}
