/*
 * Holds one SMS for binding, built either from a DLNA message record or from just a time and text.
 */
using System;
using CoreLib.Common;
using Gallaria.DLNAWinRT;

namespace MelraNix
{
    // MessageModel
    public class SMSMessage : BindableBase
    {
        private DlnaSMSMessageRT _smsMessageRT;
        private long _uniqueId;

        /// <summary>
        /// Fields are copied once, so later changes to the record are not seen. Only INBOX messages
        /// count as inbound and only FAILED ones as failed.
        /// </summary>
        public SMSMessage(DlnaSMSMessageRT smsMessageRT)
        {
            _uniqueId = smsMessageRT.Id;
            // ToLocalTime converts from UTC, and a Date of unspecified kind is treated as UTC.
            _timeStamp = smsMessageRT.Date.ToLocalTime();
            _content = smsMessageRT.Body;
            _isInMessage = smsMessageRT.Type == MESSAGE_TYPE.INBOX;
            _isFailedMessage = smsMessageRT.Type == MESSAGE_TYPE.FAILED;
            _address = smsMessageRT.Address;
        }
        /// <summary>
        /// Leaves UniqueId at 0, IsInMessage and IsFailedMessage false, and Address empty.
        /// </summary>
        public SMSMessage(DateTime timeStamp, String content)
        {
            _timeStamp = timeStamp;
            _content = content;
        }
        // Unique identifier for the message
        public long UniqueId
        {
            get { return _uniqueId; }
        }

        // Time the message was sent/received
        private DateTime _timeStamp;
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        // Whether the message was an inbound message
        private bool _isInMessage;
        public bool IsInMessage
        {
            get { return _isInMessage; }
        }

        // Whether the message was an failed message
        private bool _isFailedMessage;
        public bool IsFailedMessage
        {
            get { return _isFailedMessage; }
            // Only this setter goes through SetProperty; the other setters assign their fields
            // directly.
            set { SetProperty(ref _isFailedMessage, value); }
        }

        // Contents of the message
        private String _content = String.Empty;
        public String Content
        {
            get { return _content; }
            set { _content = value; }
        }
        private String _address = String.Empty;
        public String Address
        {
            get { return _address; }
            set { _address = value; }
        }

        private Uri _Avatar = null;
        public Uri Avatar
        {
            get { return _Avatar; }
            set { _Avatar = value; }
        }
    }
}
