/*
 * Lists contacts from the shared ContactSrcMgr instance beside an index strip built from
 * ContactItem.IndexSeekMap keys. Loading, unloading and the empty or error notice follow a pattern
 * like the message list: bind, sync, subscribe, fetch, then ReadFinally picks between the list and
 * a notice text. A click on a contact in the main or search list makes sure the contact has phone
 * numbers, reloading it once if none are held, and opens the message window for it. A click on an
 * index key finds the first contact group whose seek index is at or after that key and scrolls the
 * contact scroller to that group's container.
 */
using CoreLib;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ListBox = System.Windows.Controls.ListBox;
using TextBox = System.Windows.Controls.TextBox;

namespace MelraNix
{
    /// <summary>
    /// SelectContactPage.xaml 的交互逻辑
    /// </summary>
    public partial class SelectContactPage : System.Windows.Controls.Page
    {
        public SelectContactPage()
        {
            InitializeComponent();
            InitCtrlText();
            Loaded += SelectContactPage_Loaded;
            Unloaded += SelectContactPage_Unloaded;
        }

        private void SelectContactPage_Unloaded(object sender, RoutedEventArgs e)
        {
            ContactSrcMgr.TheOnly.All.CollectionChanged -= All_CollectionChanged;
        }

        private void InitCtrlText()
        {
        }

        //重置界面状态
        private void SelectContactPage_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = ContactSrcMgr.TheOnly;
            // The order of these keys is what the index jump in lvItem_Click compares against.
            lvIndex.ItemsSource = ContactItem.IndexSeekMap.Keys;
            // Called with null arguments to sync the panels with contacts already loaded before
            // subscribing.
            All_CollectionChanged(null, null);
            ContactSrcMgr.TheOnly.All.CollectionChanged += All_CollectionChanged;
            RefreshViewData();
        }

        private async void RefreshViewData()
        {
            gdLoading.Visibility = Visibility.Visible;
            // A null result skips ReadFinally and leaves the loading grid as set here unless a
            // collection change hides it.
            var bRet = await ContactSrcMgr.TheOnly.GetAllAsync();
            if (bRet != null)
            {
                ReadFinally(ContactSrcMgr.TheOnly.All.Count, ((bool)bRet));
            }
        }

        /// <summary>
        /// 当收到从DMS端刷新回来的数据，则切换界面到“数据”展示界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void All_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ContactSrcMgr.TheOnly.All.Count > 0)
            {
                tbNotice.Visibility = Visibility.Hidden;
                gdLoading.Visibility = Visibility.Hidden;
                LvContacts.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 读取完成（可能是成功，可能是失败）
        /// </summary>
        /// <param name="count" >读取到的数据量</param>
        /// <param name="ret" >读取到数据是否成功</param>
        protected void ReadFinally(int count, bool ret)
        {
            gdLoading.Visibility = Visibility.Hidden;
            tbNotice.Visibility = !ret || count == 0 ? Visibility.Visible : Visibility.Collapsed;    //无数据提示
            LvContacts.Visibility = !ret || count == 0 ? Visibility.Collapsed : Visibility.Visible;
            // The no-permission error is checked first and also marks the contact data dirty
            // through the manager.
            if (ContactSrcMgr.TheOnly.ErrorCode == Constant.BACK_ERROR_NOPERMISSION)//权限不够
            {
                tbNotice.Text = MainWindow.GetResourceString("ContactNoPermissionWarning");
                ContactSrcMgr.TheOnly.SetContactDataDirtyFlags();
            }
            else if (!ret)
            {
                tbNotice.Text = string.Format(MainWindow.GetResourceString("DMSNotAvailableFromDMS"), Utils.GetCurrentDevInfo().ModleName);
            }
            else if (ret && count == 0)
            {
                tbNotice.Text = MainWindow.GetResourceString("NoContent");
            }
        }

        /// <summary>
        /// Turns off hit testing on the given element for 500 ms and restores it in finally; the
        /// caller does not await it.
        /// </summary>
        private async void AvoidRepeatEvent(System.Windows.UIElement control)
        {
            try
            {
                control.IsHitTestVisible = false;
                await Task.Delay(500);
            }
            catch (Exception)
            { }
            finally
            {
                control.IsHitTestVisible = true;
            }
        }
        //itme点击
        private async void lvItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ctl = sender as System.Windows.FrameworkElement;
                if (ctl == null)
                    return;
                // Blocks whatever Utils.GetAncestor returns for the clicked item's templated
                // parent and ListView, so a quick second click on that list is ignored.
                AvoidRepeatEvent(Utils.GetAncestor(ctl.TemplatedParent, typeof(ListView)));
                if (LvContacts.IsAncestorOf(ctl) || LvSearchResult.IsAncestorOf(ctl))
                {
                    // The selection is set on LvContacts even when the click came from the search
                    // list.
                    LvContacts.SelectedItem = ctl.DataContext;
                    var citem = ctl.DataContext as ContactItem;
                    if (citem.PhoneItems.Count == 0)
                    {
                        // A contact with no numbers is reloaded once and checked again below; if
                        // it still has none, a dialog is shown instead of the message window.
                        await ContactSrcMgr.TheOnly.RereshContact(citem);
                    }
                    if (citem.PhoneItems.Count == 0)
                    {
                        MessageDilaog.ShowDialogEx(MessageWindow.MessageWnd, "", MainWindow.GetResourceString("ContactNoNumber"), "ContactNoNumber");
                        return;
                    }
                    MessageWindow.ShowMessageWnd(citem, false);
                }
                else if (lvIndex.IsAncestorOf(ctl))
                {
                    var keys = ContactItem.IndexSeekMap.Keys.ToList();
                    var currnetGroup = ctl.DataContext as String;
                    if (String.IsNullOrEmpty(currnetGroup))
                    {
                        return;
                    }
                    // With fewer than two items or two groups there is nothing to jump between.
                    if (LvContacts.Items == null || LvContacts.Items.Count < 2)//LvContact看作List<ContactItem>
                    {
                        return;
                    }
                    var itemsCounts = LvContacts.Items.Groups;
                    if (itemsCounts == null || itemsCounts.Count < 2)//假如不分组，就只有一个group
                    {
                        return;
                    }
                    bool bIgnore = true; //是否直接ScroollTo该group
                    CollectionViewGroup view = null;
                    // Groups are walked in view order and the first whose seek index sits at or
                    // after the clicked key is taken. Example with keys A, B, C, groups A and C,
                    // click B: for A, 1 <= 0 fails; for C, 1 <= 2 holds but the positions differ,
                    // so C is chosen and bIgnore stays true.
                    foreach (CollectionViewGroup item in LvContacts.Items.Groups)
                    {
                        if (item != null)
                        {
                            var seekIndex = ContactItem.GetSeekIndex((item.Name as string));
                            int iGroup = keys.IndexOf(currnetGroup);
                            if (iGroup <= keys.IndexOf(seekIndex))
                            {
                                if (iGroup == keys.IndexOf(seekIndex))
                                {
                                    // An exact match scrolls straight to the group; otherwise the
                                    // offset is pulled back by 48.
                                    bIgnore = false;
                                }
                                view = item;
                                break;
                            }
                        }
                    }
                    if (view == null)
                    {
                        // When no group lies at or after the key, the last group is used, with
                        // bIgnore still true.
                        view = LvContacts.Items.Groups.Last() as CollectionViewGroup;
                    }
                    // If no container exists for the group, no scroll is done.
                    var ctn = LvContacts.ItemContainerGenerator.ContainerFromItem(view) as Visual;
                    if (ctn != null)
                    {
                        var trans = ctn.TransformToVisual(LvContacts) as System.Windows.Media.Transform;
                        // OffsetY is the container's vertical position relative to LvContacts,
                        // which the outer scroller uses as its offset.
                        double iscrollOffset = bIgnore ? (trans.Value.OffsetY - 48) : trans.Value.OffsetY;//48是group项的高度
                        // The 48 subtraction can go below zero near the top, so it is clamped to
                        // 0.
                        if (iscrollOffset < 0.0)
                            iscrollOffset = 0.0;
                        ScrollContacts.ScrollToVerticalOffset(iscrollOffset);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MelraNix SelectContactPage lvItem_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 鼠标双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // lvItem_Click is async void, so this returns before any contact reload finishes.
                this.lvItem_Click(sender, e);
            }
        }
    }
}
