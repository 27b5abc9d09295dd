/*
 * Loads the photos under one date subfolder and turns each one into a UI photo item stamped with
 * that folder's DateYYMMDD. GetMediaFiles registers a deep, photo-filtered query as the media view
 * watcher and reads its files. It re-sorts them, then either appends the items to a
 * caller-supplied vector or feeds them into the shared MediaDataContainer under an enter ID.
 * Change notifications from the watcher are queued on the UI dispatcher and applied to the
 * container's data list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
    class LocalPhotoSubDate : LocalPhotoMgr
    {
        static LocalPhotoSubDate tagChildren = null;
        /// <summary>
        /// Created on first read, then the same instance is returned to every later caller.
        /// </summary>
        public static LocalPhotoSubDate TagChildren
        {
            get
            {
                if (tagChildren == null)
                {
                    tagChildren = new LocalPhotoSubDate();
                }
                return tagChildren;
            }
        }

        public LocalPhotoSubDate()
            : base(false)
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW;
        }

        public override void MediaViewWatcher_ContentsChanged(IStorageQueryResultBase sender, ContentsChangedEventArgs args)
        {
            // The lock covers only queuing the work. The lambda runs later on the UI thread, and
            // the watcher-enabled check is made there, so a change that arrives after the watcher
            // is disabled is dropped. With no dispatcher the event is ignored.
            lock (this)
            {
                if (UIWraper.Dispatcher != null)
                {
                    var ignored = UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                    {
                        if (!IsMediaViewWatcherEnabled()) return;

                        MediaViewFilesChanged(args, MediaDataContainer.dataList, sender.Folder.DisplayName);
                    });
                }
            }
        }

        public override async Task<bool> GetMediaFiles(MediaCommonInformation DateStorageFolder, ObservableVector subDateImageList = null)
        {
            // A load that is already done or in progress makes this return false without touching
            // the container.
            if (MediaDataContainer.HasDataLoadOrLoading())
                return false;

            int enterID = MediaDataContainer.ApplyforEnterID();
            MediaDataContainer.PrepareForRead();
            try
            {
                var queryOptions = new QueryOptions();
                queryOptions.FolderDepth = FolderDepth.Deep;
                // Inserted at index 0 so item date is the query's primary key, before the list is
                // re-sorted below by the container's own sort type.
                queryOptions.SortOrder.Insert(0, new SortEntry { PropertyName = "System.ItemDate", AscendingOrder = true });
                MediaFileFilter.FilterPhoto(ref queryOptions);

                var storageLocalItem = DateStorageFolder.MediaStorageItem as LocalStorageItem;
                StorageFolder childs = storageLocalItem.LocalStorageFolder as StorageFolder;
                // The watcher must be set up first, because its queryResult is what the next line
                // reads.
                AddMediaViewWatcher(childs, queryOptions, null);

                var imagefilelist = await MediaViewWatcher.queryResult.GetItemsAsync();

                imagefilelist = SortTools<Object>.StorageSortEx(imagefilelist.ToList(), MediaDataContainer.dataSortType).ToList();
                MediaDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;
                MediaDataContainer.CheckItemsAfterReadData(imagefilelist.Count);

                foreach (var item in imagefilelist)
                {
                    try
                    {
                        // Only container loads can be abandoned for a newer enter ID; a
                        // caller-supplied vector is filled through every file.
                        if (subDateImageList == null)
                        {
                            if (MediaDataContainer.ShouldbeQuit(enterID))
                            {
                                return false;
                            }
                        }

                        // Folders returned by the deep query are skipped; only files become photo
                        // items.
                        if (item.IsOfType(StorageItemTypes.File))
                        {
                            var photo = await Photo2UI.SetPhotoItem(item, true, false, true);
                            if (photo != null)
                            {
                                photo.DateYYMMDD = DateStorageFolder.DateYYMMDD;
                                if (subDateImageList != null)
                                {
                                    subDateImageList.Add(photo);
                                }
                                else if (!(await AddOneItemToContainer(enterID, photo)))
                                {
                                    photo = null;
                                    // If the container refuses the item, loading stops with false,
                                    // and the finally block still marks the data as loaded.
                                    return false;
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Common.EventLogger.Log("LocalPhotoSubDate class EnumMediaFiles function SetSpecificItem call got an exception = " + e.Message);
                    }
                }
            }
            catch (System.Exception e)
            {
                Common.EventLogger.Log("LocalPhotoSubDate class EnumMediaFiles function got an exception = " + e.Message);
            }
            finally
            {
                // Runs on every exit, including early false returns and logged exceptions.
                SetDataLoaded(true);
            }

            return true;
        }
    }
}
