using System;
using Windows.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;

namespace LCService.DataService
{
    /// <summary>
    /// Text message operations on the connected phone; single deletes take numeric IDs, batch
    /// deletes take string IDs.
    /// </summary>
    public interface IMobileSMSService
    {
        /// <summary>
        /// Returns a list of messages, since one send can yield more than one message.
        /// </summary>
        Task<IList<DlnaSMSMessageRT>> SendMessage(String Address, String Body);
        Task<int> DeleteMessage(long Id);
        Task<int> DeleteMessages(String[] Ids);
        Task<int> DeleteConversation(long Id);
        Task<int> DeleteConversations(String[] Ids);
        Task<int> MarkConversationAsRead(long Id);
        Task<int> GetUnreadMessageCount();
        Task<DlnaSMSConversationRT> GetConversationById(long Id);
        Task<IList<DlnaSMSConversationRT>> GetConversation(int inStartIndex, int inRequestCount);
        /// <summary>
        /// Pages the messages of one conversation thread.
        /// </summary>
        Task<IList<DlnaSMSMessageRT>> GetMessage(long ThreadId, int inStartIndex, int inRequestCount);
    }
}
