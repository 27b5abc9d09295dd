using System;
using System.Net;
using LCService.Wcf.Contract;
using LCService.Wcf.Contract.WcfConfig;
using Xunit;

namespace InfoBoard.Tests.WcfContract
{
    public class CustomServiceHostTests
    {
        /// <summary>
        /// Hands out a token for a new batch, as the service's Uploader does.
        /// </summary>
        public class TokenUploader : IUploader
        {
            public string BatchInfoArrived(BatchInfo bInfo)
            {
                // Built from both fields, so the reply shows that each JSON field arrived. Content
                // type 1 with 2 files gives "Type_Photo-2".
                return bInfo.ContentType + "-" + bInfo.FileCount;
            }

            /// <summary>
            /// The other operations are not reached in this test; they throw if they are.
            /// </summary>
            public VersionInfo VersionRequestArrived() { throw new NotSupportedException(); }
            public void BatchItemArrived(string BatchToken, int FileType, string FileName, long FileSize, System.IO.Stream dataStream) { throw new NotSupportedException(); }
            public void CancelRequestArrived(string BatchToken) { throw new NotSupportedException(); }
            public ErrorDetail LastErrorRequestArrived() { throw new NotSupportedException(); }
            public void ResumeRequestArrived() { throw new NotSupportedException(); }
        }

        [Fact]
        public void UploaderHostFromEmbeddedConfigAnswersBatchInfoAsThePhoneSendsIt()
        {
            using (var host = new CustomServiceHost(typeof(TokenUploader), true, "baseAddress", "uploader"))
            using (var client = new WebClient())
            {
                host.Open();
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The JSON member names are the wire names, batch_content_type and file_count. The
                // enum is sent as its number.
                var reply = client.UploadString("http://127.0.0.1:3721/lcwcf/uploader/transfer/batch_info",
                    "{\"batch_content_type\":1,\"file_count\":2,\"files\":[]}");
                // The returned string is itself JSON, so it comes back quoted.
                Assert.Equal("\"Type_Photo-2\"", reply);
            }
        }
    }
}
