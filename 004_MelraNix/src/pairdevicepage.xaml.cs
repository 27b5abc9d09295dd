/*
 * Sets up the pairing page: localized texts, a QR code filled with the pair URI from the WCF
 * service, and buttons that open store or help pages in Microsoft Edge. Each time the page loads,
 * it closes the connected and disconnected dialogs and flags the contact, conversation and call
 * log sources as dirty.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using LCService.Wcf.Contract;

namespace MelraNix
{
    public partial class PairDevicePage
    {
        public PairDevicePage()
        {
            InitializeComponent();
            InitCtrlText();
        }

        private void InitCtrlText()
        {
            this.Title = MainWindow.GetResourceString("PairDevice");
            tbDownloadApp.Text = MainWindow.GetResourceString("DownloadApp");
            tbDownloadAppTip.Text = MainWindow.GetResourceString("DownloadAppTip");
            tbPairByQRCode.Text = MainWindow.GetResourceString("PairByQRCode");
            tbPairByQRCodeTitle.Text = MainWindow.GetResourceString("PairByQRCodeTip");
            hyBtnDownLoad.Content = MainWindow.GetResourceString("DownloadApp");
            // The returned task is not awaited, so the constructor finishes before the service
            // answers. The continuation resumes on the UI thread's context and fills in the QR
            // text later.
            UpdateQrCodeImge();

            this.Loaded += new RoutedEventHandler(PairDevicePage_Loaded);
            btnGooglePlay.Click += new RoutedEventHandler(BtnGooglePlay_Click);
            hyBtnDownLoad.Click += HyBtnDownLoad_Click;
        }

        private void HyBtnDownLoad_Click(object sender, RoutedEventArgs e)
        {
            String uriToLaunch = @"http://www.vendor.example/help/";
            // The microsoft-edge: scheme prefix makes the shell open the address in Microsoft Edge
            // instead of the default browser.
            System.Diagnostics.Process.Start("microsoft-edge:" + uriToLaunch);
        }

        private void BtnAppStore_Click(object sender, RoutedEventArgs e)
        {
            String uriToLaunch = @"https://itunes.apple.com/us/app/YOUR_APP_NAME/idYOUR_APP_ID?l=ja&ls=1&mt=8";
            System.Diagnostics.Process.Start("microsoft-edge:" + uriToLaunch);
        }

        private void BtnGooglePlay_Click(object sender, RoutedEventArgs e)
        {
            String uriToLaunch = @"https://play.google.com/store/apps/details?id=YOUR_APP_ID";
            // The same scheme prefix as the help link opens this store page in Microsoft Edge.
            System.Diagnostics.Process.Start("microsoft-edge:" + uriToLaunch);
        }

        private void PairDevicePage_Loaded(object sender, RoutedEventArgs e)
        {
            ConnectedDlg.CloseDialog(false);
            DisconnectedDlg.CloseDialog(false);
            ContactSrcMgr.TheOnly.SetContactDataDirtyFlags();
            SMSMgr.TheOnly.SetConversationDataDirtyFlag();
            CallLogsSrcMgr.TheOnly.IsDataDirty = true;
        }

        public async Task UpdateQrCodeImge()
        {
            try
            {
                // Cleared first, so the code never shows an earlier URI while the fetch runs. With
                // no proxy the text stays empty and gdQrFail keeps its current visibility.
                qrCodeEncoder.Text = "";
                ILCWcf proxy = WcfController.SharedInstance.GetServiceInterface();
                if (proxy != null)
                {
                    string s = await proxy.GetPairUri();
                    if (qrCodeEncoder.Text != s)
                    {
                        qrCodeEncoder.Text = await proxy.GetPairUri();
                    }
                    // A null or empty URI shows the failure grid instead of a blank code.
                    gdQrFail.Visibility = string.IsNullOrEmpty(qrCodeEncoder.Text) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // After an exception the text stays as cleared above, and gdQrFail is not updated.
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                Trace.WriteLine("MelraNix PairDevicePage UpdateQrCodeImge get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }
    }
}
