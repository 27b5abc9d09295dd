/*
 * Wraps a phone's app-management UPnP service for WinRT callers. Install sends a package file to
 * the device as an HTTP POST upload, and Uninstall, GetAppInfo and GetUplaodInstalltionFileFolder
 * invoke UPnP actions. The constructor binds to the device's first service of this type. Each of
 * the three action methods turns the wrapper's completion callback into a task that is exposed as
 * an IAsyncOperation. Device errors reach callers as faulted operations carrying a
 * DlnaUPnPInvokeException.
 */
using Gallaria.RenderControl;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Owns the service wrapper it builds in the constructor; the device passed in is only
    /// referenced and is left to its owner.
    /// </summary>
    internal class DlnaPhoneAppServiceRT : IDlnaPhoneAppServiceRT, IDisposable
    {
        private UPnPDevice MainDevice;
        private CpX_SM_PhoneAppService PhoneAppService;

        public DlnaPhoneAppServiceRT(UPnPDevice device)
        {
            MainDevice = device;
            // Takes the first service the device lists under this service name, so the device must
            // offer at least one; every UPnP action below goes through the wrapper built from it.
            UPnPService servicePhoneApp = MainDevice.GetServices(CpX_SM_PhoneAppService.SERVICE_NAME)[0];
            PhoneAppService = new CpX_SM_PhoneAppService(servicePhoneApp);
        }

        public void Dispose()
        {
            PhoneAppService.Dispose();
        }

        /// <summary>
        /// 安装apk
        /// </summary>
        /// <param name="file">apk文件</param>
        /// <returns>成功返回:0,其它见ProfileErrors枚举</returns>
        public async Task<int> Install(StorageFile file)
        {
            string downloadID = (Math.Abs(file.Path.GetHashCode())).ToString();
            Uri uri = this.MainDevice.BaseURL;
            // Only host and port are kept from the device's base URL: the scheme is always http
            // and the path is replaced by /phoneapp.
            var url = new Uri("http://" + uri.Host + ":" + uri.Port + "/phoneapp");
            if (url == null)
            {
                return 0;
            }
            UTF8Encoding encoding = new UTF8Encoding();
            var extraHeader = string.Format("form-data; filename=\"{0}\"", file.Name);

            BackgroundUploader uploader = new BackgroundUploader();
            // The header carries the Base64 text of the UTF-8 bytes of the form-data line, so a
            // file name with non-ASCII characters still goes out as ASCII header text.
            uploader.SetRequestHeader("Content-Disposition", Convert.ToBase64String(encoding.GetBytes(extraHeader)));
            uploader.Method = "POST";

            // The upload sends the file as the body of a POST to the /phoneapp endpoint built
            // above.
            var upload = uploader.CreateUpload(url, file);
            // The upload is awaited, so 0 means the transfer finished; a failed transfer reaches
            // the caller as an exception.
            await upload.StartAsync();
            return 0;
        }

        /// <summary>
        /// 卸载app
        /// </summary>
        /// <param name="PackageName">package name</param>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> Uninstall(string PackageName)
        {
            // The wrapper reports completion through a callback, and the task source links that
            // callback to the operation returned below.
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                PhoneAppService.Uninstall(PackageName, null, (sender, _PackageName, Result, e, _Tag) =>
                {
                    if (e != null)
                    {
                        if (e.UPNP != null)
                        {
                            // A UPnP fault from the device keeps its own error code and
                            // description.
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            // A failure without a UPnP fault is reported with the fixed code 9000
                            // and the exception's message.
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                        return;
                    }
                    // The device's Result is not examined; any callback without an error completes
                    // with Success.
                    tcs.SetResult((int)ProfileErrors.Success);
                });
            }
            catch (Exception ex)
            {
                // An exception thrown while starting the action faults the task; TrySetException
                // does nothing if the task has already completed.
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// 获取app信息
        /// </summary>
        /// <param name="inStartIndex">inStartIndex</param>
        /// <param name="inRequestCount">inRequestCount</param>
        /// <returns>IList<DlnaAppInfoRT></returns>
        public IAsyncOperation<System.Collections.Generic.IList<DlnaAppInfoRT>> GetAppInfo(int inStartIndex, int inRequestCount)
        {
            TaskCompletionSource<System.Collections.Generic.IList<DlnaAppInfoRT>> tcs =
               new TaskCompletionSource<System.Collections.Generic.IList<DlnaAppInfoRT>>();
            try
            {
                // Start index and count are cast to uint without a range check, so -1 arrives as
                // 4294967295.
                PhoneAppService.GetAppInfo((uint)inStartIndex, (uint)inRequestCount, null, (sender, StartingIndex, RequestedCount, Result, NumberReturned, TotalMatches, e, _Tag) =>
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
                        // The raw Result text is parsed into app entries; a parse failure faults
                        // the task in the catch below instead of escaping from the callback.
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildAppInfos(Result));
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
         /// 获取用于上传和安装的目录,检查服务是否可用
        /// </summary>
         /// <returns>成功返回目录,失败报异常</returns>
        public IAsyncOperation<string> GetUplaodInstalltionFileFolder()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            try
            {
                PhoneAppService.GetUplaodInstalltionFileFolder(null, (sender, Result, e, _Tag) =>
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
                        // The folder text is handed back exactly as the device sent it.
                        tcs.SetResult(Result);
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
