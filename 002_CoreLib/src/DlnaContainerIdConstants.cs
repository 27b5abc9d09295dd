/*
 * Maps each recognised media server type to the container IDs that open its music, video and photo
 * views, and builds the local renderer names from the signed-in user's display name. InitConstants
 * fills the shared table sContainerIDMaps, keyed by a server-type number, and then stores the user
 * name in displayName. getDMSContainerID reads a device's manufacturer and model strings and picks
 * a server type with the same checks IsSupportedDMSType uses. It then turns the task and view into
 * a PATH_TYPE_DLNA value and looks that up in the server's table, falling back to ROOT_ID. The
 * name properties cache their first computed value, so they depend on InitConstants having
 * finished its await.
 */
using Gallaria.DLNAWinRT;
using System.Threading.Tasks;
using Windows.System.UserProfile;
using static CoreLib.MediaLibraryDef;
using AirGetConfigure;
using System.Collections.Generic;
using System;

namespace CoreLib
{
    class dlnaContainerIDConstants
    {
        /// <summary>
        /// Server-type keys for sContainerIDMaps. getDMSContainerID always picks one of these four
        /// from the device strings, and InitConstants adds one table under each, so once
        /// InitConstants has run every picked key has a table.
        /// </summary>
        private static int DMS_CABLEBAY = 1;
        private static int DMS_WMP = 2;
        private static int DMS_ACER_DLNA20 = 3;
        private static int DMS_IODATA_RECBOX = 4;

        // Music / Video / Photo root folder(OID)
        private static string CABLEBAY_MUSIC_ROOT_ID = "AllMusic";
        private static string CABLEBAY_VIDEO_ROOT_ID = "AllMovie";
        private static string CABLEBAY_PHOTO_ROOT_ID = "AllPhoto";

        /// <summary>
        /// Named views inside the DMS_CABLEBAY server; these and the root IDs above are the values
        /// of the umpCableBay table.
        /// </summary>
        private static string CABLEBAY_MUSIC_ARTIST_ID  = "MusicArtist";
        private static string CABLEBAY_MUSIC_ALBUM_ID = "MusicAlbumFolder";
        private static string CABLEBAY_MUSIC_GENRE_ID   = "MusicGenre";
        private static string CABLEBAY_MUSIC_ALL_SONGS_ID   = "AllMusics";
        private static string CABLEBAY_MOVIE_ALBUM_ID   = "MovieAlbumFolder";
        private static string CABLEBAY_MOVIE_ALL_VIDEOS_ID  = "AllVideos";
        private static string CABLEBAY_PHOTO_ALBUM_ID   = "PhotoAlbums";
        private static string CABLEBAY_PHOTO_ALL_PHOTO_ID   = "AllPhotos";
        private static string CABLEBAY_PHOTO_TIMES_ID   = "PhotoTimes";

        // wmp type Music / Video / Photo root folder(OID)
        private static string WMP_MUSIC_ROOT_ID = "1";
        private static string WMP_VIDEO_ROOT_ID = "2";
        private static string WMP_PHOTO_ROOT_ID = "3";
        /// <summary>
        /// Belongs to no per-server table. Only getMetroLinkFolderRootID returns it, so the
        /// TYPE_ALL task gets "20" whatever server type was detected.
        /// </summary>
        private static string WMP_FOLDER_ROOT_ID = "20";

        /// <summary>
        /// Besides filling the umpWmp table, the album IDs here are reused by getMetroLinkDefaultID
        /// as its default music and image containers.
        /// </summary>
        private static string WMP_MUSIC_ARTIST_ID = "6";
        private static string WMP_MUSIC_ALBUM_ID = "7";
        private static string WMP_MUSIC_GENRE_ID = "5";
        private static string WMP_MUSIC_ALL_SONGS_ID = "4";
        private static string WMP_MOVIE_ALBUM_ID = "E";
        private static string WMP_MOVIE_ALL_VIDEOS_ID = "8";
        private static string WMP_PHOTO_ALBUM_ID = "D";
        private static string WMP_PHOTO_TIMELINE_ID = "C";
        private static string WMP_PHOTO_ALL_PHOTO_ID = "B";

        // acer dlna2.0 type Music / Video / Photo root folder(OID)
        private static string ACER_DLNA20_MUSIC_ARTIST_ID = "6";
        /// <summary>
        /// The ACER_DLNA20 set has no root IDs of its own. InitConstants points this server's three
        /// folder views at album IDs, so folder and album views open the same container; for
        /// example, a music folder view resolves to "7".
        /// </summary>
        private static string ACER_DLNA20_MUSIC_ALBUM_ID = "7";
        private static string ACER_DLNA20_MUSIC_GENRE_ID = "5";
        private static string ACER_DLNA20_MUSIC_ALL_ID = "4";
        private static string ACER_DLNA20_MOVIE_ALBUM_ID = "15";
        private static string ACER_DLNA20_MOVIE_ALL_VIDEOS_ID = "8";
        private static string ACER_DLNA20_PHOTO_ALBUM_ID = "D";
        private static string ACER_DLNA20_PHOTO_TIMELINE_ID = "C";
        private static string ACER_DLNA20_PHOTO_ALL_PHOTO_ID = "B";

        // iodata dlna RecBox type Music / Video / Photo root folder(OID)
        private static string IODATA_RECBOX_MUSIC_ROOT_ID = "CAT-AUDIO";
        private static string IODATA_RECBOX_VIDEO_ROOT_ID = "CAT-VIDEO";
        private static string IODATA_RECBOX_PHOTO_ROOT_ID = "CAT-IMAGE";

        /// <summary>
        /// Named views of the DMS_IODATA_RECBOX server, used with the CAT-* root IDs above to fill
        /// the umpRecBox table.
        /// </summary>
        private static string IODATA_RECBOX_MUSIC_ARTIST_ID = "CAT-AUDIO-ARTIST";
        private static string IODATA_RECBOX_MUSIC_ALBUM_ID = "CAT-AUDIO-ALBUM";
        private static string IODATA_RECBOX_MUSIC_GENRE_ID = "CAT-AUDIO-GENRE";
        private static string IODATA_RECBOX_MUSIC_ALL_ID = "CAT-AUDIO-ALL";
        private static string IODATA_RECBOX_MOVIE_ALBUM_ID = "CAT-VIDEO-ALBUM";
        private static string IODATA_RECBOX_MOVIE_ALL_VIDEOS_ID = "CAT-VIDEO-ALL";
        private static string IODATA_RECBOX_PHOTO_ALBUM_ID = "CAT-IMAGE-ALBUM";
        private static string IODATA_RECBOX_PHOTO_TIMELINE_ID = "CAT-IMAGE-DATE";
        private static string IODATA_RECBOX_PHOTO_ALL_PHOTO_ID = "CAT-IMAGE-ALL";

        // get media library ContainerID type.
        private enum PATH_TYPE_DLNA
        {
            /// <summary>
            /// NONE (-1) means no view matched, and getDMSContainerID then skips the table lookup.
            /// The other members count up from 0, and each per-server table uses them as keys.
            /// </summary>
            PATH_TYPE_DLNA_NONE = -1,
            PATH_TYPE_DLNA_AUDIO_FOLDERS = 0,   // device AudioType folders.
            PATH_TYPE_DLNA_AUDIO_ARTIST,    // device AudioType artistview.
            PATH_TYPE_DLNA_AUDIO_ALBUM, // device AudioType albumview.
            PATH_TYPE_DLNA_AUDIO_GENRE, // device AudioType genreview.
            PATH_TYPE_DLNA_AUDIO_ALL,   // device AudioType allview.
            PATH_TYPE_DLNA_VIDEO_FOLDERS,   // device VideoType folders.
            PATH_TYPE_DLNA_VIDEO_ALBUM, // device VideoType albumview.
            PATH_TYPE_DLNA_VIDEO_ALL,   // device VideoType allview.
            PATH_TYPE_DLNA_IMAGE_FOLDERS,   // device ImageType folders.
            PATH_TYPE_DLNA_IMAGE_ALBUM, // device ImageType albumview.
            PATH_TYPE_DLNA_IMAGE_TIME,  // device ImageType timesview.
            PATH_TYPE_DLNA_IMAGE_ALL,   // device ImageType allview.
        };

        /// <summary>
        /// Fallback container returned by getDMSRootID, and by getDMSContainerID whenever no table
        /// entry applies.
        /// </summary>
        private static string ROOT_ID = "0";

        /// <summary>
        /// Shared lookup from server-type key to that server's view-to-container table. It starts
        /// empty and is filled only by InitConstants, so lookups made before that find no table.
        /// </summary>
        private static Dictionary<int, Dictionary<PATH_TYPE_DLNA, string>> sContainerIDMaps = new Dictionary<int, Dictionary<PATH_TYPE_DLNA, string>>();

        /// <summary>
        /// Set at the end of InitConstants and empty until then; the two name properties below put
        /// it in front of their configured suffix.
        /// </summary>
        private static string displayName = string.Empty;
        /// <summary>
        /// Returns the current user's display name as the Windows user-profile API reports it;
        /// InitConstants awaits this to set displayName.
        /// </summary>
        public static async Task<string> GetDisplayName()
        {
            var userDisplayName = await UserInformation.GetDisplayNameAsync();

            return userDisplayName;
        }

        private static string _playtoReceverName = string.Empty;
        /// <summary>
        /// The getter builds displayName plus the configured play-to receiver suffix only while the
        /// backing field is empty, then keeps that value. If it is first read before InitConstants
        /// has stored displayName, the cached name holds the suffix alone. Assigning an empty
        /// string makes the next read rebuild it. A null value is returned as null, because null is
        /// not equal to string.Empty.
        /// </summary>
        public static string PlayToReceiverName
        {
            get
            {
                if (_playtoReceverName == string.Empty)
                {
                    _playtoReceverName = displayName + ConfigureDef.playtoreceiver;
                }

                return _playtoReceverName;
            }
            set
            {
                _playtoReceverName = value;
            }
        }
        private static string _OwnDMRName = string.Empty;
        /// <summary>
        /// Uses the same caching as PlayToReceiverName with the configured DMR suffix: the first
        /// read with an empty backing field fixes the value, and assigning an empty string forces a
        /// rebuild on the next read.
        /// </summary>
        public static string OWnDMRName
        {
            get
            {
                if (_OwnDMRName == string.Empty)
                {
                    _OwnDMRName = displayName + ConfigureDef.dmr;
                }

                return _OwnDMRName;
            }
            set
            {
                _OwnDMRName = value;
            }
        }

        /// <summary>
        /// The table building runs synchronously up to the first await, so all four tables are in
        /// sContainerIDMaps when the call returns to its caller. Only displayName arrives later,
        /// and since the method is async void, callers cannot await that step. It must run once: a
        /// second call makes Dictionary.Add throw for a server key that already exists.
        /// </summary>
        public async static void InitConstants()
        {
            // Each table gets twelve entries, one for every PATH_TYPE_DLNA member except NONE, so
            // any view getDMSContainerID selects finds an entry.
            Dictionary<PATH_TYPE_DLNA, string> umpCableBay = new Dictionary<PATH_TYPE_DLNA, string>();
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ARTIST, CABLEBAY_MUSIC_ARTIST_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALBUM, CABLEBAY_MUSIC_ALBUM_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_GENRE, CABLEBAY_MUSIC_GENRE_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALL, CABLEBAY_MUSIC_ALL_SONGS_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALBUM, CABLEBAY_MOVIE_ALBUM_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALL, CABLEBAY_MOVIE_ALL_VIDEOS_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALBUM, CABLEBAY_PHOTO_ALBUM_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_TIME, CABLEBAY_PHOTO_TIMES_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALL, CABLEBAY_PHOTO_ALL_PHOTO_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_FOLDERS, CABLEBAY_VIDEO_ROOT_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_FOLDERS, CABLEBAY_PHOTO_ROOT_ID);
            umpCableBay.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_FOLDERS, CABLEBAY_MUSIC_ROOT_ID);
            sContainerIDMaps.Add(DMS_CABLEBAY, umpCableBay);

            Dictionary<PATH_TYPE_DLNA, string> umpWmp = new Dictionary<PATH_TYPE_DLNA, string>();
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ARTIST, WMP_MUSIC_ARTIST_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALBUM, WMP_MUSIC_ALBUM_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_GENRE, WMP_MUSIC_GENRE_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALL, WMP_MUSIC_ALL_SONGS_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALBUM, WMP_MOVIE_ALBUM_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALL, WMP_MOVIE_ALL_VIDEOS_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALBUM, WMP_PHOTO_ALBUM_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_TIME, WMP_PHOTO_TIMELINE_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALL, WMP_PHOTO_ALL_PHOTO_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_FOLDERS, WMP_VIDEO_ROOT_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_FOLDERS, WMP_PHOTO_ROOT_ID);
            umpWmp.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_FOLDERS, WMP_MUSIC_ROOT_ID);
            sContainerIDMaps.Add(DMS_WMP, umpWmp);

            Dictionary<PATH_TYPE_DLNA, string> umpAcer = new Dictionary<PATH_TYPE_DLNA, string>();
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ARTIST, ACER_DLNA20_MUSIC_ARTIST_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALBUM, ACER_DLNA20_MUSIC_ALBUM_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_GENRE, ACER_DLNA20_MUSIC_GENRE_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALL, ACER_DLNA20_MUSIC_ALL_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALBUM, ACER_DLNA20_MOVIE_ALBUM_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALL, ACER_DLNA20_MOVIE_ALL_VIDEOS_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALBUM, ACER_DLNA20_PHOTO_ALBUM_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_TIME, ACER_DLNA20_PHOTO_TIMELINE_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALL, ACER_DLNA20_PHOTO_ALL_PHOTO_ID);
            // Folder views here reuse the album IDs: video folders map to "15", image folders to
            // "D" and audio folders to "7".
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_FOLDERS, ACER_DLNA20_MOVIE_ALBUM_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_FOLDERS, ACER_DLNA20_PHOTO_ALBUM_ID);
            umpAcer.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_FOLDERS, ACER_DLNA20_MUSIC_ALBUM_ID);
            sContainerIDMaps.Add(DMS_ACER_DLNA20, umpAcer);

            Dictionary<PATH_TYPE_DLNA, string> umpRecBox = new Dictionary<PATH_TYPE_DLNA, string>();
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ARTIST, IODATA_RECBOX_MUSIC_ARTIST_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALBUM, IODATA_RECBOX_MUSIC_ALBUM_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_GENRE, IODATA_RECBOX_MUSIC_GENRE_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALL, IODATA_RECBOX_MUSIC_ALL_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALBUM, IODATA_RECBOX_MOVIE_ALBUM_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALL, IODATA_RECBOX_MOVIE_ALL_VIDEOS_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALBUM, IODATA_RECBOX_PHOTO_ALBUM_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_TIME, IODATA_RECBOX_PHOTO_TIMELINE_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALL, IODATA_RECBOX_PHOTO_ALL_PHOTO_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_FOLDERS, IODATA_RECBOX_VIDEO_ROOT_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_FOLDERS, IODATA_RECBOX_PHOTO_ROOT_ID);
            umpRecBox.Add(PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_FOLDERS, IODATA_RECBOX_MUSIC_ROOT_ID);
            sContainerIDMaps.Add(DMS_IODATA_RECBOX, umpRecBox);

            // This assignment happens after control has already gone back to the caller, so code
            // that runs right after InitConstants may still see an empty displayName.
            displayName = await dlnaContainerIDConstants.GetDisplayName();
        }

        /// <summary>
        /// The checks here must stay in the same order as the matching in getDMSContainerID, so a
        /// server that counts as supported gets its own table. The manufacturer test runs first, so
        /// a Microsoft or gallaRia server wins over a model-name match.
        /// </summary>
        public static bool IsSupportedDMSType(IDlnaDeviceRT device)
        {
            // A null device counts as unsupported.
            if (device == null)
                return false;

            bool ret = false;
            string dmsManufacturerName = device.GetDeviceAttributes().ManufacturerName;
            string dmsModelName = device.GetDeviceAttributes().ModelName;
            // All comparisons are ordinal and ignore case, so a string that differs only in letter
            // case still matches. The last case needs both the manufacturer and the model to
            // match, so a device with only that model string gets false.
            if (dmsManufacturerName.Equals("Microsoft Corporation", StringComparison.OrdinalIgnoreCase))
            {
                ret = true;
            }
            else if (dmsManufacturerName.Equals("gallaRia, Inc.", StringComparison.OrdinalIgnoreCase))
            {
                ret = true;
            }
            else if (dmsModelName.Equals("AcerDLNA2.0", StringComparison.OrdinalIgnoreCase))
            {
                ret = true;
            }
            else if (dmsManufacturerName.Equals("I-O DATA DEVICE, INC.", StringComparison.OrdinalIgnoreCase)
                && dmsModelName.Equals("HVL-AV", StringComparison.OrdinalIgnoreCase))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Returns "0", the same value getDMSContainerID falls back to.
        /// </summary>
        public static string getDMSRootID()
        {
            return ROOT_ID;
        }

        /// <summary>
        /// Resolves the container to open on a device for a given task and view. Example: a device
        /// whose manufacturer matches the second string, asked for TYPE_MUSIC with
        /// TYPE_AUDIOARTIST_VIEW, becomes DMS_CABLEBAY, then PATH_TYPE_DLNA_AUDIO_ARTIST, and
        /// returns "MusicArtist". An unrecognised device asked for TYPE_IMAGE with
        /// TYPE_GROUPBYDATE_VIEW falls back to the DMS_WMP table and returns "C".
        /// </summary>
        public static string getDMSContainerID(IDlnaDeviceRT device, eTaskType eType, eViewType eViewType)
        {
            // selected device category
            string dmsManufacturerName = device.GetDeviceAttributes().ManufacturerName;
            // The chain below mirrors IsSupportedDMSType, so a device that method rejects still
            // gets the DMS_WMP table here rather than no table.
            string dmsModelName = device.GetDeviceAttributes().ModelName;

            // windows media player sharing is the default
            int dmsType = DMS_WMP;
            if (dmsManufacturerName.Equals("Microsoft Corporation", StringComparison.OrdinalIgnoreCase))
            {
                dmsType = DMS_WMP;
            }
            else if (dmsManufacturerName.Equals("gallaRia, Inc.", StringComparison.OrdinalIgnoreCase))
            {
                dmsType = DMS_CABLEBAY;
            }
            else if (dmsModelName.Equals("AcerDLNA2.0", StringComparison.OrdinalIgnoreCase))
            {
                dmsType = DMS_ACER_DLNA20;
            }
            else if (dmsManufacturerName.Equals("I-O DATA DEVICE, INC.", StringComparison.OrdinalIgnoreCase)
                && dmsModelName.Equals("HVL-AV", StringComparison.OrdinalIgnoreCase))
            {
                dmsType = DMS_IODATA_RECBOX;
            }

            // ump is null only when InitConstants has not run, because every dmsType chosen above
            // has a table; in that case the method returns ROOT_ID.
            Dictionary<PATH_TYPE_DLNA, string> ump;
            sContainerIDMaps.TryGetValue(dmsType, out ump);
            if (ump != null)
            {
                // Stays NONE for any task and view pair the switches do not list, such as
                // TYPE_VIDEO with TYPE_GROUPBYDATE_VIEW; that leads to ROOT_ID.
                PATH_TYPE_DLNA pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_NONE;

                // get dms menu enum.
                if (eType == eTaskType.TYPE_IMAGE)
                {
                    switch (eViewType)
                    {
                        case eViewType.TYPE_FOLDER_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_FOLDERS;
                            break;
                        case eViewType.TYPE_MEDIAS_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_ALL;
                            break;
                        case eViewType.TYPE_GROUPBYDATE_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_IMAGE_TIME;
                            break;
                        default:
                            break;
                    }
                }
                else if (eType == eTaskType.TYPE_VIDEO)
                {
                    switch (eViewType)
                    {
                        case eViewType.TYPE_FOLDER_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_FOLDERS;
                            break;
                        case eViewType.TYPE_MEDIAS_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_VIDEO_ALL;
                            break;
                        default:
                            break;
                    }
                }
                else if (eType == eTaskType.TYPE_MUSIC)
                {
                    switch (eViewType)
                    {
                        case eViewType.TYPE_FOLDER_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_FOLDERS;
                            break;
                        case eViewType.TYPE_MEDIAS_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALL;
                            break;
                        case eViewType.TYPE_AUDIOABLUM_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ALBUM;
                            break;
                        case eViewType.TYPE_AUDIOARTIST_VIEW:
                            pathType = PATH_TYPE_DLNA.PATH_TYPE_DLNA_AUDIO_ARTIST;
                            break;
                        default:
                            break;
                    }
                }
                else if(eType == eTaskType.TYPE_ALL)
                {
                    // TYPE_ALL ignores the server type and the view and returns "20". This happens
                    // only after a table was found, so before InitConstants runs, TYPE_ALL gets
                    // "0" instead.
                    return getMetroLinkFolderRootID();
                }

                // A matched view whose key were missing from the table would leave containerID
                // null and also fall through to ROOT_ID.
                if (pathType != PATH_TYPE_DLNA.PATH_TYPE_DLNA_NONE)
                {
                    string containerID = null;
                    ump.TryGetValue(pathType, out containerID);
                    if (containerID != null)
                    {
                        return containerID;
                    }
                }
            }

            // Reached for unmatched views, missing entries or an empty sContainerIDMaps. Every
            // path through the method returns a non-null ID.
            return ROOT_ID;
        }

        /// <summary>
        /// Gives a default container per task without looking at any device or table. Video gets a
        /// fixed path-style ID, music and images reuse the DMS_WMP album IDs ("7" and "D"),
        /// TYPE_ALL gets "20", and any other task keeps the root ID "0". It reads only constant
        /// fields, so it works before InitConstants runs.
        /// </summary>
        public static string getMetroLinkDefaultID(eTaskType taskType)
        {
            string containerID = getDMSRootID();

            switch (taskType)
            {
                case eTaskType.TYPE_VIDEO:
                    containerID = "Video@0/Folder@Video";
                    break;
                case eTaskType.TYPE_MUSIC:
                    containerID = WMP_MUSIC_ALBUM_ID;
                    break;
                case eTaskType.TYPE_IMAGE:
                    containerID = WMP_PHOTO_ALBUM_ID;
                    break;
                case eTaskType.TYPE_ALL:
                    containerID = getMetroLinkFolderRootID();
                    break;
                default:
                    break;
            }

            return containerID;
        }

        //metrolink folder root id
        public static string getMetroLinkFolderRootID()
        {
            // Returns the same "20" whether called directly, from getDMSContainerID for TYPE_ALL,
            // or from getMetroLinkDefaultID.
            return WMP_FOLDER_ROOT_ID;
        }
    }
}
