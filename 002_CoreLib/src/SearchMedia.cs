/*
 * Abstract base for a media search. It keeps a data container whose list backs GetDataVector and
 * CountString, along with a search type and a filter builder. Subclasses supply Search.
 */
using System.Threading.Tasks;

namespace CoreLib
{
    public abstract class SearchMedia
    {
        public bool GetDataDone;
        /// <summary>
        /// This static property is separate from SearchUtil.QueryStr, so setting one does not
        /// change the other.
        /// </summary>
        public static string QueryStr { get; set; }
        public MediaLibraryDef.eSearchType SearchType { get; set; }

        public virtual ObservableVector GetDataVector()
        {
            return MediaDataContainer.dataList;
        }

        private readonly DataContainer mediaDataContainer = new DataContainer();
        public DataContainer MediaDataContainer
        {
            get
            {
                return mediaDataContainer;
            }
        }

        public MediaItem StorageFolder { get; set; }

        public string CountString
        {
            get
            {
                // Wraps the list count in parentheses: 12 items give "(12)".
                var result = "(" + MediaDataContainer.dataList.Count.ToString() + ")";
                return result;
            }
        }

        public virtual void ClearData()
        {
            MediaDataContainer.dataList.Clear();
            System.GC.Collect();
        }
        public string GetUserSearchFilter(string SearchKey, string UserSearchFilter, string aqsStr)
        {
            // Same rules as SearchUtil.GetUserSearchFilter: empty text returns an empty string,
            // and any other text adds its clause with OR.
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

        public abstract Task Search();
    }
}
