/*
 * Defines the envelope for every session message: an integer EventType taken from the constants
 * below and a payload in EventArgs typed as object. Also defines payload classes for heartbeats,
 * app notifications and text transfers. The KnownType attributes tell the data contract serializer
 * which concrete types may appear in EventArgs, so a payload type must be listed there to go
 * through this envelope.
 */
using System;
using System.Runtime.Serialization;

namespace Gallaria.DLNAWinRT {
    /// <summary>
    /// Values 0–3 are implicit and FAILED is fixed at 5, so 4 has no name.
    /// </summary>
    public enum MESSAGE_TYPE
    {
        UNKNOWN,
        INBOX,
        SENT,
        DRAFT,
        FAILED = 5
    }

    [KnownType(typeof(DlnaDeviceInformationRT))]
    [KnownType(typeof(AppNotificationInfoRT))]
    [KnownType(typeof(DlnaPhoneStateRT))]
    [KnownType(typeof(DlnaSMSMessageRT))]
    [KnownType(typeof(HeartbeatEvent))]
    [KnownType(typeof(MagicTextTransferNotificationInfoRT))]
    public sealed class SessionEventArgs
    {
        /// <summary>
        /// Codes are grouped by hundreds per area, from 1xx link control and 2xx SMS up to 13xx
        /// text transfer; of these the session service handles only the two heartbeat codes itself.
        /// </summary>
        public const int EVENT_TYPE_HEARTBEAT = 100;
        public const int EVENT_TYPE_HEARTBEAT_REPLY = 101;
        public const int EVENT_TYPE_DISCONNECT = 102;
        public const int EVENT_TYPE_SMS_RECEIVED = 200;
        public const int EVENT_TYPE_SMS_SENT = 201;
        public const int EVENT_TYPE_SMS_CHANGED = 202;
        public const int EVENT_TYPE_CONVERSATION_CHANGED = 203;
        public const int EVENT_TYPE_CELLAR_CHANGED = 204;
        public const int EVENT_TYPE_PHONE_STATE = 300;
        public const int EVENT_TYPE_BATTERY_CHARGED = 400;
        public const int EVENT_TYPE_PACKAGE_CHANGED = 500;
        public const int EVENT_TYPE_CONTACT_CHANGED = 600;
        public const int EVENT_TYPE_CALL_LOG_CHANGED = 700;
        public const int EVENT_TYPE_AUDIO_CHANGED = 800;
        public const int EVENT_TYPE_VIDEO_CHANGED = 900;
        public const int EVENT_TYPE_IMAGE_CHANGED = 1000;
        public const int EVENT_TYPE_CANCEL_SMS_SEND = 1100;
        public const int EVENT_TYPE_CANCEL_PHONE_CALL = 1101;
        public const int EVENT_TYPE_CANCEL_CAMERA_LAUNCH = 1102;
        public const int EVENT_TYPE_SWITCHTO_BACKGROUND = 1103;
        public const int EVENT_TYPE_BACKGROUND_DISCONNECTED = 1104;
        public const int PC_EVENT_TYPE_APP_NOTIFICATION = 1200;
        public const int EVENT_TYPE_EVENT_TYPE_MAGIC_STR_NOTIFICATION = 1300;
        public const int EVENT_TYPE_MAGIC_EMAIL = 1301;
        public const int EVENT_TYPE_MAGIC_URL = 1302;
        public const int EVENT_TYPE_MAGIC_PHONE = 1303;
        public const int EVENT_TYPE_MAGIC_ADDRESS = 1304;

        public int EventType;

        /// <summary>
        /// Its concrete type depends on EventType and must be one of the KnownType classes to be
        /// serialized.
        /// </summary>
        public object EventArgs;
    }

    /// <summary>
    /// The sender fills both fields with the same DateTime.Now tick count, and the reply echoes the
    /// received payload unchanged, so the id shows which heartbeat was answered.
    /// </summary>
    public sealed class HeartbeatEvent
    {
        public long HeartbeatId;
        public long HeartbeatTime;
    }

    public sealed class AppNotificationInfoRT
    {
        public string PackageName;
        public string Title;
        public string LargeUri;
        public string SmallUri;
        public string NotificationText;
        public string NotificationSubText;

        /// <summary>
        /// Sent as DateString, with the same UTC "s" conversion used by the SMS structs.
        /// </summary>
        [IgnoreDataMember]
        public DateTime Date;

        public string DateString
        {
            get;
            set;
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            DateString = Date.ToUniversalTime().ToString("s", System.Globalization.CultureInfo.InvariantCulture);
        }

        [OnDeserialized]
        private void OnDeserializing(StreamingContext context)
        {
            if (String.IsNullOrWhiteSpace(DateString))
            {
                Date = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            }
            else
            {
                Date = DateTime.SpecifyKind(DateTime.ParseExact(DateString, "s", System.Globalization.CultureInfo.InvariantCulture), DateTimeKind.Utc);
            }
        }
    }

    public sealed class MagicTextTransferNotificationInfoRT
    { 
        public int Transfertype;
        public string Content;
    }

}
