/*
 * Builds a Windows Storage query that finds music whose file name, title, artist, album artist or
 * album title matches the shared search text. It also runs the search over a folder. The single
 * instance, reached through Search, holds the results. EnumMediaFiles clears earlier data and sets
 * the refresh flag before it enumerates.
 */
using AirGetConfigure;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;

namespace CoreLib
{
    public class LocalSearchMuic : LocalMusicMgr
    {
        /// <summary>
        /// The constructor is private, so the static Search field holds the only instance. It tags
        /// that instance as a music search.
        /// </summary>
        private LocalSearchMuic()
        {
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_MUSIC;
        }

        private static readonly LocalSearchMuic _search = new LocalSearchMuic();

        public static LocalSearchMuic Search
        {
            get { return _search; }
        }

        public override QueryOptions CreateQueryOptions()
        {
            var queryOptions = new QueryOptions(CommonFileQuery.OrderByName
                         , MediaFileFilter.FilterMusic());
            queryOptions.IndexerOption = IndexerOption.UseIndexerWhenAvailable;

            // Each call appends "Key:(text)", joined by OR. With the text "rock", the five calls
            // give "System.FileName:(rock) OR System.Title:(rock) OR ... OR
            // System.Music.AlbumTitle:(rock)".
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.FileName:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Title:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Music.Artist:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Music.AlbumArtist:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);
            queryOptions.UserSearchFilter = SearchUtil.GetUserSearchFilter("System.Music.AlbumTitle:", queryOptions.UserSearchFilter, SearchUtil.QueryStr);

            // The OR group is wrapped so that only items of kind music match. When the flag is
            // set, files with the .mp3 extension are excluded as well.
            if (ConfigureDef.bDisableMp3)
            {
                queryOptions.UserSearchFilter = "(System.kind:music) AND (System.FileExtension:<>.mp3) AND(" + queryOptions.UserSearchFilter + ")";
            }
            else
            {
                queryOptions.UserSearchFilter = "(System.kind:music) AND (" + queryOptions.UserSearchFilter + ")";
            }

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
