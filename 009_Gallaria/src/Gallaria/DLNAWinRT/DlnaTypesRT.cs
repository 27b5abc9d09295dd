using System;
using Windows.Storage;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// What a server or renderer says of itself in its description (and the pConnect X_ProductCap
    /// field); also what the PC's own renderer announces.
    /// </summary>
    public class DlnaDeviceAttributesRT
    {
        public string Name;
        public string UDN;
        public string ManufacturerName;
        public string ManufacturerURL;
        public string PresentationURL;
        public string DeviceIconURL;
        public string LocationURL;
        public string ModelName;
        public string ModelDescription;
        public string ModelNumber;
        public string ModelURL;
        public string ProtocolVersion;
        public string MinimumCompatibilityProtocolVersion;
        public string CryptographyProtocolVersion;
    }

    /// <summary>
    /// One application installed on the phone, as GetAppInfo lists it.
    /// </summary>
    public class DlnaAppInfoRT
    {
        public string PackageName;
        public string Name;
        public string VersionName;
        public DateTime FirstInstallTime;
        public DateTime LastUpdateTime;
        public int AppSize;
        public Uri AppIconUri;
        public Uri ApkDownloadUri;
        public bool IsSystem;
        public bool OnSdcard;
    }

    /// <summary>
    /// A contact that AddContact created, with its position in the phone's list.
    /// </summary>
    public class DlnaContactWrapperRT
    {
        public DlnaContactRT contact;
        public uint position;
    }

    /// <summary>
    /// One ringtone of the phone, as GetRingtoneList and GetRingtone hand it out; no caller reads a
    /// member of it yet.
    /// </summary>
    public class DlnaRingtoneRT
    {
    }

    /// <summary>
    /// The phone's ringtone kinds, sent to it as their numbers; no caller names one yet.
    /// </summary>
    public enum RINGTONE_TYPE
    {
    }

    /// <summary>
    /// Android's CallLog.Calls types.
    /// </summary>
    public enum CALL_TYPE
    {
        CALL_TYPE_INCOMING = 1,
        CALL_TYPE_OUTGOING = 2,
        CALL_TYPE_MISSED = 3
    }

    public enum EnDeviceTypeRT
    {
        DHSERVER,
        DHRENDERER
    }

    /// <summary>
    /// A renderer's transport state, named as UPnP's AVTransport names them.
    /// </summary>
    public enum EnRendererConnectionStatusRT
    {
        UNKNOWN,
        NO_MEDIA_PRESENT,
        PLAYING,
        PAUSED_PLAYBACK,
        STOPPED,
        TRANSITIONING,
        CUSTOM,
        EN_STATUS_ERROR_OCCURRED
    }

    public enum EnRendererConnectionPlaymodeRT
    {
        NORMAL,
        SHUFFLE,
        REPEATONE,
        REPEATALL,
        RANDOM,
        INTRO
    }

    public enum EnRendererConnectionSeekModeRT
    {
        EN_SEEK_REL_TIME
    }

    public enum DlnaErrorCodeRT
    {
        DLNA_BIND_SSDP_PORT_ERROR
    }

    /// <summary>
    /// The MPEG-2 container kinds DlnaMediaParserRT_mpeg2 tells apart (the _T forms carry time
    /// stamps).
    /// </summary>
    public enum DlnaMediaContainerType
    {
        CT_UNKNOWN,
        CT_MPEG_TS_ISO,
        CT_MPEG_TS_JP,
        CT_MPEG_TS_JP_T,
        CT_MPEG_TS,
        CT_MPEG_TS_T,
        CT_MPEG_ES,
        CT_MPEG_PS
    }

    public delegate bool CheckAccessibleHandler(string host, string user_agent);

    public delegate void DlnaLibraryErrorEvent(DlnaErrorCodeRT errorCode, string errorMessage);

    public delegate void DlnaDeviceObserverEvent(IDlnaDeviceRT device, bool join);

    public delegate void RendererConnectionObserverEvent(IDlnaRendererConnectionRT sender, EnRendererConnectionStatusRT status);

    public delegate void RendererConnectionStreamErrorEvent(IDlnaRendererConnectionRT sender, StorageFile file);

    public delegate void RendererConnectionVolumeChangedEvent(IDlnaRendererConnectionRT sender, uint volume);

    public delegate void RendererConnectionMuteChangedEvent(IDlnaRendererConnectionRT sender, bool mute);

    /// <summary>
    /// One DLNA profile check: gives the profile of a file or null when it is not of that kind.
    /// </summary>
    internal interface DlnaMediaParserRT_profile
    {
        DlnaProfile Probe(MediaParser.CMediaParser parser, StorageFile file);
    }
}
