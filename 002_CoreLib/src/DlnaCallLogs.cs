/*
 * Keeps the app's single in-memory copy of the connected phone's call log, and uses the device's
 * phone call service to load, page, delete, refresh and mark records as read. Records live in the
 * All collection (group 0). A handler on that collection copies each added or removed record into
 * the incoming, outgoing or missed group by its type, so callers only ever change All.
 * GetListAsync reads pages of RequestCn records and can stop partway when IsNeedSeperateGetting is
 * set, storing an index that a later call with count 0 resumes from. Other methods patch single
 * records, the missed-call badge, or caller names after a contact change.
 */
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace CoreLib
{
    /// <summary>
    /// A singleton, with a private constructor and access through TheOnly, built on the quick-start
    /// tile base; its Badges value shows the missed-call count.
    /// </summary>
    public sealed class DlnaCallLogs : MobileQuickStartInfor
    {
        /// <summary>
        /// Indexes into Groups, in the order the constructor adds the groups; the methods below use
        /// the literal values 0 to 3 for the same positions.
        /// </summary>
        private const int GROUP_ALL = 0;

        private const int GROUP_IN = 1;

        private const int GROUP_OUT = 2;

        private const int GROUP_MISSED = 3;

        /// <summary>
        /// Built when the class is first used, so the constructor subscribes to the change event of
        /// whichever device is selected at that moment.
        /// </summary>
        private static readonly DlnaCallLogs _theOnlyOne = new DlnaCallLogs();

        /// <summary>
        /// Backing field for Badges; GetCountOfMissedCallsAsync keeps it between 0 and 99.
        /// </summary>
        private int _MissedCalls;

        /// <summary>
        /// Together with RefreshingItemID, marks which record RefreshPhoneCallLog is fetching, so a
        /// second request for the same ID returns null instead of calling the device again.
        /// </summary>
        private bool IsRefreshing = false;

        /// <summary>
        /// Reentry guard for UpdateLocalCallLogDataAfterContactChange; a call that arrives while it
        /// is set returns false and changes nothing.
        /// </summary>
        private bool _isUpdating = false;

        /// <summary>
        /// The field initializer runs before the constructor body, so Groups is already usable when
        /// the four groups are added.
        /// </summary>
        private List<CallLogGroup> _groupList = new List<CallLogGroup>();

        /// <summary>
        /// Page size for device reads in GetListAsync, and also the threshold that decides whether
        /// a page was the last one.
        /// </summary>
        public int RequestCn = Constant.DataSeperateGettingPerAmount;

        /// <summary>
        /// Empty while no refresh is running; reset in RefreshPhoneCallLog's finally block and in
        /// ClearInfo.
        /// </summary>
        private string RefreshingItemID = "";

        private DlnaCallLogs()
        {
            this.quickStartType = MobileQuickStartInfor.QuickStartType.Type_CallLogs;
            base.BgImage = Constant.bgcalllogimg;
            base.Image = Constant._calllogimg;
            this.DisplayUIType = BindableBase.eDisplayUIType.QuickStart_type;
            // Only the "all" group gets the change handler; the three type groups are filled from
            // it, so adding to them directly would leave All out of step.
            CallLogGroup callLogGroup = new CallLogGroup();
            callLogGroup.Title = ResourceLib.GetString("CallLogsAll");
            callLogGroup.CollectionChanged += new NotifyCollectionChangedEventHandler(AllItemsCollectionChanged);
            this.Groups.Add(callLogGroup);
            CallLogGroup callLogGroup2 = new CallLogGroup();
            callLogGroup2.Title = ResourceLib.GetString("Incoming");
            this.Groups.Add(callLogGroup2);
            CallLogGroup callLogGroup3 = new CallLogGroup();
            callLogGroup3.Title = ResourceLib.GetString("OutGoing");
            this.Groups.Add(callLogGroup3);
            CallLogGroup callLogGroup4 = new CallLogGroup();
            callLogGroup4.Title = ResourceLib.GetString("Missed");
            this.Groups.Add(callLogGroup4);
            // A change notice from the device only marks the data as dirty; no reload happens
            // here.
            DlnaEngine.SelectedDevice.SMSCallLogChanged += new DlnaEngine.SMSEventHandler(SelectedDevice_SMSCallLogChanged);
        }

        private void SelectedDevice_SMSCallLogChanged(object args)
        {
            IsDataDirty = true;
        }

        public static DlnaCallLogs TheOnly
        {
            get
            {
                return DlnaCallLogs._theOnlyOne;
            }
        }

        /// <summary>
        /// The setter raises change notification under the name "Badges", so the tile's badge
        /// updates.
        /// </summary>
        public override int Badges
        {
            get
            {
                return this._MissedCalls;
            }
            set
            {
                this.SetProperty<int>(ref this._MissedCalls, value, "Badges");
            }
        }

        /// <summary>
        /// Group 0, exposed as its base collection type; every load, insert, delete and clear in
        /// this class goes through it.
        /// </summary>
        public ObservableCollection<CallLogItem> All
        {
            get
            {
                return this.Groups[0];
            }
        }

        public async Task<bool> GetCountOfMissedCallsAsync() //counting the number of new missed calls.
        {
            try
            {
                // The count is capped: 150 missed calls gives a badge of 99, and 7 gives 7.
                IList<DlnaCallLogRT> items = await DlnaEngine.SelectedDevice.PhoneCallService.GetMissingPhoneCallLog(0, 0);
                if (items.Count() > 99)
                {
                    Badges = 99;
                }
                else
                {
                    Badges = items.Count();
                }
                return true;
            }
            catch (Exception ex)
            {
                // On any failure the badge is reset to 0 rather than left stale; TheOnly is this
                // same instance.
                DlnaCallLogs.TheOnly.Badges = 0;
                return false;
            }
        }

        /// <summary>
        /// Keeps groups 1 to 3 in step with All. Only the first entry of NewItems or OldItems is
        /// read, which matches single Add, Insert and Remove calls. Replace and Move are ignored,
        /// and a record whose type is none of the three cases stays only in All.
        /// </summary>
        private void AllItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            if (action != NotifyCollectionChangedAction.Add)
            {
                if (action != NotifyCollectionChangedAction.Remove)
                {
                    if (action != NotifyCollectionChangedAction.Reset)
                        return;
                    // A Reset comes from All.Clear, so the type groups are emptied along with it.
                    this.Groups[1].Clear();
                    this.Groups[2].Clear();
                    this.Groups[3].Clear();
                    return;
                }
                CallLogItem calllogItem = e.OldItems[0] as CallLogItem;
                switch (calllogItem.Type)
                {
                    case CALL_TYPE.CALL_TYPE_INCOMING:
                        this.Groups[1].Remove(calllogItem);
                        break;
                    case CALL_TYPE.CALL_TYPE_OUTGOING:
                        this.Groups[2].Remove(calllogItem);
                        break;
                    case CALL_TYPE.CALL_TYPE_MISSED:
                        this.Groups[3].Remove(calllogItem);
                        break;
                }
            }
            else
            {
                CallLogItem calllogItem = e.NewItems[0] as CallLogItem;
                switch (calllogItem.Type)
                {
                    case CALL_TYPE.CALL_TYPE_INCOMING:
                        this.Groups[1].Add(calllogItem);
                        break;
                    case CALL_TYPE.CALL_TYPE_OUTGOING:
                        this.Groups[2].Add(calllogItem);
                        break;
                    case CALL_TYPE.CALL_TYPE_MISSED:
                        this.Groups[3].Add(calllogItem);
                        break;
                }
            }
        }

        public List<CallLogGroup> Groups
        {
            get
            {
                return this._groupList;
            }
        }
        public async Task<bool> ClearMissedCallRecords() //mark new missed calls as read.
        {
            try
            {
                // The device call is skipped when nothing is unread; Badges is zeroed only after
                // the device call completes, so a failure leaves the badge as it was.
                if (this.Badges > 0)
                {
                    await DlnaEngine.SelectedDevice.PhoneCallService.MarkCallLogAsRead("");
                    this.Badges = 0;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Checks the newest record on the phone against the head of All. Returns true both when
        /// nothing changed and when a new record was inserted, and false on any exception; it never
        /// yields null.
        /// </summary>
        public async Task<bool?> GetLastCallLogAsync()
        {
            bool? result;
            try
            {
                // Only one record, from offset 0, is requested, so at most the single newest call
                // is added per call.
                IList<DlnaCallLogRT> list = await DlnaEngine.SelectedDevice.PhoneCallService.GetPhoneCallLog(0, 1);
                foreach (DlnaCallLogRT current in list)
                {
                    CallLogItem calllogItem = new CallLogItem(current);
                    if (this.All.Count > 0)
                    {
                        CallLogItem calllogItem2 = this.All[0];
                        // A record counts as the same when number, type and call time all match;
                        // in that case nothing is inserted.
                        if (calllogItem2.PhoneNumber == calllogItem.PhoneNumber && calllogItem2.Type == calllogItem.Type && calllogItem2.CallTime == calllogItem.CallTime)
                        {
                            bool? result2 = new bool?(true);
                            result = result2;
                            return result;
                        }
                    }
                    // Insert raises an Add on All, so the record also lands at the end of its type
                    // group, not at its front.
                    this.All.Insert(0, calllogItem);
                }
                result = new bool?(true);
            }
            catch (Exception e)
            {
                result = new bool?(false);
            }
            return result;
        }

        /// <summary>
        /// Raised from GetListAsync's finally block after a load stopped early because
        /// IsNeedSeperateGetting was set.
        /// </summary>
        public delegate void DataSeperatGettingBegin();

        public event DlnaCallLogs.DataSeperatGettingBegin DataSeperatGettingBeginEvent;

        /// <summary>
        /// Loads records from the phone into All. With count 0 it reads page after page until a
        /// short page; a positive count reads that many records. Returns the CheckStateBeforeRead
        /// result unchanged unless it is false, true after a finished or interrupted load, and
        /// false on error or when a newer request takes over.
        /// </summary>
        public async Task<bool?> GetListAsync(int from = 0, int count = 0//this method is asynchronous
        )
        {
            // Only one list load runs at a time; the event is set again in finally.
            await this.WaitForPreviousLoad();
            bool? flag = new bool?(true);
            bool SeperateGetCountAddEvent = false;

            try
            {
                // Any non-false result, true or null, returns at once; the finally block still
                // reports completion and sets the wait event.
                flag = this.CheckStateBeforeRead(count, this.All.Count);
                if (flag != false)
                {
                    return flag;
                }
                // The ID taken here is compared with base.EnterID before each record is added;
                // once another request has taken a newer ID, this load returns false and stops
                // adding.
                int enterrequestid = base.ApplyforEnterID();
                this.IsGettingMainDataList = true;
                // A full reload from index 0 clears the list and resets the resume index to -1; a
                // paged load keeps existing items and resumes from LastSeperateGettingIndex.
                if (!this.IsNeedSeperateGetting)
                {
                    this.LastSeperateGettingIndex = -1;
                    if (from == 0)
                        this.All.Clear();
                }
                IList<DlnaCallLogRT> datalst = null;
                bool BCanNotSaveClearBuffer = false;
                int offset = from;
                // Resume path: a call with count 0 while IsNeedSeperateGetting is set continues
                // from LastSeperateGettingIndex. When no resume index was stored, it clears All
                // and starts at 0. It also clears the flag so the loop below does not stop at
                // once.
                lock (this)
                {
                    if (this.IsNeedSeperateGetting && count == 0)
                    {
                        if (this.LastSeperateGettingIndex < 0)
                        {
                            this.All.Clear();
                            this.LastSeperateGettingIndex = 0;
                        }
                        offset = this.LastSeperateGettingIndex;
                        this.IsNeedSeperateGetting = false;
                    }
                }
                // A positive count is the number of records to load; 0 loads them all.
                int i = this.RequestCn;
                // Trace with RequestCn 50 and count 120: pages of 50 at offsets 0 and 50 leave i
                // at 20, then one request of 20 at offset 100 ends the loop with 120 records.
                if (count > 0)
                {
                    i = count;
                }
                while (true)
                {
                    // A request smaller than a page is always the last one, because
                    // BCanNotSaveClearBuffer forces the break below.
                    if (i > 0 && i < this.RequestCn)
                    {
                        IList<DlnaCallLogRT> items = await DlnaEngine.SelectedDevice.PhoneCallService.GetPhoneCallLog(offset, i);
                        datalst = items;
                        BCanNotSaveClearBuffer = true;
                    }
                    else
                    {
                        IList<DlnaCallLogRT> list = await DlnaEngine.SelectedDevice.PhoneCallService.GetPhoneCallLog(offset, this.RequestCn);
                        datalst = list;
                    }
                    int IndexWhenDataRevice = offset;
                    bool seperateBreak = false;
                    foreach (DlnaCallLogRT m in datalst)
                    {
                        if (enterrequestid != base.EnterID)
                        {
                            return false;
                        }
                        IndexWhenDataRevice++;
                        // The flag can be set by other code while the load runs. The stored index
                        // is the first record not added: stopping on the third record of a load
                        // from offset 0 stores 2, after records 0 and 1 were added.
                        if (this.IsNeedSeperateGetting)
                        {
                            this.LastSeperateGettingIndex = IndexWhenDataRevice - 1;
                            SeperateGetCountAddEvent = true;
                            seperateBreak = true;
                            break;
                        }
                        CallLogItem item = new CallLogItem(m);
                        this.All.Add(item);
                    }
                    // A short page means the phone has no more records; for example, with a page
                    // size of 50, receiving 30 ends the loop. Otherwise offset advances by one
                    // page, and a positive count is lowered by it until nothing is left.
                    if (seperateBreak || (datalst.Count < this.RequestCn) || BCanNotSaveClearBuffer)
                    {
                        break;
                    }
                    offset += this.RequestCn;
                    if (count > 0)
                    {
                        i -= this.RequestCn;
                        if (i <= 0)
                            break;
                    }
                }
                flag = true;
            }
            catch (Exception e)
            {
                this.ErrorString = e.Message;
                flag = new bool?(false);
            }
            finally
            {
                // Runs on every exit, including early returns, so the next waiting load is
                // released; the early-stop event fires only after that.
                this.OnDataRequestComplete(count, flag, true);
                this._gettingDataEvent.Set();
                if (SeperateGetCountAddEvent && this.DataSeperatGettingBeginEvent != null)
                {
                    this.DataSeperatGettingBeginEvent();
                }
            }
            return flag;
        }

        /// <summary>
        /// Deletes on the phone first when the record has an ID, then removes it locally; a record
        /// without an ID is only removed from the list. If the device call throws, the record stays
        /// and false is returned.
        /// </summary>
        public async Task<bool> DeleteCallLogAsync(CallLogItem calllogItem)
        {
            bool result;
            try
            {
                if (!string.IsNullOrEmpty(calllogItem.ID))
                {
                    await DlnaEngine.SelectedDevice.PhoneCallService.deletePhoneCallLog(calllogItem.ID.ToString()).AsTask<int>();
                }
                // Removing from All also removes the record from its type group through the
                // collection handler.
                this.All.Remove(calllogItem);
                result = true;
            }
            catch (Exception e)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// An empty list returns false without touching the device. Each element is cast to
        /// CallLogItem, and removal from All happens before the device delete for each record.
        /// </summary>
        public async Task<bool> DeleteCallLogListAsync(List<object> callLogLst)
        {
            if (callLogLst.Count < 1)
            {
                return false;
            }
            try
            {
                // With batch support, all IDs are collected and sent in one call after the local
                // removals; otherwise each record is deleted on the device one at a time.
                if (DlnaEngine.SelectedDevice.PhoneCallService.HasDeletePhoneCallLogs())
                {
                    int index = 0;
                    string[] idlist = new string[callLogLst.Count];
                    foreach (var item in callLogLst)
                    {
                        idlist[index++] = (item as CallLogItem).ID.ToString();
                        this.All.Remove(item as CallLogItem);
                    }
                    DlnaEngine.SelectedDevice.PhoneCallService.deletePhoneCallLogs(idlist);
                }
                else
                {
                    foreach (var item in callLogLst)
                    {
                        this.All.Remove(item as CallLogItem);
                        DlnaEngine.SelectedDevice.PhoneCallService.deletePhoneCallLog((item as CallLogItem).ID.ToString());
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Re-reads one record from the phone and copies its values into the given item. Returns
        /// null when that same ID is already being refreshed, true after a completed read, and
        /// false on exception.
        /// </summary>
        public async Task<bool?> RefreshPhoneCallLog(CallLogItem calllogItem) //refresh phone call log from device side
        {
            bool? result = new bool?(false);
            try
            {
                if (this.IsRefreshing && this.RefreshingItemID == calllogItem.ID)
                {
                    result = null;
                }
                else
                {
                    this.IsRefreshing = true;
                    this.RefreshingItemID = calllogItem.ID;
                    DlnaCallLogRT item = await DlnaEngine.SelectedDevice.PhoneCallService.RefreshPhoneCallLog(calllogItem.ID.ToString()).AsTask<DlnaCallLogRT>();
                    // The item is updated only when the returned record carries the same ID;
                    // otherwise it is left alone, but true is still returned.
                    if (item.Id == calllogItem.ID)
                    {
                        calllogItem.RefreshAllValues(item);
                    }
                    result = new bool?(true);
                }
            }
            catch (Exception e)
            {
                result = new bool?(false);
            }
            finally
            {
                this.IsRefreshing = false;
                this.RefreshingItemID = "";
            }
            return result;
        }

        /// <summary>
        /// Repairs caller names in All after a contact change. changeFlag 1 handles an added
        /// contact (conItem), 2 detaches oldItem, and 3 replaces oldItem with conItem. Returns
        /// false for a flag below 1 or above 3, a missing contact argument, an overlapping call or
        /// an exception, and true otherwise, including when no record matched.
        /// </summary>
        public async Task<bool> UpdateLocalCallLogDataAfterContactChange(int changeFlag, ContactItem conItem = null, ContactItem oldItem = null)
        {
            try
            {
                if (changeFlag < 1 || this._isUpdating)
                {
                    return false;
                }
                this._isUpdating = true;
                List<CallLogItem> updateItems = null;
                switch (changeFlag)
                {
                    case 1: //add new, this new number may updata share person from unknow to conItem.Name, if the number is new then there is no update to local call log list
                        {
                            if (conItem == null)
                            {
                                return false;
                            }
                            // Only records with no name, or the localized "Unknown" name compared
                            // case-insensitively, are candidates. Numbers are compared with spaces
                            // removed, so "555 0100" matches "5550100".
                            updateItems = (from item in this.All
                                           where (string.IsNullOrEmpty(item.InitiatorName) || String.Equals(item.InitiatorName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase)) &&
                                               conItem.PhoneItems.FirstOrDefault((PhoneItem P) => { return P.Number.Replace(" ", "") == item.PhoneNumber.Replace(" ", ""); }) != null
                                           select item).ToList<CallLogItem>();
                            if (updateItems == null || updateItems.Count < 1) //if conItem do not match anything in local call log list then just return, do not need to refresh ui.
                            {
                                return true;
                            }
                            foreach (CallLogItem item2 in updateItems)
                            {
                                item2.InitiatorName = conItem.Name;
                                item2.PersonID = conItem.ID;
                                item2.InitiatorAvatar = conItem.Avatar;
                            }
                        }
                        break;
                    case 2:
                        {
                            if (oldItem == null)
                            {
                                return false;
                            }
                            // Matches records linked to oldItem by PersonID, or records carrying a
                            // real name with a number from oldItem, and resets them to the unknown
                            // state.
                            updateItems = (from item in this.All
                                           where (item.PersonID > 0 && item.PersonID == oldItem.ID) ||
                                               (!string.IsNullOrEmpty(item.InitiatorName) && !String.Equals(item.InitiatorName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase) &&
                                                   oldItem.PhoneItems.FirstOrDefault((PhoneItem P) => { return P.Number.Replace(" ", "") == item.PhoneNumber.Replace(" ", ""); }) != null)
                                           select item).ToList<CallLogItem>();
                            if (updateItems == null || updateItems.Count < 1) //if have nothing to update then just return, do not need to refresh ui.
                            {
                                return true;
                            }
                            foreach (CallLogItem item2 in updateItems)
                            {
                                item2.InitiatorName = ResourceLib.GetString("Unknown");
                                item2.PersonID = 0;
                                item2.InitiatorAvatar = null;
                            }
                        }
                        break;
                    case 3:
                        {
                            if (oldItem == null || conItem == null)
                            {
                                return false;
                            }
                            // First pass: records tied to oldItem are relinked to conItem if their
                            // number is still among conItem's numbers, and reset to unknown
                            // otherwise.
                            updateItems = (from item in this.All
                                           where (item.PersonID > 0 && item.PersonID == oldItem.ID) ||
                                               (!string.IsNullOrEmpty(item.InitiatorName) && !String.Equals(item.InitiatorName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase) &&
                                                   oldItem.PhoneItems.FirstOrDefault((PhoneItem P) => { return P.Number.Replace(" ", "") == item.PhoneNumber.Replace(" ", ""); }) != null)
                                           select item).ToList<CallLogItem>();
                            if (updateItems != null)
                            {
                                foreach (CallLogItem item2 in updateItems)
                                {
                                    if (conItem.PhoneItems.FirstOrDefault((PhoneItem P) => { return P.Number.Replace(" ", "") == item2.PhoneNumber.Replace(" ", ""); }) == null)
                                    {
                                        item2.InitiatorName = ResourceLib.GetString("Unknown");
                                        item2.PersonID = 0;
                                        item2.InitiatorAvatar = null;
                                    }
                                    else
                                    {
                                        item2.InitiatorName = conItem.Name;
                                        item2.PersonID = conItem.ID;
                                        item2.InitiatorAvatar = conItem.Avatar;
                                    }
                                }
                            }
                            // Second pass: records already linked to conItem's ID, or unnamed
                            // records whose number is now in conItem, get the same treatment, so
                            // numbers added in the edit pick up the name.
                            updateItems = (from item in this.All
                                           where (item.PersonID > 0 && item.PersonID == conItem.ID) ||
                                               ((string.IsNullOrEmpty(item.InitiatorName) || String.Equals(item.InitiatorName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase)) &&
                                                   conItem.PhoneItems.FirstOrDefault((PhoneItem P) => { return P.Number.Replace(" ", "") == item.PhoneNumber.Replace(" ", ""); }) != null)
                                           select item).ToList<CallLogItem>();
                            if (updateItems != null)
                            {
                                foreach (CallLogItem item2 in updateItems)
                                {
                                    if (conItem.PhoneItems.FirstOrDefault((PhoneItem P) => { return P.Number.Replace(" ", "") == item2.PhoneNumber.Replace(" ", ""); }) == null)
                                    {
                                        item2.InitiatorName = ResourceLib.GetString("Unknown");
                                        item2.PersonID = 0;
                                        item2.InitiatorAvatar = null;
                                    }
                                    else
                                    {
                                        item2.InitiatorName = conItem.Name;
                                        item2.PersonID = conItem.ID;
                                        item2.InitiatorAvatar = conItem.Avatar;
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        {
                            return false;
                        }
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLogger.Log("DlnaSMS class UpdateLocalCallLogDataAfterContactChange function got an exception = " + ex.Message);
                return false;
            }
            finally
            {
                // Cleared in finally, so the early returns inside the switch also release the
                // guard.
                this._isUpdating = false;
            }
        }

        /// <summary>
        /// Refreshes, one at a time, each loaded record whose number equals the argument exactly,
        /// with no space stripping. Null or empty input returns null. The results of the individual
        /// refreshes are not checked, so the method returns true unless an exception reaches its
        /// own catch.
        /// </summary>
        public async Task<bool?> RefreshPhoneCallLogsByNumber(string strPhoneNumer) //refresh all phonecall log entities with specific number
        {
            if (string.IsNullOrEmpty(strPhoneNumer))
            {
                return null;
            }
            try
            {
                List<CallLogItem> items = (from P in this.All
                            where P.PhoneNumber == strPhoneNumer
                            select P).ToList<CallLogItem>();
                foreach (CallLogItem item in items)
                {
                    await this.RefreshPhoneCallLog(item);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// All.Clear raises a Reset, which also empties the three type groups.
        /// </summary>
        public override void ClearInfo()
        {
            base.ClearInfo();
            this.Badges = 0;
            this.IsRefreshing = false;
            this.RefreshingItemID = "";
            this.All.Clear();
        }
    }
}
