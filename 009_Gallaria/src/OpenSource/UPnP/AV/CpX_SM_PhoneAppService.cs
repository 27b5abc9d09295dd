using OpenSource.Utilities;
using System.Collections.Concurrent;
using OpenSource.UPnP;
using System;
using System.Collections;
using System.Collections.Generic;

namespace OpenSource.UPnP.AV
{
	/// <summary>
	/// Client-side wrapper around one UPnPService; each action has a blocking Sync_ form and an
	/// async form that reports through a per-call callback or, when none is given, through a shared
	/// weak event.
	/// </summary>
	public class CpX_SM_PhoneAppService
	{
		internal UPnPService _S;
		public UPnPService GetUPnPService()
		{
			return _S;
		}
		public double VERSION
		{
			get
			{
				// Double.Parse uses the current culture, so a version string like "1.0" may parse
				// differently or fail under cultures that use a comma decimal separator.
				return Double.Parse(_S.Version);
			}
		}
		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_PhoneAppService:";
		public delegate void SubscribeHandler(CpX_SM_PhoneAppService sender, bool Success);
		public event SubscribeHandler OnSubscribe;
		private IDictionary<string, string> UnspecifiedTable = new ConcurrentDictionary<string, string>();
		
		/// <summary>
		/// Pseudo Constructor for CpX_SM_PhoneAppService UPnP Service
		/// </summary>
		/// <param name="s">UPnPService instance, that is passed in through the Creation Chain</param>
		public CpX_SM_PhoneAppService(UPnPService s)
		{
			_S = s;
			_S.OnSubscribe += new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);

		}
		/// <summary>
		/// Detaches the CpX_SM_PhoneAppService object from its UPnP service.
		/// </summary>

		public void Dispose()
		{
			// Removal works because delegates to the same method on the same instance compare
			// equal, even though a new delegate object is created here.
			_S.OnSubscribe -= new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			// Clearing the event drops all subscribers so none are called after detaching.
			OnSubscribe = null;
		}

		/// <summary>
		/// Subscribe to events
		/// </summary>
		/// <param name="Timeout">Timeout in seconds for subscription</param>
		public void _subscribe(int Timeout)
		{
			// Completion is reported through OnSubscribe via _subscribe_sink, not by a return
			// value.
			_S.Subscribe(Timeout, null);
		}
		protected void _subscribe_sink(UPnPService sender, bool OK)
		{
			if (OnSubscribe != null) OnSubscribe(this, OK);
		}
		
		public void SetUnspecifiedValue(String EnumType, String val)
		{
			// Values are keyed per thread, e.g. thread 7 and type "Mode" give "7:Mode", so a value
			// set on one thread is not visible from another.
			String Key = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
			UnspecifiedTable[Key] = val;
		}
		public String GetUnspecifiedValue(String EnumType)
		{
			String Key = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
			// An unset key yields an empty string rather than null or an exception.
			if (!UnspecifiedTable.ContainsKey(Key))
			{
				return "";
			}
			else
			{
				return UnspecifiedTable[Key];
			}
		}
		public uint A_ARG_TYPE_Index
		{
			get
			{
				// The cast throws if the variable is absent or holds another type; check
				// HasStateVariable_A_ARG_TYPE_Index first.
				return (uint)_S.GetStateVariable("A_ARG_TYPE_Index");
			}
		}
		public string A_ARG_TYPE_PackageName
		{
			get
			{
				return (string)_S.GetStateVariable("A_ARG_TYPE_PackageName");
			}
		}
		public uint A_ARG_TYPE_Count
		{
			get
			{
				return (uint)_S.GetStateVariable("A_ARG_TYPE_Count");
			}
		}
		public string A_ARG_TYPE_Result
		{
			get
			{
				return (string)_S.GetStateVariable("A_ARG_TYPE_Result");
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Index
		{
			get
			{
				// A null state variable object means the device description does not declare this
				// variable.
				if (_S.GetStateVariableObject("A_ARG_TYPE_Index") == null)
				{
					return false;
				}
				return true;
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_PackageName
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_PackageName") == null)
				{
					return false;
				}
				return true;
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Count
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Count") == null)
				{
					return false;
				}
				return true;
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Result
		{
			get
			{
				if (_S.GetStateVariableObject("A_ARG_TYPE_Result") == null)
				{
					return false;
				}
				return true;
			}
		}
		public bool HasAction_GetAppInfo
		{
			get
			{
				// Check this before invoking GetAppInfo, since an undeclared action cannot be
				// called.
				if (_S.GetAction("GetAppInfo") == null)
				{
					return false;
				}
				return true;
			}
		}
		
		/// <summary>
		/// The action name is spelled exactly as the device declares it; correcting the spelling
		/// here would make the lookup fail.
		/// </summary>
		public bool HasAction_GetUplaodInstalltionFileFolder
		{
			get
			{
				if (_S.GetAction("GetUplaodInstalltionFileFolder") == null)
				{
					return false;
				}
				return true;
			}
		}
		
		public bool HasAction_Install
		{
			get
			{
				if (_S.GetAction("Install") == null)
				{
					return false;
				}
				return true;
			}
		}
		
		public bool HasAction_Uninstall
		{
			get
			{
				if (_S.GetAction("Uninstall") == null)
				{
					return false;
				}
				return true;
			}
		}
		
		/// <summary>
		/// StartingIndex and RequestedCount are echoed back so a callback can match a result page
		/// to its request.
		/// </summary>
		public delegate void Delegate_OnResult_GetAppInfo(CpX_SM_PhoneAppService sender, uint StartingIndex, uint RequestedCount, string Result, uint NumberReturned, uint TotalMatches, UPnPInvokeException e, object _Tag);
		
		/// <summary>
		/// UpnP GetAppInfo method call
		/// </summary>
		/// <param name="StartingIndex"> (state variable dependency: A_ARG_TYPE_Index, index 0 based)</param>
		/// <param name="RequestedCount"> (state variable dependency: A_ARG_TYPE_Count)</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		/// <param name="NumberReturned"> (state variable dependency: A_ARG_TYPE_Count)</param>
		/// <param name="TotalMatches"> (state variable dependency: A_ARG_TYPE_Count)</param>
		public void Sync_GetAppInfo(uint StartingIndex, uint RequestedCount, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// Argument order and names must match the action's declared argument list.
			UPnPArgument[] args = new UPnPArgument[5];
			args[0] = new UPnPArgument("StartingIndex", StartingIndex);
			args[1] = new UPnPArgument("RequestedCount", RequestedCount);
			args[2] = new UPnPArgument("Result", "");
			// Outputs are seeded with empty strings as placeholders; the casts below assume the
			// invoke replaced them with values of the declared types, otherwise the uint casts
			// throw InvalidCastException.
			args[3] = new UPnPArgument("NumberReturned", "");
			args[4] = new UPnPArgument("TotalMatches", "");
			
			this._S.InvokeSync("GetAppInfo", args);
			// Assigning back to the by-value inputs has no effect on the caller; only the out
			// parameters carry results.
			StartingIndex = (uint)args[0].DataValue;
			RequestedCount = (uint)args[1].DataValue;
			Result = (string)args[2].DataValue;
			NumberReturned = (uint)args[3].DataValue;
			TotalMatches = (uint)args[4].DataValue;
		}
		/// <param name="StartingIndex"> (state variable dependency: A_ARG_TYPE_Index, index 0 based)</param>
		/// <param name="RequestedCount"> (state variable dependency: A_ARG_TYPE_Count)</param>
		public void GetAppInfo(uint StartingIndex, uint RequestedCount)
		{
			GetAppInfo(StartingIndex, RequestedCount, null, null);
		}
		/// <param name="StartingIndex"> (state variable dependency: A_ARG_TYPE_Index, index 0 based)</param>
		/// <param name="RequestedCount"> (state variable dependency: A_ARG_TYPE_Count)</param>
		/// <param name="_Tag">Caller State</param>
		/// <param name="_Callback">Callback To Fire with Results</param>
		public void GetAppInfo(uint StartingIndex, uint RequestedCount, Object _Tag, Delegate_OnResult_GetAppInfo _Callback)
		{
			UPnPArgument[] args = new UPnPArgument[5];
			args[0] = new UPnPArgument("StartingIndex", StartingIndex);
			args[1] = new UPnPArgument("RequestedCount", RequestedCount);
			args[2] = new UPnPArgument("Result", "");
			args[3] = new UPnPArgument("NumberReturned", "");
			args[4] = new UPnPArgument("TotalMatches", "");
			
			// The tag and callback travel together as a two-element array; both sinks read the
			// callback from index 1 and the caller state from index 0, so this layout must stay in
			// step with them.
			this._S.InvokeAsync("GetAppInfo", args, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetAppInfo), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetAppInfo));
		}

		private void Sink_GetAppInfo(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag0)
		{
			object[] _Tag = (object[])_Tag0;
			Delegate_OnResult_GetAppInfo _Callback = (Delegate_OnResult_GetAppInfo)_Tag[1];
			if (_Callback != null)
			{
				_Callback(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, _Tag[0]);
			}
			else
			{
				// With no callback supplied, results go to every handler registered on
				// OnResult_GetAppInfo, so shared-event listeners also see calls they did not start
				// and must use _Tag to tell them apart.
				OnResult_GetAppInfo_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, _Tag[0]);
			}
		}
		private void Error_Sink_GetAppInfo(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag0)
		{
			Object[] _Tag = (Object[])_Tag0;
			Delegate_OnResult_GetAppInfo _Callback = (Delegate_OnResult_GetAppInfo)_Tag[1];
			if (_Callback != null)
			{
				// On error only the input arguments are echoed back; output values are default
				// instances built by the stack, so callers must check e before trusting Result or
				// the counts.
				_Callback(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, _Tag[0]);
			}
			else
			{
				OnResult_GetAppInfo_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, _Tag[0]);
			}
		}
		
		public delegate void Delegate_OnResult_GetUplaodInstalltionFileFolder(CpX_SM_PhoneAppService sender, string Result, UPnPInvokeException e, object _Tag);
		
		/// <summary>
		/// UpnP GetUplaodInstalltionFileFolder method call
		/// </summary>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		public void Sync_GetUplaodInstalltionFileFolder(out string Result)
		{
			UPnPArgument[] args = new UPnPArgument[1];
			args[0] = new UPnPArgument("Result", "");
			
			// Blocks the calling thread until the device answers or the call fails.
			this._S.InvokeSync("GetUplaodInstalltionFileFolder", args);
			Result = (string)args[0].DataValue;
		}
		public void GetUplaodInstalltionFileFolder()
		{
			GetUplaodInstalltionFileFolder(null, null);
		}
		/// <param name="_Tag">Caller State</param>
		/// <param name="_Callback">Callback To Fire with Results</param>
		public void GetUplaodInstalltionFileFolder(Object _Tag, Delegate_OnResult_GetUplaodInstalltionFileFolder _Callback)
		{
			UPnPArgument[] args = new UPnPArgument[1];
			args[0] = new UPnPArgument("Result", "");
			
			// Returns at once; the outcome arrives on the stack's thread through one of the two
			// sinks.
			this._S.InvokeAsync("GetUplaodInstalltionFileFolder", args, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetUplaodInstalltionFileFolder), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetUplaodInstalltionFileFolder));
		}

		private void Sink_GetUplaodInstalltionFileFolder(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag0)
		{
			object[] _Tag = (object[])_Tag0;
			Delegate_OnResult_GetUplaodInstalltionFileFolder _Callback = (Delegate_OnResult_GetUplaodInstalltionFileFolder)_Tag[1];
			if (_Callback != null)
			{
				_Callback(this, (string)Args[0].DataValue, null, _Tag[0]);
			}
			else
			{
				OnResult_GetUplaodInstalltionFileFolder_Event.Fire(this, (string)Args[0].DataValue, null, _Tag[0]);
			}
		}
		private void Error_Sink_GetUplaodInstalltionFileFolder(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag0)
		{
			Object[] _Tag = (Object[])_Tag0;
			Delegate_OnResult_GetUplaodInstalltionFileFolder _Callback = (Delegate_OnResult_GetUplaodInstalltionFileFolder)_Tag[1];
			if (_Callback != null)
			{
				// Failure yields a default folder string; e carries the reason.
				_Callback(this, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, _Tag[0]);
			}
			else
			{
				OnResult_GetUplaodInstalltionFileFolder_Event.Fire(this, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, _Tag[0]);
			}
		}
		
		public delegate void Delegate_OnResult_Install(CpX_SM_PhoneAppService sender, string PackageName, string Result, UPnPInvokeException e, object _Tag);
		
		/// <summary>
		/// UpnP Install method call
		/// </summary>
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		public void Sync_Install(string PackageName, out string Result)
		{
			UPnPArgument[] args = new UPnPArgument[2];
			args[0] = new UPnPArgument("PackageName", PackageName);
			args[1] = new UPnPArgument("Result", "");
			
			// Result holds the device's own status text for the install request.
			this._S.InvokeSync("Install", args);
			PackageName = (string)args[0].DataValue;
			Result = (string)args[1].DataValue;
		}
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		public void Install(string PackageName)
		{
			// Passing no callback routes the outcome to the OnResult_Install event.
			Install(PackageName, null, null);
		}
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		/// <param name="_Tag">Caller State</param>
		/// <param name="_Callback">Callback To Fire with Results</param>
		public void Install(string PackageName, Object _Tag, Delegate_OnResult_Install _Callback)
		{
			UPnPArgument[] args = new UPnPArgument[2];
			args[0] = new UPnPArgument("PackageName", PackageName);
			args[1] = new UPnPArgument("Result", "");
			
			this._S.InvokeAsync("Install", args, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_Install), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_Install));
		}

		private void Sink_Install(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag0)
		{
			object[] _Tag = (object[])_Tag0;
			Delegate_OnResult_Install _Callback = (Delegate_OnResult_Install)_Tag[1];
			if (_Callback != null)
			{
				_Callback(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, _Tag[0]);
			}
			else
			{
				OnResult_Install_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, _Tag[0]);
			}
		}
		private void Error_Sink_Install(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag0)
		{
			Object[] _Tag = (Object[])_Tag0;
			Delegate_OnResult_Install _Callback = (Delegate_OnResult_Install)_Tag[1];
			if (_Callback != null)
			{
				// The package name still comes from the request arguments so handlers know which
				// install failed.
				_Callback(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, _Tag[0]);
			}
			else
			{
				OnResult_Install_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, _Tag[0]);
			}
		}
		
		public delegate void Delegate_OnResult_Uninstall(CpX_SM_PhoneAppService sender, string PackageName, string Result, UPnPInvokeException e, object _Tag);
		
		/// <summary>
		/// UpnP Uninstall method call
		/// </summary>
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		public void Sync_Uninstall(string PackageName, out string Result)
		{
			UPnPArgument[] args = new UPnPArgument[2];
			args[0] = new UPnPArgument("PackageName", PackageName);
			args[1] = new UPnPArgument("Result", "");
			
			// Blocks until the device reports the removal outcome.
			this._S.InvokeSync("Uninstall", args);
			PackageName = (string)args[0].DataValue;
			Result = (string)args[1].DataValue;
		}
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		public void Uninstall(string PackageName)
		{
			// Without a callback the outcome is delivered through OnResult_Uninstall.
			Uninstall(PackageName, null, null);
		}
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		/// <param name="_Tag">Caller State</param>
		/// <param name="_Callback">Callback To Fire with Results</param>
		public void Uninstall(string PackageName, Object _Tag, Delegate_OnResult_Uninstall _Callback)
		{
			UPnPArgument[] args = new UPnPArgument[2];
			args[0] = new UPnPArgument("PackageName", PackageName);
			args[1] = new UPnPArgument("Result", "");
			
			this._S.InvokeAsync("Uninstall", args, new object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_Uninstall), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_Uninstall));
		}

		private void Sink_Uninstall(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag0)
		{
			object[] _Tag = (object[])_Tag0;
			Delegate_OnResult_Uninstall _Callback = (Delegate_OnResult_Uninstall)_Tag[1];
			if (_Callback != null)
			{
				_Callback(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, _Tag[0]);
			}
			else
			{
				OnResult_Uninstall_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, _Tag[0]);
			}
		}
		private void Error_Sink_Uninstall(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag0)
		{
			Object[] _Tag = (Object[])_Tag0;
			Delegate_OnResult_Uninstall _Callback = (Delegate_OnResult_Uninstall)_Tag[1];
			if (_Callback != null)
			{
				// On failure the package name is echoed back and Result is a default value; test e
				// first.
				_Callback(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, _Tag[0]);
			}
			else
			{
				OnResult_Uninstall_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, _Tag[0]);
			}
		}
		
		
		/// <summary>
		/// A weak event keeps no strong reference to subscribers, so a handler whose target object
		/// is collected stops receiving results without unsubscribing.
		/// </summary>
		private WeakEvent OnResult_GetAppInfo_Event = new WeakEvent();
		/// <summary>
		/// UpnP GetAppInfo Method Invoke Event Delegation
		/// </summary>
		/// <param name="sender">Object raising the event</param>
		/// <param name="StartingIndex"> (state variable dependency: A_ARG_TYPE_Index, index 0 based)</param>
		/// <param name="RequestedCount"> (state variable dependency: A_ARG_TYPE_Count)</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		/// <param name="NumberReturned"> (state variable dependency: A_ARG_TYPE_Count)</param>
		/// <param name="TotalMatches"> (state variable dependency: A_ARG_TYPE_Count)</param>
		/// <param name="e">UPnPInvokeException: If this argument is non-null, an exception occurred</param>
		/// <param name="_Tag">User State</param>
		public event Delegate_OnResult_GetAppInfo OnResult_GetAppInfo
		{
			add
			{
				// Handlers added here are only called for GetAppInfo calls made without their own
				// callback.
				OnResult_GetAppInfo_Event.Register(value);
			}
			remove
			{
				OnResult_GetAppInfo_Event.UnRegister(value);
			}
		}
		
		private WeakEvent OnResult_GetUplaodInstalltionFileFolder_Event = new WeakEvent();
		/// <summary>
		/// UpnP GetUplaodInstalltionFileFolder Method Invoke Event Delegation
		/// </summary>
		/// <param name="sender">Object raising the event</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		/// <param name="e">UPnPInvokeException: If this argument is non-null, an exception occurred</param>
		/// <param name="_Tag">User State</param>
		public event Delegate_OnResult_GetUplaodInstalltionFileFolder OnResult_GetUplaodInstalltionFileFolder
		{
			add
			{
				// Fired only for folder requests issued without a callback.
				OnResult_GetUplaodInstalltionFileFolder_Event.Register(value);
			}
			remove
			{
				OnResult_GetUplaodInstalltionFileFolder_Event.UnRegister(value);
			}
		}
		
		private WeakEvent OnResult_Install_Event = new WeakEvent();
		/// <summary>
		/// UpnP Install Method Invoke Event Delegation
		/// </summary>
		/// <param name="sender">Object raising the event</param>
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		/// <param name="e">UPnPInvokeException: If this argument is non-null, an exception occurred</param>
		/// <param name="_Tag">User State</param>
		public event Delegate_OnResult_Install OnResult_Install
		{
			add
			{
				// Fired only for Install calls issued without a callback.
				OnResult_Install_Event.Register(value);
			}
			remove
			{
				OnResult_Install_Event.UnRegister(value);
			}
		}
		
		private WeakEvent OnResult_Uninstall_Event = new WeakEvent();
		/// <summary>
		/// UpnP Uninstall Method Invoke Event Delegation
		/// </summary>
		/// <param name="sender">Object raising the event</param>
		/// <param name="PackageName"> (state variable dependency: A_ARG_TYPE_PackageName)</param>
		/// <param name="Result"> (state variable dependency: A_ARG_TYPE_Result)</param>
		/// <param name="e">UPnPInvokeException: If this argument is non-null, an exception occurred</param>
		/// <param name="_Tag">User State</param>
		public event Delegate_OnResult_Uninstall OnResult_Uninstall
		{
			add
			{
				// Fired only for Uninstall calls issued without a callback.
				OnResult_Uninstall_Event.Register(value);
			}
			remove
			{
				OnResult_Uninstall_Event.UnRegister(value);
			}
		}
	}
}
