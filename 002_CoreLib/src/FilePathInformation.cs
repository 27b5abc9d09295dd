/*
 * Bindable entry for one folder path, with title, index, category, description and content that
 * raise PropertyChanged only when the value differs. When a MediaItem is attached, Title is read
 * from that item's folder name on every get, and the stored title is ignored. Setting MediaItem
 * notifies only MediaItem, so a bound Title doesn't refresh by itself.
 */
using Windows.UI.Xaml;
using System;
using System.ComponentModel;

namespace CoreLib
{
    public class FilePathInformation : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private string _Title = String.Empty;
        /// <summary>
        /// Starts at -1 until an index is assigned.
        /// </summary>
        private int _index = -1;
        private string _Category = String.Empty;
        private string _Description = String.Empty;
        private string _Content = String.Empty;

        MediaItem mediaItem;
        /// <summary>
        /// Title and Description both start as the given text.
        /// </summary>
        public FilePathInformation(string sTitle)
        {
            _Title = sTitle;
            _Description = sTitle;
        }
        public FilePathInformation()
        {

        }
        /// <summary>
        /// Copies only the MediaItem reference, so both objects share it. Title, index and the
        /// other fields keep their defaults, though Title still reads the shared item's folder
        /// name.
        /// </summary>
        public FilePathInformation(FilePathInformation file)
        {
            mediaItem = file.MediaItem;
        }
        /// <summary>
        /// The item must not be null, since its folder name is read at once. That name becomes both
        /// title and description, and Description keeps it if MediaItem later changes.
        /// </summary>
        public FilePathInformation(MediaItem _mediaItem)
        {
            mediaItem = _mediaItem;
            _Title = mediaItem.GetFolderName();
            _Description = _Title;
        }

        public MediaItem MediaItem
        {
            get
            {
                return mediaItem;
            }
            set
            {
                if (mediaItem != value)
                {
                    mediaItem = value;
                    OnPropertyChanged("MediaItem");
                }
            }
        }
        public string Title
        {
            get
            {
                if (mediaItem != null)
                {
                    return mediaItem.GetFolderName();
                }
                else
                {
                    return _Title;
                }
            }
            // While a MediaItem is attached, a set still stores the value and notifies, but the
            // getter keeps returning the folder name.
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                if (_Category != value)
                {
                    _Category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string Content
        {
            get
            {
                return _Content;
            }
            set
            {
                if (_Content != value)
                {
                    _Content = value;
                    OnPropertyChanged("Content");
                }
            }
        }
    }
}
