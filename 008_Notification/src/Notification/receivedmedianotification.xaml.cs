/*
 * Shows a popup for a received batch of files: a caption with how many files completed and a
 * thumbnail of the first completed one, and a click that opens the folder the batch was saved to.
 * UpdateContent reads MsgArgs.GroupTransferStatus and returns false when no file has completed. It
 * hands the thumbnail to SetImageSource, which finishes on its own after UpdateContent has
 * returned. Content_Click closes the popup before it looks at the save path.
 */
using System;
using System.Windows;
using LCService.Wcf.Contract;
using System.IO;
using System.Windows.Controls;

namespace Notification
{
    /// <summary>
    /// ReceivedMediaNotification.xaml 的交互逻辑
    /// </summary>
    public partial class ReceivedMediaNotification : CustomPopBase
    {
        public ReceivedMediaNotification()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
        }

        protected override void Content_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // If MsgArgs or its GroupTransferStatus is null, the click only closes the popup.
            if (this.MsgArgs != null && this.MsgArgs.GroupTransferStatus != null)
            {
                var path = Util.CheckPath(this.MsgArgs.GroupTransferStatus.SavePath);
                // When the checked path is empty or is not a local directory, the service
                // interface is asked about it instead; the dialog appears only when the service
                // reports that the path exists, and a null interface ends the click silently.
                if (String.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    var wcf = MelraNix.WcfController.SharedInstance.GetServiceInterface();
                    if (wcf == null)
                        return;
                    if (wcf.IsPathExists(path))
                    {
                        NotificationMessage.ShowDialogEx("", App.GetResourceString("DesFolderInvalid"));
                    }
                }
                else
                {
                    OpenFolder(path);
                }
            }
        }

        protected override bool UpdateContent()
        {
            if (this.MsgArgs != null && this.MsgArgs.GroupTransferStatus != null)
            {
                var batchInfo = this.MsgArgs.GroupTransferStatus;
                var count = 0;
                var first = string.Empty;
                // Only completed files count, and the first of them supplies the thumbnail; five
                // files with three succeeded give a count of 3.
                foreach(var item in batchInfo.Files)
                {
                    if(item.Stage == TransferStage.STAGE_COMPLETED)
                    {
                        count++;
                        if (string.IsNullOrEmpty(first))
                            first = item.FileName;
                    }
                }
                // With no completed file the caption, icon and image are left untouched and false
                // is returned.
                if (count <= 0)
                    return false;
                // Only the four listed content types set the caption; any other type keeps the
                // caption's earlier text.
                playIcon.Visibility = batchInfo.ContentType == TransferItemContentType.Type_Video ? Visibility.Visible : Visibility.Collapsed;
                if (batchInfo.ContentType == TransferItemContentType.Type_Video)
                {
                    tbCaption.Text = String.Format(App.GetResourceString("ReceivedNVideo"), count);
                }
                else if(batchInfo.ContentType == TransferItemContentType.Type_Photo)
                {
                    tbCaption.Text = String.Format(App.GetResourceString("ReceivedNPic"), count);
                }
                else if( batchInfo.ContentType == TransferItemContentType.Type_Music)
                {
                    tbCaption.Text = String.Format(App.GetResourceString("ReceivedNMusic"), count);
                }
                else if( batchInfo.ContentType == TransferItemContentType.Type_Doc)
                {
                    tbCaption.Text = String.Format(App.GetResourceString("ReceivedNDocument"), count);
                }
               
                if(batchInfo.BatchType == TransferType.Download)
                {
                    // For download batches the name is joined with SavePath; other batch types use
                    // it as is.
                    first = Path.Combine(batchInfo.SavePath, first);
                }
                // SetImageSource is async void, so true is returned before the thumbnail loads,
                // and any exception it throws is not seen here.
                SetImageSource(first, batchInfo.ContentType);
            }
            // True is also returned when MsgArgs or its status is null, with nothing updated.
            return true;
        }

        private async void SetImageSource(string path, TransferItemContentType type)
        {
            var source = await Util.GetFileThumbnail(path, type);
            // A null thumbnail, for example for a missing file, is replaced by the default picture
            // for the content type.
            if (source == null)
                source = Util.GetDefaultThumbnail(type);
            img.Source = source;
        }

        public override void SyncPosition()
        {
 	        // The size is fixed at 320 by 92 before the base places the window, so placement uses
 	        // these values.
 	        this.Width = 320;
            this.Height = 92;
            base.SyncPosition();
        }
    }
}
