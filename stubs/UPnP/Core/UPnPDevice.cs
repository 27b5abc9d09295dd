// Part of the small replacement of the UPnP stack (stubs/UPnP), written from 009's callers: a device as a control
// point sees it, read from its device description fetched over HTTP (UPnPDeviceFactory, which also reads each
// service's SCPD), and the cryptography attachment (see UPnPSoapActionCryptography).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using OpenSource.Utilities;

namespace OpenSource.UPnP
{
    public partial class UPnPDevice
    {
        public partial class UPnPIcon
        {
            /// <summary>The icon's absolute URL.</summary>
            public string URL;
        }

        public string FriendlyName = "";
        /// <summary>The UDN without its "uuid:" prefix.</summary>
        public string UniqueDeviceName = "";
        public string Manufacturer = "";
        public string ManufacturerURL = "";
        public string ModelName = "";
        public string ModelDescription = "";
        public string ModelNumber = "";
        public Uri ModelURL;
        public string SerialNumber = "";
        public string PresentationURL = "";
        /// <summary>The description URL; only a root device has one.</summary>
        public string LocationURL;
        /// <summary>The URL that relative URLs of the description resolve against.</summary>
        public Uri BaseURL;
        /// <summary>The max-age of the announcement that found the device, in seconds.</summary>
        public int ExpirationTimeout;
        public UPnPDevice ParentDevice;
        public UPnPSoapActionCryptography Cryptography { get; set; }

        public readonly List<UPnPDevice> EmbeddedDevices = new List<UPnPDevice>();
        public readonly List<UPnPService> Services = new List<UPnPService>();
        private readonly List<UPnPIcon> Icons = new List<UPnPIcon>();
        /// <summary>Elements of the description outside the UPnP device namespace, keyed by namespace + "#" + name.</summary>
        private readonly Dictionary<string, string> CustomFields = new Dictionary<string, string>();
        private IPAddress LocalInterface;

        public IList<UPnPIcon> DeviceIconList
        {
            get { return Icons; }
        }

        /// <summary>The text of a vendor element of the device description (field name, namespace), or null.</summary>
        public string GetCustomFieldFromDescription(string FieldName, string Namespace)
        {
            string value;
            return CustomFields.TryGetValue(Namespace + "#" + FieldName, out value) ? value : null;
        }

        /// <summary>The services of this device and its embedded devices whose type starts with urn (e.g. "...:ContentDirectory:").</summary>
        public UPnPService[] GetServices(string urn)
        {
            List<UPnPService> found = new List<UPnPService>();
            Collect(urn, found);
            return found.ToArray();
        }

        private void Collect(string urn, List<UPnPService> found)
        {
            foreach (UPnPService s in Services)
                if (s.ServiceURN.StartsWith(urn, StringComparison.OrdinalIgnoreCase)) found.Add(s);
            foreach (UPnPDevice d in EmbeddedDevices) d.Collect(urn, found);
        }

        /// <summary>This host's address on the interface that reaches the device.</summary>
        public Windows.Networking.HostName InterfaceToHost
        {
            get
            {
                UPnPDevice root = this;
                while (root.ParentDevice != null) root = root.ParentDevice;
                IPAddress local = root.LocalInterface ?? LocalAddressTowards(BaseURL);
                return new Windows.Networking.HostName(local.ToString());
            }
        }

        internal static IPAddress LocalAddressTowards(Uri remote)
        {
            IPAddress address;
            if (!IPAddress.TryParse(remote.Host, out address)) address = Dns.GetHostAddresses(remote.Host)[0];
            using (Socket s = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Connect(address, remote.Port);
                return ((System.Net.IPEndPoint)s.LocalEndPoint).Address;
            }
        }

        /// <summary>True when the device still answers a request for its description.</summary>
        public async Task<bool> CheckDeviceAvailable()
        {
            UPnPDevice root = this;
            while (root.ParentDevice != null) root = root.ParentDevice;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(root.LocationURL);
                request.Timeout = 5000;
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Ends the event subscriptions of the device's services; Application_Resuming renews them.</summary>
        public void Application_Suspending()
        {
            foreach (UPnPService s in AllServices())
            {
                int timeout = s.SubscribedTimeout;
                s.UnSubscribe();
                s.SubscribedTimeout = timeout;
            }
        }

        public void Application_Resuming()
        {
            foreach (UPnPService s in AllServices())
                if (s.SubscribedTimeout > 0) s.Subscribe(s.SubscribedTimeout, null);
        }

        private List<UPnPService> AllServices()
        {
            List<UPnPService> all = new List<UPnPService>(Services);
            foreach (UPnPDevice d in EmbeddedDevices) all.AddRange(d.AllServices());
            return all;
        }

        // ---- reading a description ----

        private const string DeviceNamespace = "urn:schemas-upnp-org:device-1-0";

        /// <summary>Reads a root device from its description; the services are listed but their SCPDs are not read yet.</summary>
        internal static UPnPDevice Parse(string xml, Uri location, IPAddress localInterface)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement root = doc.DocumentElement;
            string urlBase = UPnPService.Child(root, "URLBase");
            Uri baseUrl = string.IsNullOrEmpty(urlBase) ? location : new Uri(urlBase);
            XmlElement device = null;
            foreach (XmlNode n in root.ChildNodes)
                if (n is XmlElement && n.LocalName == "device") device = (XmlElement)n;
            if (device == null) throw new XmlException("The description has no device element");
            UPnPDevice d = Parse(device, baseUrl, null);
            d.LocationURL = location.ToString();
            d.LocalInterface = localInterface;
            return d;
        }

        private static UPnPDevice Parse(XmlElement e, Uri baseUrl, UPnPDevice parent)
        {
            UPnPDevice d = new UPnPDevice { BaseURL = baseUrl, ParentDevice = parent };
            foreach (XmlNode n in e.ChildNodes)
            {
                XmlElement c = n as XmlElement;
                if (c == null) continue;
                string text = c.InnerText.Trim();
                if (c.NamespaceURI != DeviceNamespace)
                {
                    d.CustomFields[c.NamespaceURI + "#" + c.LocalName] = text;
                    continue;
                }
                switch (c.LocalName)
                {
                    case "friendlyName": d.FriendlyName = text; break;
                    case "manufacturer": d.Manufacturer = text; break;
                    case "manufacturerURL": d.ManufacturerURL = text; break;
                    case "modelDescription": d.ModelDescription = text; break;
                    case "modelName": d.ModelName = text; break;
                    case "modelNumber": d.ModelNumber = text; break;
                    case "modelURL": Uri.TryCreate(baseUrl, text, out d.ModelURL); break;
                    case "serialNumber": d.SerialNumber = text; break;
                    case "presentationURL": d.PresentationURL = text; break;
                    case "UDN": d.UniqueDeviceName = text.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase) ? text.Substring(5) : text; break;
                    case "iconList":
                        foreach (XmlElement icon in c.GetElementsByTagName("icon", DeviceNamespace))
                            d.Icons.Add(new UPnPIcon { URL = new Uri(baseUrl, UPnPService.Child(icon, "url")).ToString() });
                        break;
                    case "serviceList":
                        foreach (XmlNode sn in c.ChildNodes)
                        {
                            XmlElement s = sn as XmlElement;
                            if (s == null || s.LocalName != "service") continue;
                            d.Services.Add(new UPnPService
                            {
                                ServiceURN = UPnPService.Child(s, "serviceType") ?? "",
                                SCPDURL = new Uri(baseUrl, UPnPService.Child(s, "SCPDURL") ?? ""),
                                ControlURL = new Uri(baseUrl, UPnPService.Child(s, "controlURL") ?? ""),
                                EventURL = new Uri(baseUrl, UPnPService.Child(s, "eventSubURL") ?? ""),
                                ParentDevice = d,
                            });
                        }
                        break;
                    case "deviceList":
                        foreach (XmlNode dn in c.ChildNodes)
                            if (dn is XmlElement && dn.LocalName == "device") d.EmbeddedDevices.Add(Parse((XmlElement)dn, baseUrl, d));
                        break;
                }
            }
            return d;
        }
    }

    /// <summary>Builds a UPnPDevice from its description URL: fetches the description and each service's SCPD.</summary>
    public partial class UPnPDeviceFactory
    {
        public delegate void UPnPDeviceHandler(UPnPDeviceFactory sender, UPnPDevice device, Uri URL);
        public delegate void UPnPDeviceFailedHandler(UPnPDeviceFactory sender, Uri URL, Exception e, string URN);
        public event UPnPDeviceHandler OnDevice;
        public event UPnPDeviceFailedHandler OnFailed;

        /// <summary>
        /// Reads the device on a pool thread; OnDevice or OnFailed reports the outcome. maxAge is the announcement's
        /// max-age (kept as ExpirationTimeout); localInterface, when given, is this host's address towards the device;
        /// URN is handed back with a failure.
        /// </summary>
        public void CreateDevice(Uri url, int maxAge, IPAddress localInterface, string URN)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                UPnPDevice device;
                try
                {
                    device = UPnPDevice.Parse(Get(url), url, localInterface);
                    device.ExpirationTimeout = maxAge;
                    ReadServiceDescriptions(device);
                }
                catch (Exception e)
                {
                    UPnPDeviceFailedHandler failed = OnFailed;
                    if (failed != null) failed(this, url, e, URN);
                    return;
                }
                UPnPDeviceHandler h = OnDevice;
                if (h != null) h(this, device, url);
            });
        }

        private static void ReadServiceDescriptions(UPnPDevice device)
        {
            foreach (UPnPService s in device.Services) s.ParseSCPD(Get(s.SCPDURL));
            foreach (UPnPDevice d in device.EmbeddedDevices) ReadServiceDescriptions(d);
        }

        private static string Get(Uri url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = UPnPConstants.USER_AGENT;
            request.Timeout = 10000;
            using (WebResponse response = request.GetResponse())
            using (StreamReader r = new StreamReader(response.GetResponseStream()))
                return r.ReadToEnd();
        }
    }

    /// <summary>
    /// Attached to a device whose description names a cryptography protocol version (X_ProductCap). The algorithm of
    /// that protocol is described nowhere in this project, so this replacement keeps only the class and its
    /// attachment to the device: SOAP bodies are sent and read as they are.
    /// </summary>
    public partial class UPnPSoapActionCryptography
    {
        public UPnPSoapActionCryptography(UPnPDevice device)
        {
        }
    }
}
