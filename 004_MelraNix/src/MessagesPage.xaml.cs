/*
 * Shows the SMS conversation groups held by the shared SMSMgr instance and opens a chosen group in
 * the message window. On Loaded the page binds to the manager, syncs its panels with any groups
 * already present, subscribes to collection changes and starts an async fetch; Unloaded removes
 * the subscription. When the fetch returns a non-null result, ReadFinally picks between the list
 * and a notice text. SetRequestId stores a group id that ShowRequestedGroup opens once that group
 * is in the list, trying both at once and again after each completed fetch.
 */
using CoreLib;
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraNix
{
    /// <summary>
    /// MessagesPage.xaml 的交互逻辑
    /// </summary>
    public partial class MessagesPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Id of a group waiting to be opened; values of 0 or less mean none is pending, and it is
        /// reset to 0 once the group is shown so later refreshes do not open it again.
        /// </summary>
        long RequestId;

        public MessagesPage()
        {
            InitializeComponent();
            InitCtrlText();
            Loaded += MessagesPage_Loaded;
            Unloaded += MessagesPage_Unloaded;
        }

        private void MessagesPage_Unloaded(object sender, RoutedEventArgs e)
        {
            SMSMgr.TheOnly.MessageGroups.CollectionChanged -= MessageGroups_CollectionChanged;
        }

        private void InitCtrlText()
        {
            Title = MainWindow.GetResourceString("Message");
        }

        //重置界面状态
        private void MessagesPage_Loaded(object sender, RoutedEventArgs e)
        {
            ContactInfoWindow.CloseWindow();
            DataContext = SMSMgr.TheOnly;
            // Called with null arguments to sync the panels with data already in the collection
            // before subscribing; the handler does not read sender or e.
            MessageGroups_CollectionChanged(null, null);
            // Paired with the removal in Unloaded, so each load adds exactly one subscription.
            SMSMgr.TheOnly.MessageGroups.CollectionChanged += MessageGroups_CollectionChanged;
            RefreshViewData();
        }

        public void SetRequestId(long requestId, bool bOnlyUpdate)
        {
            RequestId = requestId;
            if (bOnlyUpdate && SMSMgr.TheOnly.MessageGroups.Count == 0)//只更新数据的话,之前好像没有数据才需要刷新,否则实时性会有要求
            {
                RefreshViewData();
            }
            // If the group is not in the list yet, RequestId stays set and ReadFinally tries again
            // when the fetch ends.
            ShowRequestedGroup();
        }

        /// <summary>
        /// Opens the conversation asked for by SetRequestId once it is in the list.
        /// </summary>
        private void ShowRequestedGroup()
        {
            var group = SMSMgr.TheOnly.MessageGroups.FirstOrDefault(item => item.UniqueId == RequestId);
            // The RequestId > 0 test keeps a cleared id from matching a group whose UniqueId is 0.
            if (RequestId > 0 && group != null)
            {
                RequestId = 0;
                LvMessages.SelectedItem = group;
                MessageWindow.ShowMessageWnd(group, false);
            }
        }

        private async void RefreshViewData()
        {
            gdLoading.Visibility = Visibility.Visible;
            // The add button stays hidden while loading and is shown again in ReadFinally.
            VisualHelper.VisualHide(MainWindow.MainWnd.BtnAddMessage, true);

            // The result is a nullable bool; on null ReadFinally is skipped, so the loading grid
            // and the hidden button stay as set above unless a collection change hides the grid.
            var bRet = await SMSMgr.TheOnly.GetMessageGroupsAsync();
            if (bRet != null)
            {
                ReadFinally(SMSMgr.TheOnly.MessageGroups.Count, ((bool)bRet));
            }
        }

        /// <summary>
        /// 当收到从DMS端传过来的数据，则切换界面到“数据”展示界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessageGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SMSMgr.TheOnly.MessageGroups.Count > 0)
            {
                tbNotice.Visibility = Visibility.Hidden;
                gdLoading.Visibility = Visibility.Hidden;
                LvMessages.Visibility = Visibility.Visible;
            }
            // Runs on every change, including the initial call from Loaded.
            MessageWindow.CheckCurrentMsgGroup();
        }

        /// <summary>
        /// 读取完成（可能是成功，可能是失败）
        /// </summary>
        /// <param name="count" >读取到的数据量</param>
        /// <param name="ret" >读取到数据是否成功</param>
        protected void ReadFinally(int count, bool ret)
        {
            gdLoading.Visibility = Visibility.Hidden;
            // A failed read or an empty list shows the notice; for example ret true with count 3
            // collapses the notice and shows the list.
            tbNotice.Visibility = !ret || count == 0 ? Visibility.Visible : Visibility.Collapsed;    //无数据提示
            LvMessages.Visibility = !ret || count == 0 ? Visibility.Collapsed : Visibility.Visible;    //是否有一条短信内容
            VisualHelper.VisualHide(MainWindow.MainWnd.BtnAddMessage, false);
            // The not-supported error code is checked first, so its text wins even when ret is
            // true.
            if (SMSMgr.TheOnly.ErrorCode == Constant.BACK_ERROR_NOTSUPPORTCELLAR)
            {
                tbNotice.Text = MainWindow.GetResourceString("DeviceNotSupportFeature");
            }
            else if (!ret)
            {
                tbNotice.Text = string.Format(MainWindow.GetResourceString("DMSNotAvailableFromDMS"), Utils.GetCurrentDevInfo().ModleName);
            }
            else if (ret && count == 0)
            {
                tbNotice.Text = MainWindow.GetResourceString("NoMsgAvailable");
            }
            // The list is now loaded, so a group requested before the fetch finished can be opened
            // here.
            ShowRequestedGroup();
        }

        /// <summary>
        /// Blocks clicks on the list for 500 ms and restores them in finally; callers do not await
        /// it, so their handler goes on at once.
        /// </summary>
        private async void AvoidRepeatEvent()
        {
            try
            {
                LvMessages.IsHitTestVisible = false;
                await Task.Delay(500);
            }
            catch (Exception)
            { }
            finally
            {
                LvMessages.IsHitTestVisible = true;
            }
        }

        private void lvItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ctl = sender as System.Windows.FrameworkElement;
                if (ctl == null)
                    return;
                AvoidRepeatEvent();
                // The cellular check runs after the list is blocked, so a refused click also
                // starts the 500 ms pause.
                if (Utils.IsSupportCellar() == false)
                {
                    MessageDilaog.ShowDialogEx(MainWindow.MainWnd, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
                    return;
                }
                LvMessages.SelectedItem = ctl.DataContext;
                MessageWindow.ShowMessageWnd(ctl.DataContext as SMSMessageGroup, false);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix MessagesPage lvItem_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// A left double-click goes through the same path as a single click.
        /// </summary>
        private void lvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.lvItem_Click(sender, e);
            }
        }
    }
}
