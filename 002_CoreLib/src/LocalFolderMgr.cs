/*
 * Enumerates either one local folder or, when none is given, the Pictures, Music and Videos
 * libraries, and loads them into the shared MediaDataContainer. A load is refused while another is
 * loaded or loading. Otherwise it takes an enter ID, gathers and sorts the storage items, and
 * turns each one into a record through Folder2UI.SetSpecificItem before adding it under that ID.
 * The container is always marked loaded at the end and the load time is logged.
 */
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
    /// <summary>
    /// Singleton reached through Local; it is configured for all task types in folder view.
    /// </summary>
    public class LocalFolderMgr : LocalData
    {
        // 通过静态对象的方式创建一个单实例
        private static readonly LocalFolderMgr _theOneLocal = new LocalFolderMgr();
        /// <summary>
        /// Holds the folder most recently asked for, even when that request was refused as busy.
        /// </summary>
        protected StorageFolder curStorageFolder;

        /// <summary>
		/// 获取LocalFolderMgr单实例
		/// </summary>
		public static LocalFolderMgr Local { get { return _theOneLocal; } }

        /// <summary>
        /// The constructor is protected so that outside code uses the single static instance.
        /// </summary>
        protected LocalFolderMgr()
            : base()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_ALL;
            ViewType = MediaLibraryDef.eViewType.TYPE_FOLDER_VIEW;
        }

        public async override Task<bool> EnumMediaFiles(MediaItem rootMediaItem)
        {
            // Roots that are not local fall through to the library listing with full info
            // requested.
            LocalStorageItem locItem = rootMediaItem as LocalStorageItem;
            if (null != locItem)
            {
                // The setting LoadAllInfo decides whether the slower asynchronous metadata is read
                // for each item.
                return await EnumMediaFiles((locItem.LocalStorageFolder as StorageFolder), SettingConfigure.SettingConf.LoadAllInfo);
            }
            else
            {
                return await EnumMediaFiles(null, true);
            }
        }

        public async override Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAsyncInfo = true)
        {
            int nID = -1;
            curStorageFolder = storageFolder;
            // Returning false here leaves the existing container data untouched.
            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }
            // The ID is taken before PrepareForRead, and every add below is tagged with it.
            nID = MediaDataContainer.ApplyforEnterID();

            MediaDataContainer.PrepareForRead();
            DateTime DtStart = DateTime.Now;

            try
            {
                List<IStorageItem> retList = new List<IStorageItem>();
                // With no folder, the three library roots are listed alphabetically by name.
                if (null == storageFolder)
                {
                    retList.Add(KnownFolders.PicturesLibrary);
                    retList.Add(KnownFolders.MusicLibrary);
                    retList.Add(KnownFolders.VideosLibrary);
                    retList = retList.OrderBy((IStorageItem instance) => { return instance.Name; }).ToList();
                }
                else
                {
                    // Document extensions are not part of this filter, so only photo, music and
                    // video files are listed.
                    List<String> rFileExtList = new List<String>();
                    rFileExtList.AddRange(Constant.SupportPhotoExtList);
                    rFileExtList.AddRange(Constant.SupportMusicExtList);
                    rFileExtList.AddRange(Constant.SupportVedioExtList);
                    CommonFileQuery rQuery = CommonFileQuery.OrderByName;
					QueryOptions rQueryOptions = new QueryOptions(rQuery, rFileExtList);
					rQueryOptions.FolderDepth = FolderDepth.Shallow;
					IReadOnlyList<IStorageItem> items = await storageFolder.CreateItemQueryWithOptions(rQueryOptions).GetItemsAsync();
                    // Items follow the container's current sort type, which is then recorded on
                    // the list so the stored order and CurSortType agree.
                    retList = SortTools<Object>.StorageSortEx(items.ToList(), MediaDataContainer.dataSortType);
                    MediaDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;

                    // The watcher uses the same query options, so later changes it reports match
                    // the same filter.
                    AddMediaViewWatcher(storageFolder, rQueryOptions);                    
                }

                // The container is told the expected item count before any records are added.
                MediaDataContainer.CheckItemsAfterReadData(retList.Count);
                foreach (IStorageItem instance in retList)
                {
                    try
                    {
                        MediaCommonInformation foundItem = await Folder2UI.SetSpecificItem(instance, true, true, bGetAsyncInfo);
                        if (null != foundItem)
                        {
                            // A refused add ends the enumeration at once with false; the finally
                            // block still runs.
                            if (!await AddOneItemToContainer(nID, foundItem))
                            {
                                foundItem = null;
                                return false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one item is logged and the loop moves on to the next item.
                        EventLogger.Log("LocalFolderMgr class EnumMediaFiles function SetSpecificItem call got an exception = " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.Log("LocalFolderMgr class EnumMediaFiles function got an exception = " + e.Message);
            }
            finally
            {
                // The loaded flag is set on every exit, including a refused add and an exception.
                SetDataLoaded(true);

                TimeSpan t1 = DateTime.Now - DtStart;
                String path = string.Empty;
                if (null != storageFolder)
                {
                    if (!string.IsNullOrEmpty(storageFolder.Path))
                    {
                        path = storageFolder.Path;
                    }
                    else
                    {
                        // Folders without a file-system path are identified in the log by
                        // FolderRelativeId.
                        path = storageFolder.FolderRelativeId;
                    }
                }
                EventLogger.Log("LocalFolderMgr  load items ," + "time = " + t1.TotalMilliseconds + "&path = " + path + "&GetAdvancedInfo = " + bGetAsyncInfo
                    + "&Medias Count =" + MediaDataContainer.dataList.Count);

            }
            // True is returned even when the outer catch logged an exception.
            return true;
        }
    }
}
