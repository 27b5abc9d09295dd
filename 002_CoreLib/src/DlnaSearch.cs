/*
 * Provides three shared search loaders, for photos, music and video, each built with its matching
 * task and search type. Each container is set to use one source for both semantic and data lists,
 * and GetSemanticDataVector returns the plain data list. EnumMediaFiles marks the container for
 * refresh while ViewType is the search view. It stops if there is no current device or a load is
 * present, then reserves an enter ID under lock_enter, enumerates the selected device, and lets
 * the container check the items read by count.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Linq;
using Windows.Foundation;

using System.Threading.Tasks;

namespace CoreLib
{
    /// <summary>
    /// Dlna Search operation, it contains the photo, music and video search now.
    /// </summary>
    public class DlnaSearch : DlnaData
    {
        public static readonly DlnaSearch PhotoSearch = new DlnaSearch(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eSearchType.TYPE_SEARCH_IMAGE);
        public static readonly DlnaSearch MusicSearch = new DlnaSearch(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eSearchType.TYPE_SEARCH_MUSIC);

        public static readonly DlnaSearch VideoSearch = new DlnaSearch(MediaLibraryDef.eTaskType.TYPE_VIDEO, MediaLibraryDef.eSearchType.TYPE_SEARCH_VIDEO);
        private DlnaSearch()
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            ViewType = MediaLibraryDef.eViewType.TYPE_Search_View;
        }

        private DlnaSearch(MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eSearchType searchType)
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            ViewType = MediaLibraryDef.eViewType.TYPE_Search_View;
            SearchType = searchType;
            TaskType = taskType;
        }

        /// <summary>
        /// Sets the same two refresh flags as DlnaMusic.Refresh but ignores bManually.
        /// </summary>
        public override void Refresh(bool bManually = false)
        {
            DlnaSingleFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_NO).MediaDataContainer.IsRefresh = true;
            MediaDataContainer.IsRefresh = true;
        }

        public override  ObservableVector GetSemanticDataVector()
        {
            return MediaDataContainer.dataList;
        }
        public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
        {
            InitDMSdlnaDataMgrList();

            // Without a current device the method returns false before any container state
            // changes.
            if (DlnaEngine.SelectedDevice.CurDev == null)
            {
                return false;
            }
            int curEnterId = -1;
            if (ViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
            {
                MediaDataContainer.IsRefresh = true;
            }

            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }
            DlnaEngine curDlnaDevice = DlnaEngine.SelectedDevice;
            lock (lock_enter)
            {
                this.EnterID = curEnterId = MediaDataContainer.ApplyforEnterID();
                MediaDataContainer.PrepareForRead();
            }
            LoadCanceled = false;
            bool bRet = await EnumOneDeviceMediaFiles(curDlnaDevice, curEnterId, mediaItem);

            // Runs after the enumeration whatever its result, passing the number of items now in
            // the data list.
            MediaDataContainer.CheckItemsAfterReadData(MediaDataContainer.dataList.Count);

            return bRet;
        }
    }
}
