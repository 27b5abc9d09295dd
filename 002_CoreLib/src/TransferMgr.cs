/*
 * Keeps one shared manager that turns chosen media into TransferItem entries. Items come in
 * through the AddtoTransferQueue overloads and pass a free-version type check in
 * AddtoTransferQueueOrWaringQueue. The private overload then skips any item whose HashVal is
 * already in TransferQueue, adds the rest to TransferQueue, and either starts them in
 * TransferringQueue or parks them in WaittingQueue once MaxTransferCount are running. A finished
 * cloud upload arrives through UpdateCloudUploadTask, which moves the matching item into
 * TransferDoneQueue. RefuseChangeQueueState blocks new queuing while running transfers are
 * cancelled.
 */
using AppResouceLibrary;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace CoreLib
{
    public class TransferMgr
    {
        /// <summary>
        /// Built when the type is first used; the protected constructor means other code reaches it
        /// through TheOnly.
        /// </summary>
        private static readonly TransferMgr _theOneandOnly = new TransferMgr();
        /// <summary>
        /// While true, the private AddtoTransferQueue(MediaCommonInformation) drops new items;
        /// CancelTransferringAndClearBufferQueue raises it around its clearing.
        /// </summary>
        public bool RefuseChangeQueueState;
        /// <summary>
        /// With 5 items in TransferringQueue, a sixth queued item goes to WaittingQueue instead of
        /// starting.
        /// </summary>
        public const int MaxTransferCount = 5;
        public string UploadFolderId { set; get; }
        /// <summary>
        /// Set when free mode refuses a type that is not an image or document; AskUserTransferStart
        /// reads it and ClearUserSelected resets it.
        /// </summary>
        private bool bExistPremiumType = false;
        public static TransferMgr TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        /// <summary>
        /// Only UpdateCloudUploadTask takes this lock; other queue changes run without it.
        /// </summary>
        private object lockobj = new object();
        public ObservableVector TransferringQueue = new ObservableVector();
        public ObservableVector WaittingQueue = new ObservableVector();
        protected TransferMgr()
        {
            TransferQueue = new ObservableVector();
            TransferDoneQueue = new ObservableVector();
            TransferWarningQueue = new ObservableVector();
        }
        public ObservableVector TransferQueue { get; set; }
        public ObservableVector TransferWarningQueue { get; set; }
        public ObservableVector TransferDoneQueue { get; set; }

        public void RemoveItem(TransferItem item)
        {
            TransferQueue.Remove(item);
        }

        public void RemoveAllItems()
        {
            // Each item's Remove runs before the queues are cleared; TransferringQueue and
            // WaittingQueue are left as they are here.
            foreach (TransferItem item in TransferQueue)
            {
                item.Remove();
            }

            TransferQueue.Clear();
            TransferDoneQueue.Clear();
            ClearUserSelected();
            System.GC.Collect();
        }

        public void ClearBufferQueue()
        {
            TransferringQueue.Clear();
            WaittingQueue.Clear();
        }

        public void RemoveNoneSupportItems()
        {
            // Loops over a ToList copy so that RemoveItem can change TransferQueue without
            // changing the sequence being enumerated.
            foreach (TransferItem item in TransferQueue.Cast<TransferItem>().ToList())
            {
                if (MediaCommonInformation.eItemType.Video_type == item.ItemType)
                {
                    item.Remove();
                    RemoveItem(item);
                }
            }
            ClearUserSelected();
            System.GC.Collect();
        }

        /// <summary>
        /// Clears the caller's queue rather than TransferQueue, after cancelling running items and
        /// emptying both buffer queues.
        /// </summary>
        public void RemoveAllItems(ObservableVector uiQueue)
        {
            CancelTransferringAndClearBufferQueue();
            uiQueue.Clear();
            ClearUserSelected();
            System.GC.Collect();
        }

        private void CancelTransferringAndClearBufferQueue()
        {
            // Raised before clearing so that no item can be queued while the queues are
            // half-emptied.
            RefuseChangeQueueState = true;
            WaittingQueue.Clear();
            foreach (TransferItem item in TransferringQueue)
            {
                item.Remove();
            }
            TransferringQueue.Clear();
            RefuseChangeQueueState = false;

        }

        public async Task SavetoLog()
        {

        }

        public async Task AddtoTransferQueue(ListViewBase mediaView)
        {
            // Null selections are skipped; the free-mode check may still refuse an item silently.
            foreach (MediaCommonInformation item in mediaView.SelectedItems)
            {
                if (item == null) continue;
                AddtoTransferQueueOrWaringQueue(item);
            }
        }

        /// <summary>
        /// All-or-nothing: sizes add up as files are read, and if the total passes the device's
        /// free space, a message is shown and nothing is queued. Example: free space 100 MB, files
        /// of 60 MB and 50 MB; the total reaches 110 MB on the second file, so even the first file
        /// is not queued.
        /// </summary>
        public async Task AddtoTransferQueue(IReadOnlyList<StorageFile> storageFiles)
        {
            List<MediaCommonInformation> itemList = new List<MediaCommonInformation>();
            ulong totalSize = 0;
            long remainSize = await DlnaEngine.SelectedDevice.MediaDevice.GetDeviceFreeSize(UploadFolderId);
            bool bContinue = true;
            foreach (StorageFile f in storageFiles)
            {
                var item = await Folder2UI.SetSpecificItem(f, true, true);
                if (item != null)
                {
                    totalSize += await GetMediaCommonInformationStoreageSize(item);
                    // The ulong total is cast to long to compare it with the signed free-space
                    // value.
                    if ((long)totalSize > remainSize)
                    {
                        await Utils.ShowMessage(ResourceLib.GetString("NotEnoughSpace"));
                        bContinue = false;
                        break;
                    }
                    itemList.Add(item);
                }
            }
            if (bContinue)
            {
                foreach (MediaCommonInformation item in itemList)
                {
                    AddtoTransferQueueOrWaringQueue(item);
                }
            }
        }

        /// <summary>
        /// Gives the file's size only when LocalStorageFolder is really a file, and 0 otherwise, so
        /// such items add nothing to the space check. Requires MediaStorageItem to be a
        /// LocalStorageItem.
        /// </summary>
        public async Task<ulong> GetMediaCommonInformationStoreageSize(MediaCommonInformation item)
        {
            if (null != (item.MediaStorageItem as LocalStorageItem).LocalStorageFolder as IStorageFile)
            {
                var local = (item.MediaStorageItem as LocalStorageItem).LocalStorageFolder as IStorageFile;
                BasicProperties props = await local.GetBasicPropertiesAsync();
                return props.Size;
            }
            return 0;
        }

        /// <summary>
        /// An async void method, so callers go on at once and cannot see whether the item was
        /// queued.
        /// </summary>
        private async void AddtoTransferQueue(MediaCommonInformation infor)
        {
            TransferItem ti = new TransferItem();
            TransferItem.SetTransferItem(ref ti, infor);
            // A duplicate hash or a call made during cancellation drops the item without any
            // notice.
            if (ShouldBeAddedToTranferList(ti.HashVal) && !TheOnly.RefuseChangeQueueState)
            {
                AddtoTransferQueue(ti);
                // The count is checked against the cap before the add, so at most MaxTransferCount
                // items are started here.
                if (this.TransferringQueue.Count < MaxTransferCount)
                {
                    this.TransferringQueue.Add(ti);
                    ti.StartTransfer();
                }
                else
                {
                    this.WaittingQueue.Add(ti);
                }
            }
            StorageFolder downloadBaseFolder = await Utils.GetDownloadFolderNew(ti.ItemType);

        }

        /// <summary>
        /// In free mode, only image and document items are queued; other types set the premium
        /// flag. The method returns true either way.
        /// </summary>
        public bool AddtoTransferQueueOrWaringQueue(MediaCommonInformation infor)
        {
            if (!Constant.FJPremierOrTL && MediaCommonInformation.eItemType.Image_type != infor.ItemType && MediaCommonInformation.eItemType.Doc_type != infor.ItemType)
            {
                this.bExistPremiumType = true;
                return true;
            }

            infor.IsLocalSource();
            AddtoTransferQueue(infor);
            return true;
        }

        /// <summary>
        /// Prompts only when a warning size is set and TransferWarningQueue has entries; otherwise
        /// it returns true so the caller goes ahead.
        /// </summary>
        public async Task<bool> ShowMsgDownloadWarning()
        {
            if (SettingConfigure.SettingConf.DownloadWarningSize > 0 && TransferWarningQueue.Count > 0)
            {
                return await Utils.ShowOKCancelMessage(string.Format(ResourceLib.GetString("DownloadWarningSizeMsg"),
                    UIUtils.GetDownloadWarningSizeVal(SettingConfigure.SettingConf.DownloadWarningSize)), false);
            }
            return true;
        }

        /// <summary>
        /// Linear scan of TransferQueue by HashVal; entries with a null hash never count as
        /// matches.
        /// </summary>
        private bool ShouldBeAddedToTranferList(string sHashval)
        {
            bool ret = true;
            if (null == TransferQueue)
            {
                return true;
            }
            foreach (MediaCommonInformation item in TransferQueue)
            {
                if (item == null) continue;
                if (item.HashVal != null && item.HashVal.Equals(sHashval))
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// A camera photo skips the free-mode check, the hash check and the cap, and starts at
        /// once.
        /// </summary>
        public async Task UploadTakenPhoto(StorageFile fileItem)
        {
            var imageInfor = await Photo2UI.SetPhotoItem(fileItem, true);
            if (imageInfor == null) return;
            imageInfor.MediaStorageItem.SourceType = MediaLibraryDef.Source_Type.Camera;
            TransferItem ti = new TransferItem();
            TransferItem.SetTransferItem(ref ti, imageInfor);
            AddtoTransferQueue(ti);
            ti.StartTransfer();
        }

        public async void AskUserTransferStart()
        {
            if (!Constant.FJPremierOrTL && bExistPremiumType)
            {
                await Utils.ShowMessage(ResourceLib.GetString("FreeVersionLimit"));
            }
        }

        /// <summary>
        /// Warning-queue items go straight to the private overload, skipping the free-mode type
        /// check; the queue is then cleared.
        /// </summary>
        public async Task StartTransferList()
        {
            foreach (MediaCommonInformation infor in TransferWarningQueue)
            {
                if (null != infor) this.AddtoTransferQueue(infor);
            }
            this.ClearUserSelected();
        }

        public void ClearUserSelected()
        {
            this.TransferWarningQueue.Clear();
            this.bExistPremiumType = false;
        }

        private void TransferProgress(IBackgroundTransferOperation download)
        {
        }

        /// <summary>
        /// Acts only when no network is available: it counts cancellable items with a local or
        /// network source, and if there are any, calls CheckNetworkLostAndMessage. No item is
        /// paused here.
        /// </summary>
        public async void PauseAllTransfer()
        {
            if (NetworkInterface.GetIsNetworkAvailable() == false)
            {
                int material_count = 0;
                int native_count = 0;
                foreach (TransferItem ti in TransferQueue)
                {
                    if (ti.CanCelTransfer())
                    {
                        if (ti.IsLocalSource())
                        {
                            native_count++;
                        }
                        else if (MediaLibraryDef.SourceFromNetWork(ti.MediaStorageItem.SourceType))
                        {
                            material_count++;
                        }
                    }
                }

                if (material_count > 0 || native_count > 0)
                {
                    Utils.CheckNetworkLostAndMessage();
                }
            }
        }

        /// <summary>
        /// Handles only the first item whose UploadTaskId matches, and returns right after removing
        /// it, so the loop never goes on over the changed TransferQueue.
        /// </summary>
        public void UpdateCloudUploadTask(string taskid)
        {
            lock (lockobj)
            {
                foreach (TransferItem item in TransferQueue)
                {
                    if (!string.IsNullOrEmpty(item.UploadTaskId) && item.UploadTaskId.Equals(taskid))
                    {
                        item.cloudMarkIconVisibility = Visibility.Collapsed;
                        AddtoTransferDoneQueue(item);
                        RemoveItem(item);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// An async void method: the item joins TransferDoneQueue only after UpdateFlag finishes,
        /// which can be after the caller has already removed it from TransferQueue and released the
        /// lock.
        /// </summary>
        public async void AddtoTransferDoneQueue(TransferItem item)
        {
            await item.UpdateFlag(TransferState.Done);
            TransferDoneQueue.Add(item);
        }

        /// <summary>
        /// It has no await, so the add happens at once, before the call returns.
        /// </summary>
        public async void AddtoTransferQueue(TransferItem item)
        {
            this.TransferQueue.Add(item);
        }

        public async void CheckCloudUploadStates()
        {
        }

        /// <summary>
        /// Returns true when a document folder already exists or the user picks one (result 1).
        /// Returns false when the choice returns 0 or anything throws; any other result also gives
        /// true.
        /// </summary>
        public async Task<bool> CheckDocDownloadPath()
        {
            try
            {
                var docFolder = await FutureAccessListMgr.TheOnly.GetDocumentDownloadFolder(FutureAccessListMgr.FeatureType.Files);

                if (docFolder == null)
                {
                    await Utils.ShowMessage(ResourceLib.GetString("SelectFolderForFileDownload"), "", false);

                    int ret = await FutureAccessListMgr.TheOnly.ChooseFutureAccessFolder(FutureAccessListMgr.FeatureType.Files);
                    if (ret == 1)   //seleted
                    {
                        return true;
                    }
                    else if (ret == 0)
                    {
                        Utils.ShowMessage(ResourceLib.GetString("DownloadInvalidPath"));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
    }
}
