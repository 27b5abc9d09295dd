using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Gallaria.DLNAWinRT;

namespace LCService.DataService
{
    /// <summary>
    /// Contact and group operations forwarded to the connected phone; counts and IDs belong to the
    /// phone's contact store.
    /// </summary>
    public interface IMobileContactService
    {
        Task<int> CreateContactGroup(String GroupName);
        /// <summary>
        /// Paged: StartIndex is the first item, RequestCount how many to return.
        /// </summary>
        Task<IList<DlnaContactGroupRT>> RetrieveContactGroups(int StartIndex, int RequestCount);
        Task<int> UpdateContactGroup(long GroupId, String GroupName);
        Task<int> DeleteContactGroup(long GroupId);
        Task<DlnaContactWrapperRT> CreateContact(DlnaContactRT Contact);
        Task<DlnaContactRT> RetrieveContactByContactId(long ContactId);
        Task<DlnaContactRT> RetrieveContactByLookupKey(String LookupKey);
        Task<DlnaContactRT> RetrieveContactByPhoneNumber(String No);
        /// <summary>
        /// ContactLoadDetails chooses whether full contact details are loaded for each group
        /// member.
        /// </summary>
        Task<IList<DlnaContactRT>> RetrieveContactsByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails);
        Task<IList<DlnaAccountRT>> RetrieveAccounts(int inStartIndex, int inRequestCount);
        Task<int> UpdateContact(long ContactId, DlnaContactRT NewContact);
        Task<String> UpdateContactAvatar(long ContactId, String PhotoPath);
        /// <summary>
        /// Deletes by lookup key, whereas update and retrieve take the numeric contact ID.
        /// </summary>
        Task<int> DeleteContact(String LookupKey);
        Task<int> DeleteContacts(IList<String> IDs);
        Task<bool> HasDeleteContacts();
    }
}
