using Gallaria.DLNAWinRT;

namespace LCService.DataService
{
    /// <summary>
    /// The phone session events (SessionEventArgs.EventType) that ServiceBase forwards to the
    /// clients as DlnaMessage: the SMS, phone state, call log and contact changes that the main
    /// program and Notification.exe handle, and the phone's battery, package and media changes.
    /// </summary>
    public static class SessionEVENTTYPE
    {
        public const int DEVICE_DISCOVERED = SessionEventArgs.EVENT_TYPE_SMS_RECEIVED;
        public const int DEVICE_LOST = SessionEventArgs.EVENT_TYPE_SMS_SENT;
        public const int CONNECT_DONE = SessionEventArgs.EVENT_TYPE_SMS_CHANGED;
        public const int CONNECT_LOST = SessionEventArgs.EVENT_TYPE_CONVERSATION_CHANGED;
        public const int CONNECT_SERVICE_DONE = SessionEventArgs.EVENT_TYPE_CALL_LOG_CHANGED;
        public const int RENDERER_STATE_VALUE_UPDATED = SessionEventArgs.EVENT_TYPE_PHONE_STATE;
        public const int CONTACT_CHANGE = SessionEventArgs.EVENT_TYPE_CONTACT_CHANGED;
        public const int FRIEND_CHANGE = SessionEventArgs.EVENT_TYPE_PACKAGE_CHANGED;
        public const int BIGPHOTO_UPDATE = SessionEventArgs.EVENT_TYPE_IMAGE_CHANGED;
        public const int BIGPHOTO_SERVICE_DONE = SessionEventArgs.EVENT_TYPE_VIDEO_CHANGED;
        public const int ECO_DEVICE_UPDATE = SessionEventArgs.EVENT_TYPE_BATTERY_CHARGED;
    }
}
