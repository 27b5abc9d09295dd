/*
 * Lets the user send local files to a mobile device by dropping them on a drop area or picking
 * them in a multi-select open dialog. Both routes feed UploadFiles. UploadFiles groups the paths
 * into batches through UploadDataMgr, sends each batch through the WCF proxy, registers each
 * returned token with BatchSrcMgr and then switches to the activities page. When no batch can be
 * built, a notice grid is shown instead, and a DispatcherTimer that is reused across failures
 * hides it again after five seconds.
 */
using LCService.Wcf.Contract;
using Microsoft.Win32;
using QRCodeEncoder;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace MelraNix
{
	public partial class DataTransferPage
    {
        /// <summary>
        /// Static, and non-null only while the dialog is open: each click creates a new one, and it
        /// is cleared once ShowDialog returns.
        /// </summary>
        public static OpenFileDialog openFileDialog = null;
        /// <summary>
        /// Created on the first failed upload and reused afterwards, so the Tick handler is
        /// attached only once.
        /// </summary>
        private DispatcherTimer MsgTimer=null;

        public DataTransferPage()
        {
            this.InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        private void InitCtrlText()
        {
            this.Title = MainWindow.GetResourceString("DataTransfer");

            tbTransferToMobile.Text = MainWindow.GetResourceString("TransferToMobile");
            tbTransferToMobileTip.Text = MainWindow.GetResourceString("TransferToMobileTip");
            btnOpenFiles.Content = MainWindow.GetResourceString("SelectFile");
            tbNotice.Text = MainWindow.GetResourceString("CannotTransfer");
        }

        private void InitEvent()
        {
            this.DropArea.DragOver += new System.Windows.DragEventHandler(this.DropArea_DragOver);
            this.DropArea.Drop += new System.Windows.DragEventHandler(this.DropArea_Drop);
            this.btnOpenFiles.Click += new System.Windows.RoutedEventHandler(this.BtnOpenFiles_Click);
        }

        private void DropArea_DragOver(object sender, DragEventArgs e)
        {
            // Accepting every effect lets the cursor show that the area takes the drop; the data
            // format is not checked here.
            e.Effects = DragDropEffects.All;
        }

        private void DropArea_Drop(object sender, DragEventArgs e)
        {
            // For a file drop this is the array of full paths. Any other dragged format gives
            // null, and ToList in UploadFiles then throws into its catch handler.
            string[] source = (string[])e.Data.GetData(DataFormats.FileDrop);
            UploadFiles(source);
        }

        private void BtnOpenFiles_Click(object sender, RoutedEventArgs e)
        {
            openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            // The filter has the form "label|pattern": the localized label with the extension list
            // in parentheses, then the same list as the real pattern, so only these video and
            // image types are shown.
            openFileDialog.Filter = string.Concat(new string[]
                {
                    MainWindow.GetResourceString("File"),
                    "(*.3gp;*.mp4;*.mov;*.jpg;*.jpeg;*.gif;*.png;*.bmp;)|",
                    "*.3gp;*.mp4;*.mov;*.jpg;*.jpeg;*.gif;*.png;*.bmp"
                });
            openFileDialog.Title = MainWindow.GetResourceString("Open");
            openFileDialog.RestoreDirectory = true;
            openFileDialog.FilterIndex = 1;
            // ShowDialog returns a nullable bool, and only an explicit true leads to an upload;
            // cancelling or closing gives false.
            bool? flag = openFileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);

            if (flag == true)
            {
                UploadFiles(openFileDialog.FileNames);
            }
            openFileDialog = null;
        }

        internal void UploadFiles(string[] files)
        {
            try
            {
                IList<string> paths = files.ToList();
                List<BatchInfo> batches = UploadDataMgr.PasteUploadBatchInfo(paths);
                // A null or empty result means nothing could be batched, so the notice is shown
                // and the page does not navigate.
                if (batches == null || batches.Count == 0)
                {
                    StartMsgTimer();
                    this.gdNotice.Opacity = 1;
                    return;
                }
                ILCWcf proxy = WcfController.SharedInstance.GetServiceInterface();
                // Without a proxy the method returns silently: no notice and no navigation.
                if (proxy == null)
                {
                    return;
                }
                foreach (BatchInfo bi in batches)
                {
                    // Each batch is sent on its own and gets its own token, so three batches give
                    // three entries in BatchSrcMgr's view source.
                    string batchToken = proxy.Transfer(bi);
                    BatchSrcMgr.SharedInstance.UpdateBatchViewSrc(batchToken, true);
                }
                // Navigation happens only after every batch has been sent without an exception.
                MainWindow.MainWnd.NavigateTo(typeof(MyActivitiesPage));
            }
            catch (Exception ex)
            {
                // An exception from any Transfer call ends the loop. Batches sent before it stay
                // registered, and the page does not navigate.
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                Trace.WriteLine("MelraNix DataTransferPage UploadFiles get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        private void StartMsgTimer()
        {
            if (MsgTimer == null)
            {
                MsgTimer = new DispatcherTimer();
                // The notice stays visible for 5 seconds after the most recent Start.
                MsgTimer.Interval = TimeSpan.FromMilliseconds(5000);
                MsgTimer.Tick += new EventHandler(MsgTimer_Tick);
            }
            // Stopping before Start restarts the countdown. A second failure 3 s after the first
            // keeps the notice up for a full 5 s counted from the second.
            if (MsgTimer.IsEnabled)
            {
                MsgTimer.Stop();
            }
            MsgTimer.Start();
        }

        private void MsgTimer_Tick(object sender, EventArgs e)
        {
            // Opacity hides the grid but keeps its layout space. Stopping the timer makes it fire
            // once per Start.
            this.gdNotice.Opacity = 0;
            MsgTimer.Stop();
        }
    }
}
