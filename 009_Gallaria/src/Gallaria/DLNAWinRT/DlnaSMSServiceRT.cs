/*
 * Exposes an SMS service hosted on a UPnP device as WinRT asynchronous operations that send, list,
 * count, mark and delete messages and conversations. Every operation creates a
 * TaskCompletionSource, starts the matching asynchronous action on the wrapped control-point
 * service, and returns the task as an IAsyncOperation. The action's callback later completes that
 * task, either with a DlnaUPnPInvokeException or with a result; string results are parsed by
 * DlnaTrueDroidParserRT. The constructor must run before any operation, and Dispose releases the
 * wrapped service.
 */
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using OpenSource.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Holds one device and the control-point SMS service built from it; all operations go through
    /// that single service instance until Dispose is called.
    /// </summary>
    class DlnaSMSServiceRT : IDlnaSMSServiceRT, IDisposable
    {
        /// <summary>
        /// The device this wrapper was created for; after construction it is only used to locate
        /// the SMS service.
        /// </summary>
        UPnPDevice MainDevice;
        /// <summary>
        /// Control-point proxy whose action methods take a tag (always passed as null here) and a
        /// completion callback.
        /// </summary>
        CpX_SM_SMSService SMSService;

        public DlnaSMSServiceRT(UPnPDevice Device)
        {
            MainDevice = Device;
            // Takes the first service the device reports under the SMS service name, so the
            // constructor expects the device to offer at least one such service.
            var metaDataService = MainDevice.GetServices(CpX_SM_SMSService.SERVICE_NAME)[0];
            SMSService = new CpX_SM_SMSService(metaDataService);
        }

        /// <summary>
        /// Releases the wrapped service; operations started afterwards go to a disposed proxy.
        /// </summary>
        public void Dispose()
        {
            SMSService.Dispose();
        }

        /// <summary>
        /// Sends a text to Address and completes with the message list that the device returns for
        /// the send, parsed from its Result string.
        /// </summary>
        public IAsyncOperation<IList<DlnaSMSMessageRT>> SendMessage(string Address, string Body)
        {
            // The task is completed from the action callback rather than from this method, so the
            // returned operation stays pending until the device answers or the call fails.
            var tcs = new TaskCompletionSource<IList<DlnaSMSMessageRT>>();
            try
            {
                // The callback receives the address and text back along with Result; only Result
                // and the exception are used.
                SMSService.SendMessage(Address, Body, null, (CpX_SM_SMSService sender, string _Address, string _TextMessage, string Result,
                    UPnPInvokeException e, object _Tag) =>
                {
                    // A non-null exception means the action failed, and the task is faulted
                    // instead of parsing Result.
                    if (e != null)
                    {
                        // When the device returned a UPnP error, its own error code and
                        // description are carried into the faulted task.
                        if (e.UPNP != null)
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            // Failures without a UPnP error part are reported with the fixed code
                            // 9000 and the exception's message, so callers see one exception type
                            // for both cases.
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                        return;
                    }

                    // Parsing runs inside the callback, so a parse error is caught here and faults
                    // the task instead of escaping into the UPnP callback.
                    try
                    {
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildMessages(Result));
                    }
                    catch (Exception ex)
                    {
                        // Only this parse path logs the exception before faulting; the other
                        // parsing callbacks fault the task without logging.
                        EventLogger.Log(ex);
                        tcs.TrySetException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches errors thrown while starting the action, before any callback runs;
                // TrySetException avoids a second exception if the task was already completed.
                tcs.TrySetException(ex);
            }
            // The returned operation wraps the same task, so awaiting it observes whichever
            // completion the callback or the catch made.
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Deletes one message by id and completes with 0 on success; the long id is cast to uint
        /// before it is sent.
        /// </summary>
        public IAsyncOperation<int> DeleteMessage(long Id)
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                SMSService.DeleteMessage((uint)Id, null, (CpX_SM_SMSService sender, UInt32 MessageId, String Result,
                    UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        // The action's Result string is not inspected; any non-exception
                        // completion counts as success.
                        tcs.SetResult(0);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Deletes several messages in one action by sending all ids as a single comma-separated
        /// string.
        /// </summary>
        public IAsyncOperation<int> DeleteMessages(string[] MessageIds)
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                // Builds the id list by hand: ["4","9","12"] becomes "4,9,12", a single id is sent
                // as is, and an empty array sends an empty string.
                string _MessageId = "";
                for (int i = 0; i < MessageIds.Length; i++)
                {
                    if (i == 0)
                    {
                        _MessageId = MessageIds[0];
                    }
                    else
                    {
                        _MessageId = _MessageId + "," + MessageIds[i];
                    }
                }

                // Sends one request for the whole list, so success or failure applies to the batch
                // as a whole.
                SMSService.DeleteMessages(_MessageId, null, (CpX_SM_SMSService sender, String MessageId, String Result,
                    UPnPInvokeException e, object _Tag) =>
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
                        return;
                    }

                    tcs.SetResult(0);
                });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Reports whether the device's service declares the batch DeleteMessages action, letting
        /// callers choose between DeleteMessages and repeated DeleteMessage calls.
        /// </summary>
        public bool HasDeleteMessages()
        {
            if (SMSService.HasAction_DeleteMessages)
                return true;
            else return false;
        }

        /// <summary>
        /// Deletes a whole conversation by its thread id, cast to uint, and completes with 0 when
        /// the action succeeds.
        /// </summary>
        public IAsyncOperation<int> DeleteConversation(long threadId)
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                SMSService.DeleteConversation((uint)threadId, null, (CpX_SM_SMSService sender, UInt32 MessageId, String Result,
                    UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        tcs.SetResult(0);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Batch form of DeleteConversation: thread ids are joined with commas in the same way as
        /// in DeleteMessages, for example ["2","7"] becomes "2,7".
        /// </summary>
        public IAsyncOperation<int> DeleteConversations(string[] threadIds)
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                // Stays empty when threadIds has no elements, and that empty string is still sent
                // to the device.
                string _Ids = "";
                for (int i = 0; i < threadIds.Length; i++)
                {
                    if (i == 0)
                    {
                        _Ids = threadIds[0];
                    }
                    else
                    {
                        _Ids = _Ids + "," + threadIds[i];
                    }
                }

                SMSService.DeleteConversations(_Ids, null, (CpX_SM_SMSService sender, String MessageId, String Result,
                    UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        tcs.SetResult(0);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// True only when the service declares the DeleteConversations action; callers can check it
        /// before using the batch delete.
        /// </summary>
        public bool HasDeleteConversations()
        {
            if (SMSService.HasAction_DeleteConversations)
                return true;
            else return false;
        }

        /// <summary>
        /// Marks every message in a thread as read; the thread id is cast to uint and the Result
        /// string is ignored, with 0 returned on success.
        /// </summary>
        public IAsyncOperation<int> MarkConversationAsRead(long threadId)
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                SMSService.MarkConversationAsRead((uint)threadId, null, (CpX_SM_SMSService sender, UInt32 MessageId, String Result,
                    UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        tcs.SetResult(0);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Asks the device for its unread message count and completes with that number.
        /// </summary>
        public IAsyncOperation<int> GetUnreadMessageCount()
        {
            var tcs = new TaskCompletionSource<int>();
            try
            {
                SMSService.GetUnreadMessageCount(null, (CpX_SM_SMSService sender, UInt32 Result,
                    UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        // The count arrives as UInt32 and is cast to int for the WinRT result
                        // type.
                        tcs.SetResult((int)Result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Fetches a single conversation by id and parses the returned string into one
        /// DlnaSMSConversationRT.
        /// </summary>
        public IAsyncOperation<DlnaSMSConversationRT> GetConversationById(long Id)
        {
            var tcs = new TaskCompletionSource<DlnaSMSConversationRT>();
            try
            {
                SMSService.GetConversationById((uint)Id, null, (CpX_SM_SMSService sender, uint _Id, string Result, UPnPInvokeException e, object _Tag) =>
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
                          return;
                      }

                      try
                      {
                          // A parse failure faults the task through the catch below, without being
                          // logged.
                          tcs.SetResult(DlnaTrueDroidParserRT.BuildConversation(Result));
                      }
                      catch (Exception ex)
                      {
                          tcs.TrySetException(ex);
                      }
                  });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Pages through conversations: inStartIndex and inRequestCount are cast to uint and sent
        /// as the starting index and the requested count.
        /// </summary>
        public IAsyncOperation<IList<DlnaSMSConversationRT>> GetConversation(int inStartIndex, int inRequestCount)
        {
            var tcs = new TaskCompletionSource<IList<DlnaSMSConversationRT>>();
            try
            {
                // The callback also receives NumberReturned and TotalMatches, but only Result is
                // parsed, so the caller gets the list without the total.
                SMSService.GetConversation((uint)inStartIndex, (uint)inRequestCount, null, (CpX_SM_SMSService sender, uint StartingIndex, uint RequestedCount, string Result,
                    uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        try
                        {
                            // BuildConversations turns the whole Result string into the list; its
                            // length is the number the parser produced, not TotalMatches.
                            tcs.SetResult(DlnaTrueDroidParserRT.BuildConversations(Result));
                        }
                        catch (Exception ex)
                        {
                            tcs.TrySetException(ex);
                        }
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Pages through the messages of one thread; ThreadId, the start index and the count are
        /// all cast to uint for the request.
        /// </summary>
        public IAsyncOperation<IList<DlnaSMSMessageRT>> GetMessage(long ThreadId, int inStartIndex, int inRequestCount)
        {
            var tcs = new TaskCompletionSource<IList<DlnaSMSMessageRT>>();
            try
            {
                // As in GetConversation, the paging counts echoed back in the callback are ignored
                // and only Result is used.
                SMSService.GetMessage((uint)ThreadId, (uint)inStartIndex, (uint)inRequestCount, null, (CpX_SM_SMSService sender, uint _ThreadId, uint StartingIndex, uint RequestedCount, string Result,
                    uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag) =>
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
                            return;
                        }

                        try
                        {
                            // Uses the same parser as SendMessage, so both calls yield
                            // DlnaSMSMessageRT lists in the same shape.
                            tcs.SetResult(DlnaTrueDroidParserRT.BuildMessages(Result));
                        }
                        catch (Exception ex)
                        {
                            tcs.TrySetException(ex);
                        }
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

    }
}
