/*
 * Wraps one discovered UPnP device, either a media server or an AV renderer, behind the
 * IDlnaDeviceRT interface. Whichever constructor is used stores its control-point object and runs
 * Init, which copies the device description into a DlnaDeviceAttributesRT and reads optional
 * pConnect capability fields. The device type is decided only by whether the media server
 * reference is null. The Create* factories need a media server and hand its UPnP device to each
 * service wrapper. The renderer connection and the session service are cached per instance, and
 * ConnectionComplete disposes and clears the cached renderer connection.
 */
using OpenSource.UPnP;
using OpenSource.UPnP.AV.MediaServer.CP;
using OpenSource.UPnP.AV.RENDERER.CP;
using System;
using System.Collections.Generic;
using Windows.Networking;
using Windows.Networking.Connectivity;

namespace Gallaria.DLNAWinRT
{
    class DlnaDeviceRT : IDlnaDeviceRT
    {
        /// <summary>
        /// Created on the first PrepareForRendererConnection and reused until ConnectionComplete
        /// disposes it and sets it back to null.
        /// </summary>
        private DlnaRendererConnectionRT _RendererConnection;

        /// <summary>
        /// Set only by the server constructor; staying null marks this instance as a renderer
        /// throughout the class.
        /// </summary>
        private OpenSource.UPnP.AV.MediaServer.CP.CpMediaServer _MediaServer;

        private OpenSource.UPnP.AV.RENDERER.CP.AVRenderer _Renderer;

        private DlnaDeviceAttributesRT Attribute;

        /// <summary>
        /// Created lazily by CreateSessionService so every caller shares one session service
        /// object.
        /// </summary>
        private DlnaSessionServiceRT _SessionService;

        /// <internal_api />
        public DlnaDeviceRT(OpenSource.UPnP.AV.MediaServer.CP.CpMediaServer server)
        {
            _MediaServer = server;
            Init(server.device);
        }

        /// <internal_api />
        public DlnaDeviceRT(OpenSource.UPnP.AV.RENDERER.CP.AVRenderer renderer)
        {
            _Renderer = renderer;
            Init(renderer.device);
        }

        /// <internal_api />
        public OpenSource.UPnP.AV.MediaServer.CP.CpMediaServer MediaServer
        {
            get
            {
                return _MediaServer;
            }
        }

        /// <internal_api />
        public OpenSource.UPnP.AV.RENDERER.CP.AVRenderer Renderer
        {
            get
            {
                return _Renderer;
            }
        }

        /// <summary>
        /// Fills the attribute object shared by GetDeviceAttributes and DeviceAttributes, so later
        /// changes to it are seen through both.
        /// </summary>
        private void Init(OpenSource.UPnP.UPnPDevice device)
        {
            Attribute = new DlnaDeviceAttributesRT();
            Attribute.Name = device.FriendlyName;
            Attribute.UDN = device.UniqueDeviceName;
            Attribute.ManufacturerName = device.Manufacturer;
            Attribute.ManufacturerURL = device.ManufacturerURL;
            Attribute.PresentationURL = device.PresentationURL;
            // Only the first listed icon is kept; with an empty list DeviceIconURL is not set.
            IList<OpenSource.UPnP.UPnPDevice.UPnPIcon> lst = device.DeviceIconList;
            if (lst.Count > 0)
                Attribute.DeviceIconURL = lst[0].URL;
            // Embedded devices may lack their own LocationURL, so the loop starts at the device
            // and climbs ParentDevice until one is non-null or the root has been passed; if none
            // has one it stays null.
            OpenSource.UPnP.UPnPDevice tDevice = device;
            do
            {
                Attribute.LocationURL = tDevice.LocationURL;
                tDevice = tDevice.ParentDevice;
            }
            while (tDevice != null && Attribute.LocationURL == null);
            Attribute.ModelName = device.ModelName;
            Attribute.ModelDescription = device.ModelDescription;
            Attribute.ModelNumber = device.ModelNumber;
            Attribute.ModelURL = (device.ModelURL != null) ? device.ModelURL.ToString() : null;

            // pConnect extentions
            try
            {
                // Reads a vendor field whose value is a comma-separated list of key=value pairs,
                // e.g. "ProtocolVersion=x, CryptographyProtocolVersion=y" gives two entries, each
                // split on '='.
                string productCap = device.GetCustomFieldFromDescription("X_ProductCap", "http://www.gallaria.co.jp/pConnect");
                if (productCap != null)
                {
                    DText dt = new DText();
                    dt.ATTRMARK = ",";
                    dt.MULTMARK = "=";
                    dt[0] = productCap;
                    // DText entries are 1-based, so the loop runs from 1 to DCOUNT inclusive; keys
                    // not matched below are ignored, and a repeated key overwrites the earlier
                    // value.
                    for (int i = 1; i <= dt.DCOUNT(); ++i)
                    {
                        // Keys are trimmed and upper-cased on both sides, so matching ignores case
                        // and surrounding spaces.
                        string kvkey = dt[i, 1].Trim().ToUpperInvariant();
                        if (kvkey == "ProtocolVersion".ToUpperInvariant())
                        {
                            Attribute.ProtocolVersion = dt[i, 2].Trim();
                        }
                        else if (kvkey == "MinimumCompatibilityProtocolVersion".ToUpperInvariant())
                        {
                            Attribute.MinimumCompatibilityProtocolVersion = dt[i, 2].Trim();
                        }
                        else if (kvkey == "CryptographyProtocolVersion".ToUpperInvariant())
                        {
                            Attribute.CryptographyProtocolVersion = dt[i, 2].Trim();
                            // Only the presence of this key turns on SOAP action cryptography for
                            // the device; its value is stored but not checked here.
                            device.Cryptography = new UPnPSoapActionCryptography(device);
                        }
                    }
                }
            }
            catch { /* Ignore any Error(s) */ }
        }

        /// <internal_api />
        public string GetProfileName()
        {
            // With no internet connection profile this is null, and null is returned.
            var Profile = NetworkInformation.GetInternetConnectionProfile();
            // Reads the machine's current internet connection profile and does not depend on this
            // device.
            return (Profile != null) ? Profile.ProfileName : null;
        }

        /// <internal_api />
        public DlnaDeviceAttributesRT GetDeviceAttributes()
        {
            return Attribute;
        }

        /// <internal_api />
        public DlnaDeviceAttributesRT DeviceAttributes
        {
            get
            {
                return Attribute;
            }
        }

        /// <internal_api />
        public EnDeviceTypeRT GetDeviceType()
        {
            // Same test as DeviceType: a null media server means the renderer constructor was
            // used.
            if (MediaServer == null) return EnDeviceTypeRT.DHRENDERER;
            return EnDeviceTypeRT.DHSERVER;
        }

        /// <internal_api />
        public EnDeviceTypeRT DeviceType
        {
            get
            {
                if (MediaServer == null) return EnDeviceTypeRT.DHRENDERER;
                return EnDeviceTypeRT.DHSERVER;
            }
        }

        /// <internal_api />
        public IDlnaMediaBrowserRT CreateMediaBrowser()
        {
            // All server-side factories share this guard; on a renderer they throw
            // NotImplementedException, and apart from the session service each call builds a new
            // wrapper.
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaMediaBrowserRT(this);
        }

        /// <internal_api />
        public IDlnaMediaDeviceRT CreateMediaDevice()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaMediaDeviceRT(MediaServer.device);
        }

        public IDlnaPhoneServiceRT CreatePhoneService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaPhoneServiceRT(MediaServer.device);
        }

        public IDlnaPhoneAppServiceRT CreatePhoneAppService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaPhoneAppServiceRT(MediaServer.device);
        }

        public IDlnaRingtoneServiceRT CreateRingtoneService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaRingtoneServiceRT(MediaServer.device);
        }

        public IDlnaCameraServiceRT CreateCameraService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaCameraServiceRT(MediaServer.device);
        }

        public IDlnaSMSServiceRT CreateSMSService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaSMSServiceRT(MediaServer.device);
        }

        public IDlnaContactServiceRT CreateContactService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaContactServiceRT(MediaServer.device);
        }

        public IDlnaSessionServiceRT CreateSessionService()
        {
            if (MediaServer == null) throw new NotImplementedException();

            // Unlike the other factories, repeat calls return the same session service instance.
            if (_SessionService == null) { _SessionService = new DlnaSessionServiceRT(MediaServer.device); }
            return _SessionService;
        }

        public IDlnaMiracastServiceRT CreateMiracastService()
        {
            if (MediaServer == null) throw new NotImplementedException();
            return new DlnaMiracastServiceRT(MediaServer.device);
        }

        /// <internal_api />
        public IDlnaRendererConnectionRT PrepareForRendererConnection()
        {
            if (Renderer == null) throw new NotImplementedException();

            // Repeat calls before ConnectionComplete return the cached connection rather than
            // building another.
            if (_RendererConnection != null)
                return _RendererConnection;
            // Uses the first entry of the renderer's Connections list, cast to AVConnection.
            AVConnection cnn = (AVConnection)_Renderer.Connections[0];
            _RendererConnection = new DlnaRendererConnectionRT(this, _Renderer, cnn);
            return _RendererConnection;
        }

        /// <internal_api />
        public int ConnectionComplete(IDlnaRendererConnectionRT connection)
        {
            if (Renderer == null) throw new NotImplementedException();

            // The argument is not consulted; whatever connection is cached is disposed, so the
            // next PrepareForRendererConnection builds a new one. It always returns 0.
            if (_RendererConnection != null)
            {
                _RendererConnection.Dispose();
                _RendererConnection = null;
            }
            return 0;
        }
    }
}
