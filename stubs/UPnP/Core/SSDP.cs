// Part of the small replacement of the UPnP stack (stubs/UPnP), written from 009's callers: SSDP discovery
// (M-SEARCH, NOTIFY alive / byebye on 239.255.255.250:1900) and the shared control point that keeps the list of
// devices found that way (UPnPSmartControlPoint.iSCP).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using OpenSource.Utilities;

namespace OpenSource.UPnP
{
    /// <summary>SSDP sockets: M-SEARCH requests and their replies, and the multicast announcements of devices.</summary>
    public partial class SSDP : IDisposable
    {
        public delegate void BindSSDPPortErrorHandler(string message);
        /// <summary>Raised when the SSDP port (1900) can't be bound to listen for announcements.</summary>
        public static event BindSSDPPortErrorHandler OnBindSSDPPortError;

        public delegate void PacketHandler(SSDP sender, HTTPMessage packet, System.Net.IPEndPoint source);
        /// <summary>Raised for each M-SEARCH reply and each NOTIFY announcement received.</summary>
        public event PacketHandler OnPacket;

        /// <summary>Where M-SEARCH requests and announcements go: the SSDP group, or this machine (tests set that).</summary>
        public static System.Net.IPEndPoint MulticastEndPoint = new System.Net.IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        private readonly UdpClient Search;
        private UdpClient Listen;

        public SSDP()
        {
            Search = new UdpClient(new System.Net.IPEndPoint(IPAddress.Any, 0));
            StartReceiving(Search);
            try
            {
                Listen = new UdpClient();
                Listen.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                Listen.Client.Bind(new System.Net.IPEndPoint(IPAddress.Any, MulticastEndPoint.Port));
                if (!IPAddress.IsLoopback(MulticastEndPoint.Address)) Listen.JoinMulticastGroup(MulticastEndPoint.Address);
                StartReceiving(Listen);
            }
            catch (SocketException e)
            {
                Listen = null;
                EventLogger.Log(e, "SSDP bind");
                BindSSDPPortErrorHandler h = OnBindSSDPPortError;
                if (h != null) h(e.Message);
            }
        }

        /// <summary>Sends an M-SEARCH for the search target (e.g. "upnp:rootdevice" or "ssdp:all").</summary>
        public void MSearch(string searchTarget, int mx)
        {
            string packet = "M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: " + mx
                + "\r\nST: " + searchTarget + "\r\nUSER-AGENT: " + UPnPConstants.USER_AGENT + "\r\n\r\n";
            byte[] data = Encoding.UTF8.GetBytes(packet);
            Search.Send(data, data.Length, MulticastEndPoint);
        }

        private void StartReceiving(UdpClient client)
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        System.Net.IPEndPoint source = null;
                        byte[] data = client.Receive(ref source);
                        HTTPMessage packet;
                        try { packet = HTTPMessage.ParseHeader(Encoding.UTF8.GetString(data)); }
                        catch (FormatException) { continue; }
                        PacketHandler h = OnPacket;
                        if (h != null) h(this, packet, source);
                    }
                }
                catch (Exception)
                {
                    // The socket was closed.
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Search.Close();
            if (Listen != null) Listen.Close();
        }
    }

    /// <summary>
    /// The shared control point: finds root devices by SSDP, reads them with UPnPDeviceFactory and keeps them until
    /// they say byebye or their max-age runs out.
    /// </summary>
    public partial class UPnPSmartControlPoint
    {
        public delegate void DeviceHandler(UPnPSmartControlPoint sender, UPnPDevice device);
        public event DeviceHandler OnAddedDevice;
        public event DeviceHandler OnRemovedDevice;

        private static UPnPSmartControlPoint _iSCP;
        private SSDP Ssdp;
        private readonly Dictionary<string, UPnPDevice> DeviceTable = new Dictionary<string, UPnPDevice>();
        private readonly HashSet<string> Pending = new HashSet<string>();
        private readonly LifeTimeMonitor Expiry = new LifeTimeMonitor();

        /// <summary>The one shared control point, started on first use.</summary>
        public static UPnPSmartControlPoint iSCP
        {
            get
            {
                lock (typeof(UPnPSmartControlPoint))
                    return _iSCP ?? (_iSCP = new UPnPSmartControlPoint());
            }
        }

        private UPnPSmartControlPoint()
        {
            Expiry.OnExpired += (sender, udn) => RemoveDevice((string)udn);
            Start();
        }

        /// <summary>A snapshot of the devices known now (UPnPDevice objects).</summary>
        public ReadOnlyObjectCollection Devices
        {
            get { lock (DeviceTable) return new ReadOnlyObjectCollection(new List<object>(DeviceTable.Values)); }
        }

        private void Start()
        {
            Ssdp = new SSDP();
            Ssdp.OnPacket += PacketSink;
            Rescan();
        }

        /// <summary>Asks the network's root devices to announce themselves.</summary>
        public void Rescan()
        {
            try
            {
                Ssdp.MSearch("upnp:rootdevice", 3);
            }
            catch (SocketException e)
            {
                EventLogger.Log(e, "M-SEARCH");
            }
        }

        public void Application_Suspending()
        {
            Ssdp.Dispose();
        }

        public void Application_Resuming()
        {
            Start();
        }

        private static string UdnOf(string usn)
        {
            string udn = usn.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase) ? usn.Substring(5) : usn;
            int end = udn.IndexOf("::", StringComparison.Ordinal);
            return end >= 0 ? udn.Substring(0, end) : udn;
        }

        private static int MaxAge(string cacheControl)
        {
            int i = cacheControl.IndexOf("max-age", StringComparison.OrdinalIgnoreCase), age;
            if (i >= 0 && int.TryParse(cacheControl.Substring(i + 7).Trim(' ', '=').Split(',', ' ')[0], out age)) return age;
            return 1800;
        }

        private void PacketSink(SSDP sender, HTTPMessage packet, System.Net.IPEndPoint source)
        {
            bool notify = packet.Directive == "NOTIFY";
            if (packet.Directive != "" && !notify) return;
            string type = notify ? packet.GetTag("NT") : packet.GetTag("ST");
            if (!string.Equals(type, "upnp:rootdevice", StringComparison.OrdinalIgnoreCase)) return;
            string udn = UdnOf(packet.GetTag("USN"));
            if (notify && packet.GetTag("NTS") == "ssdp:byebye")
            {
                RemoveDevice(udn);
                return;
            }
            int maxAge = MaxAge(packet.GetTag("Cache-Control"));
            lock (DeviceTable)
            {
                if (DeviceTable.ContainsKey(udn))
                {
                    Expiry.Add(udn, maxAge);
                    return;
                }
                if (!Pending.Add(udn)) return;
            }
            Uri location;
            if (!Uri.TryCreate(packet.GetTag("Location"), UriKind.Absolute, out location))
            {
                lock (DeviceTable) Pending.Remove(udn);
                return;
            }
            UPnPDeviceFactory factory = new UPnPDeviceFactory();
            factory.OnDevice += (f, device, url) =>
            {
                lock (DeviceTable)
                {
                    Pending.Remove(udn);
                    DeviceTable[device.UniqueDeviceName] = device;
                    Expiry.Add(device.UniqueDeviceName, maxAge);
                }
                DeviceHandler h = OnAddedDevice;
                if (h != null) h(this, device);
            };
            factory.OnFailed += (f, url, e, urn) =>
            {
                lock (DeviceTable) Pending.Remove(udn);
                EventLogger.Log(e, "device " + url);
            };
            factory.CreateDevice(location, maxAge, null, null);
        }

        private void RemoveDevice(string udn)
        {
            UPnPDevice device;
            lock (DeviceTable)
            {
                if (!DeviceTable.TryGetValue(udn, out device)) return;
                DeviceTable.Remove(udn);
                Expiry.Remove(udn);
            }
            DeviceHandler h = OnRemovedDevice;
            if (h != null) h(this, device);
        }
    }
}
