// Part of the small replacement of the UPnP stack's AV part (see README, stubs): control point proxies of the
// standard AV services (ContentDirectory, AVTransport, RenderingControl, ConnectionManager), as far as the
// media server and renderer objects call them. Each call is a SOAP action over UPnPService.InvokeAsync.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace OpenSource.UPnP.AV
{
    public enum Enum_A_ARG_TYPE_BrowseFlag { BROWSEMETADATA, BROWSEDIRECTCHILDREN }

    /// <summary>Invokes an action with its in-arguments and hands the out-arguments, by name, to a callback.</summary>
    internal static partial class CpInvoke
    {
        public delegate void Done(IDictionary<string, object> outArgs, UPnPInvokeException e);

        public static void Invoke(UPnPService s, string action, string[] inNames, object[] inValues, string[] outNames, Done done)
        {
            List<UPnPArgument> args = new List<UPnPArgument>();
            for (int i = 0; i < inNames.Length; i++) args.Add(new UPnPArgument(inNames[i], inValues[i]));
            foreach (string o in outNames) args.Add(new UPnPArgument(o, ""));
            s.InvokeAsync(action, args.ToArray(), null,
                delegate(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object Tag)
                {
                    Dictionary<string, object> outArgs = new Dictionary<string, object>();
                    foreach (UPnPArgument a in Args) outArgs[a.Name] = a.DataValue;
                    done(outArgs, null);
                },
                delegate(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object Tag)
                {
                    Dictionary<string, object> outArgs = new Dictionary<string, object>();
                    foreach (string o in outNames) outArgs[o] = "";
                    done(outArgs, e);
                });
        }

        /// <summary>Invokes and waits for the reply; a failure is thrown.</summary>
        public static IDictionary<string, object> InvokeSync(UPnPService s, string action, string[] inNames, object[] inValues, string[] outNames)
        {
            IDictionary<string, object> result = null;
            UPnPInvokeException error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                Invoke(s, action, inNames, inValues, outNames, (o, e) => { result = o; error = e; done.Set(); });
                done.WaitOne();
            }
            if (error != null) throw error;
            return result;
        }

        public static string Str(IDictionary<string, object> a, string name)
        {
            object v;
            return a.TryGetValue(name, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : "";
        }

        public static uint UInt(IDictionary<string, object> a, string name)
        {
            uint u;
            return uint.TryParse(Str(a, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out u) ? u : 0;
        }

        public static int Int(IDictionary<string, object> a, string name)
        {
            int i;
            return int.TryParse(Str(a, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
        }

        /// <summary>The enum value named by a state variable's text ("1" is the member _1); 0 (unspecified) for others.</summary>
        public static T ToEnum<T>(string s) where T : struct
        {
            T v;
            if (!string.IsNullOrEmpty(s) && (Enum.TryParse(s, false, out v) || Enum.TryParse("_" + s, false, out v))) return v;
            return default(T);
        }

        public static string FromEnum(Enum e)
        {
            string s = e.ToString();
            return s.StartsWith("_") ? s.Substring(1) : s;
        }
    }

    public partial class CpContentDirectory
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:ContentDirectory:";

        public delegate void Delegate_OnResult_GetSearchCapabilities(CpContentDirectory sender, string SearchCaps, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetSortCapabilities(CpContentDirectory sender, string SortCaps, UPnPInvokeException e, object _Tag);

        internal UPnPService _S;

        public CpContentDirectory(UPnPService s) { _S = s; }

        public void GetSearchCapabilities(object _Tag, Delegate_OnResult_GetSearchCapabilities _Callback)
        {
            CpInvoke.Invoke(_S, "GetSearchCapabilities", new string[0], new object[0], new[] { "SearchCaps" },
                (o, e) => _Callback(this, CpInvoke.Str(o, "SearchCaps"), e, _Tag));
        }

        public void GetSortCapabilities(object _Tag, Delegate_OnResult_GetSortCapabilities _Callback)
        {
            CpInvoke.Invoke(_S, "GetSortCapabilities", new string[0], new object[0], new[] { "SortCaps" },
                (o, e) => _Callback(this, CpInvoke.Str(o, "SortCaps"), e, _Tag));
        }

        /// <summary>Browse; the callback gets Result (DIDL-Lite), NumberReturned, TotalMatches and UpdateID.</summary>
        internal void Browse(string ObjectID, Enum_A_ARG_TYPE_BrowseFlag BrowseFlag, string Filter, uint StartingIndex, uint RequestedCount, string SortCriteria, Action<string, uint, uint, uint, UPnPInvokeException> cb)
        {
            CpInvoke.Invoke(_S, "Browse",
                new[] { "ObjectID", "BrowseFlag", "Filter", "StartingIndex", "RequestedCount", "SortCriteria" },
                new object[] { ObjectID, BrowseFlag == Enum_A_ARG_TYPE_BrowseFlag.BROWSEMETADATA ? "BrowseMetadata" : "BrowseDirectChildren", Filter, StartingIndex, RequestedCount, SortCriteria ?? "" },
                new[] { "Result", "NumberReturned", "TotalMatches", "UpdateID" },
                (o, e) => cb(CpInvoke.Str(o, "Result"), CpInvoke.UInt(o, "NumberReturned"), CpInvoke.UInt(o, "TotalMatches"), CpInvoke.UInt(o, "UpdateID"), e));
        }

        internal void Search(string ContainerID, string SearchCriteria, string Filter, uint StartingIndex, uint RequestedCount, string SortCriteria, Action<string, uint, uint, uint, UPnPInvokeException> cb)
        {
            CpInvoke.Invoke(_S, "Search",
                new[] { "ContainerID", "SearchCriteria", "Filter", "StartingIndex", "RequestedCount", "SortCriteria" },
                new object[] { ContainerID, SearchCriteria, Filter, StartingIndex, RequestedCount, SortCriteria ?? "" },
                new[] { "Result", "NumberReturned", "TotalMatches", "UpdateID" },
                (o, e) => cb(CpInvoke.Str(o, "Result"), CpInvoke.UInt(o, "NumberReturned"), CpInvoke.UInt(o, "TotalMatches"), CpInvoke.UInt(o, "UpdateID"), e));
        }

        internal void DestroyObjectSync(string ObjectID)
        {
            CpInvoke.InvokeSync(_S, "DestroyObject", new[] { "ObjectID" }, new object[] { ObjectID }, new string[0]);
        }
    }

    public partial class CpAVTransport
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:AVTransport:";

        public enum Enum_TransportState { _UNSPECIFIED_, STOPPED, PLAYING, TRANSITIONING, PAUSED_PLAYBACK, PAUSED_RECORDING, RECORDING, NO_MEDIA_PRESENT }
        public enum Enum_TransportStatus { _UNSPECIFIED_, OK, ERROR_OCCURRED }
        public enum Enum_TransportPlaySpeed { _UNSPECIFIED_, _1 }
        public enum Enum_CurrentPlayMode { _UNSPECIFIED_, NORMAL, SHUFFLE, REPEAT_ONE, REPEAT_ALL, RANDOM, DIRECT_1, INTRO }
        public enum Enum_A_ARG_TYPE_SeekMode { _UNSPECIFIED_, ABS_TIME, REL_TIME, ABS_COUNT, REL_COUNT, TRACK_NR, CHANNEL_FREQ, TAPE_INDEX, FRAME }

        public delegate void Delegate_OnResult_SetAVTransportURI(CpAVTransport sender, uint InstanceID, string CurrentURI, string CurrentURIMetaData, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_Play(CpAVTransport sender, uint InstanceID, Enum_TransportPlaySpeed Speed, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_Stop(CpAVTransport sender, uint InstanceID, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_Pause(CpAVTransport sender, uint InstanceID, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_Next(CpAVTransport sender, uint InstanceID, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_Previous(CpAVTransport sender, uint InstanceID, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_Seek(CpAVTransport sender, uint InstanceID, Enum_A_ARG_TYPE_SeekMode Unit, string Target, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_SetPlayMode(CpAVTransport sender, uint InstanceID, Enum_CurrentPlayMode NewPlayMode, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetPositionInfo(CpAVTransport sender, uint InstanceID, uint Track, string TrackDuration, string TrackMetaData, string TrackURI, string RelTime, string AbsTime, int RelCount, int AbsCount, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_GetTransportInfo(CpAVTransport sender, uint InstanceID, Enum_TransportState CurrentTransportState, Enum_TransportStatus CurrentTransportStatus, Enum_TransportPlaySpeed CurrentSpeed, UPnPInvokeException e, object _Tag);

        internal UPnPService _S;

        public CpAVTransport(UPnPService s) { _S = s; }

        private static readonly string[] ID = { "InstanceID" };

        public void SetAVTransportURI(uint InstanceID, string CurrentURI, string CurrentURIMetaData, object _Tag, Delegate_OnResult_SetAVTransportURI _Callback)
        {
            CpInvoke.Invoke(_S, "SetAVTransportURI", new[] { "InstanceID", "CurrentURI", "CurrentURIMetaData" }, new object[] { InstanceID, CurrentURI, CurrentURIMetaData }, new string[0],
                (o, e) => _Callback(this, InstanceID, CurrentURI, CurrentURIMetaData, e, _Tag));
        }

        public void Play(uint InstanceID, Enum_TransportPlaySpeed Speed, object _Tag, Delegate_OnResult_Play _Callback)
        {
            CpInvoke.Invoke(_S, "Play", new[] { "InstanceID", "Speed" }, new object[] { InstanceID, CpInvoke.FromEnum(Speed) }, new string[0],
                (o, e) => _Callback(this, InstanceID, Speed, e, _Tag));
        }

        public void Stop(uint InstanceID, object _Tag, Delegate_OnResult_Stop _Callback)
        {
            CpInvoke.Invoke(_S, "Stop", ID, new object[] { InstanceID }, new string[0], (o, e) => _Callback(this, InstanceID, e, _Tag));
        }

        public void Pause(uint InstanceID, object _Tag, Delegate_OnResult_Pause _Callback)
        {
            CpInvoke.Invoke(_S, "Pause", ID, new object[] { InstanceID }, new string[0], (o, e) => _Callback(this, InstanceID, e, _Tag));
        }

        public void Next(uint InstanceID, object _Tag, Delegate_OnResult_Next _Callback)
        {
            CpInvoke.Invoke(_S, "Next", ID, new object[] { InstanceID }, new string[0], (o, e) => _Callback(this, InstanceID, e, _Tag));
        }

        public void Previous(uint InstanceID, object _Tag, Delegate_OnResult_Previous _Callback)
        {
            CpInvoke.Invoke(_S, "Previous", ID, new object[] { InstanceID }, new string[0], (o, e) => _Callback(this, InstanceID, e, _Tag));
        }

        public void Seek(uint InstanceID, Enum_A_ARG_TYPE_SeekMode Unit, string Target, object _Tag, Delegate_OnResult_Seek _Callback)
        {
            CpInvoke.Invoke(_S, "Seek", new[] { "InstanceID", "Unit", "Target" }, new object[] { InstanceID, CpInvoke.FromEnum(Unit), Target }, new string[0],
                (o, e) => _Callback(this, InstanceID, Unit, Target, e, _Tag));
        }

        public void SetPlayMode(uint InstanceID, Enum_CurrentPlayMode NewPlayMode, object _Tag, Delegate_OnResult_SetPlayMode _Callback)
        {
            CpInvoke.Invoke(_S, "SetPlayMode", new[] { "InstanceID", "NewPlayMode" }, new object[] { InstanceID, CpInvoke.FromEnum(NewPlayMode) }, new string[0],
                (o, e) => _Callback(this, InstanceID, NewPlayMode, e, _Tag));
        }

        public void GetPositionInfo(uint InstanceID, object _Tag, Delegate_OnResult_GetPositionInfo _Callback)
        {
            CpInvoke.Invoke(_S, "GetPositionInfo", ID, new object[] { InstanceID },
                new[] { "Track", "TrackDuration", "TrackMetaData", "TrackURI", "RelTime", "AbsTime", "RelCount", "AbsCount" },
                (o, e) => _Callback(this, InstanceID, CpInvoke.UInt(o, "Track"), CpInvoke.Str(o, "TrackDuration"), CpInvoke.Str(o, "TrackMetaData"),
                    CpInvoke.Str(o, "TrackURI"), CpInvoke.Str(o, "RelTime"), CpInvoke.Str(o, "AbsTime"), CpInvoke.Int(o, "RelCount"), CpInvoke.Int(o, "AbsCount"), e, _Tag));
        }

        public void GetTransportInfo(uint InstanceID, object _Tag, Delegate_OnResult_GetTransportInfo _Callback)
        {
            CpInvoke.Invoke(_S, "GetTransportInfo", ID, new object[] { InstanceID },
                new[] { "CurrentTransportState", "CurrentTransportStatus", "CurrentSpeed" },
                (o, e) => _Callback(this, InstanceID, CpInvoke.ToEnum<Enum_TransportState>(CpInvoke.Str(o, "CurrentTransportState")),
                    CpInvoke.ToEnum<Enum_TransportStatus>(CpInvoke.Str(o, "CurrentTransportStatus")),
                    CpInvoke.ToEnum<Enum_TransportPlaySpeed>(CpInvoke.Str(o, "CurrentSpeed")), e, _Tag));
        }
    }

    public partial class CpRenderingControl
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:RenderingControl:";

        public delegate void Delegate_OnResult_SetVolume(CpRenderingControl sender, uint InstanceID, string Channel, ushort DesiredVolume, UPnPInvokeException e, object _Tag);
        public delegate void Delegate_OnResult_SetMute(CpRenderingControl sender, uint InstanceID, string Channel, bool DesiredMute, UPnPInvokeException e, object _Tag);

        internal UPnPService _S;

        public CpRenderingControl(UPnPService s) { _S = s; }

        public void SetVolume(uint InstanceID, string Channel, ushort DesiredVolume, object _Tag, Delegate_OnResult_SetVolume _Callback)
        {
            CpInvoke.Invoke(_S, "SetVolume", new[] { "InstanceID", "Channel", "DesiredVolume" }, new object[] { InstanceID, Channel, DesiredVolume }, new string[0],
                (o, e) => _Callback(this, InstanceID, Channel, DesiredVolume, e, _Tag));
        }

        public void SetMute(uint InstanceID, string Channel, bool DesiredMute, object _Tag, Delegate_OnResult_SetMute _Callback)
        {
            CpInvoke.Invoke(_S, "SetMute", new[] { "InstanceID", "Channel", "DesiredMute" }, new object[] { InstanceID, Channel, DesiredMute }, new string[0],
                (o, e) => _Callback(this, InstanceID, Channel, DesiredMute, e, _Tag));
        }
    }

    public partial class CpConnectionManager
    {
        public const string SERVICE_NAME = "urn:schemas-upnp-org:service:ConnectionManager:";

        internal UPnPService _S;

        public CpConnectionManager(UPnPService s) { _S = s; }

        /// <summary>The Sink protocolInfo list of the device, read with GetProtocolInfo.</summary>
        internal string GetSinkProtocolInfoSync()
        {
            return CpInvoke.Str(CpInvoke.InvokeSync(_S, "GetProtocolInfo", new string[0], new object[0], new[] { "Source", "Sink" }), "Sink");
        }
    }
}
