using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// Contact and group operations forwarded to the connected phone; counts and IDs belong to the
    /// phone's contact store.
    /// </summary>
    [ServiceContract]
    public interface IContact
    {
        /// <summary>
        /// With the default bare body style, the single argument is the whole JSON request body.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> CreateContactGroup(String GroupName);
        /// <summary>
        /// Paged: StartIndex is the first item, RequestCount how many to return.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaContactGroupRT>> RetrieveContactGroups(int StartIndex, int RequestCount);
        /// <summary>
        /// WCF web operations with more than one body parameter must use WrappedRequest. The
        /// arguments then travel as members of one JSON object named after the parameters, so
        /// renaming a parameter changes the wire format.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> UpdateContactGroup(long GroupId, String GroupName);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteContactGroup(long GroupId);
        /// <summary>
        /// A bare single argument: the contact object is the request body itself.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaContactWrapperRT> CreateContact(DlnaContactRT Contact);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaContactRT> RetrieveContactByContactId(long ContactId);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaContactRT> RetrieveContactByLookupKey(String LookupKey);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<DlnaContactRT> RetrieveContactByPhoneNumber(String No);
        /// <summary>
        /// ContactLoadDetails chooses whether full contact details are loaded for each group
        /// member.
        /// </summary>
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaContactRT>> RetrieveContactsByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails);
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<IList<DlnaAccountRT>> RetrieveAccounts(int inStartIndex, int inRequestCount);
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> UpdateContact(long ContactId, DlnaContactRT NewContact);
        [OperationContract, WebInvoke(BodyStyle = WebMessageBodyStyle.WrappedRequest, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<String> UpdateContactAvatar(long ContactId, String PhotoPath);
        /// <summary>
        /// Deletes by lookup key, whereas update and retrieve take the numeric contact ID.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteContact(String LookupKey);
        /// <summary>
        /// The IDs are strings here, while update and retrieve take long contact IDs.
        /// </summary>
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<int> DeleteContacts(IList<String> IDs);
        [OperationContract, WebInvoke(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Task<bool> HasDeleteContacts();
    }
}
