/*
 * Provides one shared folder-view loader for the selected DLNA server that accepts all media task
 * types. GetMediaFiles resets the container's top count and passes the item's storage item, or
 * null, to EnumMediaFiles. EnumMediaFiles refuses to start while a load is present, then reserves
 * an enter ID under lock_enter and enumerates the device with it. AddOneItemToContainer converts
 * one server item and adds it under a given enter ID, so each added item belongs to one load that
 * SetDataLoaded later closes.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Threading.Tasks;

namespace CoreLib
{
    public class DlnaFileExplore : DlnaData
    {
        private static readonly DlnaFileExplore _theOne = new DlnaFileExplore();
        private int nCurrentId = -1;

        public static DlnaFileExplore Theonly
        {
            get
            {
                return _theOne;
            }
        }

        /// <summary>
        /// Protected, so outside code reaches the instance through Theonly; it selects the folder
        /// view across every task type.
        /// </summary>
        protected DlnaFileExplore()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_ALL;
            ViewType = MediaLibraryDef.eViewType.TYPE_FOLDER_VIEW;
        }

        /// <summary>
        /// Returns false only when the container refuses the item, and then marks both the
        /// container and this loader as canceled. Items that fail DlnaUtils.IsValidItem, or that
        /// CreateMediaItem turns into null, are skipped with a true result.
        /// </summary>
        public override async Task<bool> AddOneItemToContainer(DlnaEngine dlnaDev, int getEnterID, IDlnaMediaItemRT dlnaitem)
        {
            MediaLibraryDef.eTaskType taskType = DlnaUtils.GetTaskType(dlnaitem.GetMediaItemBasicProperties(), dlnaitem.AribProperties);

            if (!DlnaUtils.IsValidItem(taskType, dlnaitem))
            {
                return true;
            }

            MediaCommonInformation mediaItemInfo = await Dlna2UI.CreateMediaItem(dlnaDev, dlnaitem, taskType, true);


            if (mediaItemInfo == null) return true;
            
            mediaItemInfo.DisplayUIType = Common.BindableBase.eDisplayUIType.All_type;
            if (!MediaDataContainer.AddItemtoList(getEnterID, mediaItemInfo))
            {
                MediaDataContainer.AddDataIsCancel=true;
                LoadCanceled = true;
                mediaItemInfo = null;
                return false;
            }
            return true;
        }

       

        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
           
           
            MediaDataContainer.TopCount = 0;
            MediaItem item = null;
            if (mediaItemInfo != null)
                item = mediaItemInfo.MediaStorageItem;


            return await EnumMediaFiles(item);
        }

        public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
        {
            int getEnterID = -1;
            // A load that is already done or still running makes this return false before
            // LoadCanceled or the device flag are touched.
            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }
            LoadCanceled = false;
            DlnaEngine curDMS = DlnaEngine.SelectedDevice;
            // Preparing the container and taking the enter ID happen together under lock_enter, so
            // other loaders holding that lock cannot interleave between the two calls.
            lock (lock_enter)
            {
                MediaDataContainer.PrepareForRead();
                getEnterID = MediaDataContainer.ApplyforEnterID();
            }
          
            bool bRet = await EnumOneDeviceMediaFiles(curDMS, getEnterID, mediaItem);
           
            // These run once the enumeration returns, whether it reported true or false, closing
            // the load for this enter ID and clearing the device's loading flag.
            SetDataLoaded(true, true, getEnterID);
            curDMS.IsLoadingData = false;

            return bRet;
        }
    }
}
