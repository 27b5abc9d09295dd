/*
 * Links the UI to the local transfer service through WcfController and routes its callback
 * messages. InitService confirms that the Windows service is running before it initializes the
 * controller and subscribes to message and interface-error events, and UnInitService undoes this.
 * Each callback is queued to the main window's dispatcher and sent by type to the batch list, the
 * pairing and connection state, file uploads, or the contact, text message and call log managers.
 * A stopped service or an interface error queues a dialog that can shut the application down.
 */
using LCService.Wcf.Contract;
using Gallaria.DLNAWinRT;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Threading;

namespace MelraNix
{
    public class ServiceMgr
    {
        private static ServiceMgr _sharedInstance = new ServiceMgr();
        internal static ServiceMgr SharedInstance
        {
            get { return _sharedInstance; }
        }

        /// <summary>
        /// Read once when the type initializes; a later change to MainWindow.MainWnd is not seen
        /// here.
        /// </summary>
        private static MainWindow MainWnd = MainWindow.MainWnd;

        public ServiceMgr() { }

        public bool InitService()
        {
            // When the service is not running, nothing is subscribed and the caller gets false.
            if (!CheckSvcStatus())
            {
                return false;
            }
            WcfController.SharedInstance.Init();
            WcfController.SharedInstance.MessageArrived += LCWcf_Callback_MessageArrived;
            WcfController.SharedInstance.OnSvcInterfaceError += OnSvcInterfaceError;

            return true;
        }
        public void UnInitService()
        {
            // The message handler is removed before UnInit, while the error handler stays attached
            // until after it.
            WcfController.SharedInstance.MessageArrived -= LCWcf_Callback_MessageArrived;
            WcfController.SharedInstance.UnInit();
            WcfController.SharedInstance.OnSvcInterfaceError -= OnSvcInterfaceError;
        }

        public bool CheckSvcStatus()
        {
            ServiceController svc = WcfController.SharedInstance.GetSvcCtrller();
            // Both a missing controller and any status other than Running, including pending
            // states, count as stopped.
            if (null == svc || svc.Status != ServiceControllerStatus.Running)
            {
                // BeginInvoke lets the check return false at once, while the dialog is shown later
                // on the UI thread.
                MainWnd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                    () => 
                    {
                        bool? bRet = SvcErrorDilaog.ShowDialogEx(MainWnd, MainWindow.GetResourceString("SvcStopped"), MainWindow.GetResourceString("SvcStoppedMsg"));
                        // Either a true or a false result shuts the application down; only a null
                        // result keeps it running.
                        if (bRet.HasValue)
                        {
                            Application.Current.Shutdown();
                        }
                    }));
                return false;
            }
            return true;
        }

        private void LCWcf_Callback_MessageArrived(CallbackMessage msg)
        {
            try
            {
                // The callback thread only queues the work, so the catch below covers the
                // scheduling; exceptions inside the handler are raised on the dispatcher.
                MainWnd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    switch (msg.MessageType)
                    {
                        case CallbackMessageType.PairStatusChanged:
                            // Losing the pairing updates the main window, while a new pairing
                            // reloads the whole batch list.
                            if (!msg.MessageArgs.PairStatus.Paired)
                            {
                                MainWnd.OnPairConnectStatueChanged(false, false);
                            }
                            else
                            {
                                BatchSrcMgr.SharedInstance.ReLoadBatchViewSrc();
                            }
                            break;
                        case CallbackMessageType.ConnectionStatusChanged:
                            MainWnd.OnPairConnectStatueChanged(true, msg.MessageArgs.ConnectionStatus.Connected);
                            break;
                        case CallbackMessageType.TransferStatusChanged:
                            BatchSrcMgr.SharedInstance.UpdateBatchView(msg);
                            break;
                        case CallbackMessageType.ActiveUserChanged:
                            MainWnd.CheckCurrentUser();
                            break;
                        case CallbackMessageType.OpenFileArrived:
                            // The files picked in Notification.exe's file picker ("NG" when none can be
                            // sent) go to the phone as the transfer page sends its own, once that page
                            // is shown, so that its own navigation to the history follows.
                            string opened = msg.MessageArgs.GroupTransferStatus.OpendFiles;
                            // Example: "a.txt;b.txt" gives two paths.
                            string[] files = opened == "NG" ? new string[0] : opened.Split(';');
                            DataTransferPage page = new DataTransferPage();
                            // The handler is declared before it is assigned so the lambda can
                            // remove itself, which makes the upload run on the first Loaded event
                            // only and not again when the page loads later.
                            RoutedEventHandler upload = null;
                            upload = (s, e) => { page.Loaded -= upload; page.UploadFiles(files); };
                            page.Loaded += upload;
                            Utils.NavigateTo(page);
                            break;
                        /***************************************/
                        /** DLNA message handle                */
                        case CallbackMessageType.DlnaMessage:
                            if (null == msg.DlnaMessage) { break; }

                            switch (msg.DlnaMessage.EventType)
                            {
                                // Application notifications are deliberately ignored.
                                case SessionEventArgs.PC_EVENT_TYPE_APP_NOTIFICATION:
                                    break;
                                case SessionEventArgs.EVENT_TYPE_CONTACT_CHANGED:
                                    ContactSrcMgr.TheOnly.SetContactDataDirtyFlags();
                                    break;
                                case SessionEventArgs.EVENT_TYPE_SMS_RECEIVED:
                                    // Text message events are ignored while paired with iOS; an
                                    // unknown pairing (null) counts as not iOS.
                                    if (MainWindow.IsPairedWithIOS == true)
                                        break;
                                    // The event args of a text-received event must be a
                                    // DlnaSMSMessageRT, because this direct cast throws for any
                                    // other type.
                                    var smsMessage = (DlnaSMSMessageRT)msg.DlnaMessage.EventArgs;
                                    if (string.IsNullOrEmpty(smsMessage.Address)) break;
                                    // The thread that matches by id is refreshed when it is
                                    // loaded, and the incoming message is handled either way,
                                    // together with the id of the conversation shown at the
                                    // moment.
                                    var working = SMSMgr.TheOnly.MessageGroups.FirstOrDefault(item => item.UniqueId == smsMessage.ThreadId);
                                    if (working != null)
                                    {
                                        SMSMgr.TheOnly.FreshMessageGroupDataAsync(working);
                                    }
                                        SMSMgr.TheOnly.SMSIncomingMessage(smsMessage, MsgConversationPage.CurDisPlayGrpUniqueId);
                                    break;
                                case SessionEventArgs.EVENT_TYPE_SMS_SENT:
                                    if (MainWindow.IsPairedWithIOS == true)
                                        break;
                                    SMSMgr.TheOnly.GroupMessagesUpdateAfterSentAsync(msg.DlnaMessage.EventArgs);
                                    break;
                                case SessionEventArgs.EVENT_TYPE_CONVERSATION_CHANGED:
                                    // The conversation data is marked dirty even while paired with
                                    // iOS; only the refresh of the open conversation is skipped.
                                    SMSMgr.TheOnly.SetConversationDataDirtyFlag();
                                    if (MainWindow.IsPairedWithIOS == true)
                                        break;
                                    MessageWindow.UpdateCurConversation();
                                    break;
                                case SessionEventArgs.EVENT_TYPE_SMS_CHANGED:
                                    foreach (var item in SMSMgr.TheOnly.MessageGroups)
                                    {
                                        // Every message group is marked dirty before the iOS
                                        // check, so messages reload later whichever phone is
                                        // paired.
                                        item.IsMessagesDirty = true;
                                    }
                                    if (MainWindow.IsPairedWithIOS == true)
                                        break;
                                    MessageWindow.UpdateCurConversation();
                                    break;
                                case SessionEventArgs.EVENT_TYPE_CALL_LOG_CHANGED:
                                    // The call log is marked dirty regardless of the phone type,
                                    // while the related main-window update happens only for phones
                                    // other than iOS.
                                    CallLogsSrcMgr.TheOnly.IsDataDirty = true;
                                    if (MainWindow.IsPairedWithIOS == true)
                                        break;
                                    MainWnd.UpdateRelatedInfoAfterPhoneCall(true);
                                    break;
                                case SessionEventArgs.EVENT_TYPE_PHONE_STATE:
                                    if (MainWindow.IsPairedWithIOS == true)
                                        break;
                                    // Only phone-state args of the expected type mark the call log
                                    // dirty.
                                    if (msg.DlnaMessage.EventArgs is DlnaPhoneStateRT)
                                    {
                                        CallLogsSrcMgr.TheOnly.IsDataDirty = true;
                                    }
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }));
            }
            catch (Exception ex)
            {
                OnCallSvcError(ex);
                System.Diagnostics.Trace.WriteLine(@"MelraNix MainWindow LCWcf_Callback_MessageArrived get an exception-->" + ex.Message + @"-->" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Has no body, so the callers' trace lines are the only record of service call errors.
        /// </summary>
        public void OnCallSvcError(Exception ex)
        {
        }

        /// <summary>
        /// An interface error runs the status check again, which queues the stopped-service dialog
        /// when the service is no longer running.
        /// </summary>
        public void OnSvcInterfaceError(Exception ex)
        {
            CheckSvcStatus();
        }
    }
}
