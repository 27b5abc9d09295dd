/*
 * Keeps an in-memory copy of the connected device's contacts, groups and accounts, and keeps the
 * views built from them in step with the device's contact service. GetHubItemsAsync loads a first
 * page and records where it stopped; GetAllAsync then resumes from that point or reloads the whole
 * list. Every change to All passes through AllItemsCollectionChanged, which updates
 * AllWithouIndex, the owning groups, SearchResult and UsedGroups. Edits, deletes and group changes
 * are sent through the proxy and mirrored locally, and contact deletes are also passed to the
 * call-log and SMS managers. TheOnly exposes one shared instance.
 */
using AppResouceLibrary;
using CoreLib;
using CoreLib.Common;
using LCService.Wcf.Contract;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace MelraNix
{
    //the main data source for mobile query
	public sealed class ContactSrcMgr : MobileQuickStartInfor
    {
        /// <summary>
        /// Created when the type is first used. The constructor is public, so other instances can
        /// still be made, and each one has its own lists.
        /// </summary>
        private static readonly ContactSrcMgr _theOnlyOne = new ContactSrcMgr();

        public ContactSrcMgr()
        {
            quickStartType = QuickStartType.Contact;
            this.DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.DisplayListUI;
            // All is the only list that is written directly. The other contact lists are filled by
            // this handler, so the subscription must stay in place for them to follow All,
            // including when All is cleared.
            _allItems.CollectionChanged += AllItemsCollectionChanged;
        }

        public delegate void DataSeperatGettingBegin();

        /// <summary>
        /// Raised from GetAllAsync's finally block when a load stopped partway because a split load
        /// was requested during it.
        /// </summary>
        public event DataSeperatGettingBegin DataSeperatGettingBeginEvent;

        #region wcf info
        /// <summary>
        /// Fetched from the shared controller on every access, so each use can see a different
        /// interface or null. The methods check it for null before calling through it.
        /// </summary>
        private ILCWcf proxy
        {
            get
            {
                return WcfController.SharedInstance.GetServiceInterface();
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// While this is false and contacts are loaded, GetHubItemsAsync rebuilds the hub list from
        /// memory and does not query the device.
        /// </summary>
        private bool _isHuiDataDirty;
        /// <summary>
        /// These two flags keep account and group loads from overlapping. A second caller gets
        /// false at once instead of waiting for the load in progress.
        /// </summary>
        private bool _isGettingAccount = false;
        private bool _isGettingGroups = false;
        /// <summary>
        /// Used together with RefreshingLookupKey so that RereshContact turns away a second refresh
        /// of the contact it is already refreshing.
        /// </summary>
        private bool IsRefreshing;
        /// <summary>
        /// Marks both the full list and the hub data as stale, so the next GetHubItemsAsync call
        /// fetches from the device.
        /// </summary>
        public void SetContactDataDirtyFlags()
        {
            IsDataDirty = true;
            IsHuiDataDirty = true;
        }

        /// <summary>
        /// GetAllAsync holds this lock for its whole run, so two full loads never interleave.
        /// GetHubItemsAsync does not take it.
        /// </summary>
        private readonly AsyncLock WaitLock = new AsyncLock(1);

        #region for singleton
        public static ContactSrcMgr TheOnly
        { get { return _theOnlyOne; } }
        #endregion

        #region properties
        /// <summary>
        /// Holds contacts and index items (IsIndexItem) in display order. Only the non-index
        /// entries are copied into the derived lists.
        /// </summary>
        private ObservableCollection<ContactItem> _allItems = new ObservableCollection<ContactItem>();
        public ObservableCollection<ContactItem> All { get { return _allItems; } }

        /// <summary>
        /// Contains no index items. It is filled only by the change handler and is also the
        /// ItemsWithoutIndex list of the first group.
        /// </summary>
        private ObservableCollection<ContactItem> _allWithouIndex = new ObservableCollection<ContactItem>();
        public ObservableCollection<ContactItem> AllWithouIndex { get { return _allWithouIndex; } }

        /// <summary>
        /// Filled outside this class. Here it only loses entries that are removed from All and
        /// follows entries that are replaced in All.
        /// </summary>
        private ObservableCollection<ContactItem> _SearchResult = new ObservableCollection<ContactItem>();
        public ObservableCollection<ContactItem> SearchResult { get { return _SearchResult; } }

        /// <summary>
        /// Each item the helper puts into All raises a collection event, and the change handler
        /// uses that event to fill the derived lists.
        /// </summary>
        private void AddToAllContactList(ContactItem contact)
        {
            CoreLib.Utils.AddContactToListWithIndex(All, contact);
        }

        //insert to all contact list at index position
        private int InsertToAllContactList(int insertPos, ContactItem contact)
        {
            // Any exception from the insert is discarded. The requested position is returned
            // whether or not the insert took place.
            try
            {
                CoreLib.Utils.InsertContactToList(All, contact, insertPos);
            }
            catch (Exception)
            {

            }
            return insertPos;
        }

        /// <summary>
        /// The Remove event this raises takes the contact out of SearchResult, AllWithouIndex and
        /// its groups.
        /// </summary>
        private void RemoveFromAllContactList(ContactItem contact)
        {
            CoreLib.Utils.RemoveContactFromListWithIndex(All, contact);
        }

        /// <summary>
        /// Holds the first page of contacts shown on the hub. It is filled only by
        /// GetHubItemsAsync.
        /// </summary>
        private ObservableCollection<ContactItem> _hubItems = new ObservableCollection<ContactItem>();
        public ObservableCollection<ContactItem> HubItems { get { return _hubItems; } }

        private void AllItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is read. ObservableCollection raises a separate
                    // event for each single Add or Insert.
                    var newOne = e.NewItems[0] as ContactItem;

                    if (newOne.IsIndexItem)
                    {
                        return;
                    }
                    AddToDerivedLists(newOne);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removeOne = e.OldItems[0] as ContactItem;
                    // Every old item is taken out of the search results, but only the first one is
                    // taken out of the derived lists below.
                    foreach (var delContact in e.OldItems)
                    {
                        if (delContact != null)
                        {
                            if (SearchResult.Contains(delContact as ContactItem))
                            {
                                SearchResult.Remove((ContactItem)delContact);
                            }
                        }
                    }

                    // Index items belong to no group, so they stop here.
                    if (removeOne.IsIndexItem)
                    {
                        return;
                    }
                    RemoveFromDerivedLists(removeOne);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    var oldOne = e.OldItems[0] as ContactItem;
                    var replaceOne = e.NewItems[0] as ContactItem;
                    // A shown search result follows the edit in place.
                    int searchPos = SearchResult.IndexOf(oldOne);
                    if (searchPos >= 0)
                    {
                        SearchResult[searchPos] = replaceOne;
                    }
                    // The old entry is removed and the new one added, rather than updated in
                    // place. Each step uses its own item's OwnerGroups, so a contact whose groups
                    // changed leaves its old groups and joins its new ones. The replacement goes
                    // to the end of AllWithouIndex.
                    if (!oldOne.IsIndexItem)
                    {
                        RemoveFromDerivedLists(oldOne);
                    }
                    if (!replaceOne.IsIndexItem)
                    {
                        AddToDerivedLists(replaceOne);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Starts at 1 because the first group, built in GetContactGroupsAsync, holds
                    // _allItems and _allWithouIndex themselves. Those lists are cleared by the
                    // reset itself and by the next line.
                    for (int index = 1; index < Groups.Count; index += 1)
                    {
                        Groups[index].Items.Clear();
                        Groups[index].ItemsWithoutIndex.Clear();
                    }
                    AllWithouIndex.Clear();
                    break;
                default:
                    break;
            }
            // Not awaited. UpdateUsedGroupsAsync contains no await, so it finishes before this
            // handler returns.
            _=UpdateUsedGroupsAsync();
        }

        /// <summary>
        /// Adds to AllWithouIndex and to every group in the contact's OwnerGroups.
        /// </summary>
        private void AddToDerivedLists(ContactItem contact)
        {
            AllWithouIndex.Add(contact);

            foreach (var group in contact.OwnerGroups)
            {
                group.AddContact(contact);
            }
        }

        private void RemoveFromDerivedLists(ContactItem contact)
        {
            AllWithouIndex.Remove(contact);

            foreach (var group in contact.OwnerGroups)
            {
                group.RemoveContact(contact);
            }
        }

        private async Task UpdateUsedGroupsAsync()
        {
            try
            {
                // Walks backwards so that removing a group does not shift entries that have not
                // been checked yet.
                for (int i = UsedGroups.Count; i > 0; --i)
                {
                    var group = UsedGroups[(i - 1)];
                    if (group.Items.Count < 1)
                    {
                        UsedGroups.Remove(group);
                    }
                }

                // Iterates over a snapshot of the non-empty groups. Groups that become used again
                // are appended, so UsedGroups can end up in a different order from Groups.
                foreach (var g in _groups.Where(p => p.Items.Count > 0).ToList())
                {
                    if (!UsedGroups.Contains(g))
                    {
                        UsedGroups.Add(g);
                    }
                }
            }
            catch { }
        }

        private ObservableCollection<ContactGroup> _groups = new ObservableCollection<ContactGroup>();
        public ObservableCollection<ContactGroup> Groups { get { return _groups; } }

        private IList<MediaCommonInformation> _accountLst = new List<MediaCommonInformation>();
        public IList<MediaCommonInformation> AccountList { get { return _accountLst; } }

        private ObservableCollection<ContactGroup> _usedGroups = new ObservableCollection<ContactGroup>();
        public ObservableCollection<ContactGroup> UsedGroups { get { return _usedGroups; } }

        /// <summary>
        /// Returns the first group with that ID, or null if none matches.
        /// </summary>
        public ContactGroup GetGroup(long groupid)
        {
            return Groups.FirstOrDefault(group => group.ID == groupid);
        }

        #endregion

        #region methods
        /// <summary>
        /// This is the expected batch size. The fetch below always asks for the whole list, so this
        /// value only feeds the loop's exit test.
        /// </summary>
        public int RequestCn = 100;
        /// <summary>
        /// Lookup key of the contact that RereshContact is working on; empty when no refresh is
        /// running.
        /// </summary>
        private string RefreshingLookupKey = "";

        /// <summary>
        /// Serialised by WaitLock. It resumes after a hub load or reloads everything, adds each
        /// fetched contact to All, and always reports through OnDataRequestComplete in the finally
        /// block.
        /// </summary>
        public async Task<bool?> GetAllAsync(int from = 0, int count = 0)
        {
            using (await WaitLock.LockAsync())
            {
                ErrorCode = (ulong)ContactDetailSearchErr.NO_ERR;
                bool? ret = true;
                bool bSeperatGettingHappens = false;
                try
                {
                    // Any result other than false from the state check is returned at once. The
                    // finally block still reports that result.
                    ret = CheckStateBeforeRead(count, _allItems.Count((item) => { return !item.IsIndexItem; }));
                    if (ret != false)
                        return ret;

                    IsGettingMainDataList = true;
                    // Stored so the loop can stop as soon as another load changes EnterID.
                    int sessionId = ApplyforEnterID();
                    // Without a pending split, this is a full reload: the resume point is reset,
                    // All is cleared, and the groups are rebuilt.
                    if (!IsNeedSeperateGetting)
                    {
                        LastSeperateGettingIndex = -1;
                        _allItems.Clear();
                        await GetContactGroupsAsync();
                    }

                    // Accounts load in the background and are not awaited.
                    _ = GetAccountsAsync();

                    IList<DlnaContactRT> _contactlist = null;
                    bool bOnlyOnce = false;
                    int indexId = 0;
                    // For example, if a hub load stored 20 contacts and set the split flag, a call
                    // with count 0 resumes at indexId 20, clears the flag and keeps the 20
                    // contacts already in All.
                    lock (this)
                    {
                        if (IsNeedSeperateGetting && count == 0)
                        {
                            if (LastSeperateGettingIndex < 0)
                            {
                                _allItems.Clear();
                                LastSeperateGettingIndex = 0;
                            }
                            indexId = LastSeperateGettingIndex;
                            IsNeedSeperateGetting = false;
                        }
                    }

                    // The finally block still reports false through OnDataRequestComplete.
                    if (proxy == null)
                    {
                        return false;
                    }

                    int iRequestCount = RequestCn;
                    if (count > 0)
                    {
                        iRequestCount = count;
                    }

                    bool bSuc = true;
                    while (true)
                    {
                        // This is set before the exit test below, so the loop body runs only once.
                        bOnlyOnce = true;

                        var curTime = DateTime.Now;
                        // The call asks for the full list. Skip drops the contacts already held,
                        // which are counted by indexId.
                        _contactlist = await proxy.RetrieveContactsByGroup(0, 0, 0, false);
                        var duration = DateTime.Now - curTime;
                        int index = indexId;
                        foreach (var contactrt in _contactlist.Skip(indexId))
                        {
                            // A newer load has started, so this one returns false and leaves All
                            // as it is.
                            if (sessionId != EnterID)
                            {
                                return false;
                            }

                            index++;
                            // If a hub load sets the flag during this run, the position of the
                            // contact not yet added is saved. For example, at indexId 20 the first
                            // contact gives index 21 and stores 20, and the event is raised in
                            // finally.
                            if (IsNeedSeperateGetting)
                            {
                                LastSeperateGettingIndex = index - 1;
                                bSeperatGettingHappens = true;
                                break;
                            }

                            var contact = new ContactItem(contactrt);
                            AddToAllContactList(contact);
                        }

                        if (bSeperatGettingHappens)
                        {
                            break;
                        }

                        if (_contactlist.Count < iRequestCount | bOnlyOnce)
                        {
                            break;
                        }

                        indexId += iRequestCount;
                        await Task.Delay(200);
                    }

                    // The first used group is the All group, and its count covers contacts only,
                    // without index items.
                    if (UsedGroups.Count > 0)
                    {
                        UsedGroups[0].Count = _allItems.Count((item) => { return !item.IsIndexItem; });
                        _ = UpdateUsedGroupsAsync();
                    }

                    if (bSuc)
                        ret = true;
                }
                catch (Exception ex)
                {
                    // The error string and code are taken from the exception, and the call returns
                    // false.
                    ErrorString = ex.Message;
                    ret = false;
                    ErrorCode = Utils.GetUpnpErrorCode(ex);
                }
                finally
                {
                    // Always reports completion, including on the early returns above. The split
                    // event fires only after that report.
                    OnDataRequestComplete(count, ret, true);
                    if (bSeperatGettingHappens && DataSeperatGettingBeginEvent != null)
                    {
                        DataSeperatGettingBeginEvent();
                    }
                }
                return ret;
            }
        }

        public bool IsHuiDataDirty
        {
            get
            {
                return _isHuiDataDirty;
            }
            set
            {
                _isHuiDataDirty = value;
            }
        }

        /// <summary>
        /// The fast path serves HubItems from memory. Otherwise it fetches `count` contacts from
        /// `from`, replaces All with them, and prepares GetAllAsync to continue after them.
        /// </summary>
        public async Task<bool?> GetHubItemsAsync(int from = 0, int count = 0, bool bForceUpdate = false)
        {
            bool? ret = false;
            try
            {
                IsGettingHubItems = true;
                // For example, with count 3 and All = [A index, Ann, Amy, B index, Bob], the loop
                // starts with a bound of 3. Each index item it meets raises the bound by one, so
                // HubItems gets Ann, Amy and Bob. If fewer contacts exist than `count`, the bound
                // starts at the number of contacts.
                if (!bForceUpdate && !IsHuiDataDirty && _allItems.Count > 0)
                {
                    {
                        _hubItems.Clear();
                        int index = count;
                        int nnnn = All.Count((item) => { return !item.IsIndexItem; });
                        if (nnnn < count)
                            index = nnnn;
                        for (int i = 0; i < index && index <= All.Count; i++)
                        {
                            var con = _allItems[i];
                            if (con.IsIndexItem)
                                index++;
                            else
                                _hubItems.Add(con);
                        }
                        ret = true;
                        return true;
                    }
                }
                HubItems.Clear();
                _ = GetAccountsAsync();
                await GetContactGroupsAsync();
                ErrorString = "";
                IList<DlnaContactRT> _contactlist = null;
                // Up to three attempts are made. A failed attempt leaves _contactlist as it was
                // and logs the exception message.
                int retry = 3;
                bool retOk = true;
                while (retry > 0)
                {
                    try
                    {
                        if (proxy == null)
                        {
                            return false;
                        }
                        _contactlist = await proxy.RetrieveContactsByGroup(0, from, count, false);
                        retOk = true;
                    }
                    catch (Exception ex)
                    {
                        ErrorString = ex.Message;
                        ret = false;
                        EventLogger.Log("GetHubItemsAsync Contacts need to retry and exception  =" + ex.Message);
                        retOk = false;
                    }
                    if (retOk)
                    {
                        break;
                    }
                    retry--;
                }

                // The caller gets true here, while the finally block sees retOk. After three
                // failed attempts, that means the completion report gets false and the hub data
                // stays marked dirty.
                if (_contactlist == null || _contactlist.Count < 1)
                {
                    ret = retOk;
                    return true;
                }

                // Clearing All raises Reset, which empties the group lists before the new page is
                // added.
                _allItems.Clear();
                foreach (var item in _contactlist)
                {
                    ContactItem c = new ContactItem(item);
                    HubItems.Add(c);
                    AddToAllContactList(c);
                }
                IsDataDirty = false;

                // GetAllAsync will resume after these contacts, so they are not fetched again. The
                // saved index counts contacts only, without index items.
                IsNeedSeperateGetting = true;
                LastSeperateGettingIndex = All.Count((item) => { return !item.IsIndexItem; });

                if (UsedGroups.Count > 0)
                {
                    UsedGroups[0].Count = _allItems.Count((item) => { return !item.IsIndexItem; });
                    _ = UpdateUsedGroupsAsync();
                }

                ret = true;
            }
            catch (Exception ex)
            {
                ErrorString = ex.Message;
                ret = false;
            }
            finally
            {
                // Only a successful fetch clears the hub-dirty flag. Failed or cancelled loads
                // leave it set for the next call.
                if (ret == true)
                {
                    IsHuiDataDirty = false;
                }

                IsGettingHubItems = false;
                OnDataRequestComplete(count, ret, false);
            }
            return ret;
        }
        #region get account and groups
        /// <summary>
        /// Rebuilds AccountList from the device. The list is emptied before the fetch, so it stays
        /// empty if the fetch fails.
        /// </summary>
        public async Task<bool> GetAccountsAsync()
        {
            if (_isGettingAccount)
            {
                return false;
            }
            _isGettingAccount = true;
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                _accountLst.Clear();
                IList<DlnaAccountRT> accounts = await proxy.RetrieveAccounts(0, 0);
                foreach (DlnaAccountRT account in accounts)
                {
                    MediaCommonInformation mci = new MediaCommonInformation();
                    mci.Name = account.AccountName;
                    // An unnamed account is shown under the localised "Local" title.
                    mci.Title = string.IsNullOrEmpty(account.AccountName) ? ResourceLib.GetString("Local") : account.AccountName;
                    mci.Description = account.AccountType;
                    mci.IsFile = account.IsMailAvailable;
                    _accountLst.Add(mci);
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                _isGettingAccount = false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds Groups and UsedGroups. The All group comes first, followed by the device's
        /// groups in the order the device returns them.
        /// </summary>
        public async Task<bool> GetContactGroupsAsync()
        {
            if (_isGettingGroups)
            {
                return false;
            }
            _isGettingGroups = true;
            try
            {
                // Both lists are cleared and the All group added before the proxy check, so the
                // All group is present even when the proxy is null.
                _groups.Clear();
                _usedGroups.Clear();
                // This group's lists are the main lists themselves, so it follows All without help
                // from the change handler.
                var firstGroup = new ContactGroup() { Title = ResourceLib.GetString("CallLogsAll"), Items = _allItems, ItemsWithoutIndex = _allWithouIndex };
                _groups.Add(firstGroup);
                _usedGroups.Add(firstGroup);

                if (proxy == null)
                {
                    return false;
                }
                IList<DlnaContactGroupRT> _grouplist = await proxy.RetrieveContactGroups(0, 0);
                // Device groups are added to UsedGroups even when empty. The next
                // UpdateUsedGroupsAsync run removes the empty ones.
                foreach (var item in _grouplist)
                {
                    ContactGroup g = new ContactGroup(item);
                    _groups.Add(g);
                    _usedGroups.Add(g);
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                _isGettingGroups = false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// _allItems is cleared before _groups, so the Reset handler can still empty each group's
        /// lists while Groups holds them.
        /// </summary>
        public override void ClearInfo()
        {
            base.ClearInfo();
            _allItems.Clear();
            _groups.Clear();
            HubItems.Clear();
        }

        /// <summary>
        /// Creates the contact on the device and inserts the copy the device returns at the
        /// position the device reports. Any failure gives null.
        /// </summary>
        public async Task<ContactItem> NewContactAsync(ContactItem contact)
        {
            try
            {
                if (proxy == null)
                {
                    return null;
                }
                DlnaContactWrapperRT dcwrt = await proxy.CreateContact(contact.ToDlnaContactRT());
                ContactItem newCon = new ContactItem(dcwrt.contact);
                // The device position is converted to a list index inside InsertByPosition.
                int insertPos = await InsertByPosition(newCon, (int)dcwrt.position);
                return newCon;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the success code from dlna_error_codes_t, or -1 on a null proxy or any
        /// exception.
        /// </summary>
        public async Task<int> UpdateContactAsync(ContactItem oldContact, ContactItem NewContact)
        {
            try
            {
                if (proxy == null)
                {
                    return -1;
                }
                // The device record is addressed by the old contact's Id.
                int errornum = await proxy.UpdateContact(oldContact.ToDlnaContactRT().Id, NewContact.ToDlnaContactRT());
                var tempOldContactRT = await GetContactRuntimeAsync(oldContact);
                if (tempOldContactRT == null)
                {
                    EventLogger.Log("UpdateContactAsync, fail to get Contact when call GetContactByLookupKey");
                }
                // The device's stored copy is read back and used in place of the caller's object,
                // so All shows what the device actually saved.
                ContactItem NewContactRT = new ContactItem(tempOldContactRT);

                {
                    CoreLib.Utils.SetIndexTag(All, NewContactRT);
                    NewContact.Name = NewContactRT.Name;
                    // Setting the slot raises Replace, which moves the contact between groups and
                    // updates a shown search result. If no entry has the old key, IndexOf returns
                    // -1, the indexer throws, and the method returns -1.
                    var tempContact = All.FirstOrDefault(item => { return (item.Key == oldContact.Key); });
                    All[All.IndexOf(tempContact)] = NewContactRT;
                }
                return (int)dlna_error_codes_t.SUCCESS;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// The contact is removed locally first. The device delete is started but not awaited, so a
        /// device failure is not seen here.
        /// </summary>
        public async Task<bool> DeleteContactAsync(ContactItem contact)
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                // The clone is taken before removal so the call-log and SMS managers get a
                // snapshot of the deleted contact.
                ContactItem con = contact.Clone();
                RemoveFromAllContactList(contact);

                _ = proxy.DeleteContact(contact.Key);

                CallLogsSrcMgr.TheOnly.UpdateLocalCallLogDataAfterContactChange(2, null, con);
                SMSMgr.TheOnly.UpdateLocalSMSDataAfterContactChange(2, null, con);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty list returns false at once. Each entry is cast to ContactItem.
        /// </summary>
        public async Task<bool> DeleteContactListAsync(List<object> contactLst)
        {
            if (contactLst.Count < 1)
            {
                return false;
            }
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                // When the device supports batch deletes, all IDs go out in one call. Otherwise
                // each contact is deleted by its lookup key, one call per contact.
                if (await proxy.HasDeleteContacts())
                {
                    int i = 0;
                    string[] strArr = new string[contactLst.Count];
                    foreach (var tempContact in contactLst)
                    {
                        ContactItem con = (tempContact as ContactItem).Clone();
                        // The batch call uses the numeric ID, whereas the single delete below uses
                        // the key.
                        strArr[i++] = (tempContact as ContactItem).ID.ToString();
                        RemoveFromAllContactList(tempContact as ContactItem);

                        CallLogsSrcMgr.TheOnly.UpdateLocalCallLogDataAfterContactChange(2, null, con);
                        SMSMgr.TheOnly.UpdateLocalSMSDataAfterContactChange(2, null, con);
                    }
                    _ = proxy.DeleteContacts(strArr);
                }
                else
                {
                    foreach (var tempContact in contactLst)
                    {
                        ContactItem con = (tempContact as ContactItem).Clone();
                        RemoveFromAllContactList(tempContact as ContactItem);

                        _ = proxy.DeleteContact((tempContact as ContactItem).Key);

                        CallLogsSrcMgr.TheOnly.UpdateLocalCallLogDataAfterContactChange(2, null, con);
                        SMSMgr.TheOnly.UpdateLocalSMSDataAfterContactChange(2, null, con);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The device position is one-based. For example, position 5 inserts at index 4 and returns
        /// 4. Positions 0 and 1 return 0.
        /// </summary>
        private async Task<int> InsertByPosition(ContactItem contact, int insertPos)
        {
            insertPos = InsertToAllContactList(insertPos - 1, contact);
            if (insertPos < 1)
            {
                return 0;
            }

            // If the position is beyond the end of All plus one, the local data is marked dirty so
            // the next load fetches it again, and the method returns the position minus one.
            if (insertPos > _allItems.Count + 1)
            {
                SetContactDataDirtyFlags();
                return insertPos - 1;
            }
            return insertPos;
        }

        /// <summary>
        /// Looks up the contact by lookup key first and falls back to its ID. The Id of -1 marks
        /// that nothing has been found yet. Exceptions from either lookup are discarded.
        /// </summary>
        public async Task<DlnaContactRT> GetContactRuntimeAsync(ContactItem contact)
        {
            var contactRT = new DlnaContactRT() { Id = -1 };
            try
            {
                contactRT = await proxy.RetrieveContactByLookupKey(contact.Key);
            }
            catch (Exception)
            {
            }

            try
            {
                // The ID lookup runs only when the key lookup found nothing and the contact has a
                // positive ID.
                if (contactRT.Id < 0 && contact.ID > 0)
                {
                    contactRT = await proxy.RetrieveContactByContactId(contact.ID);
                }
            }
            catch (Exception)
            {
            }
            return contactRT;
        }

        /// <summary>
        /// Returns false for a missing key or a failure, null when the same key is already being
        /// refreshed, and true once the device values have been copied into the contact.
        /// </summary>
        public async Task<bool?> RereshContact(ContactItem contact)
        {
            try
            {
                if (string.IsNullOrEmpty(contact.Key))
                {
                    return false;
                }

                // Only a second refresh of the same key is turned away. A different key proceeds
                // and replaces RefreshingLookupKey.
                if (IsRefreshing && RefreshingLookupKey == contact.Key)
                {
                    return null;
                }

                IsRefreshing = true;
                RefreshingLookupKey = contact.Key;

                if (proxy == null)
                {
                    return false;
                }
                var tempContactRT = await GetContactRuntimeAsync(contact);
                contact.RefreshAllValues(tempContactRT);

                return true;
            }
            catch (Exception ex)
            {
                // On failure the contact is reset from its own values.
                var tempContactRT = contact.ToDlnaContactRT();
                contact.RefreshAllValues(tempContactRT);

                // Any error other than this connection message is treated as the contact being
                // gone from the device. It is removed from All and its ID set to -1.
                if (ex.Message != "Could not connect to device")
                {
                    if (_allItems.Contains(contact))
                    {
                        RemoveFromAllContactList(contact);
                        contact.ID = -1;
                    }
                }
                return false;
            }
            finally
            {
                IsRefreshing = false;
                RefreshingLookupKey = "";
            }
        }

        /// <summary>
        /// Looks up the contact by the call log's phone number. Returns null on a null proxy or any
        /// exception.
        /// </summary>
        public async Task<ContactItem> GetContactByCallLogInfor(CallLogItem callLogItem)
        {
            try
            {
                if (proxy == null)
                {
                    return null;
                }
                var dlna = await proxy.RetrieveContactByPhoneNumber(callLogItem.PhoneNumber);
                return new ContactItem(dlna);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public async Task<ContactItem> GetContactInfoByContactId(long id)
        {
            try
            {
                if (proxy == null)
                {
                    return null;
                }

                var dlna = await proxy.RetrieveContactByContactId(id);
                return new ContactItem(dlna);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Copies the device record for the number into conItem. A null item or an empty number
        /// returns false without a call to the device.
        /// </summary>
        public async Task<bool> RefreshContactByPhoneNumber(ContactItem conItem, string phoneNumber)
        {
            if (conItem == null || string.IsNullOrEmpty(phoneNumber))
            {
                return false;
            }

            try
            {
                if (proxy == null)
                {
                    return false;
                }

                var dlna = await proxy.RetrieveContactByPhoneNumber(phoneNumber);
                conItem.RefreshAllValues(dlna);

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public async Task<bool> NewGroupAsync(string groupTitle)
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                int i = await proxy.CreateContactGroup(groupTitle);
                // The reply carries no ID, so the group is taken from the device's list: the one
                // with this title that is not held here yet.
                var groupRT = (await proxy.RetrieveContactGroups(0, 0)).LastOrDefault(g => g.Title == groupTitle && GetGroup(g.GroupId) == null);
                // The new group is added to Groups only. It appears in UsedGroups only once it has
                // contacts and UpdateUsedGroupsAsync runs.
                _groups.Add(groupRT != null ? new ContactGroup(groupRT) : new ContactGroup() { Title = groupTitle });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the group's current title to the device and changes nothing locally.
        /// </summary>
        public async Task<bool> UpdateGroupAsync(ContactGroup group)
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                int i = await proxy.UpdateContactGroup(group.ID, group.Title);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renames the group on the device, then renames the cached group with that ID if it is
        /// held here.
        /// </summary>
        public async Task<bool> UpdateGroupAsync(long groupId, string groupTitle)
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                int i = await proxy.UpdateContactGroup(groupId, groupTitle);

                ContactGroup group = GetGroup(groupId);
                if (group != null)
                {
                    group.Title = groupTitle;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the group from Groups only after the device call succeeds. UsedGroups is not
        /// changed here.
        /// </summary>
        public async Task<bool> DeleteGroupAsync(ContactGroup group)
        {
            try
            {
                if (proxy == null)
                {
                    return false;
                }
                int i = await proxy.DeleteContactGroup(group.ID);
                _groups.Remove(group);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
    #endregion
}
