using CoreLib.Common;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#if MDSContact_Supported
namespace CoreLib
{
    /// <summary>
    /// Model of a Contact Group
    /// </summary>
    public sealed class ContactGroup : BindableBase
    {
        private ObservableCollection<ContactItem> _items = new ObservableCollection<ContactItem>();
        private ObservableCollection<ContactItem> _ItemsWithoutIndex = new ObservableCollection<ContactItem>();
        
        private string _accountType;
        private string _accountName;
        private string _title = string.Empty;
        private string _systemId;
        private int _totalCount;
        private long _id;
        private int _count;

        /// <summary>
        /// Create a new Contact Group  
        /// </summary>
        public ContactGroup()
        {
            _items.CollectionChanged += _items_CollectionChanged;
        }

        /// <summary>
        /// Create a new Contact Group  
        /// </summary>
        public ContactGroup(DlnaContactGroupRT groupRT)
        {
            _accountName = groupRT.AccountName;
            _accountType = groupRT.AccountType;
            _systemId = groupRT.SystemId;
            _id = groupRT.GroupId;
            _title = groupRT.Title;
            _count = groupRT.ContactWithPhoneCount;
            _totalCount = groupRT.ContactCount;
            _items.CollectionChanged += _items_CollectionChanged;
        }

        public ContactGroup Clone()
        {
            return new ContactGroup 
            { 
                _accountName = this._accountName,
                _accountType = this._accountType,
                _systemId = this._systemId,
                _id = this._id,
                _title = this._title,
                _count = this._count,
                _totalCount = this._totalCount,
            };
        }

        public DlnaContactGroupRT ToDlnaContactGroupRT()
        {
            return new DlnaContactGroupRT 
            { 
                AccountName = this._accountName,
                AccountType = this._accountType,
                SystemId = this._systemId,
                GroupId = this._id,
                ContactCount = this._totalCount,
                ContactWithPhoneCount = this._count,
                Title = this._title,
                
            };
        }

        public long ID
        {
            get
            {
                return _id;
            }
        }

        public string AccountName
        {
            get { return _accountName; }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        
        public int Count
        {
            get { return _count; }
            set { SetProperty(ref _count, value); }
        }

        public void AddContact(ContactItem contact)
        {
            Utils.AddContactToListWithIndex(Items, contact);
            if(contact.IsIndexItem)
                return;
            ItemsWithoutIndex.Add(contact);
        }

        public void RemoveContact(ContactItem contact)
        {
            Utils.RemoveContactFromListWithIndex(Items, contact);
            if (ItemsWithoutIndex.Contains(contact))
                ItemsWithoutIndex.Remove(contact);
        }

        /// <summary>
        /// Contains the contacts
        /// </summary>
        public ObservableCollection<ContactItem> Items
        {
            get { return _items; }
            set
            {
                _items.CollectionChanged -= _items_CollectionChanged;
                SetProperty(ref _items, value);
                _items.CollectionChanged += _items_CollectionChanged;
            }
        }

        public ObservableCollection<ContactItem> ItemsWithoutIndex
        {
            get { return _ItemsWithoutIndex; }
            set { SetProperty(ref _ItemsWithoutIndex, value); }
        }

        public int ItemsCount
        {
            get
            {
                return Items.Count(contact => !contact.IsIndexItem);
            }
        }

        void _items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("ItemsCount");
        }

        private static Dictionary<string, ContactItem> _ContactIndexGroupMap = new Dictionary<string, ContactItem>();
        public static Dictionary<string, ContactItem> ContactIndexGroupMap
        {
            get
            {
                if (_ContactIndexGroupMap.Count == 0)
                {
                    _ContactIndexGroupMap.Add("*", new ContactItem("*",true));
                    for (char c = 'A'; c <= 'Z'; c++)
                        _ContactIndexGroupMap.Add(c.ToString(), new ContactItem(c.ToString(),true));
                    _ContactIndexGroupMap.Add("#", new ContactItem("#",true));
                }

                return _ContactIndexGroupMap;
            }
        }

    }
}

#endif
