/*
 * Dialog that asks whether to send clipboard text to a paired peer through the service proxy from
 * WcfController. Both buttons close the dialog first and then act. Cancel may open the clipboard
 * options dialog, depending on a service setting. Send checks pairing, then connection, tries one
 * resume if needed, and either sends the item from MsgArgs or shows a transfer-failed popup.
 */
namespace Notification
{
    using MelraNix;
    using LCService.Wcf.Contract;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;

    public partial class SendURLDialog : CustomPopBase
    {
        public ClipboardItem CpItem { get; set; }

        public SendURLDialog()
        {
            this.InitializeComponent();
            this.Init();
        }

        private void Init()
        {
            this.tbCaption.Text = App.GetResourceString("SendCPText");
            this.BtnCancel.Content = App.GetResourceString("Cancel");
            this.BtnSend.Content = App.GetResourceString("Send");

            this.BtnCancel.Click += this.BtnCancel_Click;
            this.BtnSend.Click += this.BtnSend_Click;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The options dialog is skipped only when a proxy exists and the setting is false;
            // with no proxy it is still shown.
            this.Close();

            ILCWcf proxy = WcfController.SharedInstance.GetServiceInterface();
            if (proxy != null
                && !(bool)proxy.GetSettingValue(SettingType.ShowClipBoardOptionNotification))
            {
                return;
            }

            ClipboardFuncDialog dlg = new ClipboardFuncDialog();
            dlg.Show();
        }

        private async void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            try
            {
                ILCWcf proxy = WcfController.SharedInstance.GetServiceInterface();
                if (proxy == null)
                {
                    return;
                }

                // When the device is not paired, the method returns without sending, logging or
                // showing any error.
                bool paired = proxy.GetPairStatus().Paired;
                if (!paired)
                {
                    return;
                }

                bool connected = proxy.GetConnectionStatus().Connected;
                if (!connected)
                {
                    // Makes one resume attempt; its result decides between sending and showing the
                    // failure popup.
                    connected = (await proxy.TryResumeConnection()).Connected;
                }
                if (connected)
                {
                    // Sends MsgArgs.ClipboardString, the same item that UpdateContent displayed.
                    proxy.SendMagicText(MsgArgs.ClipboardString);
                    Trace.Write("SendMagicText Ok");
                }
                else
                {
                    TransferFailed trf = new TransferFailed();
                    trf.Show();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any proxy call or the resume are only traced; no failure popup
                // is shown for them.
                Trace.WriteLine("Notification SendUrl get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        protected override bool UpdateContent()
        {
            if (MsgArgs != null
                && MsgArgs.ClipboardString != null)
            {
                var item = MsgArgs.ClipboardString;

                // Removes only "\r\n" pairs so the text fits on one line: "a\r\nb" becomes "ab",
                // but a lone "\n" stays. The item that gets sent is not changed.
                this.tbURL.Text = item.Content.Replace("\r\n", "");
            }
            return true;
        }

        public override void SyncPosition()
        {
            // Taller than the received-URL popup to make room for the two buttons.
            this.Width = 320.0;
            this.Height = 130.0;
            base.SyncPosition();
        }
    }
}
