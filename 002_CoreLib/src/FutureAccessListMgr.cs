/*
 * Remembers one folder per feature type across app runs. A chosen folder is added to the app's
 * future-access list, and the returned token is saved in local settings under a per-type key.
 * Lookups read that token back and fetch the item from the list. If nothing is stored for Photos,
 * Videos or Music, the library folder where a new file lands is used and saved instead. The folder
 * picker and its cancellation source are kept in fields so another caller can cancel a pending
 * pick, and they are cleared once the pick ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage.AccessCache;
using Windows.Storage;
using Windows.Storage.Pickers;
using AppResouceLibrary;
using System.Threading;

namespace CoreLib
{
    public class FutureAccessListMgr
    {
        private static readonly FutureAccessListMgr _theOneandOnly = new FutureAccessListMgr();
        public static FutureAccessListMgr TheOnly { get { return _theOneandOnly; } }

        /// <summary>
        /// Non-null only from picker creation until the pick returns or is cancelled;
        /// isFolderPickerOpen reports on this field.
        /// </summary>
        private FolderPicker folderpicker = null;
        private StorageItemAccessList ItemAccessList = StorageApplicationPermissions.FutureAccessList;
        private ApplicationDataContainer localSettings = Windows.Storage.ApplicationData.Current.LocalSettings;

        /// <summary>
        /// Local-settings keys that hold each feature type's access-list token.
        /// </summary>
        private readonly string SavedFilesAccessTokenKey = "filesAccessTokenKey";
        private readonly string SavedVideosAccessTokenKey = "videosAccessTokenKey";
        private readonly string SavedMusicAccessTokenKey = "musicAccessTokenKey";
        private readonly string SavedPhotosAccessTokenKey = "photosAccessTokenKey";
        private CancellationTokenSource cts = null;
        public FutureAccessListMgr()
        {
        }


        /// <summary>
        /// Returns an empty string when no token has been saved for the type.
        /// </summary>
        public string GetItemAccessTokenByType(FeatureType type)
        {
            string key = "";

            switch (type)
            {
                case FeatureType.Files:
                    key = SavedFilesAccessTokenKey;
                    break;
                case FeatureType.Music:
                    key = SavedMusicAccessTokenKey;
                    break;
                case FeatureType.Photos:
                    key = SavedPhotosAccessTokenKey;
                    break;
                case FeatureType.Videos:
                    key = SavedVideosAccessTokenKey;
                    break;
            }
            if (localSettings.Values.ContainsKey(key))
            {
                return localSettings.Values[key].ToString();
            }

            return "";
        }

        public void SetItemAccessTokenByType(FeatureType type, string value)
        {
            string key = "";

            switch (type)
            {
                case FeatureType.Files:
                    key = SavedFilesAccessTokenKey;
                    break;
                case FeatureType.Music:
                    key = SavedMusicAccessTokenKey;
                    break;
                case FeatureType.Photos:
                    key = SavedPhotosAccessTokenKey;
                    break;
                case FeatureType.Videos:
                    key = SavedVideosAccessTokenKey;
                    break;
            }

            // Skips writing when no key was chosen for the type.
            if (!string.IsNullOrEmpty(key))
            {
                localSettings.Values[key] = value;
            }
        }

        /// <summary>
        /// Returns null when no token is saved, when the token is no longer in the access list, or
        /// when the lookup throws.
        /// </summary>
        public async Task<IStorageItem> GetAccessItem(FeatureType type = FeatureType.Files)
        {

            try
            {
                string strToken = GetItemAccessTokenByType(type);

                if (!string.IsNullOrEmpty(strToken))
                {
                    if (ItemAccessList.ContainsItem(strToken))
                    {
                        IStorageItem item = await ItemAccessList.GetItemAsync(strToken);
                        return item;
                    }
                    return null;
                }
                return null;
            }

            catch (Exception)
            {
            }


            return null;
        }

        /// <summary>
        /// Both fields are set only while ChooseFutureAccessFolder awaits the picker. Cancelling
        /// makes that await throw, so the pending call returns -1.
        /// </summary>
        public void checkFolderPickerOpen()
        {
            if (folderpicker != null && cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                cts = null;
                folderpicker = null;
            }
        }

        /// <summary>
        /// Returns 1 when a folder is validated and saved, 0 when the user picks nothing or the
        /// folder fails validation, and -1 on any exception, including cancellation through
        /// checkFolderPickerOpen.
        /// </summary>
        public async Task<int> ChooseFutureAccessFolder(FeatureType type = FeatureType.Files, bool bshowErrorMsg = true)
        {
            bool isTestPass = false;

            try
            {
                if (folderpicker != null)
                {
                    folderpicker = null;
                }
                folderpicker = new FolderPicker();
                folderpicker.SuggestedStartLocation = PickerLocationId.Downloads;
                folderpicker.ViewMode = PickerViewMode.List;
                // The picker needs at least one filter entry; "*" allows any type.
                folderpicker.FileTypeFilter.Add("*");
                this.cts = new CancellationTokenSource();
                // The token lets checkFolderPickerOpen abort the pending picker task.
                StorageFolder folder = await folderpicker.PickSingleFolderAsync().AsTask(cts.Token);


                cts.Dispose();
                cts = null;
                folderpicker = null;
                if (folder == null)
                {
                    return 0;
                }

                isTestPass = true;

                // A folder without a rooted file-system path is rejected before the write test.
                if (string.IsNullOrEmpty(folder.Path) || !System.IO.Path.IsPathRooted(folder.Path))
                {
                    isTestPass = false;
                }

                if (isTestPass)
                {
                    StorageFile file = null;
                    try
                    {
                        // Proves the folder is writable by creating a scratch file.
                        // GenerateUniqueName keeps any existing tmp.tmp from being overwritten.
                        file = await folder.CreateFileAsync("tmp.tmp", CreationCollisionOption.GenerateUniqueName);
                    }
                    catch
                    {
                        isTestPass = false;
                    }

                    if (file != null)
                    {
                        try
                        {
                            // A failed delete is ignored; the write test has already passed.
                            await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        isTestPass = false;
                    }

                    file = null;
                }

                if (!isTestPass)
                {
                    if (bshowErrorMsg)
                        Utils.ShowMessage(ResourceLib.GetString("InvalidFolder"), "", true);
                    return 0;
                }

                // The new entry is added before the old token is removed, and the old one is
                // dropped only if it differs and is still listed. This keeps one entry per feature
                // type instead of letting entries pile up.
                string token = ItemAccessList.Add(folder);
                string oldToken = GetItemAccessTokenByType(type);
                if (!string.IsNullOrEmpty(oldToken) && token != oldToken && ItemAccessList.ContainsItem(oldToken))
                {
                    ItemAccessList.Remove(oldToken);
                }

                SetItemAccessTokenByType(type, token);
                folder = null;
            }
            catch (Exception)
            {
                return -1;
            }


            return 1;

        }

        /// <summary>
        /// Finds the default save folder of the Pictures, Videos or Music library by creating a
        /// scratch file there and taking its parent. For Files no case matches, so the result is
        /// null. Exceptions are swallowed, so a folder found before a later failure is returned
        /// without its token being saved.
        /// </summary>
        public async Task<StorageFolder> CreatDefaultDocumentDownloadFolder(FeatureType type = FeatureType.Files)
        {
            StorageFolder folder = null;
            try
            {
                StorageFile file = null;
                switch (type)
                {
                    case FeatureType.Photos:
                        {
                            // ReplaceExisting overwrites any tmp.tmp already in the library before
                            // it is deleted below.
                            file = await Windows.Storage.KnownFolders.PicturesLibrary.CreateFileAsync("tmp.tmp", Windows.Storage.CreationCollisionOption.ReplaceExisting);
                        }
                        break;
                    case FeatureType.Videos:
                        {
                            file = await Windows.Storage.KnownFolders.VideosLibrary.CreateFileAsync("tmp.tmp", Windows.Storage.CreationCollisionOption.ReplaceExisting);
                        }
                        break;
                    case FeatureType.Music:
                        {
                            file = await Windows.Storage.KnownFolders.MusicLibrary.CreateFileAsync("tmp.tmp", Windows.Storage.CreationCollisionOption.ReplaceExisting);
                        }
                        break;
                }


                if (file != null)
                {
                    folder = await file.GetParentAsync();
                    await file.DeleteAsync();
                    string token = ItemAccessList.Add(folder);
                    string oldToken = GetItemAccessTokenByType(type);
                    if (!string.IsNullOrEmpty(oldToken) && token != oldToken && ItemAccessList.ContainsItem(oldToken))
                    {
                        ItemAccessList.Remove(oldToken);
                    }

                    SetItemAccessTokenByType(type, token);
                }
            }
            catch (Exception)
            {
            }
            return folder;

        }


        public async Task<StorageFolder> GetDocumentDownloadFolder(FeatureType type = FeatureType.Photos)
        {

            StorageFolder folder = null;

            string strToken = GetItemAccessTokenByType(type);

            // An empty access list or missing token skips the lookup and goes straight to the
            // default folder.
            if (ItemAccessList.Entries.Count > 0 && !string.IsNullOrEmpty(strToken))
            {
                // A saved item that is not a folder becomes null here and also falls back to the
                // default.
                folder = await GetAccessItem( type) as StorageFolder;
            }

            if (folder == null)
                folder = await CreatDefaultDocumentDownloadFolder(type);
            return folder;

        }



        /// <summary>
        /// Returns the folder's file-system path, or FolderRelativeId when the path is empty, or an
        /// empty string when no folder is found.
        /// </summary>
        public async Task<string> GetDocumentDownloadFolderPath( FeatureType type = FeatureType.Photos)
        {
            StorageFolder folder = await GetDocumentDownloadFolder( type);
            if (folder != null)
            {
                if (!string.IsNullOrEmpty(folder.Path))
                {
                    return folder.Path;
                }
                return folder.FolderRelativeId;
            }
            return "";
        }

        public enum FeatureType
        {
            Photos = 0,
            Videos = 1,
            Music = 2,
            Files = 3
        }

        public bool isFolderPickerOpen()
        {
            bool bOpen = false;
            if (this.folderpicker != null)
            {
                bOpen = true;
            }
            return bOpen;
        }
    }
}
