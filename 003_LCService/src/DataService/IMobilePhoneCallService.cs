using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using LCService.Common;
using Gallaria.DLNAWinRT;

namespace LCService.DataService
{
    /// <summary>
    /// Call control and call log access on the connected phone; call log IDs are strings here.
    /// </summary>
    public interface IMobilePhoneCallService
    {
        Task<int> StartPhoneCall(string PhoneNumber);
        Task<int> deletePhoneCallLog(string id);
        Task<int> deletePhoneCallLogs(string[] ids);
        Task<int> StopPhoneCall();
        Task<int> AnswerIncomingCall();
        Task<int> RejectIncomingCall();
        Task<DlnaPhoneStateRT> GetPhoneState();
        /// <summary>
        /// Paged: inStartIndex is the first entry, inRequestCount how many to return.
        /// </summary>
        Task<IList<DlnaCallLogRT>> GetPhoneCallLog(int inStartIndex, int inRequestCount);
        Task<IList<DlnaCallLogRT>> GetMissingPhoneCallLog(int inStartIndex, int inRequestCount);
        /// <summary>
        /// Reloads one call log entry by its ID.
        /// </summary>
        Task<DlnaCallLogRT> RefreshPhoneCallLog(string callLogId);
        Task<int> MarkCallLogAsRead(string inCallLogId);
    }
}
