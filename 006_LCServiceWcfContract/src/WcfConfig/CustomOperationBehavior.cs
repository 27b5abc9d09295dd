using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace LCService.Wcf.Contract.WcfConfig
{
    /// <summary>
    /// Behavior of the OPTIONS operation that CustomServiceHost adds for a marked template: it
    /// answers the preflight itself with the methods of the operations sharing that template.
    /// </summary>
    public class CustomOperationBehavior : IOperationBehavior
    {
        readonly OperationDescription _preflightOperation;
        /// <summary>
        /// Methods keep the order they were added in. A name differing only in case from one
        /// already present is skipped, so "post" after "POST" leaves one entry.
        /// </summary>
        readonly List<string> _allowedMethods = new List<string>();

        public CustomOperationBehavior(OperationDescription preflightOperation)
        {
            _preflightOperation = preflightOperation;
        }

        public void AddAllowedMethod(string httpMethod)
        {
            if (!_allowedMethods.Contains(httpMethod, StringComparer.OrdinalIgnoreCase))
            {
                _allowedMethods.Add(httpMethod);
            }
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        { }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        { }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Messages[1] is the reply message of a request-reply operation, and its action
            // becomes the reply's action. The invoker shares this list rather than a copy, so
            // methods added later also appear in its replies.
            dispatchOperation.Invoker = new CustomOperationInvoker(_preflightOperation.Messages[1].Action, _allowedMethods);
        }

        public void Validate(OperationDescription operationDescription)
        { }
    }

    /// <summary>
    /// Replies to an OPTIONS request with no body, allowing the request's origin, the listed
    /// methods and the headers it asks for.
    /// </summary>
    class CustomOperationInvoker : IOperationInvoker
    {
        readonly string _replyAction;
        readonly List<string> _allowedMethods;

        public CustomOperationInvoker(string replyAction, List<string> allowedMethods)
        {
            _replyAction = replyAction;
            _allowedMethods = allowedMethods;
        }

        /// <summary>
        /// Because this is true, the dispatcher calls only Invoke, and the Begin/End pair below is
        /// never used.
        /// </summary>
        public bool IsSynchronous { get { return true; } }

        public object[] AllocateInputs()
        {
            // There is a single input: the raw request Message. The HTTP request property is read
            // from it, so the request must have come over HTTP.
            return new object[1];
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            outputs = new object[0];
            var request = (HttpRequestMessageProperty)((Message)inputs[0]).Properties[HttpRequestMessageProperty.Name];
            // The reply is a 200 with no body.
            var response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.OK, SuppressEntityBody = true };
            var origin = request.Headers[Constants.Origin];
            if (origin != null)
            {
                response.Headers.Add(Constants.AccessControlAllowOrigin, origin);
            }
            var method = request.Headers[Constants.AccessControlRequestMethod];
            // Allow-Methods is sent only when the requested method is one of the listed ones,
            // compared without case. Otherwise the header is left out and the browser refuses the
            // actual request.
            if (method != null && _allowedMethods.Contains(method, StringComparer.OrdinalIgnoreCase))
            {
                response.Headers.Add(Constants.AccessControlAllowMethods, string.Join(", ", _allowedMethods));
            }
            var headers = request.Headers[Constants.AccessControlRequestHeaders];
            if (headers != null)
            {
                response.Headers.Add(Constants.AccessControlAllowHeaders, headers);
            }
            // MessageVersion.None gives a plain HTTP reply with no SOAP envelope.
            var reply = Message.CreateMessage(MessageVersion.None, _replyAction);
            reply.Properties.Add(HttpResponseMessageProperty.Name, response);
            return reply;
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            throw new NotSupportedException();
        }
    }
}
