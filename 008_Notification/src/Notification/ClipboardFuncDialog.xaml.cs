/*
 * Shows a small popup asking whether to keep using the clipboard-transfer notification feature.
 * Both buttons share one click handler, which closes the dialog and then uses the shared WCF
 * service interface to save the user's choice and turn off the setting for this prompt.
 */
using System.Windows;
using System.Windows.Controls;

namespace Notification
{
    /// <summary>
    /// ClipboardFuncDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ClipboardFuncDialog : CustomPopBase
    {
        public ClipboardFuncDialog()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            tbCaption.Text = App.GetResourceString("ContinueUseCPFunc");
            tbTip.Text = App.GetResourceString("CanChangeSettingLater");
            BtnUse.Content = App.GetResourceString("Use");
            BtnNotUse.Content = App.GetResourceString("NotUse");
            BtnUse.Click += BtnFunc_Click;
            BtnNotUse.Click += BtnFunc_Click;
        }

        void BtnFunc_Click(object sender, RoutedEventArgs e)
        {
            Close();
            var wcf = MelraNix.WcfController.SharedInstance.GetServiceInterface();
            // If no service interface is available, the dialog is already closed and neither
            // setting is written.
            if (wcf == null)
            {
                return;
            }
            // The comparison is true only when the Use button raised the click, so Not Use stores
            // false.
            wcf.SetSettingValue(LCService.Wcf.Contract.SettingType.ClipboardTransferNotificationEnabled, sender == BtnUse);
            wcf.SetSettingValue(LCService.Wcf.Contract.SettingType.ShowClipBoardOptionNotification, false);
        }

        public override void SyncPosition()
        {
            // The fixed 320x130 size is set before the base positioning runs.
            Width = 320;
            Height = 130;
            base.SyncPosition();
        }
    }
}
