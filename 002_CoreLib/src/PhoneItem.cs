/*
 * Holds one phone number of a contact, with its numeric type and optional custom label, as a
 * bindable object. It is built from arguments or from a DlnaPhoneDataItemRT and turned back into
 * one by ToDlnaPhoneDataItemRT. The constructors and Clone set fields directly, while the public
 * setters go through BindableBase's SetProperty. The number is taken as given, with no format
 * check or fallback.
 */
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;

namespace CoreLib
{
    public sealed class PhoneItem : BindableBase
    {
        /// <summary>
        /// The values of Type, numbered as DlnaPhoneDataItemRT's TYPE_ constants.
        /// </summary>
        public enum TYPE_ENUM
        {
            /// <summary>
            /// TYPE_ENUM values equal DlnaPhoneDataItemRT's constants, apart from CUSTOM, which
            /// comes from the base DlnaDataItemRT. Casting Type to TYPE_ENUM and back therefore
            /// keeps the number.
            /// </summary>
            CUSTOM = DlnaDataItemRT.TYPE_CUSTOM,
            HOME = DlnaPhoneDataItemRT.TYPE_HOME,
            MOBILE = DlnaPhoneDataItemRT.TYPE_MOBILE,
            WORK = DlnaPhoneDataItemRT.TYPE_WORK,
            WORK_FAX = DlnaPhoneDataItemRT.TYPE_FAX_WORK,
            HOME_FAX = DlnaPhoneDataItemRT.TYPE_FAX_HOME,
            PAGER = DlnaPhoneDataItemRT.TYPE_PAGER,
            OTHER = DlnaPhoneDataItemRT.TYPE_OTHER,
            CALLBACK = DlnaPhoneDataItemRT.TYPE_CALLBACK,
            CAR = DlnaPhoneDataItemRT.TYPE_CAR,
            COMPANY_MAIN = DlnaPhoneDataItemRT.TYPE_COMPANY_MAIN,
            ISDN = DlnaPhoneDataItemRT.TYPE_ISDN,
            MAIN = DlnaPhoneDataItemRT.TYPE_MAIN,
            OTHER_FAX = DlnaPhoneDataItemRT.TYPE_OTHER_FAX,
            RADIO = DlnaPhoneDataItemRT.TYPE_RADIO,
            TELEX = DlnaPhoneDataItemRT.TYPE_TELEX,
            TTYTDD = DlnaPhoneDataItemRT.TYPE_TTY_TDD,
            WORK_MOBILE = DlnaPhoneDataItemRT.TYPE_WORK_MOBILE,
            WORK_PAGER = DlnaPhoneDataItemRT.TYPE_WORK_PAGER,
            ASSISTANT = DlnaPhoneDataItemRT.TYPE_ASSISTANT,
            MMS = DlnaPhoneDataItemRT.TYPE_MMS,
            IPHONE = DlnaPhoneDataItemRT.TYPE_IPHONE
        }

        private string _lable;
        private string _number = String.Empty;
        /// <summary>
        /// This is the default for items made with the parameterless constructor, and the value
        /// constructors overwrite it. Nothing checks that a given type is a TYPE_ENUM member.
        /// </summary>
        private int _type = 2;

        public PhoneItem() { }
        /// <summary>
        /// A lable left out stays null, and a null number replaces the String.Empty default.
        /// </summary>
        public PhoneItem(string number, int type, string lable = null)
        {
            _number = number;
            _type = type;
            _lable = lable;
        }
        public PhoneItem(DlnaPhoneDataItemRT phoneRT)
        {
            _number = phoneRT.Number;
            _type = phoneRT.Type;
            _lable = phoneRT.Label;
        }

        /// <summary>
        /// Copies all three fields into a new item, so edits on the copy leave the original
        /// unchanged.
        /// </summary>
        public PhoneItem Clone()
        {
            PhoneItem item = new PhoneItem();
            item._number = _number;
            item._type = _type;
            item._lable = _lable;
            return item;
        }

        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                SetProperty(ref _number, value);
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


        /// <summary>
        /// Writes the current property values into a new RT object, and a Type outside TYPE_ENUM is
        /// passed on unchanged.
        /// </summary>
        public DlnaPhoneDataItemRT ToDlnaPhoneDataItemRT()
        {
            DlnaPhoneDataItemRT phoneRT = new DlnaPhoneDataItemRT()
            {
                Number = Number,
                Type = Type,
                Label = CustomLable
            };
            return phoneRT;
        }
    }
}
