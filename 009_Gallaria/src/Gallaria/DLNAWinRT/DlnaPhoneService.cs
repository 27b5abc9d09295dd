/*
 * Defines the call-log and phone-state data types and a WinRT facade over a phone's telephony UPnP
 * service. DlnaPhoneServiceRT binds to the device's first phone service and turns each action's
 * completion callback into a TaskCompletionSource-backed IAsyncOperation. A reported error becomes
 * a DlnaUPnPInvokeException; otherwise the method completes with Success or with data that
 * DlnaTrueDroidParserRT parses from the action's result string. DlnaCallLogRT carries its call
 * time through data-contract serialization as a UTC text field, converted in its serialization
 * callbacks. DlnaPhoneStateRT pairs a numeric call state with the current call's log entry.
 */
using Gallaria.RenderControl;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Windows.Foundation;
using System.Globalization;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// 从 http://developer.android.com/reference/android/provider/CallLog.He.html 配置
    /// </summary>
    public struct DlnaCallLogRT
    {
        /// <summary>
        /// 该条记录在数据库中的唯一id值
        /// </summary>
        public String Id;
        /// <summary>
        /// 电话号码
        /// </summary>
        public String Address;
        /// <summary>
        /// 在数据库中,与该条记录关联的那个手机联系人的姓名
        /// </summary>
        public String DisplayName;
        /// <summary>
        /// url
        /// </summary>
        public Uri AvatarUri;
        /// <summary>
        /// 在数据库中,与该条记录关联的那个手机联系人的唯一id
        /// </summary>
        public String ContactId;

        /// <summary>
        ///  电话类型,必需是CALL_TYPE里面的类型
        /// </summary>
        public CALL_TYPE Type;
        /// <summary>
        /// 该次通话的时间间隔,单位是s
        /// </summary>
        public TimeSpan Duration;

        /// <summary>
        /// Date itself is left out of serialization; its value travels in DateString, which the two
        /// callbacks below fill and read back.
        /// </summary>
        [IgnoreDataMember]
        /// <summary>
        ///  该次通话的发生时刻
        /// </summary>
        public DateTime Date;

        /// <summary>
        /// 设备端DateTime.ToUniversalTime()
        /// </summary>
        public string DateString { get; set; }

        /// <summary>
        /// Runs just before the struct is written, so the serialized copy carries Date as text.
        /// </summary>
        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            // Converts to UTC and formats with the invariant sortable pattern yyyy-MM-ddTHH:mm:ss,
            // which drops fractions of a second and the zone; ToUniversalTime treats a Date of
            // Unspecified kind as local time.
            DateString = Date.ToUniversalTime().ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs after the members have been read, rebuilding Date from the DateString that came
        /// with the data.
        /// </summary>
        [OnDeserialized]
        void OnDeserializing(StreamingContext context)
        {
            if (string.IsNullOrWhiteSpace(DateString))
            {
                // A missing or blank DateString yields DateTime.MinValue marked as UTC instead of
                // failing.
                Date = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
                return;
            }
            // The text has no zone marker, so the kind is set to UTC to match how OnSerializing
            // wrote it; text not in the sortable pattern makes ParseExact throw a FormatException
            // out of deserialization.
            Date = DateTime.SpecifyKind(DateTime.ParseExact(DateString, "s", CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }

        /// <summary>
        /// 该条记录是否未查看
        /// </summary>
        public bool IsNew;
    }

    /// <summary>
    /// Groups a numeric call-state code with the Bluetooth flag and the current call's log entry;
    /// codes 0 to 2 are idle, ringing and off-hook, and per their comments 3 to 10 add Bluetooth,
    /// dialing, connecting, held and failed states.
    /// </summary>
    public sealed class DlnaPhoneStateRT
    {
        public const Int32 CALL_STATE_IDLE = 0;
        public const Int32 CALL_STATE_RINGING = 1;
        public const Int32 CALL_STATE_OFFHOOK = 2;
        /// <summary>
        /// 开始蓝牙通话,自定义状态
        /// </summary>
        public const Int32 BLUE_TOOTH_CALL_START = 3;
        /// <summary>
        /// 蓝牙电话拒绝
        /// </summary>
        public const Int32 BLUE_TOOTH_CALL_REJECT = 4;
        /// <summary>
        /// 蓝牙电话超时未接听,dongle的自定义状态
        /// </summary>
        public const Int32 BLUE_TOOTH_CALL_TIMEOUT = 5;
        /// <summary>
        /// 蓝牙电话结束，用于对外显示
        /// </summary>
        public const Int32 BLUE_TOOTH_CALL_END = 6;
        /// <summary>
        /// 正在拨打电话
        /// </summary>
        public const Int32 CALL_STATE_DIALING = 7;
        /// <summary>
        /// 正在接通电话
        /// </summary>
        public const Int32 CALL_STATE_PREPARING = 8;
        /// <summary>
        /// 通话挂起
        /// </summary>
        public const Int32 CALL_STATE_BACKGROUND = 9;
        /// <summary>
        /// 拨打失败
        /// </summary>
        public const Int32 CALL_STATE_FAILCALL = 10;

        /// <summary>
        /// 蓝牙是否使能
        /// </summary>
        public bool BlueToothEnabled;

        /// <summary>
        /// 电话状态
        /// </summary>
        public Int32 PhoneState;

        /// <summary>
        /// 当前通话的详细信息
        /// </summary>
        public DlnaCallLogRT PhoneCallInfo;
    }

    /// <summary>
    /// Errors surface in two ways in each method: as a fault reported in the callback, and as an
    /// exception thrown while the action is being started. Both end as a faulted operation rather
    /// than as an exception from the method itself.
    /// </summary>
    internal class DlnaPhoneServiceRT: IDlnaPhoneServiceRT, IDisposable
    {
        private UPnPDevice MainDevice;
        private CpX_SM_PhoneService PhoneService;

        public DlnaPhoneServiceRT(UPnPDevice Device)
        {
            MainDevice = Device;
            // The first phone service the device lists is used; a device without one cannot be
            // wrapped.
            UPnPService servicePhone = MainDevice.GetServices(CpX_SM_PhoneService.SERVICE_NAME)[0];
            PhoneService = new CpX_SM_PhoneService(servicePhone);
        }

        public void Dispose()
        {
            // Releases the service wrapper only; the device stays with whoever passed it in.
            PhoneService.Dispose();
        }

        /// <summary>
        /// 拨打电话
        /// </summary>
        /// <param name="PhoneNumber">里面要拨打的电话号码</param>
        /// <returns>当前状态</returns>
        public IAsyncOperation<int> StartPhoneCall(string PhoneNumber)
        {
            // The task source stays pending until the wrapper's callback runs, so the returned
            // operation finishes only when the device replies or the call fails.
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // The phone number is passed through unchanged; the callback's echo of it and its
                // Result are not used, so success means only that the device reported no error.
                PhoneService.StartPhoneCall(PhoneNumber, null, (sender, _Address, Result, e, _Tag) =>
                {
                    if (e != null)
                    {
                        if (e.UPNP != null)
                        {
                            // Device faults are passed on with their own UPnP error code and
                            // description.
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            // Failures without a UPnP fault all share the code 9000 and carry only
                            // the exception message.
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                        return;
                    }
                    tcs.SetResult((int)ProfileErrors.Success);
                });
            }
            catch (Exception ex)
            {
                // Covers exceptions thrown while the action is being started; TrySetException
                // leaves an already completed task as it is.
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// 删除指定的通话记录
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public IAsyncOperation<int> deletePhoneCallLog(string id)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                // Unlike most methods here, this callback completes with the Try variants, so a
                // second callback would not throw but would leave the first outcome in place.
                PhoneService.DeleteCallLog(id, null, (sender, _Address, Result, e, _Tag) =>
                {
                    if (e != null)
                    {
                        if (e.UPNP != null)
                        {
                            // Device faults keep their UPnP error code and description here too.
                            tcs.TrySetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            tcs.TrySetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                        return;
                    }
                    // A reply with no error counts as deleted, whatever Result holds.
                    tcs.TrySetResult((int)ProfileErrors.Success);
                });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// 设备是否支持
        /// </summary>
        public bool HasDeletePhoneCallLogs()
        {
            // Reports whether the device's service offers the DeleteCallLogs action that
            // deletePhoneCallLogs invokes; the conditional yields the same value as the property.
            return PhoneService.HasAction_DeleteCallLogs ? true : false;
        }

        /// <summary>
        /// 删除指定的通话记录
        /// </summary>
        /// <param name="IDs">一些id</param>
        /// <returns></returns>
        public IAsyncOperation<int> deletePhoneCallLogs(string[] IDs)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            try
            {
                // Joins the ids with commas, e.g. {"3","7","9"} becomes "3,7,9"; an empty array
                // sends an empty string, and a null array throws NullReferenceException, which
                // faults the task through the catch below.
                string idList = "";
                for (int i = 0; i < IDs.Length; i++)
                {
                    if (i == 0)
                    {
                        idList = IDs[0];
                    }
                    else
                    {
                        idList = idList + "," + IDs[i];
                    }

                }

                // One action call deletes all listed ids, so the result is a single success or
                // failure for the whole list.
                PhoneService.DeleteCallLogs(idList, null, (sender, _Address, Result, e, _Tag) =>
                {
                    if (e != null)
                    {
                        if (e.UPNP != null)
                        {
                            tcs.TrySetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            tcs.TrySetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                        return;
                    }
                    // As with a single delete, Result is ignored once no error is reported.
                    tcs.TrySetResult((int)ProfileErrors.Success);
                });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// 结束当前电话
        /// </summary>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> StopPhoneCall()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // StopPhoneCall takes no arguments, so the callback has no echoed input; only the
                // error is checked.
                PhoneService.StopPhoneCall(null, (sender, Result, e, _Tag) =>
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
                    // Completes with Success without reading Result.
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
        /// 接听来电
        /// </summary>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> AnswerIncomingCall()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // Answering is a bare device action; a completed operation means only that the
                // device raised no error.
                PhoneService.AnswerIncomingCall(null, (sender, Result, e, _Tag) =>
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
        /// 拒绝来电
        /// </summary>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> RejectIncomingCall()
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // Rejection follows the same shape as answering; the device's Result value is
                // discarded.
                PhoneService.RejectIncomingCall(null, (sender, Result, e, _Tag) =>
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
        /// 获取设备当前的电话状态
        /// </summary>
        /// <returns>电话状态</returns>
        public IAsyncOperation<DlnaPhoneStateRT> GetPhoneState()
        {
            TaskCompletionSource<DlnaPhoneStateRT> tcs = new TaskCompletionSource<DlnaPhoneStateRT>();
            try
            {
                // The state comes back as one result string, which the parser turns into a
                // DlnaPhoneStateRT.
                PhoneService.GetPhoneState(null, (sender, Result, e, _Tag) =>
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
                        // Parsing sits in its own try, so a malformed result faults the task
                        // instead of throwing inside the wrapper's callback.
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildPhoneState(Result));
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
        /// 获取所有的通话记录
        /// </summary>
        /// <param name="inStartIndex">From</param>
        /// <param name="inRequestCount">Count</param>
        /// <returns>IList<DlnaCallLogRT></returns>
        public IAsyncOperation<System.Collections.Generic.IList<DlnaCallLogRT>> GetPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            TaskCompletionSource<System.Collections.Generic.IList<DlnaCallLogRT>> tcs =
                new TaskCompletionSource<System.Collections.Generic.IList<DlnaCallLogRT>>();
            try
            {
                // Start index and count are cast to uint unchecked, so -1 arrives as 4294967295.
                // The reply's NumberReturned and TotalMatches are dropped, so callers see only the
                // parsed list and must page by their own counts.
                PhoneService.GetPhoneCallLog((uint)inStartIndex, (uint)inRequestCount, null, (sender, StartingIndex, RequestedCount, Result, NumberReturned, TotalMatches, e, _Tag) =>
                {
                    if (e!=null)
                    {
                        if (e.UPNP != null)
                        {
                            // Fault mapping matches the other methods: the UPnP code and
                            // description when present, otherwise 9000.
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
                        // BuildCallLogs turns the result text into the list handed back to the
                        // caller.
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildCallLogs(Result));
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
        /// 获取所有的未接通话记录
        /// </summary>
        /// <param name="inStartIndex">From</param>
        /// <param name="inRequestCount">Count</param>
        /// <returns>IList<DlnaCallLogRT></returns>
        public IAsyncOperation<System.Collections.Generic.IList<DlnaCallLogRT>> GetMissingPhoneCallLog(int inStartIndex, int inRequestCount)
        {
            TaskCompletionSource<System.Collections.Generic.IList<DlnaCallLogRT>> tcs =
                new TaskCompletionSource<System.Collections.Generic.IList<DlnaCallLogRT>>();
            try
            {
                // Uses the same paging arguments and the same parser as GetPhoneCallLog; only the
                // device action differs.
                PhoneService.GetMissingPhoneCallLog((uint)inStartIndex, (uint)inRequestCount, null, (sender, StartingIndex, RequestedCount, Result, NumberReturned, TotalMatches, e, _Tag) =>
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
                        // Missed-call entries are parsed into the same DlnaCallLogRT shape as the
                        // full log.
                        tcs.SetResult(DlnaTrueDroidParserRT.BuildCallLogs(Result));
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
        /// 刷新或者查询指定的通话记录
        /// </summary>
        /// <param name="callLogId">可以为空,如果为空使用第一条记录. 不为空查询DlnaCallLogRT.Id指定的记录</param>
        /// <returns>DlnaCallLogRT</returns>
        public IAsyncOperation<DlnaCallLogRT> RefreshPhoneCallLog(String callLogId)
        {
            TaskCompletionSource<DlnaCallLogRT> tcs =
                new TaskCompletionSource<DlnaCallLogRT>();
            try
            {
                // callLogId is forwarded as given, null included; the counts in the reply are
                // ignored.
                PhoneService.RefreshCallLog(callLogId, null, (sender, RequestedCount, Result, NumberReturned, TotalMatches, e, _Tag) =>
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
                        IList<DlnaCallLogRT> lit = DlnaTrueDroidParserRT.BuildCallLogs(Result);

                        // Only the first parsed entry is returned; the break ends the loop right
                        // after it, since a second SetResult would throw.
                        if (lit.Count > 0)
                        {
                            foreach (DlnaCallLogRT log in lit)
                            {
                                tcs.SetResult(log);
                                break;
                            }
                        }
                        else
                        {
                            // With no entries the operation still succeeds. It returns a default
                            // DlnaCallLogRT whose string fields and AvatarUri are null, Duration
                            // is zero and IsNew is false, so a null Id is how an empty reply
                            // shows.
                            var tmp = new DlnaCallLogRT();
                            tcs.SetResult(tmp);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parsing errors fault the task; if SetResult has already run,
                        // TrySetException leaves the result in place.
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
        /// 将通话信息标记为已查看
        /// </summary>
        /// <param name="inCallLogId"> 通话记录ID</param>
        /// <returns>成功返回:0</returns>
        public IAsyncOperation<int> MarkCallLogAsRead(string inCallLogId)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
            try
            {
                // The callback's echoed CallLogId and Result are unused; any reply without an
                // error completes with Success.
                PhoneService.MarkCallLogAsRead(inCallLogId, null, (sender, CallLogId, Result, e, _Tag) =>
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
