/*
 * CallLogItem is a bindable snapshot of one DlnaCallLogRT call record, and CallLogGroup is an
 * observable list of these items with a title. The constructor and RefreshAllValues copy the same
 * fields in the same way. Both convert the call date to local time and log the original and
 * converted values. RefreshAllValues writes the fields directly and raises no change
 * notifications. Only the InitiatorName and InitiatorAvatar setters notify bindings.
 */
using Windows.UI.Xaml;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using CoreLib.Common;
using Gallaria.DLNAWinRT;

namespace CoreLib
{
    public sealed class CallLogItem : BindableBase
    {
        private string _phoneNumber = string.Empty;
        private string _initiatorName = string.Empty;
        private Uri _initiatorAvatar;
        private TimeSpan _duration;
        private DateTime _callTime;
        private CALL_TYPE _type;
        private string _id;
        private long _personId;

        public CallLogItem(DlnaCallLogRT appInfoRT)
        {
            _phoneNumber = appInfoRT.Address;
            _initiatorName = appInfoRT.DisplayName;
            _initiatorAvatar = appInfoRT.AvatarUri;
            _duration = appInfoRT.Duration;
            // The date is converted to the local time zone, and the log line records both the
            // value from the phone and the converted one.
            _callTime = appInfoRT.Date.ToLocalTime();
            CoreLib.Common.EventLogger.Log("DisplayName =" + _initiatorName + "& the call time from mobile = " + appInfoRT.Date.ToString() + "& change to localtime = " + _callTime.ToString());
            _type = appInfoRT.Type;
            _id = appInfoRT.Id;
            // ContactId goes through Convert.ToInt64, so a value that cannot convert to a long
            // makes construction throw.
            _personId = Convert.ToInt64(appInfoRT.ContactId);

        }

        /// <summary>
        /// Overwrites every field from a new record, but bound views are not told of the change
        /// because no property-changed event is raised.
        /// </summary>
        public void RefreshAllValues(DlnaCallLogRT appInfoRT)
        {
            _phoneNumber = appInfoRT.Address;
            _initiatorName = appInfoRT.DisplayName;
            _initiatorAvatar = appInfoRT.AvatarUri;
            _duration = appInfoRT.Duration;
            _callTime = appInfoRT.Date.ToLocalTime();
            CoreLib.Common.EventLogger.Log("DisplayName =" + _initiatorName + "& the call time from mobile = " + appInfoRT.Date.ToString() + "& change to localtime = " + _callTime.ToString());
            _type = appInfoRT.Type;
            _id = appInfoRT.Id;
            _personId = Convert.ToInt64(appInfoRT.ContactId);
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
        }


        public string InitiatorName
        {
            get { return _initiatorName; }
            set
            {
                _initiatorName = value;
                OnPropertyChanged("InitiatorName");
            }
        }



        public Uri InitiatorAvatar
        {
            get { return _initiatorAvatar; }
            set
            {
                _initiatorAvatar = value;
                OnPropertyChanged("InitiatorAvatar");
            }
        }



        public TimeSpan Duration
        {
            get { return _duration; }
        }

        public DateTime CallTime
        {
            get { return _callTime; }
        }

        public CALL_TYPE Type
        {
            get { return _type; }
        }

        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// The setter changes the value without raising a property-changed notification.
        /// </summary>
        public long PersonID
        {
            get { return _personId; }
            set { _personId = value; }
        }
    }


    /// <summary>
    /// Ordinary observable list of call items plus a Title, which has no change notification.
    /// </summary>
    public sealed class CallLogGroup : ObservableCollection<CallLogItem>
    {
        public string Title { get; set; }
    }
}
