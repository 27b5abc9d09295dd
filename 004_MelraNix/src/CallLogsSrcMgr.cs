/*
 * Keeps one shared copy of a phone's call history, fetched through a WCF service interface, in a
 * master "All" collection and in incoming, outgoing and missed groups built from it. The
 * constructor creates four groups in a fixed order and attaches a change handler to the first one
 * only. That handler copies every add, remove and reset on All into the group for the item's call
 * type, so callers only ever edit All. GetListAsync loads pages under a lock, can stop part-way
 * and save a resume index, then raises an event so a later call can continue. The remaining
 * methods prepend the newest entry, keep the missed-call badge, delete or refresh entries, and
 * rewrite caller details after contact changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CoreLib;
using Gallaria.DLNAWinRT;
using CoreLib.Common;
using LCService.Wcf.Contract;
using AppResouceLibrary;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace MelraNix
{
    /// <summary>
    /// Singleton whose private constructor leaves TheOnly as the only way to reach an instance.
    /// </summary>
    public sealed class CallLogsSrcMgr : MobileQuickStartInfor
    {
        /// <summary>
        /// Created eagerly when the type is initialised, so the groups and the All handler exist
        /// before any caller uses the instance.
        /// </summary>
        private static readonly CallLogsSrcMgr _theOnlyOne = new CallLogsSrcMgr();

        /// <summary>
        /// Held for the whole of GetLastCallLogAsync, so overlapping calls run one after another. A
        /// second call therefore sees the entry the first one inserted and does not insert it
        /// twice. It is separate from WaitLock, so it does not wait on GetListAsync.
        /// </summary>
        private readonly AsyncLock GetLastLock = new AsyncLock(1);

        /// <summary>
        /// Read again on every access, so it may be null at one point and set at another. Each
        /// server method checks it first and returns false or null when it is null.
        /// </summary>
        private ILCWcf proxy
        {
            get
            {
                return MelraNix.WcfController.SharedInstance.GetServiceInterface();
            }
        }

        /// <summary>
        /// Page size used by GetListAsync. A page shorter than this value ends its loop, and a
        /// count below it becomes a single request.
        /// </summary>
        public int RequestCn = Constant.DataSeperateGettingPerAmount;

        /// <summary>
        /// Lists of groups
        /// </summary>
        private List<CallLogGroup> _groupList = new List<CallLogGroup>();

        /// <summary>
        /// Missed call count
        /// </summary>
        private int _MissedCalls;

        public static CallLogsSrcMgr TheOnly
        {
            get { return _theOnlyOne; }
        }

        /// <summary>
        /// Missed-call badge. GetCountOfMissedCallsAsync caps it at 99, and clearing sets it to 0.
        /// </summary>
        public override int Badges
        {
            get { return _MissedCalls; }
            set
            {
                SetProperty(ref _MissedCalls, value);
            }
        }

        /// <summary>
        /// first group of ALL call log
        /// </summary>
        public ObservableCollection<CallLogItem> All
        {
            // All is Groups[0], the only group with the change handler attached, so items must be
            // added to and removed from All and not the typed groups.
            get { return Groups[GROUP_ALL]; }
        }

        /// <summary>
        /// Get count of missed call logs
        /// </summary>
        /// <returns> true indicate get it OK , false indicate fail to get it</returns>
        public async Task<bool> GetCountOfMissedCallsAsync()
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }

                // Only the number of returned entries is used, not their contents.
                IList<DlnaCallLogRT> list = await proxy.GetMissingPhoneCallLog(0, 0);

                // Caps the badge value: 150 missed entries show as 99, while 7 show as 7.
                if (list.Count() >99)
                {
                    Badges = 99;
                }
                else
                {
                    Badges = list.Count();
                }
                return true;
            }
            catch (Exception)
            {
                // _theOnlyOne is this same instance, so any failure, including a null list, leaves
                // the badge at 0.
                _theOnlyOne.Badges = 0;
                return false;
            }
        }


        #region Group process

        /// <summary>
        /// Handler of data items of 'All' changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Uses only the first entry of NewItems or OldItems, which covers single-item changes.
            // Replace and Move match no case, so the typed groups are left as they are.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The typed groups always append with Add, so an item inserted at the top of
                    // All, as GetLastCallLogAsync does, ends up at the bottom of its type group.
                    CallLogItem newItem = e.NewItems[0] as CallLogItem;

                    // An item whose type matches none of these three cases stays only in All.
                    switch (newItem.Type)
                    {
                        case CALL_TYPE.CALL_TYPE_INCOMING:

                            //Insert to incoming group
                            Groups[GROUP_IN].Add(newItem);
                            break;

                        case CALL_TYPE.CALL_TYPE_OUTGOING:

                            //Insert to outgoing group
                            Groups[GROUP_OUT].Add(newItem);
                            break;

                        case CALL_TYPE.CALL_TYPE_MISSED:

                            //Insert to missed group
                            Groups[GROUP_MISSED].Add(newItem);
                            break;

                    }
                    break;

                case NotifyCollectionChangedAction.Remove:

                    CallLogItem oldItem = e.OldItems[0] as CallLogItem;

                    switch (oldItem.Type)
                    {
                        case CALL_TYPE.CALL_TYPE_INCOMING:

                            //remove from incoming group
                            Groups[GROUP_IN].Remove(oldItem);
                            break;

                        case CALL_TYPE.CALL_TYPE_OUTGOING:

                            //remove from outgoing group
                            Groups[GROUP_OUT].Remove(oldItem);
                            break;

                        case CALL_TYPE.CALL_TYPE_MISSED:

                            //remove from missed group
                            Groups[GROUP_MISSED].Remove(oldItem);
                            break;

                    }
                    break;

                // Reset is what Clear on All raises; All is already empty at this point, so only
                // the three typed groups are emptied here.
                case NotifyCollectionChangedAction.Reset:

                    Groups[GROUP_IN].Clear();
                    Groups[GROUP_OUT].Clear();
                    Groups[GROUP_MISSED].Clear();
                    break;

            }

        }

        /// <summary>
        /// Index order is fixed by the constructor: 0 All, 1 incoming, 2 outgoing, 3 missed,
        /// matching the GROUP_ constants.
        /// </summary>
        public List<CallLogGroup> Groups
        {
            get { return _groupList; }
        }

        #endregion
        /// <summary>
        /// Mark the missed call logs as read by wcfclient
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ClearMissedCallRecords()
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }

                // The server is contacted only when the badge is above zero; a zero badge returns
                // true with no call. The badge is reset only after the await succeeds, so on an
                // exception it keeps its value and false is returned.
                if (Badges > 0)
                {
                    await proxy.MarkCallLogAsRead("");
                    Badges = 0;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Index into Groups; each value must match the order of the Add calls in the constructor.
        /// </summary>
        private const int GROUP_ALL = 0;
        private const int GROUP_IN = 1;
        private const int GROUP_OUT = 2;
        private const int GROUP_MISSED = 3;

        /// <summary>
        /// Returns null when there is no proxy and false when an exception is thrown. It returns
        /// true when the newest entry was inserted, already matched All[0], or the server returned
        /// nothing.
        /// </summary>
        public async Task<bool?> GetLastCallLogAsync()
        {
            using (await GetLastLock.LockAsync())
            {
                // Every call waits 50 ms while holding the lock, so a burst of calls runs at least
                // 50 ms apart.
                await Task.Delay(50);

                bool rtn = false;
                try
                {
                    if (proxy == null)
                    {
                        return null;
                    }

                    // Asks for at most one entry starting at index 0, the same request
                    // GetListAsync uses to check whether the list has changed.
                    IList<DlnaCallLogRT> list = await proxy.GetPhoneCallLog(0, 1);

                    foreach (DlnaCallLogRT callinfo in list)
                    {
                        CallLogItem item = new CallLogItem(callinfo);

                        if (All.Count > 0)
                        {
                            CallLogItem oldItem = All[0];
                            // An entry counts as a duplicate only when the ResolvePhoneNum form of
                            // the number, the type and the call time all match. The same number
                            // and time with a different type is inserted as a new entry.
                            if (StringHelper.ResolvePhoneNum(oldItem.PhoneNumber) == StringHelper.ResolvePhoneNum(item.PhoneNumber)
                               &&
                               oldItem.Type == item.Type
                               &&
                               oldItem.CallTime == item.CallTime
                               )
                            {
                                // Leaves All unchanged; the newest entry is already at the top.
                                return true;
                            }
                        }
                        // Insert at index 0 raises an Add on All, which also puts the item into
                        // its type group.
                        All.Insert(0, item);
                    }
                    rtn = true;
                }
                catch (Exception)
                {                    
                }
                // rtn stays false only if an exception was thrown before the loop finished.
                return rtn;
            }
        }

        /// <summary>
        /// Held for the whole of GetListAsync, so two loads never append to All at the same time.
        /// </summary>
        private readonly AsyncLock WaitLock = new AsyncLock(1);

        /// <summary>
        /// delegate define data seperat geting
        /// </summary>
        public delegate void DataSeperatGettingBegin();
        /// <summary>
        /// event of when a data seperat geting happends
        /// </summary>
        public event DataSeperatGettingBegin DataSeperatGettingBeginEvent;

        /// <summary>
        /// Get the call log information including call logs and missed calllogs by wcfclient
        /// </summary>
        /// <param name="from">from data index</param>
        /// <param name="count">get data count</param>
        /// <returns></returns>
        public async Task<bool?> GetListAsync(int from= 0, int count = 0)
        {
            using (await WaitLock.LockAsync())
            {
                // Cleared at every call; in this method only the unsupported-feature branch sets
                // it again.
                ErrorCode = 0;
                bool? ret = true;
                bool bSeperatGettingHappens = false;

                try
                {

                    if (proxy == null)
                    {
                        return null;
                    }
                    // Checked on every load. When unsupported, All is emptied, which also empties
                    // the typed groups, and the data is marked dirty.
                    IsSupportFeature = Utils.IsSupportCellar();
                    if (IsSupportFeature == false)
                    {
                        All.Clear();
                        IsDataDirty = true;
                        ErrorCode = Constant.BACK_ERROR_NOTSUPPORTCELLAR;
                        return false;
                    }

                    // When CheckStateBeforeRead returns false, the newest server entry is compared
                    // with All[0]. A match is a successful read of the unchanged list, returned at
                    // once without reloading (which clears the dirty flag); a mismatch marks the
                    // data dirty and a full load follows.
                    ret = CheckStateBeforeRead(count, All.Count);
                    if (ret == false)
                    {
                        try
                        {
                            IList<DlnaCallLogRT> checkList = await proxy.GetPhoneCallLog(0, 1);
                            // When either the server list or All is empty, no comparison is made
                            // and the method falls through to a full load.
                            if (checkList !=null && checkList.Count>0 && All.Count>0)
                            {
                                CallLogItem item = new CallLogItem(checkList[0]);
                                if (StringHelper.ResolvePhoneNum(item.PhoneNumber) == StringHelper.ResolvePhoneNum(All[0].PhoneNumber)
                                    &&
                                    item.Type == All[0].Type 
                                    &&
                                    item.CallTime == All[0].CallTime
                                    )
                                {
                                    ret = true;
                                    return ret;
                                }
                                else
                                {
                                    IsDataDirty = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // ret is still false here, so a failed check ends the call without
                            // loading.
                            return ret;
                        }
                    }


                    // Identifies this load. If EnterID changes while items are being added, the
                    // loop returns false and leaves a partial list.
                    int sessionId = ApplyforEnterID();
                    IsGettingMainDataList = true;

                    // Without a pending resume a load from index 0 rebuilds the list, and any
                    // saved resume point is dropped.
                    if (IsNeedSeperateGetting == false)
                    {
                        LastSeperateGettingIndex = -1;
                        if (from == 0)
                            All.Clear();
                    }

                    IList<DlnaCallLogRT> list = null;

                    bool bOnlyOnce = false;
                    int indexId = from;
                    // A resume happens only for count 0 when a pause was requested. A negative
                    // LastSeperateGettingIndex means no saved point, so All is cleared and loading
                    // starts at 0. Otherwise loading continues from the saved index and appends.
                    // The flag is cleared so it can request a new pause during this load.
                    lock(this)
                    {
                        if(IsNeedSeperateGetting && count==0)
                        {
                            //start seperat getting
                            if(LastSeperateGettingIndex<0)
                            {
                                All.Clear();
                                LastSeperateGettingIndex = 0;
                            }

                            indexId = LastSeperateGettingIndex;
                            IsNeedSeperateGetting = false;

                        }
                    }

                    // For count 0 each request asks for RequestCn entries; for a positive count
                    // this is the total still to read.
                    int inRequestCount = RequestCn;

                    if (count > 0)
                        inRequestCount = count;

                    while (true)
                    {
                        // Trace with RequestCn 50: count 20 gives one request of 20 and stops
                        // through bOnlyOnce. Count 120 gives requests of 50 at from, 50 at
                        // from+50, then 20 at from+100. Count 100 gives two requests of 50, then
                        // stops once the remaining count reaches 0.
                        if (inRequestCount>0 && inRequestCount < (RequestCn))
                        {

                            list = await proxy.GetPhoneCallLog(indexId, inRequestCount);
                            bOnlyOnce = true;
                        }
                        else
                        {
                            list = await proxy.GetPhoneCallLog(indexId, RequestCn);
                        }

                        // Tracks the server index of the current item. A pause saves the index of
                        // the item not yet added, so the resume fetches that item again first.
                        int checkindexid = indexId;
                        foreach (DlnaCallLogRT callinfo in list)
                        {
                            // Checked before each item, so a superseded load stops straight away;
                            // the finally block still runs.
                            if (sessionId != EnterID)
                            {
                                return false;
                            }
                            checkindexid++;

                            //Check if need seperat geting
                            if (IsNeedSeperateGetting)
                            {
                                LastSeperateGettingIndex = checkindexid - 1;
                                bSeperatGettingHappens = true;
                                break;
                            }

                            CallLogItem item = new CallLogItem(callinfo);
                            All.Add(item);
                        }

                        // Stops on a pause, on a short page meaning the end of the server list, or
                        // after a single smaller request.
                        if (bSeperatGettingHappens || list.Count < RequestCn || bOnlyOnce)
                        {
                            break;
                        }
                        // Moves to the next page; a positive count is then reduced by one page.
                        indexId += RequestCn;
                        if (count > 0)
                        {
                            inRequestCount -= RequestCn;
                            if (inRequestCount <= 0)
                                break;
                        }
                    }

                    ret = true;
                }
                catch (Exception excp)
                {
                    // Entries already added before the exception stay in All.
                    ErrorString = excp.Message;
                    ret = false;
                }
                finally
                {
                    // Runs on every exit, including the early returns inside the try block, with
                    // count and ret as they stand at that moment.
                    OnDataRequestComplete(count, ret, true);
                    if(bSeperatGettingHappens && DataSeperatGettingBeginEvent!=null)
                    {
                        // Raised after the completion call, and only when a pause actually stopped
                        // the loop.
                        DataSeperatGettingBeginEvent();
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Delete a call log
        /// </summary>
        /// <param name="calllog">the call log that will be deleted</param>
        public async Task<bool> DeleteCallLogAsync(CallLogItem calllogItem)
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }

                // An item with an empty ID is removed only locally, with no server call.
                if (!String.IsNullOrEmpty(calllogItem.ID))
                {
                    await proxy.deletePhoneCallLog(calllogItem.ID.ToString());
                }
                // Removing from All also removes the item from its type group through the handler.
                All.Remove(calllogItem);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Delete call log list
        /// </summary>
        /// <param name="calllog">the call log list that will be deleted</param>
        public async Task<bool> DeleteCallLogListAsync(List<object> callLogLst)
        {
            // An empty list returns false before the proxy is checked.
            if (callLogLst.Count < 1)
            {
                return false;
            }
            if (proxy == null)
            {
                return false;
            }

            try
            {
                foreach (object objItem in callLogLst)
                {
                    // Each item is removed locally first, then deleted on the server by its ID.
                    All.Remove(objItem as CallLogItem);
                    proxy.deletePhoneCallLog((objItem as CallLogItem).ID.ToString());
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Refresh one call log and return the refreshed result
        /// </summary>
        /// <param name="calllogItem">call log item that needed to be refreshed</param>
        private bool IsRefreshing = false;
        /// <summary>
        /// IsRefreshing and RefreshingItemID together reject a second refresh of the same item
        /// while one is running. A refresh of a different item goes ahead and replaces the stored
        /// ID.
        /// </summary>
        private string RefreshingItemID = "";

        /// <summary>
        /// Returns null for no proxy or a repeated item and false on an exception. It returns true
        /// after the server call even when the returned Id differs and the item is left unchanged.
        /// </summary>
        public async Task<bool?> RefreshPhoneCallLog(CallLogItem calllogItem)
        {
            try
            {
                if (proxy == null)
                {
                    return null;
                }
                if (IsRefreshing == true && RefreshingItemID == calllogItem.ID)
                {
                    return null;
                }
                IsRefreshing = true;
                RefreshingItemID = calllogItem.ID;
                DlnaCallLogRT ret = await proxy.RefreshPhoneCallLog(calllogItem.ID.ToString());
                // Copies the server's values only when the returned Id matches the item's ID.
                if (ret.Id == calllogItem.ID)
                {
                    calllogItem.RefreshAllValues(ret);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The guard is cleared on every exit path.
                IsRefreshing = false;
                RefreshingItemID = "";
            }
        }




        /// <summary>
        /// Set for the whole of UpdateLocalCallLogDataAfterContactChange so that a call made while
        /// another is running returns false.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Returns false for a flag below 1, an unknown flag, a missing contact argument, an
        /// exception, or an update already running. Otherwise it returns true, including when no
        /// entry matched.
        /// </summary>
        public async Task<bool> UpdateLocalCallLogDataAfterContactChange(int changeFlag, ContactItem conItem=null, ContactItem oldItem=null)
        {
            try
            {
                if (changeFlag < 1 || _isUpdating)
                    return false;
                _isUpdating = true;

                List<CallLogItem> list = null;
                switch (changeFlag)
                {
                    case Constant.CONTACT_UPDATE_FLAG_ADD:
                        if (conItem == null)
                            return false;
                        // Add: picks entries with no name or with the localised "Unknown" text
                        // whose number, with spaces removed, equals one of the new contact's
                        // numbers; "555 1234" matches "5551234".
                        list = All.Where(item => (string.IsNullOrEmpty(item.InitiatorName) || string.Equals(item.InitiatorName, AppResouceLibrary.ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase)) && conItem.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (item.PhoneNumber.Replace(" ", ""))) != null).ToList();
                        if (list == null || list.Count < 1)
                            return true;
                        foreach (CallLogItem calllog in list)
                        {
                            calllog.InitiatorName = conItem.Name;
                            calllog.PersonID = conItem.ID;
                            calllog.InitiatorAvatar = conItem.Avatar;
                        }
                        break;

                    case Constant.CONTACT_UPDATE_FLAG_DELETE:
                        if (oldItem == null)
                            return false;
                        // Delete: picks entries linked to the old contact by PersonID, or named
                        // entries that are not "Unknown" and whose number belongs to the old
                        // contact.
                        list = All.Where(item => (item.PersonID > 0 && item.PersonID == oldItem.ID) || (!string.IsNullOrEmpty(item.InitiatorName) && !string.Equals(item.InitiatorName, AppResouceLibrary.ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase) && oldItem.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (item.PhoneNumber.Replace(" ", ""))) != null)).ToList(); 
                        if (list == null || list.Count < 1)
                            return true;
                        foreach (CallLogItem calllog in list)
                        {
                            // Each picked entry is matched again against the contacts in
                            // ContactSrcMgr. Another contact with the same number takes it over;
                            // otherwise the name is set to an empty string, not to "Unknown".
                            ContactItem actCon = ContactSrcMgr.TheOnly.All.FirstOrDefault(item => item.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (calllog.PhoneNumber.Replace(" ", ""))) != null);
                            if (actCon != null)
                            {
                                calllog.InitiatorName = actCon.Name;
                                calllog.PersonID = actCon.ID;
                                calllog.InitiatorAvatar = actCon.Avatar;
                            }
                            else
                            {
                                calllog.InitiatorName = "";
                                calllog.PersonID = 0;
                                calllog.InitiatorAvatar = null;
                            }

                        }
                        break;

                    case Constant.CONTACT_UPDATE_FLAG_EDIT:
                        if (oldItem == null || conItem == null)
                            return false;
                        // Edit, first pass: picks the old contact's entries. Those whose number
                        // was dropped from the edited contact become "Unknown"; the rest take the
                        // edited contact's name, ID and avatar.
                        list = All.Where(item => (item.PersonID > 0 && item.PersonID == oldItem.ID) || (!string.IsNullOrEmpty(item.InitiatorName) && !string.Equals(item.InitiatorName, AppResouceLibrary.ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase) && oldItem.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (item.PhoneNumber.Replace(" ", ""))) != null)).ToList();
                        if (list != null)
                        {
                            foreach (CallLogItem calllog in list)
                            {
                                if (conItem.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (calllog.PhoneNumber.Replace(" ", ""))) == null)
                                {
                                    calllog.InitiatorName = AppResouceLibrary.ResourceLib.GetString("Unknown");
                                    calllog.PersonID = 0;
                                    calllog.InitiatorAvatar = null;
                                }
                                else
                                {
                                    calllog.InitiatorName = conItem.Name;
                                    calllog.PersonID = conItem.ID;
                                    calllog.InitiatorAvatar = conItem.Avatar;
                                }
                            }
                        }
                        // Edit, second pass: picks entries linked by the edited contact's ID, or
                        // unnamed or "Unknown" entries with one of its numbers, so newly added
                        // numbers are linked too. The same keep-or-drop rule is then applied.
                        list = All.Where(item => (item.PersonID > 0 && item.PersonID == conItem.ID) || ((string.IsNullOrEmpty(item.InitiatorName) || string.Equals(item.InitiatorName, AppResouceLibrary.ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase)) && conItem.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (item.PhoneNumber.Replace(" ", ""))) != null)).ToList();
                        if (list != null)
                        {
                            foreach (CallLogItem calllog in list)
                            {
                                if (conItem.PhoneItems.FirstOrDefault(P => (P.Number.Replace(" ", "")) == (calllog.PhoneNumber.Replace(" ", ""))) == null)
                                {
                                    calllog.InitiatorName = AppResouceLibrary.ResourceLib.GetString("Unknown");
                                    calllog.PersonID = 0;
                                    calllog.InitiatorAvatar = null;
                                }
                                else
                                {
                                    calllog.InitiatorName = conItem.Name;
                                    calllog.PersonID = conItem.ID;
                                    calllog.InitiatorAvatar = conItem.Avatar;
                                }
                            }
                        }
                        break;

                    default:
                        return false;

                }
                return true;

            }
            catch (Exception ex)
            {
                // Any exception, such as a null number inside a contact's phone list, is logged
                // and reported as false.
                EventLogger.Log("DlnaSMS class UpdateLocalCallLogDataAfterContactChange function got an exception = " + ex.Message);
                return false;
            }
            finally
            {
                // Cleared on every path, including the early returns inside the try block.
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Refresh the call logs which has the same phone number with the [strPhoneNumer] parameter
        /// </summary>
        /// <param name="strPhoneNumer">phone number</param>
        public async Task<bool?> RefreshPhoneCallLogsByNumber(string strPhoneNumer)
        {
            // Returns null for a null or empty number. Matching below uses exact string equality,
            // without the space stripping used in the contact update.
            if (string.IsNullOrEmpty(strPhoneNumer))
            {
                return null;
            }
            try
            {
                List<CallLogItem> calllogItemLst = All.Where(P => P.PhoneNumber == strPhoneNumer).ToList();
                foreach (CallLogItem item in calllogItemLst)
                {
                    // Refreshes run one after another. RefreshPhoneCallLog catches its own
                    // exceptions, and its results are not checked.
                    await RefreshPhoneCallLog(item);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the badge and the refresh guard. Clearing All raises Reset, which empties the
        /// typed groups too.
        /// </summary>
        public override void ClearInfo()
        {
            base.ClearInfo();
            Badges = 0;
            IsRefreshing = false;
            RefreshingItemID = "";
            All.Clear();
        }

        /// <summary>
        /// The order of the Add calls sets the GROUP_ indexes. Inside this constructor the local
        /// variable All hides the All property.
        /// </summary>
        private CallLogsSrcMgr()
        {
            this.quickStartType = QuickStartType.QuickStartCallLog;
            DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.COMMONUI_TYPE_LIST;

            ///=> group All
            var All = new CallLogGroup();
            All.Title = AppResouceLibrary.ResourceLib.GetString("CallLogsAll");
            All.CollectionChanged += AllItemsCollectionChanged;
            //Add to dash
            Groups.Add(All);

            ///=> group Incoming
            var Incoming = new CallLogGroup
            {
                Title = AppResouceLibrary.ResourceLib.GetString("Incoming")
            };
            //Add to dash
            Groups.Add(Incoming);

            ///=> group OutGoing
            var OutGoing = new CallLogGroup
            {
                Title = AppResouceLibrary.ResourceLib.GetString("OutGoing")
            };
            //Add to dash
            Groups.Add(OutGoing);

            ///=> group Missed
            var Missed = new CallLogGroup
            {
                Title = AppResouceLibrary.ResourceLib.GetString("Missed")
            };
            //Add to dash
            Groups.Add(Missed);
        }

        /// <summary>
        /// Only sets IsDataDirty; nothing is fetched here.
        /// </summary>
        private void SelectedDevice_SMSCallLogChanged(object args)
        {
            IsDataDirty = true;
        }
    }
}
