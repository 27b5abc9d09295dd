/*
 * Watches a Windows storage folder through a query and turns its change notifications into lists
 * of added and removed items. Construction starts an asynchronous Init that runs the query, stores
 * a snapshot of its items, and only then subscribes to the query's ContentsChanged. When a second
 * option set is passed, the snapshot is instead gathered from the folders that set matches, each
 * queried with the main query's options. On each notification a new snapshot is diffed against the
 * stored one, the stored one is replaced, and ContentsChanged is raised.
 */
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Search;

namespace CoreLib
{
    public class ContentsChangedEventArgs
    {
        public List<object> RemovedItems = new List<object>();
        public List<object> AddedItems = new List<object>();
    }



    public class SystemFolderWatcher
    {
        public enum ContentsChangedType
        {
            ContentsAdded,
            ContentsRemoved,
            ContentsReset,
            Unknow
        }

        private StorageFolder _Folder;
        public StorageFolder Folder { get { return _Folder; } }
        private QueryOptions _FirstQueryOptions;
        public QueryOptions FirstQueryOptions { get { return _FirstQueryOptions; } }


        public StorageItemQueryResult queryResult;
        private IReadOnlyList<IStorageItem> files = null;
        /// <summary>
        /// Set only when Init used the gathered-folder snapshot; afterwards a failed gather makes
        /// the diff report nothing and keep the old snapshot.
        /// </summary>
        private bool albumSnapshot = false;

        public event TypedEventHandler<IStorageQueryResultBase, ContentsChangedEventArgs> ContentsChanged;

        object objlock = new object();
        public SystemFolderWatcher(StorageFolder folder)
        {
            _Folder = folder;
            Init();
        }

        public SystemFolderWatcher(StorageFolder folder, QueryOptions option, QueryOptions option2 = null)
        {
            _Folder = folder;
            _FirstQueryOptions = option2;
            Init(option);
        }

        /// <summary>
        /// The constructor returns before this finishes; if the query or gather throws, the
        /// exception is swallowed and no handlers are subscribed.
        /// </summary>
        async private void Init(QueryOptions option = null)
        {
            if (option == null)
            {
                option = new QueryOptions();
                option.FolderDepth = FolderDepth.Deep;
            }
             // Must be assigned before CheckFiles runs, because CheckFiles reads this query's
             // current options.
             queryResult = _Folder.CreateItemQueryWithOptions(option);
            try
            {
                files = await queryResult.GetItemsAsync();

                var result = await CheckFiles();
                // If the gather returned null, the plain query items stay as the snapshot.
                if (FirstQueryOptions != null && result != null)
                {
                    files = result;
                    albumSnapshot = true;
                }

                    queryResult.ContentsChanged += QueryResult_ContentsChanged;
                queryResult.OptionsChanged += QueryResult_OptionsChanged;
            }
            catch (Exception)
            {

            }

        }

        private void QueryResult_OptionsChanged(IStorageQueryResultBase sender, object args)
        {
        }

        private void QueryResult_ContentsChanged(IStorageQueryResultBase sender, object args)
        {
            // The lock and the blocking RunSync call keep notifications from diffing and replacing
            // files at the same time.
            lock (objlock)
            {
                var e = SyncUtils.RunSync(CheckChangedItems());

                if (ContentsChanged != null)
                {
                    ContentsChanged(queryResult, e);
                }
            }
        }

        async private Task<ContentsChangedEventArgs> CheckChangedItems()
        {
            ContentsChangedEventArgs e = new ContentsChangedEventArgs();

            try
            {

                var albumItems = await CheckFiles();
                // Skipping here stops a gathered-folder snapshot from being compared with plain
                // query items.
                if (albumSnapshot && albumItems == null)
                {
                    return e;
                }

                IReadOnlyList<IStorageItem> currentItems = null;

                IEqualityComparer<object> comparer = null;
                if (FirstQueryOptions != null && albumItems != null)
                {
                    currentItems = albumItems;
                    comparer = new CommomInforEqualityComparer(ComparerType.AlbumFolderCompare);
                }
                else
                {
                    currentItems = await queryResult.GetItemsAsync();
                    comparer = new CommomInforEqualityComparer(ComparerType.IStorageItemCompare);

                }

                // Example: stored {A, B} and current {B, C} give added {C} and removed {A}, after
                // which files becomes {B, C}.
                var addedItems = currentItems.Except(files, comparer).ToList();
                if (addedItems.Count > 0)
                {
                    e.AddedItems.AddRange(addedItems.AsEnumerable());
                }
               
                var removedItems = files.Except(currentItems, comparer).ToList();
                if (removedItems.Count > 0)
                {
                    e.RemovedItems.AddRange(removedItems.AsEnumerable());
                }
                // Reached only without an exception, so after a failure the next diff still
                // compares against the older snapshot.
                files = currentItems;
            }
            catch (Exception ex)
            {
                EventLogger.Log("SystemFolderWatcher class CheckChangedItems function got an exception = " + ex.Message);
            }
            return e;
        }


        /// <summary>
        /// Returns null when there is no second option set or any step throws; returns an empty
        /// list when no folders match.
        /// </summary>
        async private Task<List<IStorageItem>> CheckFiles()
        {

            List<IStorageItem> resultList = new List<IStorageItem>();

            if (FirstQueryOptions != null)
            {
                try
                {
                    var res = await _Folder.CreateItemQueryWithOptions(FirstQueryOptions).GetItemsAsync();

                    // A result that is not a folder makes the cast throw, which the catch turns
                    // into a null result.
                    var list = res.Select(item => (StorageFolder)item).ToList();

                    foreach (var folder in list)
                    {
                        if (folder != null)
                        {

                            var qu = folder.CreateItemQueryWithOptions(queryResult.GetCurrentQueryOptions());
                            resultList.AddRange(await qu.GetItemsAsync());
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            return resultList;
        }





    }
}
