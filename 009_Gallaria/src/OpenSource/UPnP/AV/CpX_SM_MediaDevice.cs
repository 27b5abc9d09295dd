/*
 * Wraps one UPnPService as a client for three actions, GetDeviceInformation, RegisterDevice and
 * UnregisterDevice, each callable as a blocking Sync_ method or asynchronously. An async call
 * packs the caller's tag and optional callback into a two-element object array and passes it to
 * InvokeAsync. The matching Sink_ or Error_Sink_ method gets that array back, calls the callback
 * if one was given, and otherwise fires that action's WeakEvent. The constructor hooks the
 * service's OnSubscribe so results of _subscribe are relayed to this wrapper's OnSubscribe, and
 * Dispose removes that hook. Checks for state variables and actions ask the service on every
 * access.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using OpenSource.Utilities;
namespace OpenSource.UPnP.AV
{
	public class CpX_SM_MediaDevice
	{
		public delegate void SubscribeHandler(CpX_SM_MediaDevice sender,bool Success);
		public event SubscribeHandler OnSubscribe;
	
		public delegate void Delegate_OnResult_GetDeviceInformation(CpX_SM_MediaDevice sender,string Result,UPnPInvokeException e,Object _Tag);
		public delegate void Delegate_OnResult_RegisterDevice(CpX_SM_MediaDevice sender,string DeviceID,string Result,UPnPInvokeException e,Object _Tag);
		public delegate void Delegate_OnResult_UnregisterDevice(CpX_SM_MediaDevice sender,string DeviceID,string Result,UPnPInvokeException e,Object _Tag);

		internal UPnPService _S;
		/// <summary>
		/// Holds per-thread strings keyed by the current thread id, a colon and the EnumType name,
		/// so a value set on one thread is not seen by another. The concurrent dictionary lets
		/// several threads write at the same time.
		/// </summary>
		private IDictionary<String,String> UnspecifiedTable = new ConcurrentDictionary<String,String>();
	
		public UPnPService GetUPnPService()
		{
			return(_S);
		}
		/// <summary>
		/// Double.Parse uses the current culture and throws FormatException if the service's
		/// Version string is not a number.
		/// </summary>
		public double VERSION
		{
			get
			{
				return Double.Parse(_S.Version);
			}
		}
		
		/// <summary>
		/// Listeners here receive GetDeviceInformation results only for async calls made without a
		/// callback; a callback passed to the call replaces them for that call.
		/// </summary>
		private WeakEvent OnResult_GetDeviceInformation_Event = new WeakEvent();
		public event Delegate_OnResult_GetDeviceInformation OnResult_GetDeviceInformation
		{

			add
			{
				OnResult_GetDeviceInformation_Event.Register(value);
			}
			remove
			{
				OnResult_GetDeviceInformation_Event.UnRegister(value);
			}
		}

		private WeakEvent OnResult_RegisterDevice_Event = new WeakEvent();
		public event Delegate_OnResult_RegisterDevice OnResult_RegisterDevice
		{

			add
			{
				OnResult_RegisterDevice_Event.Register(value);
			}
			remove
			{
				OnResult_RegisterDevice_Event.UnRegister(value);
			}
		}

		private WeakEvent OnResult_UnregisterDevice_Event = new WeakEvent();
		public event Delegate_OnResult_UnregisterDevice OnResult_UnregisterDevice
		{

			add
			{
				OnResult_UnregisterDevice_Event.Register(value);
			}
			remove
			{
				OnResult_UnregisterDevice_Event.UnRegister(value);
			}
		}

		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_MediaDevice:";
		/// <summary>
		/// The subscribe hook is attached at once so that results of _subscribe can reach
		/// OnSubscribe; call Dispose to detach it.
		/// </summary>
		public CpX_SM_MediaDevice(UPnPService s)
		{
			_S=s;
			_S.OnSubscribe+=new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}
		public void Dispose()
		{
			// A new delegate built from the same instance and method compares equal to the one
			// added in the constructor, so this removal finds it. Setting OnSubscribe to null then
			// drops every listener of this wrapper.
			_S.OnSubscribe-=new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			OnSubscribe=null;
		}
		public void _subscribe(int Timeout)
		{
			// Only starts the subscription; the outcome arrives later through _subscribe_sink as a
			// success flag.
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
			// Example: on thread 12 with EnumType "Result" the key is "12:Result"; a later call on
			// the same thread with the same type overwrites it.
			String Key=Utils.GetCurrentThreadId().ToString()+":"+EnumType;
			UnspecifiedTable[Key] = val;
		}
		public String GetUnspecifiedValue(string EnumType)
		{
			String Key=Utils.GetCurrentThreadId().ToString()+":"+EnumType;
			// A type never set on the calling thread yields the empty string, not null.
			if(UnspecifiedTable.ContainsKey(Key)==false) return("");
			return(UnspecifiedTable[Key]);
		}
public System.String A_ARG_TYPE_DeviceInformation
{
	get
	{
		// Returns the service's stored value cast to string; a value of another type throws
		// InvalidCastException.
		return((System.String)_S.GetStateVariable("A_ARG_TYPE_DeviceInformation"));
	}
}
public System.String A_ARG_TYPE_Result
{
	get
	{
		return((System.String)_S.GetStateVariable("A_ARG_TYPE_Result"));
	}
}
public System.String A_ARG_TYPE_DeviceID
{
	get
	{
		return((System.String)_S.GetStateVariable("A_ARG_TYPE_DeviceID"));
	}
}
public bool HasStateVariable_A_ARG_TYPE_DeviceInformation
{
	get
	{
		// True when the service holds this state variable, judged only by whether the lookup
		// returns null.
		if(_S.GetStateVariableObject("A_ARG_TYPE_DeviceInformation")==null) return(false);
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
public bool HasStateVariable_A_ARG_TYPE_DeviceID
{
	get
	{
		if(_S.GetStateVariableObject("A_ARG_TYPE_DeviceID")==null) return(false);
		return(true);
	}
}

		public bool HasAction_GetDeviceInformation
		{
			get
			{
				// Lets a caller check that the device offers the action before invoking it.
				if(_S.GetAction("GetDeviceInformation")==null) return(false);
				return(true);
			}
		}

		public bool HasAction_RegisterDevice
		{
			get
			{
				if(_S.GetAction("RegisterDevice")==null) return(false);
				return(true);
			}
		}

		public bool HasAction_UnregisterDevice
		{
			get
			{
				if(_S.GetAction("UnregisterDevice")==null) return(false);
				return(true);
			}
		}

		public void Sync_GetDeviceInformation(out System.String Result)
		{
			// Blocks until InvokeSync returns; Result starts as an empty string and is read back
			// from the same array slot after the call.
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			_S.InvokeSync("GetDeviceInformation",UPnPargs);
			Result = (System.String)UPnPargs[0].DataValue;
		}

		public void GetDeviceInformation()
		{
			// With no callback, the result goes to the OnResult_GetDeviceInformation listeners.
			GetDeviceInformation(null,null);
		}


		public void GetDeviceInformation(Object _Tag,Delegate_OnResult_GetDeviceInformation _Callback)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[1];
			UPnPargs[0]=new UPnPArgument("Result","");
			// Tag first, callback second: every sink below reads the array in this order.
			_S.InvokeAsync("GetDeviceInformation",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_GetDeviceInformation),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetDeviceInformation));
		}
		private void Sink_GetDeviceInformation(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			// A callback given to the call wins, and the event is skipped for that call.
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_GetDeviceInformation)TagArray[1])(this,(System.String)Args[0].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_GetDeviceInformation_Event.Fire(this,(System.String)Args[0].DataValue,null,TagArray[0]);
		}
		/// <summary>
		/// On failure the exception e is passed on, and the result string comes from
		/// UPnPService.CreateObjectInstance instead of from Args.
		/// </summary>
		private void Error_Sink_GetDeviceInformation(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_GetDeviceInformation)TagArray[1])(this,(System.String)UPnPService.CreateObjectInstance(typeof(System.String),null),e,TagArray[0]);
				return;
			}
			OnResult_GetDeviceInformation_Event.Fire(this,(System.String)UPnPService.CreateObjectInstance(typeof(System.String),null),e,TagArray[0]);
		}

		public void Sync_RegisterDevice(System.String DeviceID,out System.String Result)
		{
			// Slot 0 holds DeviceID and slot 1 Result; the sinks read Args by these indexes, so
			// the order here and there must match.
			UPnPArgument[] UPnPargs = new UPnPArgument[2];
			UPnPargs[0]=new UPnPArgument("DeviceID",DeviceID);
			UPnPargs[1]=new UPnPArgument("Result","");
			_S.InvokeSync("RegisterDevice",UPnPargs);
			DeviceID = (System.String)UPnPargs[0].DataValue;
			Result = (System.String)UPnPargs[1].DataValue;
		}

		public void RegisterDevice(System.String DeviceID)
		{
			// Passing null tag and callback sends the outcome to the OnResult_RegisterDevice
			// listeners.
			RegisterDevice(DeviceID,null,null);
		}


		public void RegisterDevice(System.String DeviceID,Object _Tag,Delegate_OnResult_RegisterDevice _Callback)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[2];
			UPnPargs[0]=new UPnPArgument("DeviceID",DeviceID);
			UPnPargs[1]=new UPnPArgument("Result","");
			_S.InvokeAsync("RegisterDevice",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_RegisterDevice),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_RegisterDevice));
		}
		private void Sink_RegisterDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			// Both values the service returned are passed on: the DeviceID from slot 0 and Result
			// from slot 1, with the caller's tag.
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_RegisterDevice)TagArray[1])(this,(System.String)Args[0].DataValue,(System.String)Args[1].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_RegisterDevice_Event.Fire(this,(System.String)Args[0].DataValue,(System.String)Args[1].DataValue,null,TagArray[0]);
		}
		/// <summary>
		/// On error the DeviceID is still read from Args[0], while Result is replaced by the value
		/// from CreateObjectInstance.
		/// </summary>
		private void Error_Sink_RegisterDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_RegisterDevice)TagArray[1])(this,(System.String)Args[0].DataValue,(System.String)UPnPService.CreateObjectInstance(typeof(System.String),null),e,TagArray[0]);
				return;
			}
			OnResult_RegisterDevice_Event.Fire(this,(System.String)Args[0].DataValue,(System.String)UPnPService.CreateObjectInstance(typeof(System.String),null),e,TagArray[0]);
		}

		public void Sync_UnregisterDevice(System.String DeviceID,out System.String Result)
		{
			UPnPArgument[] UPnPargs = new UPnPArgument[2];
			UPnPargs[0]=new UPnPArgument("DeviceID",DeviceID);
			UPnPargs[1]=new UPnPArgument("Result","");
			_S.InvokeSync("UnregisterDevice",UPnPargs);
			DeviceID = (System.String)UPnPargs[0].DataValue;
			Result = (System.String)UPnPargs[1].DataValue;
		}

		public void UnregisterDevice(System.String DeviceID)
		{
			UnregisterDevice(DeviceID,null,null);
		}


		public void UnregisterDevice(System.String DeviceID,Object _Tag,Delegate_OnResult_UnregisterDevice _Callback)
		{
			// Same argument layout as RegisterDevice, sent as the UnregisterDevice action, with
			// outcomes routed to its own sinks and event.
			UPnPArgument[] UPnPargs = new UPnPArgument[2];
			UPnPargs[0]=new UPnPArgument("DeviceID",DeviceID);
			UPnPargs[1]=new UPnPArgument("Result","");
			_S.InvokeAsync("UnregisterDevice",UPnPargs,new object[]{_Tag,_Callback},new UPnPService.UPnPServiceInvokeHandler(Sink_UnregisterDevice),new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_UnregisterDevice));
		}
		private void Sink_UnregisterDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,Object RetVal,Object _Tag)
		{
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_UnregisterDevice)TagArray[1])(this,(System.String)Args[0].DataValue,(System.String)Args[1].DataValue,null,TagArray[0]);
				return;
			}
			OnResult_UnregisterDevice_Event.Fire(this,(System.String)Args[0].DataValue,(System.String)Args[1].DataValue,null,TagArray[0]);
		}
		private void Error_Sink_UnregisterDevice(UPnPService sender,string MethodName,UPnPArgument[] Args,UPnPInvokeException e,Object _Tag)
		{
			// Mirrors Error_Sink_RegisterDevice: DeviceID from Args[0], a created string for
			// Result, and the exception e.
			object[] TagArray = (object[])_Tag;
			if(TagArray[1]!=null)
			{
				// User specified a callback
				((Delegate_OnResult_UnregisterDevice)TagArray[1])(this,(System.String)Args[0].DataValue,(System.String)UPnPService.CreateObjectInstance(typeof(System.String),null),e,TagArray[0]);
				return;
			}
			OnResult_UnregisterDevice_Event.Fire(this,(System.String)Args[0].DataValue,(System.String)UPnPService.CreateObjectInstance(typeof(System.String),null),e,TagArray[0]);
		}
	}
}
