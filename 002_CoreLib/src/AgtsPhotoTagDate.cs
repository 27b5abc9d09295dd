/*
 * Builds the photo view grouped by date. The instance from Tag has image task and date-group view
 * types. GroupMediaFiles empties its own container and can first have the all-photos service load
 * every item. It then groups that service's container by date into this object's container.
 */
using System;
using System.Threading.Tasks;

using CoreLib;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.UI.Xaml.Media.Imaging;

namespace CoreLib
{
    public class AgtsPhotoTagDate : AgtsPhoto
    {
        private static AgtsPhotoTagDate tag;
        public static AgtsPhotoTagDate Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new AgtsPhotoTagDate();
                }
                return tag;
            }
        }

        public AgtsPhotoTagDate()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW;
            TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
        }

        #region Media files function.
        /// <summary>
        /// Returns true whenever it finishes, and a failure shows only as an exception. Pass false
        /// when the all-photos service already holds current data, so that only the regrouping
        /// runs.
        /// </summary>
        public async override Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            mediaDataContainer.Clear();

            if(FirstGetAllData)
                await DlnaAggregatesFactory.GetPhotoMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles(null, 0);

            DataContainer pMediaDataContainer = GetMediaDataContainer();
            CoreLib.GroupData.GroupsByDate<ImageInformation, ImageGroupInformation>(DlnaAggregatesFactory.GetPhotoMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer, pMediaDataContainer);
            return true;
        }
        #endregion
    }
}
