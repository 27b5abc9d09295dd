// Part of the small replacement of the UPnP stack's AV part (see README, stubs): the device side of the media
// renderer services (AVTransport, RenderingControl, ConnectionManager). Each service declares its actions and
// state variables on a UPnPService that the device serves; an invoked action runs the handler of this file,
// which the renderer (RENDERER.Device.AVRenderer) fills in.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace OpenSource.UPnP.AV
{
    /// <summary>
    /// The base of the device-side services: a UPnPService of the given type whose actions are declared with their
    /// arguments (name, direction, related state variable) and run a handler.
    /// </summary>
    public abstract partial class DvService : IUPnPService
    {
        protected readonly UPnPService _S;
        internal readonly Dictionary<string, Action<DvActionCall>> Handlers = new Dictionary<string, Action<DvActionCall>>();

        protected DvService(string serviceType)
        {
            _S = new UPnPService { ServiceURN = serviceType };
            _S.ActionHandler = Dispatch;
        }

        public UPnPService GetUPnPService() { return _S; }

        protected UPnPStateVariable Var(string name, string type, bool evented, params string[] allowed)
        {
            UPnPStateVariable v = new UPnPStateVariable(name, type, evented);
            if (allowed.Length > 0) v.AllowedStringValues = allowed;
            _S.AddStateVariable(v);
            return v;
        }

        /// <summary>Declares an action; args are "in:Name:RelatedStateVariable" or "out:Name:RelatedStateVariable".</summary>
        protected void Act(string name, Action<DvActionCall> handler, params string[] args)
        {
            UPnPAction a = new UPnPAction { Name = name };
            foreach (string arg in args)
            {
                string[] p = arg.Split(':');
                a.ArgumentList.Add(new UPnPArgument(p[1], null) { Direction = p[0], RelatedStateVar = p[2] });
            }
            _S.AddAction(a);
            Handlers[name] = handler;
        }

        /// <summary>Withdraws an action from the service.</summary>
        protected void RemoveAction(string name)
        {
            _S.RemoveAction(name);
            Handlers.Remove(name);
        }

        private void Dispatch(DvActionCall call)
        {
            Action<DvActionCall> h;
            if (!Handlers.TryGetValue(call.Action, out h)) throw new UPnPCustomException(401, "Invalid Action");
            h(call);
        }

        protected void Set(string variable, object value)
        {
            _S.GetStateVariableObject(variable).Value = value;
        }

        protected static string ToString(Enum e)
        {
            string s = e.ToString();
            return s.StartsWith("_") ? s.Substring(1) : s;
        }
    }

    public partial class DvAVTransport : DvService
    {
        public enum Enum_TransportState { STOPPED, PLAYING, TRANSITIONING, PAUSED_PLAYBACK, PAUSED_RECORDING, RECORDING, NO_MEDIA_PRESENT }
        public enum Enum_TransportStatus { OK, ERROR_OCCURRED }
        public enum Enum_PlaybackStorageMedium { NETWORK, NONE }
        public enum Enum_RecordStorageMedium { NOT_IMPLEMENTED }
        public enum Enum_CurrentPlayMode { NORMAL, SHUFFLE, REPEAT_ONE, REPEAT_ALL, RANDOM, DIRECT_1, INTRO }
        public enum Enum_TransportPlaySpeed { _1 }
        public enum Enum_RecordMediumWriteStatus { NOT_IMPLEMENTED }
        public enum Enum_CurrentRecordQualityMode { NOT_IMPLEMENTED }
        public enum Enum_A_ARG_TYPE_SeekMode { _UNSPECIFIED_, ABS_TIME, REL_TIME, ABS_COUNT, REL_COUNT, TRACK_NR }

        public static string Enum_TransportState_ToString(Enum_TransportState e) { return ToString(e); }
        public static string Enum_TransportStatus_ToString(Enum_TransportStatus e) { return ToString(e); }
        public static string Enum_PlaybackStorageMedium_ToString(Enum_PlaybackStorageMedium e) { return ToString(e); }
        public static string Enum_RecordStorageMedium_ToString(Enum_RecordStorageMedium e) { return ToString(e); }
        public static string Enum_CurrentPlayMode_ToString(Enum_CurrentPlayMode e) { return ToString(e); }
        public static string Enum_TransportPlaySpeed_ToString(Enum_TransportPlaySpeed e) { return ToString(e); }
        public static string Enum_RecordMediumWriteStatus_ToString(Enum_RecordMediumWriteStatus e) { return ToString(e); }
        public static string Enum_CurrentRecordQualityMode_ToString(Enum_CurrentRecordQualityMode e) { return ToString(e); }

        public DvAVTransport() : base("urn:schemas-upnp-org:service:AVTransport:1")
        {
            Var("TransportState", "string", false, Enum.GetNames(typeof(Enum_TransportState)));
            Var("TransportStatus", "string", false, Enum.GetNames(typeof(Enum_TransportStatus)));
            Var("PlaybackStorageMedium", "string", false, Enum.GetNames(typeof(Enum_PlaybackStorageMedium)));
            Var("RecordStorageMedium", "string", false, Enum.GetNames(typeof(Enum_RecordStorageMedium)));
            Var("PossiblePlaybackStorageMedia", "string", false);
            Var("PossibleRecordStorageMedia", "string", false);
            Var("CurrentPlayMode", "string", false, Enum.GetNames(typeof(Enum_CurrentPlayMode)));
            Var("TransportPlaySpeed", "string", false, "1");
            Var("RecordMediumWriteStatus", "string", false, Enum.GetNames(typeof(Enum_RecordMediumWriteStatus)));
            Var("CurrentRecordQualityMode", "string", false, Enum.GetNames(typeof(Enum_CurrentRecordQualityMode)));
            Var("PossibleRecordQualityModes", "string", false);
            Var("NumberOfTracks", "ui4", false);
            Var("CurrentTrack", "ui4", false);
            Var("CurrentTrackDuration", "string", false);
            Var("CurrentMediaDuration", "string", false);
            Var("CurrentTrackMetaData", "string", false);
            Var("CurrentTrackURI", "string", false);
            Var("AVTransportURI", "string", false);
            Var("AVTransportURIMetaData", "string", false);
            Var("NextAVTransportURI", "string", false);
            Var("NextAVTransportURIMetaData", "string", false);
            Var("RelativeTimePosition", "string", false);
            Var("AbsoluteTimePosition", "string", false);
            Var("RelativeCounterPosition", "i4", false);
            Var("AbsoluteCounterPosition", "i4", false);
            Var("CurrentTransportActions", "string", false);
            Var("LastChange", "string", true);
            Var("A_ARG_TYPE_SeekMode", "string", false, "ABS_TIME", "REL_TIME", "ABS_COUNT", "REL_COUNT", "TRACK_NR");
            Var("A_ARG_TYPE_SeekTarget", "string", false);
            Var("A_ARG_TYPE_InstanceID", "ui4", false);
        }

        public string AbsoluteTimePosition { set { Set("AbsoluteTimePosition", value); } }
        public string RelativeTimePosition { set { Set("RelativeTimePosition", value); } }
        public Enum_TransportState TransportState { set { Set("TransportState", ToString(value)); } }
        public Enum_TransportStatus TransportStatus { set { Set("TransportStatus", ToString(value)); } }
        public uint NumberOfTracks { set { Set("NumberOfTracks", value); } }
        public uint CurrentTrack { set { Set("CurrentTrack", value); } }
        public string CurrentTrackDuration { set { Set("CurrentTrackDuration", value); } }
        public string CurrentTrackURI { set { Set("CurrentTrackURI", value); } }
        public string AVTransportURI { set { Set("AVTransportURI", value); } }
        public string AVTransportURIMetaData { set { Set("AVTransportURIMetaData", value); } }
        public string CurrentMediaDuration { set { Set("CurrentMediaDuration", value); } }

        /// <summary>Sends a LastChange event.</summary>
        internal string LastChange { set { Set("LastChange", value); } }

        internal void DeclareActions(IDictionary<string, Action<DvActionCall>> handlers)
        {
            const string ID = "in:InstanceID:A_ARG_TYPE_InstanceID";
            Act("SetAVTransportURI", handlers["SetAVTransportURI"], ID, "in:CurrentURI:AVTransportURI", "in:CurrentURIMetaData:AVTransportURIMetaData");
            Act("SetNextAVTransportURI", handlers["SetNextAVTransportURI"], ID, "in:NextURI:NextAVTransportURI", "in:NextURIMetaData:NextAVTransportURIMetaData");
            Act("GetMediaInfo", handlers["GetMediaInfo"], ID, "out:NrTracks:NumberOfTracks", "out:MediaDuration:CurrentMediaDuration",
                "out:CurrentURI:AVTransportURI", "out:CurrentURIMetaData:AVTransportURIMetaData", "out:NextURI:NextAVTransportURI",
                "out:NextURIMetaData:NextAVTransportURIMetaData", "out:PlayMedium:PlaybackStorageMedium", "out:RecordMedium:RecordStorageMedium",
                "out:WriteStatus:RecordMediumWriteStatus");
            Act("GetTransportInfo", handlers["GetTransportInfo"], ID, "out:CurrentTransportState:TransportState",
                "out:CurrentTransportStatus:TransportStatus", "out:CurrentSpeed:TransportPlaySpeed");
            Act("GetPositionInfo", handlers["GetPositionInfo"], ID, "out:Track:CurrentTrack", "out:TrackDuration:CurrentTrackDuration",
                "out:TrackMetaData:CurrentTrackMetaData", "out:TrackURI:CurrentTrackURI", "out:RelTime:RelativeTimePosition",
                "out:AbsTime:AbsoluteTimePosition", "out:RelCount:RelativeCounterPosition", "out:AbsCount:AbsoluteCounterPosition");
            Act("GetDeviceCapabilities", handlers["GetDeviceCapabilities"], ID, "out:PlayMedia:PossiblePlaybackStorageMedia",
                "out:RecMedia:PossibleRecordStorageMedia", "out:RecQualityModes:PossibleRecordQualityModes");
            Act("GetTransportSettings", handlers["GetTransportSettings"], ID, "out:PlayMode:CurrentPlayMode", "out:RecQualityMode:CurrentRecordQualityMode");
            Act("GetCurrentTransportActions", handlers["GetCurrentTransportActions"], ID, "out:Actions:CurrentTransportActions");
            Act("Stop", handlers["Stop"], ID);
            Act("Play", handlers["Play"], ID, "in:Speed:TransportPlaySpeed");
            Act("Pause", handlers["Pause"], ID);
            Act("Record", handlers["Record"], ID);
            Act("Seek", handlers["Seek"], ID, "in:Unit:A_ARG_TYPE_SeekMode", "in:Target:A_ARG_TYPE_SeekTarget");
            Act("Next", handlers["Next"], ID);
            Act("Previous", handlers["Previous"], ID);
            Act("SetPlayMode", handlers["SetPlayMode"], ID, "in:NewPlayMode:CurrentPlayMode");
            Act("SetRecordQualityMode", handlers["SetRecordQualityMode"], ID, "in:NewRecordQualityMode:CurrentRecordQualityMode");
        }

        public void RemoveAction_Record() { RemoveAction("Record"); }
        public void RemoveAction_SetRecordQualityMode() { RemoveAction("SetRecordQualityMode"); }
        public void RemoveAction_SetNextAVTransportURI() { RemoveAction("SetNextAVTransportURI"); }
        public void RemoveAction_SetPlayMode() { RemoveAction("SetPlayMode"); }
    }

    /// <summary>
    /// RenderingControl with the preset, volume and mute actions. It declares no picture or loudness actions; the
    /// RemoveAction_ methods of those make sure such an action is not offered.
    /// </summary>
    public partial class DvRenderingControl : DvService
    {
        public enum Enum_A_ARG_TYPE_Channel { MASTER }

        public DvRenderingControl() : base("urn:schemas-upnp-org:service:RenderingControl:1")
        {
            Var("PresetNameList", "string", false);
            Var("LastChange", "string", true);
            Var("Volume", "ui2", false);
            Var("Mute", "boolean", false);
            Var("A_ARG_TYPE_Channel", "string", false, "Master");
            Var("A_ARG_TYPE_InstanceID", "ui4", false);
            Var("A_ARG_TYPE_PresetName", "string", false, "FactoryDefaults");
        }

        public ushort Volume { set { Set("Volume", value); } }
        public bool Mute { set { Set("Mute", value); } }
        public string PresetNameList { set { Set("PresetNameList", value); } }
        internal string LastChange { set { Set("LastChange", value); } }

        internal void DeclareActions(IDictionary<string, Action<DvActionCall>> handlers)
        {
            const string ID = "in:InstanceID:A_ARG_TYPE_InstanceID";
            const string CH = "in:Channel:A_ARG_TYPE_Channel";
            Act("ListPresets", handlers["ListPresets"], ID, "out:CurrentPresetNameList:PresetNameList");
            Act("SelectPreset", handlers["SelectPreset"], ID, "in:PresetName:A_ARG_TYPE_PresetName");
            Act("GetVolume", handlers["GetVolume"], ID, CH, "out:CurrentVolume:Volume");
            Act("SetVolume", handlers["SetVolume"], ID, CH, "in:DesiredVolume:Volume");
            Act("GetMute", handlers["GetMute"], ID, CH, "out:CurrentMute:Mute");
            Act("SetMute", handlers["SetMute"], ID, CH, "in:DesiredMute:Mute");
        }

        /// <summary>The channel named by an in-argument; only Master exists (402 otherwise).</summary>
        internal static Enum_A_ARG_TYPE_Channel Channel(DvActionCall call)
        {
            if (!string.Equals(call.Str("Channel"), "Master", StringComparison.OrdinalIgnoreCase)) throw new UPnPCustomException(402, "Invalid Args");
            return Enum_A_ARG_TYPE_Channel.MASTER;
        }

        public void RemoveAction_GetHorizontalKeystone() { RemoveAction("GetHorizontalKeystone"); }
        public void RemoveAction_SetHorizontalKeystone() { RemoveAction("SetHorizontalKeystone"); }
        public void RemoveAction_GetVerticalKeystone() { RemoveAction("GetVerticalKeystone"); }
        public void RemoveAction_SetVerticalKeystone() { RemoveAction("SetVerticalKeystone"); }
        public void RemoveAction_GetVolumeDB() { RemoveAction("GetVolumeDB"); }
        public void RemoveAction_SetVolumeDB() { RemoveAction("SetVolumeDB"); }
        public void RemoveAction_GetVolumeDBRange() { RemoveAction("GetVolumeDBRange"); }
        public void RemoveAction_GetLoudness() { RemoveAction("GetLoudness"); }
        public void RemoveAction_SetLoudness() { RemoveAction("SetLoudness"); }
        public void RemoveAction_GetBrightness() { RemoveAction("GetBrightness"); }
        public void RemoveAction_SetBrightness() { RemoveAction("SetBrightness"); }
        public void RemoveAction_GetContrast() { RemoveAction("GetContrast"); }
        public void RemoveAction_SetContrast() { RemoveAction("SetContrast"); }
        public void RemoveAction_GetSharpness() { RemoveAction("GetSharpness"); }
        public void RemoveAction_SetSharpness() { RemoveAction("SetSharpness"); }
        public void RemoveAction_GetColorTemperature() { RemoveAction("GetColorTemperature"); }
        public void RemoveAction_SetColorTemperature() { RemoveAction("SetColorTemperature"); }
        public void RemoveAction_GetRedVideoGain() { RemoveAction("GetRedVideoGain"); }
        public void RemoveAction_SetRedVideoGain() { RemoveAction("SetRedVideoGain"); }
        public void RemoveAction_GetGreenVideoGain() { RemoveAction("GetGreenVideoGain"); }
        public void RemoveAction_SetGreenVideoGain() { RemoveAction("SetGreenVideoGain"); }
        public void RemoveAction_GetBlueVideoGain() { RemoveAction("GetBlueVideoGain"); }
        public void RemoveAction_SetBlueVideoGain() { RemoveAction("SetBlueVideoGain"); }
        public void RemoveAction_GetRedVideoBlackLevel() { RemoveAction("GetRedVideoBlackLevel"); }
        public void RemoveAction_SetRedVideoBlackLevel() { RemoveAction("SetRedVideoBlackLevel"); }
        public void RemoveAction_GetGreenVideoBlackLevel() { RemoveAction("GetGreenVideoBlackLevel"); }
        public void RemoveAction_SetGreenVideoBlackLevel() { RemoveAction("SetGreenVideoBlackLevel"); }
        public void RemoveAction_GetBlueVideoBlackLevel() { RemoveAction("GetBlueVideoBlackLevel"); }
        public void RemoveAction_SetBlueVideoBlackLevel() { RemoveAction("SetBlueVideoBlackLevel"); }
    }

    /// <summary>
    /// ConnectionManager of a renderer with the one connection 0 and the Sink protocolInfo it was given. It declares
    /// no PrepareForConnection / ConnectionComplete; their RemoveAction_ methods make sure they are not offered.
    /// </summary>
    public partial class DvConnectionManager : DvService
    {
        public DvConnectionManager(string sinkProtocolInfo) : base("urn:schemas-upnp-org:service:ConnectionManager:1")
        {
            Var("SourceProtocolInfo", "string", true);
            Var("SinkProtocolInfo", "string", true);
            Var("CurrentConnectionIDs", "string", true);
            Var("A_ARG_TYPE_ConnectionStatus", "string", false, "OK", "ContentFormatMismatch", "InsufficientBandwidth", "UnreliableChannel", "Unknown");
            Var("A_ARG_TYPE_ConnectionManager", "string", false);
            Var("A_ARG_TYPE_Direction", "string", false, "Input", "Output");
            Var("A_ARG_TYPE_ProtocolInfo", "string", false);
            Var("A_ARG_TYPE_ConnectionID", "i4", false);
            Var("A_ARG_TYPE_AVTransportID", "i4", false);
            Var("A_ARG_TYPE_RcsID", "i4", false);
            Set("SourceProtocolInfo", "");
            Set("SinkProtocolInfo", sinkProtocolInfo);
            Set("CurrentConnectionIDs", "0");

            Act("GetProtocolInfo", c => { c.Out["Source"] = ""; c.Out["Sink"] = sinkProtocolInfo; }, "out:Source:SourceProtocolInfo", "out:Sink:SinkProtocolInfo");
            Act("GetCurrentConnectionIDs", c => c.Out["ConnectionIDs"] = "0", "out:ConnectionIDs:CurrentConnectionIDs");
            Act("GetCurrentConnectionInfo", c =>
            {
                if (c.Str("ConnectionID") != "0") throw new UPnPCustomException(706, "Invalid connection reference");
                c.Out["RcsID"] = 0;
                c.Out["AVTransportID"] = 0;
                c.Out["ProtocolInfo"] = "";
                c.Out["PeerConnectionManager"] = "";
                c.Out["PeerConnectionID"] = -1;
                c.Out["Direction"] = "Input";
                c.Out["Status"] = "OK";
            }, "in:ConnectionID:A_ARG_TYPE_ConnectionID", "out:RcsID:A_ARG_TYPE_RcsID", "out:AVTransportID:A_ARG_TYPE_AVTransportID",
                "out:ProtocolInfo:A_ARG_TYPE_ProtocolInfo", "out:PeerConnectionManager:A_ARG_TYPE_ConnectionManager",
                "out:PeerConnectionID:A_ARG_TYPE_ConnectionID", "out:Direction:A_ARG_TYPE_Direction", "out:Status:A_ARG_TYPE_ConnectionStatus");
        }

        public void RemoveAction_PrepareForConnection() { RemoveAction("PrepareForConnection"); }
        public void RemoveAction_ConnectionComplete() { RemoveAction("ConnectionComplete"); }
    }
}
