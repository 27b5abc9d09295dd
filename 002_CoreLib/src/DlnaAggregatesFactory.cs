/*
 * Maps a task and view to the shared service instance that owns its containers, so every caller of
 * a pair gets the same object. Photo and music views each have their own instances, while video
 * and TV return one instance whatever the view. GetMediaService returns null for task types it
 * does not list, as GetPhotoMediaService does for unlisted photo views. GetMusicMediaService falls
 * back to the flat music instance instead.
 */
using AppResouceLibrary;
using CoreLib.Common;
using Gallaria.DLNAWinRT;
using Windows.Storage.Search;

namespace CoreLib
{
    public class DlnaAggregatesFactory
    {
        /// <summary>
        /// TYPE_ALL maps to the local folder manager rather than an aggregate; image, music, video
        /// and TV go to the matching getter with the view passed through.
        /// </summary>
        public static IMediaDataMgr GetMediaService(MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
        {
            IMediaDataMgr curTask = null;
            switch (taskType)
            {
                case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                    curTask = GetPhotoMediaService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_MUSIC:
                    curTask = GetMusicMediaService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_VIDEO:
                    curTask = GetVideoMediaService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_ALL:
                    curTask = GetOtherFilesService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_TV:
                    curTask = GetTVService(curViewType);
                    break;
            }
            return curTask;
        }
      
        public static IMediaDataMgr GetPhotoMediaService(MediaLibraryDef.eViewType curViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
        {
            IMediaDataMgr dlnap = null;
            if (curViewType == MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
            {
                dlnap = AgtsPhoto.TheOnly;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW)
            {
                // The Tag getters create their instance on first use, whereas dlnaPhotoSubDate
                // already exists once the DlnaAggregates type is initialised.
                dlnap = AgtsPhotoTagDate.Tag;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW)
            {//click on datecloud
                dlnap = DlnaAggregates.dlnaPhotoSubDate;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW)
            {
                dlnap = AgtsPhotoTagDateCal.Tag;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW)
            {
                dlnap = AgtsPhotoTagCalChild.Tag;
            }
            else
            {
                dlnap = null;
            }
            return dlnap;
        }

        /// <summary>
        /// Starting from the flat music instance means TYPE_MEDIAS_VIEW and any view not listed
        /// below both get AgtsMusic.TheOnly.
        /// </summary>
        public static IMediaDataMgr GetMusicMediaService(MediaLibraryDef.eViewType viewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
        {
            IMediaDataMgr dlnaMusic = AgtsMusic.TheOnly;
            switch (viewType)
            {
                case MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW:
                    dlnaMusic = AgtsTagAblum.Tag;
                    break;
                case MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW:
                    dlnaMusic = DlnaAggregates.dlnaTagAlbumSongs;
                    break;
                case MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW:
                    dlnaMusic = AgtsTagArtist.Tag;
                    break;
                case MediaLibraryDef.eViewType.TYPE_ARTIST_ALBUM_VIEW:
                    dlnaMusic = DlnaAggregates.dlnaTagArtistAlbums;
                    break;
                case MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW:
                    dlnaMusic = AgtsArtistAlbumSongs.Tag;
                    break;
            }
            return dlnaMusic;
        }

        /// <summary>
        /// The view is ignored, so every video view shares dlnaVideo.
        /// </summary>
        public static IMediaDataMgr GetVideoMediaService(MediaLibraryDef.eViewType curViewType)
        {
            return DlnaAggregates.dlnaVideo;
        }

        public static IMediaDataMgr GetOtherFilesService(MediaLibraryDef.eViewType curViewType)
        {
            return LocalFolderMgr.Local;
        }

        public static IMediaDataMgr GetDocService(MediaLibraryDef.eViewType curViewType)
        {
            return LocalVideoMgr.Local;
        }

        /// <summary>
        /// As with video, every TV view shares dlnaTV.
        /// </summary>
        public static IMediaDataMgr GetTVService(MediaLibraryDef.eViewType curViewType)
        {
            return DlnaAggregates.dlnaTV;
        }
    }
}
