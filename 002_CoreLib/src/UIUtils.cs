/*
 * Static helpers that turn application state into display values: screen-size bookkeeping,
 * localized "no content" placeholder items for list views, file and folder count text, size
 * warnings, pointer-cursor repair, hit tests with a tolerance band, and mapping between display
 * categories and task types. Most text comes from ResourceLib lookups, so results follow the
 * current app language. The placeholder builder reads StatesMgr.TheOnly.CurSourceType and device
 * pairing state from ParingDevListMgr. The transfer placeholder is one object cached in a static
 * field and refreshed in place on each request.
 */
using CoreLib.Common;
using System;
using System.Text;

using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.ApplicationModel.Resources;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using AppResouceLibrary;

namespace CoreLib
{
    /// <summary>
    /// All members are static, so the screen fields and the cached transfer placeholder are shared
    /// by every caller in the process.
    /// </summary>
    public class UIUtils
    {
        /// <summary>
        /// Read by GetSMART_PREVIEW_NAME; nothing in this class sets it except the swap in
        /// GetScreenRenderSize.
        /// </summary>
        public static double ScreenWidth;
        public static double ScreenHeight;

        /// <summary>
        /// Set to true by the first GetScreenRenderSize call and never reset here.
        /// </summary>
        public static bool ScreenResolutionGeted = false;

        /// <summary>
        /// Holds the first Transfer_type placeholder built by GetNoItemWarningMsg so later calls
        /// return that same instance instead of a new one.
        /// </summary>
        private static BindableBase TransferNoItemMsg = null;

        #region 分辨率相关

        //暂只调用1次,存在版本兼容问题
        public static void GetScreenRenderSize()
        {
            // Only marks the flag; the actual width and height must already have been stored in
            // the static fields by the caller.
            if (ScreenResolutionGeted == false)
            {
                ScreenResolutionGeted = true;
            }
            // Forces landscape order so width is always the larger side, e.g. 768 by 1366 becomes
            // 1366 by 768.
            if (ScreenHeight > ScreenWidth)
            {
                var temp = ScreenHeight;
                ScreenHeight = ScreenWidth;
                ScreenWidth = temp;
            }
        }

        public static string GetSMART_PREVIEW_NAME()
        {
            // For 1366 by 768 this yields "preview1366x768"; doubles with a fractional part keep
            // it as formatted by the current culture.
            return "preview" + ScreenWidth.ToString() + "x" + ScreenHeight.ToString();
        }

        #endregion 分辨率相关

        #region 判断分辨率是否支持

        public static bool IsSupportedResolution()
        {
            // Reports every resolution as supported, without checking the screen fields.
            return true;
        }

        #endregion 判断分辨率是否支持

        #region 无内容提示

        public async static void UpdateTransferNoItemMsg()
        {
            // Does nothing until GetNoItemWarningMsg has created and cached the transfer
            // placeholder.
            if (TransferNoItemMsg != null)
            {
                // Chooses the message by whether a paired device of that kind exists:
                // "TransferNoItemMsg2" when none, "TransferNoItemMsg" otherwise.
                if (ParingDevListMgr.ExistAirGetDevice() == false)
                {
                    ((BindableBase)TransferNoItemMsg).Message = ResourceLib.GetString("TransferNoItemMsg2");
                }
                else
                {
                    ((BindableBase)TransferNoItemMsg).Message = ResourceLib.GetString("TransferNoItemMsg");
                }
            }
        }

        /// <summary>
        /// A true isLoading takes priority and gives the "Loading" text; when not loading, both
        /// values of isDeviceAllSupported give the "NoContent" text.
        /// </summary>
        public static string GetNoContentString(bool isLoading = false, bool isDeviceAllSupported = true)
        {
            string noContent = "";
            if (isLoading == true)
            {
                noContent = ResourceLib.GetString("Loading");
            }
            else if (isDeviceAllSupported == true)
            {
                noContent = ResourceLib.GetString("NoContent");
            }
            else
            {
                noContent = ResourceLib.GetString("NoContent");
            }
            return noContent;
        }

        /// <summary>
        /// Maps only image, music, video and all task types; every other task type gives
        /// Unknown_type.
        /// </summary>
        public static BindableBase.eDisplayUIType GetDisplayUIType(MediaLibraryDef.eTaskType taskType)
        {
            if (taskType == MediaLibraryDef.eTaskType.TYPE_IMAGE)
            {
                return BindableBase.eDisplayUIType.Photos_type;
            }
            if (taskType == MediaLibraryDef.eTaskType.TYPE_MUSIC)
            {
                return BindableBase.eDisplayUIType.Music_type;
            }
            if (taskType == MediaLibraryDef.eTaskType.TYPE_VIDEO)
            {
                return BindableBase.eDisplayUIType.Video_type;
            }
            if (taskType == MediaLibraryDef.eTaskType.TYPE_ALL)
            {
                return BindableBase.eDisplayUIType.All_type;
            }
            return BindableBase.eDisplayUIType.Unknown_type;
        }

        //根据当前分类参数获取出无内容提示消息
        public static BindableBase GetNoItemWarningMsg(BindableBase.eDisplayUIType OriginalType, bool isLoading = false)
        {
            //固定写死逻辑
            BindableBase noItemMsg = new CoreLib.MediaCommonInformation();
            // Baseline placeholder: one row, zero press duration, hidden visual-state border, and
            // NoItemWarning_type so templates can tell it apart from real items.
            noItemMsg.UIRowSpan = 1;
            noItemMsg.PressDuration = new Duration(new TimeSpan(0));
            noItemMsg.VisualStateBorderVisibility = Visibility.Collapsed;
            noItemMsg.DisplayUIType = BindableBase.eDisplayUIType.NoItemWarning_type;

            // Evaluated once up front; for most categories a SkyDrive source replaces the normal
            // text with the "SkyDriveNotSupport" message.
            bool isSkyDriveSource = (StatesMgr.TheOnly.CurSourceType == MediaLibraryDef.Source_Type.SkyDrive_Media);
            switch (OriginalType)
            {
                case BindableBase.eDisplayUIType.Video_type:
                    if (isSkyDriveSource == true)
                    {
                        noItemMsg.Message = ResourceLib.GetString("SkyDriveNotSupport");
                    }
                    else
                    {
                        noItemMsg.Message = GetNoContentString(isLoading);
                    }
                    noItemMsg.UIColumnSpan = 1;
                    break;

                // The all-items category ignores the SkyDrive source and always shows the loading
                // or no-content text.
                case BindableBase.eDisplayUIType.All_type:
                    noItemMsg.Message = GetNoContentString(isLoading);
                    noItemMsg.UIColumnSpan = 1;
                    break;

                case BindableBase.eDisplayUIType.Photos_type:
                case BindableBase.eDisplayUIType.Music_type:
                    if (isSkyDriveSource == true)
                    {
                        noItemMsg.Message = ResourceLib.GetString("SkyDriveNotSupport");
                    }
                    else
                    {
                        noItemMsg.Message = GetNoContentString(isLoading);
                    }
                    noItemMsg.UIColumnSpan = 1;
                    break;

                // isLoading and the SkyDrive check have no effect here; the message comes only
                // from UpdateTransferNoItemMsg.
                case BindableBase.eDisplayUIType.Transfer_type:
                    if (TransferNoItemMsg != null)
                    {
                        // Drops the freshly built object and returns the cached one, so every
                        // caller shares a single placeholder instance.
                        noItemMsg = TransferNoItemMsg;
                    }
                    else
                    {
                        TransferNoItemMsg = noItemMsg;
                    }
                    //为了应用语言切换且没有浏览设备的时候,能显示对应语言的无内容文字提示,有新的变更的时候,都更新一次message
                    UpdateTransferNoItemMsg();
                    noItemMsg.UIColumnSpan = 1;
                    break;

                case BindableBase.eDisplayUIType.Contacts_type:
                    // Contacts need a placeholder of the contact item type, so the baseline object
                    // is replaced and its setup repeated on the new instance.
                    noItemMsg = new CoreLib.ContactItem();
                    noItemMsg.UIRowSpan = 1;
                    noItemMsg.PressDuration = new Duration(new TimeSpan(0));
                    noItemMsg.VisualStateBorderVisibility = Visibility.Collapsed;
                    noItemMsg.DisplayUIType = BindableBase.eDisplayUIType.NoItemWarning_type;

                    if (isSkyDriveSource == true)
                    {
                        noItemMsg.Message = ResourceLib.GetString("SkyDriveNotSupport");
                    }
                    else
                    {
                        noItemMsg.Message = GetNoContentString(isLoading, false);
                    }
                    noItemMsg.UIColumnSpan = 1;
                    break;

                case BindableBase.eDisplayUIType.Messages_type:
                    // Messages use a message-group placeholder that spans four rows instead of
                    // one.
                    noItemMsg = new CoreLib.SMSMessageGroup();
                    noItemMsg.UIRowSpan = 4;
                    noItemMsg.PressDuration = new Duration(new TimeSpan(0));
                    noItemMsg.VisualStateBorderVisibility = Visibility.Collapsed;
                    noItemMsg.DisplayUIType = BindableBase.eDisplayUIType.NoItemWarning_type;
                    if (isSkyDriveSource == true)
                    {
                        noItemMsg.Message = ResourceLib.GetString("SkyDriveNotSupport");
                    }
                    else
                    {
                        noItemMsg.Message = GetNoContentString(isLoading, false);
                    }
                    noItemMsg.UIColumnSpan = 1;
                    break;

                // Any other category, including Unknown_type, gets the baseline object with the
                // SkyDrive or no-content text.
                default:
                    if (isSkyDriveSource == true)
                    {
                        noItemMsg.Message = ResourceLib.GetString("SkyDriveNotSupport");
                    }
                    else
                    {
                        noItemMsg.Message = GetNoContentString(isLoading);
                    }
                    noItemMsg.UIColumnSpan = 1;
                    break;
            }
            return noItemMsg;
        }

        #endregion 无内容提示

        #region 鼠标手型到手指型type枚举说明

        /// <summary>
        /// Restores a visible arrow cursor when the window has none, for example after the cursor
        /// was hidden.
        /// </summary>
        public static void CheckCurPointerCursor()
        {
            try
            {
                // Each level is checked for null because there may be no current window, or no
                // core window yet, when this runs.
                if (Window.Current != null)
                {
                    if (Window.Current.CoreWindow != null)
                    {
                        if (Window.Current.CoreWindow.PointerCursor == null)
                        {
                            // Only fills in a missing cursor; an existing cursor of any shape is
                            // left unchanged.
                            Window.Current.CoreWindow.PointerCursor = new Windows.UI.Core.CoreCursor(Windows.UI.Core.CoreCursorType.Arrow, 0);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion 鼠标手型到手指型type枚举说明

        #region 获取本地下载的文件大小字符串对象

        /// <summary>
        /// Only the two exact limits produce text: 20971520 bytes formats "DownloadSizeString" with
        /// 20, 209715200 bytes with 200; any other size returns an empty string.
        /// </summary>
        public static string GetDownloadWarningSizeVal(UInt64 nSize)
        {
            string strSizeVal = string.Empty;
            //WIRELESS_NODE_SHARE_FILE_MAX_SIZE_VALUE_ONE        20*1024*1024
            //WIRELESS_NODE_SHARE_FILE_MAX_SIZE_VALUE_TWO        200*1024*1024
            if (nSize == 20 * 1024 * 1024)
            {
                strSizeVal = String.Format(AppResouceLibrary.ResourceLib.GetString("DownloadSizeString"), 20);
            }
            else if (nSize == 200 * 1024 * 1024)
            {
                strSizeVal = String.Format(AppResouceLibrary.ResourceLib.GetString("DownloadSizeString"), 200);
            }
            return strSizeVal;
        }

        #endregion 获取本地下载的文件大小字符串对象

        #region 超时提示设备不支持配对

        /// <summary>
        /// Runs without being awaited by callers; the dialog appears only while the setting
        /// SkipDonotShowAgainMsg is false.
        /// </summary>
        public async static void ShowSkipPairingMessage()
        {
            try
            {
                if (SettingConfigure.SettingConf.SkipDonotShowAgainMsg == false)
                {
                    var messageDialog = new MessageDialog(ResourceLib.GetString("GiveUpPairingNote"));
                    //"不再提醒"选项按钮
                    messageDialog.Commands.Add(new UICommand(ResourceLib.GetString("DonnotShowAgain"))); 
                    messageDialog.Commands.Add(new UICommand(ResourceLib.GetString("Close")));
                    // Waits for the user to choose one of the two commands.
                    var command = await messageDialog.ShowAsync();
                    //Donnot Show Again
                    if (command.Label.Equals(ResourceLib.GetString("DonnotShowAgain")))
                    {
                        // Once set, later calls return without showing the dialog.
                        SettingConfigure.SettingConf.SkipDonotShowAgainMsg = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures, such as showing a dialog while another is open, are logged and not
                // rethrown.
                CoreLib.Common.EventLogger.Log("UIUtils class ShowSkipPairingMessage function got an exception ="+e.Message);
            }
        }

        #endregion 超时提示设备不支持配对

        #region 空值替换为未知

        public static string GetNoneNullString(string strVal)
        {
            // Null and empty both become the localized "Unknown" text; a whitespace-only string is
            // returned unchanged.
            if (string.IsNullOrEmpty(strVal))
            {
                return ResourceLib.GetString("Unknown");
            }
            else
            {
                return strVal;
            }
        }

        #endregion

        #region 根据点 判断该点是否在xaml上面
        /// <summary>
        /// 根据点 判断该点是否在xaml上面
        /// </summary>
        /// <param name="ue"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool IsInArea(FrameworkElement ue, Point p)
        {
            // p must be in the element's own coordinates; bounds are widened by 2 on each side and
            // are exclusive, so for width 100 an X from -1.9 to 101.9 counts as inside.
            if ((p.X>-2 && p.X < ue.ActualWidth +2) && (p.Y > -2 && p.Y < ue.ActualHeight +2))
            {
                return true;
            }
            return false;
        }

        public static bool IsInAreaBasedonScreen(FrameworkElement ue, Point p, Point pScreen)
        {
            // Same 2-unit tolerance, but p and pScreen share one coordinate space and pScreen is
            // the element's top-left corner there, e.g. corner X 50 and width 100 accept X above
            // 48 and below 152.
            if ((p.X > pScreen.X - 2 && p.X < pScreen.X + ue.ActualWidth + 2) && (p.Y > pScreen.Y - 2 && p.Y < pScreen.Y + ue.ActualHeight + 2))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 字符串资源拼接操作
        public static string GetResourceLibString(String errorCode,string devName)
        {
            // errorCode is used as the resource key and devName fills its {0} placeholder.
            return String.Format(ResourceLib.GetString(errorCode), devName);
        }
        #endregion

        #region 当前目录下的文件和文件夹数目现实
        /// <summary>
        /// 当前目录下的文件和文件夹数目显示
        /// </summary>
        /// <param name="nFolder"></param>
        /// <param name="nFile"></param>
        /// <returns></returns>
        public static string UpdateFolderInfor(int nFolder,int nFile)
        {

            // When both counts are zero or negative the result is an empty string.
            if (nFile>0 || nFolder >0)
            {
                string strContent = "";

                // Singular and plural resource texts are chosen by count; for example 3 folders
                // and 1 file give "3 <MultiFolder> , 1 <OneFile>".
                if (nFolder > 1)
                {
                    strContent = strContent + nFolder + String.Format( " {0}",ResourceLib.GetString("MultiFolder"));
                }
                else if(nFolder == 1)
                {
                    strContent = strContent + nFolder + String.Format( " {0}",ResourceLib.GetString("oneFolder"));
                }

                // The " , " separator is added only when a folder part was written first, so a
                // file-only count has no leading comma.
                if (nFolder > 0)
                {
                    if (nFile > 1)
                    {
                        strContent = strContent + " , " + nFile + String.Format( " {0}",ResourceLib.GetString("MultiFiles"));
                    }
                    else if (nFile == 1)
                    {
                        strContent = strContent + " , " + nFile + String.Format( " {0}",ResourceLib.GetString("OneFile"));
                    }
                }
                else
                {
                    if (nFile > 1)
                    {
                        strContent = strContent + nFile + String.Format(" {0}",ResourceLib.GetString("MultiFiles"));
                    }
                    else if (nFile == 1)
                    {
                        strContent = strContent + nFile + String.Format( " {0}",ResourceLib.GetString("OneFile"));
                    }
                }
                return strContent;
            }
            else
            {
                return "";
            }        
        }
        #endregion

        #region 分类类型和TaskType转换枚举
        public static MediaLibraryDef.eTaskType GetTaskTypeFormDisplayUIType(BindableBase.eDisplayUIType curGroupDisplayUIType)
        {
            // Starts at TYPE_IMAGE, so any display type without its own case ends up as an image
            // task.
            MediaLibraryDef.eTaskType taskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;

            switch (curGroupDisplayUIType)
            {
                case BindableBase.eDisplayUIType.Photos_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
                    break;

                case BindableBase.eDisplayUIType.Music_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_MUSIC;
                    break;

                case BindableBase.eDisplayUIType.Video_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_VIDEO;
                    break;

                case BindableBase.eDisplayUIType.All_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_ALL;
                    break;

                case BindableBase.eDisplayUIType.Doc_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_DOC;
                    break;

                case BindableBase.eDisplayUIType.TV_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_TV;
                    break;

                // The position of default inside the switch does not matter; the later cases are
                // still matched first.
                default:
                    taskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
                    break;

                case BindableBase.eDisplayUIType.Contacts_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_Contacts;
                    break;

                case BindableBase.eDisplayUIType.Messages_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_Messages;
                    break;
                case BindableBase.eDisplayUIType.DeviceInfor_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_MobileInfor;
                    break;
            }

            return taskType;
        }

        /// <summary>
        /// Folders map to TYPE_ALL; item types without a case keep the initial TYPE_IMAGE.
        /// </summary>
        public static MediaLibraryDef.eTaskType GetTaskTypeFormItemType(MediaCommonInformation.eItemType itemType)
        {
            MediaLibraryDef.eTaskType taskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;

            switch (itemType)
            {
                case MediaCommonInformation.eItemType.Image_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_IMAGE;
                    break;

                case MediaCommonInformation.eItemType.Video_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_VIDEO;
                    break;

                case MediaCommonInformation.eItemType.Music_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_MUSIC;
                    break;

                case MediaCommonInformation.eItemType.Folder_type:
                    taskType = MediaLibraryDef.eTaskType.TYPE_ALL;
                    break;
            }

            return taskType;
        }

        #endregion
    }
}
