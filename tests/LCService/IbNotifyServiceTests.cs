using System.IO;
using System.Text;
using CoreLib;
using LCService.ControlMgr;
using LCService.Wcf.Contract;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    public class IbNotifyServiceTests
    {
        /// <summary>
        /// File layout: an Int32 count, then that many length-prefixed UTF-8 strings, each one a
        /// JSON CallbackMessage.
        /// </summary>
        private static CallbackMessage[] ReadFile(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path), Encoding.UTF8))
            {
                var notifies = new CallbackMessage[reader.ReadInt32()];
                for (int i = 0; i < notifies.Length; i++)
                    notifies[i] = JSON.parse<CallbackMessage>(reader.ReadString());
                return notifies;
            }
        }

        [Fact]
        public void AddNotify_AppendsToTheFileAndKeepsRemovalsMadeByItsReader()
        {
            // A random folder keeps runs apart. The IBIF folder does not exist yet, so AddNotify
            // has to create the path.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "IBIF", "CNCT_NOTIFY.bin");
            var notifier = IbNotifyService.GetService(path);

            notifier.AddNotify(new CallbackMessage(CallbackMessageType.TransferStatusChanged, new BatchInfo { BatchToken = "a" }));
            notifier.AddNotify(new CallbackMessage(CallbackMessageType.TransferStatusChanged, new BatchInfo { BatchToken = "b" }));
            var notifies = ReadFile(path);
            Assert.Equal(new[] { "a", "b" }, new[] { notifies[0].MessageArgs.GroupTransferStatus.BatchToken, notifies[1].MessageArgs.GroupTransferStatus.BatchToken });

            // The message centre showed and removed them.
            File.Delete(path);
            // After the file is deleted, the next notify starts a new file holding only "c",
            // instead of rewriting a list kept in memory.
            notifier.AddNotify(new CallbackMessage(CallbackMessageType.TransferStatusChanged, new BatchInfo { BatchToken = "c" }));
            Assert.Equal("c", Assert.Single(ReadFile(path)).MessageArgs.GroupTransferStatus.BatchToken);
            // Two levels up from the file is the random folder.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(path)), true);
        }
    }
}
