/*
 * Process-wide singleton that links the app to the service. Init connects through WcfController
 * and subscribes to its callbacks, and UnInit undoes both in reverse order. App calls them at
 * startup and exit. Callback messages are marshalled onto the WPF dispatcher, where DLNA events
 * become SMS or incoming-call popups, skipped when the same message or caller is already shown in
 * an open popup. IsPairedWithIOS decides whether SMS popups are suppressed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using LCService.Wcf.Contract;
using MelraNix;
using MelraNix.Enums;

namespace Notification
{
    public class SvcContactMgr
    {
        /// <summary>
        /// Created eagerly when the type initializes, so SharedInstance is never null.
        /// </summary>
        private static SvcContactMgr _sharedInstance = new SvcContactMgr();

        public static SvcContactMgr SharedInstance
        {
            get { return _sharedInstance; }
        }

        public void Init()
        {
            WcfController.SharedInstance.Init();
            // Subscribes only after Init, so callbacks reach a controller that is already
            // initialized.
            WcfController.SharedInstance.MessageArrived += LCWcf_Callback_MessageArrived;
        }

        public void UnInit()
        {
            WcfController.SharedInstance.MessageArrived -= LCWcf_Callback_MessageArrived;
            WcfController.SharedInstance.UnInit();
        }

        private void LCWcf_Callback_MessageArrived(CallbackMessage msg)
        {
            // Runs the handling on the UI dispatcher, so the popup windows are created on the UI
            // thread whatever thread raised the event.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                switch (msg.MessageType)
                {
                    // Clipboard and magic-text callbacks are ignored here; only DLNA events are
                    // acted on.
                    case CallbackMessageType.ClipboardStringAdded:
                    case CallbackMessageType.MagicTextReceived:
                        break;
                    case CallbackMessageType.DlnaMessage:
                        HandleDlnaMessage(msg);
                        break;
                    default:
                        break;
                }

            }));
        }

        /// <summary>
        /// Also called by App for DLNA messages that arrive as command lines; messages without a
        /// DLNA payload are ignored.
        /// </summary>
        public void HandleDlnaMessage(CallbackMessage msg)
        {
            if (msg.DlnaMessage == null)
            {
                return;
            }
            switch (msg.DlnaMessage.EventType)
            {
                //if sms
                case (int)DlnaEvent.SmsMessageReceived:
                    {
                        var isPairedWithIOS = IsPairedWithIOS();
                        // SMS popups are suppressed only for a definite true; a null (unknown) or
                        // false result still shows them.
                        if (isPairedWithIOS == true)
                            break;
                        var dlnaSMSMessage = (Gallaria.DLNAWinRT.DlnaSMSMessageRT)msg.DlnaMessage.EventArgs;
                        // An SMS without a sender address shows no popup.
                        if (string.IsNullOrEmpty(dlnaSMSMessage.Address))
                            break;
                        //如果最近打开的notification不为空，并且和新消息是同一条消息，则跳过
                        var notification = ReceivedMsgNotification.LastNotification;
                        // Compares only against the most recent SMS popup, and only while it is
                        // open, so an identical message shows again once that popup has closed.
                        if (notification != null && notification.IsOpen)
                        {
                            var msg1 = notification.dlnaSMSMsg;
                            if (dlnaSMSMessage.Equals(msg1))
                                break;
                        }
                        new ReceivedMsgNotification(dlnaSMSMessage).Show();
                        break;
                    }
                //Phone call state state
                case (int)DlnaEvent.PhoneCallStateChanged:
                    {
                        //如果不是呼入，跳过
                        var dlnaCallMsg = msg.DlnaMessage.EventArgs as Gallaria.DLNAWinRT.DlnaPhoneStateRT;
                        if (dlnaCallMsg == null)
                            break;
                        // Only the incoming-call state produces a popup; every other phone state
                        // is ignored.
                        if (dlnaCallMsg.PhoneState != (int)PhoneState.IncomingCall)
                            break;
                        var incomingCallNoti = IncomingCallNotification.IncomingCallNoti;
                        if (incomingCallNoti != null)
                        {
                            if (incomingCallNoti.IsOpen)
                            {
                                var dlnaPhoneState = incomingCallNoti.dlnaPhoneState;
                                if (dlnaPhoneState != null)
                                {
                                    //如果notification已经弹出，且是同一条通话，则跳过
                                    if (dlnaCallMsg.PhoneCallInfo.Address == dlnaPhoneState.PhoneCallInfo.Address)
                                        break;
                                }
                            }
                        }
                        new IncomingCallNotification(dlnaCallMsg).Show();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Tri-state: returns true when the last paired device's OS version does not contain
        /// "android" in any letter case, and false when it does. Returns null when the service is
        /// unavailable, no device is paired, or any call throws, for example on a null OSVersion.
        /// </summary>
        public static bool? IsPairedWithIOS()
        {
            try
            {
                var svc = WcfController.SharedInstance.GetServiceInterface();
                if (svc == null)
                    return null;

                var paired = svc.GetLastPairedDeviceInfo();
                if (paired != null)
                {
                    return !paired.OSVersion.ToLowerInvariant().Contains("android");
                }
              
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
