/*
 * Gathers the shared enums, structs and constants for media sources, views, playback and tasks,
 * plus three static helpers that classify values of them. SourceFromNetWork and IsGroupView map an
 * enum value to a yes or no answer. CheckAllEnglishCharacter tests a string's UTF-16 encoding.
 * Several enums set explicit values, so their numbers are not simply member positions.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

using System.Runtime.InteropServices;

using Windows.Storage;
using Windows.Storage.FileProperties;

namespace CoreLib
{
    public class MediaLibraryDef
    {

        /// <summary>
        /// Sequential layout keeps the fields in declared order when the struct is marshalled to
        /// native code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// user-defined data
            /// </summary>
            public uint dwData;
            /// <summary>
            /// sizeof(data)
            /// </summary>
            public uint cbData;

            /// <summary>
            /// Copy message.usually Data~
            /// </summary>
            public String lpData;


        }

        /// <summary>
        /// UPDATE UI Listview Scenerio
        /// </summary>
        public enum NFC_Scenerio_Type
        {

            /// <summary>
            /// Transfer --default
            /// </summary>
            Transfer = 0,
            /// <summary>
            /// DMR playback 
            /// </summary>
            DMRPlayback = 1

        };
        public enum NFC_UI_STATES
        {
            /// <summary>
            /// Others is -1, below the remaining states, which run from 0 to 7.
            /// </summary>
            Others = -1,
            Browsing = 0,
            Selection = 1,
            DMPPlayback = 2,
            Transfer = 3,
            DMRPlayback = 4,
            DMCPlayback = 5,
            ParingDevice = 6,
            DMRStandbyMode = 7
        }

        public enum NFC_TUTORIAL_MAiNTYPE
        {

            /// <summary>
            /// Mobile To PC
            /// </summary>                     
            TYPE_MOBILE_TO_PC = 0,
            /// <summary>
            /// PC To Mobile
            /// </summary>
            TYPE_PC_TO_MOBILE = 1,

            /// <summary>
            /// TYPE_NONE is 3, so the value 2 belongs to no member.
            /// </summary>
            TYPE_NONE = 3

        };

        public enum Playback_From_ViewType
        {
            DEFAULTLIBRARY_VIEW = 0,
            SEARCH_VIEW = 1,
            DOWNLOAD_VIEW = 2,
            WEB_URL = 3,
            OpenWith_Command = 4
        }

        public enum ePlayType
        {
            DMP_Play, DMC_Play, DMR_MSPlayTo, DMR_GallariaPlay, DMP_URL_PLAY, DMP_OPENWITH
        }

        public enum eShareScenerio
        {
            Share_Image_info,
            Share_Music_info,
            Share_Video_info,
            Share_Info,
            Share_None
        }

        /// <summary>
        /// MediaView 宣告
        /// </summary>
        public enum Source_Type
        {
            Local_Media = 0,
            SkyDrive_Media,
            Dlna_Media,
            eHG_Media,
            All_Media,
            Removable_media,
            Camera,
            NAS,

            /// <summary>
            /// NoType is 100, apart from the other sources, which run from 0 (Local_Media) to 7
            /// (NAS).
            /// </summary>
            NoType = 100
        };

        public enum ePlayQueueType
        {
            Image_Queue, Music_Queue, Video_Queue, Doc_queue, NoneMedia_Queue

        };

        public struct sPlaybackData
        {
            public int dmrIndex;
            public bool bLocalPlayback;
            public ePlayQueueType ePqtype;
        };

        public enum eTaskType
        {
            TYPE_IMAGE,
            TYPE_MUSIC,
            TYPE_VIDEO,
            TYPE_DOC,
            /// <summary>
            /// The first four members take 0 to 3 and TYPE_TV is 5, so 4 is unused. The members
            /// after TYPE_TV continue from 6 (TYPE_ALL) up to 15 (TYPE_NO).
            /// </summary>
            TYPE_TV = 5,
            TYPE_ALL,
            TYPE_Search,
            TYPE_MobileInfor,
            TYPE_Apps,
            TYPE_CallLogs,
            TYPE_Camera,
            TYPE_Contacts,
            TYPE_MessageContacts,
            TYPE_Messages,
            TYPE_NO
        };

        public enum eTaskTypeStatus
        {
            TYPE_IMAGE,
            TYPE_MUSIC,
            TYPE_VIDEO_NORMAL,
            TYPE_VIDEO_HIGHLIGHT,
            TYPE_VIDEO_PRESSED,
            TYPE_VIDEO_DISABLED
        };

        public enum eTransferType
        {
            TYPE_INPROGRESS_VIEW,
            TYPE_COMPLETE_VIEW,
        };

        public enum eSearchType
        {
            TYPE_SEARCH_ALL,
            TYPE_SEARCH_VIDEO,
            TYPE_SEARCH_MUSIC,
            TYPE_SEARCH_IMAGE
        };

        public enum eViewType
        {
            TYPE_FOLDER_VIEW,
            TYPE_MEDIAS_VIEW,
            TYPE_AUDIOPLAYLIST_VIEW,
            TYPE_AUDIOARTIST_VIEW,
            TYPE_ARTIST_ALBUM_VIEW,
            TYPE_ARTIST_SONGS_VIEW,
            TYPE_AUDIOABLUM_VIEW,
            TYPE_ABLUMSONGS_VIEW,
            TYPE_GROUPBYDATE_VIEW,
            TYPE_DATEBYSUB_VIEW,
            TYPE_CAMERAROLL_VIEW,
            TYPE_CALENDAR_VIEW,
            TYPE_CALENDAR_DAY_VIEW,
            TYPE_VIDEO_ALBUM_VIEW,
            TYPE_PHOTO_ALBUM_VIEW,

            TYPE_Search_View,

            /// <summary>
            /// TYPE_NO is fixed at 100, while the other members run from 0 to 15
            /// (TYPE_Search_View).
            /// </summary>
            TYPE_NO = 100,


        };

        public enum eSkinStyle
        {
            TYPE_NORMAL,TYPE_RED
        };

        public enum eDMREventType
        {
            DurationChanged_Event, Ended_Event, Error_Event,
            LoadedMetadata_Event,
            Paused_Event, Playing_Event, RateChanged_Event, Seeked_Event, Seeking_Event,
            Stopped_Event,
            TimeUpdate_Event, VolueChanged_Event
        }

        public const string Prop_MainView = "MainView";
        /// <summary>
        /// Ticks in one millisecond.
        /// </summary>
        public const long Ticks_1_MillionSeconds = TimeSpan.TicksPerMillisecond;
        /// <summary>
        /// Only eHG_Media, Dlna_Media and SkyDrive_Media count as network sources. Local_Media,
        /// All_Media, Removable_media, Camera, NAS and NoType all return false.
        /// </summary>
        public static bool SourceFromNetWork(Source_Type sourceType)
        {
            var result = false;

            if (sourceType == Source_Type.eHG_Media || 
                sourceType == Source_Type.Dlna_Media ||
                sourceType == Source_Type.SkyDrive_Media)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Encodes with Encoding.Unicode (UTF-16 little-endian), where each character takes two
        /// bytes and the second is the high byte. It returns true only if every high byte is zero.
        /// For example, 'ab' gives 61 00 62 00, both checked bytes are 0, so the result is true;
        /// U+4E2D gives 2D 4E and fails on 4E. Any code unit up to 0xFF passes, e.g. 'é' (E9 00).
        /// An empty string returns true, and a null string makes GetBytes throw.
        /// </summary>
        public static bool CheckAllEnglishCharacter(string str)
        {
            bool isEnglish = true;
            byte[] _ssb = System.Text.Encoding.Unicode.GetBytes(str);
            for (int i = 0; i < _ssb.Length; i++)
            {
                // This increment plus the loop's own makes i visit only the odd indexes 1, 3, 5
                // and so on, which hold the high bytes.
                i++; /// English charecter only one byte
                if (_ssb[i] != 0)
                {
                    isEnglish = false;
                    break;
                }
                else
                {
                    isEnglish = true;
                }
            }
            return isEnglish;
        }

        /// <summary>
        /// Treats every view as grouped except TYPE_MEDIAS_VIEW and TYPE_Search_View, so TYPE_NO
        /// and any unlisted value also return true.
        /// </summary>
        public static bool IsGroupView(eViewType viewType)
        {
            bool isGroupView = true;

            if (viewType == eViewType.TYPE_MEDIAS_VIEW || viewType == eViewType.TYPE_Search_View)
            {
                isGroupView = false;
            }

            return isGroupView;
        }
    }
}
