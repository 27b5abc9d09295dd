/*
 * Coordinates file transfers in both directions between this PC service and a mobile server. Every
 * batch lives in one token-keyed dictionary, and each status change is pushed to a notification
 * channel. Uploads are queued by Transfer and drained one batch at a time by a thread-pool worker,
 * which first posts the batch description to get a server token and then streams each file over
 * chunked HTTP. Downloads arrive as calls from the mobile side: BatchInfoArrived registers a batch
 * and makes it the current one, BatchItemArrived streams each file into a timestamped folder, and
 * CancelRequestArrived or a monitor timeout aborts what remains. InitClient must set the server
 * address before uploads can succeed, and UninitClient clears it and fails unfinished transfers;
 * errors for the mobile side go into the WCF outgoing response and are kept for
 * LastErrorRequestArrived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Net;
using System.Threading;
using Windows.Storage;
using System.ServiceModel;
using System.ServiceModel.Web;
using CoreLib.Common;
using CoreLib;
using static CoreLib.SettingConfigure;
using LCService.WcfService;
using LCService.Wcf.Contract;
using LCService.Wcf.Contract.WcfConfig;

namespace LCService.ControlMgr
{
    /// <summary>
    /// Singleton reached through SharedInstance; its state is shared by WCF request threads and the
    /// upload worker thread.
    /// </summary>
    public class BatchTransferrer
    {
        /// <summary>
        /// Created by the static initializer when the type is first used, so the constructor's log
        /// line appears once per process.
        /// </summary>
        private static BatchTransferrer _sharedInstance = new BatchTransferrer();
        private BatchTransferrer() 
        {
            SimpleLogger.LogInfo("BatchTransferrer init.");
        }
        /// <summary>
        ///  single instance by "SharedInstance"
        /// </summary>
        internal static BatchTransferrer SharedInstance { get { return _sharedInstance; } }

        //const
        private static int DOWNLOAD_BUFFER_LEN = 1048576; // 1024 * 1024 = 1M
        /// <summary>
        /// Size of each chunk read from a local file and written to the request stream; progress is
        /// updated after every chunk, so a 5 MiB file yields five updates.
        /// </summary>
        private static int UPLOAD_BUFFER_LEN = 1048576; // 1024 * 1024 = 1M
        private static int PROGRESS_REPORT_GRAIN_SIZE = DOWNLOAD_BUFFER_LEN * 100; // 100M

        //client
        private ChannelFactory<IUploader> _channelFactory = null;
        /// <summary>
        /// Channel created in the proxy branch of InitClient and dropped in UninitClient.
        /// </summary>
        private IUploader _proxy;
        private bool _proxyInitlized = false;
        /// <summary>
        /// Chooses between the WCF proxy path and the plain HTTP path in InitClient and
        /// UninitClient; only the HTTP path stores the address that the upload methods read.
        /// </summary>
        private bool _useProxy = false;

        //common
        private string _serverIP = String.Empty;
        /// <summary>
        /// Holds every upload and download batch, keyed by the GUID token generated in Transfer or
        /// BatchInfoArrived; entries stay until ClearTransferHistory or RemoveTransferHistory
        /// removes them.
        /// </summary>
        private ConcurrentDictionary<string, BatchInfo> _batchDic = new ConcurrentDictionary<string, BatchInfo>();
        /// <summary>
        /// The only download batch whose items BatchItemArrived accepts; it is replaced when a new
        /// batch arrives and cleared when the batch finishes or times out.
        /// </summary>
        private BatchInfo _currentDownloadBatch = null;
        /// <summary>
        /// Set by the upload worker while it processes a batch, so CancelTransfer can tell whether
        /// the server must also be told to cancel.
        /// </summary>
        private BatchInfo _currentUploadBatch = null;

        //for upload only
        private Queue<string> _uploadQueue = new Queue<string>();
        /// <summary>
        /// Serializes InitClient, UninitClient and the worker start in Transfer, so the server
        /// address does not change while a worker is being started.
        /// </summary>
        private object _uploadSyncRoot = new object();
        private object _downloadSyncRoot = new object();
        /// <summary>
        /// Cleared by the worker itself just before its thread-pool callback returns.
        /// </summary>
        private bool _uploadWorkerIsAlive = false;
        /// <summary>
        /// Default port for the upload URIs until InitClient replaces it with its port argument.
        /// </summary>
        private string _uploadServerPort = "4320";

        /// <summary>
        /// In the HTTP path, baseAddress becomes the host and port becomes the port of every upload
        /// URI built later; if baseAddress is empty, uploads then fail with Disconnected.
        /// </summary>
        public void InitClient(int port, string baseAddress = "")
        {
            lock (_uploadSyncRoot)
            {
                if (_useProxy)
                {
                    if (!_proxyInitlized)
                    {
                        try
                        {
                            // With no baseAddress, the factory gets the two names shown as its
                            // endpoint parameters; otherwise it gets the single given address.
                            var endPoints = string.IsNullOrWhiteSpace(baseAddress) ? new[] { "baseAddress", "uploader" } : new[] { baseAddress };

                            _channelFactory = new CustomChannelFactory<IUploader>(
                                "LCWcfService_Uploader",
                                endPoints);

                            _proxy = _channelFactory.CreateChannel();
                        }
                        catch
                        {
                            // Any failure to build the factory or channel reaches the WCF caller
                            // as a FaultException with a fixed message, and the original exception
                            // is discarded.
                            throw new FaultException("Initlize uploader proxy failed.");
                        }
                    }
                }
                else
                {
                    _serverIP = baseAddress;
                    _uploadServerPort = port.ToString();
                    SimpleLogger.LogInfo("Upload client ready, server ip: " + _serverIP);
                }
            }
        }

        /// <summary>
        /// In the HTTP path, unfinished transfers are failed before the address is cleared, so
        /// their items end up failed rather than left waiting on a server that is gone.
        /// </summary>
        public void UninitClient()
        {
            lock (_uploadSyncRoot)
            {
                if (_useProxy)
                {
                    if (_proxyInitlized)
                    {
                        _proxyInitlized = false;
                        _channelFactory.Close();
                        _channelFactory = null;
                        _proxy = null;
                    }
                }
                else
                {
                    SimpleLogger.LogInfo("Upload client stop.");
                    FailAllTransfer();
                    // Once the address is empty, UploadBatchInfo, UploadBatchItem and
                    // CancelBatchTransfer all refuse to contact the server.
                    _serverIP = String.Empty;
                }
            }
        }

        /// <summary>
        /// Works on a snapshot of the dictionary values, so concurrent adds or removes do not
        /// disturb the loop. Download batches not yet completed go through the same handler as a
        /// monitor timeout. Upload batches below STAGE_COMPLETED have their unfinished items failed
        /// with Disconnected.
        /// </summary>
        private void FailAllTransfer()
        {
            SimpleLogger.LogInfo("Start to fail all transfer.");
            int count = _batchDic.Count;
            var batches = _batchDic.Values.ToArray();

            foreach (var bi in batches)
            {
                if (bi.BatchType == TransferType.Download)
                {
                    if (bi.Stage != TransferStage.STAGE_COMPLETED)
                    {
                        SimpleLogger.LogInfo("Fail download batch: " + bi.BatchToken);
                        // Detaching before the direct call means the batch's monitor can no longer
                        // invoke the handler for this batch.
                        bi.TimeOut -= BatchDownload_TimeOut;
                        BatchDownload_TimeOut(bi);
                    }
                }
                else if (bi.BatchType == TransferType.Upload)
                {
                    if (bi.Stage < TransferStage.STAGE_COMPLETED)
                    {
                        SimpleLogger.LogInfo("Fail upload batch since mobile server unavailable.");
                        // Items already final keep their state; only the batch stage and the
                        // unfinished items change.
                        FailBatchTransfer(bi, UploadErrorCode.Disconnected);
                    }
                }
            }
        }

        /// <summary>
        /// get transfer status by batch token
        /// </summary>
        /// <param name="token">the batch token</param>
        /// <returns>BatchInfo if it exists, otherwise null</returns>
        internal BatchInfo GetTransferStatus(string token)
        {
            // A missing token also sets the WCF response status to TokenNotMatched, so this must
            // be called while serving a web operation.
            if (_batchDic.ContainsKey(token))
                return _batchDic[token];

            StringBuilder msg = new StringBuilder().AppendFormat("Cannot find this batch token: {0}", token);
            SimpleLogger.LogInfo(msg);
            SetErrorResponse(msg, DownloadErrorCode.TokenNotMatched);

            return null;
        }

        /// <summary>
        /// Returns a new array, so later changes to the dictionary do not alter it, though the
        /// BatchInfo objects themselves are shared.
        /// </summary>
        internal BatchInfo[] GetAllTransferStatus()
        {
            return _batchDic.Values.ToArray();
        }

        /// <summary>
        /// Clear transfer history
        /// </summary>
        public void ClearTransferHistory()
        {
            // Removes every batch, finished or not.
            _batchDic.Clear();
            SimpleLogger.LogInfo("Transfer history cleared.");
        }

        /// <summary>
        /// Tokens that are not present only log a false result; no error is returned.
        /// </summary>
        internal void RemoveTransferHistory(String[] tokens)
        {
            foreach (String token in tokens)
            {
                BatchInfo bi;
                bool retval = _batchDic.TryRemove(token, out bi);
                SimpleLogger.LogInfo("Remove transfer history: " + token + ". success?: " + retval);
            }
        }

        /// <summary>
        /// Assigns a fresh GUID token, marks the batch and all its items waiting, queues the token
        /// and makes sure a worker is running. The token is returned even when the dictionary add
        /// fails.
        /// </summary>
        internal string Transfer(BatchInfo bInfo)
        {
            string batchToken = Guid.NewGuid().ToString();
            // This also copies the batch ContentType onto any item whose FileSize is still zero.
            UpdateBatchInfo(bInfo, batchToken, true);
            SimpleLogger.LogInfo("Receive new upload batch: " + JSON.stringify(bInfo, false));

            if (_batchDic.TryAdd(batchToken, bInfo))
            {
                lock (_uploadQueue)
                {
                    // The queue keeps FIFO order, so batches upload one after another in
                    // submission order.
                    _uploadQueue.Enqueue(batchToken);
                }
                SimpleLogger.LogInfo("New upload batch enqueued: " + bInfo.BatchToken);
            }
            else
            {
                SimpleLogger.LogInfo("New upload batch enqueue failed: " + bInfo.BatchToken);
            }

            lock (_uploadSyncRoot)
            {
                // The notification sent here reports the batch in its waiting stage; the worker
                // sends the later ones.
                StartUploadWorker();
                SendTransferMsg(bInfo);
            }

            return batchToken;
        }

        /// <summary>
        /// Only upload batches below STAGE_COMPLETED can be cancelled; a finished batch or a
        /// download batch is ignored silently, while an unknown token sets a CancelFailed response.
        /// </summary>
        internal void CancelTransfer(string batchToken)
        {
            if (_batchDic.ContainsKey(batchToken))
            {
                BatchInfo bInfo = _batchDic[batchToken];

                if (bInfo is BatchInfo && bInfo.BatchType == TransferType.Upload && bInfo.Stage < TransferStage.STAGE_COMPLETED)
                {
                    if (_currentUploadBatch is BatchInfo && batchToken == _currentUploadBatch.BatchToken)
                    {
                        // When the batch is the one being uploaded, the server is asked to drop it
                        // using the token the server issued, not the local one.
                        CancelBatchTransfer(_currentUploadBatch._tokenFromServer);
                    }

                    SimpleLogger.LogInfo("Fail upload batch: " + batchToken);
                    // Marking the items failed is what stops the worker: UploadBatchItem checks
                    // the item stage between chunks, and a batch still in the queue is skipped
                    // because its stage is now STAGE_COMPLETED.
                    FailBatchTransfer(bInfo, UploadErrorCode.CancelledFromPC);
                }
            }
            else
            {
                SetErrorResponse( 
                    new StringBuilder().AppendFormat("Cannot cancel such a upload batch: {0}.", batchToken),
                    DownloadErrorCode.CancelFailed);
            }
        }

        /// <summary>
        /// Must be called under _uploadSyncRoot, as Transfer does.
        /// </summary>
        private void StartUploadWorker()
        {
            if (_uploadWorkerIsAlive) return;
            _uploadWorkerIsAlive = true;
            
            // The worker occupies a pool thread for the whole queue, since every HTTP call inside
            // is synchronous or waited on.
            ThreadPool.QueueUserWorkItem(new WaitCallback((p) =>
            {
                SimpleLogger.LogInfo("Upload worker thread start.");

                // Each Enqueue and Dequeue takes the queue's lock, but _uploadWorkerIsAlive is read
                // outside it, so Transfer can add an item just as the worker decides to stop; the
                // alive flag is what keeps a second worker from starting.
                while (true)
                {
                    //dequeue and set property
                    string queuedToken;
                    lock (_uploadQueue)
                    {
                        if (_uploadQueue.Count == 0)
                            break;
                        queuedToken = _uploadQueue.Dequeue();
                    }
                    // The queue holds only tokens, and the BatchInfo is looked up at dequeue time,
                    // so a cancel made after enqueueing is seen here.
                    _currentUploadBatch = _batchDic[queuedToken];
                    SimpleLogger.LogInfo("Dequeue to upload batch: " + _currentUploadBatch.BatchToken);

                    // A batch cancelled or failed while still queued is already STAGE_COMPLETED
                    // and is skipped without contacting the server.
                    if (_currentUploadBatch.Stage == TransferStage.STAGE_COMPLETED)
                    {
                        SimpleLogger.LogInfo("upload operation abort since stage == TransferStage.STAGE_COMPLETED");
                        continue;
                    }

                    _currentUploadBatch.Stage = TransferStage.STAGE_TRANSFERRING;
                    SendTransferMsg(_currentUploadBatch);

                    // init batch
                    BatchInfo bInfoUp = CreateUploadBatch(_currentUploadBatch);

                    //init batch
                    UploadErrorCode? uec;
                    // An empty token means the server could not be reached or rejected the batch,
                    // and uec then holds the reason.
                    string token = UploadBatchInfo(bInfoUp, out uec);

                    SimpleLogger.LogInfo("Retrieved token: " + token);

                    if (string.IsNullOrEmpty(token))
                    {
                        // Every unfinished item gets uec as its error and the batch becomes
                        // STAGE_COMPLETED.
                        FailBatchTransfer(_currentUploadBatch, uec);
                        SendTransferMsg(_currentUploadBatch);
                    }
                    else
                    {
                        //save server token
                        _currentUploadBatch._tokenFromServer = token;

                        //upload items
                        foreach (BatchItemInfo file in _currentUploadBatch.Files)
                        {
                            // Items already final are skipped, such as those failed by a cancel or
                            // by a batch-wide server error during an earlier item.
                            if (file.Stage < TransferStage.STAGE_COMPLETED)
                            {
                                // Items upload one at a time; a failure in one does not stop the
                                // next unless it failed the whole batch.
                                UploadBatchItem(file, token);
                            }
                            else
                            {
                                SimpleLogger.LogInfo("Upload batch item abort since Stage >= TransferStage.STAGE_COMPLETED: " + file.BatchToken);
                            }
                        }

                        // A batch stage already set by FailBatchTransfer during the uploads is
                        // left as it is.
                        if (_currentUploadBatch.Stage < TransferStage.STAGE_COMPLETED)
                            _currentUploadBatch.Stage = TransferStage.STAGE_COMPLETED;

                        SendTransferMsg(_currentUploadBatch);
                    }

                    // Cleared before the next dequeue, so CancelTransfer does not send a server
                    // cancel for a batch that is no longer uploading.
                    _currentUploadBatch = null;
                }

                _uploadWorkerIsAlive = false;
                SimpleLogger.LogInfo("Upload worker thread stop.");
            }));
        }

        /// <summary>
        /// Sets every item below STAGE_COMPLETED to STAGE_FAILED with zero progress, and the batch
        /// to STAGE_COMPLETED, so the batch stage is the same on success and failure and only the
        /// item stages tell them apart. For uploads, uec becomes the item's error unless one is
        /// already recorded; download items get no error code. No notification is sent here.
        /// </summary>
        private void FailBatchTransfer(BatchInfo bInfo, UploadErrorCode? uec = null)
        {
            //set item failed
            foreach(var file in bInfo.Files)
            {
                if (file.Stage < TransferStage.STAGE_COMPLETED)
                {
                    if (bInfo.BatchType == TransferType.Upload)
                    {
                        UpdateUploadBatchItemInfo(file,
                                                  TransferStage.STAGE_FAILED,
                                                  0,
                                                  0,
                                                  uec);
                    }
                    else
                        UpdateDownloadBatchItemInfo(file,
                                                    TransferStage.STAGE_FAILED,
                                                    0,
                                                    0);
                }
            }

            //set batch failed
            bInfo.Stage = TransferStage.STAGE_COMPLETED;
        }

        /// <summary>
        /// Upload one file of a batch to the server and update its transfer status.
        /// </summary>
        /// <param name="file">specify the file to be uploaded</param>
        /// <param name="token">specify the batch token retrieved from server side</param>
        private void UploadBatchItem(BatchItemInfo file, string token)
        {
            // If UninitClient cleared the address during a batch, each remaining item fails with
            // Disconnected without any request being made.
            bool retval = !String.IsNullOrEmpty(_serverIP);
            if (!retval)
            {
                SimpleLogger.LogInfo("Upload batch item abort since upload client not ready.");
                UpdateUploadBatchItemInfo(file,
                                          TransferStage.STAGE_FAILED,
                                          0, 0,
                                          UploadErrorCode.Disconnected);

                return;
            }

            int read = 0;
            Int64 total = 0;
            double progress = 0;
            Int64 lastReport = 0;
            Stream input = null, output = null;
            byte[] buffer = new byte[UPLOAD_BUFFER_LEN];
            UploadErrorCode? uec = null;

            // Batch info, items and cancel all use the same transfer endpoint; only the query key
            // differs.
            string uri = new StringBuilder().AppendFormat(
                "http://{0}:{1}/lcwcf/uploader/transfer?batch_item", _serverIP, _uploadServerPort).ToString();
                        
            SimpleLogger.LogInfo("Upload batch item uri: " + uri);
            
            try
            {
                // item info
                var info = JSON.stringify(CreateUploadBatchItem(file, token), true);
                // The item description travels as JSON in the Content-Disposition header, carrying
                // the server token, bare file name, type and size, while the body is the raw file
                // bytes.
                SimpleLogger.LogInfo("Batch item to server: " + info);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.Proxy = null;
                // Chunked sending without write buffering streams the file as it is read, so
                // memory use stays at one buffer whatever the file size.
                request.SendChunked = true;
                request.AllowWriteStreamBuffering = false;

                request.ContentType = "application/octet-stream";
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                request.Headers.Add("Content-Disposition", info);

                // file info
                FileInfo fi = new FileInfo(file.FileName);
                // A file removed since the batch was queued raises IOException, which the handler
                // below maps to SourceNotAvailable because the file no longer exists.
                if (!fi.Exists) throw new IOException();
                // FileShare.ReadWrite lets other processes keep the file open, or write to it,
                // during the upload.
                input = File.Open(file.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                //get request stream
                var ar = request.BeginGetRequestStream(null, null);
                // The request's own Timeout bounds the wait for the stream; expiry becomes a
                // WebException with Timeout status and no response, so the item fails with
                // Disconnected.
                if (!ar.AsyncWaitHandle.WaitOne(request.Timeout))
                {
                    TimeoutException te = new TimeoutException();
                    throw new WebException(te.Message, te, WebExceptionStatus.Timeout, null);
                }

                output = (Stream)request.EndGetRequestStream(ar);

                while ((read = input.Read(buffer, 0, UPLOAD_BUFFER_LEN)) > 0)
                {
                    // A cancel from another thread shows up as an aborted or failed item stage,
                    // checked once per 1 MB chunk.
                    if (file.Stage == TransferStage.STAGE_ABORTED || file.Stage == TransferStage.STAGE_FAILED)
                    {
                        request.Abort();
                        throw new OperationCanceledException();
                    }

                    output.Write(buffer, 0, read);
                    output.Flush();

                    total += read;
                    // fi.Length is the size when the file was checked; for example, a 3 MiB file
                    // after two chunks gives 2097152 / 3145728 ≈ 0.67, and -1 marks an unknown
                    // size.
                    progress = fi.Length == 0 ? -1.0 : ((double)total) / fi.Length;

                    // Progress is stored in the item only; no notification is sent per chunk, so
                    // listeners see it through status queries.
                    UpdateUploadBatchItemInfo(file,TransferStage.STAGE_TRANSFERRING,progress,total);
                }

                ar = request.BeginGetResponse(null, null);
                // The server's reply is awaited under the same timeout; a non-success status
                // arrives as a WebException handled below.
                if (!ar.AsyncWaitHandle.WaitOne(request.Timeout))
                {
                    TimeoutException te = new TimeoutException();
                    throw new WebException(te.Message, te, WebExceptionStatus.Timeout, null);
                }

                var response = request.EndGetResponse(ar);
                SimpleLogger.LogInfo("Upload batch item response: " + ((HttpWebResponse)response).StatusCode);
                response.Close();
            }
            catch (IOException e)
            {
                SimpleLogger.LogInfo("Upload batch item ioexception: " + e);
                // An IOException while the local file still exists is treated as a connection
                // problem; a missing file or name means the source is gone.
                if (file != null && !String.IsNullOrEmpty(file.FileName) && File.Exists(file.FileName))
                    uec = UploadErrorCode.Disconnected;
                else
                    uec = UploadErrorCode.SourceNotAvailable;

                retval = false;
            }
            catch (WebException snw)
            {
                if (snw.Response != null)
                {
                    var statusCode = ((HttpWebResponse)snw.Response).StatusCode;
                    SimpleLogger.LogInfo("Upload batch item response: " + statusCode);
                    uec = GetUEC((int)statusCode);

                    // Server statuses 455 to 457 and 460 fail the whole batch, so the worker skips
                    // its remaining items, while other statuses fail only this item; GetUEC maps
                    // them, for example 456 to DestinationSpaceNotEnough.
                    if ((int)statusCode >= 455 && (int)statusCode <= 457 || (int)statusCode == 460)
                    {
                        FailBatchTransfer(_batchDic[file.BatchToken], uec);
                    }
                }
                else
                {
                    // Without a response, uec stays null and the finally block turns it into
                    // Disconnected.
                    SimpleLogger.LogError("Upload batch item occur exception snw.Response == null: " + snw);
                }

                retval = false;
            }
            catch (Exception e)
            {
                SimpleLogger.LogError("Upload batch item occur exception: " + e);
                retval = false;
            }
            finally
            {
                SimpleLogger.LogInfo("Upload batch item success? " + retval);
                // On success uec is left as it is; on failure a missing code defaults to
                // Disconnected.
                uec = retval ? uec : (uec ?? UploadErrorCode.Disconnected);

                // An item failed by a cancel during streaming arrives here with retval false
                // through the OperationCanceledException and stays STAGE_FAILED, keeping its
                // earlier error code because UploadError is only set once.
                UpdateUploadBatchItemInfo(file,
                    retval ? TransferStage.STAGE_COMPLETED : TransferStage.STAGE_FAILED,
                    retval ? progress : 0,
                    retval ? total : 0,
                    retval ? null : uec);

                if (input != null) input.Dispose();
                if (output != null) output.Dispose();
            }
        }

        /// <summary>
        /// True unless some item has a blank file name; a batch with no items passes.
        /// </summary>
        private bool CheckUploadBatch(BatchInfo bi)
        {
            bool retval = true;

            foreach (BatchItemInfo iInfo in bi.Files)
            {
                if (String.IsNullOrWhiteSpace(iInfo.FileName))
                {
                    retval = false;
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Posts the batch description as JSON and expects a 200 reply whose body is the
        /// JSON-encoded server token. On failure it returns an empty string and sets uec:
        /// Disconnected for no address, an unreachable server or an unexpected reply;
        /// SourceNotAvailable for a blank file name; or GetUEC of the HTTP status.
        /// </summary>
        private string UploadBatchInfo(BatchInfo batchInfo, out UploadErrorCode? uec)
        {
            uec = null;

            if (String.IsNullOrEmpty(_serverIP))
            {
                uec = UploadErrorCode.Disconnected;
                SimpleLogger.LogInfo("Cannot start upload: Upload client not ready.");
                return string.Empty;
            }
            else if(!CheckUploadBatch(batchInfo))
            {
                uec = UploadErrorCode.SourceNotAvailable;
                SimpleLogger.LogInfo("Cannot start upload: batch is invalid.");
                return string.Empty;
            }

            string uri = new StringBuilder().AppendFormat("http://{0}:{1}/lcwcf/uploader/transfer?batch_info", 
                _serverIP, _uploadServerPort).ToString();
            SimpleLogger.LogInfo("Upload batch info uri: " + uri);

            //mem
            StreamWriter mem = null;
            StreamReader sr = null;
            string token = string.Empty;

            try
            {
                var req = (HttpWebRequest)WebRequest.Create(uri);
                req.ContentType = "application/json";
                req.Method = "POST";

                string content = JSON.stringify(batchInfo, false);
                SimpleLogger.LogInfo("Upload batch info: " + content);

                //write json to http stream
                mem = new StreamWriter(req.GetRequestStream());
                mem.Write(content);
                mem.Flush();

                //get response
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                SimpleLogger.LogInfo("Upload batch info success: " + res.StatusCode);

                if (res.StatusCode == HttpStatusCode.OK)
                {
                    sr = new StreamReader(res.GetResponseStream());
                    // The body is a JSON string, so parsing removes its quotes and leaves the bare
                    // token.
                    token = JSON.parse<string>(sr.ReadToEnd());
                }
                else
                {
                    // A success status other than 200 is caught by the general handler below and
                    // reported as Disconnected.
                    throw new Exception("Not return 200: unexpected.");
                }
            }
            catch (WebException snw)
            {
                if (snw.Response != null)
                {
                    var statusCode = ((HttpWebResponse)snw.Response).StatusCode;
                    uec = GetUEC((int)statusCode);

                    SimpleLogger.LogInfo("Upload batch info occur WebException: " + statusCode);
                }
                else
                {
                    uec = UploadErrorCode.Disconnected;
                }

                // Returning from inside the catch still runs the finally block, which disposes the
                // writer.
                return string.Empty;
            }
            catch(Exception ex)
            {
                uec = UploadErrorCode.Disconnected;
                SimpleLogger.LogError("Upload batch info request occur exception: " + ex);
                return string.Empty;
            }
            finally
            {
                if (mem != null) mem.Dispose();
                if (sr != null) sr.Dispose();
            }

            return token;
        }

        /// <summary>
        /// Maps the mobile server's custom HTTP statuses to upload error codes; any code not
        /// listed, including ordinary errors such as 404, gives Disconnected, and 457 and 460 both
        /// give Unknown.
        /// </summary>
        public UploadErrorCode GetUEC(int code)
        {
            UploadErrorCode retval = UploadErrorCode.Disconnected;;
            switch (code)
            {
                case 455:
                    retval = UploadErrorCode.DestinationStorageNotAvailable;
                    break;
                case 456:
                    retval = UploadErrorCode.DestinationSpaceNotEnough;
                    break;
                case 457:
                    retval = UploadErrorCode.Unknown;
                    break;
                case 460:
                    retval = UploadErrorCode.Unknown;
                    break;
                default:
                    break;
            }

            return retval;
        }

        /// <summary>
        /// Builds the copy sent by UploadBatchInfo with FileCount slots; an item whose file cannot
        /// be read is replaced by a default BatchItemInfo, which CheckUploadBatch rejects if that
        /// instance has a blank FileName.
        /// </summary>
        private BatchInfo CreateUploadBatch(BatchInfo batchInfo)
        {
            BatchInfo retval = new BatchInfo()
            {
                ContentType = batchInfo.ContentType,
                FileCount = batchInfo.FileCount,
                Files = new BatchItemInfo[batchInfo.FileCount]
            };

            for (int i = 0; i < batchInfo.FileCount; i++)
            {
                BatchItemInfo item = CreateUploadBatchItem(batchInfo.Files[i], string.Empty);
                retval.Files[i] = item == null ? new BatchItemInfo() : item;
            }

            return retval;
        }

        /// <summary>
        /// Returns a new item with the bare name from FileInfo.Name, the on-disk length and the
        /// type. With a token, the token is attached for the item upload; without one, the length
        /// is written back into the caller's item. Returns null when reading the file information
        /// fails, except in the case noted below.
        /// </summary>
        private BatchItemInfo CreateUploadBatchItem(BatchItemInfo item, string token)
        {
            BatchItemInfo iInfo = null;
            
            try
            {
                FileInfo info = new FileInfo(item.FileName);

                iInfo = new BatchItemInfo()
                {
                    FileType = item.FileType,
                    FileName = info.Name,
                    FileSize = info.Length,
                };

                if (!String.IsNullOrWhiteSpace(token))
                {
                    iInfo.BatchToken = token;
                }
                else
                {
                    // This write-back is how the local batch learns the real sizes before its
                    // files are sent.
                    item.FileSize = info.Length;
                }
            }
            // Only the upload pass rethrows a missing file, for its IOException handling; in the
            // batch-info pass, which runs on the worker thread, it falls to the catch below.
            catch (FileNotFoundException) when (!String.IsNullOrWhiteSpace(token))
            {
                throw;
            }
            catch(Exception fe)
            {
                SimpleLogger.LogError(new StringBuilder().AppendFormat("Create upload batch item failed: {0}", fe));
            }

            return iInfo;
        }

        /// <summary>
        /// Best effort: posts the server token as a JSON BatchItemInfo and ignores every exception,
        /// timeouts included; with no address it only writes to the event log.
        /// </summary>
        private void CancelBatchTransfer(string BatchToken)
        {
            if (String.IsNullOrEmpty(_serverIP))
            {
                EventLogger.Log("Server IP is empty, cannot do CancelBatchTransfer.");
                return;
            }

            string uri = new StringBuilder().AppendFormat("http://{0}:{1}/lcwcf/uploader/transfer?batch_cancel", 
                _serverIP, _uploadServerPort).ToString();

            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.ContentType = "application/json";
            req.Method = "POST";

            //mem
            StreamWriter mem = null;

            try
            {
                //write json to http stream
                BatchItemInfo bitemInfo = new BatchItemInfo() { BatchToken = BatchToken };
                mem = new StreamWriter(req.GetRequestStream());
                mem.Write(JSON.stringify(bitemInfo, false));
                mem.Flush();

                //get response
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                res.Close();
            }
            catch (Exception)
            {
                //let timeout pass, this should work
            }
            finally
            {
                if (mem != null) mem.Dispose();
            }
        }

        /// <summary>
        /// Registers a batch announced by the mobile side under a new GUID, which is returned to
        /// the caller and must accompany every item that follows.
        /// </summary>
        internal string BatchInfoArrived(BatchInfo bInfo)
        {
            string token = Guid.NewGuid().ToString();
            SimpleLogger.LogInfo("New download batch arrived: " + JSON.stringify(bInfo, false));

            UpdateBatchInfo(bInfo, token);
            _batchDic.TryAdd(token, bInfo);

            return token;
        }

        /// <summary>
        /// Only the current download batch can be cancelled. Items already final keep their state,
        /// and the rest become STAGE_ABORTED, which BatchItemArrived notices at its next chunk. Any
        /// other token, or no current batch, sets a CancelFailed response and records nothing in
        /// _lastError.
        /// </summary>
        internal void CancelRequestArrived(string batchToken)
        {
            if (_currentDownloadBatch is BatchInfo && _currentDownloadBatch.BatchToken == batchToken)
            {
                //cancel unfinished items only
                foreach (BatchItemInfo iInfo in _currentDownloadBatch.Files)
                {
                    if (iInfo.Stage < TransferStage.STAGE_COMPLETED)
                    {
                        UpdateDownloadBatchItemInfo(iInfo, TransferStage.STAGE_ABORTED, 0, 0);
                        SimpleLogger.LogInfo("cancel download item: " + iInfo.FileName);
                    }
                }
            }
            else
            {
                StringBuilder msg = _currentDownloadBatch == null ?
                     new StringBuilder().AppendFormat("Cancel failed since no batch was transferring currently.")
                    : new StringBuilder().AppendFormat("Cancel failed since batch token {0} is not same with current processing batch: {1}.",
                                                    batchToken, _currentDownloadBatch.BatchToken);
                SimpleLogger.LogInfo(msg);
                SetErrorResponse(msg, DownloadErrorCode.CancelFailed);
            }
        }

        /// <summary>
        /// Resets the batch and each of its items to a fresh state under the given token; AddTime
        /// holds local time as year, month and day, an underscore, then hours, minutes and seconds.
        /// Uploads start waiting. Downloads start transferring at once, get a save folder, a
        /// running monitor and a timeout handler, and take over as the current download batch.
        /// </summary>
        private void UpdateBatchInfo(BatchInfo bInfo, string batchToken, bool isUpload = false)
        {
            bInfo.BatchType = isUpload ? TransferType.Upload : TransferType.Download;
            bInfo.BatchToken = batchToken;
            bInfo.Stage = isUpload ? TransferStage.STAGE_WAITTING : TransferStage.STAGE_TRANSFERRING;
            bInfo.AddTime = DateTime.Now.ToLocalTime().ToString("yyyyMMdd_HHmmss");

            // The loop runs to FileCount, so Files must hold at least that many entries.
            for (int i = 0; i < bInfo.FileCount; i++)
            {
                BatchItemInfo bItem = bInfo.Files[i];

                bItem.BatchToken = batchToken;
                bItem.Stage = TransferStage.STAGE_WAITTING;
                bItem.ProgressValue = 0;
                bItem.FinishedSize = 0;

                if (isUpload && bItem.FileSize == 0)
                {
                    bItem.FileType = bInfo.ContentType;
                }
            }

            if (!isUpload)
            {
                bInfo.SavePath = GetDownloadFolder(bInfo.ContentType);

                //start monitor the download progress
                bInfo.StartBatchMonitor();
                bInfo.UpdateTime = DateTime.Now.ToLocalTime();
                // The handler is detached again when the batch completes, times out or is failed
                // by FailAllTransfer.
                bInfo.TimeOut += BatchDownload_TimeOut;

                //batch switch, set unfinished items of old batch to abort
                if (_currentDownloadBatch is BatchInfo)
                {
                    foreach (BatchItemInfo ii in _currentDownloadBatch.Files)
                    {
                        if (ii.Stage < TransferStage.STAGE_COMPLETED)
                        {
                            UpdateDownloadBatchItemInfo(ii, TransferStage.STAGE_ABORTED, 0, 0);
                        }
                    }
                }

                _currentDownloadBatch = bInfo;
            }
        }

        /// <summary>
        /// Invoked through the batch's TimeOut event or by FailAllTransfer; it fails the unfinished
        /// items, notifies listeners and drops the current download batch.
        /// </summary>
        private void BatchDownload_TimeOut(BatchInfo bInfo)
        {
            bInfo.TimeOut -= BatchDownload_TimeOut;
            FailBatchTransfer(bInfo);
            SendTransferMsg(bInfo);
            _currentDownloadBatch = null;
        }

        /// <summary>
        /// The guard keeps final stages final: an item at or above STAGE_COMPLETED can move only to
        /// another final stage, so a late progress update cannot revive an aborted item. While the
        /// batch runs, each update refreshes its UpdateTime. Once no item is below STAGE_COMPLETED,
        /// the batch stops its monitor, completes, detaches the timeout, notifies listeners and is
        /// released as current. The item's batch must be a download, otherwise ArgumentException is
        /// thrown.
        /// </summary>
        private void UpdateDownloadBatchItemInfo(BatchItemInfo bii, TransferStage its, double progress, long finished)
        {
            if (bii.Stage >= TransferStage.STAGE_COMPLETED && its < TransferStage.STAGE_COMPLETED) return;

            bii.Stage = its;
            bii.ProgressValue = progress;
            bii.FinishedSize = finished;

            if (_batchDic[bii.BatchToken].BatchType == TransferType.Download)
            {
                if (_batchDic[bii.BatchToken].Stage < TransferStage.STAGE_COMPLETED)
                {
                    _batchDic[bii.BatchToken].UpdateTime = DateTime.Now.ToLocalTime();

                    bool retval = false;
                    foreach (BatchItemInfo info in _batchDic[bii.BatchToken].Files)
                    {
                        if (info.Stage < TransferStage.STAGE_COMPLETED)
                        {
                            retval = true;
                            break;
                        }
                    }

                    if (!retval)
                    {
                        _batchDic[bii.BatchToken].StopBatchMonitor();
                        _batchDic[bii.BatchToken].Stage = TransferStage.STAGE_COMPLETED;
                        _batchDic[bii.BatchToken].TimeOut -= BatchDownload_TimeOut;
                        SendTransferMsg(_batchDic[bii.BatchToken]);
                        _currentDownloadBatch = null;
                    }
                }
            }
            else throw new ArgumentException("Check");
        }

        /// <summary>
        /// Uses the same final-stage guard as the download version but does no batch bookkeeping or
        /// notification; the first error code recorded for an item is kept and later ones are
        /// ignored. Throws ArgumentException if the item's batch is a download.
        /// </summary>
        private void UpdateUploadBatchItemInfo(BatchItemInfo bii, TransferStage its, double progress, long finished, UploadErrorCode? uec = null)
        {
            if (bii.Stage >= TransferStage.STAGE_COMPLETED && its < TransferStage.STAGE_COMPLETED) return;

            bii.Stage = its;
            bii.ProgressValue = progress;
            bii.FinishedSize = finished;

            if (_batchDic[bii.BatchToken].BatchType == TransferType.Upload)
            {
                if (uec is UploadErrorCode && !bii.UploadError.HasValue)
                    bii.UploadError = uec;
            }
            else
            {
                throw new ArgumentException("Check");
            }
        }

        /// <summary>
        /// Each status change goes out as a TransferStatusChanged callback carrying the whole
        /// batch, after its JSON is logged.
        /// </summary>
        private void SendTransferMsg(BatchInfo bInfo)
        {
            SimpleLogger.LogInfo("Send transfer changed event: " + JSON.stringify(bInfo, false));
            NotificationChannel.SharedInstance.PushMessage(
                new CallbackMessage(CallbackMessageType.TransferStatusChanged, bInfo));
        }

        /// <summary>
        /// Create download folder
        /// </summary>
        /// <param name="type">specify the content type to be transferred, file type not supported</param>
        /// <returns>The folder path to be created if the content type is supported 
        /// and the specified path is valid, otherwise empty string. </returns>
        private string GetDownloadFolder(TransferItemContentType type)
        {
            string path = string.Empty;
            string[] keys = new string[]
            {
                "VideoDownloadPath",
                "PhotoDownloadPath",
                "DocDownloadPath",
                "MusicDownloadPath"
            };

            // The table maps enum values 0, 1, 2 and so on to the keys in order, with one entry
            // fewer than the enum has values; with five values the loop runs four times, giving 0
            // to VideoDownloadPath through 3 to MusicDownloadPath.
            int cnt = Enum.GetValues(typeof(TransferItemContentType)).Length;
            Dictionary<TransferItemContentType, string> dic = new Dictionary<TransferItemContentType, string>();

            for (; --cnt > 0; )
            {
                int len = dic.Count;
                dic.Add((TransferItemContentType)len, keys[len]);
            }

            // For a type outside the table, path stays empty and the folder is built from the
            // timestamp alone.
            if (dic.ContainsKey(type))
            {
                // The base path is read per setting key for the last paired user.
                path = SettingConf.GetPathValue(dic[type], SettingConf.LastPairedUser);
            }
            else
            {
                SimpleLogger.LogError(new StringBuilder().
                    AppendFormat("Content type not supported yet: {0}:{1}", type, dic.Values));
            }

            // Each batch gets its own subfolder named by local time to the second, with a trailing
            // backslash; two batches in the same second share a folder, and CreateUniqueFileName
            // keeps their files apart.
            string downloadFolder = new StringBuilder().AppendFormat(
                "{0}\\{1:yyyyMMdd_HHmmss}\\", path, DateTime.Now.ToLocalTime()).ToString();

            try
            {
                if (!Directory.Exists(downloadFolder))
                {
                    Directory.CreateDirectory(downloadFolder);
                    SimpleLogger.LogInfo(new StringBuilder().AppendFormat(
                        "Created download folder success: {0}.", downloadFolder));
                }
            }
            catch (Exception e)
            {
                // A failure is only logged and the path is still returned; a missing folder then
                // surfaces as a DirectoryNotFoundException when the item file is created, which
                // SetResponse maps to DestinationStorageNotAvailable.
                SimpleLogger.LogError(new StringBuilder().AppendFormat("Cannot create download folder: {0}", e.Message));
            }

            return downloadFolder;
        }

        /// <summary>
        /// The last error reported for an item request; it is cleared at the start of each item
        /// check and after it is read.
        /// </summary>
        private ErrorDetail _lastError = null;
        /// <summary>
        /// Returns the stored error once and clears it, so a second call gets null.
        /// </summary>
        internal ErrorDetail LastErrorRequestArrived()
        {
            ErrorDetail retval = _lastError;

            _lastError = null; //clear history

            SimpleLogger.LogInfo(new StringBuilder()
                .AppendFormat("Last error returned to mobile: {0}:{1}.",
                    retval == null ? (object)string.Empty : retval.StatusCode,
                    retval == null ? string.Empty : retval.StatusDescription));

            return retval;
        }

        internal void BatchItemArrived(string BatchToken, int FileType, string FileName, long FileSize, Stream dataStream)
        {
            BatchItemInfo bii = null;

            //check result, it may modify SatusCode and StatusDescription
            if (!ExamineBatchItemRequest(BatchToken, FileType, FileName, FileSize, dataStream, out bii)) return;

            //set transferring status
            if (bii is BatchItemInfo && bii.Stage != TransferStage.STAGE_ABORTED)
            {
                // Marks the start of streaming, which also refreshes the batch's UpdateTime.
                UpdateDownloadBatchItemInfo(bii, TransferStage.STAGE_TRANSFERRING, 0, 0);
            }

            //buffer, read and write counter, progress
            string filePath = String.Empty;
            FileStream fStream = null;
            byte[] buffer = new byte[DOWNLOAD_BUFFER_LEN]; //1M init
            int read = 0;
            long total = 0;
            double progress = 0; //0: initial, 1: finished, -1: unknown
            long lastReport = 0;

            //result
            bool retval = true;
            Exception rsExcpetion = null;

            try
            {
                //data validation and security checking
                string checkedName = CreateUniqueFileName(_currentDownloadBatch.SavePath, Path.GetFileName(FileName));
                // Path.GetFileName already drops any directory part of the sender's name; the
                // full-path prefix check below rejects anything that still resolves outside the
                // save folder.
                filePath = Path.Combine(_currentDownloadBatch.SavePath, checkedName);

                string baseFolder = Path.GetFullPath(_currentDownloadBatch.SavePath);
                // Adding the separator stops a sibling folder whose name merely starts with the
                // same text from passing the prefix test.
                if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseFolder += Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(filePath).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UnauthorizedAccessException("File name is not allowed: " + FileName);
                }

                // The file is created before the free-space check, so a space failure leaves an
                // empty file, which the finally block deletes.
                fStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);

                DirectoryInfo dir = new DirectoryInfo(_currentDownloadBatch.SavePath);

                if (dir.Exists)
                {
                    DriveInfo diFreeSpace = new DriveInfo(dir.Root.FullName);

                    // at least 10 M of free space must remain
                    if (!diFreeSpace.IsReady || diFreeSpace.AvailableFreeSpace - FileSize < 10 * 1024 * 1024 )
                    {
                        // SetResponse maps 456 to DestinationSpaceNotEnough; for example, with 50
                        // MB free a 45 MB file would leave 5 MB and is refused.
                        throw new FaultException<int>(456);
                    }
                }

                // The item records the name actually written, for example "a_1.txt" when "a.txt"
                // was already taken.
                bii.FileName = FileName != checkedName ? checkedName : FileName;

                //file transfer _AND_ savefile
                while ((read = dataStream.Read(buffer, 0, DOWNLOAD_BUFFER_LEN)) > 0)
                {
                    // An abort from CancelRequestArrived, or from a newer batch taking over, shows
                    // up here between chunks.
                    if (bii.Stage == TransferStage.STAGE_ABORTED)
                    {
                        throw new FaultException<int>((int)DownloadErrorCode.Abort);
                    }

                    fStream.Write(buffer, 0, read);
                    total += read;
                    // Progress is relative to the announced size; -1 marks an unknown size when
                    // FileSize is zero.
                    progress = FileSize == 0 ? -1 : (1.0 * total) / FileSize;
                    UpdateDownloadBatchItemInfo(bii, TransferStage.STAGE_TRANSFERRING, progress, total);
                }

                // A stream that ends early, for example 4 MB received of an announced 5 MB, is
                // treated as aborted and the partial file deleted; more bytes than announced also
                // fail.
                if (retval && total != FileSize)
                    throw new FaultException<int>((int)DownloadErrorCode.Abort);
            }
            catch (Exception exector)
            {
                SimpleLogger.LogError("Download batch item failed: " + exector);
                retval = false;
                rsExcpetion = exector;
                // Any failure is recorded as STAGE_ABORTED on the item, whatever the cause; the
                // cause goes to the response instead.
                UpdateDownloadBatchItemInfo(bii, TransferStage.STAGE_ABORTED, 0, 0);

            }
            finally
            {
                SimpleLogger.LogInfo("Download batch item success: " + retval);
                // Both streams are closed here on every path, the incoming request stream
                // included.
                if (dataStream != null) dataStream.Dispose();
                if (fStream != null) fStream.Dispose();

                // On failure the partial file is removed, and the mapped error is set both in
                // _lastError and in the HTTP response.
                if (!retval)
                {
                    //delete uncompleted file
                    try
                    {
                        FileInfo fi = new FileInfo(filePath);
                        if (fi.Exists) fi.Delete();
                    }
                    catch (Exception de)
                    {
                        SimpleLogger.LogError("Delete file error: " + de);
                    }

                    SetResponse(rsExcpetion, filePath, bii.FileName);
                }
                else
                {
                    // This is the only place an item reaches STAGE_COMPLETED, which can in turn
                    // complete the whole batch.
                    UpdateDownloadBatchItemInfo(bii, TransferStage.STAGE_COMPLETED, progress, total);
                }
            }
        }

        /// <summary>
        ///  create unique file name, like "1.jpg" => "1_1.jpg"
        /// </summary>
        /// <param name="folder">full path to folder</param>
        /// <param name="fileName">specified file name</param>
        /// <param name="maxAttempts">max try count</param>
        private string CreateUniqueFileName(string folder, string fileName, int maxAttempts = 1024)
        {
            string fname = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);

            // Tries the name itself, then "report_1.pdf", "report_2.pdf" and so on up to suffix
            // maxAttempts minus one; a probe that throws is logged and the next suffix is tried.
            for (int i = 0; i < maxAttempts; ++i)
            {
                string name = i == 0 ? fileName : string.Format("{0}_{1}{2}", fname, i, extension);
                try
                {
                    FileInfo info = new FileInfo(Path.Combine(folder, name));                    
                    if (!info.Exists)
                        return name;
                }
                catch (Exception e)
                {
                    SimpleLogger.LogError("CreateUniqueFileName occur exception: " + e);
                }
            }

            // With the default limit, 1024 names already taken in a row makes the item fail.
            throw new Exception("Could not create unique filename for this file: " + fileName);
        }

        /// <summary>
        /// Writes into WebOperationContext.Current, so it works only on a thread serving a WCF web
        /// request; the DownloadErrorCode value is used directly as the HTTP status code.
        /// </summary>
        private void SetErrorResponse(StringBuilder msg, DownloadErrorCode chsc)
        {
            SimpleLogger.LogInfo("SetErrorResponse to client: " + chsc + ": " + msg);
            WebOperationContext.Current.OutgoingResponse.StatusCode = (HttpStatusCode) chsc;
            WebOperationContext.Current.OutgoingResponse.StatusDescription = msg.ToString();
        }

        /// <summary>
        /// Maps a failed item's exception to a code: a missing folder to
        /// DestinationStorageNotAvailable, the 456 fault from the space check to
        /// DestinationSpaceNotEnough, and anything else (a cancel, a short stream, a rejected name
        /// or other I/O) to Abort. Stores the result in _lastError as well as in the response.
        /// </summary>
        private void SetResponse(Exception exception, string filePath, string fileName)
        {
            StringBuilder msg = null;
            DownloadErrorCode chsc;
            

            if (exception is DirectoryNotFoundException)
            {
                msg = new StringBuilder().AppendFormat("Cannot write file to specified folder: {0}.", filePath);
                chsc = DownloadErrorCode.DestinationStorageNotAvailable;
            }
            else if (exception is FaultException<int> && ((FaultException<int>)exception).Detail == 456)
            {
                msg = new StringBuilder().AppendFormat("Cannot write file to specified folder: {0}.", filePath);
                chsc = DownloadErrorCode.DestinationSpaceNotEnough;
            }
            else
            {
                msg = new StringBuilder().AppendFormat("Batch item transfer was aborted, file was deleted: {0}", fileName);
                chsc = DownloadErrorCode.Abort;
            }

            _lastError = new ErrorDetail()
            {
                StatusCode = chsc,
                StatusDescription = msg.ToString()
            };

            SetErrorResponse(msg, chsc);
        }

        /// <summary>
        /// Checks, in order, the batch token against the current download batch, the file type
        /// against its ContentType, and the item match by a hash of token and name; the first
        /// failure sets _lastError and the response and returns false.
        /// </summary>
        private bool ExamineBatchItemRequest(string BatchToken, int FileType, string FileName, long FileSize, Stream dataStream, out BatchItemInfo file)
        {
            _lastError = null;

            StringBuilder msg = null;
            
            DownloadErrorCode chsc = DownloadErrorCode.TokenNotMatched;
            IEnumerable<BatchItemInfo> result = null;

            if (_currentDownloadBatch == null || _currentDownloadBatch.BatchToken != BatchToken)
            {
                msg = new StringBuilder();

                msg.AppendFormat("Cannot start a file transfer using this batch token: {0}. Server side token: {1}.",
                          BatchToken, _currentDownloadBatch == null ? string.Empty : _currentDownloadBatch.BatchToken);

                chsc = DownloadErrorCode.TokenNotMatched;
            }
            else if (_currentDownloadBatch.ContentType != (TransferItemContentType)FileType)
            {
                msg = new StringBuilder();

                msg.AppendFormat("Cannot start a file transfer using this file type: {0}. Server side file type: {1}.",
                          (TransferItemContentType)FileType, _currentDownloadBatch.ContentType);

                chsc = DownloadErrorCode.FileTypeNotMatched;
            }
            else
            {
                // The query is lazy, so each Count, First or ElementAt below runs it again over
                // the items.
                result = from f in _currentDownloadBatch.Files
                         where f.GetHashCode() == BatchItemInfo.GetHashCode(BatchToken, FileName)
                         select f;

                if (result.Count() < 1) 
                {
                    msg = new StringBuilder();

                    msg.AppendFormat("Cannot start a file transfer using this file name since file name match failed: {0}.", FileName);
                    chsc = DownloadErrorCode.FileNameNotMatched;
                }
            }

            if (msg is StringBuilder && msg.Length > 0)
            {
                _lastError = new ErrorDetail()
                {
                    StatusCode = chsc,
                    StatusDescription = msg.ToString()
                };

                SetErrorResponse(msg, chsc);

                file = null;
                return false;
            }

            // Reached only when all three checks passed, so the query has at least one match.
            file = result.First();

            // When the first matching item is no longer waiting, as with a second file of the same
            // name in one batch, the second match is used; if there is none, false is returned
            // without any error response being set.
            if (file.Stage != TransferStage.STAGE_WAITTING)
            {
                if (result.Count() > 1)
                    file = result.ElementAt(1);
                else
                {
                    file = null; 
                    SimpleLogger.LogError("Download file name error: " + FileName);
                    return false;
                }
            }

            return true;
        }
    }
}
