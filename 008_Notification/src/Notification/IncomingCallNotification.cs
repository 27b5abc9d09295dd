/*
 * Popup for an incoming phone call. It fills in the caller's name, number and avatar from the
 * given phone state, and it stays open instead of closing on a timer. While open, it polls the
 * service every 500 ms and closes itself once the call's state is 0 or 2. The static
 * IncomingCallNoti points to the newest instance and is cleared on close. Reject closes the popup
 * and asks the service to decline the call; clicking the body launches the IBConnect call-log URI
 * without closing.
 */
using MelraNix;
using LCService.Wcf.Contract;
using Gallaria.DLNAWinRT;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Notification
{
    public partial class IncomingCallNotification : CustomPopBase
    {
        public static IncomingCallNotification IncomingCallNoti;

        public DlnaPhoneStateRT dlnaPhoneState;

        private DispatcherTimer UpdateTimer;
        private object _syncHandle = new object();
        public IncomingCallNotification(DlnaPhoneStateRT dlnaPhone)
        {
            //加载xaml文件
            InitializeComponent();
            // This is turned off before the base Loaded handler starts the timer, so the notice
            // stays until the call state changes or the user acts.
            IsAutoClose = false;
            IncomingCallNoti = this;
            dlnaPhoneState = dlnaPhone;
            Init();
            UpdateContent();
        }

        private void Init()
        {
            btnReject.Content = App.GetResourceString("RejectCall");
        }

        protected override void Content_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsOpen)
            {
                Process.Start("IBConnect:CalllogsPage");
            }
        }

        protected override bool UpdateContent()
        {
            // The fields are filled only when the call has an address; otherwise the XAML defaults
            // remain. An empty display name shows the localized Unknown text instead.
            if (!string.IsNullOrEmpty(dlnaPhoneState.PhoneCallInfo.Address))
            {
                tbCaption.Text = App.GetResourceString("IncomingCall");
                string name = dlnaPhoneState.PhoneCallInfo.DisplayName;
                tbName.Text = string.IsNullOrEmpty(name) ? App.GetResourceString("Unknown") : dlnaPhoneState.PhoneCallInfo.DisplayName;
                tbPhoneNum.Text = dlnaPhoneState.PhoneCallInfo.Address;

                SetImageSource();
            }
            return true;
        }

        private async void SetImageSource()
        {
            // The default image comes from this assembly's resources, with a URI built from the
            // assembly name. The caller's avatar replaces it when AvatarUri is set.
            BitmapImage avatar = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/Resource/Image/default_avatar.png", Assembly.GetExecutingAssembly().GetName().Name)));
            if (dlnaPhoneState.PhoneCallInfo.AvatarUri != null)
            {
                avatar = new BitmapImage(dlnaPhoneState.PhoneCallInfo.AvatarUri);
            }
            img.Source = avatar;
        }

        public override void SyncPosition()
        {
            // A fixed size is set before the base positioning, which reads Width and Height.
            this.Width = 302;
            this.Height = 97;
            base.SyncPosition();
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            StartCheckCallingState();
        }
        protected override void OnClosed(EventArgs e)
        {
            IncomingCallNoti = null;
            // Stops the polling, so no more state queries run for this popup once it is closed.
            UpdateTimer.Tick -= new EventHandler(UpdateTimer_Tick);
            UpdateTimer.Stop();
            UpdateTimer = null;

            base.OnClosed(e);
        }

        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            // The popup closes even when no service interface is available; the reject request is
            // only sent when one is.
            Close();
            ILCWcf inter = WcfController.SharedInstance.GetServiceInterface();
            if (inter != null)
            {
                inter.RejectIncomingCall();
            }
        }

        #region Check other end wether hang up
        private void StartCheckCallingState()
        {
            // The timer is created once per open cycle and is never started twice. OnClosed
            // discards it, so a reopen builds a new one.
            if(UpdateTimer == null)
            {
                UpdateTimer = new DispatcherTimer();
                UpdateTimer.Interval = TimeSpan.FromMilliseconds(500);
                UpdateTimer.Tick += UpdateTimer_Tick;
            }
            if (UpdateTimer.IsEnabled)
            {
                return;
            }
            UpdateTimer.Start();
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateCallingState();
        }

        private async void UpdateCallingState()
        {
            ILCWcf client = WcfController.SharedInstance.GetServiceInterface();
            if (client == null)
            {
                Close();
                return;
            }
            // Skips the service query when the popup has already closed.
            if (!IsOpen)
            {
                return;
            }
            DlnaPhoneStateRT state = await client.GetPhoneState();
            lock(_syncHandle)
            {
                // Closes on PhoneState 0 or 2; any other state keeps the popup open for the next
                // poll.
                if (state.PhoneState == 0 || state.PhoneState == 2)
                {
                    Close();
                }
            }
        }
        #endregion
    }
}
