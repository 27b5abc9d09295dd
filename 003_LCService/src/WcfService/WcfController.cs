/*
 * Starts and stops the service's web endpoints through a single shared controller. InitService
 * opens one host for LCWcf and one for Uploader, the second under "uploader", then creates the JS
 * message channel. UnInitService aborts and disposes both hosts, then closes that channel. Each
 * host is opened and closed in its own try block, so one failing is logged and does not stop the
 * other.
 */
using LCService.Wcf.Contract;
using LCService.Wcf.Contract.WcfConfig;
using System;
using System.ServiceModel.Web;

namespace LCService.WcfService
{
	public class WcfController
    {
		private static WcfController _sharedInstance;
		/// <summary>
		/// Created on first access and reused after that; the private constructor keeps other code
		/// from making more instances.
		/// </summary>
		public static WcfController SharedInstance
		{
			get
			{
				if (_sharedInstance == null)
					_sharedInstance = new WcfController();
				return _sharedInstance;
			}
		}


        private WebServiceHost _host;

        private WebServiceHost _hostUploader;

		private WcfController()
		{}

        /// <summary>
        /// 启动WCF服务
        /// </summary>
		private void StartWcfService()
        {
            try
            {
                // If the constructor throws, _host stays as it was. If Open throws, _host holds a
                // host that was created but not opened, which StopWcfService will still abort.
                _host = new CustomServiceHost(typeof(LCWcf), true, "baseAddress");
                _host.Open();
            }
            catch (Exception ex)
            {
                SimpleLogger.LogError("Host lcwcf failed: " + ex);
            }
            try
            {
                _hostUploader = new CustomServiceHost(typeof(Uploader), true, "baseAddress", "uploader");
                _hostUploader.Open();
            }
            catch (Exception ex)
            {
                SimpleLogger.LogError("Host uploader failed: " + ex);
            }
        }

        /// <summary>
        /// 停止WCF服务
        /// </summary>
		private void StopWcfService()
		{
            if (_host != null)
            {
                try
                {
                    // Abort ends the host at once, without the graceful close that Close performs,
                    // so calls in progress are cut off rather than allowed to finish.
                    _host.Abort();                  
                    ((IDisposable)_host).Dispose();
                    SimpleLogger.LogInfo("lcwcf host closed.");
                }
                catch (Exception ex)
                {
                    SimpleLogger.LogError("lcwcf host closed failed: " + ex);
                }
            }
            if (_hostUploader != null)
            {
                try
                {
                    _hostUploader.Abort();                  
                    ((IDisposable)_hostUploader).Dispose();
                    SimpleLogger.LogInfo("uploader host closed.");
                }
                catch (Exception ex)
                {
                    SimpleLogger.LogError("uploader host closed failed: " + ex);
                }
            }

		}

        /// <summary>
        /// Opens the hosts before creating the JS channel; host failures are only logged, so the
        /// channel is created even if neither host opened.
        /// </summary>
        public void InitService()
        {
            StartWcfService();
            NotificationChannel.SharedInstance.CreateJsMessageChannel();
        }

        public void UnInitService()
        {
            StopWcfService();
            NotificationChannel.SharedInstance.CloseJsMessageChannel();
        }

    }
}
