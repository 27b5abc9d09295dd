using LCService.Wcf.Contract;
using Xunit;

namespace InfoBoard.Tests.WcfContract
{
    public class UploadDataMgrTests
    {
        /// <summary>
        /// The content type is what PasteUploadBatchInfo groups the files of a batch by; its
        /// drive-letter check on each file passes on Windows only.
        /// </summary>
        [Fact]
        public void ContentTypeFollowsTheExtensionInAnyCase()
        {
            Assert.Equal(TransferItemContentType.Type_Video, UploadDataMgr.GetTransferContentType(@"C:\Videos\clip.MOV"));
            Assert.Equal(TransferItemContentType.Type_Photo, UploadDataMgr.GetTransferContentType("photo.Jpeg"));
            Assert.Equal(TransferItemContentType.Type_Other, UploadDataMgr.GetTransferContentType("notes.txt"));
        }
    }
}
