/*
 * Turns the flat Collection of document items into date groups for a grouped view. Each build
 * method empties and refills two outputs. One is the groups list it returns, which holds the items
 * for each date key. The other is FirstGroups, which holds one header item per group with its date
 * key, image and count text. GetPhotoCollection then finds a group of the latest build by its key.
 * Both builds reuse the same groups list instance, so a list returned by an earlier call is
 * emptied and refilled by the next one.
 */
namespace CoreLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DOCStoreData
    {
        /// <summary>
        /// Define a data instance to store all information.
        /// </summary>
        private MediaItemCollection _Collection = new MediaItemCollection();

        /// <summary>
        /// Shared by both builds and by GetPhotoCollection; it only ever holds the latest grouping.
        /// </summary>
        List<GroupInfoList<MediaItemCollection>> groups = new List<GroupInfoList<MediaItemCollection>>();

        ObservableVector firstGroups = new ObservableVector();

        public DOCStoreData()
        {
        }

        public ObservableVector FirstGroups
        {
            get
            {
                return firstGroups;
            }
        }

        public MediaItemCollection Collection
        {
            get
            {
                return _Collection;
            }
        }

        private void RemoveAllItems()
        {
            FirstGroups.Clear();
        }

        /// <summary>
        /// Groups by the zero-padded date key in text order, which is date order. Every item must be a DOCInformation, or
        /// the cast throws. The header takes the image of the first item that has one.
        /// </summary>
        internal List<GroupInfoList<MediaItemCollection>> GetGroupsByCategory()
        {
            // Clearing both outputs first keeps repeated builds from piling up groups.
            groups.Clear();
            RemoveAllItems();

            var query = from item in Collection
                        orderby ((DOCInformation)item).DateYYMMDD
                        group item by ((DOCInformation)item).DateYYMMDD into g
                        select new { GroupName = g.Key, Items = g };

            foreach (var g in query)
            {
                DOCGroupInformation info = new DOCGroupInformation(); //new order information
                GroupInfoList<MediaItemCollection> group = new GroupInfoList<MediaItemCollection>();
                group.Key = g.GroupName;
                group.DateYYMMDD = g.GroupName;
                foreach (var item in g.Items)
                {
                    if (info.Image == null)
                    {
                        info.Image = ((DOCInformation)item).Image;
                    }
                    group.Add(item as MediaCommonInformation);
                }
                groups.Add(group);
                info.DateYYMMDD = g.GroupName;
                // Here Count and other group settings come from Media2UI.SetGroupProperty, while
                // GetGroupsByLetter sets Count and Grouped itself. CountString below is the text
                // of whatever Count this call leaves.
                Media2UI.SetGroupProperty(ref info, g.Items.Count());
                if (Collection.Count() <= 0)
                {
                    info.Image = Constant.FolderImg;
                }
                info.CountString = info.Count.ToString();
                FirstGroups.Add(info);
            }
            return groups; //This is the return value.
        }

        /// <summary>
        /// Groups by the same date key as GetGroupsByCategory but sorts by Path first. GroupBy
        /// keeps first-appearance order, so groups follow the path of their first item and items
        /// inside a group stay in path order. Example: if a.doc has a later date than b.doc,
        /// a.doc's date group still comes first.
        /// </summary>
        internal List<GroupInfoList<MediaItemCollection>> GetGroupsByLetter()
        {
            groups.Clear();
            RemoveAllItems();

            var query = from item in Collection
                        orderby ((DOCInformation)item).Path
                        group item by ((DOCInformation)item).DateYYMMDD into g
                        select new { GroupName = g.Key, Items = g };

            foreach (var g in query)
            {
                DOCGroupInformation info = new DOCGroupInformation();
                GroupInfoList<MediaItemCollection> group = new GroupInfoList<MediaItemCollection>();
                group.Key = g.GroupName;
                group.DateYYMMDD = g.GroupName;
                foreach (var item in g.Items)
                {
                    if (info.Image == null)
                    {
                        info.Image = ((DOCInformation)item).Image;
                    }
                    group.Add(item as MediaCommonInformation);
                }
                groups.Add(group);
                info.DateYYMMDD = g.GroupName;
                info.Count = g.Items.Count<object>();
                info.Grouped = true;

                if (Collection.Count() <= 0)
                {
                    info.Image = Constant.FolderImg;
                }
                info.CountString = info.Count.ToString();
                FirstGroups.Add(info);
            }
            return groups; //This is the return value.
        }

        /// <summary>
        /// Linear search of the latest build's groups by exact, case-sensitive key; returns null
        /// when no group matches or no build has run yet.
        /// </summary>
        public GroupInfoList<MediaItemCollection> GetPhotoCollection(string sDate)
        {
            foreach (GroupInfoList<MediaItemCollection> g in groups)
            {
                if (g.DateYYMMDD.Equals(sDate))
                {
                    return g;
                }
            }

            return null;
        }
    }
}
