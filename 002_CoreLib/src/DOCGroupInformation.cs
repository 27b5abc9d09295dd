/*
 * Describes one group header for grouped document lists: on top of a document item it carries a
 * name, a count that notifies only when changed, a grouped flag and a sub-container.
 */
namespace CoreLib
{
    public class DOCGroupInformation : DOCInformation, IMediaGroupInfo
    {
        public string GroupName { get; set; }

        public DOCGroupInformation()
        {
        }

        private int _Count;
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

        public bool Grouped { get; set; }

        public DataContainer SubDataContainer { get; set; }
    }
}
