/*
 * Exposes the app as a DLNA media renderer. It builds a UPnP root device carrying the AVTransport,
 * rendering-control and connection-manager services from an AVRenderer, trims them to a small
 * supported set, and starts or stops that device on request. Controller actions arrive through
 * AVConnection callbacks, which update the transport state and raise the public events that the
 * host player handles. The host reports back through the Notify methods, which write duration,
 * position, volume and state into the same connection. The single _Connection is the shared state,
 * and UpdateAllowedTransportActions is rerun after each transport state change made here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Threading.Tasks;
using OpenSource.UPnP;
using OpenSource.UPnP.AV.RENDERER.Device;
using OpenSource.UPnP.AV.MediaServer.CP;
using OpenSource.UPnP.AV.CdsMetadata;
using System.Net;
using OpenSource.UPnP.AV;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI.Core;
using static OpenSource.UPnP.AV.DvAVTransport;
using static OpenSource.UPnP.AV.DvRenderingControl;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// The constructor only builds the device; nothing is reachable on the network until StartAsync
    /// runs it. StopAsync stops it again and resets all transport state.
    /// </summary>
    public sealed class DlnaMediaRendererRT : IDlnaMediaRendererRT, IDisposable
    {
        /// <summary>
        /// Supplies the UDN, friendly name, manufacturer and model fields written into the device
        /// description; the FriendlyName setter also writes back into it.
        /// </summary>
        DlnaDeviceAttributesRT _Attributes;
        /// <summary>
        /// Comma-separated list of protocolInfo entries that CreateAVRenderer splits into
        /// ProtocolInfoString objects for the AVRenderer.
        /// </summary>
        string _ProcotolInfo;

        /// <summary>
        /// Root UPnP device that hosts the three AVRenderer services; StartAsync starts it, and
        /// StopAsync and Dispose stop it.
        /// </summary>
        UPnPDevice _Device;
        AVRenderer _AVRenderer;
        /// <summary>
        /// Null until the AVRenderer reports a connection through NewConnectionSink. The Notify
        /// methods and the init-event builders that use it check for null first.
        /// </summary>
        AVConnection _Connection;
        /// <summary>
        /// Wrapper of the item described by the current URI's metadata, built in
        /// CurrentUriChangeSink and returned by GetCurrentMediaItem.
        /// </summary>
        DlnaMediaItemRT _CurrentMediaItem;
        /// <summary>
        /// Parsed metadata item kept so that UpdateAllowedTransportActions and SeekSink can test
        /// whether the current media is an image.
        /// </summary>
        CpMediaItem _CurrentCpMediaItem;

        /// <summary>
        /// Returns null when no URI is set, when the URI came without usable metadata, or after
        /// StopAsync has reset the state.
        /// </summary>
        public DlnaMediaItemRT GetCurrentMediaItem()
        {
            return _CurrentMediaItem;
        }

        /// <summary>
        /// Copies the arguments before CreateAVRenderer runs, because that method reads both fields
        /// to build the device description and the protocol list.
        /// </summary>
        public DlnaMediaRendererRT(DlnaDeviceAttributesRT attributes, string protocolInfo)
        {
            _Attributes = attributes;
            _ProcotolInfo = protocolInfo;

            CreateAVRenderer();
        }

        ~DlnaMediaRendererRT()
        {
            Dispose();
        }

        /// <summary>
        /// Stops the underlying UPnP device. The finalizer also calls this.
        /// </summary>
        public void Dispose()
        {
            _Device.StopDevice();
        }

        /// <summary>
        /// Held only in PlaySink's last branch, around the change to PLAYING and the PlayRequested
        /// raise.
        /// </summary>
        object _LockRequest = new object();

        #region events and delegate
        /// <summary>
        /// Asked only for the transport actions listed in _Device_OnCheckAccessible, with the
        /// caller's host name and user agent; its boolean result becomes the answer to the device's
        /// access check.
        /// </summary>
        public event CheckAccessibleHandler CheckAccessibleRequested;

        #region IMediaRenderer Events
        /// <summary>
        /// Occurs when the current playback media position has changed.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, TimeSpan> CurrentTimeChangeRequested;

        /// <summary>
        /// Occurs when the value for muted has changed.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, bool> MuteChangeRequested;

        /// <summary>
        /// Occurs when there has been a request to pause playback.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, object> PauseRequested;

        /// <summary>
        /// This event is raised when the playback rate has changed and the DLNA browser 
        /// should update the playback rate on the IMediaRenderer interface. Playback rate
        /// consists of both speed up, slow down, and reverse.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, double> PlaybackRateChangeRequested;

        /// <summary>
        /// Indicates that the play method has been invoked on the IMediaRenderer interface
        /// and the DLNA browser needs to update IMediaRenderer.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, object> PlayRequested;

        /// <summary>
        /// Occurs when a new source has been set by a controller.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, SourceChangeRequestedEventArgs> SourceChangeRequested;

        /// <summary>
        /// Indicates that the stop method has been invoked on the IMediaRenderer interface
        /// and the DLNA browser needs to update IMediaRenderer.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, object> StopRequested;

        /// <summary>
        /// This event is raised when a controller requests the current playback position.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, object> TimeUpdateRequested;

        /// <summary>
        /// This event is raised when the volume has been adjusted and updated in the DLNA browser. 
        /// The RenderingControl will need to handle the update process and adjust the UI accordingly.
        /// </summary>
        public event TypedEventHandler<IDlnaMediaRendererRT, double> VolumeChangeRequested;
        #endregion
        #endregion

        /// <summary>
        /// Puts the services and connection back into a no-media state. StopAsync calls it after
        /// the device stops, so a later start begins with no media loaded.
        /// </summary>
        void InitAVRenderer()
        {
            _AVRenderer.AVT.AbsoluteTimePosition = "00:00:00.000";
            _AVRenderer.AVT.RelativeTimePosition = "00:00:00.000";
            _AVRenderer.AVT.TransportState = OpenSource.UPnP.AV.DvAVTransport.Enum_TransportState.NO_MEDIA_PRESENT;
            _AVRenderer.AVT.TransportStatus = OpenSource.UPnP.AV.DvAVTransport.Enum_TransportStatus.OK;

            // static stuff

            _AVRenderer.AVT.NumberOfTracks = 0;
            _AVRenderer.AVT.CurrentTrack = 0;
            _AVRenderer.AVT.CurrentTrackDuration = "00:00:00.000";
            _AVRenderer.AVT.CurrentTrackURI = "";
            _AVRenderer.AVT.AVTransportURI = "";
            _AVRenderer.AVT.AVTransportURIMetaData = "";
            _AVRenderer.AVT.CurrentMediaDuration = "00:00:00.000";

            // 50 lies inside the 0 to 100 range that CreateAVRenderer sets on the Volume state
            // variable.
            _AVRenderer.Control.Volume = 50;
            _AVRenderer.Control.Mute = false;
            _AVRenderer.Control.PresetNameList = "FactoryDefaults";

            // Clearing both items keeps GetCurrentMediaItem and the image test in
            // UpdateAllowedTransportActions from seeing the media that was loaded before the
            // reset.
            _CurrentMediaItem = null;
            _CurrentCpMediaItem = null;

            // The connection fields are reset only if a controller has connected; otherwise
            // nothing beyond the service variables exists to clear.
            if (_Connection != null)
            {
                _Connection._NumberOfTracks = 0;
                _Connection._MediaDuration = TimeSpan.FromSeconds(0);
                _Connection._CurrentURI = null;
                _Connection._NextURI = null;
                _Connection._CurrentURIMetaData = "";
                _Connection._NextURIMetaData = "";
                _Connection._Track = 0;
                _Connection._TrackDuration = TimeSpan.FromSeconds(0);
                _Connection._TrackURIMetaData = "";
                _Connection._TrackURI = null;
                // Positions are set to minus one second, not zero, while the durations above are
                // set to zero.
                _Connection._RelativeTime = TimeSpan.FromSeconds(-1);
                _Connection._AbsoluteTime = TimeSpan.FromSeconds(-1);
                _Connection._CurrentTransportState = Enum_TransportState.NO_MEDIA_PRESENT;
                _Connection._CurrentTransportSpeed = Enum_TransportPlaySpeed._1;
                _Connection._CurrentPlayMode = Enum_CurrentPlayMode.NORMAL;
                _Connection._CurrentRecMode = Enum_CurrentRecordQualityMode.NOT_IMPLEMENTED;
                _Connection._CurrentStatus = Enum_TransportStatus.OK;

                // Since the state was just set to NO_MEDIA_PRESENT, this takes the branch that
                // passes false for all four flags.
                UpdateAllowedTransportActions();
            }
        }

        /// <summary>
        /// Builds the device description and services in a fixed order: device fields first, then
        /// the AVRenderer from the parsed protocol list, then removal of unsupported actions and
        /// narrowing of allowed values, then the init-event handlers, and last the services are
        /// added to the device.
        /// </summary>
        void CreateAVRenderer()
        {
            // Create device
            _Device = UPnPDevice.CreateRootDevice(900, 1.0, "");
            _Device.UniqueDeviceName = _Attributes.UDN;
            _Device.StandardDeviceType = "MediaRenderer";
            _Device.FriendlyName = _Attributes.Name;
            _Device.HasPresentation = false;
            _Device.PresentationURL = "/";
            _Device.Manufacturer = _Attributes.ManufacturerName;
            _Device.ManufacturerURL = _Attributes.ManufacturerURL;
            _Device.ModelName = _Attributes.ModelName;
            _Device.ModelDescription = _Attributes.ModelDescription;
            // The Uri constructor throws if ModelURL is null or not a valid absolute URI, which
            // fails the whole renderer construction.
            _Device.ModelURL = new Uri(_Attributes.ModelURL);
            _Device.ModelNumber = _Attributes.ModelNumber;
            _Device.SerialNumber = "20120503";

            // Adds the DLNA document element, in the DLNA device namespace, to the device
            // description.
            _Device.AddCustomFieldInDescription("dlna:X_DLNADOC", "DMR-1.50", "urn:schemas-dlna-org:device-1-0");

            // DText splits _ProcotolInfo on commas. For example,
            // "http-get:*:video/mp4:*,http-get:*:audio/mpeg:*" gives a count of 2, with the fields
            // at indexes 1 and 2.
            DText lParser = new DText();
            lParser.ATTRMARK = ",";
            lParser[0] = _ProcotolInfo;
            int lCount = lParser.DCOUNT();

            ProtocolInfoString[] lStrings = new ProtocolInfoString[lCount];

            // Field indexes start at 1, as used by this loop, so field i goes into array slot i -
            // 1.
            for (int i = 1; i <= lCount; i++)
            {
                lStrings[i - 1] = new ProtocolInfoString(lParser[i]);
            }

            // NewConnectionSink is passed in here, so it is the route by which _Connection gets
            // set once a connection exists.
            _AVRenderer = new AVRenderer(0, lStrings, NewConnectionSink);

            _AVRenderer.OnClosedConnection += ClosedConnectionSink;

            // The actions are removed before the services are added to the device at the end of
            // this method.
            _AVRenderer.AVT.RemoveAction_Record();
            _AVRenderer.AVT.RemoveAction_SetRecordQualityMode();
            _AVRenderer.AVT.RemoveAction_SetNextAVTransportURI();
            _AVRenderer.AVT.RemoveAction_SetPlayMode();

            _AVRenderer.Manager.RemoveAction_PrepareForConnection();
            _AVRenderer.Manager.RemoveAction_ConnectionComplete();

            _AVRenderer.Control.RemoveAction_GetHorizontalKeystone();
            _AVRenderer.Control.RemoveAction_SetVolumeDB();
            _AVRenderer.Control.RemoveAction_SetRedVideoBlackLevel();
            _AVRenderer.Control.RemoveAction_SetContrast();
            _AVRenderer.Control.RemoveAction_SetLoudness();
            _AVRenderer.Control.RemoveAction_SetBrightness();
            _AVRenderer.Control.RemoveAction_GetLoudness();
            _AVRenderer.Control.RemoveAction_GetColorTemperature();
            _AVRenderer.Control.RemoveAction_GetSharpness();
            _AVRenderer.Control.RemoveAction_GetContrast();
            _AVRenderer.Control.RemoveAction_GetGreenVideoGain();
            _AVRenderer.Control.RemoveAction_SetRedVideoGain();
            _AVRenderer.Control.RemoveAction_SetGreenVideoBlackLevel();
            _AVRenderer.Control.RemoveAction_GetVolumeDBRange();
            _AVRenderer.Control.RemoveAction_GetRedVideoBlackLevel();
            _AVRenderer.Control.RemoveAction_GetBlueVideoBlackLevel();
            _AVRenderer.Control.RemoveAction_GetBlueVideoGain();
            _AVRenderer.Control.RemoveAction_SetBlueVideoBlackLevel();
            _AVRenderer.Control.RemoveAction_SetBlueVideoGain();
            _AVRenderer.Control.RemoveAction_GetVerticalKeystone();
            _AVRenderer.Control.RemoveAction_SetVerticalKeystone();
            _AVRenderer.Control.RemoveAction_GetBrightness();
            _AVRenderer.Control.RemoveAction_GetVolumeDB();
            _AVRenderer.Control.RemoveAction_GetGreenVideoBlackLevel();
            _AVRenderer.Control.RemoveAction_GetRedVideoGain();
            _AVRenderer.Control.RemoveAction_SetGreenVideoGain();
            _AVRenderer.Control.RemoveAction_SetSharpness();
            _AVRenderer.Control.RemoveAction_SetHorizontalKeystone();
            _AVRenderer.Control.RemoveAction_SetColorTemperature();

            // Each transport variable is pinned to a single value that the init event and
            // InitAVRenderer also report: play mode NORMAL, speed 1, and no recording.
            _AVRenderer.AVT.GetUPnPService().GetStateVariableObject("CurrentPlayMode").AllowedStringValues = new string[] { "NORMAL" };
            _AVRenderer.AVT.GetUPnPService().GetStateVariableObject("TransportPlaySpeed").AllowedStringValues = new string[] { "1" };
            _AVRenderer.AVT.GetUPnPService().GetStateVariableObject("CurrentRecordQualityMode").AllowedStringValues = new string[] { "NOT_IMPLEMENTED" };
            _AVRenderer.AVT.GetUPnPService().GetStateVariableObject("RecordStorageMedium").AllowedStringValues = new string[] { "NOT_IMPLEMENTED" };
            _AVRenderer.Control.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_Channel").AllowedStringValues = new string[] { "Master" };
            // Volume is limited to 0 to 100 in steps of 1. VolumeSink and NotifyVolumeChange
            // convert between this scale and the 0.0 to 1.0 scale used by the host.
            _AVRenderer.Control.GetUPnPService().GetStateVariableObject("Volume").SetRange((ushort)0, (ushort)100, (ushort)1);

            // These handlers write the LastChange content of the initial event for each service,
            // reading the live _Connection state.
            _AVRenderer.AVT.GetUPnPService().OnUPnPBuildInitEvent += DlnaMediaRendererRT_AVT_OnUPnPBuildInitEvent;
            _AVRenderer.Control.GetUPnPService().OnUPnPBuildInitEvent += DlnaMediaRendererRT_RCS_OnUPnPBuildInitEvent;

            // Add all the services to the device we are reading
            _Device.AddService(_AVRenderer.Control);
            _Device.AddService(_AVRenderer.Manager);
            _Device.AddService(_AVRenderer.AVT);

            // All actions on the device pass through this check, and only some of them reach the
            // host's CheckAccessibleRequested handler.
            _Device.OnCheckAccessible += _Device_OnCheckAccessible;
        }

        /// <summary>
        /// Defaults to true, so an action is allowed unless the host handler rejects it. With no
        /// handler, or with no remote endpoint on the session, every action passes.
        /// </summary>
        private bool _Device_OnCheckAccessible(UPnPService Service, String MethodTag, HTTPSession WebSession)
        {
            OpenSource.UPnP.IPEndPoint S = WebSession.Remote;
            bool ret = true;

            if (CheckAccessibleRequested != null && S != null)
            {
                // The method names are compared without regard to case, so "play" and "Play" both
                // reach the handler; other actions, such as volume changes, are never checked.
                if (string.Compare(MethodTag, "SetAVTransportURI", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(MethodTag, "SetNextAVTransportURI", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(MethodTag, "Stop", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(MethodTag, "Play", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(MethodTag, "Pause", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(MethodTag, "Seek", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ret = CheckAccessibleRequested(WebSession.Remote.HostName, WebSession.RemoteUserAgent);
                    OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.CheckAccessibleRequested: " + ret.ToString());
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds the AVTransport LastChange document for InstanceID 0. With no connection, it
        /// sends an empty InstanceID element.
        /// </summary>
        void DlnaMediaRendererRT_AVT_OnUPnPBuildInitEvent(
      UPnPService sender,
      string prefix,
      string ns,
      XmlWriter XMLDoc)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append("<Event xmlns = \"urn:schemas-upnp-org:metadata-1-0/AVT/\">\r\n");
            s.Append("   <InstanceID val=\"0\">\r\n");

            if (_Connection != null)
            {
                s.Append("        <TransportState val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_TransportState_ToString(_Connection.CurrentTransportState) + "\"/>\r\n");
                s.Append("        <TransportStatus val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_TransportStatus_ToString(_Connection.CurrentStatus) + "\"/>\r\n");
                s.Append("        <PlaybackStorageMedium val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_PlaybackStorageMedium_ToString(_Connection._PlaybackMedium) + "\"/>\r\n");
                s.Append("        <RecordStorageMedium val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_RecordStorageMedium_ToString(_Connection._RecordMedium) + "\"/>\r\n");
                // These lists are fixed strings and are not read from the connection.
                s.Append("        <PossiblePlaybackStorageMedia val=\"NETWORK, NONE\"/>\r\n");
                s.Append("        <PossibleRecordStorageMedia val=\"NONE\"/>\r\n");
                s.Append("        <CurrentPlayMode val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_CurrentPlayMode_ToString(_Connection.CurrentPlayMode) + "\"/>\r\n");
                s.Append("        <TransportPlaySpeed val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_TransportPlaySpeed_ToString(_Connection._CurrentTransportSpeed) + "\"/>\r\n");
                s.Append("        <RecordMediumWriteStatus val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_RecordMediumWriteStatus_ToString(_Connection._WriteStatus) + "\"/>\r\n");
                s.Append("        <CurrentRecordQualityMode val=\"" + OpenSource.UPnP.AV.DvAVTransport.Enum_CurrentRecordQualityMode_ToString(_Connection.CurrentRecordQualityMode) + "\"/>\r\n");
                s.Append("        <PossibleRecordQualityModes val=\"NOT_IMPLEMENTED\"/>\r\n");
                s.Append("        <NumberOfTracks val=\"" + _Connection.NumberOfTracks + "\"/>\r\n");
                s.Append("        <CurrentTrack val=\"" + _Connection.CurrentTrack + "\"/>\r\n");
                // A null URI is sent as an empty value. Otherwise the URI is first
                // percent-unescaped and then XML-escaped so that it fits inside the attribute.
                s.Append("        <AVTransportURI val=\"" + UPnPStringFormatter.EscapeString(_Connection.CurrentURI == null ? "" : OpenSource.UPnP.HTTPMessage.UnEscapeString(_Connection.CurrentURI.AbsoluteUri)) + "\"/>\r\n");
                s.Append("        <AVTransportURIMetaData val=\"" + UPnPStringFormatter.EscapeString(_Connection.CurrentUriMetaData == null ? "" : _Connection.CurrentUriMetaData) + "\"/>\r\n");
                s.Append("        <CurrentTrackURI val=\"" + UPnPStringFormatter.EscapeString(_Connection.TrackURI == null ? "" : OpenSource.UPnP.HTTPMessage.UnEscapeString(_Connection.TrackURI.AbsoluteUri)) + "\"/>\r\n");
                s.Append("        <CurrentTrackMetaData val=\"" + UPnPStringFormatter.EscapeString(_Connection.TrackMetaData == null ? "" : _Connection.TrackMetaData) + "\"/>\r\n");
                // Next-URI values are always sent empty.
                s.Append("        <NextAVTransportURI val=\"\"/>\r\n");
                s.Append("        <NextAVTransportURIMetaData val=\"\"/>\r\n");
                s.Append("        <CurrentTransportActions val=\"" + _Connection._Actions + "\"/>\r\n");
                // Only hours, minutes and whole seconds are written. For example, 1 h 2 min 5.7 s
                // becomes "01:02:05", and any days part of the TimeSpan is not included.
                s.Append("        <CurrentTrackDuration val=\"" + String.Format("{0:00}:{1:00}:{2:00}", _Connection.TrackDuration.Hours,
                    _Connection.TrackDuration.Minutes, _Connection.TrackDuration.Seconds) + "\"/>\r\n");
                s.Append("        <CurrentMediaDuration val=\"" + String.Format("{0:00}:{1:00}:{2:00}", _Connection.MediaDuration.Hours,
                    _Connection.MediaDuration.Minutes, _Connection.MediaDuration.Seconds) + "\"/>\r\n");
                s.Append("        <AbsoluteTimePosition val=\"" + String.Format("{0:00}:{1:00}:{2:00}", _Connection.CurrentAbsoluteTimePosition.Hours,
                    _Connection.CurrentAbsoluteTimePosition.Minutes, _Connection.CurrentAbsoluteTimePosition.Seconds) + "\"/>\r\n");
                s.Append("        <RelativeTimePosition val=\"" + String.Format("{0:00}:{1:00}:{2:00}", _Connection.CurrentRelativeTimePosition.Hours,
                    _Connection.CurrentRelativeTimePosition.Minutes, _Connection.CurrentRelativeTimePosition.Seconds) + "\"/>\r\n");
            }

            s.Append("   </InstanceID>\r\n");
            s.Append("</Event>");

            // The whole Event document is escaped once more and written raw, so LastChange carries
            // it as escaped text rather than as child XML elements.
            string EventToSend = OpenSource.UPnP.UPnPStringFormatter.EscapeString(s.ToString());
            XMLDoc.WriteStartElement(prefix, "property", ns);
            XMLDoc.WriteStartElement("LastChange");
            XMLDoc.WriteRaw(EventToSend);
            XMLDoc.WriteEndElement();
            XMLDoc.WriteEndElement();
        }

        /// <summary>
        /// Builds the rendering-control LastChange document with the preset, and with the volume
        /// and mute of the Master channel only, the one channel value that CreateAVRenderer allows.
        /// </summary>
        void DlnaMediaRendererRT_RCS_OnUPnPBuildInitEvent(
            UPnPService sender,
            string prefix,
            string ns,
            XmlWriter XMLDoc)
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append("<Event xmlns = \"urn:schemas-upnp-org:metadata-1-0/RCS/\">\r\n");
            s.Append("   <InstanceID val=\"0\">\r\n");

            if (_Connection != null)
            {
                s.Append("        <PresetNameList val=\"" + _Connection._CurrentPreset + "\"/>\r\n");
                // Volume is written as the stored 0 to 100 integer, and mute as the bool's
                // ToString output.
                s.Append("        <Volume channel=\"Master\" val=\"" + _Connection.GetVolume(OpenSource.UPnP.AV.DvRenderingControl.Enum_A_ARG_TYPE_Channel.MASTER).ToString() + "\"/>\r\n");
                s.Append("        <Mute channel=\"Master\" val=\"" + _Connection.GetMute(OpenSource.UPnP.AV.DvRenderingControl.Enum_A_ARG_TYPE_Channel.MASTER).ToString() + "\"/>\r\n");
            }

            s.Append("   </InstanceID>\r\n");
            s.Append("</Event>");

            string EventToSend = OpenSource.UPnP.UPnPStringFormatter.EscapeString(s.ToString());
            XMLDoc.WriteStartElement(prefix, "property", ns);
            XMLDoc.WriteStartElement("LastChange");
            XMLDoc.WriteRaw(EventToSend);
            XMLDoc.WriteEndElement();
            XMLDoc.WriteEndElement();
        }

        /// <summary>
        /// Subscribes every connection callback before computing the allowed actions, so the first
        /// action set a controller sees matches the new connection's current state.
        /// </summary>
        void NewConnectionSink(AVRenderer sender, AVConnection connection)
        {
            _Connection = connection;

            _Connection.OnPlay += PlaySink;
            _Connection.OnPause += PauseSink;
            _Connection.OnStop += StopSink;
            _Connection.OnNext += NextSink;
            _Connection.OnPrevious += PreviousSink;
            _Connection.OnMuteChanged += MuteSink;
            _Connection.OnVolumeChanged += VolumeSink;
            _Connection.OnCurrentURIChanged += CurrentUriChangeSink;
            _Connection.OnNextURIChanged += NextUriChangeSink;
            _Connection.OnSeek += SeekSink;
            _Connection.OnRecord += RecordSink;
            _Connection.OnCurrentPreset += PresetSink;
            _Connection.OnCurrentRecordQualityModeChanged += RecModeSink;
            _Connection.OnCurrentPlayModeChanged += PlayModeSink;
            _Connection.OnTimeUpdateRequest += TimeUpdateRequestSink;

            UpdateAllowedTransportActions();
        }

        /// <summary>
        /// Chooses the allowed-transport-action flags from the transport state. STOPPED,
        /// PAUSED_PLAYBACK and TRANSITIONING share one set. PLAYING uses another, whose last flag
        /// is turned off for image items. NO_MEDIA_PRESENT and any other state use the
        /// four-argument overload with every flag false.
        /// </summary>
        void UpdateAllowedTransportActions()
        {
            if (_Connection == null)
            {
                return;
            }

            switch (_Connection.CurrentTransportState)
            {
                case Enum_TransportState.STOPPED:
                    _Connection.SetAllowedTransportActions(true, false, false);
                    break;
                case Enum_TransportState.PAUSED_PLAYBACK:
                    _Connection.SetAllowedTransportActions(true, false, false);
                    break;
                case Enum_TransportState.PLAYING:
                    // The image test depends on _CurrentCpMediaItem. When the metadata could not
                    // be parsed, the item is treated like video or audio and takes the else
                    // branch.
                    if (_CurrentCpMediaItem != null && _CurrentCpMediaItem.Class.IsA(MediaBuilder.StandardMediaClasses.ImageItem))
                    {
                        // image item
                        _Connection.SetAllowedTransportActions(false, true, false);
                    }
                    else
                    {
                        _Connection.SetAllowedTransportActions(false, true, true);
                    }
                    break;
                case Enum_TransportState.TRANSITIONING:
                    _Connection.SetAllowedTransportActions(true, false, false);
                    break;
                case Enum_TransportState.NO_MEDIA_PRESENT:
                    _Connection.SetAllowedTransportActions(false, false, false, false);
                    break;
                default:
                    _Connection.SetAllowedTransportActions(false, false, false, false);
                    break;
            }
        }

        /// <summary>
        /// Forwards a controller's position request. The host can answer by calling
        /// NotifyTimeUpdate, which writes the positions into the connection.
        /// </summary>
        void TimeUpdateRequestSink(AVConnection sender)
        {
            if (TimeUpdateRequested != null)
            {
                TimeUpdateRequested(this, this);
            }
        }

        /// <summary>
        /// The outcome depends on the state. With no URI, it raises StopRequested and reports
        /// NO_MEDIA_PRESENT. From PAUSED_PLAYBACK it resumes. From any other state except PLAYING,
        /// it switches to PLAYING under the lock. When already PLAYING, it does nothing, and the
        /// Speed argument is ignored in every case.
        /// </summary>
        void PlaySink(AVConnection sender, Enum_TransportPlaySpeed Speed)
        {
            if (sender.CurrentURI == null)
            {
                if (StopRequested != null)
                {
                    StopRequested(this, this);
                }
                sender.CurrentTransportState = OpenSource.UPnP.AV.DvAVTransport.Enum_TransportState.NO_MEDIA_PRESENT;
                UpdateAllowedTransportActions();
                return;
            }
            else if (sender.CurrentTransportState == Enum_TransportState.PAUSED_PLAYBACK)
            {
                // The state is set and the allowed actions refreshed before PlayRequested is
                // raised, so a host that reads the state inside its handler already sees PLAYING.
                sender.CurrentTransportState = Enum_TransportState.PLAYING;
                UpdateAllowedTransportActions();

                if (PlayRequested != null)
                {
                    OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.PlayRequested: ");
                    PlayRequested(this, this);
                }
                return;
            }
            else if (sender.CurrentTransportState != Enum_TransportState.PLAYING)
            {
                // The lock covers only the state write, the action update and the event in this
                // branch; the paused branch above does not take it.
                lock (_LockRequest)
                {
                    sender.CurrentTransportState = Enum_TransportState.PLAYING;
                    UpdateAllowedTransportActions();

                    if (PlayRequested != null)
                    {
                        OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.PlayRequested: ");
                        PlayRequested(this, this);
                    }
                }
            }
        }

        /// <summary>
        /// Only PLAYING moves to PAUSED_PLAYBACK. In any other state, the request is rejected with
        /// 701 unless the current action list contains "pause" in any case, in which case it is
        /// silently accepted with no change.
        /// </summary>
        void PauseSink(AVConnection sender)
        {
            if (sender.CurrentTransportState == Enum_TransportState.PLAYING)
            {
                sender.CurrentTransportState = Enum_TransportState.PAUSED_PLAYBACK;
                UpdateAllowedTransportActions();

                if (PauseRequested != null)
                {
                    OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.PauseRequested: ");
                    PauseRequested(this, this);
                }
            }
            else if (!sender._Actions.ToLowerInvariant().Contains("pause"))
            {
                throw new OpenSource.UPnP.UPnPCustomException(701,
                    "The immediate transition from current transport state to desired transport state is not supported by this device.");
            }
        }

        /// <summary>
        /// Stop is accepted from any state, including NO_MEDIA_PRESENT, and always sets STOPPED
        /// before raising StopRequested.
        /// </summary>
        void StopSink(AVConnection sender)
        {
            sender.CurrentTransportState = Enum_TransportState.STOPPED;
            UpdateAllowedTransportActions();

            if (StopRequested != null)
            {
                OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.StopRequested: ");
                StopRequested(this, this);
            }
        }

        void NextSink(AVConnection sender) { }
        void PreviousSink(AVConnection sender) { }

        /// <summary>
        /// Converts the 0 to 100 UPnP volume to the host's 0.0 to 1.0 scale. For example, 75
        /// becomes 0.75. The channel argument is ignored.
        /// </summary>
        void VolumeSink(AVConnection sender, Enum_A_ARG_TYPE_Channel Channel, ushort NewValue)
        {
            if (VolumeChangeRequested != null)
            {
                OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.VolumeChangeRequested: " + NewValue);
                VolumeChangeRequested(this, NewValue / (double)100);
            }
        }

        /// <summary>
        /// The new mute value is passed through unchanged, whatever channel the controller named.
        /// </summary>
        void MuteSink(AVConnection sender, Enum_A_ARG_TYPE_Channel Channel, bool NewValue)
        {
            if (MuteChangeRequested != null)
            {
                OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.MuteChangeRequested: " + NewValue.ToString());
                MuteChangeRequested(this, NewValue);
            }
        }

        /// <summary>
        /// Handles a new transport URI. It clears the old item, tries to build a new one from the
        /// DIDL metadata, then sets STOPPED with one track when a URI is present, or
        /// NO_MEDIA_PRESENT with zero tracks when it is not, and finally raises
        /// SourceChangeRequested.
        /// </summary>
        void CurrentUriChangeSink(AVConnection sender)
        {
            _CurrentMediaItem = null;
            _CurrentCpMediaItem = null;

            if (sender.CurrentURI != null)
            {
                #region CurrentMediaItem
                // Metadata is skipped when it is null, empty or the literal "NOT_IMPLEMENTED",
                // leaving the current item null.
                if (sender.CurrentUriMetaData != null && sender.CurrentUriMetaData != "" && sender.CurrentUriMetaData != "NOT_IMPLEMENTED")
                {
                    try
                    {
                        // Any exception from parsing or from the lookups below is swallowed, so
                        // the source change still goes ahead; the items stay null if they had not
                        // yet been assigned.
                        List<IUPnPMedia> mediaItems = CpMediaBuilder.BuildMediaBranches(sender.CurrentUriMetaData);

                        if (mediaItems.Count > 0)
                        {
                            // Only the first parsed branch is used, and only if it is an item
                            // rather than a container.
                            CpMediaItem resource = mediaItems[0] as CpMediaItem;

                            if (resource != null)
                            {
                                _CurrentCpMediaItem = resource;
                                _CurrentMediaItem = new DlnaMediaItemRT(resource);

                                // The first resource's protocolInfo is stored on the connection;
                                // the else branch below clears it when the URI is removed.
                                _Connection._InfoString = resource.Resources[0].ProtocolInfo.ToString();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                // A new URI leaves playback stopped, so the controller has to send Play
                // separately; PlaySink then moves the state to PLAYING.
                sender.CurrentTransportState = Enum_TransportState.STOPPED;
                sender.NumberOfTracks = 1;
                _Connection.CurrentTrack = 1;
                UpdateAllowedTransportActions();
            }
            else
            {
                sender.CurrentTransportState = Enum_TransportState.NO_MEDIA_PRESENT;
                sender.NumberOfTracks = 0;
                _Connection.CurrentTrack = 0;
                _Connection._InfoString = "";
                UpdateAllowedTransportActions();
            }

            if (SourceChangeRequested != null)
            {
                OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.SourceChangeRequested: " + sender.CurrentURI);

                // The event is raised even when the URI is null, so the host also hears when media
                // is removed. The item may be null if no metadata was usable.
                SourceChangeRequestedEventArgs Args = new SourceChangeRequestedEventArgs(sender.CurrentURI, _CurrentMediaItem, _Connection._CurrentURIContentType);
                SourceChangeRequested(this, Args);
            }
        }

        void NextUriChangeSink(AVConnection sender)
        {
            throw new OpenSource.UPnP.UPnPCustomException(800,
                "This method has not been completely implemented...");
        }

        /// <summary>
        /// Only REL_TIME, or the enum's default value, is acted on; any other seek mode returns
        /// without error and without seeking.
        /// </summary>
        void SeekSink(AVConnection sender, Enum_A_ARG_TYPE_SeekMode SeekMode, string Target)
        {
            if (SeekMode == Enum_A_ARG_TYPE_SeekMode.REL_TIME || SeekMode == default(Enum_A_ARG_TYPE_SeekMode))
            {
                DText parser = new DText();
                parser.ATTRMARK = ":";
                parser[0] = Target;
                // The target is split on colons into hours, minutes and seconds, and the seconds
                // are truncated to whole seconds. For example, "00:01:30.500" gives 0 h, 1 min and
                // 30.5, which becomes a TimeSpan of 1 min 30 s.
                TimeSpan newtime = new TimeSpan(int.Parse(parser[1]), int.Parse(parser[2]), (int)double.Parse(parser[3], System.Globalization.CultureInfo.InvariantCulture));
                // Fails with 711 when the track duration is TimeSpan.MaxValue, or when a known
                // positive duration is shorter than the target. For example, 0:04:00 against a
                // 0:03:00 track is rejected. A zero duration means unknown, and then the target is
                // not bounded.
                if (sender.TrackDuration.Ticks == long.MaxValue || (sender.TrackDuration.TotalSeconds > 0 && newtime.TotalSeconds > sender.TrackDuration.TotalSeconds))
                {
                    throw new OpenSource.UPnP.UPnPCustomException(711, "Illegal Seek Target");
                }
                // Images reject seeking with 710, but only after the target has been parsed and
                // range-checked.
                if (_CurrentCpMediaItem != null && _CurrentCpMediaItem.Class.IsA(MediaBuilder.StandardMediaClasses.ImageItem))
                {
                    throw new OpenSource.UPnP.UPnPCustomException(710, "Seek mode not supported");
                }
                if (CurrentTimeChangeRequested != null)
                {
                    OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.CurrentTimeChangeRequested: " + newtime.ToString());
                    CurrentTimeChangeRequested(this, newtime);
                }
            }
        }

        void RecordSink(AVConnection sender)
        {
            throw new OpenSource.UPnP.UPnPCustomException(800,
                "This method has not been completely implemented...");
        }
        void PresetSink(AVConnection sender) { }
        void RecModeSink(AVConnection sender)
        {
            throw new OpenSource.UPnP.UPnPCustomException(800,
                "This method has not been completely implemented...");
        }

        void PlayModeSink(AVConnection sender) { }
        void ClosedConnectionSink(AVRenderer sender, AVConnection c)
        {
        }

        #region IMediaRenderer
        /// <summary>
        /// Device calls this method when the duration of the media loaded has been determined.
        /// </summary>
        /// <param name="duration"></param>
        public void NotifyDurationChange(TimeSpan duration)
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyDurationChange: " + duration.ToString());
            // The duration is ignored until a controller has connected.
            if (_Connection != null)
            {
                // The same value goes to both the track duration and the media duration, since
                // CurrentUriChangeSink always sets a single track.
                _Connection.TrackDuration = duration;
                _Connection.MediaDuration = duration;
            }
        }

        /// <summary>
        /// Device will call this method when the current playback has ended and media is no longer playing. This
        /// will usually indicate that the next media item should begin.
        /// </summary>
        public void NotifyEnded()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyEnded: ");
            // Ended, NotifyError and NotifyStopped only report STOPPED while a URI is loaded, so
            // the NO_MEDIA_PRESENT state is kept when there is no media.
            if (_Connection != null && _Connection.CurrentURI != null)
            {
                _Connection.CurrentTransportState = Enum_TransportState.STOPPED;
                UpdateAllowedTransportActions();
            }
        }

        /// <summary>
        /// Device will call this method when a playback error has occurred.
        /// </summary>
        public void NotifyError()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyError: ");
            if (_Connection != null && _Connection.CurrentURI != null)
            {
                _Connection.CurrentTransportState = Enum_TransportState.STOPPED;
                UpdateAllowedTransportActions();
            }
        }

        /// <summary>
        /// Device will call this method when the metadata of the media has been loaded.
        /// </summary>
        public void NotifyLoadedMetadata()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyLoadedMetadata: ");
        }

        /// <summary>
        /// Device will call this method when the pause command has been invoked.
        /// </summary>
        public void NotifyPaused()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyPaused: ");
            // Unlike NotifyStopped, this is applied whether or not a URI is loaded.
            if (_Connection != null)
            {
                _Connection.CurrentTransportState = Enum_TransportState.PAUSED_PLAYBACK;
                UpdateAllowedTransportActions();
            }
        }

        /// <summary>
        /// Device will call this method when play command has been invoked.
        /// </summary>
        public void NotifyPlaying()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyPlaying: ");
            if (_Connection != null)
            {
                // Reports the host's real playback state. When a controller's Play triggered this,
                // PlaySink has already set PLAYING, so the value is just confirmed.
                _Connection.CurrentTransportState = Enum_TransportState.PLAYING;
                UpdateAllowedTransportActions();
            }
        }

        /// <summary>
        /// Device will call this method when play rate has changed.
        /// </summary>
        /// <param name="rate"></param>
        public void NotifyRateChange(double rate)
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyRateChange: " + rate);
        }

        /// <summary>
        /// The device will invoke this command when the seek command has completed.
        /// </summary>
        public void NotifySeeked()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifySeeked: ");
        }

        /// <summary>
        /// The device will invoke this command when the renderer is attempting to seek a new position.
        /// </summary>
        public void NotifySeeking()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifySeeking: ");
        }

        /// <summary>
        /// The device will invoke this command when the stop command has completed.
        /// </summary>
        public void NotifyStopped()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyStopped: ");
            if (_Connection != null && _Connection.CurrentURI != null)
            {
                _Connection.CurrentTransportState = Enum_TransportState.STOPPED;
                UpdateAllowedTransportActions();
            }
        }

        /// <summary>
        /// The renderer has reported a change in current time and the DLNA wants to update
        /// the renderer to the current time.
        /// </summary>
        /// <param name="currentTime"></param>
        public void NotifyTimeUpdate(TimeSpan currentTime)
        {
            // The same time is written as both the absolute and the relative position, consistent
            // with the single track.
            if (_Connection != null)
            {
                _Connection.CurrentAbsoluteTimePosition = currentTime;
                _Connection.CurrentRelativeTimePosition = currentTime;
            }
        }

        /// <summary>
        /// The device will invoke this command when volume and mute has changed.
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="mute"></param>
        public void NotifyVolumeChange(double volume, bool mute)
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.NotifyVolumeChange: volume: " + volume + " mute: " + mute.ToString());
            if (_Connection != null)
            {
                // Scales the host's 0.0 to 1.0 volume to the 0 to 100 range, truncating fractions.
                // For example, 0.333 becomes 33.
                _Connection.SetVolume(Enum_A_ARG_TYPE_Channel.MASTER, (ushort)(volume * 100));
                _Connection.SetMute(Enum_A_ARG_TYPE_Channel.MASTER, mute);
            }
        }

        /// <summary>
        /// Starts listening for connection requests.
        /// </summary>
        public IAsyncAction StartAsync()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.StartAsync:");
            // StartDevice runs on a thread-pool task wrapped as a WinRT IAsyncAction. The
            // cancellation token is not used.
            return AsyncInfo.Run(token => Task.Run(() =>
            {
                _Device.StartDevice(55555);

                return;
            }));
        }

        /// <summary>
        /// Stops listening for connection requests and stops the server.
        /// </summary>
        public IAsyncAction StopAsync()
        {
            OpenSource.Utilities.EventLogger.Log("DlnaMediaRendererRT.StopAsync:");
            return AsyncInfo.Run(token => Task.Run(() =>
            {
                // The device is stopped before InitAVRenderer runs, so the reset state is in place
                // for the next StartAsync.
                _Device.StopDevice();
                InitAVRenderer();

                return;
            }));
        }

        /// <summary>
        /// Gets or sets the friendly name that the renderer will show up as to other DLNA devices.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return _Attributes.Name;
            }
            set
            {
                // Writes to both the attributes and the live device, so the new name is used both
                // in the device's current description and by any later reads of _Attributes.
                _Attributes.Name = value;
                _Device.FriendlyName = value;
            }
        }
        #endregion
    }
}
