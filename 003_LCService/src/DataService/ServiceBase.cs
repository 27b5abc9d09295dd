/*
 * Shared base for the data services. It subscribes once to the selected device's session events
 * and forwards chosen ones to the notification channel. Its ConditionalRun wraps every device call
 * the derived services make: it refuses work unless a session is open, logs start and finish, and
 * turns device or other exceptions into web faults with the service's own status codes.
 */
using System;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using System.ServiceModel.Web;
using System.Net;
using System.ServiceModel;

using LCService.Wcf.Contract;
using LCService.WcfService;
using CoreLib;


namespace LCService.DataService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServiceBase
    {
        /// <summary>
        /// Static, so one subscription serves every derived service and is made by whichever one is
        /// constructed first.
        /// </summary>
        private static bool _initlized = false;
        protected ServiceBase()
        {
            InitDlnaEvent();
        }

        public static void InitDlnaEvent()
        {
            if (!_initlized)
                DlnaEngine.SelectedDevice.OnSessionEvent += Engine_OnSessionEvent;
            _initlized = true;
        }

        /// <summary>
        /// Takes a factory rather than an operation, so the device call starts only after the
        /// session check passes.
        /// </summary>
        protected static async Task<TResult> ConditionalRun<TResult>(Func<Windows.Foundation.IAsyncOperation<TResult>> f)
        {
            if (!ControlMgr.ServiceEngine.Theonly.IsSessionOpened())
            {
                // Thrown outside the try block, so it reaches the caller unchanged instead of
                // being rewrapped as Unknown, and no finish line is logged.
                throw new WebFaultException((HttpStatusCode)DataServiceError.ConnectionRequired);
            }

            try
            {
                SimpleLogger.LogInfo(String.Format("Function: {0}, start to invoke.", f.Method.Name));
                return await f().AsTask();
            }
            catch (DlnaUPnPInvokeException upnp)
            {
                // UPnP failures are caught first so the client receives the device's error code in
                // a UpnpError body; any other exception falls to the next catch and keeps only its
                // message.
                SimpleLogger.LogError(String.Format("Function: {0}, upnp exception: {1}.", f.Method.Name, upnp.UPnPErrorCode));
                throw new WebFaultException<UpnpError>(
                    new UpnpError(upnp), 
                    (HttpStatusCode)DataServiceError.UpnpError,
                    new[] { typeof(UpnpError) });
            }
            catch (Exception e)
            {
                SimpleLogger.LogError("ConditionalRun occur error: " + e);
                throw new WebFaultException<string>(e.Message, (HttpStatusCode)DataServiceError.Unknown, new Type[] { typeof(String) });
            }
            finally
            {
                SimpleLogger.LogInfo(String.Format("Function: {0}, finished to invoke.", f.Method.Name));
            }
        }



        protected static void Engine_OnSessionEvent(SessionEventArgs args)
        {
            // Eleven event types are forwarded, each wrapped in a CallbackMessage; every other
            // session event is ignored.
            if (args.EventType == SessionEVENTTYPE.DEVICE_DISCOVERED ||
                args.EventType == SessionEVENTTYPE.DEVICE_LOST ||
                args.EventType == SessionEVENTTYPE.CONNECT_DONE ||
                args.EventType == SessionEVENTTYPE.CONNECT_LOST ||
                args.EventType == SessionEVENTTYPE.CONNECT_SERVICE_DONE ||
                args.EventType == SessionEVENTTYPE.RENDERER_STATE_VALUE_UPDATED ||
                args.EventType == SessionEVENTTYPE.CONTACT_CHANGE ||
                args.EventType == SessionEVENTTYPE.FRIEND_CHANGE ||
                args.EventType == SessionEVENTTYPE.BIGPHOTO_UPDATE || 
                args.EventType == SessionEVENTTYPE.BIGPHOTO_SERVICE_DONE || 
				args.EventType == SessionEVENTTYPE.ECO_DEVICE_UPDATE)
            {
                NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(args));
            }
		}
    }
}
