/*
 * Exposes the phone-call operations of the currently selected DLNA device through
 * IMobilePhoneCallService. Every member builds a lambda that calls the matching method on
 * DlnaEngine.SelectedDevice.PhoneCallService, hands it to ConditionalRun inherited from
 * ServiceBase, and awaits what ConditionalRun returns. A single shared instance is created by the
 * static constructor and published as Default.
 */
using CoreLib;
using LCService.WcfService;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LCService.DataService
{
    public class MobilePhoneCallService : ServiceBase, IMobilePhoneCallService
    {
        /// <summary>
        /// Implemented explicitly, so these members are reached through an IMobilePhoneCallService
        /// reference such as Default. Because the device lookup sits inside the lambda,
        /// SelectedDevice is read only when ConditionalRun invokes it, not when this method is
        /// entered.
        /// </summary>
        async Task<int> IMobilePhoneCallService.StartPhoneCall(string PhoneNumber)
        {
            return await ConditionalRun(() => 
                DlnaEngine.SelectedDevice.PhoneCallService.StartPhoneCall(PhoneNumber));
        }

        async Task<int> IMobilePhoneCallService.deletePhoneCallLog(string id)
        {
            return await ConditionalRun(() =>
                DlnaEngine.SelectedDevice.PhoneCallService.deletePhoneCallLog(id));
        }

        async Task<int> IMobilePhoneCallService.deletePhoneCallLogs(string[] ids)
        {
            return await ConditionalRun(() =>
                DlnaEngine.SelectedDevice.PhoneCallService.deletePhoneCallLogs(ids));
        }

        async Task<int> IMobilePhoneCallService.StopPhoneCall()
        {
            return await ConditionalRun(() =>
                DlnaEngine.SelectedDevice.PhoneCallService.StopPhoneCall());
        }

        async Task<int> IMobilePhoneCallService.AnswerIncomingCall()
        {
            return await ConditionalRun(() =>
                DlnaEngine.SelectedDevice.PhoneCallService.AnswerIncomingCall());
        }

        async Task<int> IMobilePhoneCallService.RejectIncomingCall()
        {
            return await ConditionalRun(() =>
                DlnaEngine.SelectedDevice.PhoneCallService.RejectIncomingCall());
        }

        async Task<DlnaPhoneStateRT> IMobilePhoneCallService.GetPhoneState()
        {
            return await ConditionalRun(() =>DlnaEngine.SelectedDevice.PhoneCallService.GetPhoneState());
        }

        /// <summary>
        /// inStartIndex and inRequestCount go to the device unchanged; no range check is made here.
        /// </summary>
        async Task<IList<DlnaCallLogRT>> IMobilePhoneCallService.GetPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            return await ConditionalRun(() => 
                DlnaEngine.SelectedDevice.PhoneCallService.GetPhoneCallLog(inStartIndex, inRequestCount));
        }

        async Task<IList<DlnaCallLogRT>> IMobilePhoneCallService.GetMissingPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            return await ConditionalRun(() =>
                DlnaEngine.SelectedDevice.PhoneCallService.GetMissingPhoneCallLog(inStartIndex, inRequestCount));
        }

        async Task<DlnaCallLogRT> IMobilePhoneCallService.RefreshPhoneCallLog(string callLogId)
        {
            return await ConditionalRun(() =>
               DlnaEngine.SelectedDevice.PhoneCallService.RefreshPhoneCallLog(callLogId));
        }

        async Task<int> IMobilePhoneCallService.MarkCallLogAsRead(string inCallLogId)
        {
            return await ConditionalRun(() =>
               DlnaEngine.SelectedDevice.PhoneCallService.MarkCallLogAsRead(inCallLogId));
        }

        /// <summary>
        /// Typed as the interface, so callers can use the explicitly implemented members without a
        /// cast.
        /// </summary>
        public static IMobilePhoneCallService Default;
        /// <summary>
        /// A static constructor runs once before the type is first used, so Default is set before
        /// any caller can read it.
        /// </summary>
        static MobilePhoneCallService()
        {
            Default = new MobilePhoneCallService();
        }
    }
}
