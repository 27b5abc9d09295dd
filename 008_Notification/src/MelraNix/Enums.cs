using Gallaria.DLNAWinRT;

namespace MelraNix.Enums
{
    /// <summary>
    /// The session event types that Notification shows, compared with SessionEventArgs.EventType.
    /// </summary>
    public enum DlnaEvent
    {
        SmsMessageReceived = SessionEventArgs.EVENT_TYPE_SMS_RECEIVED,
        PhoneCallStateChanged = SessionEventArgs.EVENT_TYPE_PHONE_STATE
    }

    /// <summary>
    /// The phone state that opens the incoming call notice, compared with DlnaPhoneStateRT.PhoneState.
    /// </summary>
    public enum PhoneState
    {
        IncomingCall = DlnaPhoneStateRT.CALL_STATE_RINGING
    }
}
