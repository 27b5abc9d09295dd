/*
 * Implements an editable contact field as a ComboBox whose drop-down picks the phone, email or
 * instant-messaging type and whose templated text box holds the number or address. When the
 * control is loaded or its DataContext changes, OnDataContextChanged fills the matching type list,
 * selects the entry that matches the bound PhoneItem, EmailItem or IMItem, and copies that item's
 * text into Content. Edits flow the other way. Key and text-change handlers filter the input, and
 * both text changes and selection changes write into the bound item through
 * TriggerRelatedUIAction, which then raises ItemDataChanged. Static helpers turn a stored type
 * code into a localized label ending in a colon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CoreLib;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System.Collections.ObjectModel;

namespace MelraNix
{
    /// <summary>
    /// AddContactCell.xaml 的互動邏輯
    /// </summary>
    public sealed partial class AddContactCell : ComboBox
    {
        /// <summary>
        /// Backs CellType under the registered name CellType with no metadata. The value decides
        /// which type list, key filter and bound-item field the control uses.
        /// </summary>
        public static readonly DependencyProperty CellTypeTypeProperty =
            DependencyProperty.Register("CellType", typeof(ContactCellType),
              typeof(AddContactCell), null);
        public ContactCellType CellType { get { return (ContactCellType)GetValue(CellTypeTypeProperty); } set { SetValue(CellTypeTypeProperty, value); } }
        /// <summary>
        /// Type snapshot taken in OnDataContextChanged. When no list entry matches the bound item,
        /// its Type is overwritten with the type of the entry picked as the fallback.
        /// </summary>
        private ContactCellInfo OrignalData;
        /// <summary>
        /// Looked up from the control template in OnApplyTemplate, and null until the template is
        /// applied.
        /// </summary>
        public PlaceholderTextBox tbEditContent;
        private Button btnRemove;
        /// <summary>
        /// Size of the built-in phone list, recorded by GetPhoneTypeList. OnDataContextChanged adds
        /// a custom entry only while the list count still equals this, so rebinding does not append
        /// a second custom entry.
        /// </summary>
        private int nDefaultPhoneTypeCount = 0;
        private int nDefaultMailingTypeCount = 0;
        private int nDefaultIMTypeCount = 0;


        public event RoutedEventHandler RemoveClicked;

        /// <summary>
        /// Raised from Loaded at most once per bound BindableBase, guarded by its IsHandled flag.
        /// </summary>
        public event RoutedEventHandler ItemLoaded;

        /// <summary>
        /// Raised with null args after a text or selection edit has been written into the bound
        /// item.
        /// </summary>
        public event RoutedEventHandler ItemDataChanged;


        /// <summary>
        /// Per-instance drop-down sources. Each is filled by its matching Get...TypeList method and
        /// then reused as ItemsSource.
        /// </summary>
        private ObservableCollection<DlnaPhoneDataItemRT> PhoneTypeList = new ObservableCollection<DlnaPhoneDataItemRT>();
        private ObservableCollection<DlnaEmailDataItemRT> MailingTypeList = new ObservableCollection<DlnaEmailDataItemRT>();
        private ObservableCollection<DlnaImDataItemRT> IMTypeList = new ObservableCollection<DlnaImDataItemRT>();

        /// <summary>
        /// The data setup has to wait for Loaded, because OnDataContextChanged returns early while
        /// IsLoaded is false.
        /// </summary>
        public AddContactCell()
        {
            this.InitializeComponent();
            this.Loaded += AddContactCell_Loaded;
            
        }
        /// <summary>
        /// Runs the data setup that was skipped while the control was unloaded. IsHandled is set on
        /// the BindableBase before ItemLoaded is raised, so loading the same object again does not
        /// raise the event a second time.
        /// </summary>
        private void AddContactCell_Loaded(object sender, RoutedEventArgs e)
        {
            OnDataContextChanged();
            BindableBase BindData = this.DataContext as BindableBase;
            if (this.ItemLoaded != null && BindData != null && BindData.IsHandled == false)
            {
                BindData.IsHandled = true;
                this.ItemLoaded(this, e);
            }
        }
        /// <summary>
        /// Holds the text shown in the templated box. It is registered as an attached property with
        /// an empty-string default.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
          DependencyProperty.RegisterAttached("Content", typeof(string),
            typeof(AddContactCell), new PropertyMetadata(""));
        public string Content { get { return (string)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        /// <summary>
        /// InitEvent dereferences tbEditContent, so the template must supply a PlaceholderTextBox
        /// named tbEditContent. btnRemove is used later by the phone text filter when it moves
        /// focus.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.tbEditContent = this.GetTemplateChild("tbEditContent") as PlaceholderTextBox;
            this.btnRemove = this.GetTemplateChild("btnRemove") as Button;
            InitEvent();
            
        }
        /// <summary>
        /// The built-in entries are appended only while the list is empty, so calling it more than
        /// once per load does not duplicate the drop-down choices.
        /// </summary>
        private void InitMember()
        {
            if (CellType == ContactCellType.PhoneNumber)
            {
                if (this.PhoneTypeList.Count == 0)
                    this.GetPhoneTypeList();
                this.ItemsSource = PhoneTypeList;
            }
            else if (CellType == ContactCellType.Email)
            {
                if (this.MailingTypeList.Count == 0)
                    this.GetMailingTypeList();
                this.ItemsSource = MailingTypeList;
            }
            else if (CellType == ContactCellType.Skype)
            {
                if (this.IMTypeList.Count == 0)
                    this.GetIMTypeList();
                this.ItemsSource = IMTypeList;

            }
        }
        private void InitEvent()
        {
            this.SelectionChanged += cbPhoneType_SelectionChanged;
            this.tbEditContent.LostFocus += tbEditContent_LostFocus;
            this.tbEditContent.KeyDown += tbEditContent_KeyDown;
            this.tbEditContent.TextChanged += tbEditContent_TextChanged;
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                OnDataContextChanged();
            }
        }
        /// <summary>
        /// Called both from Loaded and on every DataContext change. The IsLoaded guard turns a
        /// change that happens before loading into a no-op, and the Loaded call then does that
        /// work.
        /// </summary>
        private void OnDataContextChanged()
        {
            if (this.IsLoaded == false)
            {
                return;
            }
            // ItemsSource is set before the null check, so the drop-down has entries even when no
            // item is bound.
            InitMember();

            if (this.DataContext == null)
            {
                return;
            }
            if (this.DataContext is PhoneItem)
            {
                if (this.tbEditContent != null)
                {
                    this.tbEditContent.PlaceholderText = "Ex:0123456789";
                }
                this.CellType = ContactCellType.PhoneNumber;
                PhoneItem pi = this.DataContext as PhoneItem;
                // Type 0 marks a custom phone type. A Type 0 entry is built, labelled with the
                // item's custom label or the localized Custom text when that label is empty, so
                // that the selection loop below can match it.
                if (pi.Type == 0)
                {
                    DlnaPhoneDataItemRT cusPhone = new DlnaPhoneDataItemRT();
                    cusPhone.Type = 0;
                    cusPhone.Label = (string.IsNullOrEmpty(pi.CustomLable)) ? MainWindow.GetResourceString("PhoneTypeCustom") : pi.CustomLable;
                    // Adds the entry only while the list holds just the built-in entries, so
                    // rebinding does not stack custom entries.
                    if (this.PhoneTypeList.Count == nDefaultPhoneTypeCount)
                    {
                        this.PhoneTypeList.Add(cusPhone);
                    }
                }
                this.Content = pi.Number;
                // Matches by Type and stops at the first hit. For Type 0 that is the custom entry
                // appended above.
                foreach (var item in this.Items)
                {
                    if (((DlnaPhoneDataItemRT)item).Type == ((PhoneItem)this.DataContext).Type)
                    {
                        this.SelectedItem = item;
                        break;
                    }
                }
                this.OrignalData = new ContactCellInfo(this.Content, pi.Type);
            }
            else if (this.DataContext is EmailItem)
            {
                if (this.tbEditContent != null)
                {
                    this.tbEditContent.PlaceholderText = "someone@example.com";
                }
                this.CellType = ContactCellType.Email;
                EmailItem ei = this.DataContext as EmailItem;
                // Same custom-entry handling as for phones: Type 0 gets an entry labelled with the
                // custom label or the Custom text.
                if (ei.Type == 0)
                {
                    DlnaEmailDataItemRT cusPhone = new DlnaEmailDataItemRT();
                    cusPhone.Type = 0;
                    cusPhone.Label = (string.IsNullOrEmpty(ei.CustomLable)) ? MainWindow.GetResourceString("PhoneTypeCustom") : ei.CustomLable;
                    if (this.MailingTypeList.Count == nDefaultMailingTypeCount)
                    {
                        this.MailingTypeList.Add(cusPhone);
                    }
                }
                this.Content = ei.Address;
                foreach (var item in this.Items)
                {
                    if (((DlnaEmailDataItemRT)item).Type == ((EmailItem)this.DataContext).Type)
                    {
                        this.SelectedItem = item;
                        break;
                    }
                }
                this.OrignalData = new ContactCellInfo(this.Content, ei.Type);
            }
            else if (this.DataContext is IMItem)
            {
                // Messenger cells get no placeholder text.
                this.CellType = ContactCellType.Skype;
                IMItem imi = this.DataContext as IMItem;
                // ProtocolType -1 marks a custom messenger. The custom entry carries Type OTHER
                // like the built-in entries, and Protocol -1 so that the loop below can match it.
                if (imi.ProtocolType == -1)
                {
                    DlnaImDataItemRT cusSkype = new DlnaImDataItemRT();
                    cusSkype.Type = (int)IMItem.TYPE_ENUM.OTHER;
                    cusSkype.Protocol = -1;
                    cusSkype.Label = (string.IsNullOrEmpty(imi.CustomLable)) ? MainWindow.GetResourceString("PhoneTypeCustom") : imi.CustomLable;
                    if (this.IMTypeList.Count == nDefaultIMTypeCount)
                    {
                        this.IMTypeList.Add(cusSkype);
                    }
                }
                this.Content = imi.Address;
                foreach (var item in this.Items)
                {
                    // Messenger entries are matched by Protocol against the item's ProtocolType,
                    // not by Type, because every built-in entry shares Type OTHER.
                    if (((DlnaImDataItemRT)item).Protocol == ((IMItem)this.DataContext).ProtocolType)
                    {
                        this.SelectedItem = item;
                        break;
                    }
                }
                this.OrignalData = new ContactCellInfo(this.Content, imi.Type);
            }
            // Fallback when the bound type matched no entry. The first entry is chosen, except for
            // email, where index 2 is used; in the built-in email list (Home, Work, Other, iCloud)
            // that is the Other entry.
            if (this.SelectedItem == null && this.Items.Count > 0)
            {
                this.SelectedItem = this.Items[0];
                if (this.DataContext is EmailItem)
                {
                    this.SelectedItem = this.Items[2];
                }
                // Reads Type through reflection so that one path serves all three entry classes,
                // then stores it in the snapshot.
                var prop = this.SelectedItem.GetType().GetProperty("Type");
                if (prop != null)
                {
                    this.OrignalData.Type = (int)prop.GetValue(this.SelectedItem);
                }
            }
        }
        /// <summary>
        /// Writes the picked entry back into the bound item: Type for phone and email, and Protocol
        /// into ProtocolType for messengers. TriggerRelatedUIAction then also pushes the current
        /// text and raises ItemDataChanged.
        /// </summary>
        private void cbPhoneType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.CellType == ContactCellType.PhoneNumber)
            {
                if (this.DataContext != null && this.DataContext is PhoneItem)
                {
                    ((PhoneItem)this.DataContext).Type = ((DlnaPhoneDataItemRT)this.SelectedItem).Type;
                }
            }
            else if (this.CellType == ContactCellType.Email)
            {
                if (this.DataContext != null && this.DataContext is EmailItem)
                {
                    ((EmailItem)this.DataContext).Type = ((DlnaEmailDataItemRT)this.SelectedItem).Type;
                }
            }
            else if (this.CellType == ContactCellType.Skype)
            {
                if (this.DataContext != null && this.DataContext is IMItem)
                {
                    ((IMItem)this.DataContext).ProtocolType = ((DlnaImDataItemRT)this.SelectedItem).Protocol;
                }
            }
            TriggerRelatedUIAction();
        }
        /// <summary>
        /// Forwards the click to RemoveClicked subscribers with the original args, and does nothing
        /// when there are none.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (this.RemoveClicked != null)
            {
                this.RemoveClicked(this, e);
            }
        }
        /// <summary>
        /// Appends the ten built-in phone types in display order and records the count in
        /// nDefaultPhoneTypeCount. It does not clear the list first, so a second call would append
        /// duplicates; InitMember calls it only on an empty list. Returns the same instance the
        /// control uses as ItemsSource.
        /// </summary>
        public ObservableCollection<DlnaPhoneDataItemRT> GetPhoneTypeList()
        {
            DlnaPhoneDataItemRT tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.HOME;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeHome");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.MOBILE;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeMobile");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.WORK;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeWork");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.WORK_FAX;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeWorkFax");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.HOME_FAX;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeHomeFax");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.PAGER;
            tItem.Label = MainWindow.GetResourceString("PhoneTypePager");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.OTHER;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeOther");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.MAIN;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeMain");
            this.PhoneTypeList.Add(tItem);

            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.OTHER_FAX;
            tItem.Label = MainWindow.GetResourceString("PhoneTypeOtherFax");
            this.PhoneTypeList.Add(tItem);

            // This label is a fixed string, not a resource lookup.
            tItem = new DlnaPhoneDataItemRT();
            tItem.Type = (int)PhoneItem.TYPE_ENUM.IPHONE;
            tItem.Label = "iPhone";
            this.PhoneTypeList.Add(tItem);

            this.nDefaultPhoneTypeCount = this.PhoneTypeList.Count;
            return this.PhoneTypeList;
        }
        /// <summary>
        /// Appends four built-in email types. Their order matters, because OnDataContextChanged
        /// falls back to index 2, the Other entry.
        /// </summary>
        public ObservableCollection<DlnaEmailDataItemRT> GetMailingTypeList()
        {
            DlnaEmailDataItemRT tItem = new DlnaEmailDataItemRT();
            tItem.Type = (int)EmailItem.TYPE_ENUM.HOME;
            tItem.Label = MainWindow.GetResourceString("MailingTypeHome");
            this.MailingTypeList.Add(tItem);

            tItem = new DlnaEmailDataItemRT();
            tItem.Type = (int)EmailItem.TYPE_ENUM.WORK;
            tItem.Label = MainWindow.GetResourceString("MailingTypeWork");
            this.MailingTypeList.Add(tItem);

            tItem = new DlnaEmailDataItemRT();
            tItem.Type = (int)EmailItem.TYPE_ENUM.OTHER;
            tItem.Label = MainWindow.GetResourceString("MailingTypeOther");
            this.MailingTypeList.Add(tItem);

            tItem = new DlnaEmailDataItemRT();
            tItem.Type = (int)EmailItem.TYPE_ENUM.ICLOUD;
            tItem.Label = MainWindow.GetResourceString("iCloud");
            this.MailingTypeList.Add(tItem);

            this.nDefaultMailingTypeCount = this.MailingTypeList.Count;

            return this.MailingTypeList;
        }
        /// <summary>
        /// All eight messenger entries share Type OTHER and differ only by Protocol, which is the
        /// field used for matching and for write-back.
        /// </summary>
        public ObservableCollection<DlnaImDataItemRT> GetIMTypeList()
        {
            DlnaImDataItemRT tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.AIM;
            tItem.Label = "AIM";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.MSN;
            tItem.Label = "Windows Live";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.YAHOO;
            tItem.Label = "Yahoo";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.SKYPE;
            tItem.Label = "Skype";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.QQ;
            tItem.Label = "QQ";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.GOOGLE;
            tItem.Label = "Google Talk";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.ICQ;
            tItem.Label = "ICQ";
            this.IMTypeList.Add(tItem);

            tItem = new DlnaImDataItemRT();
            tItem.Type = (int)IMItem.TYPE_ENUM.OTHER;
            tItem.Protocol = (int)IMItem.PROTOCOL_TYPE.JABBER;
            tItem.Label = "Jabber";
            this.IMTypeList.Add(tItem);

            this.nDefaultIMTypeCount = this.IMTypeList.Count;
            return this.IMTypeList;
        }
        public void ShowMailCheckingFailedContent(bool isShow)
        {
        }

        #region Edit Event
        private void tbEditContent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.CellType == ContactCellType.Email)
            {
                ShowMailCheckingFailedContent(!CoreLib.Utils.MailingAddressCheck(this.tbEditContent.Text));
            }
        }

        /// <summary>
        /// Space is swallowed for every cell type. For phone cells a key gets through only if it is
        /// a digit on the main row or numpad, Back, Return, Tab, Left or Right, or a plus sign
        /// typed with the caret at position 0 (numpad Add, or Shift with OemPlus). Any other key is
        /// marked handled and never reaches the text box.
        /// </summary>
        private void tbEditContent_KeyDown(object sender, KeyEventArgs e)
        {
            //space
            if (e.Key == Key.Space)
                e.Handled = true;
            if (this.CellType == ContactCellType.PhoneNumber)
            {
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) //number keys
                || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) //numberpad
                || (e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Left || e.Key == Key.Right)) //enter, tab, left, right
                {

                }
                else
                {
                    if (this.tbEditContent.SelectionStart == 0 && (e.Key == Key.Add || ((System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift)) && e.Key == Key.OemPlus)))
                    {

                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Every branch ends in TriggerRelatedUIAction, so the bound item receives the text after
        /// filtering.
        /// </summary>
        private void tbEditContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.CellType == ContactCellType.PhoneNumber)
            {
                //check if haven't special letter
                if (!Regex.IsMatch(this.tbEditContent.Text, "^[0-9 ]+$") || string.IsNullOrEmpty(this.tbEditContent.Text) || string.IsNullOrWhiteSpace(this.tbEditContent.Text))
                {
                    // Runs when the phone text holds anything but digits and spaces. The text is
                    // rebuilt keeping digits, plus a '+' only as the first kept character. The
                    // caret then moves left by the non-digits that stood before it, gaining one
                    // back if a leading plus survived. Example: '+12a3' with the caret at 4 has
                    // the prefix '+12a' with two non-digits; the plus survives, so the caret lands
                    // at 4-(2-1)=3 in '+123'.
                    if (this.tbEditContent.Text.Length >= 1)
                    {
                        int tIndex = this.tbEditContent.SelectionStart;
                        string orignalText = this.tbEditContent.Text;
                        string subOrignalText = orignalText.Substring(0, tIndex);

                        string tText = "";
                        foreach (char tChar in orignalText)
                        {
                            if ((tChar == '+' && tText.Length == 0) || (tChar >= '0' && tChar <= '9'))
                            {
                                tText += tChar.ToString();
                            }
                        }

                        // Setting Text raises TextChanged again, but that nested call rebuilds the
                        // same string, finds it equal here and stops.
                        if (this.tbEditContent.Text != tText)
                        {
                            this.tbEditContent.Text = tText;
                            int TextPositioChangedCout = subOrignalText.Where(new Func<char, bool>(ch => (ch < '0' || ch > '9'))).Count();
                            int TextPlusCout = (subOrignalText.Contains("+") && tText.StartsWith("+")) ? 1 : 0;
                            tIndex = tIndex - (TextPositioChangedCout - TextPlusCout);

                            // The caret is clamped to the range from 0 to the text length plus
                            // one.
                            if (tIndex > this.tbEditContent.Text.Length + 1)
                            {
                                tIndex = this.tbEditContent.Text.Length + 1;
                            }
                            else if (tIndex < 0)
                            {
                                tIndex = 0;
                            }
                            this.tbEditContent.SelectionStart = tIndex;
                            // The handler is detached while focus hops to the remove button and
                            // back, so that hop does not run the lost-focus handler.
                            this.tbEditContent.LostFocus -= tbEditContent_LostFocus;
                            this.btnRemove.Focus();
                            this.tbEditContent.Focus();
                            this.tbEditContent.LostFocus += tbEditContent_LostFocus;
                        }
                    }
                }
                TriggerRelatedUIAction();
            }
            else if (this.CellType == ContactCellType.Email)
            {
                // For email cells, a non-empty text made only of whitespace loses its last
                // character. Example: a single pasted space becomes an empty string.
                if ((string.IsNullOrEmpty(this.tbEditContent.Text) || string.IsNullOrWhiteSpace(this.tbEditContent.Text)) && this.tbEditContent.Text.Length >= 1)
                {
                    this.tbEditContent.Text = this.tbEditContent.Text.Remove(this.tbEditContent.Text.Length - 1, 1);
                    this.tbEditContent.SelectionStart = (this.tbEditContent.Text.Length) + 1;
                }
                TriggerRelatedUIAction();
            }
            else if (this.CellType == ContactCellType.Skype)
            {
                // Same whitespace trimming as for email cells.
                if ((string.IsNullOrEmpty(this.tbEditContent.Text) || string.IsNullOrWhiteSpace(this.tbEditContent.Text)) && this.tbEditContent.Text.Length >= 1)
                {
                    this.tbEditContent.Text = this.tbEditContent.Text.Remove(this.tbEditContent.Text.Length - 1, 1);
                    this.tbEditContent.SelectionStart = (this.tbEditContent.Text.Length) + 1;
                }
                TriggerRelatedUIAction();
            }
        }
        #endregion

        /// <summary>
        /// Copies the text box into the bound item's Number or Address for the current CellType,
        /// then raises ItemDataChanged. DataContext must be the item type that matches CellType,
        /// because the casts are unchecked.
        /// </summary>
        private void TriggerRelatedUIAction()
        {
            if (this.CellType == ContactCellType.PhoneNumber)
            {
                ((PhoneItem)this.DataContext).Number = this.tbEditContent.Text;
            }
            else if (this.CellType == ContactCellType.Email)
            {
                ((EmailItem)this.DataContext).Address = this.tbEditContent.Text;
            }
            else if (this.CellType == ContactCellType.Skype)
            {
                ((IMItem)this.DataContext).Address = this.tbEditContent.Text;
            }

            if (this.ItemDataChanged != null)
            {
                this.ItemDataChanged(this, null);
            }

        }

        #region Function

        /// <summary>
        /// Maps a phone type code to its localized label plus a colon; for example, MOBILE gives
        /// the PhoneTypeMobile text followed by ':'. It covers more codes than the drop-down
        /// offers, and a null item or an unlisted code yields an empty string.
        /// </summary>
        public static string GetGrpNameByType(PhoneItem pi)
        {
            if (pi == null)
            {
                return "";
            }
            string tType = "";
            switch (pi.Type)
            {
                case (int)PhoneItem.TYPE_ENUM.HOME:
                    tType = MainWindow.GetResourceString("PhoneTypeHome") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.MOBILE:
                    tType = MainWindow.GetResourceString("PhoneTypeMobile") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.WORK:
                    tType = MainWindow.GetResourceString("PhoneTypeWork") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.WORK_FAX:
                    tType = MainWindow.GetResourceString("PhoneTypeWorkFax") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.CUSTOM:
                    tType = MainWindow.GetResourceString("PhoneTypeCustom") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.MMS:
                    tType = MainWindow.GetResourceString("PhoneTypeMMS") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.ASSISTANT:
                    tType = MainWindow.GetResourceString("PhoneTypeAssistant") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.WORK_PAGER:
                    tType = MainWindow.GetResourceString("PhoneTypeWorkPager") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.WORK_MOBILE:
                    tType = MainWindow.GetResourceString("PhoneTypeWorkMobile") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.TTYTDD:
                    tType = MainWindow.GetResourceString("PhoneTypeTTYTDD") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.TELEX:
                    tType = MainWindow.GetResourceString("PhoneTypeTelex") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.RADIO:
                    tType = MainWindow.GetResourceString("PhoneTypeRadio") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.OTHER_FAX:
                    tType = MainWindow.GetResourceString("PhoneTypeOtherFax") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.MAIN:
                    tType = MainWindow.GetResourceString("PhoneTypeMain") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.ISDN:
                    tType = MainWindow.GetResourceString("PhoneTypeISDN") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.COMPANY_MAIN:
                    tType = MainWindow.GetResourceString("PhoneTypeCompanyMain") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.CAR:
                    tType = MainWindow.GetResourceString("PhoneTypeCar") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.CALLBACK:
                    tType = MainWindow.GetResourceString("PhoneTypeCallback") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.OTHER:
                    tType = MainWindow.GetResourceString("PhoneTypeOther") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.PAGER:
                    tType = MainWindow.GetResourceString("PhoneTypePager") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.HOME_FAX:
                    tType = MainWindow.GetResourceString("PhoneTypeHomeFax") + ":";
                    break;
                case (int)PhoneItem.TYPE_ENUM.IPHONE:
                    tType = MainWindow.GetResourceString("iPhone") + ":";
                    break;
                default:
                    tType = "";
                    break;
            }
            return tType;
        }
        /// <summary>
        /// Same mapping for email types, except that an unlisted code falls back to the Other label
        /// with a colon rather than an empty string. CUSTOM reuses the phone Custom resource.
        /// </summary>
        public static string GetGrpNameByEmailType(EmailItem ei)
        {
            if (ei == null)
            {
                return "";
            }
            string tType = "";
            switch (ei.Type)
            {
                case (int)EmailItem.TYPE_ENUM.HOME:
                    tType = MainWindow.GetResourceString("MailingTypeHome") + ":";
                    break;
                case (int)EmailItem.TYPE_ENUM.MOBILE:
                    tType = MainWindow.GetResourceString("MailingTypeMobile") + ":";
                    break;
                case (int)EmailItem.TYPE_ENUM.WORK:
                    tType = MainWindow.GetResourceString("MailingTypeWork") + ":";
                    break;
                case (int)EmailItem.TYPE_ENUM.OTHER:
                    tType = MainWindow.GetResourceString("MailingTypeOther") + ":";
                    break;
                case (int)EmailItem.TYPE_ENUM.ICLOUD:
                    tType = MainWindow.GetResourceString("iCloud") + ":";
                    break;
                case (int)EmailItem.TYPE_ENUM.CUSTOM:
                    tType = MainWindow.GetResourceString("PhoneTypeCustom") + ":";
                    break;
                default:
                    tType = MainWindow.GetResourceString("PhoneTypeOther") + ":";
                    break;
            }
            return tType;
        }
        #endregion  


        /// <summary>
        /// Gives a drop-down entry a tooltip with its full label only while its TextBlock is wider
        /// than the ComboBoxItem container, that is, when the label would be clipped; otherwise the
        /// tooltip is cleared. Nothing happens while the container has not been generated.
        /// </summary>
        private void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var cell = sender as TextBlock;
            var item = this.ItemContainerGenerator.ContainerFromItem(cell.DataContext) as ComboBoxItem;
            if (item != null)
            {
                if (cell.ActualWidth > item.ActualWidth)
                {
                    item.ToolTip = cell.Text;
                }
                else
                {
                    item.ToolTip = null;
                }
            }
        }

    }
    /// <summary>
    /// Pair of a content string, defaulting to empty, and an integer type. AddContactCell keeps one
    /// as its type snapshot.
    /// </summary>
    public class ContactCellInfo
    {
        private int _Type;
        private string _Content = "";

        public ContactCellInfo(string content, int type)
        {
        }
        public string Content
        {
            get
            {
                return this._Content;
            }
            set
            {
                this._Content = value;
            }
        }
        public int Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }
    }

}
