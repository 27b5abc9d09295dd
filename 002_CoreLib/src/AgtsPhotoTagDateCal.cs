/*
 * Builds the photo calendar view by grouping the flat photo aggregate's items into calendar
 * groups, and can load that flat list first.
 */
using AppResouceLibrary;
using CoreLib.Common;
using System;
using System.Threading.Tasks;

namespace CoreLib
{
    public class AgtsPhotoTagDateCal : AgtsPhoto
    {
        private static AgtsPhotoTagDateCal tag;
        public static AgtsPhotoTagDateCal Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new AgtsPhotoTagDateCal();
                }
                return tag;
            }
        }
        public AgtsPhotoTagDateCal() : base()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW;
            TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
        }


        /// <summary>
        /// With FirstGetAllData true, GetMediaFiles first fills the flat AgtsPhoto container.
        /// Callers that already loaded it pass false, as the regroup after a full load does, and
        /// the flat list is grouped as it stands. Clearing first keeps groups from an earlier pass
        /// out of the new result, and the method returns true in every case.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            mediaDataContainer.Clear();
            if (FirstGetAllData)
            {
                IMediaDataMgr dlnaContainerData = DlnaAggregatesFactory.GetPhotoMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW);
                await dlnaContainerData.GetMediaFiles(null, 0);
            }

            DataContainer groupContainer = GetMediaDataContainer();
            await GroupData.GroupsByCalendar<MediaCommonInformation, CalendarGroupInformation>(DlnaAggregatesFactory.GetPhotoMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer, groupContainer);
            return true;
        }
    }
}
