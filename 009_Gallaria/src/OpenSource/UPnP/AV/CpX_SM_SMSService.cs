/*
 * Wraps one discovered UPnP service as a typed control point for its messaging actions, giving
 * each action a blocking Sync_ method, a fire-and-forget async overload and an async overload that
 * takes a tag and a callback. The async path packs the caller's tag and optional callback into a
 * two-slot array that is handed to UPnPService.InvokeAsync. That array comes back as _Tag in the
 * matching Sink_ method on success or Error_Sink_ method on failure. Those sinks read the argument
 * array by position and send the result either to the per-call callback or, when none was given,
 * to the action's public event, never both. The constructor hooks the service's subscribe
 * notification, which Dispose detaches. The HasAction_ and HasStateVariable_ probes let callers
 * test what the remote device defines before invoking it.
 */
using System;
using System.Collections.Generic;
using OpenSource.UPnP;
using OpenSource.Utilities;

namespace OpenSource.UPnP.AV
{
	/// <summary>
	/// Holds one UPnPService in _S for its whole life, and every action, probe and state getter
	/// goes through that reference. A null service makes the constructor throw
	/// NullReferenceException when it attaches the subscribe handler.
	/// </summary>
	public class CpX_SM_SMSService
	{
		
		/// <summary>
		/// Raised from _subscribe_sink, with this wrapper as sender, once the service reports the
		/// outcome of a subscription started by _subscribe. Success carries the service's flag
		/// unchanged.
		/// </summary>
		public delegate void SubscribeHandler(CpX_SM_SMSService sender, bool Success);
		public event SubscribeHandler OnSubscribe;
		
		
		
		/// <summary>
		/// Result shape for DeleteConversation: ThreadId is echoed from the argument array and
		/// Result is the action output. e is null on success and holds the invoke exception on
		/// failure, and _Tag is whatever object the caller passed to the async overload.
		/// </summary>
		public delegate void Delegate_OnResult_DeleteConversation(CpX_SM_SMSService sender, uint ThreadId, string Result, UPnPInvokeException e, Object _Tag);
        /// <summary>
        /// The custom add and remove accessors store handlers in the matching WeakEvent field
        /// instead of a compiler-generated delegate, so handlers are kept and fired through that
        /// object's Register, UnRegister and Fire. The same pattern repeats for every action event
        /// below.
        /// </summary>
        public event Delegate_OnResult_DeleteConversation OnResult_DeleteConversation
        {
            add
            {
                    OnResult_DeleteConversation_Event.Register(value);
            }
            remove
            {
                    OnResult_DeleteConversation_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// ThreadIds is a single string passed to the service and echoed back as is; this class
		/// does no splitting or formatting of the list.
		/// </summary>
		public delegate void Delegate_OnResult_DeleteConversations(CpX_SM_SMSService sender, string ThreadIds, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_DeleteConversations OnResult_DeleteConversations
        {
            add
            {
                    OnResult_DeleteConversations_Event.Register(value);
            }
            remove
            {
                    OnResult_DeleteConversations_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// Same shape as the DeleteConversation callback, but keyed by a single uint MessageId.
		/// </summary>
		public delegate void Delegate_OnResult_DeleteMessage(CpX_SM_SMSService sender, uint MessageId, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_DeleteMessage OnResult_DeleteMessage
        {
            add
            {
                    OnResult_DeleteMessage_Event.Register(value);
            }
            remove
            {
                    OnResult_DeleteMessage_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// MessageIds, like ThreadIds above, travels as one opaque string.
		/// </summary>
		public delegate void Delegate_OnResult_DeleteMessages(CpX_SM_SMSService sender, string MessageIds, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_DeleteMessages OnResult_DeleteMessages
        {
            add
            {
                    OnResult_DeleteMessages_Event.Register(value);
            }
            remove
            {
                    OnResult_DeleteMessages_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// GetConversation handlers receive the requested window echoed back (StartingIndex,
		/// RequestedCount) next to the page text and the two counts. On failure the last three
		/// values are built by UPnPService.CreateObjectInstance rather than read from a reply.
		/// </summary>
		public delegate void Delegate_OnResult_GetConversation(CpX_SM_SMSService sender, uint StartingIndex, uint RequestedCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_GetConversation OnResult_GetConversation
        {
            add
            {
                    OnResult_GetConversation_Event.Register(value);
            }
            remove
            {
                    OnResult_GetConversation_Event.UnRegister(value);
            }
        }
		
		public delegate void Delegate_OnResult_GetConversationById(CpX_SM_SMSService sender, uint ThreadId, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_GetConversationById OnResult_GetConversationById
        {
            add
            {
                    OnResult_GetConversationById_Event.Register(value);
            }
            remove
            {
                    OnResult_GetConversationById_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// Same as the GetConversation callback with ThreadId added in front, so the handler knows
		/// which thread the returned window belongs to.
		/// </summary>
		public delegate void Delegate_OnResult_GetMessage(CpX_SM_SMSService sender, uint ThreadId, uint StartingIndex, uint RequestedCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_GetMessage OnResult_GetMessage
        {
            add
            {
                    OnResult_GetMessage_Event.Register(value);
            }
            remove
            {
                    OnResult_GetMessage_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// Only the unsigned count comes back, and no input is echoed because the action takes
		/// none.
		/// </summary>
		public delegate void Delegate_OnResult_GetUnreadMessageCount(CpX_SM_SMSService sender, uint Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_GetUnreadMessageCount OnResult_GetUnreadMessageCount
        {
            add
            {
                    OnResult_GetUnreadMessageCount_Event.Register(value);
            }
            remove
            {
                    OnResult_GetUnreadMessageCount_Event.UnRegister(value);
            }
        }
		
		public delegate void Delegate_OnResult_MarkConversationAsRead(CpX_SM_SMSService sender, uint ThreadId, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_MarkConversationAsRead OnResult_MarkConversationAsRead
        {
            add
            {
                    OnResult_MarkConversationAsRead_Event.Register(value);
            }
            remove
            {
                    OnResult_MarkConversationAsRead_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// SendMessage and SendMessageEx share identical signatures, yet each keeps its own event,
		/// WeakEvent field and sinks, so a handler on one never sees results of the other.
		/// </summary>
		public delegate void Delegate_OnResult_SendMessage(CpX_SM_SMSService sender, string Address, string TextMessage, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_SendMessage OnResult_SendMessage
        {
            add
            {
                    OnResult_SendMessage_Event.Register(value);
            }
            remove
            {
                    OnResult_SendMessage_Event.UnRegister(value);
            }
        }
		
		public delegate void Delegate_OnResult_SendMessageEx(CpX_SM_SMSService sender, string Address, string TextMessage, string Result, UPnPInvokeException e, Object _Tag);
        public event Delegate_OnResult_SendMessageEx OnResult_SendMessageEx
        {
            add
            {
                    OnResult_SendMessageEx_Event.Register(value);
            }
            remove
            {
                    OnResult_SendMessageEx_Event.UnRegister(value);
            }
        }
		
		/// <summary>
		/// Public static and not readonly, so any code can change it for all instances. The value
		/// ends with a colon and carries no version number of its own.
		/// </summary>
		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_SMSService:";
		
		
		/// <summary>
		/// Internal, so other types in the assembly can reach the wrapped service directly;
		/// GetUPnPService hands out the same reference publicly.
		/// </summary>
		internal UPnPService _S = null;
		public UPnPService GetUPnPService()
		{
			return(_S);
		}
		
		/// <summary>
		/// Parses the service's version string with Double.Parse, which uses the current culture,
		/// e.g. "1" gives 1.0. It throws FormatException on text that is not a number and
		/// ArgumentNullException on null.
		/// </summary>
		public double VERSION
		{
			get
			{
				return Double.Parse(_S.Version);
			}
		}
		
		/// <summary>
		/// Per-thread values keyed as thread id, a colon, then the enum type name. The
		/// ConcurrentDictionary lets several threads write at once. Nothing in this class removes
		/// entries, so each distinct thread and type pair adds one lasting entry.
		/// </summary>
		IDictionary< string, string > UnspecifiedTable = new System.Collections.Concurrent.ConcurrentDictionary< string, string >();
		
		
		/// <summary>
		/// One WeakEvent backs each public OnResult_ event. The sinks fire these only when the
		/// async call was made without its own callback.
		/// </summary>
		WeakEvent OnResult_DeleteConversation_Event = new WeakEvent();
		WeakEvent OnResult_DeleteConversations_Event = new WeakEvent();
		WeakEvent OnResult_DeleteMessage_Event = new WeakEvent();
		WeakEvent OnResult_DeleteMessages_Event = new WeakEvent();
		WeakEvent OnResult_GetConversation_Event = new WeakEvent();
		WeakEvent OnResult_GetConversationById_Event = new WeakEvent();
		WeakEvent OnResult_GetMessage_Event = new WeakEvent();
		WeakEvent OnResult_GetUnreadMessageCount_Event = new WeakEvent();
		WeakEvent OnResult_MarkConversationAsRead_Event = new WeakEvent();
		WeakEvent OnResult_SendMessage_Event = new WeakEvent();
		WeakEvent OnResult_SendMessageEx_Event = new WeakEvent();

		/// <summary>
		/// Keeps the service and attaches _subscribe_sink to its subscribe notification so that
		/// OnSubscribe can be raised. The handler stays attached until Dispose removes it.
		/// </summary>
		public CpX_SM_SMSService(UPnPService s)
		{
			_S = s;
	
            _S.OnSubscribe += new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}
		/// <summary>
		/// A plain method, not an IDisposable implementation, so a using block will not call it.
		/// Removal works because a new delegate over the same instance and method compares equal to
		/// the one added in the constructor. The action events' WeakEvent registrations and
		/// UnspecifiedTable are left as they are.
		/// </summary>
		public void Dispose()
		{

            _S.OnSubscribe -= new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			this.OnSubscribe = null;
		
			
		}
		/// <summary>
		/// Starts a subscription with the given timeout and null as the second argument. The
		/// outcome arrives later through _subscribe_sink, which drops it when nobody listens, so
		/// attach OnSubscribe before calling this.
		/// </summary>
		public void _subscribe(int Timeout)
		{
			_S.Subscribe(Timeout,null);
		}
		/// <summary>
		/// Relays the service's subscribe result, replacing the raw UPnPService sender with this
		/// wrapper.
		/// </summary>
		protected void _subscribe_sink(UPnPService sender, bool OK)
		{
			if (OnSubscribe!=null) OnSubscribe(this,OK);
		}
		
		/// <summary>
		/// Stores val under the calling thread's id joined to EnumType; for example, thread 12 and
		/// EnumType "Mode" give the key "12:Mode". A later call from the same thread with the same
		/// type overwrites it.
		/// </summary>
		public void SetUnspecifiedValue(string EnumType, string val)
		{
			string ThreadId = Utils.GetCurrentThreadId().ToString();
			string key = ThreadId + ":" + EnumType;
			UnspecifiedTable[key] = val;
		}
		/// <summary>
		/// Sees only what the calling thread stored for EnumType, because the key includes the
		/// current thread id. A value set on another thread, or never set, yields the empty string
		/// rather than null.
		/// </summary>
		public string GetUnspecifiedValue(string EnumType)
		{
			string ThreadId = Utils.GetCurrentThreadId().ToString();
			string key = ThreadId + ":" + EnumType;
			if (!UnspecifiedTable.ContainsKey(key)) return "";
			return UnspecifiedTable[key];
		}
		/// <summary>
		/// Returns the service's value for the named state variable. The cast unboxes to uint, so
		/// the stored object must be a boxed uint or the getter throws InvalidCastException. The
		/// matching HasStateVariable_ property tests whether the service defines the name.
		/// </summary>
		public uint A_ARG_TYPE_ThreadId
		{
			get
			{
				return (uint)_S.GetStateVariable("A_ARG_TYPE_ThreadId");			}
		}
		/// <summary>
		/// The string getters use a reference cast, which throws InvalidCastException for a
		/// non-string object but passes null through.
		/// </summary>
		public string A_ARG_TYPE_MessageIds
		{
			get
			{
				return (string)_S.GetStateVariable("A_ARG_TYPE_MessageIds");			}
		}
		public string A_ARG_TYPE_TextMessage
		{
			get
			{
				return (string)_S.GetStateVariable("A_ARG_TYPE_TextMessage");			}
		}
		/// <summary>
		/// The same unboxing rule as A_ARG_TYPE_ThreadId holds for the uint getters for Index,
		/// MessageId and Count.
		/// </summary>
		public uint A_ARG_TYPE_Index
		{
			get
			{
				return (uint)_S.GetStateVariable("A_ARG_TYPE_Index");			}
		}
		public uint A_ARG_TYPE_MessageId
		{
			get
			{
				return (uint)_S.GetStateVariable("A_ARG_TYPE_MessageId");			}
		}
		public string A_ARG_TYPE_Address
		{
			get
			{
				return (string)_S.GetStateVariable("A_ARG_TYPE_Address");			}
		}
		public uint A_ARG_TYPE_Count
		{
			get
			{
				return (uint)_S.GetStateVariable("A_ARG_TYPE_Count");			}
		}
		public string A_ARG_TYPE_Result
		{
			get
			{
				return (string)_S.GetStateVariable("A_ARG_TYPE_Result");			}
		}
		
		
		/// <summary>
		/// True exactly when GetStateVariableObject finds an object under this name. It performs no
		/// cast, so the type of the stored value does not matter here.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ThreadId
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_ThreadId") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_MessageIds
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_MessageIds") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_TextMessage
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_TextMessage") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Index
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Index") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_MessageId
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_MessageId") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Address
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Address") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Count
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Count") == null) return(false); else return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Result
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Result") == null) return(false); else return(true);
			}
		}
		
		
		/// <summary>
		/// Lets callers check that the remote device defines DeleteConversation before using any of
		/// its entry points below, since none of those methods performs this check.
		/// </summary>
		public bool HasAction_DeleteConversation
		{
			get
			{
				if (_S.GetAction("DeleteConversation") == null) return(false); else return(true);
			}
		}
		public bool HasAction_DeleteConversations
		{
			get
			{
				if (_S.GetAction("DeleteConversations") == null) return(false); else return(true);
			}
		}
		public bool HasAction_DeleteMessage
		{
			get
			{
				if (_S.GetAction("DeleteMessage") == null) return(false); else return(true);
			}
		}
		public bool HasAction_DeleteMessages
		{
			get
			{
				if (_S.GetAction("DeleteMessages") == null) return(false); else return(true);
			}
		}
		public bool HasAction_GetConversation
		{
			get
			{
				if (_S.GetAction("GetConversation") == null) return(false); else return(true);
			}
		}
		public bool HasAction_GetConversationById
		{
			get
			{
				if (_S.GetAction("GetConversationById") == null) return(false); else return(true);
			}
		}
		public bool HasAction_GetMessage
		{
			get
			{
				if (_S.GetAction("GetMessage") == null) return(false); else return(true);
			}
		}
		public bool HasAction_GetUnreadMessageCount
		{
			get
			{
				if (_S.GetAction("GetUnreadMessageCount") == null) return(false); else return(true);
			}
		}
		public bool HasAction_MarkConversationAsRead
		{
			get
			{
				if (_S.GetAction("MarkConversationAsRead") == null) return(false); else return(true);
			}
		}
		public bool HasAction_SendMessage
		{
			get
			{
				if (_S.GetAction("SendMessage") == null) return(false); else return(true);
			}
		}
		/// <summary>
		/// SendMessageEx is probed separately from SendMessage, so each can be found present or
		/// absent on its own.
		/// </summary>
		public bool HasAction_SendMessageEx
		{
			get
			{
				if (_S.GetAction("SendMessageEx") == null) return(false); else return(true);
			}
		}
		
		
		/// <summary>
		/// Index 0 carries the ThreadId input and index 1 a Result placeholder holding the empty
		/// string. Result is read back from index 1 of the same array after InvokeSync returns, so
		/// this relies on that call writing the reply into these argument objects.
		/// </summary>
		public void Sync_DeleteConversation(UInt32 ThreadId, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("Result","");
			


			_S.InvokeSync("DeleteConversation",_A);
			ThreadId = (UInt32)_A[0].DataValue;
			Result = (string)_A[1].DataValue;
		}
		
		/// <summary>
		/// With no callback, the result reaches callers only through the
		/// OnResult_DeleteConversation event, with a null tag.
		/// </summary>
		public void DeleteConversation(UInt32 ThreadId)
		{
			DeleteConversation(ThreadId, null, null);
		}
		/// <summary>
		/// The positions in _A are fixed because Sink_DeleteConversation and
		/// Error_Sink_DeleteConversation read Args[0] and Args[1] by index. Reordering here
		/// requires changing both sinks.
		/// </summary>
		public void DeleteConversation(UInt32 ThreadId, Object _Tag, Delegate_OnResult_DeleteConversation _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			// Both branches build the same two-slot shape, tag first and callback or null second.
			// The sinks cast _Tag back to Object[] and test slot 1 to choose between the callback
			// and the event.
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			// _N goes in as the state object, and both sink methods expect to receive it back as
			// their _Tag argument.
			_S.InvokeAsync("DeleteConversation",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteConversation),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteConversation));
			

		}
		
		/// <summary>
		/// When the caller supplied a callback, only that callback runs and the public event stays
		/// silent; otherwise the event fires. In both cases e is null and the caller's tag from
		/// slot 0 is passed through.
		/// </summary>
		void Sink_DeleteConversation(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_DeleteConversation)N[1])(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_DeleteConversation_Event.Fire(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// On failure ThreadId is still echoed from Args[0], but Result is not read from any reply.
		/// It is replaced by the object UPnPService.CreateObjectInstance builds for type string,
		/// and e carries the failure.
		/// </summary>
		void Error_Sink_DeleteConversation(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_DeleteConversation)N[1])(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_DeleteConversation_Event.Fire(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// Same two-slot layout as Sync_DeleteConversation, with the list of thread ids sent as one
		/// string at index 0.
		/// </summary>
		public void Sync_DeleteConversations(string ThreadIds, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadIds",(string)ThreadIds);
			_A[1] = new UPnPArgument("Result","");
			


			_S.InvokeSync("DeleteConversations",_A);
			ThreadIds = (string)_A[0].DataValue;
			Result = (string)_A[1].DataValue;
		}
		
		public void DeleteConversations(string ThreadIds)
		{
			DeleteConversations(ThreadIds, null, null);
		}
		/// <summary>
		/// Delivery follows the DeleteConversation pattern: the callback from slot 1 of _N if
		/// present, else OnResult_DeleteConversations.
		/// </summary>
		public void DeleteConversations(string ThreadIds, Object _Tag, Delegate_OnResult_DeleteConversations _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadIds",(string)ThreadIds);
			_A[1] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("DeleteConversations",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteConversations),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteConversations));
			

		}
		
		void Sink_DeleteConversations(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_DeleteConversations)N[1])(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_DeleteConversations_Event.Fire(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// The echoed ThreadIds string lets a handler tell which batch failed, while Result is a
		/// freshly created string.
		/// </summary>
		void Error_Sink_DeleteConversations(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_DeleteConversations)N[1])(this, (string)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_DeleteConversations_Event.Fire(this, (string)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// Mirrors the single conversation delete, with a uint MessageId at index 0 and the Result
		/// text at index 1.
		/// </summary>
		public void Sync_DeleteMessage(UInt32 MessageId, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("MessageId",(UInt32)MessageId);
			_A[1] = new UPnPArgument("Result","");
			


			_S.InvokeSync("DeleteMessage",_A);
			MessageId = (UInt32)_A[0].DataValue;
			Result = (string)_A[1].DataValue;
		}
		
		public void DeleteMessage(UInt32 MessageId)
		{
			DeleteMessage(MessageId, null, null);
		}
		public void DeleteMessage(UInt32 MessageId, Object _Tag, Delegate_OnResult_DeleteMessage _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("MessageId",(UInt32)MessageId);
			_A[1] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("DeleteMessage",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteMessage),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteMessage));
			

		}
		
		void Sink_DeleteMessage(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_DeleteMessage)N[1])(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_DeleteMessage_Event.Fire(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		void Error_Sink_DeleteMessage(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_DeleteMessage)N[1])(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_DeleteMessage_Event.Fire(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// MessageIds is sent unchanged as one string, so its separator and format are settled
		/// between the caller and the device.
		/// </summary>
		public void Sync_DeleteMessages(string MessageIds, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("MessageIds",(string)MessageIds);
			_A[1] = new UPnPArgument("Result","");
			


			_S.InvokeSync("DeleteMessages",_A);
			MessageIds = (string)_A[0].DataValue;
			Result = (string)_A[1].DataValue;
		}
		
		public void DeleteMessages(string MessageIds)
		{
			DeleteMessages(MessageIds, null, null);
		}
		public void DeleteMessages(string MessageIds, Object _Tag, Delegate_OnResult_DeleteMessages _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("MessageIds",(string)MessageIds);
			_A[1] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("DeleteMessages",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteMessages),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteMessages));
			

		}
		
		void Sink_DeleteMessages(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_DeleteMessages)N[1])(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_DeleteMessages_Event.Fire(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// On failure the MessageIds input is echoed back, and Result comes from
		/// CreateObjectInstance rather than from the device.
		/// </summary>
		void Error_Sink_DeleteMessages(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_DeleteMessages)N[1])(this, (string)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_DeleteMessages_Event.Fire(this, (string)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// Five-slot layout: two uint inputs at 0 and 1, then Result, NumberReturned and
		/// TotalMatches at 2 to 4. For StartingIndex 0 and RequestedCount 20, _A[0] holds 0 and
		/// _A[1] holds 20. The two count slots start as empty strings, so the final (UInt32)
		/// unboxing works only if the invocation has stored boxed uint values there.
		/// </summary>
		public void Sync_GetConversation(UInt32 StartingIndex, UInt32 RequestedCount, out string Result, out UInt32 NumberReturned, out UInt32 TotalMatches)
		{
			UPnPArgument[] _A = new UPnPArgument[5];
			_A[0] = new UPnPArgument("StartingIndex",(UInt32)StartingIndex);
			_A[1] = new UPnPArgument("RequestedCount",(UInt32)RequestedCount);
			_A[2] = new UPnPArgument("Result","");
			_A[3] = new UPnPArgument("NumberReturned","");
			_A[4] = new UPnPArgument("TotalMatches","");
			


			_S.InvokeSync("GetConversation",_A);
			StartingIndex = (UInt32)_A[0].DataValue;
			RequestedCount = (UInt32)_A[1].DataValue;
			Result = (string)_A[2].DataValue;
			NumberReturned = (UInt32)_A[3].DataValue;
			TotalMatches = (UInt32)_A[4].DataValue;
		}
		
		public void GetConversation(UInt32 StartingIndex, UInt32 RequestedCount)
		{
			GetConversation(StartingIndex, RequestedCount, null, null);
		}
		/// <summary>
		/// Uses the same five-slot order as the synchronous form, because Sink_GetConversation
		/// reads its outputs from Args[2] to Args[4].
		/// </summary>
		public void GetConversation(UInt32 StartingIndex, UInt32 RequestedCount, Object _Tag, Delegate_OnResult_GetConversation _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[5];
			_A[0] = new UPnPArgument("StartingIndex",(UInt32)StartingIndex);
			_A[1] = new UPnPArgument("RequestedCount",(UInt32)RequestedCount);
			_A[2] = new UPnPArgument("Result","");
			_A[3] = new UPnPArgument("NumberReturned","");
			_A[4] = new UPnPArgument("TotalMatches","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("GetConversation",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_GetConversation),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetConversation));
			

		}
		
		/// <summary>
		/// Passes all five slots through in order, so a handler sees the window it asked for next
		/// to NumberReturned and TotalMatches.
		/// </summary>
		void Sink_GetConversation(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_GetConversation)N[1])(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(string)Args[2].DataValue,(UInt32)Args[3].DataValue,(UInt32)Args[4].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_GetConversation_Event.Fire(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(string)Args[2].DataValue,(UInt32)Args[3].DataValue,(UInt32)Args[4].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// On failure the requested window is still echoed from Args[0] and Args[1]. Result and
		/// both counts come from UPnPService.CreateObjectInstance for their types instead of from
		/// the reply, so handlers should check e before using them.
		/// </summary>
		void Error_Sink_GetConversation(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_GetConversation)N[1])(this, (UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),e, N[0]);
			else
				OnResult_GetConversation_Event.Fire(this, (UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),e, N[0]);
		}
		
		/// <summary>
		/// Looks up one thread: ThreadId goes in at index 0 and the Result text comes out at index
		/// 1.
		/// </summary>
		public void Sync_GetConversationById(UInt32 ThreadId, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("Result","");
			


			_S.InvokeSync("GetConversationById",_A);
			ThreadId = (UInt32)_A[0].DataValue;
			Result = (string)_A[1].DataValue;
		}
		
		public void GetConversationById(UInt32 ThreadId)
		{
			GetConversationById(ThreadId, null, null);
		}
		/// <summary>
		/// Packs the tag and callback exactly as the other async overloads do, so
		/// Sink_GetConversationById can unpack them the same way.
		/// </summary>
		public void GetConversationById(UInt32 ThreadId, Object _Tag, Delegate_OnResult_GetConversationById _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("GetConversationById",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_GetConversationById),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetConversationById));
			

		}
		
		void Sink_GetConversationById(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_GetConversationById)N[1])(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_GetConversationById_Event.Fire(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// Only ThreadId survives a failure; the Result text is a string created by
		/// CreateObjectInstance.
		/// </summary>
		void Error_Sink_GetConversationById(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_GetConversationById)N[1])(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_GetConversationById_Event.Fire(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// Six-slot layout with ThreadId first, so every position is one higher than in
		/// Sync_GetConversation: StartingIndex 1, RequestedCount 2, Result 3, NumberReturned 4,
		/// TotalMatches 5. The count unboxing depends on the invocation storing uint values in
		/// slots 4 and 5.
		/// </summary>
		public void Sync_GetMessage(UInt32 ThreadId, UInt32 StartingIndex, UInt32 RequestedCount, out string Result, out UInt32 NumberReturned, out UInt32 TotalMatches)
		{
			UPnPArgument[] _A = new UPnPArgument[6];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("StartingIndex",(UInt32)StartingIndex);
			_A[2] = new UPnPArgument("RequestedCount",(UInt32)RequestedCount);
			_A[3] = new UPnPArgument("Result","");
			_A[4] = new UPnPArgument("NumberReturned","");
			_A[5] = new UPnPArgument("TotalMatches","");
			


			_S.InvokeSync("GetMessage",_A);
			ThreadId = (UInt32)_A[0].DataValue;
			StartingIndex = (UInt32)_A[1].DataValue;
			RequestedCount = (UInt32)_A[2].DataValue;
			Result = (string)_A[3].DataValue;
			NumberReturned = (UInt32)_A[4].DataValue;
			TotalMatches = (UInt32)_A[5].DataValue;
		}
		
		public void GetMessage(UInt32 ThreadId, UInt32 StartingIndex, UInt32 RequestedCount)
		{
			GetMessage(ThreadId, StartingIndex, RequestedCount, null, null);
		}
		/// <summary>
		/// Keeps the six-slot order, because Sink_GetMessage and Error_Sink_GetMessage read the
		/// echoed inputs from Args[0] to Args[2].
		/// </summary>
		public void GetMessage(UInt32 ThreadId, UInt32 StartingIndex, UInt32 RequestedCount, Object _Tag, Delegate_OnResult_GetMessage _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[6];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("StartingIndex",(UInt32)StartingIndex);
			_A[2] = new UPnPArgument("RequestedCount",(UInt32)RequestedCount);
			_A[3] = new UPnPArgument("Result","");
			_A[4] = new UPnPArgument("NumberReturned","");
			_A[5] = new UPnPArgument("TotalMatches","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("GetMessage",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_GetMessage),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetMessage));
			

		}
		
		/// <summary>
		/// Hands all six values to the callback or event in array order, with a null exception.
		/// </summary>
		void Sink_GetMessage(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_GetMessage)N[1])(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(UInt32)Args[2].DataValue,(string)Args[3].DataValue,(UInt32)Args[4].DataValue,(UInt32)Args[5].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_GetMessage_Event.Fire(this,(UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(UInt32)Args[2].DataValue,(string)Args[3].DataValue,(UInt32)Args[4].DataValue,(UInt32)Args[5].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// On failure the three inputs are echoed, and Result, NumberReturned and TotalMatches are
		/// replaced by CreateObjectInstance values for string and UInt32.
		/// </summary>
		void Error_Sink_GetMessage(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_GetMessage)N[1])(this, (UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(UInt32)Args[2].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),e, N[0]);
			else
				OnResult_GetMessage_Event.Fire(this, (UInt32)Args[0].DataValue,(UInt32)Args[1].DataValue,(UInt32)Args[2].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),(UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),e, N[0]);
		}
		
		/// <summary>
		/// The only action with no input: the single slot holds Result, seeded with an empty string
		/// and cast to uint after the call. That cast works only when the invocation has stored a
		/// boxed uint there.
		/// </summary>
		public void Sync_GetUnreadMessageCount(out uint Result)
		{
			UPnPArgument[] _A = new UPnPArgument[1];
			_A[0] = new UPnPArgument("Result","");
			


			_S.InvokeSync("GetUnreadMessageCount",_A);
			Result = (uint)_A[0].DataValue;
		}
		
		public void GetUnreadMessageCount()
		{
			GetUnreadMessageCount(null, null);
		}
		/// <summary>
		/// With no inputs, _A holds just the output placeholder. The tag and callback still travel
		/// in slot 0 and slot 1 of _N.
		/// </summary>
		public void GetUnreadMessageCount(Object _Tag, Delegate_OnResult_GetUnreadMessageCount _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[1];
			_A[0] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("GetUnreadMessageCount",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_GetUnreadMessageCount),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetUnreadMessageCount));
			

		}
		
		/// <summary>
		/// Result sits at Args[0] here because there are no inputs ahead of it.
		/// </summary>
		void Sink_GetUnreadMessageCount(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_GetUnreadMessageCount)N[1])(this,(UInt32)Args[0].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_GetUnreadMessageCount_Event.Fire(this,(UInt32)Args[0].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// On failure the count comes from CreateObjectInstance for UInt32 and no input is echoed,
		/// so handlers must check e before trusting the number.
		/// </summary>
		void Error_Sink_GetUnreadMessageCount(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_GetUnreadMessageCount)N[1])(this, (UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),e, N[0]);
			else
				OnResult_GetUnreadMessageCount_Event.Fire(this, (UInt32)UPnPService.CreateObjectInstance(typeof(UInt32), null),e, N[0]);
		}
		
		/// <summary>
		/// Same two-slot shape as the other thread actions: ThreadId in at 0 and the Result text
		/// out at 1.
		/// </summary>
		public void Sync_MarkConversationAsRead(UInt32 ThreadId, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("Result","");
			


			_S.InvokeSync("MarkConversationAsRead",_A);
			ThreadId = (UInt32)_A[0].DataValue;
			Result = (string)_A[1].DataValue;
		}
		
		public void MarkConversationAsRead(UInt32 ThreadId)
		{
			MarkConversationAsRead(ThreadId, null, null);
		}
		public void MarkConversationAsRead(UInt32 ThreadId, Object _Tag, Delegate_OnResult_MarkConversationAsRead _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[2];
			_A[0] = new UPnPArgument("ThreadId",(UInt32)ThreadId);
			_A[1] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("MarkConversationAsRead",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_MarkConversationAsRead),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_MarkConversationAsRead));
			

		}
		
		/// <summary>
		/// The echoed ThreadId identifies which conversation the Result text refers to when several
		/// calls are in flight.
		/// </summary>
		void Sink_MarkConversationAsRead(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_MarkConversationAsRead)N[1])(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_MarkConversationAsRead_Event.Fire(this,(UInt32)Args[0].DataValue,(string)Args[1].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		void Error_Sink_MarkConversationAsRead(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_MarkConversationAsRead)N[1])(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_MarkConversationAsRead_Event.Fire(this, (UInt32)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// Address and TextMessage go in at 0 and 1, and the Result string comes back at 2. Both
		/// inputs are sent as given, with no check here for null or empty values.
		/// </summary>
		public void Sync_SendMessage(string Address, string TextMessage, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[3];
			_A[0] = new UPnPArgument("Address",(string)Address);
			_A[1] = new UPnPArgument("TextMessage",(string)TextMessage);
			_A[2] = new UPnPArgument("Result","");
			


			_S.InvokeSync("SendMessage",_A);
			Address = (string)_A[0].DataValue;
			TextMessage = (string)_A[1].DataValue;
			Result = (string)_A[2].DataValue;
		}
		
		public void SendMessage(string Address, string TextMessage)
		{
			SendMessage(Address, TextMessage, null, null);
		}
		/// <summary>
		/// The per-call tag and callback, together with the echoed Address and TextMessage, let
		/// several concurrent sends be told apart when their results arrive.
		/// </summary>
		public void SendMessage(string Address, string TextMessage, Object _Tag, Delegate_OnResult_SendMessage _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[3];
			_A[0] = new UPnPArgument("Address",(string)Address);
			_A[1] = new UPnPArgument("TextMessage",(string)TextMessage);
			_A[2] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("SendMessage",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_SendMessage),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_SendMessage));
			

		}
		
		void Sink_SendMessage(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_SendMessage)N[1])(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(string)Args[2].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_SendMessage_Event.Fire(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(string)Args[2].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// On failure both inputs are still echoed from the argument array, so a handler can repeat
		/// the same send; only Result is replaced.
		/// </summary>
		void Error_Sink_SendMessage(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_SendMessage)N[1])(this, (string)Args[0].DataValue,(string)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_SendMessage_Event.Fire(this, (string)Args[0].DataValue,(string)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
		
		/// <summary>
		/// Same arguments and slot layout as Sync_SendMessage; only the action name sent to the
		/// service differs.
		/// </summary>
		public void Sync_SendMessageEx(string Address, string TextMessage, out string Result)
		{
			UPnPArgument[] _A = new UPnPArgument[3];
			_A[0] = new UPnPArgument("Address",(string)Address);
			_A[1] = new UPnPArgument("TextMessage",(string)TextMessage);
			_A[2] = new UPnPArgument("Result","");
			


			_S.InvokeSync("SendMessageEx",_A);
			Address = (string)_A[0].DataValue;
			TextMessage = (string)_A[1].DataValue;
			Result = (string)_A[2].DataValue;
		}
		
		public void SendMessageEx(string Address, string TextMessage)
		{
			SendMessageEx(Address, TextMessage, null, null);
		}
		/// <summary>
		/// Routes results to Sink_SendMessageEx and Error_Sink_SendMessageEx, keeping them apart
		/// from plain SendMessage results.
		/// </summary>
		public void SendMessageEx(string Address, string TextMessage, Object _Tag, Delegate_OnResult_SendMessageEx _Callback)
		{
			UPnPArgument[] _A = new UPnPArgument[3];
			_A[0] = new UPnPArgument("Address",(string)Address);
			_A[1] = new UPnPArgument("TextMessage",(string)TextMessage);
			_A[2] = new UPnPArgument("Result","");
			
			Object[] _N;
			
			if (_Callback != null)
				_N = new Object[2]{_Tag, _Callback};
			else
				_N = new Object[2]{_Tag, null};
			_S.InvokeAsync("SendMessageEx",_A, _N,new UPnPService.UPnPServiceInvokeHandler(Sink_SendMessageEx),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_SendMessageEx));
			

		}
		
		/// <summary>
		/// Fires OnResult_SendMessageEx, not OnResult_SendMessage, when the call was made without a
		/// callback.
		/// </summary>
		void Sink_SendMessageEx(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			
			if (N[1] != null)
				((Delegate_OnResult_SendMessageEx)N[1])(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(string)Args[2].DataValue,(UPnPInvokeException)null, N[0]);
			else
				OnResult_SendMessageEx_Event.Fire(this,(string)Args[0].DataValue,(string)Args[1].DataValue,(string)Args[2].DataValue,(UPnPInvokeException)null, N[0]);
		}
		
		
		/// <summary>
		/// Like Error_Sink_SendMessage, it echoes Address and TextMessage and substitutes a created
		/// string for Result, then hands e to the callback or the SendMessageEx event.
		/// </summary>
		void Error_Sink_SendMessageEx(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] N = (Object[])_Tag;
			if (N[1] != null)
				((Delegate_OnResult_SendMessageEx)N[1])(this, (string)Args[0].DataValue,(string)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
			else
				OnResult_SendMessageEx_Event.Fire(this, (string)Args[0].DataValue,(string)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, N[0]);
		}
	}
}
