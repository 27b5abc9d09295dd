/*
 * Drives the PC-to-phone upload through LCWcf against an HttpListener on a free loopback port,
 * which answers as the phone would. The constructor starts the notification worker, starts the
 * listener and its accept loop, and points the shared BatchTransferrer at that port. Reply answers
 * batch_info and batch_item and adds every byte it reads to Received. FirstChunk, Resume and
 * ItemEnded let a test hold the receiver in the middle of a file, cancel, and see that the item's
 * request ended. Finished polls the status until the batch completes, and Dispose drains the
 * callback channel before closing the listener and deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CoreLib;
using LCService.ControlMgr;
using LCService.Wcf.Contract;
using LCService.WcfService;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    /// <summary>
    /// The PC-to-phone upload as the programs ask for it through LCWcf, to a receiver on 127.0.0.1 in the phone's
    /// place; the engine points the uploader at the phone's host and port when it connects.
    /// </summary>
    public class BatchTransferrerTests : IDisposable
    {
        private readonly HttpListener Receiver = new HttpListener();
        private readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private long Received;
        /// <summary>
        /// FirstChunk is set once a mebibyte has arrived. Resume starts set, so the receiver only
        /// blocks when a test resets it. ItemEnded is set when a batch_item request is over.
        /// </summary>
        private readonly ManualResetEventSlim FirstChunk = new ManualResetEventSlim(), Resume = new ManualResetEventSlim(true), ItemEnded = new ManualResetEventSlim();

        public BatchTransferrerTests()
        {
            NotificationChannelTests.StartWorker();
            Directory.CreateDirectory(Folder);
            // Binding to port 0 lets the system choose a free port, which is read back and
            // released so the listener can claim it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Receiver.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Receiver.Start();
            // Each request gets its own task, so a batch_item held on Resume does not stop other
            // requests being answered. The loop ends when GetContextAsync throws after the
            // listener is closed.
            Task.Run(async () =>
            {
                while (Receiver.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await Receiver.GetContextAsync(); }
                    catch (Exception) { return; }
                    Task.Run(() => Reply(c));
                }
            });
            // SharedInstance is non-public, so it is read by reflection. InitClient sends the
            // uploader's requests to this listener.
            var uploader = (BatchTransferrer)typeof(BatchTransferrer).GetProperty("SharedInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            uploader.InitClient(port, "127.0.0.1");
        }

        private void Reply(HttpListenerContext c)
        {
            string body = "";
            try
            {
                if (c.Request.Url.Query == "?batch_info")
                    body = "\"phone-token\"";
                else if (c.Request.Url.Query == "?batch_item")
                {
                    // Read up to the size the item announces: Mono's client sends the closing chunk only when the
                    // request stream is closed, which the uploader does after the response.
                    long size = JSON.parse<BatchItemInfo>(c.Request.Headers["Content-Disposition"]).FileSize, got = 0;
                    byte[] buffer = new byte[65536];
                    int read;
                    // Each read is capped at what the item still owes, for example 10 bytes for
                    // a.jpg, so the loop stops at the announced size without waiting for a closing
                    // chunk.
                    while (got < size && (read = c.Request.InputStream.Read(buffer, 0, (int)Math.Min(buffer.Length, size - got))) > 0)
                    {
                        got += read;
                        // Interlocked.Add returns the total across all items. When that total
                        // reaches 1048576 and FirstChunk is not yet set, this handler signals it
                        // and blocks until Resume is set, which holds the upload mid-file.
                        if (Interlocked.Add(ref Received, read) >= 1048576 && !FirstChunk.IsSet)
                        {
                            FirstChunk.Set();
                            Resume.Wait();
                        }
                    }
                    body = "true";
                }
                byte[] data = Encoding.UTF8.GetBytes(body);
                c.Response.ContentLength64 = data.Length;
                c.Response.OutputStream.Write(data, 0, data.Length);
                c.Response.Close();
            }
            catch (Exception)
            {
                // the uploader dropped the item
            }
            // ItemEnded is set whether the item was answered or the read threw, so the cancel test
            // learns the request is over either way.
            if (c.Request.Url.Query == "?batch_item")
                ItemEnded.Set();
        }

        private string NewFile(string name, int length)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, new byte[length]);
            return path;
        }

        private static BatchInfo Batch(params string[] files)
        {
            return new BatchInfo
            {
                ContentType = TransferItemContentType.Type_Photo,
                FileCount = files.Length,
                Files = files.Select(f => new BatchItemInfo { FileName = f, FileType = TransferItemContentType.Type_Photo }).ToArray()
            };
        }

        private static BatchInfo Finished(string token)
        {
            BatchInfo status = null;
            // Polls every 100 ms for at most 300 rounds, about 30 seconds. A batch that never
            // completes then fails the assertion below.
            for (int i = 0; i < 300 && (status = new LCWcf().GetTransferStatus(token)).Stage != TransferStage.STAGE_COMPLETED; i++)
                Thread.Sleep(100);
            Assert.Equal(TransferStage.STAGE_COMPLETED, status.Stage);
            return status;
        }

        [Fact]
        public void EveryFileOfABatchReachesThePhone()
        {
            // More files than the two connections a host gets at once.
            var status = Finished(new LCWcf().Transfer(Batch(NewFile("a.jpg", 10), NewFile("b.jpg", 20), NewFile("c.jpg", 30))));

            Assert.All(status.Files, f => Assert.Equal(TransferStage.STAGE_COMPLETED, f.Stage));
            // 10 + 20 + 30 bytes, the sizes of the three files.
            Assert.Equal(60, Interlocked.Read(ref Received));
        }

        [Fact]
        public void CancellingTheBatchStopsTheFileBeingSent()
        {
            const int length = 32 * 1048576;
            // Resetting Resume makes the receiver hold at the first mebibyte, so the cancel
            // arrives while the 32 MiB file is still being sent.
            Resume.Reset();
            string token = new LCWcf().Transfer(Batch(NewFile("big.mp4", length)));
            Assert.True(FirstChunk.Wait(20000), "nothing sent");

            new LCWcf().CancelTransfer(token);
            Resume.Set();

            var item = Assert.Single(Finished(token).Files);
            Assert.True(ItemEnded.Wait(20000), "still sending");
            Assert.Equal(TransferStage.STAGE_FAILED, item.Stage);
            Assert.Equal(UploadErrorCode.CancelledFromPC, item.UploadError);
            // Receiving fewer bytes than the file's size shows that the cancel cut the upload
            // short.
            Assert.True(Interlocked.Read(ref Received) < length);
        }

        [Fact]
        public void AFileDeletedBeforeItsTurnFailsTheBatch()
        {
            // The path is never created, so the file is missing when its upload starts.
            string token = new LCWcf().Transfer(Batch(Path.Combine(Folder, "gone.jpg")));

            var item = Assert.Single(Finished(token).Files);
            Assert.Equal(TransferStage.STAGE_FAILED, item.Stage);
        }

        public void Dispose()
        {
            Resume.Set();
            // The status messages of the upload go out before the next class polls the channel.
            NotificationChannel.timeout = TimeSpan.FromMilliseconds(500);
            // Polls with a 500 ms timeout until a poll yields only a heartbeat, meaning no upload
            // status message is left queued.
            while (new LCWcf_Callback().GetMessage("upload_test").MessageType != CallbackMessageType.HeartBeat)
            {
            }
            Receiver.Close();
            // Deleting recursively removes the files each test created.
            Directory.Delete(Folder, true);
        }
    }
}
