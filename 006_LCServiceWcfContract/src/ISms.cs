using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// Text message operations on the connected phone; single deletes take numeric IDs, batch
    /// deletes take string IDs.
    /// </summary>
    [ServiceContract]
    public interface ISms
    {
        /// <summary>
        /// Returns a list of messages, since one send can yield more than one message.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaSMSMessageRT>> SendMessage(String Address, String Body);
        /// <summary>
        /// With one parameter and the default bare style, the request body is the ID itself, for
        /// example 42, not an object.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteMessage(long Id);
        /// <summary>
        /// The body is a JSON array of strings, for example ["3","7"].
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteMessages(String[] Ids);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteConversation(long Id);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteConversations(String[] Ids);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> MarkConversationAsRead(long Id);
        /// <summary>
        /// WebInvoke defaults to POST, so this call is a POST even though it takes no parameters.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> GetUnreadMessageCount();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaSMSConversationRT> GetConversationById(long Id);
        /// <summary>
        /// Operations with more than one parameter use WrappedRequest, so the body is an object
        /// with one member per parameter name, for example {"inStartIndex":0,"inRequestCount":20}.
        /// The member names must match the parameter names exactly.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaSMSConversationRT>> GetConversation(int inStartIndex, int inRequestCount);
        /// <summary>
        /// Pages the messages of one conversation thread.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaSMSMessageRT>> GetMessage(long ThreadId, int inStartIndex, int inRequestCount);
    }
}
