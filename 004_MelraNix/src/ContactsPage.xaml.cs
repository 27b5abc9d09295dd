/*
 * Shows the contact list with an alphabet index and a name search. On load the page binds to
 * ContactSrcMgr.TheOnly, watches its All collection and starts an asynchronous read whose outcome
 * picks the notice text. Unload removes that subscription and closes any open contact windows.
 * Clicks on contact or search rows open a detail window, while clicks on the index scroll the
 * grouped list to the matching group. Search filters a copy of All into SearchResult and swaps
 * which list is visible.
 */
using CoreLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;

namespace MelraNix
{
    /// <summary>
    /// ContactsPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsPage : Page
    {
        public ContactsPage()
        {
            InitializeComponent();
            InitCtrlText();

            // Loaded can fire again each time the page is shown, which is why Unloaded removes the
            // collection subscription that Loaded adds.
            Loaded += ContactsPage_Loaded;
            Unloaded += ContactsPage_Unloaded;
        }

        private void ContactsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            OnExitSearch();
			ContactInfoWindow.CloseWindow();

			// Removing the handler pairs with the += in ContactsPage_Loaded, so a later load
			// doesn't attach it a second time.
			ContactSrcMgr.TheOnly.All.CollectionChanged -= All_CollectionChanged;
		}

        private void InitCtrlText()
        {
            this.Title = MainWindow.GetResourceString("Contact");
			tbSearchNotice.Text = MainWindow.GetResourceString("NoContactFound");
		}

		private void ContactsPage_Loaded(object sender, RoutedEventArgs e)
        {
            MessageWindow.CloseWindow();
			DataContext = ContactSrcMgr.TheOnly;
			// bind group by data
			lvIndex.ItemsSource = ContactItem.IndexSeekMap.Keys;
            // Called once by hand with null arguments so the list and notice match the count
            // already in All before any change event arrives.
            All_CollectionChanged(null, null);
            ContactSrcMgr.TheOnly.All.CollectionChanged += All_CollectionChanged;
            // read contact
            RefreshViewData();
        }

		private async void RefreshViewData()
        {
            gdLoading.Visibility = Visibility.Visible;
            MainWindow.MainWnd.UpdateContactSearchUI(true, true);

            // ret is a nullable bool. Null skips ReadFinally entirely, false reports a failed read
            // and true a successful one. The count passed on is read from All after the await.
            var ret = await ContactSrcMgr.TheOnly.GetAllAsync();
            if (ret != null)
            {
				ReadFinally(ContactSrcMgr.TheOnly.All.Count, ret == true);
			}
        }

        private void All_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only hides the notice and the loading grid once contacts exist; a collection that
            // becomes empty leaves visibility as it was.
            if (ContactSrcMgr.TheOnly.All.Count > 0)
            {
                tbNotice.Visibility = Visibility.Collapsed;
                gdLoading.Visibility = Visibility.Collapsed;
                // The search results keep the list hidden while they are shown.
                if (LvSearchResult.Visibility != Visibility.Visible)
                    LvContacts.Visibility = Visibility.Visible;
            }

            ContactInfoWindow.CheckCurrentContact();
        }        

        /// <summary>
        /// Picks the notice by priority. A no-permission error code wins over everything and also
        /// marks contact data dirty, then a failed read names the device model, then an empty but
        /// successful read. Example: ret true with count 0 shows the notice, hides the list and
        /// uses NoContactAvailable.
        /// </summary>
        protected void ReadFinally(int count, bool ret)
        {
            gdLoading.Visibility = Visibility.Collapsed;
            MainWindow.MainWnd.UpdateContactSearchUI(false, count > 0);

			tbNotice.Visibility = ((!ret || count == 0) ? Visibility.Visible : Visibility.Collapsed);
			LvContacts.Visibility = ((!ret || count == 0) ? Visibility.Collapsed : Visibility.Visible);

			if (ContactSrcMgr.TheOnly.ErrorCode == Constant.BACK_ERROR_NOPERMISSION)
			{
				tbNotice.Text = MainWindow.GetResourceString("ContactNoPermissionWarning");
                ContactSrcMgr.TheOnly.SetContactDataDirtyFlags();
			}
			else if (!ret)
			{
				tbNotice.Text = string.Format(MainWindow.GetResourceString("DMSNotAvailableFromDMS"),
					Utils.GetCurrentDevInfo().ModleName);
			}
			else if (ret && count == 0)
			{
				tbNotice.Text = MainWindow.GetResourceString("NoContactAvailable");
			}
		}

		/// <summary>
		/// Fire-and-forget guard: the control ignores hits for 500 ms, and the finally block
		/// restores hit testing even if the delay throws. Callers continue at once without waiting.
		/// </summary>
		private async void AvoidRepeatEvent(UIElement control)
        {
            try
            {
                control.IsHitTestVisible = false;
                await Task.Delay(500);
            }
            catch (Exception) { }
            finally
            {
                control.IsHitTestVisible = true;
            }
        }

		/// <summary>
		/// Shared click handler for rows of the contact list, the search result list and the index
		/// list; which list holds the clicked element decides the action.
		/// </summary>
		private void lvItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is FrameworkElement item))
                    return;

                // Blocks further clicks on the whole ListView holding the row for 500 ms, so rapid
                // repeated clicks don't run this handler again.
                AvoidRepeatEvent(Utils.GetAncestor(item.TemplatedParent, typeof(ListView)));

                if (LvContacts.IsAncestorOf(item) || LvSearchResult.IsAncestorOf(item))
                {
                    // Search result rows also set the selection in LvContacts, keeping the main
                    // list in step with the contact shown in the window.
                    LvContacts.SelectedItem = item.DataContext;
                    ContactInfoWindow.ShowContactWnd(item.DataContext as ContactItem);
                }
                else if (lvIndex.IsAncestorOf(item))
                {
                    // 切换索引，左侧所属联系人滚动到目标索引分组的起始位置

                    List<string> listIndex = ContactItem.IndexSeekMap.Keys.ToList();
                    string key = item.DataContext as string;
                    if (string.IsNullOrEmpty(key))
                        return;
                    // With fewer than two items or two groups there is nothing to scroll between,
                    // so the click is ignored.
                    if (LvContacts.Items == null || LvContacts.Items.Count < 2)
                        return;
                    if (LvContacts.Items.Groups == null || LvContacts.Items.Groups.Count < 2)
                        return;

                    // Stays true when the chosen group starts after the clicked key, meaning the
                    // key has no group of its own.
                    bool IsSrcIndexSeekLessDest = true;

                    // 查找目标索引分组
                    CollectionViewGroup target = null;
                    // Groups are walked in display order, and the first group whose seek index
                    // sits at or after the key in IndexSeekMap order is the target. Example: key B
                    // with groups A and C skips A (position 0 < 1), takes C (2 >= 1) and leaves
                    // the flag true. Key C would match C exactly and clear the flag.
                    foreach (CollectionViewGroup group in LvContacts.Items.Groups)
                    {
                        if (group == null)
                            continue;

                        string groupIndex = ContactItem.GetSeekIndex(group.Name as string);
                        if (listIndex.IndexOf(key) <= listIndex.IndexOf(groupIndex))
                        {
                            if (listIndex.IndexOf(key) == listIndex.IndexOf(groupIndex))
                                IsSrcIndexSeekLessDest = false;
                            target = group;
                            break;
                        }
                    }
                    // No group lies at or after the key, so the last group is used.
                    if (target == null)
                    {
                        target = LvContacts.Items.Groups.Last() as CollectionViewGroup;
                    }

                    var targetContainer = LvContacts.ItemContainerGenerator.ContainerFromItem(target) as Visual;
                    if (targetContainer != null)
                    {
                        var relPos = targetContainer.TransformToVisual(LvContacts) as Transform;
                        // The group's top relative to LvContacts becomes the scroll offset. When
                        // the key had no exact group the offset is moved 48 units higher, and it
                        // is clamped at 0.
                        double yPos = IsSrcIndexSeekLessDest ? relPos.Value.OffsetY - 48 : relPos.Value.OffsetY;
                        if (yPos < 0)
                            yPos = 0;
                        ScrollContacts.ScrollToVerticalOffset(yPos);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MelraNix ContactsPage lvItem_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }            
        }

        private void lvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only left double clicks are forwarded to the same handler as single clicks.
            if (e.ChangedButton != MouseButton.Left)
                return;
            lvItem_Click(sender, e);
        }

        /// <summary>
        /// Search mode with no query yet: the background overlay covers the full list, and the
        /// results, spinner and empty notice stay hidden.
        /// </summary>
        public void OnStartSearch()
        {
            gdSearchBg.Visibility = Visibility.Visible;
            LvContacts.Visibility = Visibility.Visible;
            LvSearchResult.Visibility = Visibility.Collapsed;
            gdSearching.Visibility = Visibility.Collapsed;
            tbSearchNotice.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Leaves search mode by resetting the main window's search UI and restoring the full list.
        /// </summary>
        public void OnExitSearch()
        {
            MainWindow.MainWnd.ResetSerachUI();

            gdSearchBg.Visibility = Visibility.Collapsed;
            LvContacts.Visibility = Visibility.Visible;
            LvSearchResult.Visibility = Visibility.Collapsed;
            gdSearching.Visibility = Visibility.Collapsed;
            tbSearchNotice.Visibility = Visibility.Collapsed;
        }

        public async void OnSearchSubmit(string queryStr)
        {
            // An empty query returns to the search-start state after the same 200 ms pause.
            if (string.IsNullOrEmpty(queryStr))
            {
                await Task.Delay(200);
                OnStartSearch();
                return;
            }
            gdSearchBg.Visibility = Visibility.Collapsed;
            LvContacts.Visibility = Visibility.Collapsed;
            LvSearchResult.Visibility = Visibility.Visible;
            gdSearching.Visibility = Visibility.Visible;
            tbSearchNotice.Visibility = Visibility.Collapsed;

            // The pause lets the dispatcher render the spinner before the matching loop runs on
            // the UI thread.
            await Task.Delay(200);

            var resultList = ContactSrcMgr.TheOnly.SearchResult;
            resultList.Clear();

            // Iterates a copy of All. A contact matches when any of its five name fields contains
            // the query, ignoring case.
            foreach (var contact in ContactSrcMgr.TheOnly.All.ToList())
            {
                if (StringContains(contact.Name, queryStr) ||
                    StringContains(contact.FamilyName, queryStr) ||
                    StringContains(contact.GivenName, queryStr) ||
                    StringContains(contact.FamilyNamePhonetic, queryStr) ||
                    StringContains(contact.GivenNamePhonetic, queryStr))

                {
                    resultList.Add(contact);
                }
            }
            tbSearchNotice.Visibility = resultList.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            gdSearching.Visibility = Visibility.Collapsed;
        }


        // case insensitive
        public static bool StringContains(string strSrc, string strToFind)
        {
            // Null or empty on either side never matches. Only the query is trimmed: "Zhang Wei"
            // searched with " wei " compares "zhang wei" against "wei" and matches, while spaces
            // in the source are kept.
            if (string.IsNullOrEmpty(strSrc) || string.IsNullOrEmpty(strToFind))
                return false;
            return (strSrc.ToLowerInvariant().Contains(strToFind.ToLowerInvariant().Trim()));
        }
    }
}
