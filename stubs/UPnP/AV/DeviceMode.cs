// Part of the small replacement of the UPnP stack's AV part (see README, stubs): the device mode of UPnPDevice
// and UPnPService that the PC-as-renderer needs. A root device built in code serves its description and the
// service descriptions over HTTP, runs the SOAP actions it is sent, keeps GENA subscriptions and sends their
// NOTIFY events, and announces itself by SSDP (alive, byebye, answers to M-SEARCH).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using OpenSource.Utilities;

namespace OpenSource.UPnP
{
    /// <summary>An object that carries a UPnPService, such as the device-side AV services.</summary>
    public partial interface IUPnPService
    {
        UPnPService GetUPnPService();
    }

    /// <summary>One invocation of a device-side action: its in-arguments as text, its out-arguments to fill.</summary>
    public sealed partial class DvActionCall
    {
        public readonly string Action;
        public readonly IDictionary<string, string> In;
        public readonly IDictionary<string, object> Out = new Dictionary<string, object>();
        public readonly HTTPSession Session;

        public DvActionCall(string action, IDictionary<string, string> inArgs, HTTPSession session)
        {
            Action = action;
            In = inArgs;
            Session = session;
        }

        public string Str(string name)
        {
            string v;
            return In.TryGetValue(name, out v) && v != null ? v : "";
        }

        /// <summary>An unsigned in-argument; a malformed value is UPnP error 402 (invalid args).</summary>
        public uint UInt(string name)
        {
            uint u;
            if (!uint.TryParse(Str(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out u)) throw new UPnPCustomException(402, "Invalid Args");
            return u;
        }
    }

    public partial class UPnPStateVariable
    {
        /// <summary>The values a string variable may take (null: any).</summary>
        public string[] AllowedStringValues;
        public object Minimum;
        public object Maximum;
        public object Step;

        public void SetRange(object min, object max, object step)
        {
            Minimum = min;
            Maximum = max;
            Step = step;
        }

        /// <summary>True when the value lies in the range SetRange gave (or no range was given).</summary>
        public bool InRange(object value)
        {
            double v = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return (Minimum == null || v >= Convert.ToDouble(Minimum, CultureInfo.InvariantCulture))
                && (Maximum == null || v <= Convert.ToDouble(Maximum, CultureInfo.InvariantCulture));
        }

        internal void WriteSCPD(XmlWriter w)
        {
            w.WriteStartElement("stateVariable");
            w.WriteAttributeString("sendEvents", SendEvent ? "yes" : "no");
            w.WriteElementString("name", Name);
            w.WriteElementString("dataType", ValueType);
            if (AllowedStringValues != null)
            {
                w.WriteStartElement("allowedValueList");
                foreach (string a in AllowedStringValues) w.WriteElementString("allowedValue", a);
                w.WriteEndElement();
            }
            if (Minimum != null || Maximum != null)
            {
                w.WriteStartElement("allowedValueRange");
                if (Minimum != null) w.WriteElementString("minimum", UPnPService.SerializeObjectInstance(Minimum));
                if (Maximum != null) w.WriteElementString("maximum", UPnPService.SerializeObjectInstance(Maximum));
                if (Step != null) w.WriteElementString("step", UPnPService.SerializeObjectInstance(Step));
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
    }

    public partial class UPnPService
    {
        public delegate void UPnPBuildInitEventHandler(UPnPService sender, string prefix, string ns, XmlWriter XMLDoc);
        /// <summary>Writes the property set of the first event a new subscriber gets; without a handler it carries every evented variable.</summary>
        public event UPnPBuildInitEventHandler OnUPnPBuildInitEvent;

        /// <summary>Runs the actions of a device-side service; throws UPnPCustomException for a UPnP error.</summary>
        internal Action<DvActionCall> ActionHandler;

        private const string EventNamespace = "urn:schemas-upnp-org:event-1-0";
        private readonly List<Subscriber> Subscribers = new List<Subscriber>();

        private sealed class Subscriber
        {
            public string SID;
            public string[] Callbacks;
            public DateTime Expires;
            public uint Seq;
        }

        /// <summary>Withdraws an action: the device no longer describes nor runs it.</summary>
        public void RemoveAction(string name)
        {
            TableLock.StartWrite();
            try { Actions.RemoveAll(a => a.Name == name); }
            finally { TableLock.EndWrite(); }
        }

        internal UPnPAction[] GetActions()
        {
            TableLock.StartRead();
            try { return Actions.ToArray(); }
            finally { TableLock.EndRead(); }
        }

        internal UPnPStateVariable[] GetStateVariables()
        {
            TableLock.StartRead();
            try { return StateVariables.ToArray(); }
            finally { TableLock.EndRead(); }
        }

        /// <summary>The service type's name, e.g. "AVTransport"; the device serves the service under "/AVTransport/...".</summary>
        internal string TypeName
        {
            get { string[] p = ServiceURN.Split(':'); return p.Length > 3 ? p[3] : ServiceURN; }
        }

        internal string DevicePath { get { return "/" + TypeName; } }

        internal string BuildSCPD()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Encoding = Encoding.UTF8 }))
            {
                w.WriteStartElement("scpd", "urn:schemas-upnp-org:service-1-0");
                w.WriteStartElement("specVersion");
                w.WriteElementString("major", "1");
                w.WriteElementString("minor", "0");
                w.WriteEndElement();
                w.WriteStartElement("actionList");
                foreach (UPnPAction a in GetActions())
                {
                    w.WriteStartElement("action");
                    w.WriteElementString("name", a.Name);
                    w.WriteStartElement("argumentList");
                    foreach (UPnPArgument arg in a.ArgumentList)
                    {
                        w.WriteStartElement("argument");
                        w.WriteElementString("name", arg.Name);
                        w.WriteElementString("direction", arg.Direction);
                        w.WriteElementString("relatedStateVariable", arg.RelatedStateVar);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteStartElement("serviceStateTable");
                foreach (UPnPStateVariable v in GetStateVariables()) v.WriteSCPD(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\"");
        }

        /// <summary>Runs a SOAP control request; the reply is the action's response or a UPnP fault.</summary>
        internal HTTPMessage HandleControl(HTTPMessage request, HTTPSession session, UPnPDevice device)
        {
            string action = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(request.StringBuffer);
                XmlElement body = FirstElement(doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0]);
                if (body == null) return Fault(401, "Invalid Action");
                action = body.LocalName;
                UPnPAction declared = GetAction(action);
                if (declared == null || ActionHandler == null) return Fault(401, "Invalid Action");
                if (!device.CheckAccessible(this, action, session)) return Fault(606, "Action not authorized");
                Dictionary<string, string> inArgs = new Dictionary<string, string>();
                foreach (XmlNode n in body.ChildNodes)
                    if (n is XmlElement) inArgs[n.LocalName] = n.InnerText;
                DvActionCall call = new DvActionCall(action, inArgs, session);
                ActionHandler(call);

                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body>");
                sb.Append("<u:" + action + "Response xmlns:u=\"" + ServiceURN + "\">");
                foreach (UPnPArgument arg in declared.ArgumentList)
                {
                    if (arg.Direction != "out") continue;
                    object value;
                    call.Out.TryGetValue(arg.Name, out value);
                    sb.Append("<" + arg.Name + ">" + UPnPStringFormatter.EscapeString(SerializeObjectInstance(value)) + "</" + arg.Name + ">");
                }
                sb.Append("</u:" + action + "Response></s:Body></s:Envelope>");
                HTTPMessage reply = XmlReply(sb.ToString());
                reply.AddTag("EXT", "");
                return reply;
            }
            catch (UPnPCustomException e)
            {
                return Fault(e.ErrorCode, e.ErrorDescription);
            }
            catch (XmlException)
            {
                return Fault(401, "Invalid Action");
            }
            catch (Exception e)
            {
                EventLogger.Log(e, "action " + action);
                return Fault(501, "Action Failed");
            }
        }

        internal static HTTPMessage XmlReply(string xml)
        {
            HTTPMessage reply = new HTTPMessage();
            reply.ContentType = UPnPConstants.CONTEXT_TYPE;
            reply.AddTag("Server", UPnPConstants.SERVER);
            reply.StringBuffer = xml;
            return reply;
        }

        private static HTTPMessage Fault(int code, string description)
        {
            HTTPMessage reply = XmlReply("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body><s:Fault>"
                + "<faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail><UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\">"
                + "<errorCode>" + code + "</errorCode><errorDescription>" + UPnPStringFormatter.EscapeString(description) + "</errorDescription>"
                + "</UPnPError></detail></s:Fault></s:Body></s:Envelope>");
            reply.StatusCode = 500;
            reply.StatusData = "Internal Server Error";
            return reply;
        }

        /// <summary>GENA SUBSCRIBE (new or renewal) and UNSUBSCRIBE.</summary>
        internal HTTPMessage HandleSubscription(HTTPMessage request)
        {
            HTTPMessage reply = new HTTPMessage();
            reply.AddTag("Server", UPnPConstants.SERVER);
            string sid = request.GetTag("SID");
            Subscriber sub;
            lock (Subscribers) sub = Subscribers.Find(s => s.SID == sid);
            if (request.Directive == "UNSUBSCRIBE")
            {
                if (sub == null) return Status(reply, 412, "Precondition Failed");
                lock (Subscribers) Subscribers.Remove(sub);
                return reply;
            }
            int timeout;
            string t = request.GetTag("TIMEOUT");
            if (!int.TryParse(t.Substring(t.IndexOf('-') + 1), out timeout) || timeout <= 0) timeout = (int)UPnPConstants.UPNP_SUBSCRIBE_DEFAULT_TIMEOUT;
            bool isNew = sid == "";
            if (isNew)
            {
                if (request.GetTag("NT") != "upnp:event" || request.GetTag("CALLBACK") == "") return Status(reply, 412, "Precondition Failed");
                sub = new Subscriber
                {
                    SID = "uuid:" + Guid.NewGuid(),
                    Callbacks = request.GetTag("CALLBACK").Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries),
                };
                lock (Subscribers) Subscribers.Add(sub);
            }
            else if (sub == null)
            {
                return Status(reply, 412, "Precondition Failed");
            }
            sub.Expires = DateTime.UtcNow.AddSeconds(timeout);
            reply.AddTag("SID", sub.SID);
            reply.AddTag("TIMEOUT", "Second-" + timeout);
            if (isNew) ThreadPool.QueueUserWorkItem(delegate { SendEvent(sub, InitialPropertySet()); });
            return reply;
        }

        private static HTTPMessage Status(HTTPMessage reply, int code, string data)
        {
            reply.StatusCode = code;
            reply.StatusData = data;
            return reply;
        }

        private string InitialPropertySet()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("e", "propertyset", EventNamespace);
                UPnPBuildInitEventHandler h = OnUPnPBuildInitEvent;
                if (h != null)
                {
                    h(this, "e", EventNamespace, w);
                }
                else
                {
                    foreach (UPnPStateVariable v in GetStateVariables())
                        if (v.SendEvent) WriteProperty(w, v);
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void WriteProperty(XmlWriter w, UPnPStateVariable v)
        {
            w.WriteStartElement("e", "property", EventNamespace);
            w.WriteElementString(v.Name, SerializeObjectInstance(v.Value));
            w.WriteEndElement();
        }

        /// <summary>Sends the changed evented variable to every subscriber whose subscription hasn't run out.</summary>
        internal void StateVariableChanged(UPnPStateVariable v)
        {
            Subscriber[] subs;
            lock (Subscribers)
            {
                Subscribers.RemoveAll(s => s.Expires < DateTime.UtcNow);
                subs = Subscribers.ToArray();
            }
            if (subs.Length == 0) return;
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("e", "propertyset", EventNamespace);
                WriteProperty(w, v);
                w.WriteEndElement();
            }
            foreach (Subscriber s in subs) SendEvent(s, sb.ToString());
        }

        internal void ClearSubscribers()
        {
            lock (Subscribers) Subscribers.Clear();
        }

        /// <summary>GENA NOTIFY to the subscriber's first callback URL that takes it.</summary>
        private static void SendEvent(Subscriber sub, string propertySet)
        {
            lock (sub)
            {
                byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + propertySet);
                foreach (string callback in sub.Callbacks)
                {
                    try
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(callback);
                        request.Method = "NOTIFY";
                        request.ContentType = UPnPConstants.CONTEXT_TYPE;
                        request.Headers["NT"] = "upnp:event";
                        request.Headers["NTS"] = "upnp:propchange";
                        request.Headers["SID"] = sub.SID;
                        request.Headers["SEQ"] = sub.Seq.ToString(CultureInfo.InvariantCulture);
                        request.Timeout = 5000;
                        request.ContentLength = body.Length;
                        using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
                        request.GetResponse().Close();
                        break;
                    }
                    catch (Exception e)
                    {
                        EventLogger.Log(e, "NOTIFY " + callback);
                    }
                }
                sub.Seq = sub.Seq == uint.MaxValue ? 1 : sub.Seq + 1;
            }
        }
    }

    public partial class UPnPDevice
    {
        public delegate bool CheckAccessibleHandler(UPnPService Service, string MethodTag, HTTPSession WebSession);
        /// <summary>Asked before each action a controller invokes; false refuses the action (UPnP error 606).</summary>
        public event CheckAccessibleHandler OnCheckAccessible;

        public bool HasPresentation;
        /// <summary>The device type of a device served by this host, e.g. "urn:schemas-upnp-org:device:MediaRenderer:1".</summary>
        private string DeviceURN = "";
        private double SpecVersion = 1.0;
        private MiniWebServer DeviceServer;
        private SSDP Announcer;
        private Timer AliveTimer;

        /// <summary>
        /// A root device to be served by this host (StartDevice); expiration is its SSDP max-age in seconds, version the
        /// UPnP version of its description. rootDir would be a folder of further files to serve; this device serves none.
        /// </summary>
        public static UPnPDevice CreateRootDevice(int expiration, double version, string rootDir)
        {
            return new UPnPDevice { ExpirationTimeout = expiration, SpecVersion = version };
        }

        /// <summary>The standard device type name, e.g. "MediaRenderer" for urn:schemas-upnp-org:device:MediaRenderer:1.</summary>
        public string StandardDeviceType
        {
            get { string[] p = DeviceURN.Split(':'); return p.Length > 3 ? p[3] : ""; }
            set { DeviceURN = "urn:schemas-upnp-org:device:" + value + ":1"; }
        }

        /// <summary>Adds an element (with its prefix, e.g. "dlna:X_DLNADOC") of another namespace to the description.</summary>
        public void AddCustomFieldInDescription(string FieldName, string FieldValue, string Namespace)
        {
            CustomFields[Namespace + "#" + FieldName] = FieldValue;
        }

        public void AddService(IUPnPService service)
        {
            UPnPService s = service.GetUPnPService();
            s.ParentDevice = this;
            foreach (UPnPStateVariable v in s.GetStateVariables())
                if (v.SendEvent) v.OnModified += (sender, value) => s.StateVariableChanged(sender);
            Services.Add(s);
        }

        internal bool CheckAccessible(UPnPService s, string action, HTTPSession session)
        {
            CheckAccessibleHandler h = OnCheckAccessible;
            return h == null || h(s, action, session);
        }

        private string Udn
        {
            get { return UniqueDeviceName.StartsWith("uuid:") ? UniqueDeviceName : "uuid:" + UniqueDeviceName; }
        }

        /// <summary>Serves the device on the port and announces it on the network.</summary>
        public void StartDevice(int port)
        {
            StopDevice();
            DeviceServer = new MiniWebServer(new IPEndPoint(IPAddress.Any.ToString(), port));
            DeviceServer.OnReceive += DeviceRequestSink;
            Announcer = new SSDP();
            Announcer.OnPacket += SearchSink;
            Announce("ssdp:alive");
            int period = Math.Max(30, ExpirationTimeout / 2) * 1000;
            AliveTimer = new Timer(state => Announce("ssdp:alive"), null, period, period);
        }

        /// <summary>Says byebye and stops serving; StartDevice may start it again.</summary>
        public void StopDevice()
        {
            if (DeviceServer == null) return;
            AliveTimer.Dispose();
            Announce("ssdp:byebye");
            Announcer.Dispose();
            DeviceServer.Dispose();
            foreach (UPnPService s in Services) s.ClearSubscribers();
            DeviceServer = null;
            Announcer = null;
        }

        private string Location(string localAddress)
        {
            return "http://" + localAddress + ":" + DeviceServer.LocalIPEndPoint.Port + "/description.xml";
        }

        /// <summary>The notification types of the device: root device, UDN, device type, each service type.</summary>
        private List<KeyValuePair<string, string>> Targets()
        {
            List<KeyValuePair<string, string>> t = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("upnp:rootdevice", Udn + "::upnp:rootdevice"),
                new KeyValuePair<string, string>(Udn, Udn),
                new KeyValuePair<string, string>(DeviceURN, Udn + "::" + DeviceURN),
            };
            foreach (UPnPService s in Services) t.Add(new KeyValuePair<string, string>(s.ServiceURN, Udn + "::" + s.ServiceURN));
            return t;
        }

        /// <summary>Sends a NOTIFY of every target from each IPv4 address of this host.</summary>
        private void Announce(string nts)
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus != OperationalStatus.Up) continue;
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ua.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    try
                    {
                        using (UdpClient udp = new UdpClient(new System.Net.IPEndPoint(ua.Address, 0)))
                        {
                            foreach (KeyValuePair<string, string> t in Targets())
                            {
                                string packet = "NOTIFY * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nCACHE-CONTROL: max-age=" + ExpirationTimeout
                                    + "\r\nLOCATION: " + Location(ua.Address.ToString()) + "\r\nNT: " + t.Key + "\r\nNTS: " + nts
                                    + "\r\nSERVER: " + UPnPConstants.SERVER + "\r\nUSN: " + t.Value + "\r\n\r\n";
                                byte[] data = Encoding.UTF8.GetBytes(packet);
                                udp.Send(data, data.Length, SSDP.MulticastEndPoint);
                            }
                        }
                    }
                    catch (SocketException e)
                    {
                        EventLogger.Log(e, "SSDP " + nts + " from " + ua.Address);
                    }
                }
            }
        }

        /// <summary>Answers an M-SEARCH for ssdp:all or one of the device's targets.</summary>
        private void SearchSink(SSDP sender, HTTPMessage packet, System.Net.IPEndPoint source)
        {
            if (packet.Directive != "M-SEARCH" || DeviceServer == null) return;
            string st = packet.GetTag("ST");
            try
            {
                string local = LocalAddressTowards(new Uri("http://" + source.Address + ":" + source.Port)).ToString();
                using (UdpClient udp = new UdpClient())
                {
                    foreach (KeyValuePair<string, string> t in Targets())
                    {
                        if (st != "ssdp:all" && st != t.Key) continue;
                        string reply = "HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=" + ExpirationTimeout + "\r\nDATE: " + DateTime.UtcNow.ToString("r")
                            + "\r\nEXT:\r\nLOCATION: " + Location(local) + "\r\nSERVER: " + UPnPConstants.SERVER + "\r\nST: " + t.Key
                            + "\r\nUSN: " + t.Value + "\r\n\r\n";
                        byte[] data = Encoding.UTF8.GetBytes(reply);
                        udp.Send(data, data.Length, source);
                    }
                }
            }
            catch (SocketException e)
            {
                EventLogger.Log(e, "M-SEARCH reply");
            }
        }

        private void DeviceRequestSink(HTTPMessage msg, HTTPSession session)
        {
            HTTPMessage reply = null;
            string path = msg.DirectiveObj.Split('?')[0];
            if (msg.Directive == "GET" && path == "/description.xml")
            {
                reply = UPnPService.XmlReply(BuildDescription());
            }
            else
            {
                foreach (UPnPService s in Services)
                {
                    if (path == s.DevicePath + "/scpd.xml" && msg.Directive == "GET") reply = UPnPService.XmlReply(s.BuildSCPD());
                    else if (path == s.DevicePath + "/control" && msg.Directive == "POST") reply = s.HandleControl(msg, session, this);
                    else if (path == s.DevicePath + "/event" && (msg.Directive == "SUBSCRIBE" || msg.Directive == "UNSUBSCRIBE")) reply = s.HandleSubscription(msg);
                    if (reply != null) break;
                }
            }
            if (reply == null)
            {
                reply = new HTTPMessage();
                reply.StatusCode = 404;
                reply.StatusData = "Not Found";
            }
            if (msg.Version == "1.0") reply.AddTag("Connection", "close");
            session.Send(reply);
        }

        private string BuildDescription()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb))
            {
                w.WriteStartElement("root", DeviceNamespace);
                w.WriteStartElement("specVersion");
                w.WriteElementString("major", ((int)SpecVersion).ToString(CultureInfo.InvariantCulture));
                w.WriteElementString("minor", ((int)Math.Round((SpecVersion - (int)SpecVersion) * 10)).ToString(CultureInfo.InvariantCulture));
                w.WriteEndElement();
                w.WriteStartElement("device");
                w.WriteElementString("deviceType", DeviceURN);
                w.WriteElementString("friendlyName", FriendlyName);
                w.WriteElementString("manufacturer", Manufacturer);
                w.WriteElementString("manufacturerURL", ManufacturerURL);
                w.WriteElementString("modelDescription", ModelDescription);
                w.WriteElementString("modelName", ModelName);
                w.WriteElementString("modelNumber", ModelNumber);
                if (ModelURL != null) w.WriteElementString("modelURL", ModelURL.ToString());
                w.WriteElementString("serialNumber", SerialNumber);
                w.WriteElementString("UDN", Udn);
                foreach (KeyValuePair<string, string> f in CustomFields)
                {
                    int hash = f.Key.LastIndexOf('#');
                    string ns = f.Key.Substring(0, hash), name = f.Key.Substring(hash + 1);
                    int colon = name.IndexOf(':');
                    w.WriteElementString(colon < 0 ? null : name.Substring(0, colon), name.Substring(colon + 1), ns, f.Value);
                }
                w.WriteStartElement("serviceList");
                foreach (UPnPService s in Services)
                {
                    w.WriteStartElement("service");
                    w.WriteElementString("serviceType", s.ServiceURN);
                    w.WriteElementString("serviceId", "urn:upnp-org:serviceId:" + s.TypeName);
                    w.WriteElementString("SCPDURL", s.DevicePath + "/scpd.xml");
                    w.WriteElementString("controlURL", s.DevicePath + "/control");
                    w.WriteElementString("eventSubURL", s.DevicePath + "/event");
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                if (HasPresentation) w.WriteElementString("presentationURL", PresentationURL);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\"");
        }
    }
}
