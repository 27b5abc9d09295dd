/*
 * Shows the transfer batches held in BatchSrcMgr's shared collection and acts on clicks on them.
 * The list view binds straight to that collection, and a "nothing transferring" notice follows its
 * count through CollectionChanged. Clicking a download batch opens its save folder. If that folder
 * is gone, the service is asked whether the path exists: if it does, an invalid-folder message is
 * shown; if not, the entry is dropped. For other batches an option dialog offers to cancel a
 * running transfer, resend the failed files of a failed batch, or remove the log entry, each done
 * through the WCF proxy.
 */
using LCService.Wcf.Contract;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace MelraNix
{
	public partial class MyActivitiesPage 
	{
        /// <summary>
        /// The singleton is shared, so batches that DataTransferPage registers through
        /// UpdateBatchViewSrc show up in this page's list.
        /// </summary>
        private BatchSrcMgr srcMgr = BatchSrcMgr.SharedInstance;

        public MyActivitiesPage()
        {
            this.InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        private void InitCtrlText()
        {
            this.Title = MainWindow.GetResourceString("MyActivities");
            tbNotice.Text = MainWindow.GetResourceString("NOTransferring");
        }

        private void InitEvent()
        {
            this.Loaded += new RoutedEventHandler(MyActivitiesPage_Loaded);
        }

        private void MyActivitiesPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.LvMyActivities.ItemsSource = srcMgr.itemsSource;
            // Called once by hand so the notice matches the current count before any change event
            // arrives. The handler uses neither argument, so passing nulls is harmless.
            ItemsSource_CollectionChanged(null, null);
            srcMgr.itemsSource.CollectionChanged += new NotifyCollectionChangedEventHandler(ItemsSource_CollectionChanged);
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The notice is visible only while the collection is empty.
            tbNotice.Visibility = srcMgr.itemsSource.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Blocks hit-testing on the list for 500 ms so a quick second click cannot run the handler
        /// again. Because the method is async void, the caller does not wait, and the rest of the
        /// click handler runs at once.
        /// </summary>
        private async void AvoidRepeatEvent()
        {
            try
            {
                this.LvMyActivities.IsHitTestVisible = false;
                await Task.Delay(500);
            }
            catch (Exception){}
            finally
            {
                // Hit-testing is restored in finally, so the list is clickable again even if the
                // delay throws.
                this.LvMyActivities.IsHitTestVisible = true;
            }
        }

        private void lvItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AvoidRepeatEvent();
                // The clicked element's DataContext is the bound BatchModel. Any other context
                // gives null and the click does nothing. A sender that is not a FrameworkElement
                // throws into the catch handler.
                BatchModel bi = (sender as FrameworkElement).DataContext as BatchModel;
                if (bi != null)
                {
                    if (bi.BatchType == TransferType.Download)
                    {
                        // A null save path is turned into an empty string so CheckPath always
                        // receives a non-null value.
                        if (string.IsNullOrEmpty(bi.SavePath))
                        {
                            bi.SavePath = "";
                        }
                        bi.SavePath = Utils.CheckPath(bi.SavePath);
                        string path = bi.SavePath;
                        // The local Directory.Exists check comes first. Only when it fails is the
                        // service asked, and its answer decides between an error message and
                        // removing the entry.
                        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                        {
                            ILCWcf proxy = WcfController.SharedInstance.GetServiceInterface();
                            if (proxy == null)
                            {
                                return;
                            }

                            // If the service still sees the path, the entry is kept and only a
                            // message is shown.
                            if (proxy.IsPathExists(path))
                            {
                                MessageDilaog.ShowDialogEx(System.Windows.Application.Current.MainWindow, "",
                                    MainWindow.GetResourceString("DesFolderInvalid"), "DesFolderInvalid");
                            }
                            else
                            {
                                MessageDilaog.ShowDialogEx(System.Windows.Application.Current.MainWindow,
                                    MainWindow.GetResourceString("FileNotFound"),
                                    MainWindow.GetResourceString("FileNotFoundAndRemove"), "FileNotFoundAndRemove");
                                // The history is removed on the service first and then from the
                                // local list. If the service call throws, the entry stays visible.
                                proxy.RemoveTransferHistory(new string[] { bi.BatchToken });
                                srcMgr.itemsSource.Remove(bi);
                            }
                        }
                        else
                        {
                            Utils.OpenFolder(path);
                        }
                    }
                    else
                    {
                        string title = "";
                        string msg = "";
                        // Passed to OptionDialog. It becomes false only when the failure cause is
                        // missing source content.
                        bool isSrcContent = true;
                        if (bi.CurBatchState == BatchState.UnderDo)
                        {
                            title = MainWindow.GetResourceString("CancelTransfer");
                            msg = MainWindow.GetResourceString("DoWantCancelTransfer");
                        }
                        else if (bi.CurBatchState == BatchState.Fail)
                        {
                            title = MainWindow.GetResourceString("Resend");
                            msg = MainWindow.GetResourceString("TransferFailDetail");
                            // The network-error text is the default reason, used when no file has
                            // an error code or the code matches none of the checks below.
                            string reason = MainWindow.GetResourceString("NetworkError");
                            UploadErrorCode? errorCode = null;
                            // Only the first file with an UploadError decides the reason shown,
                            // even if other files failed for other causes.
                            BatchItemInfo bii = bi.Files.FirstOrDefault(fi => fi.UploadError != null);
                            if (bii != null)
                            {
                                errorCode = bii.UploadError;
                            }
                            if (errorCode == UploadErrorCode.CancelledFromMobile || errorCode == UploadErrorCode.CancelledFromPC)
                            {
                                reason = MainWindow.GetResourceString("Cancellation");
                            }
                            else if (errorCode == UploadErrorCode.DestinationSpaceNotEnough || errorCode == UploadErrorCode.DestinationStorageNotAvailable)
                            {
                                reason = MainWindow.GetResourceString("DesStorageFull");
                            }
                            else if (errorCode == UploadErrorCode.SourceNotAvailable)
                            {
                                isSrcContent = false;
                                reason = MainWindow.GetResourceString("SrcContentMissing");
                            }
                            else if (errorCode == UploadErrorCode.NoPermission)
                            {
                                reason = MainWindow.GetResourceString("NoPermission");
                            }
                            else if (errorCode == UploadErrorCode.Disconnected)
                            {
                                reason = MainWindow.GetResourceString("NetworkError");
                            }
                            // Collects one bare file name per line, e.g. "a.jpg\r\nb.png\r\n" for
                            // two failed files.
                            string names = "";
                            foreach (BatchItemInfo fi in bi.FailedFiles)
                            {
                                names += Path.GetFileName(fi.FileName) + "\r\n";
                            }
                            // The localized text takes the total file count and the failed count
                            // as format arguments, e.g. 10 and 2.
                            msg = string.Format(msg, bi.FileCount, bi.FailedFiles.Count);
                            // Final layout: the summary line, the reason, the file names, a blank
                            // line, then the resend question.
                            msg = string.Format("{0}\r\n{1}\r\n{2}\r\n\r\n{3}", msg, reason, names,
                                MainWindow.GetResourceString("DoWantResend"));
                        }
                        else
                        {
                            title = MainWindow.GetResourceString("RemoveLog");
                            msg = MainWindow.GetResourceString("DoWantRemoveLog");
                        }

                        // Only an explicit true carries out the action; false or null closes the
                        // dialog with no change.
                        bool? isDo = OptionDialog.ShowDialogEx(System.Windows.Application.Current.MainWindow, title, msg, isSrcContent);
                        if (isDo == true)
                        {
                            ILCWcf proxy = WcfController.SharedInstance.GetServiceInterface();
                            if (proxy == null)
                            {
                                return;
                            }
                            if (bi.CurBatchState == BatchState.UnderDo)
                            {
                                // Cancelling runs on a thread-pool task so the UI thread does not
                                // wait on the service. An exception inside that task is not seen
                                // by this handler's catch.
                                Task.Run(() =>
                                {
                                    proxy.CancelTransfer(bi.BatchToken);
                                });
                            }
                            else
                            {
                                if (bi.CurBatchState == BatchState.Fail)
                                {
                                    // Only files in the failed stage are resent, as new batches.
                                    // The failed entry itself is not removed from the list.
                                    List<BatchInfo> tempBis = UploadDataMgr.PasteUploadBatchInfo(bi.Files.Where(fi => fi.Stage == TransferStage.STAGE_FAILED)
                                        .Select(bai => bai.FileName).ToList().ToList());
                                    // Same check as in DataTransferPage, but failure is reported
                                    // with a message dialog instead of the timed notice.
                                    if (tempBis == null || tempBis.Count == 0)
                                    {
                                        MessageDilaog.ShowDialogEx(MainWindow.MainWnd, "",
                                            MainWindow.GetResourceString("CannotTransfer"), "CannotTransfer");
                                        return;
                                    }
                                    foreach (BatchInfo tempBi in tempBis)
                                    {
                                        string batchToken = proxy.Transfer(tempBi);
                                        BatchSrcMgr.SharedInstance.UpdateBatchViewSrc(batchToken, true);
                                    }
                                }
                                else
                                {
                                    // Any state other than running or failed removes the history
                                    // entry on the service and then from the list.
                                    proxy.RemoveTransferHistory(new string[] { bi.BatchToken });
                                    srcMgr.itemsSource.Remove(bi);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                Trace.WriteLine("MelraNix MyActivitiesPage lvItem_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        private void lvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Only a left-button double click reuses the click logic.
                lvItem_Click(sender, e);
            }
        }
    }
}
