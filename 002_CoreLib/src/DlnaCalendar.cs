/*
 * Builds the photo calendar views: DlnaCalendar groups the shared photo list by date into its own
 * container, and DlnaCalendarDay shows one day's photos taken from that grouping. Refresh only
 * sets flags; the next GetMediaFiles on the day view sees its flag, reloads the parent calendar
 * and looks the requested day up again before loading its children.
 */
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.UI.Xaml.Data;

namespace CoreLib
{
    public class DlnaCalendar : DlnaData
    {
        private static readonly DlnaCalendar _dlnaPhotoCalendar = new DlnaCalendar();

        public DlnaCalendar()
        {
            this.MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            TaskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
        }

        public static DlnaCalendar dlnaPhotoCalendar
        {
            get
            {
                // Each read resets the shared instance to the calendar view type, including the
                // comparison inside GroupMediaFiles.
                _dlnaPhotoCalendar.ViewType = MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW;
                return _dlnaPhotoCalendar;
            }
        }

        public override void Refresh(bool bManually = false)
        {
            // Flags both the plain image service and this calendar for reload; nothing is fetched
            // here.
            DlnaSingleFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_NO).MediaDataContainer.IsRefresh = true;
            MediaDataContainer.IsRefresh = true;
        }

        public async override Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            // A device without search support gets a localized error and false; a null CurDevice
            // skips the check.
            if (null != CurDevice && false == CurDevice.IsSupportSearch())
            {
                errorString = AppResouceLibrary.ResourceLib.GetString("DONTSUPPORTVIEWMODE");
                return false;
            }

            // Only the shared photo calendar does the grouping; any other instance,
            // DlnaCalendarDay included, returns true with its container untouched.
            if (this == dlnaPhotoCalendar)
            {
                dlnaPhotoCalendar.mediaDataContainer.Clear();
                if (FirstGetAllData)
                    await DlnaSingleFactory.GetPhotoMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles((MediaItem)null, 0);
                DataContainer tmpDataContainer = GetMediaDataContainer();
                // Groups are built from DlnaPhoto.TheOnly's list into this calendar's container;
                // with FirstGetAllData false that list is used as it already stands.
                await GroupData.GroupsByCalendar<MediaCommonInformation, CalendarGroupInformation>(DlnaPhoto.TheOnly.MediaDataContainer, tmpDataContainer, false);
            }

            return true;
        }
    }

    public class DlnaCalendarDay : DlnaCalendar
    {
        private static DlnaCalendarDay _photoDay = null;
        public static DlnaCalendarDay photoDay
        {
            get
            {
                if (null == _photoDay)
                {
                    _photoDay = new DlnaCalendarDay();
                }
                return _photoDay;
            }
        }
        public DlnaCalendarDay() : base()
        {
            this.ViewType = MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW;
        }

        public async override Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            // After a refresh the passed item may belong to discarded data, so the parent calendar
            // is reloaded and the item is replaced by the first day entry not flagged IsOtherMonth
            // with the same DateYYMMDD; if none exists the method returns false without loading
            // children.
            if (this.mediaDataContainer.IsRefresh)
            {
                mediaDataContainer.Clear();
                IMediaDataMgr parentMediaManager = GetParentMediaDataMgr();
                parentMediaManager.Refresh(false);
                await parentMediaManager.GetMediaFiles((MediaItem)null, 0);
                var item = parentMediaManager.MediaDataContainer.dataList.SelectMany((group) => ((CoreLib.IMediaGroupInfo)group).SubDataContainer.dataList)
                                                                         .Where(child => !(child as DayInformation).IsOtherMonth && (child as MediaCommonInformation).DateYYMMDD == mediaItemInfo.DateYYMMDD);
                if (item.Count() > 0)
                {
                    mediaItemInfo = item.ElementAt(0) as MediaCommonInformation;
                }
                else
                {
                    return false;
                }
            }
            // A day with no sub-items is marked as not a folder before its children are requested.
            if (mediaItemInfo is DayInformation && (mediaItemInfo as DayInformation).SubDataContainer.dataList.Count == 0)
            {
                (mediaItemInfo as DayInformation).IsFolder = false;
            }
            return await base.GetGroupChildren(mediaItemInfo, subDateImageList);
        }

        public override ObservableVector GetSemanticDataVector()
        {
            // For image tasks the semantic view uses this container's own data list, in line with
            // the shared-source flag set in the constructor.
            if (this.TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
            {
                return MediaDataContainer.dataList;
            }
            else
            {
                return base.GetSemanticDataVector();
            }
        }
    }
}
