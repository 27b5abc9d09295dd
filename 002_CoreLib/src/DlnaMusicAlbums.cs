/*
 * Three music views built on DlnaMusic, each created lazily as a shared instance on first read of
 * Tag. DlnaTagArtistAlbumSongs shows the songs of one artist-album entry. On refresh it reloads
 * the parent manager and finds the entry again by matching artist and album. Otherwise it uses the
 * given group directly, or, if that group is empty, removes it from its parent album and drops the
 * album once it has no entries left. DlnaTagAlbumSongs and DlnaTagAlbum regroup the shared
 * DlnaMusic list by album into their own container; DlnaTagAlbum can first reload every music
 * file.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CoreLib
{
    public class DlnaTagArtistAlbumSongs : DlnaMusic
    {
        static DlnaTagArtistAlbumSongs tag;
        public static DlnaTagArtistAlbumSongs Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaTagArtistAlbumSongs();
                }
                return tag;
            }
        }
        public DlnaTagArtistAlbumSongs()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW;
        }

        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            try
            {
                // The refresh flag is read before anything else, and it decides whether the given
                // entry must be looked up again in freshly loaded parent data.
                bool bRefresh = MediaDataContainer.IsRefresh;
                MediaDataContainer.TopCount = 0;
                mediaDataContainer.PrepareForRead();

                if (bRefresh)
                {
                    IMediaDataMgr parentMediaManager = GetParentMediaDataMgr();

                    parentMediaManager.Refresh();
                    bool bRet = await parentMediaManager.GetMediaFiles((MediaItem)null);
                    if (bRet == false)
                    {
                        return bRet;
                    }

                    // Flattens every parent group's sub-list and keeps the songs whose Artist and
                    // Album both equal the requested entry's. If an element is not the expected
                    // type, a cast throws, and the catch below logs it.
                    var item = from @group in parentMediaManager.MediaDataContainer.dataList
                               from songs in ((IMediaGroupInfo)@group).SubDataContainer.dataList
                               where ((AudioGroupInformation)songs).Artist == ((AudioGroupInformation)mediaItemInfo).Artist
                                    && ((AudioGroupInformation)songs).Album == ((AudioGroupInformation)mediaItemInfo).Album
                               select songs;

                    // The first match replaces mediaItemInfo. With no match the method returns
                    // false, but the finally block still marks the data as loaded.
                    if (item.Count<object>() > 0)
                    {
                        mediaItemInfo = item.ElementAt<object>(0) as MediaCommonInformation;
                    }
                    else
                    {
                        return false;
                    }
                }
                // A group that has songs becomes the single entry of this view's container. An
                // empty group is instead removed from the parent album that holds it, and that
                // album is removed too if it becomes empty.
                if (((IMediaGroupInfo)mediaItemInfo).SubDataContainer.dataList.Count > 0)
                {
                    mediaDataContainer.dataList.Add(mediaItemInfo);
                }
                else   //backward we clicked artist albums first tile
                {
                    AudioGroupInformation tAlbum = null;
                    foreach (AudioGroupInformation album in GetParentMediaDataMgr().GetDataVector())
                    {
                        if (album.SubDataList.Contains(mediaItemInfo))
                        {
                            tAlbum = album;
                            album.SubDataList.Remove(mediaItemInfo);
                            break;
                        }
                    }

                    if (tAlbum != null && tAlbum.SubDataList.Count == 0)
                    {
                        GetParentMediaDataMgr().GetDataVector().Remove(tAlbum);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so execution continues to set IsLoad
                // and return true.
                Common.EventLogger.Log("DlnaTagArtistAlbumSongs class GetMediaFiles function got an exception = " + e.Message);
            }
            finally
            {
                // Runs on every exit, including the early false returns. IsLoad below is set only
                // when the try completes or the catch handles an exception.
                SetDataLoaded(true, true);
            }
            MediaDataContainer.IsLoad = true;
            return true;
        }
    }

    public class DlnaTagAlbumSongs : DlnaMusic
    {
        static DlnaTagAlbumSongs tag;
        public static DlnaTagAlbumSongs Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaTagAlbumSongs();
                }
                return tag;
            }
        }
        public DlnaTagAlbumSongs()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW;
        }

        /// <summary>
        /// Groups DlnaMusic.TheOnly's container by album into this view's container without loading
        /// songs or clearing the target first.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            DataContainer mediaDataContainer = GetMediaDataContainer();
           
            GroupData.GroupsByAlbum(TheOnly.MediaDataContainer, mediaDataContainer);

            return true;
        }
    }

    public class DlnaTagAlbum : DlnaMusic
    {
        static DlnaTagAlbum tag;
        public static DlnaTagAlbum Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaTagAlbum();
                }
                return tag;
            }
        }
        public DlnaTagAlbum()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW;
        }

        /// <summary>
        /// When FirstGetAllData is true, the full song list is loaded through the media-view
        /// service first. Then this container is cleared and rebuilt by album from
        /// DlnaMusic.TheOnly.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData = true)
        {
            DlnaEngine tDMS = CurDevice;
            if (FirstGetAllData)
            {
                await GetMusicFiles();
            }

            bool bRet = CurDevice.IsSupportSearch();

            DataContainer mediaDataContainer = GetMediaDataContainer();
            mediaDataContainer.Clear();
            GroupData.GroupsByAlbum(DlnaMusic.TheOnly.MediaDataContainer, mediaDataContainer);

            return true;
        }

        /// <summary>
        /// A manual refresh also marks the music cache list dirty, in addition to the base refresh
        /// flags.
        /// </summary>
        public override void Refresh(bool bManually = false)
        {
            base.Refresh();

            if (bManually)
            {
                DlnaMusicCacheList.TheOnly.SetDatacacheIsDirty();
            }
        }
    }
}
