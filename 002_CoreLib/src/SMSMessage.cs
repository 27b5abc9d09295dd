/*
 * Models SMS conversations for data binding. SMSMessage holds one message, built either from a
 * device record or from locally sent text. SMSMessageGroup holds a conversation's summary plus an
 * observable list of its messages. Group methods call DlnaEngine.SelectedDevice.SMSService to mark
 * as read, page messages in, delete, send and re-read counts, then update the bound properties and
 * list to match. GetMessagesAsync uses _isGetingMessages as a re-entry guard and treats a
 * non-empty list as already loaded unless a forced refresh clears it. Most methods catch
 * exceptions and report failure through their return value.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using AppResouceLibrary;

namespace CoreLib
{
    public class SMSMessage : BindableBase
    {
        /// <summary>
        /// Device dates are converted to local time. IsInMessage is true only for INBOX and
        /// IsFailedMessage only for FAILED, so any other type leaves both false.
        /// </summary>
        public SMSMessage(DlnaSMSMessageRT smsMessageRT)
        {
            _uniqueId = smsMessageRT.Id;
            _timeStamp = smsMessageRT.Date.ToLocalTime();
            _isInMessage = smsMessageRT.Type == MESSAGE_TYPE.INBOX;
            _isFailedMessage = smsMessageRT.Type == MESSAGE_TYPE.FAILED;
            _content = smsMessageRT.Body;
            _address = smsMessageRT.Address;
        }

        /// <summary>
        /// Used for locally composed messages: UniqueId stays 0, IsInMessage is false and Address
        /// is empty.
        /// </summary>
        public SMSMessage(DateTime timeStamp, string content)
        {
            _timeStamp = timeStamp;
            _content = content;
        }
		
        #region properties
        public long UniqueId { get { return _uniqueId; } }
        public DateTime TimeStamp { get { return _timeStamp; } }
        public bool IsInMessage { get { return _isInMessage; } }
        public bool IsFailedMessage { get { return _isFailedMessage; } set { SetProperty(ref _isFailedMessage, value); } }
        public string Content  { get { return _content; } set { _content = value; } }
        public string Address { get { return _address; } set { _address = value; } }
        #endregion
        
        #region Data Members
        private DlnaSMSMessageRT _smsMessageRT;
        private long _uniqueId;
        private DateTime _timeStamp;
        private bool _isInMessage = false;
        private bool _isFailedMessage = false;
        private string _content = string.Empty;
        private string _address = string.Empty;
        #endregion
    }

    public class SMSMessageGroup : BindableBase
    {
        /// <summary>
        /// Page size for GetMessagesAsync when no count is given; as a public field it can be
        /// changed per group before fetching.
        /// </summary>
        public int RequestCn = Constant.DataSeperateGettingPerAmount;

        public SMSMessageGroup()
        {
            DisplayUIType = BindableBase.eDisplayUIType.Messages_type;
        }

        public SMSMessageGroup(Uri messagerAvatar, string messagerName, string messagerPhoneNumber)
        {
            // At least one of avatar, name or number must be supplied, and this is checked only in
            // debug builds.
            Debug.Assert(messagerAvatar != null || !string.IsNullOrEmpty(messagerName) || !string.IsNullOrEmpty(messagerPhoneNumber));
            _messagerAvatar = messagerAvatar;
            _messagerName = messagerName;
            _messagerPhoneNumber = messagerPhoneNumber;
            DisplayUIType = BindableBase.eDisplayUIType.Messages_type;
        }

        public SMSMessageGroup(DlnaSMSConversationRT smsConversationRT)
        {
            _uniqueId = smsConversationRT.ThreadId;
            _lastDate = smsConversationRT.Date.ToLocalTime();
            _lastMessage = smsConversationRT.Snippet;
            _messageCount = smsConversationRT.MessageCount;
            // Assigned through the property, not the field, so the Android-version rule in its
            // setter applies here too.
            UnreadMessageCount = smsConversationRT.UnreadMessageCount;
            _messagerAvatar = smsConversationRT.AvatarUri;
            _messagerName = smsConversationRT.DisplayName;
            _messagerPhoneNumber = smsConversationRT.Address;
            _personID = smsConversationRT.PersonId;
            DisplayUIType = BindableBase.eDisplayUIType.Messages_type;
        }

        public SMSMessageGroup(long uniqueId, DateTime lastDate, string lastMessage, int messageCount, int unreadMessages, Uri messagerAvatar, string messagerName, string messagerPhoneNumber)
        {
            Debug.Assert(uniqueId > 0);
            _uniqueId = uniqueId;
            // ToLocalTime leaves a Local-kind value unchanged but treats an Unspecified value as
            // UTC and shifts it.
            _lastDate = lastDate.ToLocalTime();
            _lastMessage = lastMessage;
            _messageCount = messageCount;
            UnreadMessageCount = unreadMessages;
            _messagerAvatar = messagerAvatar;
            _messagerName = messagerName;
            _messagerPhoneNumber = messagerPhoneNumber;
            DisplayUIType = BindableBase.eDisplayUIType.Messages_type;
        }

        #region properties

        public long UniqueId
        {
            get { return _uniqueId; }
            set { SetProperty(ref _uniqueId, value); }
        }
        public DateTime LastDate
        {
            get { return _lastDate; }
            set { SetProperty(ref _lastDate, value); }
        }
        public string LastMessage
        {
            get { return _lastMessage; }
            set { SetProperty(ref _lastMessage, value); }
        }
        public int MessageCount
        {
            get { return _messageCount; }
            set { SetProperty(ref _messageCount, value); }
        }
        public int UnreadMessageCount 
        { 
            get { return _unreadMessages; } 
            set 
            {
                // On devices at or above the Android 4.4 version constant the stored count is
                // forced to 0, whatever value is assigned.
                if (DlnaEngine.SelectedDevice.CurDev.AndroidOSVersion >= Constant.AndroidOsVersion4_4)
                    SetProperty(ref _unreadMessages, 0); 
                else 
                    SetProperty(ref _unreadMessages, value);
            } 
        }
        public long PersonID 
        { 
            get { return _personID; } 
            set { SetProperty(ref _personID, value); } 
        }
        public Uri MessagerAvatar 
        { 
            get { return _messagerAvatar; } 
            set {_messagerAvatar = value;}
        }
        public ImageSource MsgContactAvatar
        {
            get
            {
                Uri avatar = null;
                if (_messagerAvatar == null)
                {
                    return Constant.AvatarImg;
                }
                else
                {
                    // A tick-count query parameter is appended, so each read yields a new URI and
                    // a new BitmapImage.
                    avatar = new Uri(_messagerAvatar.ToString() + "&t=" + DateTime.Now.Ticks);
                    return new BitmapImage(avatar);
                }
            } 
        }
        public string MessagerName
        {
            get 
            {
                if (string.IsNullOrEmpty(_messagerName))
                    return ResourceLib.GetString("Unknown");
                else
                    return _messagerName;
            }
            set
             {
                SetProperty(ref _messagerName, value);
                // ConversationName is computed from _messagerName, so its bindings are notified as
                // well.
                OnPropertyChanged("ConversationName");
             }
        }
        public string MessagerPhoneNumber 
        { 
            get { return _messagerPhoneNumber; } 
        }

        public string ConversationName
        {
            get
            {
                // Falls back to the phone number when the name is empty or matches the localized
                // Unknown text ignoring case; for example, a contact named unknown shows its
                // number.
                if (!string.IsNullOrEmpty(_messagerName) && !string.Equals(_messagerName, ResourceLib.GetString("Unknown"), StringComparison.CurrentCultureIgnoreCase))
                    return _messagerName;
                else
                    return _messagerPhoneNumber;
            }
        }

        public ObservableCollection<SMSMessage> Messages
        {
            get { return this._items; }
        }

        public bool bCurDisplay
        {
            get { return _bCurDisplay; }
            set { SetProperty(ref _bCurDisplay, value); }
        }

        public bool IsGetingMessages 
        {
            get { return _isGetingMessages; }
        }

        public bool IsMessagesDirty
        {
            get { return _isMessagesDirty; }
            set { SetProperty(ref _isMessagesDirty, value); }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// The local count is zeroed before the service call, so if marking on the device throws,
        /// the group still shows 0 unread while the method returns false.
        /// </summary>
        public async Task<bool?> SetUnreadMessagesAsReadAsync()
        {
            try
            {
                UnreadMessageCount = 0;
                await DlnaEngine.SelectedDevice.SMSService.MarkConversationAsRead(UniqueId);
                return true;
            }
            catch (Exception exp)
            {
                EventLogger.Log("SMSMessageGroup class SetUnreadMessagesAsReadAsync function got an exception = " + exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Get a specific group messages
        /// </summary>
        /// <param name="bForceRefresh">Force refresh messages of one group from device</param>
        public async Task<bool?> GetMessagesAsync(int from = 0, int count = 0, bool bForceRefresh = false)
        {
            // Returns true when there is no conversation id (-1), when messages are already loaded
            // and no refresh is forced, or after loading. Returns null when a fetch is already
            // running and false when any step throws. The finally block clears the guard on every
            // exit, including the early return inside try.
            IList<DlnaSMSMessageRT> fullMessages = null;
            if (UniqueId == -1)
                return true;
            if (_isGetingMessages)
                return null;
            _isGetingMessages = true;
            try
            {
                if(bForceRefresh)
                {
                    Messages.Clear();
                }
                else if(Messages.Count > 0)
                    return true;

                // The conversation is marked read on the device first; the local count is zeroed
                // only if that call succeeds.
                if (UnreadMessageCount > 0)
                {
                    await DlnaEngine.SelectedDevice.SMSService.MarkConversationAsRead(UniqueId);
                    UnreadMessageCount = 0;
                }

                int cn = RequestCn;
                if(count > 0)
                    cn = count;

                bool flag1 = true;
                int nMsgIndex = from;
                    
                fullMessages = null;
                bool bReturn = false;

                #region try to catch exception caused by Unexpected character encountered while parsing value
                while (true)
                {
                    // A count below RequestCn asks for a single page of that size (cn equals count
                    // here). It makes up to three attempts, stopping at the first that does not
                    // throw, and bReturn then ends the loop after this page. If all three attempts
                    // throw, fullMessages is still null, the foreach below throws and the method
                    // returns false.
                    if (cn > 0 && cn < RequestCn)
                    {
                        for (int retryCount = 3; retryCount > 0; retryCount--)
                        {
                            try
                            {
                                fullMessages = await DlnaEngine.SelectedDevice.SMSService.GetMessage(UniqueId, nMsgIndex, count);
                                flag1 = true;
                            }
                            catch (Exception exp)
                            {
                                EventLogger.Log("GetMessagesAsync need to retry and exception  =" + exp.Message);
                                flag1 = false;
                            }
                            if (flag1)
                                break;
                        }

                        bReturn = true;
                    }
                    else
                        fullMessages = await DlnaEngine.SelectedDevice.SMSService.GetMessage(UniqueId, nMsgIndex, cn);

                    // Each message is inserted at index 0, so a page ends up in the reverse of the
                    // order the service returned it, and each later page goes in front of earlier
                    // ones.
                    foreach (var message in fullMessages)
                    {
                        var msg = new SMSMessage(message);
                        Messages.Insert(0, msg);
                    }

                    // Paging continues until a page is shorter than cn. With cn 50, pages at
                    // offsets 0, 50 and 100 that return 50, 50 and 12 items load 112 messages in
                    // three calls. A count at or above RequestCn therefore sets only the page
                    // size, not a limit on the total.
                    if ((fullMessages.Count < cn) || bReturn)
                        break;
                    else
                    {
                        nMsgIndex += cn;
                        continue;
                    }
                }
                #endregion

                return true;
            }
            catch (Exception exp)
            {
                EventLogger.Log("SMSMessageGroup class GetMessagesAsync function got an exception = " + exp.Message);
                return false;
            }
            finally
            {
                _isGetingMessages = false;
            }
        }


        public async Task<bool> DeleteMessageAsync(SMSMessage message)
        {
            try
            {
                // A result of 0 from DeleteMessage counts as success. Any other result, or an
                // exception, returns false and leaves the list unchanged. MessageCount drops only
                // when the message was actually in the list.
                if (await DlnaEngine.SelectedDevice.SMSService.DeleteMessage(message.UniqueId) == 0)
                {
                    if (Messages.Remove(message))
                        MessageCount--;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public async Task<bool> SendMessageAsync(string content)
        {
            try
            {
                // The new message is shown with the local time once the send call completes. A
                // failed send is caught below and the method returns false.
                var message = new SMSMessage(DateTime.Now, content);
                await DlnaEngine.SelectedDevice.SMSService.SendMessage(MessagerPhoneNumber, content);
                // Appended at the end, unlike fetched pages, which are inserted at the front. The
                // summary fields then follow the new message so the group listing matches.
                Messages.Add(message);
                MessageCount++;
                LastDate = message.TimeStamp;
                LastMessage = content;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public async Task<int> GetCountFromConversationIdAsync()
        {
            try
            {
                // Any failure returns 0, which callers cannot tell apart from an empty
                // conversation.
                DlnaSMSConversationRT conversation = await DlnaEngine.SelectedDevice.SMSService.GetConversationById(UniqueId);
                return conversation.MessageCount;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Refreshes only date, snippet, count and name. Unread count, avatar, phone number and
        /// person id keep their values. The name goes through its setter, so a ConversationName
        /// change is raised too.
        /// </summary>
        public void FreshMessageGroupData(Gallaria.DLNAWinRT.DlnaSMSConversationRT smsConversationRT)
        {
            LastDate = smsConversationRT.Date.ToLocalTime();
            LastMessage = smsConversationRT.Snippet;
            MessageCount = smsConversationRT.MessageCount;
            MessagerName = smsConversationRT.DisplayName;
        }

        #endregion public methods

        #region data member

        /// <summary>
        /// -1 marks a group with no device conversation, as left by the constructors that take no
        /// id; GetMessagesAsync returns true at once for such a group.
        /// </summary>
        private long _uniqueId = -1;
        private DateTime _lastDate = DateTime.Now;
        private string _lastMessage = string.Empty;
        private int _messageCount = 0;
        private int _unreadMessages = 0;
        private long _personID = -1;
        private Uri _messagerAvatar = null;
        private string _messagerName = string.Empty;
        private string _messagerPhoneNumber = string.Empty;
        private bool _bCurDisplay = false;
        /// <summary>
        /// Set only by GetMessagesAsync while a fetch runs, so overlapping calls return null.
        /// </summary>
        private bool _isGetingMessages = false;
        private bool _isMessagesDirty = false;

        private ObservableCollection<SMSMessage> _items = new ObservableCollection<SMSMessage>();
        #endregion data member
    }
}
