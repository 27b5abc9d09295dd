/*
 * Manages the music library. Each instance starts at the system Music library, narrows its query
 * to supported music files and enumerates a folder through the base-class routine. There are two
 * separate instances: one for the main song list, and one that LocalTagArtistAlbum rebinds to an
 * album's song list.
 */
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using static CoreLib.MediaLibraryDef;

namespace CoreLib
{
    public class LocalMusicMgr : LocalData
    {
        private static readonly LocalMusicMgr _theOneLocal = new LocalMusicMgr();
        private static readonly LocalMusicMgr _theOneAlbumSongs = new LocalMusicMgr();
        public static LocalMusicMgr Local
        {
            get
            {
                return _theOneLocal;
            }
        }

        public static LocalMusicMgr AlbumSongs
        {
            get
            {
                return _theOneAlbumSongs;
            }
        }

        public LocalMusicMgr()
        {
            // Subclasses run this constructor first and may then replace ViewType, as
            // LocalTagArtistAlbum does.
            DefaultstorageFolder = KnownFolders.MusicLibrary;
            TaskType = eTaskType.TYPE_MUSIC;
            ViewType = eViewType.TYPE_MEDIAS_VIEW;
        }

        public override async Task<bool> EnumMediaFiles(MediaItem rootMediaItem)
        {
            LocalStorageItem ldf = await GetRootFolder(rootMediaItem, eTaskType.TYPE_MUSIC);
            // The root item is resolved to a folder first. The LoadAllInfo setting is passed as
            // bGetAyncInfo and decides whether extra file details are fetched during enumeration.
            if (!await EnumMediaFiles(ldf.LocalStorageFolder as StorageFolder, SettingConfigure.SettingConf.LoadAllInfo))
            {
                return false;
            }
            return true;
        }

        public override QueryOptions CreateQueryOptions()
        {
            // Sorting is applied before the music filter is added to the same options.
            QueryOptions queryOptions = ApplySort();
            MediaFileFilter.FilterMusic(ref queryOptions);
            return queryOptions;
        }

        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            if (!await EnumItemsMediaFiles(storageFolder, bGetAyncInfo))
            {
                return false;
            }
            return true;
        }
    }
}
