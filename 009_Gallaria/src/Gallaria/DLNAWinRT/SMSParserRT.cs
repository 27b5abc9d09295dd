/*
 * Data contracts for SMS conversations and messages sent in session events. Each struct sends its
 * timestamp as DateString: the serializing callback writes Date as UTC in the sortable "s" pattern
 * (yyyy-MM-ddTHH:mm:ss, with no fractional seconds or offset), and the deserialized callback
 * parses it back and marks the result UTC. Date itself is left out of serialization by
 * IgnoreDataMember.
 */
using System;
using System.Runtime.Serialization;
using Windows.Data.Json;

namespace Gallaria.DLNAWinRT
{
    #region JSON
    public struct DlnaSMSConversationRT
    {
        public long ThreadId;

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
            // ToUniversalTime treats a Date of Unspecified kind as local time and shifts it; the
            // "s" pattern drops sub-second ticks.
            DateString = Date.ToUniversalTime().ToString("s", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs after deserialization, once DateString has been filled. An empty or whitespace
        /// string gives DateTime.MinValue marked UTC, and a string that does not match "s" makes
        /// ParseExact throw a FormatException.
        /// </summary>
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

        public string Address;
        public long PersonId;
        public string DisplayName;
        public Uri AvatarUri;
        public int MessageCount;
        public int UnreadMessageCount;
        public string Snippet;
    };

    public struct DlnaSMSMessageRT
    {
        public long Id;
        public long ThreadId;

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

        public string Address;
        public long PersonId;
        public string DisplayName;
        public Uri AvatarUri;
        /// <summary>
        /// Carries a MESSAGE_TYPE value, which has no name for 4.
        /// </summary>
        public MESSAGE_TYPE Type;
        public string Subject;
        public string Body;
        public bool Read;
        public bool Sent;
    }
    #endregion
}
