/*
 * Keeps one shared, observable list of transfer batches, newest first, filled from the transfer
 * service over WCF. Init deletes temporary thumbnails and then rebuilds the list.
 * ReLoadBatchViewSrc replaces the whole list, UpdateBatchViewSrc adds or removes a single batch by
 * token, and UpdateBatchView sends a status callback either to the matching model or into that add
 * path. Every path that creates a model first passes the batch through ShouldAddToList. Service
 * exceptions are passed to ServiceMgr and traced instead of being thrown.
 */
using LCService.Wcf.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MelraNix
{
    public class BatchSrcMgr
    {
        /// <summary>
        /// Created when the type initializes; the constructor is public, so further separate
        /// instances can still be made.
        /// </summary>
        private static BatchSrcMgr _sharedInstance = new BatchSrcMgr();
        internal static BatchSrcMgr SharedInstance
        {
            get { return _sharedInstance; }
        }

        /// <summary>
        /// Kept in descending AddTime order, as parsed by BatchModel.GetDataTime: a reload sorts
        /// it, and single additions insert at the matching position.
        /// </summary>
        public ObservableCollection<BatchModel> itemsSource = new ObservableCollection<BatchModel>();

        public BatchSrcMgr() { }

        public void Init()
        {
            Utils.DeleteTempThumbnails();
            ReLoadBatchViewSrc();
        }

        public void ReLoadBatchViewSrc()
        {
            try
            {
                ILCWcf svc = WcfController.SharedInstance.GetServiceInterface();
                if (null == svc)
                {
                    return;
                }
                // The list is cleared only after a service interface was obtained, so an
                // unreachable service leaves the previous entries in place.
                if (itemsSource.Count > 0)
                {
                    itemsSource.Clear();
                }

                // ToArray takes a snapshot of the sorted batches before any of them is added.
                foreach (BatchInfo bat in svc.GetAllTransferStatus().OrderByDescending(bat => BatchModel.GetDataTime(bat.AddTime)).ToArray())
                {
                    if (false == ShouldAddToList(bat))
                    {
                        continue;
                    }
                    var batModel = new BatchModel(bat);
                    itemsSource.Add(batModel);
                }
            }
            catch (Exception ex)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                System.Diagnostics.Trace.WriteLine(@"MelraNix BatchSrcMgr ReLoadBatchViewSrc get an exception-->" + ex.Message + @"-->" + ex.StackTrace);
            }

        }

        /// <summary>
        /// Scans for the first entry that is strictly older than the model and inserts there, which
        /// keeps the order. Example: the list holds 10:05 and 10:00 and the model is 10:02, so it
        /// goes in at index 1. A model with a time equal to an entry goes after that entry, and one
        /// older than every entry goes at the end.
        /// </summary>
        private void AddToSourcelist(BatchModel model)
        {
            var i = 0;
            for (i = 0; i < itemsSource.Count; i++)
            {
                if (BatchModel.GetDataTime(model.AddTime) > BatchModel.GetDataTime(itemsSource[i].AddTime))
                {
                    break;
                }
            }
            itemsSource.Insert(i, model);
        }

        /// <summary>
        /// Backup batches are listed only while they are still transferring and none of their files
        /// has completed. Example: a backup that is transferring with 1 of 3 files completed is
        /// left out. Batches of every other type are always listed.
        /// </summary>
        private bool ShouldAddToList(BatchInfo batch)
        {
            // Counts only the files of this batch that have reached the completed stage.
            List<BatchItemInfo> items = batch.Files
                                            .ToList()
                                            .Where(fi => fi.Stage == TransferStage.STAGE_COMPLETED)
                                            .ToList();

            if (TransferType.TransferBackup == batch.BatchType)
            {
                if (   TransferStage.STAGE_TRANSFERRING != batch.Stage
                   || 0 < items.Count)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With bAdd true, a token not yet in the list is fetched and added if it passes the
        /// filter. With bAdd false, a listed token is removed. A token that is already listed while
        /// bAdd is true, or absent while bAdd is false, changes nothing. Null or empty tokens are
        /// ignored.
        /// </summary>
        public void UpdateBatchViewSrc(string token, bool bAdd = true)
        {
            try
            {
                if (string.IsNullOrEmpty(token))
                {
                    return;
                }
                ILCWcf svc = WcfController.SharedInstance.GetServiceInterface();
                if (null == svc)
                {
                    return;
                }
                var bat = itemsSource.FirstOrDefault(bat_model => bat_model.BatchToken == token);
                if (    null == bat
                    &&  bAdd)
                {
                    // Fetches the current status from the service so the new model starts from
                    // fresh data rather than from a callback's partial state.
                    BatchInfo batch = svc.GetTransferStatus(token);
                    if (false == ShouldAddToList(batch))
                    {
                        return;
                    }
                    AddToSourcelist(new BatchModel(batch));
                }
                else if (   null != bat
                         && false == bAdd)
                {
                    itemsSource.Remove(bat);
                }
            }
            catch (Exception ex)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                System.Diagnostics.Trace.WriteLine(@"MelraNix BatchSrcMgr UpdateBatchViewSrc get an exception-->" + ex.Message + @"-->" + ex.StackTrace);
            }

        }

        public void UpdateBatchView(LCService.Wcf.Contract.CallbackMessage msg)
        {
            try
            {
                // Callbacks that carry no group transfer status are ignored.
                if (null == msg.MessageArgs.GroupTransferStatus)
                {
                    return;
                }
                var token = msg.MessageArgs.GroupTransferStatus.BatchToken;
                var bat = itemsSource.FirstOrDefault(bat_model => bat_model.BatchToken == token);
                if (null != bat)
                {
                    // The existing model is updated in place; it is neither re-sorted nor run
                    // through ShouldAddToList again.
                    bat.UpdateBatchState(msg.MessageArgs.GroupTransferStatus);
                }
                else
                {
                    // An unknown token goes to the add path with bAdd left at its default of true,
                    // so a status update for a batch not in the list can add it.
                    UpdateBatchViewSrc(token);
                }
            }
            catch (Exception ex)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                System.Diagnostics.Trace.WriteLine(@"MelraNix BatchSrcMgr UpdateBatchView get an exception-->" + ex.Message + @"-->" + ex.StackTrace);
            }
            
        }
    }
}
