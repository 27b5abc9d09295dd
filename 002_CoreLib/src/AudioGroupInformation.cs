/*
 * Describes one group of audio items for grouped views: a name, a grouped flag, a count with its
 * display text, and a child container whose list is exposed for binding. Count and CountString
 * notify listeners only when their value really changes.
 */
using System;

using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace CoreLib
{
    public class AudioGroupInformation : AudioInformation, IMediaGroupInfo
    {
        public AudioGroupInformation()
        {
        }

        private Int32 _Count;
        private DataContainer _SubDataContainer;
        private String _CountString = string.Empty;

        public Int32 Count
        {
            get { return _Count; }
            set
            {
                if (_Count != value)
                {
                    _Count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }

        public String CountString
        {
            get { return _CountString; }
            set
            {
                if (_CountString != value)
                {
                    _CountString = value;
                    this.OnPropertyChanged("CountString");
                }
            }
        }

        public Boolean Grouped
        {
            get;
            set;
        }

        public string GroupName
        {
            get;
            set;
        }

        /// <summary>
        /// A read creates an empty container when none is held. Even after null is set, the next
        /// read gives a fresh empty container, so callers of the getter never get null.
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
        /// Returns the child container's dataList. Because SubDataContainer is created on demand,
        /// reading this property also creates that container.
        /// </summary>
        public ObservableVector SubDataList
        {
            get
            {
                if (SubDataContainer != null)
                {
                    return SubDataContainer.dataList;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
