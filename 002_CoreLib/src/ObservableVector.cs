using System;
using System.Collections;
using System.Collections.Generic;
using Windows.Foundation.Collections;

namespace CoreLib
{
    /// <summary>
    /// The list behind every library view and queue: an IObservableVector of objects that reports each
    /// change with its index, remembers the sort last applied to it (CurSortType, set by SortTools.SortEx)
    /// and the sort its loader asks for (curDefaultSortType), and inserts new items in that order.
    /// </summary>
    public class ObservableVector : IObservableVector<object>
    {
        /// <summary>
        /// Every change goes through Insert, RemoveAt, Clear or the indexer, so each one raises
        /// VectorChanged.
        /// </summary>
        private readonly List<object> items = new List<object>();

        public event VectorChangedEventHandler<object> VectorChanged;

        /// <summary>Raised whenever Count changes.</summary>
        public event EventHandler<CountEventArgs> CountChanged;

        public eSortType CurSortType { get; set; } = eSortType.NO_SORT;

        public eSortType curDefaultSortType { get; set; } = eSortType.NO_SORT;

        public int Count => items.Count;

        public bool IsReadOnly => false;

        public object this[int index]
        {
            get { return items[index]; }
            // Replacing an item keeps Count, so only VectorChanged is raised.
            set { items[index] = value; OnChanged(CollectionChange.ItemChanged, (uint)index, false); }
        }

        public void Add(object item) => Insert(items.Count, item);

        public void Insert(int index, object item)
        {
            items.Insert(index, item);
            OnChanged(CollectionChange.ItemInserted, (uint)index, true);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            OnChanged(CollectionChange.ItemRemoved, (uint)index, true);
        }

        public bool Remove(object item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            bool hadItems = items.Count > 0;
            items.Clear();
            // Reset is raised even on an empty list, but CountChanged only when items were
            // dropped.
            OnChanged(CollectionChange.Reset, 0, hadItems);
        }

        /// <summary>
        /// An index above int.MaxValue turns negative in the cast and makes the list throw.
        /// </summary>
        public void SetAt(uint index, object item) => this[(int)index] = item;

        public void InsertAt(uint index, object item) => Insert((int)index, item);

        public void RemoveAt(uint index) => RemoveAt((int)index);

        /// <summary>
        /// The list must not be empty: index -1 throws.
        /// </summary>
        public void RemoveAtEnd() => RemoveAt(items.Count - 1);

        /// <summary>
        /// Inserts the item after the last one that does not sort after it, by the sort in force
        /// (CurSortType, else curDefaultSortType); with no sort it is appended.
        /// </summary>
        public void AddInSortOrder(object item)
        {
            eSortType sortType = CurSortType != eSortType.NO_SORT ? CurSortType : curDefaultSortType;
            int index = items.Count;
            if (sortType != eSortType.NO_SORT)
            {
                // The scan runs from the end and stops at the first item that is not greater, so
                // equal items keep their insertion order. For example, with names a, c, c,
                // inserting b stops at a and lands at index 1. Adding items that already come in
                // order costs one comparison each.
                while (index > 0 && Compare(items[index - 1], item, sortType) > 0)
                    index--;
            }
            Insert(index, item);
        }

        private static int Compare(object left, object right, eSortType sortType)
        {
            MediaCommonInformation x = left as MediaCommonInformation, y = right as MediaCommonInformation;
            // Items that are not MediaCommonInformation count as equal, which stops the scan and
            // puts the new item right after them.
            if (x == null || y == null)
                return 0;
            switch (sortType)
            {
                case eSortType.SORT_NAME_ASC: return new SortStrComparer().Compare(x.Name, y.Name);
                case eSortType.SORT_NAME_DESC: return new SortStrComparer().Compare(y.Name, x.Name);
                case eSortType.SORT_TITLE_ASC: return new SortStrComparer().Compare(x.Title, y.Title);
                case eSortType.SORT_TITLE_DESC: return new SortStrComparer().Compare(y.Title, x.Title);
                case eSortType.SORT_DATE_ASC: return x.DateModified.CompareTo(y.DateModified);
                case eSortType.SORT_DATE_DESC: return y.DateModified.CompareTo(x.DateModified);
                // Items that are not AudioInformation count as track 0.
                case eSortType.SORT_TRACKNUMBER: return ((x as AudioInformation)?.TrackNumber ?? 0).CompareTo((y as AudioInformation)?.TrackNumber ?? 0);
                default: return 0;
            }
        }

        public int IndexOf(object item) => items.IndexOf(item);

        public bool Contains(object item) => items.Contains(item);

        public void CopyTo(object[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public IEnumerator<object> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        private void OnChanged(CollectionChange change, uint index, bool countChanged)
        {
            // VectorChanged comes first, so a CountChanged handler sees the list already notified.
            VectorChanged?.Invoke(this, new VectorChangedEventArgs(change, index));
            if (countChanged)
                CountChanged?.Invoke(this, new CountEventArgs(items.Count));
        }

        private class VectorChangedEventArgs : IVectorChangedEventArgs
        {
            public VectorChangedEventArgs(CollectionChange change, uint index)
            {
                CollectionChange = change;
                Index = index;
            }

            public CollectionChange CollectionChange { get; }

            public uint Index { get; }
        }
    }

    public class CountEventArgs : EventArgs
    {
        public CountEventArgs(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }
}
