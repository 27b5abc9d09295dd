/*
 * Keeps one shared in-memory model of the phone's SMS conversations, read through the selected
 * device's SMS service, for the app to bind to. The device's conversation and message change
 * events only set dirty flags, and the next GetMessageGroupsAsync or GetHubItemsAsync call reads
 * those flags to decide whether to fetch again. GetHubItemsAsync loads a first page into both
 * MessageGroups and HUIMessageGroups and marks that paging should go on. A later
 * GetMessageGroupsAsync resumes from LastSeperateGettingIndex and picks DefaultMessageGroup along
 * the way. The send, delete and contact-change methods edit the same MessageGroups instances in
 * place, and several of them put a conversation at index 0.
 */
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Core;

namespace CoreLib
{
    /// <summary>
    /// Only the private constructor creates instances, so every caller shares the one object
    /// exposed by TheOnly.
    /// </summary>
    public sealed class DlnaSMS : MobileQuickStartInfor
    {
        /// <summary>
        /// Created during type initialization, so the constructor runs on the first touch of the
        /// type and dereferences DlnaEngine.SelectedDevice at that moment; the device has to be set
        /// by then.
        /// </summary>
        private static readonly DlnaSMS _theOnlyOne = new DlnaSMS();

        /// <summary>
        /// Backing value for Badges; GetCountOfUnReadMessagesAsync clamps it to the range 0 to 99.
        /// </summary>
        private int _unReadMessages = 0;
        /// <summary>
        /// Never reassigned, so bindings to MessageGroups stay attached to this one collection;
        /// loads, sends and contact updates all mutate it in place.
        /// </summary>
        private ObservableCollection<SMSMessageGroup> _groups = new ObservableCollection<SMSMessageGroup>();

        /// <summary>
        /// GetMessageGroupsAsync treats a group whose UniqueId is below 1 as "no default chosen
        /// yet" and tries to pick one.
        /// </summary>
        private SMSMessageGroup _defaultMessageGroup = new SMSMessageGroup();

        /// <summary>
        /// Holds the same SMSMessageGroup instances as MessageGroups, not copies, so an edit to a
        /// group shows in both lists.
        /// </summary>
        private ObservableCollection<SMSMessageGroup> _huiSMSgroups = new ObservableCollection<SMSMessageGroup>();
        /// <summary>
        /// Subscribes once for the life of the singleton and never unsubscribes. Both handlers only
        /// flip dirty flags and fetch nothing themselves.
        /// </summary>
        private DlnaSMS()
        {
            this.quickStartType = MobileQuickStartInfor.QuickStartType.Type_Messages;
            BgImage = CoreLib.Constant.bgMsgimg;
            Image = Constant._msgimg;
            this.DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.QuickStart_type;
            DlnaEngine.SelectedDevice.SMSConversationChanged += SelectedDevice_SMSConversationChanged;
            DlnaEngine.SelectedDevice.SMSMessageChanged += SelectedDevice_SMSMessageChanged;
        }

        /// <summary>
        /// Page size for GetMessageGroupsAsync. A load that starts at 0 with no count sets it to 30
        /// for the first page, and after one full page of 30 it is reset to
        /// Constant.DataSeperateGettingPerAmount.
        /// </summary>
        public int RequestCn =CoreLib.Constant.DataSeperateGettingPerAmount;

  #region Data Seperate Getting

        
        public delegate void EventDeafultItemIsReady();
        /// <summary>
        /// Raised from GetDefaultMessageGroup when a non-null group is chosen. Having any
        /// subscriber also makes GetMessageGroupsAsync try to pick a default after each page.
        /// </summary>
        public event EventDeafultItemIsReady DefaultConversationIsReady;

        public delegate void DataSeperatGettingBegin();

        /// <summary>
        /// Raised in GetMessageGroupsAsync's finally block when a load stopped because
        /// IsNeedSeperateGetting was set while it was adding items.
        /// </summary>
        public event DataSeperatGettingBegin DataSeperatGettingBeginEvent;


 #endregion


 #region "Properties"

        public static DlnaSMS TheOnly { get { return _theOnlyOne; } }

        //data
        public override int Badges
        {
            get { return _unReadMessages; }
            set { SetProperty(ref _unReadMessages, value); }
        }

        public ObservableCollection<SMSMessageGroup> MessageGroups { get { return _groups; } }

        public SMSMessageGroup DefaultMessageGroup
        {
            get { return _defaultMessageGroup; }
            set { SetProperty(ref _defaultMessageGroup, value); }
        }

        public ObservableCollection<SMSMessageGroup> HUIMessageGroups
        {
            get { return _huiSMSgroups; }
        }

 #endregion

        /// <summary>
        /// Marks only the groups already loaded; it does not reload the list or fetch any messages.
        /// </summary>
        private void SelectedDevice_SMSMessageChanged(object args)
        {
            foreach (SMSMessageGroup item in MessageGroups)
            {
                item.IsMessagesDirty = true;
            }
        }


        /// <summary>
        /// Returns true when the badge was updated, including the case where the service was not
        /// asked, and false after an exception, which also resets the badge to 0.
        /// </summary>
        public async Task<bool> GetCountOfUnReadMessagesAsync()
        {
            try
            {
                // At or above the Android version in Constant.AndroidOsVersion4_4 the service is
                // not asked for a count, and the badge is forced to 0.
                if (DlnaEngine.SelectedDevice.CurDev.AndroidOSVersion >= Constant.AndroidOsVersion4_4)
                { 
                    Badges = 0;
                }
                else
                { 


                    int result = await DlnaEngine.SelectedDevice.SMSService.GetUnreadMessageCount();
                    // Caps the badge so it never shows more than 99: a count of 150 becomes 99,
                    // while 42 stays 42.
                    if (result > 99)
                    {
                        Badges = 99;
                    }
                    else
                    {
                        Badges = result;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // _theOnlyOne is this same instance, so this is the same as setting Badges.
                _theOnlyOne.Badges = 0;
                return false;
            }
        }




        private void SelectedDevice_SMSConversationChanged(object args)
        {
            SetConversationDataDirtyFlag();
        }

        /// <summary>
        /// Public so other code can force the next conversation load and the next hub load to go
        /// back to the device.
        /// </summary>
        public void SetConversationDataDirtyFlag()
        {
            IsDataDirty = true;
            IsHuiDataDirty = true;
        }

        /// <summary>
        /// Loads conversations page by page into MessageGroups. It returns true on success and
        /// false on failure or when a newer load supersedes it, and passes a null from
        /// CheckStateBeforeRead through unchanged. WaitForPreviousLoad and the
        /// _gettingDataEvent.Set in finally put concurrent calls one after another. A count of 0
        /// means "load everything from the resume point". A count above 0 asks for that many
        /// conversations from 0.
        /// </summary>
        public async Task<bool?> GetMessageGroupsAsync(int from = 0, int count = 0, ContactItem conItem = null, long UniqueId = 0)
        {
            await WaitForPreviousLoad();

            bool? geSuccessResult = true;
            bool bDefItemIsReady = false;
            try
            {
                // Only a false result goes on to fetch. True or null is returned straight away,
                // and a non-null result first tries to fill an unset default from the groups
                // already loaded.
                geSuccessResult = CheckStateBeforeRead(count, MessageGroups.Count);

                if (geSuccessResult != false)
                {
                    if (geSuccessResult != null && DefaultMessageGroup.UniqueId < 1)
                    {
                        GetDefaultMessageGroup(conItem, UniqueId);
                    }
                    // The return still runs the finally block, so the completion callback fires
                    // and the wait handle is set for the next caller.
                    return geSuccessResult;
                }

                IsGettingMainDataList = true;

                // Token for this load. If EnterID no longer equals it while items are being added,
                // a newer load has started, and this one returns false and leaves the list to that
                // load.
                int enterID = ApplyforEnterID();

                // No paging resume is pending, so this is a full reload: the list and the default
                // group are reset, and -1 in LastSeperateGettingIndex records that nothing is
                // loaded.
                if (!IsNeedSeperateGetting)
                {
                    LastSeperateGettingIndex = -1;

                    MessageGroups.Clear();
                    DefaultMessageGroup = new SMSMessageGroup();
                }
                IList<DlnaSMSConversationRT> groups = null;
                bool getSucceed = true;
                bool bGetByCount = false;
                int realFrom = 0;

                // Reads and clears the resume state in one step. Example: after GetHubItemsAsync
                // loaded 10 groups (index 10, flag set), a call with count 0 starts at realFrom 10
                // and keeps those 10 groups. An index below 0 clears the list and starts at 0.
                lock (this)
                {
                    if (IsNeedSeperateGetting && count == 0)
                    {
                        if (LastSeperateGettingIndex < 0)
                        {
                            MessageGroups.Clear();
                            LastSeperateGettingIndex = 0;
                        }
                        realFrom = LastSeperateGettingIndex;
                        IsNeedSeperateGetting = false;
                    }
                }
                // A load that starts at 0 with no count uses a first page of 30. Trace: 30 are
                // fetched from 0, and if all 30 come back, realFrom becomes 30 and both page sizes
                // switch to Constant.DataSeperateGettingPerAmount for the rest.
                if (realFrom == 0 && count == 0)
                {
                    RequestCn = 30;
                }

                int decRequestCn = RequestCn;
                if (count > 0)
                {
                    decRequestCn = count;
                }

                while (true)
                {
                    // A count from 1 to RequestCn - 1 makes a single request, tried up to three
                    // times, and then stops because bGetByCount is set. Any other case fetches
                    // RequestCn per page with no retry, so an exception there goes to the outer
                    // catch. If all three tries throw, groups is still null when the foreach below
                    // runs, and control ends in the outer catch with false.
                    if (decRequestCn > 0 && decRequestCn < RequestCn)
                    {
                        int retryTimes = 3;
                        while ((retryTimes--) > 0)
                        {
                            getSucceed = true;
                            try
                            {
                                groups = await DlnaEngine.SelectedDevice.SMSService.GetConversation(realFrom, count);
                            }
                            catch (Exception e)
                            {
                                // Records the latest failure and its message; a later successful
                                // try clears the loop flag but not these values.
                                ErrorString = e.Message;
                                geSuccessResult = false;
                                EventLogger.Log("GetMessageGroups need to retry and exception  =" + e.Message);
                                getSucceed = false ;
                            }
                            if (getSucceed)
                            {
                                break;
                            }
                        }
                        bGetByCount = true;
                    }
                    else
                    {
                        groups = await DlnaEngine.SelectedDevice.SMSService.GetConversation(realFrom, RequestCn);
                    }

                    // The token and IsNeedSeperateGetting are checked before each item is added,
                    // so a superseding load or a hub load that starts mid-page stops this loop at
                    // an item boundary.
                    foreach (DlnaSMSConversationRT item in groups)
                    {
                        if (enterID != EnterID)
                        {
                            return false;
                        }
                        if (IsNeedSeperateGetting)
                        {
                            // Stores the resume index, stops adding items, and leaves
                            // bDefItemIsReady set so the finally block raises
                            // DataSeperatGettingBeginEvent.
                            LastSeperateGettingIndex = realFrom - 1;
                            bDefItemIsReady = true;
                            break;
                        }
                        SMSMessageGroup msgGrp = new SMSMessageGroup(item);

                        MessageGroups.Add(msgGrp);
                    }
                    if (bDefItemIsReady)
                    {
                        break;
                    }

                    // After each page, a default is picked only when none is set yet and someone
                    // listens for DefaultConversationIsReady.
                    if ((DefaultMessageGroup.UniqueId<1)&&(DefaultConversationIsReady != null))
                    {
                        GetDefaultMessageGroup(conItem, UniqueId);
                    }

                    // A page shorter than requested means the device has no more conversations; a
                    // single counted request always ends after one pass.
                    if (groups.Count < decRequestCn || bGetByCount)
                    {
                        break;
                    }

                    realFrom = realFrom + decRequestCn;
                    if ((RequestCn == 30) && (decRequestCn == RequestCn))
                    {
                        decRequestCn = RequestCn = Constant.DataSeperateGettingPerAmount;
                    }
                }

                // geSuccessResult is still false from CheckStateBeforeRead, or from a failed try,
                // at this point, so this line is what turns a finished fetch into true.
                if (getSucceed) geSuccessResult = true;
                groups = null;
            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaSMS class GetMessageGroupsAsync function got an exception = " + e.Message);
                ErrorString = e.Message;
                geSuccessResult = false;
            }
            finally
            {
                // Runs on every exit, including the early and superseded returns, so the
                // completion callback always fires and the next waiting load is always released.
                // The paging event is raised last.
                OnDataRequestComplete(count, geSuccessResult,true);
                _gettingDataEvent.Set();
                if (bDefItemIsReady)
                {
                    if (DataSeperatGettingBeginEvent != null) DataSeperatGettingBeginEvent();
                }
            }

            return geSuccessResult;
        }


        /// <summary>
        /// Picks DefaultMessageGroup in this order: the first group when neither argument is given,
        /// the group matched to conItem when conItem is given, and otherwise the group whose
        /// UniqueId equals a positive UniqueId. It returns false on an empty list, and also when
        /// UniqueId is zero or negative with no conItem. Example: UniqueId 55 with no such group
        /// gives null, which the finally block replaces with an empty group, and no event is
        /// raised.
        /// </summary>
        private bool GetDefaultMessageGroup(ContactItem conItem = null, long UniqueId = 0)
        {
            bool bSomething = false;
            try
            {
                if (MessageGroups.Count < 1)
                {
                    return false;
                }

                if ((conItem == null) && (UniqueId == 0))
                {
                    DefaultMessageGroup = MessageGroups[0];
                    bSomething = true;
                    return bSomething;
                }

                if (conItem != null)
                {
                    try
                    {
                        DefaultMessageGroup = GetSMSMessageGroupByContact(conItem);
                        bSomething = true;
                    }
                    catch
                    {
                    }
                    return bSomething;
                }
                if (UniqueId >0 )
                {
                    try
                    {
                        DefaultMessageGroup = MessageGroups.FirstOrDefault(item => item.UniqueId == UniqueId);
                        bSomething = true;
                    }
                    catch
                    {
                    }
                    return bSomething;
                }
                return bSomething;
            }
            catch
            {
                return bSomething;
            }
            finally
            {
                // Keeps DefaultMessageGroup from ever being left null, and raises the ready event
                // only when a real, non-null group was chosen.
                if (DefaultMessageGroup == null)
                {
                    DefaultMessageGroup = new SMSMessageGroup();
                }
                else if (bSomething && (DefaultConversationIsReady != null))
                {
                    DefaultConversationIsReady();
                }
            }
        }

 #region Hub special
        /// <summary>
        /// Set by conversation-change events and cleared only when GetHubItemsAsync ends with true.
        /// </summary>
        public bool IsHuiDataDirty
        {
            get { return _isHuiDataDirty; }
            set { _isHuiDataDirty = value; ; }
        }
        /// <summary>
        /// Fills HUIMessageGroups with up to count conversations starting at from. When nothing is
        /// dirty and groups are loaded, it reuses MessageGroups. Otherwise it fetches from the
        /// device and replaces MessageGroups with that page, then sets up GetMessageGroupsAsync to
        /// continue from its end.
        /// </summary>
        public async Task<bool?> GetHubItemsAsync(int from = 0, int count = 0, bool bForceUpdate = false)
        {
            bool? qlResult = false;
            try
            {
                if (IsGettingHubItems)
                {
                    return false;
                }
                IsGettingHubItems = true;

                // Cached path with no service call. Example: count 5 with 3 groups loaded copies
                // 3, and count 0 leaves the hub list empty.
                if (!bForceUpdate)
                {
                    if (!IsHuiDataDirty)
                    {
                        if (MessageGroups.Count > 0)
                        {
                            _huiSMSgroups.Clear();
                            int c = count;
                            if (MessageGroups.Count < count)
                            {
                                c = MessageGroups.Count;
                            }
                            for (int i = 0; i < c; i++)
                            {
                                _huiSMSgroups.Add(MessageGroups[i]);
                            }
                            qlResult = true;
                            return qlResult;
                        }
                    }
                }
                ErrorString = "";
                IList<DlnaSMSConversationRT> groups = null;
                // The hub list is emptied before the fetch, so a failed or empty fetch leaves it
                // empty while MessageGroups stays as it was.
                _huiSMSgroups.Clear();

                int getRetryTimes = 3;
                bool getSucceed = true;
                // Up to three tries; after the last failure, ErrorString holds that exception's
                // message and the method returns false.
                while ((getRetryTimes--) > 0)
                {
                    getSucceed = true;
                    try
                    {
                        groups = await DlnaEngine.SelectedDevice.SMSService.GetConversation(from, count); ;
                    }
                    catch (Exception e)
                    {
                        ErrorString = e.Message;
                        qlResult = false;
                        EventLogger.Log("GetHubItemsAsync Contacts need to retry and exception  =" + e.Message);
                        getSucceed = false;
                    }
                    if (getSucceed)
                    {
                        break;
                    }
                }

                if (!getSucceed)
                {
                    return qlResult;
                }

                // An empty device result counts as success but leaves MessageGroups untouched.
                if ((groups == null) || (groups.Count < 1))
                {
                    qlResult = true;
                    return qlResult;
                }


                // MessageGroups is replaced by this page, and each new group is added to both
                // lists, so the two lists share instances.
                MessageGroups.Clear();

                foreach (DlnaSMSConversationRT item in groups)
                {
                    SMSMessageGroup msgGrp = new SMSMessageGroup(item);
                    //for hub item
                    _huiSMSgroups.Add(msgGrp);

                    MessageGroups.Add(msgGrp);
                }
                IsDataDirty = false;
                IsNeedSeperateGetting = true;//dlna protocol return too many data. could crash app. 
                // The resume index is the number of groups now loaded. Example: 8 fetched gives 8,
                // so the next GetMessageGroupsAsync with count 0 requests from 8 onward.
                LastSeperateGettingIndex = MessageGroups.Count;
                qlResult = true;
                groups = null;
            }
            catch (Exception e)
            {
                ErrorString = e.Message;
                qlResult = false;
            }
            finally
            {
                // Runs on every return. The hub dirty flag clears only on true, so a failed or
                // empty-handed load is retried on the next call.
                if (qlResult == true) { IsHuiDataDirty = false; };
                IsGettingHubItems = false;
                OnDataRequestComplete(count, qlResult);
            }

            return qlResult;
        }
  #endregion

        /// <summary>
        /// UniqueId -1 marks a group with no conversation on the device yet
        /// (SendMessageByGroupAsync replaces it with the thread id after the first send). Such a
        /// group is left as it is and still reported as success.
        /// </summary>
        public async Task<bool> FreshMessageGroupDataAsync(SMSMessageGroup group)
        {
            try
            {
                if (group.UniqueId != -1)
                {
                    DlnaSMSConversationRT temp = await DlnaEngine.SelectedDevice.SMSService.GetConversationById(group.UniqueId);
                    group.FreshMessageGroupData(temp);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> DeleteMessageGroupAsync(SMSMessageGroup group)
        {
            try
            {
                // The group leaves the local list before the device call, so it stays removed
                // locally even when the device delete throws and false is returned.
                MessageGroups.Remove(group);
                if (group.UniqueId != -1)
                {
                    await DlnaEngine.SelectedDevice.SMSService.DeleteConversation(group.UniqueId);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void RemoveAllInvalidGroup()
        {
            // Walks backwards so removing an item does not shift the indexes still to be visited.
            for (int i = MessageGroups.Count - 1; i >= 0; i--)
            {
                SMSMessageGroup temp = MessageGroups[i];
                if (temp != null)
                {
                    if (temp.UniqueId == -1)
                    {
                        MessageGroups.Remove(temp);
                    }
                }
            }
        }
        /// <summary>
        /// 根据contact来决定使用哪个SMSMessageGroup
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        public SMSMessageGroup GetSMSMessageGroupByContact(ContactItem contact)
        {
            // Returns null when nothing matches, when the list is empty, or when the lookup
            // throws; the empty catch swallows any error.
            SMSMessageGroup needMsgGrp = null;
            if (MessageGroups.Count > 0)
            {
                //因为MessageGroup存在TimeStamp的时间顺序，说明新添加的都在前面，只需要从前面找即可
                try
                {
                    // Candidates match the contact's first phone number with spaces removed, or
                    // share a positive PersonID with it. The query is lazy and runs at Count() or
                    // the foreach below.
                    IEnumerable<SMSMessageGroup> temp = MessageGroups.Where(item =>
                        (item.MessagerPhoneNumber.Replace(" ", "") == contact.PhoneItems[0].Number.Replace(" ", "")
                        || (item.PersonID > 0 && item.PersonID == contact.ID)));
                    // When the contact's ID is not in the loaded contacts, the first candidate in
                    // list order is returned. Otherwise a candidate must also pass the number test
                    // below.
                    ContactItem conItemByID = DlnaContacts.TheOnly.All.FirstOrDefault(infor => infor.ID == contact.ID);

                    //在DMS并没有返回联系人ID的情况下，一个联系人电话所产生的Msg Group可能有很多个，这个时候这些上面的查找条件可能导致Contact产生错误的Group
                    //这里的解决方法是将最晚(最新)的一个Group返回，因为Contact的phone+number的，会覆盖那个比较不同的，但时间戳最新的一个

                    if (conItemByID == null)
                    {
                        return temp.Count() > 0 ? temp.First() : null;
                    }

                    foreach (SMSMessageGroup mg in temp)
                    {
                        // A candidate passes if its number equals the contact's first number, or
                        // if every phone of the stored contact equals the group's number once
                        // spaces are removed. Example: stored phones "12 34" and "1234" against
                        // group "1234" leave no mismatches, so it matches. A stored contact with
                        // no phones lets any candidate pass.
                        if (mg.MessagerPhoneNumber.Replace(" ", "") == contact.PhoneItems[0].Number.Replace(" ", "")
                            || (conItemByID.PhoneItems.Where(pi => mg.MessagerPhoneNumber.Replace(" ", "") != pi.Number.Replace(" ", "")).Count() <= 0))
                        {
                            needMsgGrp = mg;
                            break;
                        }
                    }

                }
                catch
                {
                }
            }
            return needMsgGrp;
        }

        public SMSMessageGroup NewMessageGroup(ContactItem contact)
        {
            // Placeholder groups with UniqueId -1 are removed first, so the lookup never returns
            // one, and an earlier unsent placeholder is replaced by a fresh one.
            RemoveAllInvalidGroup();
            SMSMessageGroup msgGrp = null;
            if (MessageGroups.Count > 0)
            {
                try
                {
                    msgGrp = GetSMSMessageGroupByContact(contact);
                }
                catch
                {
                }
            }
            if (msgGrp == null)
            {
                // A new group is built from the contact's avatar, name and first phone and placed
                // first in the list.
                msgGrp = new SMSMessageGroup(contact.Avatar, contact.Name, contact.PhoneItems[0].Number);
                MessageGroups.Insert(0, msgGrp);
            }
            return msgGrp;
        }


        /// <summary>
        /// Runs synchronously despite async. Example: a group at index 3 is removed and reinserted
        /// at 0, a group at 0 is left as it is, and a group not in the list is inserted at 0.
        /// </summary>
        public async Task<bool> ChangeMessageGroupOrderToFirst(SMSMessageGroup group)
        {
            try
            {
                int index = this.MessageGroups.IndexOf(group);
                if (index != 0)
                {
                    if (index != -1)
                    {
                        this.MessageGroups.RemoveAt(index);
                    }
                    this.MessageGroups.Insert(0, group);
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaSMS class SendMessageToChangeOrder function got an exception = " + e.Message);
                return false;
            }
        }

        //使用号码来发送信息，需要QuickNewMessage用来把新收到的消息临时存起来
        public async Task<bool> SendMessageByPhoneNumberAsync(string phoneNumber, string content, SMSMessageGroup grp)
        {
            try
            {
                // The service returns the sent messages. Those whose Id is already in the group
                // are not added again, and the group's summary then comes from its last message.
                // This method does not move the group in MessageGroups.
                IList<DlnaSMSMessageRT> resultInfor = await DlnaEngine.SelectedDevice.SMSService.SendMessage(phoneNumber, content);
                if ((resultInfor != null) && (resultInfor.Count > 0))
                {
                    EventLogger.Log(string.Format("DlnaSMS class SendMessageByPhoneNumberAsync function return {0} message(s)", resultInfor.Count));
                    foreach (DlnaSMSMessageRT item in resultInfor)
                    {
                        if (grp.Messages.FirstOrDefault(mg => mg.UniqueId == item.Id) == null) 
                        { 
                            SMSMessage tempMsg = new SMSMessage(item);
                            grp.Messages.Add(tempMsg);
                        }
                    }
                    grp.MessageCount += resultInfor.Count;
                    grp.LastDate = grp.Messages[grp.Messages.Count - 1].TimeStamp;
                    grp.LastMessage = grp.Messages[grp.Messages.Count - 1].Content;
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaSMS class SendMessageByPhoneNumberAsync function got an exception = " + e.Message);
                // On failure, a local message marked IsFailedMessage, stamped with the current
                // time, is appended so the text still shows in the conversation, and the method
                // returns false.
                SMSMessage tempMsg = new SMSMessage(DateTime.Now, content)
                {
                    IsFailedMessage = true,
                    Address = phoneNumber
                };
                grp.Messages.Insert(grp.Messages.Count, tempMsg);
                grp.MessageCount += 1;
                grp.LastDate = grp.Messages[grp.Messages.Count - 1].TimeStamp;
                grp.LastMessage = grp.Messages[grp.Messages.Count - 1].Content;
                return false;
            }
        }

        //使用会话SMSMessageGroup来发送消息
        public async Task<bool> SendMessageByGroupAsync(SMSMessageGroup group, string content)
        {
            try
            {
                IList<DlnaSMSMessageRT> resultInfor = await DlnaEngine.SelectedDevice.SMSService.SendMessage(group.MessagerPhoneNumber, content);
                // A null or empty result returns false without adding a failed message, unlike the
                // exception path below.
                if (resultInfor == null || resultInfor.Count < 1)
                {
                    return false;
                }
                if (group.UniqueId == -1)
                {
                    // Taking the device thread id stops this group from being treated as a
                    // placeholder by RemoveAllInvalidGroup, FreshMessageGroupDataAsync and
                    // DeleteMessageGroupAsync.
                    group.UniqueId = resultInfor[0].ThreadId;
                }
                EventLogger.Log(string.Format("DlnaSMS class SendMessageByGroupAsync function return {0} message(s)", resultInfor.Count));
                foreach (DlnaSMSMessageRT item in resultInfor)
                {
                    if (group.Messages.FirstOrDefault(mg => mg.UniqueId == item.Id) == null)
                    {
                        SMSMessage tempMsg = new SMSMessage(item);
                        group.Messages.Add(tempMsg);
                    }
                }

                // Moves the conversation that was just used to the top of the list, as
                // ChangeMessageGroupOrderToFirst does.
                int index = MessageGroups.IndexOf(group);
                if (index != 0)
                {
                    if (index != -1)
                    {
                        MessageGroups.RemoveAt(index);
                    }
                    MessageGroups.Insert(0, group);
                }
                group.MessageCount += resultInfor.Count;
                group.LastDate = group.Messages[group.Messages.Count - 1].TimeStamp;
                group.LastMessage = group.Messages[group.Messages.Count - 1].Content;
                return true;

            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaSMS class SendMessageByGroupAsync function got an exception = " + e.Message);
                SMSMessage tempMsg = new SMSMessage(DateTime.Now, content)
                {
                    IsFailedMessage = true,
                    Address = group.MessagerPhoneNumber
                };
                group.Messages.Insert(group.Messages.Count, tempMsg);
                group.MessageCount += 1;
                group.LastDate = group.Messages[group.Messages.Count - 1].TimeStamp;
                group.LastMessage = group.Messages[group.Messages.Count - 1].Content;
                return false;
            }

        }

        //使用号码来发送信息，直接发送不需要更新界面
        public async Task<bool> SendMessageAsync(string phoneNumber, string content)
        {
            try
            {
                // The returned messages are discarded; true means only that the service call did
                // not throw.
                IList<DlnaSMSMessageRT> resultInfor = await DlnaEngine.SelectedDevice.SMSService.SendMessage(phoneNumber, content);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //更新组消息在发送了消息之后
        public async Task<bool> GroupMessagesUpdateAfterSentAsync(object args)
        {
            return true;
        }

        /// <summary>
        /// Only refreshes the unread badge. Being async void, it cannot be awaited, and
        /// GetCountOfUnReadMessagesAsync catches its own exceptions.
        /// </summary>
        public async void SMSIncomingMessage(object args, long curGrpUniqueID = 0)
        {
            await GetCountOfUnReadMessagesAsync();
        }

  #region "Functions used by Contact to modify the existanced records."

        /// <summary>
        /// Relinks conversation names, avatars and PersonIDs after a contact edit, selected by
        /// changeFlag 1, 2 or 3. Any other flag, a missing required contact, or a run already in
        /// progress returns false. Phone numbers are compared with spaces removed, and "unnamed"
        /// means an empty name or the localized Unknown string compared case-insensitively in the
        /// current culture.
        /// </summary>
        public async Task<bool> UpdateLocalSMSDataAfterContactChange(int changeFlag, ContactItem conItem = null, ContactItem oldItem = null)
        {
            try
            {
                if (_isUpdating || changeFlag < 1)
                {
                    return false;
                }
                _isUpdating = true;

                List<SMSMessageGroup> list_Grp = null;
                switch (changeFlag)
                {
                    case 1:
                        // Flag 1 gives conItem's identity to unnamed groups whose number is one of
                        // conItem's phones.
                        if (conItem == null)
                        {
                            return false;
                        }
                        list_Grp = MessageGroups.Where(item =>
                                ((string.IsNullOrEmpty(item.MessagerName) || string.Equals(item.MessagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase))
                                && (conItem.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == item.MessagerPhoneNumber.Replace(" ", "")) != null))).ToList();
                        if (list_Grp == null)
                        {
                            return true;
                        }
                        foreach (SMSMessageGroup grp in list_Grp)
                        {
                            grp.MessagerName = conItem.Name;
                            grp.PersonID = conItem.ID;
                            grp.MessagerAvatar = conItem.Avatar;
                        }
                        break;

                    case 2:
                        // Flag 2 takes groups tied to oldItem by positive ID, or named groups
                        // whose number is one of oldItem's phones. It then matches each group by
                        // number against all loaded contacts, and resets the group to Unknown when
                        // none match.
                        if (oldItem == null)
                        {
                            return false;
                        }
                        list_Grp = MessageGroups.Where(item => (((oldItem.ID > 0) && (oldItem.ID == item.PersonID))
                        || ((!string.IsNullOrEmpty(item.MessagerName)) && (!string.Equals(item.MessagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase)) &&
                        (oldItem.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == item.MessagerPhoneNumber.Replace(" ", "")) != null)))).ToList();

                        if (list_Grp == null)
                        {
                            return true;
                        }

                        foreach (SMSMessageGroup grp in list_Grp)
                        {
                            ContactItem temp = DlnaContacts.TheOnly.All.FirstOrDefault(item => (item.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == grp.MessagerPhoneNumber.Replace(" ", "")) != null));
                            if (temp != null)
                            {
                                grp.MessagerName = temp.Name;
                                grp.PersonID = temp.ID;
                                grp.MessagerAvatar = temp.Avatar;
                            }
                            else
                            {
                                grp.MessagerName = ResourceLib.GetString("Unknown");
                                grp.PersonID = 0;
                                grp.MessagerAvatar = null;
                            }
                        }
                        break;

                    case 3:
                        // Flag 3 runs two passes. Groups tied to oldItem keep conItem's identity
                        // only if conItem still has their number. Then unnamed groups that match
                        // conItem by ID or number take its identity.
                        if ((oldItem == null) || (conItem == null))
                        {
                            return false;
                        }
                        list_Grp = MessageGroups.Where(item => ((!string.IsNullOrEmpty(item.MessagerName)) && (!string.Equals(item.MessagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase))
                            && ((item.PersonID > 0 && item.PersonID == oldItem.ID) || (oldItem.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == item.MessagerPhoneNumber.Replace(" ", "")) != null))))
                            .ToList();
                        if (list_Grp != null)
                        {
                            foreach (SMSMessageGroup grp in list_Grp)
                            {
                                if (conItem.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == grp.MessagerPhoneNumber.Replace(" ", "")) == null)
                                {
                                    grp.MessagerName = ResourceLib.GetString("Unknown");
                                    grp.PersonID = 0;
                                    grp.MessagerAvatar = null;
                                }
                                else
                                {
                                    grp.MessagerName = conItem.Name;
                                    grp.PersonID = conItem.ID;
                                    grp.MessagerAvatar = conItem.Avatar;
                                }
                            }
                        }

                        // 现在来修改 那些 Name和Avatar是默认的Group
                        list_Grp = MessageGroups.Where(item => ((string.IsNullOrEmpty(item.MessagerName) || string.Equals(item.MessagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase))
                                && ((item.PersonID > 0 && item.PersonID == conItem.ID) || (conItem.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == item.MessagerPhoneNumber.Replace(" ", "")) != null))))
                            .ToList();
                        if (list_Grp != null)
                        {
                            foreach (SMSMessageGroup grp in list_Grp)
                            {
                                if (conItem.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == grp.MessagerPhoneNumber.Replace(" ", "")) == null)
                                {
                                    grp.MessagerName = ResourceLib.GetString("Unknown");
                                    grp.PersonID = 0;
                                    grp.MessagerAvatar = null;
                                }
                                else
                                {
                                    grp.MessagerName = conItem.Name;
                                    grp.PersonID = conItem.ID;
                                    grp.MessagerAvatar = conItem.Avatar;
                                }
                            }
                        }

                        break;
                    default:
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaSMS class UpdateLocalSMSDataAfterContactChange function got an exception = " + e.Message);
                return false;
            }
            finally
            {
                // Releases the guard on every exit, including the early returns.
                _isUpdating = false;
            }

        }
  #endregion

  #region "Private Functions"

        /// <summary>
        /// Adds to msgGrp the device messages that are newer than its current last message. It asks
        /// for 10 at a time when the group already has messages and stops at that last message's
        /// id; an empty group makes one request with a count of 0. Every item is inserted at the
        /// same index, which reverses them. Example: with 5 messages and a result [a, b], b lands
        /// at index 5 and a at 6, and a supplies LastMessage and LastDate.
        /// </summary>
        private async Task GetMessagesForIncomingMsgGroup(SMSMessageGroup msgGrp, SMSMessage incomingMsg)
        {
            try
            {
                long secTime = -1;
                bool bProceed = false;
                int messagePerCount = 0;
                if (msgGrp.Messages.Count > 0)//如果原来就已经存在消息，那么仅需要获取其中的少量消息来为incomingMsg提供上下文关系来排序
                {
                    secTime = msgGrp.Messages[msgGrp.Messages.Count - 1].UniqueId;
                    messagePerCount = 10;
                }

                while (!bProceed)
                {
                    IList<DlnaSMSMessageRT> result = await DlnaEngine.SelectedDevice.SMSService.GetMessage(msgGrp.UniqueId, 0, messagePerCount);
                    bool breakfirst = true;
                    int pos = msgGrp.Messages.Count;
                    for (int i = 0; i < result.Count; i++)
                    {
                        if (result[i].Id == secTime)
                        {
                            bProceed = true;
                            break;
                        }
                        SMSMessage sms = new SMSMessage(result[i]);
                        msgGrp.Messages.Insert(pos, sms);
                        msgGrp.MessageCount++;
                        if (breakfirst)
                        {
                            breakfirst = false;
                            msgGrp.LastMessage = sms.Content;
                            msgGrp.LastDate = sms.TimeStamp;
                        }
                    }
                    if (messagePerCount == 0)
                    {
                        bProceed = true;
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaSMS class GetMessagesForIncomingMsgGroup function got an exception = " + e.Message);
            }
        }

        /// <summary>
        /// Same as SMSIncomingMessage: it only refreshes the unread badge.
        /// </summary>
        public async void SMSReceivedHandler(object args)
        {
            await GetCountOfUnReadMessagesAsync();
        }
        private bool _isHuiDataDirty;
        /// <summary>
        /// Guards UpdateLocalSMSDataAfterContactChange so that a second call made while it runs
        /// returns false.
        /// </summary>
        private bool _isUpdating;

        #endregion


        /// <summary>
        /// Writes _unReadMessages directly, bypassing SetProperty. DefaultMessageGroup, the dirty
        /// flags and the paging state are left as they are.
        /// </summary>
        public override void ClearInfo()
        {
            base.ClearInfo();
            MessageGroups.Clear();
            _unReadMessages = 0;
            HUIMessageGroups.Clear();

        }

    }
}
