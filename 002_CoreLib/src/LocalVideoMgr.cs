
/*
 * Lists video files from the Videos library, or from a resolved root folder, through the item
 * enumeration of LocalData, with a video filter added on top of the base sort options. A single
 * instance is built eagerly and exposed as Local.
 */
namespace CoreLib
{
    using System;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Search;
    using CoreLib.Common;
    using static MediaLibraryDef;

    public class LocalVideoMgr : LocalData
    {
        public LocalVideoMgr()
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = false;
            DefaultstorageFolder = KnownFolders.VideosLibrary;
            TaskType = eTaskType.TYPE_VIDEO;
            ViewType = eViewType.TYPE_MEDIAS_VIEW;
        }

        static readonly LocalVideoMgr _theOneLocal = new LocalVideoMgr();
        public static LocalVideoMgr Local
        {
            get
            {
                return _theOneLocal;
            }
        }

        public override async Task<bool> EnumMediaFiles(MediaItem rootMediaItem)
        {
            var localVideoRootFolder = await GetRootFolder(rootMediaItem, MediaLibraryDef.eTaskType.TYPE_VIDEO);
            // The root item is resolved to a local folder first, and the LoadAllInfo setting
            // supplies the bGetAyncInfo flag.
            return await EnumMediaFiles(localVideoRootFolder.LocalStorageFolder as StorageFolder, SettingConfigure.SettingConf.LoadAllInfo);
        }

        public override QueryOptions CreateQueryOptions()
        {
            // Sort options are created first, and the video filter then edits that same object by
            // ref.
            var queryOptions = ApplySort();
            MediaFileFilter.FilterVideo(ref queryOptions);
            return queryOptions;
        }

        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            return await EnumItemsMediaFiles(storageFolder, bGetAyncInfo);
        }
    }
}
