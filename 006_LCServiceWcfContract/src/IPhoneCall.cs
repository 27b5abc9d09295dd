using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// Call control and call log access on the connected phone; call log IDs are strings here.
    /// </summary>
    [ServiceContract]
    public interface IPhoneCall
    {
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> StartPhoneCall(string PhoneNumber);
        /// <summary>
        /// Takes the call log ID as a string, matching RefreshPhoneCallLog and MarkCallLogAsRead.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> deletePhoneCallLog(string id);
        /// <summary>
        /// Takes an array of the same string IDs accepted by deletePhoneCallLog.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> deletePhoneCallLogs(string[] ids);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> StopPhoneCall();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> AnswerIncomingCall();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> RejectIncomingCall();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaPhoneStateRT> GetPhoneState();
        /// <summary>
        /// Paged: inStartIndex is the first entry, inRequestCount how many to return.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaCallLogRT>> GetPhoneCallLog(int inStartIndex, int inRequestCount);
        /// <summary>
        /// Wrapped because of two parameters, paged like GetPhoneCallLog.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaCallLogRT>> GetMissingPhoneCallLog(int inStartIndex, int inRequestCount);
        /// <summary>
        /// Reloads one call log entry by its ID.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaCallLogRT> RefreshPhoneCallLog(string callLogId);
        /// <summary>
        /// A single bare argument: the string ID is the whole request body.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> MarkCallLogAsRead(string inCallLogId);
    }
}
