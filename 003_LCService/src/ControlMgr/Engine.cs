/*
 * Pairs the service with a remote device and keeps that connection tied to the local network.
 * OnDeviceConnection handles an incoming StreamSocketListener connection. It reads a
 * length-prefixed URI and accepts it only when IsSameNetwork places its host on a local IPv4
 * subnet. It then stores the URI as the paired device and sets up the DLNA session through
 * GetCurrentDeviceInforFromUri. The network-status handler reuses IsSameNetwork to disconnect a
 * paired device that is no longer on any local subnet. _pairing, checked and set under _pairLock,
 * stops a second connection from starting a pairing while one is in progress.
 */
namespace LCService.ControlMgr
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Net.Sockets;
    using System.Net.NetworkInformation;

    using CoreLib;
    using CoreLib.Common;
    using System.Net;
    using Windows.Networking;
    using Gallaria.DLNAWinRT;

    public class Engine
    {
        /// <summary>
        /// Its initializer runs before the constructor body, so a derived constructor that changes
        /// it is too late to affect the constructor's check.
        /// </summary>
        protected bool _needInitWhenStart = true;

        /// <summary>
        /// Makes Init's subscriptions happen at most once per instance.
        /// </summary>
        private bool hasCreated = false;
        /// <summary>
        /// True while a connection is being handled. The check and set happen under _pairLock, and
        /// the finally block clears it.
        /// </summary>
        private bool _pairing = false;
        private  Object _pairLock = new Object();
        /// <summary>
        /// Base folder for the notification file path built once pairing succeeds.
        /// </summary>
        public string _currentUserAppData = string.Empty;

        /// <summary>
        /// User of the last successful pairing. A different user pairing next clears the transfer
        /// history.
        /// </summary>
        protected string _previousPairedUser = string.Empty;

        /// <summary>
        /// Starts true and is overwritten from the device information once a session is opened.
        /// </summary>
        protected bool _isCurrentDeviceSupportCellar = true;
        /// <summary>
        /// Hooks the session events of the selected device before anything else, then initialises
        /// DLNA event handling.
        /// </summary>
        protected Engine()
        {           
            // Subscribe the events
            CoreLib.DlnaEngine.SelectedDevice.OnSessionClosed += new OnSessionClosedHandler(SelectedDevice_OnSessionClosed);
            CoreLib.DlnaEngine.SelectedDevice.OnSessionEvent += new OnSessionEventHandler(SelectedDevice_OnSessionEventArrived);

            if (_needInitWhenStart)
            {
                LCService.DataService.ServiceBase.InitDlnaEvent();

            }

            LCService.Wcf.Contract.SimpleLogger.LogInfo("Service engine start.");
        }

        /// <summary>
        /// Empty in this class, so session events have no effect unless a derived class overrides
        /// it.
        /// </summary>
        protected virtual void SelectedDevice_OnSessionEventArrived(SessionEventArgs args)
        {
        }

        protected virtual void SelectedDevice_OnSessionClosed(ushort code, string reason)
        {
        }

        /// <summary>
        /// Registers the transfer-queue and network-status handlers and creates the device manager
        /// instance. Repeated calls only write the entry and exit log lines.
        /// </summary>
        public async Task Init()
        {
            EventLogger.FunctionLog("Engine", "Init", true);

            if (!hasCreated)
            {
                hasCreated = true;

                StatesMgr.SkipPairing = true;

                TransferMgr.TheOnly.TransferQueue.VectorChanged += TransferQueue_VectorChanged;

                // Subscribe InitDlnaEvent Thread
                DlnaEngine.InitDlnaCompleted += (sender, e) =>
                {
                };

                // Init the device manager instance
                DMSMgr.TheOnly.Instance();

                // Initial network monitor thread.
                Windows.Networking.Connectivity.NetworkInformation.NetworkStatusChanged += new Windows.Networking.Connectivity.NetworkStatusChangedEventHandler(NetworkInformation_NetworkStatusChanged);

                LCService.Wcf.Contract.SimpleLogger.LogInfo("DLNA engine initlized.");
            }

            EventLogger.FunctionLog("Engine", "Init", false);
        }

        /// <summary>
        /// Only logs entry and exit for each change to the transfer queue.
        /// </summary>
        private void TransferQueue_VectorChanged(Windows.Foundation.Collections.IObservableVector<object> sender, Windows.Foundation.Collections.IVectorChangedEventArgs @event)
        {
            EventLogger.FunctionLog("Engine", "TransferQueue_VectorChanged", true);

            EventLogger.FunctionLog("Engine", "TransferQueue_VectorChanged", false);
        }

        /// <summary>
        /// Tells clients whether any network is available. If a device is still connected but its
        /// stored host is no longer on a local subnet, it reports a lost connection and
        /// disconnects.
        /// </summary>
        private async void NetworkInformation_NetworkStatusChanged(object sender)
        {
            WcfService.NotificationChannel.SharedInstance.PushMessage(new LCService.Wcf.Contract.CallbackMessage(LCService.Wcf.Contract.CallbackMessageType.NetworkChanged, new LCService.Wcf.Contract.NetworkConnectionStatus(System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())));

            // The cast assumes the running instance is a ServiceEngine, which supplies the
            // connection status.
            if ((this as ServiceEngine).GetConnectionStatus().Connected)
            {
                // LastPairedDevice must hold an absolute URI here, because its host is what gets
                // tested.
                if (!IsSameNetwork(new Uri(CoreLib.SettingConfigure.SettingConf.LastPairedDevice).Host))
                {
                    LCService.Wcf.Contract.SimpleLogger.LogInfo("Close connection since network we are using disconnected..");
                    WcfService.NotificationChannel.SharedInstance.PushMessage(new LCService.Wcf.Contract.CallbackMessage(LCService.Wcf.Contract.CallbackMessageType.ConnectionStatusChanged, new LCService.Wcf.Contract.ConnectionStatus(false)));
                    DlnaEngine.SelectedDevice.Disconnect();
                }
            }
        }

        /// <summary>
        /// The expected message is a 4-byte unsigned length followed by that many bytes holding the
        /// device URI. A short read at either step ends handling without pairing.
        /// </summary>
        protected async void OnDeviceConnection(Windows.Networking.Sockets.StreamSocketListener sender, Windows.Networking.Sockets.StreamSocketListenerConnectionReceivedEventArgs args)
        {
            lock (_pairLock)
            {
                // A pairing already under way, or a stored paired device, rejects the new
                // connection, so a second pairing needs LastPairedDevice cleared first.
                if (_pairing || !string.IsNullOrWhiteSpace(SettingConfigure.SettingConf.LastPairedDevice))
                {
                    LCService.Wcf.Contract.SimpleLogger.LogInfo("Reenter pair process, cancelled.");
                    return;
                }
                LCService.Wcf.Contract.SimpleLogger.LogInfo("Start pair process.");
                _pairing = true;
            }

            Windows.Networking.HostName remoteAddress = args.Socket.Information.RemoteAddress;
            Windows.Storage.Streams.DataReader reader = new Windows.Storage.Streams.DataReader(args.Socket.InputStream);

            string strUri = string.Empty;

            try
            {
                uint currentLen = await reader.LoadAsync(sizeof(uint));
                uint remainedLen = 0;

                if (currentLen == sizeof(uint))
                {
                    remainedLen = reader.ReadUInt32();

                    // LoadAsync can return fewer bytes than asked for. The string is read only
                    // when the whole announced length arrived.
                    uint actualLen = await reader.LoadAsync(remainedLen);

                    if (remainedLen == actualLen)
                    {
                        strUri = reader.ReadString(actualLen);

                        // A URI whose host is not a local IPv4 address is refused before any
                        // setting is changed.
                        if (IsSameNetwork(new Uri(strUri).Host))
                        {
                            SettingConfigure.SettingConf.LastPairedDevice = strUri;                       

                            if (SettingConfigure.SettingConf.ClipboardTransferNotificationEnabled)
                            {
                                MainService.StartSessionKeeperThread();
                            }
                            
                            SettingConfigure.SettingConf.LastPairedUser = CoreLib.SettingConfigure._currentUserName;

                            LCService.WcfService.NotificationChannel.SharedInstance.IbNotifyer = IbNotifyService.GetService(_currentUserAppData + System.IO.Path.DirectorySeparatorChar + @"Contoso\InfoBoard\IBIF\CNCT_NOTIFY.bin");
                            SettingConfigure.SettingConf.bQRCodePairing = true;

                            // History is cleared only when an earlier pairing exists and was made
                            // by a different user. The first pairing after start keeps it.
                            if (!string.IsNullOrWhiteSpace(_previousPairedUser) && !_previousPairedUser.Equals(CoreLib.SettingConfigure._currentUserName))
                            {
                                BatchTransferrer.SharedInstance.ClearTransferHistory();
                            }
                            _previousPairedUser = CoreLib.SettingConfigure._currentUserName;

                            WcfService.NotificationChannel.SharedInstance.PushMessage(new LCService.Wcf.Contract.CallbackMessage(LCService.Wcf.Contract.CallbackMessageType.PairStatusChanged, new LCService.Wcf.Contract.PairStatus(true)));

                            LCService.Wcf.Contract.SimpleLogger.LogInfo(new StringBuilder().AppendFormat("Pair ok with device: {0}.", strUri));
                        }
                        else
                        { 
                            LCService.Wcf.Contract.SimpleLogger.LogInfo(new StringBuilder().AppendFormat("Paird but not same network: {0}:{1}.", CoreLib.NetWorkChangeMgr.mCurrentIPv4LocalHostAddressList, strUri));
                            // The finally block still runs on this return, so _pairing is cleared
                            // even though no session is set up.
                            return;
                        }

                        // Session setup runs only after the pairing settings and notifications are
                        // in place.
                        await GetCurrentDeviceInforFromUri(strUri);
                    }
                }
            }
            catch (Exception exception)
            {
                CoreLib.Common.EventLogger.Log("OnDeviceConnection got an error = " + exception.Message);
                // Every exception is logged. Those that SocketError maps to Unknown are also
                // logged as errors with the full stack.
                if (Windows.Networking.Sockets.SocketError.GetStatus(exception.HResult) == Windows.Networking.Sockets.SocketErrorStatus.Unknown)
                {
                    LCService.Wcf.Contract.SimpleLogger.LogError("OnDeviceConnection unknown error: " + exception.ToString());
                }
            }
            finally
            {
                // Cleared on every exit after the lock step, so the next connection can pair.
                _pairing = false;
            }
        }

        /// <summary>
        /// Returns true when the IPv4 host shares a subnet with any local IPv4 address. Empty
        /// input, non-IPv4 text and IPv6 addresses give false, and any exception gives true.
        /// </summary>
        public bool IsSameNetwork(string host)
        {
            bool isSameNetwork = false;

            if (string.IsNullOrEmpty(host))
            {
                return false;
            }
            try
            {
                IReadOnlyList<HostName> hostNames = null;

                string inputAddr = host;
                string addrString = string.Empty;
                string subNetMaskString = string.Empty;
                Int32 addrLength = 0;
                IPAddress addr = null;

                if (!IPAddress.TryParse(inputAddr, out addr) || addr.AddressFamily != AddressFamily.InterNetwork)
                {
                    return false;
                }
                byte[] inputAddrBytes = addr.GetAddressBytes();
                // The input address, local addresses and masks all go through BitConverter the
                // same way, so the AND comparison holds whatever the machine's byte order.
                UInt32 inputAddrUInt32 = BitConverter.ToUInt32(inputAddrBytes, 0);

                byte[] addrBytes;
                UInt32 addrUInt32;
                UInt32 subNetMaskUInt32;

                var profiles = Windows.Networking.Connectivity.NetworkInformation.GetConnectionProfiles();

                // Calls GetHostNames again until it returns a list.
                while (
                    hostNames == null)
                {
                    hostNames = Windows.Networking.Connectivity.NetworkInformation.GetHostNames();
                    if (hostNames != null)
                    {
                        break;
                    }
                }


                foreach (HostName name in hostNames)
                {
                    if (name.Type != HostNameType.Ipv4 || string.IsNullOrEmpty(name.RawName))
                    {
                        continue;
                    }

            
                    addrString = name.RawName;
                    addr = IPAddress.Parse(addrString);

                    addrBytes = addr.GetAddressBytes();
                    addrUInt32 = BitConverter.ToUInt32(addrBytes, 0);

                    addrLength = Convert.ToInt32(name.IPInformation.PrefixLength);
                    // The mask is 2^32 minus 2^(32-prefix). For prefix 24 that is 4294967296 - 256
                    // = 4294967040, whose binary digits split into 8-bit groups to give
                    // 255.255.255.0.
                    String mask = (Math.Pow(2, 32) - Math.Pow(2, 32 - addrLength)).ToString();
                    String mask2 = Convert.ToString(Convert.ToUInt32(mask), 2);
                    subNetMaskString = Convert.ToUInt32(mask2.Substring(0, 8), 2).ToString() + "." + Convert.ToUInt32(mask2.Substring(8, 8), 2).ToString() + "." + Convert.ToUInt32(mask2.Substring(16, 8), 2).ToString() + "." + Convert.ToUInt32(mask2.Substring(24, 8), 2).ToString();

                    addr = IPAddress.Parse(subNetMaskString);
                    addrBytes = addr.GetAddressBytes();
                    subNetMaskUInt32 = BitConverter.ToUInt32(addrBytes, 0);

                    if ((inputAddrUInt32 & subNetMaskUInt32) == (addrUInt32 & subNetMaskUInt32))
                    {
                        isSameNetwork = true;
                        break;
                    }

                }

                return isSameNetwork;
            }
            catch (Exception exp)
            {
                // Failing to read local addresses counts as the same network, so pairing and
                // existing connections are not refused.
                isSameNetwork = true;
                LCService.Wcf.Contract.SimpleLogger.LogError("Cannot finish get network profile: " + exp.ToString());
            }

            return isSameNetwork;
        }

        /// <summary>
        /// Returns true once SetupDMS succeeds and device information is found, even if no session
        /// is open. The connection is announced to clients only when a session is open.
        /// </summary>
        public async Task<bool> GetCurrentDeviceInforFromUri(string strUri)
        {
            // With a count of 1, SetupDMS is attempted exactly once.
            int retryNum = 1;

            bool setupDmsResult = false;

            while (retryNum-- > 0 && (setupDmsResult == false))
            { 
                setupDmsResult = await DlnaEngine.SelectedDevice.SetupDMS(strUri);
                LCService.Wcf.Contract.SimpleLogger.LogInfo(new StringBuilder().AppendFormat("SetupDMS from {0} result: {1}.", strUri, setupDmsResult));
            }


            if (setupDmsResult)
            {
                DeviceInformation devInfo = DMSMgr.TheOnly.GetDeviceInfor(DlnaEngine.SelectedDevice.GetCurrentDlnaDMSDevice());

                if (devInfo != null)
                {
                    await devInfo.GetMobileInfoAsync(true);

                    if (IsSessionOpened())
                    {
                        // Get if current device support cellar.
                        ServiceEngine.Theonly._isCurrentDeviceSupportCellar = devInfo.IsSupportCellar;

                        // Points the batch transfer client at the port and host taken from the
                        // paired URI.
                        BatchTransferrer.SharedInstance.InitClient(new Uri(strUri).Port, new Uri(strUri).Host);
                        // Tell the client we are connected.
                        WcfService.NotificationChannel.SharedInstance.PushMessage(new LCService.Wcf.Contract.CallbackMessage(LCService.Wcf.Contract.CallbackMessageType.ConnectionStatusChanged, new LCService.Wcf.Contract.ConnectionStatus(true)));
                        LCService.Wcf.Contract.SimpleLogger.LogInfo(new StringBuilder().AppendFormat("Connceted with device: {0}.", SettingConfigure.SettingConf.LastPairedDevModleName));
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the session service for null first, so a device without one reads as not opened
        /// instead of throwing.
        /// </summary>
        public  bool IsSessionOpened()
        {
            // Check if session is opened.
            return (DlnaEngine.SelectedDevice.SessionServiceRT != null && DlnaEngine.SelectedDevice.SessionServiceRT.IsSessionOpened());
        }
    }
}
