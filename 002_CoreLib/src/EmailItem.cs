/*
 * Holds one email entry of a contact as a bindable object and converts it to and from
 * DlnaEmailDataItemRT. Values come in through the value constructor, the RT constructor or the
 * property setters, and go out through ToDlnaEmailDataItemRT. Clone gives a separate copy that can
 * be edited on its own.
 */
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;

namespace CoreLib
{
    public sealed class EmailItem : BindableBase
    {
        /// <summary>
        /// The values of Type, numbered as DlnaEmailDataItemRT's TYPE_ constants.
        /// </summary>
        public enum TYPE_ENUM
        {
            /// <summary>
            /// CUSTOM comes from the shared base DlnaDataItemRT and the other members from
            /// DlnaEmailDataItemRT, so Type values pass to and from the RT object unchanged.
            /// </summary>
            CUSTOM = DlnaDataItemRT.TYPE_CUSTOM,
            HOME = DlnaEmailDataItemRT.TYPE_HOME,
            WORK = DlnaEmailDataItemRT.TYPE_WORK,
            OTHER = DlnaEmailDataItemRT.TYPE_OTHER,
            MOBILE = DlnaEmailDataItemRT.TYPE_MOBILE,
            ICLOUD = DlnaEmailDataItemRT.TYPE_ICLOUD
        }

        private string _lable;
        private string _displayName = String.Empty;
        private string _address = String.Empty;
        private int _type = 1;

        public EmailItem() { }
        /// <summary>
        /// Optional arguments left out become null, which replaces the String.Empty defaults of the
        /// fields.
        /// </summary>
        public EmailItem(string address, int type, string displayName = null, string lable = null)
        {
            _address = address;
            _type = type;
            _lable = lable;
            _displayName = displayName;
        }
        public EmailItem(DlnaEmailDataItemRT emailRT)
        {
            _address = emailRT.Address;
            _type = emailRT.Type;
            _lable = emailRT.Label;
            _displayName = emailRT.DisplayName;
            if(string.IsNullOrEmpty(_address))
            {
                _address = _displayName;
            }
        }

        /// <summary>
        /// Copies the fields directly, so none of the new item's setters or SetProperty run.
        /// Strings are immutable, so later property sets on either item leave the other unchanged.
        /// </summary>
        public EmailItem Clone()
        {
            EmailItem item = new EmailItem();
            item._address = _address;
            item._type = _type;
            item._lable = _lable;
            item._displayName = _displayName;
            return item;
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                SetProperty(ref _displayName, value);
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                SetProperty(ref _address, value);
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                SetProperty(ref _type, value);
            }
        }


        public string CustomLable
        {
            get
            {
                return _lable;
            }
            set
            {
                SetProperty(ref _lable, value);
            }
        }


        public DlnaEmailDataItemRT ToDlnaEmailDataItemRT()
        {
            DlnaEmailDataItemRT emailRT = new DlnaEmailDataItemRT()
            {
                Address = Address,
                Type = Type,
                Label = CustomLable,
                DisplayName = DisplayName
            };
            return emailRT;
        }
    }
}
