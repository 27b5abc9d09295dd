/*
 * Static helpers for a Windows Runtime app that handles media, documents and contacts. They check
 * whether paths exist, choose a usable file date, split names and extensions, turn MIME types and
 * byte counts into display text, find or create download folders, launch local or downloaded
 * documents, and look up default thumbnails. The date helpers share one rule: a date earlier than
 * the MinImageDate constant counts as unset and is replaced by a file date or a fallback. The
 * message dialogs share the static Dialog, cts and bShouldCancel fields. Each Show method, once
 * past its optional gate, calls CancelDialog(true), so a newer dialog replaces an older one and
 * the older call ends in its own catch. Most methods catch exceptions, log them through
 * EventLogger and return a fallback such as false, null or a default date, while the folder and
 * parsing helpers without a catch let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.UI.Core;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.Activation;
using Windows.UI.Popups;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Graphics;
using Windows.Graphics.Imaging;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Threading;
using CoreLib.Common;
using CoreLib;
using AppResouceLibrary;
using System.IO.Compression;
using AirGetConfigure;
using System.Net;
using Windows.System.Threading;
using System.Globalization;
using Windows.Storage.AccessCache;
using Windows.System.UserProfile;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.BackgroundTransfer;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Windows.Graphics.Display;

namespace CoreLib
{
    /// <summary>
    /// All members are static, so the dialog fields and the two lookup maps below are shared by
    /// every caller in the process.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Signature of the gate that ShowMessage and ShowCloseMessage ask before opening a dialog;
        /// a false result suppresses the dialog.
        /// </summary>
        public delegate Boolean CheckConditionForMessageShow();
        /// <summary>
        /// The dialog currently shown through this class; every Show method replaces it, and
        /// CancelDialog clears it.
        /// </summary>
        private static MessageDialog Dialog = null;
        /// <summary>
        /// Token source handed to the current dialog's ShowAsync; cancelling it closes that dialog
        /// and makes the awaiting Show method throw, which that method catches and logs.
        /// </summary>
        private static CancellationTokenSource cts = null;
        /// <summary>
        /// Set while a ShowMessage or ShowCloseMessage dialog is open, so that CancelDialog(false)
        /// dismisses only those; ShowOKCancelMessage clears it so its confirmation survives a
        /// non-forced cancel.
        /// </summary>
        private static Boolean bShouldCancel = false;

        /// <summary>
        /// Maps a document extension, lowercase and without a dot, to a default thumbnail path; it
        /// stays empty until the first GetDocumentThumbnail call fills it through InitMaps.
        /// </summary>
        private static Dictionary<string, string> ThumbNailPathMAP = new Dictionary<string, string>();
        /// <summary>
        /// Dotted, lowercase extension lists for video, music, photo and document files, exposed as
        /// public arrays for other callers.
        /// </summary>
        public static string[] SupportVideoExtList = new string[] { ".mpe", ".tts", ".mpv2", ".mpeg", ".mpg", ".m2ts", ".m2t", ".mts", ".ts", ".3g2", ".3gp2", ".3gp", ".3gpp", ".m4v", ".mp4", ".mov", ".asf", ".wmv", ".avi" };
        public static string[] SupportMusicExtList = new string[] { ".m4a", ".wma", ".aac", ".adts", ".mp3", ".wav", ".acm" };
        public static string[] SupportPhotoExtList = new string[] { ".jpg", ".jpeg", ".jpe", ".png", ".bmp", ".dib", ".jxr", ".wdp", ".gif", ".ico", ".tiff", ".tif", ".jfif" };
        public static string[] SupportDocumentExtList = new string[] { ".doc", ".dot", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt", ".rtf", ".csv", ".xps" };

        /// <summary>
        /// When handlers are attached the delegate is invoked and only its return value counts;
        /// with several handlers, C# returns the result of the last one.
        /// </summary>
        public static event CheckConditionForMessageShow CheckConditionForMessageShowCallBack;

        /// <summary>
        /// FileIsExist
        /// </summary>
        public async static Task<bool> FileIsExist(string Path)
        {
            // Reports whether a file can be opened at Path: true when GetFileFromPathAsync
            // succeeds, and false (logged) when it throws for a missing file, a folder or a path
            // without access. A null or empty path returns true without any lookup.
            bool bresult = false;
            try
            {
                if (!String.IsNullOrEmpty(Path))
                {
                    try
                    {
                        StorageFile sFile = await StorageFile.GetFileFromPathAsync(Path);
                        bresult = true;

                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log("Utils class FileOrFolderIsExist function GetFileFromPathAsync call got an exception =" + ex.Message);
                        bresult = false;
                    }
                }
                else
                {
                    bresult = true;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class FileOrFolderIsExist function got an exception =" + ex.Message);
                bresult = false;
            }
            return bresult;
        }
        /// <summary>
        /// FileOrFolderIsExist
        /// </summary>
        public async static Task<bool> FileOrFolderIsExist(string Path)
        {
            // Tries the path as a folder first and as a file only after that fails, so either kind
            // gives true; both failures are logged and give false. As in FileIsExist, a null or
            // empty path returns true.
            bool bresult = false;
            try
            {
                if (!String.IsNullOrEmpty(Path))
                {
                    try
                    {
                        StorageFolder sFolder = await StorageFolder.GetFolderFromPathAsync(Path);
                        bresult = true;

                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log("Utils class FileOrFolderIsExist function GetFolderFromPathAsync call got an exception =" + ex.Message);
                        try
                        {
                            StorageFile sFile = await StorageFile.GetFileFromPathAsync(Path);
                            bresult = true;

                        }
                        catch(Exception ex2)
                        {
                            EventLogger.Log("Utils class FileOrFolderIsExist function GetFileFromPathAsync call got an exception =" + ex2.Message);
                            bresult = false;
                        }
                    }
                }
                else
                {
                    bresult = true;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class FileOrFolderIsExist function got an exception =" + ex.Message);
                bresult = false;
            }
            return bresult;
        }

        /// <summary>
        /// 获取图片拍摄日期
        /// </summary>
        public async static Task<DateTime> GetImageFileDate(StorageFile fileItem)
        {
            // A taken date earlier than MinImageDate counts as unset, and the file's modified date
            // is read in its place.
            DateTime MinImageDate = new DateTime(1601, 1, 2);
            DateTime firstImageDate = new DateTime();
            try
            {
                ImageProperties imageProperties = await fileItem.Properties.GetImagePropertiesAsync();
                firstImageDate = imageProperties.DateTaken.DateTime;
                if (firstImageDate < MinImageDate)
                {
                    BasicProperties basicProperties = await fileItem.GetBasicPropertiesAsync();
                    firstImageDate = basicProperties.DateModified.DateTime;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class GetImageFileDate function got an exception =" + ex.Message);
            }
            // If a property read throws, the returned value is whatever was set before the
            // failure: the default DateTime (year 1), or the unchecked taken date if only the
            // second read failed.
            return firstImageDate;
        }

        public static DateTime GetValidFileDate(DateTime dateTakenTime, DateTime basicDateTime)
        {
            // Same rule as GetImageFileDate without any file access: dateTakenTime wins unless it
            // is earlier than MinImageDate, and then basicDateTime is returned as is, with no
            // check of its own.
            DateTime MinImageDate = new DateTime(1601, 1, 2);
            DateTime validDateTime = new DateTime();
            try
            {
                validDateTime = dateTakenTime;
                if (validDateTime < MinImageDate)
                {
                    validDateTime = basicDateTime;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class GetValidFileDate function got an exception =" + ex.Message);
            }
            return validDateTime;
        }


        /// <param name="strExt"> 没有小数点 </param>
        public static string GetFileName(string strTitle, string strExt, bool bIncludingExt = false)
        {
            // Null or empty titles give an empty string. When bIncludingExt is true and the title
            // has a dot, everything from the last dot is dropped before the new extension is
            // added, so ("a.b.mp4", "mov", true) gives "a.b.mov", while with false the result is
            // "a.b.mp4.mov".
            if (string.IsNullOrEmpty(strTitle))
            {
                return "";
            }
            if (strTitle.Contains(".") && bIncludingExt)
            {
                strTitle = strTitle.Substring(0, strTitle.LastIndexOf("."));
            }

            return (strTitle + "." + strExt);
        }
        public static string GetFileNameTile(string path)
        {
            // Cuts at the last dot anywhere in the string, with no check of what follows:
            // "clip.final.mp4" gives "clip.final", and a path whose only dot is in a folder name
            // loses everything after that folder's dot.
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string res = path;
            if (path.Contains("."))
            {
                res = path.Substring(0, path.LastIndexOf("."));
            }

            return res;
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string res = path;
            if (path.Contains("."))
            {
                // The extension keeps its leading dot and is lowercased, so "Movie.MP4" is looked
                // up as ".mp4". Only extensions found in one of the Constant lists are stripped;
                // any other dotted suffix, such as "v1.2", stays in the result.
                string FileExtName = path.Substring(path.LastIndexOf(".")).ToLowerInvariant();
                if (Constant.SupportVedioExtList.Contains(FileExtName) ||
                    Constant.SupportMusicExtList.Contains(FileExtName) ||
                    Constant.SupportPhotoExtList.Contains(FileExtName) ||
                    Constant.SupportDocumentExtList.Contains(FileExtName))
                {
                    res = path.Substring(0, path.LastIndexOf("."));
                }
            }

            return res;
        }

        public static string GetFileNameExt(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string res = "";
            if (path.Contains("."))
            {
                // Returns the text after the last dot, without the dot and with its case kept:
                // "a.tar.GZ" gives "GZ", "name." gives "", and a string with no dot gives "".
                int idx = path.LastIndexOf(".");
                if (path.Length > idx)
                {
                    res = path.Substring(idx + 1);
                }
            }

            return res;
        }

        public static DateTime GetValidFileDate(DateTime basicDateTime)
        {
            // This single-argument form clamps instead of substituting: any date earlier than
            // MinImageDate, default(DateTime) included, is raised to MinImageDate itself.
            DateTime MinImageDate = new DateTime(1601, 1, 2);
            DateTime validDateTime = new DateTime();
            try
            {
                validDateTime = basicDateTime;
                if (validDateTime < MinImageDate)
                {
                    validDateTime = MinImageDate;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class GetValidFileDate function got an exception =" + ex.Message);
            }
            return validDateTime;
        }

        public static DateTime GetdefaultUnknownDate()
        {
            // Fixed placeholder for unknown dates, returned by the parsing helpers for empty or
            // unparsable input; it is later than MinImageDate, so the clamping helpers leave it
            // unchanged.
            DateTime UnknownDate = new DateTime(1900, 1, 1);

            return UnknownDate;
        }

        /// <summary>
        /// String to DateTime
        /// (C#自带的的DateTime.Parse("Tue Nov 11 17:29:20 2014", CultureInfo.InvariantCulture)不能解析'Tue Nov 11 17:29:20 2014'"字符串;
        /// 这里自定义解析函数，可解析.Net的CTSString格式字符串。
        /// 效率比较差，
        /// )
        /// </summary>
        public static DateTime GetFileDateFromCTSString(string dateStr)
        {
            // Empty input gives the unknown-date placeholder instead of throwing.
            if (string.IsNullOrEmpty(dateStr))
            {
                return Utils.GetdefaultUnknownDate();
            }
            // The string must end with a year preceded by one extra token. idx2 is the space
            // before the year and idx1 the space before that token, so for "Tue Nov 11 17:29:20
            // UTC 2014" the Remove call drops " UTC" and leaves a string ParseExact can read.
            int idx2 = dateStr.LastIndexOf(" ");//2014
            // With no space, LastIndexOf gets a negative start and throws; with one space, idx1 is
            // -1 and Remove throws. Nothing in this method catches either.
            int idx1 = dateStr.LastIndexOf(" ", idx2 - 1);
            string strGMT = dateStr.Remove(idx1, idx2 - idx1);
            // A new DateTimeFormatInfo uses invariant English day and month names, which the "ddd"
            // and "MMM" tokens need for text such as "Tue" and "Nov"; any other layout makes
            // ParseExact throw FormatException.
            DateTimeFormatInfo myDateTimeFormatInfo = new DateTimeFormatInfo();
            myDateTimeFormatInfo.ShortDatePattern = "yyyy-MM-dd";
            return DateTime.ParseExact(strGMT, "ddd MMM dd HH:mm:ss yyyy", myDateTimeFormatInfo);
        }

        /// <summary>
        /// 获取文件修改日期
        /// </summary>
        public async static Task<DateTime> GetFileDate(StorageFile fileItem)
        {
            DateTime MinImageDate = new DateTime(1601, 1, 2);
            DateTime firstImageDate = new DateTime();
            try
            {
                // Uses only the modified date, raised to MinImageDate if earlier; if the property
                // read throws, the default DateTime is returned.
                BasicProperties basicProperties = await fileItem.GetBasicPropertiesAsync();
                firstImageDate = basicProperties.DateModified.DateTime;
                if (firstImageDate < MinImageDate)
                {
                    firstImageDate = MinImageDate;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class GetFileDate function got an exception =" + ex.Message);
            }
            return firstImageDate;
        }


        public async static Task<DateTime> GetFileDate(DateTime dateTakenTime, StorageFile fileItem)
        {
            DateTime MinImageDate = new DateTime(1601, 1, 2);
            DateTime firstImageDate = new DateTime();
            try
            {
                // Same choice as GetImageFileDate, but the caller supplies the taken date, so the
                // file is read only when that date is earlier than MinImageDate.
                firstImageDate = dateTakenTime;
                if (firstImageDate < MinImageDate)
                {
                    BasicProperties basicProperties = await fileItem.GetBasicPropertiesAsync();
                    firstImageDate = basicProperties.DateModified.DateTime;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class GetFileDate function got an exception =" + ex.Message);
            }
            return firstImageDate;
        }

        /// <summary>
        /// 获取用户显示名称
        /// </summary>
        public async static Task<String> GetDisplayName()
        {
            // Has no catch: an exception from the user-information call reaches the caller.
            String strName = await UserInformation.GetDisplayNameAsync();
            return strName;
        }

        /// <summary>
        /// 获取电脑名称
        /// </summary>
        public static string GetComputerName()
        {
            string computerName = string.Empty;
            // Takes the first host name that has some text before ".local" and returns the part
            // before its last ".local", so "desk.local" gives "desk". idx > 0 skips a name that
            // begins with ".local", and when no name matches the result is an empty string.
            IReadOnlyList<HostName> hostNames = NetworkInformation.GetHostNames();
            int idx = 0;
            for (int i = 0; i < hostNames.Count; i++)
            {
                idx = hostNames[i].DisplayName.ToLowerInvariant().LastIndexOf(".local");
                if (idx > 0)
                {
                    computerName = hostNames[i].DisplayName.Substring(0,idx);
                    break;
                }
            }
            return computerName;
        }

        /// <summary>
        /// 为确保支持到不同设备而输出的序列号
        /// </summary>
        public static string GetDevSerialId()
        {
            // The id is made once, on the first request, as a new GUID string and stored back in
            // SettingConf, so later calls return it for as long as that setting keeps the value.
            string serialNumber = SettingConfigure.SettingConf.SerialId;
            if (string.IsNullOrEmpty(serialNumber))
            {
                serialNumber = Guid.NewGuid().ToString();
                SettingConfigure.SettingConf.SerialId = serialNumber;//序列号保存
            }
            return serialNumber;
        }

        public static void Assert(bool condition)
        {
        }

        public static bool CheckNetworkAvailable(bool ShowError = true)
        {
            bool IsAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();

            // ShowMessage is started but not awaited, so this returns the availability at once
            // while the dialog may still be open; with ShowError false nothing is shown.
            if (!IsAvailable && (false != ShowError))
            {
                Utils.ShowMessage(ResourceLib.GetString("NetworkIsNotAvailableAgain"));
            }

            return IsAvailable;
        }

        public static async Task ShowMessage(string strMessage, string strTitle = "", Boolean bDefault = true)
        {
            try
            {
                // The gate runs before anything else, so a false result also leaves any dialog
                // already open in place.
                if (CheckConditionForMessageShowCallBack != null)
                {
                    bool iscanshow = CheckConditionForMessageShowCallBack();
                    if (!iscanshow)
                    {
                        return;
                    }
                }

                // The forced cancel closes the previous dialog from this class before the shared
                // fields are overwritten; that dialog's own Show method then ends through its
                // catch.
                CancelDialog(true);

                // Marked cancellable before showing so CancelDialog(false) can close it, and reset
                // after the user dismisses it; when the show is cancelled the catch skips the
                // reset, but CancelDialog has already cleared the flag.
                bShouldCancel = true;
                Dialog = new MessageDialog(strMessage, strTitle);

                // With bDefault true no command is added, and MessageDialog then supplies its own
                // single close button; false adds one OK command from the resources instead.
                if (false == bDefault)
                {
                    Dialog.Commands.Add(new UICommand(ResourceLib.GetString("btnContentOK")));
                }

                cts = new CancellationTokenSource();

                // AsTask ties the dialog to cts, so cancelling the token closes the dialog and
                // this await throws into the catch below.
                await Dialog.ShowAsync().AsTask(cts.Token);

                bShouldCancel = false;
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class ShowMessage function got an exception =" + ex.Message);
            }
        }

        public static async Task ShowCloseMessage(string strMessage)
        {
            try
            {
                // Same flow as ShowMessage, with an empty title and one command labelled from the
                // "Close" resource.
                if (CheckConditionForMessageShowCallBack != null)
                {
                    bool iscanshow = CheckConditionForMessageShowCallBack();
                    if (!iscanshow)
                    {
                        return;
                    }
                }

                 CancelDialog(true);

                bShouldCancel = true;

                Dialog = new MessageDialog(strMessage, "");
                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("Close")));

                cts = new CancellationTokenSource();

                await Dialog.ShowAsync().AsTask(cts.Token);

                bShouldCancel = false;
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class ShowCloseMessage function got an exception =" + ex.Message);
            }
        }

        public static async Task<int> ShowRetryMessage()
        {
            int ncodeId = 0;
            try
            {
                // Unlike the two methods above, this one has no show-condition gate and does not
                // mark itself cancellable, so a non-forced CancelDialog is meant to pass over it.
                CancelDialog(true);

                // The resource text gets a line break in its {0} slot.
                Dialog = new MessageDialog((string.Format(ResourceLib.GetString("UpDownloadFailMsg"), "\r\n")));
                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("Retry")));
                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("btnRemove")));
                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("btnContentCancel")));

                // Index 2 is the Cancel command, so pressing Enter picks Cancel.
                Dialog.DefaultCommandIndex = 2;

                IUICommand command = null;
                cts = new CancellationTokenSource();

                command = await Dialog.ShowAsync().AsTask(cts.Token);

                // The chosen command is identified by comparing its label with the same resource
                // strings: Retry gives 1, Remove gives 2, and Cancel or any other label leaves 0.
                // A cancelled or failed show also returns 0.
                if (command.Label == ResourceLib.GetString("Retry"))
                {
                    ncodeId = 1;
                }
                else if (command.Label == ResourceLib.GetString("btnRemove"))
                {
                    ncodeId = 2;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("TransferPage class ShowRetryMessage function MessageShow call got an exception =" + ex.Message);
                ncodeId = 0;
            }
            return ncodeId;
        }

        public static void CancelDialog(bool bForce = true)
        {
            // Acts only when both a dialog and its token source exist. With bForce true it then
            // always cancels; with false it cancels only while bShouldCancel is set. Cancelling
            // disposes and drops the token source and forgets the dialog, so a second call right
            // after does nothing.
            if ((null != Dialog) && (null != cts))
            {
                if (bForce || bShouldCancel)
                {
                    // Cancel has to come before Dispose, since a disposed source cannot be
                    // cancelled; the awaiting Show method receives the cancellation in its own
                    // catch.
                    cts.Cancel();
                    cts.Dispose();
                    cts = null;

                    Dialog = null;

                    bShouldCancel = false;
                }
            }
        }

        public static void TestDebug(string strMessage)
        {

        }

        public static async Task<bool> ShowOKCancelMessage(string strMessage, Boolean isAutoCancel = false, string strTitle = "")
        {
            bool res = false;
            try
            {
                CancelDialog(true);

                // bShouldCancel is cleared so that CancelDialog(false) leaves this confirmation
                // open; only a forced cancel or the auto-cancel timeout ends it without a choice.
                bShouldCancel = false;

                Dialog = new MessageDialog(strMessage, strTitle);

                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("btnContentOK")));
                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("btnContentCancel")));

                // Escape maps to Cancel at index 1, and Enter to OK at index 0.
                Dialog.CancelCommandIndex = 1;
                Dialog.DefaultCommandIndex = 0;

                IUICommand command = null;

                if (isAutoCancel)
                {
                    // The token source is created with a 30 000 ms delay, so after 30 seconds the
                    // dialog closes itself, the await throws, and the method returns false as if
                    // Cancel had been chosen.
                    cts = new CancellationTokenSource(30 * 1000);
                    command = await Dialog.ShowAsync().AsTask(cts.Token);

                }
                else
                {
                    cts = new CancellationTokenSource();

                    command = await Dialog.ShowAsync().AsTask(cts.Token);
                }

                // Only the OK label gives true; Cancel, the timeout, a forced cancel and any
                // exception all give false.
                if (command.Label == ResourceLib.GetString("btnContentOK"))
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class ShowMessageSync function got an exception =" + ex.Message);
                res = false;
            }
            return res;
        }

        public async static Task<bool> ShowDontShowMessageDialog(string strMessage, bool isAutoCancel = false)
        {
            bool res = false;
            try
            {
                // Leaves bShouldCancel as CancelDialog left it, so whether CancelDialog(false) can
                // close this dialog depends on earlier calls.
                CancelDialog(true);

                Dialog = new MessageDialog(strMessage);

                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("btnContentOK")));
                Dialog.Commands.Add(new UICommand(ResourceLib.GetString("DonnotShowAgain")));

                // Escape, at index 0, counts as OK, and Enter, at index 1, as the don't-show-again
                // choice. Because only OK returns true, false covers that choice as well as a
                // cancelled, timed-out or failed dialog.
                Dialog.CancelCommandIndex = 0;
                Dialog.DefaultCommandIndex = 1;

                IUICommand command = null;

                if (isAutoCancel)
                {
                    // Auto-cancel works as in ShowOKCancelMessage: 30 000 ms after the source is
                    // created the token fires and the result is false.
                    cts = new CancellationTokenSource(30 * 1000);
                    command = await Dialog.ShowAsync().AsTask(cts.Token);

                }
                else
                {
                    cts = new CancellationTokenSource();

                    command = await Dialog.ShowAsync().AsTask(cts.Token);
                }

                if (command.Label == ResourceLib.GetString("btnContentOK"))
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class ShowMessageSync function got an exception =" + ex.Message);
                res = false;
            }
            return res;
        }

        public static string FormatByteCount(ulong bytes)
        {
            string byteCount = null;
            string unitsFormat;

            // Units step by 1024. Below 1024 the raw count is printed, so 500 gives "500 B".
            if (bytes < 1024)             // bytes
            {
                byteCount = string.Format("{0} B", bytes);
            }
            else if (bytes < (1024 * 1024))    // Kilobytes
            {
                // Integer division drops the remainder before formatting with "N", which prints
                // the current culture's default number of decimals: 5000 bytes becomes 4, shown as
                // "4.00 KB" where two decimals are the default.
                bytes /= 1024;
                unitsFormat = "KB";
                unitsFormat = "{0} " + unitsFormat;
                byteCount = string.Format(unitsFormat, bytes.ToString("N"));
            }
            else if (bytes < (1024 * 1024 * 1024))    // Megabytes
            {
                // MB values keep one decimal: 1 572 864 bytes is exactly 1.5 × 1024², shown as
                // "1.5 MB".
                double MB = (double)bytes / (1024.0 * 1024.0);
                unitsFormat = "MB";
                unitsFormat = "{0} " + unitsFormat;
                byteCount = string.Format(unitsFormat, MB.ToString("N1"));
            }
            else   if (bytes < (1024 * 1024 * 1024) * (ulong)1024)    // Gigabytes
            {
                // The GB bound is 1024⁴ bytes, computed as ulong because the last factor is cast;
                // GB values print with two decimals.
                double GB = (double)bytes / (1024.0 * 1024.0 * 1024.0);
                unitsFormat = "GB";
                unitsFormat = "{0} " + unitsFormat;
                byteCount = string.Format(unitsFormat, GB.ToString("N2"));
            }
            else                                    // Terabytes
            {
                double TB = (double)bytes / (1024.0 * 1024.0 * 1024.0 * 1024.0);
                unitsFormat = "TB";
                unitsFormat = "{0} " + unitsFormat;
                // Terabytes keep two decimals below 10 and one from 10 up, so 5 × 1024⁴ bytes
                // shows "5.00 TB" and 12 × 1024⁴ shows "12.0 TB".
                byteCount = string.Format(unitsFormat, TB.ToString(TB < 10 ? "N2" : "N1"));
            }
            return byteCount;
        }

        public static TimeSpan GetTimeSpent(DateTime tStart)
        {
            // Subtracts tStart from local DateTime.Now, so it expects tStart in local time as
            // well.
            return DateTime.Now - tStart;
        }

        public async static Task Output(string str)
        {
            // Logs synchronously; the returned task is already complete when the caller gets it.
            EventLogger.Log(str);
        }

        public async static Task<bool> IsFolderExist(MediaCommonInformation.eItemType type)
        {
            try
            {
                // For video, music and image, true means the library's "Download" subfolder could
                // be opened; every other item type returns true without any check. Any failure, a
                // missing folder included, is logged and gives false.
                if (type == MediaCommonInformation.eItemType.Video_type)
                {
                    StorageFolder Folders = await KnownFolders.VideosLibrary.GetFolderAsync("Download");
                    return true;
                }
                else if (type == MediaCommonInformation.eItemType.Music_type)
                {
                    StorageFolder Folders = await KnownFolders.MusicLibrary.GetFolderAsync("Download");
                    return true;
                }
                else if (type == MediaCommonInformation.eItemType.Image_type)
                {
                    StorageFolder Folders = await KnownFolders.PicturesLibrary.GetFolderAsync("Download");
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class IsFolderExist function got an exception =" + ex.Message);
            }
            return false;
        }

        public async static Task<StorageFolder> GetAppsBackUpFolder()
        {
            StorageFolder fd = null;
            try
            {
                // Opens or creates an "Apps" subfolder inside the document download folder that
                // FutureAccessListMgr provides. Any failure leaves fd null, and nothing is logged.
                StorageFolder Folders = await FutureAccessListMgr.TheOnly.GetDocumentDownloadFolder(FutureAccessListMgr.FeatureType.Files);
                StorageFolder subFd = await Folders.CreateFolderAsync("Apps", CreationCollisionOption.OpenIfExists);
                fd = subFd;
            }
            catch(Exception)
            {
            }

            return fd;
        }

        public async static Task<StorageFolder> GetDownloadFolderNew(MediaCommonInformation.eItemType itemType)
        {
            // Maps the item type to an access-list feature: video and music to their own features,
            // documents to Files, and image plus every other type, Unknown included, to Photos.
            FutureAccessListMgr.FeatureType type = FutureAccessListMgr.FeatureType.Files;
            if (itemType == MediaCommonInformation.eItemType.Video_type)
            {
                type = FutureAccessListMgr.FeatureType.Videos;
            }
            else if (itemType == MediaCommonInformation.eItemType.Music_type)
            {
                type = FutureAccessListMgr.FeatureType.Music;
            }
            else if (itemType == MediaCommonInformation.eItemType.Doc_type)
            {
                type = FutureAccessListMgr.FeatureType.Files;
            }
            else
            {
                type = FutureAccessListMgr.FeatureType.Photos;
            }

            StorageFolder Folders = await FutureAccessListMgr.TheOnly.GetDocumentDownloadFolder(type);

            return Folders;
        }

        public async static Task<StorageFolder> GetDownloadFolder(MediaCommonInformation.eItemType itemType)
        {
            if (itemType == MediaCommonInformation.eItemType.Video_type)
            {
                // For libraries, IsFolderExist decides between opening "Download" and creating it;
                // FailIfExists makes creation throw if the folder already exists by then. Nothing
                // here catches, so access or creation failures reach the caller.
                if (await IsFolderExist(itemType))
                {
                    StorageFolder Folders = await KnownFolders.VideosLibrary.GetFolderAsync("Download");
                    return Folders;
                }
                else
                {
                    StorageFolder Folders = await KnownFolders.VideosLibrary.CreateFolderAsync("Download", CreationCollisionOption.FailIfExists);
                    return Folders;
                }
            }
            else if (itemType == MediaCommonInformation.eItemType.Music_type)
            {
                if (await IsFolderExist(itemType))
                {
                    StorageFolder Folders = await KnownFolders.MusicLibrary.GetFolderAsync("Download");
                    return Folders;
                }
                else
                {
                    StorageFolder Folders = await KnownFolders.MusicLibrary.CreateFolderAsync("Download", CreationCollisionOption.FailIfExists);
                    return Folders;
                }
            }
            else if (itemType == MediaCommonInformation.eItemType.Doc_type)
            {
                // Documents go through FutureAccessListMgr rather than a library folder.
                StorageFolder Folders = await FutureAccessListMgr.TheOnly.GetDocumentDownloadFolder(FutureAccessListMgr.FeatureType.Files);
                return Folders;
            }
            else
            {
                // Image and all remaining types, Unknown included, use the Pictures library.
                if (await IsFolderExist(itemType))
                {
                    StorageFolder Folders = await KnownFolders.PicturesLibrary.GetFolderAsync("Download");
                    return Folders;
                }
                else
                {
                    StorageFolder Folders = await KnownFolders.PicturesLibrary.CreateFolderAsync("Download", CreationCollisionOption.FailIfExists);
                    return Folders;
                }
            }
        }
        public static string FormatDecimalNum(int nt)
        {
            // Pads to two digits: 7 gives "07" and 12 gives "12".
            if (nt >= 10)
            {
                return nt.ToString();
            }
            return "0" + nt;
        }
        public static string GetCurrentTime()
        {

            DateTime dt = System.DateTime.Now;
            // Month, day and minute are padded but the hour is not, and the year is printed in
            // full, so five past nine shows as "9:05" after the dot-separated date.
            return (dt.Year + "." + FormatDecimalNum(dt.Month) + "." + FormatDecimalNum(dt.Day) + " " + dt.Hour + ":" + FormatDecimalNum(dt.Minute));
        }
        public static string MimeToExtension(string mime)
        {
            // Compares ordinally, ignoring case, and the first matching branch wins; extensions
            // come back with a leading dot. A null mime never compares equal, so it falls through
            // to ".bin" just like any unknown type.
            if (String.Compare(mime, "audio/x-pn/audibleaudio", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".aa";
            }
            else if (String.Compare(mime, "audio/mpeg", StringComparison.OrdinalIgnoreCase) == 0 ||
                        String.Compare(mime, "audio/mp3", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".mp3";
            }
            else if (String.Compare(mime, "audio/x-ms-wma", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "audio/wma", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".wma";
            }
            else if (String.Compare(mime, "audio/wav", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".wav";
            }
            else if (String.Compare(mime, "audio/lpcm", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".lpcm";
            }
            else if (String.Compare(mime, "video/mpeg2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".mpeg2";
            }
            else if (String.Compare(mime, "video/MP1S", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/mpeg", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/mpg", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".mpg";
            }
            else if (String.Compare(mime, "video/x-ms-wmv", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/wmv", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".wmv";
            }
            else if (String.Compare(mime, "video/x-ms-asf", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/asf", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".asf";
            }
            else if (String.Compare(mime, "video/x-ms-avi", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "application/x-troff-msvideo", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/msvideo", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/x-msvideo", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/avi", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".avi";
            }
            else if (String.Compare(mime, "video/mp4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".mp4";
            }
            else if (String.Compare(mime, "image/jpeg", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "image/pjpeg", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "image/jpg", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".jpg";
            }
            else if (String.Compare(mime, "image/jpe", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".jpe";
            }
            else if (String.Compare(mime, "image/tif", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".tif";
            }
            else if (String.Compare(mime, "image/tiff", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".tiff";
            }
            else if (String.Compare(mime, "image/png", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".png";
            }
            else if (String.Compare(mime, "image/x-windows-bmp", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "image/bmp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".bmp";
            }
            else if (String.Compare(mime, "image/gif", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".gif";
            }
            else if (String.Compare(mime, "image/vnd.ms-photo", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".wdp";
            }
            else if (String.Compare(mime, "image/x-icon", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".ico";
            }
            else if (String.Compare(mime, "text/plain", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".txt";
            }
            else if (String.Compare(mime, "application/postscript", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".ps";
            }
            else if (String.Compare(mime, "text/richtext", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".rtf";
            }

            // Media type
            else if (String.Compare(mime, "audio/x-mpegurl", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "audio/mpegurl", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".m3u";
            }
            else if (String.Compare(mime, "application/x-ms-asx", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "application/asx", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "audio/asx", StringComparison.OrdinalIgnoreCase) == 0 ||
                     String.Compare(mime, "video/asx", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".asx";
            }
            else if (String.Compare(mime, "video/vod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".vod";
            }
            else if (String.Compare(mime, "video/3gp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".3gp";
            }
            else if (String.Compare(mime, "video/mp4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".mp4";
            }
            else if (String.Compare(mime, "video/quicktime", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".mov";
            }
            else if (String.Compare(mime, "audio/amr", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".amr";
            }
            else if (String.Compare(mime, "application/mspowerpoint", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ".ppt";
            }

            return ".bin";
        }

        public static string GetDestStr(string Str)
        {
            // Strips trailing spaces and semicolons one character per recursive call: "a; ;" loses
            // ';', then ' ', then ';' and becomes "a". The recursion depth equals the number of
            // characters removed, and a null input throws at Equals.
            if (Str.Equals(""))
                return Str;

            if ((Str.LastIndexOf(" ") == Str.Length - 1) || (Str.LastIndexOf(";") == Str.Length - 1))
            {
                Str = Str.Substring(0, Str.Length - 1);
                Str = GetDestStr(Str);
            }
            return Str;
        }

        public static String RemoveFileExtension(String fileName)
        {
            // Drops everything from the last dot; a name without a dot comes back unchanged, and
            // null throws at Contains.
            if (fileName.Contains("."))
            {
                fileName = fileName.Substring(0, fileName.LastIndexOf("."));
                fileName.Trim();
            }
            return fileName;
        }

        public static String GetFileExtension(StorageFile item)
        {
            // Prefers the file's FileType and falls back to the extension of its Name. Both
            // include the dot and are lowercased, so "Photo.JPG" gives ".jpg", and a name without
            // an extension gives an empty string.
            if (!String.IsNullOrEmpty(item.FileType))
            {
                return item.FileType.ToLowerInvariant();
            }
            else
            {
                return Path.GetExtension(item.Name).ToLowerInvariant();
            }
        }
        public static MediaCommonInformation.eItemType GetItemType(String extension)
        {
            // Checks the Constant lists in the order photo, music, video, document and returns the
            // first kind whose list contains the extension; anything else is Unknown_type. The
            // extension is used as given, so its case and leading dot must match the list entries.
            if (Constant.SupportPhotoExtList.Contains(extension))
            {
                return MediaCommonInformation.eItemType.Image_type;
            }
            else if (Constant.SupportMusicExtList.Contains(extension))
            {
                return MediaCommonInformation.eItemType.Music_type;
            }
            else if (Constant.SupportVedioExtList.Contains(extension))
            {
                return MediaCommonInformation.eItemType.Video_type;
            }
            else if (Constant.SupportDocumentExtList.Contains(extension))
            {
                return MediaCommonInformation.eItemType.Doc_type;
            }
            return MediaCommonInformation.eItemType.Unknown_type;
        }

        public static bool RemovemediaItemInVector(ObservableVector imageList, MediaCommonInformation newItem)
        {
            bool res = false;
            // Removes only the first item whose Path and Name both equal the new item's, and
            // returns whether one was found. Breaking right after Remove stops the enumeration
            // over a collection that has just changed.
            foreach (MediaCommonInformation item in imageList)
            {
                if ((item.Path == newItem.Path) && (item.Name == newItem.Name))
                {
                    res = true;
                    imageList.Remove(item);
                    break;
                }
            }
            return res;
        }

        public static bool RemoveAlbumItemInVector(ObservableVector imageList, MediaCommonInformation newItem)
        {
            bool res = false;
            foreach (MediaCommonInformation item in imageList)
            {
                // Matches on FolderRelativeId alone; when the new item's id is null or empty,
                // nothing is removed and the result is false.
                if ((item.FolderRelativeId == newItem.FolderRelativeId) && (!String.IsNullOrEmpty(newItem.FolderRelativeId)))
                {
                    res = true;
                    imageList.Remove(item);
                    break;
                }
            }
            return res;
        }

        public static string FormatMusicTimeString(int h, int m, int s, bool bShowHour = false)
        {
            // With hours the form is h:mm:ss, so (1, 2, 3) gives "1:02:03"; without hours the
            // minutes stay unpadded, so (0, 12, 5) gives "12:05".
            if (h > 0)
            {
                return string.Format("{0}:{1}:{2}", h.ToString(), (m < 10) ? "0" + m : m.ToString(), (s < 10) ? "0" + s : s.ToString());
            }
            else
            {
                return string.Format("{0}:{1}", m.ToString(), (s < 10) ? "0" + s : s.ToString());
            }
        }

        public static string GetNoneNullString(string strVal)
        {
            // Null and empty strings both become the localized "Unknown" text.
            if (String.IsNullOrEmpty(strVal))
            {
                return ResourceLib.GetString("Unknown");
            }
            return strVal;
        }

        public static string FormatToString(object objVal, bool bWONull = false)
        {
            // With bWONull false, null becomes an empty string and any ToString result is kept;
            // with true, null or an empty ToString result both become the localized "Unknown"
            // text.
            string strRes = objVal == null ? (bWONull ? ResourceLib.GetString("Unknown") : string.Empty) : objVal.ToString();
            if (bWONull)
            {
                strRes = GetNoneNullString(strRes);
            }
            return strRes;
        }

        public static void InitMaps()
        {
            // Keys are lowercase extensions without a dot. Dictionary.Add throws on a duplicate
            // key, so this must run only while the map is empty, which GetDocumentThumbnail
            // checks.
            ThumbNailPathMAP.Add("doc", "Images/default/documents_150thumbnail_word_default.png");
            ThumbNailPathMAP.Add("dot", "Images/default/documents_150thumbnail_word_default.png");

            ThumbNailPathMAP.Add("docx", "Images/default/documents_150thumbnail_word_default.png");
            ThumbNailPathMAP.Add("xps", "Images/default/documents_150thumbnail_xps_default.png");
            ThumbNailPathMAP.Add("xls", "Images/default/documents_150thumbnail_exl_default.png");
            ThumbNailPathMAP.Add("xlsx", "Images/default/documents_150thumbnail_exl_default.png");

            ThumbNailPathMAP.Add("ppt", "Images/default/documents_150thumbnail_ppt_default.png");
            ThumbNailPathMAP.Add("pptx", "Images/default/documents_150thumbnail_ppt_default.png");
            ThumbNailPathMAP.Add("pdf", "Images/default/documents_150thumbnail_pdf_default.png");
            ThumbNailPathMAP.Add("txt", "Images/default/documents_150thumbnail_txt_default.png");

            ThumbNailPathMAP.Add("rtf", "Images/default/documents_150thumbnail_rtf_default.png");
            ThumbNailPathMAP.Add("csv", "Images/default/documents_150thumbnail_csv_default.png");
        }

        public static string GetDocumentThumbnail(string extension)
        {
            // Fills the map on first use. The lookup uses the indexer, so an extension outside the
            // map, or one passed with its leading dot, throws KeyNotFoundException; "PDF" works
            // because it is lowercased first.
            if (ThumbNailPathMAP.Count <= 0)
            {
                InitMaps();
            }
            return ThumbNailPathMAP[extension.ToLowerInvariant()];
        }

        public static async Task<bool> OpenDocument(StorageFile sf, Uri ItemUri = null)
        {
            bool Result = false;
            try
            {
                Windows.System.LauncherOptions option = new Windows.System.LauncherOptions();
                // A fallback URI is set only when the caller passes one, so if no app handles the
                // file type the user is sent to that address instead.
                if (ItemUri != null)
                {
                    option.TreatAsUntrusted = false;
                    option.DisplayApplicationPicker = false;
                    option.FallbackUri = ItemUri;
                }

                // .vcf files always open the app picker, so the user chooses the handler.
                if (sf.FileType.ToLower() == ".vcf")
                {
                    option.DisplayApplicationPicker = true;
                }

                // The launch result is returned as it is; any exception, a null file included, is
                // logged and gives false.
                Result = await Windows.System.Launcher.LaunchFileAsync(sf, option);
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class OpenDocument function got an exception = " + ex.Message);
            }
            return Result;
        }

        public static async Task<bool> OpenRemoteDocument(MediaCommonInformation item)
        {
            // Starts as true, so a null item or an item without a WebURL returns true without
            // doing anything.
            bool Result = true;
            try
            {
                if (null != item)
                {
                    Uri ItemUri = item.WebURL;
                    if (null != ItemUri)
                    {
                        StorageFile sf = null;
                        bool bFail = false;
                        try
                        {
                            // The file is created in the roaming folder under item.Name, replacing
                            // an older copy. If that throws, a file with a generated unique name
                            // is created instead, and a failure there ends in the outer catch.
                            sf = await Windows.Storage.ApplicationData.Current.RoamingFolder.CreateFileAsync(item.Name, CreationCollisionOption.ReplaceExisting);
                        }
                        catch (Exception)
                        {
                            bFail = true;
                        }

                        if (bFail)
                        {
                            sf = await Windows.Storage.ApplicationData.Current.RoamingFolder.CreateFileAsync(item.Name, CreationCollisionOption.GenerateUniqueName);
                        }

                        BackgroundDownloader downloader = new BackgroundDownloader();

                        DownloadOperation Downloader = downloader.CreateDownload(ItemUri, sf);

                        Downloader.Priority = BackgroundTransferPriority.High;

                        // The download runs at high priority and is awaited to completion before
                        // the file is launched, with WebURL passed as the launch fallback.
                        await Downloader.StartAsync();
                        bool bSuccess = await Utils.OpenDocument(sf, ItemUri);
                        Result = bSuccess;

                        sf = null;
                    }
                    ItemUri = null;
                }
            }
            catch (Exception ex)
            {
                Result = false;
                EventLogger.Log("Utils class OpenRemoteDocument function got an exception = " + ex.Message);
            }
            return Result;
        }

        public static async Task<bool> OpenLocalDocument(string strPath)
        {
            bool bResult = true;
            try
            {
                // GetFileFromPathAsync throws for a missing or inaccessible path, which ends in
                // the catch and returns false.
                StorageFile sf = await Windows.Storage.StorageFile.GetFileFromPathAsync(strPath);
                if (null != sf)
                {
                    bool bSuccess = await Utils.OpenDocument(sf);
                    bResult = bSuccess;
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                EventLogger.Log("Utils class OpenLocalDocument function got an exception = " + ex.Message);
            }
            return bResult;
        }

        public static async Task<bool> OpenLocalDocument(StorageFile sf)
        {
            bool Result = true;
            try
            {
                // Wraps OpenDocument, which already catches its own errors; this catch sets false
                // for anything that still escapes.
                Result = await OpenDocument(sf);
            }
            catch (Exception ex)
            {
                Result = false;
                EventLogger.Log("Utils class OpenLocalDocument function got an exception = " + ex.Message);
            }
            return Result;
        }

        public static async Task ShowNetworklostMessage()
        {
            // Shows nothing while StatesMgr has no current page.
            if (StatesMgr.TheOnly.CurPage == null)
            {
                return;
            }
            await Utils.ShowMessage(ResourceLib.GetString("NetworkIsNotAvailableAgain"));
        }

        public static async Task<bool> CheckNetworkLostAndMessage()
        {
            // Unlike CheckNetworkAvailable, this awaits the message, so it returns only after that
            // dialog closes, is cancelled or is skipped.
            bool hasNetwork = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            if (!hasNetwork)
            {
                await ShowNetworklostMessage();
            }
            return hasNetwork;
        }

        public static string ReplaceProducename(string str)
        {
            // Replaces every occurrence of the old product name with the current one; a null str
            // throws.
            str = str.Replace(AirGetConfigure.ConfigureDef.OldProductName, AirGetConfigure.ConfigureDef.ProductName);

            return str;
        }

        public static string Date2strMMYY(DateTime dateTime)
        {
            // The "y" standard format gives the current culture's year-month pattern, so the text
            // changes with the device language.
            string dateStr = dateTime.ToString("y");// 2014年11月

            return dateStr;
        }

        public static string Date2strMMYYDD(DateTime dateTime)
        {
            string dateStr = null;

            // In a custom format "/" stands for the culture's date separator, so the output need
            // not contain slashes.
            dateStr = dateTime.ToString("yyyy/MM/dd");// 2014/11/16

            return dateStr;
        }

        public static DateTime StringDate2DateTime(string dateString, ref string dateYYMM)
        {
            DateTime dateTime;
            // For empty input, dateYYMM receives the localized "UnknownDate" text and the return
            // value is the unknown-date placeholder; otherwise dateYYMM is the year-month text of
            // the parsed date.
            if (String.IsNullOrEmpty(dateString))
            {
                dateTime = Utils.GetdefaultUnknownDate();
                dateYYMM = ResourceLib.GetString("UnknownDate");
                return dateTime;
            }

            try
            {
                // A new DateTimeFormatInfo parses with invariant conventions, so the result does
                // not depend on the device culture; a parse failure takes the same fallback in the
                // catch.
                DateTimeFormatInfo myDateTimeFormatInfo = new DateTimeFormatInfo();
                dateTime = DateTime.Parse(dateString, myDateTimeFormatInfo);
               
                dateYYMM = Date2strMMYY(dateTime);
            }
            catch (Exception ex)
            {
                dateTime = Utils.GetdefaultUnknownDate();
                dateYYMM = ResourceLib.GetString("UnknownDate");
            }

            return dateTime;
        }

        public async static Task GotoStoreUpdatePage()
        {
            try
            {
                // Opens the Store product page for the package family name in the URI; the launch
                // result is ignored and only exceptions are logged.
                bool nres = await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-windows-store:PDP?PFN=" + "STORE_PACKAGE_FAMILY_NAME_PLACEHOLDER"));
            }
            catch (Exception ex)
            {
                EventLogger.Log("Utils class GotoStoreUpdatePage function got an exception = " + ex.Message);
            }
        }

        /// <summary>
        /// 获取应用版本信息
        /// </summary>
        public static string GetVersionInfo()
        {
             var version = Windows.ApplicationModel.Package.Current.Id.Version;
             string VersionDes = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString();
             return VersionDes;
        }

        /// <summary>
        /// Maps a genre name to a thumbnail path; it stays empty until the first GetTVThumbPath
        /// call fills it through InitTVProgramMaps.
        /// </summary>
        private static Dictionary<string, string> TVThumbPathMAP = new Dictionary<string, string>();

        public static void InitTVProgramMaps()
        {
            // Several genres share one image path. As with InitMaps, Add throws on duplicate keys,
            // so this runs only while the map is empty.
            TVThumbPathMAP.Add("ドラマ", "Images/default/documents_150thumbnail_word_default.png");
            TVThumbPathMAP.Add("映画", "Images/default/documents_150thumbnail_word_default.png");
            TVThumbPathMAP.Add("スポーツ", "Images/default/documents_150thumbnail_word_default.png");
            TVThumbPathMAP.Add("音楽", "Images/default/documents_150thumbnail_xps_default.png");

            TVThumbPathMAP.Add("バラエティ", "Images/default/documents_150thumbnail_exl_default.png");
            TVThumbPathMAP.Add("アニメ／特撮", "Images/default/documents_150thumbnail_exl_default.png");
            TVThumbPathMAP.Add("趣味／教育", "Images/default/documents_150thumbnail_ppt_default.png");
            TVThumbPathMAP.Add("ニュース／報道", "Images/default/documents_150thumbnail_ppt_default.png");

            TVThumbPathMAP.Add("情報／ワイドショー", "Images/default/documents_150thumbnail_pdf_default.png");
            TVThumbPathMAP.Add("ドキュメンタリー／教養", "Images/default/documents_150thumbnail_txt_default.png");
            TVThumbPathMAP.Add("劇場／公演", "Images/default/documents_150thumbnail_rtf_default.png");
            TVThumbPathMAP.Add("福祉", "Images/default/documents_150thumbnail_csv_default.png");

            TVThumbPathMAP.Add("その他", "Images/default/documents_150thumbnail_csv_default.png");
        }

        public static string GetTVThumbPath(string genreType)
        {
            if (TVThumbPathMAP.Count <= 0)
            {
                InitTVProgramMaps();
            }

            // TryGetValue leaves value null for an unmapped genre; that case and a null or empty
            // genre all fall back to the default path below.
            string value = string.Empty;

            if (!string.IsNullOrEmpty(genreType))
            {
                TVThumbPathMAP.TryGetValue(genreType, out value);
            }

            if (string.IsNullOrEmpty(value))
            {
                value = "Images/default/documents_150thumbnail_csv_default.png";
            }

            return value;
        }

        public static bool IsSOLVIMEXBlueToothDeviceInHandFreeState()
        {
            return false;
        }

        public async static Task<Boolean> OverMaxFilesize(StorageFile fileitem)
        {
            try
            {
                // The comparison is strict, so a file of exactly 104857600 bytes is not over the
                // limit; a failed property read returns false.
                BasicProperties fileProperties = await fileitem.GetBasicPropertiesAsync();
                if (fileProperties.Size > 104857600)//100*1024*1024=104857600,增减以兆为单位
                {
                    return true;
                }

            }
            catch (Exception)
            {
            }
            return false;
        }

        public static bool MailingAddressCheck(string str)
        {
            return true;
        }

        public static bool SetIndexTag(IList<ContactItem> list, ContactItem contact)
        {
            // The index character is the uppercased first letter of FamilyNamePhonetic, or else of
            // GivenNamePhonetic; (char)0 marks that none has been found yet.
            char testchar = (char)(0);
            
            string testindexstr = "";
            if (!String.IsNullOrEmpty(contact.FamilyNamePhonetic))
            {
                testindexstr = contact.FamilyNamePhonetic;
            }
            else if (!string.IsNullOrEmpty(contact.GivenNamePhonetic))
            {
                testindexstr = contact.GivenNamePhonetic;
            }

            if (!String.IsNullOrEmpty(testindexstr))
            {
                testchar = testindexstr.ToUpperInvariant()[0];
            }

            // If neither phonetic name gives a character, a non-empty Name is read first. A
            // non-empty GivenName wins over Name.
            if (testchar == 0)
            {
                if (!String.IsNullOrEmpty(contact.Name))
                {
                    testchar = contact.Name.ToUpperInvariant()[0];
                }
                if (!String.IsNullOrEmpty(contact.GivenName))
                {
                    testchar = contact.GivenName.ToUpperInvariant()[0];
                }
            }

            // Hiragana from あ to を keeps its own character at level 0; small ぁ, ん and katakana lie
            // outside this range and go to "#". Lowercase Latin became A–Z through
            // ToUpperInvariant and gets level 1; anything else, a contact with no name included,
            // is "#" at level 2.
            if (testchar >= 'あ' && testchar <= 'を')
            {
                contact.IndexTag = testchar.ToString().ToUpperInvariant();
                contact.IndexLevel = 0;
            }
            else if (testchar >= 'A' && testchar <= 'Z')
            {
                contact.IndexTag = testchar.ToString().ToUpperInvariant();
                contact.IndexLevel = 1;
            }
            else
            {
                contact.IndexTag = "#";
                contact.IndexLevel = 2;
            }

            return false;
        }

        public static void AddContactToListWithIndex(IList<ContactItem> list, ContactItem contact)
        {
            // Tags the contact first, so it already carries IndexTag and IndexLevel when it is
            // appended.
            SetIndexTag(list, contact);
            list.Add(contact);
        }

        public static void RemoveContactFromListWithIndex(IList<ContactItem> list, ContactItem contact)
        {
            // The Contains check means a contact that is not in the list is ignored.
            if(list.Contains(contact))
            {
                list.Remove(contact);
            }
        }

        public static int InsertContactToList(IList<ContactItem> list, ContactItem contact, int insertPos)
        {
            SetIndexTag(list, contact);
            // insertPos must lie between 0 and the list count; for List<T> and similar lists any
            // other value throws ArgumentOutOfRangeException. The position is returned unchanged.
            list.Insert(insertPos, contact);
            return insertPos;
        }

        public async static void SkypeCallorChat(string skypeidornumber, bool bCall, bool bNum = true)//通过Skype拨打或发送聊天信息(skypeid 或者 电话号码）
        {
            if (!String.IsNullOrEmpty(skypeidornumber))
            {
                string uri = "";
                if (bCall && bNum)
                {
                    // For calls to numbers, dashes and spaces are removed. A 10- or 11-character
                    // number starting with 0 has that 0 replaced by +81, so "03 1111 2222" becomes
                    // "+81311112222"; any other number not starting with + gets +81 put in front.
                    skypeidornumber = skypeidornumber.Replace("-", "").Replace(" ", "");
                    if ((skypeidornumber.Length == 11 || skypeidornumber.Length == 10) && (skypeidornumber[0] == '0'))
                    {
                        skypeidornumber = string.Format("+81{0}", (skypeidornumber.Substring(1)));
                    }
                    else if (skypeidornumber[0] != '+')
                    {
                        skypeidornumber = string.Format("+81{0}", (skypeidornumber));
                    }
                }

                // The URI is built from the scheme in the format string, the id, and "call" or
                // "chat" after the question mark; chat ids and non-number ids are used as given.
                uri = string.Format("skype:{0}?{1}", skypeidornumber, bCall ? "call" : "chat");

                // Launch the URI
                try
                {
                    // A launch exception is swallowed, and since the method is async void, callers
                    // can neither await nor observe the launch.
                    await Windows.System.Launcher.LaunchUriAsync(new Uri(uri));
                }
                catch (Exception)
                {
                    // URI launch failed
                }
            }
        }


        //新增Network time synchronization彻底解决手机时间乱问题
        public async static Task<DateTime> _GetInternetTime()
        { 
            // The local clock value is the fallback, returned whenever the request, the status
            // check or the parsing does not succeed.
            DateTime current = DateTime.Now; 
            try
            { 
                HttpClient client = new HttpClient();
                HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create("http://nist.time.gov/actualtime.cgi?lzbc=siqm9b"); 

                myHttpWebRequest.Method = "GET"; 
                myHttpWebRequest.Accept = "text/html, application/xhtml+xml, */*"; 
                myHttpWebRequest.ContentType = "application/x-www-form-urlencoded"; 

                // GetResponseAsync usually throws WebException for error statuses, which the catch
                // logs; a non-OK status that does come back keeps the local fallback.
                WebResponse myHttpWebResponse = await myHttpWebRequest.GetResponseAsync();

                HttpWebResponse response = (HttpWebResponse)myHttpWebResponse; 

                if (response.StatusCode == HttpStatusCode.OK)
                { 
                    Stream receiveStream = response.GetResponseStream(); 
                    StreamReader readStream = new StreamReader(receiveStream); 
                    string dataResponse = readStream.ReadToEnd(); 
                    // The regex takes the text inside time="..." through a lookbehind. Dividing by
                    // 1000 turns that value into milliseconds, so it is read as microseconds since
                    // the Unix epoch: 1500000000000000 becomes 1500000000000 ms. A missing match
                    // gives an empty string, and Convert.ToInt64 throws into the catch.
                    var TimeTicks = Convert.ToInt64(Regex.Match(dataResponse, @"(?<=\btime="")[^""]*").Value) / 1000.0;
                    // The epoch DateTime has Kind Unspecified, which ToLocalTime treats as UTC, so
                    // the result is converted to the device's local time.
                    DateTime startTime = new DateTime(1970, 1, 1);
                    startTime = startTime.AddMilliseconds(TimeTicks);                
                    current = startTime.ToLocalTime();
                } 
            }
            catch(Exception ex)
            { 
                EventLogger.Log("Something went wrong in GetInternetTime() function: " + 
                    ex.Message); 
            } 

            return current; 
        } 

    }
}
