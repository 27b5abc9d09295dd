/*
 * Wraps one UPnP device's camera service so callers can drive a remote camera (start, stop,
 * switch, rotate, zoom, capture) and read its state as WinRT IAsyncOperation results. Each UPnP
 * method sends a callback-style request through the CpX_SM_CameraService wrapper and completes a
 * TaskCompletionSource from that callback, turning UPnP failures into DlnaUPnPInvokeException. The
 * constructor stores the newest instance in a static field and resets a static cache of the
 * default camera folder ID. GetCameraFolderID fills that cache on demand through
 * GetDefaultCameraFolder. Dispose releases the service wrapper.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using OpenSource.UPnP.AV; 
using OpenSource.UPnP; 

namespace Gallaria.DLNAWinRT
{
    class DlnaCameraServiceRT : IDlnaCameraServiceRT, IDisposable
    {
        /// <summary>
        /// Holds the most recently constructed instance; each constructor call overwrites it, and
        /// nothing in this class clears it, Dispose included.
        /// </summary>
        public static DlnaCameraServiceRT dlnaCameraServiceRT = null;
        /// <summary>
        /// Cached default camera folder container ID; being static, all instances share it. An
        /// empty string means not yet known and makes GetCameraFolderID query the device again.
        /// </summary>
        private static String DefaultCameraFolderID = "";
       

        /// <summary>
        /// Binds to the first service on Device whose name matches
        /// CpX_SM_CameraService.SERVICE_NAME and wraps it for the invoke methods below.
        /// </summary>
        public DlnaCameraServiceRT(UPnPDevice Device)
        {
            MainDevice = Device; 	
		    // get service       
		    this.CameraService = new  CpX_SM_CameraService( MainDevice.GetServices( CpX_SM_CameraService.SERVICE_NAME )[0] );
            // Stores this instance in the static field and clears the folder cache, so an ID
            // cached for an earlier device is not returned for this one.
            dlnaCameraServiceRT = this;
            DefaultCameraFolderID = "";
        }

        /// <summary>
        /// Returns the cached folder ID when it is non-empty; otherwise it refreshes the ID from
        /// the device. A failed refresh returns an empty string instead of throwing and leaves the
        /// cache empty, so the next call tries again. Calls made while a refresh is still running
        /// also see an empty cache and start their own refresh.
        /// </summary>
        public async Task<String> GetCameraFolderID()
        {
            if (!String.IsNullOrEmpty(DefaultCameraFolderID))
            {
                return DefaultCameraFolderID;
            }
            else
            {
                String result = await UpdateDefaultCameraFolderID();
                return result;
            }
        }

        private async Task<String> UpdateDefaultCameraFolderID()
        {
            // Cleared first so that if the query below throws, the cache stays empty. If the
            // device returns null or empty, that value is stored and GetCameraFolderID treats it
            // as unknown.
            DefaultCameraFolderID = "";
            // Waits 100 ms before sending the folder request.
            await Task.Delay( 100 );
            try
            {
                // Awaiting the IAsyncOperation rethrows a faulted invocation, such as a
                // DlnaUPnPInvokeException. The catch below swallows it, leaving the value cleared
                // above.
                DefaultCameraFolderID = await GetDefaultCameraFolder();
            }
            catch (Exception)
            {
               //ignore
            }
            return DefaultCameraFolderID;
        }
        #region IDisposable Members
        /// <summary>
        /// Releases only the service wrapper; MainDevice and the static fields are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            this.CameraService.Dispose();
        }

        #endregion


        #region UPnP methods
        /// <summary>
        /// Device passed to the constructor; used only to look up the camera service.
        /// </summary>
        private UPnPDevice MainDevice;
		/// <summary>
		/// Control-point wrapper through which every UPnP action below is invoked.
		/// </summary>
		private CpX_SM_CameraService CameraService;

        /// <summary>
        /// Attribut	Modifies the value of CurrentCameraAppType
        /// Argument	Direction	
        /// Result	out	CurrentCameraAppType	STARTED	
        /// Errors	20000	Camera start error	CAMERA_NOT_SUPPORT, CAMERA_INIT_ERROR, FILE_CREATION_ERROR
        /// </summary>
        /// <returns>Camera app type that the server is running</returns>
        public IAsyncOperation<string> StartCamera()
        {
            // Turns the wrapper's callback into an awaitable result. The callback completes this
            // source, and the method returns the source's task as an IAsyncOperation right away,
            // before the device replies.
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            try
            {
                // The callback's sender and _Tag are ignored; only Result and e decide the
                // outcome.
                this.CameraService.StartCamera(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
                {
                    if (e != null)
                    {
                        // A UPnP fault from the device keeps its own error code and description,
                        // e.g. 20000 for a start error as listed above. Failures without UPnP
                        // fault details get the fixed code 9000 and the exception's message.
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
                    tcs.SetResult(Result);
                });
            }
            catch (Exception e)
            {
                // Catches exceptions thrown while the request is being sent, so callers see a
                // faulted operation instead of an exception from this method. TrySetException does
                // nothing if the source has already completed.
                tcs.TrySetException(e);
            }

            // Returned at once. The operation completes later when the callback fires, or is
            // already faulted if sending the request threw.
            return tcs.Task.AsAsyncOperation();
        }
        /// <summary>
        /// Attribut	Modifies the value of CurrentCameraAppType
        /// Argument	Direction	
        /// Errors	20001	Camera stop error	CAMERA_NOT_STARTED, CAMERA_STOP_ERROR
        /// </summary>
        public IAsyncOperation<int> StopCamera()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                this.CameraService.StopCamera(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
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
                    // Success is reported as 0; the device's Result string is discarded.
                    tcs.SetResult(0);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }
        /// <summary>
        /// Attribut	Modifies the value of CurrentCameraAppType
        /// Argument	Direction	
        /// Errors	20002	Camera switch error	CAMERA_NOT_STARTED, CAMERA_SWITCH_ERROR
        /// </summary>
        /// <returns></returns>
        public IAsyncOperation<int> SwitchCamera()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                this.CameraService.SwitchCamera(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
                {
                    if (e != null)
                    {
                        // Error mapping matches StartCamera: the UPnP fault code and description
                        // when present, otherwise 9000 with the exception message.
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
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }
        /// <summary>
        /// Rotate the camera by 90 degree
        /// Attribut	Modifies the value of CurrentCameraAppType
        /// Argument	Direction	
        /// Errors	20003	Camera rotate error	CAMERA_NOT_STARTED, CAMERA_ROTATE_ERROR
        /// </summary>
        public IAsyncOperation<int> RotateCameraDisplayOrientation()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                // Each call asks the device for one rotation step; this class keeps no orientation
                // state of its own.
                this.CameraService.RotateCameraDisplayOrientation(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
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
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }
        /// <summary>
        /// Sets the zoom level of the camera
        /// Attribut	Modifies the value of CurrentCameraAppType
        /// Argument	Direction	
        /// ZoomLevel	in	RelatedStateVariable(s) < 0, 33, 66, 100 >
        /// Errors	20006	Camera set zoom level error	CAMERA_NOT_STARTED, CAMERA_SET_ZOOM_LEVEL_ERROR, OUT_OF_RANGE, NOT_SUPPORT
        /// </summary>
        /// <param name="ZoomLevel">Allowed values: { 0 | 33 | 66 | 100 }</param>
        public IAsyncOperation<int> SetCameraZoomLevel(int ZoomLevel)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                // ZoomLevel is forwarded unchecked. The callback also echoes the level and a
                // Result string, and both are ignored here.
                this.CameraService.SetCameraZoomLevel(ZoomLevel, null, delegate(CpX_SM_CameraService sender, Int32 _ZoomLevel, String Result, UPnPInvokeException e, Object _Tag)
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
                    // Completing with 0 only means the action returned without error; the value
                    // does not carry the applied zoom level.
                    tcs.SetResult(0);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }
        /// <summary>
        /// Asynchronous set action. It sets CurrentCameraAppType as 'TAKING_PICTURE'
        /// </summary>
        /// <returns>Filename will be created + inserted CDS ID</returns>
        public IAsyncOperation<string> TakePicture()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            try
            {
                this.CameraService.TakePicture(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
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
                    // The device's Result string is returned exactly as received, without parsing.
                    tcs.SetResult(Result);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();

        }

        /// <summary>
        /// Atribut		Reads the value of _FrontCamera.
        /// Argument	Direction	
        /// Return		
        /// </summary>
        /// <returns>True if front camera</returns>
        public IAsyncOperation<bool> IsFrontCamera()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            try
            {
                // Here the callback's Result is a Boolean and becomes the operation's value
                // directly.
                this.CameraService.IsFrontCamera(null, delegate(CpX_SM_CameraService sender, Boolean Result, UPnPInvokeException e, Object _Tag)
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
                    tcs.SetResult(Result);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Gets the total number of cameras.
        /// Attribut	Reads the value of _TotalCameraNumber.
        /// Argument	Direction	
        /// Return		
        /// </summary>
        public IAsyncOperation<int> GetTotalCameraNumber()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                // The Int32 Result from the device becomes the operation's value; no range check
                // is applied.
                this.CameraService.GetTotalCameraNumber(null, delegate(CpX_SM_CameraService sender, Int32 Result, UPnPInvokeException e, Object _Tag)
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
                    tcs.SetResult(Result);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Gets the default camera folder.
        /// Attribut	Reads the value of _DefaultCameraFolder.
        /// Argument	Direction	
        /// Result	out	ContainerID	St	Container ID where contents are saved
        /// Return		
        /// </summary>
        /// <returns>Container ID where contents are saved</returns>
        public IAsyncOperation<string> GetDefaultCameraFolder()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            try
            {
                // UpdateDefaultCameraFolderID also uses this method to fill the static cache.
                // Calling it directly bypasses that cache and always sends a new request.
                this.CameraService.GetDefaultCameraFolder(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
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
                    tcs.SetResult(Result);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();
        }
        /// <summary>
        /// Gets the latest captured picture
        /// Attribut	Reads the value of _LatestCapturedPicture.
        /// Argument	Direction	
        /// Result	out		
        /// Return		
        /// </summary>
        /// <returns>picture id, corresponds to CDS object ID</returns>
        public IAsyncOperation<string> GetLatestCapturedPicture()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            try
            {
                // No caching here either: each call is a new UPnP invocation, and its Result is
                // passed through unchanged.
                this.CameraService.GetLatestCapturedPicture(null, delegate(CpX_SM_CameraService sender, String Result, UPnPInvokeException e, Object _Tag)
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
                    tcs.SetResult(Result);
                });
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task.AsAsyncOperation();

        }

        #endregion
    }
}
