/*
 * Runs one shared message window that shows either a contact picker or a single SMS conversation
 * in its frame, placed beside the main window. Callers use the static ShowMessageWnd, which
 * creates the window when needed, sets its DataContext, narrows a contact to one phone number and
 * a message group, and navigates the frame to the matching page. The static MessageWnd field is
 * the shared state: the constructor sets it, OnClosed clears it, and CloseWindow,
 * CheckCurrentMsgGroup and UpdateCurConversation act on whichever window it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using CoreLib;
using CoreLib.Common;
using System.Diagnostics;
namespace MelraNix
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : BaseWindow
    {
        /// <summary>
        /// Shared instance. It is set in the constructor, cleared in OnClosed only if the window
        /// had loaded, and null-checked by the static helpers.
        /// </summary>
        public static MessageWindow MessageWnd;

        /// <summary>
        /// Null when the DataContext is a ContactItem or null, so CheckCurrentMsgGroup skips its
        /// device check in those cases.
        /// </summary>
        private SMSMessageGroup DataItem
        {
            get
            {
                return DataContext as SMSMessageGroup;
            }
        }
        public MessageWindow()
        {
            InitializeComponent();
            // Any new instance replaces the shared reference, even one created outside
            // ShowMessageWnd.
            MessageWnd = this;
            ShowInTaskbar = false;
            InitEvent();
            InitCtrlText();
        }

        void InitEvent()
        {
            BtnClose.Click += BtnClose_Click;
            gdCaption.MouseLeftButtonDown += gdCaption_MouseLeftButtonDown;
            this.Loaded += ContactWindow_Loaded;
            this.DataContextChanged += MessageWindow_DataContextChanged;
        }

        private void InitCtrlText()
        {
            tbTitle.Text = MainWindow.GetResourceString("Message");
        }

        void ContactWindow_Loaded(object sender, RoutedEventArgs e)
        {
            UpdatePosition();
            ContactInfoWindow.CloseWindow();
        }

        private void UpdatePosition()
        {
            MainWindow mainWnd = MainWindow.MainWnd;
            IntPtr m_hwnd = new System.Windows.Interop.WindowInteropHelper(mainWnd).Handle;
            // WPF Left and Width are device-independent units, while Screen bounds are physical
            // pixels, so the candidate left edge is scaled by DPI/96 before the comparison. For
            // example, at 144 DPI the scale is 1.5; with a main Left of 500 and a Width of 400,
            // (500-400-10)*1.5 = 135 > 0, so this window goes to the left at 90.
            double dpiXScale = System.Drawing.Graphics.FromHwnd(m_hwnd).DpiX / 96.0;
            var screenBounds = System.Windows.Forms.Screen.FromHandle(m_hwnd).Bounds;
            // The window prefers a spot 10 units left of the main window. If that spot would fall
            // past the screen's left edge, the window goes 10 units to the right instead, with the
            // same Top in both cases.
            if ((mainWnd.Left - this.Width - 10) * dpiXScale > screenBounds.Left)
            {
                this.Left = mainWnd.Left - this.Width - 10;
            }
            else
            {
                this.Left = mainWnd.Left + mainWnd.Width + 10;
            }
            this.Top = mainWnd.Top;
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void gdCaption_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The caption drags the window only when the click is not on an interactive element,
            // so controls in the caption, such as the close button, still get their clicks.
            if (!Utils.IsMouseHitActiveElement(this))
            {
                DragMove();
            }
        }

        void MessageWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnClosed(EventArgs e)
        {
            // Only index 0 is checked. A group there with a negative UniqueId is removed from the
            // manager's list when the window closes.
            if (SMSMgr.TheOnly.MessageGroups.Count > 0)
            {
                SMSMessageGroup group = SMSMgr.TheOnly.MessageGroups[0];
                if (group.UniqueId < 0)
                {
                    SMSMgr.TheOnly.MessageGroups.Remove(group);
                }
            }
            // A window closed before it loaded leaves the static reference unchanged.
            if (IsLoaded)
            {
                MessageWnd = null;
            }
            base.OnClosed(e);
        }

        public void UpdateConvesationName(string name)
        {
            // This writes to the shared instance's name box, which may not be this instance.
            MessageWnd.tbName.Text = name;
        }
        /// <summary>
        /// There are three branches. A null context shows the contact picker. A ContactItem that
        /// does not come from contact info is reloaded in full, narrowed to one phone number, and
        /// opened as a new group. In every other case the context becomes an SMSMessageGroup for
        /// the conversation page. Because the method is async void, errors are only logged by the
        /// catch below.
        /// </summary>
        public async static void ShowMessageWnd(BindableBase dataContext, bool isFromContactinfo = false)
        {
            try
            {
                if (MessageWnd == null)
                {
                    MessageWnd = new MessageWindow();
                }
                if (!MessageWnd.IsVisible)
                {
                    MessageWnd.Show();
                }
                MessageWnd.DataContext = dataContext;
                MessageWnd.WindowState = WindowState.Normal;
                // The background shows only for the picker case.
                MessageWnd.bg.Visibility = (dataContext == null) ? Visibility.Visible : Visibility.Collapsed;
                ContactItem info = dataContext as ContactItem;
                Page page = null;
                if (dataContext == null)
                {
                    MessageWnd.tbName.Text = MainWindow.GetResourceString("SelectContact");
                    page = new SelectContactPage();
                }
                else if (info != null && !isFromContactinfo)
                {
                    // ViewMessage from contactList
                    ContactItem fullContactInfo = await ContactSrcMgr.TheOnly.GetContactInfoByContactId(info.ID);
                    info = fullContactInfo;
                    // A contact with no phone numbers ends the call here, leaving the window shown
                    // with its earlier content.
                    if (info.PhoneItems.Count == 0)
                    {
                        return;
                    }
                    if (info.PhoneItems.Count > 1)
                    {
                        // A null result means no number was chosen, and the method returns.
                        var phoneItem = SelectNumberDlg.ShowDialogEx(MessageWnd, info, SelNumberType.selNumberToMsg) as PhoneItem;
                        if (phoneItem == null)
                        {
                            return;
                        }
                        // The loop iterates over a copy, so removing items is allowed. Afterwards
                        // the contact holds only the chosen number when NewMessageGroup receives
                        // it.
                        foreach (var item in info.PhoneItems.ToList())
                        {
                            if (phoneItem != item)
                            {
                                info.PhoneItems.Remove(item);
                            }
                        }
                    }
                    MessageWnd.tbName.Text = info.Name;
                    page = new MsgConversationPage(SMSMgr.TheOnly.NewMessageGroup(info), info);
                }
                else
                {
                    if (info != null)
                    {
                        if (MainWindow.IsPairedWithIOS.Value == false)
                        {
                            dataContext = SMSMgr.TheOnly.NewMessageGroup(info);
                        }
                        else
                        {
                            // Uses the first phone number. An empty list throws here, and the
                            // outer catch logs the exception.
                            dataContext = new SMSMessageGroup(info.Avatar, info.Name, info.PhoneItems[0].Number);
                        }
                    }
                    // A context that is neither a ContactItem nor an SMSMessageGroup gives null
                    // here. The dereference then throws and the outer catch logs it.
                    MessageWnd.tbName.Text = (dataContext as SMSMessageGroup).ConversationName;
                    page = new MsgConversationPage(dataContext as SMSMessageGroup, info);
                }
                MessageWnd.frame.Navigate(page);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MelraNix MessageWindow ShowMessageWindow get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        public static void CloseWindow()
        {
            if (MessageWnd != null)
            {
                // Windows owned by this one, such as dialogs, are closed before the window itself.
                foreach (Window item in MessageWnd.OwnedWindows)
                {
                    item.Close();
                }
                MessageWnd.Close();
            }
        }

        /// <summary>
        /// Closes the window with a notice when the displayed conversation no longer exists on the
        /// device. It checks only groups with a positive UniqueId, and only while the main data
        /// list is not being fetched.
        /// </summary>
        public async static void CheckCurrentMsgGroup()
        {
            try
            {
                if (MessageWnd != null && MessageWnd.IsVisible)
                {
                    SMSMessageGroup group = MessageWnd.DataItem;
                    if (group != null && group.UniqueId > 0 && !SMSMgr.TheOnly.IsGettingMainDataList)
                    {
                        var LcWcf = WcfController.SharedInstance.GetServiceInterface();
                        if (LcWcf != null)
                        {
                            try
                            {
                                var currentDataItemInDevice = await LcWcf.GetConversationById(group.UniqueId);
                                // A reply with an Address means the conversation still exists. An
                                // empty Address, a null service or any exception from the call
                                // falls through to the notice and close below.
                                if (!string.IsNullOrEmpty(currentDataItemInDevice.Address))
                                {
                                    // msg exists            
                                    return;
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        // Checked again because the window may have closed during the await.
                        if (MessageWnd != null)
                        {
                            // The notice is a modal dialog, so the window closes after the user
                            // dismisses it.
                            MessageDilaog.ShowDialogEx(MessageWnd, MainWindow.GetResourceString("ViewMessage"),
                            MainWindow.GetResourceString("MessageMissed"), "MessageMissed");
                            MessageWnd.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("MelraNix MessageWindow CheckCurrentContact get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// refresh the messages of the conversation currently displayed
        /// </summary>
        public static void UpdateCurConversation()
        {
            if (MessageWnd != null && MessageWnd.IsVisible)
            {
                if (MessageWnd.frame.Content is MsgConversationPage)
                {
                    // A non-positive id means no device conversation is on display, so there is
                    // nothing to sync.
                    if (MsgConversationPage.CurDisPlayGrpUniqueId <= 0)
                    {
                        return;
                    }
                    // This gives null when no group in the manager matches, and the null value is
                    // passed on to SyncMessages unchanged.
                    SMSMessageGroup curMessageGroup = SMSMgr.TheOnly.MessageGroups.FirstOrDefault(item =>
                    {
                        return item.UniqueId == MsgConversationPage.CurDisPlayGrpUniqueId;
                    });
                    SMSMgr.TheOnly.SyncMessages(curMessageGroup);
                }
            }
        }
    }
}
