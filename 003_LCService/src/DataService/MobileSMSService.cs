/*
 * Exposes the selected device's SMS operations as a WCF service. Each method forwards to
 * DlnaEngine.SelectedDevice.SMSService inside a lambda passed to the inherited ConditionalRun,
 * which checks the session, awaits the device call and maps errors to web faults. A static Default
 * instance is created when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using System.ServiceModel.Web;
using System.ServiceModel;

using LCService.Wcf.Contract;
using CoreLib;


namespace LCService.DataService
{
    public class MobileSMSService : ServiceBase, IMobileSMSService
    {
        /// <summary>
        /// Created by the static constructor, which also runs the ServiceBase constructor and so
        /// the session-event subscription; the public setter lets other code replace it.
        /// </summary>
        public static IMobileSMSService Default { get; set; }

        static MobileSMSService()
        {
            Default = new MobileSMSService();
        }

		/// <summary>
		/// Explicit interface implementations: these methods can be reached only through an
		/// IMobileSMSService reference such as Default.
		/// </summary>
		async Task<IList<DlnaSMSMessageRT>> IMobileSMSService.SendMessage(string Address, string Body)
		{
		    return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.SendMessage(Address, Body));
		}

		async Task<int> IMobileSMSService.DeleteMessage(long Id)
		{
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.DeleteMessage(Id));
        }

		async Task<int> IMobileSMSService.DeleteMessages(string[] Ids)
		{
            // The id array goes to the device as given; empty or null arrays are not checked here.
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.DeleteMessages(Ids));
        }


        async Task<int> IMobileSMSService.DeleteConversation(long Id)
		{
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.DeleteConversation(Id));
        }

        async Task<int> IMobileSMSService.DeleteConversations(string[] Ids)
		{
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.DeleteConversations(Ids));
        }

		async Task<int> IMobileSMSService.MarkConversationAsRead(long Id)
		{
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.MarkConversationAsRead(Id));
        }

		async Task<int> IMobileSMSService.GetUnreadMessageCount()
		{
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.GetUnreadMessageCount());
        }

		async Task<DlnaSMSConversationRT> IMobileSMSService.GetConversationById(long Id)
		{
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.GetConversationById(Id));
        }

        async Task<IList<DlnaSMSConversationRT>> IMobileSMSService.GetConversation(int inStartIndex, int inRequestCount)
        {
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.GetConversation(inStartIndex, inRequestCount));
        }

        async Task<IList<DlnaSMSMessageRT>> IMobileSMSService.GetMessage(long ThreadId, int inStartIndex, int inRequestCount)
        {
            return await ConditionalRun(() => DlnaEngine.SelectedDevice.SMSService.GetMessage(ThreadId, inStartIndex, inRequestCount));
        }
    }
}
