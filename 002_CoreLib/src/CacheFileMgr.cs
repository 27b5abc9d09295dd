/*
 * Keeps a size-capped disk cache in the app's local folder for media from DLNA sources, split into
 * a playback subfolder and a thumbnail subfolder under "pConnect". CreateInstance builds the one
 * shared instance and prepares the folders, which has to happen before downloads or lookups
 * because those use the folder fields. DownloadFileFromUri creates a cache file whose name is
 * hashed from the source path, modification time and size, then fills it with a background
 * transfer. GetCacheFile rebuilds the same name to find the file later, and CopyFile stores an
 * existing file under that name.
 */
using AppResouceLibrary;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.FileProperties;


namespace CoreLib
{
    /// <summary>
    /// 缓存文件管理   
    /// </summary>
    public class CacheFileMgr
    {
        protected CacheFileMgr() { }
        /// <summary>
        /// Held for the whole of each DownloadFileFromUri call, including the awaited transfer, so
        /// only one download runs at a time; GetCacheFile and CopyFile do not take it.
        /// </summary>
        readonly AsyncLock nonParallelLock = new AsyncLock();
        /// <summary>
        /// Starts signaled; nothing in this class sets or resets it.
        /// </summary>
        public ManualResetEvent _waittingPlaybackEvent = new ManualResetEvent(true);

        /// <summary>
        /// The shared instance stays null until CreateInstance runs, so Theonly returns null before
        /// that.
        /// </summary>
        protected static CacheFileMgr only = null;
        public static CacheFileMgr Theonly
        {
            get
            {
                return only;
            }
        }

        /// <summary>
        /// A later call reuses the existing instance and only repeats folder setup; passing true
        /// clears the cached subfolders.
        /// </summary>
        public static async Task CreateInstance(bool bForceEnter = false)
        {
            if (only == null) { only = new CacheFileMgr(); }

            await only.InitPlaybackCacheFolder(bForceEnter);
        }

        static readonly string dataPath = ApplicationData.Current.LocalFolder.Path;//data文件夹路径
        /// <summary>
        /// 500 * 1024 * 1024 = 524,288,000 bytes, checked against the total size of pConnect, both
        /// subfolders included.
        /// </summary>
        private static ulong CacheMaxSize = 500 * 1024 * 1024; //把缓存设置为500M
        private StorageFolder CacheplaybackFolder;  //缓存播放文件夹
        private StorageFolder CacheThumbFolder;//缓存缩略图片文件夹

        public async Task InitPlaybackCacheFolder(bool bForceDel = false)
        {
            // The early return also needs both folder fields set, so a setup that failed earlier
            // is retried on the next call.
            if (!bForceDel && enter && CacheplaybackFolder != null && CacheThumbFolder != null)
                return;
            enter = true;

            StorageFolder pConnectfolder = null;
            bool iserror = false;
            try
            {
                // FailIfExists throws when pConnect already exists, so the size check below runs
                // only for a folder left by an earlier run.
                pConnectfolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("pConnect", CreationCollisionOption.FailIfExists);
            }
            catch
            {
                iserror = true;
            }
            if (iserror)
            {
                try
                {
                    pConnectfolder = await ApplicationData.Current.LocalFolder.GetFolderAsync("pConnect");
                    var cacheSize = await GetFolderSizeAsync(pConnectfolder);
                    // With 600 MB cached, the cap is exceeded and every subfolder is deleted with
                    // its files. Files sitting directly in pConnect stay.
                    if (cacheSize > CacheMaxSize || bForceDel)
                    {
                        var subfolders = await pConnectfolder.GetFoldersAsync();
                        foreach (var item in subfolders)
                        {
                            // Awaited, so the subfolders are gone before they are re-created or
                            // reopened below.
                            await item.DeleteAsync();
                        }
                    }
                }
                catch { }
                // If opening pConnect failed, pConnectfolder is still null, so both steps below
                // throw into their catches and leave the folder fields as they were.
                iserror = false;
            }

            try
            {
                // Creating fails when the folder survived, for example when it was under the cap,
                // so the fallback opens the existing one.
                CacheplaybackFolder = await pConnectfolder.CreateFolderAsync("PlaybackCache", CreationCollisionOption.FailIfExists);
            }
            catch
            {
                iserror = true;
            }

            if (iserror)
            {
                try
                {
                    CacheplaybackFolder = await pConnectfolder.GetFolderAsync("PlaybackCache");
                }
                catch { }
            }
            iserror = false;

            try
            {
                CacheThumbFolder = await pConnectfolder.CreateFolderAsync("Thumbnail", CreationCollisionOption.FailIfExists);
            }
            catch
            {
                iserror = true;
            }
            if (iserror)
            {
                try
                {
                    CacheThumbFolder = await pConnectfolder.GetFolderAsync("Thumbnail");
                }
                catch { }
            }
        }

        public async Task<StorageFile> DownloadFileFromUri(MediaCommonInformation ii, bool bThumbnail = false, bool bBackground = true)
        {
            using (await nonParallelLock.LockAsync())
            {
                StorageFile item = null;
                try
                {
                    // Non-DLNA items return null without touching the cache.
                    if (!ii.IsDlnaSource()) { return null; }

                    string path = string.Empty;
                    if (bThumbnail)
                    {
                        path = ii.ThumbMediaUri.ToString();
                    }
                    else
                        path = ii.Path;
                    // The key changes with the path, the modified time or the size, so a changed
                    // source never reuses an old entry. GetCacheFile builds the same key.
                    string strMd5 = HashHelper.getHashFileName(path + ii.DateModified.ToBinary().ToString() + ii.Size.ToString());
                    if (string.IsNullOrEmpty(strMd5)) { return null; }
                    StorageFile file;
                    if (bThumbnail)
                    {
                        // If an entry with this name exists, creation throws while item is still
                        // null, so the call returns null and the existing entry is not
                        // overwritten.
                        file = await CacheThumbFolder.CreateFileAsync(strMd5 + ".jpg", CreationCollisionOption.FailIfExists);
                    }
                    else
                    {
                        file = await CacheplaybackFolder.CreateFileAsync(strMd5 + ii.ExtName, CreationCollisionOption.FailIfExists);
                    }
                    item = file;
                    var backgroundDownload = new BackgroundDownloader();
                    var download = backgroundDownload.CreateDownload(new Uri(path), file);
                    if (download != null)
                    {
                        download.Priority = BackgroundTransferPriority.High;
                        // Awaiting StartAsync waits for the transfer to finish, so the returned
                        // file already holds the downloaded content.
                        await download.StartAsync();
                    }
                }
                catch
                {
                    // Deletes the file created for a failed transfer so it does not stay behind as
                    // a cache entry.
                    if (item != null)
                    {
                        item.DeleteAsync();
                    }
                    return null;
                }

                return item;
            }
        }

        public async Task<StorageFile> GetCacheFile(MediaCommonInformation ii, bool bThumbnail = false)
        {
            StorageFile item = null;
            try
            {
                if (!ii.IsDlnaSource()) { return null; }
                string path = string.Empty;
                if (bThumbnail)
                {
                    path = ii.ThumbMediaUri.ToString();
                }
                else
                    path = ii.Path;
                string strMd5 = HashHelper.getHashFileName(path + ii.DateModified.ToBinary().ToString() + ii.Size.ToString());
                if (string.IsNullOrEmpty(strMd5)) { return null; }
                if (bThumbnail)
                {
                    item = await CacheThumbFolder.GetFileAsync(strMd5 + ".jpg");
                }
                else
                {
                    item = await CacheplaybackFolder.GetFileAsync(strMd5 + ii.ExtName);
                }
                // A zero-byte playback file, for example one whose download never wrote any data,
                // is reported as missing. Thumbnails skip this check.
                if (!bThumbnail)
                {
                    var p = await item.GetBasicPropertiesAsync();
                    if (p.Size > 0)
                    {
                        return item;
                    }

                    return null;
                }
            }
            catch
            {
            }

            // A file that is not found leaves item null. If reading the properties throws, the
            // playback file already found is still returned.
            return item;
        }

        public async Task CopyFile(StorageFile sf, ImageInformation ii)
        {
            try
            {
                if (!ii.IsDlnaSource())
                    return;
                string strName = HashHelper.getHashFileName(ii.Path + ii.DateModified.ToBinary().ToString() + ii.Size.ToString());
                // Uses the same name that GetCacheFile builds for a playback lookup. FailIfExists
                // keeps an existing entry unchanged.
                sf.CopyAsync(CacheplaybackFolder, strName + ii.ExtName, NameCollisionOption.FailIfExists);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sums file sizes recursively: files of 100 and 200 bytes plus a subfolder holding 50
        /// bytes give 350.
        /// </summary>
        private static async Task<ulong> GetFolderSizeAsync(StorageFolder folder)
        {
            ulong size = 0;
            foreach (var f in await folder.GetFilesAsync())
            {
                var p = await f.GetBasicPropertiesAsync();
                size += p.Size;
            }
            foreach (var sub in await folder.GetFoldersAsync())
            {
                size += await GetFolderSizeAsync(sub);
            }
            return size;
        }

        /// <summary>
        /// Set on the first setup call; together with both folder fields being set, it turns later
        /// unforced setup calls into no-ops.
        /// </summary>
        private bool enter = false;
    }
}
