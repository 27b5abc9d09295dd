/*
 * Keeps an observable list of DeviceInformation items that views can bind through ItemList. Add
 * appends an item to the list, and Remove deletes an item by its DevName.
 */
using System;
using System.Collections.ObjectModel;

namespace CoreLib
{
    class DeviceCollection
    {
        private ObservableCollection<DeviceInformation> item_list = new ObservableCollection<DeviceInformation>();
        public ObservableCollection<DeviceInformation> ItemList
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

        public void Add(DeviceInformation item)
        {
            item_list.Add(item);
        }
        /// <summary>
        /// Removes only the first item whose DevName compares equal under culture-sensitive string
        /// comparison. If no name matches, the list is left unchanged. Returning right after
        /// RemoveAt stops the loop before the shifted indexes are read, so any later duplicates
        /// stay in the list.
        /// </summary>
        public void Remove(string stritem)
        {
            for (var i = 0; i < item_list.Count; i++)
            {
                if (item_list[i].DevName.CompareTo((string)stritem) == 0)
                {
                    item_list.RemoveAt(i);

                    return;
                }
            }
        }
    }
}
