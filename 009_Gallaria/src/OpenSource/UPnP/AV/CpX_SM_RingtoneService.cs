/*
 * Acts as a control-point client for a remote ringtone service by wrapping one UPnPService and
 * sending every call through it. Callers can read the service's state variables, check whether a
 * variable or action is advertised, and invoke four actions either synchronously or
 * asynchronously. Each asynchronous call packs the caller's tag and optional callback into an
 * object array that travels as the invoke tag. The matching success or error sink unpacks that
 * array and either calls the callback or fires the shared weak event for that action. Subscription
 * results from the wrapped service are forwarded to OnSubscribe until Dispose detaches the
 * handler.
 */
using System;
using System.Collections.Generic;
using OpenSource.Utilities;
using OpenSource.UPnP;

namespace OpenSource.UPnP.AV
{
  public class CpX_SM_RingtoneService
  {
	/// <summary>
	/// The wrapped service; every property, presence check and invoke reads from it, so it must be
	/// non-null from construction on.
	/// </summary>
	internal UPnPService _S;
		public delegate void Delegate_OnResult_DeleteRingtone(CpX_SM_RingtoneService sender, String RingtoneUri, String Result, UPnPInvokeException e, object _Tag);
		public delegate void Delegate_OnResult_GetRingtone(CpX_SM_RingtoneService sender, uint RingtoneType, String Result, UPnPInvokeException e, object _Tag);
		public delegate void Delegate_OnResult_GetRingtoneList(CpX_SM_RingtoneService sender, uint StartingIndex, uint RequestedCount, String Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag);
		public delegate void Delegate_OnResult_SetRingtone(CpX_SM_RingtoneService sender, String RingtoneUri, uint RingtoneId, String Result, UPnPInvokeException e, object _Tag);
		public delegate void SubscribeHandler(CpX_SM_RingtoneService sender, bool Success);

		/// <summary>
		/// Static and not readonly, so any code can reassign it at runtime for every instance.
		/// </summary>
		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_RingtoneService:";


		public UPnPService GetUPnPService()
		{
			return(_S);
		}

	public double VERSION
	{
		get
		{
			// Parsed on each read with double.Parse under the current culture; a version string
			// such as "1" gives 1.0, and a non-numeric string throws FormatException.
			return(double.Parse(_S.Version));
		}
	}

    public event SubscribeHandler OnSubscribe;
	public event Delegate_OnResult_DeleteRingtone OnResult_DeleteRingtone
	{
		add
		{
			OnResult_DeleteRingtone_Event.Register(value);
		}
		remove
		{
			OnResult_DeleteRingtone_Event.UnRegister(value);
		}
	}
	public event Delegate_OnResult_GetRingtone OnResult_GetRingtone
	{
		add
		{
			OnResult_GetRingtone_Event.Register(value);
		}
		remove
		{
			OnResult_GetRingtone_Event.UnRegister(value);
		}
	}
	public event Delegate_OnResult_GetRingtoneList OnResult_GetRingtoneList
	{
		add
		{
			OnResult_GetRingtoneList_Event.Register(value);
		}
		remove
		{
			OnResult_GetRingtoneList_Event.UnRegister(value);
		}
	}
	public event Delegate_OnResult_SetRingtone OnResult_SetRingtone
	{
		add
		{
			OnResult_SetRingtone_Event.Register(value);
		}
		remove
		{
			OnResult_SetRingtone_Event.UnRegister(value);
		}
	}

	/// <summary>
	/// Holds per-thread values under keys of the form "threadId:EnumType"; a concurrent dictionary
	/// lets several threads write without a lock, and nothing here ever removes an entry.
	/// </summary>
	IDictionary<string, string> UnspecifiedTable = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

	/// <summary>
	/// These four events receive asynchronous results only when the call was made without a
	/// callback; the custom add/remove accessors above register handlers here instead of in a plain
	/// delegate field.
	/// </summary>
	WeakEvent OnResult_DeleteRingtone_Event = new WeakEvent();
	WeakEvent OnResult_GetRingtone_Event = new WeakEvent();
	WeakEvent OnResult_GetRingtoneList_Event = new WeakEvent();
	WeakEvent OnResult_SetRingtone_Event = new WeakEvent();


		/// <summary>
		/// Hooks the subscribe sink immediately, so subscription results that arrive after
		/// construction reach OnSubscribe.
		/// </summary>
		public CpX_SM_RingtoneService(UPnPService s)
		{
			_S = s;
			_S.OnSubscribe += new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}

		public void Dispose()
		{
			// Removing a new delegate with the same target and method detaches the one added in
			// the constructor, because delegate equality compares target and method.
			_S.OnSubscribe -= new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			// Only the subscribe event is cleared; handlers on the four result events stay
			// registered.
			OnSubscribe = null;
		}

		public void _subscribe(int Timeout)
		{
				// Passes no completion callback, so the outcome arrives only through
				// _subscribe_sink and then OnSubscribe.
				_S.Subscribe(Timeout, null);
		}

		protected void _subscribe_sink(UPnPService sender, bool OK)
		{
			// The null check skips forwarding when nobody has subscribed.
			if (OnSubscribe != null) {OnSubscribe(this, OK);}
		}

	public void SetUnspecifiedValue(string EnumType, string val)
	{
		// On thread 7 with EnumType "Foo" the key is "7:Foo", so a value set on one thread is not
		// seen by a thread with another id.
		string key = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
		UnspecifiedTable[key] = val;
	}

	public string GetUnspecifiedValue(string EnumType)
	{
		string key = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
		// A missing key yields an empty string rather than null or an exception.
		if (UnspecifiedTable.ContainsKey(key) == false)
		{
			return "";
		}
		return (UnspecifiedTable[key]);
	}

	public string A_ARG_TYPE_RingtoneUri
	{
		get
		{
			// Each getter casts the service's current value directly; a value of another type
			// throws InvalidCastException, and for the uint getters a null value fails when it is
			// unboxed.
			return((string)_S.GetStateVariable("A_ARG_TYPE_RingtoneUri"));
		}
	}

	public uint A_ARG_TYPE_Index
	{
		get
		{
			return((uint)_S.GetStateVariable("A_ARG_TYPE_Index"));
		}
	}

	public string A_ARG_TYPE_Result
	{
		get
		{
			return((string)_S.GetStateVariable("A_ARG_TYPE_Result"));
		}
	}

	public uint A_ARG_TYPE_RingtoneType
	{
		get
		{
			return((uint)_S.GetStateVariable("A_ARG_TYPE_RingtoneType"));
		}
	}

	public uint A_ARG_TYPE_Count
	{
		get
		{
			return((uint)_S.GetStateVariable("A_ARG_TYPE_Count"));
		}
	}


	// This function checks to see if the StateVariable exists.
	
	public bool HasStateVariable_A_ARG_TYPE_RingtoneUri
	{
		get
		{
			// Uses GetStateVariableObject rather than GetStateVariable, so the answer depends on
			// whether the variable is declared, not on its current value.
			if (_S.GetStateVariableObject("A_ARG_TYPE_RingtoneUri") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasStateVariable_A_ARG_TYPE_Index
	{
		get
		{
			if (_S.GetStateVariableObject("A_ARG_TYPE_Index") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasStateVariable_A_ARG_TYPE_Result
	{
		get
		{
			if (_S.GetStateVariableObject("A_ARG_TYPE_Result") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasStateVariable_A_ARG_TYPE_RingtoneType
	{
		get
		{
			if (_S.GetStateVariableObject("A_ARG_TYPE_RingtoneType") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasStateVariable_A_ARG_TYPE_Count
	{
		get
		{
			if (_S.GetStateVariableObject("A_ARG_TYPE_Count") == null) {return(false);} else {return(true);}
		}
	}



	// This function checks to see if the Action exists.
	
	public bool HasAction_DeleteRingtone
	{
		get
		{
			// Lets a caller confirm that the device advertises an action before invoking it.
			if (_S.GetAction("DeleteRingtone") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasAction_GetRingtone
	{
		get
		{
			if (_S.GetAction("GetRingtone") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasAction_GetRingtoneList
	{
		get
		{
			if (_S.GetAction("GetRingtoneList") == null) {return(false);} else {return(true);}
		}
	}

	public bool HasAction_SetRingtone
	{
		get
		{
			if (_S.GetAction("SetRingtone") == null) {return(false);} else {return(true);}
		}
	}


	public void Sync_DeleteRingtone(String RingtoneUri , out String Result)
	{
		// In-arguments go first, followed by out-arguments seeded with "" placeholders; InvokeSync
		// fills DataValue in place, and the values are then read back by the same index.
		UPnPArgument[] InvokeArgs = new UPnPArgument[2];
		InvokeArgs[0] = new UPnPArgument("RingtoneUri", RingtoneUri);
		InvokeArgs[1] = new UPnPArgument("Result","");
		_S.InvokeSync("DeleteRingtone",InvokeArgs);
		RingtoneUri = (string)InvokeArgs[0].DataValue;
		// The out value is whatever InvokeSync left in slot 1, cast to string.
		Result = (string)InvokeArgs[1].DataValue;
	}

	public void DeleteRingtone(String RingtoneUri )
	{
		// With no tag and no callback, the result is delivered through the OnResult_DeleteRingtone
		// event.
		DeleteRingtone(RingtoneUri, null, null);
	}

	public void DeleteRingtone(String RingtoneUri , object _Tag, Delegate_OnResult_DeleteRingtone _Callback)
	{
		UPnPArgument[] InvokeArgs = new UPnPArgument[2];
		InvokeArgs[0] = new UPnPArgument("RingtoneUri", RingtoneUri);
		InvokeArgs[1] = new UPnPArgument("Result","");
			// The tag array layout, index 0 for the caller's tag and index 1 for the callback, is
			// what both sinks cast and index.
			_S.InvokeAsync("DeleteRingtone",InvokeArgs, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteRingtone), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteRingtone));
	}
	private void Sink_DeleteRingtone(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		// A supplied callback takes precedence: in that case the event subscribers are not
		// notified for this call.
		if (t[1]!= null)
		{
			((Delegate_OnResult_DeleteRingtone)t[1])(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, t[0]);
		}
		else
		{
			OnResult_DeleteRingtone_Event.Fire(this,(string)Args[0].DataValue,(string)Args[1].DataValue,null, t[0]);
		}
	}
	/// <summary>
	/// On failure the echoed RingtoneUri still comes from Args, but Result is replaced by
	/// CreateObjectInstance(typeof(string), null), and the exception is passed in the slot that is
	/// null on success.
	/// </summary>
	private void Error_Sink_DeleteRingtone(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		if (t[1]!= null)
		{
			((Delegate_OnResult_DeleteRingtone)t[1])(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, t[0]);
		}
		else
		{
			OnResult_DeleteRingtone_Event.Fire(this,(string)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, t[0]);
		}
	}

	public void Sync_GetRingtone(uint RingtoneType , out String Result)
	{
		UPnPArgument[] InvokeArgs = new UPnPArgument[2];
		InvokeArgs[0] = new UPnPArgument("RingtoneType", RingtoneType);
		InvokeArgs[1] = new UPnPArgument("Result","");
		_S.InvokeSync("GetRingtone",InvokeArgs);
		// RingtoneType was boxed as uint when the argument was built, so the cast back to uint
		// depends on InvokeSync keeping a uint in that slot.
		RingtoneType = (uint)InvokeArgs[0].DataValue;
		Result = (string)InvokeArgs[1].DataValue;
	}

	public void GetRingtone(uint RingtoneType )
	{
		GetRingtone(RingtoneType, null, null);
	}

	public void GetRingtone(uint RingtoneType , object _Tag, Delegate_OnResult_GetRingtone _Callback)
	{
		UPnPArgument[] InvokeArgs = new UPnPArgument[2];
		InvokeArgs[0] = new UPnPArgument("RingtoneType", RingtoneType);
		InvokeArgs[1] = new UPnPArgument("Result","");
			_S.InvokeAsync("GetRingtone",InvokeArgs, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetRingtone), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetRingtone));
	}
	private void Sink_GetRingtone(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		if (t[1]!= null)
		{
			((Delegate_OnResult_GetRingtone)t[1])(this, (uint)Args[0].DataValue, (string)Args[1].DataValue, null, t[0]);
		}
		else
		{
			// Both paths hand back the same RingtoneType that was sent, taken from Args[0], next
			// to the returned Result string.
			OnResult_GetRingtone_Event.Fire(this,(uint)Args[0].DataValue,(string)Args[1].DataValue,null, t[0]);
		}
	}
	private void Error_Sink_GetRingtone(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		if (t[1]!= null)
		{
			((Delegate_OnResult_GetRingtone)t[1])(this, (uint)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, t[0]);
		}
		else
		{
			OnResult_GetRingtone_Event.Fire(this,(uint)Args[0].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, t[0]);
		}
	}

	public void Sync_GetRingtoneList(uint StartingIndex , uint RequestedCount , out String Result , out uint NumberReturned , out uint TotalMatches)
	{
		UPnPArgument[] InvokeArgs = new UPnPArgument[5];
		InvokeArgs[0] = new UPnPArgument("StartingIndex", StartingIndex);
		InvokeArgs[1] = new UPnPArgument("RequestedCount", RequestedCount);
		InvokeArgs[2] = new UPnPArgument("Result","");
		// NumberReturned and TotalMatches start as string placeholders but are read back with a
		// uint cast, which succeeds only if the invoke has stored uint values there.
		InvokeArgs[3] = new UPnPArgument("NumberReturned","");
		InvokeArgs[4] = new UPnPArgument("TotalMatches","");
		_S.InvokeSync("GetRingtoneList",InvokeArgs);
		StartingIndex = (uint)InvokeArgs[0].DataValue;
		RequestedCount = (uint)InvokeArgs[1].DataValue;
		Result = (string)InvokeArgs[2].DataValue;
		NumberReturned = (uint)InvokeArgs[3].DataValue;
		TotalMatches = (uint)InvokeArgs[4].DataValue;
	}

	public void GetRingtoneList(uint StartingIndex , uint RequestedCount )
	{
		// Routes the page request through the four-argument overload with null tag and callback,
		// so the event receives the result.
		GetRingtoneList(StartingIndex, RequestedCount, null, null);
	}

	public void GetRingtoneList(uint StartingIndex , uint RequestedCount , object _Tag, Delegate_OnResult_GetRingtoneList _Callback)
	{
		UPnPArgument[] InvokeArgs = new UPnPArgument[5];
		InvokeArgs[0] = new UPnPArgument("StartingIndex", StartingIndex);
		InvokeArgs[1] = new UPnPArgument("RequestedCount", RequestedCount);
		InvokeArgs[2] = new UPnPArgument("Result","");
		InvokeArgs[3] = new UPnPArgument("NumberReturned","");
		InvokeArgs[4] = new UPnPArgument("TotalMatches","");
			// Same tag layout as the other actions: five Args come back to the sinks in the order
			// they were built here.
			_S.InvokeAsync("GetRingtoneList",InvokeArgs, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetRingtoneList), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetRingtoneList));
	}
	private void Sink_GetRingtoneList(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		// The success callback receives StartingIndex and RequestedCount echoed from Args[0] and
		// Args[1], followed by the three outputs in slots 2 to 4.
		if (t[1]!= null)
		{
			((Delegate_OnResult_GetRingtoneList)t[1])(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, t[0]);
		}
		else
		{
			OnResult_GetRingtoneList_Event.Fire(this,(uint)Args[0].DataValue,(uint)Args[1].DataValue,(string)Args[2].DataValue,(uint)Args[3].DataValue,(uint)Args[4].DataValue,null, t[0]);
		}
	}
	private void Error_Sink_GetRingtoneList(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		// On error the three outputs are replaced by CreateObjectInstance defaults for string,
		// uint and uint, while the two inputs are still echoed from Args.
		if (t[1]!= null)
		{
			((Delegate_OnResult_GetRingtoneList)t[1])(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, t[0]);
		}
		else
		{
			OnResult_GetRingtoneList_Event.Fire(this,(uint)Args[0].DataValue,(uint)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),(uint)UPnPService.CreateObjectInstance(typeof(uint), null),(uint)UPnPService.CreateObjectInstance(typeof(uint), null),e, t[0]);
		}
	}

	public void Sync_SetRingtone(String RingtoneUri , uint RingtoneId , out String Result)
	{
		// Three slots: the two inputs RingtoneUri and RingtoneId, then the Result placeholder at
		// index 2.
		UPnPArgument[] InvokeArgs = new UPnPArgument[3];
		InvokeArgs[0] = new UPnPArgument("RingtoneUri", RingtoneUri);
		InvokeArgs[1] = new UPnPArgument("RingtoneId", RingtoneId);
		InvokeArgs[2] = new UPnPArgument("Result","");
		_S.InvokeSync("SetRingtone",InvokeArgs);
		RingtoneUri = (string)InvokeArgs[0].DataValue;
		RingtoneId = (uint)InvokeArgs[1].DataValue;
		// Result is read from index 2, after the two input slots.
		Result = (string)InvokeArgs[2].DataValue;
	}

	public void SetRingtone(String RingtoneUri , uint RingtoneId )
	{
		// The short form passes null tag and callback, so OnResult_SetRingtone subscribers receive
		// the outcome.
		SetRingtone(RingtoneUri, RingtoneId, null, null);
	}

	public void SetRingtone(String RingtoneUri , uint RingtoneId , object _Tag, Delegate_OnResult_SetRingtone _Callback)
	{
		UPnPArgument[] InvokeArgs = new UPnPArgument[3];
		InvokeArgs[0] = new UPnPArgument("RingtoneUri", RingtoneUri);
		InvokeArgs[1] = new UPnPArgument("RingtoneId", RingtoneId);
		InvokeArgs[2] = new UPnPArgument("Result","");
			_S.InvokeAsync("SetRingtone",InvokeArgs, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_SetRingtone), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_SetRingtone));
	}
	private void Sink_SetRingtone(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		// The callback, when present, gets the echoed uri and id together with the returned Result
		// and a null exception.
		if (t[1]!= null)
		{
			((Delegate_OnResult_SetRingtone)t[1])(this, (string)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, null, t[0]);
		}
		else
		{
			OnResult_SetRingtone_Event.Fire(this,(string)Args[0].DataValue,(uint)Args[1].DataValue,(string)Args[2].DataValue,null, t[0]);
		}
	}
	/// <summary>
	/// Mirrors the success sink, but substitutes a default-created string for Result and passes the
	/// exception from the failed invoke.
	/// </summary>
	private void Error_Sink_SetRingtone(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
	{
		object[] t = (object[])_Tag;
		
		if (t[1]!= null)
		{
			((Delegate_OnResult_SetRingtone)t[1])(this, (string)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, t[0]);
		}
		else
		{
			OnResult_SetRingtone_Event.Fire(this,(string)Args[0].DataValue,(uint)Args[1].DataValue,(string)UPnPService.CreateObjectInstance(typeof(string), null),e, t[0]);
		}
	}

  }
}
