/*
 * Modal confirmation with OK and Cancel buttons. It can only be opened through the static
 * ShowDialogEx, because the constructor is private. ShowDialogEx sets the title and content and
 * can apply a shared button brush. OK returns true and Cancel false, through CloseModalDialog.
 * Null is returned without showing anything while an earlier instance is still visible.
 */
using System.Windows;
using System.Windows.Media;

namespace MelraNix
{
    /// <summary>
    /// OkCancelDialog.xaml 的交互逻辑
    /// </summary>
    public partial class OkCancelDialog : DialogBase
    {
        protected static OkCancelDialog dialog;
        private OkCancelDialog()
        {
            InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        private void InitCtrlText()
        {
            btnOK.Content = MainWindow.GetResourceString("OK");
            btnCancel.Content = MainWindow.GetResourceString("Cancel");
        }
        private void InitEvent()
        {
        }
        protected override void SyncPosition()
        {
            Width = 238 + MainWindow.WndShadowSize;
            Height = 184 + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseModalDialog(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseModalDialog(false);
        }

        public static bool? ShowDialogEx(Window owner, string title, string content, SolidColorBrush btnsColor = null)
        {
            // A visible earlier dialog blocks a second one, which gets null.
            if (dialog != null && dialog.IsVisible)
            {
                return null;
            }

            dialog = new OkCancelDialog();
            dialog.Owner = owner;
            dialog.tbTitle.Text = title;
            dialog.tbContent.Text = content;

            if (btnsColor != null)
            {
                // The same brush instance is assigned to both buttons' backgrounds.
                dialog.btnCancel.Background = dialog.btnOK.Background = btnsColor;
            }
            return dialog.ShowDialog();
        }
    }
}
