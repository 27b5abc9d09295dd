/*
 * Holds a flat collection of audio items and groups it for a semantic zoom view. GetGroupsByLetter
 * sorts the items by name and splits them by their upper-cased first letter. It fills both a list
 * of item groups and SemanticGroups with one header per letter, led by a Folder header when
 * HasFolderType is set. GetCollectionsByLetter instead yields one group object per distinct name.
 * Reset empties the collection and the headers and clears the folder flag.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.Networking.Sockets;
using Windows.Security.Credentials;

namespace CoreLib
{
    public class SemanticZoomAudioData
    {
        MediaItemCollection _Collection = new MediaItemCollection();
        /// <summary>
        /// Reused on every GetGroupsByLetter call, which returns this same list. A list a caller
        /// kept is therefore cleared and refilled by the next call.
        /// </summary>
        List<GroupInfoList<MediaItemCollection>> groups = new List<GroupInfoList<MediaItemCollection>>();
        ObservableVector semanticGroups = new ObservableVector();
        private bool hasFolderType = false;

        public SemanticZoomAudioData()
        {
        }

        public MediaItemCollection Collection
        {
            get { return _Collection; }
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

        /// <summary>
        /// The groups list is not cleared here; GetGroupsByLetter clears it on its next run.
        /// </summary>
        public void Reset()
        {
            hasFolderType = false;
            _Collection.Clear();
            semanticGroups.Clear();
        }

        /// <summary>
        /// Every item must be an AudioInformation with a non-empty Name, because its first
        /// character is read. Grouping keeps the order of the sorted sequence, so groups come out A
        /// to Z when ascending and Z to A otherwise, and each group's items stay in sort order.
        /// Example, ascending: beta, Alpha, apple give group "A" with Alpha and apple, then group
        /// "B" with beta, with headers "A" (2) and "B" (1).
        /// </summary>
        internal List<GroupInfoList<MediaItemCollection>> GetGroupsByLetter(eumSort esrt ,ObservableVector collect)
        {
            groups.Clear();
            SemanticGroups.Clear();
            
            // The two branches differ only in sort direction.
            if (esrt == eumSort.asc)
            {
                if (HasFolderType)
                {
                    SemanticGroupInformation semanticGroupFolderInfo = new SemanticGroupInformation();
                    semanticGroupFolderInfo.IsSemanticFolderItem = true;
                    semanticGroupFolderInfo.Name = "Folder";
                    SemanticGroups.Add(semanticGroupFolderInfo);
                }

                foreach (var c in from item in Collection
                                  orderby (item as AudioInformation).Name
                                  group item by Convert.ToString((item as AudioInformation).Name[0]).ToUpperInvariant() into g
                                  select new { GroupName = g.Key, Items = g })
                {
                    GroupInfoList<MediaItemCollection> info = new GroupInfoList<MediaItemCollection>();
                    info.Key = c.GroupName;
                    info.DateYYMMDD = c.GroupName;

                    foreach (var item in c.Items)
                    {
                        info.Add(item);
                        // When collect is given it is appended to, not cleared, and it receives
                        // the items in group order.
                        if (collect != null)
                        {
                            collect.Add(item);
                        }
                    }
                    groups.Add(info);

                    SemanticGroupInformation semanticGroupInfo = new SemanticGroupInformation();
                    semanticGroupInfo.Count = c.Items.Count();
                    semanticGroupInfo.Name = Convert.ToString(c.GroupName);
                    semanticGroupInfo.Grouped = true;
                    // The header carries the item count both as a number and as its text, for
                    // example 12 and "12".
                    semanticGroupInfo.CountString = semanticGroupInfo.Count.ToString();
                    SemanticGroups.Add(semanticGroupInfo);
                }
            }
            else
            {
                if (HasFolderType)
                {
                    SemanticGroupInformation semanticGroupFolderInfo = new SemanticGroupInformation();
                    semanticGroupFolderInfo.IsSemanticFolderItem = true;
                    semanticGroupFolderInfo.Name = "Folder";
                    SemanticGroups.Add(semanticGroupFolderInfo);
                }

                foreach (var c in from item in Collection
                                  orderby (item as AudioInformation).Name descending
                                  group item by Convert.ToString((item as AudioInformation).Name[0]).ToUpperInvariant() into g
                                  select new { GroupName = g.Key, Items = g })
                {
                    GroupInfoList<MediaItemCollection> info = new GroupInfoList<MediaItemCollection>();
                    info.Key = c.GroupName;
                    info.DateYYMMDD = c.GroupName;

                    foreach (var item in c.Items)
                    {
                        info.Add(item);
                        if (collect != null)
                        {
                            collect.Add(item);
                        }
                    }
                    groups.Add(info);

                    SemanticGroupInformation semanticGroupInfo = new SemanticGroupInformation();
                    semanticGroupInfo.Count = c.Items.Count();
                    semanticGroupInfo.Name = Convert.ToString(c.GroupName);
                    semanticGroupInfo.Grouped = true;
                    semanticGroupInfo.CountString = semanticGroupInfo.Count.ToString();
                    SemanticGroups.Add(semanticGroupInfo);
                }
            }

            return groups;
        }

        /// <summary>
        /// Groups by the whole upper-cased name, so each distinct name, ignoring case, yields one
        /// new AudioGroupInformation named by that key, without the grouped items attached. Items
        /// must be AudioGroupInformation with a non-null Name. Neither SemanticGroups nor the
        /// groups list is touched. Example, ascending: Rock, jazz, rock give JAZZ, then ROCK.
        /// </summary>
        internal List<AudioGroupInformation> GetCollectionsByLetter(eumSort esrt)
        {
            List<AudioGroupInformation> results = new List<AudioGroupInformation>();

            if (esrt == eumSort.asc)
            {
                foreach (var c in from item in Collection
                                  orderby (item as AudioGroupInformation).Name
                                  group item by (item as AudioGroupInformation).Name.ToUpperInvariant() into g
                                  select new { GroupName = g.Key, Items = g })
                {
                    AudioGroupInformation audioGroupInfo = new AudioGroupInformation();
                    audioGroupInfo.Name = c.GroupName;
                    results.Add(audioGroupInfo);
                }
            }
            else
            {
                foreach (var c in from item in Collection
                                  orderby (item as AudioGroupInformation).Name descending
                                  group item by (item as AudioGroupInformation).Name.ToUpperInvariant() into g
                                  select new { GroupName = g.Key, Items = g })
                {
                    AudioGroupInformation audioGroupInfo = new AudioGroupInformation();
                    audioGroupInfo.Name = c.GroupName;
                    results.Add(audioGroupInfo);
                }
            }

            return results;
        }
    }
}
