/*
 * Wraps one UPnPService as a client for four actions, ConnectDevice, DisconnectDevice,
 * QueryWifiDisplayOn and ScanWifiDisplay, each callable as a blocking Sync_ method or
 * asynchronously. An async call sends the caller's tag and optional callback as a two-element
 * array through InvokeAsync. The matching Sink_ or Error_Sink_ method unpacks that array, calls
 * the callback if one was given, and otherwise fires that action's WeakEvent. Outputs are unboxed
 * to Int32 or Boolean, so the service must supply values of exactly those types. OnSubscribe
 * relays subscription outcomes from the service until Dispose detaches the constructor's hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using OpenSource.Utilities;
namespace OpenSource.UPnP.AV
{
	public class CpX_SM_MiraCastService
	{
		public delegate void SubscribeHandler(CpX_SM_MiraCastService sender,bool Success);
		public event SubscribeHandler OnSubscribe;
	
		public delegate void Delegate_OnResult_ConnectDevice(CpX_SM_MiraCastService sender,string DeviceName,int Result,UPnPInvokeException e,Object _Tag);
		public delegate void Delegate_OnResult_DisconnectDevice(CpX_SM_MiraCastService sender,int Result,UPnPInvokeException e,Object _Tag);
		public delegate void Delegate_OnResult_QueryWifiDisplayOn(CpX_SM_MiraCastService sender,bool Result,UPnPInvokeException e,Object _Tag);
		public delegate void Delegate_OnResult_ScanWifiDisplay(CpX_SM_MiraCastService sender,int Result,UPnPInvokeException e,Object _Tag);

		internal UPnPService _S;
		/// <summary>
		/// Per-thread string store: keys are the current thread id, a colon and the EnumType name,
		/// so each thread sees only its own values.
		/// </summary>
		private IDictionary<String,String> UnspecifiedTable = new ConcurrentDictionary<String,String>();
	
		public UPnPService GetUPnPService()
		{
			return(_S);
		}
		public double VERSION
		{
			get
			{
				// Throws FormatException when the service's Version string is not a number;
				// parsing follows the current culture.
				return Double.Parse(_S.Version);
			}
		}
		
		/// <summary>
		/// Receives ConnectDevice results only from async calls made without a callback.
		/// </summary>
		private WeakEvent OnResult_ConnectDevice_Event = new WeakEvent();
		public event Delegate_OnResult_ConnectDevice OnResult_ConnectDevice
		{

			add
			{
				OnResult_ConnectDevice_Event.Register(value);
			}
			remove
			{
				OnResult_ConnectDevice_Event.UnRegister(value);
			}
		}

		private WeakEvent OnResult_DisconnectDevice_Event = new WeakEvent();
		public event Delegate_OnResult_DisconnectDevice OnResult_DisconnectDevice
		{

			add
			{
				OnResult_DisconnectDevice_Event.Register(value);
			}
			remove
			{
				OnResult_DisconnectDevice_Event.UnRegister(value);
			}
		}

		private WeakEvent OnResult_QueryWifiDisplayOn_Event = new WeakEvent();
		public event Delegate_OnResult_QueryWifiDisplayOn OnResult_QueryWifiDisplayOn
		{

			add
			{
				OnResult_QueryWifiDisplayOn_Event.Register(value);
			}
			remove
			{
				OnResult_QueryWifiDisplayOn_Event.UnRegister(value);
			}
		}

		private WeakEvent OnResult_ScanWifiDisplay_Event = new WeakEvent();
		public event Delegate_OnResult_ScanWifiDisplay OnResult_ScanWifiDisplay
		{

			add
			{
				OnResult_ScanWifiDisplay_Event.Register(value);
			}
			remove
			{
				OnResult_ScanWifiDisplay_Event.UnRegister(value);
			}
		}

		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_MiraCastService:";
		public CpX_SM_MiraCastService(UPnPService s)
		{
			// The hook on the service's OnSubscribe is attached here and must be removed by
			// Dispose.
			_S=s;
			_S.OnSubscribe+=new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}
		public void Dispose()
		{
			// An equal delegate built from the same instance and method removes the constructor's
			// handler; then every OnSubscribe listener is dropped.
			_S.OnSubscribe-=new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			OnSubscribe=null;
		}
		public void _subscribe(int Timeout)
		{
			// Returns before the subscription completes; success or failure comes back through
			// _subscribe_sink.
			_S.Subscribe(Timeout,null);
		}

		protected void _subscribe_sink(UPnPService sender,bool OK)
		{
			if(OnSubscribe!=null)
			{
				OnSubscribe(this,OK);
			}
		}
		public void SetUnspecifiedValue(string EnumType,string val)
		{
			// Example: on thread 5 with EnumType "A_ARG_TYPE_Result" the key is
			// "5:A_ARG_TYPE_Result".
			String Key=Utils.GetCurrentThreadId().ToString()+":"+EnumType;
			UnspecifiedTable[Key] = val;
		}
		public String GetUnspecifiedValue(string EnumType)
		{
			String Key=Utils.GetCurrentThreadId().ToString()+":"+EnumType;
			// A type not yet set on this thread returns the empty string.
			if(UnspecifiedTable.ContainsKey(Key)==false) return("");
			return(UnspecifiedTable[Key]);
		}
public System.String A_ARG_TYPE_DeviceName
{
	get
	{
		return((System.String)_S.GetStateVariable("A_ARG_TYPE_DeviceName"));
	}
}
public System.Boolean A_ARG_TYPE_Boolean
{
	get
	{
		// Unboxing to Boolean throws NullReferenceException if the service has no value and
		// InvalidCastException if it holds another type, such as a string.
		return((System.Boolean)_S.GetStateVariable("A_ARG_TYPE_Boolean"));
	}
}
public System.Int32 A_ARG_TYPE_Result
{
	get
	{
		// Same unboxing rule as above, but for Int32: a null or non-Int32 value makes this getter
		// throw.
		return((System.Int32)_S.GetStateVariable("A_ARG_TYPE_Result"));
	}
}
public bool HasStateVariable_A_ARG_TYPE_DeviceName
{
	get
	{
		// True when the lookup of this state variable returns an object; false on null.
		if(_S.GetStateVariableObject("A_ARG_TYPE_DeviceName")==null) return(false);
		return(true);
	}
}
public bool HasStateVariable_A_ARG_TYPE_Boolean
{
	get
	{
		if(_S.GetStateVariableObject("A_ARG_TYPE_Boolean")==null) return(false);
		return(true);
	}
}
public bool HasStateVariable_A_ARG_TYPE_Result
{
	get
	{
		if(_S.GetStateVariableObject("A_ARG_TYPE_Result")==null) return(false);
		return(true);
	}
}

		public bool HasAction_ConnectDevice
		{
			get
			{
				// Checks the service description for the action, so a caller can avoid invoking
				// one the device lacks.
				if(_S.GetAction("ConnectDevice")==null) return(false);
				return(true);
			}
		}

		public bool HasAction_DisconnectDevice
		{
			get
			{
				if(_S.GetAction("DisconnectDevice")==null) return(false);
				return(true);
			}
		}

		public bool HasAction_QueryWifiDisplayOn
		{
			get
			{
				if(_S.GetAction("QueryWifiDisplayOn")==null) return(false);
				return(true);
			}
		}

		public bool HasAction_ScanWifiDisplay
		{
			get
			{
				if(_S.GetAction("ScanWifiDisplay")==null) return(false);
				return(true);
			}
		}

		public void Sync_ConnectDevice(System.String DeviceName,out System.Int32 Result)
		{
			// Slot 0 holds DeviceName and slot 1 Result; the sinks rely on these indexes.
			UPnPArgument[] UPnPargs = new UPnPArgument[2];
			UPnPargs[0]=new UPnPArgument("DeviceName",DeviceName);
			UPnPargs[1]=new UPnPArgument("Result","");
			_S.InvokeSync("ConnectDevice",UPnPargs);
			DeviceName = (System.String)UPnPargs[0].DataValue;
			// Result was sent as an empty string, so this unboxing works only if the call left an
			// Int32 in the slot; anything else throws InvalidCastException.
			Result = (System.Int32)UPnPargs[1].DataValue;
		}

		public void ConnectDevice(System.String DeviceName)
		{
			// Without a callback the outcome goes to the OnResult_ConnectDevice listeners.
			ConnectDevice(DeviceName,null,null);
		}


		public void ConnectDevice(System.String DeviceName,Object _Tag,Delegate_OnResult_ConnectDevice _Callback)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[2];
			UPnPargs[0]=new UPnPArgument("DeviceName",DeviceName);
			UPnPargs[1]=new UPnPArgument("Result","");
			// The array holds the tag at index 0 and the callback at index 1, as each sink
			// expects.
			_S.InvokeAsync("ConnectDevice",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_ConnectDevice),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_ConnectDevice));
		}
		private void Sink_ConnectDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			// When a callback came with the call, only it runs and the event is not fired.
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_ConnectDevice)TagArray[1])(this,(System.String)Args[0].DataValue,(System.Int32)Args[1].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_ConnectDevice_Event.Fire(this,(System.String)Args[0].DataValue,(System.Int32)Args[1].DataValue,null,TagArray[0]);
		}
		/// <summary>
		/// Failure path: DeviceName is still read from Args[0], Result is an Int32 from
		/// CreateObjectInstance, and e carries the error.
		/// </summary>
		private void Error_Sink_ConnectDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_ConnectDevice)TagArray[1])(this,(System.String)Args[0].DataValue,(System.Int32)UPnPService.CreateObjectInstance(typeof(System.Int32),null),e,TagArray[0]);
				return;
			}
			OnResult_ConnectDevice_Event.Fire(this,(System.String)Args[0].DataValue,(System.Int32)UPnPService.CreateObjectInstance(typeof(System.Int32),null),e,TagArray[0]);
		}

		public void Sync_DisconnectDevice(out System.Int32 Result)
		{
			// DisconnectDevice sends no inputs, so the only slot, index 0, is the Result output.
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeSync("DisconnectDevice",UPnPargs);
			Result = (System.Int32)UPnPargs[0].DataValue;
		}

		public void DisconnectDevice()
		{
			DisconnectDevice(null,null);
		}


		public void DisconnectDevice(Object _Tag,Delegate_OnResult_DisconnectDevice _Callback)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeAsync("DisconnectDevice",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_DisconnectDevice),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DisconnectDevice));
		}
		private void Sink_DisconnectDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			// Args[0] is Result here because it is the only argument this action has.
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_DisconnectDevice)TagArray[1])(this,(System.Int32)Args[0].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_DisconnectDevice_Event.Fire(this,(System.Int32)Args[0].DataValue,null,TagArray[0]);
		}
		private void Error_Sink_DisconnectDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			// On error, an Int32 made by CreateObjectInstance stands in for the result and e
			// reports the failure.
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_DisconnectDevice)TagArray[1])(this,(System.Int32)UPnPService.CreateObjectInstance(typeof(System.Int32),null),e,TagArray[0]);
				return;
			}
			OnResult_DisconnectDevice_Event.Fire(this,(System.Int32)UPnPService.CreateObjectInstance(typeof(System.Int32),null),e,TagArray[0]);
		}

		public void Sync_QueryWifiDisplayOn(out System.Boolean Result)
		{
			// The single slot is read back as Boolean; a non-Boolean value left there makes the
			// unboxing throw.
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeSync("QueryWifiDisplayOn",UPnPargs);
			Result = (System.Boolean)UPnPargs[0].DataValue;
		}

		public void QueryWifiDisplayOn()
		{
			QueryWifiDisplayOn(null,null);
		}


		public void QueryWifiDisplayOn(Object _Tag,Delegate_OnResult_QueryWifiDisplayOn _Callback)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeAsync("QueryWifiDisplayOn",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_QueryWifiDisplayOn),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_QueryWifiDisplayOn));
		}
		private void Sink_QueryWifiDisplayOn(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			// The Boolean result and the caller's tag go to the callback if one was given,
			// otherwise to the event.
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_QueryWifiDisplayOn)TagArray[1])(this,(System.Boolean)Args[0].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_QueryWifiDisplayOn_Event.Fire(this,(System.Boolean)Args[0].DataValue,null,TagArray[0]);
		}
		private void Error_Sink_QueryWifiDisplayOn(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			// The error path passes a Boolean from CreateObjectInstance together with the
			// exception e.
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_QueryWifiDisplayOn)TagArray[1])(this,(System.Boolean)UPnPService.CreateObjectInstance(typeof(System.Boolean),null),e,TagArray[0]);
				return;
			}
			OnResult_QueryWifiDisplayOn_Event.Fire(this,(System.Boolean)UPnPService.CreateObjectInstance(typeof(System.Boolean),null),e,TagArray[0]);
		}

		public void Sync_ScanWifiDisplay(out System.Int32 Result)
		{
			// Same single-slot layout as DisconnectDevice, read back as Int32 after the blocking
			// call.
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeSync("ScanWifiDisplay",UPnPargs);
			Result = (System.Int32)UPnPargs[0].DataValue;
		}

		public void ScanWifiDisplay()
		{
			ScanWifiDisplay(null,null);
		}


		public void ScanWifiDisplay(Object _Tag,Delegate_OnResult_ScanWifiDisplay _Callback)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeAsync("ScanWifiDisplay",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_ScanWifiDisplay),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_ScanWifiDisplay));
		}
		private void Sink_ScanWifiDisplay(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			// Unpacks the tag array and routes the Int32 result to the callback or, if none was
			// given, to the OnResult_ScanWifiDisplay listeners.
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_ScanWifiDisplay)TagArray[1])(this,(System.Int32)Args[0].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_ScanWifiDisplay_Event.Fire(this,(System.Int32)Args[0].DataValue,null,TagArray[0]);
		}
		private void Error_Sink_ScanWifiDisplay(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			// On error the listeners or callback receive an Int32 from CreateObjectInstance and
			// the exception e, never a value from Args.
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_ScanWifiDisplay)TagArray[1])(this,(System.Int32)UPnPService.CreateObjectInstance(typeof(System.Int32),null),e,TagArray[0]);
				return;
			}
			OnResult_ScanWifiDisplay_Event.Fire(this,(System.Int32)UPnPService.CreateObjectInstance(typeof(System.Int32),null),e,TagArray[0]);
		}
	}
}
