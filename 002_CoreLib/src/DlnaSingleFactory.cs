/*
 * Maps a task type and view type to a singleton media data manager, and refreshes a parent
 * folder's entry in the cached folder lists after its contents change. GetMediaService dispatches
 * on task type to one getter per media kind. Each getter starts from that media's default manager
 * and swaps it out when the view type names a search, date, calendar or album view.
 * SyncParentItemFileCountAfterChange scans the data vectors of a task-specific set of managers for
 * the entry whose folder ID equals the parent ID. It re-reads that folder from the selected DLNA
 * device and updates the entry's image and file count, removing the entry when the count drops to
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gallaria.DLNAWinRT;
using CoreLib.Common;

namespace CoreLib
{
    public class DlnaSingleFactory
    {
        /// <summary>
        /// Returns null for any task type not listed in the switch, such as TYPE_DOC, because
        /// GetDocService is never reached from here. The default view TYPE_NO matches none of the
        /// getters' view checks, so each getter returns its media's default manager.
        /// </summary>
        public static IMediaDataMgr GetMediaService(MediaLibraryDef.eTaskType taskType, MediaLibraryDef.eViewType curViewType = MediaLibraryDef.eViewType.TYPE_NO)
        {
            IMediaDataMgr mgrOwner = null;
            switch (taskType)
            {
                case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                    mgrOwner = GetPhotoMediaService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_MUSIC:
                    mgrOwner = GetMusicMediaService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_VIDEO:
                    mgrOwner = GetVideoMediaService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_ALL:
                    mgrOwner = GetOtherFilesService(curViewType);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_TV:
                    mgrOwner = GetTVService(curViewType);
                    break;
            }
            return mgrOwner;
        }

        public static IMediaDataMgr GetPhotoMediaService(MediaLibraryDef.eViewType curViewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
        {
            // This is the default for the plain media view and for any view not tested below; each
            // branch swaps in the singleton for one specific photo view.
            IMediaDataMgr mgrOwner = DlnaPhoto.TheOnly;
            if (curViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
            {
                mgrOwner = DlnaSearch.PhotoSearch;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_GROUPBYDATE_VIEW)
            {
                mgrOwner = DlnaPhotoTagDate.Tag;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_DATEBYSUB_VIEW)
            {
                mgrOwner = DlnaPhotoSubDate.Tag;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_CALENDAR_VIEW)
            {
                mgrOwner = DlnaCalendar.dlnaPhotoCalendar;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_CALENDAR_DAY_VIEW)
            {
                mgrOwner = DlnaCalendarDay.photoDay;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_PHOTO_ALBUM_VIEW)
            {
                mgrOwner = DlnaPhotoTagAlbum.Tag;
            }

            return mgrOwner;
        }

        /// <summary>
        /// The switch cases pick the album, album-songs, artist, artist-albums and artist-songs
        /// managers, while search is handled inside default.
        /// </summary>
        public static IMediaDataMgr GetMusicMediaService(MediaLibraryDef.eViewType viewType = MediaLibraryDef.eViewType.TYPE_MEDIAS_VIEW)
        {
            IMediaDataMgr mgrOwner = DlnaMusic.TheOnly;
            switch (viewType)
            {
                case MediaLibraryDef.eViewType.TYPE_AUDIOABLUM_VIEW:
                    {
                        mgrOwner = DlnaTagAlbum.Tag;
                        break;
                    }
                case MediaLibraryDef.eViewType.TYPE_ABLUMSONGS_VIEW:
                    {
                        mgrOwner = DlnaTagAlbumSongs.Tag;
                        break;
                    }
                case MediaLibraryDef.eViewType.TYPE_AUDIOARTIST_VIEW:
                    {
                        mgrOwner = DlnaTagArtist.Tag;
                        break;
                    }
                case MediaLibraryDef.eViewType.TYPE_ARTIST_ALBUM_VIEW:
                    {
                        mgrOwner = DlnaTagArtistAlbums.Tag;
                        break;
                    }
                case MediaLibraryDef.eViewType.TYPE_ARTIST_SONGS_VIEW:
                    {
                        mgrOwner = DlnaTagArtistAlbumSongs.Tag;
                        break;
                    }
                default:
                    {
                        // Every other view, including TYPE_MEDIAS_VIEW and TYPE_NO, keeps the
                        // music default.
                        if (viewType == MediaLibraryDef.eViewType.TYPE_Search_View)
                        {
                            mgrOwner = DlnaSearch.MusicSearch;
                        }
                        break;
                    }
            }
            return mgrOwner;
        }

        /// <summary>
        /// Unlike the photo and music getters, this has no default argument, so callers must pass a
        /// view type; only search and video album views change the result.
        /// </summary>
        public static IMediaDataMgr GetVideoMediaService(MediaLibraryDef.eViewType curViewType)
        {
            IMediaDataMgr mgrOwner = DlnaVideo.TheOnly;

            if (curViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
            {
                mgrOwner = DlnaSearch.VideoSearch;
            }
            else if (curViewType == MediaLibraryDef.eViewType.TYPE_VIDEO_ALBUM_VIEW)
            {
                mgrOwner = DlnaVideoTagAlbum.Tag;
            }

            return mgrOwner;
        }

        public static IMediaDataMgr GetOtherFilesService(MediaLibraryDef.eViewType curViewType)
        {
            // The view type is ignored, so every view gets the same file-explorer manager.
            return DlnaFileExplore.Theonly;
        }

        public static IMediaDataMgr GetDocService(MediaLibraryDef.eViewType curViewType)
        {
            // The view type is ignored, and GetMediaService never calls this method.
            return LocalVideoMgr.Local;
        }

        public static IMediaDataMgr GetTVService(MediaLibraryDef.eViewType curViewType)
        {
            // TV distinguishes only the search view from its default manager.
            IMediaDataMgr mgrOwner = DlnaTV.TheOnly;

            if (curViewType == MediaLibraryDef.eViewType.TYPE_Search_View)
            {
                mgrOwner = DlnaTV.Search;
            }

            return mgrOwner;
        }

        /// <summary>
        /// Collects the managers whose data vectors the sync method scans: one album manager for
        /// images and for video, two for music (albums and artist albums), and the file explorer
        /// for TYPE_ALL. TV and all other types get an empty list, so syncing them does nothing and
        /// returns true.
        /// </summary>
        private static List<IMediaDataMgr> GetDataMgrLstByTaskType(MediaLibraryDef.eTaskType taskType)
        {
            List<IMediaDataMgr> dataMgrLst = new List<IMediaDataMgr>();

            switch (taskType)
            {
                case MediaLibraryDef.eTaskType.TYPE_IMAGE:
                    dataMgrLst.Add(DlnaPhotoTagAlbum.Tag as IMediaDataMgr);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_MUSIC:
                    dataMgrLst.Add(DlnaTagAlbum.Tag);
                    dataMgrLst.Add(DlnaTagArtistAlbums.Tag);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_VIDEO:
                    dataMgrLst.Add(DlnaVideoTagAlbum.Tag);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_ALL:
                    dataMgrLst.Add(DlnaFileExplore.Theonly as IMediaDataMgr);
                    break;
                case MediaLibraryDef.eTaskType.TYPE_TV:
                    break;
                default:
                    break;
            }
            return dataMgrLst;
        }

        /// <summary>
        /// Returns false for a null or empty parent ID, or when the device returns no item for a
        /// matched folder. Otherwise it returns true, even when no vector held a matching entry.
        /// Once a match is found, DlnaEngine.SelectedDevice is read.
        /// </summary>
        public async static Task<bool> SyncParentItemFileCountAfterChange(string strParentID, MediaLibraryDef.eTaskType taskType)
        {
            if (string.IsNullOrEmpty(strParentID))
            {
                return false;
            }

            foreach (var p in GetDataMgrLstByTaskType(taskType))
            {
                // A manager whose vector is not an ObservableVector is skipped.
                var observableVector = p.GetDataVector() as ObservableVector;
                if (observableVector != null)
                {
                    MediaCommonInformation mediaCommInfor = null;
                    try
                    {
                        // First throws when no element matches, and the cast chain throws on an
                        // element that is not a MediaCommonInformation backed by a DlnaMediaItem.
                        // The empty catch swallows these exceptions and any failure from the
                        // device call, so that manager is skipped and the loop moves on.
                        mediaCommInfor = observableVector.First(P => ((P as MediaCommonInformation).MediaStorageItem as DlnaMediaItem).DlnaStorageFolder.BasicProperties.ID == strParentID) as MediaCommonInformation;
                        if (mediaCommInfor != null)
                        {
                            // Re-reads the folder from the currently selected device to get its
                            // current child count and album art.
                            var dlnaItem = await DlnaEngine.SelectedDevice.GetMediaItemAsync((mediaCommInfor.MediaStorageItem as DlnaMediaItem).DlnaStorageFolder.BasicProperties.ID);
                            if (dlnaItem == null)
                            {
                                // Returns at once, so later managers in the list are not updated;
                                // for music, a null here while scanning the album list leaves the
                                // artist-albums list unchanged.
                                return false;
                            }
                            else
                            {
                                // Only folder entries get their image refreshed, and only when the
                                // server reports a non-empty album art URL.
                                if (mediaCommInfor.IsFolder
                                    && !string.IsNullOrEmpty(dlnaItem.GetMediaItemProperties().AlbumArtURL))
                                {
                                    mediaCommInfor.SetImage(Constant._baseUri, dlnaItem.GetMediaItemProperties().AlbumArtURL);
                                }

                                mediaCommInfor.FileCount = dlnaItem.BasicProperties.ChildCount;
                                // An emptied folder is dropped from the vector; for example,
                                // deleting the last photo in an album gives ChildCount 0 and
                                // removes the album entry.
                                if (mediaCommInfor.FileCount == 0)
                                {
                                    observableVector.Remove(mediaCommInfor);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }
    }
};
