/*
 * Loads local media files into MediaDataContainer and keeps that list in step with later folder
 * changes, as the abstract base for local media managers. A load follows a fixed protocol: refuse
 * if data is loaded or loading, take an enter ID with ApplyforEnterID, call PrepareForRead, add
 * items under that ID, and always finish with SetDataLoaded(true). ApplySort and
 * CreateQueryOptions build the QueryOptions that are shared by the file query and the
 * SystemFolderWatcher. ContentsChanged events from the watcher are queued on the UI dispatcher and
 * applied to dataList as add/remove diffs, by FileChanged for flat file lists or by
 * GroupItemsChanged for group views.
 */
namespace CoreLib
{
    using CoreLib.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.Storage.Search;
    using Windows.UI.Core;

    /// <summary>
    /// Subclasses must implement EnumMediaFiles and may override CreateQueryOptions,
    /// GroupMediaFiles, LoadChildItems and AddOneItemToContainer to customise loading.
    /// </summary>
    public abstract class LocalData : MediaDataMgr
    {
        /// <summary>
        /// Replaced by each call to AddMediaViewWatcher, so at most one watcher per manager has
        /// this object's handler attached.
        /// </summary>
        protected SystemFolderWatcher MediaViewWatcher;
        /// <summary>
        /// When true, items built from folder changes are marked CameraRoll_type with a column span
        /// of 2, and the flag is passed into item creation.
        /// </summary>
        protected bool bCameraRollData = false;

        /// <summary>
        /// Fallback folder that EnumItemsMediaFiles uses when it is given a null folder.
        /// </summary>
        protected StorageFolder DefaultstorageFolder;
       
        public LocalData()
        {
            this.SourceType = MediaLibraryDef.Source_Type.Local_Media;
        }



        /// <summary>
        /// Returns null in the base class; EnumItemsMediaFiles passes this result to both the
        /// watcher and CreateFileQueryWithOptions, so subclasses that use that method supply real
        /// options here.
        /// </summary>
        public virtual QueryOptions CreateQueryOptions()
        {
           return null;
        }

        /// <summary>
        /// Maps MediaDataContainer.dataSortType to a QueryOptions, inserting one SortEntry at index
        /// 0 so it becomes the primary sort key; for example SORT_NAME_DESC gives OrderByName with
        /// System.ItemNameDisplay descending first.
        /// </summary>
        public virtual QueryOptions ApplySort()
        {
            QueryOptions queryOption = null;
            eSortType sortType = MediaDataContainer.dataSortType;
            switch (sortType)
            {
                case eSortType.SORT_NAME_ASC:
                    queryOption = new QueryOptions(CommonFileQuery.OrderByName, null);
                    queryOption.SortOrder.Insert(0, new SortEntry() { AscendingOrder = true, PropertyName = "System.ItemNameDisplay" });
                    break;

                case eSortType.SORT_TITLE_ASC:
                    queryOption = new QueryOptions(CommonFileQuery.OrderByTitle, null);
                    queryOption.SortOrder.Insert(0, new SortEntry() { AscendingOrder = true, PropertyName = "System.Title" });
                    break;
                case eSortType.SORT_NAME_DESC:
                    queryOption = new QueryOptions(CommonFileQuery.OrderByName, null);
                    queryOption.SortOrder.Insert(0, new SortEntry() { AscendingOrder = false, PropertyName = "System.ItemNameDisplay" });
                    break;

                case eSortType.SORT_TITLE_DESC:
                    queryOption = new QueryOptions(CommonFileQuery.OrderByTitle, null);
                    queryOption.SortOrder.Insert(0, new SortEntry() { AscendingOrder = false, PropertyName = "System.Title" });
                    break;
                case eSortType.SORT_DATE_ASC:
                    {
                        // Images sort on System.ItemDate, while music and video sort on
                        // System.DateModified.
                        string strSortType = string.Empty;
                        if (TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
                        {
                            strSortType = "System.ItemDate";
                        }
                        else
                        {
                            strSortType = "System.DateModified";
                        }

                        queryOption = new QueryOptions(CommonFileQuery.OrderByDate, null);
                        queryOption.SortOrder.Insert(0, new SortEntry() { AscendingOrder = true, PropertyName = strSortType });
                        break;
                    }
                    
                case eSortType.SORT_DATE_DESC:
                    {
                        string strSortType = string.Empty;
                        if (TaskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
                        {
                            strSortType = "System.ItemDate";
                        }
                        else
                        {
                            strSortType = "System.DateModified";
                        }

                        queryOption = new QueryOptions(CommonFileQuery.OrderByDate, null);
                        queryOption.SortOrder.Insert(0, new SortEntry() { AscendingOrder = false, PropertyName = strSortType });
                        break;
                    }
                // Any other sort type, such as SORT_TRACKNUMBER, gets plain OrderByDate with no
                // SortEntry added.
                default:
                    queryOption = new QueryOptions(CommonFileQuery.OrderByDate, null);
                    break;
            }
            // Set after the switch so every branch uses the indexer when one is available.
            queryOption.IndexerOption = IndexerOption.UseIndexerWhenAvailable;

            return queryOption;
        }
        /// <summary>
        /// Contains no await, so the new watcher is in place by the time the call returns;
        /// queryOptions2 is only forwarded to SystemFolderWatcher.
        /// </summary>
        public virtual async Task AddMediaViewWatcher(StorageFolder storageFolder, Windows.Storage.Search.QueryOptions queryOptions, QueryOptions queryOptions2 = null)
        {
            // Detaching the handler first stops the old watcher from also applying changes to
            // dataList.
            if( MediaViewWatcher!= null)
            {
                MediaViewWatcher.ContentsChanged -= this.MediaViewWatcher_ContentsChanged;
            }
           
            MediaViewWatcher = new SystemFolderWatcher(storageFolder, queryOptions, queryOptions2);
            MediaViewWatcher.ContentsChanged += this.MediaViewWatcher_ContentsChanged;
        }

        /// <summary>
        /// Changes are applied only while the current source is Local_Media and the container
        /// reports all data loaded, so a list that is still being filled is not patched.
        /// </summary>
        protected bool IsMediaViewWatcherEnabled()
        {
            if (StatesMgr.TheOnly.CurSourceType != MediaLibraryDef.Source_Type.Local_Media)
            {
                return false;
            }
            if (!MediaDataContainer.HasLoadedALLData())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The lock covers only the scheduling of the work; the lambda runs later on the UI thread
        /// outside it, and if no Dispatcher exists the change is dropped.
        /// </summary>
        public virtual void MediaViewWatcher_ContentsChanged(IStorageQueryResultBase sender, ContentsChangedEventArgs args)
        {
            lock (this)
            {

                if (UIWraper.Dispatcher != null)
                {
                    UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        // Checked inside the lambda so the state is read when the update actually
                        // runs, not when the event arrived.
                        if (!IsMediaViewWatcherEnabled())
                        {
                            return;
                        }
                        // Passes no date string, so added items keep their own DateYYMMDD.
                        this.MediaViewFilesChanged(args, this.MediaDataContainer.dataList, null);
                    });
                }
            }
        }

        /// <summary>
        /// Updates a group view; async void means callers cannot await it. An event with no added
        /// or removed items recounts the files in every group's folder; otherwise removed folders
        /// are dropped by Name and added folders are turned into group items.
        /// </summary>
        public async void GroupItemsChanged<T>(ContentsChangedEventArgs args, MediaLibraryDef.eViewType viewType) where T : MediaCommonInformation, IMediaGroupInfo
        {
            var curDataCollection = MediaDataContainer.dataList;
            if (args.AddedItems.Count == 0 && args.RemovedItems.Count == 0)
            {
                // Every entry in dataList is cast to T here, and each group's folder is read from
                // its LocalStorageItem.
                foreach (T item in curDataCollection)
                {
                    IReadOnlyList<StorageFile> filesfromChange = await ((item.MediaStorageItem as LocalStorageItem).LocalStorageFolder as StorageFolder)
                        .GetFilesAsync();

                    item.Count = filesfromChange.Count;
                    item.CountString = filesfromChange.Count.ToString();
                }
            }
            else
            {
                foreach (var itemRemoved in args.RemovedItems)
                {
                    // Only folder removals matter in a group view; the first entry with the same
                    // Name is removed.
                    if ((itemRemoved as IStorageItem).IsOfType(StorageItemTypes.Folder))
                    {
                        MediaCommonInformation itemContainer = null;
                        foreach (var itemCur in curDataCollection)
                        {
                            if ((itemCur as MediaCommonInformation).Name.Equals((itemRemoved as IStorageItem).Name))
                            {
                                itemContainer = itemCur as MediaCommonInformation;
                                break;
                            }
                        }
                        curDataCollection.Remove(itemContainer);
                    }
                }

                foreach (object itemAdd in args.AddedItems)
                {
                    MediaCommonInformation groupItem = null;
                    // View types other than artist, album and group-by-date leave groupItem null,
                    // so their additions are ignored.
                    switch (viewType)
                    {
                        case MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW:
                        case MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW:
                            groupItem = await Music2UI.SetMusicGroupItem(itemAdd as StorageFolder, viewType == MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW);
                            break;
                        case MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW:
                            groupItem = await Photo2UI.SetPhotoGroupItem(itemAdd as StorageFolder);
                            break;
                    }

                    if (groupItem != null)
                    {
                        // An equal group already in the list is removed and the new one is
                        // inserted in sort order, so a re-reported folder replaces its old entry
                        // rather than duplicating it.
                        if (curDataCollection.Contains(groupItem, new CommomInforEqualityComparer(ComparerType.MediaCommonCompare)))
                        {
                            Utils.RemovemediaItemInVector(curDataCollection, groupItem);
                        }
                        curDataCollection.AddInSortOrder(groupItem);

                        // Not awaited; the base LoadChildItems does nothing and returns true.
                        LoadChildItems(groupItem);
                    }
                }
            }
        }

        /// <summary>
        /// Image, music and video map to the matching KnownFolders library; any other task type
        /// returns null.
        /// </summary>
        protected IStorageItem GetRootFolder(MediaLibraryDef.eTaskType taskType)
        {
            IStorageItem rootFolder = null;

            switch (taskType)
            {
                case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                    
                    rootFolder = KnownFolders.PicturesLibrary;
                    break;
                case MediaLibraryDef.eTaskType.TYPE_MUSIC:
                    rootFolder = KnownFolders.MusicLibrary;
                    break;
                case MediaLibraryDef.eTaskType.TYPE_VIDEO:
                    rootFolder = KnownFolders.VideosLibrary;
                    break;
            }

            return rootFolder;

        }

        

        /// <summary>
        /// The taskType argument only picks the root folder; the manager that enumerates it is
        /// looked up by the current task type from StatesMgr and curViewType, so it need not be
        /// this instance.
        /// </summary>
        private async Task<bool> ReadMediaLibrary(MediaItem storageFolder, MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType, bool bNotGoup = true)
        {
            var localStorageFolder = await GetRootFolder(storageFolder, taskType);
            return await (MediaDataService.GetMediaService(StatesMgr.TheOnly.CurTaskType, curViewType) as LocalData)
                .EnumMediaFiles(localStorageFolder.LocalStorageFolder as StorageFolder);
        }

        /// <summary>
        /// Base returns false and loads nothing; EnumMediaFilesByGroup relies on an override to
        /// fill the container.
        /// </summary>
        public virtual async Task<bool> GroupMediaFiles()
        {
            return false;
        }
        /// <summary>
        /// Follows the load protocol around GroupMediaFiles; it returns false on every path,
        /// including a successful load.
        /// </summary>
        public async Task<bool> EnumMediaFilesByGroup(MediaItem mediaItem)
        {

            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }

            MediaDataContainer.ApplyforEnterID();//apply to enter data
            MediaDataContainer.PrepareForRead();
            try
            {
                await GroupMediaFiles();
            }
            catch (Exception e)
            {
                 EventLogger.Log(e, e.Message);
            }
            finally
            {
                // Runs even after an exception so the container is not left marked as loading.
                SetDataLoaded(true);
            }

            return false;
        }

        /// <summary>
        /// A null item yields a new LocalStorageItem whose folder is the task's library for
        /// Local_Media or the camera roll for Camera, and stays unset for other sources; a non-null
        /// item is cast with as, so a non-LocalStorageItem gives null.
        /// </summary>
        public async Task<LocalStorageItem> GetRootFolder(MediaItem storageFolder, MediaLibraryDef.eTaskType taskType)
        {
            var locItem=new LocalStorageItem();
            if (storageFolder == null)
            {
                if (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.Local_Media)
                {
                    locItem.LocalStorageFolder = GetRootFolder(taskType);
                }
                else if (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.Camera)
                {
                    locItem.LocalStorageFolder = await CameraUIFolder.GetCameraRollFolder();
                }

                storageFolder = locItem;
            }
            else
            {
                locItem = storageFolder as LocalStorageItem;
            }
            return locItem;
        }

        

        /// <summary>
        /// Returns at once when no collection is given, and swallows every exception from
        /// FileChanged.
        /// </summary>
        public async void MediaViewFilesChanged(ContentsChangedEventArgs args, ObservableVector curDataCollection = null, string strMMYYDD = null)
        {
            if (curDataCollection == null)
            {
                return;
            }
            try
            {
                await FileChanged(curDataCollection, args);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Applies a change to a flat file list: removed files are matched by Path, added files are
        /// built into items and inserted in sort order unless an equal item is already present.
        /// </summary>
        public async Task FileChanged(ObservableVector curDataCollection, ContentsChangedEventArgs args, string strMMYYDD = null)
        {
            try
            {
                foreach (var item in args.RemovedItems)
                {
                    // Folder removals are ignored here; only file entries are matched against the
                    // list.
                    if ((item as IStorageItem).IsOfType(StorageItemTypes.File))
                    {
                        MediaCommonInformation itemContainer = null;
                        foreach (var itemCur in curDataCollection)
                        {
                            if ((itemCur as MediaCommonInformation).Path.Equals((item as IStorageItem).Path))
                            {
                                itemContainer = itemCur as MediaCommonInformation;
                                break;
                            }
                        }
                        curDataCollection.Remove(itemContainer);                        
                    }
                }

                foreach (IStorageItem fileItem in args.AddedItems)
                {
                    if (fileItem.IsOfType(StorageItemTypes.File))
                    {
                        MediaCommonInformation item = null;
                        MediaCommonInformation.eItemType itemType = MediaCommonInformation.eItemType.Image_type;
                        itemType = MediaUtils.GetmediaFileType(fileItem as StorageFile);
                        // Images go through Photo2UI.SetPhotoItem; every other detected type goes
                        // through CreateMediaItem.CreatLocaleMediaItem.
                        if ( itemType  == MediaCommonInformation.eItemType.Image_type)
                        {
                            item = await Photo2UI.SetPhotoItem(fileItem, true, bCameraRollData);
                        }
                        else
                        {
                            item = await CreateMediaItem.CreatLocaleMediaItem(fileItem as StorageFile,itemType);
                        }

                        if (item == null)
                        {
                            continue;
                        }

                        // Display type is set before the duplicate check, so it applies only to
                        // newly inserted items.
                        if (bCameraRollData)
                        {
                            item.UIColumnSpan = 2;
                            item.DisplayUIType = BindableBase.eDisplayUIType.CameraRoll_type;
                        }
                        else 
                        {
                            item.DisplayUIType = BindableBase.eDisplayUIType.Photos_type;
                        }

                        // Prevents a file reported as added while already listed from appearing
                        // twice.
                        if (!curDataCollection.Contains(item, new CommomInforEqualityComparer(ComparerType.MediaCommonCompare)))
                        {
                            // Stamps the caller's date string, when given, onto the new item
                            // before it is inserted.
                            if (strMMYYDD != null)
                            {
                                item.DateYYMMDD = strMMYYDD;
                            }
                            curDataCollection.AddInSortOrder(item);
                        }
                    }
                }

                return;
            }
            catch (Exception e)
            {
                EventLogger.Log("LocalData class FileChanged function got an exception = " + e.Message);
            }
        }

        /// <summary>
        /// Loads every file of storageFolder into the container. Returns false when data is already
        /// loaded or loading, or when the container rejects an item; otherwise returns true, even
        /// if the query threw and was logged.
        /// </summary>
        public async Task<bool> EnumItemsMediaFiles(StorageFolder storageFolder, bool bGetAsyncInfo = true)
        {
            
            if (storageFolder == null)
            {
                storageFolder = DefaultstorageFolder;
            }

            var enterID = -1;
            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }

            enterID = MediaDataContainer.ApplyforEnterID();//apply to enter data
            MediaDataContainer.PrepareForRead();

            var dtStart = DateTime.Now;
            try
            {
                // Query the current folder for any files

                var queryoptions = this.CreateQueryOptions();
                // Not awaited, but AddMediaViewWatcher finishes synchronously, so the watcher uses
                // the same options as the query below.
                this.AddMediaViewWatcher(storageFolder, queryoptions);
                
                var fileList = await storageFolder.CreateFileQueryWithOptions(queryoptions).GetFilesAsync();


                // The manager that equals LocalMusicMgr.Local re-sorts the results in memory by
                // dataSortType with SortTools.
                if(this.Equals ( LocalMusicMgr.Local))
                {
                    fileList = SortTools<StorageFile>.StorageSortEx(fileList.ToList<StorageFile>(), MediaDataContainer.dataSortType).ToList();
                }

                // Any other music manager with two or more files orders them by track number, e.g.
                // tracks 3, 1, 2 become 1, 2, 3, and switches dataSortType to SORT_TRACKNUMBER.
                if ( TaskType == MediaLibraryDef.eTaskType.TYPE_MUSIC
                    && !this.Equals(LocalMusicMgr.Local)
                    && fileList.Count>1)
                {
                    fileList = fileList.OrderBy( item => MediaUtils.GetTrackNumberByFile(item)).ToList<StorageFile>();
                    MediaDataContainer.dataSortType = eSortType.SORT_TRACKNUMBER;
                }


                // Copies the final sort type, including a SORT_TRACKNUMBER switch above, onto the
                // list.
                MediaDataContainer.dataList.CurSortType =  MediaDataContainer.dataSortType;
                MediaDataContainer.CheckItemsAfterReadData(fileList.Count);

                // Go through each storageFile and create a MediaInformation object that encapsulates a file and its
                // most relevant attributes
                foreach (IStorageItem fileItem in fileList)
                {
                    try
                    {
                        if (fileItem.IsOfType(StorageItemTypes.File))
                        {
                            var item = await CreateMediaItem.CreateLoalMediaItem(fileItem as StorageFile, TaskType, bCameraRollData, bGetAsyncInfo);
                            if (item == null)
                            {
                                continue;
                            }
                            // A rejected item stops the whole enumeration with false; the finally
                            // block still marks the data loaded.
                            if (!await AddOneItemToContainer(enterID, item))
                            {
                                item = null;
                                return false;
                            }
                            
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one file is logged and skipped so the remaining files still
                        // load.
                        EventLogger.Log("LocalData class EnumMediaFiles function SetSpecificItem call  got an exception = " + e.Message);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.Log("LocalData class EnumMediaFiles function  got an exception = " + e.Message);
            }finally
            {
                // Always marks data loaded, then logs elapsed time, item count and the folder's
                // Path, or its FolderRelativeId when Path is null or empty.
                SetDataLoaded(true);

                var dtNow = DateTime.Now - dtStart;
                var strpath = string.Empty;
                if (!string.IsNullOrEmpty(storageFolder.Path))
                {
                    strpath = storageFolder.Path;
                }
                else
                {
                    strpath = storageFolder.FolderRelativeId;
                }

                EventLogger.Log("LocalDate load items ,time = " + dtNow.TotalMilliseconds +
                    "&path = " + strpath +
                    "&GetAdvancedInfo = " + bGetAsyncInfo.ToString()
                    + "&Medias Count =" + this.MediaDataContainer.dataList.Count);
            }
            return true;
        }

        /// <summary>
        /// Implemented by each local manager; ReadMediaLibrary calls it on the manager picked by
        /// the media service.
        /// </summary>
        public abstract Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true);

            

       

        /// <summary>
        /// Adds the item to the main container under the caller's enter ID; only when that succeeds
        /// is it also added to AggregatesContainer, with -1 as the ID.
        /// </summary>
        public virtual async Task<bool> AddOneItemToContainer(int getEnterID, MediaCommonInformation item)
        {
            if (!MediaDataContainer.AddItemtoList<MediaCommonInformation>(getEnterID, item))
            {
                item = null;
                return false;
            }

            if( AggregatesContainer!= null)
            {
                AggregatesContainer.AddItemtoList<MediaCommonInformation>(-1, item);
            }

            return true;
        }
        
        /// <summary>
        /// Hook for loading a group's children; GroupItemsChanged calls it after inserting each new
        /// group, and the base does nothing.
        /// </summary>
        public virtual async Task<bool> LoadChildItems( MediaCommonInformation item)
        {
            return true;
        }
        
    }

    
}
