using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// The interfaces that the library hands out; each is implemented by the class of the same
    /// name without the leading I, with the members its callers use.
    /// </summary>
    public interface IDlnaLibraryRT
    {
    }

    public interface IDlnaUPnPDeviceControlPointRT
    {
    }

    /// <summary>
    /// A device hands out a separate object for each service through the Create methods. Renderer
    /// playback goes through IDlnaRendererConnectionRT from PrepareForRendererConnection.
    /// </summary>
    public interface IDlnaDeviceRT
    {
        DlnaDeviceAttributesRT DeviceAttributes { get; }
        DlnaDeviceAttributesRT GetDeviceAttributes();
        EnDeviceTypeRT GetDeviceType();
        IDlnaMediaBrowserRT CreateMediaBrowser();
        IDlnaMediaDeviceRT CreateMediaDevice();
        IDlnaPhoneServiceRT CreatePhoneService();
        IDlnaPhoneAppServiceRT CreatePhoneAppService();
        IDlnaCameraServiceRT CreateCameraService();
        IDlnaSMSServiceRT CreateSMSService();
        IDlnaContactServiceRT CreateContactService();
        IDlnaSessionServiceRT CreateSessionService();
        IDlnaMiracastServiceRT CreateMiracastService();
        IDlnaRendererConnectionRT PrepareForRendererConnection();
    }

    public interface IDlnaMediaItemRT
    {
        DlnaMediaItemBasicPropertiesRT BasicProperties { get; }
        DlnaMediaItemBasicPropertiesRT GetMediaItemBasicProperties();
        DlnaMediaItemPropertiesRT Properties { get; }
        DlnaMediaItemPropertiesRT GetMediaItemProperties();
        DlnaMediaItemAribPropertiesRT AribProperties { get; }
        DlnaMediaResourceRT Resource { get; }
        DlnaMediaResourceRT GetMediaItemResource();
        DlnaProtocolInfoRT ProtocolInfo { get; }
        DlnaProtocolInfoRT GetMediaItemProtocolInfo();
    }

    public interface IDlnaMediaBrowserRT
    {
        IAsyncOperation<string> GetSearchCapabilitiesAsync();
        IAsyncOperation<string> GetSortCapabilitiesAsync();
        IAsyncOperation<IDlnaMediaItemRT> GetMediaItemAsync(string inObjID);
        /// <summary>
        /// inStartIndex and inRequestCount page the result, as in the other list calls of this
        /// file.
        /// </summary>
        IAsyncOperation<IList<IDlnaMediaItemRT>> GetMediaItemsAsync(string inObjID, int inStartIndex, int inRequestCount, string inSearch, string inFilter, string inSortCriteria, bool inRefreshCache);
        IAsyncAction DeleteObject(string inObjID);
        IAsyncAction DeleteObjects(string[] inObjIDs);
        /// <summary>
        /// This member is Task-based, unlike the WinRT async types used by the other members. bios
        /// is optional and defaults to false.
        /// </summary>
        Task<Uri> GetUploadUri(string uploadPath, bool bios = false);
    }

    public interface IDlnaMediaDeviceRT
    {
        IAsyncOperation<DlnaDeviceInformationRT> GetDeviceInformation();
        Task<long> GetDeviceFreeSize(string path);
    }

    /// <summary>
    /// Call-log IDs are strings for both single and batch deletes. This differs from the single SMS
    /// deletes, which take a long.
    /// </summary>
    public interface IDlnaPhoneServiceRT
    {
        IAsyncOperation<int> StartPhoneCall(string PhoneNumber);
        IAsyncOperation<int> StopPhoneCall();
        IAsyncOperation<int> AnswerIncomingCall();
        IAsyncOperation<int> RejectIncomingCall();
        IAsyncOperation<DlnaPhoneStateRT> GetPhoneState();
        IAsyncOperation<IList<DlnaCallLogRT>> GetPhoneCallLog(int inStartIndex, int inRequestCount);
        IAsyncOperation<IList<DlnaCallLogRT>> GetMissingPhoneCallLog(int inStartIndex, int inRequestCount);
        IAsyncOperation<DlnaCallLogRT> RefreshPhoneCallLog(String callLogId);
        IAsyncOperation<int> MarkCallLogAsRead(string inCallLogId);
        IAsyncOperation<int> deletePhoneCallLog(string id);
        IAsyncOperation<int> deletePhoneCallLogs(string[] IDs);
        bool HasDeletePhoneCallLogs();
    }

    public interface IDlnaPhoneAppServiceRT
    {
        IAsyncOperation<IList<DlnaAppInfoRT>> GetAppInfo(int inStartIndex, int inRequestCount);
        IAsyncOperation<int> Uninstall(string PackageName);
    }

    public interface IDlnaContactServiceRT
    {
        IAsyncOperation<int> AddGroup(string GroupName);
        IAsyncOperation<int> DeleteGroup(long GroupId);
        IAsyncOperation<int> UpdateGroup(long GroupId, string GroupName);
        IAsyncOperation<IList<DlnaContactGroupRT>> GetContactGroup(int inStartIndex, int inRequestCount);
        IAsyncOperation<DlnaContactWrapperRT> AddContact(DlnaContactRT Contact);
        /// <summary>
        /// A contact is deleted by its lookup key. Single reads accept a numeric contact ID, a
        /// lookup key or a phone number.
        /// </summary>
        IAsyncOperation<int> DeleteContact(string LookupKey);
        bool HasDeleteContacts();
        IAsyncOperation<int> DeleteContacts(string[] IDs);
        IAsyncOperation<int> UpdateContact(DlnaContactRT OldContact, DlnaContactRT NewContact);
        IAsyncOperation<string> SetContactAvatarData(long ContactId, byte[] PhotoData);
        IAsyncOperation<DlnaContactRT> GetContactByContactId(long ContactId);
        IAsyncOperation<DlnaContactRT> GetContactByLookupKey(string LookupKey);
        IAsyncOperation<DlnaContactRT> GetContactByPhoneNumber(string Address);
        IAsyncOperation<IList<DlnaContactRT>> GetContactByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails);
        IAsyncOperation<IList<DlnaAccountRT>> GetAllAccount(int inStartIndex, int inRequestCount);
    }

    /// <summary>
    /// This backs the ISms contract with the same operations and parameter types, returning
    /// IAsyncOperation where ISms returns Task. Single IDs are long and batch IDs are strings. Only
    /// ISms parameter names matter to JSON callers.
    /// </summary>
    public interface IDlnaSMSServiceRT
    {
        IAsyncOperation<IList<DlnaSMSMessageRT>> SendMessage(string Address, string Body);
        IAsyncOperation<int> DeleteMessage(long Id);
        IAsyncOperation<int> DeleteMessages(string[] MessageIds);
        IAsyncOperation<int> DeleteConversation(long threadId);
        IAsyncOperation<int> DeleteConversations(string[] threadIds);
        IAsyncOperation<int> MarkConversationAsRead(long threadId);
        IAsyncOperation<int> GetUnreadMessageCount();
        IAsyncOperation<DlnaSMSConversationRT> GetConversationById(long Id);
        IAsyncOperation<IList<DlnaSMSConversationRT>> GetConversation(int inStartIndex, int inRequestCount);
        IAsyncOperation<IList<DlnaSMSMessageRT>> GetMessage(long ThreadId, int inStartIndex, int inRequestCount);
    }

    public interface IDlnaSessionServiceRT
    {
        event OnSessionClosedHandler OnSessionClosed;
        event OnSessionEventHandler OnSessionEvent;
        IAsyncOperation<bool> OpenSession();
        void CloseSession(ushort code, string reason);
        IAsyncAction SendSessionEvent(SessionEventArgs args);
        bool IsSessionOpened();
    }

    public interface IDlnaCameraServiceRT
    {
    }

    public interface IDlnaRingtoneServiceRT
    {
    }

    public interface IDlnaMiracastServiceRT
    {
    }

    /// <summary>
    /// Commands return IAsyncOperation&lt;int&gt;, while transport state and mute come back typed.
    /// Volume is set as an Int32 here, but IDlnaMediaRendererRT reports volume as a double.
    /// </summary>
    public interface IDlnaRendererConnectionRT
    {
        event RendererConnectionObserverEvent OnRendererConnectionObserverEvent;
        event RendererConnectionStreamErrorEvent OnRendererConnectionStreamErrorEvent;
        event RendererConnectionVolumeChangedEvent OnRendererConnectionVolumeChangedEvent;
        event RendererConnectionMuteChangedEvent OnRendererConnectionMuteChangedEvent;
        IAsyncOperation<int> SetAVTransportURI(IDlnaMediaItemRT item);
        IAsyncOperation<int> SetAVTransportURIByStorageFile(StorageFile file);
        IAsyncOperation<int> SetAVTransportURIByURI(String uri);
        IAsyncOperation<int> Play();
        IAsyncOperation<int> Stop();
        IAsyncOperation<int> Pause();
        IAsyncOperation<int> Seek(EnRendererConnectionSeekModeRT inSeekMode, Int32 inTarget);
        IAsyncOperation<int> GetPositionInfo();
        IAsyncOperation<EnRendererConnectionStatusRT> GetTransportState();
        IAsyncOperation<int> SetVolume(Int32 inVolume);
        IAsyncOperation<int> GetVolume();
        IAsyncOperation<int> SetMute(bool inState);
        IAsyncOperation<bool> GetMute();
    }

    /// <summary>
    /// Each Requested event carries the requested value as its argument: TimeSpan for a position,
    /// bool for mute, and double for rate and volume. The Notify methods return nothing.
    /// </summary>
    public interface IDlnaMediaRendererRT
    {
        event CheckAccessibleHandler CheckAccessibleRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, TimeSpan> CurrentTimeChangeRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, bool> MuteChangeRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, object> PauseRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, double> PlaybackRateChangeRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, object> PlayRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, SourceChangeRequestedEventArgs> SourceChangeRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, object> StopRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, object> TimeUpdateRequested;
        event TypedEventHandler<IDlnaMediaRendererRT, double> VolumeChangeRequested;
        IAsyncAction StartAsync();
        IAsyncAction StopAsync();
        string FriendlyName { get; set; }
        void NotifyDurationChange(TimeSpan duration);
        void NotifyEnded();
        void NotifyError();
        void NotifyLoadedMetadata();
        void NotifyPaused();
        void NotifyPlaying();
        void NotifyRateChange(double rate);
        void NotifySeeked();
        void NotifySeeking();
        void NotifyStopped();
        void NotifyTimeUpdate(TimeSpan currentTime);
        void NotifyVolumeChange(double volume, bool mute);
    }
}
