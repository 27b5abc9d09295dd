/*
 * Tracks DLNA media servers and renderers found on the local network and raises
 * OnDlnaDeviceObserverEvent when one appears or disappears. The discovery callbacks fill two
 * dictionaries that share one lock, and GetDevices, GetDeviceByUDN and CheckDeviceAvailable read
 * from them. SSDP port-binding failures are forwarded through OnDlnaLibraryErrorEvent. Separate
 * static helpers ask a device's HTTP service on port 4320 for its description URL and for a set of
 * change flags. CreateDeviceFromUri builds a server device straight from a URL and leaves the
 * lists alone.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.Storage;
using Windows.System;

using OpenSource.Utilities;

using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.UPnP.AV.RENDERER.CP;
using OpenSource.UPnP.AV.MediaServer.CP;

using System.Net;
using System.IO;


namespace Gallaria.DLNAWinRT
{
    public sealed class DlnaLibraryRT : IDlnaLibraryRT, IDlnaUPnPDeviceControlPointRT
    {

        /// <summary>
        /// Guards both dictionaries. Every read and write of them takes this lock, and so does the
        /// resume and suspend walk over the discovered devices.
        /// </summary>
        private object DeviceListLock;
        /// <summary>
        /// Media servers are keyed by CpMediaServer.UDN and renderers by UniqueDeviceName.
        /// GetDeviceByUDN looks devices up with these same keys.
        /// </summary>
        private IDictionary<string, DlnaDeviceRT> mMediaServers;
        private IDictionary<string, DlnaDeviceRT> mRenderers;
        private MediaServerDiscovery MSD = null;
        private AVRendererDiscovery AVRD = null;
        /// <summary>
        /// Holds the factory of the latest CreateDeviceFromUri call; each call replaces it.
        /// </summary>
        private UPnPDeviceFactory mDeviceFactory;
        private static EventFlagRT eventChanged = new EventFlagRT();

        public DlnaLibraryRT()
        {
            OpenSource.Utilities.EventLogger.Init();

            DeviceListLock = new object();
            mMediaServers = new Dictionary<string, DlnaDeviceRT>();
            mRenderers = new Dictionary<string, DlnaDeviceRT>();


            // Subscribed before discovery starts, so a port-binding error raised while discovery
            // starts up reaches OnDlnaLibraryErrorEvent.
            SSDP.OnBindSSDPPortError += SSDP_OnBindSSDPPortError;

            // Discovery runs for the library's lifetime: servers and renderers found on the
            // network are reported through OnDlnaDeviceObserverEvent.
            MSD = new MediaServerDiscovery(MSD_OnServerAdded, MSD_OnServerRemoved);
            AVRD = new AVRendererDiscovery(AVRD_OnRendererAdded, AVRD_OnRendererRemoved);
        }

        /// <summary>
        /// The response, or the 403 response that GetResponseAsync throws as a WebException; any
        /// other failure is thrown on.
        /// </summary>
        private static async Task<HttpWebResponse> GetResponseOrForbidden(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)await request.GetResponseAsync();
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                // Only a 403 that comes with the exception is turned into a return value. A
                // failure with no response, or any other status, rethrows the original exception.
                if (response == null || response.StatusCode != HttpStatusCode.Forbidden)
                    throw;
                return response;
            }
        }

        public static async Task<string> GetDeviceURL(string ip)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + ip + ":4320/deviceurl");
            HttpWebResponse response = await GetResponseOrForbidden(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return "http://" + ip + ":4320" + reader.ReadToEnd();
                }
            }

            // Reached when a success status other than OK comes back. A 403 falls through and
            // yields an empty string rather than an exception.
            if (response.StatusCode != HttpStatusCode.Forbidden)
                throw new Exception("user reject");

            return "";
        }

        public static async Task<EventFlagRT> GetDeviceDelayedEvent(string ip)
        {
            string url = "http://" + ip + ":4320/delayedevent";
            // Seven slots, one for each flag below. Slots that the response doesn't fill stay 0
            // and read as false.
            int[] convertedEvents = new int[7];
            EventFlagRT eventFlag = new EventFlagRT();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse response = await GetResponseOrForbidden(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // The body is a comma-separated list of integers in flag order. For
                    // "1,0,0,0,0,1,0" only ContactChantd and ImageChanged become true, and any
                    // value other than 1 counts as false. Convert.ToInt32 throws on a non-numeric
                    // value.
                    string[] values = reader.ReadToEnd().Split(',');
                    for (int i = 0; i < values.Length; i++)
                    {
                        convertedEvents[i] = Convert.ToInt32(values[i]);
                    }

                    eventFlag.ContactChantd = convertedEvents[0] == 1;
                    eventFlag.CallLogChanged = convertedEvents[1] == 1;
                    eventFlag.SMSChanged = convertedEvents[2] == 1;
                    eventFlag.ConversationChanged = convertedEvents[3] == 1;
                    eventFlag.AudioChanged = convertedEvents[4] == 1;
                    eventFlag.ImageChanged = convertedEvents[5] == 1;
                    eventFlag.videoChanged = convertedEvents[6] == 1;
                }
                return eventFlag;
            }

            // A 403 returns the all-false flags object created above.
            if (response.StatusCode != HttpStatusCode.Forbidden)
                throw new Exception("user reject");

            return eventFlag;
        }

        /// <summary>
        /// Forwards a resume to the shared smart control point, then to each renderer and good
        /// server that has a device. It runs under the same lock as the device-list updates. The
        /// catch logs and swallows errors, so one throwing device ends the walk for the remaining
        /// devices without failing the caller.
        /// </summary>
        private void Application_Resuming(Object Sender, object Event)
        {
            EventLogger.Log("Application_Resuming");
            lock (DeviceListLock)
            {
                try
                {
                    UPnPSmartControlPoint.iSCP.Application_Resuming();
                    if (AVRD != null)
                    {
                        foreach (AVRenderer r in AVRD.Renderers)
                        {
                            if (r.device != null)
                            {
                                r.device.Application_Resuming();
                            }
                        }
                    }
                    if (MSD != null)
                    {
                        foreach (CpMediaServer c in MSD.GoodServers)
                        {
                            if (c.device != null)
                            {
                                c.device.Application_Resuming();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    EventLogger.Log(EventLogger.EventLogEntryType.Error, e);
                }
            }
        }

        private void Application_Suspending(Object Sender, SuspendingEventArgs Event)
        {
            // The deferral holds off suspension until Complete is called. Because the catch below
            // swallows errors, Complete still runs when a device throws.
            SuspendingDeferral d = Event.SuspendingOperation.GetDeferral();
            EventLogger.Log(EventLogger.EventLogEntryType.Error, "Application_Suspending");

            lock (DeviceListLock)
            {
                try
                {
                    UPnPSmartControlPoint.iSCP.Application_Suspending();
                    if (AVRD != null)
                    {
                        foreach (AVRenderer r in AVRD.Renderers)
                        {
                            if (r.device != null)
                            {
                                r.device.Application_Suspending();
                            }
                        }
                    }
                    if (MSD != null)
                    {
                        foreach (CpMediaServer c in MSD.GoodServers)
                        {
                            if (c.device != null)
                            {
                                c.device.Application_Suspending();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log(EventLogger.EventLogEntryType.Error, ex);
                }
            }
            d.Complete();
        }

        /// <summary>
        /// Logged, then reported to subscribers as DLNA_BIND_SSDP_PORT_ERROR with the original
        /// message. Nothing is reported when no one is subscribed.
        /// </summary>
        private void SSDP_OnBindSSDPPortError(String Message)
        {
            EventLogger.Log(EventLogger.EventLogEntryType.Error,"SSDP_OnBindSSDPPortError: " + Message);
            if (OnDlnaLibraryErrorEvent != null)
                OnDlnaLibraryErrorEvent(DlnaErrorCodeRT.DLNA_BIND_SSDP_PORT_ERROR, Message);
        }
        /// <summary>
        /// A server already listed under its UDN is ignored and raises no event, so a repeated
        /// announcement doesn't notify subscribers twice.
        /// </summary>
        private void MSD_OnServerAdded(MediaServerDiscovery sender, CpMediaServer server)
        {        
            DlnaDeviceRT device = null;
            EventLogger.Log(EventLogger.EventLogEntryType.SuccessAudit, server.device.FriendlyName + "{" + server.device.UniqueDeviceName + "} [ADDED]");

            lock (DeviceListLock) {
                if (!mMediaServers.ContainsKey(server.UDN))
                {
                    device = new DlnaDeviceRT(server);
                    mMediaServers.Add(server.UDN, device);
                }
            }
            // The event fires after the lock is released, so subscribers run without holding the
            // device-list lock.
            if((device != null)&&(OnDlnaDeviceObserverEvent != null))
                OnDlnaDeviceObserverEvent(device, true);
        }

        /// <summary>
        /// Removing a UDN that isn't listed raises nothing. Otherwise subscribers get the same
        /// DlnaDeviceRT instance that was announced on add, this time with false.
        /// </summary>
        private void MSD_OnServerRemoved(MediaServerDiscovery sender, CpMediaServer server)
        {
            DlnaDeviceRT device = null;
            EventLogger.Log(EventLogger.EventLogEntryType.SuccessAudit, server.device.FriendlyName + "{" + server.device.UniqueDeviceName + "} [REMOVED]");

            lock (DeviceListLock)
            {
                if (mMediaServers.ContainsKey(server.UDN))
                {
                    device = mMediaServers[server.UDN];
                    mMediaServers.Remove(server.UDN);
                }
            }
            if ((device != null) && (OnDlnaDeviceObserverEvent != null))
                OnDlnaDeviceObserverEvent(device, false);
        }

        /// <summary>
        /// Follows the same add rule as servers, but keyed by the renderer's UniqueDeviceName.
        /// </summary>
        private void AVRD_OnRendererAdded(AVRendererDiscovery sender, AVRenderer renderer)
        {
            DlnaDeviceRT device = null;
            EventLogger.Log(EventLogger.EventLogEntryType.SuccessAudit, renderer.FriendlyName + "{" + renderer.UniqueDeviceName + "} [ADDED]");

            lock (DeviceListLock)
            {
                if (!mRenderers.ContainsKey(renderer.UniqueDeviceName))
                {
                    device = new DlnaDeviceRT(renderer);
                    mRenderers.Add(renderer.UniqueDeviceName, device);
                }
            }
            if ((device != null) && (OnDlnaDeviceObserverEvent != null))
                OnDlnaDeviceObserverEvent(device, true);
        }

        /// <summary>
        /// Mirrors server removal. Only a renderer that was listed produces an event.
        /// </summary>
        private void AVRD_OnRendererRemoved(AVRendererDiscovery sender, AVRenderer renderer)
        {
            DlnaDeviceRT device = null;
            EventLogger.Log(EventLogger.EventLogEntryType.SuccessAudit, renderer.FriendlyName + "{" + renderer.UniqueDeviceName + "} [REMOVED]");

            lock (DeviceListLock)
            {
                if (mRenderers.ContainsKey(renderer.UniqueDeviceName))
                {
                    device = mRenderers[renderer.UniqueDeviceName];
                    mRenderers.Remove(renderer.UniqueDeviceName);
                }
            }
            if ((device != null) && (OnDlnaDeviceObserverEvent != null))
                OnDlnaDeviceObserverEvent(device, false);
        }

        public static string MimeToExtension(string contentType)
        {
            return MimeTypes.MimeToExtension(contentType);
        }
        public event DlnaLibraryErrorEvent OnDlnaLibraryErrorEvent;
        public event DlnaDeviceObserverEvent OnDlnaDeviceObserverEvent;

        /// <summary>
        /// Only takes and releases the lock on a worker thread, so the action completes once any
        /// callback holding the lock has finished. It sets nothing up.
        /// </summary>
        public IAsyncAction InitDlnaLibrary()
        {
            return Task.Run(() =>
            {
                lock (DeviceListLock)
                {
                }
            }).AsAsyncAction();
        }

        /// <summary>
        /// Behaves like InitDlnaLibrary; discovery keeps running afterwards.
        /// </summary>
        public IAsyncAction UnInitDlnaLibrary()
        {
            return Task.Run(() =>
            {
                lock (DeviceListLock)
                {
                }
            }).AsAsyncAction();
        }

        /// <summary>
        /// Only renderer discovery is rescanned; the server list is left to its own discovery.
        /// </summary>
        public IAsyncAction Refresh()
        {
            return Task.Run(() =>
            {
                lock (DeviceListLock)
                {
                    if (AVRD != null)
                    {
                        AVRD.ReScan();
                    }

                }
            }).AsAsyncAction();
        }

        public IDlnaMediaRendererRT CreateMediaRenderer(DlnaDeviceAttributesRT attr, string protocolInfo)
        {
            return new DlnaMediaRendererRT(attr, protocolInfo);
        }

        /// <summary>
        /// The operation completes when the factory raises OnDevice, which wraps the device as a
        /// media server, or raises OnFailed. It also completes at once if CreateDevice throws. The
        /// device is not added to the server list and raises no observer event.
        /// </summary>
        public IAsyncOperation<IDlnaDeviceRT> CreateDeviceFromUri(Uri uri)
        {
            var tcs = new TaskCompletionSource<IDlnaDeviceRT>();

            try
            {

                mDeviceFactory = new UPnPDeviceFactory();
                mDeviceFactory.OnDevice += ((sender, device, locationURL) =>
                {
                    try
                    {
                        IDlnaDeviceRT DlnaDevice = new DlnaDeviceRT(new CpMediaServer(device));
                        tcs.SetResult(DlnaDevice);
                    }
                    catch (UPnPCustomException cex)
                    {
                        tcs.TrySetException(cex);
                    }

                });
                mDeviceFactory.OnFailed += ((sender, locationURL, e, urn) =>
                {
                    EventLogger.Log(e, "uri: " + locationURL);
                    tcs.TrySetException(e);
                });
                mDeviceFactory.CreateDevice(uri, 1800, null, null);

            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation<IDlnaDeviceRT>();
        }

        /// <summary>
        /// Returns a copy taken under the lock, so later additions or removals don't change an
        /// array already returned. Any type other than server or renderer throws
        /// NotImplementedException.
        /// </summary>
        public IDlnaDeviceRT[] GetDevices(EnDeviceTypeRT type)
        {
            switch (type)
            {
                case EnDeviceTypeRT.DHSERVER:
                    lock (DeviceListLock)
                        return mMediaServers.Values.ToArray();

                case EnDeviceTypeRT.DHRENDERER:
                    lock (DeviceListLock)
                        return mRenderers.Values.ToArray();

                default:
                    throw new System.NotImplementedException();
            }
        }

        public IDlnaDeviceRT GetDeviceByUDN(EnDeviceTypeRT type, string udn)
        {
            switch (type)
            {
                case EnDeviceTypeRT.DHSERVER:
                    lock (DeviceListLock)
                    {
                        // An unknown UDN returns null instead of throwing.
                        return mMediaServers.ContainsKey(udn) ? mMediaServers[udn] : null;
                    }

                case EnDeviceTypeRT.DHRENDERER:
                    lock (DeviceListLock)
                    {
                        return mRenderers.ContainsKey(udn) ? mRenderers[udn] : null;
                    }

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for any IDlnaDeviceRT that isn't a DlnaDeviceRT.
        /// The media server's device is used when present, otherwise the renderer's. A missing UPnP
        /// device yields false without any network check.
        /// </summary>
        public IAsyncOperation<bool> CheckDeviceAvailable(IDlnaDeviceRT inDevice)
        {
            UPnPDevice udev = null;
            DlnaDeviceRT device = (DlnaDeviceRT)inDevice;

            if (device.MediaServer != null)
            {
                udev = device.MediaServer.device;
            }
            else
            {
                udev = device.Renderer.device;
            }

            return udev != null ? udev.CheckDeviceAvailable().AsAsyncOperation<bool>() : Task.FromResult(false).AsAsyncOperation<bool>();
        }

        }
}
