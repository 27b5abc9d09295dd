/*
 * Tracks the DLNA media servers currently seen, as DeviceInformation entries in one shared
 * ObservableVector reached through TheOnly. When a device joins, AddorDeleteDMSDevice adds an
 * entry. When it leaves, the method finds the entry by UDN, lets CheckCurDMSStatus stop playback
 * and cancel transfers tied to that device's host, then removes it. Other members look entries up
 * by UDN or index, build detached entries, and compare the app's package version with the current
 * device's protocol versions. Instance initialises the DLNA engine, and closing the app window
 * uninitialises it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Net.NetworkInformation;
using Gallaria.DLNAWinRT;
using CoreLib.Common;
using AppResouceLibrary;
using Windows.ApplicationModel;
using Windows.UI.ViewManagement;
using Windows.Foundation;

namespace CoreLib
{
    public class DMSMgr
    {
        private static readonly DMSMgr _theOneandOnly = new DMSMgr();

        public static DMSMgr TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        private ObservableVector dMSList = new ObservableVector();
        public ObservableVector CurDMSList
        {
            get
            {
                return dMSList;
            }
        }

        private object dms_modify = new object();

        public DeviceInformation CurrentDevice { get; set; }
        public int GetDMSCount()
        {
            return TheOnly.CurDMSList.Count();
        }
        protected DMSMgr()
        {
            // Closing the app's window releases the DLNA components. Without a window on this
            // thread (the service) the lookup fails and nothing is hooked, as in UIWraper.
            try
            {
                Windows.UI.Xaml.Window.Current.Closed += Current_Closed;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Calls DlnaEngine.InitDLNA on every call before returning the shared instance.
        /// </summary>
        public DMSMgr Instance()
        {
            DlnaEngine.InitDLNA();

            return _theOneandOnly;
        }

        private void dMRDevInfoVector_VectorChanged(Object sender, Object e)
        {
           
        }


        private void Current_Closed(object sender, Windows.UI.Core.CoreWindowEventArgs e)
        {
            DlnaEngine.UninitDLNAComponent();

        }

        private async Task TestCode(DeviceInformation devInfo)
        {
            DlnaEngine dlna = new DlnaEngine();
        }

        /// <summary>
        /// The entry built here always has source type Dlna_Media and an image, taken from the
        /// device's icon URL or else the bundled default picture. On join it is appended without
        /// any duplicate check. On leave it is used only for its UDN, which is matched against the
        /// list. Any exception is logged and swallowed.
        /// </summary>
        public async void AddorDeleteDMSDevice(IDlnaDeviceRT eDev, bool bJoin)
        {
            try
            {
                DeviceInformation devInfo = new DeviceInformation();
                var DevAttr = eDev.GetDeviceAttributes();
                devInfo.SourceDevice_Type = MediaLibraryDef.Source_Type.Dlna_Media;
                devInfo.DevName = DevAttr.Name;
                
                devInfo.DlnaDev = eDev;
               
                devInfo.DevUDN = DevAttr.UDN;
              
                if (DevAttr.DeviceIconURL != null && DevAttr.DeviceIconURL.Length > 0)
                {

                    devInfo.SetImage(Constant._baseUri, DevAttr.DeviceIconURL);
                }
                else
                {
                    devInfo.SetImage(Constant._baseUri, "Images/skin/common/dms_default.png");
                }
                if (bJoin)
                {
                    DMSMgr.TheOnly.CurDMSList.Add(devInfo);
                }
                else
                {
                    int index = -1;

                    for (int i = 0; i < DMSMgr.TheOnly.CurDMSList.Count; i++)
                    {
                        if ((DMSMgr.TheOnly.CurDMSList[i] as DeviceInformation).DevUDN == devInfo.DevUDN)
                        {
                            index = i;
                            break;
                        }
                    }

                    if (index >= 0 && index < DMSMgr.TheOnly.CurDMSList.Count)
                    {
                        // CheckCurDMSStatus is async void and is not awaited, so it runs only up
                        // to its first await before the removal below happens. The host of the
                        // device location URL is what it compares playing and transfer paths
                        // against.
                        CheckCurDMSStatus(devInfo.DevUDN, DevAttr.Name, (new Uri(eDev.DeviceAttributes.LocationURL)).Host);
                        DMSMgr.TheOnly.CurDMSList.RemoveAt(index);
                    }
                }

                devInfo = null;
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Returns false when no current device is selected or either version string is empty. Only
        /// the major of the device protocol version and the major.minor of its minimum compatible
        /// version are parsed, so the compatible string needs at least two dot-separated numbers.
        /// Example: app 2.3 against protocol 3.0 with minimum 2.5 gives 203 &lt; 205, so an update
        /// is needed and bUpdatePC becomes true. App 4.x against protocol 3.0 also needs one, with
        /// bUpdatePC false. Equal majors need none. bUpdatePC is left as passed whenever false is
        /// returned.
        /// </summary>
        public bool bNeedUpdatePCOrMobile(ref bool bUpdatePC)
        {
            bool bNeedUpdate = false;
            IDlnaDeviceRT currentDev = DlnaEngine.SelectedDevice.GetCurrentDlnaDMSDevice();

            if (null == currentDev)
            {
                return false;
            }

            PackageVersion CurrentVersion = Windows.ApplicationModel.Package.Current.Id.Version;

            string sVersion = currentDev.DeviceAttributes.ProtocolVersion;  //such as 3.0.xxxx.xxxx
            string sCompatibleVersion = currentDev.DeviceAttributes.MinimumCompatibilityProtocolVersion;  //such as 2.5.xxxx.xxxx

            if (string.IsNullOrEmpty(sVersion) || string.IsNullOrEmpty(sCompatibleVersion))
            {
                return false;
            }

            Int16 nMajor = Convert.ToInt16(sVersion.Split(new char[] { '.' })[0]);
            Int16 nCompatibleMajor = Convert.ToInt16(sCompatibleVersion.Split(new char[] { '.' })[0]);
            Int16 nCompatibleMinor = Convert.ToInt16(sCompatibleVersion.Split(new char[] { '.' })[1]);

            if (CurrentVersion.Major < nMajor)
            {
                // Packs major and minor as major*100+minor so a single int comparison orders them.
                // This ordering holds while minor stays below 100.
                int nActuallVersion = CurrentVersion.Major * 100 + CurrentVersion.Minor;
                int nCompatibleVerion = nCompatibleMajor * 100 + nCompatibleMinor;

                if (nActuallVersion < nCompatibleVerion)
                {
                    bNeedUpdate = true;
                    bUpdatePC = true;
                }
                else
                {
                    bNeedUpdate = false;
                }
            }
            else if(CurrentVersion.Major == nMajor)
            {
                bNeedUpdate = false;
            }         
            else
            {
                bNeedUpdate = true;
                bUpdatePC = false;
            }

            return bNeedUpdate;
        }

        /// <summary>
        /// Builds the same basic Dlna_Media entry as a join, but without an image and without
        /// touching CurDMSList. Returns null for a null device or when reading its attributes
        /// throws.
        /// </summary>
        public DeviceInformation GetDeviceInfor(IDlnaDeviceRT eDev)
        {
            try
            {
                if (eDev == null)
                {
                    return null;
                }
                DeviceInformation devInfo = new DeviceInformation();
                var DevAttr = eDev.GetDeviceAttributes();
                devInfo.SourceDevice_Type = MediaLibraryDef.Source_Type.Dlna_Media;
                devInfo.DevName = DevAttr.Name;
                devInfo.DlnaDev = eDev;
                devInfo.DevUDN = DevAttr.UDN;
                return devInfo;
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Playback is touched only when the departing device is CurrentDevice. With items queued,
        /// playback stops and the UI is updated only if the playing item's path has the same host.
        /// With an empty queue the message is shown directly. The network message is chosen when no
        /// local IPv4 address is known and the network is unavailable; otherwise the device message
        /// naming the selected device is used.
        /// </summary>
        private async void CheckCurDMSStatus(string sUdn, string devName, string hostUrl)
        {
            if (CurrentDevice != null && CurrentDevice.DevUDN == sUdn)
            {
                if (PlayqueueMgr.NowPlayQueue.CurPlayQueue.Count > 0)
                {
                    if (new System.Uri(PlayqueueMgr.NowPlayQueue.CurPlayingItem.Path).Host == hostUrl)
                    {
                        try
                        {
                            PlaybackMgr.GetPlaybackMgr().Stop();
                            PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateMediaStatus(PlaybackStatus.STOPPED, true);
                            PlaybackMgr.IsAvailable = false;
                            PlaybackMgr.GetPlaybackMgr().IPlayView.UpdateProgressBarStatus(false);

                            string message = null;
                            if (NetWorkChangeMgr.mCurrentIPv4LocalHostAddressList.Count == 0 && !NetworkInterface.GetIsNetworkAvailable())
                            {
                                message = ResourceLib.GetString("DMSorSkyDriveNotAvailable");
                            }
                            else
                            {
                                message = String.Format(ResourceLib.GetString("DMSNotAvailableFromDMS"), DlnaEngine.SelectedDevice.CurDev.ModleName);
                            }

                            await Utils.ShowMessage(message);
                        }
                        catch (Exception ex)
                        {
                            Utils.ShowMessage("Unknown error occured! Error message: " + ex.Message);
                        }
                    }
                }
                else
                {
                    string message = null;
                    if (NetWorkChangeMgr.mCurrentIPv4LocalHostAddressList.Count == 0 && !NetworkInterface.GetIsNetworkAvailable())
                    {
                        message = ResourceLib.GetString("DMSorSkyDriveNotAvailable");
                    }
                    else
                    {
                        message = String.Format(ResourceLib.GetString("DMSNotAvailableFromDMS"), DlnaEngine.SelectedDevice.CurDev.ModleName);
                    }

                    await Utils.ShowMessage(message);
                }
            }

            int num = 0;

            // Runs for every departing device, not only the current one: each queued transfer
            // whose path host equals the device host is cancelled.
            foreach (TransferItem transerItem in TransferMgr.TheOnly.TransferQueue)
            {
                if (!string.IsNullOrEmpty(transerItem.Path) && (new Uri(transerItem.Path).Host == hostUrl))
                {
                    transerItem.Cancel();
                    num++;
                }
            }
        }

        /// <summary>
        /// Linear search by UDN that returns the first match, or null when no entry matches.
        /// </summary>
        public DeviceInformation HasTheDevice(string DeviceID)
        {
            DeviceInformation senceDev = null;
            DeviceInformation theDev = null; 
            for (int i = 0; i <= (TheOnly.CurDMSList.Count - 1); i++)
            {         
                theDev = TheOnly.CurDMSList.ElementAt(i) as DeviceInformation;
                if (DeviceID == theDev.DevUDN)
                {
                    senceDev = theDev;
                    break;
                }
            }
            return senceDev;
        }

        /// <summary>
        /// Falls back to Local_Media for an index outside the list or when the lookup throws, so
        /// callers always get a value.
        /// </summary>
        public MediaLibraryDef.Source_Type GetSourceType(int id)
        {
            MediaLibraryDef.Source_Type sourceType = MediaLibraryDef.Source_Type.Local_Media;
            try
            {
                if (id >= 0 && id < TheOnly.CurDMSList.Count())
                {
                    sourceType = (TheOnly.CurDMSList[id] as DeviceInformation).SourceDevice_Type;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex, ex.Message);
            }

            return sourceType;
        }

        private void curDev_OnRendererConnectionObserverEvent(IDlnaRendererConnectionRT rc, EnRendererConnectionStatusRT rcs)
        {
        }

    
    }
}
