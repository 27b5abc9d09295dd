/*
 * Popup that shows a received clipboard string and opens it as a web address when the user clicks
 * it. UpdateContent copies the text from MsgArgs into the label, and a click on either the label
 * or the popup body runs one handler. That handler acts once, opens the address only for items
 * typed as an internet URL that parse to http or https, and then closes the popup whether or not
 * anything opened.
 */
namespace Notification
{
    using LCService.Wcf.Contract;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ReceivedURLNotification : CustomPopBase
    {
        /// <summary>
        /// Set on the first click so later clicks, from the label or the body, do nothing.
        /// </summary>
        private bool HaveOpenUrl = false;

        public ReceivedURLNotification()
        {
            this.InitializeComponent();
            this.Init();
        }

        private void Init()
        {
            this.tbCaption.Text = App.GetResourceString("ReceivedURL");
            this.tbURL.MouseDown += this.TbURL_MouseDown;
        }

        private void TbURL_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //打开Url
            if (HaveOpenUrl)
                return;

            // Set before the checks, so even a non-URL item or a failed launch uses up the single
            // click.
            HaveOpenUrl = true;

            if (MsgArgs != null
                && MsgArgs.ClipboardString != null
                && MsgArgs.ClipboardString.Type == ClipboardItemType.InternetURL)
            {
                try
                {
                    System.Uri uri;
                    // Only content that resolves to an http or https URI is launched; anything
                    // else just closes the popup.
                    if (TryGetWebUri(MsgArgs.ClipboardString.Content, out uri))
                    {
                        // The shell resolves the protocol prefix to its registered handler, which
                        // gets the normalized absolute URI; any exception from the launch is
                        // caught so the popup still closes.
                        System.Diagnostics.Process.Start("microsoft-edge:" + uri.AbsoluteUri);
                    }
                }
                catch (System.Exception )
                {
                }
            }

            this.Close();
        }

        private static bool TryGetWebUri(string content, out System.Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(content))
                return false;

            string text = content.Trim();
            if (System.Uri.TryCreate(text, System.UriKind.Absolute, out uri) && IsWebScheme(uri))
                return true;

            return System.Uri.TryCreate("http://" + text, System.UriKind.Absolute, out uri) && IsWebScheme(uri);
        }

        private static bool IsWebScheme(System.Uri uri)
        {
            return uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps;
        }

        protected override void Content_Click(object sender, RoutedEventArgs e)
        {
            // Body clicks reuse the label handler; passing null args works because the handler
            // never reads them.
            this.TbURL_MouseDown(this.tbURL, null);
        }

        protected override bool UpdateContent()
        {
            if (MsgArgs != null
                && MsgArgs.ClipboardString != null)
            {
                var item = MsgArgs.ClipboardString;
                // Shows the raw content, not the normalized URI that a click would open.
                this.tbURL.Text = item.Content;
            }
            return true;
        }

        public override void SyncPosition()
        {
            // A fixed size is set before the base positioning runs, presumably so the base uses
            // these dimensions.
            this.Width = 320.0;
            this.Height = 92.0;
            base.SyncPosition();
        }
    }
}
