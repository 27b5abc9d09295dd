using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// The main contract of the service: pairing, connection, transfer, settings and session
    /// operations, plus the contact, SMS and call operations it inherits. Every operation is a JSON
    /// POST to its own name under the base address.
    /// </summary>
    [ServiceContract]
    public interface ILCWcf : IContact, ISms, IPhoneCall
    {
        /// <summary>
        /// A void operation is still request-reply, because IsOneWay is not set. The caller waits
        /// for the reply.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SetClient(bool? available);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        FuntionStatus GetFunctionStatus();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        PairStatus GetPairStatus();
        /// <summary>
        /// The QR code content: "ip:port" of the pairing listener for each local IPv4 address,
        /// joined by '#'.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<string> GetPairUri();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        PairStatus RemovePair();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<ConnectionStatus> TryResumeConnection();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<ConnectionStatus> Disconnect();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ConnectionStatus GetConnectionStatus();
        /// <summary>
        /// batchToken is the value returned by Transfer.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        BatchInfo GetTransferStatus(string batchToken);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        BatchInfo[] GetAllTransferStatus();
        /// <summary>
        /// The tokens are values returned by Transfer, one per batch.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void RemoveTransferHistory(string[] tokens);
        /// <summary>
        /// Queues an upload batch to the phone and returns its token.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Transfer(BatchInfo bInfo);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void CancelTransfer(string batchToken);
        /// <summary>
        /// Wrapped because there are two parameters; the JSON members are named type and value.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SetSettingValue(SettingType type, object value);
        /// <summary>
        /// A single bare argument, so the SettingType alone is the request body.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        object GetSettingValue(SettingType type);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SetUserSessionInfo(UserSessionInfo info);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool StartNewProcess(ProcessInfo pInfo);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SendMagicText(ClipboardItem item);
        /// <summary>
        /// files holds the opened paths separated by ';'.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void OnFilesOpend(string files);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        MobileInfo GetLastPairedDeviceInfo();
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool IsPathExists(string path);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool GetPermissionStatus(string userName);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        VersionInfo GetPCVersion();
        /// <summary>
        /// Returns Task so callers can await delivery. SMSMgr only logs failures of this call.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task SendTypedSessionEvent(int type);
    }
}
