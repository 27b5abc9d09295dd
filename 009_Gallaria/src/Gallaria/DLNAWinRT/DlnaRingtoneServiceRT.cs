/*
 * Exposes a phone's ringtone UPnP service to WinRT callers: listing ringtones, reading and setting
 * the ringtone of a given type, and deleting one. The constructor binds to the device's first
 * ringtone service, and Dispose releases that wrapper. Each operation starts its action with a
 * null tag and completes a TaskCompletionSource from the action's callback. List and single
 * results are parsed with DlnaTrueDroidParserRT, device errors are reported as
 * DlnaUPnPInvokeException, and the task is returned as an IAsyncOperation.
 */
using Gallaria.RenderControl;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Owns the ringtone service wrapper it creates; the device passed in stays with its owner and
    /// is not disposed here.
    /// </summary>
    internal class DlnaRingtoneServiceRT : IDlnaRingtoneServiceRT, IDisposable
    {
        private UPnPDevice MainDevice;
        private CpX_SM_RingtoneService RingtoneService;

        public DlnaRingtoneServiceRT(UPnPDevice device)
        {
            MainDevice = device;
            // The first ringtone service the device lists is wrapped; at least one must exist for
            // construction to succeed.
            UPnPService serviceRingtone = MainDevice.GetServices(CpX_SM_RingtoneService.SERVICE_NAME)[0];
            RingtoneService = new CpX_SM_RingtoneService(serviceRingtone);
        }

        public void Dispose()
        {
            RingtoneService.Dispose();
        }

        /// <summary>
        /// 获取当前所有铃声
        /// </summary>
        /// <param name="inStartIndex">From</param>
        /// <param name="inRequestCount">Count</param>
        /// <returns>IList<DlnaRingtoneRT></returns>
        public IAsyncOperation<IList<DlnaRingtoneRT>> GetRingtoneList(int inStartIndex, int inRequestCount)
        {
            TaskCompletionSource<IList<DlnaRingtoneRT>> tcs = new TaskCompletionSource<IList<DlnaRingtoneRT>>();
            try
            {
                // Index and count are cast to uint unchecked, so -1 arrives as 4294967295; the
                // reply's NumberReturned and TotalMatches are not passed on.
                RingtoneService.GetRingtoneList((uint)inStartIndex, (uint)inRequestCount, null, (sender, StartingIndex, RequestedCount, Result, NumberReturned, TotalMatches, e, _Tag) =>
                {
                    if (e != null)
                    {
                        if (e.UPNP != null)
                        {
                            // Device faults keep their UPnP code and description; other failures
                            // get code 9000 with the exception's message.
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
                        // A parse failure in BuildRingtones faults the task from the catch below
                        // rather than escaping into the wrapper's callback.
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildRingtones(Result));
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
        /// 获取指定类型的当前铃声
        /// </summary>
        /// <param name="type">类型参见RINGTONE_TYPE</param>
        /// <returns>DlnaRingtoneRT</returns>
        public IAsyncOperation<DlnaRingtoneRT> GetRingtone(RINGTONE_TYPE type)
        {
            TaskCompletionSource<DlnaRingtoneRT> tcs = new TaskCompletionSource<DlnaRingtoneRT>();
            try
            {
                // The RINGTONE_TYPE value is sent as its underlying number cast to uint.
                RingtoneService.GetRingtone((uint)type, null, (sender, _type, Result, e, _Tag) =>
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
                        // The single result string is parsed into one DlnaRingtoneRT by
                        // BuildRingtone.
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildRingtone(Result));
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
        ///  设置指定类型铃声
        /// </summary>
        /// <param name="RingtoneUri">要设置的铃声Uri</param>
        /// <param name="type">目的类型参见RINGTONE_TYPE</param>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> SetRingtone(Uri RingtoneUri, RINGTONE_TYPE type)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // The Uri is sent as its ToString text; a null Uri throws before the action
                // starts, and the outer catch faults the task.
                RingtoneService.SetRingtone(RingtoneUri.ToString(), (uint)type, null, (sender, _RingtoneUri, _type, Result, e, _Tag) =>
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
                    // The echoed uri, type and Result are ignored; a reply without an error
                    // completes with Success.
                    tcs.SetResult((int)ProfileErrors.Success);
                });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// 删除铃声,只有隶属app的铃声才可以删除
        /// </summary>
        /// <param name="RingtoneUri">要删除的铃声</param>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> DeleteRingtone(Uri RingtoneUri)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // Same shape as SetRingtone, with only the uri sent; a null Uri faults the task
                // through the outer catch.
                RingtoneService.DeleteRingtone(RingtoneUri.ToString(), null, (sender, _RingtoneUri, Result, e, _Tag) =>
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
                    // Any reply without an error completes with Success; the device's Result is
                    // not checked.
                    tcs.SetResult((int)ProfileErrors.Success);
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
