/*
 * Builds the month-grouped photo view. A GroupByMonth folder query over photo-filtered files is
 * registered as the media view watcher. Each virtual month folder it returns becomes an
 * ImageGroupInformation, which is added to the shared MediaDataContainer under an enter ID. For
 * ascending date sorting the returned month order is reversed. Watcher change events are queued on
 * the UI dispatcher as group updates for the group-by-date view.
 */
using CoreLib.Common;
using System;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Search;
using System.Threading.Tasks;
using System.Linq;

namespace CoreLib
{
    public class LocalPhotoTagDate : LocalPhotoMgr
    {
        private static LocalPhotoTagDate tag = null;
        public static LocalPhotoTagDate Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new LocalPhotoTagDate();
                }
                return tag;
            }
        }
        
        public LocalPhotoTagDate()
            : base(false)
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW;
        }

        public override void MediaViewWatcher_ContentsChanged(IStorageQueryResultBase sender, ContentsChangedEventArgs args)
        {
            lock (this)
            {
                if (UIWraper.Dispatcher != null)
                {
                    var ignored = UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                    {
                        if (!IsMediaViewWatcherEnabled()) return;

                        GroupItemsChanged<ImageGroupInformation>(args, MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW);
                    });
                }
            }
        }

        public override async Task<bool> EnumMediaFiles(StorageFolder storageFolder, bool bGetAyncInfo = true)
        {
            // Returns false at once if data is already loaded or loading.
            if (MediaDataContainer.HasDataLoadOrLoading())
                return false;

            int enterID = MediaDataContainer.ApplyforEnterID();
            MediaDataContainer.PrepareForRead();
            try
            {
                var queryOptions = new QueryOptions(Windows.Storage.Search.CommonFolderQuery.GroupByMonth);
                MediaFileFilter.FilterPhoto(ref queryOptions);
                AddMediaViewWatcher(storageFolder, queryOptions, null);

                var photoFolderList = await MediaViewWatcher.queryResult.GetItemsAsync();
                MediaDataContainer.CheckItemsAfterReadData(photoFolderList.Count);

                // Only the ascending case reverses the list and records the sort type, so months
                // A, B, C are added as C, B, A; any other sort type keeps the query's order.
                if (MediaDataContainer.dataSortType == eSortType.SORT_DATE_ASC)
                {
                    photoFolderList = photoFolderList.AsEnumerable().Reverse().ToList();
                    MediaDataContainer.dataList.CurSortType = MediaDataContainer.dataSortType;
                }

                ImageGroupInformation ii = null;
                foreach (var item in photoFolderList)
                {
                    try
                    {
                        // Grouped queries return folders; any other item is skipped.
                        if (item.IsOfType(StorageItemTypes.Folder))
                        {
                            var folder = await Photo2UI.SetPhotoGroupItem((StorageFolder)item);
                            ii = folder;
                            // A null group is skipped, but a false from AddOneItemToContainer ends
                            // the load with false before SetDataLoaded is reached.
                            if ((null != ii) && (!await AddOneItemToContainer(enterID, ii)))
                            {
                                return false;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Common.EventLogger.Log("LocalPhotoTagDate class EnumMediaFiles function got an exception = " + e.Message);
                    }
                }

                // Reached only after the loop finishes; an exception outside the per-item catch is
                // logged, and the method still returns true without this call.
                SetDataLoaded(true);
            }
            catch (Exception e)
            {
                Common.EventLogger.Log("LocalPhotoTagDate class EnumMediaFiles function got an exception = " + e.Message);
            }

            return true;
        }
    }
}
