using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace LCService.Wcf.Contract.WcfConfig
{
    /// <summary>
    /// Adds Access-Control-Allow-Origin, set to the request's Origin, to the replies of the marked
    /// operations.
    /// </summary>
    public class CustomMessageInspector : IDispatchMessageInspector
    {
        readonly List<string> _operationNames;

        public CustomMessageInspector(List<OperationDescription> corsOperations)
        {
            // Only the operation names are kept. Requests are matched on the operation name that
            // WebHttp dispatch puts on the message.
            _operationNames = corsOperations.Select(o => o.Name).ToList();
        }

        /// <summary>
        /// The origin of a marked operation's request is the correlation state handed to
        /// BeforeSendReply; other requests give null.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            object operationName, httpRequest;
            if (request.Properties.TryGetValue(WebHttpDispatchOperationSelector.HttpOperationNamePropertyName, out operationName)
                && _operationNames.Contains(operationName as string)
                && request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out httpRequest))
            {
                // The header lookup gives null when the request has no Origin header, so
                // BeforeSendReply then adds nothing.
                return ((HttpRequestMessageProperty)httpRequest).Headers[Constants.Origin];
            }
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            var origin = correlationState as string;
            // A null state means the operation isn't in the list or the request had no Origin.
            if (origin == null || reply == null)
            {
                return;
            }
            object property;
            // A reply may not carry an HTTP response property yet. One is created so that the
            // header is sent.
            if (!reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
            {
                property = new HttpResponseMessageProperty();
                reply.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            ((HttpResponseMessageProperty)property).Headers.Add(Constants.AccessControlAllowOrigin, origin);
        }
    }
}
