/*
 * Holds the connection to one DLNA media server device: the device object, its media browser, the
 * per-device service objects, and a session whose incoming events are fanned out to public events.
 * The static part builds the shared DLNA library in InitDLNA and watches devices joining and
 * leaving, handing servers to DMSMgr and renderers to DmrDmcMgr. SetupDMS or ChangeCurDMS creates
 * the services from a device, opens the session, then reads the server's search and sort
 * capabilities. The browsing methods use those capability strings to decide whether search and
 * sort arguments are passed on. InitDLNA must run before any method that touches m_DlnaLibrary,
 * and a device must be connected before browsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gallaria.DLNAWinRT;
using Windows.Foundation;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Storage;
using Windows.ApplicationModel.Core;

using CoreLib.Common;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;

namespace CoreLib
{
    /// <summary>
    /// DLNA remote application engine
    /// </summary>
    public sealed class DlnaEngine
    {
        /// <summary>
        /// One instance is created when the type loads. ChangeCurDMS replaces it with the instance
        /// it runs on, and UninitDLNAComponent clears the browser on whichever instance is held
        /// here.
        /// </summary>
        private static DlnaEngine _SelectedDevice = new DlnaEngine();

        /// <summary>
        /// Several methods replace this browser: GetMediaAllItemsAsync and GetUploadUri when given
        /// a device, and CheckDMSIsSupportSearch. It can therefore belong to a device other than
        /// m_curDMSDev.
        /// </summary>
        public Gallaria.DLNAWinRT.IDlnaMediaBrowserRT m_curDevbrowser;
        private Gallaria.DLNAWinRT.IDlnaMediaDeviceRT m_curMediaDevice;
        private Gallaria.DLNAWinRT.IDlnaSMSServiceRT m_curSMSService;
        private Gallaria.DLNAWinRT.IDlnaCameraServiceRT m_curCameraService;
        private Gallaria.DLNAWinRT.IDlnaPhoneAppServiceRT m_curAppService;
        private Gallaria.DLNAWinRT.IDlnaContactServiceRT m_curContactService;
        private Gallaria.DLNAWinRT.IDlnaPhoneServiceRT m_curPhoneCallService;
        private Gallaria.DLNAWinRT.IDlnaRingtoneServiceRT m_curRingtoneService;
        private Gallaria.DLNAWinRT.IDlnaSessionServiceRT m_curSessionService;
        private Gallaria.DLNAWinRT.IDlnaMiracastServiceRT m_curMiracastService;

        /// <summary>
        /// SetupDMS resets this to false before opening a session, and session event 1104 sets it
        /// to true.
        /// </summary>
        private bool _IsBackgroundDisconnected = false;

        /// <summary>
        /// Guards InitDLNA. It is cleared again only by UninitDLNAComponent.
        /// </summary>
        private static bool init = false;
        /// <summary>
        /// Null until InitDLNA and again after UninitDLNAComponent. CreateMediaRenderer, SetupDMS
        /// and CheckDevice use it without a null check; RefreshDev and UninitDLNAComponent do
        /// check.
        /// </summary>
        public static Gallaria.DLNAWinRT.DlnaLibraryRT m_DlnaLibrary = null;

        /// <summary>
        /// IsAllDataloaded is polled by WaitIsAllDataloaded; nothing in this class sets either
        /// flag.
        /// </summary>
        public bool IsLoadingData;
        public bool IsAllDataloaded;

        /// <summary>
        /// Raised synchronously inside InitDLNA with a null sender and null arguments, after the
        /// device handlers are attached but before the file cache is created.
        /// </summary>
        public static event EventHandler InitDlnaCompleted;

        public static DlnaEngine SelectedDevice
        {
            get
            {
                return _SelectedDevice;
            }
            set
            {
                _SelectedDevice = value;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaMediaDeviceRT MediaDevice
        {
            get
            {
                return m_curMediaDevice;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaSMSServiceRT SMSService
        {
            get
            {
                return m_curSMSService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaCameraServiceRT CameraService
        {
            get
            {
                return m_curCameraService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaPhoneAppServiceRT AppService
        {
            get
            {
                return m_curAppService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaContactServiceRT ContactService
        {
            get
            {
                return m_curContactService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaPhoneServiceRT PhoneCallService
        {
            get
            {
                return m_curPhoneCallService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaRingtoneServiceRT RingtoneService
        {
            get
            {
                return m_curRingtoneService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaSessionServiceRT SessionServiceRT
        {
            get
            {
                return m_curSessionService;
            }
        }

        public Gallaria.DLNAWinRT.IDlnaMiracastServiceRT MiracastService
        {
            get
            {
                return m_curMiracastService;
            }
        }

        public bool IsBackgroundDisconnected
        {
            get
            {
                return _IsBackgroundDisconnected;
            }
            set
            {
                _IsBackgroundDisconnected = value;
            }
        }

        /// <summary>
        /// Backing field for the private m_curDMSDev property; GetCurrentDlnaDMSDevice returns it
        /// directly.
        /// </summary>
        private Gallaria.DLNAWinRT.IDlnaDeviceRT _m_curDMSDev = null;
        private Gallaria.DLNAWinRT.IDlnaDeviceRT m_curDMSDev
        {
            get
            {
                return _m_curDMSDev;
            }
            set
            {
                _m_curDMSDev = value;
            }
        }
        public Gallaria.DLNAWinRT.IDlnaDeviceRT GetCurrentDlnaDMSDevice()
        {
            return _m_curDMSDev;
        }

        /// <summary>
        /// Capability strings returned by the browser. Null means they have not been read yet or
        /// were cleared; an empty string means the server reported none. ChangeCurDMS treats a null
        /// search capability as a reason to reconnect.
        /// </summary>
        private string m_curDevSearchcap;
        private string m_curDevSortcap;
        /// <summary>
        /// True when the server reported any search capability. Otherwise the answer comes from
        /// dlnaContainerIDConstants.IsSupportedDMSType for the current device. So with an empty
        /// capability string, search support depends only on the device type check.
        /// </summary>
        public bool IsSupportSearch()
        {
            bool bIsSupported = false;
            bIsSupported = !string.IsNullOrEmpty(m_curDevSearchcap);
            if (!bIsSupported)
                bIsSupported = dlnaContainerIDConstants.IsSupportedDMSType(m_curDMSDev);
            return bIsSupported;
        }

        /// <summary>
        /// Returns the device's UDN. It returns an empty string when no device is selected or when
        /// reading the attributes throws.
        /// </summary>
        public string GetCurDMSDeviceID()
        {
            string id = "";
            try
            {
                if (GetCurrentDlnaDMSDevice() != null)
                {
                    id = GetCurrentDlnaDMSDevice().GetDeviceAttributes().UDN;
                }
            }
            catch
            {

            }
            return id;
        }

        /// <summary>
        /// Same result as GetCurDMSDeviceName: the device's attribute name, or an empty string when
        /// there is no device or reading it throws.
        /// </summary>
        public string CurDMSDeviceName
        {
            get
            {
                string name = "";
                try
                {
                    if (GetCurrentDlnaDMSDevice() != null)
                    {
                        name = GetCurrentDlnaDMSDevice().DeviceAttributes.Name;
                    }
                }
                catch
                {

                }
                return name;
            }
        }

        public string GetCurDMSDeviceName()
        {
            string name = "";
            try
            {
                if (GetCurrentDlnaDMSDevice() != null)
                {
                    name = GetCurrentDlnaDMSDevice().DeviceAttributes.Name;
                }
            }
            catch
            {

            }
            return name;
        }

        /// <summary>
        /// Polls every 100 ms. It returns only once IsAllDataloaded becomes true or
        /// DlnaData.LoadCanceled is set; it has no time limit of its own.
        /// </summary>
        public async Task WaitIsAllDataloaded()
        {
            while (!IsAllDataloaded)
            {
                if (DlnaData.LoadCanceled)
                    break;
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// Only the first call since start or since UninitDLNAComponent does anything; the flag is
        /// set before the work is done, so a failed
        /// start is not tried again. A failure while loading container ID constants is logged and
        /// startup goes on.
        /// </summary>
        public static void InitDLNA()
        {
            if (init)
                return;
            init = true;
            try
            {
                // Reads log-setting.xml, as the DLNA library starts its own logger; without the
                // file logging stays off.
                EventLogger.Init();
                try
                {
                    // Kept in its own try, so a failure here is logged and the library is still
                    // built.
                    dlnaContainerIDConstants.InitConstants();
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
                m_DlnaLibrary = new Gallaria.DLNAWinRT.DlnaLibraryRT();
                m_DlnaLibrary.OnDlnaDeviceObserverEvent += m_DlnaLibrary_OnDlnaDeviceObserverEvent;
                m_DlnaLibrary.OnDlnaLibraryErrorEvent += m_DlnaLibrary_OnDlnaLibraryErrorEvent;
                // A subscriber that throws ends the outer try. The exception is logged there, and
                // the cache instance below is then not created.
                if (InitDlnaCompleted != null)
                {
                    InitDlnaCompleted.Invoke(null, null);
                }
                // The cache of files fetched from media servers, which photo playback and the
                // thumbnails of server items read through CacheFileMgr.Theonly.
                var cacheReady = CacheFileMgr.CreateInstance();
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// A direct pass-through to the library, so InitDLNA must have run first, or m_DlnaLibrary
        /// is null.
        /// </summary>
        public static Gallaria.DLNAWinRT.IDlnaMediaRendererRT CreateMediaRenderer(Gallaria.DLNAWinRT.DlnaDeviceAttributesRT attr, string protocolInfo)
        {
            return m_DlnaLibrary.CreateMediaRenderer(attr, protocolInfo);
        }

        /// <summary>
        /// Shows the resource message with the product name substituted. Any failure while looking
        /// up or showing it is swallowed.
        /// </summary>
        private static void ShowOtherDLNAAppRunning()
        {
            try
            {
                Utils.ShowMessage(Utils.ReplaceProducename(AppResouceLibrary.ResourceLib.GetString("OtherDLNAApplicationIsRunning")), "", true);
            }
            catch
            {
            }
        }

        private static void m_DlnaLibrary_OnDlnaLibraryErrorEvent(Gallaria.DLNAWinRT.DlnaErrorCodeRT errorCode, string errorMessage)
        {
        }

        /// <summary>
        /// Only the observer handler is detached; the init flag is cleared, so calling InitDLNA
        /// again rebuilds the library.
        /// </summary>
        public static void UninitDLNAComponent()
        {
            if (m_DlnaLibrary != null)
            {
                // Clears only the browser on the selected instance. Its device, services and
                // session stay as they were.
                _SelectedDevice.m_curDevbrowser = null;
                m_DlnaLibrary.OnDlnaDeviceObserverEvent -= m_DlnaLibrary_OnDlnaDeviceObserverEvent;
                m_DlnaLibrary = null;
                init = false;
            }
        }

        private static void m_DlnaLibrary_OnDlnaDeviceObserverEvent(Gallaria.DLNAWinRT.IDlnaDeviceRT curDev, bool join)
        {
            try
            {
                Gallaria.DLNAWinRT.EnDeviceTypeRT devType = curDev.GetDeviceType();
                if (devType == Gallaria.DLNAWinRT.EnDeviceTypeRT.DHSERVER)
                {
                    if (curDev.GetDeviceAttributes().LocationURL != null && curDev.GetDeviceAttributes().LocationURL.Contains("http://127.0.0.1"))
                    {
                        return;
                    }
                    DMSMgr.TheOnly.AddorDeleteDMSDevice(curDev, join);
                }
                else if (devType == Gallaria.DLNAWinRT.EnDeviceTypeRT.DHRENDERER)
                {
                    // If the location cannot be parsed, for example a null URL that makes new Uri
                    // throw, the empty catch lets the renderer through to DmrDmcMgr rather than
                    // skipping it.
                    try
                    {
                        if (DlnaUtils.CheckLoopBack(new Uri(curDev.DeviceAttributes.LocationURL).Host))
                        {
                            return;
                        }
                    }
                    catch
                    {
                    }
                    DmrDmcMgr.SharedInstance.AddorDeleteDMRDevice(curDev, join);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Device information cached by GetMobileInfo. CreateMiracastService reads it, and
        /// Disconnect clears it.
        /// </summary>
        private DlnaDeviceInformationRT _mobileInfor = null;

        /// <summary>
        /// All session-derived events use this delegate. Each receives the EventArgs object carried
        /// by the incoming session event.
        /// </summary>
        public delegate void SMSEventHandler(Object args);

        /// <summary>
        ///  SMS event for application to handle
        /// </summary>
        public event DlnaEngine.SMSEventHandler SMSMessageReceived;
        public event DlnaEngine.SMSEventHandler SMSMessageSent;
        public event DlnaEngine.SMSEventHandler SMSPhoneCallInComing;
        public event DlnaEngine.SMSEventHandler SMSBatteryCharged;
        public event DlnaEngine.SMSEventHandler SMSAppPackageChanged;

        public event OnSessionClosedHandler OnSessionClosed;
        public event OnSessionEventHandler OnSessionEvent;

        public event DlnaEngine.SMSEventHandler SMSConversationChanged;
        public event DlnaEngine.SMSEventHandler SMSContactChanged;
        public event DlnaEngine.SMSEventHandler SMSCallLogChanged;
        public event DlnaEngine.SMSEventHandler SMSMessageChanged;
        public event DlnaEngine.SMSEventHandler MobileSwitchToBackground;
        public event DlnaEngine.SMSEventHandler BackgroundDisconnected;
        public event DlnaEngine.SMSEventHandler SMSAppNotifitionInfoComming;
        public event DlnaEngine.SMSEventHandler MagicTextNotificationComming;

        /// <summary>
        /// Detaches from, and closes if open, any previous session before creating a new one from
        /// m_curDMSDev, so the device must be set first. Success needs both OpenSession returning
        /// true and IsSessionOpened afterwards. On failure only the event handler is removed: the
        /// closed handler stays attached and the field keeps the unopened service.
        /// </summary>
        private async Task<bool> InitSessionService()
        {
            bool bIsSupported = false;
            if (m_curSessionService != null)
            {
                m_curSessionService.OnSessionEvent -= OnSessionEventHandler;
                m_curSessionService.OnSessionClosed -= OnSessionClosedHandler;
                if (m_curSessionService.IsSessionOpened())
                {
                    m_curSessionService.CloseSession(DlnaSessionCloseCodeRT.SESSION_MANUALLY_DISCONNECT, "Closed by pConnect Client");
                }
            }
            // Throws when m_curDMSDev is null; both callers run this inside a try.
            m_curSessionService = m_curDMSDev.CreateSessionService();
            m_curSessionService.OnSessionEvent += OnSessionEventHandler;
            m_curSessionService.OnSessionClosed += OnSessionClosedHandler;
            bool retVal = await m_curSessionService.OpenSession();
            bIsSupported = retVal;
            if (m_curSessionService.IsSessionOpened() == false)
            {
                bIsSupported = false;
            }

            if (bIsSupported == false)
            {
                m_curSessionService.OnSessionEvent -= OnSessionEventHandler;
            }

            return bIsSupported;
        }

        /// <summary>
        ///  Function  : Disconnect DMS device and clear all service
        /// </summary>
        public void Disconnect()
        {

            // The session field itself is not cleared and its closed handler stays attached. If
            // the session then reports closure, OnSessionClosedHandler raises OnSessionClosed and
            // clears the field. m_curDMSDev is left set.
            if (m_curSessionService != null)
            {
                m_curSessionService.OnSessionEvent -= OnSessionEventHandler;
                m_curSessionService.CloseSession(DlnaSessionCloseCodeRT.SESSION_MANUALLY_DISCONNECT, "Closed by pConnect Client");
            }

            // Search and sort capabilities are reset to null, so a later ChangeCurDMS to the same
            // device reads them again.
            m_curDevbrowser = null;
            m_curMediaDevice = null;
            m_curSMSService = null;
            m_curCameraService = null;
            m_curAppService = null;
            m_curContactService = null;
            m_curPhoneCallService = null;
            m_curRingtoneService = null;
            m_curMiracastService = null;
            _mobileInfor = null;
            m_curDevSearchcap = m_curDevSortcap = null;
            // CurDev is read by CheckDlnaDevice when it builds its error message.
            CurDev = null;
        }

        /// <summary>
        /// Acts only while a session exists and someone subscribes to OnSessionClosed. It detaches
        /// itself before raising the event, so a repeated close notification from the same service
        /// is not forwarded twice, and then drops the session. With no subscriber the field stays
        /// set.
        /// </summary>
        private void OnSessionClosedHandler(UInt16 code, string reason)
        {
            if (m_curSessionService != null && OnSessionClosed != null)
            {
                m_curSessionService.OnSessionClosed -= OnSessionClosedHandler;
                OnSessionClosed.Invoke(code, reason);
                m_curSessionService = null;
            }
        }

        /// <summary>
        /// Every event is first forwarded whole to OnSessionEvent while a session exists. The
        /// numeric EventType then selects one specific event, which is raised even if the session
        /// field is null. Codes not listed here reach only OnSessionEvent.
        /// </summary>
        private void OnSessionEventHandler(SessionEventArgs args)
        {
            if (m_curSessionService != null && OnSessionEvent != null)
            {
                OnSessionEvent.Invoke(args);
            }
            switch (args.EventType)
            {
                case 200:
                    if (SMSMessageReceived != null)
                    {
                        SMSMessageReceived.Invoke(args.EventArgs);
                    }
                    break;
                case 201:
                    if (SMSMessageSent != null)
                    {
                        SMSMessageSent.Invoke(args.EventArgs);
                    }
                    break;
                case 300:
                    if (SMSPhoneCallInComing != null)
                    {
                        SMSPhoneCallInComing.Invoke(args.EventArgs);
                    }
                    break;

                case 400:
                    if (SMSBatteryCharged != null)
                    {
                        SMSBatteryCharged.Invoke(args.EventArgs);
                    }
                    break;
                case 500:
                    if (SMSAppPackageChanged != null)
                    {
                        SMSAppPackageChanged.Invoke(args.EventArgs);
                    }
                    break;
                case 203:
                    if (SMSConversationChanged != null)
                    {
                        SMSConversationChanged.Invoke(args.EventArgs);
                    }
                    break;
                case 600:
                    if (SMSContactChanged != null)
                    {
                        SMSContactChanged.Invoke(args.EventArgs);
                    }
                    break;
                case 700:
                    if (SMSCallLogChanged != null)
                    {
                        SMSCallLogChanged.Invoke(args.EventArgs);
                    }
                    break;
                // Codes 1000, 800 and 900 raise no event; they mark the photo, music and video
                // cache lists dirty respectively.
                case 1000:
                    DlnaPhotoCacheList.TheOnly.SetDatacacheIsDirty();
                    break;
                case 800:
                    DlnaMusicCacheList.TheOnly.SetDatacacheIsDirty();
                    break;
                case 900:
                    DlnaVideoCacheList.TheOnly.SetDatacacheIsDirty();
                    break;
                case 202:
                    if (SMSMessageChanged != null)
                    {
                        SMSMessageChanged.Invoke(args.EventArgs);
                    }
                    break;

                case 1103:
                    if (MobileSwitchToBackground != null)
                    {
                        MobileSwitchToBackground.Invoke(args.EventArgs);
                    }
                    break;
                // The flag is set before subscribers run, so they already see
                // IsBackgroundDisconnected as true.
                case 1104:
                    IsBackgroundDisconnected = true;
                    if (BackgroundDisconnected != null)
                    {
                        BackgroundDisconnected.Invoke(args.EventArgs);
                    }
                    break;
                case 1200:
                    if (SMSAppNotifitionInfoComming != null)
                    {
                        SMSAppNotifitionInfoComming.Invoke(args.EventArgs);
                    }
                    break;
                case 1300:
                    if (MagicTextNotificationComming != null)
                    {
                        MagicTextNotificationComming.Invoke(args.EventArgs);
                    }
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        ///  Function  : Connect to the DMS device at the given URI and create its services
        /// </summary>
        /// <param name="dmsUri">URI of the DMS device description</param>
        /// <returns>true if the device and its session were set up. Otherwise false</returns>
        public async Task<bool> SetupDMS(string dmsUri)
        {
            // Order matters: the device comes from the URI, then the browser and media device,
            // then the phone-side services, then the session, and only then the capabilities. The
            // ringtone and Miracast services are not created here. A malformed URI or any failure
            // is logged and gives false.
            bool bIsSupported = false;
            try
            {
                // Needs InitDLNA to have run. Otherwise m_DlnaLibrary is null, and the resulting
                // exception is logged as a failure.
                m_curDMSDev = await m_DlnaLibrary.CreateDeviceFromUri(new Uri(dmsUri));

                m_curDevbrowser = m_curDMSDev.CreateMediaBrowser();
                m_curMediaDevice = m_curDMSDev.CreateMediaDevice();

                m_curSMSService = m_curDMSDev.CreateSMSService();
                m_curContactService = m_curDMSDev.CreateContactService();
                m_curCameraService = m_curDMSDev.CreateCameraService();
                m_curAppService = m_curDMSDev.CreatePhoneAppService();
                m_curPhoneCallService = m_curDMSDev.CreatePhoneService();
                IsBackgroundDisconnected = false;
                bool retVal = await InitSessionService();
                // Returning here leaves the new device and its services in place, but the
                // capability strings keep their previous values.
                if (!retVal)
                {
                    return false;
                }

                // A failure reading search capabilities reaches the outer catch, so the result is
                // false even though the session is open. A failure reading sort capabilities is
                // ignored and the old sort value stays.
                m_curDevSearchcap = await m_curDevbrowser.GetSearchCapabilitiesAsync();
                try
                {
                    m_curDevSortcap = await m_curDevbrowser.GetSortCapabilitiesAsync();
                }
                catch { }

                bIsSupported = true;
            }
            catch (OpenSource.UPnP.UPnPCustomException dlnaException)
            {
                EventLogger.Log("DlnaEngine class SetupDMS function got an UPnPCustomException exception : " + dlnaException.Message + ", StackTrace : " + dlnaException.StackTrace);
            }
            catch (Exception e)
            {
                EventLogger.Log("DlnaEngine class SetupDMS function got an exception : " + e.Message + ", StackTrace : " + e.StackTrace);
            }

            return bIsSupported;
        }

        /// <summary>
        /// Creates the Miracast service only when GetMobileInfo has already cached information that
        /// reports Miracast support. It does so once, until Disconnect clears the service.
        /// </summary>
        public void CreateMiracastService()
        {
            if (_mobileInfor != null && _mobileInfor.IsSupportMiracast && m_curMiracastService == null)
            {
                m_curMiracastService = m_curDMSDev.CreateMiracastService();
            }
        }
        /// <summary>
        /// Fetches device information only when nothing is cached or a refresh is forced. Each
        /// fetch also records in the settings whether the OS name contains "android", ignoring
        /// case; for example "Android 9" gives true.
        /// </summary>
        public async Task<DlnaDeviceInformationRT> GetMobileInfo(bool bForceRefresh = false)
        {

            if (_mobileInfor == null || bForceRefresh)
            {
                _mobileInfor = await m_curMediaDevice.GetDeviceInformation();

                SettingConfigure.SettingConf.LastSystemIsAndroid = ((_mobileInfor.OSName.ToLowerInvariant().Contains("android")) ? true : false);
            }
            return _mobileInfor;
        }

        /// <summary>
        /// Uses the cached information when present, so it asks the device at most once until
        /// Disconnect or a forced refresh.
        /// </summary>
        public async Task<bool> IsAndroidDevice()
        {
            await GetMobileInfo();

            if (_mobileInfor.OSName.ToLowerInvariant().Contains("android"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The DeviceInformation last passed to ChangeCurDMS; Disconnect sets it to null.
        /// </summary>
        public DeviceInformation CurDev { get; set; }
        /// <summary>
        /// For a DLNA media source, services and the session are rebuilt only when the device
        /// differs or search capabilities were never read or were cleared. A repeat call for the
        /// same connected device therefore returns false without touching anything, so the result
        /// means "rebuilt", not "connected". Any other source clears everything through Disconnect.
        /// </summary>
        public async Task<bool> ChangeCurDMS(DeviceInformation devInfo)
        {
            bool bRetVal = false;
            CurDev = devInfo;
            if (devInfo.SourceDevice_Type == MediaLibraryDef.Source_Type.Dlna_Media)
            {
                try
                {
                    if (m_curDMSDev != devInfo.DlnaDev || m_curDevSearchcap == null)
                    {
                        m_curDMSDev = devInfo.DlnaDev;

                        m_curDevbrowser = m_curDMSDev.CreateMediaBrowser();
                        m_curMediaDevice = m_curDMSDev.CreateMediaDevice();

                        m_curSMSService = m_curDMSDev.CreateSMSService();
                        m_curContactService = m_curDMSDev.CreateContactService();
                        m_curCameraService = m_curDMSDev.CreateCameraService();
                        m_curAppService = m_curDMSDev.CreatePhoneAppService();
                        m_curPhoneCallService = m_curDMSDev.CreatePhoneService();

                        var discRet = await InitSessionService();

                        m_curDevSearchcap = await m_curDevbrowser.GetSearchCapabilitiesAsync();
                        m_curDevSortcap = await m_curDevbrowser.GetSortCapabilitiesAsync();
                        bRetVal = true;
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
            }
            else
            {
                m_curDMSDev = null;
                m_curDevbrowser = null;
                m_curMediaDevice = null;
                m_curSMSService = null;
                m_curContactService = null;
                m_curCameraService = null;
                m_curAppService = null;
                m_curPhoneCallService = null;
                m_curRingtoneService = null;
                Disconnect();
                m_curDevSearchcap = null;
                m_curDevSortcap = null;
            }
            IsSupportSearch();
            // Set in both branches and whatever the outcome, so a non-DLNA selection also makes
            // this instance the selected one.
            SelectedDevice = this;

            return bRetVal;
        }
        /// <summary>
        /// Replaces only the device, browser and capability strings. Services and the session still
        /// belong to the previous device. The non-DLNA branch clears those four fields without
        /// calling Disconnect, so the session stays open.
        /// </summary>
        public async Task<bool> CheckDMSIsSupportSearch(DeviceInformation devInfo)
        {
            bool bRetVal = false;
            if (devInfo.SourceDevice_Type == MediaLibraryDef.Source_Type.Dlna_Media)
            {
                try
                {
                    m_curDMSDev = devInfo.DlnaDev;

                    m_curDevbrowser = m_curDMSDev.CreateMediaBrowser();

                    m_curDevSearchcap = await m_curDevbrowser.GetSearchCapabilitiesAsync();
                    m_curDevSortcap = await m_curDevbrowser.GetSortCapabilitiesAsync();
                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
            }
            else
            {
                m_curDMSDev = null;
                m_curDevbrowser = null;
                m_curDevSearchcap = null;
                m_curDevSortcap = null;
            }
            IsSupportSearch();
            return bRetVal;
        }
        /// <summary>
        /// Looks up the default container ID for the task type in dlnaContainerIDConstants and
        /// fetches that item with the current browser.
        /// </summary>
        public IAsyncOperation<Gallaria.DLNAWinRT.IDlnaMediaItemRT> GetMediaRootItemAsync(MediaLibraryDef.eTaskType eType, MediaLibraryDef.eViewType eViewType = MediaLibraryDef.eViewType.TYPE_FOLDER_VIEW)
        {

            string strId = dlnaContainerIDConstants.getMetroLinkDefaultID(eType);
            return m_curDevbrowser.GetMediaItemAsync(strId);
        }
        public IAsyncOperation<Gallaria.DLNAWinRT.IDlnaMediaItemRT> GetMediaItemAsync(string strId)
        {
            return m_curDevbrowser.GetMediaItemAsync(strId);
        }

        public IAsyncAction DeleteMediaItemAsync(string strId)
        {
            return m_curDevbrowser.DeleteObject(strId);
        }
        public IAsyncAction DeleteMediaItemsAsync(string[] strId)
        {
            return m_curDevbrowser.DeleteObjects(strId);
        }

        /// <summary>
        /// Walks the direct children of strId. Each child container is expanded through
        /// GetAllMediasAsync, the queue-based walk below. Items that carry a RefID are left out;
        /// only items without one are added to totalList.
        /// </summary>
        public async Task GetAllMediasAsync2(string strId, IList<IDlnaMediaItemRT> totalList)
        {
            var mediaItems = await m_curDevbrowser.GetMediaItemsAsync(strId, 0, 0, null, "*", "", false);
            foreach (var item in mediaItems)
            {
                if (item.BasicProperties.isContainer == true)
                {
                    await GetAllMediasAsync(item.BasicProperties.ID, totalList);
                }
                else
                {
                    if (string.IsNullOrEmpty(item.BasicProperties.RefID))
                    {
                        totalList.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Walks the subtree breadth-first, using mediaList as a queue. Top-level containers are
        /// queued. Each dequeued container has all its children appended, and each dequeued item
        /// without a RefID is collected. For a root holding item x and folder A, where A holds item
        /// y and folder B, totalList gets x, then y, then B's items, level by level.
        /// </summary>
        public async Task GetAllMediasAsync(string strId, IList<Gallaria.DLNAWinRT.IDlnaMediaItemRT> totalList)
        {
            List<Gallaria.DLNAWinRT.IDlnaMediaItemRT> mediaList = new List<IDlnaMediaItemRT>();
            var mediaItems = await m_curDevbrowser.GetMediaItemsAsync(strId, 0, 0, null, "*", "", false);
            foreach (var item in mediaItems)
            {
                if (item.BasicProperties.isContainer == true)
                {
                    mediaList.Add(item);
                }
                else
                {
                    if (string.IsNullOrEmpty(item.BasicProperties.RefID))
                    {
                        totalList.Add(item);
                    }
                }
            }

            while (mediaList.Count() > 0)
            {
                IDlnaMediaItemRT curFolder = mediaList.ElementAt(0);
                if (curFolder.BasicProperties.isContainer == true)
                {
                    mediaItems = await m_curDevbrowser.GetMediaItemsAsync(curFolder.BasicProperties.ID, 0, 0, null, "*", "", false);
                    mediaList.AddRange(mediaItems);
                }
                else
                {
                    if (string.IsNullOrEmpty(curFolder.BasicProperties.RefID))
                    {
                        totalList.Add(curFolder);
                    }
                }
                mediaList.RemoveAt(0);
            }
        }
        /// <summary>
        /// A null device keeps the current device and browser. A given device replaces the shared
        /// browser for all later calls. When a search is asked for but IsSupportSearch is false,
        /// paging, sort and the search text are all ignored, and every non-reference item under
        /// strId is gathered client-side on a thread-pool task.
        /// </summary>
        public IAsyncOperation<IList<IDlnaMediaItemRT>> GetMediaAllItemsAsync(Gallaria.DLNAWinRT.IDlnaDeviceRT curDev, string strId, int inStartIndex, int inRequestCount, string strSort = null, string strSearch = null)
        {
            if (curDev == null)
                curDev = m_curDMSDev;
            else
            {
                m_curDevbrowser = curDev.CreateMediaBrowser();
            }

            if (m_curDevbrowser == null)
            {
                m_curDevbrowser = curDev.CreateMediaBrowser();
            }
            if (strSearch != null)
            {
                // Sort is blanked whenever a search is given. If sort capabilities are also empty,
                // it becomes null at the next step.
                strSort = "";
                if (!IsSupportSearch())
                {
                    IList<Gallaria.DLNAWinRT.IDlnaMediaItemRT> totalLists = new List<Gallaria.DLNAWinRT.IDlnaMediaItemRT>();
                    return AsyncInfo.Run(async token => await Task.Run<IList<Gallaria.DLNAWinRT.IDlnaMediaItemRT>>(async () =>
                    {
                        await GetAllMediasAsync(strId, totalLists);
                        return totalLists;
                    }));
                }
            }

            // Sort is dropped when the server reported no sort capability. Search is dropped when
            // there is no search capability or the container is not "0". Example: a search with
            // empty search capabilities but a device type that IsSupportSearch accepts becomes a
            // plain browse of strId.
            if (string.IsNullOrEmpty(m_curDevSortcap))
                strSort = null;
            if (string.IsNullOrEmpty(m_curDevSearchcap))
                strSearch = null;
            else
            {
                if (!strId.Equals("0"))
                    strSearch = null;
            }
            return m_curDevbrowser.GetMediaItemsAsync(strId, inStartIndex, inRequestCount, strSearch, "*", strSort, false);
        }
        /// <summary>
        /// Unlike GetMediaAllItemsAsync, a given device is used only to create a browser when none
        /// exists; it never replaces the current one. A search request always asks for start 0 and
        /// count 1 with an empty sort, and the search text is dropped when no search capability was
        /// reported.
        /// </summary>
        public IAsyncOperation<IList<IDlnaMediaItemRT>> GetMediaItemsAsync(Gallaria.DLNAWinRT.IDlnaDeviceRT curDev, string strId, int inStartIndex, int inRequestCount, string strSort = null, string strSearch = null)
        {
            if (curDev == null)
                curDev = m_curDMSDev;
            if (m_curDevbrowser == null)
            {
                m_curDevbrowser = curDev.CreateMediaBrowser();
            }

            if (strSearch != null)
            {
                if (m_curDevSearchcap == null || m_curDevSearchcap.Length == 0)
                    strSearch = null;
                return m_curDevbrowser.GetMediaItemsAsync(strId, 0, 1, strSearch, "*", "", false);
            }
            else
            {
                if (m_curDevSortcap == null || m_curDevSortcap.Length == 0)
                    strSort = null;
            }
            return m_curDevbrowser.GetMediaItemsAsync(strId, inStartIndex, inRequestCount, null, "*", strSort, false);
        }
        /// <summary>
        /// Passes the search text through unconditionally with start and count 0. Sort is kept only
        /// when the server reported sort capabilities.
        /// </summary>
        public IAsyncOperation<IList<IDlnaMediaItemRT>> GetMediaItemSupportSearchsAsync(string strId, string strSort = null, string strSearch = null)
        {
            if (string.IsNullOrEmpty(m_curDevSortcap))
                strSort = null;
            return m_curDevbrowser.GetMediaItemsAsync(strId, 0, 0, strSearch, "*", strSort, false);
        }

        /// <summary>
        /// Shows the network-unavailable message. Failures while looking it up or showing it are
        /// swallowed, and being async void, callers cannot await it.
        /// </summary>
        private async void CheckCurDMSStatus(string sUDN, string devName, string hostURL)
        {
            try
            {
                string message = AppResouceLibrary.ResourceLib.GetString("NetworkIsNotAvailableAgain");
                Utils.ShowMessage(message, "", true);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Returns null instead of throwing when the container ID lookup fails; the failure is
        /// logged.
        /// </summary>
        public string getDMSContainerID(MediaLibraryDef.eTaskType eType, MediaLibraryDef.eViewType eViewType)
        {
            string strID;
            try
            {
                strID = dlnaContainerIDConstants.getDMSContainerID(m_curDMSDev, eType, eViewType);
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "getDMSContainerID() " + ex.Message);
                return null;
            }
            return strID;
        }
        /// <summary>
        /// Creates a browser if none exists, then asks the library whether the current device
        /// answers. Any exception, such as a null device or an uninitialised library, gives false.
        /// </summary>
        public async Task<bool> CheckDevice()
        {

            try
            {
                if (m_curDevbrowser == null)
                {
                    m_curDevbrowser = m_curDMSDev.CreateMediaBrowser();
                }
                if (await m_DlnaLibrary.CheckDeviceAvailable(m_curDMSDev))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Returns null when the device is available, or when it is not and ShowError is false.
        /// Otherwise it returns the formatted message built from CurDev.ModleName, which assumes
        /// CurDev is set.
        /// </summary>
        public async Task<string> CheckDlnaDevice(bool ShowError = true)
        {
            string errorString = null;
            bool devAvailable = await CheckDevice();
            if (!devAvailable)
            {
                if (ShowError)
                {
                    errorString = string.Format(AppResouceLibrary.ResourceLib.GetString("DMSNotAvailableFromDMS"), CurDev.ModleName);
                }
                return errorString;
            }
            return errorString;
        }
        /// <summary>
        /// Does nothing before InitDLNA. Being async void, callers cannot await the refresh or see
        /// its errors.
        /// </summary>
        public static async void RefreshDev()
        {
            if (m_DlnaLibrary != null)
            {
                await m_DlnaLibrary.Refresh();
            }
        }

        /// <summary>
        /// Follows the same device and browser rule as GetMediaAllItemsAsync. The OS check uses the
        /// selected instance's device information, which may not be this instance's. The second
        /// argument passed to the browser is true for non-Android devices, including when no
        /// information is available.
        /// </summary>
        public async Task<Uri> GetUploadUri(Gallaria.DLNAWinRT.IDlnaDeviceRT curDev, string strId)
        {
            if (curDev == null)
                curDev = m_curDMSDev;
            else
            {
                m_curDevbrowser = curDev.CreateMediaBrowser();
            }

            if (m_curDevbrowser == null)
            {
                m_curDevbrowser = curDev.CreateMediaBrowser();
            }
            Gallaria.DLNAWinRT.DlnaDeviceInformationRT deviceInformation = await SelectedDevice.GetMobileInfo();
            bool isAndroid = deviceInformation != null && deviceInformation.OSName.ToLowerInvariant().Contains("android");

            return await m_curDevbrowser.GetUploadUri(strId, !isAndroid);
        }

        /// <summary>
        /// Does nothing when no session exists; otherwise it sends an event carrying only the given
        /// type.
        /// </summary>
        public async Task SendSessionEvent(int eventType)
        {
            if (m_curSessionService != null)
            {
                SessionEventArgs args = new SessionEventArgs();
                args.EventType = eventType;
                await m_curSessionService.SendSessionEvent(args);
            }
        }

        /// <summary>
        /// Sent as event type 1300, the same code that incoming events route to
        /// MagicTextNotificationComming. It does nothing without a session.
        /// </summary>
        public async Task SendMagicText(MagicTextTransferNotificationInfoRT magicText)
        {
            if (m_curSessionService != null)
            {
                SessionEventArgs args = new SessionEventArgs();
                args.EventType = 1300;
                args.EventArgs = magicText;
                await m_curSessionService.SendSessionEvent(args);
            }
        }
    }
}
