using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// What the phone calls on the PC to send it files, at the uploader address. The transfer
    /// operations sit under "transfer/", as the phone's own uploader takes them under "transfer?"
    /// (a WCF template table can't tell bare query names apart, so they are path segments here).
    /// </summary>
    [ServiceContract]
    public interface IUploader
    {
        /// <summary>
        /// Starts a download batch; the reply is its token as a JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "transfer/batch_info", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string BatchInfoArrived(BatchInfo bInfo);

        /// <summary>
        /// The body is the file itself, so the item info travels in the query, under the names of
        /// BatchItemInfo's JSON members.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "transfer/batch_item?batch_token={BatchToken}&file_type={FileType}&file_name={FileName}&file_size={FileSize}")]
        void BatchItemArrived(string BatchToken, int FileType, string FileName, long FileSize, Stream dataStream);

        /// <summary>
        /// The body is a BatchItemInfo that holds only batch_token, as the PC sends it to the phone.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "transfer/batch_cancel", BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void CancelRequestArrived([MessageParameter(Name = "batch_token")] string BatchToken);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ErrorDetail LastErrorRequestArrived();

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void ResumeRequestArrived();

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        VersionInfo VersionRequestArrived();
    }
}
