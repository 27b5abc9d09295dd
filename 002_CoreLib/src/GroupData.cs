/*
 * Builds grouped views of media lists: photo and video items are grouped by date, and audio items
 * by album, by artist, or by album within one artist. The single-item helpers find an existing
 * group in a container or create one, then append one item to it. The bulk Groups* methods sort
 * and group a whole container with LINQ, fill a new group object for each key, and pass it to
 * SetGroupProperty, which sets its count and name and appends it to the target container.
 * GroupsByArtist reuses GroupsByAlbum to nest album groups inside each artist group.
 */
using AppResouceLibrary;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CoreLib.Common;
using Windows.Storage;

namespace CoreLib
{
    public class GroupData
    {

        /// <summary>
        /// Finds the group whose Name equals the item's DateYYMMDD by a linear scan, creating and
        /// registering a new group if none matches. Every entry in the container must be an
        /// ImageGroupInformation, or the foreach cast throws. Returns null only when registering a
        /// new group fails.
        /// </summary>
        static public ImageGroupInformation SetDateGroupItem(string dateName, DataContainer groupDataContainer, MediaCommonInformation subItem)
        {

            ImageGroupInformation imageGroup = null;
            foreach (ImageGroupInformation item in groupDataContainer.dataList)
            {
                if (subItem.DateYYMMDD == item.Name)
                {
                    imageGroup = item;
                    break;
                }
            }

            // A new group is added to the container before it is filled, so it is already listed
            // when its fields are set below.
            if (imageGroup == null)
            {
                imageGroup = new ImageGroupInformation();
                imageGroup.SubDataContainer = new DataContainer();
                if (!groupDataContainer.AddItemtoList(-1, imageGroup)) return null;
            }

            // The group keeps the first non-null image it receives, so later items never replace
            // its cover.
            if (imageGroup.Image == null)
            {
                imageGroup.Image = subItem.Image;
            }

            imageGroup.DateYYMMDD = subItem.DateYYMMDD;
            imageGroup.Name = subItem.DateYYMMDD;
            // The item is appended straight to dataList rather than through AddItemtoList, so this
            // step has no failure path.
            imageGroup.SubDataContainer.dataList.Add(subItem);

            // The count passed here is taken after the append, so a new group reports 1 for its
            // first item.
            Media2UI.SetGroupProperty<ImageGroupInformation>(ref imageGroup, imageGroup.SubDataContainer.dataList.Count);

            return imageGroup;

        }

        static public async void GroupsByDate<T, T2>(
            DataContainer allDataContainer,
            DataContainer groupDataContainer
            ) where T : MediaCommonInformation where T2 : MediaCommonInformation, IMediaGroupInfo, new()
        {
            int getEnterID = -1;

            // Ordering before grouping puts the groups in ascending date order, because GroupBy
            // yields groups in the order their keys first appear.
            var dateGroupedItems = from s in allDataContainer.dataList
                                   orderby ((T)s).DateYYMMDD
                                   group s by ((T)s).DateYYMMDD into g
                                   select new { GroupName = g.Key, Items = g };


            foreach (var group in dateGroupedItems)
            {
                // One T2 is built per distinct date, and its sub-container holds that date's items
                // in sorted order.
                T2 imageGroup = new T2();
                imageGroup.SubDataContainer = new DataContainer();

                foreach (var item in group.Items)
                {
                    if (imageGroup.Image == null)
                    {
                        imageGroup.Image = ((T)item).Image;
                    }
                    // The -1 id is passed unchanged to every AddItemtoList call in this class, and
                    // the result of this call is not checked.
                    imageGroup.SubDataContainer.AddItemtoList(getEnterID, item);
                }

                imageGroup.SubDataContainer.IsLoad = true;
                imageGroup.DateYYMMDD = group.GroupName;
                imageGroup.GroupName = group.GroupName;

                SetGroupProperty<T2>(imageGroup, allDataContainer, groupDataContainer, group.GroupName, group.Items.Count(), getEnterID);

            }

        }

        static public async Task GroupsByCalendar<T, T2>(
            DataContainer allDataContainer,
            DataContainer groupDataContainer,
            bool bLocalSource = false) where T : MediaCommonInformation where T2 : MediaCommonInformation, IMediaGroupInfo, new()
        {
            int getEnterID = -1;

            // Ascending order is used only when the source is local and the target container is
            // sorted SORT_DATE_ASC; every other case sorts newest first. For example, days
            // modified on the 1st, 3rd and 2nd yield groups 1, 2, 3 in the first case and 3, 2, 1
            // otherwise.
            var q = bLocalSource && groupDataContainer.dataList.CurSortType == eSortType.SORT_DATE_ASC ?
                        from s in allDataContainer.dataList
                        orderby ((T)s).DateModified.ToFileTime()
                        group s by ((T)s).DateYYMMDD into g
                        select new { GroupName = g.Key, Items = g } :
                        from s in allDataContainer.dataList
                        orderby ((T)s).DateModified.ToFileTime() descending
                        group s by ((T)s).DateYYMMDD into g
                        select new { GroupName = g.Key, Items = g };
            var calendarGroupedItems = q;

            foreach (var group in calendarGroupedItems)
            {
                CalendarGroupInformation calendarGroup = new CalendarGroupInformation();

                // Media2UI builds the calendar group from the day's items, replacing the object
                // created on the line above.
                calendarGroup = await Media2UI.SetCalendarGroupItem(getEnterID, group.Items.ToList(), group.GroupName);
                calendarGroup.SubDataContainer.IsLoad = true;
                calendarGroup.Name = group.GroupName;
                calendarGroup.GroupName = group.GroupName;

                // Each group is awaited before the next one starts, so groups reach the container
                // in the sorted day order.
                await SetGroupProperty<CalendarGroupInformation>(
                    calendarGroup,
                    allDataContainer,
                    groupDataContainer,
                    group.GroupName,
                    group.Items.Count(),
                    getEnterID);

            }


        }

        /// <summary>
        /// Shared final step for every bulk grouping method: it marks the group loaded, sets its
        /// count and name, and appends it to groupDataContainer. The return value is
        /// AddItemtoList's result, which GroupsByAlbum uses to stop early.
        /// </summary>
        static public async Task<bool> SetGroupProperty<T>
            (
            T groupItem,
            DataContainer allDataContainer,
            DataContainer groupDataContainer,
            string groupName,
            int subCount,
            int getEnterID
            ) where T : MediaCommonInformation, IMediaGroupInfo
        {

            if (groupItem.SubDataContainer != null)
                groupItem.SubDataContainer.IsLoad = true;
            // Any exception thrown while setting the count, name or thumbnail is caught and
            // discarded, so the group is still appended.
            try
            {
                Media2UI.SetGroupProperty<T>(ref groupItem, subCount);
                groupItem.Name = groupName;

                // The default thumbnail is applied only when the whole source list is empty, not
                // when this group is.
                if (allDataContainer.dataList.Count() < 1)
                {
                    groupItem.SetDefaultThumbnailImage();
                }

            }
            catch (Exception e)
            {

            }

            return groupDataContainer.AddItemtoList(getEnterID, groupItem);

        }

        /// <summary>
        /// Album counterpart of SetDateGroupItem: it matches on Album and needs every container
        /// entry to be an AudioGroupInformation.
        /// </summary>
        static public AudioGroupInformation SetAlbumGroupItem(string Album, DataContainer groupDataContainer, AudioInformation subItem)
        {

            AudioGroupInformation albumGroup = null;
            foreach (AudioGroupInformation item in groupDataContainer.dataList)
            {
                if (subItem.Album == item.Album)
                {
                    albumGroup = item;
                    break;
                }
            }

            if (albumGroup == null)
            {
                albumGroup = new AudioGroupInformation();
                albumGroup.SubDataContainer = new DataContainer();
                if (!groupDataContainer.AddItemtoList(-1, albumGroup)) return null;
            }

            if (albumGroup.Image == null)
            {
                albumGroup.Image = subItem.Image;
            }

            albumGroup.Album = subItem.Album;
            albumGroup.Name = subItem.Album;
            // Artist is overwritten on every call, so the group shows the artist of the most
            // recently added track.
            albumGroup.Artist = subItem.Artist;
            albumGroup.SubDataContainer.dataList.Add(subItem);

            Media2UI.SetGroupProperty<AudioGroupInformation>(ref albumGroup, albumGroup.SubDataContainer.dataList.Count);

            return albumGroup;

        }
        static public async void GroupsByAlbum(
            DataContainer allDataContainer,
            DataContainer groupDataContainer,
            string groupName = null)
        {
            int getEnterID = -1;

            // Two orderby clauses become two OrderBy calls, and the second one is a stable sort.
            // The result is ordered by Album, with TrackNumber order kept within each album. For
            // example, tracks (B,2), (A,1), (B,1) come out as A1, B1, B2.
            var albumGroupedItems = from s in allDataContainer.dataList
                                    orderby ((AudioInformation)s).TrackNumber
                                    orderby ((AudioInformation)s).Album
                                    group s by ((AudioInformation)s).Album into g
                                    select new { GroupName = g.Key, Items = g };


            foreach (var group in albumGroupedItems)
            {
                AudioGroupInformation albumGroup = new AudioGroupInformation();
                string artistName = "";

                albumGroup.SubDataContainer = new DataContainer();
                foreach (var item in group.Items)
                {
                    // Keeps the first track's artist, but replaces it while it is empty or equals
                    // the localized "Unknown" text. The first known artist in track order
                    // therefore wins.
                    if (artistName.Length <= 0 ||
                        string.Compare(artistName, ResourceLib.GetString("Unknown")) == 0)
                    {
                        artistName = ((AudioInformation)item).Artist;
                    }
                    if (albumGroup.Image == null)
                    {
                        // Local tracks set FolderItem instead of Image. Image stays null, so this
                        // branch runs again for each later local track, and the last one's
                        // FolderItem remains.
                        if (((MediaCommonInformation)item).SourceType == MediaLibraryDef.Source_Type.Local_Media)
                        {
                            albumGroup.FolderItem = ((AudioInformation)item).FolderItem;
                            albumGroup.FolderItem = new FolderItem();
                            try
                            {
                                // A failed cast leaves FileItem unset, and the exception is
                                // ignored.
                                albumGroup.FolderItem.FileItem = (StorageFile)((LocalStorageItem)((AudioInformation)item).MediaStorageItem).LocalStorageFolder;
                            }
                            catch
                            { }
                        }
                        else
                        {
                            albumGroup.Image = ((AudioInformation)item).Image;
                        }
                    }

                    // If any track cannot be added, the whole method returns, and groups already
                    // appended stay in groupDataContainer.
                    if (!albumGroup.SubDataContainer.AddItemtoList(getEnterID, item))
                        return;
                }

                albumGroup.Album = group.GroupName;
                albumGroup.Artist = artistName;
                albumGroup.GroupName = group.GroupName;

                // A failed append to the target container stops the loop, so no later albums are
                // grouped.
                if (!await SetGroupProperty(
                    albumGroup,
                    allDataContainer,
                    groupDataContainer,
                    group.GroupName,
                    group.Items.Count(),
                    getEnterID))
                    break;

            }

        }
        static public async void GroupsByArtist(DataContainer allDataContainer, DataContainer groupDataContainer)
        {
            int getEnterID = -1;

            // As in GroupsByAlbum, the later orderby is the main key: tracks are ordered by
            // Artist, with Album order kept within each artist.
            var artistGroupedItems = from s in allDataContainer.dataList
                                     orderby ((AudioInformation)s).Album
                                     orderby ((AudioInformation)s).Artist
                                     group s by ((AudioInformation)s).Artist into g
                                     select new { GroupName = g.Key, Items = g };


            foreach (var group in artistGroupedItems)
            {

                AudioGroupInformation artistGroup = new AudioGroupInformation();
                DataContainer albumContainer = new DataContainer();

                artistGroup.SubDataContainer = new DataContainer();
                foreach (var item in group.Items)
                {
                    if (artistGroup.Image == null)
                    {
                        artistGroup.Image = ((AudioInformation)item).Image;
                    }

                    // Tracks are first collected in a temporary container, because the artist
                    // group's own sub-container receives album groups rather than tracks.
                    if (!albumContainer.AddItemtoList(getEnterID, item))
                        return;
                }

                // Fills the artist group with one AudioGroupInformation per album, built from that
                // artist's tracks.
                GroupsByAlbum(albumContainer, artistGroup.SubDataContainer);

                artistGroup.Artist = group.GroupName;
                artistGroup.GroupName = group.GroupName;

                // subCount is the artist's track count, not the number of album groups nested
                // under it.
                await SetGroupProperty<AudioGroupInformation>(
                    artistGroup,
                    allDataContainer,
                    groupDataContainer,
                    group.GroupName,
                    group.Items.Count(),
                    getEnterID);
            }

        }

        static public async Task GroupsByArtistAlbum(
            DataContainer allDataContainer,
            DataContainer groupDataContainer,
            string groupName)
        {
            int getEnterID = -1;

            // Only tracks whose Artist equals groupName are kept. Every kept track has the same
            // artist, so the stable sort leaves them in source order, and albums appear in the
            // order they first occur in the list.
            var artistGroupedItems = from s in allDataContainer.dataList
                                     orderby ((AudioInformation)s).Artist
                                     where ((AudioInformation)s).Artist == groupName
                                     group s by ((AudioInformation)s).Album into g
                                     select new { GroupName = g.Key, Items = g };

            foreach (var group in artistGroupedItems)
            {

                AudioGroupInformation artistGroup = new AudioGroupInformation();

                artistGroup.SubDataContainer = new DataContainer();
                foreach (var item in group.Items)
                {
                    if (artistGroup.Image == null)
                    {
                        artistGroup.Image = ((AudioInformation)item).Image;
                    }

                    if (!artistGroup.SubDataContainer.AddItemtoList(getEnterID, item))
                        return;
                }

                // Each album group is labelled with the requested artist and uses the album as its
                // name.
                artistGroup.Artist = groupName;
                artistGroup.Album = group.GroupName;
                artistGroup.GroupName = group.GroupName;

                await SetGroupProperty<AudioGroupInformation>(
                    artistGroup,
                    allDataContainer,
                    groupDataContainer,
                    group.GroupName,
                    group.Items.Count(),
                    getEnterID);
            }

        }
    }
}
