/*
 * Wraps a device's contact UPnP service as WinRT async operations. Each public method starts one
 * action on ContactService and returns a task that the action's callback completes. Callback
 * errors become DlnaUPnPInvokeException, with the UPnP error code and description when present and
 * 9000 otherwise; anything thrown before the callback runs faults the task through an outer catch.
 * Contacts are sent as strings from DlnaTrueDroidParserRT.GenerateContact, and replies are read
 * back through its Build methods. Most group and delete actions ignore the reply text and resolve
 * with 0.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using Windows.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;

using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using OpenSource.Utilities;
namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// The constructor binds the service proxy, and Dispose releases it.
    /// </summary>
    internal class DlnaContactServiceRT : IDlnaContactServiceRT, IDisposable
    {
        /// <summary>
        /// Generated control-point proxy that every action goes through; it is created once in the
        /// constructor.
        /// </summary>
        CpX_SM_ContactService ContactService;

        /// <summary>
        /// Only the constructor reads this, to look up the contact service.
        /// </summary>
        UPnPDevice MainDevice;

        public DlnaContactServiceRT(UPnPDevice device)
        {
            MainDevice = device;

            // Only the first service matching SERVICE_NAME is used, so construction assumes the
            // device exposes at least one.
            UPnPService[] services = MainDevice.GetServices(CpX_SM_ContactService.SERVICE_NAME);
            UPnPService UPnPContactService = services[0];

            ContactService = new CpX_SM_ContactService(UPnPContactService);
        }

       public void Dispose()
        {
            // There is no null check because the constructor always assigns the field before an
            // instance exists.
            ContactService.Dispose();
        }

       public IAsyncOperation<int> AddGroup(string GroupName)
       {
           // The TaskCompletionSource turns the proxy's callback into a task: the callback
           // completes it, and AsAsyncOperation at the end exposes it as a WinRT operation.
           var tcs = new TaskCompletionSource<int>();
           try
           {
               // The null is the tag handed back as _Tag, which is unused; the task stays pending
               // until the proxy invokes this callback.
               ContactService.AddGroup(GroupName, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, string _GroupName, string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       // e.UPNP carries the device's error code and description; when it is
                       // absent, only the exception message survives, under code 9000.
                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       // The Result string is not inspected, and success is reported as 0.
                       tcs.SetResult(0);
                   }
               });
           }
           catch (Exception e)
           {
               // This catch covers throws while starting the action. TrySetException returns false
               // instead of throwing if the callback already completed the task, which
               // SetException would not do.
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<int> DeleteGroup(long GroupId)
       {
           var tcs = new TaskCompletionSource<int>();
           try
           {
               // The long id is narrowed to uint in the default unchecked context, so -1 becomes
               // 4294967295 and 4294967296 becomes 0.
               ContactService.DeleteGroup((uint)GroupId, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender,uint _GroupId,  string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException( new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       tcs.SetResult(0);
                   }
               });
           }
           catch (Exception e)
           {
               // As in AddGroup, TrySetException keeps this catch from throwing if the task is
               // already complete.
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<int> UpdateGroup(long GroupId, string GroupName)
       {
           var tcs = new TaskCompletionSource<int>();
           try
           {
               // GroupId is narrowed to uint as in DeleteGroup; the new name is sent as given and
               // the reply is ignored.
               ContactService.UpdateGroup((uint)GroupId, GroupName, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, uint _GroupId, string _GroupName,  string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException( new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       tcs.SetResult(0);
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<IList<DlnaContactGroupRT>> GetContactGroup(int inStartIndex, int inRequestCount)
       {
          var tcs = new TaskCompletionSource<IList<DlnaContactGroupRT>>();
           try
           {
               // Paging values are passed through as uint, so a negative start or count wraps,
               // e.g. -1 becomes 4294967295. NumberReturned and TotalMatches are dropped, so
               // callers only see the parsed list and cannot read the total from it.
               ContactService.GetContactGroup((uint)inStartIndex, (uint) inRequestCount, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender ,uint _inStartIndex, uint _inRequestCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       // Parsing has its own try because the outer catch only covers the call that
                       // starts the action; a parse error raised later inside the callback has to
                       // fault the task here.
                       try
                       {
                           tcs.SetResult(DlnaTrueDroidParserRT.BuildContactGroups(Result));
                       }
                       catch (Exception ex)
                       {
                           tcs.TrySetException(ex);
                       }
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }


       public IAsyncOperation<DlnaContactWrapperRT> AddContact(DlnaContactRT Contact)
       {
           var tcs = new TaskCompletionSource<DlnaContactWrapperRT>();
           try
           {
               // Serialization runs inside the try before the invoke, so a GenerateContact failure
               // faults the task through the outer catch and nothing is sent.
               string GeneratedContact = DlnaTrueDroidParserRT.GenerateContact(Contact);

               // Position from the reply is handed to the caller with the parsed contact;
               // NumberReturned and TotalMatches are ignored.
               ContactService.AddContact(GeneratedContact, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, string __Contact, string Result, uint NumberReturned, uint TotalMatches, uint Position, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       // Unlike the other read methods, a parse failure here does not fault the
                       // task.
                       try
                       {
                           DlnaContactWrapperRT wrapper = new DlnaContactWrapperRT();
                           wrapper.contact = DlnaTrueDroidParserRT.BuildContact(Result);
                           wrapper.position = Position;
                           tcs.SetResult(wrapper);
                       }
                       catch (Exception ex)
                       {
                           // The error is logged and the task resolves with a wrapper holding
                           // default fields, so callers cannot tell this case from success by the
                           // task state alone.
                           EventLogger.Log(ex);
                           tcs.SetResult(new DlnaContactWrapperRT());
                       }
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<int> DeleteContact(string LookupKey)
       {
           var tcs = new TaskCompletionSource<int>();
           try
           {
               // The lookup key is sent as given; the reply text is ignored and success resolves
               // with 0.
               ContactService.DeleteContact(LookupKey, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender,string _LookupKey,  string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       tcs.SetResult(0);
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       /// <summary>
       /// Exposes the proxy's flag for the optional DeleteContacts action so callers can test it
       /// without invoking anything.
       /// </summary>
       public bool HasDeleteContacts()
       {
           return ContactService.HasAction_DeleteContacts;
       }

       public IAsyncOperation<int> DeleteContacts(string[] IDs)
       {
           var tcs = new TaskCompletionSource<int>();
           try
           {
               // When the device lacks the action, the task faults with the invalid-action code.
               // Callers are expected to check HasDeleteContacts first.
               if (ContactService.HasAction_DeleteContacts)
               {
                   // Joins the ids with commas and no spaces, e.g. {"7","12","30"} gives
                   // "7,12,30". A single id is sent alone, an empty array sends an empty string,
                   // and a null array throws on IDs.Length and faults the task through the outer
                   // catch.
                   string id_list = "";
                   for (int i = 0; i < IDs.Length; i++)
                   {
                       if(i==0)
                           id_list = IDs[0];
                       else
                           id_list = id_list + "," + IDs[i];
                   }
                   

                   // The whole batch is one action, so the task reports a single success or a
                   // single error for all ids together.
                   ContactService.DeleteContacts(id_list, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, string _LookupKey, string Result, UPnPInvokeException e, object _Tag)
                       {
                           if (e != null)
                           {

                               if (e.UPNP != null)
                               {
                                   tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                               }
                               else
                               {
                                   tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                               }
                           }
                           else
                           {
                               tcs.SetResult(0);
                           }
                       });
               
               
               }
               else
               {
                   tcs.SetException(new DlnaUPnPInvokeException(DlnaUPnPInvokeException.DLNA_UPNP_INVOKE_ACTION_NOT_SUPPORT, "Invalid Action"));
               }
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }


       public IAsyncOperation<int> UpdateContact(DlnaContactRT OldContact, DlnaContactRT NewContact)
       {
           var tcs = new TaskCompletionSource<int>();
           try
           {
               // Both versions are serialized before the invoke, so a failure generating either
               // one faults the task before any request is sent.
               string GeneratedOldContact = DlnaTrueDroidParserRT.GenerateContact(OldContact);
               string GeneratedNewContact = DlnaTrueDroidParserRT.GenerateContact(NewContact);
               ContactService.UpdateContact(GeneratedOldContact, GeneratedNewContact, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, string __OldContact, string __NewContact, int Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000,e.Message));
                       }
                   }
                   else
                   {
                       // Unlike the other write methods, the device's integer Result is passed
                       // through instead of 0.
                       tcs.SetResult(Result);
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<string> SetContactAvatarData(long ContactId, byte[] PhotoData)
       {
           var tcs = new TaskCompletionSource<string>();
           try
           {
               // The photo bytes go to the proxy unchanged, with the id narrowed to uint as in
               // DeleteGroup; the device's Result string is returned as is.
               ContactService.SetContactAvatarData((uint)ContactId, PhotoData, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, uint _ContactId , byte[] _PhotoData, string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {
                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException( new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       tcs.SetResult(Result);
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<DlnaContactRT> GetContactByContactId(long ContactId)
       {
           var tcs = new TaskCompletionSource<DlnaContactRT>();
           try
           {
               ContactService.GetContactByContactId((uint)ContactId, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, uint _ContactId,  string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException( new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       try
                       {
                           // Errors from BuildContact fault the task here; AddContact is the only
                           // method that logs and swallows them.
                           tcs.SetResult(DlnaTrueDroidParserRT.BuildContact(Result));
                       }
                       catch (Exception ex)
                       {
                           tcs.TrySetException(ex);
                       }
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<DlnaContactRT> GetContactByLookupKey(string LookupKey)
       {
           var tcs = new TaskCompletionSource<DlnaContactRT>();
           try
           {
               ContactService.GetContactByLookupKey(LookupKey, null
                   , delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender,string _LookupKey,  string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       try
                       {
                           tcs.SetResult(DlnaTrueDroidParserRT.BuildContact(Result));
                       }
                       catch (Exception ex)
                       {
                           tcs.TrySetException(ex);
                       }
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<DlnaContactRT> GetContactByPhoneNumber(string Address)
       {
           var tcs = new TaskCompletionSource<DlnaContactRT>();
           try
           {
               // Address is sent exactly as received, with no formatting applied first.
               ContactService.GetContactByPhoneNumber(Address, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, string _Address , string Result, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       try
                       {
                           tcs.SetResult(DlnaTrueDroidParserRT.BuildContact(Result));
                       }
                       catch (Exception ex)
                       {
                           tcs.TrySetException(ex);
                       }
                   }

               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

       public IAsyncOperation<IList<DlnaContactRT>> GetContactByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails)
       {
           var tcs = new TaskCompletionSource<IList<DlnaContactRT>>();
           try
           {
               // The bool is encoded as 1 or 0 for the action's int argument; GroupId and the
               // paging values are narrowed to uint like the other ids.
               ContactService.GetContactByGroup((uint)GroupId, (uint)inStartIndex, (uint)inRequestCount,ContactLoadDetails?1:0, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, uint _GroupId,uint _inStartIndex, uint _inRequestCount, int _ContactLoadDetails,  string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       try
                       {
                           // BuildContacts parses the whole page, and the paging counters in the
                           // reply are dropped.
                           tcs.SetResult(DlnaTrueDroidParserRT.BuildContacts(Result));
                       }
                       catch (Exception ex)
                       {
                           tcs.TrySetException(ex);
                       }
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }
      
       public IAsyncOperation<IList<DlnaAccountRT>> GetAllAccount(int inStartIndex, int inRequestCount)
       {
           var tcs = new TaskCompletionSource<IList<DlnaAccountRT>>();
           try
           {
               // The public name differs from the action it calls, GetContactAccount, which uses
               // the same uint paging and drops the same counters as GetContactGroup.
               ContactService.GetContactAccount((uint)inStartIndex, (uint)inRequestCount, null, delegate(OpenSource.UPnP.AV.CpX_SM_ContactService sender, uint _inStartIndex, uint _inRequestCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag)
               {
                   if (e != null)
                   {

                       if (e.UPNP != null)
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                       }
                       else
                       {
                           tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                       }
                   }
                   else
                   {
                       try
                       {
                           tcs.SetResult(DlnaTrueDroidParserRT.BuildAccount(Result));
                       }
                       catch (Exception ex)
                       {
                           tcs.TrySetException(ex);
                       }
                   }
               });
           }
           catch (Exception e)
           {
               tcs.TrySetException(e);
           }

           return tcs.Task.AsAsyncOperation();
       }

    }
}
