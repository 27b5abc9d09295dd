/*
 * Acts as a client-side proxy for one remote UPnP service held in _S. Each action has a blocking
 * Sync_ method and an asynchronous overload. The Sync_ method passes an argument array to
 * InvokeSync and then reads the output back out of that same array. The asynchronous overload
 * hands the array to InvokeAsync along with an Object[] pair holding the caller's tag and an
 * optional callback. When the answer or an error arrives, the matching Sink_ or Error_Sink_ method
 * unpacks that pair and calls the callback, or fires the action's event only when no callback was
 * given. HasAction_ and HasStateVariable_ properties let callers check what the service offers
 * before invoking it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using OpenSource.UPnP;

namespace OpenSource.UPnP.AV
{
	public class CpX_SM_CameraService
	{
		/// <summary>
		/// Holds the service type prefix, which ends in a colon and carries no version number. The
		/// field is static and writable, so a change to it affects every instance.
		/// </summary>
		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_CameraService:";

		/// <summary>
		/// The wrapped service. Every action, probe and state-variable accessor goes through it,
		/// and the constructor attaches _subscribe_sink to its OnSubscribe event.
		/// </summary>
		internal UPnPService _S;
		public UPnPService GetUPnPService()
		{
			return(_S);
		}
		/// <summary>
		/// Parses the service's Version string with Double.Parse on every read, using the current
		/// culture. A non-numeric version throws FormatException and a null one throws
		/// ArgumentNullException; no default is returned.
		/// </summary>
		public double VERSION
		{
			get
			{
				return(Double.Parse(_S.Version));
			}
		}


		/// <summary>
		/// Every result delegate carries the sender, the action's output values, a
		/// UPnPInvokeException that is null on success and set on failure, and the tag given to the
		/// asynchronous call.
		/// </summary>
		public delegate void Delegate_OnResult_GetDefaultCameraFolder(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_GetLatestCapturedPicture(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		/// <summary>
		/// The int parameter is named A_ARG_TYPE_ZoomLevel because that is the output argument name
		/// in the request built by GetTotalCameraNumber.
		/// </summary>
		public delegate void Delegate_OnResult_GetTotalCameraNumber(CpX_SM_CameraService sender, int A_ARG_TYPE_ZoomLevel, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_IsFrontCamera(CpX_SM_CameraService sender, bool A_ARG_TYPE_Boolean, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_RotateCameraDisplayOrientation(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		/// <summary>
		/// Unlike the other delegates, this one also carries the ZoomLevel argument. On failure
		/// that value is the one the caller sent, read back from the request array.
		/// </summary>
		public delegate void Delegate_OnResult_SetCameraZoomLevel(CpX_SM_CameraService sender, int ZoomLevel, String Result, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_StartCamera(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_StopCamera(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_SwitchCamera(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		public delegate void Delegate_OnResult_TakePicture(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag);
		/// <summary>
		/// Raised from _subscribe_sink with the success flag the service reports for a subscription
		/// started through _subscribe.
		/// </summary>
		public delegate void SubscribeHandler(CpX_SM_CameraService sender, bool Success);
		public event SubscribeHandler OnSubscribe;
		
		/// <summary>
		/// The custom add and remove accessors forward handlers to a WeakEvent object instead of a
		/// plain delegate field, so registering and firing go through that helper. The same pattern
		/// repeats for each result event below.
		/// </summary>
		public event Delegate_OnResult_GetDefaultCameraFolder OnResult_GetDefaultCameraFolder
		{
			add{
				OnResult_GetDefaultCameraFolder_Event.Register(value);
			}
			remove{
				OnResult_GetDefaultCameraFolder_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_GetLatestCapturedPicture OnResult_GetLatestCapturedPicture
		{
			add{
				OnResult_GetLatestCapturedPicture_Event.Register(value);
			}
			remove{
				OnResult_GetLatestCapturedPicture_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_GetTotalCameraNumber OnResult_GetTotalCameraNumber
		{
			add{
				OnResult_GetTotalCameraNumber_Event.Register(value);
			}
			remove{
				OnResult_GetTotalCameraNumber_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_IsFrontCamera OnResult_IsFrontCamera
		{
			add{
				OnResult_IsFrontCamera_Event.Register(value);
			}
			remove{
				OnResult_IsFrontCamera_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_RotateCameraDisplayOrientation OnResult_RotateCameraDisplayOrientation
		{
			add{
				OnResult_RotateCameraDisplayOrientation_Event.Register(value);
			}
			remove{
				OnResult_RotateCameraDisplayOrientation_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_SetCameraZoomLevel OnResult_SetCameraZoomLevel
		{
			add{
				OnResult_SetCameraZoomLevel_Event.Register(value);
			}
			remove{
				OnResult_SetCameraZoomLevel_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_StartCamera OnResult_StartCamera
		{
			add{
				OnResult_StartCamera_Event.Register(value);
			}
			remove{
				OnResult_StartCamera_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_StopCamera OnResult_StopCamera
		{
			add{
				OnResult_StopCamera_Event.Register(value);
			}
			remove{
				OnResult_StopCamera_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_SwitchCamera OnResult_SwitchCamera
		{
			add{
				OnResult_SwitchCamera_Event.Register(value);
			}
			remove{
				OnResult_SwitchCamera_Event.UnRegister(value);
			}
		}
		
		public event Delegate_OnResult_TakePicture OnResult_TakePicture
		{
			add{
				OnResult_TakePicture_Event.Register(value);
			}
			remove{
				OnResult_TakePicture_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// A concurrent dictionary, so several threads can write and read entries at once. Each key
		/// joins the calling thread's id with the caller's type name, which keeps each thread's
		/// values apart.
		/// </summary>
		private System.Collections.Generic.IDictionary<String, String> UnspecifiedTable = new System.Collections.Concurrent.ConcurrentDictionary<String, String>();

		/// <summary>
		/// One WeakEvent per action. That action's sinks fire it only when the asynchronous call
		/// was made without a callback.
		/// </summary>
		private OpenSource.Utilities.WeakEvent OnResult_GetDefaultCameraFolder_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_GetLatestCapturedPicture_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_GetTotalCameraNumber_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_IsFrontCamera_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_RotateCameraDisplayOrientation_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_SetCameraZoomLevel_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_StartCamera_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_StopCamera_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_SwitchCamera_Event = new OpenSource.Utilities.WeakEvent();
		private OpenSource.Utilities.WeakEvent OnResult_TakePicture_Event = new OpenSource.Utilities.WeakEvent();

		/// <summary>
		/// Attaches _subscribe_sink at once, so subscription results reported by s reach
		/// OnSubscribe from then on. A null s makes the attach throw NullReferenceException.
		/// </summary>
		public CpX_SM_CameraService(UPnPService s)
		{
			_S = s;
			_S.OnSubscribe += new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}

		/// <summary>
		/// Detaching with a newly created delegate still works, because delegates compare equal
		/// when they target the same object and method. Clearing OnSubscribe drops all external
		/// subscribers; the result events and _S are left untouched.
		/// </summary>
		public void Dispose()
		{
			_S.OnSubscribe -= new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			OnSubscribe = null;
		}
		/// <summary>
		/// Starts a subscription with the given timeout and no per-call callback. The outcome
		/// arrives later through _subscribe_sink and then OnSubscribe.
		/// </summary>
		public void _subscribe(int Timeout)
		{
			_S.Subscribe(Timeout, null);
		}
		/// <summary>
		/// Re-raises the service's subscription result with this wrapper as sender instead of the
		/// service. Nothing happens when OnSubscribe has no listeners.
		/// </summary>
		protected void _subscribe_sink(UPnPService sender, bool OK)
		{
			if (OnSubscribe != null) OnSubscribe(this, OK);
		}

		/// <summary>
		/// Example: on thread 7, SetUnspecifiedValue("X", "v") stores "v" under the key "7:X". A
		/// later call from the same thread with the same type overwrites that entry, while another
		/// thread writes its own key.
		/// </summary>
		public void SetUnspecifiedValue(String EnumType, String val)
		{
			String ThreadID = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
			UnspecifiedTable[ThreadID] = val;
		}
		/// <summary>
		/// Builds the same thread-plus-type key as SetUnspecifiedValue, so a value set on one
		/// thread cannot be read from another.
		/// </summary>
		public String GetUnspecifiedValue(String EnumType)
		{
			String ThreadID = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
			// Returns an empty string instead of throwing when this thread has stored nothing for
			// the type.
			if (!UnspecifiedTable.ContainsKey(ThreadID)) return("");
			return(UnspecifiedTable[ThreadID]);
		}

		/// <summary>
		/// The three state-variable properties cast whatever GetStateVariable returns straight to
		/// int, bool or String. Check the matching HasStateVariable_ property first when the
		/// service may not declare the variable.
		/// </summary>
		public int A_ARG_TYPE_ZoomLevel
		{
			get
			{
				return((int)_S.GetStateVariable("A_ARG_TYPE_ZoomLevel"));
			}
		}
		public bool A_ARG_TYPE_Boolean
		{
			get
			{
				return((bool)_S.GetStateVariable("A_ARG_TYPE_Boolean"));
			}
		}
		public String A_ARG_TYPE_Result
		{
			get
			{
				return((String)_S.GetStateVariable("A_ARG_TYPE_Result"));
			}
		}
		/// <summary>
		/// Judged only by whether GetStateVariableObject returns a non-null object for the name.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ZoomLevel
		{
			get
			{
				if(_S.GetStateVariableObject("A_ARG_TYPE_ZoomLevel") == null) return(false);
				return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Boolean
		{
			get
			{
				if(_S.GetStateVariableObject("A_ARG_TYPE_Boolean") == null) return(false);
				return(true);
			}
		}
		public bool HasStateVariable_A_ARG_TYPE_Result
		{
			get
			{
				if(_S.GetStateVariableObject("A_ARG_TYPE_Result") == null) return(false);
				return(true);
			}
		}
		
		/// <summary>
		/// Each HasAction_ property looks the action up by name on the service and reports whether
		/// it was found, so callers can check before invoking.
		/// </summary>
		public bool HasAction_GetDefaultCameraFolder
		{
			get
			{
				if(_S.GetAction("GetDefaultCameraFolder") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_GetLatestCapturedPicture
		{
			get
			{
				if(_S.GetAction("GetLatestCapturedPicture") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_GetTotalCameraNumber
		{
			get
			{
				if(_S.GetAction("GetTotalCameraNumber") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_IsFrontCamera
		{
			get
			{
				if(_S.GetAction("IsFrontCamera") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_RotateCameraDisplayOrientation
		{
			get
			{
				if(_S.GetAction("RotateCameraDisplayOrientation") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_SetCameraZoomLevel
		{
			get
			{
				if(_S.GetAction("SetCameraZoomLevel") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_StartCamera
		{
			get
			{
				if(_S.GetAction("StartCamera") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_StopCamera
		{
			get
			{
				if(_S.GetAction("StopCamera") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_SwitchCamera
		{
			get
			{
				if(_S.GetAction("SwitchCamera") == null) return(false);
				return(true);
			}
		}
		
		public bool HasAction_TakePicture
		{
			get
			{
				if(_S.GetAction("TakePicture") == null) return(false);
				return(true);
			}
		}
		
		/// <summary>
		/// The single "Result" slot starts as an empty string. After InvokeSync returns, whatever
		/// DataValue that slot then holds is cast to String and becomes Result.
		/// </summary>
		public void Sync_GetDefaultCameraFolder(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("GetDefaultCameraFolder", Args);
			Result = (String)Args[0].DataValue;
		}
		/// <summary>
		/// Passes neither tag nor callback, so the answer reaches only subscribers of
		/// OnResult_GetDefaultCameraFolder.
		/// </summary>
		public void GetDefaultCameraFolder()
		{
			GetDefaultCameraFolder(null, null);
		}
		/// <summary>
		/// Index 0 of the Object[] is the tag and index 1 the callback. Every sink reads them in
		/// that order, so the order must not change.
		/// </summary>
		public void GetDefaultCameraFolder(Object _Tag, Delegate_OnResult_GetDefaultCameraFolder _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("GetDefaultCameraFolder", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetDefaultCameraFolder), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetDefaultCameraFolder));
		}
		/// <summary>
		/// When a callback was passed, it alone receives the result and the method returns, so
		/// event subscribers are skipped for that call. Otherwise the event fires with the same
		/// values. The exception argument is null on this path.
		/// </summary>
		private void Sink_GetDefaultCameraFolder(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_GetDefaultCameraFolder)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_GetDefaultCameraFolder_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// Mirrors the success sink, but passes the invoke exception and, as Result, whatever
		/// UPnPService.CreateObjectInstance returns for String with a null input instead of a value
		/// from the response.
		/// </summary>
		private void Error_Sink_GetDefaultCameraFolder(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_GetDefaultCameraFolder)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_GetDefaultCameraFolder_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// Same request shape as Sync_GetDefaultCameraFolder: one "Result" slot, seeded empty and
		/// read back after the call.
		/// </summary>
		public void Sync_GetLatestCapturedPicture(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("GetLatestCapturedPicture", Args);
			Result = (String)Args[0].DataValue;
		}
		public void GetLatestCapturedPicture()
		{
			GetLatestCapturedPicture(null, null);
		}
		/// <summary>
		/// The tag and callback travel in the Object[] pair and come back to
		/// Sink_GetLatestCapturedPicture or Error_Sink_GetLatestCapturedPicture.
		/// </summary>
		public void GetLatestCapturedPicture(Object _Tag, Delegate_OnResult_GetLatestCapturedPicture _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("GetLatestCapturedPicture", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetLatestCapturedPicture), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetLatestCapturedPicture));
		}
		/// <summary>
		/// A callback passed to the call takes the place of OnResult_GetLatestCapturedPicture; only
		/// one of the two is notified.
		/// </summary>
		private void Sink_GetLatestCapturedPicture(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_GetLatestCapturedPicture)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_GetLatestCapturedPicture_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// On failure, the callback or event receives the exception plus the CreateObjectInstance
		/// value for String.
		/// </summary>
		private void Error_Sink_GetLatestCapturedPicture(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_GetLatestCapturedPicture)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_GetLatestCapturedPicture_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// The slot is named A_ARG_TYPE_ZoomLevel and seeded with an empty string. The value read
		/// back is cast to int, so the call relies on the invoke leaving an int in that slot.
		/// </summary>
		public void Sync_GetTotalCameraNumber(out int A_ARG_TYPE_ZoomLevel)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("A_ARG_TYPE_ZoomLevel", "");
			_S.InvokeSync("GetTotalCameraNumber", Args);
			A_ARG_TYPE_ZoomLevel = (int)Args[0].DataValue;
		}
		public void GetTotalCameraNumber()
		{
			GetTotalCameraNumber(null, null);
		}
		/// <summary>
		/// The tag/callback pair is unpacked later by Sink_GetTotalCameraNumber or
		/// Error_Sink_GetTotalCameraNumber.
		/// </summary>
		public void GetTotalCameraNumber(Object _Tag, Delegate_OnResult_GetTotalCameraNumber _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("A_ARG_TYPE_ZoomLevel", "");
			_S.InvokeAsync("GetTotalCameraNumber", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetTotalCameraNumber), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetTotalCameraNumber));
		}
		private void Sink_GetTotalCameraNumber(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_GetTotalCameraNumber)__Tag[1])((CpX_SM_CameraService)this, (int)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_GetTotalCameraNumber_Event.Fire(this, (int)Args[0].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// The int handed over on failure comes from CreateObjectInstance(typeof(int), null) and is
		/// unboxed by the cast.
		/// </summary>
		private void Error_Sink_GetTotalCameraNumber(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_GetTotalCameraNumber)__Tag[1])((CpX_SM_CameraService)this, (int)UPnPService.CreateObjectInstance(typeof(int), null), e, __Tag[0]);
				return;
			}
			OnResult_GetTotalCameraNumber_Event.Fire(this, (int)UPnPService.CreateObjectInstance(typeof(int), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// Reads the single "A_ARG_TYPE_Boolean" slot back as bool once InvokeSync returns.
		/// </summary>
		public void Sync_IsFrontCamera(out bool A_ARG_TYPE_Boolean)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("A_ARG_TYPE_Boolean", "");
			_S.InvokeSync("IsFrontCamera", Args);
			A_ARG_TYPE_Boolean = (bool)Args[0].DataValue;
		}
		public void IsFrontCamera()
		{
			IsFrontCamera(null, null);
		}
		/// <summary>
		/// Without a callback, the answer goes to listeners of OnResult_IsFrontCamera.
		/// </summary>
		public void IsFrontCamera(Object _Tag, Delegate_OnResult_IsFrontCamera _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("A_ARG_TYPE_Boolean", "");
			_S.InvokeAsync("IsFrontCamera", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_IsFrontCamera), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_IsFrontCamera));
		}
		private void Sink_IsFrontCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_IsFrontCamera)__Tag[1])((CpX_SM_CameraService)this, (bool)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_IsFrontCamera_Event.Fire(this, (bool)Args[0].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// The bool passed on failure comes from CreateObjectInstance, not from the device, so
		/// handlers should check e before using it.
		/// </summary>
		private void Error_Sink_IsFrontCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_IsFrontCamera)__Tag[1])((CpX_SM_CameraService)this, (bool)UPnPService.CreateObjectInstance(typeof(bool), null), e, __Tag[0]);
				return;
			}
			OnResult_IsFrontCamera_Event.Fire(this, (bool)UPnPService.CreateObjectInstance(typeof(bool), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// One "Result" slot, read back as String after the blocking call.
		/// </summary>
		public void Sync_RotateCameraDisplayOrientation(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("RotateCameraDisplayOrientation", Args);
			Result = (String)Args[0].DataValue;
		}
		public void RotateCameraDisplayOrientation()
		{
			RotateCameraDisplayOrientation(null, null);
		}
		/// <summary>
		/// Routed to Sink_RotateCameraDisplayOrientation or
		/// Error_Sink_RotateCameraDisplayOrientation with the same tag/callback pair.
		/// </summary>
		public void RotateCameraDisplayOrientation(Object _Tag, Delegate_OnResult_RotateCameraDisplayOrientation _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("RotateCameraDisplayOrientation", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_RotateCameraDisplayOrientation), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_RotateCameraDisplayOrientation));
		}
		/// <summary>
		/// A callback given to the call takes the place of OnResult_RotateCameraDisplayOrientation
		/// for that result.
		/// </summary>
		private void Sink_RotateCameraDisplayOrientation(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_RotateCameraDisplayOrientation)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_RotateCameraDisplayOrientation_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		private void Error_Sink_RotateCameraDisplayOrientation(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_RotateCameraDisplayOrientation)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_RotateCameraDisplayOrientation_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// The only action that sends an input. ZoomLevel goes in slot 0 and the "Result" output in
		/// slot 1.
		/// </summary>
		public void Sync_SetCameraZoomLevel(int ZoomLevel, out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[2];
			Args[0] = new UPnPArgument("ZoomLevel", (int)ZoomLevel);
			Args[1] = new UPnPArgument("Result", "");
			_S.InvokeSync("SetCameraZoomLevel", Args);
			ZoomLevel = (int)Args[0].DataValue;
			// Result is read from slot 1 because slot 0 holds the zoom level.
			Result = (String)Args[1].DataValue;
		}
		public void SetCameraZoomLevel(int ZoomLevel)
		{
			SetCameraZoomLevel(ZoomLevel, null, null);
		}
		/// <summary>
		/// Builds the same two-slot array as the blocking form. The sinks read both slots from
		/// Args, which is how the callback receives the zoom level next to the result.
		/// </summary>
		public void SetCameraZoomLevel(int ZoomLevel, Object _Tag, Delegate_OnResult_SetCameraZoomLevel _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[2];
			Args[0] = new UPnPArgument("ZoomLevel", (int)ZoomLevel);
			Args[1] = new UPnPArgument("Result", "");
			_S.InvokeAsync("SetCameraZoomLevel", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_SetCameraZoomLevel), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_SetCameraZoomLevel));
		}
		/// <summary>
		/// Reports Args[0] as the zoom level and Args[1] as the result. A passed callback again
		/// takes the place of the event.
		/// </summary>
		private void Sink_SetCameraZoomLevel(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_SetCameraZoomLevel)__Tag[1])((CpX_SM_CameraService)this, (int)Args[0].DataValue, (String)Args[1].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_SetCameraZoomLevel_Event.Fire(this, (int)Args[0].DataValue, (String)Args[1].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// Even on failure, the zoom level comes from Args[0] of the request, while the result is
		/// the CreateObjectInstance value for String.
		/// </summary>
		private void Error_Sink_SetCameraZoomLevel(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_SetCameraZoomLevel)__Tag[1])((CpX_SM_CameraService)this, (int)Args[0].DataValue, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_SetCameraZoomLevel_Event.Fire(this, (int)Args[0].DataValue, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// Same one-slot pattern: "Result" is seeded empty, then read back as String.
		/// </summary>
		public void Sync_StartCamera(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("StartCamera", Args);
			Result = (String)Args[0].DataValue;
		}
		public void StartCamera()
		{
			StartCamera(null, null);
		}
		/// <summary>
		/// With no callback given, the answer fires OnResult_StartCamera instead.
		/// </summary>
		public void StartCamera(Object _Tag, Delegate_OnResult_StartCamera _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("StartCamera", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_StartCamera), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_StartCamera));
		}
		private void Sink_StartCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_StartCamera)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_StartCamera_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// The callback or event receives the exception and a placeholder String built by
		/// CreateObjectInstance.
		/// </summary>
		private void Error_Sink_StartCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_StartCamera)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_StartCamera_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// One "Result" slot, read back as String after InvokeSync.
		/// </summary>
		public void Sync_StopCamera(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("StopCamera", Args);
			Result = (String)Args[0].DataValue;
		}
		public void StopCamera()
		{
			StopCamera(null, null);
		}
		/// <summary>
		/// The tag/callback pair returns to Sink_StopCamera or Error_Sink_StopCamera.
		/// </summary>
		public void StopCamera(Object _Tag, Delegate_OnResult_StopCamera _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("StopCamera", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_StopCamera), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_StopCamera));
		}
		private void Sink_StopCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_StopCamera)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_StopCamera_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		private void Error_Sink_StopCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_StopCamera)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_StopCamera_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// Reads the "Result" slot back as String after the blocking call.
		/// </summary>
		public void Sync_SwitchCamera(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("SwitchCamera", Args);
			Result = (String)Args[0].DataValue;
		}
		public void SwitchCamera()
		{
			SwitchCamera(null, null);
		}
		/// <summary>
		/// Without a callback, the answer goes to OnResult_SwitchCamera.
		/// </summary>
		public void SwitchCamera(Object _Tag, Delegate_OnResult_SwitchCamera _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("SwitchCamera", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_SwitchCamera), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_SwitchCamera));
		}
		private void Sink_SwitchCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_SwitchCamera)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_SwitchCamera_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		private void Error_Sink_SwitchCamera(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_SwitchCamera)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_SwitchCamera_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
		
		/// <summary>
		/// One "Result" slot, seeded empty and read back as String after InvokeSync.
		/// </summary>
		public void Sync_TakePicture(out String Result)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeSync("TakePicture", Args);
			Result = (String)Args[0].DataValue;
		}
		public void TakePicture()
		{
			TakePicture(null, null);
		}
		/// <summary>
		/// The tag/callback pair is handed to InvokeAsync and unpacked by Sink_TakePicture or
		/// Error_Sink_TakePicture.
		/// </summary>
		public void TakePicture(Object _Tag, Delegate_OnResult_TakePicture _Callback)
		{
			UPnPArgument[] Args = new UPnPArgument[1];
			Args[0] = new UPnPArgument("Result", "");
			_S.InvokeAsync("TakePicture", Args, new Object[]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_TakePicture), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_TakePicture));
		}
		/// <summary>
		/// The callback, if present, receives the result and the event is skipped; otherwise
		/// OnResult_TakePicture fires.
		/// </summary>
		private void Sink_TakePicture(UPnPService sender, String MethodName, UPnPArgument[] Args, Object RetVal, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_TakePicture)__Tag[1])((CpX_SM_CameraService)this, (String)Args[0].DataValue, null, __Tag[0]);
				return;
			}
			OnResult_TakePicture_Event.Fire(this, (String)Args[0].DataValue, null, __Tag[0]);
		}
		/// <summary>
		/// On failure, Result is the CreateObjectInstance value for String and e carries the invoke
		/// exception.
		/// </summary>
		private void Error_Sink_TakePicture(UPnPService sender, String MethodName, UPnPArgument[] Args, UPnPInvokeException e, Object _Tag)
		{
			Object[] __Tag = (Object[])_Tag;
			if (__Tag[1] != null)
			{
				((Delegate_OnResult_TakePicture)__Tag[1])((CpX_SM_CameraService)this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
				return;
			}
			OnResult_TakePicture_Event.Fire(this, (String)UPnPService.CreateObjectInstance(typeof(String), null), e, __Tag[0]);
		}
	}
}
