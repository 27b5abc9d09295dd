using AppResouceLibrary;
using CoreLib;
using LCService.Wcf.Contract;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using WinApiInvoke;

namespace MelraNix
{
    /// <summary>
    /// The main window: the navigation between the pages, the pairing and connection state, the
    /// contact search, and the commands that a second start forwards by WM_COPYDATA.
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        public static MainWindow MainWnd;

        /// <summary>
        /// Added by the dialogs to their content size.
        /// </summary>
        public static double WndShadowSize = 0;

        /// <summary>
        /// Null while no device is paired or the service can't be reached.
        /// </summary>
        public static bool? IsPairedWithIOS;

        public bool bCurConnected;

        private bool bCurPaired;

        /// <summary>
        /// Fetched again from WcfController on every access, and can be null when the service is
        /// unavailable.
        /// </summary>
        private ILCWcf proxy
        {
            get { return WcfController.SharedInstance.GetServiceInterface(); }
        }

        public MainWindow()
        {
            // ServiceMgr reads MainWnd when its type is initialised, so it is set first.
            MainWnd = this;
            InitializeComponent();
            InitCtrlText();
            Loaded += MainWindow_Loaded;
        }

        public static string GetResourceString(string key)
        {
            return ResourceLib.GetString(key);
        }

        private void InitCtrlText()
        {
            Title = GetResourceString("ProductName");
            btnContacts.Content = GetResourceString("Contact");
            btnMessages.Content = GetResourceString("Message");
            btnCalllogs.Content = GetResourceString("Calllog");
            btnDataTransfer.Content = GetResourceString("DataTransfer");
            btnMyActivities.Content = GetResourceString("MyActivities");
            btnSettings.Content = GetResourceString("Settings");
            BtnAddMessage.Content = GetResourceString("NewMessage");
            BtnNewContact.Content = GetResourceString("NewContact");
            BtnExitSearch.Content = GetResourceString("ExitSearch");
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Without the service, ServiceMgr shows the stopped dialog, which shuts the app down.
            if (!ServiceMgr.SharedInstance.InitService())
            {
                return;
            }
            // CheckConnection has to run before ExecuteCommand, which drops commands while
            // bCurConnected is false.
            BatchSrcMgr.SharedInstance.Init();
            CheckConnection();
            ExecuteCommand(Launcher.GetCmdLine());
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook needs the window handle, which exists only from OnSourceInitialized on.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// Receives the arguments that Launcher forwards from a second start.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeInvoke.WM_COPYDATA)
            {
                var cds = (NativeInvoke.CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(NativeInvoke.CopyDataStruct));
                ExecuteCommand(cds.lpData);
                // Marking it handled keeps the message from further processing; the return value
                // is always zero.
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// "IBConnect:CalllogsPage" shows the call log; "IBConnect:MessagesPage;ThreadId:n" shows
        /// the messages and opens conversation n.
        /// </summary>
        private void ExecuteCommand(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
            {
                return;
            }
            // The window is brought forward even when disconnected, although the command itself is
            // then dropped.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
            if (!bCurConnected)
            {
                return;
            }
            // Commands are matched by substring, and CalllogsPage is checked first.
            if (cmd.Contains("CalllogsPage"))
            {
                NavigateTo(typeof(CalllogsPage));
            }
            else if (cmd.Contains("MessagesPage"))
            {
                // A MessagesPage already shown is reused, so it keeps its state while the thread
                // changes.
                var page = frame.Content as MessagesPage;
                if (page == null)
                {
                    page = new MessagesPage();
                    frame.Navigate(page);
                }
                const string threadKey = "ThreadId:";
                int pos = cmd.IndexOf(threadKey);
                long threadId;
                // The id is everything after "ThreadId:", so "IBConnect:MessagesPage;ThreadId:42"
                // gives 42. When the key is missing or not a number, the page is only shown.
                if (pos >= 0 && long.TryParse(cmd.Substring(pos + threadKey.Length).Trim(), out threadId))
                {
                    page.SetRequestId(threadId, true);
                }
            }
        }

        public void NavigateTo(Type pageType)
        {
            // Asking for the page type already shown keeps the current instance and its state.
            if (frame.Content != null && frame.Content.GetType() == pageType)
            {
                return;
            }
            Utils.NavigateTo((Page)Activator.CreateInstance(pageType));
        }

        private void NaviBarButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each navigation button's Tag holds the Type of its page.
            NavigateTo((Type)((FrameworkElement)sender).Tag);
        }

        private void Frame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Type pageType = frame.Content == null ? null : frame.Content.GetType();
            foreach (var btn in new[] { btnContacts, btnMessages, btnCalllogs, btnDataTransfer, btnMyActivities, btnSettings })
            {
                // Syncing the buttons to the page shown covers navigation that came from
                // elsewhere. Checking a button calls NavigateTo for the shown type, which returns
                // at once.
                btn.IsChecked = (Type)btn.Tag == pageType;
            }
            bool isContacts = pageType == typeof(ContactsPage);
            searchBox.Visibility = BtnExitSearch.Visibility = BtnNewContact.Visibility = isContacts ? Visibility.Visible : Visibility.Collapsed;
            BtnAddMessage.Visibility = pageType == typeof(MessagesPage) ? Visibility.Visible : Visibility.Collapsed;
            // The journal isn't used, so the pages left behind are let go.
            while (frame.CanGoBack)
            {
                frame.RemoveBackEntry();
            }
        }

        /// <summary>
        /// Reads the pairing and connection state from the service and shows the matching view.
        /// </summary>
        private void CheckConnection()
        {
            try
            {
                var svc = proxy;
                if (svc == null)
                {
                    return;
                }
                bool paired = svc.GetPairStatus().Paired;
                // The connection is asked about only when paired; unpaired always means
                // disconnected.
                OnPairConnectStatueChanged(paired, paired && svc.GetConnectionStatus().Connected);
            }
            catch (Exception ex)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
            }
        }

        /// <summary>
        /// Unpaired shows the pairing page; connected shows the pages; paired but disconnected
        /// asks to resume or to pair anew.
        /// </summary>
        public void OnPairConnectStatueChanged(bool paired, bool connected)
        {
            // The fields are set before UpdateDeviceInfo, which reads them.
            bCurPaired = paired;
            bCurConnected = connected;
            IsPairedWithIOS = Utils.IsPairedWithIOS();
            UpdateDeviceInfo();
            gdNavi.IsEnabled = connected;
            if (!paired)
            {
                // Windows tied to the device are closed when the pair is gone.
                MessageWindow.CloseWindow();
                ContactInfoWindow.CloseWindow();
                NavigateTo(typeof(PairDevicePage));
            }
            else if (connected)
            {
                DisconnectedDlg.CloseDialog();
                // Other pages stay shown on reconnect; only a start with no page, or with the
                // pairing page, moves to contacts.
                if (frame.Content == null || frame.Content is PairDevicePage)
                {
                    NavigateTo(typeof(ContactsPage));
                }
            }
            else
            {
                ShowDisconnectedDlg();
            }
        }

        private void ShowDisconnectedDlg()
        {
            bool? ret = DisconnectedDlg.ShowDialogEx(this);
            // False from the New pairing button; a close without a choice sets the flag.
            if (ret == false && !DisconnectedDlg.bClosebyNoneOperation)
            {
                try
                {
                    proxy.RemovePair();
                }
                catch (Exception ex)
                {
                    ServiceMgr.SharedInstance.OnCallSvcError(ex);
                }
                // The view turns to unpaired even when RemovePair throws.
                OnPairConnectStatueChanged(false, false);
            }
        }

        public async Task<ConnectionStatus> ReSumeConnection()
        {
            try
            {
                var status = await proxy.TryResumeConnection();
                // The view changes only on success; the status, or null after a service error,
                // goes back to the caller.
                if (status != null && status.Connected)
                {
                    OnPairConnectStatueChanged(true, true);
                }
                return status;
            }
            catch (Exception ex)
            {
                ServiceMgr.SharedInstance.OnCallSvcError(ex);
                return null;
            }
        }

        private async void BtnDevice_Click(object sender, RoutedEventArgs e)
        {
            if (!bCurPaired)
            {
                NavigateTo(typeof(PairDevicePage));
                return;
            }
            if (!bCurConnected)
            {
                ShowDisconnectedDlg();
                return;
            }
            if (ConnectedDlg.ShowDialogEx(this) == true)
            {
                try
                {
                    var status = await proxy.Disconnect();
                    // The status returned by the service decides the new state, not the request
                    // that was sent.
                    OnPairConnectStatueChanged(true, status != null && status.Connected);
                }
                catch (Exception ex)
                {
                    ServiceMgr.SharedInstance.OnCallSvcError(ex);
                }
            }
        }

        /// <summary>
        /// The paired device, or the user it belongs to, changed.
        /// </summary>
        public void CheckCurrentUser()
        {
            IsPairedWithIOS = Utils.IsPairedWithIOS();
            UpdateDeviceInfo();
        }

        private void UpdateDeviceInfo()
        {
            MobileInfo info = null;
            try
            {
                // A failure leaves info null, which shows the pairing text.
                info = Utils.GetCurrentDevInfo();
            }
            catch (Exception)
            {
            }
            // The last paired device's info stays after its pair is removed, so the pairing decides.
            btnDevice.Content = !bCurPaired || info == null ? GetResourceString("PairDevice")
                : string.Format(GetResourceString(bCurConnected ? "ConnectedTo" : "DisconnectedFrom"), info.ModleName);
        }

        /// <summary>
        /// After a call the call log is reloaded, now if it is shown, else when it is shown next.
        /// </summary>
        public void UpdateRelatedInfoAfterPhoneCall(bool bRefresh)
        {
            if (!bRefresh)
            {
                return;
            }
            // The flag is set first, so a page shown later reloads too.
            CallLogsSrcMgr.TheOnly.IsDataDirty = true;
            var page = frame.Content as CalllogsPage;
            if (page != null)
            {
                page.RefreshViewData();
            }
        }

        public static async Task EditContact(ContactItem newItem, ContactItem oldItem)
        {
            // The call logs and messages are updated only after the service confirms the edit, and
            // in that order.
            if (await ContactSrcMgr.TheOnly.UpdateContactAsync(oldItem, newItem) == (int)dlna_error_codes_t.SUCCESS)
            {
                await CallLogsSrcMgr.TheOnly.UpdateLocalCallLogDataAfterContactChange(Constant.CONTACT_UPDATE_FLAG_EDIT, newItem, oldItem);
                await SMSMgr.TheOnly.UpdateLocalSMSDataAfterContactChange(Constant.CONTACT_UPDATE_FLAG_EDIT, newItem, oldItem);
            }
        }

        private async void BtnNewContact_Click(object sender, RoutedEventArgs e)
        {
            // The new item is read from the dialog's static instance after it has closed.
            if (ContactEditDlg.ShowDialogEx(this, null) == true && ContactEditDlg.dialog.curContactItem != null)
            {
                var newItem = await ContactSrcMgr.TheOnly.NewContactAsync(ContactEditDlg.dialog.curContactItem);
                if (newItem != null)
                {
                    await CallLogsSrcMgr.TheOnly.UpdateLocalCallLogDataAfterContactChange(Constant.CONTACT_UPDATE_FLAG_ADD, newItem);
                    await SMSMgr.TheOnly.UpdateLocalSMSDataAfterContactChange(Constant.CONTACT_UPDATE_FLAG_ADD, newItem);
                }
            }
        }

        private void BtnAddMessage_Click(object sender, RoutedEventArgs e)
        {
            if (Utils.IsSupportCellar() == false)
            {
                MessageDilaog.ShowDialogEx(this, "", GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
                return;
            }
            MessageWindow.ShowMessageWnd(null);
        }

        #region Contact search
        private void SearchBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var page = frame.Content as ContactsPage;
            if (page != null)
            {
                page.OnStartSearch();
            }
        }

        private void SearchBox_SearchSubmited(object sender, RoutedEventArgs e)
        {
            var page = frame.Content as ContactsPage;
            if (page != null)
            {
                page.OnSearchSubmit(searchBox.Text);
            }
        }

        private void BtnExitSearch_Click(object sender, RoutedEventArgs e)
        {
            var page = frame.Content as ContactsPage;
            if (page != null)
            {
                page.OnExitSearch();
            }
        }

        public void UpdateContactSearchUI(bool loading, bool hasContacts)
        {
            // Search is off while contacts load and when there are none.
            searchBox.IsEnabled = !loading && hasContacts;
        }

        public void ResetSerachUI()
        {
            // Emptying the box would submit an empty query, so the handler is off meanwhile.
            searchBox.SearchSubmited -= SearchBox_SearchSubmited;
            searchBox.Text = "";
            searchBox.SearchSubmited += SearchBox_SearchSubmited;
            // Moving focus off the box means the next click raises GotKeyboardFocus and starts a
            // search again.
            frame.Focus();
        }
        #endregion Contact search

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The window stays open while files are being sent.
            if (BatchSrcMgr.SharedInstance.itemsSource.Any(batch => batch.CurBatchState == BatchState.UnderDo))
            {
                MessageDilaog.ShowDialogMayClosebyCode(this, "AppOccupied");
                e.Cancel = true;
            }
            // The base handler runs even when the close is cancelled.
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            ServiceMgr.SharedInstance.UnInitService();
            base.OnClosed(e);
        }
    }
}
