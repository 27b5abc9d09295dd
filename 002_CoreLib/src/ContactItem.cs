/*
 * Wraps a contact record from the device layer as a bindable item for address-book lists and
 * grouped index views. RefreshAllValues fills it from a DlnaContactRT, and ToDlnaContactRT builds
 * a new one from the current values. Phone, email, IM and group data live in observable
 * collections. IMItems and SkypeItems are linked by two CollectionChanged handlers that Init
 * attaches, so each keeps the other in step. Index header rows reuse this class through the
 * IsIndexItem flag. The static maps turn an index letter into the heading of the section it
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using AppResouceLibrary;
using CoreLib.Common;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Gallaria.DLNAWinRT;


namespace CoreLib
{
    public sealed class ContactItem : BindableBase
    {
        /// <summary>
        /// Finds the first section whose letter string contains tagIndex as a substring. For
        /// example, "が" lands in "か" and "Q" in "P". A lowercase "q" matches no entry, so
        /// FirstOrDefault returns a default pair whose Key is null, and the method returns "#". A
        /// null tagIndex makes string.Contains throw.
        /// </summary>
        public static string GetSeekIndex(string tagIndex)
        {
            var pair = IndexSeekMap.FirstOrDefault(item => item.Value.Contains(tagIndex));
            if (string.IsNullOrEmpty(pair.Key))
            {
                return "#";
            }
            return pair.Key;
        }

        /// <summary>
        /// Maps each section heading to the letters it covers. The Japanese rows follow kana rows,
        /// including voiced forms, and the Latin rows group three letters each, with the last row
        /// holding two. "#" maps to itself, so GetSeekIndex("#") returns "#" through a real match.
        /// </summary>
        public static Dictionary<string, string> IndexSeekMap = new Dictionary<string, string>
        {
            { "あ", "あいうえお" },
            { "か", "かがきぎくぐけげこご" },
            { "さ", "さざしじすずせぜそぞ" },
            { "た", "ただちぢつづてでとど" },
            { "な", "なにぬねの" },
            { "は", "はばぱひびぴふぶぷへべぺほぼぽ" },
            { "ま", "まみむめも" },
            { "や", "やゆよ" },
            { "ら", "らりるれろ" },
            { "わ", "わゐゑをんゔ" },
            { "A", "ABC" },
            { "D", "DEF" },
            { "G", "GHI" },
            { "J", "JKL" },
            { "M", "MNO" },
            { "P", "PQR" },
            { "S", "STU" },
            { "V", "VWX" },
            { "Y", "YZ" },
            { "#", "#" }
        };

        /// <summary>
        /// Maps small kana to their full-size forms, so a contact whose index letter is small, like
        /// "ゃ", is sorted under "や" instead of falling to "#".
        /// </summary>
        public static Dictionary<string, string> JPSmallNormalLetterMap = new Dictionary<string, string>
        {
            { "ぁ", "あ" },
            { "ぃ", "い" },
            { "ぅ", "う" },
            { "ぇ", "え" },
            { "ぉ", "お" },
            { "っ", "つ" },
            { "ゃ", "や" },
            { "ゅ", "ゆ" },
            { "ょ", "よ" },
            { "ゎ", "わ" },
            { "ゕ", "か" },
            { "ゖ", "け" }
        };
        private string _accountName;
        private string _accountType;
        private long _photoId;
        private long _id;
        /// <summary>
        /// Lookup key from the device. It has no setter, so it changes only through
        /// RefreshAllValues or cloning.
        /// </summary>
        private string _key = string.Empty;
        private string _name = string.Empty;
        private string _GivenName = string.Empty;
        private string _GivenNamePhonetic = string.Empty;
        private string _MiddleName = string.Empty;
        private string _MiddleNamePhonetic = string.Empty;
        private string _FamilyName = string.Empty;
        private string _FamilyNamePhonetic = string.Empty;
        private bool _IsEmpty;
        private bool _IsIndexItem;
        /// <summary>
        /// For ordinary contacts this holds the normalized index letter. Index rows ignore it and
        /// report their name instead.
        /// </summary>
        private string _IndexTag = "";
        private int _IndexLevel;
        private Uri _avatar;
        private ObservableCollection<PhoneItem> _phoneItems = new ObservableCollection<PhoneItem>();
        private ObservableCollection<EmailItem> _emailItems = new ObservableCollection<EmailItem>();
        private ObservableCollection<IMItem> _imItems = new ObservableCollection<IMItem>();
        /// <summary>
        /// Holds the Skype-protocol subset of _imItems. The two collections are kept in step by the
        /// handlers attached in Init.
        /// </summary>
        private ObservableCollection<IMItem> _SkypeItems = new ObservableCollection<IMItem>();
        private ObservableCollection<ContactGroup> _ownergroups = new ObservableCollection<ContactGroup>();

        public ContactItem()
        {
            Init();
            DisplayUIType = eDisplayUIType.Contacts_type;
        }

        /// <summary>
        /// Builds a list entry. When bIndexItem is true, the entry is a section header whose
        /// IndexTag is the given name, and it gets a zero press duration.
        /// </summary>
        public ContactItem(string name, bool bIndexItem)
        {
            Init();
            this.Name = name;
            this.IsIndexItem = bIndexItem;
            if (bIndexItem)
                this.PressDuration = new Duration(TimeSpan.Zero);
            DisplayUIType = eDisplayUIType.Contacts_type;
        }

        /// <summary>
        /// RefreshAllValues sets DisplayUIType itself, so this constructor does not repeat it.
        /// </summary>
        public ContactItem(DlnaContactRT contactRT)
        {
            Init();
            RefreshAllValues(contactRT);

        }

        /// <summary>
        /// Must run after the IM and Skype collection instances are final, because the handlers
        /// attach to those instances. DeepClone calls it again after it swaps in new collections.
        /// </summary>
        private void Init()
        {
            IMItems.CollectionChanged += IMItems_CollectionChanged;
            SkypeItems.CollectionChanged += SkypeItems_CollectionChanged;
        }

        /// <summary>
        /// Mirrors IMItems changes into SkypeItems. The Contains checks stop endless recursion:
        /// adding to SkypeItems raises SkypeItems_CollectionChanged, which finds the item already
        /// in IMItems and does nothing. Replace and Move actions are not handled.
        /// </summary>
        private void IMItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IMItem item in e.NewItems)
                    {
                        if (item != null && item.ProtocolType == (int)IMItem.PROTOCOL_TYPE.SKYPE && !SkypeItems.Contains(item))
                        {
                            SkypeItems.Add(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IMItem item in e.OldItems)
                    {
                        if (item != null && SkypeItems.Contains(item))
                        {
                            SkypeItems.Remove(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Clearing SkypeItems raises its own Reset. That handler then looks for Skype
                    // entries in IMItems, which is already empty after its Reset.
                    SkypeItems.Clear();
                    break;
            }
        }

        /// <summary>
        /// Mirrors SkypeItems changes back into IMItems. Added items are not checked for protocol,
        /// so anything added to SkypeItems also appears in IMItems.
        /// </summary>
        private void SkypeItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IMItem item in e.NewItems)
                    {
                        if (item != null && !IMItems.Contains(item))
                            IMItems.Add(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IMItem item in e.OldItems)
                    {
                        if (item != null && IMItems.Contains(item))
                            IMItems.Remove(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Iterates over a ToList snapshot because each Remove changes IMItems during
                    // the loop. Each removal also raises a Remove on IMItems, and that finds
                    // nothing left in the cleared SkypeItems.
                    foreach (IMItem item in IMItems.ToList())
                    {
                        if (item != null && item.ProtocolType == (int)IMItem.PROTOCOL_TYPE.SKYPE)
                            IMItems.Remove(item);
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies scalar and name fields by writing the target's backing fields directly, so no
        /// property setters run. IsEmpty, IsIndexItem, IndexTag and IndexLevel are not copied.
        /// </summary>
        public void CloneNormalValues(ref ContactItem contact)
        {
            contact._accountName = _accountName;
            contact._accountType = _accountType;
            contact._photoId = _photoId;
            contact._id = _id;
            contact._name = _name;
            contact._avatar = _avatar;

            contact._key = this._key;

            contact.DisplayUIType = DisplayUIType;
            contact._FamilyName = _FamilyName;
            contact._GivenName = _GivenName;
            contact._MiddleName = _MiddleName;
            contact._FamilyNamePhonetic = _FamilyNamePhonetic;
            contact._GivenNamePhonetic = this._GivenNamePhonetic;
            contact._MiddleNamePhonetic = this._MiddleNamePhonetic;
        }

        /// <summary>
        /// The new item's constructor has already run Init, so adding IM clones also fills its
        /// SkypeItems through the handler. SkypeItems itself is never copied.
        /// </summary>
        public ContactItem Clone()
        {
            ContactItem item = new ContactItem();
            this.CloneNormalValues(ref item);
            foreach (PhoneItem item2 in this.PhoneItems)
            {
                item.PhoneItems.Add(item2.Clone());
            }
            foreach (EmailItem item3 in this.EmailItems)
            {
                item.EmailItems.Add(item3.Clone());
            }
            foreach (IMItem item4 in this.IMItems)
            {
                item.IMItems.Add(item4.Clone());
            }
            foreach (ContactGroup item5 in this.OwnerGroups)
            {
                item.OwnerGroups.Add(item5.Clone());
            }

            return item;
        }

        public ContactItem DeepClone()
        {
            ContactItem item = new ContactItem();
            this.CloneNormalValues(ref item);
            // Each collection is replaced before it is filled, so the copy shares no collection
            // instance with the source.
            item._phoneItems = new ObservableCollection<PhoneItem>();
            foreach (PhoneItem item2 in this.PhoneItems)
            {
                item.PhoneItems.Add(item2.Clone());
            }
            item._emailItems = new ObservableCollection<EmailItem>();
            foreach (EmailItem item3 in this.EmailItems)
            {
                item.EmailItems.Add(item3.Clone());
            }
            item._imItems = new ObservableCollection<IMItem>();
            item._SkypeItems = new ObservableCollection<IMItem>();
            // Reattaches the IM/Skype handlers to the new collections. The constructor attached
            // them to the instances that were just replaced.
            item.Init();
            foreach (IMItem item4 in this.IMItems)
            {
                item.IMItems.Add(item4.Clone());
            }
            item._ownergroups = new ObservableCollection<ContactGroup>();
            foreach (ContactGroup item5 in this.OwnerGroups)
            {
                item.OwnerGroups.Add(item5.Clone());
            }
            return item;
        }

        #region Compare

        /// <summary>
        /// Returns false when either argument is null, even when both are null. Items are compared
        /// by position, so the same phones in a different order count as different. Middle names,
        /// IM protocol type and owner groups are not compared.
        /// </summary>
        public static bool ContactValueEquals(ContactItem item, ContactItem citem)
        {
            if (item == null || citem == null)
            {
                return false;
            }
            if( item.PhoneItems.Count != citem.PhoneItems.Count ||
                item.EmailItems.Count != citem.EmailItems.Count ||
                item.IMItems.Count != citem.IMItems.Count 
                )
            {
                return false;
            }

            // StrNEquals treats null, empty and whitespace-only text as equal, and ignores leading
            // and trailing spaces. For example, " Tanaka" and "Tanaka" match.
            if (StrNEquals(item.Name,citem.Name) ||
                StrNEquals(item.FamilyName,citem.FamilyName) ||
                StrNEquals(item.GivenName,citem.GivenName) ||
                StrNEquals(item.FamilyNamePhonetic,citem.FamilyNamePhonetic) ||
                StrNEquals(item.GivenNamePhonetic,citem.GivenNamePhonetic)
                )
            {
                return false;
            }

            for (int i = 0; i < item.PhoneItems.Count; i++)
            {
                if( StrNEquals(item.PhoneItems[i].Number, citem.PhoneItems[i].Number) ||
                    item.PhoneItems[i].Type != citem.PhoneItems[i].Type )
                {
                    return false;
                }
            }

            for (int i = 0; i < item.EmailItems.Count; i++)
            {
                if (StrNEquals(item.EmailItems[i].Address, citem.EmailItems[i].Address) ||
                    item.EmailItems[i].Type != citem.EmailItems[i].Type)
                {
                    return false;
                }
            }

            for (int i = 0; i < item.IMItems.Count; i++)
            {
                if (StrNEquals(item.IMItems[i].Address, citem.IMItems[i].Address) ||
                    item.IMItems[i].Type != citem.IMItems[i].Type)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Null and empty both become "" before trimming, so StrEquals(null, "   ") is true.
        /// </summary>
        public static bool StrEquals(string str1,string str2)
        {
            if(string.IsNullOrEmpty(str1))
            {
                str1 = "";
            }
            if(string.IsNullOrEmpty(str2))
            {
                str2 = "";
            }
            return str1.Trim() == str2.Trim();
        }

        /// <summary>
        /// Exact negation of StrEquals with the same normalization. The compare code uses it to
        /// stop at the first mismatch.
        /// </summary>
        public static bool StrNEquals(string str1, string str2)
        {
            if (string.IsNullOrEmpty(str1))
            {
                str1 = "";
            }
            if (string.IsNullOrEmpty(str2))
            {
                str2 = "";
            }
            return str1.Trim() != str2.Trim();
        }

        #endregion

        /// <summary>
        /// Overwrites this item from contactRT. Photo id and lookup key are written to their fields
        /// because they have no public setters. Owner groups are left as they are.
        /// </summary>
        public void RefreshAllValues(DlnaContactRT contactRT)
        {
            this.AccountName = contactRT.AccountName;
            this.AccountType = contactRT.AccountType;
            this._photoId = contactRT.PhotoId;
            this.ID = contactRT.Id;
            this.Name = contactRT.DisplayName;
            this.Avatar = contactRT.AvatarUri;
            this._key = contactRT.LookupKey;

            DisplayUIType = eDisplayUIType.Contacts_type;

            // Each list is cleared even when the source list is null or empty, so an empty device
            // list leaves the item with no entries of that kind.
            PhoneItems.Clear();
            if (contactRT.PhoneList != null && contactRT.PhoneList.Count > 0)
            {
                foreach (var phoneData in contactRT.PhoneList)
                {
                    PhoneItem item = new PhoneItem(phoneData);
                    this.PhoneItems.Add(item);
                }
            }

            EmailItems.Clear();
            if (contactRT.EmailList != null && contactRT.EmailList.Count > 0)
            {
                foreach (var emailData in contactRT.EmailList)
                {
                    EmailItem item = new EmailItem(emailData);
                    this.EmailItems.Add(item);
                }
            }

            // Clear raises a Reset, which empties SkypeItems. Each IM item added below goes back
            // into SkypeItems if its protocol is Skype.
            IMItems.Clear();
            if (contactRT.ImList != null && contactRT.ImList.Count > 0)
            {
                foreach (var imData in contactRT.ImList)
                {
                    IMItem item = new IMItem(imData);
                    this.IMItems.Add(item);
                }
            }

            if (contactRT.ContactGroupList != null)
            {
                contactRT.ContactGroupList.Count.ToString();
            }

            // Only the first structured name entry is used. If the list is missing or empty, the
            // previous name parts stay.
            if (contactRT.StructureNameList != null && contactRT.StructureNameList.Count > 0)
            {
                this.GivenName = contactRT.StructureNameList[0].GivenName;
                this.GivenNamePhonetic = contactRT.StructureNameList[0].GivenNamePhonetic;
                this.FamilyName = contactRT.StructureNameList[0].FamilyName;
                this.FamilyNamePhonetic = contactRT.StructureNameList[0].FamilyNamePhonetic;
                this.MiddleName = contactRT.StructureNameList[0].MiddleName;
                this.MiddleNamePhonetic = contactRT.StructureNameList[0].MiddleNamePhonetic;
            }
            if (string.IsNullOrEmpty(_name))//没有已知姓名
            {
                // Writes the field, not Name, so no property-change events are raised for this
                // fallback text.
                _name = ResourceLib.GetString("Unknown");
                this.IsEmpty = true;
            }
        }

        #region binding properties

        public string AccountName
        {
            get { return _accountName; }
            set { SetProperty(ref this._accountName, value); }
        }

        public string AccountType
        {
            get { return _accountType; }
            set { SetProperty(ref this._accountType, value); }
        }

        public long ID
        {
            get { return _id; }
            set { SetProperty(ref this._id, value); }
        }

        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Index rows return their name as IndexTag, so a name change must also announce IndexTag.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref this._name, value);
                OnPropertyChanged("IndexTag");
            }
        }


        public string GivenName
        {
            get { return _GivenName; }
            set { SetProperty(ref this._GivenName, value); }
        }

        public string GivenNamePhonetic
        {
            get { return _GivenNamePhonetic; }
            set { SetProperty(ref this._GivenNamePhonetic, value); }
        }

        public string MiddleName
        {
            get { return _MiddleName; }
            set { SetProperty(ref this._MiddleName, value); }
        }

        public string MiddleNamePhonetic
        {
            get { return _MiddleNamePhonetic; }
            set { SetProperty(ref this._MiddleNamePhonetic, value); }
        }

        public string FamilyName
        {
            get { return _FamilyName; }
            set { SetProperty(ref this._FamilyName, value); }
        }

        public string FamilyNamePhonetic
        {
            get { return _FamilyNamePhonetic; }
            set { SetProperty(ref this._FamilyNamePhonetic, value); }
        }

        public bool IsEmpty
        {
            get { return _IsEmpty; }
            set { SetProperty(ref this._IsEmpty, value); }
        }

        public bool IsIndexItem
        {
            get { return _IsIndexItem; }
            set { SetProperty(ref this._IsIndexItem, value); }
        }

        /// <summary>
        /// The getter depends on IsIndexItem. Changing that flag alone raises no IndexTag
        /// notification.
        /// </summary>
        public string IndexTag
        {
            get
            {
                if (IsIndexItem)
                    return _name;
                return _IndexTag;
            }
            set
            {
                // Small kana are stored in full-size form. For example, setting "ぁ" stores "あ",
                // and any other value, including null, is stored as given.
                if (!string.IsNullOrEmpty(value) && JPSmallNormalLetterMap.Keys.Contains(value))
                {
                    _IndexTag = JPSmallNormalLetterMap[value];
                }
                else
                {
                    _IndexTag = value;
                }

                OnPropertyChanged("IndexTag");
            }
        }

        public int IndexLevel
        {
            get { return _IndexLevel; }
            set { SetProperty(ref this._IndexLevel, value); }
        }

        /// <summary>
        /// Reads the whole file into memory and uploads the bytes for this ID to the selected
        /// device's contact service. It returns true even when the service sends back an empty
        /// string, which leaves Avatar unchanged. Any exception, including a reply that new Uri
        /// cannot parse, gives false.
        /// </summary>
        public async Task<bool> SetAvatarAsync(IStorageFile file)
        {
            try
            {
                IBuffer buffer = await FileIO.ReadBufferAsync(file);
                string avater = await DlnaEngine.SelectedDevice.ContactService.SetContactAvatarData(this.ID, buffer.ToArray());
                if (!string.IsNullOrEmpty(avater))
                {
                    this.Avatar = new Uri(avater);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Uri Avatar
        {
            get { return this._avatar; }
            set
            {
                // Clearing the field first means SetProperty compares the incoming Uri with null,
                // not with the old Uri. An equal Uri assigned again still goes through as a new
                // value.
                this._avatar = null;
                SetProperty(ref this._avatar, value);
            }
        }

        public ObservableCollection<PhoneItem> PhoneItems
        {
            get { return _phoneItems; }
        }

        public ObservableCollection<EmailItem> EmailItems
        {
            get { return _emailItems; }
        }

        public ObservableCollection<IMItem> IMItems
        {
            get { return _imItems; }
        }

        public ObservableCollection<IMItem> SkypeItems
        {
            get { return _SkypeItems; }
        }

        /// <summary>
        /// Counts only Skype-protocol entries, not all IM entries.
        /// </summary>
        public int GetSkypeIMCn()
        {
            return SkypeItems.Count;
        }

        /// <summary>
        /// Returns the address of the earliest Skype entry, or an empty string when there is none.
        /// </summary>
        public string GetFirstSkypeIMAddress()
        {
            if (SkypeItems.Count > 0)
            {
                return SkypeItems.First().Address;
            }

            return string.Empty;
        }

        public ObservableCollection<ContactGroup> OwnerGroups
        {
            get { return _ownergroups; }
        }
        #endregion

        //回写至DLNAENGINE
        public DlnaContactRT ToDlnaContactRT()
        {
            // Builds a new record instead of changing a stored one. Every field comes from the
            // current state of this item.
            DlnaContactRT result = new DlnaContactRT();
            result.AccountName = _accountName;
            result.AccountType = _accountType;
            result.Id = this.ID;
            result.LookupKey = Key;
            result.AvatarUri = Avatar;
            result.PhotoId = _photoId;
            result.DisplayName = Name;

            // The group, phone and email lists are created only when there is at least one item.
            // Otherwise they keep whatever a new DlnaContactRT holds.
            if (OwnerGroups.Count > 0)
            {
                result.ContactGroupList = new List<DlnaContactGroupRT>();
                foreach (ContactGroup group in OwnerGroups)
                {
                    result.ContactGroupList.Add(group.ToDlnaContactGroupRT());
                }
            }

            if (PhoneItems.Count > 0)
            {
                result.PhoneList = new List<DlnaPhoneDataItemRT>();
                foreach (PhoneItem phoneItem in PhoneItems)
                {
                    result.PhoneList.Add(phoneItem.ToDlnaPhoneDataItemRT());
                }
            }

            if (EmailItems.Count > 0)
            {
                result.EmailList = new List<DlnaEmailDataItemRT>();
                foreach (EmailItem emailItem in EmailItems)
                {
                    result.EmailList.Add(emailItem.ToDlnaEmailDataItemRT());
                }
            }
            // Unlike the lists above, the IM list is always created, even when it is empty. Skype
            // entries are already in IMItems, so they are not added a second time.
            result.ImList = new List<DlnaImDataItemRT>();
            foreach (IMItem imItem in IMItems)
            {
                result.ImList.Add(imItem.ToDlnaImDataItemRT());
            }
            // Always sends exactly one structured name entry, matching RefreshAllValues, which
            // reads only the first.
            result.StructureNameList = new List<DlnaStructureNameDataItemRT>
            {
                new DlnaStructureNameDataItemRT()
                {
                    GivenName = this.GivenName,
                    GivenNamePhonetic = this.GivenNamePhonetic,
                    FamilyName = this.FamilyName,
                    FamilyNamePhonetic = this.FamilyNamePhonetic,
                    MiddleName = this.MiddleName,
                    MiddleNamePhonetic = this.MiddleNamePhonetic
                }
            };
            return result;
        }
    }
}
