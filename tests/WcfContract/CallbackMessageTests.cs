using System.IO;
using System.Runtime.Serialization.Json;
using LCService.Wcf.Contract;
using Xunit;

namespace InfoBoard.Tests.WcfContract
{
    public class CallbackMessageTests
    {
        /// <summary>
        /// The callback channel carries messages as JSON data contracts, read back by the programs'
        /// long poll.
        /// </summary>
        [Fact]
        public void TransferStatusMessageIsReadBackFromJson()
        {
            var batch = new BatchInfo
            {
                BatchToken = "t1",
                BatchType = TransferType.Upload,
                Stage = TransferStage.STAGE_FAILED,
                ContentType = TransferItemContentType.Type_Photo,
                FileCount = 1,
                Files = new[] { new BatchItemInfo { FileName = "a.jpg", Stage = TransferStage.STAGE_COMPLETED } }
            };
            // The same serializer writes and reads, as both ends of the callback channel would.
            var serializer = new DataContractJsonSerializer(typeof(CallbackMessage));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new CallbackMessage(CallbackMessageType.TransferStatusChanged, batch) { MsgCount = 3 });
            // Rewound so ReadObject starts at the written JSON, not at its end.
            stream.Position = 0;

            var message = (CallbackMessage)serializer.ReadObject(stream);

            Assert.Equal(CallbackMessageType.TransferStatusChanged, message.MessageType);
            Assert.Equal(3, message.MsgCount);
            // The arguments carry only the field for this message type; PairStatus stays null.
            Assert.Null(message.MessageArgs.PairStatus);
            // The BatchInfo given to the constructor comes back as GroupTransferStatus, its file
            // list included.
            var status = message.MessageArgs.GroupTransferStatus;
            Assert.Equal("t1", status.BatchToken);
            Assert.Equal(TransferType.Upload, status.BatchType);
            Assert.Equal(TransferStage.STAGE_FAILED, status.Stage);
            Assert.Equal("a.jpg", status.Files[0].FileName);
            Assert.Equal(TransferStage.STAGE_COMPLETED, status.Files[0].Stage);
        }

        /// <summary>
        /// Always answers null, as a long poll that timed out does.
        /// </summary>
        private class NoMessageProxy : ILCWcf_Callback
        {
            public CallbackMessage GetMessage(string id) { return null; }
            public void PostMessage(CallbackMessage message) { }
        }

        /// <summary>
        /// A long poll that times out answers null, which the programs' pollers expect.
        /// </summary>
        [Fact]
        public void ClientPassesOnAnEmptyPollReply()
        {
            // The client must hand the null on, not throw or build an empty message.
            Assert.Null(new Callback_Client(new NoMessageProxy()).GetMessage("x"));
        }
    }
}
