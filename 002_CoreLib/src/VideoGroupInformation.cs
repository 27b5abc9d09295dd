using System;




namespace CoreLib
{
    /// <summary>
    /// Represents a group of video items.
    /// Also Serves as an interface between UI (gridview/listview) and the actual data.
    /// </summary>
    public class VideoGroupInformation : VideoInformation, IMediaGroupInfo
    {
        private string _CountString = string.Empty;
        private int _Count;
        /// <summary>
        /// Ctor - to initialize 
        /// </summary>
        public VideoGroupInformation()
        {
            
        }
        /// <summary>
        /// Number of MediaItems present in a media group
        /// For Eg:- Total Number of MediaItems for a given YYYY-MM-DD folder
        /// </summary>
        public int Count
        {
            get
            {
                return _Count;
            }
            set
            {
                if (_Count != value)
                {
                    _Count = value;
                    OnPropertyChanged("Count");
                }

            }
        }

        /// <summary>
        /// String version of the Count, will be used for Semantic Zoom Groups
        /// </summary>
        public string CountString
        {
            get
            {
                return _CountString;
            }
            set
            {
                if (_CountString != value)
                {
                    _CountString = value;
                    OnPropertyChanged("CountString");
                }
            }
        }

        /// <summary>
        /// Defines whether this object is a group or regular MediaItem
        /// </summary>
        public bool Grouped { get; set; }

        /// <summary>
        /// YYYY-MM-DD, for a group this will be a name
        /// </summary>
        public string GroupName { get; set; }



        /// <summary>
        /// Created on first read, so SubDataContainer never returns null unless null is set
        /// directly.
        /// </summary>
        private DataContainer _SubDataContainer;
        /// <summary>
        /// Will return an instance of available subdata container.
        /// Create a new instance if not already defined.
        /// </summary>
        public DataContainer SubDataContainer
        {
            get
            {
                if (_SubDataContainer == null)
                {
                    _SubDataContainer = new DataContainer();
                }
                return _SubDataContainer;
            }
            set
            {
                _SubDataContainer = value;
            }
        }

        /// <summary>
        /// Returns the contents of this group (in case this object is actually a group)
        /// </summary>
        public ObservableVector SubDataList
        {
            get
            {
                // With the lazy getter this check only fails after an explicit set to null.
                if (SubDataContainer != null)
                    return SubDataContainer.dataList;
                return null;
            }
        }
    }
}
