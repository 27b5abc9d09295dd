/*
 * Backs a calendar day view of local media, currently exposed as a single image instance. A day
 * item is either re-queried from disk or has its already built sub-list sorted and shown. The two
 * paths depend on MediaDataContainer.IsRefresh and on whether the item is a DayInformation. A
 * refresh builds a search filter for that day's date, runs it against the day's root folder and
 * converts each file into a media item. It then adds these to the day's own sub-list, which
 * becomes the container's dataList. The semantic view and the data list share this one vector,
 * which the constructor sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using CoreLib.Common;
using Windows.Foundation.Collections;

namespace CoreLib
{
    public  class  LocalFileCalendarDayMgr: LocalData
    {
        /// <summary>
        /// Created when the class is first used, so the constructor's global flag on
        /// MediaDataContainer is set from then on.
        /// </summary>
        private static readonly LocalFileCalendarDayMgr _LocalPhotoCalendar= new LocalFileCalendarDayMgr(MediaLibraryDef.eTaskType.TYPE_IMAGE);

        public static LocalFileCalendarDayMgr LocalPhotoCalendar
        {
            get
            {
                return _LocalPhotoCalendar;
            }
        }

        protected LocalFileCalendarDayMgr(MediaLibraryDef.eTaskType tasktype)
        {
            // Makes the semantic view read the same list as the data view, which
            // GetSemanticDataVector returns for images.
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            TaskType = tasktype;
            ViewType = MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW;
        }
        /// <summary>
        /// Gives the first entry a 2x2 tile. It first resets every entry currently spanning two
        /// columns to 1x1, so that after a reorder or insert only the new first entry stays large.
        /// For example, if entry three was large and a new entry lands at index 0, entry three
        /// shrinks and the new one grows.
        /// </summary>
        private void dataList_VectorChanged(IObservableVector<object> sender, IVectorChangedEventArgs @event)
        {
            lock (this)
            {
            if (sender.Count > 0)
            {
                foreach (BindableBase item in sender.Where(Instance => (Instance as BindableBase).UIColumnSpan == 2 && (Instance as BindableBase).UIColumnSpan == 2))
                {
                    item.UIColumnSpan = 1;
                    item.UIRowSpan = 1;
                }
                (sender.First() as BindableBase).UIColumnSpan = 2;
                (sender.First() as BindableBase).UIRowSpan = 2;
            }
            }
        }

        public async override Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            // Resetting TopCount happens on both paths, before either a re-query or a switch to an
            // existing list.
            MediaDataContainer.TopCount = 0;
            // A refresh of a DayInformation re-enumerates from disk. Other items, or a day without
            // a refresh, reuse the sub-list already held by the group.
            if ( MediaDataContainer.IsRefresh && (mediaItemInfo as DayInformation) != null)
            {
                return await EnumMediaFiles((mediaItemInfo as DayInformation));
            }
            MediaDataContainer.IsRefresh = false;
            
            try
            {
                var subData = mediaItemInfo as IMediaGroupInfo;
                // Returning false here still runs the finally block, so the view is marked loaded
                // even when the item is not a group.
                if (subData == null)
                {
                    return false;
                }
                // The sub-list is sorted in place by the current sort type and then tagged with
                // it, so a later check can tell whether it needs sorting again.
                SortTools<object>.SortEx(subData.SubDataContainer.dataList, MediaDataContainer.dataSortType,false,false);
                subData.SubDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;
                MediaDataContainer.dataList = subData.SubDataContainer.dataList;
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, ex.Message);
            }
            finally
            {
                SetDataLoaded(true, true);

            }
            // Reached after a logged exception too, so the method reports true for every group
            // item.
            MediaDataContainer.IsLoad = true;
            
            return true;
        }
        public async Task<bool> EnumMediaFiles(DayInformation dayItemInfo)
        {
              LocalStorageItem item =  await GetRootFolder(dayItemInfo.MediaStorageItem, this.TaskType);
                StorageFolder storageFolder = item.LocalStorageFolder as StorageFolder;
                // Falls back to the default root for the task type when the day's storage item
                // gives no folder. Without either, nothing is queried.
                if (storageFolder == null)
                {
                    storageFolder = GetRootFolder(TaskType) as StorageFolder;
                    if (storageFolder == null)
                    {
                        return false;
                    }
                }

                int requestid = -1;
                // Bails out before touching dataList, so a load already in progress keeps its list
                // and request id.
                if (MediaDataContainer.HasDataLoadOrLoading())
                {
                    return false;
                }
                MediaDataContainer.dataList = dayItemInfo.SubDataContainer.dataList;
                    // The request id ties later AddItemtoList calls to this load; it is obtained
                    // before PrepareForRead and before any items are added.
                    requestid = MediaDataContainer.ApplyforEnterID();
                    MediaDataContainer.PrepareForRead();
                try
                {
                    
                    // The date is formatted as a zero-padded year/month/day with slashes under the
                    // invariant culture, so the filter text does not change with the user's
                    // locale.
                    QueryOptions queryOption = this.CreateQueryOptions((dayItemInfo.SelectedDate).Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                    // The watcher is registered with the same options as the query, so it observes
                    // the same date-filtered set.
                    AddMediaViewWatcher(storageFolder, queryOption, null);

                     IReadOnlyList<StorageFile> fileList = await storageFolder.CreateFileQueryWithOptions(queryOption).GetFilesAsync() as IReadOnlyList<StorageFile>;
                    // The indexer's order is replaced by the container's current sort type before
                    // items are built, and the list is tagged with that type to match.
                    fileList = SortTools<object>.StorageSortEx(fileList.ToList(), MediaDataContainer.dataSortType).ToList<StorageFile>();
                    MediaDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;
                    MediaDataContainer.CheckItemsAfterReadData(fileList.Count);
                    
                    foreach (IStorageItem item1 in fileList)
                    {
                        try
                        {
                            MediaCommonInformation mItemInfo = null;
                            if (item1.IsOfType(StorageItemTypes.File))
                            {
                                // A null result means the file's type is not handled or building
                                // it threw. Such files are skipped rather than ending the loop.
                                mItemInfo = await CreateMediaItem.CreateLoalMediaItem((item1 as StorageFile), TaskType);
                                if (mItemInfo == null)
                                {
                                    continue;
                                }
                                // A rejected add stops the whole enumeration and returns false.
                                // The finally block still marks the data loaded.
                                if (!MediaDataContainer.AddItemtoList(requestid, mItemInfo, false))
                                {
                                    mItemInfo = null;
                                    return false;
                                }
                            }
                        }
                        catch (Exception ex1)
                        {
                            EventLogger.Log("LocalFileCalendarDayMgr class EnumMediaFiles function SetSpecificItem call  got an exception = " + ex1.Message);
                        }
                        
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log("LocalFileCalendarDayMgr class EnumMediaFiles function  got an exception = " + ex.Message);
                }
                finally
                {
                    // A day whose query produced no items is no longer marked as a folder. This
                    // also applies when the query itself failed.
                    if (dayItemInfo.SubDataContainer.dataList.Count == 0)
                    {
                        dayItemInfo.IsFolder = false;
                    }
                    SetDataLoaded(true, true);
                }

            return true;
        }

        public async override Task<bool> EnumMediaFiles( StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            
            
            // Always reports no enumeration for a plain folder; this class loads its days through
            // the DayInformation overload.
            return false;
          
        }

        public async override Task<bool> EnumMediaFiles(MediaItem mediaItem)
        {
            return false;
        }

        public override QueryOptions CreateQueryOptions()
        {
            // The null file type filter leaves narrowing to MediaFileFilter for images. For other
            // task types, no type filter is added here.
            QueryOptions queryOption = new QueryOptions(CommonFileQuery.OrderByDate, null);
            queryOption.IndexerOption = IndexerOption.UseIndexerWhenAvailable;
           
            if (TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
            {
                // Index 0 makes the item date the primary sort key, ahead of any order OrderByDate
                // already supplies.
                queryOption.SortOrder.Insert(0, new SortEntry { AscendingOrder = true, PropertyName = "System.ItemDate" });
                MediaFileFilter.FilterPhoto(ref queryOption);
            }
            return queryOption;
        }

        
        public  QueryOptions CreateQueryOptions(string dateString)
        {
            QueryOptions queryOption = CreateQueryOptions();
            queryOption.IndexerOption = IndexerOption.UseIndexerWhenAvailable;
            // An existing filter is wrapped in parentheses before the date clause is joined. For
            // example, filter X becomes "(X) AND System.ItemDate:" plus the date. With an empty
            // filter, only the date clause remains.
            if (string.IsNullOrEmpty(queryOption.UserSearchFilter) == false)
            {
                queryOption.UserSearchFilter = string.Format("({0}) AND ", queryOption.UserSearchFilter);
            }
            // Images are matched on the item date; other media fall back to the file's
            // modification date.
            if (TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
            {
                queryOption.UserSearchFilter = queryOption.UserSearchFilter + "System.ItemDate:" + dateString;
            }
            else
            {
                queryOption.UserSearchFilter = queryOption.UserSearchFilter +"System.DateModified:" + dateString;
            }
            return queryOption;
        }

        public override ObservableVector GetSemanticDataVector()
        {
            // For images, the semantic view is the data list itself, matching the shared-source
            // flag set in the constructor.
            if (TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
            {
                return MediaDataContainer.dataList;
            }
            return base.GetSemanticDataVector();
        }
    }
}
