/*
 * Builds a month-grouped calendar view of the pictures library and keeps it in step with
 * file-system change events. A single static instance is used. EnumMediaFiles either regroups the
 * flat photo list the local photo service already holds, or runs a group-by-month folder query;
 * for each month folder it enumerates the photos with a temporary LocalPhotoMgr and adds the
 * resulting CalendarGroupInformation to this container. Watcher events are queued onto the UI
 * dispatcher, and CalendarGroupFilesChanged then edits the month/day tree in place and adjusts its
 * counts. An enter ID taken when a read starts is checked after awaits so that work from an older
 * read stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Controls;
using Windows.UI.Popups;
using Windows.UI.Core;
using Windows.ApplicationModel.Core;
using Windows.System;

using CoreLib.Common;
using Windows.Storage.BulkAccess;
using Windows.UI.Xaml;
using AppResouceLibrary;
using Windows.Foundation;

namespace CoreLib
{
    public class LocalFileCalendarMgr : LocalData
    {
        /// <summary>
        /// The one shared instance, created for images; the constructor is protected, so other code
        /// reaches it through the calendar property.
        /// </summary>
        static readonly LocalFileCalendarMgr _calendar = new LocalFileCalendarMgr(MediaLibraryDef.eTaskType.TYPE_IMAGE);
        public static LocalFileCalendarMgr calendar { get { return _calendar; } }
        protected LocalFileCalendarMgr(MediaLibraryDef.eTaskType tasktype)
        {
            MediaDataContainer.IsSemanticAndDatalistUseTheSameSource = true;
            DefaultstorageFolder = KnownFolders.PicturesLibrary;
            // New containers sort newest first unless a later read switches to ascending order.
            MediaDataContainer.dataList.curDefaultSortType = eSortType.SORT_DATE_DESC;
            TaskType = tasktype;
            ViewType = MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW;
        }
        /// <summary>
        /// Clears this container, and by default first makes the local photo service load every
        /// file (null item, start 0). It then groups that service's flat container by calendar into
        /// this one. It returns true whenever it completes.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            MediaDataContainer.Clear();
            if (FirstGetAllData)
                await LocalMediaService.GetPhotoMediaService(MediaLibraryDef.Source_Type.Local_Media).GetMediaFiles((MediaItem)null, 0);
            DataContainer dataContainer = GetMediaDataContainer();
            await GroupData.GroupsByCalendar<MediaCommonInformation, CalendarGroupInformation>(LocalMediaService.GetPhotoMediaService(MediaLibraryDef.Source_Type.Local_Media).MediaDataContainer, dataContainer,false);
            return true;
        }
        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            //if we get more than one time, get the new because the data source maybe changed
            bool bRefresh = MediaDataContainer.IsRefresh;
            // Returns false without doing anything while a read is already loaded or still in
            // progress, so a second call cannot start a parallel enumeration.
            if (MediaDataContainer.HasDataLoadOrLoading()) return false; //avoid to reentry if it is reading

            // The ID taken here is passed with every group that is added, tying each addition to
            // this read.
            int getEnterID = MediaDataContainer.ApplyforEnterID();
            MediaDataContainer.PrepareForRead();

            {
                QueryOptions options = LocalFileCalendarDayMgr.LocalPhotoCalendar.CreateQueryOptions();
                AddMediaViewWatcher(storageFolder, options);
                LocalMediaService.GetMediaService(MediaLibraryDef.Source_Type.Local_Media,TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW,byGroup: false).MediaDataContainer.TopCount = 0;
                //if user didn't scroll the calendar view, only the photo calendar data is ready, then use its data source directly instead of query again
                if (!bRefresh && LocalMediaService.GetMediaService(MediaLibraryDef.Source_Type.Local_Media, TaskType, MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW, byGroup: false).MediaDataContainer.DatahasLoaded())
                {
                    GroupMediaFiles(false);
                    SetDataLoaded(true, true);
                    return true;
                }

                try
                {
                    IReadOnlyList<IStorageItem> folders;
                    // Each item this query returns is a virtual folder holding one month's photos;
                    // the photo filter limits it to image files.
                    QueryOptions options1 = new QueryOptions(CommonFolderQuery.GroupByMonth);
                    MediaFileFilter.FilterPhoto(ref options1);
                    folders = await storageFolder.CreateItemQueryWithOptions(options1).GetItemsAsync();

                    MediaDataContainer.CheckItemsAfterReadData(folders.Count);
                    // For ascending order the query result is reversed, and the list's current
                    // sort type is updated so later sorted inserts follow the same direction.
                    if (MediaDataContainer.dataSortType == eSortType.SORT_DATE_ASC)
                    {
                        folders = folders.AsEnumerable().Reverse().ToList();
                        MediaDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;
                    }
                    foreach (IStorageItem folder in folders)
                    {
                        try
                        {
                            // Only folder items represent month groups; any other item is skipped.
                            if (folder.IsOfType(StorageItemTypes.Folder))
                            {
                                CalendarGroupInformation pMediaCommonInfor_Folder = new CalendarGroupInformation();

                                StorageFolder folder1 = (StorageFolder)folder;  // must convert to the storagefolder type

                                // A throwaway photo manager enumerates the month folder's files.
                                // Its data list becomes the group's content, and the group is
                                // labelled with the folder's name.
                                LocalPhotoMgr photo = new LocalPhotoMgr(false);
                                await photo.EnumMediaFiles(folder1, 0, true);
                                CalendarGroupInformation pGroup = await Media2UI.SetCalendarGroupItem(getEnterID, photo.MediaDataContainer.dataList, folder.Name);
                                Media2UI.SetGroupProperty(ref pGroup,pGroup.Count);
                                if (pGroup != null)
                                {
                                    // A false result from the container aborts the whole
                                    // enumeration with false. The finally block below still marks
                                    // the data as loaded.
                                    if (!await AddOneItemToContainer(getEnterID,pGroup)) return false;
                                }
                                photo = null;
                            }
                        }
                        catch (Exception x)
                        {
                            // A failure in one month is logged and the loop moves on to the next
                            // month.
                            EventLogger.Log("LocalPhotoTagDate class EnumMediaFiles function got an exception = " + x.Message);
                        }
                    }                        
                    SetDataLoaded(true, true); //set that all data has been ready
                }
                catch (Exception x)
                {
                    EventLogger.Log("LocalPhotoMgr class EnumMediaFiles function  got an exception = " + x.Message); //task could be canceled
                }
                finally
                {
                    // Runs on every exit path, including the early return inside the loop and a
                    // failed query, so the loaded flag is always set.
                    SetDataLoaded(true, true);
                }
            }

            return true;
        }
        /// <summary>
        /// Resolves the image root folder for the given item and runs the folder enumeration on it.
        /// </summary>
        public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
        {
            LocalStorageItem root = await GetRootFolder(mediaItem, MediaLibraryDef.eTaskType.TYPE_IMAGE);
            return await EnumMediaFiles(root.LocalStorageFolder as StorageFolder);
        }
        public override void MediaViewWatcher_ContentsChanged(IStorageQueryResultBase sender, ContentsChangedEventArgs args)
        {
            // The lock covers only the queuing of the work. The update itself runs later on the UI
            // thread, and when no dispatcher is set the event is dropped.
            lock (this)
            {
                if (UIWraper.Dispatcher != null)
                    UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                      // Checked when the queued work runs, not when the event arrives, so a
                      // watcher disabled in the meantime stops the update.
                      if (!IsMediaViewWatcherEnabled()) return;
                      CalendarGroupFilesChanged(args, MediaDataContainer.dataList);
                    }
                    );
            }
        }
        /// <summary>
        /// Updates the calendar tree from the removed and added items of one change event. All
        /// exceptions are caught and logged inside, because nothing can observe an async void.
        /// </summary>
        protected async void CalendarGroupFilesChanged(ContentsChangedEventArgs args, ObservableVector curDataCollection=null)
        {
            //This mediaViewWatcher_ContentsChanged function needs data(ContentsChangedEventArgs)
            //with the removed and added items, and updates the calendar groups for them
            //note: this function should only for the remvoe and added item caused by box or imagelib, by not suit for the hdd, as HDD will generate a lot of event if 
            //some file is copied to that folder
            try
            {
                // A new enumeration changes EnterID. Each comparison after a lookup or await stops
                // this handler rather than edit a tree that has been rebuilt.
                int getEnterID = MediaDataContainer.EnterID;

                foreach (var storageItem in args.RemovedItems)
                {
                    //remove any that are needed
                    if ((storageItem as IStorageItem).IsOfType(StorageItemTypes.File))
                    {
                        // Walks month, then day (only days flagged IsFolder), then file, and
                        // matches the removed file by its full path.
                        var items = from monthItem in curDataCollection
                                    from dayItem in (monthItem as CalendarGroupInformation).SubDataContainer.dataList
                                    where (dayItem as DayInformation).IsFolder == true
                                    from item in (dayItem as DayInformation).SubDataContainer.dataList
                                    where (item as MediaCommonInformation).Path == (storageItem as StorageFile).Path
                                    select new { monthInfor = monthItem, dayInfor = dayItem, fileInfor = item };
                        if (items.ToList().Count != 0)
                        {
                            CalendarGroupInformation pMonthInfor = items.First().monthInfor as CalendarGroupInformation;
                            DayInformation pDayInfor = items.First().dayInfor as DayInformation;
                            MediaCommonInformation pFileInfor = items.First().fileInfor as MediaCommonInformation;
                            if (getEnterID != MediaDataContainer.EnterID) return;

                            // Example: a day holding 3 files in a month counted at 10 drops to 2
                            // and 9. A day that reaches 0 stays in its month but loses IsFolder,
                            // and a month that reaches 0 is removed from the collection.
                            if (pFileInfor != null && pDayInfor.SubDataContainer.dataList.Contains(pFileInfor))
                            {
                                pDayInfor.SubDataContainer.dataList.Remove(pFileInfor);
                                pDayInfor.Count = pDayInfor.SubDataContainer.dataList.Count;
                                pMonthInfor.Count--;
                                if (pDayInfor.Count <= 0)
                                    pDayInfor.IsFolder = false;
                                if (pMonthInfor.Count <= 0)
                                    if (curDataCollection.Contains(pMonthInfor)) curDataCollection.Remove(pMonthInfor); //发生了移动，可能当前文件夹中已经没有文件了
                            }
                        }
                    }
                }
                //and then insert new files
                {
                    foreach (var storageItem in args.AddedItems)
                    {
                        if ((storageItem as IStorageItem).IsOfType(StorageItemTypes.File))
                        {
                            MediaCommonInformation curInfor;
                            //matching photo album, if existed, create subitem, and modify the the property item counter
                            curInfor = await Folder2UI.SetSpecificItem(storageItem as IStorageItem);
                            // Months match on the "y" (year and month) format and days on the "d"
                            // short-date format of DateModified, both in the current culture. A
                            // hit therefore needs both an existing month and an existing day.
                            var items = from monthItem in curDataCollection
                                        where (monthItem as CalendarGroupInformation).DateModified.ToString("y") == curInfor.DateModified.ToString("y")
                                        from dayItem in (monthItem as CalendarGroupInformation).SubDataContainer.dataList
                                        where (dayItem as DayInformation).DateModified.ToString("d") == curInfor.DateModified.ToString("d")
                                        select new { monthInfor = monthItem, dayInfor = dayItem };
                            if (items.ToList().Count > 0)
                            {
                                CalendarGroupInformation pMonthInfor = items.First().monthInfor as CalendarGroupInformation;
                                DayInformation pDayInfor = items.First().dayInfor as DayInformation;
                                if (getEnterID != MediaDataContainer.EnterID) return;
                                // A day with no sub-container gets a new one that sorts newest
                                // first before the file is inserted.
                                if (pDayInfor.SubDataContainer == null)
                                {
                                    pDayInfor.SubDataContainer = new DataContainer();
                                    pDayInfor.SubDataContainer.dataList.curDefaultSortType = eSortType.SORT_DATE_DESC;
                                }
                                // Skips files already present by the media-info comparer, so the
                                // same file arriving again does not raise the counts twice.
                                if (!pDayInfor.SubDataContainer.dataList.Contains(curInfor, new CommomInforEqualityComparer(ComparerType.MediaCommonCompare)))  // if we have created it when we add other album
                                {
                                    pDayInfor.SubDataContainer.dataList.AddInSortOrder(curInfor);
                                    pDayInfor.Count = pDayInfor.SubDataContainer.dataList.Count;
                                    if (!pDayInfor.IsFolder) pDayInfor.IsFolder = true;
                                    pMonthInfor.Count++;
                                }
                            }
                            else
                            {
                                // With no matching month and day, including a known month that
                                // lacks that day, a new month group is built from this single file
                                // with an empty name and inserted in sort order.
                                CalendarGroupInformation month = await Media2UI.SetCalendarGroupItem(getEnterID, new List<object>() { curInfor },"");
                                Media2UI.SetGroupProperty(ref month,month.Count);
                                if (month != null)
                                {
                                    if (getEnterID != MediaDataContainer.EnterID) return;
                                    curDataCollection.AddInSortOrder(month);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                EventLogger.Log("LocalFileCalendarMgr class CalendarGroupFilesChanged function got an exception = " + x.Message);
            }
        }
  }
}
