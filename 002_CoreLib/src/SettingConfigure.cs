/*
 * Keeps the application's per-user settings in the .NET ApplicationSettingsBase store, reading and
 * writing each value by the name of its property. One shared instance is exposed through
 * SettingConf. Ordinary settings are read through GetLoacalSettingsValues, which stores a default
 * from DefaultSettingConfigure or a literal when nothing is saved yet. They are written through
 * SaveLocalSettingsValue, which assigns the value and calls Save. The four download-path settings
 * instead store a JSON object that maps user names to folders. CreatePathValue merges the current
 * user's folder into that object, and GetPathValue reads it after adding the default pair.
 * _currentUserName keys both the stored maps and the default pairs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.Serialization.Json;
using Windows.Storage;

namespace CoreLib
{
    /// <summary>
    /// ApplicationSettingsBase resolves its string indexer by settings-property name, and
    /// properties marked UserScopedSetting become those settings. Every key string passed to
    /// this[...] below must therefore equal one of these property names exactly.
    /// </summary>
    public sealed class SettingConfigure : ApplicationSettingsBase
    {
        private static readonly SettingConfigure _settingConf = new SettingConfigure();
        /// <summary>
        /// This is read at call time by CreatePathValue and by GetPathValue when no user name is
        /// given. DefaultSettingConfigure's field initializers also read it, but only once.
        /// </summary>
        public static String _currentUserName = string.Empty;
        /// <summary>
        /// The constructor is private, so SettingConf is the only instance and every caller shares
        /// one settings store.
        /// </summary>
        private SettingConfigure()
        {

        }
        public static SettingConfigure SettingConf
        {
            get
            {
                return _settingConf;
            }
        }
        ApplicationDataContainer localSettings = null;

        /// <summary>
        /// Assigns through the ApplicationSettingsBase indexer and then calls Save, which persists
        /// the user-scoped settings. Every setter in the class goes through here, so each
        /// assignment is written out immediately rather than batched.
        /// </summary>
        private void SaveLocalSettingsValue(string key, object value)
        {
            if (this[key] == null || this[key] != value)
            {
                this[key] = value;
                Save();
            }
        }

        /// <summary>
        /// Seeds a missing value lazily: if nothing is stored and defaultValue is non-null, the
        /// default is saved first, so the first read of a fresh setting also writes to the store.
        /// The result is a boxed object, and callers unbox it with a cast that must match the
        /// stored runtime type exactly. For example, DownloadWarningSize seeds a UInt64 and reads
        /// it back as ulong.
        /// </summary>
        private object GetLoacalSettingsValues(string key, object defaultValue)
        {
            if (this[key] == null && defaultValue != null)
            {
                SaveLocalSettingsValue(key, defaultValue);
            }
            return this[key];
        }

        /// <summary>
        /// The getter of each path property is private, so other code reads a path through
        /// GetPathValue, which also accepts a specific user name. The setter replaces only the
        /// current user's folder inside the stored map.
        /// </summary>
        [UserScopedSetting()]
        public string PhotoDownloadPath
        {
            private get
            {
                // The stored value is the JSON form that the setter writes; GetPathValue reads the
                // current user's entry from it, filling in the default pair when it is missing.
                return GetPathValue("PhotoDownloadPath");
            }
            set
            {
                // CreatePathValue only builds the merged JSON text; persisting it is left to
                // SaveLocalSettingsValue.
                SaveLocalSettingsValue("PhotoDownloadPath", CreatePathValue("PhotoDownloadPath", value));
            }
        }
        [UserScopedSetting()]
        public string VideoDownloadPath
        {
            private get
            {
                return GetPathValue("VideoDownloadPath");
            }
            set
            {
                SaveLocalSettingsValue("VideoDownloadPath", CreatePathValue("VideoDownloadPath", value));
            }
        }
        [UserScopedSetting()]
        public string DocDownloadPath
        {
            private get
            {
                return GetPathValue("DocDownloadPath");
            }
            set
            {
                SaveLocalSettingsValue("DocDownloadPath", CreatePathValue("DocDownloadPath", value));
            }
        }

        [UserScopedSetting()]
        public string MusicDownloadPath
        {
            private get
            {
                return GetPathValue("MusicDownloadPath");
            }
            set
            {
                SaveLocalSettingsValue("MusicDownloadPath", CreatePathValue("MusicDownloadPath", value));
            }
        }

        public string GetPathValue(string key, string userName = null)
        {
            // Reflection reads the DefaultSettingConfigure property whose name equals key. The key
            // must therefore name one of its KeyValuePair<string,string> properties: an unknown
            // name makes GetProperty return null and the call throw, and AudioDownloadPath fails
            // the cast because it is a plain string.
            var ks = (KeyValuePair<string, string>)typeof(DefaultSettingConfigure).GetProperty(key).GetValue(DefaultSettingConfigure.defaultSettingcs);
            Dictionary<string, string> ds = null;
            // When a map is already stored, every existing user's entry is kept. The default pair
            // is added only when its user has no entry, so a folder already saved for that user is
            // never overwritten here.
            if (this[key] != null)
            {
                ds = JSON.parse<Dictionary<string, string>>((string)this[key]);
                if (!ds.ContainsKey(ks.Key))
                {
                    ds.Add(ks.Key, ks.Value);
                }
            }
            else
            {
                // When nothing has been stored yet, the map starts with just the default pair.
                ds = new Dictionary<string, string>();
                ds.Add(ks.Key, ks.Value);
            }
            // The map is written back only when its serialized text differs from what is stored,
            // so a read that added nothing does not call Save. For example, if the stored map is
            // {"userA":"d:\\pics"} and the default pair belongs to userB, the map gains a userB
            // entry with the default folder, the text changes, and it is saved.
            var v = JSON.stringify(ds, false);
            if (this[key] == null || (string)this[key] != v)
            {
                this[key] = v;
                Save();
            }

            // Falls back to the default folder when the requested user has no entry and is not the
            // user the default pair was built for.
            string path;
            // A null userName means the current user. For example,
            // GetPathValue("PhotoDownloadPath", "userA") returns userA's stored folder even when
            // userA is not the current user.
            return ds.TryGetValue(userName == null ? _currentUserName : userName, out path) ? path : ks.Value;
        }

        /// <summary>
        /// Builds the new JSON text for key with the current user's folder set to value, adding or
        /// replacing that user's entry and leaving every other user's entry as it was. Unlike
        /// GetPathValue, it neither adds the DefaultSettingConfigure pair nor saves anything.
        /// </summary>
        private String CreatePathValue(string key, string value)
        {
            var kp = new KeyValuePair<string, string>(_currentUserName, value);
            Dictionary<string, string> ds = null;
            if (this[key] != null)
            {
                ds = JSON.parse<Dictionary<string, string>>((string)this[key]);
                if (!ds.ContainsKey(kp.Key))
                {
                    ds.Add(kp.Key, kp.Value);
                }
                else
                {
                    ds[kp.Key] = kp.Value;
                }
            }
            else
            {
                ds = new Dictionary<string, string>();
                ds.Add(kp.Key, kp.Value);
            }
            return JSON.stringify(ds, false);
        }

        /// <summary>
        /// Every getter from here on follows one pattern: it seeds the DefaultSettingConfigure
        /// value or a literal on the first read, then unboxes the stored object. Every setter saves
        /// straight away.
        /// </summary>
        [UserScopedSetting()]
        public bool FileTransferNotificationEnabled
        {
            get
            {
                return (bool)GetLoacalSettingsValues("FileTransferNotificationEnabled", DefaultSettingConfigure.defaultSettingcs.FileTransferNotificationEnabled);
            }
            set
            {
                SaveLocalSettingsValue("FileTransferNotificationEnabled", value);
            }
        }

        [UserScopedSetting()]
        public bool ClipboardTransferNotificationEnabled
        {
            get
            {
                return (bool)GetLoacalSettingsValues("ClipboardTransferNotificationEnabled", DefaultSettingConfigure.defaultSettingcs.ClipboardTransferNotificationEnabled);
            }
            set
            {
                SaveLocalSettingsValue("ClipboardTransferNotificationEnabled", value);
            }
        }

        [UserScopedSetting()]
        public eumVideoEffectMode ResolutionPlusMode
        {
            get
            {
                // The default is stored as its int value, while the setter stores the enum value.
                // The getter casts whichever object is stored back to eumVideoEffectMode.
                return (eumVideoEffectMode)GetLoacalSettingsValues("ResolutionPlusMode", (int)DefaultSettingConfigure.defaultSettingcs.ResolutionPlusMode);
            }
            set
            {
                SaveLocalSettingsValue("ResolutionPlusMode", value);
            }
        }

        [UserScopedSetting()]
        public string SerialId
        {
            get
            {
                return (string)GetLoacalSettingsValues("SerialId", DefaultSettingConfigure.defaultSettingcs.SerialId);
            }
            set
            {
                SaveLocalSettingsValue("SerialId", value);
            }
        }
        [UserScopedSetting()]
        public bool ResumeMode
        {
            get
            {
                return (bool)GetLoacalSettingsValues("ResumeMode", DefaultSettingConfigure.defaultSettingcs.ResumeMode);
            }
            set
            {
                SaveLocalSettingsValue("ResumeMode", value);
            }
        }

        [UserScopedSetting()]
        public bool AutoSync
        {
            get
            {
                return (bool)GetLoacalSettingsValues("AutoSync", DefaultSettingConfigure.defaultSettingcs.AutoSync);
            }
            set
            {
                SaveLocalSettingsValue("AutoSync", value);
            }
        }

        [UserScopedSetting()]
        public int SlideShowIntervalIndex
        {
            get
            {
                return (int)GetLoacalSettingsValues("SlideShowIntervalIndex", DefaultSettingConfigure.defaultSettingcs.SlideShowIntervalIndex);
            }
            set
            {
                SaveLocalSettingsValue("SlideShowIntervalIndex", value);
            }
        }

        [UserScopedSetting()]
        public bool FirstTimeToUseCamera
        {
            get
            {
                return (bool)GetLoacalSettingsValues("FirstTimeToUseCamera", DefaultSettingConfigure.defaultSettingcs.FirstTimeToUseCamera);
            }
            set
            {
                SaveLocalSettingsValue("FirstTimeToUseCamera", value);
            }
        }

        [UserScopedSetting()]
        public ulong DownloadWarningSize
        {
            get
            {
                // The seeded default is a UInt64 (209,715,200), so the stored box matches the
                // (ulong) unboxing cast here.
                return (ulong)GetLoacalSettingsValues("DownloadWarningSize", DefaultSettingConfigure.defaultSettingcs.DownloadWarningSize);
            }
            set
            {
                SaveLocalSettingsValue("DownloadWarningSize", value);
            }
        }

        [UserScopedSetting()]
        public bool SkipDonotShowAgainMsg
        {
            get
            {
                return (bool)GetLoacalSettingsValues("SkipDonotShowAgainMsg", DefaultSettingConfigure.defaultSettingcs.SkipDonotShowAgainMsg);
            }
            set
            {
                SaveLocalSettingsValue("SkipDonotShowAgainMsg", value);
            }
        }

        [UserScopedSetting()]
        public bool DonotShowBetaMsgAgain
        {
            get
            {
                return (bool)GetLoacalSettingsValues("DonotShowBetaMsgAgain", DefaultSettingConfigure.defaultSettingcs.DonotShowBetaMsgAgain);
            }
            set
            {
                SaveLocalSettingsValue("DonotShowBetaMsgAgain", value);
            }
        }

        [UserScopedSetting()]
        public bool DonotShowFreeMsgAgain
        {
            get
            {
                // This setting is seeded from the DonotShowBetaMsgAgain default (false), since
                // DefaultSettingConfigure has no member with this name.
                return (bool)GetLoacalSettingsValues("DonotShowFreeMsgAgain", DefaultSettingConfigure.defaultSettingcs.DonotShowBetaMsgAgain);
            }
            set
            {
                SaveLocalSettingsValue("DonotShowFreeMsgAgain", value);
            }
        }

        [UserScopedSetting()]
        public int SavedAccount
        {
            get
            {
                // The literal 2 is stored on the first read when nothing is saved, and is returned
                // from then on until the setter replaces it.
                return (int)GetLoacalSettingsValues("SavedAccount", 2);
            }
            set
            {
                SaveLocalSettingsValue("SavedAccount", value);
            }
        }

        [UserScopedSetting()]
        public string SavedBundleId
        {
            get
            {
                return (string)GetLoacalSettingsValues("SavedBundleId", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("SavedBundleId", value);
            }
        }

        [UserScopedSetting()]
        public int VideoResolutionIndex
        {
            get
            {
                return (int)GetLoacalSettingsValues("VideoResolutionIndex", DefaultSettingConfigure.defaultSettingcs.VideoResolutionIndex);
            }
            set
            {
                SaveLocalSettingsValue("VideoResolutionIndex", value);
            }
        }

        /// <summary>
        /// Resets nine settings to their DefaultSettingConfigure values: AutoSync,
        /// DownloadWarningSize, VideoResolutionIndex, SkipDonotShowAgainMsg, ResumeMode,
        /// SlideShowIntervalIndex and the three renderer settings. Paths, notification flags,
        /// pairing data and lock-screen values keep what is stored. Each assignment goes through
        /// its setter, so Save can run once per setting.
        /// </summary>
        public void SetDefaultValue()
        {
            AutoSync = DefaultSettingConfigure.defaultSettingcs.AutoSync;
            DownloadWarningSize = DefaultSettingConfigure.defaultSettingcs.DownloadWarningSize;
            VideoResolutionIndex = DefaultSettingConfigure.defaultSettingcs.VideoResolutionIndex;
            SkipDonotShowAgainMsg = DefaultSettingConfigure.defaultSettingcs.SkipDonotShowAgainMsg;
            ResumeMode = DefaultSettingConfigure.defaultSettingcs.ResumeMode;
            SlideShowIntervalIndex = DefaultSettingConfigure.defaultSettingcs.SlideShowIntervalIndex;
            // This sets the mode on the shared ResolutionPlus instance directly; the stored
            // ResolutionPlusMode setting is not assigned and keeps its value.
            ResolutionPlus.SharedInstance.VideoEffectMode = eumVideoEffectMode.Normal;

            //Renderer 
            RendererEnabled = DefaultSettingConfigure.defaultSettingcs.RendererEnabled;
            RendererMode = DefaultSettingConfigure.defaultSettingcs.RendererMode;
            RendererAutoAcceptEnabled = DefaultSettingConfigure.defaultSettingcs.RendererAutoAcceptEnabled;
        }

        [UserScopedSetting()]
        public bool RendererEnabled
        {
            get
            {
                return (bool)GetLoacalSettingsValues("RendererEnabled", DefaultSettingConfigure.defaultSettingcs.RendererEnabled);
            }
            set
            {
                SaveLocalSettingsValue("RendererEnabled", value);
            }
        }

        [UserScopedSetting()]
        public bool RendererAutoAcceptEnabled
        {
            get
            {
                return (bool)GetLoacalSettingsValues("RendererAutoAcceptEnabled", DefaultSettingConfigure.defaultSettingcs.RendererAutoAcceptEnabled);
            }
            set
            {
                SaveLocalSettingsValue("RendererAutoAcceptEnabled", value);
            }
        }

        [UserScopedSetting()]
        public int RendererMode
        {
            get
            {
                return (int)GetLoacalSettingsValues("RendererMode", DefaultSettingConfigure.defaultSettingcs.RendererMode);
            }
            set
            {
                SaveLocalSettingsValue("RendererMode", value);
            }
        }

        [UserScopedSetting()]
        public string RendererDmrName
        {
            get
            {
                return (string)GetLoacalSettingsValues("RendererDmrName", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("RendererDmrName", value);
            }
        }

        [UserScopedSetting()]
        public string RendererPlayToName
        {
            get
            {
                return (string)GetLoacalSettingsValues("RendererPlayToName", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("RendererPlayToName", value);
            }
        }

        [UserScopedSetting()]
        public double PlaybackVolume
        {
            get
            {
                // The default is cast to double so that the stored box has the same type the
                // getter unboxes.
                return (double)GetLoacalSettingsValues("PlaybackVolume", (double)DefaultSettingConfigure.defaultSettingcs.PlaybackVolume);
            }
            set
            {
                SaveLocalSettingsValue("PlaybackVolume", value);
            }
        }

        [UserScopedSetting()]
        public bool LoadAllInfo
        {
            get
            {
                return (bool)GetLoacalSettingsValues("LoadAllInfo", DefaultSettingConfigure.defaultSettingcs.LoadAllInfo);
            }
            set
            {
                SaveLocalSettingsValue("LoadAllInfo", value);
            }
        }

        [UserScopedSetting()]
        public bool SupportDB
        {
            get
            {
                return (bool)GetLoacalSettingsValues("SupportDB", DefaultSettingConfigure.defaultSettingcs.SupportDB);
            }
            set
            {
                SaveLocalSettingsValue("SupportDB", value);
            }
        }

        [UserScopedSetting()]
        public string LastPairedDevice
        {
            get
            {
                return (string)GetLoacalSettingsValues("LastPairedDevice", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("LastPairedDevice", value);
            }
        }

        [UserScopedSetting()]
        public string LastPairedUser
        {
            get
            {
                return (string)GetLoacalSettingsValues("LastPairedUser", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("LastPairedUser", value);
            }
        }

        [UserScopedSetting()]
        public string LastPairedDevModleName
        {
            get
            {
                return (string)GetLoacalSettingsValues("LastPairedDevModleName", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("LastPairedDevModleName", value);
            }
        }

        [UserScopedSetting()]
        public string LastPairedDevOSVersion
        {
            get
            {
                return (string)GetLoacalSettingsValues("LastPairedDevOSVersion", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("LastPairedDevOSVersion", value);
            }
        }

        [UserScopedSetting()]
        public int LastPairedAndroidOSVersion
        {
            get
            {
                // The literal 0 is stored on the first read and is then returned until a paired
                // device's version is assigned.
                return (int)GetLoacalSettingsValues("LastPairedAndroidOSVersion", 0);
            }
            set
            {
                SaveLocalSettingsValue("LastPairedAndroidOSVersion", value);
            }
        }

        [UserScopedSetting()]
        public string LastPairedDevProtocolVersion
        {
            get
            {
                return (string)GetLoacalSettingsValues("LastPairedDevProtocolVersion", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("LastPairedDevProtocolVersion", value);
            }
        }

        [UserScopedSetting()]
        public bool bQRCodePairing       // true is QR code pairing, false is passwd pairing
        {
            get
            {
                return (bool)GetLoacalSettingsValues("bQRCodePairing", true);
            }
            set
            {
                SaveLocalSettingsValue("bQRCodePairing", value);
            }
        }

        [UserScopedSetting()]
        public bool LastSystemIsAndroid
        {
            get
            {
                // The default is true, so a store that has never recorded a device reads as
                // Android.
                return (bool)GetLoacalSettingsValues("LastSystemIsAndroid", true);
            }
            set
            {
                SaveLocalSettingsValue("LastSystemIsAndroid", value);
            }
        }

        [UserScopedSetting()]
        public String SendMessage
        {
            get
            {
                return (String)GetLoacalSettingsValues("SendMessage", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("SendMessage", value);
            }
        }

        [UserScopedSetting()]
        public String downloadpath
        {
            get
            {
                return (String)GetLoacalSettingsValues("downloadpath", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("downloadpath", value);
            }
        }

        [UserScopedSetting()]
        public Boolean IsSendMessage
        {
            get
            {
                return (Boolean)GetLoacalSettingsValues("IsSendMessage", false);
            }
            set
            {
                SaveLocalSettingsValue("IsSendMessage", value);
            }
        }

        [UserScopedSetting()]
        public bool LockScreenOn
        {
            get
            {
                // The lock-screen settings default to off, an empty password and a literal 3. Each
                // is seeded on its first read like the others.
                return (bool)GetLoacalSettingsValues("LockScreenOn", false);
            }
            set
            {
                SaveLocalSettingsValue("LockScreenOn", value);
            }
        }

        [UserScopedSetting()]
        public String LockScreenPassword
        {
            get
            {
                return (String)GetLoacalSettingsValues("LockScreenPassword", string.Empty);
            }
            set
            {
                SaveLocalSettingsValue("LockScreenPassword", value);
            }
        }

        [UserScopedSetting()]
        public int LockScreenMinutes
        {
            get
            {
                return (int)GetLoacalSettingsValues("LockScreenMinutes", 3);
            }
            set
            {
                SaveLocalSettingsValue("LockScreenMinutes", value);
            }
        }
        [UserScopedSetting()]
        public bool IsScreenLockedLastTime
        {
            get
            {
                return (bool)GetLoacalSettingsValues("IsScreenLockedLastTime", false);
            }
            set
            {
                SaveLocalSettingsValue("IsScreenLockedLastTime", value);
            }
        }

        [UserScopedSetting()]
        public bool bCannotRunAgain
        {
            get
            {
                // The default is false; like every getter here, the first read writes that default
                // into the store.
                return (bool)GetLoacalSettingsValues("bCannotRunAgain", false);
            }
            set
            {
                SaveLocalSettingsValue("bCannotRunAgain", value);
            }
        }

        [UserScopedSetting()]
        public bool ShowClipBoardOptionNotification
        {
            get
            {
                // The default is true, and the value is stored on the first read.
                return (bool)GetLoacalSettingsValues("ShowClipBoardOptionNotification", true);
            }
            set
            {
                SaveLocalSettingsValue("ShowClipBoardOptionNotification", value);
            }
        }
    }
}
