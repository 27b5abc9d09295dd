/*
 * Checks that DlnaLibraryRT reports a media server announced over SSDP and drops it again on
 * byebye. Announce sends a NOTIFY to the SSDP port on the loopback address, pointing at the
 * description a DeviceResponder serves. The test then waits on two completion sources that the
 * library's observer event completes, one for a join and one for a leave, and checks the reported
 * device's type, attributes and lookups.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using InfoBoard.Tests.UPnP;
using Xunit;

namespace InfoBoard.Tests.Gallaria
{
    /// <summary>
    /// DlnaLibraryRT's discovery as CoreLib's DlnaEngine starts it: a media server that announces itself over SSDP
    /// (here to the SSDP port on 127.0.0.1) is read and reported, and its byebye reports it gone.
    /// </summary>
    public class DlnaLibraryRTTests
    {
        private static void Announce(Uri description, string nts)
        {
            // LOCATION is the responder's description URL and the USN is fixed. nts picks
            // ssdp:alive or ssdp:byebye, so the same packet both announces and withdraws the
            // server.
            string packet = "NOTIFY * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nCACHE-CONTROL: max-age=1800\r\nLOCATION: " + description
                + "\r\nNT: upnp:rootdevice\r\nNTS: " + nts + "\r\nUSN: uuid:1234::upnp:rootdevice\r\n\r\n";
            byte[] data = Encoding.UTF8.GetBytes(packet);
            using (UdpClient udp = new UdpClient())
                udp.Send(data, data.Length, new System.Net.IPEndPoint(IPAddress.Loopback, 1900));
        }

        [Fact]
        public void AnnouncedServerIsReportedAndItsByebyeRemovesIt()
        {
            using (var responder = new ContactServiceControlPointTests.DeviceResponder())
            {
                // TrySetResult completes each source only once, so a repeated join or leave event
                // leaves the first reported device in place.
                var joined = new TaskCompletionSource<IDlnaDeviceRT>();
                var left = new TaskCompletionSource<IDlnaDeviceRT>();
                // The control point's M-SEARCH goes to this machine, not to the SSDP group.
                OpenSource.UPnP.SSDP.MulticastEndPoint = new System.Net.IPEndPoint(IPAddress.Loopback, 1900);
                var library = new DlnaLibraryRT();
                library.OnDlnaDeviceObserverEvent += (device, join) => (join ? joined : left).TrySetResult(device);

                Announce(responder.Description, "ssdp:alive");
                // Wait returns false after ten seconds, so a server that is never reported fails
                // here instead of hanging the run.
                Assert.True(joined.Task.Wait(10000), "not reported");
                Assert.Equal(EnDeviceTypeRT.DHSERVER, joined.Task.Result.GetDeviceType());
                Assert.Equal(new[] { "Phone", "1234", responder.Description.ToString() },
                    new[] { joined.Task.Result.GetDeviceAttributes().Name, joined.Task.Result.GetDeviceAttributes().UDN, joined.Task.Result.GetDeviceAttributes().LocationURL });
                // Assert.Same requires the lookup by UDN to return the very object the join event
                // carried, not an equal copy.
                Assert.Same(joined.Task.Result, library.GetDeviceByUDN(EnDeviceTypeRT.DHSERVER, "1234"));

                Announce(responder.Description, "ssdp:byebye");
                Assert.True(left.Task.Wait(10000), "not removed");
                Assert.Empty(library.GetDevices(EnDeviceTypeRT.DHSERVER));
            }
        }
    }
}
