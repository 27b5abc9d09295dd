/*
 * Runs one background upload or download for a media item and keeps its queue slot, status and
 * progress in step with the transfer manager. StartTransfer picks the direction: local camera
 * items go through CreatUploadOperation and HandleUploadAsync, while network or app items go
 * through GetDownloadDestFile, StartDownload and HandleDownloadAsync. Both handlers report
 * progress through callbacks that set ProgressValue, and each ends in DoneItem or a negative
 * status code. A negative code in the UpdateDownloadStatus override frees the slot and starts the
 * next waiting item, with at most five transfers running. The shared CancellationTokenSource ties
 * starting, cancelling and retrying together, so whether it is null decides whether a transfer can
 * still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.UI.Xaml;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using Windows.Networking.BackgroundTransfer;
using CoreLib;
using Windows.Networking.Connectivity;
using System.Net.NetworkInformation;
using CoreLib.Common;
using AirGetConfigure;
using System.Net.Http;

namespace CoreLib
{
    public class TransferItem : UpDownloadProgressInformation
    {
        /// <summary>
        /// Shared by both handlers as their cancel source. Cancel and CanCelTransfer cancel,
        /// dispose and null it, DoneItem nulls it, and DoTransferAgain makes a new one. A handler
        /// started while it is null throws and reports failure.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private UploadOperation _upload;
        public string UploadTaskId { get; set; }

        private DownloadOperation _download;
        private BackgroundTransferStatus _transferstatus;
        public string DownloadedPath { get; set; }
        public string SkydriveUploadId { get; set; }
        /// <summary>
        /// Retry budget for StartDownload. Each matching COM failure uses one, so starting from 2
        /// at most two automatic retries happen, and nothing in this class refills it.
        /// </summary>
        int bNeedRetry = 2;
        /// <summary>
        /// Cached upload target. SetTransferItem may fill it together with strUploadId; otherwise
        /// CreatUploadOperation reads it from the current DLNA folder on first use.
        /// </summary>
        private Uri _uploadUri;
        string strUploadId = string.Empty;

        #region 上传
        private object _SourceViewItem;
        public object SourceViewItem
        {
            get { return _SourceViewItem; }
            set { if (_SourceViewItem != value) { _SourceViewItem = value; OnPropertyChanged("SourceViewItem"); } }
        }

        /// <summary>
        /// Builds the background upload of one file. It returns null when no upload URI can be
        /// found, which StartUpload turns into status -2.
        /// </summary>
        private UploadOperation CreatUploadOperation(StorageFile sf)
        {
            if (_uploadUri == null)
            {
                _uploadUri = (DlnaFileExplore.Theonly.StorageFolder as DlnaMediaItem).DlnaStorageFolder.GetMediaItemBasicProperties().UploadUri;
            }
            if (_uploadUri == null)
                return null;

            // The parent container id is only looked up when SetTransferItem did not already
            // supply one.
            if (string.IsNullOrEmpty(strUploadId))
                strUploadId = DlnaFileExplore.Theonly.GetCurContainerStrID();
            EventLogger.Log("the upload path is = " + _uploadUri + "& parent = " + strUploadId);
            BackgroundUploader uploader = new BackgroundUploader();
            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            // The form-data header is sent Base64-encoded from its UTF-8 bytes, so non-ASCII file
            // names still fit in header text. For example, parent "7" and file "a.jpg" give
            // form-data; parent="7"; filename="a.jpg" before encoding.
            string contentType = System.String.Format("form-data; parent=\"{0}\"; filename=\"{1}\"", strUploadId, sf.Name);
            uploader.SetRequestHeader("Content-Disposition", System.Convert.ToBase64String(utf8.GetBytes(contentType)));
            uploader.Method = "POST";
            return uploader.CreateUpload(_uploadUri, sf);
        }

        public void StartUpload(bool bRetry = false)
        {
            // Only camera-roll items (the Camera source) are uploaded; other source types return
            // without any status change.
            if (MediaStorageItem.SourceType == MediaLibraryDef.Source_Type.Camera)
            {
                LocalStorageItem loc = MediaStorageItem as LocalStorageItem;
                _upload = CreatUploadOperation(loc.LocalStorageFolder as StorageFile);
                if (_upload != null)
                {
                    // The operation Guid is stored before the handler starts, and Cancel later
                    // clears it.
                    transferGuid = _upload.Guid;
                    // HandleUploadAsync is async void, so this returns as soon as the upload
                    // reaches its first await, and the outcome arrives later through status
                    // updates.
                    HandleUploadAsync(_upload);
                    return;
                }
                else
                {
                    UpdateDownloadStatus(-2);
                }
            }
        }
        #endregion

        #region 下载
        /// <summary>
        /// Creates the destination file: app items go to the apps backup folder as Name plus
        /// ".apk", all other items go to the download folder for their type under FullName.
        /// GenerateUniqueName keeps existing files from being overwritten. Exceptions are rethrown
        /// to StartDownload, which retries or marks the item -2.
        /// </summary>
        public async Task<StorageFile> GetDownloadDestFile()
        {
            try
            {
                StorageFile destinationFile = null;
                if (ItemType == MediaCommonInformation.eItemType.App_type)
                {
                    var all = await Utils.GetAppsBackUpFolder();
                    destinationFile = await all.CreateFileAsync(Name.Trim() + ".apk",
                                          CreationCollisionOption.GenerateUniqueName);
                }
                else
                {
                    var all = await Utils.GetDownloadFolderNew(ItemType);
                    destinationFile = await all.CreateFileAsync(FullName.Trim(),
                                          CreationCollisionOption.GenerateUniqueName);
                }
                return destinationFile;
            }
            catch (Exception)
            {
                throw;
            }
        }


        public async Task StartDownload()
        {
            try
            {
                // A malformed Path throws here and lands in the general catch with status -2.
                Uri source = new Uri(Path.Trim());
                UpdateDownloadStatus(0);
                UpdateDetails(0);

                var destinationFile = await GetDownloadDestFile();
                if (destinationFile != null)
                {
                    // Name takes the generated unique name, for example "song (2).mp3" when
                    // "song.mp3" already exists, so the display name and DownloadedPath match the
                    // file actually written.
                    Name = destinationFile.Name;
                    DownloadedPath = destinationFile.Path;
                    UpdateTransferItem2DB();
                    BackgroundDownloader downloader = new BackgroundDownloader();
                    if (IsDlnaSource())
                    {
                        DlnaMediaItem dlna_item = MediaStorageItem as DlnaMediaItem;
                        if (dlna_item != null && dlna_item.DlnaStorageFolder != null && dlna_item.DlnaStorageFolder.ProtocolInfo != null)
                        {
                            Gallaria.DLNAWinRT.DlnaProtocolInfoRT pinfo = dlna_item.DlnaStorageFolder.ProtocolInfo;
                            // For DLNA sources the transferMode header follows the server's
                            // protocol info, with Background preferred over Streaming; when
                            // neither flag is set, no header is sent.
                            if (pinfo.TM_B)
                            {
                                downloader.SetRequestHeader("transferMode.dlna.org", "Background");
                            }
                            else if (pinfo.TM_S)
                            {
                                downloader.SetRequestHeader("transferMode.dlna.org", "Streaming");
                            }
                        }
                    }

                    _download = downloader.CreateDownload(source, destinationFile);
                    if (_download != null)
                    {
                        transferGuid = _download.Guid;
                        // true means a fresh StartAsync rather than reattaching to an existing
                        // operation.
                        await HandleDownloadAsync(true);
                    }
                    else
                    {
                        UpdateDownloadStatus(-2);
                    }
                }
            }
            catch (COMException ex)
            {
                EventLogger.Log("TransferItem class StartDownload function got an exception = " + ex.Message);
                // A retry happens only for this specific HRESULT while budget is left. Any other
                // COM failure, or an exhausted budget, becomes status -2.
                if (ex.HResult == unchecked((int)0x800700B7) && this.bNeedRetry > 0)
                {
                    this.bNeedRetry--;
                    this.DoTransferAgain();
                }
                else
                {
                    UpdateDownloadStatus(-2);
                    PushToast(true);
                }
            }
            catch (Exception ex)
            {
                UpdateDownloadStatus(-2);
                // The second PushToast argument flags one specific HResult value.
                PushToast(true, ex.HResult == -2145844845);
                EventLogger.Log("TransferItem class StartDownload function got an exception = " + ex.Message);
            }
        }
        #endregion

        public async void Remove()
        {
            Cancel();
        }

        /// <summary>
        /// Only the first call acts, because it nulls _cts; later calls, and calls after DoneItem,
        /// do nothing. Status -3 is negative, so the override also frees the queue slot and flags
        /// the item Failed. For a download the partly written result file is deleted without
        /// waiting for the deletion.
        /// </summary>
        public void Cancel()
        {
            try
            {
                if (null != _cts)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                    transferGuid = new Guid();
                    UpdateDownloadStatus(-3);
                    if (_download != null)
                    {
                        _download.ResultFile.DeleteAsync();
                    }
                }
            }
            catch (Exception ee)
            {
                EventLogger.Log("TransferItem class Cancel function got an exception = " + ee.Message);
            }
        }

        /// <summary>
        /// Status 0 is not negative, so the override leaves the queues alone, and RemoveOldAddNew
        /// here hands the slot to the next item. Nulling _cts turns a later Cancel into a no-op.
        /// </summary>
        private void DoneItem()
        {
            ProgressValue = 100;
            _cts = null;
            UpdateDownloadStatus(0);

            TransferMgr.TheOnly.AddtoTransferDoneQueue(this);
            TransferMgr.TheOnly.RemoveItem(this);
            RemoveOldAddNew();
        }

        private void RemoveOldAddNew()
        {
            // While the manager's RefuseChangeQueueState is set, nothing moves. Otherwise this
            // item leaves the transferring queue, and the oldest waiting item is started if fewer
            // than five remain. Example: four still running and two waiting means the first
            // waiting item starts, making five.
            if (TransferMgr.TheOnly.RefuseChangeQueueState == false)
            {
                TransferMgr.TheOnly.TransferringQueue.Remove(this);
                if (TransferMgr.TheOnly.WaittingQueue.Count > 0 && 
                    TransferMgr.TheOnly.TransferringQueue.Count < 5)
                {
                    var next = TransferMgr.TheOnly.WaittingQueue.ElementAt(0);
                    // The head is taken off the waiting queue before it is started, so a start
                    // that fails at once cannot pick the same item again.
                    TransferMgr.TheOnly.WaittingQueue.RemoveAt(0);
                    TransferMgr.TheOnly.TransferringQueue.Add(next);
                    (next as TransferItem).StartTransfer();
                }
            }
            
        }

        /// <summary>
        /// Sets full progress, records the Cloud state and shows the cloud mark.
        /// </summary>
        private async void CloudItem()
        {
            ProgressValue = 100;
            await UpdateFlag(TransferState.Cloud);
            cloudMarkIconVisibility = Visibility.Visible;
        }
        private async void TransferProgress(UploadOperation Upload)
        {
            // Moves the stored state to Process only on a report where the operation has left Idle
            // while _transferstatus is still Idle.
            if (_transferstatus == BackgroundTransferStatus.Idle && Upload.Progress.Status != BackgroundTransferStatus.Idle)
            {
                await UpdateFlag(TransferState.Process);
            }

            if (Upload.Progress.TotalBytesToSend > 0)
            {
                // The percentage uses integer division and truncates: 1023 of 2048 bytes gives
                // 102300 / 2048 = 49. It is skipped while the total is unknown (zero), so there is
                // no division by zero.
                ProgressValue = (Upload.Progress.BytesSent * 100) / (Upload.Progress.TotalBytesToSend);
            }
            UpdateDetails(Upload.Progress.BytesSent);
        }
        private async void DownloadProgress(DownloadOperation download)
        {
            try
            {
                if (_transferstatus == BackgroundTransferStatus.Idle && download.Progress.Status != BackgroundTransferStatus.Idle)
                {
                    await UpdateFlag(TransferState.Process);
                }

                if (download.Progress.TotalBytesToReceive > 0)
                {
                    // Size grows to the server's total when it is unknown or smaller, and FileSize
                    // is cleared at the same time.
                    if (Size <= 0  || Size < download.Progress.TotalBytesToReceive)
                    {
                        Size = download.Progress.TotalBytesToReceive;
                        FileSize = "";
                    }
                }
                
                if (download.Progress.TotalBytesToReceive > 0)
                {
                    ProgressValue = (download.Progress.BytesReceived * 100) / (download.Progress.TotalBytesToReceive);
                }
                else if (Size > 0)
                {
                    ProgressValue = (download.Progress.BytesReceived * 100) / (Size);                    
                }
                UpdateDetails(download.Progress.BytesReceived);
            }
            catch (Exception e)
            {
                EventLogger.Log("TransferItem class DownloadProgress function got an exception = " + e.Message);
            }
        }

        public async Task UpdateTransferItem2DB()
        {
        }


        /// <summary>
        /// Writes only when history saving is on and the state actually changes, so repeated calls
        /// with the same state do not repeat the database update.
        /// </summary>
        public async Task UpdateFlag(TransferState flag)
        {
            if (ConfigureDef.bTransferHistorySaved && Transferstate != flag)
            {
                Transferstate = flag;
                if (ConfigureDef.bTransferHistorySaved)
                {
                    await UpdateTransferItem2DB();
                }
            }
        }

        private async void HandleUploadAsync(UploadOperation op)
        {
            try
            {
                Progress<UploadOperation> progress = new Progress<UploadOperation>(TransferProgress);
                // A null _cts (after Cancel or DoneItem) throws into the general catch below,
                // which reports status -1.
                if (_cts == null)
                    throw new System.Exception();
                await _upload.StartAsync().AsTask(_cts.Token, progress);

                // Success means every byte was sent; an operation that ends short is failed with
                // -1.
                if (_upload.Progress.BytesSent == _upload.Progress.TotalBytesToSend)
                {
                    DoneItem();
                }
                else
                {
                    UpdateDownloadStatus(-1);
                    PushToast(false);
                }
            }
            catch (TaskCanceledException tc)
            {
                // Cancellation is only logged, because the canceller has already set status -3.
                EventLogger.Log("TransferItem class HandleUploadAsync function got an cancel exception = " + tc.Message);
            }
            catch (Exception ex)
            {
                EventLogger.Log("TransferItem class HandleUploadAsync function got an exception = " + ex.Message);
                UpdateDownloadStatus(-1);
                PushToast(false);
            }
        }


        private void PushToast(bool bDownload, bool bspecial = false)
        {
        }

        /// <summary>
        /// The base status is handled first. Any negative code (-1 handler failure, -2 start
        /// failure, -3 cancel) then frees this item's slot, starts the next waiting one and records
        /// Failed.
        /// </summary>
        public override async void UpdateDownloadStatus(int resultcode)
        {
            base.UpdateDownloadStatus(resultcode);
            if (resultcode < 0)
            {
                RemoveOldAddNew();
                await UpdateFlag(TransferState.Failed);
            }
        }

        /// <summary>
        /// Returns false and does nothing while any network is available. Only when offline does it
        /// cancel the token of a pending download or upload, set -3 and return true.
        /// </summary>
        public bool CanCelTransfer()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            if (_download != null )
            {
                try
                {
                    if(_cts != null)
                    {
                        _cts.Cancel();
                        _cts.Dispose();
                        _cts = null;
                    }
                }
                catch (Exception ee)
                {
                    EventLogger.Log("TransferItem class CanCelTransfer function got an exception = " + ee.Message);
                }
            }

            try
            {
                if (_upload != null && _cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }
            }
            catch (Exception ee)
            {
                EventLogger.Log("TransferItem class CanCelTransfer function got an exception = " + ee.Message);
            }

            UpdateDownloadStatus(-3);
            if(cloudMarkIconVisibility == Visibility.Collapsed && Transferstate == TransferState.Process)
            {
                SyncUtils.RunSync(UpdateFlag(TransferState.Process));
            }

            return true;
        }

        /// <summary>
        /// Local items upload, network-source or app items download, and anything else is left
        /// untouched. StartDownload is not awaited, so the returned task completes once the
        /// download reaches its first await. bRetry is passed on only to StartUpload.
        /// </summary>
        public async Task StartTransfer(bool bRetry = false)
        {
            if (IsLocalSource())
            {
                StartUpload(bRetry);
            }
            else if (MediaLibraryDef.SourceFromNetWork(MediaStorageItem.SourceType) || ItemType == MediaCommonInformation.eItemType.App_type)
            {
                StartDownload();
            }
        }
        /// <summary>
        /// start=true begins a new operation; false attaches to one already running in the
        /// background transfer service.
        /// </summary>
        private async Task HandleDownloadAsync(bool start)
        {
            try
            {
                Progress<DownloadOperation> progressCallback = new Progress<DownloadOperation>(DownloadProgress);
                

                // A null _cts throws into the general catch and reports status -1 before anything
                // is started.
                if (_cts == null)
                    throw new System.Exception();
                if (start)
                {
                    await _download.StartAsync().AsTask(_cts.Token, progressCallback);
                }
                else
                {
                    await _download.AttachAsync().AsTask(_cts.Token, progressCallback);
                }

                if (_download.Progress.BytesReceived == _download.Progress.TotalBytesToReceive)
                {
                    // On success Path switches from the remote URI to the local result file, then
                    // DoneItem frees the slot before the completion time is stamped.
                    Path = _download.ResultFile.Path;
                    DoneItem();
                    CompetedTime = CoreLib.Utils.GetCurrentTime();
                }
                else
                {
                    UpdateDownloadStatus(-1);
                    PushToast(true);
                }
            }
            catch (TaskCanceledException tc)
            {
                EventLogger.Log("TransferItem class HandleDownloadAsync function got an cancel exception = " + tc.Message);
            }
            catch (Exception ex)
            {
                EventLogger.Log("TransferItem class HandleDownloadAsync function got an exception = " + ex.Message);
                UpdateDownloadStatus(-1);
                PushToast(true, ex.HResult == -2145844845);
            }
        }

        /// <summary>
        /// Resets progress and status, then permanently deletes any partial download, ignoring
        /// errors such as a file already gone. It recreates _cts if a cancel or finish nulled it,
        /// then builds a new operation through StartTransfer with bRetry true.
        /// </summary>
        public async void DoTransferAgain()
        {
            ProgressValue = 0;
            UpdateDownloadStatus(0);
            
            if (_download != null)
            {
                try
                {
                    await _download.ResultFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                }
                catch
                { }
            }


            if (_cts == null)
            {
                _cts = new CancellationTokenSource();
            }
            StartTransfer(true);
        }


        /// <summary>
        /// eHG_Media yields an empty string. DLNA items use the selected device's model name when
        /// they carry a device or are apps. SkyDrive gets a fixed name, and all other types get the
        /// localized "Local" string.
        /// </summary>
        public string CurDeviceName(MediaLibraryDef.Source_Type sourceType)
        {
            string deviceName = "";
            switch (sourceType)
            {
                case MediaLibraryDef.Source_Type.eHG_Media:
                    break;
                case MediaLibraryDef.Source_Type.Dlna_Media:
                    if (MediaStorageItem is DlnaMediaItem && (MediaStorageItem as DlnaMediaItem).DlnaDev != null)
                    {
                        deviceName = DlnaEngine.SelectedDevice.CurDev.ModleName;
                    }
                    else if (ItemType == MediaCommonInformation.eItemType.App_type)
                    {
                        deviceName = DlnaEngine.SelectedDevice.CurDev.ModleName;
                    }
                    break;
                case MediaLibraryDef.Source_Type.SkyDrive_Media:
                    deviceName = "SkyDrive";
                    break;
                default:
                    deviceName = AppResouceLibrary.ResourceLib.GetString("Local");
                    break;
            }
            return deviceName;
        }

        /// <summary>
        /// Network sources are downloaded to this device. Other sources are uploaded to the
        /// selected DLNA device, whose model name is returned.
        /// </summary>
        public string CurDestinationName(MediaLibraryDef.Source_Type sourceType)
        {
            string destinationName = "Air get";
            if (MediaLibraryDef.SourceFromNetWork(sourceType))
            {
                destinationName = AppResouceLibrary.ResourceLib.GetString("Local");
            }
            else
            {
                destinationName = DlnaEngine.SelectedDevice.CurDev.ModleName;
            }
            return destinationName;
        }

        string GetUpDownloadSrcAndDesDescrition(MediaLibraryDef.Source_Type sourceType)
        {
            // The "DevicetoLocal" resource is used as a format string, receiving the source name
            // as argument 0 and the destination name as argument 1.
            return string.Format(AppResouceLibrary.ResourceLib.GetString("DevicetoLocal"), CurDeviceName(sourceType), CurDestinationName(sourceType));
        }

        #region  static function
        /// <summary>
        /// Fills a transfer row from a media item: copies its data, keeps the item as
        /// SourceViewItem, builds the source-to-destination text and marks the row for the transfer
        /// display.
        /// </summary>
        public static TransferItem SetTransferItem(ref TransferItem item, MediaCommonInformation infor)
        {
            item.CopyFrom(infor);
            item.SourceViewItem = infor;

            // Convert.ToInt32 turns true into 1 and false into 0, and in Windows.UI.Xaml
            // Visibility 0 is Visible and 1 is Collapsed. So a network source collapses the upload
            // icon, and a local source collapses the download icon.
            item.upLoadIconVisibility = (Visibility)Convert.ToInt32(MediaLibraryDef.SourceFromNetWork(infor.MediaStorageItem.SourceType));
            item.downLoadIconVisibility = (Visibility)Convert.ToInt32(infor.IsLocalSource());

            item.SrcAndDesDescription = item.GetUpDownloadSrcAndDesDescrition(infor.MediaStorageItem.SourceType);
            item.Size = infor.Size;

            item.UIColumnSpan = 2;
            item.DisplayUIType = CoreLib.Common.BindableBase.eDisplayUIType.Transfer_type;
            // Items whose upload icon is Visible (non-network sources) get the upload URI and the
            // manager's UploadFolderId now. CreatUploadOperation then uses these instead of the
            // current folder's container id.
            if (item.upLoadIconVisibility == Visibility.Visible)
            {
                item._uploadUri = (DlnaFileExplore.Theonly.StorageFolder as DlnaMediaItem).DlnaStorageFolder.GetMediaItemBasicProperties().UploadUri;
                item.strUploadId = TransferMgr.TheOnly.UploadFolderId;
            }
            return item;
        }
        #endregion
    }
}
