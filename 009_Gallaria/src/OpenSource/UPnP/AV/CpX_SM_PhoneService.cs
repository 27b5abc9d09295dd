using System;
using OpenSource.UPnP;
using System.Collections;
using System.Collections.Generic;
using OpenSource.Utilities;

/// <summary>
/// <para>X_SM_PhoneService (1) - urn:schemas-upnp-org:service:X_SM_PhoneService:1</para>
/// </summary>
namespace OpenSource.UPnP.AV
{
	public class CpX_SM_PhoneService
	{
		/// <summary>
		/// Only the service type prefix, without a version number. It is a public static field, so
		/// any code can reassign it.
		/// </summary>
		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_PhoneService:";
		/// <summary>
		/// The wrapped service. Every action call and state-variable read goes through it, and the
		/// constructor does not check it for null.
		/// </summary>
		internal UPnPService _S;
		public UPnPService GetUPnPService()
		{
			return(_S);
		}
		public double VERSION
		{
			get
			{
				// Parses the service's version string with Double.Parse under the current culture.
				// A version text that is not a plain number throws here rather than returning a
				// default.
				return(Double.Parse(_S.Version));
			}
		}

		/// <summary>
		/// <para>[value] Returns a string.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_AnswerIncomingCall(CpX_SM_PhoneService sender, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_AnswerIncomingCall OnResult_AnswerIncomingCall
        {
            add
            {
                OnResult_AnswerIncomingCall_Event.Register(value);
            }
            remove
            {
                OnResult_AnswerIncomingCall_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired with the result of an asynchronous AnswerIncomingCall only when that call was made
        /// without its own callback.
        /// </summary>
        private WeakEvent OnResult_AnswerIncomingCall_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] Indicates the identity of the call to be deleted.</para>
		/// <para>[out] Contains the actual ID of the call log entry that was deleted. It could have been merged with another similar call log entry.</para>
		/// <para>See <see cref="A_ARG_TYPE_CallLogId"/></para>
		/// <para>[out] An empty value is returned.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_DeleteCallLog(CpX_SM_PhoneService sender, string CallLogId, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_DeleteCallLog OnResult_DeleteCallLog
        {
            add
            {
                OnResult_DeleteCallLog_Event.Register(value);
            }
            remove
            {
                OnResult_DeleteCallLog_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous DeleteCallLog calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_DeleteCallLog_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] Indicates identities of the calls to be deleted.</para>
		/// <para>[out] Contains the actual IDs of the call log entries that were deleted. The entries could have been merged with another similar call log entries.</para>
		/// <para>See <see cref="A_ARG_TYPE_CallLogId"/></para>
		/// <para>[out] An empty value is returned.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_DeleteCallLogs(CpX_SM_PhoneService sender, string CallLogId, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_DeleteCallLogs OnResult_DeleteCallLogs
        {
            add
            {
                OnResult_DeleteCallLogs_Event.Register(value);
            }
            remove
            {
                OnResult_DeleteCallLogs_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous DeleteCallLogs calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_DeleteCallLogs_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] indicates the first index in the sorted list of phone call log entries to be returned. The default being within the index range (that is, 0).</para>
		/// <para>See <see cref="A_ARG_TYPE_Index"/></para>
		/// <para>[in] Indicates the number of entries that must be returned. Actual number of entries returned depends upon availability.</para>
		/// <para>See <see cref="A_ARG_TYPE_Count"/></para>
		/// <para>[out] A string that returns XML by using the SMP_PhoneCallLog structure.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// <para>[out] Indicates the expected number of entries that the <c>phoneCallLogXML</c> contains.</para>
		/// <para>See <see cref="A_ARG_TYPE_Count"/></para>
		/// <para>[out] Indicates the total number of phone call log entries that are available on the <c>PhoneMgr</c> Device.</para>
		/// </summary>
		public delegate void Delegate_OnResult_GetMissingPhoneCallLog(CpX_SM_PhoneService sender, uint StartingIndex, uint RequestedCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_GetMissingPhoneCallLog OnResult_GetMissingPhoneCallLog
        {
            add
            {
                OnResult_GetMissingPhoneCallLog_Event.Register(value);
            }
            remove
            {
                OnResult_GetMissingPhoneCallLog_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous GetMissingPhoneCallLog calls that were made without a
        /// callback.
        /// </summary>
        private WeakEvent OnResult_GetMissingPhoneCallLog_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] indicates the first index in the sorted list of phone call log entries to be returned. The default being within the index range (that is, 0).</para>
		/// <para>See <see cref="A_ARG_TYPE_Index"/></para>
		/// <para>[in] Indicates the number of entries that must be returned. Actual number of entries returned depends upon availability.</para>
		/// <para>See <see cref="A_ARG_TYPE_Count"/></para>
		/// <para>[out] A string that returns XML by using the SMP_PhoneCallLog structure.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// <para>[out] Indicates the expected number of entries that the <c>phoneCallLogXML</c> contains.</para>
		/// <para>See <see cref="A_ARG_TYPE_Count"/></para>
		/// <para>[out] Indicates the total number of phone call log entries that are available on the <c>PhoneMgr</c> Device.</para>
		/// </summary>
		public delegate void Delegate_OnResult_GetPhoneCallLog(CpX_SM_PhoneService sender, uint StartingIndex, uint RequestedCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_GetPhoneCallLog OnResult_GetPhoneCallLog
        {
            add
            {
                OnResult_GetPhoneCallLog_Event.Register(value);
            }
            remove
            {
                OnResult_GetPhoneCallLog_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous GetPhoneCallLog calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_GetPhoneCallLog_Event = new WeakEvent();
		/// <summary>
		/// <para>[out] Returns string, which is a list of tags that is based on PhoneMgr XSD</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_GetPhoneState(CpX_SM_PhoneService sender, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_GetPhoneState OnResult_GetPhoneState
        {
            add
            {
                OnResult_GetPhoneState_Event.Register(value);
            }
            remove
            {
                OnResult_GetPhoneState_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous GetPhoneState calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_GetPhoneState_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] Indicates the identity of the call to be marked as Read.</para>
		/// <para>See <see cref="A_ARG_TYPE_CallLogId"/></para>
		/// <para>[out] Contains the actual identity of the call log entry on which this Action acted on. It could have been merged with another similar call log entry.</para>
		/// <para>See <see cref="A_ARG_TYPE_CallLogId"/></para>
		/// <para>[out] An empty value is returned.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_MarkCallLogAsRead(CpX_SM_PhoneService sender, string CallLogId, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_MarkCallLogAsRead OnResult_MarkCallLogAsRead
        {
            add
            {
                OnResult_MarkCallLogAsRead_Event.Register(value);
            }
            remove
            {
                OnResult_MarkCallLogAsRead_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous MarkCallLogAsRead calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_MarkCallLogAsRead_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] Indicates the identity of the call entry.</para>
		/// <para>See <see cref="A_ARG_TYPE_CallLogId"/></para>
		/// <para>[out] Contains the actual identity of the call log entry on which this Action acted on. It could have been merged with another similar call log entry.</para>
		/// <para>See <see cref="A_ARG_TYPE_CallLogId"/></para>
		/// <para>[out] An empty value is returned.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// <para>[out] Indicates the expected number of entries that the <c>phoneCallLogXML</c> contains.</para>
		/// <para>See <see cref="A_ARG_TYPE_Count"/></para>
		/// <para>[out] Indicates the total number of phone call log entries that are available on the <c>PhoneMgr</c> Device that match the <c>ObjReq.CallID</c>.</para>
		/// </summary>
		public delegate void Delegate_OnResult_RefreshCallLog(CpX_SM_PhoneService sender, string CallLogId, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_RefreshCallLog OnResult_RefreshCallLog
        {
            add
            {
                OnResult_RefreshCallLog_Event.Register(value);
            }
            remove
            {
                OnResult_RefreshCallLog_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous RefreshCallLog calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_RefreshCallLog_Event = new WeakEvent();
		/// <summary>
		/// <para>[out] Returns a string.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_RejectIncomingCall(CpX_SM_PhoneService sender, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_RejectIncomingCall OnResult_RejectIncomingCall
        {
            add
            {
                OnResult_RejectIncomingCall_Event.Register(value);
            }
            remove
            {
                OnResult_RejectIncomingCall_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous RejectIncomingCall calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_RejectIncomingCall_Event = new WeakEvent();
		/// <summary>
		/// <para>[in] Value of the phone number to be dialed. Transmit empty string when the device should replay the last dialed phone number.</para>
		/// <para>See <see cref="A_ARG_TYPE_PhoneNumber"/></para>
		/// <para>[out] An empty reply.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_StartPhoneCall(CpX_SM_PhoneService sender, string PhoneNumber, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_StartPhoneCall OnResult_StartPhoneCall
        {
            add
            {
                OnResult_StartPhoneCall_Event.Register(value);
            }
            remove
            {
                OnResult_StartPhoneCall_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous StartPhoneCall calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_StartPhoneCall_Event = new WeakEvent();
		/// <summary>
		/// <para>[out] An empty reply.</para>
		/// <para>See <see cref="A_ARG_TYPE_Result"/></para>
		/// </summary>
		public delegate void Delegate_OnResult_StopPhoneCall(CpX_SM_PhoneService sender, string Result, UPnPInvokeException e, Object _Tag);

        public event Delegate_OnResult_StopPhoneCall OnResult_StopPhoneCall
        {
            add
            {
                OnResult_StopPhoneCall_Event.Register(value);
            }
            remove
            {
                OnResult_StopPhoneCall_Event.UnRegister(value);
            }
        }
        /// <summary>
        /// Fired only for asynchronous StopPhoneCall calls that were made without a callback.
        /// </summary>
        private WeakEvent OnResult_StopPhoneCall_Event = new WeakEvent();
		/// <summary>
		/// Keys combine the calling thread's id and an enum type name, so a value set on one thread
		/// is not seen by another. A concurrent dictionary lets several threads write at the same
		/// time.
		/// </summary>
		private IDictionary<string, string> UnspecifiedTable = new  System.Collections.Concurrent.ConcurrentDictionary<string, string>();
		/// <summary>
		/// Hooks the service's subscribe notification at construction. Call Dispose to detach the
		/// handler, or this proxy stays referenced by the service.
		/// </summary>
		public CpX_SM_PhoneService(UPnPService s)
		{
			_S = s;
			_S.OnSubscribe += new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}
		public void Dispose()
		{
			// Removing a newly created delegate works because delegates compare equal by target
			// and method, so this detaches the handler added in the constructor.
			_S.OnSubscribe -= new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			// Also drops every external OnSubscribe handler, so nothing is notified after Dispose.
			this.OnSubscribe = null;
		}
		public void _subscribe(int Timeout)
		{
			// Only starts the subscription. Success or failure is reported later through
			// OnSubscribe.
			_S.Subscribe(Timeout, null);
		}
		public delegate void SubscribeHandler(CpX_SM_PhoneService sender, bool Success);
		public event SubscribeHandler OnSubscribe;


		protected void _subscribe_sink(UPnPService sender, bool OK)
		{
			// With no subscribers the notification is simply dropped.
			if (OnSubscribe!=null) this.OnSubscribe(this, OK);
		}
		public void SetUnspecifiedValue(string EnumType, string val)
		{

			// A key for thread 12 and type "X" is "12:X". The same type name set on another thread
			// is stored under a separate key.
			String s = (Utils.GetCurrentThreadId().ToString() + ":" + EnumType);
			UnspecifiedTable[s] = val;
		}
		public string GetUnspecifiedValue(string EnumType)
		{
			String s = (Utils.GetCurrentThreadId().ToString() + ":" + EnumType);
			// When nothing was stored for this thread and type, an empty string comes back, never
			// null.
			if (!UnspecifiedTable.ContainsKey(s)) return("");
			return((string)UnspecifiedTable[s]);
		}
		/// <summary>
		/// <para><b>A_ARG_TYPE_Result</b> - This state variable holds all Result values that might be returned by any Action, including failure. </para>
		/// <para>Type: string || [Allowed Value Range]: {SUCCEEDED, FAILED} || Default Value: none</para>
		/// </summary>
		public string A_ARG_TYPE_Result
		{
			get
			{
				// The stored value is cast to string, so a non-string value in the state variable
				// throws InvalidCastException.
				return((string)_S.GetStateVariable("A_ARG_TYPE_Result"));
			}
		}
		/// <summary>
		/// <para><b>A_ARG_TYPE_CallLogId</b> - Unique Id of the call log entry.</para>
		/// <para>Type: string || [Allowed Value Range]: [0-2147483647] || Default Value: none</para>
		/// </summary>
		public string A_ARG_TYPE_CallLogId
		{
			get
			{
				return((string)_S.GetStateVariable("A_ARG_TYPE_CallLogId"));
			}
		}
		/// <summary>
		/// <para><b>A_ARG_TYPE_Index</b> - Unique Id of an entry in an array</para>
		/// <para>Type: uint || [Allowed Value Range]: [0-2147483647] || Default Value: none</para>
		/// </summary>
		public uint A_ARG_TYPE_Index
		{
			get
			{
				// An unboxing cast: the stored object must be exactly a uint. A null or any other
				// numeric type throws.
				return((uint)_S.GetStateVariable("A_ARG_TYPE_Index"));
			}
		}
		/// <summary>
		/// <para><b>A_ARG_TYPE_PhoneNumber</b> - Contains ISDN Phone numbers to be dialled.</para>
		/// <para>Type: string || [Allowed Value Range]: [0-2147483647] || Default Value: none</para>
		/// </summary>
		public string A_ARG_TYPE_PhoneNumber
		{
			get
			{
				return((string)_S.GetStateVariable("A_ARG_TYPE_PhoneNumber"));
			}
		}
		/// <summary>
		/// <para><b>A_ARG_TYPE_Count</b> - Count is a number that is used to indicate the array index of elements to be returned.</para>
		/// <para>Type: uint || [Allowed Value Range]: [0-1000] || Default Value: none</para>
		/// </summary>
		public uint A_ARG_TYPE_Count
		{
			get
			{
				// An unboxing cast like the one for A_ARG_TYPE_Index: a null or another type
				// throws.
				return((uint)_S.GetStateVariable("A_ARG_TYPE_Count"));
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>A_ARG_TYPE_Result</b></para>
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Result
		{
			get
			{
				// False when the service description has no such state variable, which lets
				// callers check before reading the typed property.
				if (_S.GetStateVariableObject("A_ARG_TYPE_Result")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>A_ARG_TYPE_CallLogId</b></para>
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_CallLogId
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_CallLogId")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>A_ARG_TYPE_Index</b></para>
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Index
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Index")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>A_ARG_TYPE_PhoneNumber</b></para>
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_PhoneNumber
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_PhoneNumber")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>A_ARG_TYPE_Count</b></para>
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Count
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Count")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>AnswerIncomingCall</b></para>
		/// </summary>
		public bool HasAction_AnswerIncomingCall
		{
			get
			{
				// False when the device does not describe this action. Invoking an action that is
				// absent is expected to fail, so check here first.
				if (_S.GetAction("AnswerIncomingCall")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>DeleteCallLog</b></para>
		/// </summary>
		public bool HasAction_DeleteCallLog
		{
			get
			{
				if (_S.GetAction("DeleteCallLog")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>DeleteCallLogs</b></para>
		/// </summary>
		public bool HasAction_DeleteCallLogs
		{
			get
			{
				if (_S.GetAction("DeleteCallLogs")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>GetMissingPhoneCallLog</b></para>
		/// </summary>
		public bool HasAction_GetMissingPhoneCallLog
		{
			get
			{
				if (_S.GetAction("GetMissingPhoneCallLog")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>GetPhoneCallLog</b></para>
		/// </summary>
		public bool HasAction_GetPhoneCallLog
		{
			get
			{
				if (_S.GetAction("GetPhoneCallLog")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>GetPhoneState</b></para>
		/// </summary>
		public bool HasAction_GetPhoneState
		{
			get
			{
				if (_S.GetAction("GetPhoneState")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>MarkCallLogAsRead</b></para>
		/// </summary>
		public bool HasAction_MarkCallLogAsRead
		{
			get
			{
				if (_S.GetAction("MarkCallLogAsRead")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>RefreshCallLog</b></para>
		/// </summary>
		public bool HasAction_RefreshCallLog
		{
			get
			{
				if (_S.GetAction("RefreshCallLog")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>RejectIncomingCall</b></para>
		/// </summary>
		public bool HasAction_RejectIncomingCall
		{
			get
			{
				if (_S.GetAction("RejectIncomingCall")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>StartPhoneCall</b></para>
		/// </summary>
		public bool HasAction_StartPhoneCall
		{
			get
			{
				if (_S.GetAction("StartPhoneCall")==null) return(false);
				return(true);
			}
		}
		/// <summary>
		/// <para>Use to test for presence of <b>StopPhoneCall</b></para>
		/// </summary>
		public bool HasAction_StopPhoneCall
		{
			get
			{
				if (_S.GetAction("StopPhoneCall")==null) return(false);
				return(true);
			}
		}


		/// <summary>
		/// <para>This action Answers an incoming call.</para>
		/// <para>Remarks</para>
		/// <para>If a call is already in progress, this action puts that call on hold and answers the incoming call. Use LineMgr.GetLineState and Line.GetCallState to get the state of the ongoing call.</para>
		/// </summary>
		public void Sync_AnswerIncomingCall(out string Result)
		{
			// Argument order must follow the action's declared arguments. The output slot starts
			// as an empty string and holds the device's reply after the call.
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result","");
			// Blocks until the device answers. Failures surface from InvokeSync rather than
			// through a result value.
			_S.InvokeSync("AnswerIncomingCall",Q);
			Result = (string)Q[0].DataValue;
		}
		/// <summary>
		/// <para>This action Answers an incoming call.</para>
		/// <para>Remarks</para>
		/// <para>If a call is already in progress, this action puts that call on hold and answers the incoming call. Use LineMgr.GetLineState and Line.GetCallState to get the state of the ongoing call.</para>
		/// </summary>
		public void AnswerIncomingCall()
		{
			AnswerIncomingCall(null, null);
		}
		/// <summary>
		/// <para>This action Answers an incoming call.</para>
		/// <para>Remarks</para>
		/// <para>If a call is already in progress, this action puts that call on hold and answers the incoming call. Use LineMgr.GetLineState and Line.GetCallState to get the state of the ongoing call.</para>
		/// </summary>
		public void AnswerIncomingCall(Object _Tag, Delegate_OnResult_AnswerIncomingCall _Callback)
		{
			// The tag array packs the caller's tag at index 0 and the callback at index 1. Every
			// sink depends on that layout.
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result", "");
			// Completion arrives on Sink_AnswerIncomingCall and failure on
			// Error_Sink_AnswerIncomingCall, each receiving the same tag array.
			_S.InvokeAsync("AnswerIncomingCall", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_AnswerIncomingCall), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_AnswerIncomingCall));
		}

		private  void Sink_AnswerIncomingCall(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			// A per-call callback takes precedence, and the shared event does not fire for that
			// call. Without a callback, the event fires instead.
			if (tag[1]!=null)
			{
				((Delegate_OnResult_AnswerIncomingCall)tag[1])(this,(String)Args[0].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_AnswerIncomingCall_Event.Fire(this,(String)Args[0].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_AnswerIncomingCall(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_AnswerIncomingCall)tag[1])(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);

			}
			else
			{
				OnResult_AnswerIncomingCall_Event.Fire(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);

			}
		}

		/// <summary>
		/// <para>This action Deletes a specified Call Log entry.</para>
		/// <para>Remarks</para>
		/// <para>This action can potentially modify the phone call history on this line. A LineMgr.OnLineEvent call is raised with type set as Line call change and value set as the call ID that was deleted.</para>
		/// <para>If the call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void Sync_DeleteCallLog(string CallLogId, out string Result)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			Q[0] = new UPnPArgument("CallLogId",CallLogId);
			// Index 0 is the input ID and index 1 the output. The sinks read Args by these same
			// positions.
			Q[1] = new UPnPArgument("Result","");
			_S.InvokeSync("DeleteCallLog",Q);
			// CallLogId is a by-value parameter, so this assignment is not visible to the caller.
			CallLogId = (string)Q[0].DataValue;
			Result = (string)Q[1].DataValue;
		}
		/// <summary>
		/// <para>This action Deletes a specified Call Log entry.</para>
		/// <para>Remarks</para>
		/// <para>This action can potentially modify the phone call history on this line. A LineMgr.OnLineEvent call is raised with type set as Line call change and value set as the call ID that was deleted.</para>
		/// <para>If the call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void DeleteCallLog(string CallLogId)
		{
			DeleteCallLog(CallLogId, null, null);
		}
		/// <summary>
		/// <para>This action Deletes a specified Call Log entry.</para>
		/// <para>Remarks</para>
		/// <para>This action can potentially modify the phone call history on this line. A LineMgr.OnLineEvent call is raised with type set as Line call change and value set as the call ID that was deleted.</para>
		/// <para>If the call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void DeleteCallLog(string CallLogId, Object _Tag, Delegate_OnResult_DeleteCallLog _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			Q[0] = new UPnPArgument("CallLogId", CallLogId);
			Q[1] = new UPnPArgument("Result", "");
			// The tag array layout is {tag, callback}, which the DeleteCallLog sinks unpack.
			_S.InvokeAsync("DeleteCallLog", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteCallLog), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteCallLog));
		}

		private  void Sink_DeleteCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_DeleteCallLog)tag[1])(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_DeleteCallLog_Event.Fire(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_DeleteCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_DeleteCallLog)tag[1])(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_DeleteCallLog_Event.Fire(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action Deletes a list of specified Call Log entries.</para>
		/// <para>Remarks</para>
		/// <para>This action can potentially modify the phone Call history on this line. A LineMgr.OnLineEvent is raised with type set as Line call change and value set as the Call ID that was deleted.</para>
		/// <para>If the Call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void Sync_DeleteCallLogs(string CallLogId, out string Result)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			Q[0] = new UPnPArgument("CallLogId",CallLogId);
			Q[1] = new UPnPArgument("Result","");
			_S.InvokeSync("DeleteCallLogs",Q);
			CallLogId = (string)Q[0].DataValue;
			Result = (string)Q[1].DataValue;
		}
		/// <summary>
		/// <para>This action Deletes a list of specified Call Log entries.</para>
		/// <para>Remarks</para>
		/// <para>This action can potentially modify the phone Call history on this line. A LineMgr.OnLineEvent is raised with type set as Line call change and value set as the Call ID that was deleted.</para>
		/// <para>If the Call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void DeleteCallLogs(string CallLogId)
		{
			DeleteCallLogs(CallLogId, null, null);
		}
		/// <summary>
		/// <para>This action Deletes a list of specified Call Log entries.</para>
		/// <para>Remarks</para>
		/// <para>This action can potentially modify the phone Call history on this line. A LineMgr.OnLineEvent is raised with type set as Line call change and value set as the Call ID that was deleted.</para>
		/// <para>If the Call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void DeleteCallLogs(string CallLogId, Object _Tag, Delegate_OnResult_DeleteCallLogs _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			// The same argument layout as DeleteCallLog. The whole list of IDs travels in one
			// string.
			Q[0] = new UPnPArgument("CallLogId", CallLogId);
			Q[1] = new UPnPArgument("Result", "");
			_S.InvokeAsync("DeleteCallLogs", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteCallLogs), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteCallLogs));
		}

		private  void Sink_DeleteCallLogs(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_DeleteCallLogs)tag[1])(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_DeleteCallLogs_Event.Fire(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_DeleteCallLogs(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_DeleteCallLogs)tag[1])(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_DeleteCallLogs_Event.Fire(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);

			}
		}

		/// <summary>
		/// <para>This action gets a list of phone Call log entries registered on this line.</para>
		/// <para>Remarks</para>
		/// <para>The logs are arranged in descending order with the latest entries appearing first.</para>
		/// <para>phoneCallLogXML is a string that is provided in the format that is specified in <i>SSDP_SM_PhoneCallLog.xsd</i>.</para>
		/// <para>Note: If a specified index is greater than the number of entries that would be returned by TotalMatches, the action should return the requested count or the remaining number of entries in the log file</para>
		/// </summary>
		public void Sync_GetMissingPhoneCallLog(uint StartingIndex, uint RequestedCount, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// Index and count are inputs. Result, NumberReturned and TotalMatches are outputs,
			// read back in this order after the call.
			UPnPArgument[] Q = new UPnPArgument[5];
			Q[0] = new UPnPArgument("StartingIndex",StartingIndex);
			Q[1] = new UPnPArgument("RequestedCount",RequestedCount);
			Q[2] = new UPnPArgument("Result","");
			Q[3] = new UPnPArgument("NumberReturned","");
			Q[4] = new UPnPArgument("TotalMatches","");
			// After the call, the uint outputs are unboxed. A value that is not a uint throws
			// InvalidCastException.
			_S.InvokeSync("GetMissingPhoneCallLog",Q);
			// StartingIndex and RequestedCount are by-value parameters, so these read-backs are
			// not visible to the caller.
			StartingIndex = (uint)Q[0].DataValue;
			RequestedCount = (uint)Q[1].DataValue;
			Result = (string)Q[2].DataValue;
			NumberReturned = (uint)Q[3].DataValue;
			TotalMatches = (uint)Q[4].DataValue;
		}
		/// <summary>
		/// <para>This action gets a list of phone Call log entries registered on this line.</para>
		/// <para>Remarks</para>
		/// <para>The logs are arranged in descending order with the latest entries appearing first.</para>
		/// <para>phoneCallLogXML is a string that is provided in the format that is specified in <i>SSDP_SM_PhoneCallLog.xsd</i>.</para>
		/// <para>Note: If a specified index is greater than the number of entries that would be returned by TotalMatches, the action should return the requested count or the remaining number of entries in the log file</para>
		/// </summary>
		public void GetMissingPhoneCallLog(uint StartingIndex, uint RequestedCount)
		{
			GetMissingPhoneCallLog(StartingIndex, RequestedCount, null, null);
		}
		/// <summary>
		/// <para>This action gets a list of phone Call log entries registered on this line.</para>
		/// <para>Remarks</para>
		/// <para>The logs are arranged in descending order with the latest entries appearing first.</para>
		/// <para>phoneCallLogXML is a string that is provided in the format that is specified in <i>SSDP_SM_PhoneCallLog.xsd</i>.</para>
		/// <para>Note: If a specified index is greater than the number of entries that would be returned by TotalMatches, the action should return the requested count or the remaining number of entries in the log file</para>
		/// </summary>
		public void GetMissingPhoneCallLog(uint StartingIndex, uint RequestedCount, Object _Tag, Delegate_OnResult_GetMissingPhoneCallLog _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[5];
			Q[0] = new UPnPArgument("StartingIndex", StartingIndex);
			Q[1] = new UPnPArgument("RequestedCount", RequestedCount);
			Q[2] = new UPnPArgument("Result", "");
			Q[3] = new UPnPArgument("NumberReturned", "");
			Q[4] = new UPnPArgument("TotalMatches", "");
			// The tag array layout is {tag, callback}, and the sinks read Args[0..4] in the order
			// built above.
			_S.InvokeAsync("GetMissingPhoneCallLog", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetMissingPhoneCallLog), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetMissingPhoneCallLog));
		}

		private  void Sink_GetMissingPhoneCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_GetMissingPhoneCallLog)tag[1])(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)Args[2].DataValue,(UInt32)Args[3].DataValue,(UInt32)Args[4].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_GetMissingPhoneCallLog_Event.Fire(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)Args[2].DataValue,(UInt32)Args[3].DataValue,(UInt32)Args[4].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_GetMissingPhoneCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_GetMissingPhoneCallLog)tag[1])(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null), e, tag[0]);
			}
			else
			{
				OnResult_GetMissingPhoneCallLog_Event.Fire(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action gets a list of phone Call log entries registered on this line.</para>
		/// <para>Remarks</para>
		/// <para>The logs are arranged in descending order with the latest entries appearing first.</para>
		/// <para>The string format of the phone call is provided in the format that is specified in <i>SSDP_SM_PhoneCallLog.xsd</i>.</para>
		/// <para>Note: If a specified index is greater than the number of entries that would be returned by TotalMatches, the action should return the requested count or the remaining number of entries in the log file.</para>
		/// </summary>
		public void Sync_GetPhoneCallLog(uint StartingIndex, uint RequestedCount, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// The same five-argument layout as GetMissingPhoneCallLog: two inputs first, then
			// three outputs.
			UPnPArgument[] Q = new UPnPArgument[5];
			Q[0] = new UPnPArgument("StartingIndex",StartingIndex);
			Q[1] = new UPnPArgument("RequestedCount",RequestedCount);
			Q[2] = new UPnPArgument("Result","");
			Q[3] = new UPnPArgument("NumberReturned","");
			Q[4] = new UPnPArgument("TotalMatches","");
			_S.InvokeSync("GetPhoneCallLog",Q);
			StartingIndex = (uint)Q[0].DataValue;
			RequestedCount = (uint)Q[1].DataValue;
			Result = (string)Q[2].DataValue;
			NumberReturned = (uint)Q[3].DataValue;
			TotalMatches = (uint)Q[4].DataValue;
		}
		/// <summary>
		/// <para>This action gets a list of phone Call log entries registered on this line.</para>
		/// <para>Remarks</para>
		/// <para>The logs are arranged in descending order with the latest entries appearing first.</para>
		/// <para>The string format of the phone call is provided in the format that is specified in <i>SSDP_SM_PhoneCallLog.xsd</i>.</para>
		/// <para>Note: If a specified index is greater than the number of entries that would be returned by TotalMatches, the action should return the requested count or the remaining number of entries in the log file.</para>
		/// </summary>
		public void GetPhoneCallLog(uint StartingIndex, uint RequestedCount)
		{
			GetPhoneCallLog(StartingIndex, RequestedCount, null, null);
		}
		/// <summary>
		/// <para>This action gets a list of phone Call log entries registered on this line.</para>
		/// <para>Remarks</para>
		/// <para>The logs are arranged in descending order with the latest entries appearing first.</para>
		/// <para>The string format of the phone call is provided in the format that is specified in <i>SSDP_SM_PhoneCallLog.xsd</i>.</para>
		/// <para>Note: If a specified index is greater than the number of entries that would be returned by TotalMatches, the action should return the requested count or the remaining number of entries in the log file.</para>
		/// </summary>
		public void GetPhoneCallLog(uint StartingIndex, uint RequestedCount, Object _Tag, Delegate_OnResult_GetPhoneCallLog _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[5];
			Q[0] = new UPnPArgument("StartingIndex", StartingIndex);
			Q[1] = new UPnPArgument("RequestedCount", RequestedCount);
			Q[2] = new UPnPArgument("Result", "");
			Q[3] = new UPnPArgument("NumberReturned", "");
			Q[4] = new UPnPArgument("TotalMatches", "");
			// The tag array layout is {tag, callback}, and the sinks depend on the argument order
			// built above.
			_S.InvokeAsync("GetPhoneCallLog", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetPhoneCallLog), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetPhoneCallLog));
		}

		private  void Sink_GetPhoneCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_GetPhoneCallLog)tag[1])(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)Args[2].DataValue,(UInt32)Args[3].DataValue,(UInt32)Args[4].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_GetPhoneCallLog_Event.Fire(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)Args[2].DataValue,(UInt32)Args[3].DataValue,(UInt32)Args[4].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_GetPhoneCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_GetPhoneCallLog)tag[1])(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null), e, tag[0]);
			}
			else
			{
				OnResult_GetPhoneCallLog_Event.Fire(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action gets the current phone state.</para>
		/// <para>Remarks</para>
		/// <para>The phoneSateXML is a string that is provided in the format that is specified in <i>SSDP_SM_PhoneState.xsd</i></para>
		/// </summary>
		public void Sync_GetPhoneState(out string Result)
		{
			// The single output slot receives the phone-state string.
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result","");
			_S.InvokeSync("GetPhoneState",Q);
			Result = (string)Q[0].DataValue;
		}
		/// <summary>
		/// <para>This action gets the current phone state.</para>
		/// <para>Remarks</para>
		/// <para>The phoneSateXML is a string that is provided in the format that is specified in <i>SSDP_SM_PhoneState.xsd</i></para>
		/// </summary>
		public void GetPhoneState()
		{
			GetPhoneState(null, null);
		}
		/// <summary>
		/// <para>This action gets the current phone state.</para>
		/// <para>Remarks</para>
		/// <para>The phoneSateXML is a string that is provided in the format that is specified in <i>SSDP_SM_PhoneState.xsd</i></para>
		/// </summary>
		public void GetPhoneState(Object _Tag, Delegate_OnResult_GetPhoneState _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result", "");
			// The tag array layout is {tag, callback}.
			_S.InvokeAsync("GetPhoneState", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetPhoneState), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetPhoneState));
		}

		private  void Sink_GetPhoneState(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_GetPhoneState)tag[1])(this,(String)Args[0].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_GetPhoneState_Event.Fire(this,(String)Args[0].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_GetPhoneState(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_GetPhoneState)tag[1])(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_GetPhoneState_Event.Fire(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action marks a specified Call log entry as read.</para>
		/// <para>Remarks</para>
		/// <para>This action triggers a LineMgr.OnLineEvent notification, when the log entry ID in the first parameter has the phone call dispatched.</para>
		/// <para>If the Call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void Sync_MarkCallLogAsRead(string CallLogId, out string Result)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			Q[0] = new UPnPArgument("CallLogId",CallLogId);
			// Index 0 is the input ID and index 1 the output, matching the positions the sinks
			// read.
			Q[1] = new UPnPArgument("Result","");
			_S.InvokeSync("MarkCallLogAsRead",Q);
			// CallLogId is a by-value parameter, so this assignment is not visible to the caller.
			CallLogId = (string)Q[0].DataValue;
			Result = (string)Q[1].DataValue;
		}
		/// <summary>
		/// <para>This action marks a specified Call log entry as read.</para>
		/// <para>Remarks</para>
		/// <para>This action triggers a LineMgr.OnLineEvent notification, when the log entry ID in the first parameter has the phone call dispatched.</para>
		/// <para>If the Call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void MarkCallLogAsRead(string CallLogId)
		{
			MarkCallLogAsRead(CallLogId, null, null);
		}
		/// <summary>
		/// <para>This action marks a specified Call log entry as read.</para>
		/// <para>Remarks</para>
		/// <para>This action triggers a LineMgr.OnLineEvent notification, when the log entry ID in the first parameter has the phone call dispatched.</para>
		/// <para>If the Call identified by pPhone.Line.Call.CallLogId cannot be found, the service should return an error code of 701.</para>
		/// </summary>
		public void MarkCallLogAsRead(string CallLogId, Object _Tag, Delegate_OnResult_MarkCallLogAsRead _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			Q[0] = new UPnPArgument("CallLogId", CallLogId);
			Q[1] = new UPnPArgument("Result", "");
			// The tag array layout is {tag, callback}.
			_S.InvokeAsync("MarkCallLogAsRead", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_MarkCallLogAsRead), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_MarkCallLogAsRead));
		}

		private  void Sink_MarkCallLogAsRead(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_MarkCallLogAsRead)tag[1])(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_MarkCallLogAsRead_Event.Fire(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_MarkCallLogAsRead(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_MarkCallLogAsRead)tag[1])(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_MarkCallLogAsRead_Event.Fire(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action Refreshes a Call Log entry.</para>
		/// <para>Remarks</para>
		/// <para>If the phone identified by the current line cannot be found, the error code 701 is returned.</para>
		/// </summary>
		public void Sync_RefreshCallLog(string CallLogId, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// One input ID followed by three outputs, read back in this order after the call.
			UPnPArgument[] Q = new UPnPArgument[4];
			Q[0] = new UPnPArgument("CallLogId",CallLogId);
			Q[1] = new UPnPArgument("Result","");
			Q[2] = new UPnPArgument("NumberReturned","");
			Q[3] = new UPnPArgument("TotalMatches","");
			_S.InvokeSync("RefreshCallLog",Q);
			// CallLogId is a by-value parameter, so this assignment is not visible to the caller.
			// Only the out parameters reach the caller.
			CallLogId = (string)Q[0].DataValue;
			Result = (string)Q[1].DataValue;
			NumberReturned = (uint)Q[2].DataValue;
			TotalMatches = (uint)Q[3].DataValue;
		}
		/// <summary>
		/// <para>This action Refreshes a Call Log entry.</para>
		/// <para>Remarks</para>
		/// <para>If the phone identified by the current line cannot be found, the error code 701 is returned.</para>
		/// </summary>
		public void RefreshCallLog(string CallLogId)
		{
			RefreshCallLog(CallLogId, null, null);
		}
		/// <summary>
		/// <para>This action Refreshes a Call Log entry.</para>
		/// <para>Remarks</para>
		/// <para>If the phone identified by the current line cannot be found, the error code 701 is returned.</para>
		/// </summary>
		public void RefreshCallLog(string CallLogId, Object _Tag, Delegate_OnResult_RefreshCallLog _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[4];
			Q[0] = new UPnPArgument("CallLogId", CallLogId);
			Q[1] = new UPnPArgument("Result", "");
			Q[2] = new UPnPArgument("NumberReturned", "");
			Q[3] = new UPnPArgument("TotalMatches", "");
			// The tag array layout is {tag, callback}, and the sinks read Args[0..3] in the order
			// built above.
			_S.InvokeAsync("RefreshCallLog", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_RefreshCallLog), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_RefreshCallLog));
		}

		private  void Sink_RefreshCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_RefreshCallLog)tag[1])(this,(String)Args[0].DataValue,(String)Args[1].DataValue,(UInt32)Args[2].DataValue,(UInt32)Args[3].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_RefreshCallLog_Event.Fire(this,(String)Args[0].DataValue,(String)Args[1].DataValue,(UInt32)Args[2].DataValue,(UInt32)Args[3].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_RefreshCallLog(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_RefreshCallLog)tag[1])(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null), e, tag[0]);
			}
			else
			{
				OnResult_RefreshCallLog_Event.Fire(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32),null), e, tag[0]);

			}
		}

		/// <summary>
		/// <para>This action changes line state to Off hook and Rejects an incoming call.</para>
		/// <para>Remarks</para>
		/// <para>Rejecting an incoming call will not make a phone off hook. After rejecting the incoming call, all calls on this line are put on hold.</para>
		/// </summary>
		public void Sync_RejectIncomingCall(out string Result)
		{
			// The single output slot receives the reply string.
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result","");
			_S.InvokeSync("RejectIncomingCall",Q);
			Result = (string)Q[0].DataValue;
		}
		/// <summary>
		/// <para>This action changes line state to Off hook and Rejects an incoming call.</para>
		/// <para>Remarks</para>
		/// <para>Rejecting an incoming call will not make a phone off hook. After rejecting the incoming call, all calls on this line are put on hold.</para>
		/// </summary>
		public void RejectIncomingCall()
		{
			RejectIncomingCall(null, null);
		}
		/// <summary>
		/// <para>This action changes line state to Off hook and Rejects an incoming call.</para>
		/// <para>Remarks</para>
		/// <para>Rejecting an incoming call will not make a phone off hook. After rejecting the incoming call, all calls on this line are put on hold.</para>
		/// </summary>
		public void RejectIncomingCall(Object _Tag, Delegate_OnResult_RejectIncomingCall _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result", "");
			// The tag array layout is {tag, callback}.
			_S.InvokeAsync("RejectIncomingCall", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_RejectIncomingCall), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_RejectIncomingCall));
		}

		private  void Sink_RejectIncomingCall(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_RejectIncomingCall)tag[1])(this,(String)Args[0].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_RejectIncomingCall_Event.Fire(this,(String)Args[0].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_RejectIncomingCall(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_RejectIncomingCall)tag[1])(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_RejectIncomingCall_Event.Fire(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action makes a new phone call, changing the line state to Off hook.</para>
		/// <para>Remarks</para>
		/// <para>Starting a phone Call will make a phone off hook. All previous phone calls are put on hold.</para>
		/// <para>If the action fails, the returned error code is set as follows:</para>
		/// <para>1. 713: Invalid phone number. Phone Number could not be processed since it was not the correct format for this particular phone Device.</para>
		/// </summary>
		public void Sync_StartPhoneCall(string PhoneNumber, out string Result)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			// An empty number is still sent as is. What an empty number does is left to the
			// device.
			Q[0] = new UPnPArgument("PhoneNumber",PhoneNumber);
			Q[1] = new UPnPArgument("Result","");
			_S.InvokeSync("StartPhoneCall",Q);
			// PhoneNumber is a by-value parameter, so this assignment is not visible to the
			// caller.
			PhoneNumber = (string)Q[0].DataValue;
			Result = (string)Q[1].DataValue;
		}
		/// <summary>
		/// <para>This action makes a new phone call, changing the line state to Off hook.</para>
		/// <para>Remarks</para>
		/// <para>Starting a phone Call will make a phone off hook. All previous phone calls are put on hold.</para>
		/// <para>If the action fails, the returned error code is set as follows:</para>
		/// <para>1. 713: Invalid phone number. Phone Number could not be processed since it was not the correct format for this particular phone Device.</para>
		/// </summary>
		public void StartPhoneCall(string PhoneNumber)
		{
			StartPhoneCall(PhoneNumber, null, null);
		}
		/// <summary>
		/// <para>This action makes a new phone call, changing the line state to Off hook.</para>
		/// <para>Remarks</para>
		/// <para>Starting a phone Call will make a phone off hook. All previous phone calls are put on hold.</para>
		/// <para>If the action fails, the returned error code is set as follows:</para>
		/// <para>1. 713: Invalid phone number. Phone Number could not be processed since it was not the correct format for this particular phone Device.</para>
		/// </summary>
		public void StartPhoneCall(string PhoneNumber, Object _Tag, Delegate_OnResult_StartPhoneCall _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[2];
			Q[0] = new UPnPArgument("PhoneNumber", PhoneNumber);
			Q[1] = new UPnPArgument("Result", "");
			// The tag array layout is {tag, callback}.
			_S.InvokeAsync("StartPhoneCall", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_StartPhoneCall), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_StartPhoneCall));
		}

		private  void Sink_StartPhoneCall(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_StartPhoneCall)tag[1])(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_StartPhoneCall_Event.Fire(this,(String)Args[0].DataValue,(String)Args[1].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_StartPhoneCall(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_StartPhoneCall)tag[1])(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_StartPhoneCall_Event.Fire(this,(String)Args[0].DataValue,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
		}

		/// <summary>
		/// <para>This action Stops an ongoing call. This action applies to current line and to the current selected Call in this line.</para>
		/// <para>Remarks</para>
		/// <para>If there are other Calls associated with this line, then they are resumed, with the appropriate LineMgr.OnLineEvent notification.</para>
		/// </summary>
		public void Sync_StopPhoneCall(out string Result)
		{
			// The single output slot receives the reply string.
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result","");
			_S.InvokeSync("StopPhoneCall",Q);
			Result = (string)Q[0].DataValue;
		}
		/// <summary>
		/// <para>This action Stops an ongoing call. This action applies to current line and to the current selected Call in this line.</para>
		/// <para>Remarks</para>
		/// <para>If there are other Calls associated with this line, then they are resumed, with the appropriate LineMgr.OnLineEvent notification.</para>
		/// </summary>
		public void StopPhoneCall()
		{
			StopPhoneCall(null, null);
		}
		/// <summary>
		/// <para>This action Stops an ongoing call. This action applies to current line and to the current selected Call in this line.</para>
		/// <para>Remarks</para>
		/// <para>If there are other Calls associated with this line, then they are resumed, with the appropriate LineMgr.OnLineEvent notification.</para>
		/// </summary>
		public void StopPhoneCall(Object _Tag, Delegate_OnResult_StopPhoneCall _Callback)
		{
			UPnPArgument[] Q = new UPnPArgument[1];
			Q[0] = new UPnPArgument("Result", "");
			// The tag array layout is {tag, callback}.
			_S.InvokeAsync("StopPhoneCall", Q, new Object[]{_Tag,_Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_StopPhoneCall), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_StopPhoneCall));
		}

		private  void Sink_StopPhoneCall(UPnPService sender, string MethodName, UPnPArgument[] Args, object RetVal, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1]!=null)
			{
				((Delegate_OnResult_StopPhoneCall)tag[1])(this,(String)Args[0].DataValue, null, tag[0]);
			}
			else
			{
				OnResult_StopPhoneCall_Event.Fire(this,(String)Args[0].DataValue, null, tag[0]);

			}
		}
		private void Error_Sink_StopPhoneCall(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			Object[] tag = (Object[])_Tag;
			if (tag[1] != null)
			{
				((Delegate_OnResult_StopPhoneCall)tag[1])(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
			else
			{
				OnResult_StopPhoneCall_Event.Fire(this,(String)UPnPService.CreateObjectInstance(typeof(String),null), e, tag[0]);
			}
		}
	}
}
