/*
 * Wraps another ILCWcf_Callback and forwards both calls to it, logging the requested id before
 * GetMessage returns.
 */
namespace LCService.Wcf.Contract
{
	public class Callback_Client : ILCWcf_Callback
	{
		private ILCWcf_Callback _proxy;

		public Callback_Client(ILCWcf_Callback proxy)
		{
			_proxy = proxy;
		}

		public CallbackMessage GetMessage(string id)
		{
			SimpleLogger.LogInfo(string.Format("GetMessage: {0}", id));
			CallbackMessage message = _proxy.GetMessage(id);
			// Logs the returned message type only when the proxy returned a message.
			if (message != null)
				SimpleLogger.LogInfo(string.Format("GetMessage: {0}?type={1}", id, message.MessageType));
			return message;
		}

		public void PostMessage(CallbackMessage message)
		{
			// Forwarded as is, with no logging on this path.
			_proxy.PostMessage(message);
		}
	}
}
