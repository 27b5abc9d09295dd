/*
 * Acts as the single engine instance behind the client-facing WCF calls and the device session
 * callbacks. Clients ask it for pairing and connection state, a pair URI built from a lazily bound
 * socket listener, and settings reads and writes, and they hand it user session data such as
 * clipboard text and user folders. Device session events arrive through the overridden handlers
 * and are turned into CallbackMessage pushes on NotificationChannel. Pairing state lives in
 * SettingConf and is shared by most methods. The per-user download paths are keyed by the user
 * name from the same SetUserSessionInfo call when it supplies one. Clipboard item types travel to
 * and from the device offset by SendMagicString_Result + 1.
 */
using CoreLib;
using CoreLib.Common;
using static CoreLib.SettingConfigure;
using LCService.Common;
using LCService.Wcf.Contract;
using LCService.WcfService;
using Gallaria.DLNAWinRT;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Networking.Sockets;

namespace LCService.ControlMgr
{
    public class ServiceEngine : Engine
    {
        public static string NotificationAppName = "Notification.exe";
        public static string MainAppName = "InfoBoardCONNECT.exe";

        /// <summary>
        /// Created eagerly when the class is first touched and exposed through Theonly, so every
        /// caller shares one engine and its listener, resume flag and cellar flag.
        /// </summary>
        private static readonly ServiceEngine _theOne = new ServiceEngine();
        public static ServiceEngine Theonly { get { return _theOne; } }

        /// <summary>
        /// WCF interface
        /// </summary>
        public void SetClient(Boolean? available)
        {
            // A null argument leaves the current ClientOK flag as it was instead of clearing it.
            if (available != null)
                NotificationChannel.SharedInstance.ClientOK = available.Value;
        }

        /// <summary>
        /// WCF interface
        /// </summary>
        public FuntionStatus GetFunctionStatus()
        {
            // Returns the same fixed flags on every call, independent of any pairing or connection
            // state.
            return new FuntionStatus(true, false, false);
        }

        /// <summary>
        /// WCF interface
        /// </summary>
        public PairStatus GetPairStatus()
        {
            // Paired means only that a non-blank LastPairedDevice is stored; no connection check
            // is made.
            return new PairStatus(!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice));
        }

        /// <summary>
        /// WCF interface
        /// </summary>
        public async Task<string> GetPairUri()
        {
            string uri = string.Empty;

            try
            {
                // The listener is created and bound once and then kept in the field, so later
                // calls reuse the same local port.
                if (listener == null)
                {
                    listener = new StreamSocketListener();
                    // The connection handler is attached before binding so no incoming connection
                    // can arrive without it.
                    listener.ConnectionReceived += OnDeviceConnection;
                    // An empty service name lets the system choose the local port, which is then
                    // read back from listener.Information.LocalPort.
                    var laddr = listener.BindServiceNameAsync(string.Empty);
                    await laddr;
                }

                // The address list is refreshed first so the URI reflects the current network
                // adapters.
                CoreLib.NetWorkChangeMgr.ReCheckNetwork();
                foreach (var addr in NetWorkChangeMgr.mCurrentIPv4LocalHostAddressList)
                {
                    if (uri != string.Empty) uri += "#";
                    uri += addr + ":" + listener.Information.LocalPort;
                }
            }
            catch (Exception e)
            {
                // Errors that map to a known socket status are logged and swallowed, so the caller
                // gets an empty or partly built URI; other exceptions are rethrown.
                if (SocketError.GetStatus(e.HResult) == SocketErrorStatus.Unknown)
                    throw;

                SimpleLogger.LogError("Start listening failed with error: " + e.Message);
                EventLogger.Log("Start listening failed with error: " + e.Message);
            }

            return uri;
        }

        public bool StartNewProcess(ProcessInfo pInfo)
        {
            if (pInfo == null)
            {
                SimpleLogger.LogError("Null processInfo, check.");
                return false;
            }

            bool ret = true;
            try
            {
                // Trims the caller's ProcessInfo in place; a null CommandLine throws here and ends
                // in the catch, which returns false.
                pInfo.CommandLine = pInfo.CommandLine.Trim();

                // A bare file name with no directory part is resolved against the service's base
                // directory, e.g. "Notification.exe" becomes BaseDirectory\Notification.exe; paths
                // that carry a directory are left unchanged.
                if (Path.GetFileName(pInfo.CommandLine) == pInfo.CommandLine)
                {
                    pInfo.CommandLine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pInfo.CommandLine);
                }

                // A leading space is added before the parameters, so with empty Parameters the
                // argument string is a single space.
                ret = Common.ProcessEx.StartProcessAsCurrentUser(pInfo.CommandLine, " " + pInfo.Parameters, null, true);
            }
            catch (Exception e)
            {
                SimpleLogger.LogError("StartNewProcess: " + e);
                ret = false;
            }

            return ret;
        }

        internal MobileInfo GetLastPairedDeviceInfo()
        {
            // Model, OS and protocol values come from the stored settings, while the cellar flag
            // is the in-memory value last set by HandleCellarChanged.
            return new MobileInfo(SettingConf.LastPairedDevModleName, SettingConf.LastPairedDevOSVersion,
                SettingConf.LastPairedAndroidOSVersion, SettingConf.LastPairedDevProtocolVersion, _isCurrentDeviceSupportCellar);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or observe failures; every exception is
        /// caught and logged here.
        /// </summary>
        internal async void SendMagicText(ClipboardItem item)
        {
            try
            {
                await DlnaEngine.SelectedDevice.SendMagicText(
                    new MagicTextTransferNotificationInfoRT
                    {
                        Content = item.Content,
                        Transfertype = (Int32)item.Type + TransferPhotoVideoResult.SendMagicString_Result + 1
                    });
            }
            catch (Exception e)
            {
                SimpleLogger.LogError("SendMagicText: " + e);
            }
        }

        internal void SetUserSessionInfo(UserSessionInfo info)
        {
            if (info == null)
                return;

            SimpleLogger.LogInfo("User session information connected.");

            // Clipboard text is forwarded only when it is non-blank and a device is paired;
            // otherwise only a log line is written.
            if (!String.IsNullOrWhiteSpace(info.ClipboardString))
            {
                SimpleLogger.LogInfo("ClipboardString connected: " + info.ClipboardString);

                if (!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice))
                {
                    // Only the first line is used to detect the content type, but the full
                    // clipboard string is sent on.
                    string str = new StringReader(info.ClipboardString).ReadLine();

                    Dictionary<ClipboardItemType, int> matches = new Dictionary<ClipboardItemType, int>();

                    // Walks every ClipboardItemType and records each type's match index; the loop
                    // ends early right after a type whose index is 0.
                    var it = Enum.GetValues(typeof(ClipboardItemType)).GetEnumerator();
                    int min = int.MaxValue;
                    while (it.MoveNext() && min != 0)
                    {
                        var t = (ClipboardItemType)it.Current;
                        matches.Add(t, RegexHelper.GetMagicTextIndex(str, t));
                        // Despite its name, min holds the index of the type just added, so the
                        // early exit fires on a 0 for that type.
                        min = matches.Last().Value;
                    }

                    // Picks the type whose index equals the smallest recorded index. For example,
                    // indices {A: int.MaxValue, B: 5, C: 0} end the loop after C, and C is chosen.
                    var first = matches.FirstOrDefault(kvp => kvp.Value == matches.Values.Min());
                    // An index of int.MaxValue for the chosen type is treated as no type matching,
                    // so no event is sent.
                    if (first.Value != int.MaxValue)
                    {
                        SimpleLogger.LogInfo("Send clipboard event to client: " + info.ClipboardString);
                        NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.ClipboardStringAdded,
                                new ClipboardItem(first.Key, info.ClipboardString)));
                    }
                    else
                    {
                        SimpleLogger.LogInfo("Clipboard not contain specified type of content, event cancelled.");
                    }
                }
                else
                {
                    SimpleLogger.LogInfo("Not paired, cancel clipboard event to client.");
                }
            }
                
            // The user name is stored before the folder paths below because those paths are keyed
            // by _currentUserName; when UserName is blank, the name already stored is used as the
            // key.
            if (!String.IsNullOrWhiteSpace(info.UserName))
            {
                SettingConfigure._currentUserName = info.UserName;
                NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.ActiveUserChanged));
            }

            if (!String.IsNullOrWhiteSpace(info.MyPictures))
            {
                // Each known user folder gets an InfoBoardCONNECT subfolder as its default
                // download target; blank folders leave the earlier default untouched.
                DefaultSettingConfigure.defaultSettingcs.PhotoDownloadPath = new KeyValuePair<string, string>(
                SettingConfigure._currentUserName, Path.Combine(info.MyPictures, "InfoBoardCONNECT"));
            }

            if (!String.IsNullOrWhiteSpace(info.MyVideos))
            {
                DefaultSettingConfigure.defaultSettingcs.VideoDownloadPath = new KeyValuePair<string, string>(
                SettingConfigure._currentUserName, Path.Combine(info.MyVideos, "InfoBoardCONNECT"));
            }

            if (!String.IsNullOrWhiteSpace(info.MyDoc))
            {
                DefaultSettingConfigure.defaultSettingcs.DocDownloadPath = new KeyValuePair<string, string>(
                SettingConfigure._currentUserName, Path.Combine(info.MyDoc, "InfoBoardCONNECT"));
            }

            if (!String.IsNullOrWhiteSpace(info.MyMusic))
            {
                DefaultSettingConfigure.defaultSettingcs.MusicDownloadPath = new KeyValuePair<string, string>(
                SettingConfigure._currentUserName, Path.Combine(info.MyMusic, "InfoBoardCONNECT"));
            }

            if (!String.IsNullOrWhiteSpace(info.AppData))
            {
                _currentUserAppData = info.AppData;
            }
        }

        internal async Task SendTypedSessionEvent(int type)
        {
            // Any failure from the device call propagates to the awaiting caller.
            await DlnaEngine.SelectedDevice.SendSessionEvent(type);
        }

        /// <summary>
        /// Returns true when the current user is unknown, when a device is paired without a
        /// recorded user, or when nothing is paired. It returns false only if a device is paired to
        /// a user other than userName, or other than the current user when userName is blank.
        /// </summary>
        internal bool GetPermissionStatus(string userName)
        {
            if (String.IsNullOrWhiteSpace(SettingConfigure._currentUserName))
            {
                SimpleLogger.LogError("Check _currentUserName.");
                return true;
            }

            if (!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice) && String.IsNullOrWhiteSpace(SettingConf.LastPairedUser))
            {
                SimpleLogger.LogError("Check LastPairedUser.");
                return true;
            }

            bool ret = true;
            if (String.IsNullOrWhiteSpace(userName))
            {
                if (!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice) && SettingConf.LastPairedUser != SettingConfigure._currentUserName)
                    ret = false;
            }
            else if (!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice) && SettingConf.LastPairedUser != userName)
                ret = false;

            SimpleLogger.LogInfo("Permission status to client: " + ret);

            return ret;
        }

        public PairStatus RemovePair()
        {
            // The same not-paired status is returned whether or not a pair existed. The change
            // message is pushed only when a pair was actually removed.
            PairStatus pairStatus = new PairStatus(false);
            if (!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice))
            {
                string removedDevice = SettingConf.LastPairedDevice;
                SettingConf.LastPairedDevice = String.Empty;
                // Clearing LastPairedDevice is what makes GetPairStatus report unpaired from now
                // on; the paired user is cleared with it.
                SettingConf.LastPairedUser = String.Empty;

                NotificationChannel.SharedInstance.IbNotifyer = null;
                NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.PairStatusChanged, pairStatus));
                SimpleLogger.LogInfo(new StringBuilder().AppendFormat("Pair was removed: {0}.", removedDevice));
            }
            
            return new PairStatus(false);
        }

        /// <summary>
        /// Bound lazily by GetPairUri and kept for the life of the engine.
        /// </summary>
        private StreamSocketListener listener = null;
        public async Task<ConnectionStatus> TryResumeConnection()
        {
            // If a resume is already running or a session is open, the current state is reported
            // without starting another attempt.
            if (_resuming || IsSessionOpened())
                return new ConnectionStatus(IsSessionOpened());

            _resuming = true;

            var ret = new ConnectionStatus(false);
            try
            {
                var status = GetPairStatus();
                // Resume is tried only when paired and the stored device host is on the same
                // network; new Uri throws if the stored value is not an absolute URI, and that
                // exception reaches the caller.
                if (status.Paired && IsSameNetwork(new Uri(SettingConf.LastPairedDevice).Host))
                {
                    // Connected is reported only when fetching device information from the stored
                    // URI succeeds and a session is open afterwards.
                    if (await GetCurrentDeviceInforFromUri(SettingConf.LastPairedDevice))
                    {
                        if (IsSessionOpened())
                        {
                            ret.Connected = true;
                        }
                    }
                }
            }
            finally
            {
                // Reset in finally so an exception does not leave later resume attempts blocked
                // forever.
                _resuming = false;
            }

            return ret;
        }

        private bool _resuming = false;
        public Task<ConnectionStatus> Disconnect()
        {
            // Reports disconnected at once without waiting; the client hears of the actual closure
            // through SelectedDevice_OnSessionClosed.
            DlnaEngine.SelectedDevice.Disconnect();
            return Task.FromResult(new ConnectionStatus(false));
        }

        public ConnectionStatus GetConnectionStatus()
        {
            return new ConnectionStatus(IsSessionOpened());
        }

        /// <summary>
        /// The value must match the type expected by each case, e.g. a string for paths and a
        /// Boolean for flags, or the cast throws InvalidCastException. LastPairedDevice has no case
        /// here and falls to the default throw.
        /// </summary>
        public void SetSettingValue(SettingType type, Object value)
        {
            switch (type)
            {
                case SettingType.PhotoDownloadPath:
                    SettingConf.PhotoDownloadPath = (String)value;
                    break;

                case SettingType.VideoDownloadPath:
                    SettingConf.VideoDownloadPath = (String)value;
                    break;

                case SettingType.FileTransferNotificationEnabled:
                    SettingConf.FileTransferNotificationEnabled = (Boolean)value;
                    break;

                case SettingType.ClipboardTransferNotificationEnabled:
                    SettingConf.ClipboardTransferNotificationEnabled = (Boolean)value;
                    if (!String.IsNullOrWhiteSpace(SettingConf.LastPairedDevice))
                    {
                        // Turning this setting on or off restarts the session keeper only while a
                        // device is paired.
                        MainService.StartSessionKeeperThread();
                    }
                    break;

                case SettingType.ShowClipBoardOptionNotification:
                    SettingConf.ShowClipBoardOptionNotification = (Boolean)value;
                    break;

                case SettingType.DocDownloadPath:
                    SettingConf.DocDownloadPath = (String)value;
                    break;

                case SettingType.MusicDownloadPath:
                    SettingConf.MusicDownloadPath = (String)value;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("Please check SettingType.");
            }
        }

        public Object GetSettingValue(SettingType type)
        {
            Object ret = null;
            switch (type)
            {
                case SettingType.PhotoDownloadPath:
                    // Path settings are read through GetPathValue by property name rather than
                    // from the property directly.
                    ret = SettingConf.GetPathValue(nameof(SettingConf.PhotoDownloadPath));
                    break;

                case SettingType.VideoDownloadPath:
                    ret = SettingConf.GetPathValue(nameof(SettingConf.VideoDownloadPath));
                    break;

                case SettingType.FileTransferNotificationEnabled:
                    ret = SettingConf.FileTransferNotificationEnabled;
                    break;

                case SettingType.ClipboardTransferNotificationEnabled:
                    ret = SettingConf.ClipboardTransferNotificationEnabled;
                    break;

                case SettingType.ShowClipBoardOptionNotification:
                    ret = SettingConf.ShowClipBoardOptionNotification;
                    break;

                case SettingType.LastPairedDevice:
                    ret = SettingConf.LastPairedDevice;
                    break;

                case SettingType.DocDownloadPath:
                    ret = SettingConf.GetPathValue(nameof(SettingConf.DocDownloadPath));
                    break;

                case SettingType.MusicDownloadPath:
                    ret = SettingConf.GetPathValue(nameof(SettingConf.MusicDownloadPath));
                    break;

                default:
                    throw new ArgumentOutOfRangeException("Please check SettingType.");
            }

            return ret;
        }

        protected override void SelectedDevice_OnSessionClosed(ushort code, string reason)
        {
            // The batch transfer client is released before the client hears of the disconnection.
            BatchTransferrer.SharedInstance.UninitClient();

            NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.ConnectionStatusChanged, new ConnectionStatus(false)));
            SimpleLogger.LogInfo(new StringBuilder().AppendFormat("Disconnect from device: {0}. code: {1}. reason: {2}."
                , SettingConf.LastPairedDevModleName, code, reason));
        }

        protected override void SelectedDevice_OnSessionEventArrived(SessionEventArgs args)
        {
            // The listed events and any unknown event are ignored; only background, cellar and
            // magic-text events are acted on.
            switch (args.EventType)
            {
                case TransferPhotoVideoResult.InstantTransferClosed:
                case TransferPhotoVideoResult.DownloadNotifyClosed:
                case TransferPhotoVideoResult.DownloadNotifyOpen:
                case TransferPhotoVideoResult.DownloadAnythingClosed:
                case TransferPhotoVideoResult.PriorityChanged:
                case TransferPhotoVideoResult.ClipboardSwitcherClosed:
                case TransferPhotoVideoResult.CallSwitcherClosed:
                case TransferPhotoVideoResult.HaouBianFanClosed:
                case TransferPhotoVideoResult.URLSchemeOpen:
                    break;

                case TransferPhotoVideoResult.MobileBackgroundOpen:
                case TransferPhotoVideoResult.MobileBackgroundClosed:
                    HandleMobileBackground(args);
                    break;

                case TransferPhotoVideoResult.CellarChanged:
                    HandleCellarChanged(args);
                    break;

                case TransferPhotoVideoResult.SendMagicString_Result:
                    HandleMagicString((MagicTextTransferNotificationInfoRT)args.EventArgs);
                    break;

                default:
                    break;
            }
        }

        private void HandleMobileBackground(SessionEventArgs args)
        {
            // MobileBackgroundOpen maps to GoBackground and MobileBackgroundClosed to
            // BackgroundDisconnected.
            MobileBackgroundType type = args.EventType == TransferPhotoVideoResult.MobileBackgroundOpen ? MobileBackgroundType.GoBackground : MobileBackgroundType.BackgroundDisconnected;
            CallbackMessage message = new CallbackMessage(CallbackMessageType.MobileGoBackground, type);
            NotificationChannel.SharedInstance.PushMessage(message);
        }

        private void HandleCellarChanged(SessionEventArgs args)
        {
            // EventArgs must be a boxed Boolean for this event; the value is later reported by
            // GetLastPairedDeviceInfo.
            _isCurrentDeviceSupportCellar = (Boolean)args.EventArgs;
        }

        private void HandleMagicString(MagicTextTransferNotificationInfoRT mtItem)
        {
            // Reverses the offset added in SendMagicString, e.g. Transfertype
            // SendMagicString_Result + 3 gives type value 2.
            ClipboardItemType type = (ClipboardItemType)(mtItem.Transfertype - TransferPhotoVideoResult.SendMagicString_Result - 1);
            ClipboardItem item = new ClipboardItem(type, mtItem.Content);
            CallbackMessage message = new CallbackMessage(CallbackMessageType.MagicTextReceived, item);
            NotificationChannel.SharedInstance.PushMessage(message);
        }
    }
}
