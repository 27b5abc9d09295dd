/*
 * Wraps an ObservableCollection of untyped items behind an indexer, Add, Clear and enumeration.
 * The inner collection is private, so callers cannot subscribe to its change events through this
 * type.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Popups;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;

namespace CoreLib
{

    public class MediaItemCollection : IEnumerable<object>
    {
        private ObservableCollection<object> itemCollection = new ObservableCollection<object>();

        public object this[int index]
        {
            get
            {

                return itemCollection[index];
            }
            set
            {
                itemCollection[index] = value;
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns the inner collection's enumerator, so changing the collection during a foreach
        /// throws as it does for any ObservableCollection.
        /// </summary>
        public System.Collections.Generic.IEnumerator<object> GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerable<object>)itemCollection).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public ObservableVector GetDataVector()
        {
            ObservableVector result = null;

            return result;
        }
        #endregion

        public void Add(object item)
        {
            itemCollection.Add(item);
        }
        /// <summary>
        /// Nulls every slot before clearing, which raises one Replace notification per index and
        /// then one Reset. With three items that is three Replace events followed by the Reset.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < itemCollection.Count; i++)
                itemCollection[i] = null;

            itemCollection.Clear();

        }
    }
}
