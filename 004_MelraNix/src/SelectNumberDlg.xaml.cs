/*
 * Lets the user pick one entry for a contact: a phone number, an email address, a Skype ID, or one
 * of three Skype actions. ShowDialogEx builds a new dialog, stores it in the static field, sets
 * the page type and makes the contact the DataContext, then shows it modally and returns Selected.
 * On Loaded, the page type picks the item template and either binds the list to a collection on
 * the contact or fills it with a fixed list of actions. OK stores the selected list item in
 * Selected; Cancel clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using CoreLib;
using CoreLib.Common;

namespace MelraNix
{
    /// <summary>
    /// A Combox item
    /// </summary>
    public class SkypeActionInfo: BindableBase
    {
        SkypeActionType _InnerType = SkypeActionType.Calling;
        /// <summary>
        /// A skype call action
        /// </summary>
        public SkypeActionType InnerType
        {
            get { return _InnerType; }
            // Each setter raises a change notification under the property's own name, so a bound
            // item template updates when the value is reassigned.
            set { _InnerType = value; OnPropertyChanged("InnerType"); }
        }

        string _Content = "";
        /// <summary>
        /// Content
        /// </summary>
        public string Content
        {
            get { return _Content; }
            set { _Content = value; OnPropertyChanged("Content"); }
        }

        /// <summary>
        /// Stays true unless set; the Skype option page sets it from the contact's data, so
        /// unavailable actions can be shown as disabled.
        /// </summary>
        bool _IsEnabled = true;
        /// <summary>
        /// If enable?
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// Initialize with a type and a content
        /// </summary>
        public SkypeActionInfo(SkypeActionType type, string content)
        {
            InnerType = type;
            Content = content;
        }
    }
    /// <summary>
    /// a dialog for select number
    /// </summary>
    public partial class SelectNumberDlg : DialogBase
    {
        SelNumberType _selNumberType = SelNumberType.selNumberToMsg;
        /// <summary>
        /// get type of selecting number page
        /// </summary>
        public SelNumberType SelNumberPageType
        {
            get { return _selNumberType; }
            set { _selNumberType = value; }
        }

        /// <summary>
        /// Event handler at win loaded
        /// </summary>
        private void SelectNumberDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the static field, not this; ShowDialogEx assigns that field and the
            // DataContext before ShowDialog, so both refer to this instance. Without a contact,
            // the list keeps its default template and no source.
            ContactItem item = dialog.DataContext as ContactItem;
            if (item == null) return;
            string bindingName = "";
            // SelNumberPageType must be set before Loaded fires. Cases that set bindingName bind
            // by path below; the Skype option case fills ItemsSource directly and leaves
            // bindingName empty.
            switch (SelNumberPageType)
            {
                case SelNumberType.SelNumberToCalling:
                case SelNumberType.selNumberToMsg:
                case SelNumberType.SelNumberToMsgEdit:
                case SelNumberType.SelSkypeToPhoneCall:
                    bindingName = "PhoneItems";
                    lvSelection.ItemTemplate = this.Resources["PhoneItemTemplate"] as DataTemplate;
                    break;
                case SelNumberType.SelEmailAddress:
                    bindingName = "EmailItems";
                    lvSelection.ItemTemplate = this.Resources["EmailItemTemplate"] as DataTemplate;
                    break;
                case SelNumberType.SelSkypeOption:
                    tbTitle.Text = MainWindow.GetResourceString("Skype");
                    btnOK.Content = MainWindow.GetResourceString("Select");
                    // Chat and call are enabled when GetSkypeIMCn() is above zero, SkypeOut when
                    // the contact has phone numbers. For example, a contact with no Skype IDs and
                    // two numbers gets only SkypeOut enabled, and it is preselected.
                    List<SkypeActionInfo> items = new List<SkypeActionInfo>()
                    {
                        new SkypeActionInfo(SkypeActionType.Chat,MainWindow.GetResourceString("SkypeChat")){IsEnabled=item.GetSkypeIMCn()>0},
                        new SkypeActionInfo(SkypeActionType.Calling,MainWindow.GetResourceString("SkypeCall")){IsEnabled=item.GetSkypeIMCn()>0},
                        new SkypeActionInfo(SkypeActionType.CallOut,MainWindow.GetResourceString("SkypeOut")){IsEnabled=item.PhoneItems.Count>0},
                    };
                    lvSelection.ItemsSource = items;
                    // Preselects the first enabled option. A contact with neither chat IDs nor
                    // phone numbers has no enabled option, so nothing is preselected.
                    lvSelection.SelectedItem = items.FirstOrDefault(it => it.IsEnabled);
                    lvSelection.ItemTemplate = this.Resources["SkypeOptionItemTemplate"] as DataTemplate;
                    break;
                case SelNumberType.SelSkypeToCalling:
                case SelNumberType.SelSkypeToChat:
                    bindingName = "SkypeItems";
                    lvSelection.ItemTemplate = this.Resources["SkypeItemTemplate"] as DataTemplate;
                    break;
            }
            // The binding path resolves against the DataContext, so "PhoneItems" reads the
            // contact's PhoneItems collection.
            if (!string.IsNullOrEmpty(bindingName))
            {
                Binding binding = new Binding(bindingName);
                lvSelection.SetBinding(ListView.ItemsSourceProperty, binding);
            }
        }
        /// <summary>
        /// Private, so dialogs are created only through ShowDialogEx.
        /// </summary>
        private SelectNumberDlg()
        {
            InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        private void InitCtrlText()
        {
            tbTitle.Text = MainWindow.GetResourceString("SelectNumber");
            btnCancel.Content = MainWindow.GetResourceString("Cancel");
            btnOK.Content = MainWindow.GetResourceString("OK");
        }

        private void InitEvent()
        {
            Loaded += SelectNumberDlg_Loaded;
        }

        protected override void SyncPosition()
        {
            // The fixed client size is widened by the shadow margin before the base class
            // positions the window.
            this.Width = 265 + MainWindow.WndShadowSize;
            this.Height = 178 + MainWindow.WndShadowSize;
            base.SyncPosition();
        }

        /// <summary>
        /// Read by ShowDialogEx after the modal loop ends. On the Skype option page it holds a
        /// SkypeActionInfo; on other pages it holds an item from the bound contact collection.
        /// </summary>
        public BindableBase Selected;
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Selected = null;
            this.CloseModalDialog(false);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The as cast gives null when nothing is selected, so OK can still return null.
            Selected = lvSelection.SelectedItem as BindableBase;
            this.CloseModalDialog(true);
        }

        protected static SelectNumberDlg dialog;
        public static BindableBase ShowDialogEx(Window owner, ContactItem item, SelNumberType type)
        {
            // A second call while a dialog is visible returns null without showing anything, which
            // the caller sees the same way as Cancel.
            if (dialog != null && dialog.IsVisible) return null;
            dialog = new SelectNumberDlg();
            dialog.Owner = owner;
            dialog.SelNumberPageType = type;
            dialog.DataContext = item;
            dialog.ShowDialog();
            return dialog.Selected;
        }
    }
}
