/*
 * WPF application for the notification process. On startup it sets the font resource, starts the
 * named-pipe server on a background task so that later launches can pass their command lines to
 * this process, runs its own command line, and then connects to the service through SvcContactMgr,
 * which it disconnects on exit. ExcuteCommandLine handles every command line: an OpenFilePicker
 * switch shows a multi-select media file picker and sends the chosen paths to the service, and any
 * other text is parsed as a JSON CallbackMessage and turned into a popup on the UI thread. Only
 * one popup of each of the three tracked kinds stays open at a time.
 */
using AppResouceLibrary;
using CoreLib;
using MelraNix;
using LCService.Wcf.Contract;
using Microsoft.Win32;
using NamedPipNative;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Notification
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        #region field
        /// <summary>
        /// The latest popup of each kind; when a message of the same kind arrives, the old popup is
        /// closed before the new one is created.
        /// </summary>
        private ReceivedURLNotification receivedURlNoti;
        private ReceivedMediaNotification receivedMediaNoti;
        private SendURLDialog sendURLNoti;
        /// <summary>
        /// Non-null only while the picker is showing, so a second OpenFilePicker request that
        /// arrives during that time is ignored.
        /// </summary>
        public OpenFileDialog openFileDialog = null;
        #endregion

        #region construct
        public App()
        {
            InitializeComponent();
        }
        #endregion

        #region overrides
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Replaces the AppFontFamily application resource with a font named by the localized
            // string of the same key.
            Current.Resources["AppFontFamily"] = new FontFamily(GetResourceString("AppFontFamily"));

            //init named pip service
            Task.Run(() =>
            {
                // The callback runs on the pipe thread and only queues the command line onto the
                // dispatcher, so the sender's reply is this user's name and does not wait for the
                // command to finish.
                SysIONamedPipe.StartNamedPipService(args =>
                {
                    //handle client message
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ExcuteCommandLine(args);
                    }));
                    return Environment.UserName;
                });
            });

            //handle first launch cmd line
            ExcuteCommandLine(Launcher.GetCmdLine());

            // The service connection and its callback subscription are set up only after the
            // launch command line has been handled.
            SvcContactMgr.SharedInstance.Init();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Unsubscribes and releases the service connection before WPF's own exit handling.
            SvcContactMgr.SharedInstance.UnInit();
            base.OnExit(e);
        }
        #endregion

        #region private methonds
        /// <summary>
        /// Case-insensitive whole-token match: padding with two spaces on each side keeps idx - 2
        /// and idx + arg.Length in range. A hit counts only if the two characters before it are "
        /// ", " -" or " /" and a space follows it. Example: " -OpenFilePicker" becomes "
        /// -openfilepicker  ", the match has prefix " -" and suffix ' ', so the result is true,
        /// while "xOpenFilePicker" gives prefix "  x" → " x" and is rejected.
        /// </summary>
        private bool ContainsArg(string cmdline, string arg)
        {
            cmdline = "  " + cmdline.ToLowerInvariant() + "  ";
            arg = arg.Trim().ToLowerInvariant();

            if (!cmdline.Contains(arg)) return false;
            for (int idx = cmdline.IndexOf(arg); idx >= 0; idx = cmdline.IndexOf(arg, idx + 1))
            {
                string prefix = cmdline.Substring(idx - 2, 2);
                char sufix = cmdline[idx + arg.Length];
                if ((prefix == "  " || prefix == " -" || prefix == " /") && (sufix == ' '))
                    return true;
            }
            return false;
        }

        private void ExcuteCommandLine(string cmdline)
        {
            // A plain launch with no arguments does nothing here.
            if (string.IsNullOrEmpty(cmdline))
                return;

            try
            {
                if (ContainsArg(cmdline, "OpenFilePicker"))
                {
                    if (openFileDialog != null) return;
                    openFileDialog = new OpenFileDialog();
                    openFileDialog.Multiselect = true;
                    openFileDialog.Filter = GetResourceString("File") + "(*.3gp;*.mp4;*.mov;*.jpg;*.jpeg;*.gif;*.png;*.bmp;)|*.3gp;*.mp4;*.mov;*.jpg;*.jpeg;*.gif;*.png;*.bmp";
                    openFileDialog.Title = GetResourceString("Open");
                    openFileDialog.RestoreDirectory = true;
                    openFileDialog.FilterIndex = 1;
                    openFileDialog.AddExtension = false;
                    try
                    {
                        // ShowDialog returns null or false on cancel, and both count as no
                        // selection.
                        if (openFileDialog.ShowDialog() ?? false)
                        {
                            var svc = WcfController.SharedInstance.GetServiceInterface();
                            if (svc == null)
                            {
                                openFileDialog = null;
                                return;
                            }

                            // The selected paths are sent as one lowercase string separated by
                            // ';'.
                            svc.OnFilesOpend(string.Join(";",openFileDialog.FileNames).ToLowerInvariant());
                        }
                    }
                    finally
                    {
                        // Always cleared, even on return or exception, so a later request can open
                        // the picker again.
                        openFileDialog = null;
                    }
                    return;
                }

                // Any command line that is not the picker switch is treated as a JSON
                // CallbackMessage; if parsing throws, the catch below traces it.
                var msg = CoreLib.JSON.parse<CallbackMessage>(cmdline);

                // The popup work is queued rather than run inline, so it executes after this
                // method returns and outside this try block; its exceptions do not reach the catch
                // below.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (msg != null)
                    {
                        var args = msg.MessageArgs;
                        // A message is dropped only when both its arguments and its DLNA payload
                        // are null, so a DLNA message may continue with args null.
                        if (args == null && msg.DlnaMessage == null)
                        {
                            return;
                        }
                        CustomPopBase notification = null;
                        switch (msg.MessageType)
                        {
                            case CallbackMessageType.MagicTextReceived: //received url
                                {
                                    if (receivedURlNoti != null)
                                    {
                                        receivedURlNoti.Close();
                                        receivedURlNoti = null;
                                    }
                                    notification = receivedURlNoti = new ReceivedURLNotification();
                                    break;
                                }
                            case CallbackMessageType.TransferStatusChanged: //received media
                                {
                                    if (receivedMediaNoti != null)
                                    {
                                        receivedMediaNoti.Close();
                                        receivedMediaNoti = null;
                                    }
                                    notification = receivedMediaNoti = new ReceivedMediaNotification();
                                    break;
                                }
                            case CallbackMessageType.ClipboardStringAdded: //sent url
                                {
                                    if (sendURLNoti != null)
                                    {
                                        sendURLNoti.Close();
                                        sendURLNoti = null;
                                    }
                                    notification = sendURLNoti = new SendURLDialog();
                                    break;
                                }
                            case CallbackMessageType.MobileGoBackground:
                                {
                                    // GoBackground selects the "disconnecting" strings, and any
                                    // other MobileBackground value selects "disconnected".
                                    string msgTitle = args.MobileBackground == MobileBackgroundType.GoBackground ? GetResourceString("iPhoneSvcDisconnecting") : GetResourceString("iPhoneSvcDisconnected");
                                    string subMsgTitle = args.MobileBackground == MobileBackgroundType.GoBackground ? GetResourceString("iPhoneSvcDisconnectingTip") : GetResourceString("iPhoneSvcDisconnectedTip");
                                    NotificationMessage.ShowDialogEx(msgTitle, subMsgTitle);
                                    break;
                                }
                            case CallbackMessageType.DlnaMessage: //dlna message
                                {
                                    // Uses the same handler as the service callback path, so DLNA
                                    // events coming through the pipe and through the service
                                    // behave alike.
                                    SvcContactMgr.SharedInstance.HandleDlnaMessage(msg);
                                    break;
                                }
                            default:
                                break;
                        }
                        // Only the three tracked popup kinds set notification; the other cases
                        // have already done their work above.
                        if (notification != null)
                            notification.Show(args);
                    }
                }));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Notification app get an exception-->" + e.Message + "-->" + e.StackTrace);
            }
        }
        #endregion

        #region public methonds

        public static string GetResourceString(string key)
        {
            return ResourceLib.GetString(key);
        }
        #endregion
    }
}
