/*
 * Wraps a device's media-device UPnP service for WinRT callers and adds one plain HTTP query.
 * RegisterDevice, UnregisterDevice and GetDeviceInformation each start an action on
 * MediaDeviceService and complete a TaskCompletionSource from its callback. Errors map to
 * DlnaUPnPInvokeException with the UPnP code, or 9000 when there is none. GetDeviceInformation
 * parses its reply into DlnaDeviceInformationRT, a plain field holder. GetDeviceFreeSize bypasses
 * the service and calls an HTTP endpoint on the host and port of the device's base URL.
 */
using System;

using System.Threading.Tasks;
using Windows.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;

using System.Net;
using System.IO;

using OpenSource.UPnP;
using OpenSource.UPnP.AV;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Plain data holder returned by GetDeviceInformation, built by
    /// DlnaTrueDroidParserRT.BuildDeviceInformation from the reply string.
    /// </summary>
    public class DlnaDeviceInformationRT
    {
        public string DeviceID;
        public string DeviceModel;
        public string DeviceManufacturer;

        public string OSName;
        public string OSVersion;

        public string VersionName;
        public int VersionCode;

        public int BatteryLevel;

        public int ApiLevel;

        public long MemoryTotalSize;
        public long MemoryAvailableSize;

        public long InternalTotalSize;
        public long InternalAvailableSize;

        public long ExternalTotalSize;
        public long ExternalAvailableSize;

        public long MusicTotalCount;
        public long MusicTotalSize;

        public long VideoTotalCount;
        public long VideoTotalSize;

        public long ImageTotalCount;
        public long ImageTotalSize;

        public long MiscTotalSize;

        public bool IsBatteryCharging;

        public bool IsSupportMiracast;
   
        public bool IsSupportCellar;
        
    }


    internal class DlnaMediaDeviceRT : IDlnaMediaDeviceRT, IDisposable
    {
        /// <summary>
        /// Created once in the constructor; the null check in Dispose is its only guard.
        /// </summary>
        CpX_SM_MediaDevice MediaDeviceService;

        UPnPDevice MainDevice;

        public DlnaMediaDeviceRT(UPnPDevice Device)
        {
            MainDevice = Device;

            // As in the contact wrapper, the first service matching SERVICE_NAME is used, and one
            // must exist.
            UPnPService[] services = MainDevice.GetServices(CpX_SM_MediaDevice.SERVICE_NAME);
            UPnPService UPnPMediaDeviceService = services[0];

            MediaDeviceService = new CpX_SM_MediaDevice(UPnPMediaDeviceService);
        }


        /// <summary>
        /// The finalizer calls Dispose too, and nothing here suppresses finalization, so after an
        /// explicit Dispose the proxy's Dispose runs a second time.
        /// </summary>
        ~DlnaMediaDeviceRT()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (MediaDeviceService != null)
                MediaDeviceService.Dispose();
        }

        public IAsyncOperation<string> RegisterDevice(string DeviceID)
        {
            var tcs = new TaskCompletionSource<string>();
            try
            {
                MediaDeviceService.RegisterDevice(DeviceID, null, delegate(OpenSource.UPnP.AV.CpX_SM_MediaDevice sender, string _DeviceID, string Result, UPnPInvokeException e, object _Tag)
                {
                    if (e != null)
                    {

                        if (e.UPNP != null)
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                    }
                    else
                    {
                        // The device's Result string is returned unchanged.
                        tcs.SetResult(Result);
                    }
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }



        public IAsyncOperation<string> UnregisterDevice(string DeviceID)
        {
            var tcs = new TaskCompletionSource<string>();
            try
            {
                MediaDeviceService.UnregisterDevice(DeviceID, null, delegate(OpenSource.UPnP.AV.CpX_SM_MediaDevice sender, string _DeviceID, string Result, UPnPInvokeException e, object _Tag)
                {
                    if (e != null)
                    {

                        if (e.UPNP != null)
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                    }
                    else
                    {
                        tcs.SetResult(Result);                        
                    }
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<DlnaDeviceInformationRT> GetDeviceInformation()
        {
            var tcs = new TaskCompletionSource<DlnaDeviceInformationRT>();
            try
            {
                MediaDeviceService.GetDeviceInformation(null, delegate(OpenSource.UPnP.AV.CpX_SM_MediaDevice sender, string Result, UPnPInvokeException e, object _Tag)
                {
                    if (e != null)
                    {

                        if (e.UPNP != null)
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                    }
                    else
                    {
                        try
                        {
                            // Parse errors fault the task through this inner catch, since the
                            // outer one only covers starting the action.
                            DlnaDeviceInformationRT info = DlnaTrueDroidParserRT.BuildDeviceInformation(Result);
                            tcs.SetResult(info);
                        }
                        catch (Exception ex)
                        {
                            tcs.TrySetException(ex);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public async Task<long> GetDeviceFreeSize(string path)
        {
            // Only the host and port of BaseURL are reused. The scheme is always http and the base
            // path is dropped, so the request goes to /deviceutil on that host and port.
            Uri url = this.MainDevice.BaseURL;
            HttpWebRequest web = (HttpWebRequest) WebRequest.Create(
                new Uri("http://" + url.Host + ":"+url.Port+"/deviceutil?action=getAvailableSpace&path=" + path));
            WebResponse response;
            try
            {
                // A WebException that carries a response means the server answered with an error
                // status. That response is kept so its status can be checked; a failure with no
                // response is rethrown.
                response = await web.GetResponseAsync();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    throw;
                response = ex.Response;
            }
            using (HttpWebResponse http = (HttpWebResponse) response)
            {
                if (http.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader sr = new StreamReader(http.GetResponseStream()))
                    {
                        // An OK body must be a bare integer, e.g. "1048576" gives 1048576, while
                        // "1 MB" makes long.Parse throw FormatException.
                        return long.Parse(sr.ReadToEnd());
                    }
                }
                // Forbidden is read as no free space and reported as a value, not as an error.
                if (http.StatusCode == HttpStatusCode.Forbidden)
                {
                    return 0; //full space
                }
            
                // Any other status ends here, with a message about a missing folder whatever the
                // actual status was.
                throw new System.Exception("folder does not exist");
            }
        }
        

    }
}
