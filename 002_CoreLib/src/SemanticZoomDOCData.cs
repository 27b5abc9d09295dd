/*
 * Builds first-letter groups of document items for a semantic zoom view. GetGroupsByLetter empties
 * and refills the returned groups list and SemanticGroups, the header items with count text. It
 * puts a single folder header first when HasFolderType is set. Reset clears the flag, Collection
 * and the headers; the groups list is only cleared by the next build.
 */
namespace CoreLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SemanticZoomDOCData
    {
        private bool hasFolderType = false;
        /// <summary>
        /// Define a data instance to store all information.
        /// </summary>
        private MediaItemCollection _Collection = new MediaItemCollection();

        List<GroupInfoList<MediaItemCollection>> groups = new List<GroupInfoList<MediaItemCollection>>();

        ObservableVector semanticGroups = new ObservableVector();

        public SemanticZoomDOCData()
        {
        }

        public MediaItemCollection Collection
        {
            get
            {
                return _Collection;
            }
        }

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

        public void Reset()
        {
            hasFolderType = false;
            _Collection.Clear();
            RemoveAllItems();
        }

        private void RemoveAllItems()
        {
            SemanticGroups.Clear();
        }

        internal List<GroupInfoList<MediaItemCollection>> GetGroupsByLetter()
        {
            groups.Clear();
            RemoveAllItems();

            // The folder header has no count and no matching group in the returned list, so
            // SemanticGroups then has one more entry than groups.
            if (HasFolderType)
            {
                SemanticGroupInformation folder_info = new SemanticGroupInformation();

                folder_info.IsSemanticFolderItem = true;
                folder_info.Name = "Folder";

                SemanticGroups.Add(folder_info);
            }

            // Items are sorted by Name and keyed by its first character, upper-cased with the
            // invariant culture. So apple and Avocado share group A, and a name starting with 7
            // gets group 7. Every item must be a DOCInformation with a non-empty Name, or the cast
            // or the first-character read throws.
            var query = from item in Collection
                        orderby ((DOCInformation)item).Name
                        group item by Convert.ToString(((DOCInformation)item).Name[0]).ToUpperInvariant() into g
                        select new { GroupName = g.Key, Items = g };

            foreach (var g in query)
            {
                GroupInfoList<MediaItemCollection> group = new GroupInfoList<MediaItemCollection>();
                group.Key = g.GroupName;
                group.DateYYMMDD = g.GroupName;
                foreach (var item in g.Items)
                {
                    group.Add(item as MediaCommonInformation);
                }
                groups.Add(group);

                SemanticGroupInformation info = new SemanticGroupInformation();
                info.Count = g.Items.Count<object>();
                info.Name = Convert.ToString(g.GroupName);
                info.Grouped = true;
                info.CountString = info.Count.ToString();
                SemanticGroups.Add(info);
            }
            return groups; //This is the return value.
        }
    }
}
