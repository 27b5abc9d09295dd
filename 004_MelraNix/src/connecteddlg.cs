/*
 * Shows a modal "connected" prompt for the current device and asks whether to disconnect.
 * ShowDialog returns true for Yes and false for No. One static instance stops a second visible
 * copy, and opening this prompt first closes any DisconnectedDlg so the two never show together.
 * CloseDialog lets other code dismiss it.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Reflection;
using LCService.Wcf.Contract;

namespace MelraNix
{
    public partial class ConnectedDlg : DialogBase
    {
        protected static ConnectedDlg dialog;

        protected ConnectedDlg()
            : base()
        {
            InitializeComponent();

            InitCtrlText();

            InitEvent();
        }

        private void InitCtrlText()
        {
            // When no device info is returned, the image and the behaviour line keep their XAML
            // values and only the fixed texts below are set.
            var mobileInfo = GetCurrentDevInfo();

            if (mobileInfo != null)
            {
                string filePath = "iphone.png";

                // An OS version containing "android" in any letter case picks the Android image;
                // every other value falls back to the iPhone image.
                if (mobileInfo.OSVersion.ToLowerInvariant().Contains("android"))
                {
                    filePath = "android.png";
                }

                // The pack URI names a resource in this assembly, so the image must exist under
                // Resource/Image/View.
                img.Source = new BitmapImage(new Uri(String.Format(@"pack://application:,,,/{0};component/Resource/Image/View/{1}", Assembly.GetExecutingAssembly().GetName().Name, filePath)));

                tbBehaviors.Text = string.Format(MainWindow.GetResourceString("ConnectedTo"), mobileInfo.ModleName);
            }

            tbTitle.Text = MainWindow.GetResourceString("Connected");
            tbTip.Text = MainWindow.GetResourceString("DoWantToDisconnect");
            btnYes.Content = MainWindow.GetResourceString("Yes");
            btnNo.Content = MainWindow.GetResourceString("No");

        }

        private void InitEvent()
        {
        }

        protected override void SyncPosition()
        {
            // The size is set before base.SyncPosition runs, because the centring there reads
            // Width and Height.
            this.Width = 238 + MainWindow.WndShadowSize;
            this.Height = 300 + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            CloseModalDialog(true);
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            CloseModalDialog(false);
        }

        public static Nullable<bool> ShowDialogEx(Window owner)
        {
            // If a visible instance already exists, nothing is shown and null is returned.
            if (dialog != null && dialog.IsVisible)
                return null;

            DisconnectedDlg.CloseDialog();

            dialog = new ConnectedDlg();
            dialog.Owner = owner;

            return dialog.ShowDialog();
        }

        public static void CloseDialog(Nullable<bool> dlgRet = null)
        {
            if (dialog != null && dialog.IsVisible)
            {
                // Setting DialogResult ends the modal ShowDialog with that value; with no value
                // the window is closed plainly instead.
                if (dlgRet != null)
                {
                    dialog.DialogResult = dlgRet;
                }
                else
                {
                    dialog.Close();
                }

                // The field is cleared only when a visible dialog was closed, so the next
                // ShowDialogEx builds a new instance.
                dialog = null;
            }
        }
    }
}
