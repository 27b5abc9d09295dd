/*
 * Popup for a received text message. It shows the sender, body, local time and avatar, and uses
 * the base five-second auto-close. Clicking it launches the IBConnect messages URI for the
 * message's thread when the popup is open, then closes it. LastNotification points to the newest
 * instance.
 */
using MelraNix;
using LCService.Wcf.Contract;
using Gallaria.DLNAWinRT;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Notification
{
    public partial class ReceivedMsgNotification : CustomPopBase
    {
        public static ReceivedMsgNotification LastNotification;

        public DlnaSMSMessageRT dlnaSMSMsg;

        public ReceivedMsgNotification(DlnaSMSMessageRT dlnaMsg)
        {
            //加载xaml文件
            InitializeComponent();
            dlnaSMSMsg = dlnaMsg;
            LastNotification = this;
            Init();
            UpdateContent();
        }

        private void Init()
        {
        }

        protected override void Content_Click(object sender, RoutedEventArgs e)
        {
            // The message's ThreadId is appended to the launched URI.
            if (this.IsOpen)
            {
                Process.Start("IBConnect:MessagesPage;ThreadId:" + dlnaSMSMsg.ThreadId);
            }
            this.Close();
        }

        protected override bool UpdateContent()
        {
            if (!string.IsNullOrEmpty(dlnaSMSMsg.Address))
            {
                // The sender falls back to the raw address when there is no display name. The time
                // is converted to local time and shown as 24-hour hours and minutes, for example
                // 14:05.
                tbName.Text = !string.IsNullOrEmpty(dlnaSMSMsg.DisplayName) ? dlnaSMSMsg.DisplayName : dlnaSMSMsg.Address;
                tbContent.Text = dlnaSMSMsg.Body;
                tbTime.Text = dlnaSMSMsg.Date.ToLocalTime().ToString("HH:mm");

                SetImageSource();
            }
            return true;
        }

        private async void SetImageSource()
        {
            // The default thumbnail from this assembly is used unless the message carries an
            // AvatarUri.
            BitmapImage avatar = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/notification_default_thumb_message.png", Assembly.GetExecutingAssembly().GetName().Name)));
            if (dlnaSMSMsg.AvatarUri != null)
            {
                avatar = new BitmapImage(dlnaSMSMsg.AvatarUri);
            }
            img.Source = avatar;
        }

        public override void SyncPosition()
        {
            this.Width = 302;
            this.Height = 97;
            base.SyncPosition();
        }
    }
}
