/*
 * Holds one SMS conversation for data binding: its header data (thread id, latest date and
 * snippet, counts, contact name, number, avatar) and an observable list of its messages. The
 * header comes from a DlnaSMSConversationRT or from separate values, and FreshMessageGroupData
 * refreshes it later. Messages are fetched on demand in batches through the WCF service interface,
 * which is looked up again from WcfController on each use. Marking as read, deleting and sending
 * go through the same interface and, on success, update the local list and counters. A
 * collection-change handler and the avatar setter keep every message's avatar equal to the
 * group's.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CoreLib.Common;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LCService.Wcf.Contract;
using AppResouceLibrary;
using CoreLib;
using Gallaria.DLNAWinRT;

namespace MelraNix
{
    public class SMSMessageGroup : BindableBase
    {
        private int _messageCount;
        private int _unreadMessages;
        private Uri _messagerAvatar;
        private bool _bCurDisplay;
        private bool _isGetingMessages;
        private bool _isMessagesDirty;
        /// <summary>
        /// -1 marks a group with no conversation thread yet, and GetMessagesAsync returns true at
        /// once for it without fetching anything.
        /// </summary>
        private long _uniqueId = -1;
        private DateTime _lastDate = DateTime.Now;
        private string _lastMessage = string.Empty;
        private long _personID = -1;
        private string _messagerName = string.Empty;
        private string _messagerPhoneNumber = string.Empty;
        private ObservableCollection<SMSMessage> _items = new ObservableCollection<SMSMessage>();

        /// <summary>
        /// Batch size for GetMessagesAsync: a full request asks for this many messages, and a
        /// returned batch shorter than this ends the load. It is a public, writable field, so a
        /// caller can change it per group.
        /// </summary>
        public int RequestCn = Constant.DataSeperateGettingPerAmount;

        /// <summary>
        /// Looked up from the shared WcfController on every access rather than stored, so each
        /// method checks it for null and returns its failure value when no service interface is
        /// available.
        /// </summary>
        private LCService.Wcf.Contract.ILCWcf proxy
        {
            get { return WcfController.SharedInstance.GetServiceInterface(); }
        }

        public SMSMessageGroup()
        {
            this.DisplayUIType = BindableBase.eDisplayUIType.Contact;

            // Every constructor subscribes this handler, so any message added later picks up the
            // group's avatar.
            this.Messages.CollectionChanged += Messages_CollectionChanged;
        }

        public SMSMessageGroup(Uri messagerAvatar, string messagerName, string messagerPhoneNumber)
        {
            _messagerAvatar = messagerAvatar;
            _messagerName = messagerName;
            _messagerPhoneNumber = messagerPhoneNumber;

            this.DisplayUIType = BindableBase.eDisplayUIType.Contact;

            this.Messages.CollectionChanged += Messages_CollectionChanged;
        }

        public SMSMessageGroup( DlnaSMSConversationRT smsConversationRT )
        {
            _uniqueId = smsConversationRT.ThreadId;
            // This constructor, the eight-value constructor and FreshMessageGroupData all convert
            // the thread date to local time before storing it.
            _lastDate = smsConversationRT.Date.ToLocalTime();
            _lastMessage = smsConversationRT.Snippet;
            _messageCount = smsConversationRT.MessageCount;
            // Set through the property rather than the field, so the Android version rule there
            // applies and such devices start the group with zero unread.
            UnreadMessageCount = smsConversationRT.UnreadMessageCount;

            _messagerAvatar = smsConversationRT.AvatarUri;
            _messagerName = smsConversationRT.DisplayName;
            _messagerPhoneNumber = smsConversationRT.Address;
            _personID = smsConversationRT.PersonId;
            this.DisplayUIType = BindableBase.eDisplayUIType.Contact;

            this.Messages.CollectionChanged += Messages_CollectionChanged;
        }

        public SMSMessageGroup(long uniqueId, DateTime lastDate, string lastMessage, int messageCount, int unreadMessages, Uri messagerAvatar, string messagerName, string messagerPhoneNumber)
        {
            _uniqueId = uniqueId;
            _lastDate = lastDate.ToLocalTime();
            _lastMessage = lastMessage;
            _messageCount = messageCount;
            this.UnreadMessageCount = unreadMessages;

            _messagerAvatar = messagerAvatar;
            _messagerName = messagerName;
            _messagerPhoneNumber = messagerPhoneNumber;

            this.DisplayUIType = BindableBase.eDisplayUIType.Contact;

            this.Messages.CollectionChanged += Messages_CollectionChanged;
        }

        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Replace carry new items; Remove, Move and Reset leave avatars
            // untouched. Each new item gets the current MessagerAvatar, so messages loaded or sent
            // later match the group.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (var item in e.NewItems)
                {
                    ((SMSMessage)item).Avatar = this.MessagerAvatar;
                }
            }
        }

        /// <summary>
        /// Updates date, snippet, count and name through the properties so bindings are notified.
        /// Unread count, avatar, number and id keep their values.
        /// </summary>
        public void FreshMessageGroupData(DlnaSMSConversationRT smsConversationRT)
        {
            this.LastDate = smsConversationRT.Date.ToLocalTime();
            this.LastMessage = smsConversationRT.Snippet;
            this.MessageCount = smsConversationRT.MessageCount;
            this.MessagerName = smsConversationRT.DisplayName;
        }

        public long UniqueId
        {
            get { return _uniqueId; }
            set { this.SetProperty(ref _uniqueId, value); }
        }

        public DateTime LastDate
        {
            get { return _lastDate; }
            set { this.SetProperty(ref _lastDate, value); }
        }

        public string LastMessage
        {
            get { return _lastMessage; }
            set { this.SetProperty(ref _lastMessage, value); }
        }

        public int MessageCount
        {
            get { return _messageCount; }
            set { this.SetProperty(ref _messageCount, value); }
        }

        public int UnreadMessageCount
        {
            get { return _unreadMessages; }
            set
            {
                // When device info is present and reports Android 4.4 or later, any value is
                // stored as 0. For example, setting 5 on such a device leaves 0, while on an older
                // device or with no device info it stores 5. This also makes GetMessagesAsync skip
                // its mark-as-read call on those devices.
                MobileInfo mDevInfo = Utils.GetCurrentDevInfo();
                if (mDevInfo != null && mDevInfo.AndroidOSVersion >= Constant.AndroidOsVersion4_4)
                {
                    this.SetProperty(ref _unreadMessages, 0);   //Android as of 4.4 handles unread messages
                }
                else
                    this.SetProperty(ref _unreadMessages, value);
            }
        }

        public long PersonID
        {
            get { return _personID; }
            set { this.SetProperty(ref _personID, value); }
        }


        public Uri MessagerAvatar
        {
            get { return _messagerAvatar; }
            set
            {
                // Writes the field directly, then copies the new value onto every message already
                // in the list. Messages added afterwards get it from Messages_CollectionChanged.
                _messagerAvatar = value;
                foreach (var item in this.Messages)
                {
                    item.Avatar = this.MessagerAvatar;
                }
            }
        }

        public ImageSource MsgContactAvatar
        {
            get
            {
                Uri temUri = null;
                // Without an avatar, a default image packed in the running assembly's resources is
                // returned.
                if (_messagerAvatar == null )
                { 
                    return new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/Default/avatar_middle.png",
                                                      Assembly.GetExecutingAssembly().GetName().Name)));
                }
                // Each read builds a new BitmapImage from a URI made distinct by the current tick
                // count, so the picture is loaded again instead of being reused.
                temUri = new Uri(_messagerAvatar.ToString() + "&t=" + DateTime.Now.Ticks);  //need to Refresh URI do not refresh image
                return new BitmapImage(temUri);
            }
        }

        public string MessagerName
        {
            get
            {
                if (!string.IsNullOrEmpty(_messagerName))
                    return _messagerName;
                else
                    return ResourceLib.GetString("Unknown");
            }
            set
            {
                this.SetProperty(ref _messagerName, value);
                // ConversationName is derived from _messagerName, so its change is raised here as
                // well.
                this.OnPropertyChanged("ConversationName");
            }
        }

        public string MessagerPhoneNumber
        {
            get { return _messagerPhoneNumber; }
        }

        /// <summary>
        /// Get the conversation name, use name is unknown then use number.
        /// </summary>
        public string ConversationName
        {
            get
            {
                // Falls back to the phone number both when the name is empty and when it equals
                // the localized "Unknown" text. The comparison ignores case, so a stored name
                // matching that text in another case still yields the number.
                if(!string.IsNullOrEmpty(_messagerName) && !string.Equals(_messagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase))
                {
                    return _messagerName;
                }
                else
                {
                    return _messagerPhoneNumber;
                }
            }
        }

        public ObservableCollection<SMSMessage> Messages
        {
            get { return _items; }
        }

        public bool bCurDisplay
        {
            get { return _bCurDisplay; }
            set { this.SetProperty(ref _bCurDisplay, value); }
        }

        public bool IsGetingMessages
        {
            // Read-only from outside; only GetMessagesAsync sets and clears it.
            get { return _isGetingMessages; }
        }

        public bool IsMessagesDirty
        {
            get { return _isMessagesDirty; }
            set { this.SetProperty(ref _isMessagesDirty, value); }
        }

        /// <summary>
        /// Messages in this conversation are read
        /// </summary>
        /// <returns></returns>
        public async Task<bool?> SetUnreadMessagesAsReadAsync()
        {
            try
            {
                if (this.proxy == null)
                    return false;

                // The local count is cleared before the service call, so it stays 0 even when the
                // call throws and false is returned.
                this.UnreadMessageCount = 0;
                await proxy.MarkConversationAsRead(this.UniqueId);

                return true;
            }
            catch (Exception ex)
            {
                EventLogger.Log("SMSMessageGroup class SetUnreadMessagesAsReadAsync function got an exception = " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns true when there is no thread yet, when messages are already loaded and no
        /// refresh is forced, or after a load. Returns null while another load runs, and false when
        /// there is no service or a fetch fails. With count 0 it loads batches until a short one
        /// arrives; a positive count caps the total. Example with RequestCn 20 and count 45: it
        /// fetches 20 at from, 20 at from+20, then one retried fetch of 5 at from+40.
        /// </summary>
        public async Task<bool?> GetMessagesAsync(int from = 0, int count =0, bool bForceRefresh = false)
        {
            if (this.UniqueId == -1)    //Spinner for not having conversation determined yet
                return true;

            // This null return sits before the try, so the busy flag stays set for the load that
            // owns it, and that load clears it in its finally.
            if (_isGetingMessages)
                return null;
            else
                _isGetingMessages = true;

            bool bFresh = false;

            try
            {
                if (this.proxy == null)
                    return false;

                // Without a forced refresh, a list that already holds messages is kept and
                // reported as success.
                if (bForceRefresh)
                    Messages.Clear();
                else if (Messages.Count > 0)
                    return true;

                //Mark messages as read before getting sms messages
                if (this.UnreadMessageCount > 0)
                {
                    // Marks the thread read on the server first, then clears the local count. If
                    // the call throws, the count keeps its value and the load returns false.
                    await this.proxy.MarkConversationAsRead(this.UniqueId);
                    this.UnreadMessageCount = 0;
                }

                // A positive count is the number of messages to load; 0 loads the whole
                // conversation in batches of RequestCn.
                var inRequestCount = RequestCn;
                if (count > 0)
                    inRequestCount = count;

                IList<DlnaSMSMessageRT> _smsLst = null;
                bool bOnlyOnce = false;
                var indexId = from;

                if (this.Messages.Count > 0)
                    this.Messages.Clear();

                while (true)    //Needs to call GetMessages number of times if inRequestCount is less than requestCn
                {
                    // A request smaller than a full batch is sent once as the last request, with
                    // up to three attempts. Full batches get a single attempt each, and an
                    // exception there ends the load through the outer catch.
                    if (inRequestCount > 0 && inRequestCount < RequestCn)
                    {
                        for (int i = 3; i > 0; i--)       //Add one retry for corner case only
                        {
                            try
                            {
                                _smsLst = await proxy.GetMessage(this.UniqueId, indexId, inRequestCount);
                                bFresh = true;
                            }
                            catch (Exception ex)
                            {
                                EventLogger.Log("GetMessagesAsync need to retry and exception  =" + ex.Message);
                                bFresh = false;
                            }

                            if (bFresh)
                                break;
                        }
                        // Three failures end the load; _smsLst would still hold the previous
                        // batch, which must not be added again.
                        if (!bFresh)
                            return false;
                        bOnlyOnce = true;
                    }
                    else
                    {
                        _smsLst = await proxy.GetMessage(this.UniqueId, indexId, RequestCn);
                    }

                    foreach (var item in _smsLst)
                    {
                        //Convert the data to the data type we will store.
                        var existingMessage = new SMSMessage(item);
                        // Each message is inserted at index 0, so items later in a batch, and
                        // later batches, end up ahead of earlier ones in the list.
                        Messages.Insert(0, existingMessage);
                    }

                    // A short batch means the conversation has no more messages; the single fetch
                    // of a remainder below RequestCn ends the load too.
                    if (_smsLst.Count < RequestCn || bOnlyOnce)
                        return true;

                    // The next fetch starts right after the messages already read. Each full batch
                    // is taken off a positive count, and a remainder below RequestCn is fetched by
                    // the single request above.
                    indexId = indexId + RequestCn;
                    if (count > 0)
                    {
                        inRequestCount -= RequestCn;
                        // When count is a multiple of RequestCn, for example 40 with batches of
                        // 20, this reaches 0 after the second batch and ends without a remainder
                        // fetch.
                        if (inRequestCount <= 0)
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("SMSMessageGroup class GetMessagesAsync function got an exception = " + ex.Message);
                return false;
            }
            finally
            {
                // Runs on every path inside the try, including the early returns, so a finished or
                // failed load leaves the flag clear for the next call.
                _isGetingMessages = false;
            }
        }

        public async Task<bool> DeleteMessageAsync(SMSMessage message)
        {
            try
            {
                if (this.proxy == null)
                    return false;

                // The service reports success as error code 0; any other code leaves the list and
                // the count unchanged.
                int errorCode = await proxy.DeleteMessage(message.UniqueId);
                if (errorCode == 0)
                {
                    // The count drops only if the message was in the local list, but true is
                    // returned either way once the server has deleted it.
                    if (this.Messages.Remove(message))
                    {
                        this.MessageCount--;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null message, is reported as false.
                return false;
            }
        }

        public async Task<bool> SendMessageAsync(string content)
        {
            try
            {
                if (this.proxy == null)
                    return false;

                // The new message is shown once the send call completes, and the count, date and
                // snippet are updated to it. A failed send is caught below and returns false.
                SMSMessage newClientMessage = new SMSMessage(DateTime.Now, content);

                await proxy.SendMessage(StringHelper.ResolvePhoneNum(this.MessagerPhoneNumber), content);
                // Adding the message fires Messages_CollectionChanged, which gives it the group's
                // avatar.
                this.Messages.Add(newClientMessage);
                this.MessageCount++;

                this.LastDate = newClientMessage.TimeStamp;
                this.LastMessage = content;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the service for the thread's current message count without changing MessageCount. A
        /// result of 0 can mean no service, a failed call or an empty thread.
        /// </summary>
        public async Task<int> GetCountFromConversationIdAsync()
        {
            try
            {
                if (this.proxy == null)
                    return 0;

                DlnaSMSConversationRT smsConversationRT = await proxy.GetConversationById(this.UniqueId);
                return smsConversationRT.MessageCount;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
    }
}
