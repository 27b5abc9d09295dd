/*
 * Keeps one shared set of WCF client proxies to a local Windows service and watches that service.
 * Init starts two endless loops: a high-priority background thread that keeps asking the callback
 * channel for messages and raises MessageArrived for each one, and a thread-pool loop that checks
 * the service's status every ten seconds and tears down the callback channel when the service is
 * not running. The Get...Interface methods build each channel factory and proxy on first use and
 * cache them in paired fields. A failure nulls the pair and raises OnSvcInterfaceError, so the
 * next call rebuilds it.
 */
namespace MelraNix
{
    using CoreLib;
    using LCService.Wcf.Contract;
    using LCService.Wcf.Contract.WcfConfig;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Threading;

    public class WcfController
    {
        public static WcfController SharedInstance
        {
            get
            {
                return _sharedInstance;
            }
        }

        /// <summary>
        /// Each call starts another message thread and status loop, so it should run once; UnInit
        /// does nothing to stop them.
        /// </summary>
        public void Init()
        {
           StartCallbackWorker();
        }

        public void UnInit()
        {

        }


        /// <summary>
        /// Raised on the MsgWorker thread, so handlers run there and not on the thread that called
        /// Init.
        /// </summary>
        public event CallbackMessageArrive MessageArrived;

        private void StartCallbackWorker()
        {
            Thread t_msg = new Thread(() =>
            {
                string processName = Process.GetCurrentProcess().ProcessName;

                while (true)
                {
                    // Fetched on every pass so that a factory dropped after an error is rebuilt.
                    // If building fails this is null, and the call below throws; the catch treats
                    // that like a communication error.
                    ILCWcf_Callback pCall = WcfController.SharedInstance.GetCallbackServiceInterface();
                    try
                    {
                        // The loop has no delay, so its pace is set by how long GetMessage takes
                        // to return. For a process named Notification at 14:23:05.123 the argument
                        // is "Notification_RT_142305123".
                        CallbackMessage msg = pCall.GetMessage(processName + "_RT_" + DateTime.Now.ToString("HHmmssfff"));
                        if (msg != null)
                        {
                            if (MessageArrived != null)
                            {
                                MessageArrived(msg);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        AbortCallbackChannelFactory(false);
                    }
                }
            });
            t_msg.Name = "MsgWorker";
            t_msg.Priority = ThreadPriority.Highest;
            // Background, so it does not keep the process alive when the application exits.
            t_msg.IsBackground = true;
            t_msg.Start();

            
            // Status watchdog that occupies a thread-pool thread for the life of the process.
            ThreadPool.QueueUserWorkItem((p) =>
            {
                while (true)
                {
                    try
                    {
                        ServiceController wsc = GetSvcCtrller();
                        if (wsc == null || wsc.Status != ServiceControllerStatus.Running)
                        {
                            // Passing true only changes the trace text; listeners receive a null
                            // exception.
                            AbortCallbackChannelFactory(true);
                            if (OnSvcInterfaceError != null) OnSvcInterfaceError(null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Placed in finally so that a check that threw also waits ten seconds
                        // before the next one.
                        Thread.Sleep(10000);
                    }
                }
            });
        }

        /// <summary>
        /// Abort drops the factory without a graceful close. Nulling both fields makes the next
        /// GetCallbackServiceInterface call build a fresh factory and proxy.
        /// </summary>
        private void AbortCallbackChannelFactory(bool isStatusNonAvailable)
        {
            Trace.WriteLine(string.Format("Abort callback channel factory invoked: {0}",
                isStatusNonAvailable ? "win service status not ok." : "communication error."));
            var factory = channelFactory_Callback;
            if (factory != null)
            {
                factory.Abort();                          
            }
            channelFactory_Callback = null;
            proxy_callback = null;
        }

        public event SvcInterfaceError OnSvcInterfaceError;

        /// <summary>
        /// Unlike the other getters, this one does not check the service status itself; the
        /// watchdog loop handles that. It returns null when creation fails.
        /// </summary>
        public ILCWcf_Callback GetCallbackServiceInterface()
        {
            try
            {               
                if (channelFactory_Callback == null)
                {
                    channelFactory_Callback = new CustomChannelFactory<ILCWcf_Callback>("LCWcfService_Callback", new string[] { "baseAddress", "jsCallbackAddress" });
                    proxy_callback = ((CustomChannelFactory<ILCWcf_Callback>)channelFactory_Callback).CreateCallbackChannel();
                }
            }
            catch (Exception)
            {
                channelFactory_Callback = null;
                proxy_callback = null;
				if (OnSvcInterfaceError != null) OnSvcInterfaceError(null);
            }
            return proxy_callback;
        }

        /// <summary>
        /// Once the proxy is cached, every later call queries the service list. A service that is
        /// missing or not Running clears the cache, and this call then returns null.
        /// </summary>
        public IUploader GetUploaderServiceInterface()
        {
            try
            {
                if (channelFactory_Uploader == null)
                {
                    channelFactory_Uploader = new CustomChannelFactory<IUploader>(
                        "LCWcfService_Uploader", new string[] { "baseAddress", "uploader" });
                    proxy_uploader = channelFactory_Uploader.CreateChannel();
                }
                else
                {
                    ServiceController wsc = GetSvcCtrller();
                    if (wsc == null || wsc.Status != ServiceControllerStatus.Running)
                    {
                        channelFactory_Uploader = null;
                        proxy_uploader = null;
                        if (OnSvcInterfaceError != null) OnSvcInterfaceError(null);
                    }
                }
            }
            catch (Exception)
            {
                channelFactory_Uploader = null;
                proxy_uploader = null;
				if (OnSvcInterfaceError != null) OnSvcInterfaceError(null);
            }
            return proxy_uploader;
        }

        /// <summary>
        /// Lists all installed services and matches ServiceName exactly, including case. Returns
        /// null when the list is empty or no service has that name.
        /// </summary>
        public ServiceController GetSvcCtrller()
        {
            var SvcName = ServiceName;
            ServiceController[] scs = ServiceController.GetServices();
            if (scs == null || scs.Length == 0)
            {
                return null;
            }
            else
            {
                return scs.FirstOrDefault(svc => svc.ServiceName == SvcName);
            }
        }

        public ILCWcf GetServiceInterface()
        {
            try
            {
                if (channelFactory == null)
                {                    
                    channelFactory = new CustomChannelFactory<ILCWcf>("LCWcfService", new string[] { "baseAddress" });
                    proxy = ((CustomChannelFactory<ILCWcf>)channelFactory).CreateMainChannel();                  

                    // Called only when a new proxy is created, not when the cached one is
                    // returned.
                    proxy.SetClient(null);
                }
                else
                {
                    ServiceController wsc = GetSvcCtrller();
                    if (wsc == null || wsc.Status != ServiceControllerStatus.Running)
                    {
                        channelFactory = null;
                        proxy = null;
                        if (OnSvcInterfaceError != null) OnSvcInterfaceError(null);
                    }
                }
            }
            catch (Exception ex)
            {               
                Trace.WriteLine("WcfController GetServiceInterface error!");                            
                channelFactory = null;
                proxy = null;
				// Only this getter passes the caught exception to listeners; the others pass null.
				if (OnSvcInterfaceError != null) OnSvcInterfaceError(ex);
            }
            return proxy;
        }

        /// <summary>
        /// A non-null factory field means its proxy has been built, and each getter tests the
        /// factory to decide whether to create both.
        /// </summary>
        private ChannelFactory<ILCWcf> channelFactory;
        private ILCWcf proxy;

        private ChannelFactory<IUploader> channelFactory_Uploader;
        private IUploader proxy_uploader;

        private ChannelFactory<ILCWcf_Callback> channelFactory_Callback;
        private ILCWcf_Callback proxy_callback;

        /// <summary>
        /// WCF windows service name
        /// </summary>
        public const string ServiceName = "InfoBoardCONNECTService";

		/// <summary>
		/// Created by the static initializer. The protected constructor limits other instances to
		/// derived classes.
		/// </summary>
		private static WcfController _sharedInstance = new WcfController();
        protected WcfController() 
		{
		}
    }

    public delegate void CallbackMessageArrive(CallbackMessage msg);

    public delegate void SvcInterfaceError(Exception ex);
}
