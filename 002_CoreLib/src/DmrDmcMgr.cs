/*
 * Runs both sides of DLNA playback for the app. As a controller it keeps a list of discovered
 * remote renderers, holds one current renderer connection and sends it stop, set-source, play,
 * pause, seek, volume and mute commands; callers treat an int result of 0 as success. As a
 * receiver it hosts two local endpoints, a DLNA media renderer built through DlnaEngine and a
 * Windows PlayTo receiver. Their incoming requests are moved onto the UI dispatcher, applied to
 * local playback through PlayqueueMgr and MusicVideoPlaybackMgr, and answered through
 * SendMsgToDmc. State is shared through the single SharedInstance, the current connection field
 * and two static started flags. The DLNA library must be ready before a start call goes further,
 * and a MediaElement must be handed to InitPlaybackEngine_HandleDmr before its state changes are
 * reported back to the sending side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;
using Gallaria.DLNAWinRT;
using AppResouceLibrary;
using Windows.UI.Popups;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.UI.Core;
using Windows.Media.PlayTo;
using Windows.Media.Core;
using Windows.Networking.Sockets;
using System.Threading;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.Storage.Streams;
using CoreLib.Common;
using Windows.Foundation;
using Windows.Media;
using Windows.System;
using Windows.System.Profile;
using Windows.Media.SpeechRecognition;
using System.Runtime.InteropServices.WindowsRuntime;

namespace CoreLib
{
    /// <summary>
    /// Reached through SharedInstance; the static ChangecurDMR and RPStop read the connection
    /// fields through that instance rather than through an instance passed in.
    /// </summary>
    public class DmrDmcMgr
    {
        /// <summary>
        /// Returns the instance made by the static sharedInstance initializer, so it exists before
        /// any caller reads it and is never recreated.
        /// </summary>
        public static DmrDmcMgr SharedInstance
        {
            get
            {
                return sharedInstance;
            }
        }
        /// <summary>
        /// Calls InitDLNA once, then polls every 100 ms until DlnaEngine.m_DlnaLibrary is non-null.
        /// There is no timeout, so an awaiting start call does not finish until the library
        /// appears. eventInited is set on the first pass that sees the library and stays true on
        /// later calls.
        /// </summary>
        private async Task CreateUseableInstance()
        {
            DlnaEngine.InitDLNA();
            do
            {
                if (DlnaEngine.m_DlnaLibrary == null)
                {
                    await Task.Delay(100);
                }
                else if (!eventInited)
                {
                    eventInited = true;
                }
            } while (DlnaEngine.m_DlnaLibrary == null);
        }
        /// <summary>
        /// Exposes the backing vector itself; every entry added here is a DeviceInformation, so
        /// readers cast back with as.
        /// </summary>
        public ObservableVector DmrDeviceList { get { return dmrDeviceList; } }
        /// <summary>
        /// Adds a renderer when bJoin is true, or removes it when false. A DeviceInformation is
        /// built in both cases because removal matches entries by the UDN read from the device
        /// attributes. Joins are not checked for duplicates, so a UDN announced twice is listed
        /// twice, and a later leave removes only the first match.
        /// </summary>
        public void AddorDeleteDMRDevice(IDlnaDeviceRT eDev, bool bJoin)
        {
            // Serialises concurrent add and remove calls from discovery callbacks so the search
            // index found below still refers to the same entry when RemoveAt runs.
            lock (dmr_modify)
            {
                try
                {
                    DeviceInformation devInfo = new DeviceInformation();
                    DlnaDeviceAttributesRT attris = eDev.GetDeviceAttributes();
                    devInfo.SourceDevice_Type = MediaLibraryDef.Source_Type.Dlna_Media;
                    devInfo.DevName = attris.Name;
                    devInfo.DlnaDev = eDev;
                    devInfo.DevUDN = attris.UDN;
                    // Uses the device's own icon URL when it has a non-empty one, otherwise the
                    // bundled default image; SetImage resolves either one against
                    // Constant._baseUri.
                    if (attris.DeviceIconURL != null && attris.DeviceIconURL.Length > 0)
                    {
                        devInfo.SetImage(Constant._baseUri, attris.DeviceIconURL);
                    }
                    else
                    {
                        devInfo.SetImage(Constant._baseUri, "Images/skin/common/dmr_default.png");
                    }

                    if (bJoin)
                    {
                        DmrDeviceList.Add(devInfo);
                    }
                    else
                    {
                        // Linear search by UDN; pos stays -1 when no entry matches, and then
                        // nothing is removed.
                        int pos = -1;
                        for (int j = 0; j < DmrDeviceList.Count; j++)
                        {
                            if ((DmrDeviceList[j] as DeviceInformation).DevUDN == devInfo.DevUDN)
                            {
                                pos = j;
                                break;
                            }
                        }
                        // The upper-bound test also guards against the list shrinking between the
                        // search and the removal.
                        if (pos >= 0 && pos < DmrDeviceList.Count)
                        {
                            // Only during remote-controller playback does losing a device matter.
                            // CheckCurDMRStatus is async void, so this call returns at its first
                            // pending await and the RemoveAt below can run before it picks the
                            // replacement device.
                            if (PlayqueueMgr.ShouldDoDmcPlayback)
                            {
                                CheckCurDMRStatus(devInfo.DevUDN, pos);
                            }
                            dmrDeviceList.RemoveAt(pos);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a device whose attributes cannot be read, is logged and
                    // swallowed. The list is left unchanged if it happens before Add or RemoveAt.
                    EventLogger.Log(ex, ex.Message);
                }
            }
        }
        /// <summary>
        /// Acts only when the vanished UDN is the current renderer. It shows one message, then
        /// points PlayqueueMgr.CurDmrDev at the first device still listed, or at null when the list
        /// is empty. Example: list [A, B], A current and removed; after the message the list is
        /// [B], so CurDmrDev becomes B.
        /// </summary>
        private async void CheckCurDMRStatus(string sUdn, int removeId)
        {
            if (m_curDMRDev != null && sUdn == m_curDMRDev.GetDeviceAttributes().UDN)
            {
                try
                {
                    string msg = null;
                    // Both tests must agree before the loss is blamed on the local network: no
                    // local IPv4 address is known and the platform also reports no network.
                    // Otherwise the device itself is reported as gone.
                    if (NetWorkChangeMgr.mCurrentIPv4LocalHostAddressList.Count == 0 && !System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                    {
                        // The network message has two wordings, chosen by whether the current play
                        // queue still has items.
                        if (PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count > 0)
                        {
                            msg = ResourceLib.GetString("NetworkIsNotAvailableDuringPlayingDMSorSkyDrive");
                        }
                        else
                        {
                            msg = ResourceLib.GetString("DMPorDMCNetworkIsNotAvailable");
                        }
                    }
                    else
                    {
                        // The resource string is a format pattern whose first placeholder receives
                        // the lost renderer's name.
                        msg = string.Format(ResourceLib.GetString("DMRUnavailableDuringPlaying"), m_curDMRDev.DeviceAttributes.Name);
                    }
                    await Utils.ShowMessage(msg, "", true);
                }
                catch (Exception err)
                {
                    // The fallback message is not awaited, so the reset below still runs straight
                    // after a formatting or display failure.
                    Utils.ShowMessage("Unknown error occured! Error message: " + err.Message, "", true);
                }
                // Runs after the message is closed, so it sees the list after AddorDeleteDMRDevice
                // has removed the lost entry.
                PlayqueueMgr.CurDmrDev = DmrDeviceList.Count > 0 ? DmrDeviceList[0] as DeviceInformation : null;
            }
        }
        private void MarkNetWork(IReadOnlyList<HostName> currentHostNames, DeviceInformation dlnaDev)
        {
        }
        /// <summary>
        /// Backing store for DmrDeviceList; changes go through AddorDeleteDMRDevice under
        /// dmr_modify.
        /// </summary>
        ObservableVector dmrDeviceList = new ObservableVector();
        private object dmr_modify = new object();
        private DispatcherTimer updateTimer;
        /// <summary>
        /// Trytimes is how many seek attempts the resume timer makes; tryingtime counts ticks since
        /// the timer was last armed.
        /// </summary>
        private int Trytimes = 3;
        private int tryingtime;
        /// <summary>
        /// nOffsetTime is the resume position in milliseconds; status holds the last seek result,
        /// where non-zero means failure and is read when the timer gives up.
        /// </summary>
        private int nOffsetTime;
        private int status;
        /// <summary>
        /// Arms the resume timer that repeatedly seeks the remote renderer to a saved offset. The
        /// timer and its Tick handler are created once and reused, so re-arming does not add
        /// handlers. The counters and interval are reset on every call. Example from RPPlay: (1000,
        /// 90000, 3) ticks every second and seeks to 90 s up to three times.
        /// </summary>
        private void CreateWorkAroundTimer(int periodduration, int nOffset, int trytime = 3)
        {
            // add work around timer to resume playback.
            if (updateTimer == null)
            {
                updateTimer = new DispatcherTimer();

                updateTimer.Tick += UpdateTimer;
            }
            Trytimes = trytime;
            tryingtime = 0;
            nOffsetTime = nOffset;
            updateTimer.Interval = new TimeSpan(0, 0, 0, 0, periodduration);
            updateTimer.Start();
        }

        private void CancelWorkAroundTimer()
        {
            if (updateTimer != null)
            {
                updateTimer.Stop();
            }
        }

        /// <summary>
        /// Each tick counts one attempt. After Trytimes attempts the next tick stops the timer and
        /// reports failure if the last seek did not return 0. With Trytimes 3, ticks 1 to 3 seek
        /// and tick 4 gives up. Any seek returning 0 stops the timer at once.
        /// </summary>
        private async void UpdateTimer(object sender, object e)
        {
            tryingtime++;
            if (tryingtime > Trytimes)
            {
                CancelWorkAroundTimer();
                if (status != 0)
                {
                    try
                    {
                        // Not awaited, and any exception is ignored, so the give-up path always
                        // returns.
                        Utils.ShowMessage(ResourceLib.GetString("ResumePlaybackFailed"), "", true);
                    }
                    catch
                    {

                    }
                }
                return;
            }
            // The offset is converted to whole seconds by integer division; 90500 ms becomes 90.
            status = (await dmcSeek(nOffsetTime / 1000));
            if (status != 0)
            {
                Common.EventLogger.Log(" dmc seek error ,error code = " + status.ToString());
            }
            else
            {
                CancelWorkAroundTimer();
            }
        }

        #region event handle
        /// <summary>
        /// One event carries four kinds of connection news. The payload arrives in the sender slot
        /// as a uint volume, a StorageFile with a stream error, an EnRendererConnectionStatusRT, or
        /// a bool mute, and the second argument is always null. Subscribers must tell them apart by
        /// the sender's type.
        /// </summary>
        public event RoutedEventHandler m_curDMRConnectionRT_EventFired;
        /// <summary>
        /// clear true detaches fun, otherwise attaches it. Attaching the same handler twice makes
        /// it run twice per notification, as with any C# event.
        /// </summary>
        public void initDmrEvent(RoutedEventHandler fun, bool clear = false)
        {
            if (clear)
            {
                m_curDMRConnectionRT_EventFired -= fun;
            }
            else
            {
                m_curDMRConnectionRT_EventFired += fun;
            }
        }
        /// <summary>
        /// Relays a renderer volume change as a boxed uint; the null check skips raising when
        /// nobody is subscribed.
        /// </summary>
        private void m_curDMRConnectionRT_OnRendererConnectionVolumeChangedEvent(IDlnaRendererConnectionRT sender, uint volume)
        {
            if (m_curDMRConnectionRT_EventFired != null)
            {
                m_curDMRConnectionRT_EventFired(volume, null);
            }
        }

        /// <summary>
        /// Relays a stream error with the file that failed, so a subscriber can tell which item
        /// broke.
        /// </summary>
        private void m_curDMRConnectionRT_OnRendererConnectionStreamErrorEvent(IDlnaRendererConnectionRT sender, StorageFile file)
        {
            if (m_curDMRConnectionRT_EventFired != null)
            {
                m_curDMRConnectionRT_EventFired(file, null);
            }
        }

        /// <summary>
        /// Relays transport status changes of the current connection as the
        /// EnRendererConnectionStatusRT value.
        /// </summary>
        private void m_curDMRConnectionRT_OnRendererConnectionObserverEvent(IDlnaRendererConnectionRT sender, EnRendererConnectionStatusRT inStatus)
        {
            if (m_curDMRConnectionRT_EventFired != null)
            {
                m_curDMRConnectionRT_EventFired(inStatus, null);
            }
        }

        /// <summary>
        /// Relays a mute change as a boxed bool; subscribers must not confuse it with the uint
        /// volume payload.
        /// </summary>
        private void m_curDMRConnectionRT_OnRendererConnectionMuteChangedEvent(IDlnaRendererConnectionRT sender, bool mute)
        {
            if (m_curDMRConnectionRT_EventFired != null)
            {
                m_curDMRConnectionRT_EventFired(mute, null);
            }
        }
        #endregion event handle

        #region member var - dmc

        /// <summary>
        /// m_curDMRDev and m_curDMRConnectionRT are the selected remote renderer and its
        /// connection. Most dmc and RP methods test the connection for null and fall back to a
        /// fixed result when it is missing.
        /// </summary>
        IDlnaDeviceRT m_curDMRDev = null;
        IDlnaRendererConnectionRT m_curDMRConnectionRT = null;

        /// <summary>
        /// Switches the selection to list index id. The old connection's four handlers are detached
        /// first, and removing with new delegate objects works because delegates compare equal by
        /// target and method. An id of 0 or less only clears the selection. A bad index or failed
        /// connection is logged and leaves both fields null.
        /// </summary>
        private void ChangecurDMR(int id)
        {
            if (m_curDMRConnectionRT != null && m_curDMRDev != null)
            {
                m_curDMRConnectionRT.OnRendererConnectionObserverEvent -= new RendererConnectionObserverEvent(m_curDMRConnectionRT_OnRendererConnectionObserverEvent);
                m_curDMRConnectionRT.OnRendererConnectionStreamErrorEvent -= new RendererConnectionStreamErrorEvent(m_curDMRConnectionRT_OnRendererConnectionStreamErrorEvent);
                m_curDMRConnectionRT.OnRendererConnectionVolumeChangedEvent -= new RendererConnectionVolumeChangedEvent(m_curDMRConnectionRT_OnRendererConnectionVolumeChangedEvent);
                m_curDMRConnectionRT.OnRendererConnectionMuteChangedEvent -= new RendererConnectionMuteChangedEvent(m_curDMRConnectionRT_OnRendererConnectionMuteChangedEvent);

                m_curDMRDev = null;
                m_curDMRConnectionRT = null;
            }
            if (id > 0)
            {
                try
                {
                    // The as cast yields null for a non-DeviceInformation entry, which makes the
                    // next step throw into the general catch.
                    m_curDMRDev = (DmrDeviceList[id] as DeviceInformation).DlnaDev;

                    m_curDMRConnectionRT = m_curDMRDev.PrepareForRendererConnection();
                    m_curDMRConnectionRT.OnRendererConnectionObserverEvent += new RendererConnectionObserverEvent(m_curDMRConnectionRT_OnRendererConnectionObserverEvent);
                    m_curDMRConnectionRT.OnRendererConnectionStreamErrorEvent += new RendererConnectionStreamErrorEvent(m_curDMRConnectionRT_OnRendererConnectionStreamErrorEvent);
                    m_curDMRConnectionRT.OnRendererConnectionVolumeChangedEvent += new RendererConnectionVolumeChangedEvent(m_curDMRConnectionRT_OnRendererConnectionVolumeChangedEvent);
                    m_curDMRConnectionRT.OnRendererConnectionMuteChangedEvent += new RendererConnectionMuteChangedEvent(m_curDMRConnectionRT_OnRendererConnectionMuteChangedEvent);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
            }
        }

        /// <summary>
        /// Static form used by callers holding a DeviceInformation. If a connection exists, the
        /// fields and PlayqueueMgr.CurDmrDev are cleared first; a null devInfo then leaves
        /// everything cleared. PlayqueueMgr.CurDmrDev is set before DlnaDev is checked, so an entry
        /// without a DLNA device stays selected there but gets no connection.
        /// </summary>
        public static void ChangecurDMR(DeviceInformation devInfo)
        {
            if (SharedInstance.m_curDMRConnectionRT != null && SharedInstance.m_curDMRDev != null)
            {
                SharedInstance.m_curDMRDev = null;
                SharedInstance.m_curDMRConnectionRT = null;
                PlayqueueMgr.CurDmrDev = null;
            }
            if (devInfo != null)
            {
                try
                {
                    PlayqueueMgr.CurDmrDev = devInfo;
                    SharedInstance.m_curDMRDev = devInfo.DlnaDev;
                    if (SharedInstance.m_curDMRDev == null)
                    {
                        return;
                    }
                    // Preparing the connection and attaching the four relays must stay together,
                    // or m_curDMRConnectionRT_EventFired stops reporting for the new renderer.
                    SharedInstance.m_curDMRConnectionRT = SharedInstance.m_curDMRDev.PrepareForRendererConnection();
                    SharedInstance.m_curDMRConnectionRT.OnRendererConnectionObserverEvent += new RendererConnectionObserverEvent(SharedInstance.m_curDMRConnectionRT_OnRendererConnectionObserverEvent);
                    SharedInstance.m_curDMRConnectionRT.OnRendererConnectionStreamErrorEvent += new RendererConnectionStreamErrorEvent(SharedInstance.m_curDMRConnectionRT_OnRendererConnectionStreamErrorEvent);
                    SharedInstance.m_curDMRConnectionRT.OnRendererConnectionVolumeChangedEvent += new RendererConnectionVolumeChangedEvent(SharedInstance.m_curDMRConnectionRT_OnRendererConnectionVolumeChangedEvent);
                    SharedInstance.m_curDMRConnectionRT.OnRendererConnectionMuteChangedEvent += new RendererConnectionMuteChangedEvent(SharedInstance.m_curDMRConnectionRT_OnRendererConnectionMuteChangedEvent);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, ex.Message);
                }
            }
        }

        #endregion

        #region private functions - dmc
        /// <summary>
        /// Seeks by relative time to inTarget seconds. Callers pass milliseconds divided by 1000.
        /// Without a connection it returns an operation yielding 1, which every caller treats as
        /// failure because they test for non-zero.
        /// </summary>
        private IAsyncOperation<int> dmcSeek(int inTarget)
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return 1;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcSeek()" + ex.Message);
                }
            }
            return m_curDMRConnectionRT.Seek(EnRendererConnectionSeekModeRT.EN_SEEK_REL_TIME, inTarget);
        }

        /// <summary>
        /// Marks the queue as PLAYING before the command is sent, so the status changes even if the
        /// renderer then fails. Image queues are left alone because their status is not driven by
        /// transport commands. Returns 1 when no connection exists.
        /// </summary>
        private IAsyncOperation<int> dmcPlay()
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return 1;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcPlay()" + ex.Message);
                }
            }

            if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType != (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PLAYING;
            }
            return m_curDMRConnectionRT.Play();
        }

        /// <summary>
        /// Same pattern as dmcPlay, recording PAUSE; RPPlayPause relies on this status to decide
        /// its next toggle.
        /// </summary>
        private IAsyncOperation<int> dmcPause()
        {

            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return 1;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcPause()" + ex.Message);
                }
            }

            if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType != (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.PAUSE;
            }
            return m_curDMRConnectionRT.Pause();
        }

        /// <summary>
        /// Same pattern, recording STOPPED; RPPlay always calls this first, so it also runs when
        /// nothing is playing.
        /// </summary>
        private IAsyncOperation<int> dmcStop()
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return 1;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcStop()" + ex.Message);
                }
            }

            if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType != (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.STOPPED;
            }
            return m_curDMRConnectionRT.Stop();

        }
        /// <summary>
        /// Loads a DLNA media item onto the renderer. Unlike the transport commands, it prepares a
        /// connection from m_curDMRDev when none exists. A connection made here has none of the
        /// four relay handlers attached, so m_curDMRConnectionRT_EventFired does not report for it.
        /// The status becomes TRASPORTING until play is issued.
        /// </summary>
        private IAsyncOperation<int> dmcSetAVTransportURI(IDlnaMediaItemRT item)
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    m_curDMRConnectionRT = m_curDMRDev.PrepareForRendererConnection();
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcSetAVTransportURI()" + ex.Message);
                }
            }
            if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType != (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.TRASPORTING;
            }
            return m_curDMRConnectionRT.SetAVTransportURI(item);
        }
        /// <summary>
        /// Same as dmcSetAVTransportURI but hands the renderer a local StorageFile, which the
        /// connection serves itself; used for local-source items.
        /// </summary>
        private IAsyncOperation<int> dmcSetAVTransportURIByFileName(StorageFile file)
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    m_curDMRConnectionRT = m_curDMRDev.PrepareForRendererConnection();
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcSetAVTransportURIByFileName()" + ex.Message);
                }
            }
            if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType != (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.TRASPORTING;
            }
            return m_curDMRConnectionRT.SetAVTransportURIByStorageFile(file);
        }

        /// <summary>
        /// Same pattern with a plain URI string passed straight to SetAVTransportURIByURI.
        /// </summary>
        private IAsyncOperation<int> dmcSetAVTransportURIByURI(string fileName)
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    m_curDMRConnectionRT = m_curDMRDev.PrepareForRendererConnection();
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "dmcSetAVTransportURIByURI()" + ex.Message);
                }
            }
            if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType != (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
            {
                PlayqueueMgr.NowPlayQueue.CurPlaybackStatus = PlaybackStatus.TRASPORTING;
            }

            return m_curDMRConnectionRT.SetAVTransportURIByURI(fileName);
        }
        #endregion private function
        /// <summary>
        /// rp play function. 
        /// </summary>
        public async Task<bool> RPPlay(MediaCommonInformation mi, int nOffset = 0)
        {
            // Cancels the old timeout timer before anything else so it cannot fire while the
            // renderer is being reloaded.
            DmcPlaybackMgr.TheOnly.CancelTimeoutWorkAroundTimer(true);
            int status = 0;
            bool ret = true;
            // Order matters: stop the renderer, load the new source, play, then arm the resume
            // seek. A failed stop is only logged, because the renderer may simply have had nothing
            // loaded. A failed load or play returns false at once. Items that are neither DLNA nor
            // local skip loading and play whatever the renderer holds.
            try
            {
                MediaItem dmItem = mi.MediaStorageItem;
                status = await dmcStop();
                if (status != 0)
                {
                    EventLogger.Log(" dmc stop error ,error code = " + status.ToString());
                }
                if (mi.IsDlnaSource())
                {

                    // If the item is not really a DlnaMediaItem, the as cast gives null and the
                    // exception lands in the catch below, returning false.
                    status = (await dmcSetAVTransportURI((dmItem as DlnaMediaItem).DlnaStorageFolder));
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc setavtransport error ,error code = " + status.ToString());
                        ret = false;
                        return ret;
                    }
                }
                else if (mi.IsLocalSource())
                {
                    // The local item's StorageFile is served to the renderer; a folder or non-file
                    // value makes the cast yield null and the call fail.
                    status = (await dmcSetAVTransportURIByFileName((dmItem as LocalStorageItem).LocalStorageFolder as StorageFile));
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc setavtransportbyname error ,error code = " + status.ToString());
                        ret = false;
                        return ret;
                    }
                }
                status = (await dmcPlay());
                if (status != 0)
                {
                    EventLogger.Log(" dmc play error ,error code = " + status.ToString());
                    ret = false;
                    return ret;
                }
                else
                {
                    // The timeout timer is armed only after a successful play command.
                    DmcPlaybackMgr.TheOnly.CreateTimeoutWorkAroundTimer(10);
                }

                // A positive offset resumes mid-item. The seek is retried by the timer rather than
                // sent now, because the renderer may not accept seeks immediately after play.
                // Example: nOffset 90000 seeks to 90 s once a second, up to three times.
                if (nOffset > 0)
                {
                    CancelWorkAroundTimer();
                    CreateWorkAroundTimer(1000, nOffset, 3);
                }
                dmItem = null;
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, ex.Message);
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Returns false for a non-zero status or an exception, and true otherwise. Without a
        /// connection dmcPause yields 1, so this returns false.
        /// </summary>
        public async Task<bool> RPPause()
        {
            bool ret = true;
            try
            {
                int status = (await dmcPause());
                if (status != 0)
                {
                    EventLogger.Log(" dmc pause error ,error code = " + status.ToString());
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPPause()" + ex.Message);
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Resumes without reloading a source. The timeout timer is re-armed after the try block,
        /// so it runs even when play failed.
        /// </summary>
        public async Task<bool> RPPlay()
        {
            bool ret = true;
            DmcPlaybackMgr.TheOnly.CancelTimeoutWorkAroundTimer(true);
            try
            {
                int status = (await dmcPlay());
                if (status != 0)
                {
                    EventLogger.Log(" dmc play error ,error status = " + status.ToString());
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPPlay()" + ex.Message);
                ret = false;
            }
            DmcPlaybackMgr.TheOnly.CreateTimeoutWorkAroundTimer(10);
            return ret;
        }

        /// <summary>
        /// Toggles using the queue status that dmcPlay and dmcPause themselves record. Example:
        /// status PLAYING, so pause is sent and PAUSE is recorded; the next call sends play. async
        /// void, so callers cannot await it or see failures, which are only logged.
        /// </summary>
        public async void RPPlayPause()
        {
            try
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlaybackStatus == PlaybackStatus.PLAYING)
                {
                    int status = (await dmcPause());
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc pause error ,error code = " + status.ToString());
                    }
                }
                else
                {

                    int status = (await dmcPlay());
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc play error ,error code = " + status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPPlayPause()" + ex.Message);
            }
        }
        /// <summary>
        /// inTarget is in milliseconds and is truncated to whole seconds; 125999 seeks to 125 s.
        /// </summary>
        public async Task RPSeek(int inTarget)
        {
            try
            {
                int status = (await dmcSeek(inTarget / 1000));
                if (status != 0)
                {
                    EventLogger.Log(" dmc seek error ,error code = " + status.ToString());
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPSeek()" + ex.Message);
            }
        }
        /// <summary>
        /// Passes the renderer's volume through; without a connection it yields 1.
        /// </summary>
        public IAsyncOperation<int> RPGetVolume()
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return 1;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "RPGetVolume()" + ex.Message);
                }
            }
            return m_curDMRConnectionRT.GetVolume();
        }
        /// <summary>
        /// Does nothing without a connection. async void, so a non-zero status or an exception is
        /// only logged.
        /// </summary>
        public async void RPSetVolume(int nVal)
        {
            try
            {
                if (m_curDMRConnectionRT != null)
                {
                    int status = (await m_curDMRConnectionRT.SetVolume(nVal));
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc setvolume error ,error code = " + status.ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPSetVolume()" + ex.Message);
            }
        }
        /// <summary>
        /// Same pattern as RPSetVolume for the mute flag.
        /// </summary>
        public async void RPSetMute(bool bMute)
        {
            try
            {
                if (m_curDMRConnectionRT != null)
                {
                    int status = (await m_curDMRConnectionRT.SetMute(bMute));
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc setMute error ,error code = " + status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPSetMute()" + ex.Message);
            }
        }
        /// <summary>
        /// Passes the renderer's mute state through; without a connection it yields false.
        /// </summary>
        public IAsyncOperation<bool> RPGetMute()
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return false;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "RPGetMute()" + ex.Message);
                }
            }
            return m_curDMRConnectionRT.GetMute();
        }
        /// <summary>
        /// Returns false both for a failed stop and for having no connection at all, so a caller
        /// cannot tell the two apart. The timeout timer is cancelled in either case.
        /// </summary>
        public async Task<bool> RPStop()
        {
            bool ret = true;
            try
            {
                DmcPlaybackMgr.TheOnly.CancelTimeoutWorkAroundTimer(true);
                if (DmrDmcMgr.SharedInstance.m_curDMRConnectionRT != null)
                {
                    int status = (await dmcStop());
                    if (status != 0)
                    {
                        EventLogger.Log(" dmc stop error ,error code = " + status.ToString());
                        ret = false;
                    }

                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, "RPStop()" + ex.Message);
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Passes the renderer position through; without a connection it yields 0.
        /// </summary>
        public IAsyncOperation<int> GetPostionInfo()
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return 0;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "GetPostionInfo()" + ex.Message);
                }
            }
            return m_curDMRConnectionRT.GetPositionInfo();
        }
        /// <summary>
        /// Without a connection it yields EN_STATUS_ERROR_OCCURRED, so pollers see an error rather
        /// than a stale state.
        /// </summary>
        public IAsyncOperation<EnRendererConnectionStatusRT> GetTransportState()
        {
            if (m_curDMRConnectionRT == null)
            {
                try
                {
                    return AsyncInfo.Run(token => Task.Run(() =>
                    {
                        return EnRendererConnectionStatusRT.EN_STATUS_ERROR_OCCURRED;
                    }));

                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex, "GetTransportState()" + ex.Message);
                }
            }
            return m_curDMRConnectionRT.GetTransportState();
        }

        #region member var - dmr

        private static DmrDmcMgr sharedInstance = new DmrDmcMgr();
        /// <summary>
        /// Static, so the started flags are shared by every instance. SendMsgToDmc drops events for
        /// a side whose flag is false.
        /// </summary>
        private static bool isOurDmrStarted = false;
        private static bool isReceiverStarted = false;

        /// <summary>
        /// Hosts the user accepted or rejected at the access prompt this session; both lists are
        /// cleared whenever the renderer starts.
        /// </summary>
        private IList<string> hostList = new List<string>();
        private IList<string> rejecthostList = new List<string>();

        /// <summary>
        /// mediaRenderer is created by initMediaRenderer and nulled on stop. mediaReceiver is
        /// created once and kept across stops.
        /// </summary>
        private IDlnaMediaRendererRT mediaRenderer = null;
        private PlayToReceiver mediaReceiver = null;
        private MediaElement mediaElementOfPlaybackMgr = null;
        private bool eventInited = false;
        /// <summary>
        /// True from a renderer source change or play request until a stop. The delayed stop
        /// handler re-reads it to see whether new media arrived meanwhile.
        /// </summary>
        private bool currentRendererHasItem = false;
        private bool shouldResponseDmrPlayNavigationRequest = false;
        /// <summary>
        /// Latest renderer source change; dmRenderer_SourceChangeRequested compares against it
        /// after its delay to drop superseded requests.
        /// </summary>
        private Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs currentRendererArgs;

        /// <summary>
        /// Comma-separated DLNA protocol-info entries in protocol:network:mime:extra form, handed
        /// to CreateMediaRenderer as the formats the renderer accepts. Specific profiles come
        /// first, then wildcard entries per MIME type, then RTSP entries. Every entry but the last
        /// ends with a comma, so a new entry must keep that shape.
        /// </summary>
        private string protocolInfo =
"http-get:*:audio/vnd.dlna.adts:DLNA.ORG_PN=AAC_ADTS," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVSPML_MP3," +
"http-get:*:audio/vnd.dlna.adts:DLNA.ORG_PN=AAC_ADTS_192," +
"http-get:*:audio/vnd.dlna.adts:DLNA.ORG_PN=AAC_ADTS_320," +
"http-get:*:audio/mp4:DLNA.ORG_PN=AAC_ISO," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVSPML_BASE," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=AAC_ISO," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVSPLL_BASE," +
"http-get:*:audio/mp4:DLNA.ORG_PN=AAC_ISO_192," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=AAC_ISO_192," +
"http-get:*:audio/mp4:DLNA.ORG_PN=AAC_ISO_320," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=AAC_ISO_320," +
"http-get:*:audio/vnd.dlna.adts:DLNA.ORG_PN=AAC_MULT5_ADTS," +
"http-get:*:audio/mp4:DLNA.ORG_PN=AAC_MULT5_ISO," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=AAC_MULT5_ISO," +
"http-get:*:video/3gpp:DLNA.ORG_PN=AVC_3GPP_BL_QCIF15_AAC," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVMED_PRO," +
"http-get:*:video/3gpp:DLNA.ORG_PN=AVC_3GPP_BL_QCIF15_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF15_AAC," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVMED_FULL," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF15_AAC_350," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF15_AAC_520," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF15_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF15_HEAAC_350," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF30_AAC_940," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF30_AAC_MULT5," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF30_HEAAC_L2," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_CIF30_MPEG1_L3," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L12_CIF15_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L12_CIF15_HEAACv2," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L12_CIF15_HEAACv2_350," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L1B_QCIF15_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L1B_QCIF15_HEAACv2," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L2_CIF30_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L31_HD_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L32_HD_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L3L_SD_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L3L_SD_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_BL_L3_SD_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_MP_SD_AAC_LC," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_MP_SD_AAC_MULT5," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_MP_SD_HEAAC_L2," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_MP_SD_HEAAC_L4," +
"http-get:*:video/mp4:DLNA.ORG_PN=AVC_MP4_MP_SD_MPEG1_L3," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF15_AAC," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVMED_BASE," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF15_AAC_540," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_BL_CIF15_AAC_540_ISO," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVHM_BASE," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF15_AAC_540_T," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_BL_CIF15_AAC_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF15_AAC_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_AAC_940," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_BL_CIF30_AAC_940_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_AAC_940_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_AAC_MULT5," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_BL_CIF30_AAC_MULT5_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_AAC_MULT5_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_AC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_BL_CIF30_AC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_AC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_MPEG1_L3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_BL_CIF30_MPEG1_L3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_BL_CIF30_MPEG1_L3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_JP_AAC_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_HD_AAC_MULT5," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_MP_HD_AAC_MULT5_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_HD_AAC_MULT5_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_HD_AC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_MP_HD_AC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_HD_AC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_HD_MPEG1_L3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_MP_HD_MPEG1_L3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_HD_MPEG1_L3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_SD_AAC_MULT5," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_MP_SD_AAC_MULT5_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_SD_AAC_MULT5_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_SD_AC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_MP_SD_AC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_SD_AC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_SD_MPEG1_L3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=AVC_TS_MP_SD_MPEG1_L3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=AVC_TS_MP_SD_MPEG1_L3_T," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAACv2_L2," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAACv2_L2," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAACv2_L2_128," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAACv2_L2_128," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAACv2_L2_320," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAACv2_L2_320," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAACv2_L3," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAACv2_L3," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAACv2_L4," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAACv2_L4," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAACv2_MULT5," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAACv2_MULT5," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAAC_L2_ISO," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAAC_L2_ISO," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAAC_L2_ISO_128," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAAC_L2_ISO_128," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAAC_L2_ISO_320," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAAC_L2_ISO_320," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAAC_L3_ISO," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAAC_L3_ISO," +
"http-get:*:audio/mp4:DLNA.ORG_PN=HEAAC_MULT5_ISO," +
"http-get:*:audio/3gpp:DLNA.ORG_PN=HEAAC_MULT5_ISO," +
"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_LRG," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVHIGH_PRO," +
"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_LRG_ICO," +
"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_MED," +
"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_SM," +
"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_SM_ICO," +
"http-get:*:image/jpeg:DLNA.ORG_PN=JPEG_TN," +
"http-get:*:audio/L16:DLNA.ORG_PN=LPCM," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMVHIGH_FULL," +
"http-get:*:audio/L16:DLNA.ORG_PN=LPCM_low," +
"http-get:*:audio/mpeg:DLNA.ORG_PN=MP3," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVSPML_MP3," +
"http-get:*:audio/mpeg:DLNA.ORG_PN=MP3X," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG1," +
"http-get:*:video/3gpp:DLNA.ORG_PN=MPEG4_P2_3GPP_SP_L0B_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_ASP_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_ASP_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_ASP_HEAAC_MULT5," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_SP_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_SP_HEAAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_SP_L2_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_SP_VGA_AAC," +
"http-get:*:video/mp4:DLNA.ORG_PN=MPEG4_P2_MP4_SP_VGA_HEAAC," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG4_P2_TS_SP_AC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG4_P2_TS_SP_AC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG4_P2_TS_SP_AC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG4_P2_TS_SP_MPEG1_L3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG4_P2_TS_SP_MPEG1_L3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG4_P2_TS_SP_MPEG1_L3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG4_P2_TS_SP_MPEG2_L2," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG4_P2_TS_SP_MPEG2_L2_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG4_P2_TS_SP_MPEG2_L2_T," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_NTSC," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_NTSC_XAC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_PAL," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_PS_PAL_XAC3," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_KO," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_HD_KO_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_KO_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_KO_XAC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_HD_KO_XAC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_KO_XAC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_NA," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_HD_NA_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_NA_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_NA_XAC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_HD_NA_XAC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_HD_NA_XAC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_JP_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_MP_LL_AAC," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_MP_LL_AAC_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_MP_LL_AAC_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_EU," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_SD_EU_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_EU_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_KO," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_SD_KO_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_KO_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_KO_XAC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_SD_KO_XAC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_KO_XAC3_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_NA," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_SD_NA_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_NA_T," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_NA_XAC3," +
"http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_SD_NA_XAC3_ISO," +
"http-get:*:video/vnd.dlna.mpeg-tts:DLNA.ORG_PN=MPEG_TS_SD_NA_XAC3_T," +
"http-get:*:image/png:DLNA.ORG_PN=PNG_LRG," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVSPML_BASE," +
"http-get:*:image/png:DLNA.ORG_PN=PNG_LRG_ICO," +
"http-get:*:image/png:DLNA.ORG_PN=PNG_TN," +
"http-get:*:video/x-ms-asf:DLNA.ORG_PN=VC1_ASF_AP_L1_WMA," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVSPLL_BASE," +
"http-get:*:video/x-ms-asf:DLNA.ORG_PN=VC1_ASF_AP_L2_WMA," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMABASE," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVMED_PRO," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMAFULL," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMALSL," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMALSL_MULT5," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMAPRO," +
"http-get:*:video/x-ms-asf:DLNA.ORG_PN=WMDRM_VC1_ASF_AP_L1_WMA," +
"http-get:*:video/x-ms-asf:DLNA.ORG_PN=WMDRM_VC1_ASF_AP_L2_WMA," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMDRM_WMABASE," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMDRM_WMAFULL," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMDRM_WMALSL," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMDRM_WMALSL_MULT5," +
"http-get:*:audio/x-ms-wma:DLNA.ORG_PN=WMDRM_WMAPRO," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVHIGH_FULL," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVMED_FULL," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVHIGH_PRO," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVHM_BASE," +
"http-get:*:video/x-ms-wmv:DLNA.ORG_PN=WMDRM_WMVMED_BASE," +
"http-get:*:video/x-ms-wmv:*," +
"http-get:*:audio/x-ms-wma:*," +
"http-get:*:video/x-ms-asf:*," +
"http-get:*:image/png:*," +
"http-get:*:audio/mpeg:*," +
"http-get:*:audio/L16:*," +
"http-get:*:image/jpeg:*," +
"http-get:*:video/mpeg:*," +
"http-get:*:video/vnd.dlna.mpeg-tts:*," +
"http-get:*:video/mp4:*," +
"http-get:*:video/3gpp:*," +
"http-get:*:audio/3gpp:*," +
"http-get:*:audio/mp4:*," +
"http-get:*:audio/vnd.dlna.adts:*," +
"http-get:*:application/vnd.ms-search:*," +
"http-get:*:application/vnd.ms-wpl:*," +
"http-get:*:application/x-ms-wmd:*," +
"http-get:*:application/x-ms-wmz:*," +
"http-get:*:application/x-shockwave-flash:*," +
"http-get:*:audio/3gpp2:*," +
"http-get:*:audio/aiff:*," +
"http-get:*:audio/basic:*," +
"http-get:*:audio/l8:*," +
"http-get:*:audio/mid:*," +
"http-get:*:audio/wav:*," +
"http-get:*:audio/x-mpegurl:*," +
"http-get:*:audio/x-ms-wax:*," +
"http-get:*:image/bmp:*," +
"http-get:*:image/gif:*," +
"http-get:*:image/vnd.ms-photo:*," +
"http-get:*:video/3gpp2:*," +
"http-get:*:video/avi:*," +
"http-get:*:video/quicktime:*," +
"http-get:*:video/x-ms-wm:*," +
"http-get:*:video/x-ms-wmx:*," +
"http-get:*:video/x-ms-wvx:*," +
"http-get:*:video/x-msvideo:*," +
"rtsp-rtp-udp:*:audio/L16:*," +
"rtsp-rtp-udp:*:audio/L8:*," +
"rtsp-rtp-udp:*:audio/mpeg:*," +
"rtsp-rtp-udp:*:audio/x-ms-wma:*," +
"rtsp-rtp-udp:*:video/x-ms-wmv:*," +
"rtsp-rtp-udp:*:audio/x-asf-pf:*";

        #endregion

        /// <summary>
        /// True only after the renderer's StartAsync has completed, and false again after
        /// StopOurDmRenderer.
        /// </summary>
        public static bool IsOurDmrStarted
        {
            get
            {
                return isOurDmrStarted;
            }
        }
        /// <summary>
        /// True only after the PlayTo receiver's StartAsync has completed; any failure in start or
        /// stop resets it.
        /// </summary>
        public static bool IsReceiverStarted
        {
            get
            {
                return isReceiverStarted;
            }
        }
        /// <summary>
        /// An empty setting means no user-chosen name, so the built-in name in
        /// dlnaContainerIDConstants is used.
        /// </summary>
        public static string OurDmrName
        {
            get
            {
                if (SettingConfigure.SettingConf.RendererDmrName.Equals(string.Empty))
                {
                    return dlnaContainerIDConstants.OWnDMRName;
                }
                return SettingConfigure.SettingConf.RendererDmrName;
            }
            // Acts only when the value differs from the effective name. It saves the setting,
            // updates the shared constant and restarts the renderer so the new name is advertised.
            // The restart task is not awaited, so the setter returns before the restart completes.
            set
            {
                if (!OurDmrName.Equals(value))
                {
                    SettingConfigure.SettingConf.RendererDmrName = value;
                    dlnaContainerIDConstants.OWnDMRName = value;
                    SharedInstance.ReStartOurDmRenderer();
                }
            }
        }
        /// <summary>
        /// Same rule as OurDmrName for the PlayTo receiver name: empty setting, built-in name.
        /// </summary>
        public static string ReceiverName
        {
            get
            {
                if (SettingConfigure.SettingConf.RendererPlayToName.Equals(string.Empty))
                {
                    return dlnaContainerIDConstants.PlayToReceiverName;
                }
                return SettingConfigure.SettingConf.RendererPlayToName;
            }
            // On change, saves the name and restarts the receiver without awaiting it, so
            // InitialisePlayToReceiver applies the new FriendlyName.
            set
            {
                if (!ReceiverName.Equals(value))
                {
                    SettingConfigure.SettingConf.RendererPlayToName = value;
                    dlnaContainerIDConstants.PlayToReceiverName = value;
                    SharedInstance.ReStartPlayToReceiver();
                }
            }
        }

        /// <summary>
        /// Waits for the DLNA library, starts the renderer, then attaches its ten request handlers.
        /// mediaRenderer is non-null here: either startMediaRenderer just built it, or it was
        /// already running and the flag kept it alive. A failing StartAsync is not caught, so the
        /// exception reaches the caller.
        /// </summary>
        public async Task StartOurDmRenderer()
        {
            await CreateUseableInstance();
            await startMediaRenderer();
            mediaRenderer.SourceChangeRequested += dmRenderer_SourceChangeRequested;
            mediaRenderer.PlayRequested += dmRenderer_PlayRequested;
            mediaRenderer.PauseRequested += dmRenderer_PauseRequested;
            mediaRenderer.StopRequested += dmRenderer_StopRequested;
            mediaRenderer.PlaybackRateChangeRequested += dmRenderer_PlaybackRateChangeRequested;
            mediaRenderer.CurrentTimeChangeRequested += dmRenderer_CurrentTimeChangeRequested;
            mediaRenderer.MuteChangeRequested += dmRenderer_MuteChangeRequested;
            mediaRenderer.VolumeChangeRequested += dmRenderer_VolumeChangeRequested;
            mediaRenderer.TimeUpdateRequested += dmRenderer_TimeUpdateRequested;
            mediaRenderer.CheckAccessibleRequested += dmRenderer_CheckAccessibleRequested;
        }

        /// <summary>
        /// Raised with null arguments just before either the renderer or the receiver is stopped,
        /// while it can still be notified.
        /// </summary>
        public event RoutedEventHandler DmRendererOrReceiverStopped;
        /// <summary>
        /// Acts only when started and a renderer exists. Listeners are told first, then the
        /// renderer is stopped and released. Nulling it makes the next start build a fresh renderer
        /// with the current name and attributes.
        /// </summary>
        public async Task StopOurDmRenderer()
        {
            if (isOurDmrStarted == true)
            {
                if (mediaRenderer != null)
                {
                    if (DmRendererOrReceiverStopped != null)
                    {
                        DmRendererOrReceiverStopped(null, null);
                    }
                    await mediaRenderer.StopAsync();
                    mediaRenderer = null;
                    isOurDmrStarted = false;
                }
            }
        }
        /// <summary>
        /// Stop must finish before start, or startMediaRenderer would see the old started flag and
        /// skip creation.
        /// </summary>
        private async Task ReStartOurDmRenderer()
        {
            await StopOurDmRenderer();
            await StartOurDmRenderer();
        }

        /// <summary>
        /// Device attributes are built only when a renderer is created. FriendlyName is applied on
        /// every call, so a rename reaches an existing instance too. The UDN comes from local
        /// settings, so the renderer keeps one identity across launches.
        /// </summary>
        void initMediaRenderer()
        {
            if (mediaRenderer == null)
            {
                DlnaDeviceAttributesRT attrib = new DlnaDeviceAttributesRT();
                dlnaContainerIDConstants.OWnDMRName = OurDmrName;
                attrib.Name = dlnaContainerIDConstants.OWnDMRName;
                attrib.UDN = LoadOrCreateDmrUDN();
                attrib.ManufacturerName = "Example Vendor inc";
                attrib.ManufacturerURL = "http://www.vendor.example";
                attrib.PresentationURL = ""; // none
                attrib.ModelName = "pConnect Render";
                attrib.ModelDescription = "pConnect Render";
                attrib.ModelNumber = "1";
                attrib.ModelURL = "http://www.vendor.example";
                mediaRenderer = DlnaEngine.CreateMediaRenderer(attrib, protocolInfo);
            }
            mediaRenderer.FriendlyName = dlnaContainerIDConstants.OWnDMRName;
        }
        /// <summary>
        /// Keeps the renderer's UDN in local settings under DMR_UDN. A new GUID is generated only
        /// the first time, and every later call returns the stored one.
        /// </summary>
        private string LoadOrCreateDmrUDN()
        {
            var roamingSettings = ApplicationData.Current.LocalSettings;
            if (!roamingSettings.Values.ContainsKey("DMR_UDN"))
            {
                roamingSettings.Values["DMR_UDN"] = Guid.NewGuid().ToString();
            }
            return roamingSettings.Values["DMR_UDN"].ToString();
        }

        /// <summary>
        /// Starts only when not yet started. After a successful StartAsync the accept and reject
        /// lists are emptied, so every host is asked again after a restart. If StartAsync throws,
        /// the flag stays false and the exception propagates.
        /// </summary>
        async Task startMediaRenderer()
        {
            if (isOurDmrStarted == false)
            {
                await StopOurDmRenderer();
                initMediaRenderer();
                if (isOurDmrStarted == false)
                {
                    await mediaRenderer.StartAsync();
                    isOurDmrStarted = true;
                    ClearAutoAcceptList();
                }
            }
        }

        /// <summary>
        /// Empties both host lists, so the next request from any host goes back to the prompt
        /// unless auto-accept is on.
        /// </summary>
        private void ClearAutoAcceptList()
        {
            rejecthostList.Clear();
            hostList.Clear();
        }

        #region play-to receiver
        /// <summary>
        /// Returns true when the receiver is already running or starts now. Any exception resets
        /// the flag and returns false instead of propagating, unlike the renderer start. The
        /// library wait comes first, as for the renderer.
        /// </summary>
        public async Task<bool> StartPlayToReceiver()
        {
            await CreateUseableInstance();
            try
            {
                if (isReceiverStarted == false)
                {
                    await StopPlayToReceiver();
                    InitialisePlayToReceiver();
                    if (isReceiverStarted == false)
                    {
                        await mediaReceiver.StartAsync();
                        isReceiverStarted = true;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                isReceiverStarted = false;
                return false;
            }
        }

        /// <summary>
        /// Tells listeners, then stops the receiver but keeps the object for reuse. Any exception
        /// clears the flag, so a later start tries again.
        /// </summary>
        public async Task StopPlayToReceiver()
        {
            try
            {
                if (isReceiverStarted == true)
                {
                    if (mediaReceiver != null)
                    {
                        if (DmRendererOrReceiverStopped != null)
                        {
                            DmRendererOrReceiverStopped(null, null);
                        }
                        await mediaReceiver.StopAsync();
                        isReceiverStarted = false;
                    }
                }
            }
            catch
            {
                isReceiverStarted = false;
            }
        }
        private async Task ReStartPlayToReceiver()
        {
            await StopPlayToReceiver();
            await StartPlayToReceiver();
        }

        /// <summary>
        /// The receiver and its nine handlers are created once, so restarts never stack handlers.
        /// The support flags are fixed at creation: with bMusicOnly set it advertises audio only.
        /// The name is applied on every call.
        /// </summary>
        void InitialisePlayToReceiver()
        {
            if (mediaReceiver == null)
            {
                mediaReceiver = new PlayToReceiver();
                mediaReceiver.SourceChangeRequested += mediaReceiver_SourceChangeRequested;
                mediaReceiver.PlayRequested += mediaReceiver_PlayRequested;
                mediaReceiver.CurrentTimeChangeRequested += mediaReceiver_CurrentTimeChangeRequested;
                mediaReceiver.MuteChangeRequested += mediaReceiver_MuteChangeRequested;
                mediaReceiver.PauseRequested += mediaReceiver_PauseRequested;
                mediaReceiver.PlaybackRateChangeRequested += mediaReceiver_PlaybackRateChangeRequested;
                mediaReceiver.StopRequested += mediaReceiver_StopRequested;
                mediaReceiver.TimeUpdateRequested += mediaReceiver_TimeUpdateRequested;
                mediaReceiver.VolumeChangeRequested += mediaReceiver_VolumeChangeRequested;
                mediaReceiver.SupportsAudio = true;
                mediaReceiver.SupportsVideo = AirGetConfigure.ConfigureDef.bMusicOnly ? false : true;
                mediaReceiver.SupportsImage = AirGetConfigure.ConfigureDef.bMusicOnly ? false : true;
            }
            dlnaContainerIDConstants.PlayToReceiverName = ReceiverName;
            mediaReceiver.FriendlyName = dlnaContainerIDConstants.PlayToReceiverName;
        }

        /// <summary>
        /// PlayTo events arrive off the UI thread. Each handler queues its work on the UI
        /// dispatcher without awaiting it and returns at once.
        /// </summary>
        private void mediaReceiver_VolumeChangeRequested(PlayToReceiver sender, VolumeChangeRequestedEventArgs args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyVolume(args.Volume);
            }));
        }

        private void mediaReceiver_TimeUpdateRequested(PlayToReceiver sender, object args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyTime();
            }));
        }

        /// <summary>
        /// Resume info is cleared before dispatching, so it is gone even before the UI work runs.
        /// The playback view is then closed if one is open.
        /// </summary>
        private void mediaReceiver_StopRequested(PlayToReceiver sender, object args)
        {
            ClearResumeInfo();
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyStop();
                IPlaybackMgr playbackBrowser = PlaybackMgr.GetPlaybackMgr();
                if (playbackBrowser.IPlayView != null)
                {
                    playbackBrowser.IPlayView.ExitPlaybackView();
                }
            }));
        }

        private void mediaReceiver_PlaybackRateChangeRequested(PlayToReceiver sender, Windows.Media.PlayTo.PlaybackRateChangeRequestedEventArgs args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyRate(args.Rate);
            }));
        }

        /// <summary>
        /// Pauses local playback and reports the resulting position, so the sender's clock matches.
        /// </summary>
        private void mediaReceiver_PauseRequested(PlayToReceiver sender, object args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyPause();
                NotifyTime();
            }));
        }

        private void mediaReceiver_MuteChangeRequested(PlayToReceiver sender, MuteChangeRequestedEventArgs args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyMute(args.Mute);
            }));
        }

        /// <summary>
        /// Seeks locally and records the resume position through NotifyTime(TimeSpan), then tells
        /// the receiver a seek is in progress.
        /// </summary>
        private void mediaReceiver_CurrentTimeChangeRequested(PlayToReceiver sender, CurrentTimeChangeRequestedEventArgs args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyTime(args.Time);
                mediaReceiver.NotifySeeking();
            }));
        }

        /// <summary>
        /// Raised for play requests from both the receiver and the renderer. For the receiver,
        /// playing and time are not reported here; MediaReceiver_PlayReseponse does that when a
        /// subscriber calls it.
        /// </summary>
        public event RoutedEventHandler DmrPlayRequested;
        private void mediaReceiver_PlayRequested(PlayToReceiver sender, object args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(async () =>
            {
                if(DmrPlayRequested != null)
                {
                    DmrPlayRequested(sender, null);
                }
            }));
        }
        /// <summary>
        /// Completes a receiver play request: reports Playing, then the current position.
        /// </summary>
        public async Task MediaReceiver_PlayReseponse()
        {
            await NotifyPlay();
            NotifyTime();
        }
        /// <summary>
        /// Handles a new stream from a PlayTo sender; a null stream, meaning the source was
        /// cleared, is ignored. On the UI thread it resets the queue, stops any remote-controller
        /// playback and builds a queue from the stream. If that queue is empty, the sender gets an
        /// error event and the user a message.
        /// </summary>
        private async void mediaReceiver_SourceChangeRequested(PlayToReceiver sender, Windows.Media.PlayTo.SourceChangeRequestedEventArgs args)
        {
            if (args.Stream != null)
            {
                ClearResumeInfo();
                UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(async () =>
                {
                    PlayqueueMgr.NowPlayQueue.ResetPlayQueue();
                    if (PlayqueueMgr.NowPlayQueue.IsDmcPlayType)
                    {
                        DmcPlaybackMgr.TheOnly.Stop();
                        PlayqueueMgr.NowPlayQueue.ResetPlayQueue();
                    }
                    MediaLibraryDef.ePlayQueueType queueType = await PlayqueueMgr.CreatePlayQueueForDmRenderer(args);

                    // SetForegroundPlayQueue returns the queue it selected; only a non-empty one
                    // triggers DmrSourceChangeRequested.
                    if (PlayqueueMgr.SetForegroundPlayQueue(queueType).CurPlayQueue.Count > 0)
                    {
                        FilePicker.checkFilePickerOpen();
                        if (DmrSourceChangeRequested != null)
                        {
                            DmrSourceChangeRequested(sender, null);
                        }
                    }
                    else
                    {
                        SendMsgToDmc(MediaLibraryDef.ePlayType.DMR_MSPlayTo, MediaLibraryDef.eDMREventType.Error_Event);
                        Utils.ShowMessage(ResourceLib.GetString("PlayFileError"), "", true);
                    }
                }));
            }
        }

        /// <summary>
        /// Stops playback, closes the playback view and resets the queue, then waits 1.5 s before
        /// returning. Does nothing when no view is open.
        /// </summary>
        static async Task ExitCurrentPlayPage()
        {
            IPlaybackMgr playbackBrowser = PlaybackMgr.GetPlaybackMgr();
            if (playbackBrowser.IPlayView != null)
            {
                playbackBrowser.Stop();

                playbackBrowser.IPlayView.ExitPlaybackView();
                PlayqueueMgr.NowPlayQueue.ResetPlayQueue();
                await Task.Delay(1500);
            }
        }

        /// <summary>
        /// Decides whether a host may use the renderer. Auto-accept or an earlier accept returns
        /// true; an earlier reject returns false. Otherwise it prompts on the UI thread and blocks
        /// the calling thread until the dialog ends, so it must not run on the UI thread. Example:
        /// host A ignores the prompt, the 30 s token cancels the dialog and the catch rejects A, so
        /// later requests return false at once until the lists are cleared.
        /// </summary>
        private bool dmRenderer_CheckAccessibleRequested(string host, string user_agent)
        {
            if (SettingConfigure.SettingConf.RendererAutoAcceptEnabled || hostList.Contains(host))
            {
                return true;
            }
            else if (!SettingConfigure.SettingConf.RendererAutoAcceptEnabled && rejecthostList.Contains(host))
            {
                return false;
            }
            else
            {
                bool bAccessible = true;
                System.Threading.ManualResetEventSlim waitEvent = new System.Threading.ManualResetEventSlim(false);
                UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(async () =>
                {
                    try
                    {
                        MessageDialog prompt = new MessageDialog(string.Format(ResourceLib.GetString("AcceptInfo"), host), ResourceLib.GetString("AcceptDeviceTitle"));
                        prompt.Commands.Add(new UICommand(ResourceLib.GetString("btnContentOK")));
                        prompt.Commands.Add(new UICommand(ResourceLib.GetString("btnContentCancel")));

                        // The 30 s token cancels the awaiting task, and the resulting exception is
                        // handled as a rejection below.
                        var cts = new CancellationTokenSource(30000);
                        var r = await prompt.ShowAsync().AsTask(cts.Token);
                        // The choice is identified by comparing the button label with the same
                        // resource string used to create it.
                        if (r.Label == ResourceLib.GetString("btnContentOK"))
                        {
                            hostList.Add(host);
                            bAccessible = true;
                        }
                        else
                        {
                            rejecthostList.Add(host);
                            bAccessible = false;
                        }
                    }
                    catch (Exception err)
                    {
                        rejecthostList.Add(host);
                        bAccessible = false;
                    }
                    finally
                    {
                        // Set in finally, so the waiting thread is always released, whichever path
                        // the prompt took.
                        waitEvent.Set();
                    }
                }));
                // Set and Wait order the write to bAccessible on the UI thread before the read
                // here.
                waitEvent.Wait();
                return bAccessible;
            }
        }
        /// <summary>
        /// Acts only if the renderer has an item. It reports the stop, waits one second, then
        /// closes the DMR playback view only if no new source or play request has set
        /// currentRendererHasItem again. A stop followed within a second by new media therefore
        /// keeps the view open.
        /// </summary>
        private void dmRenderer_StopRequested(IDlnaMediaRendererRT sender, object args)
        {
            ClearResumeInfo();
            if (currentRendererHasItem)
            {
                currentRendererHasItem = false;
                UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(async () =>
                {
                    NotifyStop();

                    await Task.Delay(1000);
                    if (false == currentRendererHasItem)
                    {
                        if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType)
                        {
                            IPlaybackMgr playbackBrowser = PlaybackMgr.GetPlaybackMgr();
                            if (playbackBrowser.IPlayView != null)
                            {
                                playbackBrowser.IPlayView.ExitPlaybackView();
                            }
                        }
                    }
                }));
            }
        }
        /// <summary>
        /// Renderer handlers mirror the PlayTo ones: each queues its work on the UI dispatcher and
        /// returns without waiting.
        /// </summary>
        private void dmRenderer_TimeUpdateRequested(IDlnaMediaRendererRT sender, object args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyTime();
            }));
        }
        private void dmRenderer_VolumeChangeRequested(IDlnaMediaRendererRT sender, double args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyVolume(args);
            }));
        }
        private void dmRenderer_MuteChangeRequested(IDlnaMediaRendererRT sender, bool args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyMute(args);
            }));
        }
        /// <summary>
        /// Seeks and records the position, then sends the seeking notice straight to the renderer,
        /// skipping SendMsgToDmc's started check.
        /// </summary>
        private void dmRenderer_CurrentTimeChangeRequested(IDlnaMediaRendererRT sender, TimeSpan args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyTime(args);
                (sender as DlnaMediaRendererRT).NotifySeeking();
            }));
        }
        private void dmRenderer_PlaybackRateChangeRequested(IDlnaMediaRendererRT sender, double args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyRate(args);
            }));
        }

        public event RoutedEventHandler DmrSourceChangeRequested;
        /// <summary>
        /// The flag is set before dispatching, so a pending delayed stop check sees the new item.
        /// Subscribers are told first, then Playing and the current position are reported.
        /// </summary>
        private void dmRenderer_PlayRequested(IDlnaMediaRendererRT sender, object args)
        {
            currentRendererHasItem = true;
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(async () =>
            {
                if (DmrPlayRequested != null)
                {
                    DmrPlayRequested(sender, null);
                }
                await NotifyPlay();
                NotifyTime();
            }));
        }

       
        private void dmRenderer_PauseRequested(IDlnaMediaRendererRT sender, object args)
        {
            UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(() =>
            {
                NotifyPause();
                NotifyTime();
            }));
        }

        /// <summary>
        /// Cleared on every renderer source change; nothing in this class sets it to true.
        /// </summary>
        public bool ShouldResponseDmrPlayNavigationRequest
        {
            get
            {
                return shouldResponseDmrPlayNavigationRequest;
            }
            set
            {
                shouldResponseDmrPlayNavigationRequest = value;
            }
        }
        /// <summary>
        /// Debounces source changes. A null item is ignored. The args are stored and the handler
        /// waits one second, proceeding only if no later request replaced them. Example: items X
        /// then Y 300 ms apart; X's handler wakes, finds Y stored and drops out, and only Y builds
        /// a queue.
        /// </summary>
        private async void dmRenderer_SourceChangeRequested(IDlnaMediaRendererRT sender, Gallaria.DLNAWinRT.SourceChangeRequestedEventArgs args)
        {
            if (args.MediaItem == null)
            {
                return;
            }

            ClearResumeInfo();
            currentRendererHasItem = true;
            ShouldResponseDmrPlayNavigationRequest = false;
            currentRendererArgs = args;

            await Task.Delay(1000);

            if (currentRendererArgs.MediaItem == args.MediaItem)
            {
                UIWraper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(async () =>
                {
                    // Remote-controller playback is stopped and its queue reset so only one
                    // playback path owns the screen.
                    if (PlayqueueMgr.NowPlayQueue.IsDmcPlayType)
                    {
                        DmcPlaybackMgr.TheOnly.Stop();
                        PlayqueueMgr.NowPlayQueue.ResetPlayQueue();
                    }

                    MediaLibraryDef.ePlayQueueType queueType = await PlayqueueMgr.CreatePlayQueueForDmRenderer(args);

                    // Music plays in its own queue, so for video or image sources the music player
                    // is stopped and that queue reset.
                    if (queueType != MediaLibraryDef.ePlayQueueType.Music_Queue)
                    {
                        MusicVideoPlaybackMgr.TheOnly.Stop();
                        PlayqueueMgr.MusicQueue.ResetPlayQueue();
                    }

                    // Unlike the PlayTo path, an empty queue here reports no error to the
                    // controller.
                    if (PlayqueueMgr.SetForegroundPlayQueue(queueType).CurPlayQueue.Count > 0)
                    {
                        FilePicker.checkFilePickerOpen();
                        if (DmrSourceChangeRequested != null)
                        {
                            DmrSourceChangeRequested(sender, null);
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// Undoes what NotifyTime(TimeSpan) records, so a new source or a stop cannot resume at an
        /// old position.
        /// </summary>
        private static void ClearResumeInfo()
        {
            MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.EnableGaplessPlayback = false;
            MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.CurTimeByMS = 0;
        }
        /// <summary>
        /// Only PlayTo queues are reported here, and it calls the receiver directly rather than
        /// through SendMsgToDmc.
        /// </summary>
        public async Task NotifyError()
        {
            if (PlayqueueMgr.NowPlayQueue.PlayType == MediaLibraryDef.ePlayType.DMR_MSPlayTo)
            {
                mediaReceiver.NotifyError();
            }
        }
        /// <summary>
        /// Reports Playing to whichever side owns the current queue, after checking the file
        /// picker.
        /// </summary>
        private async Task NotifyPlay()
        {
            FilePicker.checkFilePickerOpen();
            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Playing_Event);
            }
            else
            {
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Playing_Event);
            }
        }
        /// <summary>
        /// Applied only when canControlDmr allows it. Music and video are stopped locally, and
        /// Stopped is reported directly only for the renderer side. Image queues just report
        /// Stopped to their owner.
        /// </summary>
        private void NotifyStop()
        {
            if (canControlDmr())
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    MusicVideoPlaybackMgr.TheOnly.Stop();
                    if (PlayqueueMgr.NowPlayQueue.PlayType == (MediaLibraryDef.ePlayType.DMR_GallariaPlay))
                    {
                        SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Stopped_Event);
                    }
                }
                else
                {
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Stopped_Event);
                }
            }
        }
        /// <summary>
        /// Same shape as NotifyStop: pause locally for music and video, report directly only for
        /// the renderer side, and report Paused for images.
        /// </summary>
        private void NotifyPause()
        {
            if (canControlDmr())
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    MusicVideoPlaybackMgr.TheOnly.Pause(false);
                    if (PlayqueueMgr.NowPlayQueue.PlayType == (MediaLibraryDef.ePlayType.DMR_GallariaPlay))
                    {
                        SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Paused_Event);
                    }
                }
                else
                {
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Paused_Event);
                }
            }
        }
        /// <summary>
        /// Volume is applied locally only for music and video, but reported for every queue type.
        /// It is sent as a double with the current mute flag, matching the casts in SendMsgToDmc.
        /// </summary>
        private void NotifyVolume(double vol)
        {
            if (canControlDmr())
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    MusicVideoPlaybackMgr.TheOnly.setVolume(vol);
                }
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.VolueChanged_Event, vol, MusicVideoPlaybackMgr.TheOnly.mediaPlayer.IsMuted);
            }
        }
        /// <summary>
        /// Reports the player's current volume with the new mute flag, so the sender receives both
        /// values together.
        /// </summary>
        private void NotifyMute(bool bMute)
        {
            if (canControlDmr())
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    MusicVideoPlaybackMgr.TheOnly.setMuteState(bMute);
                }
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.VolueChanged_Event, MusicVideoPlaybackMgr.TheOnly.mediaPlayer.Volume, bMute);
            }
        }
        /// <summary>
        /// Reports the local player's position; image queues have no position and send nothing.
        /// </summary>
        private void NotifyTime()
        {
            if (canControlDmr())
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    TimeSpan currentplayPosition = MusicVideoPlaybackMgr.TheOnly.mediaPlayer.Position;
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.TimeUpdate_Event, currentplayPosition);
                }
            }
        }
        /// <summary>
        /// A zero time is treated as no seek. A non-zero time is stored as the resume position, and
        /// the player also seeks when it can be controlled. Example: 00:01:30 seeks to 90 s and
        /// stores CurTimeByMS 90000. The time update is sent for music and video either way.
        /// </summary>
        private async void NotifyTime(TimeSpan ts)
        {
            if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
            {
                if (canControlDmr() && !ts.Equals(new TimeSpan(0, 0, 0)))
                {
                    MusicVideoPlaybackMgr.TheOnly.SeekToPosition(ts);
                    MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.EnableGaplessPlayback = true;
                    MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.CurTimeByMS = ts.TotalMilliseconds;

                }
                else if (!ts.Equals(new TimeSpan(0, 0, 0)))
                {
                    MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.EnableGaplessPlayback = true;
                    MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.CurTimeByMS = ts.TotalMilliseconds;
                }
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.TimeUpdate_Event, ts);
            }
        }
        private void NotifyRate(double rate)
        {
            if (canControlDmr())
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Music_Queue ||
                PlayqueueMgr.NowPlayQueue.CurPlayQueueType == MediaLibraryDef.ePlayQueueType.Video_Queue)
                {
                    MusicVideoPlaybackMgr.TheOnly.setPlayrate(rate);
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.RateChanged_Event, rate);
                }
            }
        }

        /// <summary>
        /// True only while the queue is fed by a renderer or receiver. Image queues need no player;
        /// music and video also need MusicVideoPlaybackMgr to hold a player.
        /// </summary>
        private bool canControlDmr()
        {
            if (PlayqueueMgr.NowPlayQueue.IsDmrPlayType)
            {
                if ((int)PlayqueueMgr.NowPlayQueue.CurPlayQueueType == (int)MediaLibraryDef.ePlayQueueType.Image_Queue)
                {
                    return true;
                }
                else
                {
                    if (MusicVideoPlaybackMgr.TheOnly.mediaPlayer != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Forwards a local playback event to the sender that owns the queue: DMR_GallariaPlay goes
        /// to our renderer and DMR_MSPlayTo to the Play-To receiver. Any other play type, or a side
        /// that has not started, drops the event. Arguments must match the event type: TimeSpan for
        /// duration and time updates, double for rate, and double then bool for volume. A wrong
        /// type throws and is swallowed by the catch below, as is any error from the target.
        /// </summary>
        public void SendMsgToDmc(MediaLibraryDef.ePlayType ept, MediaLibraryDef.eDMREventType eet, object arg1 = null, object arg2 = null)
        {
            if (ept != MediaLibraryDef.ePlayType.DMR_MSPlayTo && ept != MediaLibraryDef.ePlayType.DMR_GallariaPlay)
            {
                return;
            }
            Boolean isBoxDMR = (ept == MediaLibraryDef.ePlayType.DMR_GallariaPlay);
            if (isBoxDMR && false == IsOurDmrStarted)
            {
                return;
            }
            else if (false == isBoxDMR && false == IsReceiverStarted)
            {
                return;
            }
            try
            {
                // Event types without a case here pass through the switch with no call.
                switch (eet)
                {
                    case MediaLibraryDef.eDMREventType.DurationChanged_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyDurationChange((TimeSpan)arg1);
                        }
                        else
                        {
                            mediaReceiver.NotifyDurationChange((TimeSpan)arg1);
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Ended_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyEnded();
                        }
                        else
                        {
                            mediaReceiver.NotifyEnded();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Error_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyError();
                        }
                        else
                        {
                            mediaReceiver.NotifyError();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.LoadedMetadata_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyLoadedMetadata();
                        }
                        else
                        {
                            mediaReceiver.NotifyLoadedMetadata();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Paused_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyPaused();
                        }
                        else
                        {
                            mediaReceiver.NotifyPaused();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Playing_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyPlaying();
                        }
                        else
                        {
                            mediaReceiver.NotifyPlaying();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.RateChanged_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyRateChange((Double)arg1);
                        }
                        else
                        {
                            mediaReceiver.NotifyRateChange((Double)arg1);
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Seeked_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifySeeked();
                        }
                        else
                        {
                            mediaReceiver.NotifySeeked();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Seeking_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifySeeking();
                        }
                        else
                        {
                            mediaReceiver.NotifySeeking();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.Stopped_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyStopped();
                        }
                        else
                        {
                            mediaReceiver.NotifyStopped();
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.TimeUpdate_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyTimeUpdate((TimeSpan)arg1);
                        }
                        else
                        {
                            mediaReceiver.NotifyTimeUpdate((TimeSpan)arg1);
                        }
                        break;
                    case MediaLibraryDef.eDMREventType.VolueChanged_Event:
                        if (isBoxDMR)
                        {
                            mediaRenderer.NotifyVolumeChange((Double)arg1, (Boolean)arg2);
                        }
                        else
                        {
                            mediaReceiver.NotifyVolumeChange((Double)arg1, (Boolean)arg2);
                        }
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Hooks five events of the playback MediaElement so local state changes are forwarded to
        /// the sender owning the queue. Handlers are added on each call and never removed here, so
        /// calling it twice with the same element sends each event twice.
        /// </summary>
        public void InitPlaybackEngine_HandleDmr(Boolean bAudio, MediaElement mediaPlayer)
        {
            if (mediaPlayer != null)
            {
                mediaElementOfPlaybackMgr = mediaPlayer;
                mediaElementOfPlaybackMgr.MediaEnded += mediaPlayer_MediaEnded_HandleDmr;
                mediaElementOfPlaybackMgr.CurrentStateChanged += mediaPlayer_CurrentStateChanged_HandleDmr;
                mediaElementOfPlaybackMgr.MediaOpened += mediaPlayer_MediaOpened_HandleDmr;
                mediaElementOfPlaybackMgr.MediaFailed += mediaPlayer_MediaFailed_HandleDmr;
                mediaElementOfPlaybackMgr.SeekCompleted += mediaPlayer_SeekCompleted_HandleDmr;
            }
        }
        /// <summary>
        /// Turns off the resume flag while an element is registered.
        /// </summary>
        private void mediaElementOfPlaybackMgr_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mediaElementOfPlaybackMgr != null)
            {
                MusicVideoPlaybackMgr.TheOnly.InfoForChangeRenderer.EnableGaplessPlayback = false;
            }
        }
        /// <summary>
        /// The null check keeps events quiet until InitPlaybackEngine_HandleDmr has stored an
        /// element.
        /// </summary>
        private void mediaPlayer_SeekCompleted_HandleDmr(object sender, RoutedEventArgs e)
        {
            if (mediaElementOfPlaybackMgr != null)
            {
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Seeked_Event);
            }
        }
        private void mediaPlayer_MediaFailed_HandleDmr(object sender, ExceptionRoutedEventArgs e)
        {
            if (mediaElementOfPlaybackMgr != null)
            {
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Error_Event);
            }
        }
        /// <summary>
        /// On open, sends duration, then metadata-loaded, then the element's volume and mute, in
        /// that order.
        /// </summary>
        private void mediaPlayer_MediaOpened_HandleDmr(object sender, RoutedEventArgs e)
        {
            if (mediaElementOfPlaybackMgr != null)
            {
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.DurationChanged_Event, mediaElementOfPlaybackMgr.NaturalDuration.TimeSpan);
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.LoadedMetadata_Event);
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.VolueChanged_Event, mediaElementOfPlaybackMgr.Volume, mediaElementOfPlaybackMgr.IsMuted);
            }
        }
        /// <summary>
        /// An item ending is reported as Ended followed by Stopped.
        /// </summary>
        private void mediaPlayer_MediaEnded_HandleDmr(object sender, RoutedEventArgs e)
        {
            if (mediaElementOfPlaybackMgr != null)
            {
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Ended_Event);
                SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Stopped_Event);
            }
        }
        /// <summary>
        /// Only Playing, Paused and Stopped are forwarded; other states such as Opening, Buffering
        /// or Closed send nothing.
        /// </summary>
        private void mediaPlayer_CurrentStateChanged_HandleDmr(object sender, RoutedEventArgs e)
        {
            if (mediaElementOfPlaybackMgr != null)
            {
                if ((sender as MediaElement).CurrentState == MediaElementState.Playing)
                {
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Playing_Event);
                }
                else if ((sender as MediaElement).CurrentState == MediaElementState.Paused)
                {
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Paused_Event);
                }
                else if ((sender as MediaElement).CurrentState == MediaElementState.Stopped)
                {
                    SendMsgToDmc(PlayqueueMgr.NowPlayQueue.PlayType, MediaLibraryDef.eDMREventType.Stopped_Event);
                }
            }
        }
        #endregion
    }
}
