/*
 * Modal prompt shown when the device disconnects. It offers to resume the connection, which gives
 * the result true once connected, or to start a new pairing, which gives false. Like ConnectedDlg,
 * it keeps one static instance and closes the other prompt before opening. The static flag
 * bClosebyNoneOperation is reset on each open. It is set when the close button is used on the
 * tracked instance, or when other code closes the dialog through CloseDialog.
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
    public partial class DisconnectedDlg : DialogBase
    {
        protected static DisconnectedDlg dialog;
        /// <summary>
        /// This public static flag is shared by every instance rather than kept per window.
        /// </summary>
        public static bool bClosebyNoneOperation;

        protected DisconnectedDlg()
            : base()
        {
            InitializeComponent();

            InitCtrlText();

            InitEvent();
        }

        private void InitCtrlText()
        {
            var mobileInfo = GetCurrentDevInfo();

            if (mobileInfo != null)
            {
                string filePath = "iphone_disconnect.png";

                // An OS version containing "android" in any letter case picks the Android image;
                // anything else uses the iPhone image.
                if (mobileInfo.OSVersion.ToLowerInvariant().Contains("android"))
                {
                    filePath = "android_disconnect.png";
                }

                img.Source = new BitmapImage(new Uri(String.Format(@"pack://application:,,,/{0};component/Resource/Image/View/{1}", Assembly.GetExecutingAssembly().GetName().Name, filePath)));

                tbBehaviors.Text = string.Format(MainWindow.GetResourceString("DisconnectedFrom"), mobileInfo.ModleName);
            }

            tbTitle.Text = MainWindow.GetResourceString("Disconnected");
            tbTip.Text = MainWindow.GetResourceString("DoWantToResume");

            btnResume.Content = MainWindow.GetResourceString("ResumeConnection");
            btnNewPair.Content = MainWindow.GetResourceString("NewPairing");
        }

        private void InitEvent()
        {
        }

        protected override void SyncPosition()
        {
            this.Width = 238 + MainWindow.WndShadowSize;
            // This dialog is taller than ConnectedDlg so it fits two action buttons; the size is
            // set before base centring reads it.
            this.Height = 344 + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        private async void BtnResume_Click(object sender, RoutedEventArgs e)
        {           
            // While the resume call is awaited, the progress panel shows and input is blocked.
            // Both are undone once the call returns.
            bdPrg.Visibility = System.Windows.Visibility.Visible;
            this.IsHitTestVisible = false;

            var connectStatus = await MainWindow.MainWnd.ReSumeConnection();

            bdPrg.Visibility = System.Windows.Visibility.Collapsed;
            this.IsHitTestVisible = true;

            // A null status or a status that is not connected leaves the dialog open, so the user
            // can retry or choose a new pairing.
            if (connectStatus !=null && connectStatus.Connected)
                CloseModalDialog(true);
        }

        private void BtnNewPair_Click(object sender, RoutedEventArgs e)
        {            
            CloseModalDialog(false);
        }
       
        /// <summary>
        /// This handler hides the base handler so it can set the flag first. The flag is set only
        /// while the static instance is visible.
        /// </summary>
        protected new void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (dialog != null && dialog.IsVisible)
            {
                bClosebyNoneOperation = true;
            }
           
            // The window is still closed through the base handler's Close.
            base.BtnClose_Click(sender, e);
        }
        public static Nullable<bool> ShowDialogEx(Window owner)
        {
            // If a visible instance already exists, null is returned without showing anything.
            if (dialog != null && dialog.IsVisible)
                return null;

            // With no value, ConnectedDlg.CloseDialog closes that prompt plainly, which ends its
            // own ShowDialog.
            ConnectedDlg.CloseDialog();

            // The flag is reset before each show so that a value left from an earlier prompt is
            // not carried over.
            bClosebyNoneOperation = false; //rested
            dialog = new DisconnectedDlg();
            dialog.Owner = owner;

            return dialog.ShowDialog();
        }

        public static void CloseDialog(Nullable<bool> dlgRet = null)
        {
            if (dialog != null && dialog.IsVisible)
            {
                if (dlgRet != null)
                {
                    dialog.DialogResult = dlgRet;
                }
                else
                {
                    dialog.Close();
                }

                // Clearing the field lets the next ShowDialogEx create a fresh instance.
                dialog = null;

                //用于标记是否在处于disconnected状态的dlg状态下关闭. true代表用户没有进行任何选项选择直接关闭         
                DisconnectedDlg.bClosebyNoneOperation = true; 
            }
        }
    }
}
