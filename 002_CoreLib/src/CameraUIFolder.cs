/*
 * Finds or creates a folder in the Pictures library whose name depends on the current UI culture,
 * caching both the name and the StorageFolder in static fields. GetCameraRollFolder gets the name
 * from GetCameraroll_name, which fills langMap from two parallel arrays on first use and falls
 * back to the first name for unmapped cultures. DoesFolderExistInPiclib treats any exception from
 * GetFolderAsync as the folder being absent. If getting or creating the folder fails, the cached
 * folder stays as it was, which may be null.
 */
using CoreLib.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;

namespace CoreLib
{
    public class CameraUIFolder
    {
        private static StorageFolder cameraRollFolder = null;

        /// <summary>
        /// Cached localized folder name; empty means it has not been resolved yet, so the culture
        /// lookup runs on each call until it is set.
        /// </summary>
        private static string CAMERAROOL_NAME = string.Empty;

        /// <summary>
        /// Index i here pairs with index i of SUPPORT_CAMERANAME, so both arrays must keep the same
        /// length and order.
        /// </summary>
        public static string[] SUPPORT_LANG = new string[]{
                "en-us",
                "ja-jp",
                "zh-cn"
        };
        public static string[] SUPPORT_CAMERANAME = new string[]{
                "Camera Roll",
                "カメラ ロール",
                "本地照片"
        };

        private static Dictionary<string, string> langMap = new Dictionary<string, string>();

        private static void InitLangMap()
        {
            for (int i = 0; i < SUPPORT_CAMERANAME.Length; i++)
            {
                // Dictionary.Add throws on a duplicate key, so this must run only once; the Count
                // check in GetCameraroll_name keeps it from repeating.
                langMap.Add(SUPPORT_LANG[i], SUPPORT_CAMERANAME[i]);
            }
        }

        private static string GetCameraroll_name()
        {
            if (string.IsNullOrEmpty(CAMERAROOL_NAME))
            {
                if (langMap.Count == 0)
                {
                    InitLangMap();
                }
                // Example: culture "ja-JP" is lowercased to "ja-jp" and matches the second name,
                // while "fr-FR" finds nothing and falls back to the English name.
                if (!langMap.TryGetValue(System.Globalization.CultureInfo.CurrentUICulture.Name.ToLowerInvariant(), out CAMERAROOL_NAME))
                {
                    CAMERAROOL_NAME = SUPPORT_CAMERANAME[0];
                }
                EventLogger.Log("CameraUIFolder class GetCameraroll_name function ,CAMERAROOL_NAME = " + CAMERAROOL_NAME);
            }
            return CAMERAROOL_NAME;
        }

        public static async Task<StorageFolder> GetCameraRollFolder()
        {
            try
            {
                // The existence check runs even when a folder is cached, so a folder deleted
                // outside the app is found again or recreated.
                if (cameraRollFolder == null || !await DoesFolderExistInPiclib(GetCameraroll_name()))
                {
                    if (await DoesFolderExistInPiclib(GetCameraroll_name()))
                    {
                        cameraRollFolder = await KnownFolders.PicturesLibrary.GetFolderAsync(GetCameraroll_name());
                    }
                    else
                    //2.없다면 Camera Roll폴더를 새로 만든다.
                    {
                        cameraRollFolder = await KnownFolders.PicturesLibrary.CreateFolderAsync(GetCameraroll_name());
                    }
                }
            }
            catch (Exception)
            {
            }
            return cameraRollFolder;
        }

        private static async Task<Boolean> DoesFolderExistInPiclib(string folderName)
        {
            // Starts as true; only an exception from the lookup marks the folder as missing.
            Boolean isFolderExist = true;
            try
            {
                StorageFolder folder = await KnownFolders.PicturesLibrary.GetFolderAsync(folderName);
            }
            //検査対象のフォルダが存在しないときは呼び出すと例外になる
            catch (Exception e)
            {
                EventLogger.Log("CameraUIFolder class doesFolderExistInPiclib function got an exception = " + e.Message);
                isFolderExist = false;
            }
            return isFolderExist;
        }
    }
}
