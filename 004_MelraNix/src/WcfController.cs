/*
 * Keeps lazily built WCF channels for three contracts (main, uploader and callback), all reached
 * through the one SharedInstance, and watches the Windows service named by ServiceName. Init
 * starts a highest-priority background thread that keeps fetching messages over the callback
 * channel and raises MessageArrived for each non-null one. It also queues a thread-pool watchdog
 * that checks the service status. Each getter builds its factory and proxy on first use and caches
 * them. On creation errors, or for main and uploader when the service isn't running, it clears the
 * cache and raises OnSvcInterfaceError so that a later call starts over.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using LCService.Wcf.Contract;
using System.ServiceProcess;
using System.Threading;
using LCService.Wcf.Contract.WcfConfig;

namespace MelraNix
{
	public class WcfController
	{
		/// <summary>
		/// Created eagerly with the type, and the protected constructor keeps other code from
		/// making a second controller.
		/// </summary>
		static WcfController _sharedInstance = new WcfController();

		ChannelFactory<ILCWcf> channelFactory;
		ILCWcf proxy;

		ChannelFactory<IUploader> channelFactory_Uploader;
		IUploader proxy_uploader;

		ChannelFactory<ILCWcf_Callback> channelFactory_Callback;
		ILCWcf_Callback proxy_callback;

		public const string ServiceName = "InfoBoardCONNECTService";

		protected WcfController() { }

		public static WcfController SharedInstance
		{
			get { return _sharedInstance; }
		}

		public void Init()
		{
			//启动回调处理线程，用于向UI反馈所有事件
			StartCallbackWorker();
		}

		public void UnInit()
		{

		}

		//--------------------------
		//回调处理部分
		public event CallbackMessageArrive MessageArrived;
		private void StartCallbackWorker()
		{
			// 回调通知
			Thread MsgWorkingThread = new Thread(() =>
			{
				string MyName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

				// Polls without a pause, so the pace depends on how long GetMessage takes to
				// return. A null proxy makes the call throw, which is caught, and the next pass
				// then builds a fresh factory.
				while (true)
				{
					// Message worker
					ILCWcf_Callback callbackProxy = WcfController.SharedInstance.GetCallbackServiceInterface();

					try
					{
						// Each request carries a tag of process name, "_RT_" and the time as
						// HHmmssfff, e.g. "MelraNix_RT_142305123".
						var callbackMsg = callbackProxy.GetMessage(MyName + "_RT_" + DateTime.Now.ToString("HHmmssfff"));

						if (callbackMsg != null)
						{
							if (MessageArrived != null)
								MessageArrived(callbackMsg);
						}
					}
					catch (Exception)
					{
						AbortCallbackChannelFactory(false);
					}
				}
			}) { Name = "MsgWorker", Priority = ThreadPriority.Highest, IsBackground = true };
			MsgWorkingThread.Start();

			// 守护线程，有对应的管理员处理该错误事件，即让MainWindow显示该错误界面

			ThreadPool.QueueUserWorkItem((p) =>
			{
				// The watchdog checks the service every 10 seconds. A missing or non-running
				// service drops the callback channel and raises OnSvcInterfaceError with null, and
				// this repeats on each check until the service runs again.
				while (true)
				{
					try
					{
						ServiceController ctrl = GetSvcCtrller();
						if (ctrl == null || ctrl.Status != ServiceControllerStatus.Running)
						{
							// win service crashed
							AbortCallbackChannelFactory(true);
							// 向UI发送反馈信息
							if (OnSvcInterfaceError != null)
								OnSvcInterfaceError.Invoke(null);
						}
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.WriteLine("WcfController watchdog error: " + ex.Message);
					}
					finally
					{
						Thread.Sleep(10000);
					}
				}
			});
		}

		private void AbortCallbackChannelFactory(bool isStatusNonAvailable)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("Abort callback channel factory invoked: {0}",
				isStatusNonAvailable ? "win service status not ok." : "communication error."));
			// The field is read once into a local so the null check and Abort act on the same
			// factory object.
			var factory = channelFactory_Callback;
			if (factory != null)
				factory.Abort();
			channelFactory_Callback = null;
			proxy_callback = null;
		}

		//-----------------
		/// <summary>
		/// wcf service status error event handler
		/// </summary>
		public event SvcInterfaceError OnSvcInterfaceError;

		//----------------
		public ILCWcf_Callback GetCallbackServiceInterface()
		{
			try
			{
				// Unlike the main and uploader getters, no service status check happens here; the
				// cached channel is only replaced after an abort or a failed creation.
				if (channelFactory_Callback == null)
				{
					channelFactory_Callback = new CustomChannelFactory<ILCWcf_Callback>("LCWcfService_Callback", "baseAddress", "jsCallbackAddress");
					proxy_callback = ((CustomChannelFactory<ILCWcf_Callback>)channelFactory_Callback).CreateCallbackChannel();
				}
			}
			catch (Exception)
			{
				channelFactory_Callback = null;
				proxy_callback = null;

				if (OnSvcInterfaceError != null)
					OnSvcInterfaceError.Invoke(null);
			}

			return proxy_callback;
		}

		public IUploader GetUploaderServiceInterface()
		{
			try
			{
				if (channelFactory_Uploader == null)
				{
					channelFactory_Uploader = new CustomChannelFactory<IUploader>("LCWcfService_Uploader", "baseAddress", "uploader");
					proxy_uploader = channelFactory_Uploader.CreateChannel();
				}
				else
				{
					ServiceController ctrl = GetSvcCtrller();
					// With an existing factory and a stopped service, the cache is cleared and
					// null is returned. The next call after the service restarts then builds a new
					// channel.
					if (ctrl == null || ctrl.Status != ServiceControllerStatus.Running)
					{
						channelFactory_Uploader = null;
						proxy_uploader = null;
						if (OnSvcInterfaceError != null)
							OnSvcInterfaceError.Invoke(null);
					}
				}
			}
			catch (Exception)
			{
				channelFactory_Uploader = null;
				proxy_uploader = null;

				if (OnSvcInterfaceError != null)
					OnSvcInterfaceError.Invoke(null);
			}

			return proxy_uploader;
		}

		public ServiceController GetSvcCtrller()
		{
			string SvcName = ServiceName;

			ServiceController[] services = ServiceController.GetServices();
			if (services == null || services.Length == 0)
				return null;

			// Matching is an exact, case-sensitive compare on ServiceName, and null means no such
			// service is installed.
			return services.FirstOrDefault(svc => svc.ServiceName == SvcName);
		}

		public ILCWcf GetServiceInterface()
		{
			try
			{
				if (channelFactory == null)
				{
					channelFactory = new CustomChannelFactory<ILCWcf>("LCWcfService", "baseAddress");

					// 创建UI channel后调用SetClient()：传入默认名UI
					proxy = ((CustomChannelFactory<ILCWcf>)channelFactory).CreateMainChannel();
					proxy.SetClient(null);
				}
				else
				{
					ServiceController ctrl = GetSvcCtrller();
					if (ctrl == null || ctrl.Status != ServiceControllerStatus.Running)
					{
						channelFactory = null;
						proxy = null;
						if (OnSvcInterfaceError != null)
							OnSvcInterfaceError.Invoke(null);
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("WcfController GetServiceInterface error!");
				channelFactory = null;
				proxy = null;

				// Only this getter passes the caught exception to OnSvcInterfaceError; the other
				// failure paths pass null.
				if (OnSvcInterfaceError != null)
					OnSvcInterfaceError.Invoke(ex);
			}

			return proxy;
		}
	}
}
