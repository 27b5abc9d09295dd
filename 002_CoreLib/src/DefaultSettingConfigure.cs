/*
 * Supplies the fallback values that SettingConfigure uses when a setting has never been stored.
 * One shared instance is created the first time the type is used, and the private constructor
 * keeps it the only one. Most members return a fixed constant and have no setter. The four
 * per-kind download paths differ: each is a user-name/folder pair that
 * SettingConfigure.GetPathValue finds by property name through reflection. Those pairs stay
 * writable, so assigning one changes the default for every later lookup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Windows.System.Display;

namespace CoreLib
{
    public sealed class DefaultSettingConfigure
    {
        /// <summary>
        /// This is built during type initialization, when the field initializers below read
        /// SettingConfigure._currentUserName. The user name inside the four path pairs is whatever
        /// that field held at that moment, and a later change to it does not reach these pairs.
        /// </summary>
        private static readonly DefaultSettingConfigure _defaultSettingcs = new DefaultSettingConfigure();
        private DefaultSettingConfigure()
        {

        }
        public static DefaultSettingConfigure defaultSettingcs
        {
            get
            {
                return _defaultSettingcs;
            }
        }

        /// <summary>
        /// The key is a user name and the value is a folder. GetPathValue fetches these pairs by
        /// the property names PhotoDownloadPath, VideoDownloadPath, DocDownloadPath and
        /// MusicDownloadPath, so renaming a property breaks the lookup for the setting key of the
        /// same name.
        /// </summary>
        private KeyValuePair<String, String> photoDownloadPath = new KeyValuePair<string, string>(SettingConfigure._currentUserName, @"c:\lcserviceTempPath");
        private KeyValuePair<string, string> videoDownloadPath = new KeyValuePair<string, string>(SettingConfigure._currentUserName, @"c:\lcserviceTempPath");
        private KeyValuePair<string, string> docDownloadPath = new KeyValuePair<string, string>(SettingConfigure._currentUserName, @"c:\lcserviceTempPath");
        private KeyValuePair<string, string> musicDownloadPath = new KeyValuePair<string, string>(SettingConfigure._currentUserName, @"c:\lcserviceTempPath");
        /// <summary>
        /// This one is a plain string rather than a user/folder pair, so it cannot be read through
        /// GetPathValue, which casts the property value to KeyValuePair&lt;string,string&gt;.
        /// </summary>
        private string audioDownloadPath = @"c:\lcserviceTempPath";
        
        public KeyValuePair<String, String> VideoDownloadPath
        {
            get
            {
                return videoDownloadPath;
            }
            set
            {
                // The pair is replaced on the shared instance, so every later GetPathValue call
                // for VideoDownloadPath uses the new user and folder as its default; the same
                // holds for the other three pair setters.
                videoDownloadPath = value;
            }
        }

        public KeyValuePair<String, String> DocDownloadPath
        {
            get
            {
                return docDownloadPath;
            }
            set
            {
                docDownloadPath = value;
            }
        }

        public KeyValuePair<String, String> MusicDownloadPath
        {
            get
            {
                return musicDownloadPath;
            }
            set
            {
                musicDownloadPath =value;
            }
        }

        /// <summary>
        /// From here on, each member returns a constant on every call. SettingConfigure stores that
        /// constant the first time the matching setting is read, and SetDefaultValue copies some of
        /// them back.
        /// </summary>
        public bool FileTransferNotificationEnabled
        {
            get
            {
                return true;
            }
        }

        public bool ClipboardTransferNotificationEnabled
        {
            get
            {
                return true;
            }
        }

        public string AudioDownloadPath
        {
            get
            {
                return audioDownloadPath;
            }
            set
            {
                audioDownloadPath = value;
            }
        }

        public KeyValuePair<String, String> PhotoDownloadPath
        {
            get
            {
                return photoDownloadPath;
            }
            set
            {
                photoDownloadPath = value;
            }
        }

        public eumVideoEffectMode ResolutionPlusMode
        {
            get
            {
                // SettingConfigure seeds its ResolutionPlusMode setting with this value converted
                // to int, not with the enum value itself.
                return eumVideoEffectMode.Normal;
            }
        }

        public String SerialId
        {
            get
            {
                return string.Empty;
            }
        }

        public bool AutoSync
        {
            get
            {
                return false;
            }
        }

        public bool AutoAccept
        {
            get
            {
                return false;
            }
        }

        public bool ResumeMode
        {
            get
            {
                return false;
            }
        }

        public bool DMREnabled
        {
            get
            {
                return true;
            }
        }

        public int SlideShowIntervalIndex
        {
            get
            {
                return 0;
            }
        }

        public bool FirstTimeToUseCamera
        {
            get
            {
                return true;
            }
        }

        public UInt64 DownloadWarningSize
        {
            get
            {
                // The expression is evaluated in int arithmetic as 200 × 1,048,576 = 209,715,200,
                // which fits in int, and is then widened to UInt64. SettingConfigure stores it as
                // a UInt64 and reads it back with a ulong cast.
                return 200 * 1024 * 1024;
            }
        }

        public bool SkipDonotShowAgainMsg
        {
            get
            {
                return false;
            }
        }

        public bool DonotShowBetaMsgAgain
        {
            get
            {
                return false;
            }
        }

        public int VideoResolutionIndex
        {
            get
            {
                return 1;
            }
        }

        public bool RendererEnabled
        {
            get
            {
                return false;
            }
        }

        public bool RendererAutoAcceptEnabled
        {
            get
            {
                return true;
            }
        }

        public int RendererMode
        {
            get
            {
                return 0;
            }
        }

        public double PlaybackVolume
        {
            get
            {
                return 50.0;
            }
        }

        public bool LoadAllInfo
        {
            get
            {
                return false;
            }
        }

        public bool SupportDB
        {
            get
            {
                return true;
            }
        }
    }
}
