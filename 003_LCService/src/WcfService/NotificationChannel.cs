/*
 * Relays callback messages from the service to connected clients and to a desktop notification
 * popup. Producers call PushMessage to add to a locked queue, and the worker started by
 * StartMessageWorker takes messages one at a time. Each message is first pushed to every client in
 * the registry kept by RegisterJsClient and UnregisterJsClient, then ApplyExMsg starts the popup
 * process and writes the notification file for selected types. CreateJsMessageChannel opens the
 * web host and then starts the worker. The client registry is guarded by a lock on
 * typeof(LCWcf_Callback), and lastJsMsgTime is shared by unregistration and the push throttle.
 */
using CoreLib;
using LCService.Common;
using LCService.ControlMgr;
using LCService.Wcf.Contract;
using LCService.Wcf.Contract.WcfConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LCService.WcfService
{
    public class NotificationChannel
    {

        #region Singleton
        /// <summary>
        /// Filled on the first read of SharedInstance; the protected constructor leaves
        /// SharedInstance as the way other classes obtain an instance, apart from subclasses.
        /// </summary>
        static NotificationChannel _sharedInstance = null;

        protected NotificationChannel()
        {
        }

        public static NotificationChannel SharedInstance
        {
            get
            {
                if (_sharedInstance == null)
                    _sharedInstance = new NotificationChannel();
                return NotificationChannel._sharedInstance;
            }
        }
        #endregion

        /// <summary>
        /// channelFactory and proxy are set together by CheckChannel; once channelFactory is
        /// non-null the factory is not rebuilt.
        /// </summary>
        public ChannelFactory<ILCWcf_Callback> channelFactory = null;
        public ILCWcf_Callback proxy = null;
        /// <summary>
        /// Advanced in PushJsMessage on the shared instance and stamped on each message that has at
        /// least one client to go to.
        /// </summary>
        public int MsgCount = 0;
        /// <summary>
        /// CheckChannel throws InvalidOperationException until this is true.
        /// </summary>
        public bool ClientOK = false;
        public static TimeSpan timeout = new TimeSpan(0, 0, 30);
        /// <summary>
        /// Created lazily in ApplyExMsg once a paired device is recorded; stays null before that.
        /// </summary>
        public IIbNotifyService IbNotifyer = null;

        /// <summary>
        /// Builds the factory from the "LCCallback" endpoint configuration and an address made by
        /// concatenating the baseAddress and csCallbackAddress app settings. Any failure there is
        /// rethrown as FaultException, and the original exception is not kept.
        /// </summary>
        private void CheckChannel()
        {
            if (!ClientOK)
            {
                throw new InvalidOperationException("Client not available now.");
            }
            else if (channelFactory == null)
            {
                try
                {
                    channelFactory = 
                        new ChannelFactory<ILCWcf_Callback>(
                            "LCCallback",
                            new EndpointAddress(
                                System.Configuration.ConfigurationManager.AppSettings["baseAddress"] +
                                System.Configuration.ConfigurationManager.AppSettings["csCallbackAddress"]));
                    proxy = channelFactory.CreateChannel();
                }
                catch
                {
                    throw new FaultException("Cannot connect to client.");
                }
            }
        }

        /// <summary>
        /// The work item never returns; because the lambda is async, each await hands the pool
        /// thread back and the loop resumes in a later continuation.
        /// </summary>
        public void StartMessageWorker()
        {
            ThreadPool.QueueUserWorkItem(async p =>
            {
                SimpleLogger.LogInfo("callback worker thread start.");
                while (true)
                {
                    // The queue is locked, because producers enqueue from other threads while this
                    // loop dequeues.
                    CallbackMessage msg = null;
                    lock (messageQueue)
                    {
                        if (messageQueue.Count > 0)
                            msg = messageQueue.Dequeue();
                    }
                    if (msg != null)
                    {
                        // Messages are handled in enqueue order, one at a time; the client push
                        // finishes before the popup and file step for the same message begins.
                        await PushJsMessage(msg);
                        ApplyExMsg(msg);
                    }
                    else
                    {
                        // When the queue is empty the loop polls every 50 ms rather than waiting
                        // on a signal.
                        await Task.Delay(50);
                    }
                }
            });
        }

        /// <summary>
        /// First in, first out with no size limit; messages wait here until the worker takes them.
        /// </summary>
        Queue<CallbackMessage> messageQueue = new Queue<CallbackMessage>();

        /// <summary>
        /// May be called before the worker starts; messages then wait in the queue.
        /// </summary>
        public void PushMessage(CallbackMessage msg)
        {
            lock (messageQueue)
            {
                messageQueue.Enqueue(msg);
            }
        }

        /// <summary>
        /// Only fatal setup errors, info messages, the phone's background notices, completed
        /// download batches (when enabled), clipboard messages (when enabled) and call events
        /// 200/300 reach the popup and the notification file.
        /// </summary>
        private void ApplyExMsg(CallbackMessage msg)
        {
            // 启动通知窗口
            if (msg.MessageType == CallbackMessageType.DlnaSetupFatalError
                || msg.MessageType == CallbackMessageType.InfoMessage
                || msg.MessageType == CallbackMessageType.MobileGoBackground
                || (SettingConfigure.SettingConf.FileTransferNotificationEnabled
                    && msg.MessageType == CallbackMessageType.TransferStatusChanged
                    && msg.MessageArgs.GroupTransferStatus.BatchType == TransferType.Download
                    && msg.MessageArgs.GroupTransferStatus.Stage == TransferStage.STAGE_COMPLETED)
                || (SettingConfigure.SettingConf.ClipboardTransferNotificationEnabled
                    && (msg.MessageType == CallbackMessageType.ClipboardStringAdded
                    || msg.MessageType == CallbackMessageType.MagicTextReceived))
                || (msg.MessageType == CallbackMessageType.DlnaMessage
                    && (msg.DlnaMessage.EventType == 200
                    || msg.DlnaMessage.EventType == 300))
                )
            {
                try
                {
                    String Parameter = JSON.stringify(msg, true);
                    if (string.IsNullOrWhiteSpace(Parameter))
                        throw new FormatException("Fix me");
                    // Prepare the process to run
                    // "exe"的绝对地址
                    String ToRun = System.AppDomain.CurrentDomain.BaseDirectory + ServiceEngine.NotificationAppName;
                    // Kill if exist.
                    UserUtils.KillOtherSessionProcess(System.IO.Path.GetFileNameWithoutExtension(ServiceEngine.NotificationAppName));

                    // The whole message, serialized as JSON, is handed to the new process as its
                    // parameter string.
                    ProcessInfo pi = new ProcessInfo(
                        System.AppDomain.CurrentDomain.BaseDirectory + ServiceEngine.NotificationAppName, 
                        Parameter);
                    bool bSuccess = ServiceEngine.Theonly.StartNewProcess(pi);
                    // A failed start is only logged; the file step below still runs for this
                    // message.
                    if (!bSuccess)
                        SimpleLogger.LogError("cannot open notification process: " +
                            System.AppDomain.CurrentDomain.BaseDirectory + ServiceEngine.NotificationAppName);
                }
                catch (Exception ex) { SimpleLogger.LogError("open notification process exception: " + ex); }

                #region 写通知文件
                // Has its own catch, so a failure here is logged and does not reach the worker
                // loop.
                try
                {
                    // The notifier is built once, from a per-user path that includes
                    // LastPairedUser; a blank user name throws, and the catch below logs it.
                    if (IbNotifyer == null && !String.IsNullOrWhiteSpace(SettingConfigure.SettingConf.LastPairedDevice))
                    {
                        if (string.IsNullOrWhiteSpace(SettingConfigure.SettingConf.LastPairedUser))
                        {
                            throw new Exception("Error happend, check LastPairedUser.");
                        }
                        IbNotifyer = IbNotifyService.GetService(
                            new StringBuilder().AppendFormat(@"C:\Users\{0}\AppData\Local\Contoso\InfoBoard\IBIF\CNCT_NOTIFY.bin",
                            SettingConfigure.SettingConf.LastPairedUser).ToString()
                            );
                    }
                    // A batch is written only if at least one of its files completed; for example,
                    // a batch of three files that all failed is logged and skipped.
                    if (msg.MessageType == CallbackMessageType.TransferStatusChanged)
                    {
                        if (msg.MessageArgs.GroupTransferStatus.Files.Where(f => f.Stage == TransferStage.STAGE_COMPLETED).Count() > 0)
                        {
                            IbNotifyer.AddNotify(msg);
                        }
                        else
                        {
                            SimpleLogger.LogInfo("Download batch completely failed, ignore while write ib notification.");
                        }
                    }
                    else if (msg.MessageType == CallbackMessageType.ClipboardStringAdded ||
                        msg.MessageType == CallbackMessageType.MagicTextReceived ||
                        msg.MessageType == CallbackMessageType.InfoMessage ||
                        msg.MessageType == CallbackMessageType.MobileGoBackground ||
                        msg.MessageType == CallbackMessageType.DlnaMessage)
                    {
                        // NOTHING
                        // note: 片段内容的通知不能加入消息中心
                    }
                    else
                    {
                        // Of the types admitted by the filter above, only DlnaSetupFatalError
                        // reaches this branch.
                        IbNotifyer.AddNotify(msg);
                    }

                }
                catch (Exception ex) { SimpleLogger.LogError("Write nofify failed: " + ex); }
                #endregion
            }
        }

        #region -------- for channels --------
        WebServiceHost _host = null;

        /// <summary>
        /// A hosting failure is logged and swallowed, so the worker is started even when the host
        /// did not open.
        /// </summary>
        public void CreateJsMessageChannel()
        {
            try
            {
                _host = new CustomServiceHost(typeof(LCWcf_Callback), false, "baseAddress", "jsCallbackAddress");
                _host.Open();
            }
            catch (Exception ex) { SimpleLogger.LogError("Host callback failed: " + ex); }
            StartMessageWorker();
        }

        /// <summary>
        /// Abort ends the host at once without waiting for calls in progress; the message worker
        /// keeps running afterwards.
        /// </summary>
        public void CloseJsMessageChannel()
        {
            if (_host != null)
            {
                try { _host.Abort(); ((IDisposable)_host).Dispose(); SimpleLogger.LogInfo("callback host closed."); }
                catch (Exception ex) { SimpleLogger.LogError("callback host closed failed: " + ex); }
            }
        }

        /// <summary>
        /// Keyed by client id; every access locks typeof(LCWcf_Callback), the same object
        /// PushJsMessage locks.
        /// </summary>
        Dictionary<String, LCWcf_Callback> dctJsClient = new Dictionary<string, LCWcf_Callback>();
        /// <summary>
        /// Dictionary.Add throws ArgumentException if the id is already registered.
        /// </summary>
        internal void RegisterJsClient(string clientId, LCWcf_Callback notifyInstance)
        {
            lock (typeof(LCWcf_Callback))
            {
                this.dctJsClient.Add(clientId, notifyInstance);
            }
        }

        internal void UnregisterJsClient(string clientId)
        {
            lock (typeof(LCWcf_Callback))
            {
                if (this.dctJsClient.ContainsKey(clientId))
                {
                    this.dctJsClient.Remove(clientId);
                    // Removing a client restarts the throttle clock, so the next push waits the
                    // full interval.
                    lastJsMsgTime = DateTime.Now;
                }
                else
                {
                    SimpleLogger.LogError("callback client dic not synced.");
                }
            }
        }

        /// <summary>
        /// Time of the last push or unregistration; PushJsMessage spaces pushes at least
        /// minJsMessageInterval (200 ms) after it.
        /// </summary>
        DateTime lastJsMsgTime = DateTime.Now;
        TimeSpan minJsMessageInterval = new TimeSpan(0, 0, 0, 0, 200);
        private async Task PushJsMessage(CallbackMessage msg)
        {
            // Example: if the last push was 120 ms ago, the loop waits 50 ms (170 ms elapsed),
            // then another 50 ms (220 ms), and then proceeds, so the real gap can exceed 200 ms by
            // up to one 50 ms step.
            while (DateTime.Now - lastJsMsgTime < minJsMessageInterval)
            {
                await Task.Delay(50);
            }
            lastJsMsgTime = DateTime.Now;

            KeyValuePair<String, LCWcf_Callback>[] clients;
            lock (typeof(LCWcf_Callback))
            {
                clients = this.dctJsClient.ToArray();
            }
            if (clients.Length > 0)
            {
                // Clients are copied to an array under the lock so that registration changes do
                // not invalidate this loop.
                SimpleLogger.LogInfo("callback client count: " + clients.Length + ", msg type: " + msg.MessageType);
                if (msg.MessageType == CallbackMessageType.DlnaMessage)
                {
                    SimpleLogger.LogInfo("dlna msg type: " + msg.DlnaMessage.EventType);
                }
                // A message sent when no client is registered is not numbered and does not advance
                // the counter.
                msg.MsgCount = ++NotificationChannel.SharedInstance.MsgCount;
                foreach (var client in clients)
                {
                    try
                    {
                        SimpleLogger.LogInfo("callback msg send to client: " + client.Key);
                        // A failing client is logged and skipped; the others still receive the
                        // message, and the failing client stays registered.
                        client.Value.SetMessage(msg);
                    }
                    catch (Exception ex)
                    {
                        SimpleLogger.LogError("callback to client failed: " + ex);
                    }
                }
            }
            else
            {
                // With no clients the message is only logged in full and is not requeued, so it is
                // lost for clients while ApplyExMsg still runs for it.
                SimpleLogger.LogInfo("callback client not available, operation cancelled: " + JSON.stringify(msg, false));
            }
        }
        #endregion
    }
}
