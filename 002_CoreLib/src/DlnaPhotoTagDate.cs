/*
 * Photo data for the group-by-date view. It gets the full photo list through the media-view photo
 * service, then groups the container of the shared DlnaPhoto instance by date into this view's
 * container.
 */
using System;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using Windows.Foundation;

namespace CoreLib
{
    public class DlnaPhotoTagDate : DlnaPhoto
    {
        private static DlnaPhotoTagDate tag;
        public static DlnaPhotoTagDate Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaPhotoTagDate();
                }
                return tag;
            }
        }

        public DlnaPhotoTagDate()
        {
            base.ViewType = MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW;
        }
        #region 获取各类视没的数据列表／虚函数重载
        /// <summary>
        /// subDateImageList is not used. TopCount is reset to 0 before enumerating, and a null info
        /// enumerates with a null storage item.
        /// </summary>
        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            MediaDataContainer.TopCount = 0;
            bool bRet = await EnumMediaFiles((mediaItemInfo == null) ? null : mediaItemInfo.MediaStorageItem);
            return bRet;
        }
        /// <summary>
        /// Always returns true; with FirstGetAllData false, it groups whatever DlnaPhoto.TheOnly
        /// already holds.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            MediaDataContainer.Clear();
            if (FirstGetAllData)
            {
                await DlnaSingleFactory.GetPhotoMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles((MediaItem)null, 0);
            }
            DataContainer newcontainer = GetMediaDataContainer();

            GroupData.GroupsByDate<ImageInformation, ImageGroupInformation>(DlnaPhoto.TheOnly.MediaDataContainer, newcontainer);
            return true;
        }


        #endregion

    }
}
