// Part of the small replacement of the UPnP stack (stubs/UPnP), written from 009's callers: a service as a control
// point sees it. Its actions and state variables come from the service description (SCPD); InvokeSync / InvokeAsync
// send SOAP requests to the control URL and convert the out-arguments by the description's data types; a SOAP fault
// becomes a UPnPInvokeException carrying the device's errorCode / errorDescription; Subscribe is GENA (SUBSCRIBE,
// renewal, NOTIFY into the state variables).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using OpenSource.Utilities;

namespace OpenSource.UPnP
{
    public partial class UPnPArgument
    {
        public UPnPArgument(string name, object value)
        {
            Name = name;
            DataValue = value;
        }

        public string Name;
        public object DataValue;
        /// <summary>"in" or "out", as the service description declares the argument.</summary>
        public string Direction = "in";
        public bool IsReturnValue;
        /// <summary>Name of the state variable that gives the argument its data type.</summary>
        public string RelatedStateVar;
    }

    public partial class UPnPAction
    {
        public string Name;
        public readonly List<UPnPArgument> ArgumentList = new List<UPnPArgument>();

        public UPnPArgument GetArg(string name)
        {
            return ArgumentList.Find(a => a.Name == name);
        }
    }

    public partial class UPnPStateVariable
    {
        public delegate void ModifiedHandler(UPnPStateVariable sender, object NewValue);
        /// <summary>Raised when the value changes (on the control point side: by a GENA event).</summary>
        public event ModifiedHandler OnModified;

        public UPnPStateVariable(string name, string valueType, bool sendEvent)
        {
            Name = name;
            ValueType = valueType;
            SendEvent = sendEvent;
        }

        public string Name;
        /// <summary>The UPnP data type (string, ui4, i4, boolean, bin.base64 ...).</summary>
        public string ValueType;
        public bool SendEvent;
        private object _Value;

        public object Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                ModifiedHandler h = OnModified;
                if (h != null) h(this, value);
            }
        }

        public Type GetNetType()
        {
            return UPnPService.GetNetType(ValueType);
        }
    }

    /// <summary>An invocation that failed; UPNP holds the device's fault, and is null on a transport failure.</summary>
    public partial class UPnPInvokeException : Exception
    {
        public UPnPInvokeException(string message, UPnPCustomException upnp = null)
            : base(message, upnp)
        {
            UPNP = upnp;
        }

        public UPnPCustomException UPNP;
    }

    /// <summary>A UPnP error: the errorCode and errorDescription of a SOAP fault.</summary>
    public partial class UPnPCustomException : Exception
    {
        public UPnPCustomException(int code, string description)
            : base(description)
        {
            ErrorCode = code;
            ErrorDescription = description;
        }

        public int ErrorCode { get; private set; }
        public string ErrorDescription { get; private set; }
    }

    public partial class UPnPService
    {
        public delegate void UPnPEventSubscribeHandler(UPnPService sender, bool SubscribeOK);
        public delegate void UPnPServiceInvokeHandler(UPnPService sender, string MethodName, UPnPArgument[] Args, object ReturnValue, object Tag);
        public delegate void UPnPServiceInvokeErrorHandler(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object Tag);

        /// <summary>Raised with the outcome of each Subscribe.</summary>
        public event UPnPEventSubscribeHandler OnSubscribe;

        /// <summary>The service type, e.g. "urn:schemas-upnp-org:service:ContentDirectory:1".</summary>
        public string ServiceURN = "";
        public Uri SCPDURL;
        public Uri ControlURL;
        public Uri EventURL;
        public UPnPDevice ParentDevice;

        private readonly List<UPnPAction> Actions = new List<UPnPAction>();
        private readonly List<UPnPStateVariable> StateVariables = new List<UPnPStateVariable>();
        /// <summary>Guards both lists: many readers (every HasAction / state variable look-up), rare writers.</summary>
        private readonly LockRMWO TableLock = new LockRMWO();

        /// <summary>The version number that ends the service type ("1" of "...:ContentDirectory:1").</summary>
        public string Version
        {
            get { return ServiceURN.Substring(ServiceURN.LastIndexOf(':') + 1); }
        }

        public void AddAction(UPnPAction action)
        {
            TableLock.StartWrite();
            try
            {
                Actions.RemoveAll(a => a.Name == action.Name);
                Actions.Add(action);
            }
            finally { TableLock.EndWrite(); }
        }

        public void AddStateVariable(UPnPStateVariable v)
        {
            TableLock.StartWrite();
            try
            {
                StateVariables.RemoveAll(s => s.Name == v.Name);
                StateVariables.Add(v);
            }
            finally { TableLock.EndWrite(); }
        }

        /// <summary>The action of that name, or null when the service has none.</summary>
        public UPnPAction GetAction(string name)
        {
            TableLock.StartRead();
            try { return Actions.Find(a => a.Name == name); }
            finally { TableLock.EndRead(); }
        }

        public UPnPStateVariable GetStateVariableObject(string name)
        {
            TableLock.StartRead();
            try { return StateVariables.Find(v => v.Name == name); }
            finally { TableLock.EndRead(); }
        }

        /// <summary>The current value of the state variable (null if it has none or doesn't exist).</summary>
        public object GetStateVariable(string name)
        {
            UPnPStateVariable v = GetStateVariableObject(name);
            return v == null ? null : v.Value;
        }

        /// <summary>Reads the actions and state variables of a service description (SCPD).</summary>
        public void ParseSCPD(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlElement sv in doc.GetElementsByTagName("stateVariable"))
            {
                AddStateVariable(new UPnPStateVariable(Child(sv, "name"), Child(sv, "dataType") ?? "string", sv.GetAttribute("sendEvents") != "no"));
            }
            foreach (XmlElement a in doc.GetElementsByTagName("action"))
            {
                UPnPAction action = new UPnPAction { Name = Child(a, "name") };
                foreach (XmlElement arg in a.GetElementsByTagName("argument"))
                {
                    action.ArgumentList.Add(new UPnPArgument(Child(arg, "name"), null)
                    {
                        Direction = (Child(arg, "direction") ?? "in").ToLowerInvariant(),
                        RelatedStateVar = Child(arg, "relatedStateVariable"),
                        IsReturnValue = arg.GetElementsByTagName("retval").Count > 0,
                    });
                }
                AddAction(action);
            }
        }

        internal static string Child(XmlElement e, string name)
        {
            foreach (XmlNode n in e.ChildNodes)
                if (n is XmlElement && n.LocalName == name) return n.InnerText.Trim();
            return null;
        }

        // ---- data types ----

        public static Type GetNetType(string upnpType)
        {
            switch ((upnpType ?? "string").ToLowerInvariant())
            {
                case "ui1": return typeof(byte);
                case "ui2": return typeof(ushort);
                case "ui4": return typeof(uint);
                case "ui8": return typeof(ulong);
                case "i1": return typeof(sbyte);
                case "i2": return typeof(short);
                case "i4": case "int": return typeof(int);
                case "i8": return typeof(long);
                case "r4": case "float": return typeof(float);
                case "r8": case "number": case "fixed.14.4": return typeof(double);
                case "boolean": return typeof(bool);
                case "bin.base64": return typeof(byte[]);
                case "uri": return typeof(Uri);
                case "date": case "datetime": case "datetime.tz": return typeof(DateTime);
                default: return typeof(string);
            }
        }

        /// <summary>Converts the text of a value to type t; a null text gives the type's default ("" for string).</summary>
        public static object CreateObjectInstance(Type t, string val)
        {
            if (val == null)
            {
                if (t == typeof(string)) return "";
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string)) return val;
            if (t == typeof(bool))
            {
                string v = val.Trim().ToLowerInvariant();
                return v == "1" || v == "true" || v == "yes";
            }
            if (t == typeof(byte[])) return Convert.FromBase64String(val.Trim());
            if (t == typeof(Uri)) return new Uri(val.Trim(), UriKind.RelativeOrAbsolute);
            if (t == typeof(DateTime)) return DateTime.Parse(val.Trim(), CultureInfo.InvariantCulture);
            return Convert.ChangeType(val.Trim(), t, CultureInfo.InvariantCulture);
        }

        /// <summary>The text of a value as SOAP and GENA carry it.</summary>
        public static string SerializeObjectInstance(object val)
        {
            if (val == null) return "";
            if (val is bool) return (bool)val ? "1" : "0";
            if (val is byte[]) return Convert.ToBase64String((byte[])val);
            if (val is DateTime) return ((DateTime)val).ToString("s", CultureInfo.InvariantCulture);
            if (val is Uri) return ((Uri)val).OriginalString;
            IFormattable f = val as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : val.ToString();
        }

        // ---- SOAP control ----

        /// <summary>Invokes the action and waits for the reply; out-arguments are written back into args.</summary>
        public object InvokeSync(string MethodName, UPnPArgument[] args)
        {
            return Invoke(MethodName, args);
        }

        /// <summary>Invokes the action on a pool thread; the reply goes to invokeCallback, a failure to errorCallback.</summary>
        public void InvokeAsync(string MethodName, UPnPArgument[] args, object Tag, UPnPServiceInvokeHandler invokeCallback, UPnPServiceInvokeErrorHandler errorCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                object ret;
                try
                {
                    ret = Invoke(MethodName, args);
                }
                catch (UPnPInvokeException e)
                {
                    if (errorCallback != null) errorCallback(this, MethodName, args, e, Tag);
                    return;
                }
                if (invokeCallback != null) invokeCallback(this, MethodName, args, ret, Tag);
            });
        }

        /// <summary>Any failure comes out as a UPnPInvokeException (its UPNP set only for a SOAP fault).</summary>
        private object Invoke(string MethodName, UPnPArgument[] args)
        {
            try
            {
                return SendInvoke(MethodName, args);
            }
            catch (Exception e) when (!(e is UPnPInvokeException))
            {
                throw new UPnPInvokeException(e.Message);
            }
        }

        private object SendInvoke(string MethodName, UPnPArgument[] args)
        {
            UPnPAction action = GetAction(MethodName);
            StringBuilder body = new StringBuilder();
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            body.Append("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body>");
            body.Append("<u:" + MethodName + " xmlns:u=\"" + ServiceURN + "\">");
            foreach (UPnPArgument a in args)
            {
                UPnPArgument declared = action == null ? null : action.GetArg(a.Name);
                if (declared != null && declared.Direction != "in") continue;
                body.Append("<" + a.Name + ">" + UPnPStringFormatter.EscapeString(SerializeObjectInstance(a.DataValue)) + "</" + a.Name + ">");
            }
            body.Append("</u:" + MethodName + "></s:Body></s:Envelope>");

            string reply;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ControlURL);
                request.Method = "POST";
                request.ContentType = UPnPConstants.CONTEXT_TYPE;
                request.UserAgent = UPnPConstants.USER_AGENT;
                request.Headers["SOAPACTION"] = "\"" + ServiceURN + "#" + MethodName + "\"";
                byte[] data = Encoding.UTF8.GetBytes(body.ToString());
                request.ContentLength = data.Length;
                using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
                using (WebResponse response = request.GetResponse())
                    reply = ReadAll(response);
            }
            catch (WebException e) when (e.Response != null)
            {
                using (e.Response) reply = ReadAll(e.Response);
                ThrowFault(reply, e.Message);
                throw new UPnPInvokeException(e.Message);
            }

            ThrowFault(reply, null);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(reply);
            XmlElement result = FirstElement(doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0]);
            if (result == null) throw new XmlException("Bad SOAP response: no response element");

            object ret = null;
            foreach (XmlNode n in result.ChildNodes)
            {
                if (!(n is XmlElement)) continue;
                UPnPArgument declared = action == null ? null : action.GetArg(n.LocalName);
                UPnPStateVariable v = declared == null || declared.RelatedStateVar == null ? null : GetStateVariableObject(declared.RelatedStateVar);
                object value = CreateObjectInstance(v == null ? typeof(string) : v.GetNetType(), n.InnerText);
                foreach (UPnPArgument a in args)
                    if (a.Name == n.LocalName) a.DataValue = value;
                if (declared != null && declared.IsReturnValue) ret = value;
            }
            return ret;
        }

        private static string ReadAll(WebResponse response)
        {
            using (StreamReader r = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return r.ReadToEnd();
        }

        private static XmlElement FirstElement(XmlNode node)
        {
            if (node == null) return null;
            foreach (XmlNode n in node.ChildNodes)
                if (n is XmlElement) return (XmlElement)n;
            return null;
        }

        /// <summary>Throws the UPnPInvokeException of a SOAP fault (with the UPnPError's code and description) if the reply is one.</summary>
        private static void ThrowFault(string reply, string transportMessage)
        {
            XmlDocument doc = new XmlDocument();
            try { doc.LoadXml(reply); }
            catch (XmlException) { return; }
            if (doc.GetElementsByTagName("Fault", "http://schemas.xmlsoap.org/soap/envelope/").Count == 0) return;
            XmlNodeList code = doc.GetElementsByTagName("errorCode", "urn:schemas-upnp-org:control-1-0");
            XmlNodeList description = doc.GetElementsByTagName("errorDescription", "urn:schemas-upnp-org:control-1-0");
            int errorCode;
            if (code.Count == 0 || !int.TryParse(code[0].InnerText.Trim(), out errorCode))
                throw new UPnPInvokeException(transportMessage ?? "SOAP fault without UPnPError");
            UPnPCustomException upnp = new UPnPCustomException(errorCode, description.Count > 0 ? description[0].InnerText.Trim() : "");
            throw new UPnPInvokeException(upnp.ErrorDescription, upnp);
        }

        // ---- GENA eventing (control point side) ----

        private static MiniWebServer EventServer;
        private static readonly Dictionary<string, UPnPService> EventTargets = new Dictionary<string, UPnPService>();
        private static readonly LifeTimeMonitor Renewals = new LifeTimeMonitor();
        private string EventKey;
        private string SID;
        /// <summary>The timeout of the current subscription in seconds; 0 when not subscribed.</summary>
        internal int SubscribedTimeout;

        /// <summary>
        /// Subscribes to the service's events (GENA SUBSCRIBE with a callback on this host); the subscription is
        /// renewed before it runs out. The outcome goes to cb (if any) and to OnSubscribe.
        /// </summary>
        public void Subscribe(int Timeout, UPnPEventSubscribeHandler cb)
        {
            if (Timeout <= 0) Timeout = (int)UPnPConstants.UPNP_SUBSCRIBE_DEFAULT_TIMEOUT;
            ThreadPool.QueueUserWorkItem(delegate
            {
                bool ok = false;
                try
                {
                    SendSubscribe(Timeout);
                    ok = true;
                }
                catch (Exception e)
                {
                    EventLogger.Log(e, "SUBSCRIBE " + EventURL);
                }
                if (cb != null) cb(this, ok);
                UPnPEventSubscribeHandler h = OnSubscribe;
                if (h != null) h(this, ok);
            });
        }

        /// <summary>Ends the subscription (GENA UNSUBSCRIBE).</summary>
        public void UnSubscribe()
        {
            string sid = SID;
            SID = null;
            SubscribedTimeout = 0;
            Renewals.Remove(this);
            if (sid == null) return;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EventURL);
                request.Method = "UNSUBSCRIBE";
                request.Headers["SID"] = sid;
                request.GetResponse().Close();
            }
            catch (WebException e)
            {
                EventLogger.Log(e, "UNSUBSCRIBE " + EventURL);
            }
        }

        private void SendSubscribe(int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EventURL);
            request.Method = "SUBSCRIBE";
            request.UserAgent = UPnPConstants.USER_AGENT;
            if (SID != null)
            {
                request.Headers["SID"] = SID;
            }
            else
            {
                request.Headers["CALLBACK"] = "<" + CallbackURL() + ">";
                request.Headers["NT"] = "upnp:event";
            }
            request.Headers["TIMEOUT"] = "Second-" + timeout;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                SID = response.Headers["SID"];
                int granted;
                string t = response.Headers["TIMEOUT"] ?? "";
                if (!int.TryParse(t.Substring(t.IndexOf('-') + 1), out granted)) granted = timeout;
                SubscribedTimeout = timeout;
                Renewals.Add(this, Math.Max(1, granted * 3 / 4));
            }
        }

        static UPnPService()
        {
            Renewals.OnExpired += (sender, obj) =>
            {
                UPnPService s = (UPnPService)obj;
                try
                {
                    s.SendSubscribe(s.SubscribedTimeout);
                }
                catch (Exception)
                {
                    // The device forgot the subscription: subscribe anew.
                    s.SID = null;
                    s.Subscribe(s.SubscribedTimeout, null);
                }
            };
        }

        /// <summary>The URL on this host (on the interface that reaches the device) where NOTIFY requests arrive.</summary>
        private string CallbackURL()
        {
            lock (EventTargets)
            {
                if (EventServer == null)
                {
                    try { EventServer = new MiniWebServer(new IPEndPoint(IPAddress.Any.ToString(), UPnPConstants.UPNP_CP_DEFAULT_PORT)); }
                    catch (SocketException) { EventServer = new MiniWebServer(new IPEndPoint(IPAddress.Any.ToString(), 0)); }
                    EventServer.OnReceive += EventSink;
                }
                if (EventKey == null)
                {
                    EventKey = Guid.NewGuid().ToString("N");
                    EventTargets[EventKey] = this;
                }
            }
            return "http://" + UPnPDevice.LocalAddressTowards(EventURL) + ":" + EventServer.LocalIPEndPoint.Port + "/" + EventKey;
        }

        private static void EventSink(HTTPMessage msg, HTTPSession session)
        {
            HTTPMessage reply = new HTTPMessage();
            UPnPService s;
            lock (EventTargets) EventTargets.TryGetValue(msg.DirectiveObj.Trim('/'), out s);
            // The initial event may arrive before the SUBSCRIBE response has given the SID.
            if (msg.Directive != "NOTIFY" || s == null || (s.SID != null && msg.GetTag("SID") != s.SID))
            {
                reply.StatusCode = 412;
                reply.StatusData = "Precondition Failed";
            }
            else
            {
                try
                {
                    s.ReadEvent(msg.StringBuffer);
                }
                catch (Exception e)
                {
                    EventLogger.Log(e, "NOTIFY");
                    reply.StatusCode = 400;
                    reply.StatusData = "Bad Request";
                }
            }
            session.Send(reply);
        }

        /// <summary>Sets the state variables named in a GENA property set.</summary>
        private void ReadEvent(string propertySet)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(propertySet);
            foreach (XmlElement p in doc.GetElementsByTagName("property", "urn:schemas-upnp-org:event-1-0"))
            {
                foreach (XmlNode n in p.ChildNodes)
                {
                    if (!(n is XmlElement)) continue;
                    UPnPStateVariable v = GetStateVariableObject(n.LocalName);
                    if (v == null)
                    {
                        v = new UPnPStateVariable(n.LocalName, "string", true);
                        AddStateVariable(v);
                    }
                    v.Value = CreateObjectInstance(v.GetNetType(), n.InnerText);
                }
            }
        }
    }
}
