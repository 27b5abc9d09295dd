/*
 * Simple text notice with a caption and a body, sized 320x92. It closes when clicked and keeps the
 * base five-second auto-close. ShowDialogEx replaces any visible earlier instance with a new one,
 * which is held in the static dialog field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Notification
{
    public partial class NotificationMessage : CustomPopBase
    {
        protected static NotificationMessage dialog = null;//提示框实例
        public NotificationMessage()
        {
            //加载xaml文件
            InitializeComponent();

            Init();
        }

        private void Init()
        {
        }
        public override void SyncPosition()
        {
            this.Width = 320;
            this.Height = 92;
            base.SyncPosition();
        }

        protected override void Content_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 提示状态的静态展示
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public static void ShowDialogEx(string title, string content)
        {
            // An earlier notice that is still showing is closed and dropped before the new one is
            // built.
            if (dialog != null && dialog.IsVisible)
            {
                dialog.Close();
                dialog = null;
            }

            //new一个提示对象实例
            dialog = new NotificationMessage();

            // A null or empty title collapses the caption, so only the body text is shown.
            if (!string.IsNullOrEmpty(title))
            {
                dialog.tbCaption.Text = title;
            }
            else
            {
                dialog.tbCaption.Visibility = System.Windows.Visibility.Collapsed;
            }
            dialog.tbContent.Text = content;
            dialog.Show();
        }
    }
}
