// Part of the small replacement of the UPnP stack's AV part (see README, stubs): a media renderer as a control
// point sees it: its AVTransport / RenderingControl actions on instance 0, the play state, volume and mute that
// its LastChange events report, and its Sink protocolInfo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.Utilities;

namespace OpenSource.UPnP.AV.RENDERER.CP
{
    public partial class AVRenderer
    {
        public readonly UPnPDevice device;
        internal readonly CpAVTransport AVT;
        internal readonly CpRenderingControl RCS;
        internal readonly CpConnectionManager CM;
        private readonly ArrayList _Connections = new ArrayList();
        private ProtocolInfoString[] _SinkInfo;

        /// <summary>Throws UPnPCustomException when the device lacks AVTransport or RenderingControl.</summary>
        public AVRenderer(UPnPDevice device)
        {
            this.device = device;
            UPnPService[] avt = device.GetServices(CpAVTransport.SERVICE_NAME);
            UPnPService[] rcs = device.GetServices(CpRenderingControl.SERVICE_NAME);
            UPnPService[] cm = device.GetServices(CpConnectionManager.SERVICE_NAME);
            if (avt == null || avt.Length == 0 || rcs == null || rcs.Length == 0)
                throw new UPnPCustomException(404, "No AVTransport / RenderingControl service on " + device.FriendlyName);
            AVT = new CpAVTransport(avt[0]);
            RCS = new CpRenderingControl(rcs[0]);
            if (cm != null && cm.Length > 0) CM = new CpConnectionManager(cm[0]);
            // Without PrepareForConnection a renderer has the one connection of instance 0.
            _Connections.Add(new AVConnection(this, 0));
        }

        public string FriendlyName { get { return device.FriendlyName; } }
        public string UniqueDeviceName { get { return device.UniqueDeviceName; } }
        /// <summary>This host's address on the network that reaches the renderer.</summary>
        public Windows.Networking.HostName Interface { get { return device.InterfaceToHost; } }
        public IList Connections { get { return _Connections; } }

        /// <summary>True when one of the renderer's Sink protocolInfo entries accepts p; read from the renderer once.</summary>
        public bool SupportsProtocolInfo(ProtocolInfoString p)
        {
            if (_SinkInfo == null)
            {
                List<ProtocolInfoString> list = new List<ProtocolInfoString>();
                try
                {
                    if (CM != null)
                    {
                        foreach (string s in CM.GetSinkProtocolInfoSync().Split(','))
                            if (s.Trim() != "") list.Add(new ProtocolInfoString(s.Trim()));
                    }
                }
                catch (UPnPInvokeException e)
                {
                    EventLogger.Log(e);
                    return false;
                }
                _SinkInfo = list.ToArray();
            }
            foreach (ProtocolInfoString sink in _SinkInfo)
                if (sink.Matches(p)) return true;
            return false;
        }
    }

    public partial class AVConnection
    {
        public enum PlayState { PLAYING, RECORDING, SEEKING, STOPPED, PAUSED, TRANSITIONING }
        public enum PlayMode { NORMAL, INTRO, DIRECT_1, SHUFFLE, RANDOM, REPEAT_ONE, REPEAT_ALL }

        public delegate void PlayStateChangedHandler(AVConnection sender, PlayState NewState);
        public delegate void VolumeChangedHandler(AVConnection sender, UInt16 Volume);
        public delegate void MuteStateChangedHandler(AVConnection sender, bool NewMuteStatus);

        public event PlayStateChangedHandler OnPlayStateChanged;
        public event VolumeChangedHandler OnVolume;
        public event MuteStateChangedHandler OnMute;

        private readonly AVRenderer _Renderer;
        private readonly uint _InstanceID;
        private PlayMode _PlayMode = PlayMode.NORMAL;
        private ushort _Volume;
        private bool _Mute;
        private UPnPStateVariable _AVTLastChange;
        private UPnPStateVariable _RCSLastChange;

        internal AVConnection(AVRenderer renderer, uint instanceID)
        {
            _Renderer = renderer;
            _InstanceID = instanceID;
        }

        public bool SupportsPause { get { return _Renderer.AVT._S.GetAction("Pause") != null; } }
        public bool SupportsSeek { get { return _Renderer.AVT._S.GetAction("Seek") != null; } }
        /// <summary>The play mode, volume and mute that the renderer's events last reported.</summary>
        public PlayMode CurrentPlayMode { get { return _PlayMode; } }
        public ushort MasterVolume { get { return _Volume; } }
        public bool IsMute { get { return _Mute; } }

        public void SetAVTransportURI(string uri, string metaData, object Tag, CpAVTransport.Delegate_OnResult_SetAVTransportURI cb)
        {
            _Renderer.AVT.SetAVTransportURI(_InstanceID, uri, metaData, Tag, cb);
        }

        public void Play(object Tag, CpAVTransport.Delegate_OnResult_Play cb)
        {
            _Renderer.AVT.Play(_InstanceID, CpAVTransport.Enum_TransportPlaySpeed._1, Tag, cb);
        }

        public void Stop(object Tag, CpAVTransport.Delegate_OnResult_Stop cb) { _Renderer.AVT.Stop(_InstanceID, Tag, cb); }
        public void Pause(object Tag, CpAVTransport.Delegate_OnResult_Pause cb) { _Renderer.AVT.Pause(_InstanceID, Tag, cb); }
        public void NextTrack(object Tag, CpAVTransport.Delegate_OnResult_Next cb) { _Renderer.AVT.Next(_InstanceID, Tag, cb); }
        public void PreviousTrack(object Tag, CpAVTransport.Delegate_OnResult_Previous cb) { _Renderer.AVT.Previous(_InstanceID, Tag, cb); }

        /// <summary>Seeks to a time position (REL_TIME, H:MM:SS).</summary>
        public void SeekPosition(TimeSpan position, object Tag, CpAVTransport.Delegate_OnResult_Seek cb)
        {
            string target = string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)position.TotalHours, position.Minutes, position.Seconds);
            _Renderer.AVT.Seek(_InstanceID, CpAVTransport.Enum_A_ARG_TYPE_SeekMode.REL_TIME, target, Tag, cb);
        }

        public void SetPlayMode(PlayMode mode, object Tag, CpAVTransport.Delegate_OnResult_SetPlayMode cb)
        {
            _Renderer.AVT.SetPlayMode(_InstanceID, CpInvoke.ToEnum<CpAVTransport.Enum_CurrentPlayMode>(mode.ToString()), Tag, cb);
        }

        public void GetPositionInfo(object Tag, CpAVTransport.Delegate_OnResult_GetPositionInfo cb) { _Renderer.AVT.GetPositionInfo(_InstanceID, Tag, cb); }
        public void GetTransportInfo(object Tag, CpAVTransport.Delegate_OnResult_GetTransportInfo cb) { _Renderer.AVT.GetTransportInfo(_InstanceID, Tag, cb); }

        public void SetVolume(string channel, ushort volume, object Tag, CpRenderingControl.Delegate_OnResult_SetVolume cb)
        {
            _Renderer.RCS.SetVolume(_InstanceID, channel, volume, Tag, cb);
        }

        public void Mute(bool mute, object Tag, CpRenderingControl.Delegate_OnResult_SetMute cb)
        {
            _Renderer.RCS.SetMute(_InstanceID, "Master", mute, Tag, cb);
        }

        /// <summary>Subscribes to the AVTransport and RenderingControl events, whose LastChange reports play state, volume and mute.</summary>
        public void Subcribe()
        {
            _AVTLastChange = LastChange(_Renderer.AVT._S);
            _RCSLastChange = LastChange(_Renderer.RCS._S);
            _AVTLastChange.OnModified += AVTLastChangeSink;
            _RCSLastChange.OnModified += RCSLastChangeSink;
            _Renderer.AVT._S.Subscribe((int)UPnPConstants.UPNP_SUBSCRIBE_DEFAULT_TIMEOUT, null);
            _Renderer.RCS._S.Subscribe((int)UPnPConstants.UPNP_SUBSCRIBE_DEFAULT_TIMEOUT, null);
        }

        public void UnSubcribe()
        {
            if (_AVTLastChange != null) _AVTLastChange.OnModified -= AVTLastChangeSink;
            if (_RCSLastChange != null) _RCSLastChange.OnModified -= RCSLastChangeSink;
            _Renderer.AVT._S.UnSubscribe();
            _Renderer.RCS._S.UnSubscribe();
        }

        private static UPnPStateVariable LastChange(UPnPService s)
        {
            UPnPStateVariable v = s.GetStateVariableObject("LastChange");
            if (v == null)
            {
                v = new UPnPStateVariable("LastChange", "string", true);
                s.AddStateVariable(v);
            }
            return v;
        }

        /// <summary>The attributes of the elements of this instance in a LastChange event, by element name.</summary>
        private List<XmlElement> Changes(object lastChange)
        {
            List<XmlElement> list = new List<XmlElement>();
            if (string.IsNullOrEmpty(lastChange as string)) return list;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Convert.ToString(lastChange, CultureInfo.InvariantCulture));
                foreach (XmlElement instance in doc.GetElementsByTagName("InstanceID", doc.DocumentElement.NamespaceURI))
                {
                    if (instance.GetAttribute("val") != _InstanceID.ToString(CultureInfo.InvariantCulture)) continue;
                    foreach (XmlNode n in instance.ChildNodes)
                        if (n is XmlElement) list.Add((XmlElement)n);
                }
            }
            catch (XmlException e)
            {
                EventLogger.Log(e, "LastChange");
            }
            return list;
        }

        private void AVTLastChangeSink(UPnPStateVariable sender, object NewValue)
        {
            foreach (XmlElement e in Changes(NewValue))
            {
                string val = e.GetAttribute("val");
                if (e.LocalName == "CurrentPlayMode")
                {
                    PlayMode mode;
                    if (Enum.TryParse(val, out mode)) _PlayMode = mode;
                }
                else if (e.LocalName == "TransportState")
                {
                    PlayState state;
                    switch (CpInvoke.ToEnum<CpAVTransport.Enum_TransportState>(val))
                    {
                        case CpAVTransport.Enum_TransportState.PLAYING: state = PlayState.PLAYING; break;
                        case CpAVTransport.Enum_TransportState.RECORDING: state = PlayState.RECORDING; break;
                        case CpAVTransport.Enum_TransportState.PAUSED_PLAYBACK:
                        case CpAVTransport.Enum_TransportState.PAUSED_RECORDING: state = PlayState.PAUSED; break;
                        case CpAVTransport.Enum_TransportState.TRANSITIONING: state = PlayState.TRANSITIONING; break;
                        case CpAVTransport.Enum_TransportState.STOPPED:
                        case CpAVTransport.Enum_TransportState.NO_MEDIA_PRESENT: state = PlayState.STOPPED; break;
                        default: continue;
                    }
                    PlayStateChangedHandler h = OnPlayStateChanged;
                    if (h != null) h(this, state);
                }
            }
        }

        private void RCSLastChangeSink(UPnPStateVariable sender, object NewValue)
        {
            foreach (XmlElement e in Changes(NewValue))
            {
                string channel = e.GetAttribute("channel");
                if (channel != "" && channel != "Master") continue;
                string val = e.GetAttribute("val");
                ushort volume;
                if (e.LocalName == "Volume" && ushort.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out volume))
                {
                    _Volume = volume;
                    VolumeChangedHandler h = OnVolume;
                    if (h != null) h(this, volume);
                }
                else if (e.LocalName == "Mute")
                {
                    _Mute = DidlParser.IsTrue(val);
                    MuteStateChangedHandler h = OnMute;
                    if (h != null) h(this, _Mute);
                }
            }
        }
    }
}
