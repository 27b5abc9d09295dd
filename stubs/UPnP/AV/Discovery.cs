// Part of the small replacement of the UPnP stack's AV part (see README, stubs): discovery of media servers and
// renderers, over the shared control point (UPnPSmartControlPoint.iSCP).
using System;
using System.Collections.Generic;
using OpenSource.UPnP.AV.MediaServer.CP;
using OpenSource.UPnP.AV.RENDERER.CP;

namespace OpenSource.UPnP.AV.MediaServer.CP
{
    /// <summary>Keeps the devices with a ContentDirectory that the control point finds, and reports each one that comes or goes.</summary>
    public partial class MediaServerDiscovery
    {
        public delegate void Delegate_OnGoodServersChange(MediaServerDiscovery sender, CpMediaServer server);
        public event Delegate_OnGoodServersChange OnGoodServerAdded;
        public event Delegate_OnGoodServersChange OnGoodServerRemoved;

        private readonly Dictionary<string, CpMediaServer> _Servers = new Dictionary<string, CpMediaServer>();

        /// <summary>Starts discovery; servers already known are reported through the events too, so attach them in the initializer.</summary>
        public MediaServerDiscovery(Delegate_OnGoodServersChange onAdded = null, Delegate_OnGoodServersChange onRemoved = null)
        {
            if (onAdded != null) OnGoodServerAdded += onAdded;
            if (onRemoved != null) OnGoodServerRemoved += onRemoved;
            UPnPSmartControlPoint.iSCP.OnAddedDevice += AddedSink;
            UPnPSmartControlPoint.iSCP.OnRemovedDevice += RemovedSink;
            foreach (UPnPDevice d in UPnPSmartControlPoint.iSCP.Devices) AddedSink(UPnPSmartControlPoint.iSCP, d);
        }

        public IList<CpMediaServer> GoodServers
        {
            get { lock (_Servers) return new List<CpMediaServer>(_Servers.Values); }
        }

        private void AddedSink(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            if (device.GetServices(CpContentDirectory.SERVICE_NAME).Length == 0) return;
            CpMediaServer server = new CpMediaServer(device);
            lock (_Servers)
            {
                if (_Servers.ContainsKey(server.UDN)) return;
                _Servers[server.UDN] = server;
            }
            Delegate_OnGoodServersChange h = OnGoodServerAdded;
            if (h != null) h(this, server);
        }

        private void RemovedSink(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            CpMediaServer server;
            lock (_Servers)
            {
                if (!_Servers.TryGetValue(device.UniqueDeviceName, out server)) return;
                _Servers.Remove(device.UniqueDeviceName);
            }
            Delegate_OnGoodServersChange h = OnGoodServerRemoved;
            if (h != null) h(this, server);
        }
    }
}

namespace OpenSource.UPnP.AV.RENDERER.CP
{
    /// <summary>Keeps the media renderers that the control point finds, and reports each one that comes or goes.</summary>
    public partial class AVRendererDiscovery
    {
        public delegate void DiscoveryHandler(AVRendererDiscovery sender, AVRenderer renderer);
        public event DiscoveryHandler OnRenderer;
        public event DiscoveryHandler OnRendererRemoved;

        private readonly Dictionary<string, AVRenderer> _Renderers = new Dictionary<string, AVRenderer>();

        /// <summary>Starts discovery; renderers already known are reported through the events too, so attach them in the initializer.</summary>
        public AVRendererDiscovery(DiscoveryHandler onRenderer = null, DiscoveryHandler onRemoved = null)
        {
            if (onRenderer != null) OnRenderer += onRenderer;
            if (onRemoved != null) OnRendererRemoved += onRemoved;
            UPnPSmartControlPoint.iSCP.OnAddedDevice += AddedSink;
            UPnPSmartControlPoint.iSCP.OnRemovedDevice += RemovedSink;
            foreach (UPnPDevice d in UPnPSmartControlPoint.iSCP.Devices) AddedSink(UPnPSmartControlPoint.iSCP, d);
        }

        public IList<AVRenderer> Renderers
        {
            get { lock (_Renderers) return new List<AVRenderer>(_Renderers.Values); }
        }

        /// <summary>Asks the network's devices to announce themselves again.</summary>
        public void ReScan()
        {
            UPnPSmartControlPoint.iSCP.Rescan();
        }

        private void AddedSink(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            if (device.GetServices(CpAVTransport.SERVICE_NAME).Length == 0 || device.GetServices(CpRenderingControl.SERVICE_NAME).Length == 0) return;
            AVRenderer renderer = new AVRenderer(device);
            lock (_Renderers)
            {
                if (_Renderers.ContainsKey(renderer.UniqueDeviceName)) return;
                _Renderers[renderer.UniqueDeviceName] = renderer;
            }
            DiscoveryHandler h = OnRenderer;
            if (h != null) h(this, renderer);
        }

        private void RemovedSink(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            AVRenderer renderer;
            lock (_Renderers)
            {
                if (!_Renderers.TryGetValue(device.UniqueDeviceName, out renderer)) return;
                _Renderers.Remove(device.UniqueDeviceName);
            }
            DiscoveryHandler h = OnRendererRemoved;
            if (h != null) h(this, renderer);
        }
    }
}
