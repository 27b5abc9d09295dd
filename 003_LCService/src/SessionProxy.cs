using LCService.Wcf.Contract;
using LCService.Wcf.Contract.WcfConfig;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace LCService
{
    /// <summary>
    /// The "--backend" copy of the service in the user's session. It owns no WCF host: as a client
    /// of the service it hands over what session 0 cannot see, this user's folders, name and
    /// AppData once, then the clipboard text each time the clipboard changes. Its foreground thread
    /// keeps the process alive until the service kills it.
    /// </summary>
    public class SessionProxy
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        private CustomChannelFactory<ILCWcf> _factory = null;
        private ILCWcf _service = null;

        public SessionProxy()
        {
            SimpleLogger.LogInfo("Session proxy start.");

            // The clipboard can only be read from a single-threaded apartment.
            var worker = new Thread(Run);
            worker.SetApartmentState(ApartmentState.STA);
            worker.Start();
        }

        private void Run()
        {
            var userInfo = new UserSessionInfo(
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Environment.UserName);

            // The service may still be opening its hosts.
            while (!Send(userInfo))
                Thread.Sleep(PollInterval);

            uint sequence = GetClipboardSequenceNumber();
            while (true)
            {
                Thread.Sleep(PollInterval);

                uint current = GetClipboardSequenceNumber();
                if (current == sequence)
                    continue;

                string text;
                try
                {
                    text = Clipboard.ContainsText() ? Clipboard.GetText() : null;
                }
                catch (ExternalException e)
                {
                    // Another program holds the clipboard open; read it on the next pass.
                    SimpleLogger.LogInfo("Clipboard busy: " + e.Message);
                    continue;
                }

                sequence = current;
                if (!String.IsNullOrWhiteSpace(text))
                    Send(new UserSessionInfo(text));
            }
        }

        private bool Send(UserSessionInfo info)
        {
            try
            {
                if (_factory == null)
                {
                    _factory = new CustomChannelFactory<ILCWcf>("LCWcfService", "baseAddress");
                    _service = _factory.CreateMainChannel();
                }

                _service.SetUserSessionInfo(info);
                return true;
            }
            catch (Exception e)
            {
                SimpleLogger.LogError("Send user session information failed: " + e.Message);
                // A new channel is made on the next try, once the service is back.
                if (_factory != null)
                    _factory.Abort();
                _factory = null;
                return false;
            }
        }

        [DllImport("user32.dll")]
        private static extern uint GetClipboardSequenceNumber();
    }
}
