/*
 * Shows a transfer-failed popup whose caption and text come from fixed resource strings and never
 * change; clicking it only closes it.
 */
using System.Windows;

namespace Notification
{
    /// <summary>
    /// TransferFailed.xaml 的交互逻辑
    /// </summary>
    public partial class TransferFailed : CustomPopBase
    {
        public TransferFailed()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            tbCaption.Text = App.GetResourceString("TransferFailed");
            tbContent.Text = App.GetResourceString("PleaseResumeConnection");
        }

        public override void SyncPosition()
        {
            // Set before base.SyncPosition so placement uses this 320 by 92 size.
            this.Width = 320;
            this.Height = 92;
            base.SyncPosition();
        }

        protected override void Content_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
