/*
 * Exposes the service's remote contracts and passes most calls on to shared singletons.
 * ServiceEngine.Theonly handles pairing, connection, settings and process start.
 * BatchTransferrer.SharedInstance handles file batches, and the mobile contact, SMS and phone-call
 * services handle phone data. Uploader is a second endpoint that takes incoming batches, items,
 * cancel requests and version queries. LCWcf_Callback serves a long poll: GetMessage registers the
 * instance with NotificationChannel and blocks until SetMessage hands it a message or the channel
 * timeout elapses. It then unregisters the instance and returns either the message or a heartbeat.
 */
using LCService.ControlMgr;
using LCService.DataService;
using LCService.Wcf.Contract;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using LCService.Wcf.Contract.WcfConfig;

namespace LCService.WcfService
{
    /// <summary>
    /// Holds no fields, so any state a caller sees lives in the singletons it forwards to. Returned
    /// values and Tasks come back unchanged, except from OnFilesOpend, IsPathExists and
    /// GetPCVersion, which do their own work.
    /// </summary>
    public class LCWcf : ILCWcf, IContact, ISms, IPhoneCall
    {
        public void SetClient(bool? available)
        {
            ServiceEngine.Theonly.SetClient(available);
        }

        public Wcf.Contract.FuntionStatus GetFunctionStatus()
        {
            return ServiceEngine.Theonly.GetFunctionStatus();
        }

        public Wcf.Contract.PairStatus GetPairStatus()
        {
            return ServiceEngine.Theonly.GetPairStatus();
        }

        public Task<string> GetPairUri()
        {
            return ServiceEngine.Theonly.GetPairUri();
        }

        public Wcf.Contract.PairStatus RemovePair()
        {
            return ServiceEngine.Theonly.RemovePair();
        }

        public Task<Wcf.Contract.ConnectionStatus> TryResumeConnection()
        {
            return ServiceEngine.Theonly.TryResumeConnection();
        }

        public Task<Wcf.Contract.ConnectionStatus> Disconnect()
        {
            return ServiceEngine.Theonly.Disconnect();
        }

        public Wcf.Contract.ConnectionStatus GetConnectionStatus()
        {
            return ServiceEngine.Theonly.GetConnectionStatus();
        }

        /// <summary>
        /// Looks up one batch by the token that Transfer returned; how an unknown token is answered
        /// is up to BatchTransferrer.
        /// </summary>
        public Wcf.Contract.BatchInfo GetTransferStatus(string batchToken)
        {
            return BatchTransferrer.SharedInstance.GetTransferStatus(batchToken);
        }

        public Wcf.Contract.BatchInfo[] GetAllTransferStatus()
        {
            return BatchTransferrer.SharedInstance.GetAllTransferStatus();
        }

        public void RemoveTransferHistory(string[] tokens)
        {
            BatchTransferrer.SharedInstance.RemoveTransferHistory(tokens);
        }

        public string Transfer(Wcf.Contract.BatchInfo bInfo)
        {
            return BatchTransferrer.SharedInstance.Transfer(bInfo);
        }

        public void CancelTransfer(string batchToken)
        {
            BatchTransferrer.SharedInstance.CancelTransfer(batchToken);
        }

        public void SetSettingValue(SettingType type, object value)
        {
            ServiceEngine.Theonly.SetSettingValue(type, value);
        }

        public object GetSettingValue(SettingType type)
        {
            return ServiceEngine.Theonly.GetSettingValue(type);
        }

        public void SetUserSessionInfo(Wcf.Contract.UserSessionInfo info)
        {
            ServiceEngine.Theonly.SetUserSessionInfo(info);
        }

        public bool StartNewProcess(Wcf.Contract.ProcessInfo pInfo)
        {
            return ServiceEngine.Theonly.StartNewProcess(pInfo);
        }

        public void SendMagicText(Wcf.Contract.ClipboardItem item)
        {
            ServiceEngine.Theonly.SendMagicText(item);
        }

        /// <summary>
        /// Turns a list of opened files into an OpenFileArrived notification instead of starting a
        /// transfer here. It pushes the notification in every case. A null or empty list is sent as
        /// is, without checking. A list that PasteUploadBatchInfo cannot turn into any batch is
        /// sent as the literal "NG".
        /// </summary>
        public void OnFilesOpend(string files)
        {
            if (!string.IsNullOrEmpty(files))
            {
                // Split keeps empty entries: "a.txt;b.jpg" gives two paths, while "a.txt;" gives
                // "a.txt" and an empty string, and both are passed on.
                IList<string> fp = files.Split(';').ToList();
                // Only whether this result is null or empty matters here; the batch infos
                // themselves are not attached to the message.
                IList<BatchInfo> bList = UploadDataMgr.PasteUploadBatchInfo(fp);
                if (bList == null || bList.Count == 0)
                {
                    files = "NG";
                }
            }
            // The pushed BatchInfo has no token and sits in the waiting stage; it carries only the
            // file list, or "NG", for the listener to act on.
            BatchInfo bInfo = new BatchInfo
            {
                BatchType = TransferType.Upload,
                OpendFiles = files,
                Stage = TransferStage.STAGE_WAITTING,
            };

            NotificationChannel.SharedInstance.PushMessage(
                    new CallbackMessage(CallbackMessageType.OpenFileArrived, bInfo));
        }

        public MobileInfo GetLastPairedDeviceInfo()
        {
            return ServiceEngine.Theonly.GetLastPairedDeviceInfo();
        }

        public bool IsPathExists(string path)
        { 
            return LCService.Common.UserUtils.IsPathExists(path); 
        }

        public bool GetPermissionStatus(string userName)
        {
            return ServiceEngine.Theonly.GetPermissionStatus(userName);
        }

        /// <summary>
        /// Reads both values from the app settings each time it is called, so a change to the
        /// config is picked up on the next call; Uploader.VersionRequestArrived builds the same
        /// answer.
        /// </summary>
        public Wcf.Contract.VersionInfo GetPCVersion()
        {
            Wcf.Contract.VersionInfo info = new VersionInfo();
            info.VersionCode = Constants.GetConfig().AppSettings.Settings["version_code"].Value;
            info.VersionDescription = Constants.GetConfig().AppSettings.Settings["version_description"].Value;

            return info;
        }

        /// <summary>
        /// The int is passed on unchanged; what each value means is decided by ServiceEngine.
        /// </summary>
        public Task SendTypedSessionEvent(int type)
        {
            return ServiceEngine.Theonly.SendTypedSessionEvent(type);
        }

        /// <summary>
        /// Paging is by start index and count, passed straight to the contact service; the same
        /// pattern holds for the other Retrieve and Get list calls below.
        /// </summary>
        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaContactGroupRT>> RetrieveContactGroups(int StartIndex, int RequestCount)
        {
            return MobileContactService.GetService().RetrieveContactGroups(StartIndex, RequestCount);
        }

        public Task<int> CreateContactGroup(string GroupName)
        {
            return MobileContactService.GetService().CreateContactGroup(GroupName);
        }

        public Task<int> DeleteContactGroup(long GroupId)
        {
            return MobileContactService.GetService().DeleteContactGroup(GroupId);
        }

        public Task<int> UpdateContactGroup(long GroupId, string GroupName)
        {
            return MobileContactService.GetService().UpdateContactGroup(GroupId, GroupName);
        }

        public Task<Gallaria.DLNAWinRT.DlnaContactWrapperRT> CreateContact(Gallaria.DLNAWinRT.DlnaContactRT Contact)
        {
            return MobileContactService.GetService().CreateContact(Contact);
        }

        public Task<Gallaria.DLNAWinRT.DlnaContactRT> RetrieveContactByContactId(long ContactId)
        {
            return MobileContactService.GetService().RetrieveContactByContactId(ContactId);
        }

        public Task<Gallaria.DLNAWinRT.DlnaContactRT> RetrieveContactByLookupKey(string LookupKey)
        {
            return MobileContactService.GetService().RetrieveContactByLookupKey(LookupKey);
        }

        public Task<Gallaria.DLNAWinRT.DlnaContactRT> RetrieveContactByPhoneNumber(string No)
        {
            return MobileContactService.GetService().RetrieveContactByPhoneNumber(No);
        }

        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaContactRT>> RetrieveContactsByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails)
        {
            return MobileContactService.GetService().RetrieveContactsByGroup(GroupId, inStartIndex, inRequestCount, ContactLoadDetails);
        }

        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaAccountRT>> RetrieveAccounts(int inStartIndex, int inRequestCount)
        {
            return MobileContactService.GetService().RetrieveAccounts(inStartIndex, inRequestCount);
        }

        public Task<int> UpdateContact(long ContactId, Gallaria.DLNAWinRT.DlnaContactRT NewContact)
        {
            return MobileContactService.GetService().UpdateContact(ContactId, NewContact);
        }

        public Task<string> UpdateContactAvatar(long ContactId, string PhotoPath)
        {
            return MobileContactService.GetService().UpdateContactAvatar(ContactId, PhotoPath);
        }

        public Task<int> DeleteContact(string LookupKey)
        {
            return MobileContactService.GetService().DeleteContact(LookupKey);
        }

        public Task<int> DeleteContacts(System.Collections.Generic.IList<string> IDs)
        {
            return MobileContactService.GetService().DeleteContacts(IDs);
        }

        public Task<bool> HasDeleteContacts()
        {
            return MobileContactService.GetService().HasDeleteContacts();
        }

        /// <summary>
        /// The result is a list of message records, because one send can come back as more than one
        /// record.
        /// </summary>
        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaSMSMessageRT>> SendMessage(string Address, string Body)
        {
            return MobileSMSService.Default.SendMessage(Address, Body);
        }

        public Task<int> DeleteMessage(long Id)
        {
            return MobileSMSService.Default.DeleteMessage(Id);
        }

        public Task<int> DeleteMessages(string[] Ids)
        {
            return MobileSMSService.Default.DeleteMessages(Ids);
        }

        public Task<int> DeleteConversation(long Id)
        {
            return MobileSMSService.Default.DeleteConversation(Id);
        }

        public Task<int> DeleteConversations(string[] Ids)
        {
            return MobileSMSService.Default.DeleteConversations(Ids);
        }

        public Task<int> MarkConversationAsRead(long Id)
        {
            return MobileSMSService.Default.MarkConversationAsRead(Id);
        }

        public Task<int> GetUnreadMessageCount()
        {
            return MobileSMSService.Default.GetUnreadMessageCount();
        }

        public Task<Gallaria.DLNAWinRT.DlnaSMSConversationRT> GetConversationById(long Id)
        {
            return MobileSMSService.Default.GetConversationById(Id);
        }

        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaSMSConversationRT>> GetConversation(int inStartIndex, int inRequestCount)
        {
            return MobileSMSService.Default.GetConversation(inStartIndex, inRequestCount);
        }

        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaSMSMessageRT>> GetMessage(long ThreadId, int inStartIndex, int inRequestCount)
        {
            return MobileSMSService.Default.GetMessage(ThreadId, inStartIndex, inRequestCount);
        }

        public Task<int> StartPhoneCall(string PhoneNumber)
        {
            return MobilePhoneCallService.Default.StartPhoneCall(PhoneNumber);
        }

        public Task<int> deletePhoneCallLog(string id)
        {
            return MobilePhoneCallService.Default.deletePhoneCallLog(id);
        }

        public Task<int> deletePhoneCallLogs(string[] ids)
        {
            return MobilePhoneCallService.Default.deletePhoneCallLogs(ids);
        }

        public Task<int> StopPhoneCall()
        {
            return MobilePhoneCallService.Default.StopPhoneCall();
        }

        public Task<int> AnswerIncomingCall()
        {
            return MobilePhoneCallService.Default.AnswerIncomingCall();
        }

        public Task<int> RejectIncomingCall()
        {
            return MobilePhoneCallService.Default.RejectIncomingCall();
        }

        public Task<Gallaria.DLNAWinRT.DlnaPhoneStateRT> GetPhoneState()
        {
            return MobilePhoneCallService.Default.GetPhoneState();
        }

        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaCallLogRT>> GetPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            return MobilePhoneCallService.Default.GetPhoneCallLog(inStartIndex, inRequestCount);
        }

        public Task<System.Collections.Generic.IList<Gallaria.DLNAWinRT.DlnaCallLogRT>> GetMissingPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            return MobilePhoneCallService.Default.GetMissingPhoneCallLog(inStartIndex, inRequestCount);
        }

        public Task<Gallaria.DLNAWinRT.DlnaCallLogRT> RefreshPhoneCallLog(string callLogId)
        {
            return MobilePhoneCallService.Default.RefreshPhoneCallLog(callLogId);
        }

        public Task<int> MarkCallLogAsRead(string inCallLogId)
        {
            return MobilePhoneCallService.Default.MarkCallLogAsRead(inCallLogId);
        }

    }

    /// <summary>
    /// Receives uploads from the other side. A batch is announced with BatchInfoArrived, which
    /// returns a string from BatchTransferrer. Each file then arrives through BatchItemArrived with
    /// the same BatchToken, its type, name, size and a data stream.
    /// </summary>
    public class Uploader : IUploader
    {
        public string BatchInfoArrived(BatchInfo bInfo)
        {
            return BatchTransferrer.SharedInstance.BatchInfoArrived(bInfo);
        }

        /// <summary>
        /// The stream is handed to BatchTransferrer as is; reading and closing it happen there, not
        /// here.
        /// </summary>
        public void BatchItemArrived(string BatchToken, int FileType,
                                     string FileName, long FileSize, Stream dataStream)
        {
            BatchTransferrer.SharedInstance.BatchItemArrived(BatchToken, FileType,
                                                FileName, FileSize, dataStream);
        }

        public void CancelRequestArrived(string BatchToken)
        {
            BatchTransferrer.SharedInstance.CancelRequestArrived(BatchToken);
        }

        public Wcf.Contract.ErrorDetail LastErrorRequestArrived()
        {
            return BatchTransferrer.SharedInstance.LastErrorRequestArrived();
        }

        /// <summary>
        /// The Task from TryResumeConnection is dropped, so this returns before the resume has
        /// finished and its result or fault is not seen here.
        /// </summary>
        public void ResumeRequestArrived()
        {
            ServiceEngine.Theonly.TryResumeConnection();
        }

        public Wcf.Contract.VersionInfo VersionRequestArrived()
        {
            Wcf.Contract.VersionInfo info = new VersionInfo();
            info.VersionCode = Constants.GetConfig().AppSettings.Settings["version_code"].Value;
            info.VersionDescription = Constants.GetConfig().AppSettings.Settings["version_description"].Value;

            return info;
        }
    }

    /// <summary>
    /// One long-poll exchange with a client. GetMessage waits on ev for a message, and SetMessage
    /// stores the message and then signals ev.
    /// </summary>
    public class LCWcf_Callback : ILCWcf_Callback
    {
        /// <summary>
        /// Starts unsignaled. Each Set lets exactly one WaitOne through and then resets itself. If
        /// Set comes while no one is waiting, the next WaitOne returns at once.
        /// </summary>
        private AutoResetEvent ev = new AutoResetEvent(false);
        /// <summary>
        /// Written by the SetMessage caller and read by the GetMessage thread; it is always stored
        /// before ev is set.
        /// </summary>
        private CallbackMessage callbackMsg;

        public CallbackMessage GetMessage(string id)
        {
            // A blank or whitespace id is replaced by a new GUID, so registration always has a
            // non-empty key; a given id is used as is.
            string msgid = string.IsNullOrWhiteSpace(id) ? System.Guid.NewGuid().ToString() : id;
            NotificationChannel.SharedInstance.RegisterJsClient(msgid, this);

            // A heartbeat is made only when the wait timed out and no message was stored. A
            // message that lands just as the timeout expires is still returned instead of the
            // heartbeat.
            if (!ev.WaitOne(NotificationChannel.timeout) && callbackMsg == null)
            {//timeout happens.
                callbackMsg = new CallbackMessage(CallbackMessageType.HeartBeat);
                // The heartbeat carries the channel's current MsgCount, so even an empty poll
                // reports that counter.
                callbackMsg.MsgCount = NotificationChannel.SharedInstance.MsgCount;
            }
            // Unregisters under the same key used to register, both after a message arrives and
            // after a timeout.
            NotificationChannel.SharedInstance.UnregisterJsClient(msgid);
            return callbackMsg;
        }

        public void PostMessage(CallbackMessage message)
        {//this method will not be called, because callback client service is not hosted on PC. but on web..
            throw new NotImplementedException("Check!");
        }


        /// <summary>
        /// Storing the message before ev.Set() matters. A waiter woken by Set reads callbackMsg at
        /// once, so setting it afterwards could hand back a stale or null value.
        /// </summary>
        internal void SetMessage(CallbackMessage msg)
        {
            // A null is rejected here so that a null message can never count as "no message" in
            // GetMessage's timeout check.
            if(msg == null) throw new ArgumentNullException("msg", "Should not send a null message to client.");
            callbackMsg = msg;
            ev.Set();
            Thread.Sleep(1);
        }
    }
}
