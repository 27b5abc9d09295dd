/*
 * Loads the songs of one artist or album group and keeps the group's presence in this manager's
 * list in step with whether it has songs. GetMediaFiles fills the group's own song list through
 * LoadChildItems. It then adds the group to MediaDataContainer or, if the group stays empty,
 * removes it from its artist in LocalTagArtist. A VectorChanged subscription on the current
 * group's list adds or removes the group as songs later arrive or vanish.
 */
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation.Collections;

namespace CoreLib
{
    public class LocalTagArtistAlbum : LocalMusicMgr
    {
        public static LocalTagArtistAlbum Tag
        {
            get
            {
                // Created on first access and reused afterwards.
                if (tag == null)
                {
                    tag = new LocalTagArtistAlbum();
                }
                return tag;
            }
        }

        static LocalTagArtistAlbum tag;

        /// <summary>
        /// The group whose song list is currently subscribed to; AddSubItemsWatcher moves the
        /// subscription when it changes.
        /// </summary>
        AudioGroupInformation curAlbumItem;
        public LocalTagArtistAlbum()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW;
        }

        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            try
            {
                bool isReRequest = MediaDataContainer.IsRefresh;
                MediaDataContainer.TopCount = 0;
                MediaDataContainer.PrepareForRead();

                AudioGroupInformation group = mediaItemInfo as AudioGroupInformation;

                // Songs are loaded on a refresh or when the group has none yet, so a revisit to a
                // loaded group reuses its list. If loading fails the method returns false, but the
                // finally block still marks the data as loaded.
                if (isReRequest || (group != null && group.SubDataContainer.dataList.Count == 0))
                {
                    if (!await LoadChildItems(group))
                    {
                        return false;
                    }
                }

                if (group != null && group.SubDataContainer.dataList.Count > 0)
                {
                    if (!MediaDataContainer.dataList.Contains(mediaItemInfo))
                    {
                        MediaDataContainer.dataList.Add(mediaItemInfo);
                    }
                }
                else
                {
                    // An empty group is removed from the artist that lists it, and that artist is
                    // removed too once it has no groups left.
                    AudioGroupInformation parent = null;
                    foreach(var mg in LocalTagArtist.TagArtist.GetDataVector())
                    {
                        if ((mg as AudioGroupInformation).SubDataList.Contains(group))
                        {
                            parent = mg as AudioGroupInformation;
                            (mg as AudioGroupInformation).SubDataList.Remove(group);
                            break;
                        }
                    }

                    if (parent != null)
                    {
                        if (parent.SubDataList.Count == 0)
                        {
                            LocalTagArtist.TagArtist.GetDataVector().Remove(parent);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the method still installs the watcher and
                // returns true.
                EventLogger.Log("DlnaTagArtistAlbumSongs class GetMediaFiles function got an exception = " + e.Message);
            }
            finally
            {
                SetDataLoaded(true);
            }

            AddSubItemsWatcher(mediaItemInfo as AudioGroupInformation);

            MediaDataContainer.IsLoad = true;

            return true;
        }

        private void AddSubItemsWatcher(AudioGroupInformation albumItem)
        {
            // Subscribing only when the group changes keeps the same handler from being attached
            // twice. Passing null just detaches the old one.
            if (curAlbumItem != albumItem)
            {
                if (curAlbumItem != null && curAlbumItem.SubDataContainer != null)
                {
                    curAlbumItem.SubDataContainer.dataList.VectorChanged -= dataList_VectorChanged;
                }
                curAlbumItem = albumItem;
                if (curAlbumItem != null && curAlbumItem.SubDataContainer != null)
                {
                    curAlbumItem.SubDataContainer.dataList.VectorChanged += dataList_VectorChanged;
                }
            }
        }

        async void dataList_VectorChanged(IObservableVector<object> sender, IVectorChangedEventArgs e)
        {
            if (e.CollectionChange == CollectionChange.ItemInserted)
            {
                if (sender.Count > 0)
                {
                    if (!MediaDataContainer.dataList.Contains(curAlbumItem))
                    {
                        MediaDataContainer.dataList.Add(curAlbumItem);
                    }
                }
            }
            else if (e.CollectionChange == CollectionChange.ItemRemoved)
            {
                if (sender.Count == 0)
                {
                    if (MediaDataContainer.dataList.Contains(curAlbumItem))
                    {
                        // The await returns control to whoever raised the change, so the group is
                        // removed only after that notification has finished.
                        await Task.Delay(20);
                        MediaDataContainer.dataList.Remove(curAlbumItem);
                    }
                }
            }
        }

        public override async Task<bool> LoadChildItems(MediaCommonInformation item)
        {
            if (item is AudioGroupInformation)
            {
                // The shared AlbumSongs manager is refreshed and its data list replaced by the
                // group's own list. Enumeration therefore writes the songs straight into the
                // group, sorted by track number.
                MediaDataMgr songMgr = LocalMusicMgr.AlbumSongs;
                songMgr.Refresh(false);
                (item as AudioGroupInformation).SubDataContainer.dataList.curDefaultSortType = eSortType.SORT_TRACKNUMBER;
                songMgr.MediaDataContainer.dataList = (item as AudioGroupInformation).SubDataContainer.dataList;
                return await songMgr.EnumMediaFiles(item?.MediaStorageItem);
            }
            // Items that are not groups load nothing.
            return false;
        }
    }
}
