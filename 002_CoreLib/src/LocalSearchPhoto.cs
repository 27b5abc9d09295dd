/*
 * Builds a Windows Storage query for pictures whose file name, title, camera maker, camera model,
 * orientation, date taken or dimensions matches the shared search text. It also enumerates a
 * folder with that query into the single shared instance. The constructor marks that instance as
 * an image search shown in the search view. EnumMediaFiles clears earlier data and sets the
 * refresh flag before it enumerates.
 */
using AirGetConfigure;
using CoreLib.Common;
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;

namespace CoreLib
{
    public class LocalSearchPhoto : LocalPhotoMgr
    {
        /// <summary>
        /// Passes false to the photo manager base. Because the constructor is private, only the
        /// static Search field creates an instance.
        /// </summary>
        private LocalSearchPhoto() : base(false)
        {
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_IMAGE;
            ViewType = MediaLibraryDef.eViewType.TYPE_Search_View;
        }

        private static readonly LocalSearchPhoto _search = new LocalSearchPhoto();

        public static LocalSearchPhoto Search
        {
            get { return _search; }
        }

        public override QueryOptions CreateQueryOptions()
        {
            var queryOptions = new QueryOptions(CommonFileQuery.OrderByName
                         , MediaFileFilter.FilterPhoto());
            queryOptions.IndexerOption = IndexerOption.UseIndexerWhenAvailable;

            // Seven property keys are joined by OR with the same text. For example, "beach" yields
            // "System.FileName:(beach) OR System.Title:(beach) OR ..." and ends with
            // "System.Image.Dimensions:(beach)".
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.FileName:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Title:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Photo.CameraManufacturer:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Photo.CameraModel:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Photo.Orientation:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Photo.DateTaken:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Image.Dimensions:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            // The kind clause limits matches to pictures. Unlike the music search, no file
            // extension is excluded.
            queryOptions.UserSearchFilter = "(System.kind:picture)  AND (" + queryOptions.UserSearchFilter + ")";

            return queryOptions;
        }

        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            ClearData(true);

            mediaDataContainer.IsRefresh = true;
            var result = await EnumItemsMediaFiles(storageFolder, true);

            return result;
        }


    }
}
