/*
 * Modal "sending" dialog that runs an SMS send through the WCF service while it is shown, records
 * the sent messages in the conversation group and then closes. ShowDialogEx starts the async send
 * before calling ShowDialog, so the send finishes on the dialog's message loop and closes the
 * window from there. The result is false whenever the send path ends and true only when the user
 * cancels. Cancel first raises a session event through SMSMgr.
 */
using LCService.Wcf.Contract;
using System;
using System.Linq;
using System.Windows;

namespace MelraNix
{
    public partial class IOSMessageSendingDlg : DialogBase
    {
        protected static IOSMessageSendingDlg dialog;

        private IOSMessageSendingDlg()
            : base()
        {
            InitializeComponent();

            InitCtrlText();

            InitEvent();
        }

        private void InitCtrlText()
        {
            tbTitle.Text = MainWindow.GetResourceString("Sending");
            tbContent.Text = MainWindow.GetResourceString("IOSMessageTip");           

            btnCancel.Content = MainWindow.GetResourceString("Cancel");
        }

        private void InitEvent()
        {            
        }

        protected override void SyncPosition()
        {
            this.Width = 238 + MainWindow.WndShadowSize;
            this.Height = 184 + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            SMSMgr.TheOnly.SendTypedSessionEvent(1100);

            CloseModalDialog(true);
        }

        public async void SendMessage(SMSMessageGroup group, string content)
        {
            try
            {

                // A null service interface means no send is attempted and the group stays
                // unchanged.
                var ilcWcf = WcfController.SharedInstance.GetServiceInterface();

                if (ilcWcf == null)
                {
                    // Let ShowDialog's loop start so the close below reaches a visible window.
                    await System.Windows.Threading.Dispatcher.Yield();
                }
                else
                {
                    // The group's phone number goes through StringHelper.ResolvePhoneNum before it
                    // is passed to the service.
                    var sentMessageList = await ((ISms)ilcWcf).SendMessage(StringHelper.ResolvePhoneNum(group.MessagerPhoneNumber), content);
                    // A missing or empty result closes the dialog with false and leaves the group
                    // untouched.
                    if (sentMessageList == null || sentMessageList.Count < 1)
                    {
                        CloseModalDialog(false);
                        return;
                    }
                    // Only items marked Sent become messages, and each is stamped with the local
                    // time now.
                    foreach (var item in sentMessageList)
                    {
                        if (item.Sent)
                        {
                            var message = new SMSMessage(item);
                            message.TimeStamp = DateTime.Now.ToLocalTime();
                            group.Messages.Add(message);
                        }
                    }
                    // The count grows by every returned item. LastDate and LastMessage come from
                    // the group's final message, and if Messages is empty the indexing throws into
                    // the catch below.
                    group.MessageCount += sentMessageList.Count;
                    group.LastDate = group.Messages[group.Messages.Count - 1].TimeStamp;
                    group.LastMessage = group.Messages[group.Messages.Count - 1].Content;
                }

              
            }
            catch (Exception)
            {
            }

            // Every path that does not return early reaches this close, including the path after a
            // caught exception.
            CloseModalDialog(false);
        }

        public static Nullable<bool> ShowDialogEx(Window owner, SMSMessageGroup group, string content)
        {
            if (dialog != null && dialog.IsVisible)
                return null;

            dialog = new IOSMessageSendingDlg();
            dialog.Owner = owner;

            // SendMessage runs synchronously only up to its first await. ShowDialog then takes
            // over, and the rest of the send continues on the dialog's dispatcher.
            dialog.SendMessage(group, content);
            return dialog.ShowDialog();
        }
    }
}
