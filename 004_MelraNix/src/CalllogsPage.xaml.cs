/*
 * Shows the shared call log list (CallLogsSrcMgr.TheOnly) and lets the user start a call from an
 * entry. On load the page binds to the manager, subscribes to changes of its All collection and
 * asks it for the list while a loading grid is shown. The collection handler switches to the list
 * as soon as any entry exists, and ReadFinally then picks the list or a notice text from the load
 * result and error code. A click or left double click on an entry builds a contact and phone item
 * from it and opens the call dialog. The collection subscription is dropped again on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraNix
{
    /// <summary>
    /// CalllogsPage.xaml의 상호 작용 논리
    /// </summary>
    public partial class CalllogsPage : Page
    {
        public CalllogsPage()
        {
            InitializeComponent();
            InitCtrlText();
            // The collection subscription is tied to Loaded/Unloaded so that the singleton manager
            // references this page only while it is shown.
            Loaded += CalllogsPage_Loaded;
            Unloaded += CalllogsPage_Unloaded;
        }

        private void CalllogsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            CallLogsSrcMgr.TheOnly.All.CollectionChanged -= Calllogs_CollectionChanged;
        }

        private void InitCtrlText()
        {
            this.Title = MainWindow.GetResourceString("Calllog");
        }

        private void CalllogsPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = CallLogsSrcMgr.TheOnly;
            // The handler ignores its arguments and is called once by hand so that entries loaded
            // before subscribing show the list at once.
            Calllogs_CollectionChanged(null, null);
            CallLogsSrcMgr.TheOnly.All.CollectionChanged += Calllogs_CollectionChanged;

            RefreshViewData();
        }

        /// <summary>
        /// GetListAsync yields a nullable bool. When it is null, ReadFinally is not called and the
        /// loading grid stays visible unless the collection handler has already hidden it.
        /// </summary>
        public async void RefreshViewData()
        {
            this.gdLoading.Visibility = Visibility.Visible;
            var readRetinCount = await CallLogsSrcMgr.TheOnly.GetListAsync(0, 0);
            if (readRetinCount != null)
            {
                ReadFinally(CallLogsSrcMgr.TheOnly.All.Count, readRetinCount.Value == true);
            }
        }

        /// <summary>
        /// This handler only ever switches to the list view. It never switches back, so a
        /// collection that becomes empty keeps the list visible until ReadFinally runs.
        /// </summary>
        private void Calllogs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            //此方法的主要目的在于，当已经加载出了数据，自动更改手动的数据已被读取的标志
            if (CallLogsSrcMgr.TheOnly.All.Count > 0)
            {
                this.tbNotice.Visibility = Visibility.Hidden;
                this.gdLoading.Visibility = Visibility.Hidden;
                this.LvCalllogs.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The notice is shown and the list collapsed when the load failed or returned no entries.
        /// For example, ret true with count 3 shows the list and leaves the notice text as it was.
        /// The text checks the unsupported error code first, then failure, then the empty case.
        /// </summary>
        protected void ReadFinally(int count, bool ret)
        {
            this.gdLoading.Visibility = Visibility.Hidden;
            this.tbNotice.Visibility = (!ret || count == 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.LvCalllogs.Visibility = (!ret || count == 0) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

            if (CallLogsSrcMgr.TheOnly.ErrorCode == Constant.BACK_ERROR_NOTSUPPORTCELLAR)
            {
                this.tbNotice.Text = MainWindow.GetResourceString("DeviceNotSupportFeature");
            }
            else if (!ret)
            {
                this.tbNotice.Text = string.Format(MainWindow.GetResourceString("DMSNotAvailableFromDMS"), Utils.GetCurrentDevInfo().ModleName);
            }
            else if (ret && count == 0)
            {
                this.tbNotice.Text = MainWindow.GetResourceString("NoCalllogAvailable");
            }
        }

        /// <summary>
        /// This is async void, so the caller goes on at once while the list ignores mouse input for
        /// 500 ms. The finally block turns hit testing back on even if the delay throws.
        /// </summary>
        private async void AvoidRepeatEvent()
        {
            try
            {
                this.LvCalllogs.IsHitTestVisible = false;
                await System.Threading.Tasks.Task.Delay(500);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.LvCalllogs.IsHitTestVisible = true;
            }
        }

        private void lvItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement fe = sender as FrameworkElement;
                if (null == fe)
                {
                    return;
                }

                // Blocks repeat clicks on the list for half a second, so a quick second press does
                // not reach this handler again.
                AvoidRepeatEvent();
                // Runs before the selection changes, so an unsupported device leaves the current
                // selection as it is.
                if (Utils.IsSupportCellar() == false)
                {
                    MessageDilaog.ShowDialogEx(MainWindow.MainWnd, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
                    return;
                }
                this.LvCalllogs.SelectedItem = fe.DataContext;
                CoreLib.CallLogItem item = fe.DataContext as CoreLib.CallLogItem;
                if (null == item)
                {
                    return;
                }

                // The contact carries only the initiator's name and avatar, and the phone item
                // only the number. The related info is updated after the call dialog returns.
                CoreLib.ContactItem contact = new CoreLib.ContactItem();
                contact.Name = item.InitiatorName;
                contact.Avatar = item.InitiatorAvatar;
                CoreLib.PhoneItem pi = new CoreLib.PhoneItem();
                pi.Number = item.PhoneNumber;

                CalloutDialog.ShowDialogEx(MainWindow.MainWnd, contact, pi);
                MainWindow.MainWnd.UpdateRelatedInfoAfterPhoneCall(true);
            }
            catch (Exception ext)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix CalllogsPage lvItem_Click get an exception-->" + ext.Message + "-->" + ext.StackTrace);
            }
        }

        private void lvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click reuses the click path. Other buttons do nothing.
            if (MouseButton.Left == e.ChangedButton)
            {
                this.lvItem_Click(sender, e);
            }
        }
    }
}
