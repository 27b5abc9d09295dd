/*
 * Tracks the machine's non-loopback IPv4 addresses and reacts when the network changes, and holds
 * one Wi-Fi Direct device connection. The singleton's constructor subscribes to
 * NetworkInformation.NetworkStatusChanged. Each event rebuilds the address list under a lock and
 * logs when the set differs from the previous one. If no address remains, the network is
 * unavailable and a non-local, non-DMR item is queued, playback is stopped and a message is shown
 * on the UI dispatcher. The change handler does nothing until ReCheckNetwork has filled the list
 * once. WiFiDirectConnect and WiFiDirectDisconnect share the static wfdDevice field, which holds
 * at most one device at a time.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using CoreLib.Common;
using Windows.Devices.WiFiDirect;
using Windows.Networking;
using Windows.Networking.Connectivity;

namespace CoreLib
{
    public class NetWorkChangeMgr
    {
        /// <summary>
        /// Refreshed as a side effect of every address-list rebuild and holds all host names, not
        /// only IPv4 ones.
        /// </summary>
        public static IReadOnlyList<HostName> currentHostNames;
        /// <summary>
        /// Null until ReCheckNetwork runs; the change handler relies on this to ignore events that
        /// arrive before the first check.
        /// </summary>
        public static List<string> mCurrentIPv4LocalHostAddressList;
        /// <summary>
        /// Created on first use of the class, which also subscribes the status-changed handler in
        /// the private constructor.
        /// </summary>
        private static readonly NetWorkChangeMgr _theOneandOnly = new NetWorkChangeMgr();

        public static NetWorkChangeMgr TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }
        private NetWorkChangeMgr()
        {
            // Each change of the network status refreshes the address list that ReCheckNetwork
            // first filled.
            NetworkInformation.NetworkStatusChanged += sender => NetworkInformation_NetworkStatusChanged();
        }

        ~NetWorkChangeMgr()
        {
            WiFiDirectDisconnect();
        }
        public static void ReCheckNetwork()
        {
            mCurrentIPv4LocalHostAddressList = GetCurrentIPv4LocalHostAddressList();
        }

        /// <summary>
        /// 获取当前电脑的IPV4主机地址列表
        /// </summary>
        /// <returns></returns>
        private static List<string> GetCurrentIPv4LocalHostAddressList()
        {
            currentHostNames = NetworkInformation.GetHostNames();
            List<string> list = new List<string>();
            for (int i = 0; i < currentHostNames.Count; i++)
            {
                if (currentHostNames[i].Type == HostNameType.Ipv4 && currentHostNames[i].RawName != null && !currentHostNames[i].RawName.Equals("127.0.0.1"))
                {
                    list.Add(currentHostNames[i].RawName);
                }
            }
            return list;
        }

        /// <summary>
        /// Compares as sets of addresses: returns false when the counts differ or an old entry is
        /// missing from the new list. The old and new lists are always logged first. Returns true
        /// if logging or comparison throws.
        /// </summary>
        private static bool ListSetEquals(List<string> list1, List<string> list2)
        {
            try
            {

                EventLogger.Log("Old  IP list count = " + list1.Count);
                EventLogger.Log("New IP list count = " + list2.Count);
                foreach (var str in list1)
                {
                    EventLogger.Log("Old  IP list have this ip = " + str);
                }
                foreach (var str in list2)
                {
                    EventLogger.Log("New IP list have this ip = " + str);
                }

                if (list1.Count != list2.Count)
                {
                    return false;
                }
                for (var i = 0; i < list1.Count; i++)
                {
                    if (!list2.Contains(list1[i]))
                        return false;
                }

            }
            catch (Exception ex)
            {
                EventLogger.Log("NetWorkChangeMgr class ListSetEquals function got an error = " + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Lock object that makes the read-old, rebuild and compare steps of the change handler run
        /// one at a time.
        /// </summary>
        static object stobj = new object();

        public static async void NetworkInformation_NetworkStatusChanged()
        {
            lock (stobj)
            {
                if (mCurrentIPv4LocalHostAddressList == null)
                    return;
                // The previous list is kept so it can be compared with the freshly built one.
                List<string> oldIPAddresslist = mCurrentIPv4LocalHostAddressList;
                mCurrentIPv4LocalHostAddressList = GetCurrentIPv4LocalHostAddressList();
                if (!ListSetEquals(oldIPAddresslist, mCurrentIPv4LocalHostAddressList))
                {
                    EventLogger.Log("NetWorkChanged ,need to restart broadcast! ");
                }
                // Playback is stopped only when no IPv4 address remains and NetworkInterface also
                // reports no network; a temporary drop in addresses alone is not enough.
                if (mCurrentIPv4LocalHostAddressList.Count <= 0)
                {
                    if (NetworkInterface.GetIsNetworkAvailable() == false)
                    {
                        if (PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count > 0)  //local playing
                        {
                            // Only the first queued item is checked: local media and DMR playback
                            // keep running without a network.
                            if ((PlayqueueMgr.NowPlayQueue.CurPlayQueue[0] as MediaCommonInformation).SourceType != MediaLibraryDef.Source_Type.Local_Media &&
                                !PlayqueueMgr.NowPlayQueue.IsDmrPlayType)
                            {
                                if (UIWraper.Dispatcher != null)
                                {
                                    // The stop and the UI updates run on the UI dispatcher because
                                    // this event arrives on a non-UI thread; the call is not
                                    // awaited.
                                    UIWraper.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                                        {
                                            PlaybackMgr.GetPlaybackMgr().Stop();
                                            PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateMediaStatus(PlaybackStatus.STOPPED, true);
                                            PlaybackMgr.IsAvailable = false;
                                            PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateProgressBarStatus(false);

                                            Utils.ShowMessage(AppResouceLibrary.ResourceLib.GetString("NetworkNotAvailable"), "", true);   
                                        });
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs synchronously despite its name. It shows the lost-network message whenever the
        /// network is unavailable and returns the same availability flag.
        /// </summary>
        public static bool CheckNetworkLostAndMessageAsync()
        {
            var available = NetworkInterface.GetIsNetworkAvailable();
            if (!available)
            {
                Utils.ShowNetworklostMessage();
            }
            return available;
        }

        /// <summary>
        /// The single connected Wi-Fi Direct device, shared by the connect, status-change and
        /// disconnect paths.
        /// </summary>
        public static WiFiDirectDevice wfdDevice = null;
        /// <summary>
        /// Returns the remote host name of the first endpoint pair as a string. Returns an empty
        /// string when the id is empty, the device cannot be opened, no endpoint pair exists, or an
        /// exception is thrown. Any previously held device is released first.
        /// </summary>
        public async Task<string> WiFiDirectConnect(string deviceId)
        {
            var wfdHostName = "";
            try
            {
                if (string.IsNullOrEmpty(deviceId))
                    return wfdHostName;

                if (wfdDevice != null)
                {
                    WiFiDirectDisconnect();
                }

                wfdDevice = await WiFiDirectDevice.FromIdAsync(deviceId);
                if (wfdDevice == null)
                {
                    return wfdHostName;
                }
                // The handler drops the device as soon as its status leaves Connected, so
                // wfdDevice does not keep pointing at a dead connection.
                wfdDevice.ConnectionStatusChanged += OnWiFiDirectConnectionChanged;
                IReadOnlyList<EndpointPair> endpointPairs = wfdDevice.GetConnectionEndpointPairs();
                if (endpointPairs.Count > 0)
                {
                    EndpointPair wfdPair = endpointPairs[0];
                    EventLogger.Log($"NetWorkChangeMgr: wifi direct device {deviceId} LocalHostName = {wfdPair.LocalHostName.ToString()} RemoteHostName = {wfdPair.RemoteHostName.ToString()}");
                    wfdHostName = wfdPair.RemoteHostName.ToString();
                    return wfdHostName;
                }
            }
            catch (Exception e)
            {
                EventLogger.Log($"NetWorkChangeMgr: connect wifi direct device {deviceId} error {e}");
            }
            return wfdHostName;
        }

        /// <summary>
        /// Any status other than Connected, such as a disconnect, disposes the device and clears
        /// the shared field.
        /// </summary>
        private void OnWiFiDirectConnectionChanged(object sender, object arg)
        {
            if (wfdDevice == null)
                return;
            if (wfdDevice.ConnectionStatus != WiFiDirectConnectionStatus.Connected)
            {
                WiFiDirectDisconnect();
            }
        }

        /// <summary>
        /// Dispose errors are swallowed, and the field is cleared in finally, so a later connect
        /// always starts with no device.
        /// </summary>
        public void WiFiDirectDisconnect()
        {
            if (wfdDevice != null)
            {
                try
                {
                    wfdDevice.Dispose();
                }
                catch
                {
                }
                finally
                {
                    wfdDevice = null;
                }
            }
        }
    }
}
