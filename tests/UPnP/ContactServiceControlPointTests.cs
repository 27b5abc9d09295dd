using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using Xunit;

namespace InfoBoard.Tests.UPnP
{
    /// <summary>
    /// 009's contact-service control point (CpX_SM_ContactService) over a device built by UPnPDeviceFactory from the
    /// description of a small responder on 127.0.0.1.
    /// </summary>
    public class ContactServiceControlPointTests
    {
        /// <summary>Serves a device description, the contact service's SCPD and its control URL, whose reply the test sets.</summary>
        internal sealed class DeviceResponder : IDisposable
        {
            private readonly HttpListener Listener = new HttpListener();
            public readonly Uri Description;
            public string SoapAction, SoapBody;
            public int ReplyStatus = 200;
            public string ReplyBody = "";

            public DeviceResponder()
            {
                // Port 0 lets the system pick a free port. The probe is stopped so HttpListener
                // can bind that port itself.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // HttpListener prefixes must end in "/".
                Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                Listener.Start();
                Description = new Uri("http://127.0.0.1:" + port + "/desc.xml");
                // Requests are served in the background, so the factory's first request is
                // answered once the constructor returns.
                Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (Listener.IsListening)
                {
                    HttpListenerContext c;
                    // Dispose closes the listener, which makes GetContextAsync throw; that ends
                    // the loop.
                    try { c = await Listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    string body = "";
                    int status = 200;
                    switch (c.Request.Url.AbsolutePath)
                    {
                        case "/desc.xml":
                            // One contact service and a ContentDirectory service. UDN and
                            // X_ProductCap are read back at 241 and 242.
                            body = "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device>"
                                + "<deviceType>urn:schemas-upnp-org:device:MediaServer:1</deviceType><friendlyName>Phone</friendlyName>"
                                + "<UDN>uuid:1234</UDN><X_ProductCap xmlns=\"http://www.gallaria.co.jp/pConnect\">ProtocolVersion=1.0</X_ProductCap>"
                                + "<serviceList><service><serviceType>urn:schemas-upnp-org:service:X_SM_ContactService:1</serviceType>"
                                + "<serviceId>urn:upnp-org:serviceId:X_SM_ContactService</serviceId><SCPDURL>/contact.xml</SCPDURL>"
                                + "<controlURL>/control</controlURL><eventSubURL>/event</eventSubURL></service>"
                                + "<service><serviceType>urn:schemas-upnp-org:service:ContentDirectory:1</serviceType><serviceId>urn:upnp-org:serviceId:ContentDirectory</serviceId>"
                                + "<SCPDURL>/cds.xml</SCPDURL><controlURL>/cds</controlURL><eventSubURL>/cds-event</eventSubURL></service></serviceList></device></root>";
                            break;
                        case "/cds.xml":
                            // An empty but well-formed SCPD; only the contact service's actions
                            // are exercised.
                            body = "<?xml version=\"1.0\"?><scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><actionList/><serviceStateTable/></scpd>";
                            break;
                        case "/contact.xml":
                            // Only AddContact and DeleteContact are declared, so
                            // HasAction_DeleteContacts is false at 248.
                            body = "<?xml version=\"1.0\"?><scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><actionList>"
                                + Action("AddContact", "in,Contact,A_ARG_TYPE_Contact", "out,Result,A_ARG_TYPE_Result", "out,NumberReturned,A_ARG_TYPE_Count",
                                    "out,TotalMatches,A_ARG_TYPE_Count", "out,Position,A_ARG_TYPE_Index")
                                + Action("DeleteContact", "in,ContactLookupKey,A_ARG_TYPE_ContactLookupKey", "out,Result,A_ARG_TYPE_Result")
                                + "</actionList><serviceStateTable>" + Variable("A_ARG_TYPE_Contact", "string") + Variable("A_ARG_TYPE_Result", "string")
                                + Variable("A_ARG_TYPE_Count", "ui4") + Variable("A_ARG_TYPE_Index", "ui4") + Variable("A_ARG_TYPE_ContactLookupKey", "string")
                                + "</serviceStateTable></scpd>";
                            break;
                        case "/control":
                            // Records what the control point sent. The reply comes from
                            // ReplyStatus and ReplyBody, which a test sets before it calls.
                            SoapAction = c.Request.Headers["SOAPACTION"];
                            using (StreamReader r = new StreamReader(c.Request.InputStream)) SoapBody = r.ReadToEnd();
                            status = ReplyStatus;
                            body = ReplyBody;
                            break;
                        default:
                            // Anything else, such as the event URLs, gets 404 with an empty body.
                            status = 404;
                            break;
                    }
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    c.Response.StatusCode = status;
                    c.Response.ContentType = "text/xml; charset=\"utf-8\"";
                    c.Response.ContentLength64 = data.Length;
                    c.Response.OutputStream.Write(data, 0, data.Length);
                    c.Response.Close();
                }
            }

            private static string Action(string name, params string[] arguments)
            {
                StringBuilder sb = new StringBuilder("<action><name>" + name + "</name><argumentList>");
                foreach (string a in arguments)
                {
                    // Each argument is "direction,name,relatedStateVariable". The XML wants the
                    // name first, hence p[1] before p[0].
                    string[] p = a.Split(',');
                    sb.Append("<argument><name>" + p[1] + "</name><direction>" + p[0] + "</direction><relatedStateVariable>" + p[2] + "</relatedStateVariable></argument>");
                }
                return sb.Append("</argumentList></action>").ToString();
            }

            private static string Variable(string name, string type)
            {
                return "<stateVariable sendEvents=\"no\"><name>" + name + "</name><dataType>" + type + "</dataType></stateVariable>";
            }

            public static string Envelope(string body)
            {
                // A SOAP 1.1 envelope, the form UPnP control uses for replies and faults.
                return "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>";
            }

            public void Dispose()
            {
                Listener.Close();
            }
        }

        private static UPnPDevice CreateDevice(Uri description)
        {
            TaskCompletionSource<UPnPDevice> result = new TaskCompletionSource<UPnPDevice>();
            UPnPDeviceFactory factory = new UPnPDeviceFactory();
            // TrySet, so an event that arrives after the first outcome does not throw.
            factory.OnDevice += (sender, device, url) => result.TrySetResult(device);
            factory.OnFailed += (sender, url, e, urn) => result.TrySetException(e);
            factory.CreateDevice(description, 1800, null, null);
            // Waits at most 10 seconds, so a device that never appears fails the test instead of
            // hanging it.
            Assert.True(result.Task.Wait(10000), "no device");
            return result.Task.Result;
        }

        private static CpX_SM_ContactService ControlPoint(DeviceResponder responder)
        {
            // The description lists exactly one contact service, so index 0 is it.
            return new CpX_SM_ContactService(CreateDevice(responder.Description).GetServices(CpX_SM_ContactService.SERVICE_NAME)[0]);
        }

        [Fact]
        public void DeviceFromTheFactoryExposesItsServicesToTheControlPoint()
        {
            using (DeviceResponder responder = new DeviceResponder())
            {
                UPnPDevice device = CreateDevice(responder.Description);
                Assert.Equal("Phone", device.FriendlyName);
                Assert.Equal("1234", device.UniqueDeviceName);
                Assert.Equal("ProtocolVersion=1.0", device.GetCustomFieldFromDescription("X_ProductCap", "http://www.gallaria.co.jp/pConnect"));
                // A service type not in the description gives an empty list, not null.
                Assert.Empty(device.GetServices("urn:schemas-upnp-org:service:X_SM_SMSService:"));

                CpX_SM_ContactService contacts = new CpX_SM_ContactService(device.GetServices(CpX_SM_ContactService.SERVICE_NAME)[0]);
                Assert.Equal(1.0, contacts.VERSION);
                Assert.True(contacts.HasAction_AddContact);
                Assert.False(contacts.HasAction_DeleteContacts);
            }
        }

        [Fact]
        public void AddContactReachesTheDeviceAndItsReplyComesBackInTheCallback()
        {
            using (DeviceResponder responder = new DeviceResponder())
            {
                CpX_SM_ContactService contacts = ControlPoint(responder);
                // Result is escaped once in the reply and must come back unescaped, as "<ok/>".
                responder.ReplyBody = DeviceResponder.Envelope("<u:AddContactResponse xmlns:u=\"urn:schemas-upnp-org:service:X_SM_ContactService:1\">"
                    + "<Result>&lt;ok/&gt;</Result><NumberReturned>1</NumberReturned><TotalMatches>7</TotalMatches><Position>3</Position></u:AddContactResponse>");
                TaskCompletionSource<object[]> reply = new TaskCompletionSource<object[]>();
                // The callback runs on another thread. reply carries its arguments back to the
                // test.
                contacts.AddContact("<contact name=\"A&B\"/>", "tag", (sender, contact, result, returned, total, position, e, tag) =>
                    reply.SetResult(new object[] { contact, result, returned, total, position, e, tag }));

                Assert.True(reply.Task.Wait(10000), "no reply");
                Assert.Equal("\"urn:schemas-upnp-org:service:X_SM_ContactService:1#AddContact\"", responder.SoapAction);
                // The contact XML travels as text, so its & ends up as &amp; inside the escaped
                // string. Quotes may or may not be escaped, hence the Replace.
                Assert.Contains("<Contact>&lt;contact name=\"A&amp;B\"/&gt;</Contact>", responder.SoapBody.Replace("&quot;", "\""));
                // Out arguments are never sent to the device.
                Assert.DoesNotContain("<Result>", responder.SoapBody);
                // ui4 values come back as uint (1u, 7u, 3u). The tag given to AddContact is handed
                // back unchanged, and the error is null on success.
                Assert.Equal(new object[] { "<contact name=\"A&B\"/>", "<ok/>", 1u, 7u, 3u, null, "tag" }, reply.Task.Result);
            }
        }

        [Fact]
        public void SoapFaultComesBackAsTheExceptionWithTheDevicesCode()
        {
            using (DeviceResponder responder = new DeviceResponder())
            {
                CpX_SM_ContactService contacts = ControlPoint(responder);
                // A UPnP action error arrives as HTTP 500 with a SOAP fault. Its code and
                // description are in the UPnPError detail.
                responder.ReplyStatus = 500;
                responder.ReplyBody = DeviceResponder.Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail>"
                    + "<UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\"><errorCode>701</errorCode><errorDescription>No such contact</errorDescription></UPnPError>"
                    + "</detail></s:Fault>");
                TaskCompletionSource<UPnPInvokeException> reply = new TaskCompletionSource<UPnPInvokeException>();
                contacts.DeleteContact("key-9", null, (sender, key, result, e, tag) => reply.SetResult(e));

                Assert.True(reply.Task.Wait(10000), "no reply");
                Assert.Equal(701, reply.Task.Result.UPNP.ErrorCode);
                Assert.Equal("No such contact", reply.Task.Result.UPNP.ErrorDescription);
            }
        }

        [Fact]
        public void DeviceThatIsGoneGivesAnExceptionWithoutUPnPError()
        {
            CpX_SM_ContactService contacts;
            using (DeviceResponder responder = new DeviceResponder())
                contacts = ControlPoint(responder);
            TaskCompletionSource<UPnPInvokeException> reply = new TaskCompletionSource<UPnPInvokeException>();
            contacts.DeleteContact("key-9", null, (sender, key, result, e, tag) => reply.SetResult(e));

            Assert.True(reply.Task.Wait(10000), "no reply");
            Assert.NotNull(reply.Task.Result);
            // There is no fault body to read, so the exception carries no UPnPError.
            Assert.Null(reply.Task.Result.UPNP);
        }
    }
}
