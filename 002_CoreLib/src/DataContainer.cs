/*
 * Keeps the media items read from the selected device (DlnaEngine.SelectedDevice) in dataList, and
 * keeps a second list of group headers, one per first letter or per month, in semanticDataList. A
 * loader calls PrepareForRead, adds items one by one with AddItemtoList under its entry ID, and
 * ends with SetDataLoaded; setting IsLoad to true sorts the list. Entry IDs from ApplyforEnterID
 * work as a generation counter, so adds from a loader whose ID has been superseded are refused.
 * HasDataLoadOrLoading and DatahasLoaded decide whether a fresh read is needed, and force one when
 * the selected device's UDN changes or IsRefresh is set. Changes to dataList raise
 * dataList_VectorChanged, which prunes or adds group headers under curLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation.Collections;
using System.Threading;
using CoreLib.Common;
using System.Runtime.InteropServices.WindowsRuntime;


namespace CoreLib
{
    public class DataContainer
    {
        /// <summary>
        /// Items enter through AddItemtoList; the constructor hooks its VectorChanged event so that
        /// group headers follow inserts, removals and resets.
        /// </summary>
        public ObservableVector dataList = new ObservableVector();

        protected int getEnterID = 0;
        /// <summary>
        /// Current generation number: ApplyforEnterID advances it, and ShouldbeQuit compares each
        /// loader's saved copy against it.
        /// </summary>
        protected int enterID = 0;

        private bool _IsLoad;
        private bool _isRefresh = false;
        /// <summary>
        /// UDN of the device the held data came from; HasDataLoadOrLoading records it and compares
        /// it with the selected device to detect a switch.
        /// </summary>
        private string CurDataDMSUDN = "";

        public ObservableVector semanticDataList = new ObservableVector();

        /// <summary>
        /// Number of reads in progress: PrepareForRead raises it, SetDataLoaded lowers it, and
        /// ChangeLoadDataThreadCount keeps it at zero or above; DatahasLoaded reports not loaded
        /// while it is positive.
        /// </summary>
        private int LoadDataThreadCount = 0;

        /// <summary>
        /// -1 until TopCount is first set, 0 for all data, and a positive value caps how many items
        /// AddItemtoList accepts.
        /// </summary>
        private int topCount = -1;
        public bool IsNeedCheckFolder = false;

        /// <summary>
        /// -1 while unknown; SetDataLoaded stores the final item count here so that DatahasLoaded
        /// can recognise a complete load.
        /// </summary>
        private int maxItemsCount = -1;

        public object clear_lock = new System.Object();
        /// <summary>
        /// AutoReset: each Set releases one waiting thread and the event then resets itself.
        /// </summary>
        public EventWaitHandle CancelEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

        private eSortType _dataSortType = eSortType.NO_SORT;//Default


        public bool HaveSemanticView = true;
        /// <summary>
        /// When true, inserted items add no group header, because the two lists share one source.
        /// </summary>
        public bool IsSemanticAndDatalistUseTheSameSource = false;

        /// <summary>
        /// Serialises dataList_VectorChanged so that group recounts and header adds from concurrent
        /// changes do not interleave.
        /// </summary>
        private object curLock = new object();

        public DataContainer()
        {
            dataList.VectorChanged += dataList_VectorChanged;
        }

        #region 数据状态
        public bool IsLoad
        {
            get
            {
                return _IsLoad;
            }

            set
            {
                // Setting true also clears IsLoading, and DataLoadedStateChanged then sorts and
                // regroups the list; setting false reaches the same call, which does nothing while
                // not loaded.
                _IsLoad = value;
                if (_IsLoad == true)
                {
                    IsLoading = false;
                }
                DataLoadedStateChanged();
            }
        }

        public MediaLibraryDef.Source_Type SourceType
        {
            get;
            set;
        }
        public bool IsLoading
        {
            get;
            set;
        }
        public bool IsRefresh
        {
            get
            {
                return _isRefresh;
            }
            set
            {
                _isRefresh = value;
            }
        }
        public int TopCount
        {
            get
            {
                return topCount;
            }
            set
            {
                // Going from a cap back to all data (value 0) empties a list that had reached the
                // cap, for example topCount 20 with 20 items, so the next check finds nothing and
                // a full reload follows.
                if (topCount!=-1 && value == 0 && topCount!=0 && dataList.Count >= topCount )
                {
                    //要恢复成全部数据了，打到DMS重新加载
                    dataList.Clear();
                }
                // Any value below 1 means all data and is stored as 0.
                if (value < 1)
                {
                    IsGetAlldata = true;
                    topCount = 0;
                }
                else
                {
                    //Check Topcount Changed
                    if ((topCount != value) && (topCount!=0))
                    {
                        IsGetAlldata = false;
                        topCount = value;
                    }
                }
            }
        }

        public int MaxItemsCount
        {
            get
            {
                return maxItemsCount;
            }
            set
            {
                maxItemsCount = value;
            }
        }

        /// <summary>
        /// Takes the count at the end of a read as the known total; DatahasLoaded compares
        /// dataList.Count against it.
        /// </summary>
        public void CheckItemsAfterReadData(int itemCount)
        {
            MaxItemsCount = itemCount;
        }

        public bool IsGetAlldata
        {
            get;
            set;
        }
        public bool FreeReourceing
        {
            get;
            set;
        }

        /// <summary>
        /// True when the container is marked loaded but HasDataLoadOrLoading reports nothing
        /// usable; reading it can record a device switch and set IsRefresh, because that call does
        /// so.
        /// </summary>
        public bool ShouldShowNoItemsMsg
        {
            get
            {
                if (IsLoad == true)
                {
                    if (HasDataLoadOrLoading() == false)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion 

        #region 列队管理
        /// <summary>
        /// Starts a new generation, so every loader holding an older ID is told to stop by
        /// ShouldbeQuit.
        /// </summary>
        public int ApplyforEnterID()
        {
            enterID++;
            return enterID;
        }
        public int EnterID
        {
            get
            {
                return enterID;
            }
            set
            {
                enterID = value;
            }
        }
        /// <summary>
        /// -1 opts out of the check; any other ID means quit once EnterID has moved past it, for
        /// example saved 3 against EnterID 4 returns true.
        /// </summary>
        public bool ShouldbeQuit(int savedEnterID)
        {
            if (savedEnterID == -1)
            {
                return false;
            }

            if (savedEnterID != EnterID)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// Under clear_lock, resets the load flags, both sort types and MaxItemsCount, and empties
        /// both lists; semanticDataList is emptied here only when dataList held items.
        /// </summary>
        public void Clear()
        {
            lock(clear_lock)
            {
                IsLoad = false;
                IsLoading = false;
                dataList.CurSortType = eSortType.NO_SORT;
                semanticDataList.CurSortType = eSortType.NO_SORT;
                if (dataList.Count > 0)
                {
                    dataList.Clear();
                    semanticDataList.Clear();
                }
                IsRefresh = false;
                MaxItemsCount = -1;
            }
            
        }

        /// <summary>
        /// Drops each item's Image while keeping the items; the foreach casts every entry to
        /// MediaCommonInformation.
        /// </summary>
        public void RemoveUIResource()
        {
            foreach(MediaCommonInformation item in dataList)
            {
                item.Image = null;
            }
        }

        /// <summary>
        /// Moves the reader count up or down by one and clamps it at zero in both directions, so an
        /// extra decrement leaves it at 0.
        /// </summary>
        private void ChangeLoadDataThreadCount(bool bIncrease)
        {
            if (bIncrease == true)
            {
                if (LoadDataThreadCount < 0)
                {
                    LoadDataThreadCount = 0;
                }
                LoadDataThreadCount++;
            }
            else
            {
                LoadDataThreadCount--;
                if (LoadDataThreadCount < 0)
                {
                    LoadDataThreadCount = 0;
                }
            }
        }

        /// <summary>
        /// Begins a read: clears all data, resets AddDataIsCancel, marks loading and counts one
        /// more reader; it returns enterID unchanged, since only ApplyforEnterID advances it.
        /// </summary>
        public int PrepareForRead()
        {
            Clear();
            AddDataIsCancel = false;
            IsLoading = true;
            ChangeLoadDataThreadCount(true);
            return enterID;
        }

        /// <summary>
        /// Ends a read: the IsLoad setter sorts, the reader count drops, and the current count
        /// becomes MaxItemsCount so that DatahasLoaded's exact-count test passes.
        /// </summary>
        public void SetDataLoaded()
        {
            IsLoading = false;
            IsRefresh = false;
            IsLoad = true;
            ChangeLoadDataThreadCount(false);
            CheckItemsAfterReadData(dataList.Count);
        }

        /// <summary>
        /// Returns false when data must be read again (device switched or refresh pending), true
        /// while loading or when a capped list already has items, and otherwise defers to
        /// DatahasLoaded.
        /// </summary>
        public bool HasDataLoadOrLoading()
        {
            // On a switch to another device the new UDN is stored and a reload forced; IsRefresh
            // is set only when an earlier UDN had been recorded, so the first call just records
            // one.
            if (CurDataDMSUDN != DlnaEngine.SelectedDevice.CurDev.DevUDN)
            {
                if (CurDataDMSUDN != "")
                {
                    IsRefresh = true;
                }
                CurDataDMSUDN = DlnaEngine.SelectedDevice.CurDev.DevUDN;
                return false;//DMS切换了，要强制刷新数据
            }
            if (IsRefresh == true)
            {
                return false; //强制刷新数据
            }
            if (IsLoading == true)
            {
                EventLogger.Log("DataContainer::HasDataLoadOrLoading() => IsLoading returen true");
                return true;
            }

            // In capped mode any item at all counts as loaded; an empty capped list needs a read.
            if (IsGetAlldata == false)
            {
                if (dataList.Count > 0)
                {
                    EventLogger.Log("DataContainer::HasDataLoadOrLoading() => dataList.Count > 0 returen true");
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return DatahasLoaded();
        }

        /// <summary>
        /// Answers whether the list holds a finished result: false during a refresh or while any
        /// reader is counted, true on an exact match with MaxItemsCount, and otherwise decided by
        /// the cap.
        /// </summary>
        public bool DatahasLoaded()
        {
            if (IsRefresh == true)
            {
                return false; //强制刷新数据
            }
            if (LoadDataThreadCount > 0)
            {
                return false; //数据正在由线程读取
            }
            if (IsLoad == true && dataList.Count >= 0 && dataList.Count == MaxItemsCount)
            {
                EventLogger.Log("DataContainer::DatahasLoaded() => IsLoad && dataList.Count >= 0 && dataList.Count == MaxItemsCount returen true MaxIemsCount = " + MaxItemsCount.ToString());
                return true;
            }
            // With a cap of 20, 25 items or 1 to 19 items return true, but exactly 20 returns
            // false unless it already matched MaxItemsCount above.
            if (TopCount > 0)
            {
                if (dataList.Count > TopCount)
                {
                    EventLogger.Log("DataContainer::DatahasLoaded() => dataList.Count > TopCount returen trueTopCount:" + TopCount.ToString() + " dataList.Count:" + dataList.Count.ToString());
                    return true;
                }
                else if (dataList.Count > 0 && dataList.Count < TopCount)
                {
                    EventLogger.Log("DataContainer::DatahasLoaded() => dataList.Count > 0 && dataList.Count < TopCount returen true" + TopCount.ToString() + " dataList.Count:" + dataList.Count.ToString());
                    return true;
                }
            }
            else if (dataList.Count > 0)
            {
                EventLogger.Log("DataContainer::DatahasLoaded() => dataList.Count > 0 returen true");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used by AddItemtoList to stop accepting items at the cap; in all-data mode the answer is
        /// always false. For example, TopCount 20 with 20 items returns true.
        /// </summary>
        public bool DataCountIsEnough()
        {
            bool bRet = false;
            if (IsGetAlldata == true) //全部数据时候，返回false，继续加
            {
                return bRet;
            }

            if (TopCount > 0)
            {
                if (dataList.Count >= TopCount)
                {
                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// True only for a finished load of the same device that is not in progress, in all-data
        /// mode or while TopCount has never been set (-1).
        /// </summary>
        public bool HasLoadedALLData()
        {
            if (CurDataDMSUDN != DlnaEngine.SelectedDevice.CurDev.DevUDN)
            {
                return false;   //DMS 切换了
            }

            if (IsLoading == true)
            {
                return false;
            }

            if (IsLoad == false)
            {
                return false;
            }

            if ((TopCount < 0) || (IsGetAlldata == true))
            {
                return true;
            }

            return false;
        }
        #endregion 数据操作

        #region 数据加载操作
        /// <summary>
        /// Releases one thread waiting on CancelEvent; AddDataIsCancel is left as it is.
        /// </summary>
        public void CancelAddData()
        {
            CancelEvent.Set();
        }

        public bool AddDataIsCancel
        {
            get;
            set;
        }

        public bool IsGroupItem
        {
            get;
            set;
        }
        #endregion

        #region Add to list
        /// <summary>
        /// Refuses the item, returning false, when the caller's ID is stale, the cap is reached or
        /// a refresh is pending, so the loader can stop. An AudioInformation item gets ItemID equal
        /// to its index; the third item added gets 2.
        /// </summary>
        public bool AddItemtoList<T>(int getEnterID, T item, bool checkHasTheItem = false)
        {
            MediaLibraryDef.Source_Type srcType = SourceType;
            if (ShouldbeQuit(getEnterID))
            {
                return false;
            }

            if (DataCountIsEnough() == true)
            {
                return false;
            }
            if (IsRefresh == true)
            {
                return false;
            }

            if (item as AudioInformation != null)
            {
                (item as AudioInformation).ItemID = dataList.Count;
            }

            dataList.Add(item);

            //Set Playing state
            PlayingItemRepresentationMgr.TheOnly.CheckNewAddedItem(item);

            return true;
        }

        /// <summary>
        /// Appends a group header with no checks; the ID argument is not looked at.
        /// </summary>
        public bool AddSemanticItemtoList<T>(int getEnterID, T item)
        {
            semanticDataList.Add(item);
            return true;
        }

        #endregion
        #region 排序
        /// <summary>
        /// While no explicit type is set, the getter adopts dataList.CurSortType and keeps it, so
        /// the first value other than NO_SORT that it reads stays until the setter changes it.
        /// </summary>
        public eSortType dataSortType
        {
            get
            {
                if (_dataSortType == eSortType.NO_SORT)
                {
                    _dataSortType = dataList.CurSortType;
                }
                return _dataSortType;
            }
            set
            {
                _dataSortType = value;
            }
        }

        public bool IsSupportSort = true;
        #endregion
        #region 数据加载完成
        private void DataLoadedStateChanged()
        {
            if (IsLoad == true)
            {
                if (dataList.Count > 0)
                {
                    //排序
                    if ((IsSupportSort == true) && (dataList.Count > 1))
                    {
                        // Sorting is skipped for zero or one item and when IsSupportSort is false;
                        // IsNeedCheckFolder is passed through to SortTools.
                        SortTools<Object>.SortEx(dataList, dataSortType, IsNeedCheckFolder);
                    }
                    UpdateSematicItems();
                }
            }
        }
        public void UpdateSematicItems()
        {

        }
        #endregion
        #region Semantic Manager
        /// <summary>
        /// Resets empty the headers; removals recount every header and drop empty ones; inserts add
        /// a header for the new item if none matches. Exceptions are caught and discarded, so a
        /// failed group update does not reach the code that changed dataList.
        /// </summary>
        private void dataList_VectorChanged(IObservableVector<object> sender, IVectorChangedEventArgs e)
        {
            try
            {
                lock (curLock)
                {
                    if (e.CollectionChange == CollectionChange.Reset)
                    {
                        //Clear all semantic items
                        if (semanticDataList.Count > 0)
                        {
                            semanticDataList.Clear();
                        }

                        return;
                    }
                    else if (e.CollectionChange == CollectionChange.ItemRemoved)
                    {
                        //1、Create a semantic_item list (all group info) for removing items 


                        //3、See if current item value count = 0 
                        //         yes, delete from list

                        var list = semanticDataList.ToList();
                        // Iterates a ToList snapshot so that removing a header from
                        // semanticDataList does not disturb the loop. Each count is rebuilt by
                        // scanning dataList for upper-cased titles or names that start with the
                        // header's letter, or for items in the same month.
                        foreach (var listItem in list)
                        {
                            var group = (SemanticGroupInformation)listItem;

                            switch (dataSortType)
                            {
                                case eSortType.SORT_TITLE_ASC:
                                case eSortType.SORT_TITLE_DESC:
                                    group.Count = dataList.Where(dataItem =>
                                    {
                                        if ((dataItem as MediaCommonInformation).Title.ToUpperInvariant().StartsWith(group.Name))
                                        {
                                            return true;
                                        }
                                        return false;
                                    }).Count();
                                    break;
                                case eSortType.SORT_NAME_ASC:
                                case eSortType.SORT_NAME_DESC:
                                    group.Count = dataList.Where(dataItem =>
                                    {
                                        if ((dataItem as MediaCommonInformation).Name.ToUpperInvariant().StartsWith(group.Name))
                                        {
                                            return true;
                                        }
                                        return false;
                                    }).Count();
                                    break;
                                case eSortType.SORT_DATE_ASC:
                                case eSortType.SORT_DATE_DESC:
                                    group.Count = dataList.Where(dataItem =>
                                    {
                                        // Both sides are month-rounded dates compared through
                                        // ToFileTime, so items from the same month fall into one
                                        // header.
                                        if ((dataItem as MediaCommonInformation).DateModifiedAccurateToMouth.ToFileTime() == group.DateModified.ToFileTime())
                                        {
                                            return true;
                                        }
                                        return false;
                                    }).Count();
                                    break;
                            }

                            // A header whose recount is 0 no longer matches any item and is
                            // removed.
                            if (group.Count == 0)
                            {
                                semanticDataList.Remove(group);
                            }
                        }
                    }

                    HasLoadedALLData();

                    //2、Add item handling
                    if (e.CollectionChange != CollectionChange.ItemInserted)
                    {
                        // Only insertions add headers; removals and other changes stop here.
                        return;
                    }

                    if (HaveSemanticView == false)
                    {
                        return;
                    }

                    if (IsSemanticAndDatalistUseTheSameSource == true)
                    {
                        return;
                    }

                    // e.Index is the inserted position; items that are not MediaCommonInformation
                    // get no header.
                    MediaCommonInformation item = dataList[(int)e.Index] as MediaCommonInformation;
                    if (item == null)
                    {
                        return;
                    }

                    CommomInforEqualityComparer comparer = null;

                    SemanticGroupInformation groupInfo = new SemanticGroupInformation();
                    groupInfo.Grouped = true;
                    groupInfo.CountString = groupInfo.Count.ToString();

                    // Keeps the header list's sort type in step with the grouping used below.
                    semanticDataList.CurSortType = dataSortType;

                    switch (dataSortType)
                    {
                        case eSortType.SORT_TITLE_ASC:
                        case eSortType.SORT_TITLE_DESC:
                            // Title is replaced by a non-null string before its first character is
                            // taken, for example "abc" yields header "A".
                            item.Title = UIUtils.GetNoneNullString(item.Title);
                            groupInfo.Name = item.Title.Substring(0, 1).ToUpperInvariant();
                            comparer = new CommomInforEqualityComparer(ComparerType.SemanticLittleItemCompare);
                            break;
                        case eSortType.SORT_NAME_ASC:
                        case eSortType.SORT_NAME_DESC:
                            // A missing or empty Name leaves the header unnamed and the comparer
                            // null.
                            if ((item.Name != null) && (item.Name.Length >= 1))
                            {
                                groupInfo.Name = item.Name.Substring(0, 1).ToUpperInvariant();
                                comparer = new CommomInforEqualityComparer(ComparerType.SemanticLittleItemCompare);
                            }
                            break;
                        case eSortType.SORT_DATE_ASC:
                        case eSortType.SORT_DATE_DESC:
                            groupInfo.DateModified = item.DateModifiedAccurateToMouth;
                            comparer = new CommomInforEqualityComparer(ComparerType.SemanticDateItemCompare);
                            break;
                    }

                    // Adds the header only when no existing one matches under the comparer chosen
                    // above, so each letter or month appears once.
                    if (semanticDataList.Contains(groupInfo, comparer) == false)
                    {
                        AddSemanticItemtoList<SemanticGroupInformation>(getEnterID, groupInfo);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
