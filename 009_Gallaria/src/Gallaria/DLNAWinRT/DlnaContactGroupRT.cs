/*
 * Plain data holders for contacts, contact groups, accounts and per-contact detail items; the
 * classes only store values and have no behaviour. Each detail class derives from DlnaDataItemRT,
 * whose Type takes one of that subclass's TYPE_ constants or TYPE_CUSTOM. DlnaContactRT gathers
 * lists of each kind of detail.
 */
using System;
using System.Collections.Generic;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Group record; ContactCount and ContactWithPhoneCount are stored as given, and nothing here
    /// keeps them consistent with any contact list.
    /// </summary>
    public class DlnaContactGroupRT
    {
        public String AccountName;
        public String AccountType;
        public Int64 GroupId;
        public String Title;
        public String SystemId;
        public Int32 ContactCount;
        public Int32 ContactWithPhoneCount;
    }

    /// <summary>
    /// Base for every detail item; Type and Label are the only members shared across all kinds.
    /// </summary>
    public class DlnaDataItemRT 
    {
        /// <summary>
        /// Each subclass numbers its own TYPE_ constants from 1, so 0 never collides with them.
        /// </summary>
        public const Int32 TYPE_CUSTOM = 0;

        public Int32 Type { get; set; }
        public String Label { get; set; }
        }

    /// <summary>
    /// Type values mean something only within their own subclass. For example, 2 is TYPE_MOBILE
    /// here but TYPE_WORK in DlnaEmailDataItemRT, so code reading Type must know the item's class
    /// first.
    /// </summary>
    public class DlnaPhoneDataItemRT : DlnaDataItemRT
    {
        public const Int32 TYPE_HOME = 1;
        public const Int32 TYPE_MOBILE = 2;
        public const Int32 TYPE_WORK = 3;
        public const Int32 TYPE_FAX_WORK = 4;
        public const Int32 TYPE_FAX_HOME = 5;
        public const Int32 TYPE_PAGER = 6;
        public const Int32 TYPE_OTHER = 7;
        public const Int32 TYPE_CALLBACK = 8;
        public const Int32 TYPE_CAR = 9;
        public const Int32 TYPE_COMPANY_MAIN = 10;
        public const Int32 TYPE_ISDN = 11;
        public const Int32 TYPE_MAIN = 12;
        public const Int32 TYPE_OTHER_FAX = 13;
        public const Int32 TYPE_RADIO = 14;
        public const Int32 TYPE_TELEX = 15;
        public const Int32 TYPE_TTY_TDD = 16;
        public const Int32 TYPE_WORK_MOBILE = 17;
        public const Int32 TYPE_WORK_PAGER = 18;
        public const Int32 TYPE_ASSISTANT = 19;
        public const Int32 TYPE_MMS = 20;
        public const Int32 TYPE_IPHONE = 21;

        public String Number;

    }

    public class DlnaEmailDataItemRT : DlnaDataItemRT
    {
        public const Int32 TYPE_HOME = 1;
        public const Int32 TYPE_WORK = 2;
        public const Int32 TYPE_OTHER = 3;
        public const Int32 TYPE_MOBILE = 4;
        public const Int32 TYPE_ICLOUD = 5;

        public String DisplayName;
        public String Address;

       
    }

    /// <summary>
    /// Carries two separate codes: the inherited Type (home, work, other) and Protocol, which uses
    /// the PROTOCOL_ constants below.
    /// </summary>
    public class DlnaImDataItemRT : DlnaDataItemRT
    {
        public const Int32 TYPE_HOME = 1;
        public const Int32 TYPE_WORK = 2;
        public const Int32 TYPE_OTHER = 3;

        /* http://developer.android.com/reference/android/provider/ContactsContract.CommonDataKinds.Im.html */
        public const Int32 PROTOCOL_CUSTOM = -1;
        /// <summary>
        /// Protocol numbering starts at 0 with PROTOCOL_AIM, so the custom marker above uses -1;
        /// CustomProtocol is a separate string field beside it.
        /// </summary>
        public const Int32 PROTOCOL_AIM = 0;
        public const Int32 PROTOCOL_MSN = 1;
        public const Int32 PROTOCOL_YAHOO = 2;
        public const Int32 PROTOCOL_SKYPE = 3;
        public const Int32 PROTOCOL_QQ = 4;
        public const Int32 PROTOCOL_GOOGLE_TALK = 5;
        public const Int32 PROTOCOL_ICQ = 6;
        public const Int32 PROTOCOL_JABBER = 7;
        public const Int32 PROTOCOL_NETMEETING = 8;

        public Int32 Protocol;
        public String CustomProtocol;

        public String Address;
        }

    /// <summary>
    /// TYPE_HOME is 4 here, unlike the other detail classes where home is 1.
    /// </summary>
    public class DlnaWebsiteDataItemRT : DlnaDataItemRT
    {
        public const Int32 TYPE_HOMEPAGE = 1;
        public const Int32 TYPE_BLOG = 2;
        public const Int32 TYPE_PROFILE = 3;
        public const Int32 TYPE_HOME = 4;
        public const Int32 TYPE_WORK = 5;
        public const Int32 TYPE_FTP = 6;
        public const Int32 TYPE_OTHER = 7;
        
        public String Url;
    }

    public class DlnaNoteDataItemRT : DlnaDataItemRT
    {
        public String Note;
    }

    public class DlnaOrganizationDataItemRT : DlnaDataItemRT
    {
        public const Int32 TYPE_WORK = 1;
        public const Int32 TYPE_OTHER = 2;

        public String Company;
        public String Title;
        public String Department;
        public String JobDescription;
        public String OfficeLocation;
    }

    /// <summary>
    /// Name split into parts, with optional phonetic spellings; nothing here builds DisplayName
    /// from the parts.
    /// </summary>
    public class DlnaStructureNameDataItemRT : DlnaDataItemRT
    {
        public String DisplayName;
        public String GivenName;
        public String GivenNamePhonetic;
        public String FamilyName;
        public String FamilyNamePhonetic;
        public String Prefix;
        public String MiddleName;
        public String MiddleNamePhonetic;
        public String Suffix;   
    }

    /// <summary>
    /// FormattedAddress is stored alongside the separate parts, and nothing here keeps them in
    /// agreement.
    /// </summary>
    public class DlnaStructurePostalDataItemRT : DlnaDataItemRT
    {
        public const Int32 TYPE_HOME = 1;
        public const Int32 TYPE_WORK = 2;
        public const Int32 TYPE_OTHER = 3;

        public String FormattedAddress;
        public String Street;
        public String Pobox;
        public String Neighborhood;
        public String City;
        public String Region;
        public String Postcode;
        public String Country;
        }

    /// <summary>
    /// Aggregate for one contact. No constructor sets up the lists, so each list field is null
    /// until a caller assigns it.
    /// </summary>
    public class DlnaContactRT
    {
        public String AccountName;
        public String AccountType;
        public Int64 Id; //wp contactid
        public String LookupKey;
        public String DisplayName;
        public Int64 PhotoId;
        /// <summary>
        /// PhotoId and AvatarUri are independent fields; neither is derived from the other here.
        /// </summary>
        public Uri AvatarUri;

        public IList<DlnaContactGroupRT> ContactGroupList;
        public IList<DlnaPhoneDataItemRT> PhoneList;
        public IList<DlnaEmailDataItemRT> EmailList;
        public IList<DlnaImDataItemRT> ImList;
        public IList<DlnaWebsiteDataItemRT> WebsiteList;
        public IList<DlnaNoteDataItemRT> NoteList;
        public IList<DlnaOrganizationDataItemRT> OrganizationList;
        public IList<DlnaStructureNameDataItemRT> StructureNameList;
        public IList<DlnaStructurePostalDataItemRT> StructurePostalList;
    }

    /// <summary>
    /// Account record with the same AccountName and AccountType pair that contacts and groups
    /// carry.
    /// </summary>
    public class DlnaAccountRT
    {
        public String AccountName;
        public String AccountType;
        public Boolean IsMailAvailable;
    }


}
