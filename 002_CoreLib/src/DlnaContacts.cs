/*
 * Keeps the app's local copy of a connected device's contacts, contact groups and accounts in one
 * shared instance, and passes edits on to the device's contact service. All holds contacts mixed
 * with index items. A CollectionChanged handler copies each non-index contact into AllWithouIndex
 * and into its owner groups, then re-syncs UsedGroups. GetHubItemsAsync loads a first page for the
 * hub and sets IsNeedSeperateGetting along with the number of contacts loaded, so a later
 * GetAllAsync with count 0 resumes paging from there. Setting that flag while GetAllAsync is
 * running makes it stop and raise DataSeperatGettingBeginEvent. Contact add, update and delete
 * calls go to the device and patch All in place, while the device's SMSContactChanged event only
 * marks the data dirty for the next load.
 */
namespace CoreLib
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Windows.UI.Xaml.Media;
	using CoreLib.Common;
	using System.Threading.Tasks;
	using Gallaria.DLNAWinRT;
	using AppResouceLibrary;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;

	public sealed class DlnaContacts : MobileQuickStartInfor
	{
		#region Private Variables
		/// <summary>
		/// The single instance, built at type initialization; the private constructor leaves
		/// TheOnly as the only way to reach it.
		/// </summary>
		static readonly DlnaContacts _theOnlyOne = new DlnaContacts();
		/// <summary>
		/// Marks the cached hub page as stale. SetContactDataDirtyFlags sets it together with
		/// IsDataDirty, and it is cleared only when GetHubItemsAsync ends with reVal true.
		/// </summary>
		private bool _isHuiDataDirty = false;
		/// <summary>
		/// Holds contacts mixed with index items (IsIndexItem). Positions from the device count
		/// only contacts, so InsertToAllContactList converts them.
		/// </summary>
		private ObservableCollection<ContactItem> _allItems = new ObservableCollection<ContactItem>();
		/// <summary>
		/// Kept in step with All by AllItemsCollectionChanged and never filled directly.
		/// </summary>
		private ObservableCollection<ContactItem> _allWithouIndex = new ObservableCollection<ContactItem>();
		private ObservableCollection<ContactItem> _hubItems = new ObservableCollection<ContactItem>();
		/// <summary>
		/// Index 0 is the "All" group built in GetContactGroupsAsync, whose Items and
		/// ItemsWithoutIndex are All and AllWithouIndex themselves.
		/// </summary>
		private ObservableCollection<ContactGroup> _groups = new ObservableCollection<ContactGroup>();
		private IList<MediaCommonInformation> _accountLst = new List<MediaCommonInformation>();
		/// <summary>
		/// UpdateUsedGroupsAsync maintains this list by appending, so its order can differ from
		/// Groups.
		/// </summary>
		private ObservableCollection<ContactGroup> _usedGroups = new ObservableCollection<ContactGroup>();
		/// <summary>
		/// Together with RefreshingLookupKey, lets RereshContact return null for a second refresh
		/// of the same key while the first is still awaiting.
		/// </summary>
		private bool IsRefreshing;
		private string RefreshingLookupKey = "";
		#endregion Private Variables
        
        /// <summary>
        /// Page size for GetAllAsync. A count above zero but below this value switches GetAllAsync
        /// to a single retried request.
        /// </summary>
        public int RequestCn = Constant.DataSeperateGettingPerAmount;
        /// <summary>
        /// Re-entry guards: a call that arrives while the previous one is still awaiting returns
        /// false at once.
        /// </summary>
        private bool _isGettingAccount = false;
        private bool _isGettingGroups = false;

		private DlnaContacts()
		{
			quickStartType = MobileQuickStartInfor.QuickStartType.Type_Contacts;
			BgImage = Constant.bgcontactimg;
			Image = Constant._contactimg;
			DisplayUIType = BindableBase.eDisplayUIType.Contacts_type;
			// Subscribed before any load, so every later change to All reaches the mirror list and
			// the groups.
			All.CollectionChanged += new NotifyCollectionChangedEventHandler(AllItemsCollectionChanged);
			// A change on the device is not applied here; it only marks both caches stale.
			DlnaEngine.SelectedDevice.SMSContactChanged += SelectedDevice_SMSContactChanged;
		}

		void SelectedDevice_SMSContactChanged(object args)
		{
			SetContactDataDirtyFlags();
		}

		public void SetContactDataDirtyFlags()
		{
			IsDataDirty = true;
			IsHuiDataDirty = true;
		}

		public static DlnaContacts TheOnly
		{
			get { return _theOnlyOne; }
		}

		public ObservableCollection<ContactItem> All
		{
			get { return _allItems; }
		}

		public ObservableCollection<ContactItem> AllWithouIndex
		{
			get { return _allWithouIndex; }
		}

		private void AddToAllContactList(ContactItem contact)
		{
			Utils.AddContactToListWithIndex(All, contact);
		}

		/// <summary>
		/// Turns a contact-only position into an index in All by walking the contacts and placing
		/// the new one right after the insertPos-th. Example: with All = [A-index, Alice, Amy,
		/// B-index, Bob], insertPos 2 reaches Amy at index 2, so the insert goes to index 3.
		/// Positions 0 and 1 both land after the first contact. A position past the last contact
		/// matches nothing and is passed on unchanged. Exceptions are swallowed and the computed
		/// value is still returned.
		/// </summary>
		private int InsertToAllContactList(int insertPos, ContactItem contact)
		{
			try
			{
				int contactCnt = 0;
				foreach (var item in All)
				{
					if (!item.IsIndexItem)
					{
						contactCnt++;
						if (contactCnt >= insertPos)
						{
							insertPos = All.IndexOf(item) + 1;
							break;
						}
					}
				}

				Utils.InsertContactToList(All, contact, insertPos);
			}
			catch (Exception)
			{
			}

			return insertPos;
		}

		private void RemoveFromAllContactList(ContactItem contact)
		{
			Utils.RemoveContactFromListWithIndex(All, contact);
		}

		public ObservableCollection<ContactItem> HubItems
		{
			get { return _hubItems; }
		}

		/// <summary>
		/// Add and Remove read only the first entry of NewItems or OldItems. For an index item the
		/// early return also skips the UsedGroups pass.
		/// </summary>
		void AllItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					{
						var contact = e.NewItems[0] as ContactItem;
                        if (contact.IsIndexItem)
                        {
                            return;
                        }

						AllWithouIndex.Add(contact);
						foreach (var group in contact.OwnerGroups)
						{
							group.AddContact(contact);
						}
						break;
					}
				case NotifyCollectionChangedAction.Remove:
					{
						var contact = e.OldItems[0] as ContactItem;
                        if (contact.IsIndexItem)
                        {
                            return;
                        }

						AllWithouIndex.Remove(contact);
						foreach (var group in contact.OwnerGroups)
						{
							group.RemoveContact(contact);
						}
						break;
					}
				// Groups[0] is skipped because its Items is All itself, which is already empty on
				// Reset.
				case NotifyCollectionChangedAction.Reset:
					for (int i = 1; i < Groups.Count; i++)
					{
						Groups[i].Items.Clear();
						Groups[i].ItemsWithoutIndex.Clear();
					}

					AllWithouIndex.Clear();
					break;
			}

			// Not awaited. The method contains no await, so it runs to completion before this
			// handler returns.
			UpdateUsedGroupsAsync();
		}

		/// <summary>
		/// First drops groups that have no items, walking backward so that removals don't shift
		/// entries still to be checked. Then it appends every group that has items and is missing.
		/// Exceptions are swallowed.
		/// </summary>
		private async Task UpdateUsedGroupsAsync()
		{
			try
			{
				//UsedGroups have to be in the UI thread createed.
				//We don't do that due to performance issues. So we modify the list by ourself

				for (var i = UsedGroups.Count; i > 0; i--)
				{
					var group = UsedGroups[i - 1];
					if (group.Items.Count < 1)
					{
						UsedGroups.Remove(group);
					}
				}

				foreach (var group in Groups.Where(p => p.Items.Count > 0).ToList())
				{
					if (!UsedGroups.Contains(group))
					{
						UsedGroups.Add(group);
					}
				}
			}
			catch
			{
			}
		}

		#region Groups
		public ObservableCollection<ContactGroup> Groups
		{
			get { return _groups; }
		}

		public IList<MediaCommonInformation> AccountList { get { return _accountLst; } }

		public ObservableCollection<ContactGroup> UsedGroups
		{
			get { return _usedGroups; }
		}

		/// <summary>
		/// Returns null when no group has this ID; NewGroupAsync relies on that to find groups not
		/// yet held.
		/// </summary>
		public ContactGroup GetGroup(long groupid)
		{
			return Groups.FirstOrDefault(group => group.ID == groupid);
		}
		#endregion

		#region Get
		/// <summary>
		/// Raised at the end of GetAllAsync when its paging loop stopped because
		/// IsNeedSeperateGetting was set during the run.
		/// </summary>
		public delegate void DataSeperatGettingBegin();
		public event DataSeperatGettingBegin DataSeperatGettingBeginEvent;

		/// <summary>
		/// Get All Contacts
		/// </summary>
		/// <param name="from">the index of the first contact to get</param>
		/// <param name="count">the total amount we need to get</param>
		/// <returns></returns>
		public async Task<bool?> GetAllAsync(int from = 0, int count = 0)
		{
            await WaitForPreviousLoad();

			bool? reVal = true;
			bool isNeedSendDataSeperatGettingBeginEvent = false;

			try
			{
				// A result other than false (true or null) means no device read is needed and is
				// returned as is. The finally block still runs and reports completion.
				reVal = CheckStateBeforeRead(count, All.Count(item => !item.IsIndexItem));
				if (reVal != false)
				{
					return reVal;
				}

				IsGettingMainDataList = true;
				// Token for this load. If EnterID changes while contacts are being added, the loop
				// returns false.
				int enterTabIndex = ApplyforEnterID();

				// With no resume pending this is a full reload: All and the group lists are
				// rebuilt before paging starts at 0.
				if (!IsNeedSeperateGetting)
				{
					//this lastSeperateGettingIndex = -1 is very important, used in getContactTask canceled
					LastSeperateGettingIndex = -1;
					All.Clear();
					await GetContactGroupsAsync();
				}

				// Not awaited, so accounts load alongside the contacts.
				this.GetAccountsAsync();

				IList<DlnaContactRT> lst = null;
				var hasRetry = false;

				int getIndex = 0;
				lock (this)
				{
					// Resume path, taken only when count is 0. It continues from
					// LastSeperateGettingIndex, clearing All first if that index is still -1. It
					// also lowers the flag, so that setting it again during the loop can be
					// detected as an interruption.
					if (IsNeedSeperateGetting && count == 0)
					{
						//count == 0 are only invoked by thread, others are invoked by user
						if (LastSeperateGettingIndex < 0)
						{
							All.Clear();
							LastSeperateGettingIndex = 0;
						}
						getIndex = LastSeperateGettingIndex;
						IsNeedSeperateGetting = false;
					}
				}

				int getCount = RequestCn;
				if (count > 0)
				{
					getCount = count;
				}

				bool hasSuccessed = true;

                do
				{
					// True only when 0 < count < RequestCn, so count equals getCount here. This
					// single request is tried up to three times, and hasRetry ends the outer loop
					// after it.
					if (getCount > 0 && getCount < RequestCn)
					{
                        int temCount = 3;
                        do 
                        {
                            try
                            {
                                lst = await DlnaEngine.SelectedDevice.ContactService.GetContactByGroup(0, getIndex, count, false);
                                hasSuccessed = true;
                            }
                            catch (Exception ex)
                            {
                                ErrorString = ex.Message;
                                reVal = false;
                                EventLogger.Log("GetAllasync Contacts need to retry and exception  =" + ex.Message);
                                hasSuccessed = false;
                            }
                            temCount--;
                        } while (!hasSuccessed && temCount > 0);
						
						// If all three attempts throw, lst is still null, so the foreach below
						// throws into the outer catch and the result is false.
						hasRetry = true;
					}
					else
					{
                        var sendStar = System.DateTime.Now;
						// A full page. An exception here is not retried and goes to the outer
						// catch.
						lst = await DlnaEngine.SelectedDevice.ContactService.GetContactByGroup(0, getIndex, RequestCn, false);
						var t = System.DateTime.Now - sendStar;
					}

					int contactIndex = getIndex;
					foreach (var contact in lst)
					{
						if (enterTabIndex == EnterID)
						{
							contactIndex++;
							// Another caller set the flag mid-run, so the current contact is not
							// added and its index is saved for the next resumed run. Example: with
							// getIndex 100, the third contact raises contactIndex to 103. Contacts
							// 100 and 101 are added and LastSeperateGettingIndex becomes 102.
							if (IsNeedSeperateGetting)
							{
								//IsNeedSeperateGetting has changed, we should quit
								LastSeperateGettingIndex = contactIndex - 1;
								isNeedSendDataSeperatGettingBeginEvent = true;
								break;
							}
							else
							{
								ContactItem newContact = new ContactItem(contact);
								AddToAllContactList(newContact);
							}
						}
						else
						{
							reVal = false;
							return reVal;
						}
					}

					// A full page means more may follow, and a short page ends paging. Example:
					// with RequestCn 50 and 120 contacts, pages start at 0, 50 and 100, and the
					// 20-item page stops the loop.
					if (lst.Count >= getCount && !hasRetry)
					{
						getIndex += getCount;
					}
					else
					{
						break;
					}

				} while (!isNeedSendDataSeperatGettingBeginEvent);

				if (UsedGroups.Count > 0)
				{
					// The first used group gets the number of real contacts, leaving index items
					// out.
					UsedGroups[0].Count = All.Count(item => !item.IsIndexItem);
					UpdateUsedGroupsAsync();
				}

				// hasSuccessed is lowered only by a failing retry attempt, so a full-page run that
				// reaches here reports true.
				if (hasSuccessed)
					reVal = true;
			}
			catch (Exception ex)
			{
				ErrorString = ex.Message;
				reVal = false;
			}
			finally
			{
				// Runs on every exit from the try, including the early return after
				// CheckStateBeforeRead and the abort when EnterID changes.
				OnDataRequestComplete(count, reVal, true);
                _gettingDataEvent.Set();

				if (isNeedSendDataSeperatGettingBeginEvent && DataSeperatGettingBeginEvent != null)
				{
					DataSeperatGettingBeginEvent();
				}
			}

			return reVal;
		}

		public bool IsHuiDataDirty
		{
			get { return _isHuiDataDirty; }
			set { _isHuiDataDirty = value; }
		}
		/// <summary>
		/// Get contacts for the Hub.
		/// </summary>
		/// <param name="count"></param>
		/// <param name="refresh">the index of the first contact to get</param>
		/// <returns></returns>
		public async Task<bool?> GetHubItemsAsync(int from = 0, int count = 0, bool bForceUpdate = false)
		{
			bool? reVal = false;

			try
			{
				IsGettingHubItems = true;

				// Cached path: the hub page is rebuilt from All without a device call.
				if (!bForceUpdate && !IsHuiDataDirty && All.Count > 0)
				{
					//To display "no contact" screen, it's better to clear the this datas. 
					_hubItems.Clear();
					int totalDisplayItemCnt = count;
					int contactCnt = All.Count(item => !item.IsIndexItem);
					if (contactCnt < count)
					{
						totalDisplayItemCnt = contactCnt;
					}

					// Index items don't count toward the page, so each one seen raises the bound
					// by one, and the second condition stops once the bound passes All.Count.
					// Example: count 3 and All = [A-index, Alice, Amy, B-index, Bob] give a bound
					// of 3, raised to 4 and then 5, so the hub gets Alice, Amy and Bob. With count
					// 0 the hub stays empty.
					for (int i = 0; i < totalDisplayItemCnt && totalDisplayItemCnt <= All.Count; i++)
					{
						var contact = All[i];
						if (contact.IsIndexItem)
						{
							totalDisplayItemCnt++;
						}
						else
						{
							_hubItems.Add(contact);
						}
					}

					reVal = true;
					return true;
				}
				else
				{
                    HubItems.Clear();

					this.GetAccountsAsync();
					await GetContactGroupsAsync();
				}

				ErrorString = "";

				IList<DlnaContactRT> lst = null;
    
                // Up to three attempts, and a success breaks out. After three failures, lst is
                // still null.
                int reTryCnt = 3;
                do 
                {
                    try
                    {
                        lst = await DlnaEngine.SelectedDevice.ContactService.GetContactByGroup(0, from, count, false);
                        break;
                    }
                    catch (Exception ex)
                    {
                        ErrorString = ex.Message;
                        reVal = false;
                        EventLogger.Log("GetHubItemsAsync Contacts need to retry and exception  =" + ex.Message);
                    }

                    reTryCnt--;

                } while (reTryCnt > 0);
                

				// This true is not stored in reVal, so the finally block still sees false:
				// IsHuiDataDirty stays set and OnDataRequestComplete receives false.
				if (lst == null || lst.Count < 1) return true;

                // Replaces All with this first page only. The Reset empties the mirror list and
                // the group item lists before the new contacts are copied back in.
                All.Clear();
                foreach (var contact in lst)
                {
                    var newContact = new ContactItem(contact);
                    HubItems.Add(newContact);
                    AddToAllContactList(newContact);
                }

				//to revert the value
                IsDataDirty = false;
				
				// Hands the rest of the load to GetAllAsync. A later call with count 0 resumes
				// after these contacts, and a GetAllAsync already inside its loop stops at its
				// next contact.
				IsNeedSeperateGetting = true;
                LastSeperateGettingIndex = All.Count(item => !item.IsIndexItem);				
				if (UsedGroups.Count > 0)
				{
					UsedGroups[0].Count = All.Count(item => !item.IsIndexItem);
					UpdateUsedGroupsAsync();
				}
				reVal = true;
			}
			catch (Exception ex)
			{
				ErrorString = ex.Message;
				reVal = false;
			}
			finally
			{
				if (reVal == true)
				{
					IsHuiDataDirty = false;
				}

				IsGettingHubItems = false;

				OnDataRequestComplete(count, reVal, false);
			}

			return reVal;
		}

		/// <summary>
		/// Get Contact Accounts that avaible, e.g. jawbone, arm, etc.
		/// </summary>
		/// <returns></returns>
		public async Task<bool> GetAccountsAsync()
		{
			if (_isGettingAccount) return false;

			_isGettingAccount = true;

			try
			{
				// Cleared before the device call, so after a failure the list stays empty.
				_accountLst.Clear();

				var lst = await DlnaEngine.SelectedDevice.ContactService.GetAllAccount(0, 0);
				foreach (var contact in lst)
				{
					var account = new MediaCommonInformation();

					account.Name = contact.AccountName;
					// An account with no name is shown under the localized "Local" title, while
					// Name keeps the empty value.
					account.Title = string.IsNullOrEmpty(contact.AccountName) ? ResourceLib.GetString("Local") : contact.AccountName;
					account.Description = contact.AccountType;
					account.IsFile = contact.IsMailAvailable;

					_accountLst.Add(account);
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
		/// Get Contact Groups
		/// </summary>
		/// <returns></returns>
		public async Task<bool> GetContactGroupsAsync()
		{
			if (_isGettingGroups) return false;

			_isGettingGroups = true;

			try
			{
				// Both lists are emptied first. If the device call fails, only the "All" group is
				// left in them.
				Groups.Clear();
				UsedGroups.Clear();

				var group = new ContactGroup();
				group.Title = ResourceLib.GetString("CallLogsAll");
				// Sharing these collections makes the group follow every change to All without
				// copying. Device groups are filled through each contact's OwnerGroups as contacts
				// arrive.
				group.Items = All;
				group.ItemsWithoutIndex = AllWithouIndex;
				Groups.Add(group);
				UsedGroups.Add(group);  //We should always show "ALL" group on group select
				var lst = await DlnaEngine.SelectedDevice.ContactService.GetContactGroup(0, 0);
				foreach (var contact in lst)
				{
					var wingroup = new ContactGroup(contact);
					Groups.Add(wingroup);
					UsedGroups.Add(wingroup);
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

		#endregion Get
        
		#region Read
		#endregion Read

		#region ClearInfo
		public override void ClearInfo()
		{
			base.ClearInfo();

			// Clearing All raises Reset while Groups still holds its groups, so every group's
			// items are emptied. The UsedGroups pass that follows then drops each emptied group.
			All.Clear();
			Groups.Clear();
			HubItems.Clear();
		}
		#endregion ClearInfo

		#region New Contact
		public async Task<ContactItem> NewContactAsync(ContactItem contact)
		{
			try
			{
				// The device replies with the stored contact and a position. The local item is
				// built from that reply, not from the argument, and any failure returns null.
				var contactWrapper = await DlnaEngine.SelectedDevice.ContactService.AddContact(contact.ToDlnaContactRT());
				var newContact = new ContactItem(contactWrapper.contact);

				var insertPos = await InsertByPosition(newContact, (int)contactWrapper.position);

				return newContact;
			}
			catch
			{
				return null;
			}
		}
		#endregion New Contact

		#region Update Contact
		/// <summary>
		/// Update contact and get error string when failed.
		/// </summary>
		/// <param name="oldContact"></param>
		/// <param name="NewContact"></param>
		/// <returns>insert position. There is 3 kinds of value: 0 is error. -1 means no place insert this contact, if there is no temInsertPos =-1</returns>
		public async Task<int> UpdateContactAsync(ContactItem oldContact, ContactItem NewContact)
		{
			try
			{
				int insertPos = 0;
				insertPos = await DlnaEngine.SelectedDevice.ContactService.UpdateContact(oldContact.ToDlnaContactRT(), NewContact.ToDlnaContactRT());

				// Reads the updated contact back by the old lookup key. The item with that key is
				// removed from All before the fresh copy is inserted at the position the device
				// returned, so All keeps one entry for it.
				var firstItemRt = await DlnaEngine.SelectedDevice.ContactService.GetContactByLookupKey(oldContact.Key);

				if (firstItemRt == null)
				{
					EventLogger.Log("UpdateContactAsync, fail to get Contact when call GetContactByLookupKey");
				}

				var firstItem = new ContactItem(firstItemRt);
				var previusItem = All.FirstOrDefault(item => item.Key == oldContact.Key);
				if (previusItem != null && All.Contains(previusItem))
				{
					//remove the prevous update item from the collection
					RemoveFromAllContactList(previusItem);
				}

				int temInsertPos = await InsertByPosition(firstItem, insertPos);

				return temInsertPos;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Insert contact to the dest position.
		/// </summary>
		/// <param name="contact"></param>
		/// <param name="insertPos"> position to insert in the all collcetion</param>
		/// <returns></returns>
		private async Task<int> InsertByPosition(ContactItem contact, int insertPos)
		{
			// Subtracts one before converting, so device position 3 places the contact after the
			// second contact in All. A result below 1 returns 0. A result more than one past
			// All.Count means the position lay beyond the loaded contacts: both dirty flags are
			// set and the value minus one is returned.
			insertPos = InsertToAllContactList(insertPos - 1, contact);

			if (insertPos < 1) return 0;

			if (insertPos > All.Count + 1)
			{
				SetContactDataDirtyFlags();
				return insertPos - 1;
			}

			return insertPos;
		}
		#endregion Update Contact
        
        #region Delete Contact
		/// <summary>
		/// Delete a contact
		/// </summary>
		/// <param name="contact"></param>
		/// <returns></returns>
		public async Task<bool> DeleteContactAsync(ContactItem contact)
		{
			try
			{
				// The clone keeps the contact's data for the call-log and SMS updates after it
				// leaves All.
				var saveContact = contact.Clone();

				// Local removal comes before the device call, so a throw from that call returns
				// false with the contact already gone from All.
				RemoveFromAllContactList(contact);
				DlnaEngine.SelectedDevice.ContactService.DeleteContact(contact.Key);
                DlnaCallLogs.TheOnly.UpdateLocalCallLogDataAfterContactChange(CallLogs.DeleteContact, null, saveContact);
                DlnaSMS.TheOnly.UpdateLocalSMSDataAfterContactChange(CallLogs.DeleteContact, null, saveContact);           
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

        public async Task<bool> DeleteContactListAsync(List<object> contactLst)
        {
            if (contactLst.Count < 1)
            {
                return false;
            }

            try
            {
                // With batch support, each contact is removed locally first, and one
                // DeleteContacts call then takes every ID as a string. The other path deletes by
                // lookup Key, one contact at a time.
                if (DlnaEngine.SelectedDevice.ContactService.HasDeleteContacts())
                { 
                    int i = 0;
                    string[] keys = new string[contactLst.Count];
                    foreach (object obj in contactLst)
                    {
                        // Entries are cast with as. An entry that is not a ContactItem throws into
                        // the catch, and earlier entries stay removed.
                        ContactItem saveContact = (obj as ContactItem).Clone();
                        keys[i++] = (obj as ContactItem).ID.ToString();
                        RemoveFromAllContactList(obj as ContactItem);
                        DlnaCallLogs.TheOnly.UpdateLocalCallLogDataAfterContactChange(CallLogs.DeleteContact, null, saveContact);
                        DlnaSMS.TheOnly.UpdateLocalSMSDataAfterContactChange(CallLogs.DeleteContact, null, saveContact);
                    }

                    DlnaEngine.SelectedDevice.ContactService.DeleteContacts(keys);
                }
                else 
                {
                    // For OP1, remove and save the cache files twice will cause an error "the final cache cannot be saved because" on the last cache saving.

                    foreach (object obj in contactLst)
                    {
                        ContactItem saveContact = (obj as ContactItem).Clone();
                        RemoveFromAllContactList(obj as ContactItem);
                        DlnaEngine.SelectedDevice.ContactService.DeleteContact((obj as ContactItem).Key);
                        DlnaCallLogs.TheOnly.UpdateLocalCallLogDataAfterContactChange(CallLogs.DeleteContact, null, saveContact);
                        DlnaSMS.TheOnly.UpdateLocalSMSDataAfterContactChange(CallLogs.DeleteContact, null, saveContact);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

		#endregion Delete Contact
        
        #region Contact Reload
        public async Task<bool?> RereshContact(ContactItem contact) 
        {
            try
            {
                if (String.IsNullOrEmpty(contact.Key))
                {
                    return false;
                }

                // Same key already refreshing: null signals a skipped duplicate rather than a
                // failure.
                if (IsRefreshing && RefreshingLookupKey == contact.Key)
                {
                    return null;
                }

                IsRefreshing = true;
                RefreshingLookupKey = contact.Key;

                var refreshResult = await DlnaEngine.SelectedDevice.ContactService.GetContactByLookupKey(contact.Key);

                contact.RefreshAllValues(refreshResult);

                return true;
            }
            catch (Exception ex)
            {
                var dataInContent = contact.ToDlnaContactRT();
                contact.RefreshAllValues(dataInContent);

                // Any error other than this exact message is taken to mean the contact is gone
                // from the device. It then leaves All and its ID becomes -1.
                if (ex.Message != "Could not connect to device")
                {
                    if (All.Contains(contact))
                    {
                        RemoveFromAllContactList(contact);
                        contact.ID = -1;
                    }
                }

                return false;
            }

            finally
            {
                // Runs on every exit from the try, including both early returns. A duplicate call
                // that returned null therefore also clears these fields while the first refresh is
                // still awaiting.
                IsRefreshing = false;
                RefreshingLookupKey = "";
            }
        }
       #endregion
        
        #region contact Match
		/// <summary>
		/// Get contact related to the Calllog.
		/// </summary>
		/// <param name="callLogItem"></param>
		/// <returns>Contact related to the callLog</returns>
		public async Task<ContactItem> GetContactByCallLogInfor(CallLogItem callLogItem)
		{
			try
			{
				// Any failure falls through to the null return.
				var itemRT = await DlnaEngine.SelectedDevice.ContactService.GetContactByPhoneNumber(callLogItem.PhoneNumber);

				return new ContactItem(itemRT);
			}
			catch
			{
			}

			return null;
		}

		public async Task<ContactItem> GetContactInfoByContactId(long id)
		{
			try
			{
				var contactRT = await DlnaEngine.SelectedDevice.ContactService.GetContactByContactId(id);

				return new ContactItem(contactRT);
			}
			catch
			{
				return null;
			}
		}

		public async Task<bool> RefreshContactByPhoneNumber(ContactItem conItem, string phoneNumber)
		{
			if (conItem == null || string.IsNullOrEmpty(phoneNumber))
			{
				return false;
			}

			try
			{
				var itemRT = await DlnaEngine.SelectedDevice.ContactService.GetContactByPhoneNumber(phoneNumber);

				// Updates conItem in place instead of returning a new item.
				conItem.RefreshAllValues(itemRT);

				return true;
			}
			catch
			{ }

			return false;
		}

		#endregion contact Match

		#region Group Operations
		public async Task<bool> NewGroupAsync(string groupTitle)
		{
			try
			{
				int position = await DlnaEngine.SelectedDevice.ContactService.AddGroup(groupTitle);
				// The device's reply carries no ID, so the group is taken from the device's list:
				// the one with this title that is not held here yet.
				var groupRT = (await DlnaEngine.SelectedDevice.ContactService.GetContactGroup(0, 0)).LastOrDefault(g => g.Title == groupTitle && GetGroup(g.GroupId) == null);
				// If no matching group is found, a blank ContactGroup gets only the title.
				var group = groupRT != null ? new ContactGroup(groupRT) : new ContactGroup();
				group.Title = groupTitle;

				// The new group is added only to Groups, not UsedGroups.
				Groups.Add(group);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		public async Task<bool> UpdateGroupAsync(ContactGroup group)
		{
			try
			{
				// Sends the group's current ID and Title and changes nothing locally, so the
				// object must already carry the new title.
				await DlnaEngine.SelectedDevice.ContactService.UpdateGroup(group.ID, group.Title);
			}
			catch
			{
				return false;
			}

			return true;
		}

		public async Task<bool> UpdateGroupAsync(long groupId, string groupTitle)
		{
			try
			{
				// The device call comes first, so if it throws, the local title is left unchanged.
				await DlnaEngine.SelectedDevice.ContactService.UpdateGroup(groupId, groupTitle);
				var group = GetGroup(groupId);
				if (group != null)
				{
					group.Title = groupTitle;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		public async Task<bool> DeleteGroupAsync(ContactGroup group)
		{
			try
			{
				// The group leaves Groups only after the device call succeeds; UsedGroups is not
				// touched here.
				await DlnaEngine.SelectedDevice.ContactService.DeleteGroup(group.ID);
				Groups.Remove(group);
			}
			catch
			{
				return false;
			}

			return true;
		}

		#endregion Group Operations
	}



}
