using AppResouceLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;





namespace CoreLib
{
    /// <summary>
    /// Encapsulates Video data used in Semantic Zoom
    /// </summary>
    public class SemanticZoomVideoData
    {
        private MediaItemCollection _Collection = new MediaItemCollection();
        private List<GroupInfoList<MediaItemCollection>> groups = new List<GroupInfoList<MediaItemCollection>>();
        private ObservableVector semanticGroups = new ObservableVector();
        private bool hasFolderType = false;
        /// <summary>
        /// Ctor
        /// </summary>
        public SemanticZoomVideoData()
        {
        }

        /// <summary>
        /// Stores mediaItems in a collection
        /// </summary>
        public MediaItemCollection Collection
        {
            get
            {
                return _Collection;
            }
        }

        /// <summary>
        /// Stores each groups and its corresponding count
        /// For Eg.: 
        /// A (aggregate of all videos starting with A), 100
        /// B (aggregate of all videos starting with B), 300
        /// C, 400
        /// </summary>
        public ObservableVector SemanticGroups
        {
            get
            {
                return semanticGroups;
            }
        }

        public bool HasFolderType
        {
            get
            {
                return hasFolderType;
            }
            set
            {
                hasFolderType = value;
            }
        }
        /// <summary>
        /// Clears all pre-loaded content, and sets to an initial state.
        /// </summary>
        public void Reset()
        {
            // Clears the folder flag too, so the "All" entry is not added again until
            // HasFolderType is set.
            hasFolderType = false;
            // Clear Media Items
            Collection.Clear();

            
            RemoveAllItems();
        }

        /// <summary>
        /// Removes all items under SemanticGroups
        /// </summary>
        private void RemoveAllItems()
        {
            SemanticGroups.Clear();
        }

      
        /// <summary>
        /// Return a container storing 
        /// alphabet and corresponding mediaItems.
        /// each mediaItme is a group,include - all folder,mediaitem list.
        /// </summary>
        /// <returns></returns>
        internal List<GroupInfoList<MediaItemCollection>> GetGroupsByLetter()
        {
            // The returned list is this same field instance, cleared and refilled on each call;
            // callers holding it see it change.
            groups.Clear();
            // Reset Previously stored groups
            RemoveAllItems();
            
            // The "All" folder entry goes first in SemanticGroups and has no matching entry in the
            // returned groups, so the two lists are offset by one.
            if(HasFolderType)
            {
                SemanticGroupInformation allFolderItem = new SemanticGroupInformation();
                allFolderItem.IsSemanticFolderItem = true;
                allFolderItem.IsFolder = true;
                allFolderItem.Name = ResourceLib.GetString("AllPage");
                SemanticGroups.Add(allFolderItem);//add first item
            }

            // Groups by the first character of Name in upper case, with items sorted by name. An
            // empty Name throws, and items that are not VideoInformation cause a
            // NullReferenceException.
            IEnumerable<IGrouping<string, object>> letters = from item in Collection
                                                             orderby (item as VideoInformation).Name
                                                             group item by (Convert.ToString((item as VideoInformation).Name[0]).ToUpperInvariant())
                                                                 into g
                                                             select g;
            var groups_1 = from g in letters select new { GroupName = g.Key, Items = g };
            
            
            foreach (var g in groups_1)
            {
                GroupInfoList<MediaItemCollection> group = new GroupInfoList<MediaItemCollection>();
                group.Key = g.GroupName;
                // The letter also fills the date field, since the group type uses it as its key
                // text.
                group.DateYYMMDD = g.GroupName;
                foreach (var item in g.Items)
                {
                    group.Add(item);
                }
                groups.Add(group);

                SemanticGroupInformation groupInfo = new SemanticGroupInformation();
                // Count() enumerates the group again; the count matches the items added just
                // above.
                groupInfo.Count = g.Items.Count() ;
                groupInfo.Name = Convert.ToString(g.GroupName);
                groupInfo.Grouped = true;
                groupInfo.CountString = groupInfo.Count.ToString();

                SemanticGroups.Add(groupInfo);
            }
            
            return groups;
        }

    }
}
