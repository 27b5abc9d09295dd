using AppResouceLibrary;
using CoreLib;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using LCService.Wcf.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace MelraNix
{
    /// <summary>
    /// Singleton source for the phone's text-message conversations, read and sent through the
    /// service's WCF contract, as ContactSrcMgr and CallLogsSrcMgr are for contacts and calls.
    /// </summary>
    public sealed class SMSMgr : MobileQuickStartInfor
    {
        /// <summary>
        /// Created with the class, so TheOnly always returns this same instance.
        /// </summary>
        private static readonly SMSMgr _theOnlyOne = new SMSMgr();

        /// <summary>
        /// Only GetMessageGroupsAsync takes this lock, so two list reads never clear and fill
        /// MessageGroups at the same time.
        /// </summary>
        private readonly AsyncLock WaitLock = new AsyncLock(1);

        private ObservableCollection<SMSMessageGroup> _groups = new ObservableCollection<SMSMessageGroup>();

        private bool _isUpdating;

        /// <summary>
        /// Read again on every access. It may be null when there is no service, and it can change
        /// between two uses in one method.
        /// </summary>
        private ILCWcf proxy
        {
            get { return WcfController.SharedInstance.GetServiceInterface(); }
        }

        /// <summary>
        /// Number of conversations asked for per request.
        /// </summary>
        public int RequestCn = Constant.DataSeperateGettingPerAmount;

        public delegate void SentMessageAdded(DlnaSMSMessageRT msgSent);
        /// <summary>
        /// The phone reports a message as sent.
        /// </summary>
        public event SentMessageAdded SentMsgAdded;

        public delegate void PartMessageGroupsGot(bool isLoaded);
        /// <summary>
        /// Raised after each batch of conversations, with true once the whole list is read.
        /// </summary>
        public event PartMessageGroupsGot GotPartMessageGroups;

        public static SMSMgr TheOnly
        {
            get { return _theOnlyOne; }
        }

        public ObservableCollection<SMSMessageGroup> MessageGroups
        {
            get { return _groups; }
        }

        /// <summary>
        /// Once the flag is set, the next GetMessageGroupsAsync reads the list again instead of
        /// returning early.
        /// </summary>
        public void SetConversationDataDirtyFlag()
        {
            IsDataDirty = true;
        }

        /// <summary>
        /// Reads the conversation list. Null without the service, false on failure or when the phone
        /// has no cellular support (ErrorCode tells), true when the list is read.
        /// </summary>
        public async Task<bool?> GetMessageGroupsAsync()
        {
            using (await WaitLock.LockAsync())
            {
                // Cleared first so a code left by an earlier call is not reported for this one.
                ErrorCode = 0;
                // Null until the list is read, so the early returns leave the read state as it is.
                bool? ret = null;
                try
                {
                    if (proxy == null)
                    {
                        return null;
                    }
                    IsSupportFeature = Utils.IsSupportCellar();
                    if (IsSupportFeature == false)
                    {
                        // The list is emptied and marked dirty so a later call with cellular
                        // support reads it afresh.
                        MessageGroups.Clear();
                        IsDataDirty = true;
                        ErrorCode = Constant.BACK_ERROR_NOTSUPPORTCELLAR;
                        return false;
                    }

                    // True when the list is already read and not dirty.
                    ret = CheckStateBeforeRead(0, MessageGroups.Count);
                    // This passes on both true (already read) and null; only false goes on to
                    // read.
                    if (ret != false)
                    {
                        return ret;
                    }

                    // Each item checks that EnterID still equals this id. Once it differs, the
                    // loop stops with false and the list stays partly filled.
                    int sessionId = ApplyforEnterID();
                    IsGettingMainDataList = true;
                    // Emptied before paging because each batch is appended.
                    MessageGroups.Clear();
                    int indexId = 0;
                    while (true)
                    {
                        // Example: with RequestCn 50 and 120 conversations, pages start at 0, 50
                        // and 100. The third page returns 20, which ends the loop, so
                        // GotPartMessageGroups(false) is raised twice. With exactly 100
                        // conversations, the page at 100 is empty and ends the loop.
                        IList<DlnaSMSConversationRT> list = await proxy.GetConversation(indexId, RequestCn);
                        foreach (DlnaSMSConversationRT item in list)
                        {
                            // Checked per item, so a read that no longer holds EnterID stops in
                            // the middle of a batch.
                            if (sessionId != EnterID)
                            {
                                return false;
                            }
                            MessageGroups.Add(new SMSMessageGroup(item));
                        }
                        if (list.Count < RequestCn)
                        {
                            break;
                        }
                        // Raised only after full batches; the last, short batch is reported by the
                        // true event below.
                        GotPartMessageGroups?.Invoke(false);
                        indexId += RequestCn;
                    }
                    ret = true;
                }
                catch (Exception e)
                {
                    EventLogger.Log("SMSMgr class GetMessageGroupsAsync function got an exception = " + e.Message);
                    ErrorString = e.Message;
                    ret = false;
                }
                finally
                {
                    // Runs on every return. It gets the ret variable, not the returned value: null
                    // when the proxy is missing or cellular is unsupported, and false when the
                    // read is dropped at the EnterID check.
                    OnDataRequestComplete(0, ret, true);
                }
                if (ret == true)
                {
                    // Not raised when the list was already read and the method returned early.
                    GotPartMessageGroups?.Invoke(true);
                }
                return ret;
            }
        }

        public async Task<bool> FreshMessageGroupDataAsync(SMSMessageGroup group)
        {
            try
            {
                // A group with UniqueId -1 is not on the phone yet, so it is skipped and still
                // counts as success. Any exception, including a null group or proxy, gives false.
                if (group.UniqueId != -1)
                {
                    DlnaSMSConversationRT temp = await proxy.GetConversationById(group.UniqueId);
                    group.FreshMessageGroupData(temp);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads the messages and the header of the conversation shown.
        /// </summary>
        public async void SyncMessages(SMSMessageGroup group)
        {
            if (group == null)
            {
                return;
            }
            // Messages are loaded before the header is refreshed from the phone.
            await group.GetMessagesAsync(0, 0, true);
            await FreshMessageGroupDataAsync(group);
        }

        /// <summary>
        /// Removes the groups not yet sent to (UniqueId -1).
        /// </summary>
        public void RemoveAllInvalidGroup()
        {
            // Walking backwards keeps the indexes still to be visited valid after a removal.
            for (int i = MessageGroups.Count - 1; i >= 0; i--)
            {
                SMSMessageGroup temp = MessageGroups[i];
                if (temp != null && temp.UniqueId == -1)
                {
                    MessageGroups.Remove(temp);
                }
            }
        }

        /// <summary>
        /// The conversation of the contact's first number or id; null when none is loaded.
        /// </summary>
        public SMSMessageGroup GetSMSMessageGroupByContact(ContactItem contact)
        {
            SMSMessageGroup needMsgGrp = null;
            if (MessageGroups.Count > 0)
            {
                try
                {
                    // Where is deferred: the lambdas run inside the try, at Count() or foreach. If
                    // a lambda throws, for example on an empty PhoneItems, the method returns
                    // null. Spaces are removed from both numbers, so "12 34" matches "1234".
                    IEnumerable<SMSMessageGroup> temp = MessageGroups.Where(item =>
                        (item.MessagerPhoneNumber.Replace(" ", "") == contact.PhoneItems[0].Number.Replace(" ", "")
                        || (item.PersonID > 0 && item.PersonID == contact.ID)));
                    ContactItem conItemByID = ContactSrcMgr.TheOnly.All.FirstOrDefault(infor => infor.ID == contact.ID);

                    // Without the contact in the list, the newest matching group is taken.
                    if (conItemByID == null)
                    {
                        return temp.Count() > 0 ? temp.First() : null;
                    }

                    foreach (SMSMessageGroup mg in temp)
                    {
                        // The second test holds only when none of the stored contact's numbers
                        // differs from the group's number. This includes a stored contact with no
                        // numbers.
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
            // Null when there are no groups, nothing matches, or a lookup throws.
            return needMsgGrp;
        }

        /// <summary>
        /// The contact's conversation, or a new one (UniqueId -1) put first in the list.
        /// </summary>
        public SMSMessageGroup NewMessageGroup(ContactItem contact)
        {
            // Unsent placeholders are removed first, so at most one group with UniqueId -1 exists
            // after this call.
            RemoveAllInvalidGroup();
            SMSMessageGroup msgGrp = GetSMSMessageGroupByContact(contact);
            if (msgGrp == null)
            {
                // Requires at least one phone item. This call is outside any try.
                msgGrp = new SMSMessageGroup(contact.Avatar, contact.Name, contact.PhoneItems[0].Number);
                MessageGroups.Insert(0, msgGrp);
            }
            return msgGrp;
        }

        public async Task<bool> ChangeMessageGroupOrderToFirst(SMSMessageGroup group)
        {
            try
            {
                int index = MessageGroups.IndexOf(group);
                // A group not in the list (index -1) is inserted at the top. A group already first
                // is left alone. False comes only from an exception.
                if (index != 0)
                {
                    if (index != -1)
                    {
                        MessageGroups.RemoveAt(index);
                    }
                    MessageGroups.Insert(0, group);
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("SMSMgr class ChangeMessageGroupOrderToFirst function got an exception = " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the messages the phone returns; on failure a failed copy is shown for resending.
        /// </summary>
        public async Task<bool> SendMessageByPhoneNumberAsync(string phoneNumber, string content, SMSMessageGroup grp)
        {
            try
            {
                IList<DlnaSMSMessageRT> resultInfor = await proxy.SendMessage(phoneNumber, content);
                if ((resultInfor != null) && (resultInfor.Count > 0))
                {
                    foreach (DlnaSMSMessageRT item in resultInfor)
                    {
                        // Ids already present are skipped, since the sent-message event may have
                        // added the same message first.
                        if (grp.Messages.FirstOrDefault(mg => mg.UniqueId == item.Id) == null)
                        {
                            grp.Messages.Add(new SMSMessage(item));
                        }
                    }
                    // Counts every returned item, including those skipped as already present. The
                    // group keeps its place in the list.
                    grp.MessageCount += resultInfor.Count;
                    grp.LastDate = grp.Messages[grp.Messages.Count - 1].TimeStamp;
                    grp.LastMessage = grp.Messages[grp.Messages.Count - 1].Content;
                }
                // A null or empty result still returns true and adds no failed copy.
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("SMSMgr class SendMessageByPhoneNumberAsync function got an exception = " + e.Message);
                AddFailedMessage(grp, phoneNumber, content);
                return false;
            }
        }

        /// <summary>
        /// Sends to the group's number; a new group takes the thread id of the sent message.
        /// </summary>
        public async Task<bool> SendMessageByGroupAsync(SMSMessageGroup group, string content)
        {
            try
            {
                IList<DlnaSMSMessageRT> resultInfor = await proxy.SendMessage(group.MessagerPhoneNumber, content);
                // An empty result gives false with no failed copy; only an exception adds one.
                if (resultInfor == null || resultInfor.Count < 1)
                {
                    return false;
                }
                if (group.UniqueId == -1)
                {
                    // Taking the thread id makes this group findable by later sent and incoming
                    // events, and RemoveAllInvalidGroup no longer removes it.
                    group.UniqueId = resultInfor[0].ThreadId;
                }
                foreach (DlnaSMSMessageRT item in resultInfor)
                {
                    if (group.Messages.FirstOrDefault(mg => mg.UniqueId == item.Id) == null)
                    {
                        group.Messages.Add(new SMSMessage(item));
                    }
                }
                await ChangeMessageGroupOrderToFirst(group);
                group.MessageCount += resultInfor.Count;
                group.LastDate = group.Messages[group.Messages.Count - 1].TimeStamp;
                group.LastMessage = group.Messages[group.Messages.Count - 1].Content;
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("SMSMgr class SendMessageByGroupAsync function got an exception = " + e.Message);
                AddFailedMessage(group, group.MessagerPhoneNumber, content);
                return false;
            }
        }

        private void AddFailedMessage(SMSMessageGroup group, string phoneNumber, string content)
        {
            // The failed copy has no phone id; its time is the local clock at failure.
            SMSMessage tempMsg = new SMSMessage(DateTime.Now, content)
            {
                IsFailedMessage = true,
                Address = phoneNumber
            };
            group.Messages.Add(tempMsg);
            group.MessageCount += 1;
            group.LastDate = tempMsg.TimeStamp;
            group.LastMessage = tempMsg.Content;
        }

        /// <summary>
        /// The phone reports a sent message (session event 201): the listeners drop their local copy
        /// and the message joins its conversation.
        /// </summary>
        public async Task<bool> GroupMessagesUpdateAfterSentAsync(object eventArgs)
        {
            if (!(eventArgs is DlnaSMSMessageRT))
            {
                return false;
            }
            DlnaSMSMessageRT msg = (DlnaSMSMessageRT)eventArgs;
            // Raised before the group lookup, so listeners hear of it even when no group is loaded
            // for the thread.
            SentMsgAdded?.Invoke(msg);
            SMSMessageGroup group = MessageGroups.FirstOrDefault(item => item.UniqueId == msg.ThreadId);
            if (group == null)
            {
                return false;
            }
            // Added only when the group's messages are loaded; otherwise only the header changes.
            // Ids already present are skipped.
            if (group.Messages.Count > 0 && group.Messages.FirstOrDefault(mg => mg.UniqueId == msg.Id) == null)
            {
                group.Messages.Add(new SMSMessage(msg));
            }
            group.LastMessage = msg.Body;
            group.LastDate = msg.Date.ToLocalTime();
            return true;
        }

        /// <summary>
        /// A received message (session event 200): it joins its loaded conversation, which moves to
        /// the top; an unknown conversation is read from the phone.
        /// </summary>
        public async void SMSIncomingMessage(DlnaSMSMessageRT msg, long curGrpUniqueId)
        {
            try
            {
                SMSMessageGroup group = MessageGroups.FirstOrDefault(item => item.UniqueId == msg.ThreadId);
                if (group == null)
                {
                    // A group read from the phone gets no message added, because its header comes
                    // from the phone. It joins MessageGroups when ChangeMessageGroupOrderToFirst
                    // inserts it.
                    group = new SMSMessageGroup(await proxy.GetConversationById(msg.ThreadId));
                }
                else if (group.Messages.Count > 0 && group.Messages.FirstOrDefault(mg => mg.UniqueId == msg.Id) == null)
                {
                    group.Messages.Add(new SMSMessage(msg));
                }
                // The conversation shown is read at once.
                if (group.UniqueId == curGrpUniqueId)
                {
                    await group.SetUnreadMessagesAsReadAsync();
                }
                await ChangeMessageGroupOrderToFirst(group);
            }
            catch (Exception e)
            {
                EventLogger.Log("SMSMgr class SMSIncomingMessage function got an exception = " + e.Message);
            }
        }

        /// <summary>
        /// The caller does not wait for this call. Failures, including a null proxy, are only
        /// logged.
        /// </summary>
        public async void SendTypedSessionEvent(int type)
        {
            try
            {
                await proxy.SendTypedSessionEvent(type);
            }
            catch (Exception e)
            {
                EventLogger.Log("SMSMgr class SendTypedSessionEvent function got an exception = " + e.Message);
            }
        }

        #region "Functions used by Contact to modify the existanced records."

        private static bool IsUnknownName(SMSMessageGroup item)
        {
            // An empty name and the localized "Unknown" (case-insensitive, current culture) count
            // alike.
            return string.IsNullOrEmpty(item.MessagerName) || string.Equals(item.MessagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool HasNumber(ContactItem contact, SMSMessageGroup item)
        {
            // Numbers are compared with spaces removed. A null contact throws.
            return contact.PhoneItems.FirstOrDefault(P => P.Number.Replace(" ", "") == item.MessagerPhoneNumber.Replace(" ", "")) != null;
        }

        private static void SetContact(SMSMessageGroup grp, ContactItem contact)
        {
            // A null contact resets the group to the localized "Unknown" name, PersonID 0 and no
            // avatar.
            grp.MessagerName = contact == null ? ResourceLib.GetString("Unknown") : contact.Name;
            grp.PersonID = contact == null ? 0 : contact.ID;
            grp.MessagerAvatar = contact == null ? null : contact.Avatar;
        }

        /// <summary>
        /// Names the conversations after a contact was added, deleted or edited
        /// (Constant.CONTACT_UPDATE_FLAG_*).
        /// </summary>
        public async Task<bool> UpdateLocalSMSDataAfterContactChange(int changeFlag, ContactItem conItem = null, ContactItem oldItem = null)
        {
            try
            {
                // A call made while another is running returns false instead of waiting. Flags
                // below 1 are rejected.
                if (_isUpdating || changeFlag < 1)
                {
                    return false;
                }
                _isUpdating = true;

                switch (changeFlag)
                {
                    case Constant.CONTACT_UPDATE_FLAG_ADD:
                        if (conItem == null)
                        {
                            return false;
                        }
                        // ToList fixes the set before any name changes, because SetContact changes
                        // what IsUnknownName returns.
                        foreach (SMSMessageGroup grp in MessageGroups.Where(item => IsUnknownName(item) && HasNumber(conItem, item)).ToList())
                        {
                            SetContact(grp, conItem);
                        }
                        break;

                    case Constant.CONTACT_UPDATE_FLAG_DELETE:
                        if (oldItem == null)
                        {
                            return false;
                        }
                        // This matches groups linked by the deleted contact's ID, and named groups
                        // that share one of its numbers.
                        foreach (SMSMessageGroup grp in MessageGroups.Where(item => ((oldItem.ID > 0) && (oldItem.ID == item.PersonID))
                            || (!IsUnknownName(item) && HasNumber(oldItem, item))).ToList())
                        {
                            // Another contact with the number names the conversation instead.
                            SetContact(grp, ContactSrcMgr.TheOnly.All.FirstOrDefault(item => HasNumber(item, grp)));
                        }
                        break;

                    case Constant.CONTACT_UPDATE_FLAG_EDIT:
                        if ((oldItem == null) || (conItem == null))
                        {
                            return false;
                        }
                        // A group of the old contact keeps a name only if the edited contact still
                        // has its number; otherwise it becomes Unknown.
                        foreach (SMSMessageGroup grp in MessageGroups.Where(item => !IsUnknownName(item)
                            && ((item.PersonID > 0 && item.PersonID == oldItem.ID) || HasNumber(oldItem, item))).ToList())
                        {
                            SetContact(grp, HasNumber(conItem, grp) ? conItem : null);
                        }
                        // The conversations still without a name take the edited contact's.
                        foreach (SMSMessageGroup grp in MessageGroups.Where(item => IsUnknownName(item)
                            && ((item.PersonID > 0 && item.PersonID == conItem.ID) || HasNumber(conItem, item))).ToList())
                        {
                            // A group matched only by PersonID, without the number, is set to
                            // Unknown.
                            SetContact(grp, HasNumber(conItem, grp) ? conItem : null);
                        }
                        break;

                    default:
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                EventLogger.Log("SMSMgr class UpdateLocalSMSDataAfterContactChange function got an exception = " + e.Message);
                return false;
            }
            finally
            {
                _isUpdating = false;
            }
        }
        #endregion
    }
}
