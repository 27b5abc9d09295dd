/*
 * Builds a Windows Storage query for videos whose file name or title matches the shared search
 * text. It enumerates a folder with that query into the single Search instance, after clearing its
 * data and setting the refresh flag.
 */
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
    public class LocalSearchVideo : LocalVideoMgr
    {
        /// <summary>
        /// The constructor is private, so Search is the only instance. It is tagged as a video
        /// search.
        /// </summary>
        private LocalSearchVideo()
        {
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_VIDEO;

        }

        private static readonly LocalSearchVideo _search = new LocalSearchVideo();

        public static LocalSearchVideo Search
        {
            get { return _search; }
        }

        public override QueryOptions CreateQueryOptions()
        {
            var queryOptions = new QueryOptions(CommonFileQuery.OrderByName
                 , MediaFileFilter.FilterVideo());
            queryOptions.IndexerOption = IndexerOption.UseIndexerWhenAvailable;

            // Only two keys are used. With the text "trip", the wrapping below yields
            // "(System.kind:video) AND (System.FileName:(trip) OR System.Title:(trip))".
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.FileName:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Title:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = "(System.kind:video) AND (" + queryOptions.UserSearchFilter + ")";

            return queryOptions;
        }

        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            ClearData(true);

            mediaDataContainer.IsRefresh = true;
            var result = await EnumItemsMediaFiles(storageFolder,true);

            return result;
        }


    }
}
