using Gallaria.DLNAWinRT;

namespace LCService.ControlMgr
{
    /// <summary>
    /// Session event types that the phone sends about its own state (SessionEventArgs.EventType).
    /// ServiceEngine handles the background, cellular and magic text events; the phone's other
    /// notices are numbered after its background events and ignored.
    /// </summary>
    public static class TransferPhotoVideoResult
    {
        public const int CellarChanged = SessionEventArgs.EVENT_TYPE_CELLAR_CHANGED;
        public const int MobileBackgroundOpen = SessionEventArgs.EVENT_TYPE_SWITCHTO_BACKGROUND;
        public const int MobileBackgroundClosed = SessionEventArgs.EVENT_TYPE_BACKGROUND_DISCONNECTED;
        /// <summary>
        /// The magic text types follow it: ClipboardItemType value + SendMagicString_Result + 1.
        /// </summary>
        public const int SendMagicString_Result = SessionEventArgs.EVENT_TYPE_EVENT_TYPE_MAGIC_STR_NOTIFICATION;

        public const int InstantTransferClosed = 1105;
        public const int DownloadNotifyClosed = 1106;
        public const int DownloadNotifyOpen = 1107;
        public const int DownloadAnythingClosed = 1108;
        public const int PriorityChanged = 1109;
        public const int ClipboardSwitcherClosed = 1110;
        public const int CallSwitcherClosed = 1111;
        public const int HaouBianFanClosed = 1112;
        public const int URLSchemeOpen = 1113;
    }
}
