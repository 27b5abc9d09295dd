/*
 * Forwards each contract call to an ILCWcf proxy supplied at construction, wrapping it in one of
 * three ConditionalRun overloads that log a start line, log and rethrow any exception, and log a
 * finish line. The wrapper methods pass their arguments through unchanged and return whatever the
 * proxy returns. The overload is chosen by each lambda's shape. A lambda returning Task<T> goes to
 * the async overload, which awaits the proxy's task. A lambda returning a plain value or a
 * non-generic Task goes to the synchronous Func overload. A statement lambda with no value goes to
 * the Action overload.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;

namespace LCService.Wcf.Contract
{
    /// <summary>
    /// Implements several contract interfaces with one set of members, so each method here serves
    /// whichever interface declares it.
    /// </summary>
    public class LCWcf_Client : ILCWcf, IContact, ISms, IPhoneCall
    {    
        /// <summary>
        /// Every member calls through this proxy; it is assigned only in the constructor and never
        /// replaced.
        /// </summary>
        private ILCWcf _proxy;

        /// <summary>
        /// Stores the proxy without checking it, so a null proxy surfaces on the first call as an
        /// exception, which ConditionalRun logs and rethrows.
        /// </summary>
        public LCWcf_Client(ILCWcf proxy) 
        {
            _proxy = proxy;
        }

        #region ILCWcf

        /// <summary>
        /// The lambda returns Task&lt;int&gt;, so overload resolution picks
        /// ConditionalRun&lt;int&gt;(Func&lt;Task&lt;int&gt;&gt;) over the more general
        /// Func&lt;TResult&gt; form. The finish log therefore waits for the proxy's task, and a
        /// faulted task is logged as an error.
        /// </summary>
        public Task<int> AnswerIncomingCall()
        {
            return ConditionalRun(() =>
            {
                return _proxy.AnswerIncomingCall();
            });
        }

        /// <summary>
        /// A body with no return value binds to the Action overload, so the proxy call runs
        /// synchronously inside the logging try block.
        /// </summary>
        public void CancelTransfer(string batchToken)
        {
            ConditionalRun(() =>
            {
                _proxy.CancelTransfer(batchToken);
            });
        }

        public Task<DlnaContactWrapperRT> CreateContact(DlnaContactRT Contact)
        {
            return ConditionalRun(() =>
            {
                return _proxy.CreateContact(Contact);
            });
        }

        public Task<int> CreateContactGroup(string GroupName)
        {
            return ConditionalRun(() =>
            {
                return _proxy.CreateContactGroup(GroupName);
            });
        }

        public Task<int> DeleteContact(string LookupKey)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteContact(LookupKey);
            });
        }

        public Task<int> DeleteContactGroup(long GroupId)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteContactGroup(GroupId);
            });
        }

        public Task<int> DeleteContacts(IList<string> IDs)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteContacts(IDs);
            });
        }

        public Task<int> DeleteConversation(long Id)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteConversation(Id);
            });
        }

        public Task<int> DeleteConversations(string[] Ids)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteConversations(Ids);
            });
        }

        public Task<int> DeleteMessage(long Id)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteMessage(Id);
            });
        }

        public Task<int> DeleteMessages(string[] Ids)
        {
            return ConditionalRun(() =>
            {
                return _proxy.DeleteMessages(Ids);
            });
        }

        public Task<int> deletePhoneCallLog(string id)
        {
            return ConditionalRun(() =>
            {
                return _proxy.deletePhoneCallLog(id);
            });
        }

        public Task<int> deletePhoneCallLogs(string[] ids)
        {
            return ConditionalRun(() =>
            {
                return _proxy.deletePhoneCallLogs(ids);
            });
        }

        /// <summary>
        /// Async overload with TResult = ConnectionStatus. The returned task is the wrapper's own
        /// task, which completes after the proxy's task does.
        /// </summary>
        public Task<ConnectionStatus> Disconnect()
        {
            return ConditionalRun(() =>
            {
                return _proxy.Disconnect();
            });
        }

        /// <summary>
        /// The proxy returns a plain array, so the Func&lt;TResult&gt; overload runs with TResult =
        /// BatchInfo[], and the start and finish lines bracket one synchronous call.
        /// </summary>
        public BatchInfo[] GetAllTransferStatus()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetAllTransferStatus();
            });
        }

        public ConnectionStatus GetConnectionStatus()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetConnectionStatus();
            });
        }

        public Task<IList<DlnaSMSConversationRT>> GetConversation(int inStartIndex, int inRequestCount)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetConversation(inStartIndex, inRequestCount);
            });
        }

        public Task<DlnaSMSConversationRT> GetConversationById(long Id)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetConversationById(Id);
            });
        }

        public FuntionStatus GetFunctionStatus()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetFunctionStatus();
            });
        }

        public MobileInfo GetLastPairedDeviceInfo()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetLastPairedDeviceInfo();
            });
        }

        public Task<IList<DlnaSMSMessageRT>> GetMessage(long ThreadId, int inStartIndex, int inRequestCount)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetMessage(ThreadId, inStartIndex, inRequestCount);
            });
        }

        public Task<IList<DlnaCallLogRT>> GetMissingPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetMissingPhoneCallLog(inStartIndex, inRequestCount);
            });
        }

        public PairStatus GetPairStatus()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetPairStatus();
            });
        }

        public Task<string> GetPairUri()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetPairUri();
            });
        }

        public VersionInfo GetPCVersion()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetPCVersion();
            });
        }

        /// <summary>
        /// Synchronous bool result via Func&lt;TResult&gt;. An exception from the proxy is logged
        /// and then propagates to the caller unchanged.
        /// </summary>
        public bool GetPermissionStatus(string userName)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetPermissionStatus(userName);
            });
        }

        public Task<IList<DlnaCallLogRT>> GetPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetPhoneCallLog(inStartIndex, inRequestCount);
            });
        }

        public Task<DlnaPhoneStateRT> GetPhoneState()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetPhoneState();
            });
        }

        /// <summary>
        /// The boxed setting value is returned exactly as the proxy gives it; any cast is left to
        /// the caller.
        /// </summary>
        public object GetSettingValue(SettingType type)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetSettingValue(type);
            });
        }

        public BatchInfo GetTransferStatus(string batchToken)
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetTransferStatus(batchToken);
            });
        }

        public Task<int> GetUnreadMessageCount()
        {
            return ConditionalRun(() =>
            {
                return _proxy.GetUnreadMessageCount();
            });
        }

        public Task<bool> HasDeleteContacts()
        {
            return ConditionalRun(() =>
            {
                return _proxy.HasDeleteContacts();
            });
        }


        public bool IsPathExists(string path)
        {
            return ConditionalRun(() =>
            {
                return _proxy.IsPathExists(path);
            });
        }

        public Task<int> MarkCallLogAsRead(string inCallLogId)
        {
            return ConditionalRun(() =>
            {
                return _proxy.MarkCallLogAsRead(inCallLogId);
            });
        }

        public Task<int> MarkConversationAsRead(long Id)
        {
            return ConditionalRun(() =>
            {
                return _proxy.MarkConversationAsRead(Id);
            });
        }

        /// <summary>
        /// Action overload: no result, logging brackets the synchronous call.
        /// </summary>
        public void OnFilesOpend(string files)
        {
            ConditionalRun(() =>
            {
                _proxy.OnFilesOpend(files);
            });
        }

        public Task<DlnaCallLogRT> RefreshPhoneCallLog(string callLogId)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RefreshPhoneCallLog(callLogId);
            });
        }

        public Task<int> RejectIncomingCall()
        {
            return ConditionalRun(() =>
            {
                return _proxy.RejectIncomingCall();
            });
        }

        public PairStatus RemovePair()
        {
            return ConditionalRun(() =>
            {
                return _proxy.RemovePair();
            });
        }

        public void RemoveTransferHistory(string[] tokens)
        {
            ConditionalRun(() =>
            {
                _proxy.RemoveTransferHistory(tokens);
            });
        }

        public Task<IList<DlnaAccountRT>> RetrieveAccounts(int inStartIndex, int inRequestCount)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RetrieveAccounts(inStartIndex, inRequestCount);
            });
        }

        public Task<DlnaContactRT> RetrieveContactByContactId(long ContactId)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RetrieveContactByContactId(ContactId);
            });
        }

        public Task<DlnaContactRT> RetrieveContactByLookupKey(string LookupKey)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RetrieveContactByLookupKey(LookupKey);
            });
        }

        public Task<DlnaContactRT> RetrieveContactByPhoneNumber(string No)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RetrieveContactByPhoneNumber(No);
            });
        }

        public Task<IList<DlnaContactGroupRT>> RetrieveContactGroups(int StartIndex, int RequestCount)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RetrieveContactGroups(StartIndex, RequestCount);
            });
        }

        public Task<IList<DlnaContactRT>> RetrieveContactsByGroup(long GroupId, int inStartIndex, int inRequestCount, bool ContactLoadDetails)
        {
            return ConditionalRun(() =>
            {
                return _proxy.RetrieveContactsByGroup(GroupId, inStartIndex, inRequestCount, ContactLoadDetails);
            });
        }

        /// <summary>
        /// Action overload; the clipboard item is handed to the proxy unchanged.
        /// </summary>
        public void SendMagicText(ClipboardItem item)
        {
            ConditionalRun(() =>
            {
                _proxy.SendMagicText(item);
            });
        }

        public Task<IList<DlnaSMSMessageRT>> SendMessage(string Address, string Body)
        {
            return ConditionalRun(() =>
            {
                return _proxy.SendMessage(Address, Body);
            });
        }

        /// <summary>
        /// Non-generic Task cannot fit Func&lt;Task&lt;TResult&gt;&gt;, so this binds to
        /// Func&lt;TResult&gt; with TResult = Task. The finish line is written as soon as the task
        /// object is returned. A fault that happens later is not logged here.
        /// </summary>
        public Task SendTypedSessionEvent(int type)
        {
            return ConditionalRun(() =>
            {
                return _proxy.SendTypedSessionEvent(type);
            });
        }

        /// <summary>
        /// The nullable flag, including null, is forwarded as is.
        /// </summary>
        public void SetClient(bool? available)
        {
            ConditionalRun(() =>
            {
                _proxy.SetClient(available);
            });
        }

        /// <summary>
        /// The value is passed as object, so its type must match what the proxy expects for the
        /// given SettingType.
        /// </summary>
        public void SetSettingValue(SettingType type, object value)
        {
            ConditionalRun(() =>
            {
                _proxy.SetSettingValue(type, value);
            });
        }

        public void SetUserSessionInfo(UserSessionInfo info)
        {
            ConditionalRun(() =>
            {
                _proxy.SetUserSessionInfo(info);
            });
        }

        /// <summary>
        /// Synchronous bool result through the Func&lt;TResult&gt; overload.
        /// </summary>
        public bool StartNewProcess(ProcessInfo pInfo)
        {
            return ConditionalRun(() =>
            {
                return _proxy.StartNewProcess(pInfo);
            });
        }

        public Task<int> StartPhoneCall(string PhoneNumber)
        {
            return ConditionalRun(() =>
            {
                return _proxy.StartPhoneCall(PhoneNumber);
            });
        }

        public Task<int> StopPhoneCall()
        {
            return ConditionalRun(() =>
            {
                return _proxy.StopPhoneCall();
            });
        }

#pragma warning disable 108
        public string Transfer(BatchInfo group)
#pragma warning restore 108
        {
            return ConditionalRun(() =>
            {
                return _proxy.Transfer(group);
            });
        }

        /// <summary>
        /// Async overload with TResult = ConnectionStatus, so the finish log waits for the resume
        /// attempt to complete.
        /// </summary>
        public Task<ConnectionStatus> TryResumeConnection()
        {
            return ConditionalRun(() =>
            {
                return _proxy.TryResumeConnection();
            });
        }

        public Task<int> UpdateContact(long ContactId, DlnaContactRT NewContact)
        {
            return ConditionalRun(() =>
            {
                return _proxy.UpdateContact(ContactId, NewContact);
            });
        }

        /// <summary>
        /// Async overload with TResult = string. The photo path is forwarded unchanged.
        /// </summary>
        public Task<string> UpdateContactAvatar(long ContactId, string PhotoPath)
        {
            return ConditionalRun(() =>
            {
                return _proxy.UpdateContactAvatar(ContactId, PhotoPath);
            });
        }

        public Task<int> UpdateContactGroup(long GroupId, string GroupName)
        {
            return ConditionalRun(() =>
            {
                return _proxy.UpdateContactGroup(GroupId, GroupName);
            });
        }

        #endregion

        #region Private

        /// <summary>
        /// Async overload. Because the method is async, an exception thrown while f builds its task
        /// is captured into the returned task, not raised at the call site. The finally block runs
        /// after the await, so the finish line follows completion.
        /// </summary>
        protected static async Task<TResult> ConditionalRun<TResult>(Func<Task<TResult>> f)
        {
            try
            {
                // Logs the name of the delegate's method, not the name of the wrapper that called
                // ConditionalRun.
                SimpleLogger.LogInfo($"{f.GetMethodInfo().Name}, start to invoke.");
                return await f();
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace, before rethrowing.
                SimpleLogger.LogError("ConditionalRun occur error: " + ex);
                // A bare rethrow keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                // The finally block runs on both paths, so a failed call logs an error line and
                // then a finish line.
                SimpleLogger.LogInfo($"{f.GetMethodInfo().Name}, finished to invoke.");
            }
        }

        /// <summary>
        /// Used by wrappers whose lambdas return nothing. The explicit return still passes through
        /// the finally block.
        /// </summary>
        protected static void ConditionalRun(Action f)
        {
            try
            {
                SimpleLogger.LogInfo($"{f.GetMethodInfo().Name}, start to invoke.");
                f();
                return;
            }
            catch (Exception ex)
            {
                SimpleLogger.LogError("ConditionalRun occur error: " + ex);
                throw;
            }
            finally
            {
                SimpleLogger.LogInfo($"{f.GetMethodInfo().Name}, finished to invoke.");
            }
        }

        /// <summary>
        /// Catches only exceptions raised while f runs; a returned task that faults later is
        /// outside this try block.
        /// </summary>
        protected static TResult ConditionalRun<TResult>(Func<TResult> f)
        {
            try
            {
                SimpleLogger.LogInfo($"{f.GetMethodInfo().Name}, start to invoke.");
                return f();
            }
            catch (Exception ex)
            {
                SimpleLogger.LogError("ConditionalRun occur error: " + ex);
                throw;
            }
            finally
            {
                SimpleLogger.LogInfo($"{f.GetMethodInfo().Name}, finished to invoke.");
            }
        }

    

        #endregion
    }
}
