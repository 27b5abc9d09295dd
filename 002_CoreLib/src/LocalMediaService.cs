/*
 * Maps a media task type and view type to the manager object that loads that kind of data.
 * GetMediaService picks a per-kind method by task type, and each of those picks a manager by view.
 * When no view matches, the kind's general local manager is used.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using static CoreLib.MediaLibraryDef;
using CoreLib.Common;

namespace CoreLib
{
    public class LocalMediaService
    {
        public static IMediaDataMgr GetMediaService(Source_Type sourceType, eTaskType taskType,
            eViewType curViewType = eViewType.TYPE_MEDIAS_VIEW, bool byGroup = true)
        {
            IMediaDataMgr localfileMgr = null;
            // Task types without a case leave the result null, so callers must handle a null
            // manager.
            switch (taskType)
            {
                case eTaskType.TYPE_IMAGE:
                    // Only images depend on the source type; the other kinds always use local
                    // managers.
                    localfileMgr = GetPhotoMediaService(sourceType, curViewType, byGroup);
                    break;
                case eTaskType.TYPE_MUSIC:
                    localfileMgr = GetMusicMediaService(curViewType);
                    break;
                case eTaskType.TYPE_VIDEO:
                    localfileMgr = GetVideoMediaService(curViewType);
                    break;
                case eTaskType.TYPE_ALL:
                    localfileMgr = GetOtherFilesService(curViewType);
                    break;
                case eTaskType.TYPE_DOC:
                    localfileMgr = GetDocService(curViewType);
                    break;
                default:
                    break;
            }
            return localfileMgr;
        }

        public static IMediaDataMgr GetPhotoMediaService(Source_Type sourceType, eViewType curViewType = eViewType.TYPE_MEDIAS_VIEW
            , bool byGroup = false)
        {
            IMediaDataMgr photoManager = null;
            // Local media start from the general photo manager and switch to a view-specific one
            // only for the five views listed. Any other view, such as TYPE_MEDIAS_VIEW, keeps
            // LocalPhotoMgr.Local. For example, Local_Media with TYPE_GROUPBYDATE_VIEW yields
            // LocalPhotoTagDate.Tag.
            if (sourceType == Source_Type.Local_Media)
            {
                photoManager = LocalPhotoMgr.Local;
                if (curViewType == eViewType.TYPE_Search_View)
                {
                    photoManager = LocalSearchPhoto.Search;
                }
                else if (curViewType == eViewType.TYPE_GROUPBYDATE_VIEW)
                {
                    photoManager = LocalPhotoTagDate.Tag;
                }
                else if (curViewType == eViewType.TYPE_DATEBYSUB_VIEW)
                {
                    photoManager = LocalPhotoSubDate.TagChildren;
                }
                else if (curViewType == eViewType.TYPE_CALENDAR_VIEW)
                {
                    photoManager = LocalFileCalendarMgr.calendar;
                }
                else if (curViewType == eViewType.TYPE_CALENDAR_DAY_VIEW)
                {
                    photoManager = LocalFileCalendarDayMgr.LocalPhotoCalendar;
                }
            }
            else if (sourceType == Source_Type.Camera)
            {
                photoManager = LocalPhotoMgr.Camera;
            }

            return photoManager;
        }

        public static IMediaDataMgr GetMusicMediaService(eViewType viewType = eViewType.TYPE_MEDIAS_VIEW)
        {
            IMediaDataMgr musicManager = LocalMusicMgr.Local;

            // TYPE_MEDIAS_VIEW and every view not matched below keep the general music manager.
            switch (viewType)
            {
                case eViewType.TYPE_MEDIAS_VIEW:
                    break;
                case eViewType.TYPE_AUDIOARTIST_VIEW:
                    musicManager = LocalTagArtist.TagArtist;
                    break;
                case eViewType.TYPE_AUDIOABLUM_VIEW:
                    musicManager = LocalTagAlbum.TagAlbum;
                    break;
                case eViewType.TYPE_ARTIST_ALBUM_VIEW:
                    musicManager = LocalTagAlbum.TagArtistAlbum;
                    break;
                // Artist songs and album songs share one manager, whose GetMediaFiles loads the
                // songs of whichever group it is given.
                case eViewType.TYPE_ARTIST_SONGS_VIEW:
                case eViewType.TYPE_ABLUMSONGS_VIEW:
                    musicManager = LocalTagArtistAlbum.Tag;
                    break;
                default:
                    // Search is the only extra view recognized in the default branch. Any other
                    // view falls through with the general manager.
                    if (viewType == eViewType.TYPE_Search_View)
                    {
                        musicManager = LocalSearchMuic.Search;
                    }
                    break;
            }

            return musicManager;
        }

        public static IMediaDataMgr GetVideoMediaService(eViewType curViewType)
        {
            IMediaDataMgr videoManager = LocalVideoMgr.Local;

            // Videos have only two managers: search results, or the general list for every other
            // view.
            if (curViewType == eViewType.TYPE_Search_View)
            {
                videoManager = LocalSearchVideo.Search;
            }

            return videoManager;
        }

        public static IMediaDataMgr GetOtherFilesService(eViewType curViewType)
        {
            return LocalFolderMgr.Local;
        }

        public static IMediaDataMgr GetDocService(eViewType curViewType)
        {
            return LocalVideoMgr.Local;
        }
    }
}
