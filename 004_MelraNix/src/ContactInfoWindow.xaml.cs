/*
 * Shows one contact in a reusable tool window placed beside the main window, and routes its
 * buttons to edit, call, message, email and Skype actions. ShowContactWnd creates the window on
 * first use and afterwards only swaps its DataContext. Each DataContext change blanks the detail
 * panels, refreshes the contact through ContactSrcMgr, then rebuilds the phone, email and Skype
 * rows. The static ContactWnd field holds the open instance: the constructor sets it and OnClosed
 * clears it, so the static helpers act on whichever window is current. ContactDetailItem fills its
 * text and visibility properties from the phone or email item it is given as DataContext.
 */
using CoreLib;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelraNix
{
    /// <summary>
    /// Interaction logic for ContactInfoWindow.xaml
    /// </summary>
    public partial class ContactInfoWindow : BaseWindow
    {

        /// <summary>
        /// Static handle to the open window, or null when none is open. ShowContactWnd reuses it
        /// while it is non-null, and the static helpers below use it to reach the window.
        /// </summary>
        public static ContactInfoWindow ContactWnd;
        /// <summary>
        /// Read again on every access, so after an await it reflects any DataContext swap made in
        /// the meantime. It yields null when DataContext is unset or is not a ContactItem.
        /// </summary>
        private ContactItem DataItem
        {
            get
            {
                return DataContext as ContactItem;
            }
        }

        /// <summary>
        /// The constructor registers the instance in ContactWnd before wiring handlers, so
        /// ShowContactWnd can assign DataContext right after Show and reach this window.
        /// </summary>
        public ContactInfoWindow()
        {
            InitializeComponent();

            ContactWnd = this;

            ShowInTaskbar = false;

            InitEvent();

            InitCtrlText();
        }

        #region InitEvent
        /// <summary>
        /// DataContextChanged is the single entry point for filling the window, so every new
        /// contact goes through the reset and refresh path.
        /// </summary>
        private void InitEvent()
        {
            BtnClose.Click += BtnClose_Click;
            gdCaption.MouseLeftButtonDown += gdCaption_MouseLeftButtonDown;
            Loaded += ContactWindow_Loaded;

            btnEdit.Click += BtnEdit_Click;
            btnCall.Click += BtnCall_Click;
            btnSendMessage.Click += BtnSendMessage_Click;
            btnEmail.Click += BtnEmail_Click;

            DataContextChanged += ContactWindow_DataContextChanged;
        }

        /// <summary>
        /// Labels get localized text with a colon appended, for example the "PhoneNumber" resource
        /// followed by ":".
        /// </summary>
        private void InitCtrlText()
        {
            tbPhoneNo.Text = MainWindow.GetResourceString("PhoneNumber") + ":";
            tbEmail.Text = MainWindow.GetResourceString("Email") + ":";
            tbSkype.Text = MainWindow.GetResourceString("Skype") + ":";

            btnEdit.ToolTip = MainWindow.GetResourceString("EditContact");
            btnCall.ToolTip = MainWindow.GetResourceString("CallOut");
            btnSendMessage.ToolTip = MainWindow.GetResourceString("SendMessage");
            btnEmail.ToolTip = MainWindow.GetResourceString("EmailTo");
        }
        #endregion

        #region OnXXXXClicked()
        /// <summary>
        /// The Edit button is disabled while the edit dialog is open. A true result with a null
        /// curContactItem is treated as a delete: the window closes only if DeleteContactAsync
        /// reports success. Otherwise the edited item is applied through MainWindow.EditContact,
        /// and UpdateInfro reloads the contact and re-enables the button.
        /// </summary>
        private async void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EnableRelatedBtns(false);
                // ShowDialogEx returns a nullable bool, so both false and null take the cancel
                // branch, which re-enables the button.
                if (ContactEditDlg.ShowDialogEx(this, DataContext as ContactItem) == true)
                {
                    if (ContactEditDlg.dialog != null)
                    {
                        if (ContactEditDlg.dialog.curContactItem == null)
                        {
                            if (await ContactSrcMgr.TheOnly.DeleteContactAsync(DataContext as ContactItem))
                            {
                                Close();
                            }
                        }
                        else
                        {
                            await MainWindow.EditContact(ContactEditDlg.dialog.curContactItem, DataContext as ContactItem);

                            UpdateInfro();
                        }
                    }
                }
                else
                {
                    EnableRelatedBtns(true);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix ContactInfoWindow BtnEdit_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Calling needs cellular support; without it a message is shown and nothing else happens.
        /// </summary>
        private void BtnCall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Utils.IsSupportCellar() == false)
                {
                    MessageDilaog.ShowDialogEx(this, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
                    return;
                }

                // With exactly one number it is used directly. With several numbers the user picks
                // one, and cancelling returns null, which skips the call.
                if (DataItem != null && DataItem.PhoneItems.Count > 0)
                {
                    PhoneItem item = null;
                    if (DataItem.PhoneItems.Count > 1)
                    {
                        item = SelectNumberDlg.ShowDialogEx(this, DataItem, SelNumberType.SelNumberToCalling) as PhoneItem;

                    }
                    else
                    {
                        item = DataItem.PhoneItems.FirstOrDefault();
                    }

                    if (item != null)
                    {
                        CalloutDialog.ShowDialogEx(this, DataItem, item);

                        // This runs after CalloutDialog.ShowDialogEx returns, so the main window
                        // updates its related info once the call dialog is closed.
                        MainWindow.MainWnd.UpdateRelatedInfoAfterPhoneCall(true);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix ContactInfoWindow BtnCall_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Uses the same cellular check as calling. With one number the original contact is passed
        /// on unchanged; only contacts with several numbers go through the selection and trimming
        /// below.
        /// </summary>
        private void BtnSendMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Utils.IsSupportCellar() == false)
                {
                    MessageDilaog.ShowDialogEx(this, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
                    return;
                }

                if (DataItem != null)
                {
                    var contact = DataItem;
                    if (DataItem.PhoneItems.Count > 1)
                    {
                        // The number is picked from a copy, so the contact shown in the lists
                        // keeps all of its numbers.
                        contact = DataItem.Clone();
                        var o = SelectNumberDlg.ShowDialogEx(ContactWnd, contact, SelNumberType.selNumberToMsg) as PhoneItem;
                        if (o == null)
                        {
                            return;
                        }

                        // ToList takes a snapshot because removing from PhoneItems while
                        // enumerating it directly would throw. Afterwards the copy keeps only
                        // the chosen number.
                        foreach (var i in contact.PhoneItems.ToList())
                        {
                            if (o != i)
                            {
                                contact.PhoneItems.Remove(i);
                            }
                        }
                    }


                    if (MainWindow.IsPairedWithIOS.Value == false)
                    {//Gallaria support sending sms. So go to Gallaria support sending sms first.
                        MainWindow.MainWnd.NavigateTo(typeof(MessagesPage));
                    }

                    // Receives either the original contact or the trimmed clone that holds only
                    // the chosen number.
                    MessageWindow.ShowMessageWnd(contact, true);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix ContactInfoWindow BtnSendMessage_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// A contact with several addresses asks the user to choose. With one address it is used
        /// directly; with none FirstOrDefault gives null and nothing is sent.
        /// </summary>
        private void BtnEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailItem item = null;
                if (DataItem.EmailItems.Count > 1)
                {
                    item = SelectNumberDlg.ShowDialogEx(this, DataItem, SelNumberType.SelEmailAddress) as EmailItem;
                }
                else
                {
                    item = DataItem.EmailItems.FirstOrDefault();
                }

                if (item != null)
                {
                    SendEmail(item.Address);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix ContactInfoWindow BtnEmail_Click get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// An options dialog comes first. Chat and Calling then resolve a Skype IM entry, while
        /// CallOut resolves a phone number; each step asks the user only when more than one entry
        /// exists. A null result from any dialog ends the action.
        /// </summary>
        private void BtnSkype_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DataItem != null)
                {
                    // Options are offered when the contact has Skype IM entries or phone numbers;
                    // otherwise the click does nothing.
                    if (DataItem.GetSkypeIMCn() > 0 || DataItem.PhoneItems.Count > 0)
                    {
                        SkypeActionInfo selInfo = SelectNumberDlg.ShowDialogEx(this, DataItem, SelNumberType.SelSkypeOption) as SkypeActionInfo;
                        if (selInfo == null)
                        {
                            return;
                        }

                        if (selInfo.InnerType == SkypeActionType.Chat || selInfo.InnerType == SkypeActionType.Calling)
                        {
                            IMItem item = null;
                            if (DataItem.SkypeItems.Count > 1)
                            {
                                item = SelectNumberDlg.ShowDialogEx(this, DataItem, SelNumberType.SelSkypeToChat) as IMItem;
                            }
                            else
                            {
                                item = DataItem.SkypeItems.FirstOrDefault();
                            }
                            if (item != null)
                            {
                                if (selInfo.InnerType == SkypeActionType.Chat)
                                {
                                    // The three Skype actions differ only in the flags: chat
                                    // passes (false, false), Skype calling passes (true, false)
                                    // and calling out to a phone number passes (true, true).
                                    CoreLib.Utils.SkypeCallorChat(item.Address, false, false);
                                }
                                else
                                {
                                    CoreLib.Utils.SkypeCallorChat(item.Address, true, false);
                                }
                            }
                        }
                        else if (selInfo.InnerType == SkypeActionType.CallOut)
                        {
                            PhoneItem item = null;
                            if (DataItem.PhoneItems.Count > 1)
                            {
                                item = SelectNumberDlg.ShowDialogEx(this, DataItem, SelNumberType.SelNumberToCalling) as PhoneItem;
                            }
                            else
                            {
                                item = DataItem.PhoneItems.FirstOrDefault();
                            }
                            if (item != null)
                            {
                                CoreLib.Utils.SkypeCallorChat(item.Number, true, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix ContactInfoWindow BtnEdit_Skype get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }
        #endregion

        #region Wnd events
        /// <summary>
        /// The window is positioned against the main window each time it loads.
        /// </summary>
        private void ContactWindow_Loaded(object sender, RoutedEventArgs e)
        {
            UpdatePosition();

            MessageWindow.CloseWindow();        //Close chat window if any.
        }

        /// <summary>
        /// Window coordinates are in device-independent units, while Screen bounds are in pixels,
        /// so the left-side candidate is scaled by the main window's DPI over 96 before it is
        /// compared. Example: main Left 500, Width 360 gives 500-360-10 = 130, and at 144 DPI
        /// (×1.5) that is 195 px, above a screen left of 0, so the window goes on the left at 130.
        /// With main Left 300 the value is -105 px, so the window goes to the right of the main
        /// window, 10 units past its right edge.
        /// </summary>
        private void UpdatePosition()
        {
            var mw = MainWindow.MainWnd;            
            IntPtr mainWnd = new System.Windows.Interop.WindowInteropHelper(mw).Handle;
            double dpiScaling = System.Drawing.Graphics.FromHwnd(mainWnd).DpiX / 96.0;
            System.Drawing.Rectangle re = System.Windows.Forms.Screen.FromHandle(mainWnd).Bounds;
            if ((mw.Left - Width - 10) * dpiScaling > re.Left)
            {//Display ContactWindow at left of MainWindow
                Left = mw.Left - Width - 10;
            }
            else
            {//Display ContactWindow at right of MainWindow
                Left = (mw.Left + mw.Width) + 10;
            }
            Top = mw.Top;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove works only while the left mouse button is pressed, which this handler
        /// guarantees.
        /// </summary>
        private void gdCaption_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Utils.IsMouseHitActiveElement(this) == false)
            {
                DragMove();
            }
        }
        #endregion

        /// <summary>
        /// Only the Edit button is toggled here; Call, Message and Email are enabled by
        /// UpdateDetailItems from the contact's data.
        /// </summary>
        private void EnableRelatedBtns(bool bEnable)
        {
            btnEdit.IsEnabled = bEnable;
        }

        /// <summary>
        /// Rebuilds the contact's details from DataContext. The panels are cleared before the type
        /// check, so rows from a previous contact never remain, even when DataContext is not a
        /// ContactItem.
        /// </summary>
        private void UpdateDetailItems()
        {
            {
                spPhoneItems.Children.Clear();
                spEmailItems.Children.Clear();
                spSkypeItems.Children.Clear();
            }

            if ((DataContext is ContactItem) == false)
            {
                return;
            }

            var data = DataContext as ContactItem;

            tbDisplayName.Text = data.Name;
            // Family and given phonetic names are joined by a space; when both are empty the text
            // is a single space.
            tbPhoneticName.Text = string.Format("{0} {1}", data.FamilyNamePhonetic, data.GivenNamePhonetic);

            var thumb = data.Avatar;

            // The placeholder background shows only when there is no avatar, and the image is
            // collapsed in that case.
            bgImg.Visibility = thumb == null ? Visibility.Visible : Visibility.Hidden;

            imgAvater.Visibility = thumb == null ? Visibility.Collapsed : Visibility.Visible;
            if (thumb != null)
            {
                imgAvater.Source = new BitmapImage(Utils.GetUriWithTimestamp(thumb));
            }

            spPhoneItems.Visibility = data.PhoneItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            foreach (var item in data.PhoneItems)
            {
                spPhoneItems.Children.Add(new ContactDetailItem()
                {
                    DataContext = item
                });
            }

            // The chained assignment shows or hides the email label, panel and split line
            // together, based on whether any email exists.
            tbEmail.Visibility = spEmailItems.Visibility = emailSplitLine.Visibility = data.EmailItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            foreach (var item in data.EmailItems)
            {
                spEmailItems.Children.Add(new ContactDetailItem()
                {
                    DataContext = item
                });
            }

            // Skype has no split line, so only the label and the panel are toggled.
            tbSkype.Visibility = spSkypeItems.Visibility = data.SkypeItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            foreach (var item in data.SkypeItems)
            {
                spSkypeItems.Children.Add(new SkypeDetailItem()
                {
                    DataContext = item
                });
            }

            btnEmail.IsEnabled = data.EmailItems.Count > 0;
            // Calling and messaging both need a phone number, so the two buttons share one
            // condition.
            btnCall.IsEnabled = btnSendMessage.IsEnabled = data.PhoneItems.Count > 0;
        }

        /// <summary>
        /// Puts the window in a blank state with every action button disabled, so nothing can act
        /// on the previous contact while the refresh is running.
        /// </summary>
        private void ResetDetails()
        {
            {
                spPhoneItems.Children.Clear();
                spEmailItems.Children.Clear();
                spSkypeItems.Children.Clear();
            }

            spPhoneItems.Visibility = tbEmail.Visibility = spEmailItems.Visibility = emailSplitLine.Visibility = tbSkype.Visibility = spSkypeItems.Visibility = Visibility.Collapsed;

            tbDisplayName.Text = "";
            tbPhoneticName.Text = "";

            bgImg.Visibility = Visibility.Visible;
            imgAvater.Visibility = Visibility.Collapsed;

            btnEdit.IsEnabled = false;

            btnCall.IsEnabled = false;
            btnSendMessage.IsEnabled = false;
            btnEmail.IsEnabled = false;
        }

        /// <summary>
        /// Captures the current contact and awaits its refresh. If DataContext changed during the
        /// await, the result is dropped so a stale contact is not shown. An ID below zero after the
        /// refresh is treated as a contact that no longer exists: it is removed from the All list,
        /// a message is shown and the window closes.
        /// </summary>
        private async Task RefreshContact(int retry = 0)
        {
            var curContactItem = DataItem;
            if (curContactItem == null)
            {
                return;
            }

            var runtime = await ContactSrcMgr.TheOnly.RereshContact(curContactItem);
            if (DataItem != curContactItem)
            {
                return;
            }
            if (curContactItem.ID < 0)
            {
                if (ContactWnd != null && ContactWnd.IsVisible)
                {
                    if (ContactSrcMgr.TheOnly.All.Contains(curContactItem))
                    {
                        ContactSrcMgr.TheOnly.All.Remove(curContactItem);
                    }
                    MessageDilaog.ShowDialogEx(ContactWnd, MainWindow.GetResourceString("ViewContact"), MainWindow.GetResourceString("ContactMissed"), "ContactMissed");
                    ContactWnd.Close();
                }
            }
            else
            {
                // Assigning the same object again raises no DataContextChanged, because WPF
                // reports only real value changes, so this does not start another refresh.
                DataContext = curContactItem;
            }
        }

        /// <summary>
        /// Disables Edit during the refresh and builds the detail rows only after it completes, so
        /// the rows show the refreshed data.
        /// </summary>
        private async void UpdateInfro()
        {
            EnableRelatedBtns(false);

            await RefreshContact(2);

            EnableRelatedBtns(true);

            UpdateDetailItems();
        }

        #region On Dismmised by other window
        /// <summary>
        /// ResetDetails runs at once, so the old contact's rows disappear before the asynchronous
        /// refresh finishes.
        /// </summary>
        private void ContactWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ResetDetails();

            UpdateInfro();
        }
        #endregion

        #region Wnd override functions
        /// <summary>
        /// Clearing the static handle makes the next ShowContactWnd create a new window instead of
        /// using a closed one.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ContactWnd = null;
            base.OnClosed(e);
        }
        #endregion

        #region public function
        /// <summary>
        /// A null contact is ignored. Showing the same contact again leaves DataContext unchanged,
        /// so no refresh is triggered. Setting WindowState to Normal restores a minimized window.
        /// </summary>
        public static void ShowContactWnd(ContactItem data)
        {
            if (data == null)
            {
                return;
            }

            if (ContactWnd == null)
            {
                ContactWnd = new ContactInfoWindow();
                ContactWnd.Show();
            }

            ContactWnd.DataContext = data;
            ContactWnd.WindowState = WindowState.Normal;
        }
        public async Task<bool> SendEmail(string strMessageAdress)
        {
            try
            {
                return await Windows.System.Launcher.LaunchUriAsync(new Uri($"mailto:{strMessageAdress}?", UriKind.Absolute));
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Dialogs owned by the window are closed before the window itself.
        /// </summary>
        public static void CloseWindow()
        {
            if (ContactWnd != null)
            {
                foreach (Window dlg in ContactWnd.OwnedWindows)
                {
                    dlg.Close();
                }
                ContactWnd.Close();
            }
        }

        /// <summary>
        /// Checks whether the contact on display still exists in the contact source and closes the
        /// window with a message when the lookup returns null. Only contacts with a positive ID are
        /// checked. ContactWnd is tested again after the awaits because the window may have closed
        /// in the meantime. Exceptions are logged, since this is async void and cannot report them
        /// to a caller.
        /// </summary>
        public static async void CheckCurrentContact()
        {
            try
            {
                if (ContactWnd != null && ContactWnd.IsVisible)
                {
                    var curContact = ContactWnd.DataItem;
                    if (curContact != null && curContact.ID > 0)
                    { //Opened a legal and existing contact.
                        await Task.Delay(100);

                        var runtime = await ContactSrcMgr.TheOnly.GetContactRuntimeAsync(curContact);

                        if (runtime == null && ContactWnd != null)
                        {
                            MessageDilaog.ShowDialogEx(ContactWnd, MainWindow.GetResourceString("ViewContact"), MainWindow.GetResourceString("ContactMissed"), "ContactMissed");
                            ContactWnd.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MelraNix ContactInfoWindow CheckCurrentContact get an exception-->" + ex.Message + "-->" + ex.StackTrace);
            }
        }
        #endregion
    }

    /// <summary>
    /// Row control whose template binds to these dependency properties. Both visibility flags
    /// default to Collapsed, so a row shows its phone-only or email-only parts only when it holds
    /// an item of that kind.
    /// </summary>
    public class ContactDetailItem : Control
    {
        public string SubTypeString
        {
            get { return (string)GetValue(SubTypeStringProperty); }
            set { SetValue(SubTypeStringProperty, value); }
        }
        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        public Visibility PhoneItemVisibility
        {
            get { return (Visibility)GetValue(PhoneItemVisibilityProperty); }
            set { SetValue(PhoneItemVisibilityProperty, value); }
        }
        public Visibility EmailItemVisibility
        {
            get { return (Visibility)GetValue(EmailItemVisibilityProperty); }
            set { SetValue(EmailItemVisibilityProperty, value); }
        }
        /// <summary>
        /// Null metadata leaves the default value of these string properties as null until a
        /// matching item arrives.
        /// </summary>
        public static readonly DependencyProperty SubTypeStringProperty =
            DependencyProperty.Register("SubTypeString", typeof(string), typeof(ContactDetailItem), null);

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(string), typeof(ContactDetailItem), null);

        public static readonly DependencyProperty PhoneItemVisibilityProperty =
            DependencyProperty.Register("PhoneItemVisibility", typeof(Visibility), typeof(ContactDetailItem),
            new FrameworkPropertyMetadata(Visibility.Collapsed)
            );

        public static readonly DependencyProperty EmailItemVisibilityProperty =
            DependencyProperty.Register("EmailItemVisibility", typeof(Visibility), typeof(ContactDetailItem),
            new FrameworkPropertyMetadata(Visibility.Collapsed)
            );


        public ContactDetailItem()
        {
            DataContextChanged += ContactDetailItem_DataContextChanged;
        }

        /// <summary>
        /// A PhoneItem fills the number and its group name; an EmailItem fills the address and its
        /// group name. Any other DataContext leaves the properties unchanged.
        /// </summary>
        private void ContactDetailItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is PhoneItem)
            {
                var item = DataContext as PhoneItem;
                Content = item.Number;
                SubTypeString = AddContactCell.GetGrpNameByType(item);
                PhoneItemVisibility = Visibility.Visible;
            }
            else if (DataContext is EmailItem)
            {
                var item = DataContext as EmailItem;
                Content = item.Address;
                SubTypeString = AddContactCell.GetGrpNameByEmailType(item);
                EmailItemVisibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Adds no members to Control. UpdateDetailItems creates one for each Skype entry, with that
    /// entry as its DataContext.
    /// </summary>
    public class SkypeDetailItem : Control
    {
    }
}
