/*
 * DlnaMusic is the music loader for DLNA servers, covering the music task, media view and music
 * search types. The container of its TheOnly instance is the song list that the artist and album
 * views group from. Refresh flags both the TYPE_NO service for the same task type and this view's
 * container for reloading, and a manual refresh also sets bIsDirty. DlnaTagArtist groups the full
 * song list by artist. DlnaTagArtistAlbums fills its container with the albums of one chosen
 * artist.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Threading.Tasks;

namespace CoreLib
{
    public class DlnaMusic : DlnaData
    {
        /// <summary>
        /// Shared instance returned by TheOnly; subclasses build their own instances through the
        /// public constructor.
        /// </summary>
        private static readonly DlnaMusic _theOneandOnly = new DlnaMusic();
        public DlnaMusic()
        {
            TaskType = MediaLibraryDef.eTaskType.TYPE_MUSIC;
            ViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW;
            SearchType = MediaLibraryDef.eSearchType.TYPE_SEARCH_MUSIC;
        }
        public static DlnaMusic TheOnly
        {
            get
            {
                return _theOneandOnly;
            }
        }

        public override void Refresh(bool bManually = false)
        {
            DlnaSingleFactory.GetMediaService(TaskType, MediaLibraryDef.eViewType.TYPE_NO).MediaDataContainer.IsRefresh = true;
            MediaDataContainer.IsRefresh = true;
            if (bManually)
            {
                bIsDirty = true;
            }
        }

        /// <summary>
        /// Loads songs through the media-view service with a null item, so derived views group from
        /// a freshly read song list.
        /// </summary>
        protected async Task GetMusicFiles()
        {
            await DlnaSingleFactory.GetMusicMediaService(MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW).GetMediaFiles((MediaItem)null);
        }
    }

    public class DlnaTagArtist : DlnaMusic
    {
        static DlnaTagArtist tag;
        public static DlnaTagArtist Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaTagArtist();
                }
                return tag;
            }
        }

        public DlnaTagArtist()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW;
        }

        /// <summary>
        /// Steps run in order: init the manager list, force a refresh when ViewType is the search
        /// view, stop if a load is present, take the selected device, and delete its stored data on
        /// refresh. Then an enter ID is reserved and the container prepared under lock_enter, and
        /// the group enumeration runs.
        /// </summary>
        public override async Task<bool> EnumMediaFiles(MediaItem mediaItem)
        {
            InitDMSdlnaDataMgrList();

            if (ViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
            {
                MediaDataContainer.IsRefresh = true;
            }

            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }
            CurDevice = DlnaEngine.SelectedDevice;

            if (MediaDataContainer.IsRefresh)
            {
                // Stored data for the device is deleted only when a refresh is pending, before any
                // enter ID is taken.
                await DeleteDBData(CurDevice);
            }
            int enterId;
            lock (lock_enter)
            {
                this.EnterID = enterId = MediaDataContainer.ApplyforEnterID();
                MediaDataContainer.PrepareForRead();
            }

           return await EnumMediaFilesByGroup(mediaItem);
        }

        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            MediaDataContainer.TopCount = 0;

            return await EnumMediaFiles(mediaItemInfo == null ? null : mediaItemInfo.MediaStorageItem);
        }

        /// <summary>
        /// When FirstGetAllData is true, all songs are reloaded first. Then this container is
        /// cleared and regrouped by artist from DlnaMusic.TheOnly.
        /// </summary>
        public override async Task<bool> GroupMediaFiles(bool FirstGetAllData =true)
        {
            if (FirstGetAllData)
            {
                await GetMusicFiles();
            }

            MediaDataContainer.Clear();
            DataContainer mediaDataContainer = GetMediaDataContainer();
            GroupData.GroupsByArtist(DlnaMusic.TheOnly.MediaDataContainer, mediaDataContainer);

            return true;
        }

       

        /// <summary>
        /// Clears this container whatever ForceClear says, then requests a full garbage collection.
        /// </summary>
        public override void  ClearData(bool ForceClear = true)
        {
            MediaDataContainer.Clear();
            GC.Collect();
        }
    }

    public class DlnaTagArtistAlbums : DlnaMusic
    {

        static DlnaTagArtistAlbums tag;
        public static DlnaTagArtistAlbums Tag
        {
            get
            {
                if (tag == null)
                {
                    tag = new DlnaTagArtistAlbums();
                }
                return tag;
            }
        }

        public DlnaTagArtistAlbums()
        {
            ViewType = MediaLibraryDef.eViewType.TYPE_ARTIST_ALBUM_VIEW;
        }

        /// <summary>
        /// Returns false without preparing anything if a load is present, and also when the item is
        /// not a group. In that second case the finally block still marks the data loaded.
        /// </summary>
        public override async Task<bool> GetMediaFiles(MediaCommonInformation mediaItemInfo, ObservableVector subDateImageList = null)
        {
            MediaDataContainer.TopCount = 0;

            if (MediaDataContainer.HasDataLoadOrLoading())
            {
                return false;
            }
            MediaDataContainer.ApplyforEnterID();
            MediaDataContainer.PrepareForRead();

            try
            {
                if (!(mediaItemInfo is IMediaGroupInfo))
                {
                    return false;
                }

                // A group that is not an AudioGroupInformation yields null here. The Artist read
                // then throws, and the catch logs it.
                AudioGroupInformation artistInformation = mediaItemInfo as AudioGroupInformation;

                DataContainer t = GetMediaDataContainer();
                await GroupData.GroupsByArtistAlbum(DlnaMusic.TheOnly.MediaDataContainer, t, artistInformation.Artist);
              
            }
            catch (Exception e)
            {
                Common.EventLogger.Log(e,e.Message);
            }
            finally
            {
                SetDataLoaded(true, true);
            }
            return true;
        }
    }
}
