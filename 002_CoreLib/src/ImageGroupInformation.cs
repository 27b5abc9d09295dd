/*
 * Represents a whole group of images as a single image item. It adds a group name, a count with
 * its display text, a grouped flag, and a DataContainer whose dataList holds the group's members.
 * Count and CountString raise a property change notification only when the new value differs, so
 * bound views are not refreshed needlessly.
 */
#pragma warning disable 1591

using CoreLib.Common;

namespace CoreLib
{
    public class ImageGroupInformation : ImageInformation, IMediaGroupInfo
    {
        public ImageGroupInformation()
        {
        }

        private int _Count;
        private DataContainer _SubDataContainer;
        private string _CountString = string.Empty;

        public string GroupName { get; set; }
        public int Count
        {
            set
            {
                if (_Count != value)
                {
                    _Count = value;
                    OnPropertyChanged("Count");
                }
            }
            get { return _Count; }
        }
        public string CountString
        {
            set
            {
                if (_CountString != value)
                {
                    _CountString = value;
                    OnPropertyChanged("CountString");
                }
            }
            get { return _CountString; }
        }

        public bool Grouped { get; set; }
        public DataContainer SubDataContainer
        {
            // The container is created empty on first read, and again after it is set to null, so
            // this getter never returns null.
            get
            {
                if (_SubDataContainer == null)
                    _SubDataContainer = new DataContainer();
                return _SubDataContainer;
            }
            set
            {
                _SubDataContainer = value;
            }
        }
        public ObservableVector SubDataList
        {
            get
            {
                // The getter above never yields null, so the else branch is not reached through
                // it.
                if (SubDataContainer != null)
                    return SubDataContainer.dataList;
                else
                    return null;
            }
        }
    }
}
