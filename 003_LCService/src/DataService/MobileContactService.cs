/*
 * Exposes the contact store of the currently selected device as a WCF service. Each contact and
 * group operation wraps a ContactService call in a lambda and passes it to the inherited
 * ConditionalRun, which checks for an open session, awaits the device call and turns failures into
 * web faults. The device is read from DlnaEngine.SelectedDevice inside each lambda, so every call
 * uses whichever device is selected at that moment. GetService lazily builds one shared instance
 * under a lock. ConditionRun and GetServiceEngine do not throw when nothing is connected: they
 * mark the current HTTP response 404 and return null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using System.Linq;
using System.ServiceModel.Web;
using System.Net;
using System.IO;
using System.ServiceModel;
using LCService.Wcf.Contract;

using CoreLib;



namespace LCService.DataService
{
    /// <summary>
    /// WCF creates one instance per client session; Reentrant lets that instance accept another
    /// call while it waits on an outgoing one.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
      ConcurrencyMode = ConcurrencyMode.Reentrant,
      IncludeExceptionDetailInFaults = true)]   
    internal class MobileContactService : ServiceBase, IMobileContactService
    {
        bool _serviceStarted = false;
        /// <summary>
        /// Set only by the constructor that takes an engine; the instance GetService builds leaves
        /// it null, and StopService clears it.
        /// </summary>
        IDlnaDeviceRT _engine;

        private static IMobileContactService _service;
        private static object _syncRoot = new object();
        /*
        Since a singleton object could be accessed by operating system concurrently,
        it needs an object as a synchronization root.
        */

        private MobileContactService(DlnaEngine engine)
        {
            _engine = engine.GetCurrentDlnaDMSDevice();
        }

        private MobileContactService()
        { }

        public static IMobileContactService GetService()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops a thread that waited on the lock from building a second
            // instance.
            if (_service == null)
            {
                lock (_syncRoot)
                {
                    if (_service == null)
                    {
                        // Construction runs the ServiceBase constructor, which subscribes the
                        // session-event handler if no service has done so yet.
                        _service = new MobileContactService();
                    }
                }
            }

            return _service;
        }



        public static IDlnaContactServiceRT GetServiceEngine()
        {
            // A null DMS device means nothing is connected, so the caller gets null and the
            // response carries 404 with a status text.
            if (CoreLib.DlnaEngine.SelectedDevice.GetCurrentDlnaDMSDevice() == null)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotFound;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = "Connected status needed.";
                return null;
            }

            return CoreLib.DlnaEngine.SelectedDevice.ContactService;
        }



        public void StopService()
        {
           // Detaches the handler that ServiceBase attached, so session events stop being pushed
           // to the notification channel.
           CoreLib.DlnaEngine.SelectedDevice.OnSessionEvent -= Engine_OnSessionEvent;
           _engine = null;
        }



        #region Contact related functions

        /// <summary>
        /// Same device check as GetServiceEngine, but the operation arrives already created rather
        /// than deferred in a lambda as with ConditionalRun.
        /// </summary>
        public static Task<TResult> ConditionRun<TResult>(Windows.Foundation.IAsyncOperation<TResult> asyncOp)
        {
            if (CoreLib.DlnaEngine.SelectedDevice.GetCurrentDlnaDMSDevice() == null)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotFound;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = "Connected status needed.";
                return null;
            }

            return asyncOp.AsTask();
        }


        public async Task<IList<DlnaContactGroupRT>> RetrieveContactGroups(int StartIndex, int RequestCount)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetContactGroup(StartIndex, RequestCount));
        }



        public async Task<DlnaContactWrapperRT> CreateContact(DlnaContactRT Contact)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.AddContact(Contact));
        }



        public async Task<DlnaContactRT> RetrieveContactByContactId(long ContactId)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetContactByContactId(ContactId));
        }



        public async Task<DlnaContactRT> RetrieveContactByLookupKey(string LookupKey)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetContactByLookupKey(LookupKey));
        }



        public async Task<DlnaContactRT> RetrieveContactByPhoneNumber(string No)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetContactByPhoneNumber(No));
        }



        public async Task<IList<DlnaContactRT>> RetrieveContactsByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetContactByGroup(GroupId, inStartIndex, inRequestCount, ContactLoadDetails));
        }



        public async Task<IList<DlnaAccountRT>> RetrieveAccounts(int inStartIndex, int inRequestCount)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetAllAccount(inStartIndex, inRequestCount));
        }



        public async Task<int> UpdateContact(long ContactId, DlnaContactRT NewContact)
        {
            // Two device round trips: the stored contact is fetched first because the device's
            // UpdateContact takes both old and new versions, and if the fetch faults the update is
            // never sent.
            var oldContact = await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.GetContactByContactId(ContactId));

            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.UpdateContact(oldContact, NewContact));
        }



        public async Task<string> UpdateContactAvatar(long ContactId, string PhotoPath)
        {
            byte[] data;
            try
            {
                data = System.IO.File.ReadAllBytes(PhotoPath);
            }
            catch (Exception e)
            {
                // A failed read is logged and answered with null, without a device call or a web
                // fault, unlike device errors, which become faults.
                SimpleLogger.LogError("Error while read photo data: " + e);
                return null;
            }

            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.SetContactAvatarData(ContactId, data));
        }



        public async Task<int> CreateContactGroup(string GroupName)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.AddGroup(GroupName));
        }



        public async Task<int> UpdateContactGroup(long GroupId, string GroupName)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.UpdateGroup(GroupId, GroupName));
        }



        public async Task<int> DeleteContactGroup(long GroupId)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.DeleteGroup(GroupId));
        }



        public async Task<int> DeleteContact(string LookupKey)
        {
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.DeleteContact(LookupKey));
        }



        public async Task<int> DeleteContacts(IList<string> IDs)
        {
            // ToArray runs inside the lambda, so it happens after the session check, and a null
            // list surfaces as an Unknown fault from ConditionalRun's general catch.
            return await ConditionalRun(() => CoreLib.DlnaEngine.SelectedDevice.ContactService.DeleteContacts(IDs.ToArray()));
        }



        public async Task<bool> HasDeleteContacts()
        {
            // HasDeleteContacts answers synchronously; Task.FromResult plus AsAsyncOperation gives
            // its value the shape ConditionalRun expects, so the call still gets the session
            // check, logging and fault mapping.
            return await ConditionalRun(() => Task.FromResult(CoreLib.DlnaEngine.SelectedDevice.ContactService.HasDeleteContacts()).AsAsyncOperation());
        }
        #endregion
    }
}
