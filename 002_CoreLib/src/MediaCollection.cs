/*
 * Keeps an observable list of MediaInformation items that views can bind through ItemList. Add
 * appends an item to the list, and Remove deletes an item by its Name.
 */
using System;
using System.Collections.ObjectModel;
using CoreLib.Common;

namespace CoreLib
{
    class MediaCollection
    {
        private ObservableCollection<MediaInformation> item_list = new ObservableCollection<MediaInformation>();
        public ObservableCollection<MediaInformation> ItemList
        {
            get
            {
                return item_list;
            }
        }
        public int ItemCount
        {
            get
            {
                return item_list.Count;
            }
        }

        private int _current_item;
        public int current_item 
        { 
            get
            {
                return _current_item;
            }
        }

        public void Add(MediaInformation item)
        {
            item_list.Add(item);
        }
        /// <summary>
        /// Removes only the first item whose Name compares equal under culture-sensitive string
        /// comparison. If no name matches, nothing changes. Returning after RemoveAt stops the loop
        /// before the shifted indexes are read, so any later duplicates remain.
        /// </summary>
        public void Remove(string stritem)
        {
            for (var i = 0; i < item_list.Count; i++)
            {
                if (item_list[i].Name.CompareTo((string)stritem) == 0)
                {
                    item_list.RemoveAt(i);

                    return;
                }
            }
        }
    }
}
