// Part of the small replacement of the UPnP stack's AV part (see README, stubs): the ContentDirectory
// metadata objects, read from and written to DIDL-Lite XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace OpenSource.UPnP.AV.CdsMetadata
{
    /// <summary>The property tags of a media object that callers read by name.</summary>
    public enum CommonPropertyNames
    {
        title, creator, date, description, rating,
        album, albumArtURI, artist, genre, longDescription, originalTrackNumber,
        channelName, channelNr, scheduledStartTime, scheduledEndTime,
        objectType, aribLongDescription, videoComponentType, audioComponentType, copyControlInfo,
        dataProgramInfo, multiViewInfo, captionInfo, multiESInfo, caProgramInfo,
        pConnectFileProperties,
    }

    /// <summary>Attributes of an item or container element that are kept among its properties.</summary>
    public enum _ATTRIB { childCount }

    /// <summary>
    /// Maps property names to the keys of <see cref="IMediaProperties"/>, which are the qualified names
    /// used in DIDL-Lite ("upnp:album"); attributes are keyed "@name".
    /// </summary>
    public sealed partial class Tags
    {
        public const string DIDL = "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/";
        public const string DC = "http://purl.org/dc/elements/1.1/";
        public const string UPNP = "urn:schemas-upnp-org:metadata-1-0/upnp/";
        public const string DLNA = "urn:schemas-dlna-org:metadata-1-0/";
        public const string ARIB = "urn:schemas-arib-or-jp:elements-1-0/";
        public const string PCONNECT = "http://www.gallaria.co.jp/pConnect";

        private static readonly Tags _Instance = new Tags();
        public static Tags GetInstance() { return _Instance; }

        internal static readonly Dictionary<string, string> Namespaces = new Dictionary<string, string>
        {
            { "dc", DC }, { "upnp", UPNP }, { "arib", ARIB }, { "pConnect", PCONNECT },
        };

        public string this[CommonPropertyNames name]
        {
            get
            {
                switch (name)
                {
                    case CommonPropertyNames.title:
                    case CommonPropertyNames.creator:
                    case CommonPropertyNames.date:
                    case CommonPropertyNames.description:
                        return "dc:" + name;
                    case CommonPropertyNames.objectType:
                    case CommonPropertyNames.videoComponentType:
                    case CommonPropertyNames.audioComponentType:
                    case CommonPropertyNames.copyControlInfo:
                    case CommonPropertyNames.dataProgramInfo:
                    case CommonPropertyNames.multiViewInfo:
                    case CommonPropertyNames.captionInfo:
                    case CommonPropertyNames.multiESInfo:
                    case CommonPropertyNames.caProgramInfo:
                        return "arib:" + name;
                    case CommonPropertyNames.aribLongDescription:
                        return "arib:longDescription";
                    case CommonPropertyNames.pConnectFileProperties:
                        return "pConnect:" + name;
                    default:
                        return "upnp:" + name;
                }
            }
        }

        public string this[_ATTRIB attrib] { get { return "@" + attrib; } }

        /// <summary>The key of an element read from DIDL-Lite; elements of an unknown namespace keep their local name.</summary>
        internal static string KeyOf(XmlElement e)
        {
            foreach (KeyValuePair<string, string> ns in Namespaces)
            {
                if (ns.Value == e.NamespaceURI) return ns.Key + ":" + e.LocalName;
            }
            if (e.LocalName == CommonPropertyNames.pConnectFileProperties.ToString()) return _Instance[CommonPropertyNames.pConnectFileProperties];
            return e.LocalName;
        }
    }

    /// <summary>The values of a media object's properties, by tag; null for a tag the object doesn't carry.</summary>
    public partial interface IMediaProperties
    {
        IList this[string key] { get; }
    }

    internal sealed partial class MediaProperties : IMediaProperties
    {
        private readonly Dictionary<string, List<object>> _Table = new Dictionary<string, List<object>>();
        private readonly List<string> _Order = new List<string>();

        public IList this[string key]
        {
            get { List<object> l; return _Table.TryGetValue(key, out l) ? l : null; }
        }

        public ICollection<string> PropertyNames { get { return _Order; } }

        internal void AddVal(string key, object value)
        {
            List<object> l;
            if (!_Table.TryGetValue(key, out l))
            {
                l = new List<object>();
                _Table[key] = l;
                _Order.Add(key);
            }
            l.Add(value);
        }
    }

    // Typed property values; ToString gives the DIDL-Lite text of the value.
    public sealed partial class PropertyString { public string _Value; public PropertyString(string v) { _Value = v; } public override string ToString() { return _Value; } }
    public sealed partial class PropertyUri { public Uri _Value; public PropertyUri(Uri v) { _Value = v; } public override string ToString() { return _Value.AbsoluteUri; } }
    public sealed partial class PropertyInt { public int _Value; public PropertyInt(int v) { _Value = v; } public override string ToString() { return _Value.ToString(CultureInfo.InvariantCulture); } }
    public sealed partial class PropertyUInt { public uint _Value; public PropertyUInt(uint v) { _Value = v; } public override string ToString() { return _Value.ToString(CultureInfo.InvariantCulture); } }
    public sealed partial class PropertyBool { public bool _Value; public PropertyBool(bool v) { _Value = v; } public override string ToString() { return _Value ? "1" : "0"; } }
    public sealed partial class PropertyDateTime { public DateTime _Value; public PropertyDateTime(DateTime v) { _Value = v; } public override string ToString() { return _Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture); } }

    /// <summary>A person with a role, as upnp:artist role="...".</summary>
    public sealed partial class PersonWithRole
    {
        public string Name;
        public string Role;
        public override string ToString() { return Name; }
    }

    // Optional values of resources and builders; a default value is not valid (absent).
    public partial struct _ULong { public ulong m_Value; public bool IsValid; public _ULong(ulong v) { m_Value = v; IsValid = true; } }
    public partial struct _UInt { public uint m_Value; public bool IsValid; public _UInt(uint v) { m_Value = v; IsValid = true; } }
    public partial struct _TimeSpan { public TimeSpan m_Value; public bool IsValid; public _TimeSpan(TimeSpan v) { m_Value = v; IsValid = true; } }
    public partial struct _DateTime { public DateTime m_Value; public bool IsValid; public _DateTime(DateTime v) { m_Value = v; IsValid = true; } }

    public sealed partial class ImageDimensions
    {
        public int Width;
        public int Height;
        public ImageDimensions(int w, int h) { Width = w; Height = h; }
        public override string ToString() { return Width + "x" + Height; }
    }

    /// <summary>A upnp:class value such as "object.item.imageItem.photo".</summary>
    public sealed partial class MediaClass
    {
        public MediaClass(string fullClassName) { FullClassName = fullClassName; }
        public string FullClassName { get; private set; }

        /// <summary>True when this class is c or derives from it.</summary>
        public bool IsA(MediaClass c)
        {
            return FullClassName == c.FullClassName || FullClassName.StartsWith(c.FullClassName + ".");
        }

        public override string ToString() { return FullClassName; }
    }

    public partial interface IUPnPMedia
    {
        string ToDidl();
    }

    /// <summary>A media resource: the res element of an item.</summary>
    public partial interface IMediaResource
    {
        string ContentUri { get; }
        string ImportUri { get; }
        ProtocolInfoString ProtocolInfo { get; }
        bool HasSize { get; }
        _ULong Size { get; }
        bool HasResolution { get; }
        ImageDimensions Resolution { get; }
        bool HasDuration { get; }
        _TimeSpan Duration { get; }
        bool HasBitrate { get; }
        _UInt Bitrate { get; }
        bool HasSampleFrequency { get; }
        _UInt SampleFrequency { get; }
        bool HasBitsPerSample { get; }
        _UInt BitsPerSample { get; }
        bool HasNrAudioChannels { get; }
        _UInt nrAudioChannels { get; }
        bool HasColorDepth { get; }
        _UInt ColorDepth { get; }
        bool HasProtection { get; }
        string Protection { get; }
    }

    public partial class MediaResource : IMediaResource
    {
        public string ContentUri { get; set; }
        public string ImportUri { get; set; }
        public ProtocolInfoString ProtocolInfo { get; set; }
        public _ULong Size { get; set; }
        public ImageDimensions Resolution { get; set; }
        public _TimeSpan Duration { get; set; }
        public _UInt Bitrate { get; set; }
        public _UInt SampleFrequency { get; set; }
        public _UInt BitsPerSample { get; set; }
        public _UInt nrAudioChannels { get; set; }
        public _UInt ColorDepth { get; set; }
        public string Protection { get; set; }

        public bool HasSize { get { return Size.IsValid; } }
        public bool HasResolution { get { return Resolution != null; } }
        public bool HasDuration { get { return Duration.IsValid; } }
        public bool HasBitrate { get { return Bitrate.IsValid; } }
        public bool HasSampleFrequency { get { return SampleFrequency.IsValid; } }
        public bool HasBitsPerSample { get { return BitsPerSample.IsValid; } }
        public bool HasNrAudioChannels { get { return nrAudioChannels.IsValid; } }
        public bool HasColorDepth { get { return ColorDepth.IsValid; } }
        public bool HasProtection { get { return !string.IsNullOrEmpty(Protection); } }

        public MediaResource(string contentUri, ProtocolInfoString protocolInfo)
        {
            ContentUri = contentUri;
            ProtocolInfo = protocolInfo;
        }

        /// <summary>Reads a res element.</summary>
        internal MediaResource(XmlElement res)
        {
            ContentUri = res.InnerText.Trim();
            ProtocolInfo = new ProtocolInfoString(res.GetAttribute("protocolInfo"));
            ImportUri = res.HasAttribute("importUri") ? res.GetAttribute("importUri") : null;
            Protection = res.HasAttribute("protection") ? res.GetAttribute("protection") : null;
            ulong ul;
            uint ui;
            if (ulong.TryParse(res.GetAttribute("size"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ul)) Size = new _ULong(ul);
            TimeSpan ts;
            if (res.HasAttribute("duration") && TryParseDuration(res.GetAttribute("duration"), out ts)) Duration = new _TimeSpan(ts);
            string[] wh = res.GetAttribute("resolution").Split('x');
            int w, h;
            if (wh.Length == 2 && int.TryParse(wh[0], out w) && int.TryParse(wh[1], out h)) Resolution = new ImageDimensions(w, h);
            if (uint.TryParse(res.GetAttribute("bitrate"), out ui)) Bitrate = new _UInt(ui);
            if (uint.TryParse(res.GetAttribute("sampleFrequency"), out ui)) SampleFrequency = new _UInt(ui);
            if (uint.TryParse(res.GetAttribute("bitsPerSample"), out ui)) BitsPerSample = new _UInt(ui);
            if (uint.TryParse(res.GetAttribute("nrAudioChannels"), out ui)) nrAudioChannels = new _UInt(ui);
            if (uint.TryParse(res.GetAttribute("colorDepth"), out ui)) ColorDepth = new _UInt(ui);
        }

        internal void WriteDidl(XmlWriter w)
        {
            w.WriteStartElement("res", Tags.DIDL);
            w.WriteAttributeString("protocolInfo", ProtocolInfo == null ? "http-get:*:*:*" : ProtocolInfo.ToString());
            if (ImportUri != null) w.WriteAttributeString("importUri", ImportUri);
            if (HasSize) w.WriteAttributeString("size", Size.m_Value.ToString(CultureInfo.InvariantCulture));
            if (HasDuration) w.WriteAttributeString("duration", FormatDuration(Duration.m_Value));
            if (HasResolution) w.WriteAttributeString("resolution", Resolution.ToString());
            if (HasBitrate) w.WriteAttributeString("bitrate", Bitrate.m_Value.ToString(CultureInfo.InvariantCulture));
            if (HasSampleFrequency) w.WriteAttributeString("sampleFrequency", SampleFrequency.m_Value.ToString(CultureInfo.InvariantCulture));
            if (HasBitsPerSample) w.WriteAttributeString("bitsPerSample", BitsPerSample.m_Value.ToString(CultureInfo.InvariantCulture));
            if (HasNrAudioChannels) w.WriteAttributeString("nrAudioChannels", nrAudioChannels.m_Value.ToString(CultureInfo.InvariantCulture));
            if (HasColorDepth) w.WriteAttributeString("colorDepth", ColorDepth.m_Value.ToString(CultureInfo.InvariantCulture));
            if (HasProtection) w.WriteAttributeString("protection", Protection);
            w.WriteString(ContentUri ?? "");
            w.WriteEndElement();
        }

        /// <summary>DIDL-Lite duration, H+:MM:SS.FFF.</summary>
        internal static string FormatDuration(TimeSpan t)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}.{3:000}", (int)t.TotalHours, t.Minutes, t.Seconds, t.Milliseconds);
        }

        internal static bool TryParseDuration(string s, out TimeSpan t)
        {
            t = TimeSpan.Zero;
            string[] p = s.Trim().Split(':');
            int h, m;
            double sec;
            if (p.Length != 3 || !int.TryParse(p[0], out h) || !int.TryParse(p[1], out m)
                || !double.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out sec)) return false;
            t = new TimeSpan(h, m, 0) + TimeSpan.FromMilliseconds(Math.Round(sec * 1000));
            return true;
        }
    }

    /// <summary>An item or container of a ContentDirectory, with its properties.</summary>
    public abstract partial class MediaObject : IUPnPMedia
    {
        public string ID { get; set; }
        public string ParentID { get; set; }
        public string Title { get; set; }
        public string Creator { get; set; }
        public bool IsRestricted { get; set; }
        public MediaClass Class { get; set; }
        public abstract bool IsContainer { get; }
        public IMediaProperties Properties { get { return _Properties; } }
        internal readonly MediaProperties _Properties = new MediaProperties();

        public string ToDidl() { return ToDidl(false, true); }

        /// <summary>The object as a DIDL-Lite document; with withChildren a container also writes its
        /// children, withResources writes the res elements of items.</summary>
        public string ToDidl(bool withChildren, bool withResources)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter w = XmlWriter.Create(sb, settings))
            {
                w.WriteStartElement("DIDL-Lite", Tags.DIDL);
                w.WriteAttributeString("xmlns", "dc", null, Tags.DC);
                w.WriteAttributeString("xmlns", "upnp", null, Tags.UPNP);
                w.WriteAttributeString("xmlns", "dlna", null, Tags.DLNA);
                WriteDidl(w, withChildren, withResources);
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        internal virtual void WriteDidl(XmlWriter w, bool withChildren, bool withResources)
        {
            w.WriteStartElement(IsContainer ? "container" : "item", Tags.DIDL);
            w.WriteAttributeString("id", ID ?? "");
            w.WriteAttributeString("parentID", ParentID ?? "-1");
            w.WriteAttributeString("restricted", IsRestricted ? "1" : "0");
            WriteAttributes(w);
            w.WriteElementString("dc", "title", Tags.DC, Title ?? "");
            if (Creator != null) w.WriteElementString("dc", "creator", Tags.DC, Creator);
            w.WriteElementString("upnp", "class", Tags.UPNP, Class.FullClassName);
            foreach (string key in _Properties.PropertyNames)
            {
                if (key.StartsWith("@") || key == "dc:creator") continue;
                int colon = key.IndexOf(':');
                string prefix = colon < 0 ? null : key.Substring(0, colon);
                string ns;
                if (prefix == null || !Tags.Namespaces.TryGetValue(prefix, out ns)) continue;
                foreach (object val in _Properties[key])
                {
                    w.WriteStartElement(prefix, key.Substring(colon + 1), ns);
                    PersonWithRole person = val as PersonWithRole;
                    if (person != null && person.Role != null) w.WriteAttributeString("role", person.Role);
                    w.WriteString(val.ToString());
                    w.WriteEndElement();
                }
            }
            WriteContent(w, withChildren, withResources);
            w.WriteEndElement();
        }

        internal virtual void WriteAttributes(XmlWriter w) { }
        internal virtual void WriteContent(XmlWriter w, bool withChildren, bool withResources) { }
    }

    public partial class MediaItem : MediaObject
    {
        private readonly List<IMediaResource> _Resources = new List<IMediaResource>();
        public string RefID { get; set; }
        public override bool IsContainer { get { return false; } }
        public IMediaResource[] Resources { get { return _Resources.ToArray(); } }
        public void AddResource(IMediaResource r) { _Resources.Add(r); }

        internal override void WriteAttributes(XmlWriter w)
        {
            if (!string.IsNullOrEmpty(RefID)) w.WriteAttributeString("refID", RefID);
        }

        internal override void WriteContent(XmlWriter w, bool withChildren, bool withResources)
        {
            if (!withResources) return;
            foreach (IMediaResource r in _Resources) ((MediaResource)r).WriteDidl(w);
        }
    }

    public partial class MediaContainer : MediaObject
    {
        internal readonly List<MediaObject> _Children = new List<MediaObject>();
        public bool IsSearchable { get; set; }
        public override bool IsContainer { get { return true; } }

        internal override void WriteAttributes(XmlWriter w)
        {
            IList cc = Properties[Tags.GetInstance()[_ATTRIB.childCount]];
            if (cc != null && cc.Count > 0) w.WriteAttributeString("childCount", cc[0].ToString());
            w.WriteAttributeString("searchable", IsSearchable ? "1" : "0");
        }

        internal override void WriteContent(XmlWriter w, bool withChildren, bool withResources)
        {
            if (!withChildren) return;
            foreach (MediaObject child in _Children) child.WriteDidl(w, withChildren, withResources);
        }
    }

    /// <summary>
    /// Builds media objects from DIDL-Lite. Each element of the document becomes a new object made by
    /// the given factories, so the control point gets its own object types.
    /// </summary>
    internal static partial class DidlParser
    {
        internal static List<IUPnPMedia> Parse(string didl, Func<MediaItem> newItem, Func<MediaContainer> newContainer)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(didl);
            List<IUPnPMedia> list = new List<IUPnPMedia>();
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e == null) continue;
                if (e.LocalName == "item") list.Add(ReadObject(e, newItem(), newItem, newContainer));
                else if (e.LocalName == "container") list.Add(ReadObject(e, newContainer(), newItem, newContainer));
            }
            return list;
        }

        private static MediaObject ReadObject(XmlElement e, MediaObject obj, Func<MediaItem> newItem, Func<MediaContainer> newContainer)
        {
            Tags T = Tags.GetInstance();
            obj.ID = e.GetAttribute("id");
            obj.ParentID = e.GetAttribute("parentID");
            obj.IsRestricted = IsTrue(e.GetAttribute("restricted"));
            obj.Class = new MediaClass(obj.IsContainer ? "object.container" : "object.item");
            MediaItem item = obj as MediaItem;
            MediaContainer container = obj as MediaContainer;
            if (item != null && e.HasAttribute("refID")) item.RefID = e.GetAttribute("refID");
            if (container != null)
            {
                container.IsSearchable = IsTrue(e.GetAttribute("searchable"));
                if (e.HasAttribute("childCount")) obj._Properties.AddVal(T[_ATTRIB.childCount], e.GetAttribute("childCount"));
            }
            foreach (XmlNode n in e.ChildNodes)
            {
                XmlElement c = n as XmlElement;
                if (c == null) continue;
                string key = Tags.KeyOf(c);
                string text = c.InnerText.Trim();
                if (key == "dc:title") obj.Title = text;
                else if (key == "upnp:class") obj.Class = new MediaClass(text);
                else if (c.LocalName == "res" && c.NamespaceURI == Tags.DIDL) { if (item != null) item.AddResource(new MediaResource(c)); }
                else if (c.LocalName == "item" && container != null) container._Children.Add(ReadObject(c, newItem(), newItem, newContainer));
                else if (c.LocalName == "container" && container != null) container._Children.Add(ReadObject(c, newContainer(), newItem, newContainer));
                else
                {
                    if (key == "dc:creator") obj.Creator = text;
                    object val = ReadValue(key, c, text);
                    if (val != null) obj._Properties.AddVal(key, val);
                }
            }
            return obj;
        }

        /// <summary>The typed value of a property; null when the text doesn't fit the property's type.</summary>
        private static object ReadValue(string key, XmlElement c, string text)
        {
            Tags T = Tags.GetInstance();
            int i;
            uint u;
            DateTime d;
            Uri uri;
            if (key == T[CommonPropertyNames.albumArtURI])
                return Uri.TryCreate(text, UriKind.Absolute, out uri) ? new PropertyUri(uri) : null;
            if (key == T[CommonPropertyNames.originalTrackNumber] || key == T[CommonPropertyNames.channelNr])
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? new PropertyInt(i) : null;
            if (key == T[CommonPropertyNames.videoComponentType] || key == T[CommonPropertyNames.audioComponentType])
                return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out u) ? new PropertyUInt(u) : null;
            if (key == T[CommonPropertyNames.scheduledStartTime] || key == T[CommonPropertyNames.scheduledEndTime])
                return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d) ? new PropertyDateTime(d) : null;
            if (key == T[CommonPropertyNames.dataProgramInfo] || key == T[CommonPropertyNames.multiViewInfo]
                || key == T[CommonPropertyNames.captionInfo] || key == T[CommonPropertyNames.multiESInfo]
                || key == T[CommonPropertyNames.caProgramInfo])
                return new PropertyBool(IsTrue(text));
            if (key == T[CommonPropertyNames.artist])
                return new PersonWithRole { Name = text, Role = c.HasAttribute("role") ? c.GetAttribute("role") : null };
            return new PropertyString(text);
        }

        internal static bool IsTrue(string s)
        {
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Builds media items from plain field holders.</summary>
    public static partial class MediaBuilder
    {
        public static partial class StandardMediaClasses
        {
            public static readonly MediaClass Item = new MediaClass("object.item");
            public static readonly MediaClass ImageItem = new MediaClass("object.item.imageItem");
            public static readonly MediaClass MusicTrack = new MediaClass("object.item.audioItem.musicTrack");
            public static readonly MediaClass VideoItem = new MediaClass("object.item.videoItem");
        }

        public partial class item
        {
            public string ID;
            public bool IdIsValid;
            public bool IsRestricted;
            public string title;
            public string creator;
            public string description;
            public string longDescription;
            public _DateTime date;
            public string[] genre;
            public string[] album;
            public PersonWithRole[] artist;
            internal virtual MediaClass Class { get { return StandardMediaClasses.Item; } }
        }

        public partial class imageItem : item { internal override MediaClass Class { get { return StandardMediaClasses.ImageItem; } } }
        public partial class musicTrack : item { internal override MediaClass Class { get { return StandardMediaClasses.MusicTrack; } } }
        public partial class videoItem : item { internal override MediaClass Class { get { return StandardMediaClasses.VideoItem; } } }

        public static MediaItem CreateItem(item i)
        {
            Tags T = Tags.GetInstance();
            MediaItem m = new MediaItem();
            m.ID = i.IdIsValid ? i.ID : Guid.NewGuid().ToString();
            m.Title = i.title;
            m.Creator = i.creator;
            m.IsRestricted = i.IsRestricted;
            m.Class = i.Class;
            if (i.description != null) m._Properties.AddVal(T[CommonPropertyNames.description], new PropertyString(i.description));
            if (i.longDescription != null) m._Properties.AddVal(T[CommonPropertyNames.longDescription], new PropertyString(i.longDescription));
            if (i.date.IsValid) m._Properties.AddVal(T[CommonPropertyNames.date], new PropertyString(i.date.m_Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            foreach (string g in i.genre ?? new string[0]) m._Properties.AddVal(T[CommonPropertyNames.genre], new PropertyString(g));
            foreach (string a in i.album ?? new string[0]) m._Properties.AddVal(T[CommonPropertyNames.album], new PropertyString(a));
            foreach (PersonWithRole p in i.artist ?? new PersonWithRole[0]) m._Properties.AddVal(T[CommonPropertyNames.artist], p);
            return m;
        }
    }

    /// <summary>Builds media resources from plain field holders.</summary>
    public static partial class ResourceBuilder
    {
        public partial class res
        {
            public string contentUri;
            public ProtocolInfoString protocolInfo;
            public _ULong size;
            public _TimeSpan duration;
            public _UInt bitrate;
            public ImageDimensions resolution;
        }

        public partial class ImageItem : res { }
        public partial class MusicTrack : res { }
        public partial class Movie : res { }

        public static IMediaResource CreateResource(res r)
        {
            MediaResource m = new MediaResource(r.contentUri, r.protocolInfo);
            m.Size = r.size;
            m.Duration = r.duration;
            m.Bitrate = r.bitrate;
            m.Resolution = r.resolution;
            return m;
        }
    }

    /// <summary>File name extensions (with the dot) of the media MIME types; ".bin" for others.</summary>
    public static partial class MimeTypes
    {
        private static readonly Dictionary<string, string> _Table = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "image/jpeg", ".jpg" }, { "image/png", ".png" }, { "image/gif", ".gif" }, { "image/bmp", ".bmp" },
            { "image/tiff", ".tif" }, { "audio/mpeg", ".mp3" }, { "audio/mp3", ".mp3" }, { "audio/x-ms-wma", ".wma" },
            { "audio/wav", ".wav" }, { "audio/x-wav", ".wav" }, { "audio/L16", ".pcm" }, { "audio/lpcm", ".lpcm" },
            { "audio/mp4", ".m4a" }, { "audio/x-m4a", ".m4a" }, { "audio/aac", ".aac" }, { "audio/vnd.dlna.adts", ".adts" },
            { "audio/flac", ".flac" }, { "audio/ogg", ".ogg" }, { "video/mpeg", ".mpg" }, { "video/mp4", ".mp4" },
            { "video/vnd.dlna.mpeg-tts", ".ts" }, { "video/MP2T", ".ts" }, { "video/x-ms-wmv", ".wmv" },
            { "video/x-ms-asf", ".asf" }, { "video/avi", ".avi" }, { "video/x-msvideo", ".avi" }, { "video/quicktime", ".mov" },
            { "video/3gpp", ".3gp" }, { "video/x-matroska", ".mkv" }, { "text/plain", ".txt" }, { "application/pdf", ".pdf" },
        };

        public static string MimeToExtension(string mime)
        {
            if (string.IsNullOrEmpty(mime)) return ".bin";
            string ext;
            string bare = mime.Split(';')[0].Trim();
            return _Table.TryGetValue(bare, out ext) ? ext : ".bin";
        }
    }
}
