/*
 * Copies the elements of a given collection into a list of objects, in enumeration order, when
 * constructed, and offers index lookup through a method as well as the indexer.
 */
using System;
using System.Collections.Generic;

namespace OpenSource.UPnP
{
    public class ReadOnlyObjectCollection : List<object>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReadOnlyObjectCollection(ICollection<object> items)
        {
            // A null or empty source gives an empty list instead of an exception.
            if (items != null && items.Count > 0)
            {
                foreach (object k in items)
                {
                    Add(k);
                }
            }
        }

        /// <summary>
        /// Gets the item at the index
        /// </summary>
        public object Item(int Index)
        {
            // An index below zero or at or beyond Count throws ArgumentOutOfRangeException from
            // the list indexer.
            return this[Index];
        }
    }
}
