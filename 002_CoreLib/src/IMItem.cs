/*
 * Holds one instant-messaging entry of a contact as a bindable object: its address, type,
 * protocol, and optional label and custom protocol text. It converts this entry from and to
 * DlnaImDataItemRT. The constructors and Clone fill the fields directly, except ProtocolType,
 * which both value constructors assign through its setter. ToDlnaImDataItemRT copies all five
 * values back out, so a round trip through the RT type keeps them.
 */
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;

namespace CoreLib
{
    public sealed class IMItem : BindableBase
    {
        /// <summary>
        /// The values of Type, numbered as DlnaImDataItemRT's TYPE_ constants.
        /// </summary>
        public enum TYPE_ENUM
        {
            /// <summary>
            /// Type and protocol are separate numbers. TYPE_ENUM maps Type and takes CUSTOM from
            /// the base DlnaDataItemRT, while PROTOCOL_TYPE below maps ProtocolType.
            /// </summary>
            CUSTOM = DlnaDataItemRT.TYPE_CUSTOM,
            HOME = DlnaImDataItemRT.TYPE_HOME,
            WORK = DlnaImDataItemRT.TYPE_WORK,
            OTHER = DlnaImDataItemRT.TYPE_OTHER
        }

        /// <summary>
        /// The values of ProtocolType, numbered as DlnaImDataItemRT's PROTOCOL_ constants.
        /// </summary>
        public enum PROTOCOL_TYPE
        {
            CUSTOM = DlnaImDataItemRT.PROTOCOL_CUSTOM,
            AIM = DlnaImDataItemRT.PROTOCOL_AIM,
            MSN = DlnaImDataItemRT.PROTOCOL_MSN,
            YAHOO = DlnaImDataItemRT.PROTOCOL_YAHOO,
            SKYPE = DlnaImDataItemRT.PROTOCOL_SKYPE,
            QQ = DlnaImDataItemRT.PROTOCOL_QQ,
            GOOGLE = DlnaImDataItemRT.PROTOCOL_GOOGLE_TALK,
            ICQ = DlnaImDataItemRT.PROTOCOL_ICQ,
            JABBER = DlnaImDataItemRT.PROTOCOL_JABBER,
            NETMEETING = DlnaImDataItemRT.PROTOCOL_NETMEETING
        }

        private string _lable;
        /// <summary>
        /// Kept and passed through whatever ProtocolType holds, because nothing in this class ties
        /// the two together.
        /// </summary>
        private string _customprotocolInfo;
        private string _address = String.Empty;
        private int _type = 1;
        /// <summary>
        /// These are the defaults for the parameterless constructor, which Clone starts from before
        /// overwriting every field.
        /// </summary>
        private int _protocoltype = 3;

        public IMItem() { }
        /// <summary>
        /// Optional customprotocol and lable arguments left out become null. ProtocolType goes
        /// through SetProperty, unlike the other fields.
        /// </summary>
        public IMItem(string address, int type, int protocoltype, string customprotocol = null, string lable = null)
        {
            _address = address;
            _type = type;
            _lable = lable;
            ProtocolType = protocoltype;
            _customprotocolInfo = customprotocol;
        }
        public IMItem(DlnaImDataItemRT imRT)
        {
            _address = imRT.Address;
            _type = imRT.Type;
            _lable = imRT.Label;
            _customprotocolInfo = imRT.CustomProtocol;
            ProtocolType = imRT.Protocol;
        }

        /// <summary>
        /// Returns a separate item so edits can be made on it without touching the original; the
        /// shared strings are immutable. The protocol field is copied directly here, unlike in the
        /// constructors, so the clone's ProtocolType setter is not invoked.
        /// </summary>
        public IMItem Clone()
        {
            IMItem item = new IMItem();
            item._address = _address;
            item._type = _type;
            item._lable = _lable;
            item._customprotocolInfo = _customprotocolInfo;
            item._protocoltype = _protocoltype;
            return item;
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

        public int ProtocolType
        {
            get
            {
                return _protocoltype;
            }
            set
            {
                SetProperty(ref _protocoltype, value);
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

        public string CustomProtocolInfo
        {
            get
            {
                return _customprotocolInfo;
            }
            set
            {
                SetProperty(ref _customprotocolInfo, value);
            }
        }


        /// <summary>
        /// Builds a new RT object on each call, so changes made to that object later don't reach
        /// this item.
        /// </summary>
        public DlnaImDataItemRT ToDlnaImDataItemRT()
        {
            DlnaImDataItemRT imRT = new DlnaImDataItemRT()
            {
                Address = Address,
                Type = Type,
                Label = CustomLable,
                CustomProtocol = CustomProtocolInfo,
                Protocol = ProtocolType
            };
            return imRT;
        }
    }
}
