/*
 * Sorts lists of media entries and storage items by name, title or date, ascending or descending,
 * and can place folders ahead of files. ImageDateSort and Sort return new lists. SortEx and
 * ReverseDataCollection reorder an ObservableVector in place, and SortEx records the applied order
 * in its CurSortType so that a repeated request can be skipped. StorageSortEx sorts IStorageItem
 * lists with key functions that read file properties synchronously, then moves folders to the top.
 * The StorageFile and StorageFolder overloads pass their items through that same routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;

namespace CoreLib
{
    //---------------------------------------------------------------------Declare--
    public class SortTools<T>
    {

        /// <summary>
        /// Builds a new list from dataList ordered by DateYYMMDD and leaves the input unchanged.
        /// Only the two date sort types fill the result; any other sort type returns an empty list.
        /// </summary>
        public static List<ImageInformation> ImageDateSort(ref List<ImageInformation> dataList, eSortType sortType)
        {
            List<ImageInformation> sortResult = new List<ImageInformation>();

            switch (sortType)
            {
                case eSortType.SORT_DATE_ASC:
                    foreach (var result in dataList.OrderBy(i => i.DateYYMMDD))
                    {
                        sortResult.Add(result);
                    }//foreach
                    break;
                case eSortType.SORT_DATE_DESC:
                    foreach (var result in dataList.OrderByDescending(i => i.DateYYMMDD))
                    {
                        sortResult.Add(result);
                    }//foreach
                    break;
            }//switch

            return sortResult;
        }


        /// <summary>
        /// Reverses the collection in place while keeping folders ahead of files. Collections that
        /// are null or hold fewer than two items are left untouched.
        /// </summary>
        public void ReverseDataCollection(ObservableVector _DataCollection)
        {
            if (_DataCollection == null || _DataCollection.Count < 2)
            {
                return;
            }

            // OrderByDescending is a stable sort, so after Reverse each group keeps its reversed
            // order. For example, [F1, F2, a, b] reverses to [b, a, F2, F1], and moving true
            // IsFolder values first gives [F2, F1, b, a]. Every item must be a
            // MediaCommonInformation, or the cast throws.
            var storageItems = _DataCollection.AsEnumerable().Reverse().OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder).ToList();

            // The sorted copy is materialised by ToList before Clear, so emptying the collection
            // does not disturb the items being re-added.
            _DataCollection.Clear();

            foreach (object storageItem in storageItems)
            {
                _DataCollection.Add(storageItem);
            }//foreach

            //Dispose
            storageItems.Clear();
            storageItems = null;
            GC.Collect();
  
        }//
         //---------------------------------------------------------------------


        public static void SortEx(ObservableVector dataList, eSortType sortType, bool isCheckFolder = false, bool isForceToSort = false)
        {
            // Each handled sort type replaces this empty list with the sorted copy.
            List<object> sortResult = new List<object>();

            //フォルダリストのソートタイプを保存
            if (dataList.CurSortType == sortType
                && isForceToSort == false)
            {
                return;
            }

            // The type is recorded before sorting, so a later call with the same type returns
            // early unless isForceToSort is true.
            dataList.CurSortType = sortType;

            //判別
            switch (sortType)
            {
                // When isCheckFolder is true, each case first orders by IsFolder descending, which
                // puts folders (true) before files, and then applies the chosen key within each
                // group. Otherwise the key alone decides the order. Name and Title comparisons use
                // SortStrComparer.
                case eSortType.SORT_NAME_ASC:
                    if (isCheckFolder == true)
                    {
                        sortResult = dataList.AsEnumerable()
                            .OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder)
                            .ThenBy(instance => ((MediaCommonInformation)instance).Name, new SortStrComparer()).ToList();
                    }
                    else
                    {
                        sortResult
                            = dataList.AsEnumerable().OrderBy(instance => ((MediaCommonInformation)instance).Name, new SortStrComparer()).ToList();
                    }
                    break;

                case eSortType.SORT_NAME_DESC:
                    if (isCheckFolder == true)
                    {
                        sortResult
                                = dataList.AsEnumerable()
                                .OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder)
                                .ThenByDescending(instance => ((MediaCommonInformation)instance).Name, new SortStrComparer()).ToList();
                    }
                    else
                    {
                        sortResult = dataList.AsEnumerable()
                            .OrderByDescending(instance => ((MediaCommonInformation)instance).Name, new SortStrComparer()).ToList();
                    }
                    break;

                case eSortType.SORT_TITLE_ASC:
                    if (isCheckFolder == true)
                    {
                        sortResult
                                = dataList.AsEnumerable().OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder)
                                .ThenBy(instance => ((MediaCommonInformation)instance).Title, new SortStrComparer()).ToList();
                    }
                    else
                    {
                        sortResult = dataList.AsEnumerable().OrderBy(instance => ((MediaCommonInformation)instance).Title, new SortStrComparer()).ToList();
                    }
                    break;

                case eSortType.SORT_TITLE_DESC:
                    if (isCheckFolder == true)
                    {
                        sortResult
                            = dataList.AsEnumerable().OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder)
                            .ThenByDescending(instance => ((MediaCommonInformation)instance).Title, new SortStrComparer()).ToList();
                    }
                    else
                    {
                        sortResult = dataList.AsEnumerable().OrderByDescending(instance => ((MediaCommonInformation)instance).Title, new SortStrComparer()).ToList();
                    }
                    break;

                // Dates are compared as ToFileTime values, so two items whose DateModified values
                // denote the same instant compare as equal.
                case eSortType.SORT_DATE_ASC:
                    if (isCheckFolder == true)
                    {
                        sortResult
                            = dataList.AsEnumerable()
                            .OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder)
                            .ThenBy(instance => ((MediaCommonInformation)instance).DateModified.ToFileTime()).ToList();
                    }
                    else
                    {
                        sortResult = dataList.AsEnumerable().OrderBy(instance => ((MediaCommonInformation)instance).DateModified.ToFileTime()).ToList();
                    }
                    break;

                case eSortType.SORT_DATE_DESC:
                    if (isCheckFolder == true)
                    {
                        sortResult
                            = dataList.AsEnumerable()
                                .OrderByDescending(instance => ((MediaCommonInformation)instance).IsFolder)
                                .ThenByDescending(instance => ((MediaCommonInformation)instance).DateModified.ToFileTime()).ToList<object>();
                    }
                    else
                    {
                        sortResult = dataList.AsEnumerable().OrderByDescending(instance => ((MediaCommonInformation)instance).DateModified.ToFileTime()).ToList();
                    }
                    break;
            }

            // Clearing and refilling keeps the same ObservableVector instance, so callers holding
            // a reference to it see the new order.
            dataList.Clear();

            // Each object is cast to the class's type argument T, so T must match the actual item
            // type or the cast throws.
            foreach (T storageItem in sortResult)
            {
                dataList.Add(storageItem);
            }//foreach

            //Dispose
            sortResult.Clear();
            sortResult = null;
        }


        /// <summary>
        /// Returns a new list ordered by Name or DateModified, using the default comparer for the
        /// key type rather than SortStrComparer. Title sort types are not handled and give an empty
        /// list.
        /// </summary>
        public static List<T0> Sort<T0>(ref List<T0> dataList, eSortType sortType) where T0 : MediaCommonInformation
        {
            List<T0> sortResult = new List<T0>();
            

            switch (sortType)
            {
                case eSortType.SORT_NAME_ASC:
                    foreach (var result in dataList.OrderBy(i => i.Name))
                    {
                        sortResult.Add(result);
                    }//foreach
                    break;
                case eSortType.SORT_NAME_DESC:
                    foreach (var result in dataList.OrderByDescending(i => i.Name))
                    {
                        sortResult.Add(result);
                    }//foreach
                    break;
                case eSortType.SORT_DATE_ASC:
                    foreach (var result in dataList.OrderBy(i => i.DateModified))
                    {
                        sortResult.Add(result);
                    }//foreach
                    break;
                case eSortType.SORT_DATE_DESC:
                    foreach (var result in dataList.OrderByDescending(i => i.DateModified))
                    {
                        sortResult.Add(result);
                    }//foreach
                    break;
            }//switch

            return sortResult;
        }


        //v1.62まで
        //---------------------------------------------------------------------Declare--
        private void ImageFileAndFolderSort(
            ref IReadOnlyList<IStorageItem> storageItems,
            eSortType sortType)
        {
            //判別
            switch (sortType)
            {
                case eSortType.SORT_NAME_DESC:
                    storageItems = (from i in storageItems.AsEnumerable()
                                    orderby i.IsOfType(StorageItemTypes.Folder) descending,
                                            i.Name descending
                                    select i).ToList();
                    break;

                case eSortType.SORT_NAME_ASC:
                case eSortType.SORT_TITLE_ASC:
                case eSortType.SORT_TITLE_DESC:
                case eSortType.SORT_DATE_ASC:
                case eSortType.SORT_DATE_DESC:
                    break;

            }//switch
        }


    //---------------------------------------------------------------------Declare--
    private static string SortFuncName( IStorageItem Instance)
        {
            return Instance.Name;
        }//SortFuncName


        /// <summary>
        /// Key function used for title sorting. It returns the tag title for video and music files
        /// when that title is non-empty, and the item's Name in every other case, including folders
        /// and missing properties.
        /// </summary>
        private static string SortFuncTitle(IStorageItem Instance)
        {

            // Folders return here, before the StorageFile casts below.
            if (Instance.IsOfType(StorageItemTypes.Folder) == true)
            {
                return Instance.Name;
            }

            //Video
            if (Utils.GetItemType(Utils.GetFileExtension((StorageFile)Instance))
                == MediaCommonInformation.eItemType.Video_type)
            {
                // The async property query is run synchronously, so each video file blocks until
                // its properties are read. Enumerable.OrderBy computes a key once per element, so
                // this runs once per file for each sort.
                VideoProperties videoProperties
                    = SyncUtils.RunSync(((StorageFile)Instance).Properties.GetVideoPropertiesAsync());

                //Null check
                if (videoProperties == null)
                {
                    return Instance.Name;
                }

                if (String.IsNullOrEmpty(videoProperties.Title) == false)
                {
                    return videoProperties.Title;
                }
                return Instance.Name;
            }

            //Music
            else if (Utils.GetItemType(Utils.GetFileExtension((StorageFile)Instance))
                == MediaCommonInformation.eItemType.Music_type)
            {
               
                MusicProperties musicProperties = SyncUtils.RunSync(((StorageFile)Instance).Properties.GetMusicPropertiesAsync());

                //Null check
                if (musicProperties == null)
                {
                    return Instance.Name;
                }

                //Tag
                if (String.IsNullOrEmpty(musicProperties.Title) == false)
                {
                    return musicProperties.Title;
                }
       
                return Instance.Name;
            }

            return Instance.Name;
        }//SortFuncTitle


        //File Modified or Created
        private static long SortFuncDateFileTime( IStorageItem Instance)
        {
            if (Instance.IsOfType(StorageItemTypes.Folder) == true)
            {
                return Instance.DateCreated.ToFileTime();
            }


            //Modified のプロパティを取得
            BasicProperties basicProp 
                = SyncUtils.RunSync(((StorageFile)Instance).GetBasicPropertiesAsync());

            //Null check
            if (basicProp == null)
            {
                return Instance.DateCreated.ToFileTime();
            }

            //Photo
            if (Utils.GetItemType(Utils.GetFileExtension((StorageFile)Instance)) 
                == MediaCommonInformation.eItemType.Image_type)
            {
                //Exif
                return Utils.GetValidFileDate(
                 SyncUtils.RunSync(((StorageFile)Instance).Properties.GetImagePropertiesAsync()).DateTaken.DateTime,
                     Utils.GetValidFileDate(basicProp.DateModified.DateTime))
                     .ToFileTime();
            }


            // Non-image files are keyed by their validated modification date.
            return
                Utils.GetValidFileDate(basicProp.DateModified.DateTime).ToFileTime();
        }//SortFuncDateFileTime


        //---------------------------------------------------------------------Declare--
        public static List<IStorageItem> StorageSortEx(
                List<IStorageItem> storageItems,
                eSortType sortType)
        {

            try
            {
                // Orders by the chosen key function first; the folder pass below then regroups the
                // result.
                switch (sortType)
                {
                    //v1.51
                    case eSortType.SORT_NAME_ASC:
                        storageItems = storageItems.AsEnumerable()
                                    .OrderBy(SortFuncName, new SortStrComparer()).ToList();
                        break;

                    case eSortType.SORT_TITLE_ASC:
                        storageItems = storageItems.AsEnumerable()
                                    .OrderBy(SortFuncTitle, new SortStrComparer()).ToList();
                        break;

                    case eSortType.SORT_NAME_DESC:
                        storageItems = storageItems.AsEnumerable()
                                         .OrderByDescending(SortFuncName, new SortStrComparer()).ToList();
                        break;

                    case eSortType.SORT_TITLE_DESC:
                        storageItems = storageItems.AsEnumerable()
                                    .OrderByDescending(SortFuncTitle, new SortStrComparer()).ToList();
                        break;

                    case eSortType.SORT_DATE_ASC:
                        storageItems = storageItems.AsEnumerable()
                                        .OrderBy(SortFuncDateFileTime).ToList();
                        break;

                    case eSortType.SORT_DATE_DESC:
                        storageItems = storageItems.AsEnumerable()
                                        .OrderByDescending(SortFuncDateFileTime).ToList();
                        break;

                }//switch

                //フォルダを上部へ移動
                storageItems = storageItems.AsEnumerable().OrderByDescending(Instrance => Instrance.IsOfType(StorageItemTypes.Folder)).ToList();
                
            }
            catch (Exception)
            {
            
            }
            return storageItems;
        }


        public static List<StorageFile> StorageSortEx(
                List<StorageFile> storageItems,
                eSortType sortType)
        {
            // Upcasts each file to IStorageItem, sorts through the general overload, and casts
            // each result back to StorageFile. The same objects come back, only reordered.
            return SortTools<T>.StorageSortEx(storageItems.Select(Instance => (IStorageItem)Instance).ToList(), sortType).Select(Instance =>(StorageFile)Instance ).ToList();
        }


        public static List<StorageFolder> StorageSortEx(
                List<StorageFolder> storageItems,
                eSortType sortType)
        {
            // Works the same way as the StorageFile overload, casting the sorted items back to
            // StorageFolder.
            return SortTools<T>.StorageSortEx(storageItems.Select(Instance => (IStorageItem)Instance).ToList(), sortType).Select(Instance =>(StorageFolder)Instance ).ToList();
        }//

        //---------------------------------------------------------------------Declare--
    }//public class SortTools


}
