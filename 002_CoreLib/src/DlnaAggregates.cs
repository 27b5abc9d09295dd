/*
 * Collects one media task's items from every device in DMSAggregates.TheOnly.AggregateDevList,
 * DLNA servers and the local library alike, into shared containers. Each instance pairs a task
 * with a view. The media-list view of a task holds the flat item list, while a grouped view builds
 * groups per device and merges them by group name. EnumMediaFiles is the entry point: it either
 * regroups from a finished flat list or clears everything and walks the devices in list order. An
 * enter ID taken at the start travels down so ShouldbeQuit checks can end a pass early.
 */
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
    public class DlnaAggregates : DlnaData
    {
        protected EventWaitHandle lockEvent = new EventWaitHandle(true, EventResetMode.AutoReset);

        /// <summary>
        /// Shared instances for task and view pairs that have no subclass of their own; the factory
        /// hands these out, so every caller of a pair works on the same containers.
        /// </summary>
        public static DlnaAggregates dlnaPhotoSubDate = new DlnaAggregates(MediaLibraryDef.eTaskType.TYPE_IMAGE, MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW);
        public static DlnaAggregates dlnaTagArtistAlbums = new DlnaAggregates(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ARTIST_ALBUM_VIEW);
        public static DlnaAggregates dlnaTagAlbumSongs = new DlnaAggregates(MediaLibraryDef.eTaskType.TYPE_MUSIC, MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW);
        public static DlnaAggregates dlnaVideo = new DlnaAggregates(MediaLibraryDef.eTaskType.TYPE_VIDEO, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW);
        public static DlnaAggregates dlnaTV = new DlnaAggregates(MediaLibraryDef.eTaskType.TYPE_TV, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW);

        public DlnaAggregates()
            : base()
        {
            SourceType = MediaLibraryDef.Source_Type.All_Media;
        }

        public DlnaAggregates(MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType viewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
            : base()
        {
            SourceType = MediaLibraryDef.Source_Type.All_Media;
            TaskType = taskType;
            ViewType = viewType;
        }

        /// <summary>
        /// Refresh only sets flags; the next EnumMediaFiles sees IsRefresh, then deletes and
        /// reloads. The task's flat container is flagged every time, since grouped views are built
        /// from it, and a grouped view also flags its own.
        /// </summary>
        public override void Refresh(bool bManually = false)
        {
            DlnaAggregatesFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer.IsRefresh = true;
            if (ViewType != MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
                MediaDataContainer.IsRefresh = true;
        }

        /// <summary>
        /// Walks the device list from last to first and deletes each device's stored data for this
        /// task while this container is flagged for refresh. A failure on one device is swallowed
        /// so the remaining devices are still visited.
        /// </summary>
        async Task DeleteAllDMSAggregatesDBData()
        {
            DeviceInformation devInfo = null;
            try
            {
                for (int ind = DMSAggregates.TheOnly.AggregateDevList.Count - 1; ind >= 0; ind--)
                {//delete the dbdata of this task
                    var onePair = DMSAggregates.TheOnly.AggregateDevList.ElementAt(ind);
                    try
                    {
                        devInfo = onePair.Key;
                        DlnaEngine curDMS = onePair.Value;

                        if (MediaDataContainer.IsRefresh==true)
                            await this.DeleteDBData(curDMS, false);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch
            {
                Utils.Output("$$$$Exception RefreshAggretates end:devInfo= " + devInfo.DevName + "$$$$");
            }
        }

        /// <summary>
        /// For a grouped view whose task flat list is already fully loaded, rebuilds this view's
        /// groups from that list without contacting any device. The flat container's TopCount is
        /// set to 0 before the check, whatever its outcome; media-list views do nothing here.
        /// </summary>
        private void GroupDataIfAllLoded()
        {
            if (ViewType != MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
            {
                var container = DlnaAggregatesFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer;
                container.TopCount = 0;
                if (container.DatahasLoaded())
                {
                    ClearCurTaskGroupData();
                    // False makes the grouping overrides skip their own loading step and group the
                    // flat list as it stands.
                    GroupMediaFiles(false);
                    this.SetDataLoaded(true, true);
                }
            }
        }

        /// <summary>
        /// Returns false at once when this container already has data or is loading. A container
        /// flagged for refresh has stored device data deleted and everything cleared before
        /// enumeration. Otherwise, a grouped view whose flat list is complete is regrouped and
        /// returns true with no device traffic. Every other case resets LoadCanceled and enumerates
        /// all devices.
        /// </summary>
        public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
        {
            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }
            // The ID taken here is replaced by the one ClearAlldata takes inside
            // EnumAggregatesFiles; only that later ID travels with the enumeration.
            MediaDataContainer.ApplyforEnterID();
            MediaDataContainer.IsLoading = true;
            if (MediaDataContainer.IsRefresh == true)
            {
                //Delete items belongs to this API.
                await DeleteAllDMSAggregatesDBData();
                ClearAlldata();
            }
            else
            {
                GroupDataIfAllLoded();
                if (ViewType != MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW && DlnaAggregatesFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer.DatahasLoaded())
                    return true;
            }
            DlnaData.LoadCanceled = false;
            return await EnumAggregatesFiles(mediaItem);
        }

        /// <summary>
        /// Empties the DLNA source data and this task's group containers, and for a grouped view
        /// readies the flat container for reading. It then takes a fresh enter ID and readies this
        /// instance. A garbage collection is forced to release the dropped items, and the returned
        /// ID is the one later adds and quit checks use.
        /// </summary>
        public int ClearAlldata()
        {
            DlnaData.ClearAllData(MediaLibraryDef.Source_Type.Dlna_Media);
            ClearCurTaskGroupData();
            if (ViewType != MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
            {
                DlnaAggregatesFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer.PrepareForRead();
            }
            int getEnterID = MediaDataContainer.ApplyforEnterID();
            PrepareForRead();

            GC.Collect();

            return getEnterID;
        }

        /// <summary>
        /// Enumerates devices in list order from a cleared state, logging and skipping any device
        /// that throws. The result is that of the last device reached, so an earlier false is
        /// overwritten; an empty list gives true. The finally block marks data loaded even when the
        /// loop fails, so the loading state is not left set.
        /// </summary>
        public async Task<bool> EnumAggregatesFiles(MediaItem mediaItem)
        {
            int getEnterID = ClearAlldata();

            bool ret = true;
            DeviceInformation devInfo = null;
            try
            {
                for (int ind = 0; ind < DMSAggregates.TheOnly.AggregateDevList.Count; ind++)
                {//every pc
                    var onePair = DMSAggregates.TheOnly.AggregateDevList.ElementAt(ind);
                    try
                    {
                        devInfo = onePair.Key;
                        DlnaEngine curDMS = onePair.Value;
                        ret = await EnumOnePC(devInfo, curDMS, mediaItem, getEnterID);
                    }
                    catch (Exception e)
                    {
                        Utils.Output("%%%%Exception: " + e.Message + devInfo + "%%%%");
                        continue;
                    }
                }
            }
            catch
            {
                Utils.Output("$$$$Exception EnumAggregatesFiles end:devInfo= " + devInfo.DevName + "$$$$");
            }
            finally
            {
                SetAllDataLoaded();
            }
            return ret;
        }

        /// <summary>
        /// Marks this instance loaded and, for a grouped view, also the flat container that was
        /// filled during the same pass.
        /// </summary>
        private void SetAllDataLoaded()
        {
            SetDataLoaded(true, true);
            if (ViewType != MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
            {
                DlnaAggregatesFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer.SetDataLoaded();
            }
        }

        /// <summary>
        /// Loads the local library's flat list for this task with the aggregate flat container
        /// attached as AggregatesContainer, and detaches it once the load finishes. It then returns
        /// the local service for this instance's view for grouping; the code allows that service to
        /// be null.
        /// </summary>
        async Task<IMediaDataMgr> GetLocalCurTaskAllData(MediaItem mediaItem)
        {
            IMediaDataMgr curTask = null;
            curTask = LocalMediaService.GetMediaService(MediaLibraryDef.Source_Type.Local_Media, TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW,true);
            curTask.MediaDataContainer.IsRefresh = true;
            curTask.AggregatesContainer = DlnaAggregatesFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer;
            await curTask.GetMediaFiles(mediaItem);
            curTask.AggregatesContainer = null;

            curTask = LocalMediaService.GetMediaService(MediaLibraryDef.Source_Type.Local_Media, TaskType, ViewType, true);
            if(curTask!=null)
            curTask.AggregatesContainer = null;
            return curTask;
        }

        /// <summary>
        /// Enumerates one device. A DLNA server is searched from its root into this instance after
        /// the DLNA source data is cleared, and the device's per-task service is kept for grouping.
        /// The local library loads through the local services, except for TV, which returns true
        /// straight away. Errors in either branch are swallowed. When ShouldbeQuit reports the ID
        /// as stale, the method returns false before grouping. Grouped views then merge this
        /// device's groups, and media-list views return true.
        /// </summary>
        private async Task<bool> EnumOnePC(DeviceInformation devInfo, DlnaEngine curDMS, MediaItem mediaItem, int getEnterID)
        {
            bool ret = true;
            Utils.Output("*****begin:devInfo= " + devInfo.DevName + TaskType.ToString() + "******");
            IMediaDataMgr curPCTaskDlnaData=null;
            try
            {
                if (devInfo.SourceDevice_Type == MediaLibraryDef.Source_Type.Dlna_Media)
                {
                    DlnaData.ClearAllData(MediaLibraryDef.Source_Type.Dlna_Media);
                    curPCTaskDlnaData = DlnaSingleFactory.GetMediaService(TaskType, ViewType);
                    ret = await this.EnumOneDeviceMediaFilesRoot(getEnterID, mediaItem, devInfo);
                }
                else if (devInfo.SourceDevice_Type == MediaLibraryDef.Source_Type.Local_Media)
                {
                    if(TaskType == MediaLibraryDef.eTaskType.TYPE_TV)
                    {
                        return true;
                    }
                    curPCTaskDlnaData = await this.GetLocalCurTaskAllData(mediaItem);
                }
            }
            catch
            {
            }
            if (MediaDataContainer.ShouldbeQuit( getEnterID))
                return false;

            if (ViewType != MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
            {
                ret= await this.GroupData(getEnterID, curPCTaskDlnaData);
            }
            else
            {
                ret = true;
            }
            Utils.Output("*****end:devInfo= " + devInfo.DevName + "******");
            return ret;
        }

        /// <summary>
        /// Clears the grouped image or music containers of the current task, taking a new enter ID
        /// on each before clearing it. Image clears four views and music three; video and TV have
        /// no entries, so nothing is cleared for them.
        /// </summary>
        private void ClearCurTaskGroupData()
        {
            MediaLibraryDef.eTaskType curTask = TaskType;
            List<MediaViewType> taskView = new List<MediaViewType>
            {
                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_IMAGE,
                MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW),
                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_IMAGE,
                MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW),
                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_IMAGE,
                MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW),
                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_IMAGE,
                MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW),

                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_MUSIC,
                MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW),

                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_MUSIC,
                MediaLibraryDef.eViewType.TYPE_ARTIST_ALBUM_VIEW),

                new MediaViewType( MediaLibraryDef.eTaskType.TYPE_MUSIC,
                MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW)
            };

            foreach (MediaViewType oneview in taskView)
            {
                if (curTask == oneview.tasktype)
                {
                    var container = MediaDataService.GetMediaService(MediaLibraryDef.Source_Type.All_Media, oneview.tasktype, oneview.viewtype).MediaDataContainer;
                    container.ApplyforEnterID();
                    container.Clear();
                }
            }
        }

        /// <summary>
        /// Regroups one device's own flat data into its emptied container, then merges those groups
        /// into this aggregate. The result is false when grouping fails or the merge is refused or
        /// throws; a thrown exception is logged, not raised.
        /// </summary>
        private async Task<bool> GroupData(int getEnterID, IMediaDataMgr curPCTaskDlnaData)
        {
            bool ret = false;
            curPCTaskDlnaData.MediaDataContainer.Clear();
            bool bGroupMediaFiles = await curPCTaskDlnaData.GroupMediaFiles(false);
            if (bGroupMediaFiles==true)
            {
                    try
                    {
                        ret = this.AddtoAggregatesGroupContainer(getEnterID, curPCTaskDlnaData.MediaDataContainer);
                    }
                    catch (Exception e)
                    {
                        EventLogger.Log("Exception in GroupData");
                        EventLogger.Log(e, e.Message);
                    }
            }
            return ret;
        }

        /// <summary>
        /// Moves a device's group contents into the existing group of the same name. For each item
        /// added, Count rises by one and CountString is rewritten. An exception is logged, and
        /// items moved before it stay in place.
        /// </summary>
        private void Add2ExistedGroupItem(IMediaGroupInfo newGroupItem, IMediaGroupInfo oldGroupItem)
        {
            try
            {
                if (ViewType != MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW)
                {
                    foreach (MediaCommonInformation oneItem in newGroupItem.SubDataContainer.dataList)
                    {
                        oldGroupItem.SubDataContainer.AddItemtoList<MediaCommonInformation>(-1, oneItem);
                        oldGroupItem.Count += 1;
                        oldGroupItem.CountString = oldGroupItem.Count.ToString();
                    }
                }
                else
                {
                    // Calendar groups hold DayInformation entries matched by position, so day ind
                    // of the new group goes into day ind of the old one. For example, two photos
                    // under day index 4 of a device's month add two items to day 4 of the existing
                    // month, raise its Count by 2 and set that day's IsFolder. A missing day
                    // container is created first.
                    DayInformation newDayItem = null;
                    for (int ind = 0; ind < newGroupItem.SubDataContainer.dataList.Count; ind++)
                    {
                        newDayItem = newGroupItem.SubDataContainer.dataList.ElementAt(ind) as DayInformation;
                        if (newDayItem != null)
                        {
                            if (newDayItem.SubDataContainer != null)
                            {
                                DayInformation oldDayItem = oldGroupItem.SubDataContainer.dataList.ElementAt(ind) as DayInformation;
                                foreach (MediaCommonInformation oneItem in newDayItem.SubDataContainer.dataList)
                                {
                                    if(oldDayItem.SubDataContainer ==null)
                                    {
                                        oldDayItem.SubDataContainer = new DataContainer();
                                    }
                                    oldDayItem.SubDataContainer.AddItemtoList<MediaCommonInformation>(-1, oneItem);
                                    oldGroupItem.Count += 1;
                                    oldGroupItem.CountString = oldGroupItem.Count.ToString();
                                    oldDayItem.IsFolder = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.Log("Exception in newGroupItem.SubDataContainer.dataList enum");
                EventLogger.Log(e, e.Message);
            }
        }

        /// <summary>
        /// Merges a device's groups by GroupName, using a linear search of the aggregate list. A
        /// new name adds the device's group object itself under the pass's enter ID, while a known
        /// name has its items copied in. A refused add ends the merge with false, and an error on
        /// one group is swallowed so the rest continue.
        /// </summary>
        private bool AddtoAggregatesGroupContainer(int getEnterID, DataContainer onePCTaskContainer)
        {
            foreach (IMediaGroupInfo onePCItem in onePCTaskContainer.dataList)
            {
                try
                {
                    IMediaGroupInfo curItem = null;
                    foreach (IMediaGroupInfo oneItem in MediaDataContainer.dataList)
                    {
                        if (onePCItem.GroupName == oneItem.GroupName)
                        {

                            curItem = oneItem;
                            break;
                        }
                    }

                    if (curItem == null)
                    {
                        if (!MediaDataContainer.AddItemtoList<IMediaGroupInfo>(getEnterID, onePCItem))
                            return false;
                    }
                    else
                    {
                        Add2ExistedGroupItem(onePCItem, curItem);
                    }
                }
                catch { }
            }
            return true;
        }

        /// <summary>
        /// Puts one converted item in two places: the task's flat aggregate list and the current
        /// device's container, reached through view TYPE_NO. If either add is refused, LoadCanceled
        /// and the flat container's AddDataIsCancel are set and false is returned, which
        /// AddOneItemToContainer passes back.
        /// </summary>
        public override bool AddItemtoList(MediaCommonInformation item, int getEnterID)
        {
            if (MediaDataContainer.ShouldbeQuit( getEnterID))
                return false;

            MediaLibraryDef.eTaskType curTask = TaskType;
            DataContainer allTaskContainer = DlnaAggregatesFactory.GetMediaService(curTask, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer;
            if (!allTaskContainer.AddItemtoList<MediaCommonInformation>(-1, item))//need add the newest results not ignored
            {
                DlnaData.LoadCanceled = true;
                allTaskContainer.AddDataIsCancel = true;
                item = null;
                return false;
            }
            DataContainer curPCTaskContainer = DlnaSingleFactory.GetMediaService(curTask, MediaLibraryDef.eViewType.TYPE_NO).MediaDataContainer;
            if (!curPCTaskContainer.AddItemtoList<MediaCommonInformation>(-1, item))
            {
                allTaskContainer.AddDataIsCancel = true;
                DlnaData.LoadCanceled = true;
                item = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles one item from a DLNA server. For a server without search support, the item's
        /// task is worked out from its properties. Items invalid for that task, or that fail to
        /// convert, return true so the pass goes on. False comes only from ShouldbeQuit or a
        /// refused add.
        /// </summary>
        public override async Task<bool> AddOneItemToContainer(DlnaEngine dlnaDev, int getEnterID, IDlnaMediaItemRT dlnaitem)
        {
            if (MediaDataContainer.ShouldbeQuit(getEnterID))
                return false;

            MediaLibraryDef.eTaskType currentaskType = TaskType;
            if (!dlnaDev.IsSupportSearch())
            {
                currentaskType = DlnaUtils.GetTaskType(dlnaitem.GetMediaItemBasicProperties(), dlnaitem.AribProperties);
            }
            if (!DlnaUtils.IsValidItem(currentaskType, dlnaitem))
                return true;
            #region convert item
            MediaCommonInformation item = await Dlna2UI.CreateMediaItem(dlnaDev, dlnaitem, currentaskType);
            if (item == null)
                return true;
            #endregion create MediaCommonInformation

            #region add to container
            // Servers that support search add every item here; other servers add only the items
            // of this task, and AddItemtoList puts each in both the flat and the per-device
            // container.
            if (dlnaDev.IsSupportSearch() || currentaskType == TaskType)//folder item no need add it to aggregates.
            {
                if (!this.AddItemtoList(item, getEnterID))
                {
                    return false;
                }
            }
            #endregion add to container

            return true;
        }
    }
}
