// Part of the small replacement of the UPnP stack's AV part (see README, stubs): a media renderer on the device
// side. AVRenderer answers the AVTransport / RenderingControl / ConnectionManager actions of its one connection
// (instance 0); the connection raises an event per controller command and sends its state changes to
// subscribers as LastChange events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.Utilities;
using static OpenSource.UPnP.AV.DvAVTransport;
using static OpenSource.UPnP.AV.DvRenderingControl;

namespace OpenSource.UPnP.AV.RENDERER.Device
{
    public partial class AVRenderer
    {
        public delegate void ConnectionHandler(AVRenderer sender, AVConnection c);
        /// <summary>Raised when a connection ends; the one connection of this renderer lasts as long as the renderer.</summary>
        public event ConnectionHandler OnClosedConnection;

        public readonly DvAVTransport AVT = new DvAVTransport();
        public readonly DvRenderingControl Control = new DvRenderingControl();
        public readonly DvConnectionManager Manager;
        private readonly AVConnection _Connection;

        /// <summary>
        /// A renderer that accepts the given Sink protocolInfo. It has the single connection of instance 0
        /// (maxConnections is the number of further connections PrepareForConnection could make: none here), which is
        /// handed to onNewConnection at once.
        /// </summary>
        public AVRenderer(int maxConnections, ProtocolInfoString[] sinkInfo, ConnectionHandler onNewConnection)
        {
            Manager = new DvConnectionManager(string.Join(",", Array.ConvertAll(sinkInfo, p => p.ToString())));
            _Connection = new AVConnection(this);
            AVT.DeclareActions(_Connection.TransportHandlers());
            Control.DeclareActions(_Connection.RenderingHandlers());
            if (onNewConnection != null) onNewConnection(this, _Connection);
        }
    }

    /// <summary>Collects state changes of one service and sends them, at most five times a second, as one LastChange event.</summary>
    internal sealed partial class LastChangeModerator
    {
        private readonly string _Namespace;
        private readonly Action<string> _Send;
        private readonly Dictionary<string, string> _Pending = new Dictionary<string, string>();
        private readonly Timer _Timer;

        public LastChangeModerator(string ns, Action<string> send)
        {
            _Namespace = ns;
            _Send = send;
            _Timer = new Timer(Flush);
        }

        public void Add(string name, string val, string channel = null)
        {
            lock (_Pending)
            {
                if (_Pending.Count == 0) _Timer.Change(200, Timeout.Infinite);
                _Pending[name] = "<" + name + (channel == null ? "" : " channel=\"" + channel + "\"") + " val=\"" + UPnPStringFormatter.EscapeString(val ?? "") + "\"/>";
            }
        }

        private void Flush(object state)
        {
            StringBuilder s = new StringBuilder();
            lock (_Pending)
            {
                if (_Pending.Count == 0) return;
                s.Append("<Event xmlns=\"" + _Namespace + "\"><InstanceID val=\"0\">");
                foreach (string e in _Pending.Values) s.Append(e);
                s.Append("</InstanceID></Event>");
                _Pending.Clear();
            }
            try
            {
                _Send(s.ToString());
            }
            catch (Exception e)
            {
                EventLogger.Log(e);
            }
        }
    }

    /// <summary>The connection (AVTransport / RenderingControl instance 0) of a device-side renderer.</summary>
    public partial class AVConnection
    {
        public delegate void VariableChangedHandler(AVConnection sender);
        public delegate void PlayHandler(AVConnection sender, Enum_TransportPlaySpeed Speed);
        public delegate void SeekHandler(AVConnection sender, Enum_A_ARG_TYPE_SeekMode SeekMode, string Target);
        public delegate void VolumeChangedHandler(AVConnection sender, Enum_A_ARG_TYPE_Channel Channel, ushort NewValue);
        public delegate void MuteChangedHandler(AVConnection sender, Enum_A_ARG_TYPE_Channel Channel, bool NewValue);

        // Controller commands.
        public event PlayHandler OnPlay;
        public event VariableChangedHandler OnPause;
        public event VariableChangedHandler OnStop;
        public event VariableChangedHandler OnNext;
        public event VariableChangedHandler OnPrevious;
        public event VariableChangedHandler OnRecord;
        public event SeekHandler OnSeek;
        public event VariableChangedHandler OnCurrentURIChanged;
        public event VariableChangedHandler OnNextURIChanged;
        public event VariableChangedHandler OnCurrentPreset;
        public event VariableChangedHandler OnCurrentRecordQualityModeChanged;
        public event VariableChangedHandler OnCurrentPlayModeChanged;
        /// <summary>A controller asks for the position (GetPositionInfo): the host should report the current time.</summary>
        public event VariableChangedHandler OnTimeUpdateRequest;
        public event VolumeChangedHandler OnVolumeChanged;
        public event MuteChangedHandler OnMuteChanged;

        // The state as controllers see it; the properties below also send it to subscribers.
        public uint _NumberOfTracks;
        public uint _Track;
        public TimeSpan _MediaDuration;
        public TimeSpan _TrackDuration;
        public Uri _CurrentURI;
        public Uri _NextURI;
        public Uri _TrackURI;
        public string _CurrentURIMetaData = "";
        public string _NextURIMetaData = "";
        public string _TrackURIMetaData = "";
        /// <summary>The Content-Type the current URI is served with ("" when unknown).</summary>
        public string _CurrentURIContentType = "";
        public TimeSpan _RelativeTime = TimeSpan.FromSeconds(-1);
        public TimeSpan _AbsoluteTime = TimeSpan.FromSeconds(-1);
        public Enum_TransportState _CurrentTransportState = Enum_TransportState.NO_MEDIA_PRESENT;
        public Enum_TransportStatus _CurrentStatus = Enum_TransportStatus.OK;
        public Enum_TransportPlaySpeed _CurrentTransportSpeed = Enum_TransportPlaySpeed._1;
        public Enum_CurrentPlayMode _CurrentPlayMode = Enum_CurrentPlayMode.NORMAL;
        public Enum_CurrentRecordQualityMode _CurrentRecMode = Enum_CurrentRecordQualityMode.NOT_IMPLEMENTED;
        public Enum_PlaybackStorageMedium _PlaybackMedium = Enum_PlaybackStorageMedium.NONE;
        public Enum_RecordStorageMedium _RecordMedium = Enum_RecordStorageMedium.NOT_IMPLEMENTED;
        public Enum_RecordMediumWriteStatus _WriteStatus = Enum_RecordMediumWriteStatus.NOT_IMPLEMENTED;
        /// <summary>CurrentTransportActions, e.g. "Play,Stop".</summary>
        public string _Actions = "";
        /// <summary>The protocolInfo of the current item's resource.</summary>
        public string _InfoString = "";
        public string _CurrentPreset = "FactoryDefaults";
        private ushort _Volume = 50;
        private bool _Mute;

        private readonly AVRenderer _Renderer;
        private readonly LastChangeModerator _AVTChanges;
        private readonly LastChangeModerator _RCSChanges;

        internal AVConnection(AVRenderer renderer)
        {
            _Renderer = renderer;
            _AVTChanges = new LastChangeModerator("urn:schemas-upnp-org:metadata-1-0/AVT/", x => renderer.AVT.LastChange = x);
            _RCSChanges = new LastChangeModerator("urn:schemas-upnp-org:metadata-1-0/RCS/", x => renderer.Control.LastChange = x);
        }

        private static string Time(TimeSpan t)
        {
            if (t < TimeSpan.Zero) return "NOT_IMPLEMENTED";
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        private static string Text(Uri u) { return u == null ? "" : u.AbsoluteUri; }

        public Enum_TransportState CurrentTransportState
        {
            get { return _CurrentTransportState; }
            set
            {
                _CurrentTransportState = value;
                _PlaybackMedium = value == Enum_TransportState.NO_MEDIA_PRESENT ? Enum_PlaybackStorageMedium.NONE : Enum_PlaybackStorageMedium.NETWORK;
                _Renderer.AVT.TransportState = value;
                _AVTChanges.Add("TransportState", Enum_TransportState_ToString(value));
                _AVTChanges.Add("PlaybackStorageMedium", Enum_PlaybackStorageMedium_ToString(_PlaybackMedium));
            }
        }

        public Enum_TransportStatus CurrentStatus { get { return _CurrentStatus; } }
        public Enum_CurrentPlayMode CurrentPlayMode { get { return _CurrentPlayMode; } }
        public Enum_CurrentRecordQualityMode CurrentRecordQualityMode { get { return _CurrentRecMode; } }
        public Uri CurrentURI { get { return _CurrentURI; } }
        public string CurrentUriMetaData { get { return _CurrentURIMetaData; } }
        public Uri TrackURI { get { return _TrackURI; } }
        public string TrackMetaData { get { return _TrackURIMetaData; } }

        public uint NumberOfTracks
        {
            get { return _NumberOfTracks; }
            set
            {
                _NumberOfTracks = value;
                _Renderer.AVT.NumberOfTracks = value;
                _AVTChanges.Add("NumberOfTracks", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public uint CurrentTrack
        {
            get { return _Track; }
            set
            {
                _Track = value;
                _Renderer.AVT.CurrentTrack = value;
                _AVTChanges.Add("CurrentTrack", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public TimeSpan TrackDuration
        {
            get { return _TrackDuration; }
            set
            {
                _TrackDuration = value;
                _Renderer.AVT.CurrentTrackDuration = Time(value);
                _AVTChanges.Add("CurrentTrackDuration", Time(value));
            }
        }

        public TimeSpan MediaDuration
        {
            get { return _MediaDuration; }
            set
            {
                _MediaDuration = value;
                _Renderer.AVT.CurrentMediaDuration = Time(value);
                _AVTChanges.Add("CurrentMediaDuration", Time(value));
            }
        }

        /// <summary>Positions are not evented; controllers read them with GetPositionInfo.</summary>
        public TimeSpan CurrentAbsoluteTimePosition
        {
            get { return _AbsoluteTime; }
            set { _AbsoluteTime = value; _Renderer.AVT.AbsoluteTimePosition = Time(value); }
        }

        public TimeSpan CurrentRelativeTimePosition
        {
            get { return _RelativeTime; }
            set { _RelativeTime = value; _Renderer.AVT.RelativeTimePosition = Time(value); }
        }

        /// <summary>The transport actions a controller may call now; Stop is allowed.</summary>
        public void SetAllowedTransportActions(bool play, bool pause, bool seek)
        {
            SetAllowedTransportActions(play, pause, seek, true);
        }

        public void SetAllowedTransportActions(bool play, bool pause, bool seek, bool stop)
        {
            List<string> actions = new List<string>();
            if (play) actions.Add("Play");
            if (stop) actions.Add("Stop");
            if (pause) actions.Add("Pause");
            if (seek) actions.Add("Seek");
            _Actions = string.Join(",", actions);
            _AVTChanges.Add("CurrentTransportActions", _Actions);
        }

        public ushort GetVolume(Enum_A_ARG_TYPE_Channel channel) { return _Volume; }
        public bool GetMute(Enum_A_ARG_TYPE_Channel channel) { return _Mute; }

        /// <summary>The host's own volume: stored and sent to subscribers.</summary>
        public void SetVolume(Enum_A_ARG_TYPE_Channel channel, ushort volume)
        {
            _Volume = volume;
            _Renderer.Control.Volume = volume;
            _RCSChanges.Add("Volume", volume.ToString(CultureInfo.InvariantCulture), "Master");
        }

        public void SetMute(Enum_A_ARG_TYPE_Channel channel, bool mute)
        {
            _Mute = mute;
            _Renderer.Control.Mute = mute;
            _RCSChanges.Add("Mute", mute ? "1" : "0", "Master");
        }

        // ---- controller actions ----

        private static void Instance(DvActionCall c)
        {
            if (c.UInt("InstanceID") != 0) throw new UPnPCustomException(718, "Invalid InstanceID");
        }

        private static void Fire(VariableChangedHandler h, AVConnection sender)
        {
            if (h != null) h(sender);
        }

        private static Uri ToUri(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            Uri u;
            if (!Uri.TryCreate(s, UriKind.Absolute, out u)) throw new UPnPCustomException(716, "Resource not found");
            return u;
        }

        /// <summary>The Content-Type an http URI is served with, from a HEAD request; "" when it can't be had.</summary>
        private static string ContentTypeOf(Uri u)
        {
            if (u == null || !u.Scheme.StartsWith("http")) return "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(u);
                request.Method = "HEAD";
                request.Timeout = 5000;
                using (WebResponse response = request.GetResponse()) return response.ContentType ?? "";
            }
            catch (WebException)
            {
                return "";
            }
        }

        internal IDictionary<string, Action<DvActionCall>> TransportHandlers()
        {
            Dictionary<string, Action<DvActionCall>> h = new Dictionary<string, Action<DvActionCall>>();
            h["SetAVTransportURI"] = c =>
            {
                Instance(c);
                _CurrentURI = _TrackURI = ToUri(c.Str("CurrentURI"));
                _CurrentURIMetaData = _TrackURIMetaData = c.Str("CurrentURIMetaData");
                _CurrentURIContentType = ContentTypeOf(_CurrentURI);
                _Renderer.AVT.AVTransportURI = _Renderer.AVT.CurrentTrackURI = Text(_CurrentURI);
                _Renderer.AVT.AVTransportURIMetaData = _CurrentURIMetaData;
                _AVTChanges.Add("AVTransportURI", Text(_CurrentURI));
                _AVTChanges.Add("AVTransportURIMetaData", _CurrentURIMetaData);
                _AVTChanges.Add("CurrentTrackURI", Text(_TrackURI));
                _AVTChanges.Add("CurrentTrackMetaData", _TrackURIMetaData);
                Fire(OnCurrentURIChanged, this);
            };
            h["SetNextAVTransportURI"] = c =>
            {
                Instance(c);
                _NextURI = ToUri(c.Str("NextURI"));
                _NextURIMetaData = c.Str("NextURIMetaData");
                Fire(OnNextURIChanged, this);
            };
            h["GetMediaInfo"] = c =>
            {
                Instance(c);
                c.Out["NrTracks"] = _NumberOfTracks;
                c.Out["MediaDuration"] = Time(_MediaDuration);
                c.Out["CurrentURI"] = Text(_CurrentURI);
                c.Out["CurrentURIMetaData"] = _CurrentURIMetaData;
                c.Out["NextURI"] = Text(_NextURI);
                c.Out["NextURIMetaData"] = _NextURIMetaData;
                c.Out["PlayMedium"] = Enum_PlaybackStorageMedium_ToString(_PlaybackMedium);
                c.Out["RecordMedium"] = Enum_RecordStorageMedium_ToString(_RecordMedium);
                c.Out["WriteStatus"] = Enum_RecordMediumWriteStatus_ToString(_WriteStatus);
            };
            h["GetTransportInfo"] = c =>
            {
                Instance(c);
                c.Out["CurrentTransportState"] = Enum_TransportState_ToString(_CurrentTransportState);
                c.Out["CurrentTransportStatus"] = Enum_TransportStatus_ToString(_CurrentStatus);
                c.Out["CurrentSpeed"] = Enum_TransportPlaySpeed_ToString(_CurrentTransportSpeed);
            };
            h["GetPositionInfo"] = c =>
            {
                Instance(c);
                Fire(OnTimeUpdateRequest, this);
                c.Out["Track"] = _Track;
                c.Out["TrackDuration"] = Time(_TrackDuration);
                c.Out["TrackMetaData"] = _TrackURIMetaData;
                c.Out["TrackURI"] = Text(_TrackURI);
                c.Out["RelTime"] = Time(_RelativeTime);
                c.Out["AbsTime"] = Time(_AbsoluteTime);
                c.Out["RelCount"] = int.MaxValue;
                c.Out["AbsCount"] = int.MaxValue;
            };
            h["GetDeviceCapabilities"] = c =>
            {
                Instance(c);
                c.Out["PlayMedia"] = "NETWORK,NONE";
                c.Out["RecMedia"] = "NOT_IMPLEMENTED";
                c.Out["RecQualityModes"] = "NOT_IMPLEMENTED";
            };
            h["GetTransportSettings"] = c =>
            {
                Instance(c);
                c.Out["PlayMode"] = Enum_CurrentPlayMode_ToString(_CurrentPlayMode);
                c.Out["RecQualityMode"] = Enum_CurrentRecordQualityMode_ToString(_CurrentRecMode);
            };
            h["GetCurrentTransportActions"] = c => { Instance(c); c.Out["Actions"] = _Actions; };
            h["Stop"] = c => { Instance(c); Fire(OnStop, this); };
            h["Pause"] = c => { Instance(c); Fire(OnPause, this); };
            h["Record"] = c => { Instance(c); Fire(OnRecord, this); };
            h["Next"] = c => { Instance(c); Fire(OnNext, this); };
            h["Previous"] = c => { Instance(c); Fire(OnPrevious, this); };
            h["Play"] = c =>
            {
                Instance(c);
                if (c.Str("Speed") != "1") throw new UPnPCustomException(717, "Play speed not supported");
                PlayHandler p = OnPlay;
                if (p != null) p(this, Enum_TransportPlaySpeed._1);
            };
            h["Seek"] = c =>
            {
                Instance(c);
                Enum_A_ARG_TYPE_SeekMode mode;
                if (!Enum.TryParse(c.Str("Unit"), out mode) || mode == Enum_A_ARG_TYPE_SeekMode._UNSPECIFIED_) throw new UPnPCustomException(710, "Seek mode not supported");
                SeekHandler s = OnSeek;
                if (s != null) s(this, mode, c.Str("Target"));
            };
            h["SetPlayMode"] = c =>
            {
                Instance(c);
                Enum_CurrentPlayMode mode;
                if (!Allowed(_Renderer.AVT, "CurrentPlayMode", c.Str("NewPlayMode")) || !Enum.TryParse(c.Str("NewPlayMode"), out mode))
                    throw new UPnPCustomException(712, "Play mode not supported");
                _CurrentPlayMode = mode;
                _AVTChanges.Add("CurrentPlayMode", Enum_CurrentPlayMode_ToString(mode));
                Fire(OnCurrentPlayModeChanged, this);
            };
            h["SetRecordQualityMode"] = c => { Instance(c); Fire(OnCurrentRecordQualityModeChanged, this); };
            return h;
        }

        private static bool Allowed(DvService s, string variable, string value)
        {
            string[] allowed = s.GetUPnPService().GetStateVariableObject(variable).AllowedStringValues;
            return allowed == null || Array.IndexOf(allowed, value) >= 0;
        }

        internal IDictionary<string, Action<DvActionCall>> RenderingHandlers()
        {
            Dictionary<string, Action<DvActionCall>> h = new Dictionary<string, Action<DvActionCall>>();
            h["ListPresets"] = c => { Instance(c); c.Out["CurrentPresetNameList"] = _Renderer.Control.GetUPnPService().GetStateVariable("PresetNameList") ?? ""; };
            h["SelectPreset"] = c =>
            {
                Instance(c);
                string names = Convert.ToString(_Renderer.Control.GetUPnPService().GetStateVariable("PresetNameList")) ?? "";
                if (Array.IndexOf(names.Split(','), c.Str("PresetName")) < 0) throw new UPnPCustomException(701, "Invalid Name");
                _CurrentPreset = c.Str("PresetName");
                Fire(OnCurrentPreset, this);
            };
            h["GetVolume"] = c => { Instance(c); c.Out["CurrentVolume"] = GetVolume(DvRenderingControl.Channel(c)); };
            h["GetMute"] = c => { Instance(c); c.Out["CurrentMute"] = GetMute(DvRenderingControl.Channel(c)); };
            h["SetVolume"] = c =>
            {
                Instance(c);
                Enum_A_ARG_TYPE_Channel channel = DvRenderingControl.Channel(c);
                ushort volume;
                if (!ushort.TryParse(c.Str("DesiredVolume"), NumberStyles.Integer, CultureInfo.InvariantCulture, out volume)
                    || !_Renderer.Control.GetUPnPService().GetStateVariableObject("Volume").InRange(volume))
                    throw new UPnPCustomException(402, "Invalid Args");
                SetVolume(channel, volume);
                VolumeChangedHandler v = OnVolumeChanged;
                if (v != null) v(this, channel, volume);
            };
            h["SetMute"] = c =>
            {
                Instance(c);
                Enum_A_ARG_TYPE_Channel channel = DvRenderingControl.Channel(c);
                bool mute = DidlParser.IsTrue(c.Str("DesiredMute"));
                SetMute(channel, mute);
                MuteChangedHandler m = OnMuteChanged;
                if (m != null) m(this, channel, mute);
            };
            return h;
        }
    }
}
