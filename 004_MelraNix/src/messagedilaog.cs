/*
 * General message box with a title, text and an OK button, sized from a design height.
 * ShowDialogEx keeps open dialogs in a static list keyed by WindowTag and refuses to open a second
 * visible dialog with the same tag. OnClosed removes each closed dialog from that list.
 * ShowDialogMayClosebyCode takes its texts from a known tag and returns the dialog object after
 * the modal loop ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using LCService.Wcf.Contract;
using System.Windows.Threading;

namespace MelraNix
{
    public partial class MessageDilaog : DialogBase
    {
        protected static List<MessageDilaog> dialogs = new List<MessageDilaog>();
        public bool bClosebyNoneOperation; 

        /// <summary>
        /// This is the height in units before the shadow margin is added. It stays 184 unless
        /// SetHeight changes it before SyncPosition runs on load.
        /// </summary>
        double designHeight = 184;
        public string WindowTag = "";

        private MessageDilaog()
            : base()
        {
            InitializeComponent();

            InitCtrlText();

            InitEvent();
        }

        private void InitCtrlText()
        {
            btnOK.Content = MainWindow.GetResourceString("OK");
        }

        private void InitEvent()
        {
        }

        public void SetHeight(double height)
        {

            designHeight = height;
        }
        
        protected override void SyncPosition()
        {
            this.Width = 238 + MainWindow.WndShadowSize;
            this.Height = designHeight + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK ends the dialog with false, the same result as closing it any other way.
            CloseModalDialog(false);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (dialogs.Contains(this))
            {
                dialogs.Remove(this);
            }
        }

        public static Nullable<bool> ShowDialogEx(Window owner, string title,string content, string tag, double dHeight = 0)
        {
            // The search takes the first dialog with a matching tag, visible or not; a hidden
            // match does not block a new dialog.
            MessageDilaog dlg = dialogs.FirstOrDefault((dialog) =>
            {
                return dialog.WindowTag == tag;
            });

            if (dlg != null && dlg.IsVisible)
                return null;

            dlg = new MessageDilaog();
            dlg.Tag = tag;
            dlg.WindowTag = tag;

            dialogs.Add(dlg);

            dlg.Owner = owner;

            dlg.tbTitle.Text = title;
            dlg.tbContent.Text = content;

            // A height of zero or less keeps the default 184.
            if (dHeight > 0)
            {
                dlg.SetHeight(dHeight);
            }

            return dlg.ShowDialog();
        }

        public static MessageDilaog ShowDialogMayClosebyCode(Window owner, string tag)
        {
            string title = "";
            string sContent = "";

            double dHeight = 0;

            // Only "AppOccupied" gets texts and a 210 height. Any other tag shows an empty title
            // and content at the default height.
            if (tag == "AppOccupied")
            {
                title = MainWindow.GetResourceString("AppOccupied");
                sContent = MainWindow.GetResourceString("AppOccupiedTip");

                dHeight = 210;
            }

            // This dialog is not added to dialogs, so ShowDialogEx's tag check never finds it.
            var dlg = new MessageDilaog();
            dlg.Owner = owner;
            dlg.tbTitle.Text = title;
            dlg.tbContent.Text = sContent;
            dlg.WindowTag = tag;
            if (dHeight > 0)
            {
                dlg.SetHeight(dHeight);
            }

           
            // The call blocks until the dialog closes, so the returned object is already closed.
            dlg.ShowDialog();

            return dlg;
        }
    }
}
