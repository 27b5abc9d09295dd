using System.Net;
using LCService.Wcf.Contract.WcfConfig;
using LCService.WcfService;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    public class WcfControllerTests
    {
        /// <summary>
        /// The main host as WcfController opens it: of the four contracts LCWcf implements it serves
        /// ILCWcf, at the configured base address, where the programs post each operation by name.
        /// </summary>
        [Fact]
        public void MainHostFromEmbeddedConfigAnswersGetPCVersion()
        {
            using (var host = new CustomServiceHost(typeof(LCWcf), true, "baseAddress"))
            using (var client = new WebClient())
            {
                host.Open();
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var reply = client.UploadString("http://127.0.0.1:3721/lcwcf/GetPCVersion", "{}");
                Assert.Equal("{\"version_code\":\"1.0.0.0\",\"version_description\":\"Info.Board CONNECT Service\"}", reply);
            }
        }
    }
}
