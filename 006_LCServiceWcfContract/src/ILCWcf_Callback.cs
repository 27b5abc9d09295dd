/*
 * Declares a WCF service contract for a JSON-over-HTTP callback endpoint. GetMessage returns a
 * CallbackMessage for an id, and PostMessage submits one. Both operations carry CustomBehavior.
 */
using LCService.Wcf.Contract.WcfConfig;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace LCService.Wcf.Contract
{
    [ServiceContract]
    public interface ILCWcf_Callback
    {
        /// <summary>
        /// UriTemplate "*" matches any request path, so the HTTP method picks the operation: POST
        /// here, PUT for PostMessage.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "*", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        [CustomBehavior]
        CallbackMessage GetMessage(string id);

        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "*", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        [CustomBehavior]
        void PostMessage(CallbackMessage message);
    }
}
