/*
 * Shows a modal error message with a caller-supplied title and text and a single OK button. When
 * the window closes, it opens a fixed help page through a URI scheme handler. ShowDialogEx returns
 * null without showing anything if an instance is already visible.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace MelraNix
{
    /// <summary>
    /// Service ErrorDialog
    /// </summary>
    public partial class SvcErrorDilaog : DialogBase
    {
        private SvcErrorDilaog()
        {
            InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        private void InitCtrlText()
        {
            btnOK.Content = MainWindow.GetResourceString("OK");
        }

        private void InitEvent()
        {

        }

        protected override void SyncPosition()
        {
            this.Width = 260 + MainWindow.WndShadowSize;
            // The fixed client size is enlarged by the shadow margin before the base class
            // positions the window.
            this.Height = 335 + MainWindow.WndShadowSize;
            base.SyncPosition();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a false result; the help page is then opened in OnClosed.
            this.CloseModalDialog(false);
        }

        /// <summary>
        /// Runs on every close, not only after OK, so the help page opens however the dialog is
        /// dismissed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            string url = "http://help.example/soft/infoboardconnect/help/";
            Process.Start("microsoft-edge:" + url);
        }

        protected static SvcErrorDilaog dialog;
        /// <summary>
        /// Show a  ErrorDialog
        /// </summary>
        public static bool? ShowDialogEx(System.Windows.Window owner,string title,string content)
        {
            if (dialog != null && dialog.IsVisible) return null;
            dialog = new SvcErrorDilaog();
            dialog.Owner = owner;
            dialog.tbTitle.Text = title;
            dialog.tbContent.Text = content;
            return dialog.ShowDialog();
        }
    }
}
