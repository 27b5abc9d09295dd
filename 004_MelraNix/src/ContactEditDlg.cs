/*
 * A modal dialog for creating a new contact or editing an existing one. The constructor either
 * starts from an empty ContactItem or from a clone of the given one, seeds one blank phone, email
 * and Skype row, binds the result as DataContext, and decides whether the email section is shown
 * from the contact's account. Text and row handlers write user input into curContactItem and call
 * UpdateUIState, which turns the Save button on or off. Both Save and a confirmed Delete close the
 * dialog with true, and Delete also sets curContactItem to null, so a caller tells the two apart
 * by that null. ShowDialogEx is the entry point and will not open a second dialog while one is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CoreLib;

namespace MelraNix
{
    /// <summary>
    /// ContactEditDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ContactEditDlg : DialogBase
    {
        /// <summary>
        /// Create mode is chosen when no existing contact was passed in; any non-null item means
        /// edit mode.
        /// </summary>
        private bool IsCreatContactMode => (null == oldContactItem);

        /// <summary>
        /// The contact passed in; in edit mode UpdateUIState compares edits against it to decide
        /// whether anything changed.
        /// </summary>
        ContactItem oldContactItem = null;      //对照基准
        /// <summary>
        /// The working contact bound to the controls; after the dialog closes, null means the user
        /// confirmed deletion.
        /// </summary>
        public ContactItem curContactItem;

        /// <summary>
        /// The most recently created dialog, which ShowDialogEx checks so that only one visible
        /// instance exists at a time.
        /// </summary>
        public static ContactEditDlg dialog;

        //构造函数
        private ContactEditDlg(ContactItem item)
        {
            InitializeComponent();

            oldContactItem = item;

            if (null == oldContactItem)
            {
                curContactItem = new ContactItem();
            }
            else
            {
                // Edits go to the object returned by Clone, which UpdateUIState compares with
                // oldContactItem to detect changes.
                curContactItem = item.Clone();
                // The Delete button is only made visible when editing an existing contact.
                btnDelete.Visibility = Visibility.Visible;
            }
            // Each list gets one empty row when it is empty, so the user always has a field to
            // type into.
            if (0 == curContactItem.PhoneItems.Count)
                curContactItem.PhoneItems.Add(new PhoneItem {Type = 1});

            if (0 == curContactItem.EmailItems.Count)
                curContactItem.EmailItems.Add(new EmailItem { Type = 1});

            if (0 == curContactItem.SkypeItems.Count)
                curContactItem.SkypeItems.Add(new IMItem { ProtocolType = 3});

            // The binding is set after seeding so the added blank rows appear in the item
            // controls.
            this.DataContext = curContactItem;

            if (false == IsCreatContactMode)
            {
                // When this flag is true, the email section is shown. If the account is found,
                // that needs IsFile to be true and a name without "sim". If it is not found, the
                // account type must not contain ".sim" and the name must not contain "sim". For
                // example, an unknown account named "sim1" collapses the email section.
                bool bIsSimCard = false;
                string strAccountName = StringHelper.TrimToLower(curContactItem.AccountName);
                string strAccountType = StringHelper.TrimToLower(curContactItem.AccountType);

                MediaCommonInformation maCommon = GetAccountByName(strAccountName, strAccountType);
                if (null != maCommon)
                {
                    bIsSimCard = maCommon.IsFile && ! maCommon.Name.ToLower().Contains("sim");
                }
                else
                {
                    bIsSimCard = !strAccountType.Contains(".sim") && !strAccountName.Contains("sim");
                }

                // Runs only in edit mode; in create mode the email section keeps the visibility
                // set in markup.
                gdEmail.Visibility = EmailItemsCtrl.Visibility = bIsSimCard ? Visibility.Visible : Visibility.Collapsed;
            }

            InitCtrlText();
            InitEvent();
        }

        void InitCtrlText() 
        {
            if (IsCreatContactMode)
            {
                tbTitle.Text = MainWindow.GetResourceString("NewContact");
            }    
            else
            {
                tbTitle.Text = MainWindow.GetResourceString("EditContact");
            }
            tbLastName.PlaceholderText = MainWindow.GetResourceString("LastName");
            tbFirstName.PlaceholderText = MainWindow.GetResourceString("FirstName");
            tbPhoneticLastName.PlaceholderText = MainWindow.GetResourceString("PhoneticLastName");
            tbPhoneticFirstName.PlaceholderText = MainWindow.GetResourceString("PhoneticFirstName");

            tbPhoneNo.Text = MainWindow.GetResourceString("PhoneNumber");
            tbEmail.Text = MainWindow.GetResourceString("Email");
            tbSkype.Text = MainWindow.GetResourceString("Skype");

            btnSave.Content = MainWindow.GetResourceString("Save");
            btnDelete.Content = MainWindow.GetResourceString("Delete");
        }

        void InitEvent() 
        {
            btnAddPhoneNo.Click         += new RoutedEventHandler(BtnAddPhoneNo_Click);
            btnAddEmail.Click           += new RoutedEventHandler(BtnAddEmail_Click);

            // The add buttons are refreshed after each row change, so they turn off once a list
            // reaches 8 rows. For example, adding an eighth phone disables the button, and
            // removing one enables it again.
            PhoneItemsCtrl.ItemContainerGenerator.ItemsChanged  += new System.Windows.Controls.Primitives.ItemsChangedEventHandler(PhoneItemsCtrl_ItemsChanged);
            EmailItemsCtrl.ItemContainerGenerator.ItemsChanged  += new System.Windows.Controls.Primitives.ItemsChangedEventHandler(EmailItemsCtrl_ItemsChanged);
        }

        private void PhoneItemsCtrl_ItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs e)
        {
            btnAddPhoneNo.IsEnabled = PhoneItemsCtrl.Items.Count < 8;
        }

        private void EmailItemsCtrl_ItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs e)
        {
            btnAddEmail.IsEnabled = EmailItemsCtrl.Items.Count < 8;
        }

        public void ContactCell_ItemLoaded(object sender, RoutedEventArgs e)
        {
            AddContactCell cell = sender as AddContactCell;
            if(null != cell)
            {
                cell.BringIntoView();
            }
        }
        private void BtnAddPhoneNo_Click(object sender, RoutedEventArgs e)
        {
            if (null != curContactItem)
            {
                // UpdateUIState is not called here: a new blank row cannot make a contact
                // saveable, and in edit mode blank rows are dropped before the comparison.
                curContactItem.PhoneItems.Add(new PhoneItem {IsHandled = false});
            }
        }

        private void PhoneCell_RemoveClicked(object sender, RoutedEventArgs e)
        {
            AddContactCell cell = sender as AddContactCell;
            if (null != curContactItem && null != cell)
            {
                PhoneItem item = cell.DataContext as PhoneItem;
                if (null != item)
                {
                    curContactItem.PhoneItems.Remove(item);
                }  
                // The Save state is recomputed even if the cell's data was not a PhoneItem, since
                // the list may still affect it.
                UpdateUIState();
            }
        }

        private void BtnAddEmail_Click(object sender, RoutedEventArgs e)
        {
            if (null != curContactItem)
            {
                curContactItem.EmailItems.Add(new EmailItem { IsHandled = false });
            }
        }

        private void EmailCell_RemoveClicked(object sender, RoutedEventArgs e)
        {
            AddContactCell cell = sender as AddContactCell;
            if (null != curContactItem && null != cell)
            {
                EmailItem item = cell.DataContext as EmailItem;
                if (null != item)
                {
                    curContactItem.EmailItems.Remove(item);
                }
                UpdateUIState();
            }
        }

        protected override void SyncPosition()
        {
            // The fixed content size is enlarged by the window shadow margin before the base class
            // positions the dialog.
            Width = 255 + MainWindow.WndShadowSize;
            Height = 370 + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Closing with true hands curContactItem, with all its edits, back to the caller.
            CloseModalDialog(true);
        }
        void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            bool? result = OptionDialog.ShowDialogEx(this,
                    MainWindow.GetResourceString("DeleteContact"),
                    MainWindow.GetResourceString("DeleteContactConfirm"),
                    true,
                    Application.Current.Resources["CusGrayButtonColor"] as System.Windows.Media.SolidColorBrush);
            if (result == true)
            {
                // Clearing the working copy is how a deletion is reported, because the dialog
                // result is true for Save as well.
                curContactItem = null;
                CloseModalDialog(true);
            }
        }

        private void PhoneCell_ItemDataChanged(object sender, RoutedEventArgs e)
        {
            UpdateUIState();
        }

        private void EmailCell_ItemDataChanged(object sender, RoutedEventArgs e)
        {
            UpdateUIState();
        }

        private void tbLastName_Changed(object sender, TextChangedEventArgs e)
        {
            // The name fields are not bound; each change is copied into the working contact
            // through StringHelper.ReCheck, and then the Save state is refreshed.
            curContactItem.FamilyName = StringHelper.ReCheck(tbLastName.Text);
            UpdateUIState();
        }

        private void tbFirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            curContactItem.GivenName = StringHelper.ReCheck(tbFirstName.Text);
            UpdateUIState();
        }

        private void tbPhoneticLastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            curContactItem.FamilyNamePhonetic = StringHelper.ReCheck(tbPhoneticLastName.Text);
            UpdateUIState();
        }

        private void tbPhoneticFirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            curContactItem.GivenNamePhonetic = StringHelper.ReCheck(tbPhoneticFirstName.Text);
            UpdateUIState();
        }

        private void SkypeBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PlaceholderTextBox box = sender as PlaceholderTextBox;
            if (null != box)
            {
                (box.DataContext as IMItem).Address = StringHelper.ReCheck(box.Text);
                UpdateUIState();
            }
        }

        /// <summary>
        /// Save is enabled only when the contact has a first or last name and at least one phone
        /// with a number, and, in edit mode, when the contact also differs from the original.
        /// </summary>
        private void UpdateUIState()
        {
            if (IsCreatContactMode)
            {
                // The name test reads the text boxes directly rather than the contact's name
                // properties.
                if (string.IsNullOrEmpty(StringHelper.ReCheck(tbFirstName.Text)) && 
                    string.IsNullOrEmpty(StringHelper.ReCheck(tbLastName.Text)))
                {
                    btnSave.IsEnabled = false;
                    return;
                }
                // Create mode needs one phone with a non-empty number. For example, last name "Li"
                // with only a blank phone row leaves Save off, and typing "123" into it turns Save
                // on.
                if ((from pi in curContactItem.PhoneItems where !string.IsNullOrEmpty(StringHelper.ReCheck(pi.Number)) select pi).FirstOrDefault() != null)
                {
                    btnSave.IsEnabled = true;
                    return;
                }
                btnSave.IsEnabled = false;
                return;
            }

            // Edit mode works on a clone, so blank rows can be removed for the comparison without
            // removing them from the lists shown on screen.
            ContactItem clone = curContactItem.Clone();

            if (string.IsNullOrEmpty(StringHelper.ReCheck(tbFirstName.Text)) &&
                string.IsNullOrEmpty(StringHelper.ReCheck(tbLastName.Text)))
            {
                btnSave.IsEnabled = false;
                return;
            }

            // ToList takes a snapshot, so items can be removed from the clone's collection while
            // looping over it.
            foreach (PhoneItem pi in clone.PhoneItems.ToList())
            {
                if (string.IsNullOrEmpty(StringHelper.ReCheck(pi.Number)))
                {
                    clone.PhoneItems.Remove(pi);
                }
            }

            foreach (EmailItem ei in clone.EmailItems.ToList())
            {
                if (string.IsNullOrEmpty(StringHelper.ReCheck(ei.Address)))
                {
                    clone.EmailItems.Remove(ei);
                }
            }

            foreach (IMItem imi in clone.IMItems.ToList())
            {
                if (string.IsNullOrEmpty(StringHelper.ReCheck(imi.Address)))
                {
                    clone.IMItems.Remove(imi);
                }
            }

            // After blank phones are removed, at least one real phone must remain.
            if (0 == clone.PhoneItems.Count)
            {
                btnSave.IsEnabled = false;
                return;
            }

            // Blank rows were removed first, so adding an empty email row to an unchanged contact
            // still compares equal to the original and leaves Save disabled.
            if (ContactItem.ContactValueEquals(clone, oldContactItem))
            {
                btnSave.IsEnabled = false;
                return;
            }

            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// The account is matched by Title against the account name first, then by Description
        /// against the account type, with both sides passed through TrimToLower. It returns null
        /// when the account list is null or empty, the matching inputs are empty, or nothing
        /// matches.
        /// </summary>
        private MediaCommonInformation GetAccountByName(string strAccountName, string strAcountType = null)
        {
            IList<MediaCommonInformation> ilstAccounts = ContactSrcMgr.TheOnly.AccountList;
            if(!string.IsNullOrEmpty(strAccountName) && null != ilstAccounts && ilstAccounts.Count > 0)
            {
                MediaCommonInformation maCommon = (from P in ilstAccounts
                                                    where StringHelper.TrimToLower(P.Title) == StringHelper.TrimToLower(strAccountName)
                                                    select P).FirstOrDefault();
                if (null != maCommon)
                    return maCommon;
            }

            if (!string.IsNullOrEmpty(strAcountType) && null != ilstAccounts && ilstAccounts.Count > 0)
            {
                MediaCommonInformation maCommon = (from P in ilstAccounts
                                                   where StringHelper.TrimToLower(P.Description) == StringHelper.TrimToLower(strAcountType)
                                                   select P).FirstOrDefault();
                if (null != maCommon)
                    return maCommon;
            }

            return null;
        }

        /// <summary>
        /// Returns null without opening anything if a dialog is already visible; otherwise it
        /// returns the ShowDialog result, and the caller reads dialog.curContactItem to get the
        /// edited contact or the null that means deletion.
        /// </summary>
        public static bool? ShowDialogEx(Window owner, ContactItem citem)
        {
            if (null != dialog && dialog.IsVisible)
            {
                return null;
            }

            dialog = new ContactEditDlg(citem);
            dialog.Owner = owner;
            return dialog.ShowDialog();
        }
    }
}
