/*
 * Builds and maintains album-grouped music views from local storage. It fills them either by
 * querying a folder through Windows storage queries grouped by album (or by artist, then album),
 * or by regrouping the flat media list. EnumMediaFiles loads the container once, sorts the album
 * folders and turns each into an AudioGroupInformation. LoadChildItems then enumerates that
 * album's tracks into the group's own sub-list. When the query watcher reports changes, the
 * handler moves to the UI dispatcher, and AlbumGroupItemsChanged refreshes track counts, removes
 * deleted album folders and inserts added ones in sort order.
 */
using AppResouceLibrary;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreLib.Common;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.UI.Core;

namespace CoreLib
{
    public class LocalTagAlbum : LocalMusicMgr
    {
        /// <summary>
        /// Created on the first read of TagAlbum and reused afterwards; AlbumGroupItemsChanged
        /// compares against this reference to decide whether artist counts must be synced.
        /// </summary>
        static LocalTagAlbum tagAlbum;
        public static LocalTagAlbum TagAlbum
        {
            get
            {
                if (tagAlbum == null)
                {
                    tagAlbum = new LocalTagAlbum();
                }
                return tagAlbum;
            }
        }
        /// <summary>
        /// A separate instance with the same view type; because it is not TagAlbum, its change
        /// handling also updates the album count of the owning artist group.
        /// </summary>
        static LocalTagAlbum tagArtistAlbum;
        public static LocalTagAlbum TagArtistAlbum
        {
            get
            {
                if (tagArtistAlbum == null)
                {
                    tagArtistAlbum = new LocalTagAlbum();
                }
                return tagArtistAlbum;
            }
        }
        /// <summary>
        /// Every instance, TagArtistAlbum included, reports the audio album view type.
        /// </summary>
        public LocalTagAlbum()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW;
        }
        public override void MediaViewWatcher_ContentsChanged(IStorageQueryResultBase sender, ContentsChangedEventArgs args)
        {
            // The lock only covers queuing the work; RunAsync is not awaited, so the queued lambda
            // itself runs outside the lock on the UI thread.
            lock (this)
            {
                // With no dispatcher, the change notification is dropped.
                if (UIWraper.Dispatcher != null)
                {
                    UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        // Checked again when the work runs, because the watcher may have been
                        // disabled between queuing and running.
                        if (!IsMediaViewWatcherEnabled())
                            return;
                        AlbumGroupItemsChanged(args);
                    });
                }
            }
        }
        /// <summary>
        /// Being async void, callers cannot await it; every exception is caught here and logged
        /// instead of propagating.
        /// </summary>
        async void AlbumGroupItemsChanged(ContentsChangedEventArgs args)
        {
            try
            {
                var curGroupedDateCollection = this.MediaDataContainer.dataList;
                // A notification that carries no added or removed items only refreshes each
                // album's track count by re-reading the files of its folder.
                if (args.AddedItems.Count == 0 && args.RemovedItems.Count == 0)
                {
                    foreach (AudioGroupInformation item in curGroupedDateCollection)
                    {
                        // Expects every entry to be an AudioGroupInformation backed by a
                        // LocalStorageItem folder; a failed cast throws and ends the whole refresh
                        // in the catch below.
                        var curFiles = await ((item.MediaStorageItem as LocalStorageItem).LocalStorageFolder as StorageFolder).GetFilesAsync();
                        item.Count = curFiles.Count;
                        item.CountString = curFiles.Count.ToString();
                    }
                }
                else
                {
                    foreach (var storageItem in args.RemovedItems)
                    {
                        if (((storageItem as IStorageItem).IsOfType(StorageItemTypes.Folder)))
                        {
                            MediaCommonInformation removeAlbum = null;
                            // Matches on FolderRelativeId; a removed folder with an empty id never
                            // matches anything.
                            var tmpAlbum = from MediaCommonInformation item in curGroupedDateCollection
                                           where item.FolderRelativeId == (storageItem as StorageFolder).FolderRelativeId && !string.IsNullOrEmpty((storageItem as StorageFolder).FolderRelativeId)
                                           select item;
                            // Only an exact single match is removed; zero or several matches leave
                            // the list unchanged.
                            if (tmpAlbum.Count() == 1)
                            {
                                removeAlbum = tmpAlbum.First();
                                if (curGroupedDateCollection.Contains(removeAlbum))
                                {
                                    curGroupedDateCollection.Remove(removeAlbum);
                                }
                            }
                        }
                    }
                    foreach (var p in args.AddedItems)
                    {
                        // Builds a group item from the added folder; a null result means the
                        // folder is skipped.
                        AudioGroupInformation item = await Music2UI.SetMusicGroupItem(p as StorageFolder, false);
                        if (item != null)
                        {
                            // An equal group already in the list is removed first, so the added
                            // one replaces it instead of duplicating it. It is then placed at its
                            // sorted position and its tracks are loaded without awaiting.
                            if (curGroupedDateCollection.Contains(item, new CommomInforEqualityComparer(ComparerType.MediaGroupCompare)))
                            {
                                Utils.RemoveAlbumItemInVector(curGroupedDateCollection, item);
                            }
                            curGroupedDateCollection.AddInSortOrder(item);
                            LoadChildItems(item);
                        }
                    }
                }
                // For the artist-album instance, this album list is the SubDataList of an artist
                // group; that group is found by reference and its Count set to the new number of
                // albums.
                if (this != LocalTagAlbum.TagAlbum)
                {
                    IEnumerable<AudioGroupInformation> tmp = from infor in LocalTagArtist.TagArtist.MediaDataContainer.dataList
                                                             where infor is AudioGroupInformation && (infor as AudioGroupInformation).SubDataList == curGroupedDateCollection
                                                             select infor as AudioGroupInformation;
                    if (tmp.Count() > 0)
                        tmp.First().Count = tmp.First().SubDataList.Count;

                }
            }
            catch (Exception e)
            {
                EventLogger.Log("LocalTagAlbum class DateGroupItemsChanged function got an excepiton = " + e.Message);
            }
        }
        /// <summary>
        /// Clears the container and, when asked, first reloads the full media list, then groups
        /// that list by album into this manager's container. Always returns true.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            mediaDataContainer.Clear();
            if (FirstGetAllData)
            {
                await LocalMediaService.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles((MediaItem)null, 0);
            }

            DataContainer datacontainer = GetMediaDataContainer();
            GroupData.GroupsByAlbum(LocalMediaService.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).MediaDataContainer, datacontainer,null);
            return true;
        }
        /// <summary>
        /// Loads only when the container has no data loaded or loading; otherwise it returns false
        /// and leaves the container untouched. enterId tags this load pass for
        /// AddOneItemToContainer.
        /// </summary>
        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            var datacontainer = MediaDataContainer;

            int enterId = -1;
            bool result = false;
            if (!datacontainer.HasDataLoadOrLoading())
            {
                datacontainer.IsLoad = false;
                enterId = datacontainer.ApplyforEnterID();
                datacontainer.PrepareForRead();
                List<StorageFolder> dataFolderCollection = new List<StorageFolder>();
                try
                {
                    // Exact equality: only folders whose attributes are just Directory or just
                    // Archive take the artist-then-album path; any other combination queries
                    // albums directly.
                    if ((storageFolder.Attributes == FileAttributes.Directory) ||
                        (storageFolder.Attributes == FileAttributes.Archive))
                    {
                        // Queries artist groups first, then queries each artist's virtual folder
                        // by album; the watcher is registered with both option sets.
                        QueryOptions mediaOptions = new QueryOptions(CommonFolderQuery.GroupByArtist);
                        mediaOptions.IndexerOption = IndexerOption.UseIndexerWhenAvailable;
                        MediaFileFilter.FilterMusic(ref mediaOptions);

                        var folderQueryResult = storageFolder.CreateFolderQueryWithOptions(mediaOptions);
                        var folders = await folderQueryResult.GetFoldersAsync();
                        QueryOptions albumOptions = new QueryOptions(CommonFolderQuery.GroupByAlbum);
                        MediaFileFilter.FilterMusic(ref albumOptions);
                        foreach (var f in folders)
                        {
                            var albumQueryResult = f.CreateFolderQueryWithOptions(albumOptions);
                            var albumFolders = await albumQueryResult.GetFoldersAsync();
                            dataFolderCollection.AddRange(albumFolders.ToList());
                        }
                        AddMediaViewWatcher(storageFolder, albumOptions, mediaOptions);
                    }
                    else
                    {
                        QueryOptions mediaOptions = new QueryOptions(CommonFolderQuery.GroupByAlbum);
                        MediaFileFilter.FilterMusic(ref mediaOptions);
                        AddMediaViewWatcher(storageFolder, mediaOptions, null);
                        var folderQueryResult = storageFolder.CreateFolderQueryWithOptions(mediaOptions);
                        var folders = await folderQueryResult.GetFoldersAsync();
                        dataFolderCollection.AddRange(folders.ToList());
                    }

                    //排序;
                    dataFolderCollection = SortTools<Object>.StorageSortEx(dataFolderCollection.ToList(),datacontainer.dataSortType).ToList();
                    datacontainer.dataList.CurSortType = datacontainer.dataSortType;

                    // Gives the container the expected item count before any item is added.
                    datacontainer.CheckItemsAfterReadData((int)dataFolderCollection.Count);

                    foreach (var p in dataFolderCollection)
                    {
                        AudioGroupInformation item = await Music2UI.SetMusicGroupItem(p, false);
                        if (item !=null)
                        {
                            // If the container rejects an item, the method returns false at once;
                            // the finally block still marks the data as loaded.
                            if (!await AddOneItemToContainer(enterId,item)) return false;
                            await LoadChildItems(item);
                        }
                    }
                    dataFolderCollection = null;
                }
                catch (Exception e)
                {
                    EventLogger.Log("LocalTagAlbum class GetMediaFiles function got an exception = " + e.Message);
                }
                finally
                {
                    // Runs on success, after an exception, and on the early return, so the
                    // container is always marked loaded when this path ends.
                    SetDataLoaded(true,true, -1);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Uses a temporary LocalMusicMgr whose list is replaced by the group's sub-list, so the
        /// enumeration fills the album directly. The sub-list's default sort is set to track number
        /// first. Returns false for items without storage or that are not audio groups.
        /// </summary>
        public override async Task<bool> LoadChildItems(MediaCommonInformation item)
        {
            if (item.MediaStorageItem != null && (item is AudioGroupInformation))
            {
                MediaDataMgr m = new LocalMusicMgr();
                (item as AudioGroupInformation).SubDataContainer.dataList.curDefaultSortType = eSortType.SORT_TRACKNUMBER;
                m.MediaDataContainer.dataList = (item as AudioGroupInformation).SubDataContainer.dataList;
                return await m.EnumMediaFiles(item.MediaStorageItem);
            }
            return false;
        }
    }
}
