/*
 * Maps a source, task type and view type to an IMediaDataMgr by delegating to LocalMediaService,
 * DlnaAggregatesFactory or DlnaSingleFactory, and returns null for any other source. It then
 * applies default sort and container flags to the manager. The shorter overload reads the source
 * from StatesMgr.TheOnly.CurSourceType.
 */
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.Storage;
using Windows.ApplicationModel.Search;
using Windows.Storage.Pickers;
using Windows.Storage.FileProperties;


namespace CoreLib
{
    public class MediaDataService
    {

        /// <summary>
        /// Applies defaults only while the data vector's sort type is still NO_SORT. Images get
        /// SORT_NAME_DESC in photo album view and SORT_DATE_DESC otherwise, while video, music and
        /// all-types get SORT_NAME_ASC. Other task types keep NO_SORT, so the whole block runs
        /// again on their next lookup. The flags below are only ever set to true, except
        /// HaveSemanticView, which is false for TYPE_ALL.
        /// </summary>
        private static void SetMediaSomeFlag(ref IMediaDataMgr iMediaManager, MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType)
        {
            // The null check covers sources that match no case in GetMediaService and leave the
            // manager null.
            if (iMediaManager != null && iMediaManager.GetDataVector().curDefaultSortType == eSortType.NO_SORT)
            {
                if (taskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
                {
                    iMediaManager.GetDataVector().curDefaultSortType = curViewType == MediaLibraryDef.eViewType.TYPE_PHOTO_ALBUM_VIEW ? eSortType.SORT_NAME_DESC : eSortType.SORT_DATE_DESC;
                }
                else if (taskType == MediaLibraryDef.eTaskType.TYPE_VIDEO || taskType == MediaLibraryDef.eTaskType.TYPE_MUSIC || taskType == MediaLibraryDef.eTaskType.TYPE_ALL)
                {
                    iMediaManager.GetDataVector().curDefaultSortType = eSortType.SORT_NAME_ASC;
                }


                if (taskType != MediaLibraryDef.eTaskType.TYPE_ALL)
                {
                    iMediaManager.MediaDataContainer.HaveSemanticView = true;
                }
                else
                {
                    iMediaManager.MediaDataContainer.HaveSemanticView = false;
                }

                if (curViewType == MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW)
                {
                    iMediaManager.MediaDataContainer.IsSupportSort = false;
                }

                if (taskType == MediaLibraryDef.eTaskType.TYPE_ALL)
                {
                    iMediaManager.MediaDataContainer.IsNeedCheckFolder = true;
                }
                if (taskType == MediaLibraryDef.eTaskType.TYPE_IMAGE && curViewType != MediaLibraryDef.eViewType.TYPE_PHOTO_ALBUM_VIEW)
                {
                    // Marks image views other than photo album as sharing one source for the
                    // semantic list and dataList.
                    iMediaManager.MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
                }
            }

        }

        static public IMediaDataMgr GetMediaService(MediaLibraryDef.Source_Type sourceType, MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType)// get the data related by conditions
        {
            IMediaDataMgr iMediaManager = null;
            switch (sourceType)
            {
                case MediaLibraryDef.Source_Type.Local_Media:
                case MediaLibraryDef.Source_Type.Camera:
                    // Camera shares the local media path with Local_Media; the source type is
                    // passed through so the local service can tell them apart.
                    iMediaManager = LocalMediaService.GetMediaService(sourceType, taskType, curViewType, true);
                    break;
                case MediaLibraryDef.Source_Type.All_Media:
                    iMediaManager = DlnaAggregatesFactory.GetMediaService(taskType, curViewType);
                    break;
                case MediaLibraryDef.Source_Type.Dlna_Media:
                    iMediaManager = DlnaSingleFactory.GetMediaService(taskType, curViewType);
                    break;
                default:
                    break;
            }
            SetMediaSomeFlag(ref iMediaManager, taskType, curViewType);
            return iMediaManager;
        }

        static public IMediaDataMgr GetMediaService(MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
        {
            // Depends on the global current source, so the result changes when StatesMgr's source
            // changes.
            return GetMediaService(StatesMgr.TheOnly.CurSourceType, taskType, curViewType);
        }
    }
}
